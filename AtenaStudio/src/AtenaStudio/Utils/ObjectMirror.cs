/*
 * Compares or copies objects property by property through reflection, descending into list-valued
 * properties. The generic overloads take properties from the declared type T, not the runtime
 * type, and then call the Type overloads. Those overloads recurse into each list element using
 * that element's own runtime type. Lists are recognised by IsOfCollectionType.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AtenaStudio.Utils
{
    public static class ObjectMirror
    {
        /// <summary>
        /// Check properties of objects for equality
        /// </summary>
        public static bool ObjectsAreEqual<T>(T first, T second)
        {
            return ObjectsAreEqual(typeof(T), first, second);
        }
        public static bool ObjectsAreEqual(Type type, object first, object second)
        {
            foreach (var propertyInfo in type.GetProperties())
            {
                if (propertyInfo.CanRead == false)
                    continue;

                // Check to see if this is a collection type
                if (IsOfCollectionType(propertyInfo))
                {
                    dynamic collection1 = propertyInfo.GetValue(first, null);
                    dynamic collection2 = propertyInfo.GetValue(second, null);

                    // Lists match only if their counts agree and each pair at the same index
                    // compares equal, so order matters.
                    if (collection1.Count != collection2.Count)
                        return false;

                    for (int i = 0; i < collection1.Count; i++)
                    {
                        if (!ObjectsAreEqual(collection1[i].GetType(), collection1[i], collection2[i]))
                            return false;
                    }
                }

                else if (Equals(propertyInfo.GetValue(first, null), propertyInfo.GetValue(second, null)) == false)
                    return false;
            }

            return true;
        }
        /// <summary>
        /// Copy properties of objects for clonning
        /// </summary>
        public static void CopyProperties<T>(T from, T to) where T : class
        {
            CopyProperties(typeof(T), from, to);
        }

        public static void CopyProperties(Type type, object from, object to)
        {
            foreach (var propertyInfo in type.GetProperties())
            {
                if (propertyInfo.CanRead == false)
                    continue;

                // Check to see if this is a collection type
                if (IsOfCollectionType(propertyInfo))
                {
                    dynamic collection1 = propertyInfo.GetValue(from, null);
                    dynamic collection2 = propertyInfo.GetValue(to, null);

                    // The target list is emptied and refilled in place, so the property need not
                    // be writable but must already hold a list. Each item is rebuilt as a new
                    // instance of its runtime type, which needs a parameterless constructor, and
                    // is then filled recursively.
                    collection2.Clear();
                    foreach (var item in collection1)
                    {
                        var serializedItem = Activator.CreateInstance(item.GetType());
                        collection2.Add(serializedItem);
                        CopyProperties(item.GetType(), item, serializedItem);
                    }
                }
                else if (propertyInfo.CanWrite)
                    propertyInfo.SetValue(to, propertyInfo.GetValue(from, null), null);
            }
        }

        public static bool IsOfCollectionType(PropertyInfo propertyInfo)
        {
            // Tests for the non-generic IList among the implemented interfaces: List<T> qualifies,
            // but a type implementing only IList<T> does not.
            return propertyInfo.PropertyType.GetInterfaces().Any(i => i == typeof(IList));
        }
    }
}
