/*
 * Enumerates the kinds of cross-section profiles, each with a display label. Zero is Unknown, 1 to
 * 7 are general or derived forms such as open, centerline, closed, closed with voids, composite,
 * derived and mirrored, and 8 to 23 are standard parametric shapes such as rectangles, I, L, T, U
 * and Z shapes, circles, ellipses and regular polygons.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Numbers are explicit, so stored values keep their meaning if members are reordered.
    /// </summary>
    [Serializable]
    public enum CcProfileType
    {
        /// <summary>
        /// Unknown is 0, which is also the value of an uninitialized field of this type.
        /// </summary>
        [Display(Name = "Unknown profile")]
        Unknown = 0,
        [Display(Name = "Arbitrary open profile")]
        ArbitraryOpen = 1,
        [Display(Name = "CenterLine profile")]
        CenterLine = 2,
        [Display(Name = "Arbitrary closed profile")]
        ArbitraryClosed = 3,
        [Display(Name = "Arbitrary closed profile with voids")]
        ArbitraryClosedWithVoids = 4,
        [Display(Name = "Composite profile")]
        Composite = 5,
        [Display(Name = "Derived profile")]
        Derived = 6,
        [Display(Name = "Mirrored profile")]
        Mirrored = 7,
        /// <summary>
        /// The asymmetric I-shape, 8, is a separate value from the plain I-shape, 13.
        /// </summary>
        [Display(Name = "I-Shape asymmetric profile")]
        IShapeAsymmetric = 8,
        [Display(Name = "Circular profile")]
        Circle = 9,
        [Display(Name = "Circular hollow profile")]
        CircleHollow = 10,
        [Display(Name = "C-Shape profile")]
        CShape = 11,
        [Display(Name = "Elliptic profile")]
        Ellipse = 12,
        [Display(Name = "I-Shape profile")]
        IShape = 13,
        [Display(Name = "L-Shape profile")]
        LShape = 14,
        [Display(Name = "Rectangular profile")]
        Rectangle = 15,
        [Display(Name = "Rectangular hollow profile")]
        RectangleHollow = 16,
        [Display(Name = "Rounded rectangular profile")]
        RoundedRectangle = 17,
        [Display(Name = "Trapezium profile")]
        Trapezium = 18,
        [Display(Name = "T-Shape profile")]
        TShape = 19,
        [Display(Name = "U-Shape profile")]
        UShape = 20,
        [Display(Name = "Z-Shape profile")]
        ZShape = 21,
        /// <summary>
        /// Regular shapes and their hollow variants close the list at 22 and 23, so new kinds
        /// appended after them leave existing numbers unchanged.
        /// </summary>
        [Display(Name = "Regular shape profile")]
        RegularShape = 22,
        [Display(Name = "Regular shape hollow profile")]
        RegularShapeHollow = 23
    }
}
