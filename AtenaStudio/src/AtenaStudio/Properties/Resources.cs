/*
 * Gives the studio typed access to its resources. Text and layout strings are looked up by key
 * through one ResourceManager, created on first use, in the culture held by Culture. Files are
 * read whole from manifest resources embedded in the same assembly. Each byte property reads its
 * file again on every access, so a caller that needs the bytes often should keep them.
 */
using System.Globalization;
using System.IO;
using System.Resources;

namespace AtenaStudio.Properties
{
    /// <summary>
    /// The studio's resources: texts and default window layouts (Resources.resx), the scene's
    /// cursors and the input file highlighting (embedded files beside it).
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Left null until the ResourceManager property is first read; that read creates the
        /// manager and keeps it here.
        /// </summary>
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager =>
            resourceManager ?? (resourceManager = new ResourceManager("AtenaStudio.Properties.Resources", typeof(Resources).Assembly));

        /// <summary>
        /// While this is null, GetString looks strings up for the current UI culture.
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        internal static string MainWindow_Title => ResourceManager.GetString("MainWindow_Title", Culture);
        internal static string PreprocessorLayout => ResourceManager.GetString("PreprocessorLayout", Culture);
        internal static string RuntimeLayout => ResourceManager.GetString("RuntimeLayout", Culture);
        internal static string PostprocessorLayout => ResourceManager.GetString("PostprocessorLayout", Culture);

        internal static byte[] RotateCursor => readFile("RotateCursor.cur");
        internal static byte[] ZoomCursor => readFile("ZoomCursor.cur");
        internal static byte[] InpFileHighlighting => readFile("InpFileHighlighting.xshd");

        private static byte[] readFile(string name)
        {
            // The resource name is the fixed prefix plus the file name; for example,
            // "RotateCursor.cur" becomes "AtenaStudio.Properties.RotateCursor.cur". When no
            // resource has that name, the stream is null and the copy below throws.
            using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("AtenaStudio.Properties." + name))
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
