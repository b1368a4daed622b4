namespace AtenaStudio.Preprocessor.Enums
{
    /// <summary>
    /// Phases of circular arc creation.
    /// </summary>
    public enum CircularArcsCreatePhases
    {
        /// <summary>
        /// No point placed yet.
        /// </summary>
        None                = 0,
        PlacingFirstPoint   = 1,
        PlacingSecondPoint  = 2,
        PlacingThirdPoint   = 3,   
    }
}
