/*
 * Builds a WPF item source from the ViewportDisplayStyle values of the given enum type. The
 * constructor reads every value once, taking the DisplayAttribute name when one is set.
 * ProvideValue then projects the stored pairs into anonymous objects with Value, Index, Name and
 * DisplayName.
 */
using System;
using System.Linq;
using System.Windows.Markup;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Extensions
{
	public sealed class DisplayStyleToItemsSource : MarkupExtension
	{
		private Dictionary<ViewportDisplayStyle, Tuple<int, string>> _dictionary = new Dictionary<ViewportDisplayStyle, Tuple<int, string>>();

		public DisplayStyleToItemsSource(Type type)
		{
			// OfType keeps only ViewportDisplayStyle values, so passing any other enum type leaves
			// the dictionary empty.
			foreach (var value in Enum.GetValues(type).OfType<ViewportDisplayStyle>())
			{
				var displayName = value.ToString();
				DisplayAttribute da = value.GetType().GetField(displayName)
					 .GetCustomAttributes(false).OfType<DisplayAttribute>().FirstOrDefault();
				if (da != null && !string.IsNullOrEmpty(da.Name))
				{
					displayName = da.GetName();
				}

				_dictionary.Add(value, new Tuple<int, string>((int)value, displayName));
			}
		}

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			// The list is rebuilt on each ProvideValue call, but the names come from the
			// constructor.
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
