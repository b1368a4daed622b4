// Stand-in for ICSharpCode.AvalonEdit.TextEditor: a multi-line TextBox with AvalonEdit's document, line scrolling,
// line-number and highlighting properties. Highlighting is kept but not drawn.
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Highlighting;

[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit")]
[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit.Highlighting")]

namespace ICSharpCode.AvalonEdit
{
    public class TextEditor : TextBox
    {
        /// <summary>
        /// ShowLineNumbers is only stored in this stub, and the TextBox draws no line-number
        /// margin. AvalonEdit's TextEditor shows a line-number margin when this is true.
        /// </summary>
        public static readonly DependencyProperty ShowLineNumbersProperty = DependencyProperty.Register("ShowLineNumbers", typeof(bool), typeof(TextEditor));
        public static readonly DependencyProperty SyntaxHighlightingProperty = DependencyProperty.Register("SyntaxHighlighting", typeof(IHighlightingDefinition), typeof(TextEditor));
        public static readonly DependencyProperty WordWrapProperty = DependencyProperty.Register("WordWrap", typeof(bool), typeof(TextEditor),
            new PropertyMetadata(false, (d, e) => ((TextEditor)d).TextWrapping = (bool)e.NewValue ? TextWrapping.Wrap : TextWrapping.NoWrap));

        public TextEditor()
        {
            AcceptsReturn = true;
            AcceptsTab = true;
            FontFamily = new FontFamily("Consolas");
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            Document = new TextDocument(this);
        }

        /// <summary>
        /// Document is read-only in this stub and always forwards to the box's own Text.
        /// AvalonEdit's TextEditor.Document can be set to another TextDocument.
        /// </summary>
        public TextDocument Document { get; }

        public bool ShowLineNumbers { get => (bool)GetValue(ShowLineNumbersProperty); set => SetValue(ShowLineNumbersProperty, value); }

        public IHighlightingDefinition SyntaxHighlighting { get => (IHighlightingDefinition)GetValue(SyntaxHighlightingProperty); set => SetValue(SyntaxHighlightingProperty, value); }

        public bool WordWrap { get => (bool)GetValue(WordWrapProperty); set => SetValue(WordWrapProperty, value); }

        public int LineCount => Document.LineCount;

        /// <summary>Scrolls to a line (1-based).</summary>
        public new void ScrollToLine(int line) => base.ScrollToLine(System.Math.Max(0, System.Math.Min(line - 1, base.LineCount - 1)));

        /// <summary>Scrolls to a line (1-based) and column.</summary>
        public void ScrollTo(int line, int column) => ScrollToLine(line);

        public void Load(Stream stream)
        {
            using (var reader = new StreamReader(stream, Encoding.UTF8, true, 1024, true)) Text = reader.ReadToEnd();
        }

        public void Load(string fileName) => Text = File.ReadAllText(fileName);

        public void Save(Stream stream)
        {
            using (var writer = new StreamWriter(stream, Encoding.UTF8, 1024, true)) writer.Write(Text);
        }

        public void Save(string fileName) => File.WriteAllText(fileName, Text);
    }
}
