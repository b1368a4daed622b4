/*
 * A view model for a shell element type's geometry, which edits the geometry object held by the
 * parent BETypeViewModel. Each setter that changes a value writes it to that geometry, records the
 * change in the script history, and then raises change notifications and the NeedToRenderShell
 * event. Reinforcement layers are held twice, once in Geometry.ReinforcementLayers and once in a
 * parallel observable collection of ShellReinfLayerViewModel wrappers, and the add, edit and
 * delete paths keep both in the same order. Validation results merge this object's own errors and
 * warnings with those of every layer wrapper. A reference thickness stored by SaveState is kept in
 * static fields and used to seed the next new type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.ElementGeometries;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.UserInterface.UserControls.ElementsLogic.ElementTypes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.ComponentModel;
using System.Windows;
using System.Collections.ObjectModel;
using AtenaStudio.Utils;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel.ElementTypes;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class TabShellViewModel : ValidatedObject
    {
        /// <summary>
        /// These two static fields are shared by all instances. SaveState fills them, and a later
        /// constructor reads them only if the geometry's element type has Id 0.
        /// </summary>
        private static bool _savedState = false;
        private static double _previousReferenceThickness = 0.0;
        private BETypeViewModel _beTypeViewModel;
        private RelayCommand _deleteOneLayerRowCommand;
        private RelayCommand _editLayerRowCommand;
        private RelayCommand _insertOneLayerRowCommand;
        private ShellReinfLayerViewModel _selectedReinforcementLayers;
        private bool _expandReinforcement = false;
        public Material _selectedReinforcementMaterial;
        private Material _selectedMaterial;
        private Material _firstReMaterial;
        /// <summary>
        /// Working copies of the geometry's two local axis vectors, taken once in the constructor.
        /// The component setters compare against these copies, not against the geometry, and then
        /// assign the whole vector back to the geometry.
        /// </summary>
        private CcVector3d _localAxisX;
        private CcVector3d _localAxisZ;
        public event Action NeedToRenderShell;
        /// <summary>
        /// The steps run in this order for a reason. ReloadRows must come before ValidateAll,
        /// because ValidateAll and the Errors getter loop over ReinforcementLayers and would fail
        /// on a null collection. The PropertyChanged handler is attached only after validation and
        /// after the optional thickness seeding, so those steps are not validated one property at a
        /// time through OnPropertyChanged. Initializing stays true for the whole body.
        /// </summary>
        public TabShellViewModel(BETypeViewModel viewModel)
        {
            this.Initializing = true;
            _beTypeViewModel = viewModel;

            this.AvailableMaterials = ElementType.GetAvailableBeMaterials(out Material defaultSteel);
            _selectedMaterial = _beTypeViewModel.SelectedMaterial;

            List<Material> availableReinforcementMaterials = ElementType.GetAvailableReMaterials(out Material firstReMaterial, true);
            this.ReinforcementMaterials = availableReinforcementMaterials;
            this.FirstReMaterial = firstReMaterial;
            this.AvailableLocation = HelperFunctions.GetValuesOfEnum<ReinforcementLocation>();

            ReloadRows();

            _localAxisX = Geometry.LocalAxisX;
            _localAxisZ = Geometry.LocalAxisZ;

            SetRules();
            SetLabels();
            ValidateAll();

            // The saved thickness seeds a new type only (Id 0).
            if (_savedState && Geometry.ElementType.Id == 0)
            {
                this.ReferenceThickness = _previousReferenceThickness;
            }

            this.PropertyChanged += new PropertyChangedEventHandler(OnPropertyChanged);
            ShellReinfLayerViewModel.NeedToRender += ShellReinfLayerViewModel_NeedToRender;

            _deleteOneLayerRowCommand = new RelayCommand(DeleteLayerButton);
            _editLayerRowCommand = new RelayCommand(EditLayerButton);
            _insertOneLayerRowCommand = new RelayCommand(InsertLayerButton);

            this.Initializing = false;
        }
        public bool Initializing;

        public BETypeViewModel BETypeViewModel
        {
            get
            {
                return _beTypeViewModel;
            }
        }
        public CalculatorShellViewModel CalculatorShellViewModel { get; set; }
        public CalculatorShellDialog CalculatorShellDialog { get; private set; }
        /// <summary>
        /// The cast uses "as", so this is null when the element type's geometry is not a
        /// GeometryShell. Almost every member dereferences it, so a shell geometry is a
        /// precondition of this class.
        /// </summary>
        public GeometryShell Geometry
        {
            get
            {
                return _beTypeViewModel.ElementType.Geometry as GeometryShell;
            }
        }
        public string StringFormat
        {
            get
            {
                return _beTypeViewModel.StringFormat;
            }
        }

        public ReinforcementLocation[] AvailableLocation { get; private set; }
        public List<int> SolidMaterialIds
        {
            get
            {
                return Geometry.SolidMaterialIds;
            }
            set
            {
                if (Geometry.SolidMaterialIds != value)
                {
                    Geometry.SolidMaterialIds = value;
                }
            }
        }

        public RelayCommand DeleteOneLayerRowCommand
        {
            get
            {
                return _deleteOneLayerRowCommand;
            }
        }


        public RelayCommand EditLayerRowCommand
        {
            get
            {
                return _editLayerRowCommand;
            }
        }
        public RelayCommand InsertOneLayerRowCommand
        {
            get
            {
                return _insertOneLayerRowCommand;
            }
        }

        public List<Material> ReinforcementMaterials { get; private set; }
        public ObservableCollection<ShellReinfLayerViewModel> ReinforcementLayers { get; private set; }
        public ShellReinfLayerViewModel SelectedReinforcementLayers
        {
            get
            {
                return _selectedReinforcementLayers;
            }
            set
            {
                if (_selectedReinforcementLayers != value)
                {
                    _selectedReinforcementLayers = value;
                    RaisePropertyChanged(() => this.SelectedReinforcementLayers);
                }
            }
        }
        /// <summary>
        /// With two layers wrapped, this reads "Reinforcement parameters per unit length, Layers
        /// (2)". A null collection gives the same text with 0.
        /// </summary>
        public string ReinforcementLayersHeader
        {
            get
            {
                if (this.ReinforcementLayers != null)
                    return "Reinforcement parameters per unit length, Layers (" + this.ReinforcementLayers.Count + ")";
                else
                    return "Reinforcement parameters per unit length, Layers (0)";
            }
        }
        public bool ExpandReinforcement
        {
            // The getter is true only when at least one reinforcement material has an Id above 0
            // and the expand flag is set. The flag alone is not enough.
            get
            {
                return ReinforcementMaterials.Count(m => m.Id > 0) != 0 && this._expandReinforcement;
            }
            set
            {
                if (_expandReinforcement != value)
                {
                    _expandReinforcement = value;
                    RaisePropertyChanged(() => this.ExpandReinforcement);
                    this.NeedToRenderShell?.Invoke();
                }
                else
                {
                    MessageBoxExt.Error("Cannot open reinforcement layers", "There must be at least one reinforcement (bar or tendon) or elastic or steel material .");
                }
            }
        }

        public Material SelectedReinforcementMaterial
        {
            get
            {
                return _selectedReinforcementMaterial;
            }
            set
            {
                if (_selectedReinforcementMaterial != value)
                {
                    _selectedReinforcementMaterial = value;
                    RaisePropertyChanged(() => this.SelectedReinforcementMaterial);
                    RaisePropertyChanged(() => this.ReinforcementLayers);
                }
            }
        }

        /// <summary>
        /// A value that is equal to the current one, or that fails the "ReferenceThickness" rule,
        /// is dropped without any message, and the geometry is left unchanged. An accepted value
        /// first updates the default layer rules. The layer wrappers then re-announce Diameter,
        /// Cover and Distance, so their bound cells are checked again against the new limits. After
        /// that, the change is scripted and the solid layers are rebuilt for the current layer
        /// count.
        /// </summary>
        public double ReferenceThickness
        {
            get
            {
                return Geometry.ReferenceThickness;
            }
            set
            {
                if (Geometry.ReferenceThickness != value && Rules.IsValid("ReferenceThickness", value))
                {
                    this.Geometry.ReferenceThickness = value;
                    ElementGeometryConstants.UpdateDefaultRulesShellLayerParams(value);
                    
                    foreach (ShellReinfLayerViewModel reinfLayerViewModel in ReinforcementLayers)
                    {
                        ObservableObject item = reinfLayerViewModel;
                        item.RaisePropertyChanged("Diameter", true);
                        item.RaisePropertyChanged("Cover", true);
                        item.RaisePropertyChanged("Distance", true);
                    }

                    string comdText = ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>(this.Geometry.ElementType, "ReferenceThickness", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(comdText, true, true);
                    this.Geometry.UpdateLayers(this.SolidThicknessNumber);

                    this.NeedToRenderShell?.Invoke();
                    this.RaisePropertyChanged("ReferenceThickness", true);
                }
            }
        }
        public string ShellUnit
        {
            get
            {
                return Geometry.ReferenceUnit;
            }
            // The reference thickness and both unit labels are raised here because their displayed
            // text depends on ReferenceUnit.
            set
            {
                if (Geometry.ReferenceUnit != value)
                {
                    this.Geometry.ReferenceUnit = value;
                    string comdText = ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>(this.Geometry.ElementType, "ReferenceUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(comdText, true, true);
                    this.RaisePropertyChanged(() => this.ReferenceThickness);
                    this.RaisePropertyChanged(() => this.ShellUnit);
                    this.RaisePropertyChanged(() => this.ShellAreaUnit);
                }
            }
        }
        /// <summary>
        /// The unit text with "^2" appended, for example "m" gives "m^2".
        /// </summary>
        public string ShellAreaUnit
        {
            get
            {
                return this.Geometry.ReferenceUnit + "^2";
            }
        }

        public List<double> SolidThickness
        {
            get
            {
                return Geometry.SolidThickness;
            }
        }
        public List<bool> SolidThicknessUserEdited
        {
            get
            {
                return Geometry.SolidThicknessUserEdited;
            }
        }
        /// <summary>
        /// For a new count, the script command is recorded first, carrying the selected material
        /// for any added rows. Then the material id list is resized, and only after that are the
        /// solid layers rebuilt. The user-edited flags are all reset to false only when every one
        /// of them is true, and any mix of true and false is left as it is.
        /// </summary>
        public int SolidThicknessNumber
        {
            get
            {
                return Geometry.SolidThicknessNumber;
            }
            set
            {
                if (Geometry.SolidThicknessNumber != value && Rules.IsValid("SolidThicknessNumber", value))
                {
                    // The old size is taken from the length of the thickness list, not from
                    // Geometry.SolidThicknessNumber. UpdateSizeOfShell uses it as the present
                    // length of SolidMaterialIds.
                    int oldValue = this.Geometry.SolidThickness.Count();
                    string comdText = ElementGeometryRowsCountSetCommand.Instance.ToScript(new Tuple<GeometryShell, int, Material>(this.Geometry, value, this._selectedMaterial));
                    ScriptManager.Instance.ScriptHistory.AddScript(comdText, true, true);

                    if (this.SolidThicknessUserEdited.All(s => s))
                    {
                        this.Geometry.SolidThicknessUserEdited = this.SolidThicknessUserEdited.Select(x => false).ToList();
                    }
                    this.UpdateSizeOfShell(oldValue, value);
                    this.Geometry.UpdateLayers(value);

                    this.NeedToRenderShell?.Invoke();
                    this.RaisePropertyChanged(() => this.ReferenceThickness);
                    this.RaisePropertyChanged(() => this.SolidThicknessNumber);
                }
            }
        }
        public List<Material> AvailableMaterials { get; private set; }
        public Material SelectedMaterial
        {
            get
            {
                return _selectedMaterial;
            }
            set
            {
                if (_selectedMaterial != value)
                {
                    _selectedMaterial = value;
                    RaisePropertyChanged(() => this.SelectedMaterial);
                }
            }
        }
        public Material FirstReMaterial
        {
            get
            {
                return _firstReMaterial;
            }
            set
            {
                if (_firstReMaterial != value)
                {
                    _firstReMaterial = value;
                    RaisePropertyChanged(() => this.FirstReMaterial);
                    RaisePropertyChanged(() => this.ReinforcementLayers);
                }
            }
        }
        /// <summary>
        /// Each of the six axis setters below follows the same pattern. It changes one component of
        /// its cached vector, writes the whole vector to the geometry, and scripts the change with
        /// the axis name and a lower-case component letter. It then raises all three components of
        /// that axis, so every bound cell re-reads the geometry.
        /// </summary>
        public double LocalAxisX_X
        {
            get
            {
                return Geometry.LocalAxisX.X;
            }
            set
            {
                if (_localAxisX.X != value)
                {
                    _localAxisX.X = value;
                    this.Geometry.LocalAxisX = _localAxisX;
                    string comdText = ElementGeometryVectorSetCommand.Instance.ToScript(new Tuple<ElementType, string, string, double>(this.Geometry.ElementType, "LocalAxisX", "x", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(comdText, true, true);
                    this.RaisePropertyChanged(() => this.LocalAxisX_X);
                    this.RaisePropertyChanged(() => this.LocalAxisX_Y);
                    this.RaisePropertyChanged(() => this.LocalAxisX_Z);
                }
            }
        }
        public double LocalAxisX_Y
        {
            get
            {
                return Geometry.LocalAxisX.Y;
            }
            set
            {
                if (_localAxisX.Y != value)
                {
                    _localAxisX.Y = value;
                    this.Geometry.LocalAxisX = _localAxisX;
                    string comdText = ElementGeometryVectorSetCommand.Instance.ToScript(new Tuple<ElementType, string, string, double>(this.Geometry.ElementType, "LocalAxisX", "y", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(comdText, true, true);
                    this.RaisePropertyChanged(() => this.LocalAxisX_X);
                    this.RaisePropertyChanged(() => this.LocalAxisX_Y);
                    this.RaisePropertyChanged(() => this.LocalAxisX_Z);
                }
            }
        }
        public double LocalAxisX_Z
        {
            get
            {
                return Geometry.LocalAxisX.Z;
            }
            set
            {
                if (_localAxisX.Z != value)
                {
                    _localAxisX.Z = value;
                    this.Geometry.LocalAxisX = _localAxisX;
                    string comdText = ElementGeometryVectorSetCommand.Instance.ToScript(new Tuple<ElementType, string, string, double>(this.Geometry.ElementType, "LocalAxisX", "z", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(comdText, true, true);
                    this.RaisePropertyChanged(() => this.LocalAxisX_X);
                    this.RaisePropertyChanged(() => this.LocalAxisX_Y);
                    this.RaisePropertyChanged(() => this.LocalAxisX_Z);
                }
            }
        }

        public double LocalAxisZ_X
        {
            get
            {
                return Geometry.LocalAxisZ.X;
            }
            set
            {
                if (_localAxisZ.X != value)
                {
                    _localAxisZ.X = value;
                    this.Geometry.LocalAxisZ = _localAxisZ;
                    string comdText = ElementGeometryVectorSetCommand.Instance.ToScript(new Tuple<ElementType, string, string, double>(this.Geometry.ElementType, "LocalAxisZ", "x", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(comdText, true, true);
                    this.RaisePropertyChanged(() => this.LocalAxisZ_X);
                    this.RaisePropertyChanged(() => this.LocalAxisZ_Y);
                    this.RaisePropertyChanged(() => this.LocalAxisZ_Z);
                }
            }
        }
        public double LocalAxisZ_Y
        {
            get
            {
                return Geometry.LocalAxisZ.Y;
            }
            set
            {
                if (_localAxisZ.Y != value)
                {
                    _localAxisZ.Y = value;
                    this.Geometry.LocalAxisZ = _localAxisZ;
                    string comdText = ElementGeometryVectorSetCommand.Instance.ToScript(new Tuple<ElementType, string, string, double>(this.Geometry.ElementType, "LocalAxisZ", "y", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(comdText, true, true);
                    this.RaisePropertyChanged(() => this.LocalAxisZ_X);
                    this.RaisePropertyChanged(() => this.LocalAxisZ_Y);
                    this.RaisePropertyChanged(() => this.LocalAxisZ_Z);
                }
            }
        }
        public double LocalAxisZ_Z
        {
            get
            {
                return Geometry.LocalAxisZ.Z;
            }
            set
            {
                if (_localAxisZ.Z != value)
                {
                    _localAxisZ.Z = value;
                    this.Geometry.LocalAxisZ = _localAxisZ;
                    string comdText = ElementGeometryVectorSetCommand.Instance.ToScript(new Tuple<ElementType, string, string, double>(this.Geometry.ElementType, "LocalAxisZ", "z", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(comdText, true, true);
                    this.RaisePropertyChanged(() => this.LocalAxisZ_X);
                    this.RaisePropertyChanged(() => this.LocalAxisZ_Y);
                    this.RaisePropertyChanged(() => this.LocalAxisZ_Z);
                }
            }
        }
        
        /// <summary>
        /// The V3 vector inputs are collapsed for a GeometryShell2D and shown for any other shell
        /// geometry.
        /// </summary>
        public Visibility  VectorV3Visibility
        {
            get
            {
                if (this.Geometry is GeometryShell2D)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }
        /// <summary>
        /// The button shows only when the collection exists and is empty. A null collection gives
        /// Hidden, because a null Count is not equal to 0. Hidden keeps the button's layout space,
        /// while Collapsed would not.
        /// </summary>
        public Visibility AddLayerButtonVisibility
        {
            get
            {
                if (this.ReinforcementLayers?.Count == 0)
                    return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
        }
        /// <summary>
        /// The script records the value read back from the geometry after it is set. The same
        /// applies to ReduceTau_XZ_YZ below.
        /// </summary>
        public bool ReduceTau_XY_Shell
        {
            get
            {
                return Geometry.ReduceTau_XY;
            }
            set
            {
                if (Geometry.ReduceTau_XY != value)
                { 
                    this.Geometry.ReduceTau_XY = value;
                    string comdText = ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>(this.Geometry.ElementType, "ReduceTau_XY", this.Geometry.ReduceTau_XY));
                    ScriptManager.Instance.ScriptHistory.AddScript(comdText, true, true);
                    this.RaisePropertyChanged(() => this.ReduceTau_XY_Shell);
                }
            }
        }
        public bool ReduceTau_XZ_YZ
        {
            get
            {
                return Geometry.ReduceTau_XZ_YZ;
            }
            set
            {
                if (Geometry.ReduceTau_XZ_YZ != value)
                {
                    this.Geometry.ReduceTau_XZ_YZ = value;
                    string comdText = ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>(this.Geometry.ElementType, "ReduceTau_XZ_YZ", this.Geometry.ReduceTau_XZ_YZ));
                    ScriptManager.Instance.ScriptHistory.AddScript(comdText, true, true);
                    this.RaisePropertyChanged(() => this.ReduceTau_XZ_YZ);
                }
            }
        }

        /// <summary>
        /// Counts the merged list from Errors, so an error in any single layer wrapper makes this
        /// true. HasWarnings works the same way for warnings.
        /// </summary>
        public override bool HasTrueErrors
        {
            get
            {
                return this.Errors.Count() > 0;
            }
        }
        public override bool HasWarnings
        {
            get
            {
                return this.Warnings.Count() > 0;
            }
        }
        /// <summary>
        /// Builds a new list on every read, with this object's own errors first and then each layer
        /// wrapper's errors in collection order.
        /// </summary>
        public override IEnumerable<string> Errors
        {
            get
            {
                List<string> rtn = new List<string>();
                rtn.AddRange(base.Errors);
                foreach (ShellReinfLayerViewModel loggs in this.ReinforcementLayers)
                {
                    rtn.AddRange(loggs.Errors);
                }

                return rtn;
            }
        }
        public override IEnumerable<string> Warnings
        {
            get
            {
                List<string> rtn = new List<string>();
                rtn.AddRange(base.Warnings);
                foreach (ShellReinfLayerViewModel loggs in this.ReinforcementLayers)
                {
                    rtn.AddRange(loggs.Warnings);
                }

                return rtn;
            }
        }

        /// <summary>
        /// Stores the current reference thickness in the static fields, so the next
        /// TabShellViewModel built for a type with Id 0 starts from it.
        /// </summary>
        public override void SaveState()
        {
            base.SaveState();
            TabShellViewModel._previousReferenceThickness = this.ReferenceThickness;
            TabShellViewModel._savedState = true;
        }

        /// <summary>
        /// When no solid material ids exist yet, one id is filled in per thickness entry from the
        /// selected material. For example, three thicknesses and material Id 7 give [7, 7, 7].
        /// Existing ids are never overwritten here.
        /// </summary>
        public void Render()
        {
            if(Geometry.SolidMaterialIds.Count == 0)
            {
                int[] materialIds = Enumerable.Repeat<int>(_selectedMaterial.Id, Geometry.SolidThickness.Count()).ToArray();
                Geometry.SolidMaterialIds = new List<int>(materialIds);
            }
            this.NeedToRenderShell?.Invoke();
            RaisePropertyChanged(() => this.ReferenceThickness);
        }

        /// <summary>
        /// Rebuilds the solid layers for the current count and raises both properties, so the
        /// thickness list and its total are bound again.
        /// </summary>
        public void UpdateLayers()
        {
            this.Geometry.UpdateLayers(this.SolidThicknessNumber);

            this.RaisePropertyChanged(() => this.SolidThickness);
            this.RaisePropertyChanged(() => this.ReferenceThickness);
        }
        /// <summary>
        /// Changes to HasErrors return early, so a change of the error flag itself does not start
        /// another validation round. For every other property, the parent's element type is set as
        /// the active validated object only for the duration of the Validate call.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HasErrors")
            {
                return;
            }
            ActiveState.ValidatedObject = this._beTypeViewModel.ElementType;
            this.Validate(e.PropertyName);
            ActiveState.ValidatedObject = null;
        }
        /// <summary>
        /// Only the base validation runs with the element type set as ActiveState.ValidatedObject,
        /// and the layers are validated after it is reset to null. The &amp;= operator does not
        /// short-circuit, so every layer is still validated after an earlier failure, and the
        /// result is true only if all passed.
        /// </summary>
        public override bool ValidateAll()
        {
            ActiveState.ValidatedObject = this._beTypeViewModel.ElementType;
            bool rtn = base.ValidateAll();
            ActiveState.ValidatedObject = null;
            foreach (ShellReinfLayerViewModel loggs in this.ReinforcementLayers)
            {
                rtn &= loggs.ValidateAll();
            }
            return rtn;
        }
        /// <summary>
        /// The parent's rules object itself is reused, not a copy, so rule updates made through the
        /// parent also apply here.
        /// </summary>
        protected override void SetRules()
        {
            this._rules = this._beTypeViewModel.Rules;
        }
        /// <summary>
        /// The labels are copied into a new dictionary before the six vector labels are overridden,
        /// which leaves the parent's dictionary unchanged.
        /// </summary>
        protected override void SetLabels()
        {
            this._propertyLabels = new Dictionary<string, string>(this._beTypeViewModel.PropertyLabels);
            this._propertyLabels["LocalAxisX_X"] = "Vector V1-X";
            this._propertyLabels["LocalAxisX_Y"] = "Vector V1-Y";
            this._propertyLabels["LocalAxisX_Z"] = "Vector V1-Z";
            this._propertyLabels["LocalAxisZ_X"] = "Vector V3-X";
            this._propertyLabels["LocalAxisZ_Y"] = "Vector V3-Y";
            this._propertyLabels["LocalAxisZ_Z"] = "Vector V3-Z";
        }

        /// <summary>
        /// This resizes SolidMaterialIds, assuming it currently holds oldValue entries. Growing
        /// from 3 to 5 appends two ids of the selected material. Shrinking from 5 to 2 calls
        /// RemoveRange(2, 3) and drops the last three. A change of 0 removes nothing.
        /// </summary>
        private void UpdateSizeOfShell(int oldValue, int newValue)
        {
            int change = newValue - oldValue;
            if (change > 0)
            {
                int[] materialIds = Enumerable.Repeat<int>(_selectedMaterial.Id, change).ToArray();
                Geometry.SolidMaterialIds.AddRange(materialIds);
            }
            else
            {
                Geometry.SolidMaterialIds.RemoveRange(newValue,Math.Abs(change));
            }
        }
        /// <summary>
        /// The batch script opens before the dialog, so every command the dialog records is either
        /// committed together on OK or discarded on cancel. Inserting at Count appends to the end
        /// of both collections, which keeps geometry layers and wrappers at the same index.
        /// </summary>
        public void AddLayerRow()
        {
            CalculatorShellDialog = new CalculatorShellDialog() { };
            CalculatorShellViewModel = new CalculatorShellViewModel(this,false) { };

            ScriptManager.Instance.ScriptHistory.BeginInnerBatchScript();

            CalculatorShellDialog.DataContext = CalculatorShellViewModel;
            CalculatorShellDialog.ShowDialog();

            if (CalculatorShellDialog.DialogResult == true)
            {
                this.Geometry.ReinforcementLayers.Insert(this.ReinforcementLayers.Count, CalculatorShellViewModel.ShellReinfLayer);
                this.ReinforcementLayers.Insert(this.ReinforcementLayers.Count, new ShellReinfLayerViewModel(CalculatorShellViewModel.ShellReinfLayer) );
                ScriptManager.Instance.ScriptHistory.EndInnerBatchScript();
            }
            else
            {
                ScriptManager.Instance.ScriptHistory.CancelInnerBatchScript();
            }
            
            RaisePropertyChanged(() => this.ReinforcementLayers);
            RaisePropertyChanged(() => this.ReinforcementLayersHeader);
        }

        /// <summary>
        /// Wraps the layers of the element type's present geometry, e.g. after its main type
        /// changed.
        /// </summary>
        public void ReloadRows()
        {
            // A new collection instance replaces the old one, which is why the property itself is
            // raised for bindings instead of relying on collection-change events.
            this.ReinforcementLayers = new ObservableCollection<ShellReinfLayerViewModel>();
            foreach (ShellReinfLayer shellReinfLayer in Geometry.ReinforcementLayers)
            {
                this.ReinforcementLayers.Add(new ShellReinfLayerViewModel(shellReinfLayer));
            }
            RaisePropertyChanged(() => this.ReinforcementLayers);
            this.NeedToRenderShell?.Invoke();
        }

        private void DeleteLayerButton(object obj)
        {
            // The layer table's row button passes its row, which then is the selected one.
            if (obj is ShellReinfLayerViewModel row) this.SelectedReinforcementLayers = row;
            // This needs a selected row, from the argument or from an earlier selection. The id is
            // read before removal, because the script command identifies the deleted layer by that
            // id.
            int id = this.SelectedReinforcementLayers.Id;
            this.Geometry.ReinforcementLayers.Remove(this.SelectedReinforcementLayers.Layer);
            this.ReinforcementLayers.Remove(this.SelectedReinforcementLayers);
            string comdText = ElementGeometryReinfLayerDeleteCommand.Instance.ToScript(new Tuple<GeometryShell, int>(Geometry, id));
            ScriptManager.Instance.ScriptHistory.AddScript(comdText, true, true);
            RaisePropertyChanged(() => this.ReinforcementLayers);
            RaisePropertyChanged(() => this.ReinforcementLayersHeader);
            // The add button's visibility is raised only when the last layer is gone, because that
            // is the only case where it becomes visible.
            if (this.ReinforcementLayers.Count == 0)
            {
                RaisePropertyChanged(() => this.AddLayerButtonVisibility);
            }
            this.NeedToRenderShell?.Invoke();
        }

        /// <summary>
        /// A clone of the selected layer is taken before the dialog opens. On cancel it is put back
        /// at the selected layer's index in both the geometry list and the wrapper collection,
        /// replacing whatever the dialog left on that layer. The batch opened before ShowDialog is
        /// then discarded. On OK the existing wrapper re-reads all its properties and is validated
        /// again.
        /// </summary>
        private void EditLayerButton(object obj)
        {
            CalculatorShellDialog = new CalculatorShellDialog() { };
            ShellReinfLayer shellReinfLayer = SelectedReinforcementLayers.Layer.CreateClone(CloneTypes.WithLinks) as ShellReinfLayer;
            CalculatorShellViewModel = new CalculatorShellViewModel(this, true) { };

            CalculatorShellDialog.DataContext = CalculatorShellViewModel;
            ScriptManager.Instance.ScriptHistory.BeginInnerBatchScript();

            CalculatorShellDialog.ShowDialog();

            if (CalculatorShellDialog.DialogResult == true)
            {
                this.SelectedReinforcementLayers.UpdateAllProperties();
                this.SelectedReinforcementLayers.ValidateAll();
                ScriptManager.Instance.ScriptHistory.EndInnerBatchScript();
            }
            else
            {
                // Using the geometry list's index for the wrapper collection relies on the two
                // collections being in the same order.
                int indOldValue = this.Geometry.ReinforcementLayers.IndexOf(SelectedReinforcementLayers.Layer);
                Geometry.ReinforcementLayers[indOldValue] = shellReinfLayer;
                ReinforcementLayers[indOldValue] = new ShellReinfLayerViewModel(shellReinfLayer);
                SelectedReinforcementLayers = ReinforcementLayers[indOldValue];
                SelectedReinforcementLayers.ValidateAll();
                ScriptManager.Instance.ScriptHistory.CancelInnerBatchScript();
            }
            RaisePropertyChanged(() => this.ReinforcementLayers);
            RaisePropertyChanged(() => this.SelectedReinforcementLayers);
            RaisePropertyChanged(() => this.CalculatorShellViewModel);
            this.NeedToRenderShell?.Invoke();
        }

        /// <summary>
        /// AddLayerButtonVisibility is raised when the count is exactly 1, meaning the first layer
        /// was just added and the button must now hide.
        /// </summary>
        private void InsertLayerButton(object obj)
        {
            this.AddLayerRow();
            RaisePropertyChanged(() => this.ReinforcementLayers);

            if (this.ReinforcementLayers.Count == 1)
            {
                RaisePropertyChanged(() => this.AddLayerButtonVisibility);
            }
            this.NeedToRenderShell?.Invoke();
        }
        /// <summary>
        /// Forwards the layer wrappers' static render request to this view model's own event.
        /// </summary>
        private void ShellReinfLayerViewModel_NeedToRender()
        {
            this.NeedToRenderShell?.Invoke();
        }

        #region Cleanup
        /// <summary>
        /// ShellReinfLayerViewModel.NeedToRender is static, so its subscription keeps this instance
        /// reachable and still firing NeedToRenderShell until it is removed here. Removing with a
        /// new delegate works because delegates compare equal by target and method.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.PropertyChanged -= new PropertyChangedEventHandler(OnPropertyChanged);
            ShellReinfLayerViewModel.NeedToRender -= ShellReinfLayerViewModel_NeedToRender;
            base.Dispose(disposing);
        }
        #endregion
    }
}
