/*
 * Swaps two list items in place and does nothing when either index is outside 0 to Count - 1;
 * equal indexes leave the list unchanged.
 */
using System.Collections.Generic;

namespace AtenaStudio.Preprocessor.Extensions
{
	public static class ListExtensions
	{
		public static void Swap<T>(this List<T> list, int fstIndex, int secIndex)
		{
			if (fstIndex < 0 || fstIndex > list.Count - 1 ||
				secIndex < 0 || secIndex > list.Count - 1)
			{
				return;
			}

			T tmpItem = list[fstIndex];
			list[fstIndex] = list[secIndex];
			list[secIndex] = tmpItem;
		}
	}
}
