using System.Collections.Generic;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Utilities
{
	// Option kinds of the monitor default-value tables in AmMonitorConstants (keys that AmMonitor
	// keeps for monitors of other result programs); each holds the members those tables name.

	public enum DisplacementType { UxUyUz }

	public enum DisplacementTypeLTC { UxUyUz }

	public enum OutputDataTypeLTC { LSS }

	public enum AxisPositionType { Points }

	public enum ProjectionType { Default_projection }

	public enum OverridedTypeOD { Auto }

	public enum NodalDegreeOfFreedom { Deformation_stage }

	public enum EcovariantComponentType { None }

	public enum ECovariantComponentTypeNone { Cartesian }

	public enum ECovariantComponentType2D { Cartesian }

	public enum ECovariantComponentTypeAS { Cartesian }

	public enum SubjectGeometry { Curve }

	public enum SubjectGeometryReinf { Curve }

	public enum DivisionsNumberType { DivIn }

	public enum LssMonitorType { Default_LSS }

	public enum BarGeometryType { Surfaces }

	public enum ReinforcementStressesType { AxialForce }

	public enum OffsetType { Lever_arm_Z_from_RE_element }

	/// <summary>
	/// Gauge factor of a reinforcement monitor.
	/// </summary>
	public class GaugeFactor
	{
		public double Factor { get; set; }
	}

	public static class AmConstants
	{
		/// <summary>
		/// X axis direction of a monitor's diagram: the global X axis.
		/// </summary>
		public static readonly CcVector3d DefaultXAxisDirection = new CcVector3d(1.0, 0.0, 0.0);
	}
}
