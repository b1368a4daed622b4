/*
 * Code-behind for a dialog that undoes several recorded steps at once. Picking a record selects it
 * and every record above it, stores its index, and arms the apply button with a (false, index)
 * parameter. Applying runs the multiple-undo command, refreshes the undo state and clears the
 * selection.
 */
using System.Windows;
using System.Windows.Controls;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class UndoDialog
    {
        private int _index;

        public UndoDialog()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            // Binds to the shared UndoRedo instance; apply stays disabled until a record is
            // picked.
            DataContext = UndoRedo.Instance;
            applyButton.IsEnabled = false;
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listView = sender as ListView;

            // A click arrives here with a real index. Clearing the selection then raises this
            // handler again with -1, which the else branch turns into a block selection.
            if (listView.SelectedIndex != -1)
            {
                applyButton.CommandParameter = new System.Tuple<bool, int>(false, listView.SelectedIndex);
                applyButton.IsEnabled = true;
                _index = listView.SelectedIndex;
                listView.UnselectAll();
            }
            else
            {
                if (listView.Items.Count > 0)
                {
                    // The handler is detached while items are added so each addition does not
                    // re-enter it; picking index 2 selects items 0, 1 and 2.
                    listView.SelectionChanged -= ListView_SelectionChanged;
                    for (int i = 0; i <= _index; ++i)
                    {
                        listView.SelectedItems.Add(listView.Items[i]);
                    }
                    listView.SelectionChanged += ListView_SelectionChanged;
                }
                applyButton.IsEnabled = true;
            }
        }

        private void applyButton_Click(object sender, RoutedEventArgs e)
        {
            UndoMultipleCommand.Instance.Execute(applyButton.CommandParameter);
            (DataContext as UndoRedo).UpdateAllProperties();
            // -1 marks that no record is picked.
            _index = -1;
            // Detached while clearing so that clearing the selection does not re-enter the
            // handler.
            recordsList.SelectionChanged -= ListView_SelectionChanged;
            recordsList.SelectedItems.Clear();
            recordsList.SelectionChanged += ListView_SelectionChanged;
            applyButton.IsEnabled = false;
        }
    }
}
