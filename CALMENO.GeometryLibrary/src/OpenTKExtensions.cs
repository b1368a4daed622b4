using OpenTK;

namespace CALMENO.GeometryLibrary
{
	/// <summary>
	/// Vector3h is a struct, so these methods take it by reference and change the caller's vector.
	/// </summary>
	public static class OpenTKExtensions
	{
		#region Vector3h

		/// <summary>
		/// Reverses (negates) the specified vector.
		/// </summary>
		/// <param name="vector">The vector.</param>
		public static void Negate(this ref Vector3h vector)
		{
			vector.Reverse();
		}

		/// <summary>
		/// Reverses (negates) the specified vector.
		/// </summary>
		/// <param name="vector">The vector.</param>
		public static void Reverse(this ref Vector3h vector)
		{
			vector.X = new Half(-(float)vector.X);
			vector.Y = new Half(-(float)vector.Y);
			vector.Z = new Half(-(float)vector.Z);
		}
		
		#endregion
	}
}
