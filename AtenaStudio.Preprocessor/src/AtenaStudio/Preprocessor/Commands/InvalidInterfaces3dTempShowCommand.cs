/*
 * Checks every 3D interface for extrudability between its first and second surfaces and marks the
 * ones that fail. Turning the mode on registers the singleton as ActiveState.TempShowCommand,
 * flags each model view's scene settings, and saves each interface's state. It then highlights
 * failing interfaces, locks passing ones, and posts a warning or success message. Turning it off,
 * through false or Escape, restores every interface's saved state, clears the registration and
 * runs the base exit. In both directions the selection is cleared first, and ShowRaised and a
 * redraw follow.
 */
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using System;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class InvalidInterfaces3dTempShowCommand : InteractiveCommand
    {
        private static readonly InvalidInterfaces3dTempShowCommand _instance;

        static InvalidInterfaces3dTempShowCommand()
        {
            _instance = new InvalidInterfaces3dTempShowCommand();
        }

        #region Public Properties

        public static InvalidInterfaces3dTempShowCommand Instance => _instance;

        #endregion

        #region Ctor

        private InvalidInterfaces3dTempShowCommand() : base(string.Empty) { }

        #endregion Ctor

        #region Command Methods

        protected override void StartCommand(object parameter)
        {
            // Redraws are blocked during the base start and allowed again once it returns.
            ActiveState.CanRedrawViewports = false;
            base.StartCommand(parameter);
            ActiveState.CanRedrawViewports = true;
        }

        protected override void DoExecute(object parameter)
        {
            // Only false leaves the mode; true or a non-bool parameter enters it.
            if (parameter is bool)
            {
                if ((bool)parameter)
                {
                    ActiveState.TempShowCommand = this;
                    showHideInvalidInterfaces3d(true);
                }
                else
                {
                    Exit();
                }
            }
            else
            {
                ActiveState.TempShowCommand = this;
                showHideInvalidInterfaces3d(true);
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
            showHideInvalidInterfaces3d(false);

            ActiveState.TempShowCommand = null;

            base.Exit();
        }

        #endregion Command Methods

        #region Private Methods

        public event Action<bool> ShowRaised;

        private void showHideInvalidInterfaces3d(bool show)
        {
            DataCenter.Instance.UnselectAll();

            foreach (var item in PreWindowManager.Instance.Anchorables.OfType<ModelViewViewModel>())
            {
                if (show)
                {
                    item.PreScene.Settings.ShowTemporarilyInvalidInterfaces3d = true;
                }
                else
                {
                    item.PreScene.Settings.ShowTemporarilyInvalidInterfaces3d = false;
                }
            }

            {
                if (show)
                {
                    // Collects the ids of the failing interfaces for the warning message.
                    var invalids = new System.Collections.Generic.List<int>();
                    foreach (var item in DataCenter.Instance.GmInterfaces3d)
                    {
                        // Saved before Highlight or the lock change, so that RestoreState on exit
                        // undoes either of them.
                        item.SaveState();

                        string err;
                        var extrd = CALMENO.GeometryLibrary.CcExtrudabilityHelper.GetExtrudability(item.FirstSurface.CcSurface, item.SecondSurface.CcSurface, out err);
                        // Any result other than Direct counts as invalid; the error text in
                        // err is not reported.
                        if (extrd != CALMENO.GeometryLibrary.CcExtrudability.Direct)
                        {
                            // Failing interfaces are highlighted, but their lock value is left as
                            // it was.
                            item.Highlight();
                            invalids.Add(item.Id);
                        }
                        else
                            item.IsLocked = true;
                    }
                    // If interfaces 4 and 9 fail, the warning shows the count 2 followed by both
                    // ids separated by commas.
                    if (invalids.Count > 0)
                        Messaging.MessageCenter.Instance.WarningMessage(
                            $"Invalid interfaces 3d ({invalids.Count}): {invalids.ToArray().ToStringSeparatedByComma()}");
                    else
                    {
                        // With no interfaces at all, neither a warning nor a success message is
                        // posted.
                        var items = DataCenter.Instance.GmInterfaces3d.Count;
                        if(items > 0)
                            Messaging.MessageCenter.Instance.SuccessMessage($"All interfaces 3d ({items}) are valid.");
                    }
                }
                else
                {
                    foreach (var item in DataCenter.Instance.GmInterfaces3d)
                    {
                        item.RestoreState();
                    }
                }

                // ShowRaised receives the new state, and a redraw is then requested.
                ShowRaised?.Invoke(show);
                RaiseForceToRedraw();
            }
        }


        #endregion Private Methods
    }
}
