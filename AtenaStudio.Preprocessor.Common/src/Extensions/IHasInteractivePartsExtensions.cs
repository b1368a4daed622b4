/*
 * Query and bulk-reset helpers over an item's interactive parts. A null item or a null parts
 * collection gives false from the queries and makes the reset methods do nothing.
 */
using System.Linq;

using AtenaStudio.Preprocessor.Interfaces;

namespace AtenaStudio.Preprocessor.Extensions
{
	public static class IHasInteractivePartsExtensions
	{
		public static bool HasFocusedPart(this IHasInteractiveParts item)
		{
			if (item != null && item.InteractiveParts != null)
			{
				// The FirstOrDefault(...) != null test answers whether any part matches the
				// predicate.
				return item.InteractiveParts.FirstOrDefault(p => p.IsFocused) != null;
			}

			return false;
		}

		public static bool HasSelectedPart(this IHasInteractiveParts item)
		{
			if (item != null && item.InteractiveParts != null)
			{
				return item.InteractiveParts.FirstOrDefault(p => p.IsSelected) != null;
			}

			return false;
		}

		public static void UnselectAllParts(this IHasInteractiveParts item)
		{
			if (item != null && item.InteractiveParts != null)
			{
				foreach (var part in item.InteractiveParts)
				{
					// Unselect comes from IInteractivePartExtensions; the flag it returns, which
					// tells whether this part changed, is discarded.
					part.Unselect();
				}
			}
		}

		public static void UnfocusAllParts(this IHasInteractiveParts item)
		{
			if (item != null && item.InteractiveParts != null)
			{
				foreach (var part in item.InteractiveParts)
				{
					part.Unfocus();
				}
			}
		}
	}
}
