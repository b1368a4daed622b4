using AtenaStudio.Common;
using AtenaStudio.Common.Validation;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudioCommon = AtenaStudio.Common;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System.Xml.Serialization;
using AtenaStudio.Preprocessor.Attributes;

namespace AtenaStudio.Preprocessor.Base
{
    /// <summary>
    /// Adds per-property rule validation to ObservableObject. Errors and warnings are stored in one
    /// dictionary and told apart only by how the Validator classifies each message string.
    /// </summary>
    public class ValidatedObject : ObservableObject, INotifyDataErrorInfo, IDataErrorInfo
    {
        #region Fields

        protected RulesCollection _rules;

        protected Dictionary<string, List<string>> _propertyErrors =
            new Dictionary<string, List<string>>();

        #endregion Fields

        #region Constructor

        public ValidatedObject()
        {
        }

        protected ValidatedObject(ValidatedObject cloneObject)
        {
            // This copies the dictionary and each inner list, so clearing one property's
            // errors on either object leaves the other untouched.
            _propertyErrors = cloneObject.PropertyErrors.ToDictionary(kvp => kvp.Key, kvp => new List<string>(kvp.Value));
        }

        #endregion Constructor

        public Dictionary<string, List<string>> PropertyErrors => _propertyErrors;

        #region INotifyDataErrorInfo interface implementation

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        protected void OnPropertyErrorsChanged(string propertyName)
        {
            var handler = ErrorsChanged;
            if (handler != null)
                handler(this, new DataErrorsChangedEventArgs(propertyName));

            // HasErrors is computed, so it has to be re-notified every time errors change.
            RaisePropertyChanged("HasErrors", true);
        }

        public IEnumerable GetErrors(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                // With no errors stored, a request for all errors returns null rather than an
                // empty list.
                if (_propertyErrors.Count == 0)
                    return null;

                var errors = new List<string>();
                foreach (var kvp in _propertyErrors)
                {
                    foreach (string errorMsg in kvp.Value)
                    {
                        // For the whole-object request, each message is prefixed with its property
                        // name, for example "Width: must be positive".
                        errors.Add(string.Format("{0}: {1}", kvp.Key, errorMsg));
                    }
                }
                return errors;
            }
            else
            {
                var errors = new List<string>();
                // A property with no entry returns null, because TryGetValue replaces the list
                // that was created.
                _propertyErrors.TryGetValue(propertyName, out errors);
                return errors;
            }
        }

        // <summary>
        // Gets a value indicating whether the entity has validation errors.
        // </summary>
        public bool HasErrors
        {
            get
            {
                if (_propertyErrors.Count == 0)
                    return false;

                // ClearErrors empties a list but keeps its key, so an empty dictionary is not the
                // only way to have no errors.
                if (_propertyErrors.Values.FirstOrDefault(r => r.Count > 0) != null)
                {
                    return true;
                }
                return false;
            }
        }
        #endregion INotifyDataErrorInfo interface implementation

        #region Custom validation

        /// <summary>
        /// Reports the first problem in a message box and re-raises Name so the binding shows the
        /// old value again; the model's own Id is excluded from the duplicate check.
        /// </summary>
        protected bool ValidateName<T>(string value, PreprocessorCollection<T> collection, IProjectEntity model)
            where T :
            IProjectEntity,
            ISerializableObject,
            ICreateClone<T>
        {
            if (string.IsNullOrEmpty(value))
            {
                RegularMessages.ErrorNameCannotBeEmpty(model.Name, MessageDisplayType.Box);
                RaisePropertyChanged(nameof(model.Name), true);
                return false;
            }

            IProjectEntity sameNameModel;
            if (collection.ExistsSameNameAs(value, out sameNameModel, new[] { model.Id }))
            {
                RegularMessages.ErrorNameAlreadyExists(value, sameNameModel.Id, MessageDisplayType.Box);
                RaisePropertyChanged(nameof(model.Name), true);
                return false;
            }

            return true;
        }

        protected bool ValidateName(
            string newName
            , IEnumerable<Tuple<int, string>> existingNames
            , string originName)
        {
            if (string.IsNullOrEmpty(newName))
            {
                RegularMessages.ErrorNameCannotBeEmpty(originName, MessageDisplayType.Box);
                RaisePropertyChanged("Name", true);
                return false;
            }

            // The match is exact and case-sensitive; Item1 is the Id shown in the duplicate
            // message.
            var existingName = existingNames
                .FirstOrDefault(n => n.Item2 == newName);

            if (existingName != null)
            {
                RegularMessages.ErrorNameAlreadyExists(newName, existingName.Item1, MessageDisplayType.Box);
                RaisePropertyChanged("Name", true);
                return false;
            }

            return true;
        }
        #endregion Custom validation

        public RulesCollection Rules
        {
            get { return _rules; }
        }

        protected virtual void SetRules()
        {
            _rules = new RulesCollection();
        }

        #region Validation

        /// <summary>
        /// Properties without a rule, and objects with no rules at all, always count as valid.
        /// </summary>
        public virtual bool Validate(string propertyName, object propertyValue = null)
        {
            if (_rules == null)
                return true;

            if (_rules.ContainsKey(propertyName))
            {
                ClearErrors(propertyName);
                // With no value given, the current property value is validated; a null value skips
                // the unit lookup below.
                var valueString = propertyValue ?? this.ValueOf(propertyName); // get object and value from this
                // now find a property with the same name + Unit;, if there is one we give that property to the validator here
                var unitPropertyName = propertyName + "Unit";
                // A sibling property named with a "Unit" suffix, for example DeltaXUnit for
                // DeltaX, holds the unit the value is entered in.
                var unitProperty = GetType().GetProperties().FirstOrDefault(p => p.Name == unitPropertyName);
                double ratio = 1.0;
                string unitName = null;
                double s;
                // If there is a corresponding UnitName property, e.g., DeltaXUnit for DeltaX, then validate by converting the DeltaX from the given to the default units
                if (unitProperty != null && valueString != null && double.TryParse(valueString.ToString(), out s) && (this.ValueOf(unitProperty.Name) != null))
                {
                    unitName = this.ValueOf(unitProperty.Name).ToString();
                    ratio = UnitsConverter.GetRatioBetweenGivenAndDefaultUnits(unitName);
                    unitName = unitName.ReplacePowerOfBySpecialChar();
                }

                var rule = _rules[propertyName];

                // Validate first if valid, then if recommended.
                if (!_rules.IsValid(propertyName, valueString, false, ratio, unitName))
                {
                    // The message is taken from Validator.ErrorMessageExt, which the call to
                    // IsValid has just set.
                    ReportError(Validator.ErrorMessageExt, propertyName);
                    return false;
                }

                // Failing the recommended range only records a warning and still returns true.
                if (!_rules.IsRecommended(propertyName, valueString, ratio, unitName))
                {
                    ReportError(Validator.ErrorMessageExt, propertyName);
                }
            }

            return true;
        }

        /// <summary>
        /// Performs complete validation of the object.
        /// </summary>
        public virtual bool ValidateAll()
        {
            if (_rules == null)
                return true;

            ClearAllErrors();

            // Every public property is checked, but only those that have a rule do anything.
            var properties = GetType().GetProperties();

            var isValid = true;
            foreach (var property in properties)
            {
                // The flag is evaluated last, so all properties are validated.
                isValid = Validate(property.Name) && isValid;
            }

            return isValid;
        }

        public void ValidateAllAndUpdateHasProperties()
        {
            // ActiveState points at this object only while validation runs, so rules can reach it.
            ActiveState.ValidatedObject = this;
            this.ValidateAll();
            ActiveState.ValidatedObject = null;
            RaisePropertyChanged("HasTrueErrors", true);
            RaisePropertyChanged("HasWarnings", true);
        }

        public virtual bool HasTrueErrors
        {
            get
            {
                foreach (List<string> e in _propertyErrors.Values)
                    foreach (string s in e)
                        if (Validator.IsErrorMessage(s))
                            return true;
                return false;
            }
        }

        public virtual bool HasWarnings
        {
            get
            {
                foreach (List<string> e in _propertyErrors.Values)
                    foreach (string s in e)
                        if (Validator.IsWarningMessage(s))
                            return true;
                return false;
            }
        }

        public virtual IEnumerable<string> Warnings
        {
            get
            {
                foreach (KeyValuePair<string, List<string>> de in _propertyErrors)
                    foreach (string s in de.Value)
                        if (Validator.IsWarningMessage(s))
                        {
                            string cs = Validator.GetErrorContent(s);
                            string l = GetLabel(de.Key);
                            if (l != null)
                                yield return string.Format("{0}: {1}", l, cs);
                            else
                                yield return string.Format("{0}: {1}", de.Key, cs);
                        }
            }
        }

        public virtual IEnumerable<string> Errors
        {
            get
            {
                foreach (KeyValuePair<string, List<string>> de in _propertyErrors)
                    foreach (string s in de.Value)
                        if (Validator.IsErrorMessage(s))
                        {
                            string cs = Validator.GetErrorContent(s);
                            string l = GetLabel(de.Key);
                            if (l != null)
                                yield return string.Format("{0}: {1}", l, cs);
                            else
                                yield return string.Format("{0}: {1}", de.Key, cs);
                        }
            }
        }

        #endregion Validation

        #region Error handling

        /// <summary>
        /// Manages error raising within the entity.
        /// </summary>
        /// <param name="errorType">The type of error that has occurred.</param>
        /// <param name="propertyName">The name of the property with the error.</param>
        /// <param name="errorMessage">The error message.</param>
        protected virtual void ReportError(AtenaStudioCommon.Validation.ErrorType errorType, string propertyName, string errorMessage)
        {
            // This replaces any messages already stored for the property rather than adding to
            // them.
            _propertyErrors[propertyName] = new List<string> { errorMessage };
            OnPropertyErrorsChanged(propertyName);
        }

        /// <summary>
        /// Manages error raising within the entity, using the caller's method name as the property name.
        /// </summary>
        /// <param name="propertyName">The name of the property with the error.</param>
        /// <param name="errorMessage">The error message.</param>
        protected virtual void ReportError(string errorMessage, [CallerMemberName] string propertyName = null)
        {
            _propertyErrors[propertyName] = new List<string> { errorMessage };
            OnPropertyErrorsChanged(propertyName);
        }

        /// <summary>
        /// Manages error raising within the entity, using the caller's method name as the property name.
        /// </summary>
        /// <param name="propertyName">The name of the property with the error.</param>
        /// <param name="errorMessages">The error message.</param>
        protected void ReportErrors(
            string propertyName
            , List<string> errorMessages)
        {
            // The list is stored as given, not copied, so later changes by the caller show up in
            // the errors.
            _propertyErrors[propertyName] = errorMessages;
            OnPropertyErrorsChanged(propertyName);
        }
        #endregion Error handling

        /// <summary>
        /// Manages error clearing within the entity.
        /// </summary>
        /// <param name="propertyName">The name of the property to clear errors on.</param>
        protected virtual void ClearErrors([CallerMemberName] string propertyName = null)
        {
            // The key is kept with an empty list, which HasErrors treats as no errors.
            if (_propertyErrors.ContainsKey(propertyName))
            {
                _propertyErrors[propertyName].Clear();
            }

            // ErrorsChanged is raised for the property, and HasErrors is re-notified with it.
            OnPropertyErrorsChanged(propertyName);
        }

        public virtual void ClearAllErrors()
        {
            if (_propertyErrors.Count > 0)
            {
                _propertyErrors.Clear();
            }

            RaisePropertyChanged(nameof(HasErrors), true);
        }

        #region IDataErrorInfo interface

        /// <summary>
        /// The IDataErrorInfo members always return null, so the errors reach the UI only through
        /// INotifyDataErrorInfo.
        /// </summary>
        public virtual string Error
        {
            get { return null; }
        }

        public virtual string this[string propertyName]
        {
            get { return null; }
        }

        #endregion IDataErrorInfo interface
    }
}
