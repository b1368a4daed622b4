/*
 * Temporarily shows the shell top surfaces and their solids in every model view. Show sets
 * ShowTemporarilyShellTopSurfaces in each view. It saves, shows and selects every surface that has
 * a ParentShellSolid, then saves, shows and highlights every solid that has a ShellTopSurface.
 * Exit restores the saved states of the same two groups, then clears ActiveState.TempShowCommand
 * and calls base.Exit. Both directions raise ShellTopSurfacesShowRaised and request a redraw.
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
    public sealed class ShellTopSurfacesTempShowCommand : InteractiveCommand
    {
        public event Action<bool> ShellTopSurfacesShowRaised;

        #region Singleton

        /// <summary>
        /// The single shared instance, created by the static constructor; the private constructor
        /// blocks any other.
        /// </summary>
        private static readonly ShellTopSurfacesTempShowCommand _instance;
        static ShellTopSurfacesTempShowCommand()
        {
            _instance = new ShellTopSurfacesTempShowCommand();
        }

        public static ShellTopSurfacesTempShowCommand Instance => _instance;

        #endregion Singleton


        private ShellTopSurfacesTempShowCommand() : base(string.Empty)
        {

        }
        protected override void StartCommand(object parameter)
        {
            // Viewport redraws are held off while base.StartCommand runs and turned back on once
            // it returns.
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
                    showHideShellTopSurfaces(show);
                }
                else
                    Exit();
            }
            else
            {
                ActiveState.TempShowCommand = this;
                showHideShellTopSurfaces(true);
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
            // The views and entities are restored while this command is still registered as the
            // temporary-show command; the registration is cleared just before base.Exit.
            showHideShellTopSurfaces(false);
            ActiveState.TempShowCommand = null;
            base.Exit();
        }

        private void showHideShellTopSurfaces(bool show)
        {
            foreach (ModelViewViewModel avm in PreWindowManager.Instance.Anchorables.OfType<ModelViewViewModel>())
            {
                avm.PreScene.Settings.ShowTemporarilyShellTopSurfaces = show;
            }

            if (show)
            {
                // Surfaces are handled before solids; each surface's state is saved before Show
                // and Select change it.
                foreach (GmSurface srf in DataCenter.Instance.GmSurfaces.Where(s => s.ParentShellSolid != null))
                {
                    srf.SaveState();
                    srf.Show();
                    srf.Select();
                }
                // Solids owning a shell top surface are saved before being shown and highlighted,
                // so the hide branch can restore them.
                foreach (GmSolid sld in DataCenter.Instance.GmSolids.Where(s => s.ShellTopSurface != null))
                {
                    sld.SaveState();
                    sld.Show();
                    sld.Highlight();
                }
            }
            else
            {
                // The same filters as in the show branch pick the entities to restore, surfaces
                // first, then solids.
                foreach (GmSurface srf in DataCenter.Instance.GmSurfaces.Where(s => s.ParentShellSolid != null))
                {
                    srf.RestoreState();
                }
                foreach (GmSolid sld in DataCenter.Instance.GmSolids.Where(s => s.ShellTopSurface != null))
                {
                    sld.RestoreState();
                }
            }
            // Listeners receive the new state after all entities are updated, then a redraw is
            // forced.
            ShellTopSurfacesShowRaised?.Invoke(show);
            RaiseForceToRedraw(null);
        }
    }
}
