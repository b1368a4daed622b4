/*
 * Enumerations that hold finite-element mesh settings: element size, diagonals, slave and master
 * roles, triangle or quad choice, yes and no switches, density, extrusion, the groups of
 * parameters, and flags for overwriting. Members whose Display attribute gives a ResourceType get
 * their label from the property of that name on the localization type FEMeshParameters; the others
 * show their Name text as written.
 */
using AtenaStudio.Localization;
using System;
using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Data.T3d
{
	/// <summary>
	/// Each member has a fixed number, so reordering the members leaves casts and stored integers
	/// unchanged.
	/// </summary>
	public enum FEMeshSizeDefinition
	{
		[Display(Name = "DefaultE", ResourceType = typeof(FEMeshParameters))]
		Default = 0,
		[Display(Name = "UniformE", ResourceType = typeof(FEMeshParameters))]
		Uniform = 1,
		[Display(Name = "UserE", ResourceType = typeof(FEMeshParameters))]
		UserDefined = 2
	}
	/// <summary>
	/// Point is fixed at 3 and shows as "By point".
	/// </summary>
	public enum FEMeshDiagonalDefinition
	{
		[Display(Name = "None")]
		None = 0,
		[Display(Name = "Positive")]
		Positive = 1,
		[Display(Name = "Negative")]
		Negative = 2,
		[Display(Name = "By point")]
		Point = 3,
	}
	/// <summary>
	/// The labels are plain English text and are not localized; NotUsed is 0, so it is the default.
	/// </summary>
	public enum FEMeshSlaveMasterDefinition
	{
		[Display(Name = "Not used")]
		NotUsed,
		[Display(Name = "Slave")]
		Slave,
		[Display(Name = "Master")]
		Master,
		[Display(Name = "No slave")]
		NoSlave,
		[Display(Name = "No master")]
		NoMaster,
		[Display(Name = "Slave, no master")]
		SlaveNoMaster,
		[Display(Name = "Master, no slave")]
		MasterNoSlave
	}
	public enum FEMeshTriaQuadDefinition
	{
		[Display(Name = "NotUsedE", ResourceType = typeof(FEMeshParameters))]
		NotUsed,
		[Display(Name = "TriaE", ResourceType = typeof(FEMeshParameters))]
		Tria,
		[Display(Name = "QuadE", ResourceType = typeof(FEMeshParameters))]
		Quad
	}
	/// <summary>
	/// Yes is 0 here, but in FEMeshYesNoNotUsedDefinition Yes is 1, so casting an integer between
	/// the two enums does not keep the same meaning.
	/// </summary>
	public enum FEMeshYesNoDefinition
	{
		[Display(Name = "YesE", ResourceType = typeof(FEMeshParameters))]
		Yes,
		[Display(Name = "NoE", ResourceType = typeof(FEMeshParameters))]
		No
	}
	public enum FEMeshYesNoNotUsedDefinition
	{
		[Display(Name = "NotUsedE", ResourceType = typeof(FEMeshParameters))]
		NotUsed,
		[Display(Name = "YesE", ResourceType = typeof(FEMeshParameters))]
		Yes,
		[Display(Name = "NoE", ResourceType = typeof(FEMeshParameters))]
		No
	}
	public enum FEMeshUserDefaultDefinition
	{
		[Display(Name = "Default")]
		Default,
		[Display(Name = "User defined")]
		UserDefined
	}
	public enum FEMeshWeakSimpleDefinition
	{
		[Display(Name = "NotUsedE", ResourceType = typeof(FEMeshParameters))]
		NotUsed,
		[Display(Name = "WeakE", ResourceType = typeof(FEMeshParameters))]
		Weak,
		[Display(Name = "SimpleE", ResourceType = typeof(FEMeshParameters))]
		Simple
	}
	/// <summary>
	/// There is no Display attribute, so a UI that reads it falls back to the member name.
	/// </summary>
	public enum FEMeshDefinition
	{
		Size,
		Density,
		Count
	}
	public enum FEMeshDensityDefinition
	{
		[Display(Name = "DefaultE", ResourceType = typeof(FEMeshParameters))]
		Default,
		[Display(Name = "UserE", ResourceType = typeof(FEMeshParameters))]
		UserDefined
	}
	public enum FEMeshExtrusionDefinition
	{
		[Display(Name = "AutomaticE", ResourceType = typeof(FEMeshParameters))]
		Automatic,
		[Display(Name = "GlobalSurfaceIdE", ResourceType = typeof(FEMeshParameters))]
		SurfaceId,
		[Display(Name = "RelativeSurfaceNumberE", ResourceType = typeof(FEMeshParameters))]
		SurfaceNumber
	}
	public enum FEMeshParamsType
	{
		Size,
		Type,
		Advanced,
		Extrusion,
		All
	}

	/// <summary>
	/// The values combine bitwise: CountOverwrite | QuadOverwrite is 3. HasFlag(None) is true for
	/// any value, so test None by comparing with zero.
	/// </summary>
	[Flags]
	public enum FeMeshFilter
	{
		None = 0,
		CountOverwrite = (1 << 0),
		QuadOverwrite = (1 << 1)
	}
}
