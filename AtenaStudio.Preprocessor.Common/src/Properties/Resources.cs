using System;
using System.IO;

namespace AtenaStudio.Preprocessor.Properties
{
    /// <summary>
    /// Binary resources of the pre-processor: the model view's cursors and the editor highlighting
    /// rules. Each is a file in Properties/Resources, embedded under the name
    /// AtenaStudio.Preprocessor.Properties.{file name}; a file that is not there gives no bytes.
    /// </summary>
    public static class Resources
    {
        public static byte[] InpFileHighlighting { get { return Get("InpFileHighlighting.xshd"); } }

        public static byte[] PythonHighlighting { get { return Get("PythonHighlighting.xshd"); } }

        public static byte[] Locate { get { return Get("Locate.cur"); } }

        public static byte[] RotateCursor { get { return Get("RotateCursor.cur"); } }

        public static byte[] VoidCross { get { return Get("VoidCross.cur"); } }

        public static byte[] ZoomCursor { get { return Get("ZoomCursor.cur"); } }

        public static byte[] ZoomIn { get { return Get("ZoomIn.cur"); } }

        public static byte[] ZoomOut { get { return Get("ZoomOut.cur"); } }

        private static byte[] Get(string fileName)
        {
            using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("AtenaStudio.Preprocessor.Properties." + fileName))
            {
                if (stream == null)
                {
                    return Array.Empty<byte>();
                }
                using (var memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    return memory.ToArray();
                }
            }
        }
    }
}
