using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace AtenaStudio.Utils
{
    /// <summary>
    /// Screen pictures for the e-mail notices: a part of the screen as a bitmap, and a bitmap as
    /// the bytes of an image file.
    /// </summary>
    public static class ScreenCapture
    {
        public static Bitmap GetScreenShot(int left, int top, int width, int height)
        {
            var bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
            {
                graphics.CopyFromScreen(left, top, 0, 0, new Size(width, height), CopyPixelOperation.SourceCopy);
            }
            return bitmap;
        }

        public static byte[] BitmapToByteArray(Bitmap image, ImageFormat imageFormat)
        {
            using (var stream = new MemoryStream())
            {
                image.Save(stream, imageFormat);
                return stream.ToArray();
            }
        }
    }
}
