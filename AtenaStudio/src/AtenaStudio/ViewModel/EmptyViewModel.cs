using System;
using System.Dynamic;
using System.Reflection;

namespace AtenaStudio.ViewModel
{
    /// <summary>
    /// Stands in for a panel's view model of type T while there is nothing to show (no model, no
    /// scene). Bindings written for T find every member of T here, with the default value of its
    /// type (a command is null, so its button stays disabled).
    /// </summary>
    public class EmptyViewModel<T> : ViewModelBase where T : ViewModelBase
    {
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            PropertyInfo property = typeof(T).GetProperty(binder.Name, BindingFlags.Public | BindingFlags.Instance);
            if (property == null)
            {
                result = null;
                return false;
            }
            result = property.PropertyType.IsValueType ? Activator.CreateInstance(property.PropertyType) : null;
            return true;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            // Values typed into an empty panel are dropped.
            return typeof(T).GetProperty(binder.Name, BindingFlags.Public | BindingFlags.Instance) != null;
        }
    }
}
