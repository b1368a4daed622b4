using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization;

namespace AtenaStudio.Preprocessor.Extensions
{
	public static class GenericCopy
	{
		//Classical interface - Gets a clone using the default copy method
		public static T Clone<T>(this T instance)
		{
			//Specific Clone function if the object is cloneable
			if (instance is ICloneable)
			{
				return (T)((ICloneable)instance).Clone();
			}

			return ShallowCopyGeneric(instance);
		}

		public static T ShallowCopy<T>(this T instance)
		{
			return ShallowCopyGeneric(instance);
		}

		/// <summary>
		/// Fields are copied into an instance made without running any constructor, so field
		/// initializers are skipped and referenced objects are shared.
		/// </summary>
		public static T ShallowCopyGeneric<T>(
			T instance
		)
		{
			Type type = instance.GetType();
			List<MemberInfo> fieldsToAppy = new List<MemberInfo>();

			//We check if the object is serializable
			if (type.GetCustomAttributes(typeof(SerializableAttribute), false).Length == 0)
			{
				// We make a loop to get every declared fied for the type and its ancestors
				for (Type currentType = type; currentType != typeof(object); currentType = currentType.BaseType)
				{
					fieldsToAppy.AddRange(
								currentType.GetFields(
								BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly));
				}
			}
			//or the type if fully serializable and we use the Serializable methods
			else
			{
				// Serializable types use the serializer's member list, which excludes
				// NonSerialized fields.
				fieldsToAppy.AddRange(FormatterServices.GetSerializableMembers(instance.GetType())); ;
			}

			// We create a clone instance of the object without calling the constructor
			object instanceOut = FormatterServices.GetUninitializedObject(instance.GetType());

			// We get the members and fill the clone to avoid any problem.
			object[] objValues = FormatterServices.GetObjectData(instance, fieldsToAppy.ToArray());
			FormatterServices.PopulateObjectMembers(instanceOut, fieldsToAppy.ToArray(), objValues);

			return (T)instanceOut;
		}
	}
}
