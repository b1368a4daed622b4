/*
 * Button that, when clicked, deselects every geometry object, returns keyboard focus to the
 * referenced model view when one exists, and redraws all viewports.
 */
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for UnassignAllGeometryButton.xaml
    /// </summary>
    public partial class UnassignAllGeometryButton : Button
    {
        public UnassignAllGeometryButton()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.UnselectAllGmObjects();
            var vm = PreWindowManager.Instance.GetReferencedModelViewVM();
            // Either the view model or its view can be missing, so focus moves only when both
            // exist; the redraw happens in every case.
            if (vm != null && vm.ModelViewView != null)
            {
                vm.ModelViewView.Focus();
            }
            PreWindowManager.Instance.RedrawAllViewports(false, true);
        }
    }
}
