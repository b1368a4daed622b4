/*
 * Temporarily switches the model into a mode where only surfaces that have trim surfaces can be
 * worked on, then switches it back. Turning the mode on registers the singleton as
 * ActiveState.TempShowCommand, sets a flag in every model view's scene settings, and saves the
 * state of each surface and of its outer boundary edges and vertices before changing any locks.
 * Turning it off restores those saved states, clears the flag and the registration, and then runs
 * the base exit. Each switch first clears the selection, then raises ShowRaised and asks for a
 * redraw.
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
    public sealed class BackgroundSurfacesTempShowCommand : InteractiveCommand
    {
        /// <summary>
        /// Single shared instance, created once by the static constructor; callers reach it through
        /// Instance because the constructor is private.
        /// </summary>
        private static readonly BackgroundSurfacesTempShowCommand _instance;

        static BackgroundSurfacesTempShowCommand()
        {
            _instance = new BackgroundSurfacesTempShowCommand();
        }

        #region Public Properties

        public static BackgroundSurfacesTempShowCommand Instance => _instance;

        #endregion

        #region Ctor

        /// <summary>
        /// The command is created with an empty name.
        /// </summary>
        private BackgroundSurfacesTempShowCommand() : base(string.Empty) { }

        #endregion Ctor

        #region Command Methods

        protected override void StartCommand(object parameter)
        {
            // Viewport redraws are switched off while the base start runs and switched back on
            // once it returns.
            ActiveState.CanRedrawViewports = false;
            base.StartCommand(parameter);
            ActiveState.CanRedrawViewports = true;
        }

        protected override void DoExecute(object parameter)
        {
            // Only an explicit false leaves the mode; true or any non-bool parameter, null
            // included, turns it on.
            if (parameter is bool)
            {
                if ((bool)parameter)
                {
                    ActiveState.TempShowCommand = this;
                    showHideBackgroundSurfaces(true);
                }
                else
                {
                    Exit();
                }
            }
            else
            {
                ActiveState.TempShowCommand = this;
                showHideBackgroundSurfaces(true);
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
            // Escape and a false parameter both end in the same Exit path, so the saved states are
            // restored either way.
            Exit();
        }

        public override void Exit()
        {
            showHideBackgroundSurfaces(false);

            ActiveState.TempShowCommand = null;

            base.Exit();
        }

        #endregion Command Methods

        #region Private Methods

        public event Action<bool> ShowRaised;

        private void showHideBackgroundSurfaces(bool show)
        {
            // The selection is cleared when entering the mode and again when leaving it.
            DataCenter.Instance.UnselectAll();

            foreach (var item in PreWindowManager.Instance.Anchorables.OfType<ModelViewViewModel>())
            {
                if (show)
                {
                    item.PreScene.Settings.ShowTemporarilyBackgroundSurfaces = true;
                }
                else
                {
                    item.PreScene.Settings.ShowTemporarilyBackgroundSurfaces = false;
                }
            }

            if (show)
            {
                foreach (var surface in DataCenter.Instance.GmSurfaces)
                {
                    // States are saved before any lock changes, so that the restore calls in the
                    // hide branch can bring back what each item held before the mode started.
                    surface.SaveState();

                    foreach (var edge in surface.OuterBoundary.Edges)
                    {
                        edge.SaveState();
                    }
                    foreach (var pnt in surface.OuterBoundary.Vertices)
                    {
                        pnt.SaveState();
                    }

                    // A surface with trim surfaces is unlocked together with its outer boundary
                    // edges and vertices. Every other surface is locked, and its boundary items
                    // keep their current lock values.
                    if (surface.HasTrimSurfaces)
                    {
                        surface.IsLocked = false;

                        foreach (var edge in surface.OuterBoundary.Edges)
                        {
                            edge.IsLocked = false;
                        }
                        foreach (var pnt in surface.OuterBoundary.Vertices)
                        {
                            pnt.IsLocked = false;
                        }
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
                    // Restores the same three levels that the show branch saved: the surface, its
                    // outer boundary edges, then its vertices.
                    surface.RestoreState();

                    foreach (var edge in surface.OuterBoundary.Edges)
                    {
                        edge.RestoreState();
                    }
                    foreach (var pnt in surface.OuterBoundary.Vertices)
                    {
                        pnt.RestoreState();
                    }
                }
            }

            // Subscribers receive the new on/off value before the redraw is requested.
            ShowRaised?.Invoke(show);
            RaiseForceToRedraw();
        }


        #endregion Private Methods
    }
}
