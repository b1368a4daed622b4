/*
 * Builds a WPF item source of predefined projections with Value, Index, Name and DisplayName. The
 * list is fixed when the constructor runs and depends on the current project's space type. For 2D
 * and axisymmetric projects only Top, Front and Right are kept.
 */
using System;
using System.Linq;
using System.Windows.Markup;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using CALMENO.GeometryLibrary;

using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Extensions
{
	public sealed class ProjectionToItemsSource : MarkupExtension
	{
		private Dictionary<CcPredefinedProjection, Tuple<int, string>> _dictionary = new Dictionary<CcPredefinedProjection, Tuple<int, string>>();

		public ProjectionToItemsSource(Type type)
		{
			foreach (var value in Enum.GetValues(type).OfType<CcPredefinedProjection>())
			{
				// Limit list only for 2D model
				if (PreProject.Instance.SpaceType == SpaceType.Atena2D ||
					PreProject.Instance.SpaceType == SpaceType.Axisymmetric)
				{
					// Here break keeps the value and continue drops it before any entry is built.
					switch (value)
					{
						case CcPredefinedProjection.Top:
						case CcPredefinedProjection.Front:
						case CcPredefinedProjection.Right:
							break;

						default:
							continue;
					}
				}

				var displayName = value.ToString();
				DisplayAttribute da = value.GetType().GetField(displayName)
					 .GetCustomAttributes(false).OfType<DisplayAttribute>().FirstOrDefault();
				if (da != null && !string.IsNullOrEmpty(da.Name))
				{
					displayName = da.GetName();
				}

				// Index is the numeric enum value, not the position in the list, so a filtered 2D
				// list can have gaps in its indexes.
				_dictionary.Add(value, new Tuple<int, string>((int)value, displayName));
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
