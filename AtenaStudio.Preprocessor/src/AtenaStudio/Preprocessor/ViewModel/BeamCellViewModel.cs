/*
 * Exposes one BeamCell to data binding as an editable, validated row. Each setter changes the cell
 * only when the new value differs. It then records the edit in the script history, fires the
 * shared NeedToRender event and raises PropertyChanged. The PropertyChanged handler validates the
 * raised property against the cell's own rules. ActiveState.ValidatedObject points at the cell
 * only while that validation runs. The reinforcement flag given at construction decides which edit
 * command turns each change into a script.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.ComponentModel;
using Common = AtenaStudio.Preprocessor.Common;

namespace AtenaStudio.Preprocessor.ViewModel
{
	public class BeamCellViewModel : ValidatedObject
    {
        private BeamCell _cell;
        /// <summary>
        /// Chosen once at construction; true routes edits through the rebar coordinates command,
        /// false through the solid coordinates command.
        /// </summary>
        private bool _isReinfBar;

        public BeamCellViewModel(BeamCell cell, bool isReinfBar)
        {
            _cell = cell;
            _isReinfBar = isReinfBar;
            // The handler is attached before rules and labels are set, and no full validation runs
            // here. A cell is first validated when one of its properties is raised or when
            // ValidateAll is called.
            PropertyChanged += new PropertyChangedEventHandler(BeamCellViewModel_PropertyChanged);
            SetRules();
            SetLabels();
        }

        #region EVENTS

        /// <summary>
        /// The event is static and carries no argument, so one subscriber hears edits from every
        /// cell view model and cannot tell which cell changed.
        /// </summary>
        public static event Action NeedToRender;

        #endregion

        #region FIELDS

        public BeamCell Cell
        {
            get { return _cell; }
        }

        public int Id
        {
            get => _cell.Id;
        }

        public Material Material
        {
            get
            {
                return _cell.Material;
            }
            set
            {
                // The setter records and redraws only when the material changes.
                if (_cell.Material != value)
                {
                    _cell.Material = value;
                    writeScript("Material", value);
                    NeedToRender?.Invoke();
                    RaisePropertyChanged("Material");
                }
            }
        }

        public double AreaST
        {
            get => _cell.AreaST;
            set
            {
                if (_cell.AreaST != value)
                {
                    _cell.AreaST = value;
                    writeScript("AreaST", value);
                    NeedToRender?.Invoke();
                    RaisePropertyChanged("AreaST");
                }
            }
        }

        public double CoordS
        {
            get => _cell.CoordS;
            set
            {
                if (_cell.CoordS != value)
                {
                    _cell.CoordS = value;
                    writeScript("CoordS", value);
                    NeedToRender?.Invoke();
                    RaisePropertyChanged("CoordS");
                    // AreaST is raised as well, so a view bound to it rereads it and the handler
                    // revalidates it after the coordinate moves.
                    RaisePropertyChanged("AreaST");
                }
            }
        }

        public double CoordT
        {
            get => _cell.CoordT;
            set
            {
                if (_cell.CoordT != value)
                {
                    _cell.CoordT = value;
                    writeScript("CoordT", value);
                    NeedToRender?.Invoke();
                    RaisePropertyChanged("CoordT");
                    RaisePropertyChanged("AreaST");
                }
            }
        }

        public bool Enabled
        {
            get => _cell.Enabled;
            set
            {
                if (_cell.Enabled != value)
                {
                    _cell.Enabled = value;
                    writeScript("Enabled", value);
                    NeedToRender?.Invoke();
                    RaisePropertyChanged("Enabled");
                    // Every other field is raised after Enabled, so the handler revalidates each
                    // one under the new state and bound views refresh them.
                    RaisePropertyChanged("AreaST");
                    RaisePropertyChanged("CoordS");
                    RaisePropertyChanged("CoordT");
                    RaisePropertyChanged("Material");
                }
            }
        }
        #endregion

        #region AUXILIARY METHODS

        private void writeScript(string propertyName, object value)
        {
            IScriptable scriptClass = null;
            if (_isReinfBar)
            {
                scriptClass = ElementGeometryRebarCoordsEditCommand.Instance;
            }
            else
            {
                scriptClass = ElementGeometrySolidCoordsEditCommand.Instance;
            }
            // The command receives the owning geometry, the cell Id, the property name as a string
            // and the boxed value. Each setter passes its own property name, so the recorded edit
            // names the field that changed.
            var commandScript = scriptClass.ToScript(new System.Tuple<GeometryBeam, int, string, object>(_cell.Geometry, Id, propertyName, value));
            ScriptManager.Instance.ScriptHistory.AddScript(commandScript, true, true);
        }
        protected override void SetLabels()
        {
            _propertyLabels = _cell.PropertyLabels;
        }
        protected override void SetRules()
        {
            _rules = _cell.Rules;
        }

        /// <summary>
        /// ActiveState.ValidatedObject is set to the cell only for the base call and cleared to
        /// null afterwards, the same bracket the PropertyChanged handler puts around Validate.
        /// </summary>
        public override bool ValidateAll()
        {
            // Podesi se ActiveState.ValidatedObject na Cell
            ActiveState.ValidatedObject = Cell;

            var a = base.ValidateAll();

            // Reset ActiveState.ValidatedObject
            ActiveState.ValidatedObject = null;

            return a;
        }

        #endregion

        #region HANDLERS
        private void BeamCellViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // HasErrors is an error status rather than an edited field, so it is not validated and
            // ActiveState is left untouched.
            if (e.PropertyName == "HasErrors")
            {
                return;
            }

            // Podesi se ActiveState.ValidatedObject na Cell
            ActiveState.ValidatedObject = Cell;

            Validate(e.PropertyName);

            // Reset ActiveState.ValidatedObject
            ActiveState.ValidatedObject = null;
        }
        #endregion
    }
}
