/*
 * Temporarily limits work to hole solids and then undoes that limit. A true or non-bool parameter
 * registers the singleton as ActiveState.TempShowCommand, sets a flag in each model view's scene
 * settings, saves every solid's state, unlocks hole solids and locks all the others. A false
 * parameter or Escape leads to Exit, which restores every solid's saved state, clears the flag and
 * the registration, and then calls the base exit. Only solids are saved and restored here, not
 * their boundary items.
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
    public sealed class HoleSolidsTempShowCommand : InteractiveCommand
    {
        private static readonly HoleSolidsTempShowCommand _instance;

        static HoleSolidsTempShowCommand()
        {
            _instance = new HoleSolidsTempShowCommand();
        }

        #region Public Properties

        public static HoleSolidsTempShowCommand Instance => _instance;

        #endregion

        #region Ctor

        private HoleSolidsTempShowCommand() : base(string.Empty) { }

        #endregion Ctor

        #region Command Methods

        protected override void StartCommand(object parameter)
        {
            // Viewport redraws stay off for the duration of the base start and are turned back on
            // once it returns.
            ActiveState.CanRedrawViewports = false;
            base.StartCommand(parameter);
            ActiveState.CanRedrawViewports = true;
        }

        protected override void DoExecute(object parameter)
        {
            // Only an explicit false turns the mode off; a missing or non-bool parameter turns it
            // on.
            if (parameter is bool)
            {
                if ((bool)parameter)
                {
                    ActiveState.TempShowCommand = this;
                    showHideHoleSolids(true);
                }
                else
                {
                    Exit();
                }
            }
            else
            {
                ActiveState.TempShowCommand = this;
                showHideHoleSolids(true);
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
            showHideHoleSolids(false);

            ActiveState.TempShowCommand = null;

            base.Exit();
        }

        #endregion Command Methods

        #region Private Methods

        public event Action<bool> ShowRaised;

        private void showHideHoleSolids(bool show)
        {
            // The selection is dropped on both entering and leaving the mode.
            DataCenter.Instance.UnselectAll();

            foreach (var item in PreWindowManager.Instance.Anchorables.OfType<ModelViewViewModel>())
            {
                if (show)
                {
                    item.PreScene.Settings.ShowTemporarilyHoleSolids = true;
                }
                else
                {
                    item.PreScene.Settings.ShowTemporarilyHoleSolids = false;
                }
            }

            if (show)
            {
                foreach (var solid in DataCenter.Instance.GmSolids)
                {
                    // Each solid's state is saved before its lock changes, so that RestoreState in
                    // the hide branch can return it to its earlier value.
                    solid.SaveState();

                    // Hole solids become editable and every other solid is locked.
                    if (solid.IsHoleSolid)
                    {
                        solid.IsLocked = false;
                    }
                    else
                    {
                        solid.IsLocked = true;
                    }
                }
            }
            else
            {
                foreach (var solid in DataCenter.Instance.GmSolids)
                {
                    solid.RestoreState();
                }
            }

            // ShowRaised reports the new on/off value, and then a redraw is requested.
            ShowRaised?.Invoke(show);
            RaiseForceToRedraw();
        }


        #endregion Private Methods
    }
}
