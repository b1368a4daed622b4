/*
 * Focus and selection toggles for a single interactive part. Each toggle reports true only when
 * the flag differs after the assignment.
 */
using AtenaStudio.Preprocessor.Interfaces;

namespace AtenaStudio.Preprocessor.Extensions
{
	public static class IInteractivePartExtensions
	{
		public static bool Focus(this IInteractivePart part)
		{
			return part.SetFocusStatus(true);
		}

		public static bool Unfocus(this IInteractivePart part)
		{
			return part.SetFocusStatus(false);
		}

		public static bool SetFocusStatus(this IInteractivePart part, bool status)
		{
			bool old = part.IsFocused;
			part.IsFocused = status;

			// The property is re-read after assignment, so a setter that rejects the value makes
			// this return false.
			return (old != part.IsFocused);
		}

		public static bool Select(this IInteractivePart part)
		{
			return part.SetSelectedStatus(true);
		}

		public static bool Unselect(this IInteractivePart part)
		{
			return part.SetSelectedStatus(false);
		}

		public static bool SetSelectedStatus(this IInteractivePart part, bool status)
		{
			bool old = part.IsSelected;
			part.IsSelected = status;

			return (old != part.IsSelected);
		}
	}
}
