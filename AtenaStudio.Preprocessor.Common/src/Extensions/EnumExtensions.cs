/*
 * Reflection helpers that map enum values to strings and back. Display names come from the
 * DisplayAttribute on the member whose name equals the value's ToString, and input-file names come
 * from that member's InpAttribute. String-to-value lookups scan a type's public fields, matching a
 * GidImportAttribute name where one is present. GetInpName also reads the shared
 * ProjectSettings.Instance.AnalysisType, so the same value can give different text after the
 * project's analysis type changes.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;

namespace AtenaStudio.Preprocessor.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Gets the display name of enum.
        /// </summary>
        public static string GetDisplayName(this Enum enumType)
        {
            // Returns the attribute's raw Name without resource lookup. The value must match a
            // single named member that carries a DisplayAttribute.
            return enumType.GetType()
                           .GetMember(enumType.ToString())
                           .First()
                           .GetCustomAttribute<DisplayAttribute>()
                           .Name;
        }

        /// <summary>
        /// Gets the display name of enum, localized through the DisplayAttribute's ResourceType.
        /// </summary>
        public static string GetName(this Enum enumType)
        {
            // DisplayAttribute.GetName resolves Name through ResourceType when one is set, so the
            // text follows the current resource culture.
            return enumType.GetType()
                           .GetMember(enumType.ToString())
                           .First()
                           .GetCustomAttribute<DisplayAttribute>()
                           .GetName();
        }

        /// <summary>
        /// A field that carries GidImportAttribute matches only by that attribute's Name, never by
        /// its own field name. Fields without the attribute match by field name. Comparison is
        /// ordinal and the first match in field order wins. ArgumentException is thrown when
        /// nothing matches.
        /// </summary>
        public static T GetValueFromDescription<T>(this string name) where T : Enum
        {
            var type = typeof(T);

            foreach (var field in type.GetFields())
            {
                if (Attribute.GetCustomAttribute(field, typeof(GidImportAttribute)) is GidImportAttribute attribute1)
                {
                    if (attribute1.Name == name)
                    {
                        return (T)field.GetValue(null);
                    }
                }
                else if (field.Name == name)
                {
                    return (T)field.GetValue(null);
                }
            }

            throw new ArgumentException("Not found.", nameof(name));
        }

        /// <summary>
        /// Non-generic twin for a type known only at run time. It returns the field value boxed as
        /// object.
        /// </summary>
        public static object GetValueFromDescription(this string name, Type type)
        {
            foreach (var field in type.GetFields())
            {
                if (Attribute.GetCustomAttribute(field, typeof(GidImportAttribute)) is GidImportAttribute attribute1)
                {
                    if (attribute1.Name == name)
                    {
                        return field.GetValue(null);
                    }
                }
                else if (field.Name == name)
                {
                    return field.GetValue(null);
                }
            }

            throw new ArgumentException("Not found.", nameof(name));
        }

        /// <summary>
        /// Gets the calculix input file name of enum.
        /// </summary>
        public static string GetInpName(this Enum enumType)
        {
            //Projekty CalculiX typu *.ccx/*.ccxf musz¹ mieæ odjete cc na pocz¹tku
            if (ProjectSettings.Instance.AnalysisType == AnalysisType.CalculixFractureMechanics
             && enumType.ToString().StartsWith("CC"))
            {
                // For an enum name starting with "CC" under CalculixFractureMechanics, the first
                // two characters of the Inp name are dropped, so an Inp name "CCX1" gives "X1".
                // Without an InpAttribute the result is null.
                return enumType.GetType()
                               .GetMember(enumType.ToString())
                               .First()
                               .GetCustomAttribute<InpAttribute>()
                               ?.Name.Substring(2);
            }
            else
            {
                return enumType.GetType()
                               .GetMember(enumType.ToString())
                               .First()
                               .GetCustomAttribute<InpAttribute>()
                               ?.Name;
            }
        }
    }
}
