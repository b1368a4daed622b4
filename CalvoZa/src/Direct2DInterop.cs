/*
 * Declares structs whose sequential field layout is meant to match native Direct2D structures so
 * they can be passed directly to interop calls. Field order, types and padding carry the meaning,
 * so reordering or retyping a field changes the bytes the native side reads.
 */
using System;
using System.Runtime.InteropServices;

namespace CalvoZa
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct D2D1_QUADRATIC_BEZIER_SEGMENT
    {
        public float X1, Y1, X2, Y2;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct D2D1_ROUNDED_RECT
    {
        public float Left, Top, Right, Bottom;
        public float RadiusX, RadiusY;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct D2D1_RENDER_TARGET_PROPERTIES
    {
        /// <summary>
        /// The pixel format is flattened into two ints; sequential layout puts them at the same
        /// offsets a nested two-int struct would occupy.
        /// </summary>
        public int   Type, PixelFormatFormat, PixelFormatAlphaMode;
        public float DpiX, DpiY;
        public int   Usage, MinLevel;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct D2D1_PIXEL_FORMAT
    {
        public int Format, AlphaMode;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct D2D1_STROKE_STYLE_PROPERTIES
    {
        public int   StartCap, EndCap, DashCap, LineJoin;
        public float MiterLimit;
        public int   DashStyle;
        public float DashOffset;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct D2D1_LINEAR_GRADIENT_BRUSH_PROPERTIES
    {
        public float StartX, StartY, EndX, EndY;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct D2D1_RADIAL_GRADIENT_BRUSH_PROPERTIES
    {
        public float CenterX, CenterY, GradientOriginOffsetX, GradientOriginOffsetY, RadiusX, RadiusY;
    }

    /// <summary>
    /// With natural alignment the longs land at offsets 16 and 56, the last int ends at 68, and
    /// padding rounds to 72, which this size fixes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 72)]
    internal struct D2D1_LAYER_PARAMETERS
    {
        public float ContentLeft, ContentTop, ContentRight, ContentBottom;
        public long GeometricMask;
        public int  MaskAntialiasMode;
        public float M11, M12, M21, M22, M31, M32;
        public float Opacity;
        public long OpacityBrush;
        public int  LayerOptions;
    }
}
