/*
 * Offers three choices for copying deformation, each with a Display name and an upper-case Inp
 * name; CopyNoDeformation is value 0 and so the default.
 */
using AtenaStudio.Preprocessor.Attributes;
using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Settings
{
    public enum CopyDeformation
    {
        /// <summary>
        /// No ResourceType is set here, so DisplayAttribute.GetName returns the Name text as it
        /// stands.
        /// </summary>
        [Display(Name = "CopyNoDeformationE")]
        [Inp(Name = "COPY_NO_DEFORMATION")]
        CopyNoDeformation,
        [Display(Name = "CopyDeformationE")]
        [Inp(Name = "COPY_DEFORMATION")]
        CopyDeformation,
        [Display(Name = "CopyDeformationOnceE")]
        [Inp(Name = "COPY_DEFORMATION_ONCE")]
        CopyDeformationOnce,
    }
}
