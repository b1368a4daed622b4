/*
 * Raises PropertyChanged by a string name, by a lambda that names a property, or by an accessor's
 * MethodBase. The SetProperty helpers assign a backing field and notify only when the value
 * actually changed. Most notification paths end in RaisePropertyChanged(string), while the
 * OnPropertyChanged overloads raise the event on their own. Dispose detaches every PropertyChanged
 * subscriber once, guarded by a flag. SaveState, RestoreState and StateHasChanged are overridable
 * hooks whose defaults do nothing or return true.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using System.ComponentModel;
using System.Dynamic;
using AtenaStudio.ObjectModel;
using AtenaStudio.Utils;

namespace AtenaStudio.ViewModel
{
    public abstract class ViewModelBase : DynamicObject, INotifyPropertyChanged, IDisposable
    {
        #region Constructor

        protected ViewModelBase()
        {
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The delegate is copied to a local before the null check, so a handler removed between
        /// the check and the call cannot cause a null invocation. Overriding this does not affect
        /// RaisePropertyChanged(string), which raises the event itself.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// SetProperty and every RaisePropertyChanged overload funnel into this method, so an
        /// override here sees all of those notifications.
        /// </summary>
        public virtual void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged(Expression<Func<object>> property)
        {
            OnPropertyChanged(Member.Name(property));
        }

        protected void RaisePropertyChanged( Expression<Func<object>> property )
        {
            RaisePropertyChanged( Member.Name( property ) );
        }

        /// <summary>
        /// The name is resolved only while someone is subscribed. With no listeners, an expression
        /// that GetPropertyName would reject throws nothing, and an empty name is never forwarded.
        /// </summary>
        public virtual void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            if (this.PropertyChanged != null)
            {
                var propertyName = GetPropertyName(propertyExpression);

                if (!string.IsNullOrEmpty(propertyName))
                {
                    RaisePropertyChanged(propertyName);
                }
            }
        }

        protected void OnPropertyChanged(MethodBase currentMethod)
        {
            // Drops the first four characters of the method name, so a setter's "set_Width"
            // becomes "Width". A name shorter than four characters makes Substring throw
            // ArgumentOutOfRangeException.
            OnPropertyChanged(currentMethod.Name.Substring(4)); // remove "set_"
        }

        protected void RaisePropertyChanged(MethodBase currentMethod)
        {
            RaisePropertyChanged(currentMethod.Name.Substring(4)); // remove "set_"
        }

        /// <summary>
        /// An empty property name in PropertyChangedEventArgs means that every property changed, so
        /// bound views re-read all of them.
        /// </summary>
        public void UpdateAllProperties()
        {
            OnPropertyChanged(string.Empty);
        }
        #endregion

        #region SetProperty
        /// <summary>
        /// Only a lambda whose body is a direct property access, such as () =&gt; Width, is
        /// accepted. A method call or a constant body throws ArgumentException, as does a field
        /// access; null throws ArgumentNullException.
        /// </summary>
        protected static string GetPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException("propertyExpression");
            }

            var memberExpression = propertyExpression.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new ArgumentException("Invalid argument", "propertyExpression");
            }

            var property = memberExpression.Member as PropertyInfo;
            if (property == null)
            {
                throw new ArgumentException("Argument is not a property", "propertyExpression");
            }

            return property.Name;
        }

        protected bool SetProperty<T>(Expression<Func<T>> propertyExpression, ref T field, T newValue)
        {
            // Equality is decided by EqualityComparer<T>.Default, so IEquatable<T> or an
            // overridden Equals applies. An equal value leaves the field alone, raises nothing and
            // returns false.
            if (EqualityComparer<T>.Default.Equals(field, newValue))
            {
                return false;
            }

            field = newValue;
            RaisePropertyChanged(propertyExpression);

            return true;
        }

        protected bool SetProperty<T>(string propertyName, ref T field, T newValue)
        {
            if (EqualityComparer<T>.Default.Equals(field, newValue))
            {
                return false;
            }

            field = newValue;
            RaisePropertyChanged(propertyName);

            return true;
        }

        /// <summary>
        /// When propertyName is omitted, CallerMemberName supplies the caller's name, so
        /// SetProperty(ref width, value) inside Width's setter notifies "Width".
        /// </summary>
        protected bool SetProperty<T>(ref T field, T newValue, [System.Runtime.CompilerServices.CallerMemberName]string propertyName = null)
        {
            return SetProperty(propertyName, ref field, newValue);
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Invoked when this object is being removed from the application
        /// and will be subject to garbage collection.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Child classes can override this method to perform
        /// clean-up logic, such as removing event handlers.
        /// </summary>
        protected virtual void Dispose( bool disposing )
        {
            // The disposed flag makes repeated calls no-ops. Subscribers are dropped only on the
            // explicit path, because the finalizer passes false.
            if (!this.disposed)
            {
                if ( disposing )
                {
                    this.PropertyChanged = null;
                }

                this.disposed = true;
            }
        }

        ~ViewModelBase()
        {
            this.Dispose( false );
        }
        #endregion

        #region Properties

        private bool disposed;

        #endregion
        #region Helper methods
        /// <summary>
        /// Saves the state of the object for further possible undo/redo operation
        /// </summary>
        protected virtual void SaveState()
        {
        }

        protected virtual void RestoreState()
        {
        }

        protected virtual bool StateHasChanged()
        {
            return true;
        }
        #endregion
    }
}
