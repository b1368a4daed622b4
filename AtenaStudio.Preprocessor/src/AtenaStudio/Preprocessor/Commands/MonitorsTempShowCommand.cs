/*
 * Temporarily shows only the monitors whose subject type is in a flag mask, and colours their
 * assigned geometry with each monitor's colour. DoExecute either switches one subject on or off in
 * the mask or replaces the whole mask, registers the command as ActiveState.TempShowCommand, and
 * calls showHideMonitors. showHideMonitors updates every model view's temporary-monitor setting
 * and each monitor's visibility and geometry colour. It then raises MonitorsShowRaised and a
 * redraw. The mask and the first-show flag live on the single instance between calls. Exit empties
 * the mask, which restores the drawable states saved at the start of the session.
 */
using System;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.ViewModel;
using System.Linq;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.Interfaces;
using OpenTK;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class MonitorsTempShowCommand : InteractiveCommand
    {
        private static readonly MonitorsTempShowCommand _instance;

        /// <summary>
        /// Flag mask of the subjects currently shown; None means no temporary display is active.
        /// </summary>
        private MonitorSubject _monitorSubject;
        /// <summary>
        /// True when the mask was None just before the current call, that is, on the first show of
        /// a session.
        /// </summary>
        private bool _isFirstShow;

        static MonitorsTempShowCommand()
        {
            _instance = new MonitorsTempShowCommand();
        }

        public static MonitorsTempShowCommand Instance
        {
            get
            { return _instance; }
        }

        /// <summary>
        /// Raised at the end of every showHideMonitors call with the show flag and the mask after
        /// the change.
        /// </summary>
        public event Action<bool, MonitorSubject> MonitorsShowRaised;

        private MonitorsTempShowCommand()
            : base(string.Empty)
        { }

        protected override void StartCommand(object parameter)
        {
            // Viewport redraws are blocked while the base start runs; showHideMonitors later
            // forces its own redraw.
            ActiveState.CanRedrawViewports = false;
            base.StartCommand(parameter);
            ActiveState.CanRedrawViewports = true;
        }

        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<MonitorSubject, bool>)
            {
                Tuple<MonitorSubject, bool> t = parameter as Tuple<MonitorSubject, bool>;
                // Read before the mask changes, so it reflects the state before this call.
                _isFirstShow = _monitorSubject == MonitorSubject.None;
                // With mask A, (B, true) gives A|B and then (A, false) gives B. Removing the last
                // subject leaves None, which the hide path treats as the end of the session.
                if (t.Item2)
                    _monitorSubject |= t.Item1;
                else
                    _monitorSubject &= ~t.Item1;
                ActiveState.TempShowCommand = this;
                showHideMonitors(t.Item2);
            }
            else if (parameter is MonitorSubject)
            {
                _isFirstShow = _monitorSubject == MonitorSubject.None;
                // Replaces the mask outright instead of merging it, and always takes the show
                // path.
                _monitorSubject = (MonitorSubject)parameter;
                ActiveState.TempShowCommand = this;
                showHideMonitors(true);
            }
            else
                throw new NotSupportedException();
        }
         
        public override void Undo(CommandStamp stamp)
        {
            // Temporary display is not recorded for undo, so both Undo and Redo throw.
            throw new System.NotSupportedException();
        }

        public override void Redo(CommandStamp stamp)
        {
            throw new System.NotSupportedException();
        }

        public override void Escape()
        {
            Exit();
        }

        public override void Exit()
        {
            // Cleared before hiding so that showHideMonitors takes its restore branch.
            _monitorSubject = MonitorSubject.None;
            showHideMonitors(false);
            ActiveState.TempShowCommand = null;
            base.Exit();
        }

        private void showHideMonitors(bool show)
        {
            DataCenter.Instance.UnselectAll();

            foreach (ModelViewViewModel viewModel in PreWindowManager.Instance.Anchorables.OfType<ModelViewViewModel>())
            {
                // Showing turns the flag on in every model view. Hiding turns it off only once the
                // mask is empty, so a partial hide leaves it on.
                if (show)
                    viewModel.PreScene.Settings.ShowTemporarilyMonitors = true;
                else if (_monitorSubject == MonitorSubject.None)
                    viewModel.PreScene.Settings.ShowTemporarilyMonitors = false;
            }


            if (show)
            {
                // All monitors are hidden before the mask is shown; their state is saved on the
                // first show of a session, whatever its subject (Show all too). A later show keeps
                // the earlier saved state.
                foreach (AmMonitor monitor in DataCenter.Instance.AmMonitors)
                {
                    // The state is saved only on a session's first show; later shows would
                    // otherwise overwrite it with the hidden state set just below.
                    if (_isFirstShow) monitor.SaveDrawableState();
                    monitor.IsVisible = false;
                    foreach (GmObject geometry in monitor.AssignedGeometry)
                        geometry.Color = null;
                }

                // Starting from everything hidden and uncoloured, only monitors whose subject type
                // is in the mask are made visible and coloured.
                foreach (AmMonitor monitor in DataCenter.Instance.AmMonitors.Where(f => _monitorSubject.HasFlag(f.SubjectType)))
                {
                    monitor.IsVisible = true;
                    foreach (GmObject geometry in monitor.AssignedGeometry)
                        geometry.Color = ColorsHelper.Color4FromMediaColor(monitor.Color);
                }
            }
            else
            {
                // With an empty mask, every monitor gets back its saved state and its geometry
                // colours are cleared.
                if (_monitorSubject == MonitorSubject.None)
                {
                    foreach (AmMonitor monitor in DataCenter.Instance.AmMonitors)
                    {
                        monitor.RestoreDrawableState();
                        foreach (GmObject geometry in monitor.AssignedGeometry)
                            geometry.Color = null;
                    }
                }
                else
                {
                    // If subjects remain, visibility is recalculated from the mask without
                    // restoring, and colour follows visibility.
                    foreach (AmMonitor monitor in DataCenter.Instance.AmMonitors)
                    {
                        monitor.IsVisible = _monitorSubject.HasFlag(monitor.SubjectType);
                        foreach (GmObject geometry in monitor.AssignedGeometry)
                        {
                            if (monitor.IsVisible)
                                geometry.Color = ColorsHelper.Color4FromMediaColor(monitor.Color);
                            else
                                geometry.Color = null;
                        }
                    }
                }
            }

            // The event is skipped when nobody subscribes; the redraw then runs whether or not
            // anyone handled it.
            MonitorsShowRaised?.Invoke(show, _monitorSubject);
            base.RaiseForceToRedraw();
        }
    }
}
