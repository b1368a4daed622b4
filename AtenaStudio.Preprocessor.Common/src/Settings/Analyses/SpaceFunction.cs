namespace AtenaStudio.Preprocessor.Settings.Analyses
{
    /// <summary>
    /// How a value applied over a volume, surface or edge depends on position. Constant is 0, so an
    /// unset field gives a value that does not vary over the region.
    /// </summary>
    public enum SpaceFunction // Function to get a value from the point.
    {
        /// <summary>
        /// The value will be applied to the whole volume/surface/edge.
        /// The value will not be affected by the position of a point.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "ConstantE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        Constant = 0,

        /// <summary>
        /// Linear function getting values according to the defined minimum and maximum.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "LinearE", ResourceType = typeof(AtenaStudio.Localization.Analysis))]
        Linear = 1
    }
}
