// Stand-in for Elistia.DotNetRtfWriter: tables (rows of cells, merged cells, borders, header rows).
using System;
using System.Collections.Generic;
using System.Text;

namespace Elistia.DotNetRtfWriter
{
	public class RtfTableCell
	{
		private readonly List<RtfParagraph> paragraphs = new List<RtfParagraph>();

		internal RtfTableCell(float width) { Width = width; }

		public float Width { get; set; }
		public Align Alignment { get; set; } = Align.None;
		public AlignVertical AlignmentVertical { get; set; } = AlignVertical.Top;

		// Merging: the first cell spans; the others are covered by it.
		internal RtfTableCell MergedInto;
		internal int RowSpan = 1, ColSpan = 1;

		public RtfParagraph addParagraph()
		{
			var p = new RtfParagraph();
			paragraphs.Add(p);
			return p;
		}

		internal void RenderContent(StringBuilder sb, float fontSize)
		{
			if (paragraphs.Count == 0)
			{
				sb.Append(@"\pard\intbl\fs").Append((int)Math.Round(fontSize * 2)).Append(@"\cell").AppendLine();
				return;
			}
			for (int i = 0; i < paragraphs.Count; i++)
			{
				var p = paragraphs[i];
				if (p.Alignment == Align.None) p.Alignment = Alignment;
				sb.Append(@"\pard\intbl\plain\fs").Append((int)Math.Round(fontSize * 2)).Append(p.AlignCode()).Append(p.ParagraphSpacing());
				p.RenderContent(sb);
				sb.Append(i == paragraphs.Count - 1 ? @"\cell" : @"\par").AppendLine();
			}
		}
	}

	public class RtfTable : RtfBlock
	{
		private readonly RtfTableCell[,] cells;
		private readonly int rows, cols;
		private readonly float fontSize;
		private BorderStyle outerStyle = BorderStyle.Single, innerStyle = BorderStyle.Single;
		private float outerWidth = 1, innerWidth = 1;
		private ColorDescriptor outerColor, innerColor, headerOuterColor, headerInnerColor;

		internal RtfTable(int rowCount, int colCount, float fontSize, float width)
		{
			rows = rowCount;
			cols = colCount;
			this.fontSize = fontSize;
			cells = new RtfTableCell[rows, cols];
			for (int r = 0; r < rows; r++)
				for (int c = 0; c < cols; c++)
					cells[r, c] = new RtfTableCell(width / Math.Max(1, cols));
		}

		public int MainHeaderRowsCount { get; set; }
		public int SubHeaderRowsCount { get; set; }
		public int SubSubHeaderRowsCount { get; set; }
		/// <summary>The first rows, repeated at the top of each page.</summary>
		public int TitleRowCount { get; set; }
		public ColorDescriptor RowBackgroundColour { get; set; }
		public ColorDescriptor MainHeaderBackgroundColour { get; set; }
		public ColorDescriptor SubHeaderBackgroundColour { get; set; }
		public ColorDescriptor SubSubHeaderBackgroundColour { get; set; }

		public RtfTableCell cell(int row, int col) => cells[row, col];

		public void setOuterBorder(BorderStyle style, float width, ColorDescriptor color)
		{
			outerStyle = style; outerWidth = width; outerColor = color;
		}

		public void setInnerBorder(BorderStyle style, float width, ColorDescriptor color)
		{
			innerStyle = style; innerWidth = width; innerColor = color;
		}

		/// <summary>Border colours of the header rows: outside and between cells.</summary>
		public void setHeaderBorderColors(ColorDescriptor outer, ColorDescriptor inner)
		{
			headerOuterColor = outer; headerInnerColor = inner;
		}

		/// <summary>Joins rowSpan x colSpan cells into the top-left one, which is returned.</summary>
		public RtfTableCell merge(int topRow, int leftCol, int rowSpan, int colSpan)
		{
			// Unlike the library's merge, this stub checks nothing. Spans running off the table
			// fail with the array's IndexOutOfRangeException, a span below 1 is stored as given,
			// and merging over cells already merged just repoints their MergedInto. The library
			// throws its own exception for out-of-range rows, columns or spans, and for cells that
			// are already merged.
			var first = cells[topRow, leftCol];
			first.RowSpan = rowSpan;
			first.ColSpan = colSpan;
			for (int r = topRow; r < topRow + rowSpan; r++)
				for (int c = leftCol; c < leftCol + colSpan; c++)
					if (r != topRow || c != leftCol)
						cells[r, c].MergedInto = first;
			return first;
		}

		private static string border(string side, BorderStyle style, float width, ColorDescriptor color)
		{
			if (style == BorderStyle.None)
				return side;
			string kind = style == BorderStyle.Dotted ? @"\brdrdot" : style == BorderStyle.Dashed ? @"\brdrdash" : style == BorderStyle.Double ? @"\brdrdb" : @"\brdrs";
			return side + kind + @"\brdrw" + Twips(width) + (color != null ? @"\brdrcf" + color.Value : string.Empty);
		}

		private ColorDescriptor background(int row)
		{
			if (row < MainHeaderRowsCount) return MainHeaderBackgroundColour ?? RowBackgroundColour;
			if (row < MainHeaderRowsCount + SubHeaderRowsCount) return SubHeaderBackgroundColour ?? RowBackgroundColour;
			if (row < MainHeaderRowsCount + SubHeaderRowsCount + SubSubHeaderRowsCount) return SubSubHeaderBackgroundColour ?? RowBackgroundColour;
			return RowBackgroundColour;
		}

		internal override void Render(StringBuilder sb)
		{
			if (StartNewPage) sb.Append(@"\page ");
			// Space above the table.
			sb.Append(@"\pard\plain\sa0\sb0\fs2\sl").Append(Twips(Math.Max(1, Margins[Direction.Top]))).Append(@"\slmult0\par").AppendLine();
			for (int r = 0; r < rows; r++)
			{
				bool header = r < TitleRowCount;
				var outer = header && headerOuterColor != null ? headerOuterColor : outerColor;
				var inner = header && headerInnerColor != null ? headerInnerColor : innerColor;
				sb.Append(@"\trowd\trgaph60");
				if (Alignment == Align.Center) sb.Append(@"\trqc");
				else if (Alignment == Align.Right) sb.Append(@"\trqr");
				if (header) sb.Append(@"\trhdr");
				float right = 0;
				for (int c = 0; c < cols; c++)
				{
					var cell = cells[r, c];
					var owner = cell.MergedInto ?? cell;
					bool vMergeFirst = cell.MergedInto == null && cell.RowSpan > 1;
					bool vMergeNext = cell.MergedInto != null && r != rowOf(owner);
					bool hMergeFirst = cell.MergedInto == null && cell.ColSpan > 1;
					bool hMergeNext = cell.MergedInto != null && !vMergeNext;
					if (vMergeFirst) sb.Append(@"\clvmgf");
					if (vMergeNext) sb.Append(@"\clvmrg");
					if (hMergeFirst) sb.Append(@"\clmgf");
					if (hMergeNext) sb.Append(@"\clmrg");
					sb.Append(owner.AlignmentVertical == AlignVertical.Middle ? @"\clvertalc" : owner.AlignmentVertical == AlignVertical.Bottom ? @"\clvertalb" : @"\clvertalt");
					sb.Append(border(@"\clbrdrt", r == 0 ? outerStyle : innerStyle, r == 0 ? outerWidth : innerWidth, r == 0 ? outer : inner));
					sb.Append(border(@"\clbrdrb", r == rows - 1 ? outerStyle : innerStyle, r == rows - 1 ? outerWidth : innerWidth, r == rows - 1 ? outer : inner));
					sb.Append(border(@"\clbrdrl", c == 0 ? outerStyle : innerStyle, c == 0 ? outerWidth : innerWidth, c == 0 ? outer : inner));
					sb.Append(border(@"\clbrdrr", c == cols - 1 ? outerStyle : innerStyle, c == cols - 1 ? outerWidth : innerWidth, c == cols - 1 ? outer : inner));
					var bg = background(r);
					if (bg != null) sb.Append(@"\clcbpat").Append(bg.Value);
					right += cell.Width;
					sb.Append(@"\cellx").Append(Twips(right));
				}
				sb.AppendLine();
				for (int c = 0; c < cols; c++)
				{
					var cell = cells[r, c];
					if (cell.MergedInto != null)
						sb.Append(@"\pard\intbl\cell").AppendLine();
					else
						cell.RenderContent(sb, fontSize);
				}
				sb.Append(@"\row").AppendLine();
			}
			sb.Append(@"\pard\plain\sa0\sb0\fs2\sl").Append(Twips(Math.Max(1, Margins[Direction.Bottom]))).Append(@"\slmult0\par").AppendLine();
		}

		private int rowOf(RtfTableCell cell)
		{
			for (int r = 0; r < rows; r++)
				for (int c = 0; c < cols; c++)
					if (cells[r, c] == cell) return r;
			return -1;
		}
	}
}
