/*
 * Base view model that exposes an element type's subtype, description and user-defined subtype for
 * editing. Each of its three setters records the edit in the script history. It borrows validation
 * rules and labels from the element type itself, validates each property whenever that property
 * raises a change, and copies the resulting errors up to the parent view model. Derived classes
 * fill AvailableSubtypes and implement Apply, which the SelectedSubtype setter calls to store the
 * chosen subtype on the model.
 */
namespace AtenaStudio.Preprocessor.ViewModel
{
    using System;
    using System.ComponentModel;
    using System.Linq.Expressions;
    using System.Windows;
    using AtenaStudio.Preprocessor.Base;
    using AtenaStudio.Preprocessor.Commands;
    using AtenaStudio.Preprocessor.Data.ElementTypes;
    using AtenaStudio.Preprocessor.Data.Scripting;
    using AtenaStudio.Preprocessor.Settings;

    public abstract class ElementSubtypeViewModel : ValidatedObject
    {
        protected ElementTypeViewModel _parentViewModel;
        protected ElementType _elementType;

        protected object _selectedSubtype;

        public abstract void Apply();

        #region Constructors

        public ElementSubtypeViewModel(ElementTypeViewModel parentViewModel)
        {
            _parentViewModel = parentViewModel;
            _elementType = _parentViewModel.ElementType;

            // SetRules and SetLabels both read _elementType, so it must be assigned before these
            // calls.
            SetRules();

            SetLabels();

            // Because the object subscribes to its own notifications, each RaisePropertyChanged
            // below also triggers validation of that property.
            PropertyChanged += OnPropertyChanged;
        }

        #endregion Constructors

        public ElementType ElementType => _elementType;

        public object[] AvailableSubtypes { get; protected set; }

        public object SelectedSubtype
        {
            get { return _selectedSubtype; }
            set
            {
                if (_selectedSubtype != value)
                {
                    _selectedSubtype = value;

                    // The change is scripted before Apply writes it to the model. The tuple names
                    // the element type, the property and the new value.
                    var sc_subtype = ElementTypeEditCommand.Instance.ToScript(Tuple.Create(_elementType, "Subtype", SelectedSubtype));
                    ScriptManager.Instance.ScriptHistory.AddScript(sc_subtype, true, true);

                    Apply();

                    // UserDefinedSubtype and its visibility both depend on the selected value, so
                    // they are re-announced, which also revalidates them.
                    RaisePropertyChanged(() => SelectedSubtype);
                    RaisePropertyChanged(() => UserDefinedSubtype);
                    RaisePropertyChanged(() => UserDefinedSubtypeVisibility);
                }
            }
        }

        public string Description
        {
            get
            {
                return _elementType.Description;
            }
            set
            {
                if (_elementType.Description != value)
                {
                    _elementType.Description = value;

                    var sc_description = ElementTypeEditCommand.Instance.ToScript(Tuple.Create(_elementType, "Description", (object)value));
                    ScriptManager.Instance.ScriptHistory.AddScript(sc_description, true, true);

                    RaisePropertyChanged(() => Description);
                }
            }
        }

        public Visibility UserDefinedSubtypeVisibility
        {
            get
            {
                // This compares the enum member's name, so the free-text field shows only when the
                // selected value is the member named UserDefined.
                return (SelectedSubtype.ToString() == "UserDefined") ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public string UserDefinedSubtype
        {
            get
            {
                return _elementType.UserDefinedSubtype;
            }
            set
            {
                if (_elementType.UserDefinedSubtype != value)
                {
                    _elementType.UserDefinedSubtype = value;

                    var sc_userdefinedsubtype = ElementTypeEditCommand.Instance.ToScript(Tuple.Create(_elementType, "UserDefinedSubtype", (object)value));
                    ScriptManager.Instance.ScriptHistory.AddScript(sc_userdefinedsubtype, true, true);

                    RaisePropertyChanged(() => UserDefinedSubtype);
                }
            }
        }

        protected override void SetRules()
        {
            _rules = _elementType.Rules;
        }

        protected override void SetLabels()
        {
            _propertyLabels = _elementType.PropertyLabels;
        }

        // if data entry change, validate data entry and fire validation
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // HasErrors changes report validation state rather than data entry, so they are not
            // validated.
            if (e.PropertyName == "HasErrors")
                return;

            Validate(e.PropertyName);
        }

        public override bool Validate(string propertyName, object propertyValue = null)
        {
            // The element type is published as the object being validated only while the base
            // check runs, and it is cleared right after.
            ActiveState.ValidatedObject = _elementType;

            bool res = base.Validate(propertyName, propertyValue);

            ActiveState.ValidatedObject = null;

            // An error is copied to the parent only when one exists for this property. It is keyed
            // by property name so the parent view model can show it.
            if (_propertyErrors.ContainsKey(propertyName))
            {
                _parentViewModel.PropertyErrors[propertyName] = _propertyErrors[propertyName];
            }

            return res;
        }
    }
}
