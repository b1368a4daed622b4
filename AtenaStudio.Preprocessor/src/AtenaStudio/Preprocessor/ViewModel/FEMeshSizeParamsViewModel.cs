/*
 * Edits one set of FE mesh size parameters for a dialog. The parameters are either newly created
 * for a geometry type or an existing set passed in. Every property setter writes to the model,
 * records a script line through FEMeshParamsEditCommand into the script history, and raises change
 * notifications for itself and for the visibility or enabled flags that depend on it. Density and
 * count exist only on FEMeshSizeCurveParams and read as defaults for other models. Sizes and
 * densities typed under a user-defined choice are remembered, so switching back to that choice
 * restores them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class FEMeshSizeParamsViewModel : FEMeshParamsViewModel
    {
        /// <summary>
        /// Last Size set while the size definition was UserDefined; null until then.
        /// </summary>
        private double? _savedMeshSize = null;
        /// <summary>
        /// Last Density set while the density definition was UserDefined; null until then.
        /// </summary>
        private double? _savedMeshDensity = null;


        /// <summary>
        /// New parameters take the root name plus the target type converted to text, made unique
        /// against the names of the parameters already in DataCenter. _idOld set to 0 marks the
        /// dialog as creating, which CanAssignToGeometry checks.
        /// </summary>
        public FEMeshSizeParamsViewModel(GmObjectType targetGmType)
        {
            _targetGmType = targetGmType;

            string name = NamesHelper.GetSuitableName(
                FEMeshSizeParams.RootName + EnumToStringConverter.ConvertValue(targetGmType), 
                DataCenter.Instance.FEMeshParams.Where(m => m.Id != _idOld).Select(m => m.Name));

            _model = FEMeshParamsHelper.CreateFEMeshSizeParams(targetGmType, name);
            _idOld = 0;

            PrepareEnums();
            InitializeProperties();
        }

        /// <summary>
        /// Existing parameters: the passed object becomes the model, and _idOld keeps its id.
        /// </summary>
        public FEMeshSizeParamsViewModel(FEMeshSizeParams feMeshSizeParams)
        {
            _targetGmType = feMeshSizeParams.TargetGmType;
            _model = feMeshSizeParams;
            _idOld = _model.Id;

            PrepareEnums();
            InitializeProperties();
        }

        /// <summary>
        /// Both are casts of the same model; the curve view is null when the model is not curve
        /// parameters, and the density and count members check for that.
        /// </summary>
        public FEMeshSizeParams FEMeshSizeParams => Model as FEMeshSizeParams;
        public FEMeshSizeCurveParams FEMeshSizeCurveParams => Model as FEMeshSizeCurveParams;

        public FEMeshDefinition FEMeshDefinition
        {
            get => FEMeshSizeParams.FEMeshDefinition;
            set
            {
                // Equal values are ignored, so a no-op set records no script and raises nothing;
                // every setter below follows this pattern.
                if (FEMeshSizeParams.FEMeshDefinition != value)
                {
                    FEMeshSizeParams.FEMeshDefinition = value;

                    string script = FEMeshParamsEditCommand.Instance.ToScript(
                        new Tuple<FEMeshParams, string, object>(FEMeshSizeParams, nameof(FEMeshDefinition), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    // Size, Density and Count and their visibilities depend on the definition, so
                    // all of them are refreshed; at most one of the three visibilities is Visible
                    // at a time.
                    RaisePropertyChanged(() => FEMeshDefinition);
                    RaisePropertyChanged(() => Size);
                    RaisePropertyChanged(() => SizeVisibility);
                    RaisePropertyChanged(() => Density);
                    RaisePropertyChanged(() => DensityVisibility);
                    RaisePropertyChanged(() => Count);
                    RaisePropertyChanged(() => CountVisibility);
                }
            }
        }

        /// <summary>
        /// Localized items for the size definition choice, filled by PrepareEnums.
        /// </summary>
        public List<LocalizedEnumItem> AvailableMeshSizeDefinition { get; private set; }

        public FEMeshSizeDefinition SelectedMeshSizeDefinition
        {
            get => FEMeshSizeParams.SizeDefinition;
            set
            {
                if (FEMeshSizeParams.SizeDefinition != value)
                {
                    // The definition is stored before Size is assigned below, so the Size setter
                    // sees the new definition and a preset size does not overwrite _savedMeshSize.
                    // Example: under UserDefined the user types 0.5, so 0.5 is saved. Picking
                    // Default with a global default of 1.0 sets Size to 1.0 while 0.5 stays saved.
                    // Back to UserDefined, Size becomes 0.5 again.
                    FEMeshSizeParams.SizeDefinition = value;

                    string script = FEMeshParamsEditCommand.Instance.ToScript(
                        new Tuple<FEMeshParams, string, object>(FEMeshSizeParams, nameof(FEMeshSizeParams.SizeDefinition), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    // Default and Uniform take the size from the global options and go
                    // through the Size setter, which records its own script. Other definitions
                    // restore the saved user value if there is one and otherwise leave Size as it
                    // is.
                    if (value == FEMeshSizeDefinition.Default)
                        Size = T3dGlobalOptions.Instance.DefaultMeshSize.Value;
                    else if (value == FEMeshSizeDefinition.Uniform)
                        Size = T3dGlobalOptions.Instance.UniformMeshSize.Value;
                    else if (_savedMeshSize.HasValue)
                        Size = _savedMeshSize.Value;

                    RaisePropertyChanged(() => SelectedMeshSizeDefinition);
                    // SizeEnabled follows the definition, because the size is editable only under
                    // UserDefined.
                    RaisePropertyChanged(() => SizeEnabled);
                }
            }
        }

        public double Size
        {
            get => FEMeshSizeParams.Size;
            set
            {
                if (FEMeshSizeParams.Size != value)
                {
                    FEMeshSizeParams.Size = value;
                    // Only user-typed sizes are remembered; preset sizes from Default or Uniform
                    // are not.
                    if (SelectedMeshSizeDefinition == FEMeshSizeDefinition.UserDefined)
                        _savedMeshSize = value;

                    string script = FEMeshParamsEditCommand.Instance.ToScript(
                        new Tuple<FEMeshParams, string, object>(FEMeshSizeParams, nameof(Size), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => Size);
                }
            }
        }

        public string SizeUnit
        {
            get => FEMeshSizeParams.SizeUnit;
            set
            {
                if (FEMeshSizeParams.SizeUnit != value)
                {
                    FEMeshSizeParams.SizeUnit = value;

                    string script = FEMeshParamsEditCommand.Instance.ToScript(
                        new Tuple<FEMeshParams, string, object>(FEMeshSizeParams, nameof(SizeUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => SizeUnit);
                }
            }
        }

        public List<LocalizedEnumItem> AvailableMeshDensityDefinition { get; private set; }

        public FEMeshDensityDefinition SelectedMeshDensityDefinition
        {
            // Non-curve models report Default here so that bindings still get a value.
            get => FEMeshSizeCurveParams?.DensityDefinition ?? FEMeshDensityDefinition.Default;
            set
            {
                if (FEMeshSizeCurveParams.DensityDefinition != value)
                {
                    // As with the size definition, the value is stored first so the Density setter
                    // below does not save a preset density.
                    FEMeshSizeCurveParams.DensityDefinition = value;

                    string script = FEMeshParamsEditCommand.Instance.ToScript(
                        new Tuple<FEMeshParams, string, object>(FEMeshSizeParams, nameof(FEMeshSizeCurveParams.DensityDefinition), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    // Only Default has a global preset for density; every other choice
                    // restores the saved user density if there is one.
                    if (value == FEMeshDensityDefinition.Default)
                        Density = T3dGlobalOptions.Instance.DefaultCurveDensity.Value;
                    else if (_savedMeshDensity.HasValue)
                        Density = _savedMeshDensity.Value;

                    RaisePropertyChanged(() => SelectedMeshDensityDefinition);
                    // DensityEnabled follows the definition, because the density is editable only
                    // under UserDefined.
                    RaisePropertyChanged(() => DensityEnabled);
                }
            }
        }

        public double Density
        {
            get => FEMeshSizeCurveParams?.Density ?? 0.0;
            set
            {
                // For non-curve models the set does nothing: no write, no script and no
                // notification.
                if (FEMeshSizeCurveParams is not null && FEMeshSizeCurveParams.Density != value)
                {
                    FEMeshSizeCurveParams.Density = value;
                    // Only user-typed densities are remembered for later restoring.
                    if (SelectedMeshDensityDefinition == FEMeshDensityDefinition.UserDefined)
                        _savedMeshDensity = value;

                    string script = FEMeshParamsEditCommand.Instance.ToScript(
                        new Tuple<FEMeshParams, string, object>(FEMeshSizeParams, nameof(Density), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => Density);
                }
            }
        }

        public int Count
        {
            get => FEMeshSizeCurveParams?.Count ?? 0;
            set
            {
                // Same guard as Density: ignored for non-curve models.
                if (FEMeshSizeCurveParams is not null && FEMeshSizeCurveParams.Count != value)
                {
                    FEMeshSizeCurveParams.Count = value;

                    string script = FEMeshParamsEditCommand.Instance.ToScript(
                        new Tuple<FEMeshParams, string, object>(FEMeshSizeParams, nameof(Count), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => Count);
                }
            }
        }

        public bool Equidistant
        {
            get => FEMeshSizeParams.Equidistant;
            set
            {
                if (FEMeshSizeParams.Equidistant != value)
                {
                    FEMeshSizeParams.Equidistant = value;

                    string script = FEMeshParamsEditCommand.Instance.ToScript(
                        new Tuple<FEMeshParams, string, object>(FEMeshSizeParams, nameof(Equidistant), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => Equidistant);
                }
            }
        }

        public bool IsUsedFactor
        {
            get => FEMeshSizeParams.IsUsedFactor;
            set
            {
                if (FEMeshSizeParams.IsUsedFactor != value)
                {
                    FEMeshSizeParams.IsUsedFactor = value;

                    string script = FEMeshParamsEditCommand.Instance.ToScript(
                        new Tuple<FEMeshParams, string, object>(FEMeshSizeParams, nameof(IsUsedFactor), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => IsUsedFactor);
                    // The factor field is shown only while the factor is used, so its value and
                    // visibility are refreshed together.
                    RaisePropertyChanged(() => Factor);
                    RaisePropertyChanged(() => FactorVisibility);
                }
            }
        }

        public double Factor
        {
            get => FEMeshSizeParams.Factor;
            set
            {
                if (FEMeshSizeParams.Factor != value)
                {
                    FEMeshSizeParams.Factor = value;

                    string script = FEMeshParamsEditCommand.Instance.ToScript(
                        new Tuple<FEMeshParams, string, object>(FEMeshSizeParams, nameof(Factor), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => Factor);
                }
            }
        }

        /// <summary>
        /// These computed flags hold no state; bindings see new values only because the setters
        /// above raise their names.
        /// </summary>
        public Visibility SizeVisibility => FEMeshDefinition == FEMeshDefinition.Size ? Visibility.Visible : Visibility.Collapsed;
        public Visibility DensityVisibility => FEMeshDefinition == FEMeshDefinition.Density ? Visibility.Visible : Visibility.Collapsed;
        public Visibility CountVisibility => FEMeshDefinition == FEMeshDefinition.Count ? Visibility.Visible : Visibility.Collapsed;
        /// <summary>
        /// The equidistant option is hidden when the target is a point.
        /// </summary>
        public Visibility EquidistantVisibility => TargetGmType == GmObjectType.Point ? Visibility.Collapsed : Visibility.Visible;
        public bool SizeEnabled => SelectedMeshSizeDefinition == FEMeshSizeDefinition.UserDefined;
        public bool DensityEnabled => SelectedMeshDensityDefinition == FEMeshDensityDefinition.UserDefined;
        /// <summary>
        /// The mesh definition choice is shown only for curve parameters.
        /// </summary>
        public Visibility DefinitionOfMeshVisibility => FEMeshSizeCurveParams is not null ? Visibility.Visible : Visibility.Collapsed;
        public Visibility FactorVisibility => IsUsedFactor ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// True only while creating new parameters and when DataCenter holds at least one geometry
        /// object of the target type. Existing parameters and any other target type give false.
        /// Because &amp;&amp; binds tighter than ||, each condition line pairs one type with its
        /// own collection.
        /// </summary>
        public override bool CanAssignToGeometry
        {
            get
            {
                if (_idOld == 0)
                {
                    if (_targetGmType == GmObjectType.Point && DataCenter.Instance.GmPoints.Count > 0
                        || _targetGmType == GmObjectType.Curve && DataCenter.Instance.GmCurves.Count > 0
                        || _targetGmType == GmObjectType.Surface && DataCenter.Instance.GmSurfaces.Count > 0
                        || _targetGmType == GmObjectType.Solid && DataCenter.Instance.GmSolids.Count > 0)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        #region Private methods

        /// <summary>
        /// Builds the localized item lists behind the two definition choices.
        /// </summary>
        private void PrepareEnums()
        {
            AvailableMeshSizeDefinition = typeof(FEMeshSizeDefinition).GetLocalized().ToList();
            AvailableMeshDensityDefinition = typeof(FEMeshDensityDefinition).GetLocalized().ToList();
        }

        /// <summary>
        /// Rules come from the model itself rather than from the view model.
        /// </summary>
        protected override void SetRules()
        {
            _rules = Model.Rules;
        }

        protected override void SetLabels()
        {
            _propertyLabels = Model.PropertyLabels;
        }

        /// <summary>
        /// Validates the property that changed. Nothing runs before rules are set, and changes of
        /// HasErrors are skipped so that a change in error state does not start another validation.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_rules is null || e.PropertyName == nameof(HasErrors))
                return;

            Validate(e.PropertyName);
        }
        #endregion


        public override bool Validate(string propertyName, object propertyValue = null)
        {
            // The model is published in ActiveState.ValidatedObject only while base.Validate runs
            // and is cleared afterwards, so code reached from there can read which object is being
            // validated.
            ActiveState.ValidatedObject = Model;
            var result = base.Validate(propertyName, propertyValue);
            ActiveState.ValidatedObject = null;

            return result;
        }

        protected override void OKExecute()
        {
            // Names that are empty or only whitespace are refused with an error box, and
            // base.OKExecute is not reached.
            if (string.IsNullOrWhiteSpace(Name))
            {
                MessageBoxExt.Error("Cannot create a new FE mesh size parameters.",
                    "Name must be filled to create a new FE mesh size parameters.");
                return;
            }

            base.OKExecute();
        }

        public override bool ValidateAll()
        {
            // Same scoping of ActiveState.ValidatedObject as in Validate, around validation of
            // every property.
            ActiveState.ValidatedObject = Model;
            var result = base.ValidateAll();
            ActiveState.ValidatedObject = null;

            return result;
        }

    }
}
