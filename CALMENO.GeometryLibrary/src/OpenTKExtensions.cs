using OpenTK;

namespace CALMENO.GeometryLibrary
{
	/// <summary>
	/// Vector3h is a struct passed by value, so these methods change only their own copy.
	/// </summary>
	public static class OpenTKExtensions
	{
		#region Vector3h

		/// <summary>
		/// Reverses (negates) the specified vector.
		/// </summary>
		/// <param name="vector">The vector.</param>
		public static void Negate(this Vector3h vector)
		{
			// Changes only a local copy, so the caller's vector is left unchanged.
			vector.Reverse();
		}

		/// <summary>
		/// Reverses (negates) the specified vector.
		/// </summary>
		/// <param name="vector">The vector.</param>
		public static void Reverse(this Vector3h vector)
		{
			vector.X = new Half(-(float)vector.X);
			vector.Y = new Half(-(float)vector.Y);
			vector.Z = new Half(-(float)vector.Z);
		}
		
		#endregion
	}
}
