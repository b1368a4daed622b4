using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.ViewModel;
using AtenaStudio.Common.Validation;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Base
{
    /// <summary>
    /// A dialog view model with the same error store and error rules as ValidatedObject, but
    /// without the rule-driven validation.
    /// </summary>
    public abstract class SettingsObject : DialogViewModel, INotifyDataErrorInfo
    {
        #region Data members

        protected Dictionary<string, List<string>> _propertyErrors =
            new Dictionary<string, List<string>>();

        #endregion Data members

        protected SettingsObject() { }

        #region INotifyDataErrorInfo interface implementation

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        protected void OnPropertyErrorsChanged(string propertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));

            this.RaisePropertyChanged(nameof(HasErrors));
        }

        public System.Collections.IEnumerable GetErrors(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                // With no errors, a request for all errors returns null, and an unknown property
                // name also yields null.
                if (_propertyErrors.Count == 0)
                    return null;

                var errors = new List<string>();
                foreach (var kvp in _propertyErrors)
                {
                    foreach (var errorMsg in kvp.Value)
                    {
                        errors.Add($"{kvp.Key}: {errorMsg}");
                    }
                }
                return errors;
            }
            else
            {
                var errors = new List<string>();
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

                if (_propertyErrors.Values.FirstOrDefault(r => r.Count > 0) != null)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Only messages the Validator classifies as errors count here; warnings alone leave this
        /// false.
        /// </summary>
        public bool HasTrueErrors
        {
            get
            {
                if (_propertyErrors.Count == 0)
                    return false;

                foreach (List<string> e in _propertyErrors.Values)
                    foreach (string s in e)
                        if (Validator.IsErrorMessage(s))
                            return true;
                return false;
            }
        }

        #endregion INotifyDataErrorInfo interface implementation

        #region Error handling

        /// <summary>
        /// Manages error raising within the entity.
        /// </summary>
        /// <param name="errorType">The type of error that has occurred.</param>
        /// <param name="propertyName">The name of the property with the error.</param>
        /// <param name="errorMessage">The error message.</param>
        protected void ReportError(ErrorType errorType, string propertyName, string errorMessage)
        {
            _propertyErrors[propertyName] = new List<string> { errorMessage };
            OnPropertyErrorsChanged(propertyName);
        }

        /// <summary>
        /// Manages error raising within the entity, using the caller's method name as the property name.
        /// </summary>
        /// <param name="propertyName">The name of the property with the error.</param>
        /// <param name="errorMessage">The error message.</param>
        protected void ReportError(string errorMessage, [CallerMemberName] string propertyName = null)
        {
            _propertyErrors[propertyName] = new List<string> { errorMessage };
            OnPropertyErrorsChanged(propertyName);
        }

        /// <summary>
        /// Manages error raising within the entity, using the caller's method name as the property name.
        /// </summary>
        /// <param name="propertyName">The name of the property with the error.</param>
        /// <param name="errorMessage">The error message.</param>
        protected void ReportErrors(
            string propertyName
            , List<string> errorMessages)
        {
            // The caller's list is stored as given, not copied.
            _propertyErrors[propertyName] = errorMessages;
            OnPropertyErrorsChanged(propertyName);
        } 
        #endregion Error handling

        /// <summary>
        /// Manages error clearing within the entity.
        /// </summary>
        /// <param name="propertyName">The name of the property to clear errors on.</param>
        protected void ClearErrors([CallerMemberName] string propertyName = null)
        {
            // The key stays with an empty list after clearing, and ErrorsChanged is not raised.
            if (_propertyErrors.ContainsKey(propertyName))
            {
                _propertyErrors[propertyName].Clear();
            }

            this.RaisePropertyChanged(nameof(HasErrors));
        }

        /// <summary>
        /// The base version only clears all errors; overrides are expected to reset their own
        /// values as well.
        /// </summary>
        public virtual void SetDefault()
        {
            if (_propertyErrors.Count > 0)
            {
                _propertyErrors.Clear();
            }

            this.RaisePropertyChanged(nameof(HasErrors));
        }
    }
}
