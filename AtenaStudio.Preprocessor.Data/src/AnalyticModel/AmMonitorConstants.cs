/*
 * Central store of monitor settings for the analytic model: default property values kept in
 * string-keyed dictionaries, lists of allowed output-data types and math operations, the monitor
 * subjects offered for each space type, a name-uniqueness check, a shared rules collection, and a
 * predicate that decides whether geometry can take the active monitor. The collection used for the
 * name check is read from the data center once, when the class is first initialized. The predicate
 * reads the active monitor only when it is invoked. It logs one error for the first check that
 * fails.
 */
using AtenaStudio.Common;
using AtenaStudio.Common.Validation;
using AtenaStudio.Preprocessor.Data.Collections;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Utilities;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
	public static class AmMonitorConstants
	{
		/// <summary>
		/// The reference is taken once during static initialization, so UniqueName always queries
		/// the collection object that DataCenter.Instance.AmMonitors returned at that moment.
		/// </summary>
		private static readonly AmMonitorsCollection Collection = Storage.DataCenter.Instance.AmMonitors;

		#region Default Values

		/// <summary>
		/// Values are stored as object, so readers must cast to the type the key expects;
		/// "GeometryTypeNone" holds null. The List and GmPoint values are single instances created
		/// once, so a caller that adds to one of them without copying it changes the default for
		/// every later reader.
		/// </summary>
		public static readonly Dictionary<string, object> DefaultValues = new Dictionary<string, object>
		{
			{ "AmObjectsById", new List<int>() },
			{ "ComputationSubject", AnalysisType.Static },
			{ "DegreeOfFreedom", NodalDegreeOfFreedom.Deformation_stage },
			{ "DisplacementType", DisplacementType.UxUyUz},
			{ "ECovariantComponentType", EcovariantComponentType.None },
			{ "ECovariantComponentTypeNone", ECovariantComponentTypeNone.Cartesian },
			{ "ECovariantComponentType2D", ECovariantComponentType2D.Cartesian },
			{ "ECovariantComponentTypeAS", ECovariantComponentTypeAS.Cartesian },
			{ "GeometryType", SubjectGeometry.Curve },
			{ "GeometryTypeNone", null },
			{ "LssActivation", true },
			{ "LssDivisionsCount", 1 },
			{ "LssNumberOfDivisionsType", DivisionsNumberType.DivIn },
			{ "LssType", LssMonitorType.Default_LSS },
			{ "MathOperation", MathOperation.Maximum },
			{ "MonitorName", "New_monitor" },
			{ "MonitorName2", "New_monitor" },
			{ "MonitorName3", "New_monitor" },
			{ "MonitorNameR", "New_monitor" },
			{ "NumberOfElementMattersForSpecificPoint", false },
			{ "NumberOfElementToMonitor", 1 },
			{ "OutputDataType", OutputDataType.Displacements },
			{ "OutputDataTypeLTC", OutputDataTypeLTC.LSS },
			{ "PositioningType", AxisPositionType.Points },
			{ "Points3D", new List<GmPoint> { new GmPoint(0, 0, 0) } },
			{ "Points2D", new List<GmPoint> { new GmPoint(0, 0, 0) } },
			{ "Points0D", new List<GmPoint> { new GmPoint(0, 0, 0) } },
			{ "Points3DEmpty", new List<GmPoint> { } },
			{ "Points2DEmpty", new List<GmPoint> { } },
			{ "Points0DEmpty", new List<GmPoint> { } },
			{ "ProjectionType", ProjectionType.Default_projection },
			{ "SplineColor", System.Windows.Media.Colors.OrangeRed },
			{ "SplineColorR", System.Windows.Media.Colors.OrangeRed },
			{ "SplineColorDeformedMesh", System.Windows.Media.Colors.Blue },
			{ "SplineColorDeformedMeshR", System.Windows.Media.Colors.Blue },
			{ "SplineColorNotOverridedToDefault", false },
			{ "SplineColorNotOverridedToDefaultOD", false },
			{ "SplineColorOverrideToDefaultOD", OverridedTypeOD.Auto },
			{ "XAxisDirection", AmConstants.DefaultXAxisDirection },
			{ "ExtractMultiVariableData", true },
			{ "ExtractValueAtIntegrationPoint", true },
			{ "ExtractValueAveragedInTheMiddle", true },
			{ "ExtractValueAt1PointPerElement", false },
			{ "ExtractValuesNearestToIntegrationPointPerElement", false },
			{ "ExtractValuesNearestToIntegrationPointPerLayer", false },
			{ "ExtractFlexuralCrackWidth", false },
			{ "ExtractMainCreepDeformation", false },
			{ "ExtractMainCreepDeformationCDS", false },
			{ "ExtractMainCreepDeformationCDST", false },
			{ "ExtractMainCreepDeformationT", false },
			{ "ExtractMainShrinkageDeformation", false },
			{ "ExtractMainShrinkageDeformationCDS", false },
			{ "ExtractMainShrinkageDeformationCDST", false },
			{ "ExtractMainShrinkageDeformationT", false },
			{ "MainCreepDeformationOptions", true },
			{ "MainCreepDeformationOptionsCDS", true },
			{ "MainCreepDeformationOptionsCDST", true },
			{ "MainCreepDeformationOptionsT", true },
			{ "MainShrinkageDeformationOptionsCDS", true },
			{ "MainShrinkageDeformationOptionsCDST", true },
			{ "MainShrinkageDeformationOptionsT", true },

			{ "ExtractDlt", false },
			{ "ExtractDltT", false },
			{ "ExtractDltCS", false },
			{ "ExtractDltCST", false },
			{ "DltMinThickness", 0.0000001 },
			{ "DltMaxThickness", 0.05 },
			{ "DltElementsStiffness", false },
			{ "DltChangeInElementStrain", false },
			{ "DltChangeInCompressiveElementStrain", false },
			{ "DltCompressionOnly", false },
			{ "DltTensionOnly", false },
			{ "DltMinVelocityPSlave", 0.03 },
			{ "DltMaxHeadingDifference", 120 },
			{ "DltNumberOfLayers", 3 },
			{ "DltLayerWidth", 0 },
			
			{ "OutputDataTypeReinf", OutputDataType.Reinforcement },
			{ "DisplacementTypeReinf", DisplacementType.UxUyUz },
			{ "DisplacementTypeLTC", DisplacementTypeLTC.UxUyUz },
            { "ComputationSubjectReinf", AnalysisType.Static },
			{ "GeometryTypeReinf", SubjectGeometryReinf.Curve },
			{ "ProjectionTypeReinf", ProjectionType.Default_projection },
			{ "PositioningTypeReinf", AxisPositionType.Points },
			{ "PointsReinf", new List<GmPoint> { new GmPoint(0, 0, 0) } },
			{ "PointsReinfEmpty", new List<GmPoint> { } },
			{ "PointsReinfWParent", new List<GmPoint> { new GmPoint(0, 0, 0) } },
			{ "PointsReinfWParentEmpty", new List<GmPoint> { } }
		};

        /// <summary>
        /// Separate default set with its own keys; the partition and space ranges both start at 0.0
        /// to 0.0.
        /// </summary>
        public static readonly Dictionary<string, object> DefaultValuesT = new Dictionary<string, object>
        {
			{"NodalDOFOrder", 1 },
			{"FindMinimalPartition", false },
			{"PartitionRangeMin", 0.0 },
			{"PartitionRangeMax", 0.0 },
			{"SpaceRangeMin", 0.0 },
			{"SpaceRangeMax", 0.0 }
		};

		/// <summary>
		/// "SplineColor" also appears in DefaultValues with the same color; the dictionary a caller
		/// looks in decides which entry it gets.
		/// </summary>
		public static readonly Dictionary<string, object> DefaultValuesCDS = new Dictionary<string, object>
		{
			{ "SplineColor", System.Windows.Media.Colors.OrangeRed },
			{ "SplineColorNotOverridedToDefaultCDS", false },
			{ "SplineColorOverrideToDefaultCDS", OverridedTypeOD.Auto },
		};
		/// <summary>
		/// "GeometryType" and "PositioningType" reuse key names from DefaultValues but box
		/// different enum types here (BarGeometryType, OffsetType), so the cast a reader uses must
		/// match the dictionary it reads.
		/// </summary>
		public static readonly Dictionary<string, object> DefaultValuesReinforcement = new Dictionary<string, object>
        {
            {"NumberOfElementsToMonitor", 10 },
            {"GeometryType", BarGeometryType.Surfaces },
            {"InternalForcesType", ReinforcementStressesType.AxialForce},
            {"PositioningType", OffsetType.Lever_arm_Z_from_RE_element },
            {"GaugeFactors", new List<GaugeFactor>() },
        };
        /// <summary>
        /// These properties return the private list instances themselves, not copies, so Creep and
        /// Static hand out the same list object and changing it through one changes the other.
        /// </summary>
        public static List<int> OutputDataTypesFilterCreep => OutputDataTypesFilterCS;
		public static List<int> OutputDataTypesFilterCreepPointNearestIP => OutputDataTypesFilterCSPointNearestIP;

		/// <summary>
		/// The dynamic filters are independent lists; unlike the CS pair, the PointNearestIP
		/// variant here is not built from the base list.
		/// </summary>
		public static List<int> OutputDataTypesFilterDynamic => OutputDataTypesFilterD;
		public static List<int> OutputDataTypesFilterDynamicPointNearestIP => OutputDataTypesFilterDPointNearestIP;

		public static List<int> OutputDataTypesFilterStatic => OutputDataTypesFilterCS;
		public static List<int> OutputDataTypesFilterStaticPointNearestIP => OutputDataTypesFilterCSPointNearestIP;

		/// <summary>
		/// Exposes the three temperature and flux kinds listed in OutputDataTypesFilterT.
		/// </summary>
		public static List<int> OutputDataTypesFilterTransport => OutputDataTypesFilterT;
		
		/// <summary>
		/// Returned without copying, like the other filter properties.
		/// </summary>
		public static List<int> OutputDataTypesFilterReinforcement => OutputDataTypesFilterReinf;

		/// <summary>
		/// Maximum, Minimum, Summation and Average are the operations offered for every output.
		/// </summary>
		public static List<int> MathOperationFilterCommon => MathOperationFilterLSS;

		/// <summary>
		/// Values are stored as int casts of OutputDataType, so callers compare them against (int)
		/// enum values rather than enum members.
		/// </summary>
		private static readonly List<int> OutputDataTypesFilterCS = new List<int> { (int)OutputDataType.CrackWidth, (int)OutputDataType.Stress,
			(int)OutputDataType.PrincipalStress, (int)OutputDataType.PrincipalStrain, (int)OutputDataType.CrackWidth, (int)OutputDataType.PrincipalStress,
			(int)OutputDataType.Displacements, (int)OutputDataType.Reactions, (int)OutputDataType.Reinforcement, (int)OutputDataType.Reinforcement,
			(int)OutputDataType.InternalForces, (int)OutputDataType.InterfaceDisplacement, (int)OutputDataType.Strain, (int)OutputDataType.InterfaceStress, (int)OutputDataType.Displacements };
		/// <summary>
		/// The copy constructor first copies every entry of OutputDataTypesFilterCS, and the
		/// initializer then calls Add for each extra item, so the result is the CS list followed by
		/// these items; SpringStress and PrincipalPlasticStrain appear only through this addition.
		/// Static fields initialize in textual order, so OutputDataTypesFilterCS must stay declared
		/// above this line, or the copy would receive null and type initialization would throw.
		/// </summary>
		private static readonly List<int> OutputDataTypesFilterCSPointNearestIP = new List<int>(OutputDataTypesFilterCS) { (int)OutputDataType.Displacements,
			(int)OutputDataType.Displacements, (int)OutputDataType.Strain, (int)OutputDataType.Strain, (int)OutputDataType.InternalForces, (int)OutputDataType.Stress,
            (int)OutputDataType.SpringStress, (int)OutputDataType.PrincipalStrain, (int)OutputDataType.PrincipalPlasticStrain, (int)OutputDataType.Reactions};
		private static readonly List<int> OutputDataTypesFilterD = new List<int> { (int)OutputDataType.Displacements, (int)OutputDataType.Displacements, (int)OutputDataType.Displacements, (int)OutputDataType.Displacements,
			(int)OutputDataType.Displacements, (int)OutputDataType.Strain, (int)OutputDataType.Strain, (int)OutputDataType.InterfaceStress };
		/// <summary>
		/// Built from scratch, so none of OutputDataTypesFilterD's entries are included unless they
		/// are listed here.
		/// </summary>
		private static readonly List<int> OutputDataTypesFilterDPointNearestIP = new List<int>() { (int)OutputDataType.Displacements, (int)OutputDataType.InternalForces,
			(int)OutputDataType.Stress, (int)OutputDataType.Accelerations, (int)OutputDataType.Velocities, (int)OutputDataType.SpringStrain};
		/// <summary>
		/// Transport filter offers the temperature and flux kinds.
		/// </summary>
		private static readonly List<int> OutputDataTypesFilterT = new List<int> { (int)OutputDataType.ElemTotalTemperature, (int)OutputDataType.HeatFlux, (int)OutputDataType.WaterFlux };
		/// <summary>
		/// Reached only through OutputDataTypesFilterReinforcement.
		/// </summary>
		private static readonly List<int> OutputDataTypesFilterReinf = new List<int> { (int)OutputDataType.ExternalForces, (int)OutputDataType.Displacements,
			(int)OutputDataType.Displacements, (int)OutputDataType.Reactions, (int)OutputDataType.Displacements, (int)OutputDataType.Displacements, (int)OutputDataType.Reinforcement };

		/// <summary>
		/// Unlike the filters above, this list holds OutputDataType values, not ints.
		/// </summary>
		public static readonly List<OutputDataType> OutputDataTypesExcludedPointNearestIP = new List<OutputDataType>() { OutputDataType.Displacements, OutputDataType.Displacements, OutputDataType.Strain,
		OutputDataType.Strain, OutputDataType.InternalForces, OutputDataType.Stress, OutputDataType.Displacements, OutputDataType.Displacements, OutputDataType.Displacements, OutputDataType.CrackWidth, OutputDataType.Stress,
		OutputDataType.PrincipalStress, OutputDataType.PrincipalStrain, OutputDataType.CrackWidth, OutputDataType.SpringStress, OutputDataType.PrincipalStress, OutputDataType.PrincipalStrain, OutputDataType.Reactions,
		OutputDataType.InternalForces, OutputDataType.InterfaceDisplacement, OutputDataType.PrincipalPlasticStrain, OutputDataType.Reinforcement, OutputDataType.Reinforcement, OutputDataType.InterfaceStress};

		/// <summary>
		/// Exposed as MathOperationFilterCommon.
		/// </summary>
		private static readonly List<int> MathOperationFilterLSS = new List<int> { (int)MathOperation.Maximum, (int)MathOperation.Summation, (int)MathOperation.Minimum, (int)MathOperation.Average };
		/// <summary>
		/// readonly fixes only the array reference; elements can still be overwritten, and
		/// GetAvailableMonitorSubjects returns these arrays directly.
		/// </summary>
		public static readonly MonitorSubject[] MonitorSubjects_2d = new MonitorSubject[] { MonitorSubject.Point, MonitorSubject.Curve, MonitorSubject.Surface, MonitorSubject.Reinforcement };
		public static readonly MonitorSubject[] MonitorSubjects_Axisymmetric = new MonitorSubject[] { MonitorSubject.Point, MonitorSubject.Curve, MonitorSubject.Surface, MonitorSubject.Reinforcement };
		/// <summary>
		/// Only the 3D set includes Solid; the 2D and axisymmetric arrays list the same four
		/// subjects but are distinct objects.
		/// </summary>
		public static readonly MonitorSubject[] MonitorSubjects_3d = new MonitorSubject[] { MonitorSubject.Point, MonitorSubject.Curve, MonitorSubject.Surface, MonitorSubject.Solid, MonitorSubject.Reinforcement };


		/// <summary>
		/// Maps each supported space type to its subject array, for example SpaceType.Atena2D to
		/// the four subjects without Solid.
		/// </summary>
		public static MonitorSubject[] GetAvailableMonitorSubjects(SpaceType spaceType)
		{
			if (spaceType == SpaceType.Atena3D)
			{
				return MonitorSubjects_3d;
			}

			if (spaceType == SpaceType.Atena2D)
			{
				return MonitorSubjects_2d;
			}

			if (spaceType == SpaceType.Axisymmetric)
			{
				return MonitorSubjects_Axisymmetric;
			}

			// Any space type other than the three handled above ends here.
			throw new NotImplementedException();
		}

		/// <summary>
		/// Returns true when no monitor in Collection has a Name equal to param, and true on an
		/// empty collection. param is cast to string, so a non-string argument throws
		/// InvalidCastException. The comparison uses string equality, which is case-sensitive, and
		/// a null param matches monitors whose Name is null.
		/// </summary>
		private static bool UniqueName(ErrorType errorType, object param)
		{
			// Messages from earlier validations are cleared first, so after a failed call only the
			// AlreadyUsed message for errorType remains.
			Validator.ClearMessages();

			// Count() walks the whole collection even after a match is found.
			bool uniqueName = Collection.Where(a => a.Name == (string)param).Count() == 0;
			if (!uniqueName)
			{
				Validator.BuildMessages(errorType, Validation.AlreadyUsed);
			}
			return uniqueName;
		}

		#endregion

		#region Validation Rules
		/// <summary>
		/// Public, non-readonly and initially empty; any code can add rules or replace the
		/// instance.
		/// </summary>
		public static RulesCollection Rules = new RulesCollection();
		#endregion

		#region Assigment Predicates

		/// <summary>
		/// Each get returns a new lambda. The lambda reads ActiveState.Monitor when it runs, not
		/// when it was obtained. It expects that monitor to be an AmMonitor: the as-cast yields
		/// null otherwise, and reading monitor.Id in a message would then throw.
		/// </summary>
		public static Predicate<IProjectEntity> GeometryAssignPredicate
		{
			get
			{
				return e =>
				{
					AmMonitor monitor = ActiveState.Monitor as AmMonitor;
					GmObject geometryObject = e as GmObject;

					// Entities that are not GmObject are rejected before any subject-specific
					// check.
					if (geometryObject == null)
					{
						var message = $"Monitor Id = {monitor.Id} can be assigned only to geometry.";
						MessageLoggingCenter.Instance.ErrorMessage(message, null);
						return false;
					}

					// This check is made only when CanAssignOnlyToSelection is set. Geometry
					// passes if it already has an AmSelection or IsSelectionGoingToBeLinked()
					// returns true.
					if(monitor.CanAssignOnlyToSelection && geometryObject.AmSelection == null && !geometryObject.IsSelectionGoingToBeLinked())
					{
						var message = $"Monitor Id = {monitor.Id} can be assigned only to geometry with a selection.";
						MessageLoggingCenter.Instance.ErrorMessage(message, null);
						return false;
					}

					// A Curve monitor needs a GmSimpleCurve whose ElementType is not REType; this
					// check uses the object's class, whereas the Point, Surface and Solid checks
					// below compare GmObjectType.
					if (monitor.SubjectType == MonitorSubject.Curve)
					{
						if (!(geometryObject is GmSimpleCurve))
						{
							var message = $"Monitor Id = {monitor.Id} can be assigned only to a single curve.";
							MessageLoggingCenter.Instance.ErrorMessage(message, null);
							return false;
						}
						if (geometryObject.ElementType is REType)
						{
							var message = $"Monitor Id = {monitor.Id} cannot be assigned to a curve with REType.";
							MessageLoggingCenter.Instance.ErrorMessage(message, null);
							return false;
						}
					}

					if (monitor.SubjectType == MonitorSubject.Point)
					{
						if (geometryObject.GmObjectType != GmObjectType.Point)
						{
							var message = $"Monitor Id = {monitor.Id} can be assigned only to a point.";
							MessageLoggingCenter.Instance.ErrorMessage(message, null);
							return false;
						}
					}

					if (monitor.SubjectType == MonitorSubject.Surface)
					{
						if (geometryObject.GmObjectType != GmObjectType.Surface)
						{
							var message = $"Monitor Id = {monitor.Id} can be assigned only to a surface.";
							MessageLoggingCenter.Instance.ErrorMessage(message, null);
							return false;
						}
					}

					if (monitor.SubjectType == MonitorSubject.Solid)
					{
						if (geometryObject.GmObjectType != GmObjectType.Solid)
						{
							var message = $"Monitor Id = {monitor.Id} can be assigned only to a solid.";
							MessageLoggingCenter.Instance.ErrorMessage(message, null);
							return false;
						}
					}

					// Only curves without an REType element type are rejected here; any non-curve
					// object passes this branch, for example a surface assigned to a Reinforcement
					// monitor.
					if (monitor.SubjectType == MonitorSubject.Reinforcement)
					{
						if (geometryObject.GmObjectType == GmObjectType.Curve && !(geometryObject.ElementType is REType))
						{
							var message = $"Monitor Id = {monitor.Id} can be assigned only to curve with a reinf. element type.";
							MessageLoggingCenter.Instance.ErrorMessage(message, null);
							return false;
						}
					}

					// Checks run in order and return on the first failure, so only one message is
					// logged; a subject type with no branch above is accepted once the geometry
					// and selection checks pass.
					return true;
				};
			}
		}

		#endregion

	}
}
