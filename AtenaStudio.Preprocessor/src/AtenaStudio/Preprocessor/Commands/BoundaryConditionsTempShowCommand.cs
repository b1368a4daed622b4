using System;
using System.Linq;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using OpenTK.Graphics;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Temporarily shows only the conditions whose subject kinds are chosen, in every model view,
    /// and colours their assigned geometry with the load case colour. ConditionSubject is used as a
    /// set of flags and is kept in _conditionSubject: a (subject, bool) tuple adds or removes
    /// flags, and a plain ConditionSubject replaces the whole set. showHideConditions applies the
    /// set, raises ConditionsShowRaised and asks for a redraw. ActiveState.TempShowCommand points
    /// to this command while any flag is active, and Exit clears the flags so that the drawing
    /// state saved by the first show is restored.
    /// </summary>
    public sealed class BoundaryConditionsTempShowCommand : InteractiveCommand
    {
        private static readonly BoundaryConditionsTempShowCommand _instance;

        /// <summary>
        /// Gets and only instance of class <see cref="BoundaryConditionsTempShowCommand"/>. 
        /// </summary>
        public static BoundaryConditionsTempShowCommand Instance => _instance;

        /// <summary>
        /// Raised after each change, with whether this was a show and the flag set now in force.
        /// </summary>
        public event Action<bool, ConditionSubject> ConditionsShowRaised;

        /// <summary>
        /// The currently shown subject flags; None means no temporary show is active.
        /// </summary>
        private ConditionSubject _conditionSubject;
        /// <summary>
        /// True when the current call started from None, so drawing states are saved only once per
        /// session.
        /// </summary>
        private bool _isFirstShow;

        static BoundaryConditionsTempShowCommand()
        {
            _instance = new BoundaryConditionsTempShowCommand();
        }

        private BoundaryConditionsTempShowCommand()
            : base(string.Empty) { }

        protected override void StartCommand(object parameter)
        {
            // Redraws are turned off while the base start runs and turned back on afterwards, so
            // views are not redrawn halfway through the start.
            ActiveState.CanRedrawViewports = false;
            base.StartCommand(parameter);
            ActiveState.CanRedrawViewports = true;
        }

        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<ConditionSubject, bool>)
            {
                var param = parameter as Tuple<ConditionSubject, bool>;
                // Evaluated before the flags change, because it must describe the state before
                // this call.
                _isFirstShow = _conditionSubject == ConditionSubject.None;
                if (param.Item2)
                {
                    // With flag A already set, (B, true) gives A|B; a later (A, false) clears A
                    // and leaves B.
                    _conditionSubject |= param.Item1;
                }
                else
                {
                    _conditionSubject &= ~param.Item1;
                }
                ActiveState.TempShowCommand = this;
                showHideConditions(param.Item2);
            }
            else if (parameter is ConditionSubject)
            {
                _isFirstShow = _conditionSubject == ConditionSubject.None;
                // A plain subject replaces every flag set earlier instead of being combined with
                // them.
                _conditionSubject = (ConditionSubject)parameter;
                ActiveState.TempShowCommand = this;
                showHideConditions(true);
            }
            else
            {
                throw new NotImplementedException();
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
            // The flags are cleared before the hide, so showHideConditions takes its None branch
            // and restores every condition.
            _conditionSubject = ConditionSubject.None;
            showHideConditions(false);
            ActiveState.TempShowCommand = null;

            base.Exit();
        }

        private void showHideConditions(bool show)
        {
            // The current selection is cleared before visibility changes.
            DataCenter.Instance.UnselectAll();

            foreach (ModelViewViewModel modelViewVM in PreWindowManager.Instance.Anchorables.OfType<ModelViewViewModel>())
            {
                if (show)
                {
                    modelViewVM.PreScene.Settings.ShowTemporarilyConditions = true;
                }
                else
                {
                    // On a hide the views keep showing temporary conditions while any subject flag
                    // remains set.
                    if (_conditionSubject == ConditionSubject.None)
                    {
                        modelViewVM.PreScene.Settings.ShowTemporarilyConditions = false;
                    }
                }
            }

            if (show)
            {
                // Every show hides all conditions before showing its set; the first show of a
                // session, whatever its subject, saves each drawing state so that Restore brings
                // back what was visible.
                foreach (var condition in DataCenter.Instance.AmConditions)
                {
                    if (_isFirstShow) condition.SaveDrawableState();
                    condition.IsVisible = false;
                    foreach (var item in condition.AssignedGeometry)
                    {
                        item.Color = null;
                    }
                }

                // A condition is shown when the flag set contains its SubjectType.
                foreach (var condition in DataCenter.Instance.AmConditions.Where(f => _conditionSubject.HasFlag(f.SubjectType)))
                {
                    condition.IsVisible = true;
                    foreach (var item in condition.AssignedGeometry)
                    {
                        item.Color = ColorsHelper.Color4FromMediaColor(condition.LoadCase.Color);
                    }
                }
            }
            else
            {
                // Once no subject is left, every condition gets back the drawing state saved by
                // the first show and loses its colouring.
                if (_conditionSubject == ConditionSubject.None)
                {
                    foreach (var condition in DataCenter.Instance.AmConditions)
                    {
                        condition.RestoreDrawableState();
                        foreach (var item in condition.AssignedGeometry)
                        {
                            item.Color = null;
                        }
                    }
                }
                else
                {
                    // Otherwise visibility and colour are worked out again for every condition
                    // from the flags that remain.
                    foreach (var condition in DataCenter.Instance.AmConditions)
                    {
                        condition.IsVisible = _conditionSubject.HasFlag(condition.SubjectType);

                        foreach (var item in condition.AssignedGeometry)
                        {
                            if (condition.IsVisible)
                            {
                                item.Color = ColorsHelper.Color4FromMediaColor(condition.LoadCase.Color);
                            }
                            else
                            {
                                item.Color = null;
                            }
                        }
                    }
                }
            }

            // Listeners get the same show flag and the resulting set before the redraw is
            // requested.
            ConditionsShowRaised?.Invoke(show, _conditionSubject);

            RaiseForceToRedraw();
        }
    }
}
