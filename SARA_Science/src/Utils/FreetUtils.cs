/*
 * Declares native entry points of Freet.dll: setting category and result counts, defining random
 * variables and fields by mean and standard deviation, fetching simulated values by category,
 * index and simulation number, storing result values, seeding, and loading or saving files. Each
 * binding names an exact C++ decorated export, so a changed native signature or name surfaces as
 * EntryPointNotFoundException at the first call. A missing DLL raises DllNotFoundException. No
 * call order is enforced here.
 */
using System;
using System.Runtime.InteropServices;


namespace SARA_Science.Utils
{
    public static class FreetUtils
    {
        /// <summary>
        /// Internal, so only code in this assembly can call the bindings directly.
        /// </summary>
        internal static class Methods
        {
            private const string dll = "Freet.dll";

            [DllImport("Freet.dll", EntryPoint = "?LHSRunWnd@@YAHXZ")]
            public static extern Int32 RunWnd();

            [DllImport("Freet.dll", EntryPoint = "?LHSSetCountCategories@@YAXH@Z")]
            public static extern void SetCountCategories(Int32 num);

            /// <summary>
            /// Strings go out as ANSI LPStr, so characters outside the current code page may not
            /// survive.
            /// </summary>
            [DllImport("Freet.dll", CharSet = CharSet.Ansi, EntryPoint = "?LHSSetCategory@@YAXHHHPEBD@Z")]
            public static extern void SetCategory(Int32 c, Int32 g, Int32 d, [MarshalAs(UnmanagedType.LPStr)] string p);

            /// <summary>
            /// dis defaults to 0 when the caller omits it.
            /// </summary>
            [DllImport("Freet.dll", CharSet = CharSet.Ansi, EntryPoint = "?LHSSetRandomVariable@@YAXHHPEBDNNH@Z")]
            public static extern void SetRandomVariable(Int32 numCat, Int32 numVar, [MarshalAs(UnmanagedType.LPStr)] string name, double mean, double std, Int32 dis=0);

            /// <summary>
            /// points is a raw pointer: the caller keeps the unmanaged buffer allocated, or pinned
            /// if managed, for the whole call, with numPoints describing its length.
            /// </summary>
            [DllImport("Freet.dll", CharSet = CharSet.Ansi, EntryPoint = "?LHSSetRandomField@@YAXHHPEBDHPEANNNNNN@Z")]
            public static extern void SetRandomField(Int32 numCat, Int32 numField, [MarshalAs(UnmanagedType.LPStr)] string name, Int32 numPoints, IntPtr points, double mean, double std, double dx, double dy, double dz);

            [DllImport("Freet.dll", EntryPoint = "?LHSGetCountSimulations@@YAHXZ")]
            public static extern Int32 GetCountSimulations();

            [DllImport("Freet.dll", EntryPoint = "?LHSGetSimulation@@YANHHH@Z")]
            public static extern double GetSimulation(Int32 numCat, Int32 numVar, Int32 numSim);

            /// <summary>
            /// Returns nothing, so any values come back only through field, a buffer the caller
            /// allocates and frees.
            /// </summary>
            [DllImport("Freet.dll", EntryPoint = "?LHSGetFieldSimulation@@YAXHHHPEAN@Z")]
            public static extern void GetFieldSimulation(Int32 numCat, Int32 numField, Int32 numSim, IntPtr field);

            [DllImport("Freet.dll", EntryPoint = "?LHSSetCountResultVariables@@YAXH@Z")]
            public static extern void SetCountResultVariables(Int32 num);

            [DllImport("Freet.dll", CharSet = CharSet.Ansi, EntryPoint = "?LHSSetResultVariableName@@YAXHPEBD@Z")]
            public static extern void SetResultVariableName(Int32 numResVar, [MarshalAs(UnmanagedType.LPStr)] string name);

            [DllImport("Freet.dll", EntryPoint = "?LHSSetResultVariable@@YAXHHN@Z")]
            public static extern void SetResultVariable(Int32 numResVar, Int32 numSim, double val);

            [DllImport("Freet.dll", EntryPoint = "?LHSSetSeed@@YAXH@Z")]
            public static extern void SetSeed(Int32 seed);

            /// <summary>
            /// Returns false when the file cannot be loaded; the value is marshalled as a 1-byte
            /// C++ bool.
            /// </summary>
            [DllImport("Freet.dll", CharSet = CharSet.Ansi, EntryPoint = "?LHSLoadFile@@YA_NPEBD@Z")]
            [return: MarshalAs(UnmanagedType.I1)]
            public static extern bool LoadFile([MarshalAs(UnmanagedType.LPStr)] string name);

            [DllImport("Freet.dll", CharSet = CharSet.Ansi, EntryPoint = "?LHSSaveFile@@YAXPEBD@Z")]
            public static extern void SaveFile([MarshalAs(UnmanagedType.LPStr)] string name);

        }
    }

}
