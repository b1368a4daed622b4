/*
 * Dialog over an AmFunctionViewModel DataContext. After loading, it lists the intervals whose load
 * cases refer to the function, grouped by task, and the ids of materials whose parameters refer to
 * it. When the grid selection changes, it rewrites SelectedRecordNumbers as one-based record
 * positions.
 */
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for FunctionDialog.xaml
    /// </summary>
    public partial class FunctionDialog : Window
    {
        public FunctionDialog()
        {
            this.InitializeComponent();
            MainWindow.SetOwnerAndIconOf(this);
            // Deferred to Loaded so that a DataContext set after construction is used.
            this.Loaded += this.FunctionDialog_Loaded;
        }

        private void FunctionDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Nastavení textových informací - v úvodním odstavci
            this.setupInfoText();
        }

        private void setupInfoText()
        {
            AmFunctionViewModel viewModel;
            AmFunction function;
            string intervalsText = string.Empty;

            viewModel = this.DataContext as AmFunctionViewModel;
            if (viewModel == null)
                return;

            function = viewModel.Function;

            // One group per task: task 3 with intervals 1 and 2 appends "(3," plus those ids
            // joined by ToStringSeparatedByComma plus ")"; groups are concatenated without a
            // separator.
            foreach (var e in from ld in function.ParentIntervalLoadCases group ld by ld.Interval.Task)
            {
                AmTask task = e.First().Interval.Task;
                intervalsText += $"({task.Id},{e.Select(i => i.Interval.Id).ToArray().ToStringSeparatedByComma()})";
            }

            intervalsBlock.Text = intervalsText;

            // Parametry ve funkci odkazující na materiály - ty použiju pro zobrazení informace
            IEnumerable<int> ids;

            // Owners with id 0 are skipped, and duplicate ids are kept.
            ids =
                from p in function.ParentMaterialParameters
                let m = p.ParentObject
                where m.Id != 0
                select m.Id;

            this.materialsBlock.Text = ids.ToArray().ToStringSeparatedByComma();
        }

        private void DataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            DataGrid dataGrid;
            AmFunctionViewModel viewModel;
            dataGrid = sender as DataGrid;

            viewModel = this.DataContext as AmFunctionViewModel;
            if (viewModel != null)
            {
                // Cleared first so the list mirrors only the current selection.
                viewModel.SelectedRecordNumbers.Clear();

                foreach (object selectedItem in dataGrid.SelectedItems)
                {
                    AmFunctionRecord item = selectedItem as AmFunctionRecord;
                    int index;

                    index = viewModel.FunctionRecords.IndexOf(item);
                    // Stored one-based, so the first record becomes 1; an item missing from
                    // FunctionRecords gives IndexOf -1 and is stored as 0.
                    viewModel.SelectedRecordNumbers.Add(index + 1);
                }
            }
        }
    }
}
