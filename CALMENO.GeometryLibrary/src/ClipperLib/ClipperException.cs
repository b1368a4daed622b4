using System;

namespace ClipperLib
{
	/// <summary>
	/// Class used for exception
	/// </summary>
	internal class ClipperException : System.Exception
	{
		/// <summary>
		/// Carries only a message. Being internal, it cannot be caught by type outside this
		/// assembly.
		/// </summary>
		public ClipperException(string description) : base(description)
		{
		}
	}
}
