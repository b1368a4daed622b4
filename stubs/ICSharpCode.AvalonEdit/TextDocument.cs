// Stand-in for ICSharpCode.AvalonEdit.Document (TextDocument, DocumentLine): the editor's text with line lookups.
using System;
using System.Collections.Generic;

namespace ICSharpCode.AvalonEdit.Document
{
    public class TextDocument
    {
        private readonly TextEditor owner;
        private string text = string.Empty;

        public TextDocument() { }

        public TextDocument(string initialText)
        {
            text = initialText ?? string.Empty;
        }

        internal TextDocument(TextEditor owner)
        {
            this.owner = owner;
        }

        public string Text
        {
            get => owner != null ? owner.Text ?? string.Empty : text;
            set
            {
                if (owner != null) owner.Text = value ?? string.Empty;
                else text = value ?? string.Empty;
            }
        }

        public int TextLength => Text.Length;

        public int LineCount => Lines().Count;

        /// <summary>The line with the given number (1-based).</summary>
        public DocumentLine GetLineByNumber(int number)
        {
            var lines = Lines();
            if (number < 1 || number > lines.Count) throw new ArgumentOutOfRangeException(nameof(number));
            return lines[number - 1];
        }

        /// <summary>The line holding the given offset.</summary>
        public DocumentLine GetLineByOffset(int offset)
        {
            var lines = Lines();
            if (offset < 0 || offset > TextLength) throw new ArgumentOutOfRangeException(nameof(offset));
            var found = lines[0];
            foreach (var line in lines)
                if (line.Offset <= offset) found = line;
            return found;
        }

        public string GetText(int offset, int length) => Text.Substring(offset, length);

        public string GetText(DocumentLine line) => GetText(line.Offset, line.Length);

        /// <summary>
        /// The text is split again on every call, so each lookup builds new DocumentLine objects
        /// that do not follow later edits. AvalonEdit keeps one DocumentLine per line and updates
        /// it as the text changes.
        /// </summary>
        private List<DocumentLine> Lines()
        {
            var result = new List<DocumentLine>();
            string t = Text;
            int start = 0;
            int number = 1;
            for (int i = 0; i < t.Length; i++)
            {
                if (t[i] == '\r' || t[i] == '\n')
                {
                    int delimiter = t[i] == '\r' && i + 1 < t.Length && t[i + 1] == '\n' ? 2 : 1;
                    result.Add(new DocumentLine(number++, start, i - start, delimiter));
                    i += delimiter - 1;
                    start = i + 1;
                }
            }
            result.Add(new DocumentLine(number, start, t.Length - start, 0));
            return result;
        }
    }

    public class DocumentLine
    {
        internal DocumentLine(int lineNumber, int offset, int length, int delimiterLength)
        {
            LineNumber = lineNumber;
            Offset = offset;
            Length = length;
            DelimiterLength = delimiterLength;
        }

        public int LineNumber { get; }

        public int Offset { get; }

        public int Length { get; }

        public int EndOffset => Offset + Length;

        public int TotalLength => Length + DelimiterLength;

        public int DelimiterLength { get; }
    }
}
