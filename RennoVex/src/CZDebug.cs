using System; using System.Runtime.CompilerServices; using System.Runtime.InteropServices;
        /// <summary>
        /// Size fixes this struct at 20 bytes even though it declares only one 4-byte Single, so 16
        /// unnamed bytes follow position, and no member of the struct reads or writes any of them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 20)]
        [NativeCppClass, UnsafeValueType]
        internal struct D2D1_GRADIENT_STOP {
            private Single position;}

        /// <summary>
        /// As in the other structs here, the declared field covers only the start of the block that
        /// Size reserves: here it is 4 of 16 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 16)]
        [NativeCppClass, UnsafeValueType]
        internal struct D2D1_LINEAR_GRADIENT_BRUSH_PROPERTIES {
            private Single startPoint_X;}

        [StructLayout(LayoutKind.Sequential, Size = 16)]
        [NativeCppClass, UnsafeValueType]
        internal struct D2D1_QUADRATIC_BEZIER_SEGMENT {
            private Single point1_X;}

        [StructLayout(LayoutKind.Sequential, Size = 24)]
        [NativeCppClass, UnsafeValueType]
        internal struct D2D1_RADIAL_GRADIENT_BRUSH_PROPERTIES {
            private Single center_X;}

        [StructLayout(LayoutKind.Sequential, Size = 28)]
        [NativeCppClass, UnsafeValueType]
        internal struct D2D1_RENDER_TARGET_PROPERTIES {
            private Int32 type;}

        [StructLayout(LayoutKind.Sequential, Size = 24)]
        [NativeCppClass, UnsafeValueType]
        internal struct D2D1_ROUNDED_RECT {
            private Single rect_Left;}

        /// <summary>
        /// The Int64 first field gives the struct 8-byte alignment, and Size 48 leaves 40 bytes
        /// after antialiasMode.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 48)]
        [NativeCppClass, UnsafeValueType]
        internal struct D2D1_DRAWING_STATE_DESCRIPTION {
            private Int64 antialiasMode;}

        /// <summary>
        /// Size 4 equals the single Int32, so this struct has no trailing bytes. Like the hwnd and
        /// pixel-format structs, it has no UnsafeValueType attribute.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 4)]
        [NativeCppClass]
        internal struct D2D1_FACTORY_OPTIONS {
            private Int32 debugLevel;}

        /// <summary>
        /// hwnd fills 8 of the 24 reserved bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 24)]
        [NativeCppClass]
        internal struct D2D1_HWND_RENDER_TARGET_PROPERTIES {
            private Int64 hwnd;}

        /// <summary>
        /// format fills 4 of the 8 reserved bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 8)]
        [NativeCppClass]
        internal struct D2D1_PIXEL_FORMAT {
            private Int32 format;}

        [StructLayout(LayoutKind.Sequential, Size = 28)]
        [NativeCppClass, UnsafeValueType]
        internal struct D2D1_STROKE_STYLE_PROPERTIES {
            private Int32 startCap;}

        [StructLayout(LayoutKind.Sequential, Size = 16)]
        [NativeCppClass, UnsafeValueType]
        internal struct D2D1_ELLIPSE {
            private Single point_X;}

        /// <summary>
        /// contentBounds names 8 of the 72 reserved bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 72)]
        [NativeCppClass, UnsafeValueType]
        internal struct D2D1_LAYER_PARAMETERS {
            private Int64 contentBounds;}
