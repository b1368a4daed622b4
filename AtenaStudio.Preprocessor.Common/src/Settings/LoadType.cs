using System.ComponentModel.DataAnnotations;
using AtenaStudio.Localization;

namespace AtenaStudio.Preprocessor.Settings
{
    /// <summary>
    /// Enum describing the type of a load that may be used to define a <see cref="LoadCase"/>.
    /// </summary>
    public enum LoadType
    {
        /// <summary>
        /// Each Display name is a resource key in Analysis, and TemperatureE, HumidityE, ASRE,
        /// LumpedMassE and PrestressingE are also used by other enums. BodyForce comes first and so
        /// is the default value. Adding a member anywhere but the end would renumber every member
        /// after it. The members after General have no resource key: their Display names are plain
        /// text, since GetName reads the Display attribute of every member.
        /// </summary>
        [Display(Name = "BodyForceE", ResourceType = typeof(Analysis))] BodyForce,
        [Display(Name = "LumpedMassE", ResourceType = typeof(Analysis))] LumpedMass,
        [Display(Name = "SupportsE", ResourceType = typeof(Analysis))] Supports,
        [Display(Name = "ForcesE", ResourceType = typeof(Analysis))] Forces,
        [Display(Name = "PrescribedDeformationE", ResourceType = typeof(Analysis))] PrescribedDeformation,
        [Display(Name = "TemperatureE", ResourceType = typeof(Analysis))] Temperature,
        [Display(Name = "ShrinkageE", ResourceType = typeof(Analysis))] Shrinkage,
        [Display(Name = "PrestressingE", ResourceType = typeof(Analysis))] Prestressing,
        [Display(Name = "HumidityE", ResourceType = typeof(Analysis))] Humidity,
        [Display(Name = "ASRE", ResourceType = typeof(Analysis))] ASR,
        [Display(Name = "CorrosionE", ResourceType = typeof(Analysis))] Corrosion,
        [Display(Name = "FireE", ResourceType = typeof(Analysis))] Fire,
        [Display(Name = "TemperatureBoundaryE", ResourceType = typeof(Analysis))] TemperatureBoundary,
        [Display(Name = "SnowE", ResourceType = typeof(Analysis))] Snow,
        [Display(Name = "WindE", ResourceType = typeof(Analysis))] Wind,
        [Display(Name = "InitialConditionE", ResourceType = typeof(Analysis))] InitialCondition,
        [Display(Name = "NATMSupportE", ResourceType = typeof(Analysis))] NATMSupport,
        [Display(Name = "NATMSupportForcesE", ResourceType = typeof(Analysis))] NATMSupportForces,
        [Display(Name = "SpringE", ResourceType = typeof(Analysis))] Spring,
        [Display(Name = "TransportE", ResourceType = typeof(Analysis))] Transport,
        [Display(Name = "GeneralE", ResourceType = typeof(Analysis))] General,
        /// <summary>Derived from a Temperature load case, whose connected load case it is.</summary>
        [Display(Name = "Temperature gradient")] TemperatureGradient,
        /// <summary>Manual temperature with a connected HeatingTemperature load case.</summary>
        [Display(Name = "Manual temperature with heating")] ManualTemperatureWithHeating,
        [Display(Name = "Heating temperature")] HeatingTemperature,
        /// <summary>Skipped by the load step coefficients of the INP writer.</summary>
        [Display(Name = "Trajectory")] Trajectory,
        /// <summary>Holds conditions only; the INP writer writes no load case for it.</summary>
        [Display(Name = "Conditions only")] ConditionsOnly,
        /// <summary>Never offered in an interval and never deleted from one.</summary>
        [Display(Name = "Restart")] Restart,
        /// <summary>Offered for NATM conditions, with SLS.</summary>
        [Display(Name = "ULS")] ULS,
        [Display(Name = "SLS")] SLS,
        /// <summary>Its interval load cases hide the total switch.</summary>
        [Display(Name = "Environmental")] ENV,
    }
}
