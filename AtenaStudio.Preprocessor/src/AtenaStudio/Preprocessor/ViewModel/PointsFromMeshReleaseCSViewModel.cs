/*
 * Dialog view model for releasing points from a mesh. It drives the shared
 * PointsFromMeshReleaseCommand instance and attaches a geometry selection panel that shows only
 * the point selector. OK applies the command and then exits it. Apply applies it and keeps it
 * running. Cancel exits without applying. Each button then hands over to the base dialog
 * behaviour.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Enums;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class PointsFromMeshReleaseCSViewModel : PreDialogViewModel
    {
        private PointsFromMeshReleaseCommand _cadCommand;

        private GeometrySelectTemplateViewModel _geometrySelectTemplateViewModel;

        public PointsFromMeshReleaseCSViewModel()
        {
            // The command is a shared instance, so every dialog created from this class works on
            // the same command state.
            _cadCommand = PointsFromMeshReleaseCommand.Instance;

            // The panel gets the command so it can make selections for it; only point selection is
            // visible.
            _geometrySelectTemplateViewModel = new GeometrySelectTemplateViewModel(_cadCommand)
            {
                SelectPointsVisibility = Visibility.Visible,
                SelectCurvesVisibility = Visibility.Collapsed,
                SelectSurfacesVisibility = Visibility.Collapsed,
                SelectSolidsVisibility = Visibility.Collapsed,
                SelectInterfaces2dVisibility = Visibility.Collapsed,
                SelectInterfaces3dVisibility = Visibility.Collapsed
            };
        }

        protected override void OKExecute()
        {
            // Apply comes before Exit so the current selection is applied before the command is
            // left.
            _cadCommand.Apply();
            _cadCommand.Exit();
            base.OKExecute();
        }

        protected override void ApplyExecute()
        {
            _cadCommand.Apply();
            base.ApplyExecute();
        }

        protected override void CancelExecute()
        {
            _cadCommand.Exit();
            base.CancelExecute();
        }

        public GeometrySelectTemplateViewModel GeometrySelectTemplateViewModel
        {
            get { return _geometrySelectTemplateViewModel; }
        }

        protected override void Dispose(bool dispose)
        {
            // The selection panel was created by this view model, so it is disposed here before
            // the base cleanup.
            _geometrySelectTemplateViewModel.Dispose();
            base.Dispose(dispose);
        }
    }
}
