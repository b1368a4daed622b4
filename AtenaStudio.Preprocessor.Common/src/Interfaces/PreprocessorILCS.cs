#region Using directives

using System.Collections.Generic;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;

#endregion

namespace AtenaStudio.Preprocessor.Interfaces
{
	
	/// <summary>
	/// Describes interface which encapsules entity behavior for linkage data for other entities.
	/// </summary>
	public interface ILinked
	{
		/// <summary>
		/// Links and update all link data to other collections.
		/// </summary>
		void Link();

		/// <summary>
		/// Update Id stored in link data.
		/// </summary>
		void UpdateLinkIds();
	}

	/// <summary>
	/// Describes entity which holds local coordinate systems.
	/// </summary>
	public interface IHasLCSs
	{
		/// <summary>
		/// Local coordinate systems held by the entity.
		/// </summary>
		List<CcCoordinateSystem> LCSs { get; }

		/// <summary>
		/// Highlight data for invalid parts of the entity.
		/// </summary>
		HighlightBOData InvalidBOData { get; }

		/// <summary>
		/// Display, selection and focus flags that apply to all of the entity's local coordinate
		/// systems together.
		/// </summary>
		bool IsShownLCSs { get; set; }

		bool IsSelectedLCSs { get; set; }

		bool IsFocusedLCSs { get; set; }
	}

	/// <summary>
	/// Describes boundary condition with inclined local coordinate system.
	/// </summary>
	public interface IBcHasInclinedLCS
	{
		/// <summary>
		/// Coordinate system option; the coefficients below define the inclined system.
		/// </summary>
		BcCoordinateSystem CoordinateSystem { get; }

		DisplacementDirection IDisplacementDirection { get; }

		/// <summary>
		/// Coefficients F1 to F3 are the three components used together with
		/// IDisplacementDirection.
		/// </summary>
		double F1Coefficient { get; }

		double F2Coefficient { get; }

		double F3Coefficient { get; }
	}

	/// <summary>
	/// Describes boundary condition with local coordinate system.
	/// </summary>
	public interface IBcHasLocalLCS
	{
		/// <summary>
		/// Coordinate system option for the local definition.
		/// </summary>
		BcCoordinateSystem CoordinateSystem { get; }

		/// <summary>
		/// Vector defining the local orientation.
		/// </summary>
		CcVector3d VectorV1 { get; }

		/// <summary>
		/// Each Activate flag enables the matching Value component, so a Value is only meaningful
		/// when its axis is active.
		/// </summary>
		bool ActivateXAxis { get; }

		bool ActivateYAxis { get; }

		bool ActivateZAxis { get; }

		double ValueX { get; }

		double ValueY { get; }

		double ValueZ { get; }
	}
}
