// Stand-in for OpenTK.GLControl (package OpenTK.GLControl, not served): a WinForms control that owns an
// OpenTK GraphicsContext on its window handle. Only the members the code calls.
using System;
using System.Windows.Forms;
using OpenTK.Graphics;
using OpenTK.Platform;

namespace OpenTK
{
    /// <summary>
    /// When the window handle is made, creates an OpenTK context of the given mode, version and
    /// flags and makes it current; it updates the context on resize and disposes it with the
    /// handle. Reading Context creates the control first if needed.
    /// </summary>
    public class GLControl : UserControl
    {
        private readonly GraphicsMode mode;
        private readonly int major;
        private readonly int minor;
        private readonly GraphicsContextFlags flags;
        private IWindowInfo windowInfo;
        private IGraphicsContext context;

        public GLControl(GraphicsMode mode, int major, int minor, GraphicsContextFlags flags)
        {
            this.mode = mode;
            this.major = major;
            this.minor = minor;
            this.flags = flags;
            SetStyle(ControlStyles.Opaque | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            DoubleBuffered = false;
        }

        public IGraphicsContext Context
        {
            get
            {
                if (!IsHandleCreated)
                    CreateControl();
                return context;
            }
        }

        public void MakeCurrent()
        {
            Context.MakeCurrent(windowInfo);
        }

        public void SwapBuffers()
        {
            Context.SwapBuffers();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            windowInfo = Utilities.CreateWindowsWindowInfo(Handle);
            context = new GraphicsContext(mode, windowInfo, major, minor, flags);
            context.MakeCurrent(windowInfo);
            (context as IGraphicsContextInternal)?.LoadAll();
            base.OnHandleCreated(e);
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            context?.Dispose();
            context = null;
            windowInfo?.Dispose();
            windowInfo = null;
            base.OnHandleDestroyed(e);
        }

        protected override void OnResize(EventArgs e)
        {
            context?.Update(windowInfo);
            base.OnResize(e);
        }
    }
}
