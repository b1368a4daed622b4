/*
 * Temporarily highlights the beam front and top surfaces of the solids in every model view. Show
 * sets ShowTemporarilyBeamFrontTopSurfaces in each view. It then takes each solid that has both a
 * beam top and a beam front surface, saves its state, shows it, flags both surfaces as selected
 * and highlights the solid. Exit clears ActiveState.TempShowCommand first, then sets the view flag
 * off, restores the same solids and clears the surface flags. Both directions raise
 * BeamFrontTopSurfacesShowRaised and request a redraw.
 */
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using System;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class BeamFrontTopSurfacesTempShowCommand : InteractiveCommand
    {
        public event Action<bool> BeamFrontTopSurfacesShowRaised;

        #region Singleton

        /// <summary>
        /// The single shared instance, created by the static constructor; the private constructor
        /// blocks any other.
        /// </summary>
        private static readonly BeamFrontTopSurfacesTempShowCommand _instance;
        static BeamFrontTopSurfacesTempShowCommand()
        {
            _instance = new BeamFrontTopSurfacesTempShowCommand();
        }

        public static BeamFrontTopSurfacesTempShowCommand Instance => _instance;

        #endregion Singleton


        private BeamFrontTopSurfacesTempShowCommand() : base(string.Empty)
        {

        }
        protected override void StartCommand(object parameter)
        {
            // Viewport redraws are held off for the duration of base.StartCommand.
            ActiveState.CanRedrawViewports = false;
            base.StartCommand(parameter);
            ActiveState.CanRedrawViewports = true;
        }

        protected override void DoExecute(object parameter)
        {
            // A bool selects show or hide; any other parameter, including null, means show.
            if (parameter is bool)
            {
                bool show = (bool)parameter;
                if (show)
                {
                    ActiveState.TempShowCommand = this;
                    showHideBeamTopFrontSurfaces(show);
                }
                else
                    Exit();
            }
            else
            {
                ActiveState.TempShowCommand = this;
                showHideBeamTopFrontSurfaces(true);
            }
        }

        public override void Undo(CommandStamp stamp)
        {
            throw new NotImplementedException();
        }

        public override void Redo(CommandStamp stamp)
        {
            throw new NotImplementedException();
        }

        public override void Escape()
        {
            Exit();
        }

        public override void Exit()
        {
            // The temporary-show registration is cleared before the views and solids are reset,
            // the reverse of the order used in the other temporary-show commands.
            ActiveState.TempShowCommand = null;
            showHideBeamTopFrontSurfaces(false);
            base.Exit();
        }


        private void showHideBeamTopFrontSurfaces(bool show)
        {
            foreach (ModelViewViewModel avm in PreWindowManager.Instance.Anchorables.OfType<ModelViewViewModel>())
            {
                avm.PreScene.Settings.ShowTemporarilyBeamFrontTopSurfaces = show;
            }

            if (show)
            {
                // Only solids with both surfaces set are touched, because both surfaces are
                // dereferenced below.
                foreach (GmSolid sld in DataCenter.Instance.GmSolids.Where(s => s.BeamTopSurface != null && s.BeamFrontSurface != null))
                {
                    // The state is saved before Show and Highlight change it, so that RestoreState
                    // in the hide branch can undo them.
                    sld.SaveState();
                    sld.Show();
                    sld.BeamFrontSurface.IsSelectedBeamFrontSurface = true;
                    sld.BeamTopSurface.IsSelectedBeamTopSurface = true;
                    sld.Highlight();
                }
            }
            else
            {
                // The same filter as in the show branch, so the solids that still have both
                // surfaces are the ones restored.
                foreach (GmSolid sld in DataCenter.Instance.GmSolids.Where(s => s.BeamTopSurface != null && s.BeamFrontSurface != null))
                {
                    sld.RestoreState();
                    // The selection flags are cleared one by one after the solid's state is
                    // restored.
                    sld.BeamFrontSurface.IsSelectedBeamFrontSurface = false;
                    sld.BeamTopSurface.IsSelectedBeamTopSurface = false;
                }
            }
            // Listeners are notified after all solids are updated, then a redraw is requested.
            BeamFrontTopSurfacesShowRaised?.Invoke(show);
            RaiseForceToRedraw(null);
        }
    }
}
