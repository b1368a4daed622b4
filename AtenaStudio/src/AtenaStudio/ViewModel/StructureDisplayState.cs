namespace AtenaStudio.ViewModel
{
    public enum DeformationsScaleTypes
    {
        /// <summary>
        /// Absolute is 0, so it is the default.
        /// </summary>
        Absolute=0, //bezwzglêdna skala deformacji
        Relative=1, //wzglêdna skala deformacji
    }

    public enum OutputDomainType
    {
        /// <summary>
        /// WholeStructure is 0, so it is the default.
        /// </summary>
        WholeStructure,
        Selection,
        PreLayer
    }
}
