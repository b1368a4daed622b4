/*
 * Serves as the shared base for dialogs that edit four kinds of FE mesh parameter sets: size,
 * type, advanced and extrusion. The static GetViewModel factories pick the concrete view model,
 * either for a new set on a geometry type or for an existing set. Derived constructors set _model,
 * _targetGmType and _idOld before they call InitializeProperties. Edits to Name and AutomaticName
 * go to the model and are logged as scripts. Other change notifications are validated once rules
 * are set, with ActiveState.ValidatedObject set to the model during the check. _idOld is 0 for a
 * new set and otherwise holds the edited set's Id, so name uniqueness checks can leave that set
 * out.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using System;
using System.Linq;
using GS = AtenaStudio.Preprocessor.Data.Storage;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public abstract class FEMeshParamsViewModel : PreDialogViewModel
    {
        #region Variables

        protected int _idOld;
        /// <summary>
        /// This is the parameter set being edited; derived view models cast it to their own
        /// parameter type.
        /// </summary>
        protected FEMeshParams _model;
        
        protected Data.GeometricModel.GmObjectType _targetGmType;

        #endregion

        #region Constructors

        public static FEMeshParamsViewModel GetViewModel(FEMeshParamsType feMeshParamsType, Data.GeometricModel.GmObjectType gmObjectType)
        {
            switch (feMeshParamsType)
            {
                case FEMeshParamsType.Size:
                    return new FEMeshSizeParamsViewModel(gmObjectType);
                case FEMeshParamsType.Type:
                    return new FEMeshTypeParamsViewModel(gmObjectType);
                case FEMeshParamsType.Advanced:
                    return new FEMeshAdvancedParamsViewModel(gmObjectType);
                case FEMeshParamsType.Extrusion:
                    return new FEMeshExtrusionParamsViewModel(gmObjectType);
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(feMeshParamsType));
            }
        }
        /// <summary>
        /// The casts use as, so a set whose runtime type does not match feMeshParamsType reaches
        /// the constructor as null. An unknown type value throws ArgumentOutOfRangeException.
        /// </summary>
        public static FEMeshParamsViewModel GetViewModel(FEMeshParamsType feMeshParamsType, FEMeshParams feMeshParams)
        {
            switch (feMeshParamsType)
            {
                case FEMeshParamsType.Size:
                    return new FEMeshSizeParamsViewModel(feMeshParams as FEMeshSizeParams);
                case FEMeshParamsType.Type:
                    return new FEMeshTypeParamsViewModel(feMeshParams as FEMeshTypeParams);
                case FEMeshParamsType.Advanced:
                    return new FEMeshAdvancedParamsViewModel(feMeshParams as FEMeshAdvancedParams);
                case FEMeshParamsType.Extrusion:
                    return new FEMeshExtrusionParamsViewModel(feMeshParams as FEMeshExtrusionParams);
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(feMeshParamsType));
            }
        }

        protected FEMeshParamsViewModel()
        {
            // The handler is subscribed before derived constructors run. Notifications raised
            // while the model is being set up therefore arrive before _rules exists and are
            // skipped in OnPropertyChanged.
            this.PropertyChanged += OnPropertyChanged;
        }

        /// <summary>
        /// Order matters here: rules and labels must be in place before the first full validation.
        /// </summary>
        protected void InitializeProperties()
        {
            this.SetRules();
            this.SetLabels();
            this.ValidateAll();
        }

        #endregion

        #region Properties

        public FEMeshParams Model { get { return this._model; } }

        public Data.GeometricModel.GmObjectType TargetGmType { get { return this._targetGmType; } }

        /// <summary>
        /// G4 formats numbers with up to four significant digits. For example, 0.123456 shows as
        /// 0.1235 and 12345.6 as 1.235E+04.
        /// </summary>
        public string StringFormat { get { return "G4"; } }

        public bool AutomaticName
        {
            get { return this._model.AutomaticName; }
            set
            {
                if (this._model.AutomaticName != value)
                {
                    this._model.AutomaticName = value;

                    // The AutomaticName script is added before any name change, so the Name script
                    // that follows comes after it in the history.
                    string scriptAutomaticName = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(this._model, "AutomaticName", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptAutomaticName);

                    // changing automatic name parameter has influence to the name
                    if (value)
                    {
                        // Turning the option on rebuilds the name from the root name of the
                        // model's parameter kind plus the target geometry type, made unique among
                        // the other sets. Turning it off keeps the current name. An unmatched kind
                        // leaves the root empty, so the name becomes just the geometry type text.
                        string baseName = string.Empty;
                        switch (this._model.FEMeshParamsType)
                        {
                            case FEMeshParamsType.Size:
                                baseName = FEMeshSizeParams.RootName;
                                break;
                            case FEMeshParamsType.Type:
                                baseName = FEMeshTypeParams.RootName;
                                break;
                            case FEMeshParamsType.Advanced:
                                baseName = FEMeshAdvancedParams.RootName;
                                break;
                            case FEMeshParamsType.Extrusion:
                                baseName = FEMeshExtrusionParams.RootName;
                                break;
                            default:
                                break;
                        }

                        this.Name = NamesHelper.GetSuitableName(baseName + EnumToStringConverter.ConvertValue(this._targetGmType), GS::DataCenter.Instance.FEMeshParams.Where(m => m.Id != this._idOld).Select(m => m.Name));
                    }

                    RaisePropertyChanged(() => this.AutomaticName);
                }
            }
        }

        public string Name
        {
            get { return this._model.Name; }
            set
            {
                if (this._model.Name != value)
                {
                    // Null or empty names are refused. The notification is raised anyway so bound
                    // controls read the unchanged model name again. Whitespace-only names pass
                    // this check.
                    if (string.IsNullOrEmpty(value))
                    {
                        RegularMessages.ErrorNameCannotBeEmpty(this._model.Name);
                        RaisePropertyChanged(() => this.Name);
                        return;
                    }

                    // check if same name already exists
                    FEMeshParams anotherFEMeshParams = GS::DataCenter.Instance.FEMeshParams.Where(n => n.Name == value).FirstOrDefault();
                    // Another set already using the name blocks the change, and no notification is
                    // raised in that case. The current model cannot match here, because its name
                    // already differs from value.
                    if (anotherFEMeshParams != null)
                    {
                        RegularMessages.ErrorNameAlreadyExists(value, anotherFEMeshParams.Id);
                        return;
                    }

                    // The script is recorded before the model changes.
                    string script = AtenaStudio.Preprocessor.Commands.FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(this._model, "Name", value));
                    AtenaStudio.Preprocessor.Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(script);

                    this._model.Name = value;
                    RaisePropertyChanged(() => this.Name);
                }
            }
        }

        public virtual bool CanAssignToGeometry { get { return true; } }
        public virtual string OkCommandLabel
        {
            // Derived classes decide through CanAssignToGeometry whether confirming also assigns
            // the set to geometry; the base always allows it.
            get { return (this.CanAssignToGeometry ? Localization.Messages.OkAndAssignU : Localization.Messages.OkU); }
        }
        #endregion
        #region Methods

        public override bool ValidateAll()
        {
            ActiveState.ValidatedObject = this._model;
            bool res = base.ValidateAll();
            ActiveState.ValidatedObject = null;
            return res;
        }

        /// <summary>
        /// Skips notifications that arrive before rules are set, and those for HasErrors itself.
        /// Any other change is validated for just that property through the virtual Validate.
        /// </summary>
        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (this._rules == null)
            {
                return;
            }

            if (e.PropertyName == nameof(HasErrors))
            {
                return;
            }

            ActiveState.ValidatedObject = this._model;
            // propertyName must be name of the property that changed value
            // if you want re-validation of all properties use Validate(); instead
            Validate(e.PropertyName);
            ActiveState.ValidatedObject = null;

        }

        protected override void OKExecute()
        {
            base.OKExecute();
        }

        /// <summary>
        /// Returns false for a null or empty name, or for a name used by another entity in
        /// collection, ignoring the entity whose Id is _idOld. Each failure shows an error and
        /// raises a Name notification.
        /// </summary>
        protected bool ValidateName<T>(string value, PreprocessorCollection<T> collection) where T : IProjectEntity, ISerializableObject, ICreateClone<T>
        {
            if (string.IsNullOrEmpty(value))
            {
                RegularMessages.ErrorNameCannotBeEmpty(this._model.Name);
                RaisePropertyChanged("Name", true);
                return false;
            }

            // check if same name already exists
            IProjectEntity anotherRI;
            if (collection.ExistsSameNameAs(value, out anotherRI, this._idOld))
            {
                RegularMessages.ErrorNameAlreadyExists(value, anotherRI.Id);
                RaisePropertyChanged("Name", true);
                return false;
            }

            return true;
        }

        #endregion
    }
}
