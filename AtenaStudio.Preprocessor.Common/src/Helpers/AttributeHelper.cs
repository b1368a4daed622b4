/*
 * Reads custom attributes through reflection to give types, public fields and enum values their
 * display, input, serialization and version metadata. Each lookup takes the first matching
 * attribute and turns its absence into null, or into 0 for the class version.
 */
using AtenaStudio.Preprocessor.Attributes;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace AtenaStudio.Preprocessor.Helpers
{
  public static class AttributeHelper
  {
    #region Public Methods
    /// <summary>
    /// Casts the first result of GetCustomAttributes, so the result is null when T is not applied
    /// and is the first one when several are applied; inherit defaults to true here, while
    /// GetSerializeName and GetClassVersion pass false.
    /// </summary>
    public static T GetAttribute<T>(this Type type, bool inherit = true)
    {
      return (T)type.GetCustomAttributes(typeof(T), inherit).FirstOrDefault();
    }

    public static string GetClassDisplayString(this Type type, bool inherit = false)
    {
      ClassDisplayStringAttribute att = type.GetAttribute<ClassDisplayStringAttribute>(inherit);
      return att?.GetName();
    }

    public static string GetFieldDisplayString(this Type type, string text)
    {
      // Here and in GetFieldInpString, text must name a public field of type, because GetField
      // returns null otherwise and the chained call then throws.
      return !(type.GetField(text)
                  .GetCustomAttributes(typeof(DisplayAttribute), false)
                  .FirstOrDefault() is DisplayAttribute att)
        ? null
        : att.Name;
    }

    public static string GetFieldInpString(this Type type, string text)
    {
      return !(type.GetField(text)
                  .GetCustomAttributes(typeof(InpAttribute), false)
                  .FirstOrDefault() is InpAttribute att)
        ? null
        : att.Name;
    }

    public static string GetSerializeName(this Type type)
    {
      var att = type.GetAttribute<SerializeNameAttribute>(false);
      return att?.Name;
    }

    public static string[] GetOldSerializeNames(this Type type)
    {
      // Unlike GetSerializeName, this lookup includes base classes.
      var att = (OldSerializeNamesAttribute)type.GetCustomAttributes(typeof(OldSerializeNamesAttribute), true).FirstOrDefault();
      return att?.Names;
    }

    public static string GetSerializeShortName(this object enumValue)
    {
      if (enumValue == null)
      {
        return null;
      }

      // ToString() gives a field name only for a single defined enum member; a combined or
      // undefined value finds no field and the chain throws.
      return !(enumValue.GetType().GetField(enumValue.ToString())
                        .GetCustomAttributes(typeof(SerializeShortNameAttribute), false).FirstOrDefault()
                               is SerializeShortNameAttribute att)
        ? null
        : att.Name;
    }

    public static double GetClassVersion(this Type type)
    {
      var att = type.GetAttribute<ClassVersionAttribute>(false);
      return att != null ? att.Version : 0;
    }
    #endregion
  }
}
