/*
 * A dialog view model for adding or editing one reinforcement layer of a shell geometry, held as a
 * ShellReinfLayer. Each property setter writes straight into that layer, records a script command
 * through ScriptManager, and raises change notifications for itself and for any values that bound
 * controls should re-read. In add mode the constructor builds a new layer, records an add command
 * and then a Location edit; in edit mode it works on the layer selected in the TabShellViewModel.
 * After construction, every property change is validated against the layer's rules, with
 * ActiveState.ValidatedObject pointing at the layer only while validation runs.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.ElementGeometries;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Utils;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace AtenaStudio.Preprocessor.ViewModel.ElementTypes
{
    public class CalculatorShellViewModel : PreDialogViewModel
    {
        /// <summary>
        /// These fields are static and shared by all instances, so a new layer in add mode starts
        /// with the location and material chosen most recently in any instance, including one in
        /// edit mode.
        /// </summary>
        private static ReinforcementLocation _prevSelectedLocation = ReinforcementLocation.Bottom;
        private static Material _prevSelectedMaterial = null;

        /// <summary>
        /// True only while the constructor runs; it stops the guarded setters from recording
        /// scripts, because the constructor records its own add and Location scripts.
        /// </summary>
        private bool _initializing;
        /// <summary>
        /// In edit mode, the setters for Material, Location, CrossSectionArea, ReferenceUnit,
        /// CrossSectionAreaUnit and Enabled record no script; the other setters record one in both
        /// modes.
        /// </summary>
        private bool _edit;
        private ShellReinfLayer _shellReinfElement;
        private TabShellViewModel _tabShellViewModel;
        /// <summary>
        /// A working copy of the direction vector: each Vector_X/Y/Z setter compares against it,
        /// changes one component and assigns the whole vector back to the layer.
        /// </summary>
        private CcVector3d _vector;

        public CalculatorShellViewModel(TabShellViewModel viewModel, bool edit)
        {
            _initializing = true;
            _tabShellViewModel = viewModel;
            _edit = edit;

            AvailableReinforcementLocation = HelperFunctions.GetValuesOfEnum<ReinforcementLocation>();
            AvailableReinforcementMaterials = _tabShellViewModel.ReinforcementMaterials;

            if (edit)
            {
                // Edit mode uses the selected layer itself, so every setter changes it
                // immediately.
                _shellReinfElement = _tabShellViewModel.SelectedReinforcementLayers.Layer;
            }
            else
            {
                // The new layer gets the largest id plus one, as a replayed add does, so ids stay
                // unique after a deletion.
                _shellReinfElement = new ShellReinfLayer(viewModel.Geometry, viewModel.Geometry.ReinforcementLayers.Select(l => l.Id).DefaultIfEmpty(0).Max() + 1, viewModel.FirstReMaterial);
                // This goes through the setter, which, while _initializing is set, changes the
                // layer and remembers the value but records no script; if the layer already has
                // this location, the setter does nothing.
                SelectedReinforcementLocation = _prevSelectedLocation;

                // The material falls back to the tab's first reinforcement material when no
                // instance has chosen one yet.
                if (_prevSelectedMaterial != null)
                {
                    SelectedMaterial = _prevSelectedMaterial;
                }
                else
                {
                    SelectedMaterial = _tabShellViewModel.FirstReMaterial;
                }

                // The add command carries the material itself, so no separate Material edit is
                // recorded. The Location edit is recorded after the add so that replaying the
                // history creates the layer before editing it by its id.
                string script = ElementGeometryReinfLayerAddCommand.Instance.ToScript(new Tuple<GeometryShell, Material>(viewModel.Geometry, SelectedMaterial));
                ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                addEditScript("Location", SelectedReinforcementLocation);
            }

            // Read after the layer is set up, so the vector setters start from its current vector.
            _vector = ShellReinfLayer.Vector;

            // Rules and labels must be in place before ValidateAll, which reports errors for the
            // starting values.
            SetRules();
            SetLabels();
            ValidateAll();

            // The handler is attached only after construction, so the setter calls above trigger
            // no per-property validation; _initializing is cleared last.
            PropertyChanged += OnPropertyChanged;
            _initializing = false;
        }

        public ShellReinfLayer ShellReinfLayer
        {
            get { return _shellReinfElement; }
        }

        public TabShellViewModel TabShellViewModel
        {
            get { return _tabShellViewModel; }
        }

        public ReinforcementLocation[] AvailableReinforcementLocation { get; private set; }

        public List<Material> AvailableReinforcementMaterials { get; private set; }

        public Material SelectedMaterial
        {
            get { return ShellReinfLayer.Material; }
            set
            {
                if (ShellReinfLayer.Material != value)
                {
                    ShellReinfLayer.Material = value;
                    _prevSelectedMaterial = value;

                    if (!_edit && !_initializing)
                    {
                        addEditScript("Material", value);
                    }

                    RaisePropertyChanged(() => SelectedMaterial);
                }
            }
        }

        public ReinforcementLocation SelectedReinforcementLocation
        {
            get { return ShellReinfLayer.Location; }
            set
            {
                if (ShellReinfLayer.Location != value)
                {
                    ShellReinfLayer.Location = value;
                    _prevSelectedLocation = value;

                    if (!_edit && !_initializing)
                    {
                        addEditScript("Location", value);
                    }

                    RaisePropertyChanged(() => SelectedReinforcementLocation);
                }
            }
        }

        /// <summary>
        /// Recorded in both modes. CrossSectionArea and Distance are announced as well, so bound
        /// controls re-read them from the layer after the switch.
        /// </summary>
        public bool IsCalculator
        {
            get { return ShellReinfLayer.IsCalculator; }
            set
            {
                if (ShellReinfLayer.IsCalculator != value)
                {
                    ShellReinfLayer.IsCalculator = value;
                    addEditScript("IsCalculator", value);

                    RaisePropertyChanged(() => IsCalculator);
                    RaisePropertyChanged(() => CrossSectionArea);
                    RaisePropertyChanged(() => Distance);
                }
            }
        }

        public double Diameter
        {
            get { return ShellReinfLayer.Diameter; }
            set
            {
                // A diameter change also announces CrossSectionArea and Distance, so their
                // displayed values are refreshed from the layer.
                if (ShellReinfLayer.Diameter != value)
                {
                    ShellReinfLayer.Diameter = value;
                    addEditScript("Diameter", value);

                    RaisePropertyChanged(() => Diameter);
                    RaisePropertyChanged(() => CrossSectionArea);
                    RaisePropertyChanged(() => Distance);
                }
            }
        }

        public string StringFormat
        {
            get { return _tabShellViewModel.StringFormat; }
        }

        public int NumberOfProfiles
        {
            get { return ShellReinfLayer.NumberOfProfiles; }
            set
            {
                // A change in the number of profiles refreshes CrossSectionArea but not Distance.
                if (ShellReinfLayer.NumberOfProfiles != value)
                {
                    ShellReinfLayer.NumberOfProfiles = value;
                    addEditScript("NumberOfProfiles", value);

                    RaisePropertyChanged(() => NumberOfProfiles);
                    RaisePropertyChanged(() => CrossSectionArea);
                }
            }
        }

        public double Cover
        {
            get { return ShellReinfLayer.Cover; }
            set
            {
                // A cover change refreshes Distance only.
                if (ShellReinfLayer.Cover != value)
                {
                    ShellReinfLayer.Cover = value;
                    addEditScript("Cover", value);

                    RaisePropertyChanged(() => Cover);
                    RaisePropertyChanged(() => Distance);
                }
            }
        }

        public double CrossSectionArea
        {
            get { return ShellReinfLayer.CrossSectionArea; }
            set
            {
                // No other property is announced, unlike the setters that can affect the area.
                if (ShellReinfLayer.CrossSectionArea != value)
                {
                    ShellReinfLayer.CrossSectionArea = value;

                    if (!_edit && !_initializing)
                    {
                        addEditScript("CrossSectionArea", value);
                    }

                    RaisePropertyChanged(() => CrossSectionArea);
                }
            }
        }

        public double Distance
        {
            get { return ShellReinfLayer.Distance; }
            set
            {
                if (ShellReinfLayer.Distance != value)
                {
                    ShellReinfLayer.Distance = value;
                    addEditScript("Distance", value);

                    RaisePropertyChanged(() => Distance);
                }
            }
        }

        public string ReferenceUnit
        {
            get { return ShellReinfLayer.ReferenceUnit; }
            set
            {
                if (ShellReinfLayer.ReferenceUnit != value)
                {
                    ShellReinfLayer.ReferenceUnit = value;

                    if (!_edit && !_initializing)
                    {
                        addEditScript("ReferenceUnit", value);
                    }

                    RaisePropertyChanged(() => ReferenceUnit);
                }
            }
        }

        public string CrossSectionAreaUnit
        {
            get { return ShellReinfLayer.CrossSectionAreaUnit; }
            set
            {
                if (ShellReinfLayer.CrossSectionAreaUnit != value)
                {
                    ShellReinfLayer.CrossSectionAreaUnit = value;

                    if (!_edit && !_initializing)
                    {
                        addEditScript("CrossSectionAreaUnit", value);
                    }

                    RaisePropertyChanged(() => CrossSectionAreaUnit);
                }
            }
        }

        /// <summary>
        /// The getter reads the layer, but the setter compares against _vector. Setting 0.5
        /// replaces the layer's vector and records a script with "Vector", "x" and 0.5 for this
        /// layer's id.
        /// </summary>
        public double Vector_X
        {
            get { return ShellReinfLayer.Vector.X; }
            set
            {
                if (_vector.X != value)
                {
                    _vector.X = value;
                    ShellReinfLayer.Vector = _vector;
                    addVectorScript("x", value);
                    raiseVectorChanged();
                }
            }
        }

        /// <summary>
        /// Same pattern as Vector_X, using component "y".
        /// </summary>
        public double Vector_Y
        {
            get { return ShellReinfLayer.Vector.Y; }
            set
            {
                if (_vector.Y != value)
                {
                    _vector.Y = value;
                    ShellReinfLayer.Vector = _vector;
                    addVectorScript("y", value);
                    raiseVectorChanged();
                }
            }
        }

        /// <summary>
        /// Same pattern as Vector_X, using component "z".
        /// </summary>
        public double Vector_Z
        {
            get { return ShellReinfLayer.Vector.Z; }
            set
            {
                if (_vector.Z != value)
                {
                    _vector.Z = value;
                    ShellReinfLayer.Vector = _vector;
                    addVectorScript("z", value);
                    raiseVectorChanged();
                }
            }
        }

        public bool Enabled
        {
            get { return ShellReinfLayer.Enabled; }
            set
            {
                // Toggling Enabled also refreshes the three vector components.
                if (ShellReinfLayer.Enabled != value)
                {
                    ShellReinfLayer.Enabled = value;

                    if (!_edit && !_initializing)
                    {
                        addEditScript("Enabled", value);
                    }

                    RaisePropertyChanged(() => Enabled);
                    raiseVectorChanged();
                }
            }
        }

        public bool ActiveInCompression
        {
            get { return ShellReinfLayer.ActiveInCompression; }
            set
            {
                if (ShellReinfLayer.ActiveInCompression != value)
                {
                    ShellReinfLayer.ActiveInCompression = value;
                    addEditScript("ActiveInCompression", value);

                    RaisePropertyChanged(() => ActiveInCompression);
                }
            }
        }

        /// <summary>
        /// Each edit script carries the geometry, the layer's id fixed in the constructor, the
        /// property name and the new value.
        /// </summary>
        private void addEditScript(string propertyName, object value)
        {
            string script = ElementGeometryReinfLayerEditCommand.Instance.ToScript(new Tuple<GeometryShell, int, string, object>(_tabShellViewModel.Geometry, _shellReinfElement.Id, propertyName, value));
            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
        }

        /// <summary>
        /// Vector scripts identify the layer by the geometry's element type and the layer id, not
        /// by the geometry, and name the component separately from "Vector".
        /// </summary>
        private void addVectorScript(string component, double value)
        {
            ElementType elementType = _tabShellViewModel.Geometry.ElementType;
            string script = ElementGeometryReinfLayerVectorSetCommand.Instance.ToScript(new Tuple<ElementType, int, string, string, double>(elementType, _shellReinfElement.Id, "Vector", component, value));
            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
        }

        /// <summary>
        /// All three components are announced together, because any single change replaces the
        /// whole vector on the layer.
        /// </summary>
        private void raiseVectorChanged()
        {
            RaisePropertyChanged(() => Vector_X);
            RaisePropertyChanged(() => Vector_Y);
            RaisePropertyChanged(() => Vector_Z);
        }

        /// <summary>
        /// Runs for every property change after construction. Changes to HasErrors are not
        /// validated; any other property name is validated, with the layer set as
        /// ActiveState.ValidatedObject and cleared again afterwards.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HasErrors")
            {
                return;
            }

            ActiveState.ValidatedObject = ShellReinfLayer;
            Validate(e.PropertyName, null);
            ActiveState.ValidatedObject = null;
        }

        /// <summary>
        /// Labels come from the layer, plus display labels for the three vector properties, which
        /// exist only on this view model.
        /// </summary>
        protected override void SetLabels()
        {
            _propertyLabels = ShellReinfLayer.PropertyLabels;
            _propertyLabels["Vector_X"] = "Vector-X";
            _propertyLabels["Vector_Y"] = "Vector-Y";
            _propertyLabels["Vector_Z"] = "Vector-Z";
        }

        /// <summary>
        /// Validation uses the layer's own rules.
        /// </summary>
        protected override void SetRules()
        {
            _rules = ShellReinfLayer.Rules;
        }

        /// <summary>
        /// Uses the same bracketing as OnPropertyChanged, so base validation sees the layer as the
        /// validated object.
        /// </summary>
        public override bool ValidateAll()
        {
            ActiveState.ValidatedObject = ShellReinfLayer;
            bool result = base.ValidateAll();
            ActiveState.ValidatedObject = null;
            return result;
        }
    }
}
