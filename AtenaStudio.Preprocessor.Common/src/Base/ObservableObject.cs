using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using AtenaStudio.Common.Validation;

namespace AtenaStudio.Preprocessor.Base
{
    /// <summary>
    /// Base for bindable objects: it raises changing and changed notifications, holds optional
    /// property labels, and has virtual hooks for saving and restoring state.
    /// </summary>
    public class ObservableObject : INotifyPropertyChanged, INotifyPropertyChanging, IDisposable
    {
        #region Data members

        protected Dictionary<string, string> _propertyLabels;

        #endregion Data members

        /// <summary>
        /// Set properties of class <c>Properties</c>
        /// </summary>
        protected virtual void SetLabels()
        {
            // The dictionary is null until SetLabels runs, so GetLabel returns null for every name
            // before that.
            _propertyLabels = new Dictionary<string, string>();
        }

        /// <summary>
        /// Returns null both when no labels are set and when the name has no label; callers then
        /// fall back to the raw property name.
        /// </summary>
        public virtual string GetLabel(string propertyName)
        {
            if (_propertyLabels != null && _propertyLabels.ContainsKey(propertyName))
            {
                return _propertyLabels[propertyName];
            }
            return null;
        }

        public Dictionary<string, string> PropertyLabels => _propertyLabels;
        #region  Notification by INotifyPropertyChanged interface

        public event PropertyChangedEventHandler PropertyChanged;

        protected PropertyChangedEventHandler PropertyChangedHandler
        {
            get { return PropertyChanged; }
        }
        #endregion Notification by INotifyPropertyChanged interface

        #region  Notification by INotifyPropertyChanging interface

        public event PropertyChangingEventHandler PropertyChanging;

        protected PropertyChangingEventHandler PropertyChangingHandler
        {
            get { return PropertyChanging; }
        }
        #endregion  Notification by INotifyPropertyChanging interface

        #region Debugging Aides

        /// <summary>
        /// Warns the developer if this Object does not have
        /// a public property with the specified name. This
        /// method does not exist in a Release build.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public void VerifyPropertyName(String propertyName)
        {
            // Verify that the property name matches a real,  
            // public, instance property on this Object.
            Type thisType = this.GetType();
            // NonPublic and FlattenHierarchy are included so protected or inherited properties
            // also pass the check.
            if (!String.IsNullOrEmpty(propertyName) && thisType.GetProperty(propertyName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy) == null)
            {
                var component = this as ICustomTypeDescriptor;
                // Properties exposed through a custom type descriptor count as real, so they do
                // not throw.
                if (component != null && component.GetProperties().Cast<PropertyDescriptor>().Any(property => property.Name == propertyName)) return;

                throw new ArgumentException("Property not found", propertyName);
            }
        }
        #endregion Debugging Aides
      
        #region Notify

        public virtual void RaisePropertyChanging([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The verify argument is not read here; the name is passed to the event as given.
        /// </summary>
        public virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null, bool verify = true)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Raises the changing event.
        /// </summary>
        /// <typeparam name="T">The type of the T.</typeparam>
        /// <param name="propertyExpression">The property expression.</param>
        public virtual void RaisePropertyChanging<T>(Expression<Func<T>> propertyExpression)
        {
            if (PropertyChanging != null)
            {
                // Names that resolve to null or empty raise no event through this path.
                string propertyName = GetPropertyName(propertyExpression);

                if (!string.IsNullOrEmpty(propertyName))
                {
                    RaisePropertyChanging(propertyName);
                }
            }
        }

        /// <summary>
        /// Raises the change event.
        /// </summary>
        /// <typeparam name="T">The type of the T.</typeparam>
        /// <param name="propertyExpression">The property expression.</param>
        public virtual void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            if (PropertyChanged != null)
            {
                var propertyName = GetPropertyName(propertyExpression);
                if (!String.IsNullOrEmpty(propertyName))
                {
                    RaisePropertyChanged(propertyName);
                }
            }
        }

        /// <summary>
        /// Gets the name of the property.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="propertyExpression">The property expression.</param>
        /// <returns>The name of the property</returns>
        /// <exception cref="ArgumentNullException">If the propertyExpression is null</exception>
        /// <exception cref="ArgumentException">If the PropertyExpression is not valid</exception>
        protected static string GetPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            // Only a lambda whose body accesses a property is accepted, for example () => Name; a
            // field or method call throws.
            if (propertyExpression == null)
            {
                throw new ArgumentNullException("propertyExpression");
            }

            var body = propertyExpression.Body as MemberExpression;

            if (body == null)
            {
                throw new ArgumentException("Invalid argument", "propertyExpression");
            }

            var property = body.Member as PropertyInfo;

            if (property == null)
            {
                throw new ArgumentException("Argument is not a property", "propertyExpression");
            }

            return property.Name;
        }
        /// <summary>
        /// Sets a property with a new value.  The old value is replaced with the new value, and a PropertyChange notification is raised.
        /// </summary>
        protected bool SetProperty<T>(Expression<Func<T>> propertyExpression, ref T field, T newValue)
        {
            // Equal values leave the field unchanged and raise nothing, which stops redundant
            // updates and notification loops.
            if (EqualityComparer<T>.Default.Equals(field, newValue)) return false;

            field = newValue;
            RaisePropertyChanged(propertyExpression);
            return true;
        }
        /// <summary>
        /// Sets a property's backing field with a new value, and raises the PropertyChanged event.  
        /// </summary>
        /// <typeparam name="T">The property's type.</typeparam>
        /// <param name="propertyName">The name of the property.  This should not be specified if you are using C# 5.</param>
        /// <param name="field">A reference to the property's backing field.</param>
        /// <param name="newValue">The property's new value.</param>
        /// <returns>True if the properyt was changed, false otherwise.</returns>
        protected bool SetProperty<T>(string propertyName, ref T field, T newValue)
        {
            if (EqualityComparer<T>.Default.Equals(field, newValue)) return false;

            field = newValue;
            RaisePropertyChanged(propertyName);
            return true;
        }
        /// <summary>
        /// Sets a property's backing field with a new value, and raises the PropertyChanged event.  
        /// </summary>
        /// <typeparam name="T">The property's type.</typeparam>
        /// <param name="field">A reference to the property's backing field.</param>
        /// <param name="newValue">The property's new value.</param>
        /// <param name="propertyName">The name of the property.  This can be omitted if C# 5 is available.</param>
        /// <returns>True if the provided value is different from the value contained in the backing field and the event notification is raised, false otherwise.</returns>
        protected bool SetProperty<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
        {
            // The caller's member name is used, so this overload only works correctly when called
            // from inside the property setter.
            return SetProperty(propertyName, ref field, newValue);
        }

        /// <summary>
        /// Sets a property's backing field, naming the property by expression after the value.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T newValue, Expression<Func<T>> propertyExpression)
        {
            return SetProperty(propertyExpression, ref field, newValue);
        }

        public void UpdateAllProperties()
        {
            // An empty name in PropertyChanged tells WPF bindings to refresh every property of the
            // object.
            RaisePropertyChanged(string.Empty);
        }
        #endregion Notify

        #region Cleanup
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only PropertyChanged subscribers are dropped; PropertyChanging handlers stay attached
        /// after disposal.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // get rid of managed resources
                    PropertyChanged = null;
                }
                
                disposed = true;
            }
        }
        ~ObservableObject()
        {
            Dispose(false);
        }
        private bool disposed = false;
        #endregion Cleanup

        #region StateRestoringFeature
        public virtual void SaveState() { }

        public virtual void RestoreState() { }

        /// <summary>
        /// The default reports a change every time, so derived classes that do not override it are
        /// always treated as changed.
        /// </summary>
        protected virtual bool StateHasChanged() { return true; }
        #endregion StateRestoringFeature
    }
}
