/*
 * Temporarily limits the model views to materials of one type and puts things back when the
 * session ends. DoExecute opens or continues a session by making this shared instance
 * ActiveState.TempShowCommand, while a false flag, Escape or Exit ends it. Each change goes
 * through showHideMaterials, which sets the temporary-show flag on every model view scene and
 * saves or restores per-material drawable state. It then notifies MaterialsShowRaised subscribers
 * and requests a redraw. _isFirstShow records whether the current call opened the session, which
 * decides whether drawable states are saved fresh or restored from the earlier save.
 */
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using System;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class MaterialTypeTempShowCommand : InteractiveCommand
    {
        #region Static Fields and Constants - - - - - - - - - - - - - - -    

        private static readonly MaterialTypeTempShowCommand _instance;

        #endregion Static Fields and Constants - - - - - - - - - - - - - -

        #region Fields - - - - - - - - - - - - - - - - - - - - - - - - - -

        /// <summary>
        /// Type shown in the current session; with MaterialType.None, materials are left untouched
        /// and only the view flags, the event and the redraw change.
        /// </summary>
        private MaterialType _materialType;
        /// <summary>
        /// True when the current call opened the session rather than switching the type within one.
        /// </summary>
        private bool _isFirstShow;

        #endregion Fields - - - - - - - - - - - - - - - - - - - - - - - - -

        #region Constructors and Destructors - - - - - - - - - - - - - - - 

        private MaterialTypeTempShowCommand() : base(string.Empty) { }

        static MaterialTypeTempShowCommand()
        {
            _instance = new MaterialTypeTempShowCommand();
        }

        #endregion Constructors and Destructors - - - - - - - - - - - - - - - -

        #region Events - - - - - - - - - - - - - - - - - - - - - - - - - 

        public event Action<MaterialType, bool> MaterialsShowRaised;

        #endregion Events - - - - - - - - - - - - - - - - - - - - - - - - -

        #region Properties and Indexers - - - - - - - - - - - - - - - -

        public static MaterialTypeTempShowCommand Instance
        {
            get
            {
                return _instance;
            }
        }

        #endregion Properties and Indexers - - - - - - - - - - - - - - -

        protected override void StartCommand(object parameter)
        {
            // Viewport redraws are held off while the base start runs and allowed again
            // afterwards.
            ActiveState.CanRedrawViewports = false;
            base.StartCommand(parameter);
            ActiveState.CanRedrawViewports = true;
        }

        #region Methods - - - - - - - - - - - - - - - - - - - - - - - - -

        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<MaterialType, bool>)
            {
                Tuple<MaterialType, bool> tp = parameter as Tuple<MaterialType, bool>;
                // This is read before TempShowCommand is set to this, so it is true when this
                // command was not already the active temporary show.
                _isFirstShow = ActiveState.TempShowCommand != this;
                _materialType = tp.Item1;
                // A false flag closes the session instead of showing; Exit then restores the
                // materials and clears TempShowCommand.
                if (tp.Item2)
                {
                    ActiveState.TempShowCommand = this;
                    showHideMaterials(tp.Item2);
                }
                else
                    Exit();
            }
            else if (parameter is MaterialType)
            {
                _isFirstShow = ActiveState.TempShowCommand != this;
                _materialType = (MaterialType)parameter;
                ActiveState.TempShowCommand = this;
                showHideMaterials(true);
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
            // Materials are restored and the views notified before TempShowCommand is cleared and
            // the base exit runs.
            showHideMaterials(false);
            ActiveState.TempShowCommand = null;
            base.Exit();
        }

        private void showHideMaterials(bool show)
        {
            foreach (ModelViewViewModel vm in PreWindowManager.Instance.Anchorables.OfType<ModelViewViewModel>())
                vm.PreScene.Settings.ShowTemporarilyMaterials = show;
            if (_materialType != MaterialType.None)
            {
                if (show)
                {
                    // The first show of a session saves every material's drawable state, so the
                    // restore brings back its own visibility rather than forcing it on; a later
                    // show brings its own type's materials back to it and hides the others.
                    foreach (Material material in DataCenter.Instance.Materials)
                    {
                        if (_isFirstShow) material.SaveDrawableState();
                        else if (material.Type == _materialType) { material.RestoreDrawableState(); material.SaveDrawableState(); }
                        // Example: a session opened for type A saves every material's state and
                        // hides the others. Switching to B then restores and resaves the B
                        // materials from that save and hides the A materials.
                        if (!(material.Type == _materialType)) material.IsVisible = false;
                    }
                }
                else
                {
                    foreach (Material material in DataCenter.Instance.Materials)
                    {
                        // Each material returns to its last saved state, including those hidden
                        // during the session.
                        material.RestoreDrawableState();
                    }
                }
            }
            // Subscribers receive the type and whether it is now shown, even when the type is
            // None.
            MaterialsShowRaised?.Invoke(_materialType, show);
            RaiseForceToRedraw(null);
        }

        #endregion Methods - - - - - - - - - - - - - - - - - - - - - - - -
    }
}
