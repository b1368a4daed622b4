using RennoVex;

namespace AtenaStudio.ObjectModel
{
    /// <summary>
    /// Origin of selection in <see cref="Selection"/> class.
    /// </summary>
    public enum SelectionOrigins
    {
        /// <summary>
        /// Selection originated in AtenaStudio.
        /// </summary>
        [DisplayStringAttribute("ATENA Studio")]
        AtenaStudio,

        /// <summary>
        /// Selection originated in AtenaPreprocessor.
        /// </summary>
        [DisplayStringAttribute("ATENA Preprocessor")]
        AtenaPreprocessor,
    }
}
