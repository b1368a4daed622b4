// Stand-in for Elistia.DotNetRtfWriter: builds a document of paragraphs, tables and PNG pictures
// and saves it as a real .rtf file. Only the members the report writer calls. Sizes are in points.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Elistia.DotNetRtfWriter
{
	public enum PaperSize { A4, Letter, A3 }
	public enum PaperOrientation { Portrait, Landscape }
	public enum Lcid { English_UnitedStates = 1033, English_UnitedKingdom = 2057 }
	public enum Align { None, Left, Right, Center, FullyJustify, Distributed }
	public enum AlignVertical { Top, Middle, Bottom }
	public enum Direction { Top = 0, Right = 1, Bottom = 2, Left = 3 }
	public enum BorderStyle { None, Single, Dotted, Dashed, Double }
	public enum FontStyleFlag { Bold, Italic, Underline }

	public class RtfColor
	{
		public RtfColor(int red, int green, int blue)
		{
			Red = red; Green = green; Blue = blue;
		}

		public RtfColor(System.Drawing.Color color) : this(color.R, color.G, color.B) { }

		public int Red { get; }
		public int Green { get; }
		public int Blue { get; }
	}

	/// <summary>Index of a colour in the document's colour table.</summary>
	public class ColorDescriptor
	{
		internal ColorDescriptor(int index) { Value = index; }
		public int Value { get; }
	}

	public class Margins
	{
		private readonly float[] values = new float[4];
		public float this[Direction d] { get => values[(int)d]; set => values[(int)d] = value; }
	}

	public class FontStyle
	{
		private readonly HashSet<FontStyleFlag> flags = new HashSet<FontStyleFlag>();
		public void addStyle(FontStyleFlag flag) => flags.Add(flag);
		public void removeStyle(FontStyleFlag flag) => flags.Remove(flag);
		public bool containsStyle(FontStyleFlag flag) => flags.Contains(flag);
	}

	public class RtfCharFormat
	{
		public float FontSize { get; set; } = -1;
		public FontStyle FontStyle { get; } = new FontStyle();

		internal string Codes()
		{
			var sb = new StringBuilder();
			if (FontSize > 0) sb.Append(@"\fs").Append((int)Math.Round(FontSize * 2));
			if (FontStyle.containsStyle(FontStyleFlag.Bold)) sb.Append(@"\b");
			if (FontStyle.containsStyle(FontStyleFlag.Italic)) sb.Append(@"\i");
			if (FontStyle.containsStyle(FontStyleFlag.Underline)) sb.Append(@"\ul");
			return sb.ToString();
		}
	}

	public abstract class RtfBlock
	{
		public Align Alignment { get; set; } = Align.None;
		public Margins Margins { get; } = new Margins();
		public bool StartNewPage { get; set; }

		internal abstract void Render(StringBuilder sb);

		internal static string Twips(float points) => ((int)Math.Round(points * 20)).ToString();

		internal string AlignCode()
		{
			switch (Alignment)
			{
				case Align.Right: return @"\qr";
				case Align.Center: return @"\qc";
				case Align.FullyJustify: return @"\qj";
				case Align.Distributed: return @"\qd";
				default: return @"\ql";
			}
		}

		internal string ParagraphSpacing()
		{
			return @"\sb" + Twips(Margins[Direction.Top]) + @"\sa" + Twips(Margins[Direction.Bottom]) +
				@"\li" + Twips(Margins[Direction.Left]) + @"\ri" + Twips(Margins[Direction.Right]);
		}
	}

	public class RtfParagraph : RtfBlock
	{
		private string text = string.Empty;
		private readonly List<RtfCharFormat> formats = new List<RtfCharFormat>();

		public void setText(string text) => this.text = text ?? string.Empty;
		public string Text => text;

		/// <summary>A character format applied to the whole paragraph.</summary>
		public RtfCharFormat addCharFormat()
		{
			var format = new RtfCharFormat();
			formats.Add(format);
			return format;
		}

		internal override void Render(StringBuilder sb)
		{
			if (StartNewPage) sb.Append(@"\page ");
			sb.Append(@"\pard\plain").Append(AlignCode()).Append(ParagraphSpacing());
			RenderContent(sb);
			sb.Append(@"\par").AppendLine();
		}

		// The paragraph's text in a group, without paragraph mark (also used inside table cells).
		internal void RenderContent(StringBuilder sb)
		{
			sb.Append('{');
			foreach (var f in formats) sb.Append(f.Codes());
			sb.Append(' ').Append(Escape(text)).Append('}');
		}

		internal static string Escape(string s)
		{
			var sb = new StringBuilder();
			foreach (char c in s)
			{
				switch (c)
				{
					case '\\': sb.Append(@"\\"); break;
					case '{': sb.Append(@"\{"); break;
					case '}': sb.Append(@"\}"); break;
					case '\t': sb.Append(@"\tab "); break;
					case '\r': break;
					case '\n': sb.Append(@"\line "); break;
					default:
						if (c < 128) sb.Append(c);
						else sb.Append(@"\u").Append((short)c).Append('?');
						break;
				}
			}
			return sb.ToString();
		}
	}

	/// <summary>A PNG picture, scaled to Width x Heigth points.</summary>
	public class RtfImage : RtfBlock
	{
		private readonly byte[] data;
		private readonly int pixelWidth, pixelHeight;
		private float width, height;

		/// <summary>
		/// Only PNG data is accepted here, whereas DotNetRtfWriter also takes JPEG and GIF
		/// pictures.
		/// </summary>
		internal RtfImage(Stream stream)
		{
			var ms = new MemoryStream();
			stream.Position = 0;
			stream.CopyTo(ms);
			data = ms.ToArray();
			// PNG: width and height are big-endian integers in the IHDR chunk at bytes 16 and 20.
			if (data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
				throw new ArgumentException("Only PNG pictures are supported.");
			pixelWidth = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			pixelHeight = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			width = pixelWidth * 0.75f;
			height = pixelHeight * 0.75f;
			StartNewPara = true;
		}

		public bool KeepAspectRatio { get; set; } = true;
		public bool StartNewPara { get; set; }

		public float Width
		{
			get => width;
			set
			{
				if (KeepAspectRatio && pixelWidth > 0) height = value * pixelHeight / pixelWidth;
				width = value;
			}
		}

		public float Heigth
		{
			get => height;
			set
			{
				if (KeepAspectRatio && pixelHeight > 0) width = value * pixelWidth / pixelHeight;
				height = value;
			}
		}

		internal override void Render(StringBuilder sb)
		{
			if (StartNewPage) sb.Append(@"\page ");
			if (StartNewPara) sb.Append(@"\pard\plain").Append(AlignCode()).Append(ParagraphSpacing());
			sb.Append(@"{\pict\pngblip\picw").Append(pixelWidth).Append(@"\pich").Append(pixelHeight)
				.Append(@"\picwgoal").Append(Twips(width)).Append(@"\pichgoal").Append(Twips(height)).AppendLine();
			for (int i = 0; i < data.Length; i++)
			{
				sb.Append(data[i].ToString("x2"));
				if (i % 64 == 63) sb.AppendLine();
			}
			sb.Append('}');
			// Pictures that do not start a paragraph sit side by side; a space keeps them apart.
			sb.Append(StartNewPara ? @"\par" : " ").AppendLine();
		}
	}

	/// <summary>Paragraphs of the page header or footer.</summary>
	public class RtfHeaderFooter
	{
		private readonly List<RtfParagraph> paragraphs = new List<RtfParagraph>();

		public RtfParagraph addParagraph()
		{
			var p = new RtfParagraph();
			paragraphs.Add(p);
			return p;
		}

		internal void Render(StringBuilder sb, string keyword)
		{
			if (paragraphs.Count == 0) return;
			sb.Append('{').Append(keyword).Append(' ');
			foreach (var p in paragraphs) p.Render(sb);
			sb.Append('}').AppendLine();
		}
	}

	public class RtfDocument
	{
		private readonly float pageWidth, pageHeight;
		private readonly PaperOrientation orientation;
		private readonly Lcid lcid;
		/// <summary>
		/// The page margins are fixed at 50 points on every side in this stub, whereas
		/// DotNetRtfWriter lets the document's margins be set.
		/// </summary>
		private readonly float margin = 50f;
		private readonly List<RtfColor> colors = new List<RtfColor>();
		private readonly List<RtfBlock> blocks = new List<RtfBlock>();

		public RtfDocument(PaperSize paperSize, PaperOrientation paperOrientation, Lcid lcid)
		{
			switch (paperSize)
			{
				case PaperSize.Letter: pageWidth = 612; pageHeight = 792; break;
				case PaperSize.A3: pageWidth = 842; pageHeight = 1191; break;
				default: pageWidth = 595; pageHeight = 842; break;
			}
			if (paperOrientation == PaperOrientation.Landscape)
			{
				float t = pageWidth; pageWidth = pageHeight; pageHeight = t;
			}
			orientation = paperOrientation;
			this.lcid = lcid;
		}

		public RtfHeaderFooter Header { get; } = new RtfHeaderFooter();
		public RtfHeaderFooter Footer { get; } = new RtfHeaderFooter();

		/// <summary>Width between the page margins, in points.</summary>
		internal float TextWidth => pageWidth - 2 * margin;

		public ColorDescriptor createColor(RtfColor color)
		{
			int i = colors.FindIndex(c => c.Red == color.Red && c.Green == color.Green && c.Blue == color.Blue);
			if (i < 0)
			{
				colors.Add(color);
				i = colors.Count - 1;
			}
			// Index 0 of the table is the automatic colour.
			return new ColorDescriptor(i + 1);
		}

		public ColorDescriptor createColor(System.Drawing.Color color) => createColor(new RtfColor(color));

		public RtfParagraph addParagraph()
		{
			var p = new RtfParagraph();
			blocks.Add(p);
			return p;
		}

		public RtfTable addTable(int rowCount, int colCount, float fontSize)
		{
			var t = new RtfTable(rowCount, colCount, fontSize, TextWidth);
			blocks.Add(t);
			return t;
		}

		public RtfImage addImage(Stream stream)
		{
			var image = new RtfImage(stream);
			blocks.Add(image);
			return image;
		}

		public string render()
		{
			var sb = new StringBuilder();
			sb.Append(@"{\rtf1\ansi\ansicpg1252\deff0\deflang").Append((int)lcid).AppendLine();
			// The font table holds only Arial, because this stub offers no way to add fonts,
			// unlike DotNetRtfWriter's createFont.
			sb.AppendLine(@"{\fonttbl{\f0\fswiss\fcharset0 Arial;}}");
			sb.Append(@"{\colortbl ;");
			foreach (var c in colors) sb.Append(@"\red").Append(c.Red).Append(@"\green").Append(c.Green).Append(@"\blue").Append(c.Blue).Append(';');
			sb.AppendLine("}");
			sb.Append(@"\paperw").Append(RtfBlock.Twips(pageWidth)).Append(@"\paperh").Append(RtfBlock.Twips(pageHeight))
				.Append(@"\margl").Append(RtfBlock.Twips(margin)).Append(@"\margr").Append(RtfBlock.Twips(margin))
				.Append(@"\margt").Append(RtfBlock.Twips(margin)).Append(@"\margb").Append(RtfBlock.Twips(margin));
			if (orientation == PaperOrientation.Landscape) sb.Append(@"\landscape");
			sb.AppendLine();
			Header.Render(sb, @"\header");
			Footer.Render(sb, @"\footer");
			foreach (var b in blocks) b.Render(sb);
			sb.AppendLine("}");
			return sb.ToString();
		}

		public void save(string path)
		{
			File.WriteAllText(path, render(), Encoding.ASCII);
		}
	}
}
