using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace AtenaStudio.Common
{
    /// <summary>
    /// Reflection helpers that read and write public instance properties by name.
    /// </summary>
    public static class PropertiesExtensions
    {
        /// <summary>
        /// Sets for the object's proprties specified default values.
        /// </summary>
        public static void SetDefaultValues(this object instance, Dictionary<string, object> defaultValues)
        {
            // Throws on a null instance; keys that name no public instance property are skipped
            // silently.
            Type type = instance.GetType();
            foreach (KeyValuePair<string, object> item in defaultValues)
            {
                var property = type.GetProperty(item.Key, BindingFlags.Public | BindingFlags.Instance);
                if (property != null)
                {
                    // A null value in the dictionary throws here, because GetType is called on it.
                    if (item.Value.GetType().GetInterface("ICollection") == null)
                    {
                        property.SetValue(instance, item.Value);
                    }
                    else
                    {
                        // Collection defaults are copied through the type's copy constructor, so
                        // each instance gets its own collection rather than sharing the
                        // dictionary's one. The value's type must have a constructor taking that
                        // collection, or this throws.
                        var newCollection = Activator.CreateInstance(item.Value.GetType(), new object[] { item.Value });
                        property.SetValue(instance, newCollection);
                    }
                }
            }
        }

        /// <summary>
        /// Copy this object's properties to target object
        /// </summary>
        public static void CopyTo(this object instance, object target)
        {
            Copy(instance, target);
        }

        /// <summary>
        /// Set this object's properties from source object
        /// </summary>
        public static void CopyFrom(this object instance, object source)
        {
            Copy(source, instance);
        }

        /// <summary>
        /// Copy source object's properties to target object as long as property names matches
        /// </summary>
        private static void Copy(object source, object target)
        {
            Type typeSource = source.GetType();
            Type typeTarget = target.GetType();

            foreach (PropertyInfo prop in typeSource.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                PropertyInfo other = typeTarget.GetProperty(prop.Name, BindingFlags.Public | BindingFlags.Instance);
                // Only same-named properties with exactly the same type and a setter are copied;
                // collections are copied by reference, not cloned.
                if (other != null && other.PropertyType == prop.PropertyType && other.SetMethod != null)
                {
                    object value = prop.GetValue(source);
                    other.SetValue(target, value);
                }
            }
        }

        /// <summary>
        /// Returns the type of the property with a specified name.
        /// </summary>
        public static Type TypeOf(this object instance, string propertyName)
        {
            // Throws NullReferenceException when no public instance property has this name.
            return instance.GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public).PropertyType;
        }

        /// <summary>
        /// Returns the value of the property with a specified name.
        /// </summary>
        public static object ValueOf(this object instance, string propertyName)
        {
            // Throws NullReferenceException for an unknown name, and AmbiguousMatchException when
            // the name is overloaded.
            return instance.GetType().GetProperty(propertyName).GetValue(instance);
        }
    }
}
