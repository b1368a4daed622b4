/*
 * Enums that choose which T3d geometry to take (by frozen, visible or selected state) and whether
 * the mesh or the geometry is meant.
 */
using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Data.T3d
{
	/// <summary>
	/// AllExceptFrozen is 0 and so is the default.
	/// </summary>
	public enum T3dGeometryFilter
	{
		[Display(Name = "All except frozen")]
		AllExceptFrozen,
		[Display(Name = "All")]
		All,
		[Display(Name = "Only visible")]
		OnlyVisible,
		[Display(Name = "Only selected visible")]
		OnlySelectedVisible,
		[Display(Name = "Only frozen visible")]
		OnlyFrozenVisible
	}

	public enum T3dMeshModes
	{
		FEMesh,
		T3dGeometry
	}
}
