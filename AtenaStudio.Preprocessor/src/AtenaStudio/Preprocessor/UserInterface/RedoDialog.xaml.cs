/*
 * Lets the user choose how many records to redo from the UndoRedo list, then runs
 * RedoMultipleCommand with the chosen index. The selection is forced into a prefix, so clicking
 * record i highlights records 0 through i. The dialog is owned by the main window.
 */
using System.Windows;
using System.Windows.Controls;

using AtenaStudio.Preprocessor.Commands;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class RedoDialog : Window
    {
        /// <summary>
        /// Index of the last clicked record; it is reset to -1 after apply.
        /// </summary>
        private int _index;

        #region Constructors
        public RedoDialog()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            DataContext = UndoRedo.Instance;
            applyButton.IsEnabled = false;
        }
        #endregion //Constructors

        #region Methods
        /// <summary>
        /// A click sets SelectedIndex, and the index is stored in the apply parameter before
        /// UnselectAll. UnselectAll raises this event again with index -1, and that pass selects
        /// items 0 through _index with the handler detached, so adding them does not recurse. For
        /// example, clicking the third record gives the parameter (false, 2) and highlights three
        /// rows.
        /// </summary>
        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listView = sender as ListView;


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
                    listView.SelectionChanged -= ListView_SelectionChanged;
                    for (int i = 0; i <= _index; i++)
                    {
                        listView.SelectedItems.Add(listView.Items[i]);
                    }
                    listView.SelectionChanged += ListView_SelectionChanged;
                }
                applyButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Runs the redo and refreshes the bound UndoRedo properties. It then clears the selection
        /// with the handler detached, so clearing does not rebuild a prefix, and disables apply
        /// until the next click.
        /// </summary>
        private void applyButton_Click(object sender, RoutedEventArgs e)
        {
            RedoMultipleCommand.Instance.Execute(applyButton.CommandParameter);
            (DataContext as UndoRedo).UpdateAllProperties();
            _index = -1;
            recordsList.SelectionChanged -= ListView_SelectionChanged;
            recordsList.SelectedItems.Clear();
            recordsList.SelectionChanged += ListView_SelectionChanged;
            applyButton.IsEnabled = false;
        }
        #endregion //Methods
    }
}
