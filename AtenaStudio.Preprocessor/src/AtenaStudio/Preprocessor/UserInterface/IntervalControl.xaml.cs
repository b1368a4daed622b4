/*
 * Code-behind for an interval control that limits typed text to digits and keeps the delete
 * button's command parameter matched to the grid selection.
 */
using AtenaStudio.Preprocessor.ViewModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for IntervalControl.xaml
    /// </summary>
    public partial class IntervalControl : UserControl
    {
        public IntervalControl()
        {
            InitializeComponent();
        }

        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+");
            // Setting Handled to true drops the typed text: "42" has no non-digit and passes,
            // while "4.2" or "-" matches and is rejected.
            e.Handled = regex.IsMatch(e.Text);
        }

        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataGrid d = sender as DataGrid;
            if (d != null)
            {
                // OfType is deferred and skips rows that are not AmIntervalLoadCaseViewModel; a
                // non-DataGrid sender leaves the parameter unchanged.
                deleteIntervalsButton.CommandParameter = d.SelectedItems.OfType<AmIntervalLoadCaseViewModel>();
            }
        }
    }
}
