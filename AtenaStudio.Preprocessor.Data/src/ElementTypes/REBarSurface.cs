using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    // @apidoc S-02-02-06
    /// <summary>
    ///  Enumeration for surface of reinforcement bars.
    ///  @apidoc Enumeration for surface of reinforcement bars.
    /// </summary>
    public enum REBarSurface
    {
        /// <summary>
        /// Plain and Textured have no Display attribute, so they carry no label text.
        /// </summary>
        [Display(Name = "Not defined")] NotDefined,
        Plain,
        Textured
    }
}
