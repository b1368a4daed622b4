// Stand-in for the native analysis kernel behind RennoVex.dll (C++/CLI; the kernel's sources are not
// part of this repository): its entry points Module1.* and the native types the managed classes of
// RennoVex point at. It computes nothing: calls that would run an analysis, mesh, load or write
// results report failure (0, null, false) to the managed callers, which take their own error paths.
// The licence entry points always refuse: no licence, maintenance ended.
// Compiled into the RennoVex assembly (see RennoVex/RennoVex.csproj).
using System;
using System.Runtime.InteropServices;
using OpenTK.Graphics.OpenGL;

namespace RennoVex
{
    /// <summary>Native post-processing object of the kernel; never created here.</summary>
    public struct CCPostProcess
    {
    }

    /// <summary>Native FE model of the kernel; never created here.</summary>
    public struct CCFEModel
    {
    }

    /// <summary>Native progress record handed to the kernel with each run.</summary>
    public struct ProgressReport
    {
    }

    /// <summary>Native coordinate array entry (1-based arrays of the kernel).</summary>
    public struct CoordinateValue
    {
        public double Value;
    }

    /// <summary>Native input data heap of the kernel process.</summary>
    public struct CInputDataHeap
    {
        public static unsafe void DestroyProcess(CInputDataHeap* heap)
        {
        }
    }

    internal static class Module_ATENA
    {
        public static void ApplicationDispose(bool final)
        {
        }
    }

    internal static class Module_FastApps
    {
        public static void DeleteAllApps()
        {
        }
    }

    internal static unsafe class Module_State
    {
        public static void* Heap;
    }

    internal static unsafe class Module1
    {
        /// <summary>Preprocessor-mode flag of the kernel.</summary>
        public static int feh;

        /// <summary>One-time setup of the test model done.</summary>
        public static bool hoo;

        /// <summary>Maximum output record length, shared process-wide.</summary>
        public static int* hys;

        static Module1()
        {
            hys = (int*)Marshal.AllocHGlobal(sizeof(int));
            *hys = 0;
        }

        public static void* @new(ulong size)
        {
            void* p = (void*)Marshal.AllocHGlobal((IntPtr)(long)size);
            new Span<byte>(p, (int)size).Clear();
            return p;
        }

        public static void delete(void* pointer, ulong size)
        {
            if (pointer != null)
                Marshal.FreeHGlobal((IntPtr)pointer);
        }

        public static ProgressReport* ConstructProgressReport(ProgressReport* report)
        {
            return report;
        }

        /// <summary>Licence expiry: always expired.</summary>
        public static int qfi()
        {
            return 1;
        }

        /// <summary>Refresh of the FE model dimension: no kernel, so it fails.</summary>
        public static int itc(CCPostProcess* postProcess)
        {
            return 0;
        }

        /// <summary>Clears the intersection info of a cut plane in the native object: nothing to clear.</summary>
        public static void lpz(CCPostProcess* postProcess, int id)
        {
        }

        /// <summary>Sets or clears a flag on all nodes of the native object: no nodes here.</summary>
        public static void isw(CCPostProcess* postProcess, uint flag, int setFlag, int reserved)
        {
        }

        // Native test-model drawing paths: no native model to draw.
        public static void pfq() { }
        public static void pfs() { }
        public static void pfw() { }
        public static void pfx() { }
        public static void pfz() { }
        public static void pgb() { }

        public static long _time64(long timer)
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        public static void srand(uint seed)
        {
        }

        /// <summary>Element i (1-based) of a native coordinate array.</summary>
        public static double* pnq(CoordinateValue* values, int i)
        {
            return &values[i - 1].Value;
        }

        // OpenGL calls of the kernel's drawing code, passed to OpenGL.
        public static void glMatrixMode(uint mode) => GL.MatrixMode((MatrixMode)mode);
        public static byte glIsEnabled(uint cap) => GL.IsEnabled((EnableCap)cap) ? (byte)1 : (byte)0;
        public static void glEnable(uint cap) => GL.Enable((EnableCap)cap);
        public static void glDisable(uint cap) => GL.Disable((EnableCap)cap);
        public static void glColor3f(float r, float g, float b) => GL.Color3(r, g, b);
        public static void glBegin(uint mode) => GL.Begin((PrimitiveType)mode);
        public static void glEnd() => GL.End();
        public static void glVertex3d(double x, double y, double z) => GL.Vertex3(x, y, z);
    }
}
