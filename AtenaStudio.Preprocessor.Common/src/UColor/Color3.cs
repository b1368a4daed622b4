using System;
using OpenTK.Graphics;

namespace AtenaStudio.Preprocessor.UColor
{
    /// <summary>
    /// A named RGB colour. The value is packed into one integer as 0xRRGGBB, 8 bits per channel;
    /// for example 0xBE0032 is red 190, green 0 and blue 50.
    /// </summary>
    public sealed class Color3
    {
        public Color3(uint e, string n)
        {
            Value = e;
            Name = n;
        }

        public Color3(System.Windows.Media.Color color, string n)
            : this((uint)((color.R << 16) | (color.G << 8) | color.B), n)
        {
        }

        /// <summary>
        /// The packed 0xRRGGBB value.
        /// </summary>
        public uint Value { get; private set; }

        /// <summary>
        /// Display name; null for custom colours.
        /// </summary>
        public string Name { get; private set; }

        public byte R { get { return (byte)((Value >> 16) & 0xFF); } }
        public byte G { get { return (byte)((Value >> 8) & 0xFF); } }
        public byte B { get { return (byte)(Value & 0xFF); } }

        /// <summary>
        /// The same colour, opaque, for drawing.
        /// </summary>
        public Color4 Color4
        {
            get { return new Color4(R, G, B, (byte)255); }
        }

        public override string ToString()
        {
            return Name ?? string.Format("#{0:X6}", Value);
        }
    }
}
