/*
 * Shared members of project entities. It reads the class version from ClassVersionAttribute and
 * writes and reads the Id, Name and visibility Flag attributes as XML. Serialize writes attributes
 * onto the writer's current element, and DeserializeFrom reads the same names back, so the two
 * must stay symmetric.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Reflection;

using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Collections;

namespace AtenaStudio.Preprocessor.Extensions
{
	public static class IProjectExtensions
	{
		public static double GetClassVersion(this IProjectEntity entity)
		{
			ClassVersionAttribute attr = Attribute.GetCustomAttribute(entity.GetType(), typeof(ClassVersionAttribute)) as ClassVersionAttribute;
			// Every entity type passed here must carry ClassVersionAttribute; a missing attribute
			// throws.
			if (attr == null) throw new NotImplementedException("ClassVersionAttribute must be implemented!");
			return attr.Version;
		}

		public static void Serialize(this IProjectEntity entity, XmlWriter writer)
		{
			#region Common Members
			writer.WriteAttributeString("Id", entity.Id.ToString());
			// A null or empty name writes no attribute, so reading it back leaves Name untouched.
			if (!string.IsNullOrEmpty(entity.Name))
			{
				writer.WriteAttributeString("Name", entity.Name);
			}

			string flag = null;
			if (entity is IDrawable drawable)
			{
				// Only drawable entities get a one-element mask holding IsVisible; other entities
				// write no Flag.
				flag = ConvertHelper.ToBitMask(new bool[] { drawable.IsVisible });
			}

			if (!string.IsNullOrEmpty(flag))
			{
				writer.WriteAttributeString("Flag", flag);
			}
			#endregion
		}

		public static void DeserializeFrom(this IProjectEntity entity, XElement element)
		{
			#region Common Members
			XAttribute xAttribute = element.Attribute("Id");
			// Without an Id attribute nothing else is read, not even Name or Flag.
			if (xAttribute == null) return;

			entity.IdLock = AccessLocks.EntityIdLock;
			// The explicit int conversion of the attribute throws FormatException when the Id text
			// is not an integer.
			entity.SetId((int)xAttribute);
			entity.IdLock = AccessLocks.None;

			xAttribute = element.Attribute("Name");
			if (xAttribute != null)
			{
				entity.Name = xAttribute.Value;
			}

			xAttribute = element.Attribute("Flag");
			if (xAttribute != null)
			{
				var flag = ConvertHelper.ToBoolArray(xAttribute.Value);
				// Only a one-flag mask is applied; a null or longer result is ignored.
				if (flag?.Length == 1)
				{
					if (entity is IDrawable drawable)
					{
						drawable.SetVisible(flag[0]);
					}
				}
			}
			#endregion
		}
	}
}
