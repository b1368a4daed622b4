using System;

namespace AtenaStudio.Preprocessor.Extensions
{
	public static class ArrayExtensions
	{
		/// <summary>
		/// Iterates array (regardless of it's rank), executing action on every item.
		/// </summary>
		/// <param name="array">Array to iterate</param>
		/// <param name="action">Action which will execute on every cell. First parameter is the iterated array, second is cell position.</param>
		public static void ForEach(this Array array, Action<Array, int[]> action)
		{
			// Empty arrays return here, because the walker would otherwise report position zero
			// once.
			if (array.LongLength == 0) return;
			ArrayTraverse walker = new ArrayTraverse(array);
			do
				action(array, walker.Position);
			while (walker.Step());
		}
	}

	/// <summary>
	/// Odometer counter with index 0 running fastest. For a 2x3 array the order is
	/// [0,0],[1,0],[0,1],[1,1],[0,2],[1,2].
	/// </summary>
	internal class ArrayTraverse
	{
		public int[] Position;
		private int[] maxLengths;

		public ArrayTraverse(Array array)
		{
			maxLengths = new int[array.Rank];
			for (int i = 0; i < array.Rank; ++i)
			{
				maxLengths[i] = array.GetLength(i) - 1;
			}
			Position = new int[array.Rank];
		}

		public bool Step()
		{
			for (int i = 0; i < Position.Length; ++i)
			{
				if (Position[i] < maxLengths[i])
				{
					Position[i]++;
					for (int j = 0; j < i; j++)
					{
						Position[j] = 0;
					}
					return true;
				}
			}
			return false;
		}
	}
}
