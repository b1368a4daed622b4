namespace AtenaStudio.Preprocessor.Settings
{
    /// <summary>
    /// Physical quantities whose units the program converts. A member's name is the quantity name
    /// of the units table that UnitsConverter reads (callers pass nameof(UnitType.STRESS)).
    /// </summary>
    public enum UnitType
    {
        STRESS,
        LENGTH_DEPENDENCY,
        /// <summary>
        /// Concentrated force (F), the unit of spring forces.
        /// </summary>
        ConcentratedForce_F
    }
}
