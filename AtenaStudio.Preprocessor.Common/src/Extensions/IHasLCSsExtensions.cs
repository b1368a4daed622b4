/*
 * Setters for the shown, selected and focused flags of an entity's coordinate systems. Each setter
 * returns whether the flag changed. The Select, Unselect, Focus and Unfocus forms fix the value
 * passed.
 */
using AtenaStudio.Preprocessor.Interfaces;

namespace AtenaStudio.Preprocessor.Extensions
{
	public static class IHasLCSsExtensions
	{
		public static bool SetShownLCSs(this IHasLCSs entity, bool status)
		{
			bool old = entity.IsShownLCSs;
			entity.IsShownLCSs = status;

			// The result compares the old value with the requested status and does not re-read the
			// property. Example: old true, status false gives true even if the setter ignored the
			// value.
			return old != status;
		}

		public static bool SetSelectedLCSs(this IHasLCSs entity, bool status)
		{
			bool old = entity.IsSelectedLCSs;
			entity.IsSelectedLCSs = status;

			return old != status;
		}

		public static bool SetFocusedLCSs(this IHasLCSs entity, bool status)
		{
			bool old = entity.IsFocusedLCSs;
			entity.IsFocusedLCSs = status;

			return old != status;
		}

		public static bool SelectLCSs(this IHasLCSs entity)
		{
			return entity.SetSelectedLCSs(true);
		}

		public static bool UnselectLCSs(this IHasLCSs entity)
		{
			return entity.SetSelectedLCSs(false);
		}

		public static bool FocusLCSs(this IHasLCSs entity)
		{
			return entity.SetFocusedLCSs(true);
		}

		public static bool UnfocusLCSs(this IHasLCSs entity)
		{
			return entity.SetFocusedLCSs(false);
		}
	}
}
