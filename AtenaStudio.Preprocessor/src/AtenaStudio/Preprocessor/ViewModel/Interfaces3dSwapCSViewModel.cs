/*
 * Backs the dialog that swaps 3D interfaces through the singleton Interfaces3dSwapCommand. Entity
 * picking is handled by a GeometrySelectTemplateViewModel that this class builds on the same
 * command, owns, and exposes to the view. OK applies and then exits the command, Apply only
 * applies, and Cancel only exits; Dispose detaches the InteractiveCommand handlers and disposes
 * the template.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Utils;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class Interfaces3dSwapCSViewModel : PreDialogViewModel
    {
        private Interfaces3dSwapCommand _cadCommand;
        private GeometrySelectTemplateViewModel _geometrySelectTemplateViewModel;

        public Interfaces3dSwapCSViewModel()
        {
		_cadCommand = Interfaces3dSwapCommand.Instance;
            // The template is given the command itself, and of its six selector rows only the 3D
            // interfaces one is made visible.
            _geometrySelectTemplateViewModel = new GeometrySelectTemplateViewModel(_cadCommand)
            {
                SelectPointsVisibility = Visibility.Collapsed,
                SelectCurvesVisibility = Visibility.Collapsed,
                SelectSurfacesVisibility = Visibility.Collapsed,
                SelectSolidsVisibility = Visibility.Collapsed,
                SelectInterfaces2dVisibility = Visibility.Collapsed,
                SelectInterfaces3dVisibility = Visibility.Visible
            };

            InteractiveCommand.GeometrySelectionWasChanged += CADCommand_GeometrySelectionWasChanged;
            InteractiveCommand.WasApplied += CADCommand_WasApplied;
        }

        private void CADCommand_WasApplied(object sender, EventArgs e)
        {
        }

        private void CADCommand_GeometrySelectionWasChanged(object sender, EventArgs e)
        {
        }

        public void UpdateCandidates()
        {
        }

        /// <summary>
        /// Apply precedes Exit here as well, and base.OKExecute runs after both.
        /// </summary>
        protected override void OKExecute()
        {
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
		// Only Exit is called on cancel; Apply is never reached on this path.
		_cadCommand.Exit();

            base.CancelExecute();
        }

        /// <summary>
        /// Read-only, because the one template instance is created in the constructor and disposed
        /// with this view model.
        /// </summary>
        public GeometrySelectTemplateViewModel GeometrySelectTemplateViewModel { get { return _geometrySelectTemplateViewModel; } }

        protected override void Dispose(bool dispose)
        {
            InteractiveCommand.GeometrySelectionWasChanged -= CADCommand_GeometrySelectionWasChanged;
            InteractiveCommand.WasApplied -= CADCommand_WasApplied;

            // The template is created and owned here, so it is disposed before base.Dispose runs.
            _geometrySelectTemplateViewModel.Dispose();

            base.Dispose(dispose);
        }
    }
}
