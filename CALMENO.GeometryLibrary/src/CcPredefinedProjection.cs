/*
 * Lists the preset view directions for projecting geometry, each with a display label and a group
 * name that a UI can use to group them. Values 0 to 21 fall into five groups: six orthographic
 * faces, four dimetric corners, the same corners seen from underneath, and the same eight again as
 * isometric views.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Every member has an explicit number, so serialized or stored values keep their meaning if
    /// members are reordered.
    /// </summary>
    [Serializable]
    public enum CcPredefinedProjection
    {
        [Display(Name = "Top", GroupName = "Base")] Top = 0,
        [Display(Name = "Front", GroupName = "Base")] Front = 1,
        [Display(Name = "Right", GroupName = "Base")] Right = 2,
        [Display(Name = "Bottom", GroupName = "Base")] Bottom = 3,
        [Display(Name = "Back", GroupName = "Base")] Back = 4,
        [Display(Name = "Left", GroupName = "Base")] Left = 5,
        [Display(Name = "North-East", GroupName = "DimBase")] DimNE = 6,
        [Display(Name = "North-West", GroupName = "DimBase")] DimNW = 7,
        [Display(Name = "South-East", GroupName = "DimBase")] DimSE = 8,
        [Display(Name = "South-West", GroupName = "DimBase")] DimSW = 9,
        /// <summary>
        /// Each underneath member is its counterpart plus 4, and each isometric member is its
        /// dimetric counterpart plus 8; for example DimNE 6, DimUnderneathNE 10, IsoNE 14,
        /// IsoUnderneathNE 18.
        /// </summary>
        [Display(Name = "North-East underneath", GroupName = "DimExtended")] DimUnderneathNE = 10,
        [Display(Name = "North-West underneath", GroupName = "DimExtended")] DimUnderneathNW = 11,
        [Display(Name = "South-East underneath", GroupName = "DimExtended")] DimUnderneathSE = 12,
        [Display(Name = "South-West underneath", GroupName = "DimExtended")] DimUnderneathSW = 13,
        [Display(Name = "Isometric North-East", GroupName = "IsoBase")] IsoNE = 14,
        [Display(Name = "Isometric North-West", GroupName = "IsoBase")] IsoNW = 15,
        [Display(Name = "Isometric South-East", GroupName = "IsoBase")] IsoSE = 16,
        [Display(Name = "Isometric South-West", GroupName = "IsoBase")] IsoSW = 17,
        [Display(Name = "Isometric North-East underneath", GroupName = "IsoExtended")] IsoUnderneathNE = 18,
        [Display(Name = "Isometric North-West underneath", GroupName = "IsoExtended")] IsoUnderneathNW = 19,
        [Display(Name = "Isometric South-East underneath", GroupName = "IsoExtended")] IsoUnderneathSE = 20,
        [Display(Name = "Isometric South-West underneath", GroupName = "IsoExtended")] IsoUnderneathSW = 21
    }
}
