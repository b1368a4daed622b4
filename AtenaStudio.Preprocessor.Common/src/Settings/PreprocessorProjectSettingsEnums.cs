using System.ComponentModel.DataAnnotations;
using AtenaStudio.Localization;

namespace AtenaStudio.Preprocessor.Settings
{
	/// <summary>
	/// Possible modes of application start from command line.
	/// </summary>
	public enum ApplicationMethod
	{
		/// <summary>
		/// The labels come from the localized Analysis resources, so renaming a member means
		/// renaming its resource key too.
		/// </summary>
		[Display(Name = nameof(Analysis.IncrementalE), ResourceType = typeof(Analysis))]
		Incremental,
		[Display(Name = nameof(Analysis.TotalE), ResourceType = typeof(Analysis))]
		Total
	}

	/// <summary>
	/// Possible modes of application start options.
	/// </summary>
	public enum ApplicationStartMode
	{
		/// <summary>
		/// The label is a fixed string and is not localized.
		/// </summary>
		[Display(Name = "Default empty project")]
		DefaultEmptyProject,

		[Display(Name = "Open last project")]
		OpenLastProject,

		[Display(Name = "Show recent projects")]
		ShowRecentProjects
	}

	/// <summary>
	/// Possible methods of application of analysis step criterion definition.
	/// </summary>
	public enum ArcLengthBaseStepLength
	{
		/// <summary>
		/// Selects which step's length serves as the basis for the arc-length step.
		/// </summary>
		[Display(Name = nameof(Analysis.FirstE), ResourceType = typeof(Analysis))]
		First,
		[Display(Name = nameof(Analysis.PreviousE), ResourceType = typeof(Analysis))]
		Previous,
		[Display(Name = nameof(Analysis.CurrentE), ResourceType = typeof(Analysis))]
		Current,
		[Display(Name = nameof(Analysis.SpecifyE), ResourceType = typeof(Analysis))]
		Specify
	}

	/// <summary>
	/// Possible possible methods of arc lenght loading increment definition.
	/// </summary>
	public enum ArcLengthLoadingDisplacement
	{
		/// <summary>
		/// The method used to define the arc-length loading increment.
		/// </summary>
		[Display(Name = nameof(Analysis.RatioConstantE), ResourceType = typeof(Analysis))]
		RatioConstant,
		[Display(Name = nameof(Analysis.ScaleConstantE), ResourceType = typeof(Analysis))]
		ScaleConstant,
		[Display(Name = nameof(Analysis.BerganConstantE), ResourceType = typeof(Analysis))]
		BerganConstant
	}

	/// <summary>
	/// Possible Tolerance Optimisation of arc lenght loading increment settings provided in analysis step.
	/// </summary>
	public enum ArcLengthOptimization
	{
		/// <summary>
		/// The Half and Quarter options scale the step size conservatively.
		/// </summary>
		[Display(Name = nameof(Analysis.ConstantE), ResourceType = typeof(Analysis))]
		Constant,
		[Display(Name = nameof(Analysis.VariableConservativeHalfE), ResourceType = typeof(Analysis))]
		VariableConservativeHalf,
		[Display(Name = nameof(Analysis.VariableConservativeQuarterE), ResourceType = typeof(Analysis))]
		VariableConservativeQuarter,
		[Display(Name = nameof(Analysis.VariableProgressiveE), ResourceType = typeof(Analysis))]
		VariableProgressive
	}

	/// <summary>
	/// Possible types of problem solution method.
	/// </summary>
	public enum ArcLengthType
	{
		/// <summary>
		/// The arc-length solution variants.
		/// </summary>
		[Display(Name = nameof(Analysis.CrisfieldE), ResourceType = typeof(Analysis))]
		Crisfield,
		[Display(Name = nameof(Analysis.NormalUpdateE), ResourceType = typeof(Analysis))]
		NormalUpdate,
		[Display(Name = nameof(Analysis.ConsistentlyLinearisedE), ResourceType = typeof(Analysis))]
		ConsistentlyLinearised,
		[Display(Name = nameof(Analysis.ExplicitOrthogonalE), ResourceType = typeof(Analysis))]
		ExplicitOrthogonal
	}

	/// <summary>
	/// Possible modes of software product starting (DEMO, TRIAL, FULL).
	/// </summary>
	public enum AtenaMode
	{
		/// <summary>
		/// Licence mode of the running product.
		/// </summary>
		Demo,
		Trial,
		Full
	}

	/// <summary>
	/// Possible options for coordinate system used by boundary conditions.
	/// </summary>
	public enum BcCoordinateSystem
	{
		/// <summary>
		/// Inp gives the name written to the .inp export, and GidImport gives the name matched when
		/// importing from GID.
		/// </summary>
		[Display(Name = nameof(Analysis.GlobalE), ResourceType = typeof(Analysis))]
		[Attributes.Inp(Name = "GLOBAL")]
		[Attributes.GidImport(Name = "GLOBAL")]
		Global,
		/// <summary>
		/// GlobalConstant and GlobalLinear export as GLOBAL, like Global, so the export cannot tell
		/// them apart.
		/// </summary>
		[Attributes.Inp(Name = "GLOBAL")]
		[Attributes.GidImport(Name = "GLOBAL_CONSTANT")]
		[Display(Name = nameof(Analysis.GlobalConstantE), ResourceType = typeof(Analysis))]
		GlobalConstant,
		[Attributes.Inp(Name = "GLOBAL")]
		[Attributes.GidImport(Name = "GLOBAL_LINEAR")]
		[Display(Name = nameof(Analysis.GlobalLinearE), ResourceType = typeof(Analysis))]
		GlobalLinear,
		/// <summary>
		/// Local and LocalLinear both export as LOCAL.
		/// </summary>
		[Attributes.Inp(Name = "LOCAL")]
		[Attributes.GidImport(Name = "LOCAL")]
		[Display(Name = nameof(Analysis.LocalConstantE), ResourceType = typeof(Analysis))]
		Local,
		[Attributes.Inp(Name = "LOCAL")]
		[Attributes.GidImport(Name = "LOCAL_LINEAR")]
		[Display(Name = nameof(Analysis.LocalLinearE), ResourceType = typeof(Analysis))]
		LocalLinear,
		/// <summary>
		/// From InclinedPlane onward no Inp name is given, so export for these members depends on
		/// the handling code.
		/// </summary>
		[Attributes.GidImport(Name = "INCLINED")]
		[Display(Name = nameof(Analysis.InclinedPlaneE), ResourceType = typeof(Analysis))]
		InclinedPlane,
		[Attributes.GidImport(Name = "INCLINED_LINE")]
		[Display(Name = nameof(Analysis.InclinedLineE), ResourceType = typeof(Analysis))]
		InclinedLine,
		/// <summary>
		/// NormalOfLine and NormalOfSurface have neither an Inp name nor a GidImport name, so a GID
		/// import never produces them.
		/// </summary>
		[Display(Name = nameof(Analysis.NormalOfLineE), ResourceType = typeof(Analysis))]
		NormalOfLine,
		[Display(Name = nameof(Analysis.NormalOfSurfaceE), ResourceType = typeof(Analysis))]
		NormalOfSurface,
		[Attributes.GidImport(Name = "PROJECTION")]
		[Display(Name = nameof(Analysis.ProjectionE), ResourceType = typeof(Analysis))]
		Projection,
		/// <summary>
		/// TangentOfSurface has no import or export name.
		/// </summary>
		[Display(Name = nameof(Analysis.TangentOfSurfaceE), ResourceType = typeof(Analysis))]
		TangentOfSurface,
	}

	/// <summary>
	/// Possible indicator options whether boundary condition is applied to master or slave boundary collection.
	/// </summary>
	public enum BcMasterSlave
	{
		/// <summary>
		/// GidImport names here are matched in mixed case, unlike the uppercase names used for the
		/// coordinate systems.
		/// </summary>
		[Display(Name = nameof(Analysis.SlaveE), ResourceType = typeof(Analysis))]
		[Attributes.GidImport(Name = "Slave")]
		Slave,
		[Display(Name = nameof(Analysis.MasterE), ResourceType = typeof(Analysis))]
		[Attributes.GidImport(Name = "Master")]
		Master
	}

	/// <summary>
	/// Display labels for the calculation backends.
	/// </summary>
	public enum CalculatorEnum
	{
		[Display(Name = "ATENA Studio")]
		AtenaStudio,
		[Display(Name = "AtenaWin")]
		AtenaWin,
		[Display(Name = "ATENA Console")]
		AtenaConsole,
		[Display(Name = "ATENA Cloud")]
		AtenaCloud
	}

	/// <summary>
	/// Possible options for representation of subject of project entities within UI of program.
	/// </summary>
	[System.Flags]
	public enum ConditionSubject
	{
		/// <summary>
		/// None is 0 and means no subject; with the Flags attribute it is shown as "None".
		/// </summary>
		None = 0,

		/// <summary>
		/// Collection of point entities.
		/// </summary>
		[Display(Name = nameof(General.PointE), ResourceType = typeof(General))]
		Point = 1,
		/// <summary>
		/// Collection of curve entities.
		/// </summary>
		[Display(Name = nameof(General.CurveE), ResourceType = typeof(General))]
		Curve = 2,
		/// <summary>
		/// Collection of surface entities.
		/// </summary>
		[Display(Name = nameof(General.SurfaceE), ResourceType = typeof(General))]
		Surface = 4,
		/// <summary>
		/// Collection of solid entities.
		/// </summary>
		[Display(Name = nameof(General.SolidE), ResourceType = typeof(General))]
		Solid = 8,
		/// <summary>
		/// Collection of reinforcement entities.
		/// </summary>
		[Display(Name = nameof(General.ReinforcementE), ResourceType = typeof(General))]
		Reinforcement = 16,

		/// <summary>
		/// All is 31 (1+2+4+8+16); a new flag must also be added here, or All will not include it.
		/// </summary>
		All = Point | Curve | Surface | Solid | Reinforcement
	}
}
