/*
 * A WPF user control that loads its XAML layout and resizes heatDataGrid each time the grid that
 * hosts it changes size.
 */
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class BcMoistureTemperatureBoundaryControl : UserControl
    {
        public BcMoistureTemperatureBoundaryControl()
        {
            InitializeComponent();
        }

        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var grid = sender as Grid;
            // Taking the left margin off the grid's actual width fills the remaining space, e.g. a
            // 500-wide grid and a 10 left margin give 490.
            heatDataGrid.Width = grid.ActualWidth - heatDataGrid.Margin.Left;
        }
    }
}
