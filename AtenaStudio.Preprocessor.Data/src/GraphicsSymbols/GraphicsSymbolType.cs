/*
 * Enumerates graphics symbol kinds as a plain sequence of values with no attributes. Nothing here
 * links a member to a label, a keyword or a bit combination.
 */
namespace AtenaStudio.Preprocessor.Data.GraphicsSymbols
{
    public enum GraphicsSymbolType
    {
        /// <summary>
        /// Only None is set explicitly; the rest count up from it, so Badge is 1 and Monitor is 35.
        /// </summary>
        None = 0,
        Badge,
        Badge_WithTorus,
        FixedContact,
        LoadForce,
        LoadMoment,
        Displacement,
        Weight,
        Temperature,
        Humidity,
        NeumannTemperature,
        NeumannHumidity,
        InitialTemperature,
        InitialHumidity,
        ASR,
        Chlorides,
        Carbonation,
        LumpedMass,
        Acceleration,
        MassAcceleration,
        Velocity,
        GlobalShellNodes,
        Fire,
        MoistureTemperatureBoundary,
        InternalTemperatureSource,
        Import,
        Arrow_OriginAtStart,
        ArrowOpposite_OriginAtStart,
        Arrow_OriginAtTop,

        SphereWithArrows_Out,
        SphereWithArrows_In,
        Cylinder,
        Cone,
        Spiral,
        Sphere,
        Monitor
    };
}
