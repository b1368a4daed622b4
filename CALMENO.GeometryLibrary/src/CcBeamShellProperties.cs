using System.Collections.Generic;

namespace CALMENO.GeometryLibrary
{
	/// <summary>
	/// The CcBeamProperties class is used to store those properties that are required for the preparation of beam elements.
	/// </summary>
	public abstract class CcBeamShellProperties
	{
		protected CcBeamShellProperties()
		{
		}

		/// <summary>
		/// Set only inside this assembly; readers outside can observe but not change the validation
		/// result.
		/// </summary>
		public HighlightBOData InvalidBOData
		{
			get;
			internal set;
		}

		public bool IsValid
		{
			get;
			internal set;
		}

		//A solid has a list of coordinate systems created in an additional processing step
		//that is performed after solid generation. These coordinate systems are also provided
		//to the user via the Beam/Shell bottommost surface highlight.
		public List<CcCoordinateSystem> LCSs
		{
			get;
			internal set;
		}
	}
}
