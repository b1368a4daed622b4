/*
 * Builds a WPF item source from any enum type. Each value is paired with its numeric value and its
 * display name, which is the DisplayAttribute name when set and the value's own name otherwise.
 * ProvideValue exposes these as Value, Index, Name and DisplayName.
 */
using System;
using System.Linq;
using System.Windows.Markup;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Extensions
{
	public sealed class EnumToItemsSource : MarkupExtension
	{
		private Dictionary<Enum, Tuple<int, string>> _dictionary = new Dictionary<Enum, Tuple<int, string>>();

		public EnumToItemsSource(Type type)
		{
			foreach (var value in Enum.GetValues(type))
			{
				var displayName = value.ToString();
				DisplayAttribute da = value.GetType().GetField(displayName).GetCustomAttributes(false).OfType<DisplayAttribute>().FirstOrDefault();
				if (da != null && !string.IsNullOrEmpty(da.Name))
				{
					displayName = da.GetName();
				}

				// The (int) unboxing requires an int-backed enum; other underlying types throw
				// InvalidCastException here.
				_dictionary.Add((Enum)value, new Tuple<int, string>((int)value, displayName));
			}
		}

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return _dictionary.Select(item => new
			{
				Value = item.Key,
				Index = item.Value.Item1,
				Name = item.Key.ToString(),
				DisplayName = item.Value.Item2
			});
		}
	}
}
