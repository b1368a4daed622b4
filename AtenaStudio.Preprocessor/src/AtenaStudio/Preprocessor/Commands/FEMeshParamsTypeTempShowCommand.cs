/*
 * Temporarily shows, in every model viewport, only the mesh parameter sets whose target geometry
 * type is among the chosen types, and later restores their earlier visibility. The chosen types
 * are kept as flags in _gmObjectType. One parameter form toggles a single type in or out, and the
 * other replaces the whole choice; the parameter kind selects which viewport setting is switched.
 * After each change, showHideFEMeshParams hides everything and reveals the matching sets, or
 * restores the saved drawing states once no type is chosen. Exit, which Escape also calls, clears
 * every viewport flag and restores those states; Undo and Redo are empty, so none of these display
 * changes enter the history.
 */
using System;
using System.Linq;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Data.Storage;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class FEMeshParamsTypeTempShowCommand : InteractiveCommand
    {
        #region Static Fields

        private static readonly FEMeshParamsTypeTempShowCommand _instance;

        #endregion

        #region Constructors

        static FEMeshParamsTypeTempShowCommand()
        {
            _instance = new FEMeshParamsTypeTempShowCommand();
        }

        #endregion

        #region Fields

        /// <summary>
        /// Flag set of the chosen geometry types; None means that nothing is being shown.
        /// </summary>
        private GmObjectType _gmObjectType;

        private FEMeshParamsType _feMeshParamsType;

        /// <summary>
        /// True when the current call began with no type chosen; that show saves each set's drawing
        /// state before hiding it.
        /// </summary>
        private bool _isFirstShow;

        #endregion

        #region Events

        /// <summary>
        /// Raised after every show or hide with the show flag and the chosen types at that point.
        /// </summary>
        public event Action<bool, GmObjectType> FEMeshParamsShowRaised;

        #endregion

        #region Properties

        public static FEMeshParamsTypeTempShowCommand Instance
        {
            get { return _instance; }
        }

        #endregion

        #region Constructors

        private FEMeshParamsTypeTempShowCommand()
            : base(string.Empty)
        {
        }

        #endregion

        /// <summary>
        /// Viewport redraws are disabled while the base start runs and set back to true afterwards,
        /// not to their earlier value.
        /// </summary>
        protected override void StartCommand(object parameter)
        {
            Settings.ActiveState.CanRedrawViewports = false;
            base.StartCommand(parameter);
            Settings.ActiveState.CanRedrawViewports = true;

        }

        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<GmObjectType, FEMeshParamsType, bool>)
            {
                var tuple = parameter as Tuple<GmObjectType, FEMeshParamsType, bool>;
                // Computed before the flag change. Toggling Curves on from None gives true; then
                // toggling Surfaces on gives false, and the choice becomes Curves and Surfaces.
                _isFirstShow = _gmObjectType == GmObjectType.None;
                if (tuple.Item3)
                {
                    _gmObjectType |= tuple.Item1;
                }
                else
                {
                    _gmObjectType &= ~tuple.Item1;
                }
                _feMeshParamsType = tuple.Item2;

                Settings.ActiveState.TempShowCommand = this;
                showHideFEMeshParams(tuple.Item3);
            }
            else if(parameter is Tuple<GmObjectType, FEMeshParamsType>)
            {
                var tuple = parameter as Tuple<GmObjectType, FEMeshParamsType>;
                // When this command is already active, the old choice is first hidden with the
                // flags at None, which restores the saved states. The new choice then counts as a
                // first show and saves them again.
                if (Settings.ActiveState.TempShowCommand == this)
                {
                    _gmObjectType = GmObjectType.None;
                    showHideFEMeshParams(false);
                }
                _isFirstShow = _gmObjectType == GmObjectType.None;
                _gmObjectType = tuple.Item1;
                _feMeshParamsType = tuple.Item2;

                Settings.ActiveState.TempShowCommand = this;
                showHideFEMeshParams(true);
            }
        }

        public override void Undo(CommandStamp stamp)
        {
        }

        public override void Redo(CommandStamp stamp)
        {
        }

        public override void Escape()
        {
            Exit();
        }

        public override void Exit()
        {
            // Zero is None, so the hide below takes the restore branch.
            _gmObjectType = 0;
            // A session may have shown several kinds of parameters; each kind's viewport flag is cleared.
            foreach (var viewModel in UserInterface.PreWindowManager.Instance.Anchorables.OfType<AtenaStudio.Preprocessor.ViewModel.ModelViewViewModel>())
            {
                viewModel.PreScene.Settings.ShowTemporarilyFEMeshSizeParams = false;
                viewModel.PreScene.Settings.ShowTemporarilyFEMeshTypeParams = false;
                viewModel.PreScene.Settings.ShowTemporarilyFEMeshAdvancedParams = false;
                viewModel.PreScene.Settings.ShowTemporarilyFEMeshExtrusionParams = false;
            }
            showHideFEMeshParams(false);
            Settings.ActiveState.TempShowCommand = null;
            base.Exit();
        }

        private void showHideFEMeshParams(bool show)
        {
            // Every show or hide clears the current selection first.
            DataCenter.Instance.UnselectAll();

            if (_feMeshParamsType == FEMeshParamsType.Size)
            {
                foreach(var viewModel in (UserInterface.PreWindowManager.Instance.Anchorables.OfType<AtenaStudio.Preprocessor.ViewModel.ModelViewViewModel>()))
                {
                    if (show)
                    {
                        viewModel.PreScene.Settings.ShowTemporarilyFEMeshSizeParams = true;
                    }
                    else
                    {
                        // Hiding one type clears the viewport flag only when no chosen type
                        // remains.
                        if (_gmObjectType == GmObjectType.None)
                        {
                            viewModel.PreScene.Settings.ShowTemporarilyFEMeshSizeParams = false;
                        }
                    }
                }

            }
            else if (_feMeshParamsType == FEMeshParamsType.Type)
            {
                foreach (var viewModel in (UserInterface.PreWindowManager.Instance.Anchorables.OfType<AtenaStudio.Preprocessor.ViewModel.ModelViewViewModel>()))
                {
                    if (show)
                    {
                        viewModel.PreScene.Settings.ShowTemporarilyFEMeshTypeParams = true;
                    }
                    else
                    {
                        if (_gmObjectType == GmObjectType.None)
                        {
                            viewModel.PreScene.Settings.ShowTemporarilyFEMeshTypeParams = false;
                        }
                    }
                }
            }
            else if (_feMeshParamsType == FEMeshParamsType.Advanced)
            {
                foreach (var viewModel in (UserInterface.PreWindowManager.Instance.Anchorables.OfType<AtenaStudio.Preprocessor.ViewModel.ModelViewViewModel>()))
                {
                    if (show)
                    {
                        viewModel.PreScene.Settings.ShowTemporarilyFEMeshAdvancedParams = true;
                    }
                    else
                    {
                        if (_gmObjectType == GmObjectType.None)
                        {
                            viewModel.PreScene.Settings.ShowTemporarilyFEMeshAdvancedParams = false;
                        }
                    }
                }
            }
            else if (_feMeshParamsType == FEMeshParamsType.Extrusion)
            {
                foreach (var viewModel in (UserInterface.PreWindowManager.Instance.Anchorables.OfType<AtenaStudio.Preprocessor.ViewModel.ModelViewViewModel>()))
                {
                    // Unlike the other kinds, this flag follows show directly, even when other
                    // types are still chosen.
                    viewModel.PreScene.Settings.ShowTemporarilyFEMeshExtrusionParams = show;
                }
            }

            if (show)
            {
                // Every show hides all parameter sets before showing its own; the first show of a
                // session, whatever its kinds, saves each drawing state, so Esc returns to the
                // state from before it.
                foreach (var feMeshParam in DataCenter.Instance.FEMeshParams)
                {//Make all meshes invisible
                    if (_isFirstShow) feMeshParam.SaveDrawableState();
                    feMeshParam.IsVisible = false;
                }
                // HasFlag is true for any set whose TargetGmType is itself zero, so such a set is
                // revealed whenever this loop runs.
                foreach(var feMeshParam in DataCenter.Instance.FEMeshParams.Where(f=>_gmObjectType.HasFlag(f.TargetGmType)))
                {//Make only the chosen meshes visible
                    feMeshParam.IsVisible = true;
                }
            }
            else
            {
                // With no type left, each set gets back the state saved at the first show.
                if (_gmObjectType == GmObjectType.None)
                {
                    foreach (var feMeshParam in DataCenter.Instance.FEMeshParams)
                    {//Restore visibility
                        feMeshParam.RestoreDrawableState();
                    }
                }
                else
                {
                    // With types still chosen, visibility is recomputed from them. For example,
                    // removing Curves from Curves and Surfaces leaves only the Surfaces-targeting
                    // sets visible.
                    foreach (var feMeshParam in DataCenter.Instance.FEMeshParams)
                    {
                        feMeshParam.IsVisible = _gmObjectType.HasFlag(feMeshParam.TargetGmType);
                    }
                }
            }

            FEMeshParamsShowRaised?.Invoke(show, _gmObjectType);
            RaiseForceToRedraw(null);
        }
    }
}
