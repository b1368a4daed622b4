/*
 * Returns an item's position in the HashSet's enumeration order, or -1 when the set is null, empty
 * or lacks the item.
 */
using System.Collections.Generic;

namespace AtenaStudio.Preprocessor.Extensions
{
	public static class HashSetExtensions
	{
		public static int IndexOf<T>(this HashSet<T> hashSet, T searchedItem)
		{
			if (hashSet == null || hashSet.Count == 0)
			{
				return -1;
			}

			var result = 0;

			foreach (var item in hashSet)
			{
				if (item.Equals(searchedItem))
				{
					return result;
				}

				result++;
			}

			return -1;
		}
	}
}
