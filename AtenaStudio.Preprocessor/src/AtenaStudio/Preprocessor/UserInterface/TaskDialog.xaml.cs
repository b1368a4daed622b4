/*
 * Code-behind for the task dialog: it loads its XAML, calls MainWindow.SetOwnerAndIconOf, and on
 * grid selection changes enables the copy, delete, up and down buttons with the selected
 * interval's Id.
 */
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for TaskDialog.xaml
    /// </summary>
    public partial class TaskDialog : Window
    {
        public TaskDialog()
        {
            InitializeComponent();
            MainWindow.SetOwnerAndIconOf(this);
        }

        private void Intervals_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataGrid dg = sender as DataGrid;

            // No selection disables all four buttons; with two or more rows neither branch runs,
            // so the buttons keep their previous state and parameter.
            if (dg.SelectedItems.Count == 0)
            {
                copyButton.IsEnabled  = false;
                deleteButton.IsEnabled = false;
                upButton.IsEnabled = false;
                downButton.IsEnabled = false;
            }
            else if (dg.SelectedItems.Count == 1)
            {
                // The selected row must be an AmIntervalViewModel; selecting the row with Id 7
                // makes 7 the parameter of all four buttons.
                int id = (dg.SelectedItem as AmIntervalViewModel).Id;

                copyButton.IsEnabled = true;
                copyButton.CommandParameter = id;
                deleteButton.IsEnabled = true;
                deleteButton.CommandParameter = id;
                upButton.IsEnabled = true;
                upButton.CommandParameter = id;
                downButton.IsEnabled = true;
                downButton.CommandParameter = id;
            }
        }
    }
}
