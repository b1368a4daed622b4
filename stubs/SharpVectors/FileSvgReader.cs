// Stand-in for SharpVectors (SharpVectors.Converters.FileSvgReader, SharpVectors.Renderers.Wpf.WpfDrawingSettings;
// not served): reads an SVG file into a WPF DrawingGroup. The picture is rendered by the served Svg package.
// Only the members the code calls.
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SharpVectors.Renderers.Wpf;

namespace SharpVectors.Renderers.Wpf
{
    public class WpfDrawingSettings
    {
    }
}

namespace SharpVectors.Converters
{
    public class FileSvgReader
    {
        private readonly WpfDrawingSettings settings;

        public FileSvgReader(WpfDrawingSettings settings)
        {
            this.settings = settings;
        }

        /// <summary>The file's picture, or null when the file is missing or holds no picture.</summary>
        public DrawingGroup Read(string svgFileName)
        {
            if (string.IsNullOrEmpty(svgFileName) || !File.Exists(svgFileName))
                return null;

            var document = Svg.SvgDocument.Open(svgFileName);
            using (var bitmap = document.Draw())
            {
                if (bitmap == null)
                    return null;
                using (var stream = new MemoryStream())
                {
                    bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                    stream.Position = 0;
                    var image = BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    var group = new DrawingGroup();
                    group.Children.Add(new ImageDrawing(image, new Rect(0, 0, bitmap.Width, bitmap.Height)));
                    group.Freeze();
                    return group;
                }
            }
        }
    }
}
