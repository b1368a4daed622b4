/*
 * Equality comparer that treats two objects as equal only when they are the same instance; null
 * hashes to 0.
 */
using System.Collections.Generic;

namespace AtenaStudio.Preprocessor.Extensions
{
	public class ReferenceEqualityComparer : EqualityComparer<object>
	{
		public override bool Equals(object x, object y)
		{
			return ReferenceEquals(x, y);
		}

		public override int GetHashCode(object obj)
		{
			if (obj == null)
			{
				return 0;
			}
			// Identical references always give identical hashes, so this stays consistent with
			// Equals.
			return obj.GetHashCode();
		}
	}
}
