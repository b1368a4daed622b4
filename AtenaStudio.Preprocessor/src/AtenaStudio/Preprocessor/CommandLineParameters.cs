/*
 * Command-line options as bit flags. Each member is a single bit, so several can be combined with
 * bitwise OR and tested with HasFlag.
 */
using System;

namespace AtenaStudio.Preprocessor
{
    [Flags]
    public enum CommandLineParameters
    {
        /// <summary>
        /// None, with value zero, is the empty combination and matches no other flag.
        /// </summary>
        None             = 0x00000,
        ExecuteAfterImport = 0x00001,
        OpenProject      = 0x00004,
        DefaultDirectory = 0x00008,
        ConfigFile       = 0x00010,
        SilentImport     = 0x00020,
        Atena2d          = 0x00040,
        Atena3d          = 0x00080,
        Ifc              = 0x00100,
        Iges             = 0x00200,
        Dxf              = 0x00400,
        GiDProject       = 0x00800,
        GiDCondition     = 0x01000,
        GiDFile          = 0x02000,
        Atena2dBatch     = 0x04000,
        Atena3dBatch     = 0x08000,
        GiDBatch         = 0x10000,
    }
}
