/*
 * Edits the extrusion kind of FE mesh parameters in a dialog, either as a new parameter set for a
 * target geometry type or as a wrapper around an existing one. Each editable property writes
 * straight to the model, records a script of the edit in the script history and raises change
 * notifications, which the base class validates against rules copied from the model. Both
 * constructors set the model and target type before PrepareEnums and InitializeProperties, because
 * rules, labels and the first full validation all read the model. Validation runs with
 * ActiveState.ValidatedObject pointing at the model, and the field is cleared afterwards.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using GS = AtenaStudio.Preprocessor.Data.Storage;
using System.Windows;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class FEMeshExtrusionParamsViewModel : FEMeshParamsViewModel
    {
        #region Constructor

        public FEMeshExtrusionParamsViewModel(GmObjectType targetGmType)
        {
            this._targetGmType = targetGmType;

            // The name is the extrusion root name plus the converted geometry type, made unique
            // against the names of existing parameter sets. _idOld is still 0 here, so only an
            // entry with Id 0 is left out of that comparison.
            var baseName = FEMeshExtrusionParams.RootName + EnumToStringConverter.ConvertValue(targetGmType);
            var suitableName = NamesHelper.GetSuitableName(baseName, GS::DataCenter.Instance.FEMeshParams.Where(m => m.Id != this._idOld).Select(m => m.Name));
            this._model = FEMeshParamsHelper.CreateFEMeshExtrusionParams(suitableName);
            // An id of 0 marks the view model as creating new parameters, and CanAssignToGeometry
            // and the name checks rely on that.
            this._idOld = 0;

            this.PrepareEnums();
            this.InitializeProperties();
        }

        /// <summary>
        /// Wraps an existing parameter set, which is edited in place. Its Id is kept in _idOld so
        /// that name checks skip this same entry.
        /// </summary>
        public FEMeshExtrusionParamsViewModel(FEMeshExtrusionParams feMeshExtrusionParams)
        {
            this._targetGmType = feMeshExtrusionParams.TargetGmType;
            this._model = feMeshExtrusionParams;
            this._idOld = this._model.Id;

            this.PrepareEnums();
            this.InitializeProperties();
        }

        #endregion

        #region Protperties

        /// <summary>
        /// These are typed views of the same model. The solid cast gives null for a model of
        /// another type, and every extrusion property below reads through it.
        /// </summary>
        public FEMeshExtrusionParams FEMeshExtrusionParams { get { return this._model as FEMeshExtrusionParams; } }

        public FEMeshExtrusionSolidParams FEMeshExtrusionSolidParams { get { return this._model as FEMeshExtrusionSolidParams; } }

        public List<LocalizedEnumItem> AvailableExtrusionDefinition { get; private set; }
        /// <summary>
        /// The chosen definition decides which surface field the dialog shows, so the surface
        /// values and both visibility properties are announced again together.
        /// </summary>
        public FEMeshExtrusionDefinition SelectedExtrusionDefinition
        {
            get 
            {
                return this.FEMeshExtrusionSolidParams.ExtrusionDefinition;
            }
            set
            {
                if (this.FEMeshExtrusionSolidParams.ExtrusionDefinition != value)
                {
                    this.FEMeshExtrusionSolidParams.ExtrusionDefinition = value;

                    // The edit is recorded as a script that names the model property and the new
                    // value, so the history can replay the change.
                    string script = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(this.FEMeshExtrusionSolidParams, "ExtrusionDefinition", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => this.SelectedExtrusionDefinition);
                    RaisePropertyChanged(() => this.SurfaceId);
                    RaisePropertyChanged(() => this.SurfaceNumber);
                    RaisePropertyChanged(() => this.GlobalSurfaceVisibility);
                    RaisePropertyChanged(() => this.RelativeSurfaceVisibility);
                }
            }
        }

        public int SurfaceId
        {
            get { return this.FEMeshExtrusionSolidParams.ExtrudeSurfaceId; }
            set
            {
                // Setting the value it already holds does nothing, so no second script entry is
                // recorded for it.
                if (this.FEMeshExtrusionSolidParams.ExtrudeSurfaceId != value)
                {
                    this.FEMeshExtrusionSolidParams.ExtrudeSurfaceId = value;

                    string script = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(this.FEMeshExtrusionSolidParams, "ExtrudeSurfaceId", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => this.SurfaceId);
                }
            }
        }

        public int SurfaceNumber
        {
            get { return this.FEMeshExtrusionSolidParams.ExtrudeSurfaceNumber; }
            set
            {
                if (this.FEMeshExtrusionSolidParams.ExtrudeSurfaceNumber != value)
                {
                    this.FEMeshExtrusionSolidParams.ExtrudeSurfaceNumber = value;

                    string script = FEMeshParamsEditCommand.Instance.ToScript(
                        new Tuple<FEMeshParams, string, object>(this.FEMeshExtrusionSolidParams, "ExtrudeSurfaceNumber", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => this.SurfaceNumber);
                }
            }
        }

        /// <summary>
        /// This list holds localized choices built in PrepareEnums, for the matching Selected
        /// property.
        /// </summary>
        public List<LocalizedEnumItem> AvailableExtrudeWeakSimple { get; private set; }
        public FEMeshWeakSimpleDefinition SelectedExtrudeWeakSimple
        {
            get
            {
                return this.FEMeshExtrusionSolidParams.ExtrudeWeakSimple;
            }
            set
            {
                if (this.FEMeshExtrusionSolidParams.ExtrudeWeakSimple != value)
                {
                    this.FEMeshExtrusionSolidParams.ExtrudeWeakSimple = value;

                    string script = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(this.FEMeshExtrusionSolidParams, "ExtrudeWeakSimple", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => this.SelectedExtrudeWeakSimple);
                }
            }
        }

        public List<LocalizedEnumItem> AvailableExtrudeOctree { get; private set; }
        public FEMeshYesNoNotUsedDefinition SelectedExtrudeOctree
        {
            get
            {
                return this.FEMeshExtrusionSolidParams.ExtrudeOctree;
            }
            set
            {
                if (this.FEMeshExtrusionSolidParams.ExtrudeOctree != value)
                {
                    this.FEMeshExtrusionSolidParams.ExtrudeOctree = value;

                    string script = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(this.FEMeshExtrusionSolidParams, "ExtrudeOctree", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => this.SelectedExtrudeOctree);
                }
            }
        }

        /// <summary>
        /// This is true only when creating new parameters (_idOld is 0) for a solid while the
        /// project holds at least one element type with 3D geometry. Editing an existing set always
        /// gives false, and the base OkCommandLabel then shows plain OK instead of the
        /// OK-and-assign text.
        /// </summary>
        public override bool CanAssignToGeometry
        {
            get
            {
                if (this._idOld == 0)
                {
                    if (this._targetGmType == GmObjectType.Solid)
                    {
                        if (GS::DataCenter.Instance.ElementTypes.Any(g => g.Geometry.GeometryType == ElementGeometryType.Geometry3D))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// This is visible only when the definition is SurfaceId. RelativeSurfaceVisibility makes
        /// the same test for SurfaceNumber, so any other definition hides both.
        /// </summary>
        public Visibility GlobalSurfaceVisibility
        {
            get
            {
                if (this.SelectedExtrusionDefinition != FEMeshExtrusionDefinition.SurfaceId)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public Visibility RelativeSurfaceVisibility
        {
            get
            {
                if (this.SelectedExtrusionDefinition != FEMeshExtrusionDefinition.SurfaceNumber)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Fills the three option lists from the localized items of each enum type, once per view
        /// model.
        /// </summary>
        private void PrepareEnums()
        {
            this.AvailableExtrusionDefinition = typeof(FEMeshExtrusionDefinition).GetLocalized().ToList();
            this.AvailableExtrudeWeakSimple = typeof(FEMeshWeakSimpleDefinition).GetLocalized().ToList();
            this.AvailableExtrudeOctree = typeof(FEMeshYesNoNotUsedDefinition).GetLocalized().ToList();
        }

        /// <summary>
        /// Rules and labels come from the model itself, so validation uses the constraints of this
        /// parameter type. InitializeProperties calls both of these before ValidateAll.
        /// </summary>
        protected override void SetRules()
        {
            this._rules = this._model.Rules;
        }
        protected override void SetLabels()
        {
            this._propertyLabels = this._model.PropertyLabels;
        }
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

            // propertyName must be name of the property that changed value
            // if you want re-validation of all properties use Validate(); instead
            Validate(e.PropertyName);

        }

        /// <summary>
        /// Points ActiveState.ValidatedObject at the model only while the base check runs, so the
        /// rules evaluated there can reach the object under validation. The field is cleared
        /// afterwards.
        /// </summary>
        public override bool Validate(string propertyName, object propertyValue = null)
        {
            ActiveState.ValidatedObject = this.Model;
            bool res = base.Validate(propertyName, propertyValue);
            ActiveState.ValidatedObject = null;
            return res;
        }
        #endregion

        /// <summary>
        /// Stops confirmation when the name is null, empty or whitespace only, and shows an error
        /// instead. The Name setter refuses only null or empty values, so whitespace-only names are
        /// caught here.
        /// </summary>
        protected override void OKExecute()
        {
            if (string.IsNullOrWhiteSpace(this.Name))
            {
                MessageBoxExt.Error("Cannot create a new FE mesh type parameters.", "Name must be filled to create a new FE mesh type parameters.");
            }
            else
            {
                base.OKExecute();
            }
        }

        /// <summary>
        /// Wraps the full validation pass the same way as Validate. The base ValidateAll sets and
        /// clears the same field again inside this call.
        /// </summary>
        public override bool ValidateAll()
        {
            ActiveState.ValidatedObject = this.Model;
            bool res = base.ValidateAll();
            ActiveState.ValidatedObject = null;
            return res;
        }
    }
}
