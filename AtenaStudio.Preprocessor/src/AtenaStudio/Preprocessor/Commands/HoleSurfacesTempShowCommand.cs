/*
 * Temporarily limits work to hole surfaces and then reverses that limit. Turning the mode on, with
 * true or any non-bool parameter, registers the singleton as ActiveState.TempShowCommand, flags
 * each model view's scene settings, saves every surface's state, unlocks the hole surfaces and
 * locks all the other surfaces. Turning it off, with false or through Escape, goes through Exit,
 * which restores every surface's saved state, clears the flag and the registration, and then calls
 * the base exit. Boundary edges and vertices are left alone.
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
    public sealed class HoleSurfacesTempShowCommand : InteractiveCommand
    {
        private static readonly HoleSurfacesTempShowCommand _instance;

        static HoleSurfacesTempShowCommand()
        {
            _instance = new HoleSurfacesTempShowCommand();
        }

        #region Public Properties

        public static HoleSurfacesTempShowCommand Instance => _instance;

        #endregion

        #region Ctor

        private HoleSurfacesTempShowCommand() : base(string.Empty) { }

        #endregion Ctor

        #region Command Methods

        protected override void StartCommand(object parameter)
        {
            // Redraws are blocked while the base start runs and are allowed again afterwards.
            ActiveState.CanRedrawViewports = false;
            base.StartCommand(parameter);
            ActiveState.CanRedrawViewports = true;
        }

        protected override void DoExecute(object parameter)
        {
            // A parameter that is not a bool is treated as a request to show; only false hides.
            if (parameter is bool)
            {
                if ((bool)parameter)
                {
                    ActiveState.TempShowCommand = this;
                    showHideHoleSurfaces(true);
                }
                else
                {
                    Exit();
                }
            }
            else
            {
                ActiveState.TempShowCommand = this;
                showHideHoleSurfaces(true);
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
            showHideHoleSurfaces(false);

            ActiveState.TempShowCommand = null;

            base.Exit();
        }

        #endregion Command Methods

        #region Private Methods

        public event Action<bool> ShowRaised;

        private void showHideHoleSurfaces(bool show)
        {
            // The selection is cleared before locks change, both when showing and when hiding.
            DataCenter.Instance.UnselectAll();

            foreach (var item in PreWindowManager.Instance.Anchorables.OfType<ModelViewViewModel>())
            {
                if (show)
                {
                    item.PreScene.Settings.ShowTemporarilyHoleSurfaces = true;
                }
                else
                {
                    item.PreScene.Settings.ShowTemporarilyHoleSurfaces = false;
                }
            }

            if (show)
            {
                foreach (var surface in DataCenter.Instance.GmSurfaces)
                {
                    // Saving happens before the lock is set, so that the matching RestoreState on
                    // exit returns the surface to its lock value from before the mode.
                    surface.SaveState();

                    // Only hole surfaces stay editable; every other surface is locked for as long
                    // as the mode is on.
                    if (surface.IsHoleSurface)
                    {
                        surface.IsLocked = false;
                    }
                    else
                    {
                        surface.IsLocked = true;
                    }
                }
            }
            else
            {
                foreach (var surface in DataCenter.Instance.GmSurfaces)
                {
                    surface.RestoreState();
                }
            }

            // Listeners get the new state first, and the viewports are redrawn after.
            ShowRaised?.Invoke(show);
            RaiseForceToRedraw();
        }


        #endregion Private Methods
    }
}
