/*
 * Defines geometric object kinds as single-bit flags, so several kinds can be combined into one
 * value and tested bitwise. Each kind also has a localized label and a short serialization name.
 */
using System;
using System.ComponentModel.DataAnnotations;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
    /// <summary>
    /// Types of geometric objects.
    /// @apidoc S-02-01-01 - Types of geometric objects.
    /// @apidoc 1 - Types of geometric objects.
    /// </summary>
    [Flags]
    public enum GmObjectType
    {
        /// <summary>
        /// With no bits set, None is the empty combination, so a bitwise test against it, such as
        /// HasFlag(None), is true for any value.
        /// </summary>
        None = 0x00, //0b00000000=0

        [Display(Name = nameof(General.PointE), ResourceType = typeof(General))]
        [SerializeShortName("P")]
        Point = 0x01, //0b00000001=1

        [Display(Name = nameof(General.CurveE), ResourceType = typeof(General))]
        [SerializeShortName("C")]
        Curve = 0x02, //0b00000010=2

        [Display(Name = nameof(General.SurfaceE), ResourceType = typeof(General))]
        [SerializeShortName("Srf")]
        Surface = 0x04, //0b00000100=4

        [Display(Name = nameof(General.SolidE), ResourceType = typeof(General))]
        [SerializeShortName("Sld")]
        Solid = 0x08, //0b00001000=8

        [Display(Name = nameof(General.Interface2DE), ResourceType = typeof(General))]
        [SerializeShortName("I2D")]
        Interface2d = 0x10,

        [Display(Name = nameof(General.Interface3DE), ResourceType = typeof(General))]
        [SerializeShortName("I3D")]
        Interface3d = 0x20,

        /// <summary>
        /// All sets all six bits, giving 0x3F or 63; for example Point | Surface is 5, and 5 &amp;
        /// All gives 5 back.
        /// </summary>
        [SerializeShortName("A")]
        All = Point | Curve | Surface | Solid | Interface2d | Interface3d
    }
}
