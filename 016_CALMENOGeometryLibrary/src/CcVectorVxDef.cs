using System;
using System.ComponentModel.DataAnnotations;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// None is 0, so an unset field reads as None.
    /// </summary>
    [Serializable]
    public enum CcVectorVxDef
    {
        [Display(Name = "None")] None = 0,
        [Display(Name = "ATENA Default")] AtenaDefault = 1,
        [Display(Name = "Element Type")] ElementType = 2,
        [Display(Name = "User-defined")] UserDefined = 3
    }
}
