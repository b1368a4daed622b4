namespace AtenaStudio.Preprocessor.Enums
{
    /// <summary>
    /// Phases of entities scaling.
    /// </summary>
    public enum EntitiesScalePhases
    {
        /// <summary>
        /// The first state before any step starts.
        /// </summary>
        None                       = 0,
        SelectingGeometry          = 1,
        LocatingScaleCenter        = 2,   
    }
}
