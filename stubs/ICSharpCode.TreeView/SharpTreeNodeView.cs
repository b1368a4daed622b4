// Stand-in for ICSharpCode.TreeView.SharpTreeNodeView: shows the Text of its node (the DataContext) and, while the
// node IsEditing, an in-place editor holding LoadEditText. Enter or leaving the editor ends the edit and hands the
// text to SaveEditText; Escape hands back the unchanged text.
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace ICSharpCode.TreeView
{
    public class SharpTreeNodeView : ContentControl
    {
        private readonly TextBlock textBlock = new TextBlock();
        private SharpTreeNode node;

        public SharpTreeNodeView()
        {
            textBlock.SetBinding(TextBlock.TextProperty, new Binding(nameof(SharpTreeNode.Text)));
            Content = textBlock;
            DataContextChanged += (s, e) =>
            {
                if (node != null) node.PropertyChanged -= Node_PropertyChanged;
                node = e.NewValue as SharpTreeNode;
                if (node != null) node.PropertyChanged += Node_PropertyChanged;
                ShowEditor();
            };
        }

        private void Node_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SharpTreeNode.IsEditing)) ShowEditor();
        }

        private void ShowEditor()
        {
            if (node == null || !node.IsEditing)
            {
                Content = textBlock;
                return;
            }
            var editor = new TextBox { Text = node.LoadEditText() };
            editor.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter) Commit(editor.Text);
                else if (e.Key == Key.Escape) Commit(node.LoadEditText());
                else return;
                e.Handled = true;
            };
            editor.LostKeyboardFocus += (s, e) => Commit(editor.Text);
            editor.Loaded += (s, e) => { editor.Focus(); editor.SelectAll(); };
            Content = editor;
        }

        private void Commit(string text)
        {
            if (node == null || !node.IsEditing) return;
            node.IsEditing = false;
            node.SaveEditText(text);
        }
    }
}
