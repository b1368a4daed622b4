/*
 * Base view model for dialogs that edit an element type held in `_elementType`, together with its
 * geometry. This class never assigns that field, so a derived class must set it before calling
 * `InitializeProperties` or reading any property. Each setter below follows the same steps: it
 * writes the new value into the element type, records a script entry for the edit in the script
 * history, and raises a change notification. That notification reaches `OnPropertyChanged`, which
 * revalidates the changed property. Validation always runs with `ActiveState.ValidatedObject`
 * pointing at the element type and cleared afterwards.
 */
using AtenaStudio.Common.Validation;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public abstract class ElementTypeViewModel : PreDialogViewModel
    {
        protected ElementType _elementType;
        protected int _idOld;

        protected ElementTypeViewModel() : base()
        {
            // Localized enum items fill the choice lists, while the selected values below stay
            // plain enum values read from the element type.
            AvailableNonLinearity = typeof(GeometricalLinearity).GetLocalized().ToList();
            AvailableIntegrationMethod = typeof(IntegrationMethod).GetLocalized().ToList();
            // The handler is subscribed before any rules exist, so it has to cope with `_rules`
            // still being null.
            PropertyChanged += OnPropertyChanged;
        }

        protected void InitializeProperties()
        {
            // Rules and labels are both built from `_elementType` and its geometry, so the field
            // must already be set; validation runs last so it sees the finished rule set.
            SetRules();
            SetLabels();
            ValidateAll();
        }

        public string StringFormat => ProjectSettings.Instance.ViewValuesFormat;
        public ElementType ElementType => _elementType;
        public ElementGeometry ElementGeometry => _elementType.Geometry;

        /// <summary>
        /// The list depends on the integration method, which is why that setter also raises a
        /// change for this property.
        /// </summary>
        public string UsedFETypes => ConvertHelper.ToStringSeparatedByComma(ElementType.GetAvailableFETypes());

        public List<LocalizedEnumItem> AvailableNonLinearity { get; private set; }

        public GeometricalLinearity SelectedNonLinearity
        {
            get
            {
                return _elementType.Linearity;
            }
            set
            {
                // Comparing first means that an unchanged value adds no script entry and raises no
                // notification.
                if (_elementType.Linearity != value)
                {
                    _elementType.Linearity = value;
                    // The script is built from the edited object, the property name and the new
                    // value, so the history records this one field change.
                    var script = ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>(_elementType, nameof(ElementType.Linearity), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true, removeEmptyEntries: true);
                    // This notification also triggers `OnPropertyChanged`, which validates this
                    // property.
                    RaisePropertyChanged(() => SelectedNonLinearity);
                }
            }
        }
        public List<LocalizedEnumItem> AvailableIntegrationMethod { get; private set; }
        public IntegrationMethod SelectedIntegrationMethod
        {
            get
            {
                return _elementType.IntegrationMethod;
            }
            set
            {
                if (_elementType.IntegrationMethod != value)
                {
                    _elementType.IntegrationMethod = value;
                    var script = ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>(_elementType, nameof(ElementType.IntegrationMethod), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => SelectedIntegrationMethod);
                    // `UsedFETypes` is computed from the element type, so it must be refreshed by
                    // hand after the method changes.
                    RaisePropertyChanged(() => UsedFETypes);
                }
            }
        }
        public bool IgnoreNegativeJacobian
        {
            get
            {
                return _elementType.IgnoreNegativeJacobian;
            }
            set
            {
                if (_elementType.IgnoreNegativeJacobian != value)
                {
                    _elementType.IgnoreNegativeJacobian = value;
                    var script = ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>(_elementType, nameof(ElementType.IgnoreNegativeJacobian), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => IgnoreNegativeJacobian);
                }
            }
        }
        public bool IgnoreElementTypeException
        {
            get
            {
                return _elementType.IgnoreElementTypeException;
            }
            set
            {
                if (_elementType.IgnoreElementTypeException != value)
                {
                    _elementType.IgnoreElementTypeException = value;
                    var script = ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>(_elementType, nameof(ElementType.IgnoreElementTypeException), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => IgnoreElementTypeException);
                }
            }
        }

        public virtual bool CanAssignToGeometry => true;
        /// <summary>
        /// The OK label follows `CanAssignToGeometry`, so a subclass that overrides it to false
        /// gets the plain OK label.
        /// </summary>
        public string OkCommandLabel => CanAssignToGeometry ? Messages.OkAndAssignU : Messages.OkU;

        /// <summary>
        /// The value is computed on every read and has no change notification here, so it reflects
        /// the analysis type only when the binding reads it.
        /// </summary>
        public Visibility TransportVisibility => PreProject.Instance.AnalysisType == AtenaStudio.Common.AnalysisType.Transport ? Visibility.Visible : Visibility.Collapsed;

        protected bool ValidateName<T>(string value, PreprocessorCollection<T> collection) where T : IProjectEntity, ISerializableObject, ICreateClone<T>
        {
            return base.ValidateName(value, collection, ElementType);
        }

        public override bool ValidateAll()
        {
            // Rule checks can read the object under validation from `ActiveState`, so it is set
            // only for the duration of the call.
            ActiveState.ValidatedObject = _elementType;
            var result = base.ValidateAll();
            ActiveState.ValidatedObject = null;
            return result;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Notifications raised before `SetRules` has run are ignored, because there are no
            // rules to check yet.
            if (_rules is null)
            {
                return;
            }
            // `HasErrors` is validation's own output rather than an edited value, so it is not
            // validated again.
            if (e.PropertyName == "HasErrors")
            {
                return;
            }
            ActiveState.ValidatedObject = _elementType;
            Validate(e.PropertyName);
            ActiveState.ValidatedObject = null;
        }

        protected override void OKExecute()
        {
            base.OKExecute();
        }

        protected override void SetRules()
        {
            _rules = new RulesCollection();
            // The element type's rules are appended first and the geometry's rules second.
            _rules.Append(_elementType.Rules);
            _rules.Append(_elementType.Geometry.Rules);
        }

        protected override void SetLabels()
        {
            // The dictionary is copied, so merging geometry labels leaves the element type's own
            // dictionary unchanged.
            _propertyLabels = new Dictionary<string, string>(_elementType.PropertyLabels);
            foreach (var item in _elementType.Geometry.PropertyLabels)
            {
                // On a duplicate key the geometry label wins; for example, a key present in both
                // dictionaries ends up with the geometry's text.
                _propertyLabels[item.Key] = item.Value;
            }
        }
    }
}
