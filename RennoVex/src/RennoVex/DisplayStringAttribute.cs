/*
 * An attribute for fields that carries a display string fixed at construction and an optional
 * resource key that can be set; the parameterless constructor leaves both null.
 */
using System;

namespace RennoVex
{
	[AttributeUsage(AttributeTargets.Field)]
	public class DisplayStringAttribute : Attribute
	{
		private string value;

		private string resourceKey;

		public string Value => value;

		public string ResourceKey
		{
			get
			{
				return resourceKey;
			}
			set
			{
				resourceKey = value;
			}
		}

		public DisplayStringAttribute()
		{
			value = null;
			resourceKey = null;
		}

		public DisplayStringAttribute(string displayString)
		{
			value = displayString;
			resourceKey = null;
		}
	}
}
