/*
 * Flags naming the kinds of geometry a monitor covers. Each kind owns one bit, so kinds combine
 * with bitwise OR, and Display names come from the General resources.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using System;
using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Settings
{
    [Flags]
    public enum MonitorSubject
    {
        /// <summary>
        /// None sets no bit and has neither a Display nor an Inp attribute.
        /// </summary>
        None = 0b0,
        [Display(Name = "PointE", ResourceType = typeof(General))]
        [Inp(Name = "Point")]
        Point = 1,
        [Display(Name = "CurveE", ResourceType = typeof(General))]
        [Inp(Name = "Curve")]
        Curve = 2,
        [Display(Name = "SurfaceE", ResourceType = typeof(General))]
        [Inp(Name = "Surface")]
        Surface = 4,
        [Display(Name = "SolidE", ResourceType = typeof(General))]
        [Inp(Name = "Solid")]
        Solid = 8,
        [Display(Name = "ReinforcementE", ResourceType = typeof(General))]
        [Inp(Name = "Reinforcement")]
        Reinforcement = 16,
        /// <summary>
        /// All is 31, the OR of 1, 2, 4, 8 and 16; a kind added later stays out of All unless it is
        /// added here as well.
        /// </summary>
        All = Point | Curve | Surface | Solid | Reinforcement
    }
}
