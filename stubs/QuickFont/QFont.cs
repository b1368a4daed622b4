// Stand-in for QuickFont 1.x (not served): QFont draws text with OpenTK's fixed-function GL calls.
// A string is rendered by System.Drawing into a texture once and kept; Print draws it as a textured quad.
// Positions are window coordinates of the current viewport (origin bottom left, y up); the position given
// to Print is the text's top-left corner. Only the members the code calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using PixelFormat = OpenTK.Graphics.OpenGL.PixelFormat;

namespace QuickFont
{
    /// <summary>
    /// Draws text in OpenTK by rendering each distinct combination of string, width and alignment
    /// once with System.Drawing into a white texture, then drawing it as a coloured quad. The call
    /// order is SetCurrentViewport, then Begin, which sets a pixel projection, blending and
    /// texturing, then any Print calls, then End, which restores the matrices and attributes.
    /// Dispose deletes the textures.
    /// </summary>
    public enum QFontAlignment
    {
        Left = 0,
        Right,
        Centre,
        Justify
    }

    public enum TextGenerationRenderHint
    {
        SizeDependent,
        AntiAlias,
        AntiAliasGridFit,
        ClearTypeGridFit,
        SystemDefault
    }

    public class QFontBuilderConfiguration
    {
        public QFontBuilderConfiguration(bool addDropShadow, bool transformToViewport)
        {
            ShadowConfig = addDropShadow;
            TransformToCurrentOrthogProjection = transformToViewport;
        }

        /// <summary>
        /// No drop shadow is ever drawn in this stub, whatever ShadowConfig or DropShadowActive
        /// say, unlike QuickFont, which builds and draws one when they are set.
        /// </summary>
        public bool ShadowConfig { get; set; }
        public bool TransformToCurrentOrthogProjection { get; set; }
        public TextGenerationRenderHint TextGenerationRenderHint { get; set; } = TextGenerationRenderHint.SizeDependent;
    }

    public class QFontRenderOptions
    {
        public Color4 Colour { get; set; } = Color4.White;
        public bool DropShadowActive { get; set; }
        public bool LockToPixel { get; set; }
    }

    public struct Viewport
    {
        public Viewport(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public float X;
        public float Y;
        public float Width;
        public float Height;
    }

    public class QFont : IDisposable
    {
        private class TextTexture
        {
            public int Id;
            public int Width;
            public int Height;
        }

        private readonly Font font;
        private readonly PrivateFontCollection fontCollection;
        private readonly TextRenderingHint renderingHint;
        private readonly Dictionary<string, TextTexture> textures = new Dictionary<string, TextTexture>();
        private Viewport viewport;

        public QFont(string fileName, float size, FontStyle style, QFontBuilderConfiguration config)
        {
            // A font file the program does not ship is taken, under the same name, from the system fonts folder.
            if (!File.Exists(fileName))
                fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), Path.GetFileName(fileName));
            fontCollection = new PrivateFontCollection();
            fontCollection.AddFontFile(fileName);
            font = new Font(fontCollection.Families[0], size, style, GraphicsUnit.Pixel);
            renderingHint = toRenderingHint(config?.TextGenerationRenderHint ?? TextGenerationRenderHint.SizeDependent, size);
            Options = new QFontRenderOptions();
        }

        public QFontRenderOptions Options { get; private set; }

        public void SetCurrentViewport(Viewport viewport)
        {
            this.viewport = viewport;
        }

        /// <summary>Sets a pixel projection for the viewport and the GL state for text; End restores it.</summary>
        public void Begin()
        {
            GL.PushAttrib(AttribMask.EnableBit | AttribMask.ColorBufferBit | AttribMask.TextureBit);
            GL.MatrixMode(MatrixMode.Projection);
            GL.PushMatrix();
            GL.LoadIdentity();
            GL.Ortho(0, viewport.Width, 0, viewport.Height, -1.0, 1.0);
            GL.MatrixMode(MatrixMode.Modelview);
            GL.PushMatrix();
            GL.LoadIdentity();
            GL.Disable(EnableCap.Lighting);
            GL.Enable(EnableCap.Texture2D);
            GL.Enable(EnableCap.Blend);
            GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
        }

        public void End()
        {
            GL.MatrixMode(MatrixMode.Modelview);
            GL.PopMatrix();
            GL.MatrixMode(MatrixMode.Projection);
            GL.PopMatrix();
            GL.MatrixMode(MatrixMode.Modelview);
            GL.PopAttrib();
        }

        public void Print(string text, float maxWidth, QFontAlignment alignment, Vector2 position)
        {
            if (string.IsNullOrEmpty(text))
                return;

            var texture = getTexture(text, maxWidth, alignment);
            float x = position.X - viewport.X;
            float y = position.Y - viewport.Y;
            if (alignment == QFontAlignment.Right)
                x -= texture.Width;
            else if (alignment == QFontAlignment.Centre)
                x -= texture.Width / 2f;
            if (Options.LockToPixel)
            {
                x = (float)Math.Round(x);
                y = (float)Math.Round(y);
            }

            GL.BindTexture(TextureTarget.Texture2D, texture.Id);
            GL.Color4(Options.Colour);
            GL.Begin(PrimitiveType.Quads);
            GL.TexCoord2(0, 0); GL.Vertex2(x, y);
            GL.TexCoord2(1, 0); GL.Vertex2(x + texture.Width, y);
            GL.TexCoord2(1, 1); GL.Vertex2(x + texture.Width, y - texture.Height);
            GL.TexCoord2(0, 1); GL.Vertex2(x, y - texture.Height);
            GL.End();
            GL.BindTexture(TextureTarget.Texture2D, 0);
        }

        public SizeF Measure(string text)
        {
            return Measure(text, float.MaxValue, QFontAlignment.Left);
        }

        public SizeF Measure(string text, float maxWidth, QFontAlignment alignment)
        {
            using (var bitmap = new Bitmap(1, 1))
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.TextRenderingHint = renderingHint;
                return graphics.MeasureString(text ?? string.Empty, font, (int)layoutWidth(maxWidth), format(alignment));
            }
        }

        public void Dispose()
        {
            foreach (var texture in textures.Values)
                GL.DeleteTexture(texture.Id);
            textures.Clear();
            font.Dispose();
            fontCollection.Dispose();
        }

        /// <summary>White text on transparent ground, so GL.Color4 gives it its colour.</summary>
        private TextTexture getTexture(string text, float maxWidth, QFontAlignment alignment)
        {
            // Textures stay cached until Dispose, one per distinct text, width and alignment,
            // whereas QuickFont draws each glyph from shared glyph textures.
            string key = text + "\u0001" + maxWidth + "\u0001" + (int)alignment;
            if (textures.TryGetValue(key, out var texture))
                return texture;

            var size = Measure(text, maxWidth, alignment);
            int width = Math.Max(1, (int)Math.Ceiling(size.Width));
            int height = Math.Max(1, (int)Math.Ceiling(size.Height));
            using (var bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.Transparent);
                    graphics.TextRenderingHint = renderingHint;
                    graphics.DrawString(text, font, Brushes.White, new RectangleF(0, 0, width, height), format(alignment));
                }

                var data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly,
                    System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                texture = new TextTexture { Id = GL.GenTexture(), Width = width, Height = height };
                GL.BindTexture(TextureTarget.Texture2D, texture.Id);
                GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
                GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
                GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, width, height, 0,
                    PixelFormat.Bgra, PixelType.UnsignedByte, data.Scan0);
                bitmap.UnlockBits(data);
            }

            textures[key] = texture;
            return texture;
        }

        private static float layoutWidth(float maxWidth)
        {
            return maxWidth <= 0 || maxWidth > 100000f ? 100000f : maxWidth;
        }

        private static StringFormat format(QFontAlignment alignment)
        {
            var format = new StringFormat(StringFormat.GenericTypographic) { FormatFlags = StringFormatFlags.MeasureTrailingSpaces };
            // Justify falls through to Near, so justified text comes out left-aligned here, unlike
            // QuickFont, which spreads each line to fill the width.
            format.Alignment = alignment == QFontAlignment.Right ? StringAlignment.Far
                : alignment == QFontAlignment.Centre ? StringAlignment.Center : StringAlignment.Near;
            return format;
        }

        private static TextRenderingHint toRenderingHint(TextGenerationRenderHint hint, float size)
        {
            switch (hint)
            {
                case TextGenerationRenderHint.AntiAlias: return TextRenderingHint.AntiAlias;
                case TextGenerationRenderHint.AntiAliasGridFit: return TextRenderingHint.AntiAliasGridFit;
                case TextGenerationRenderHint.ClearTypeGridFit: return TextRenderingHint.ClearTypeGridFit;
                case TextGenerationRenderHint.SystemDefault: return TextRenderingHint.SystemDefault;
                default: return size <= 12 ? TextRenderingHint.ClearTypeGridFit : TextRenderingHint.AntiAlias;
            }
        }
    }
}
