/*
 * Holds the static tables the preprocessor uses to create, offer and check boundary conditions:
 * default property dictionaries for each condition kind, ConditionType lists stored as int per
 * subject, analysis type, space type and load type, and RulesCollection tables that bind property
 * names to private predicates. ConditionTypeFilter picks a subject list by
 * PreProject.Instance.AnalysisType, trims it by SpaceType and then by the load case's LoadType,
 * and IsSubjectEnabled tests the result for emptiness. The predicates and GeometryAssignPredicate
 * read their condition from ActiveState, not from their arguments. Every table is a shared mutable
 * instance, and UpdateUnitsBaseSystems writes into the default dictionaries in place.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Settings;
using System;
using AtenaStudio.Localization;
using AtenaStudio.Common.Validation;
using AtenaStudio.Common;
using System.Reflection;
using System.IO;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Data.ElementTypes;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
	/// <summary>
	/// Constants used for filling properties of new conditions and their validation messages.
	/// </summary>
	public static class AmConditionConstants
	{
		#region Constants

		/// <summary>
		/// This is the largest finite single-precision float. Used as -RealMax and +RealMax, it
		/// gives the default constraint interval an effectively unbounded range that can still be
		/// stored in a float field.
		/// </summary>
		private const double RealMax = float.MaxValue;

		// Constraint
		public static readonly Dictionary<string, object> DefaultValuesConstraint =
			new Dictionary<string, object> {
				{"ActivateConstraintX", false},
				{"ActivateConstraintY", false},
				{"ActivateConstraintZ", false},
				{"CoordinateSystem", BcCoordinateSystem.Global},
				{"CoordinateSystemXAxis", BcCoordinateSystemAxis.Axis1},
				{"CoordinateSystemYAxis", BcCoordinateSystemAxis.Axis2},
				{"CoordinateSystemZAxis", BcCoordinateSystemAxis.Axis3},
				{"Vector", new CcVector3d(1.0, 0.0, 0.0)},
				{"ConstraintType", ConstraintType.Exactly},
				{"Displacement", 0.0f},
				{"IntervalStart", RealMax * -1.0},
				{"IntervalEnd", RealMax},
				{"UseActivationDeactivationTime", false},
				{"ActivationTime", 0.0},
				{"DeactivationTime", 0.0},
				{"LoadFunction", null}
			};

		// RotationConstraint
		public static readonly Dictionary<string, object> DefaultValuesRotationConstraint =
			new Dictionary<string, object> {
				{"ActivateRotationConstraintX", false},
				{"ActivateRotationConstraintY", false},
				{"ActivateRotationConstraintZ", false},
				{"CoordinateSystem", BcCoordinateSystem.Global},
				{"CoordinateSystemXAxis", BcCoordinateSystemAxis.Axis1},
				{"CoordinateSystemYAxis", BcCoordinateSystemAxis.Axis2},
				{"CoordinateSystemZAxis", BcCoordinateSystemAxis.Axis3},
				{"Vector", new CcVector3d()},
				{"ConstraintType", ConstraintType.Exactly},
				{"Rotation", 0.0f},
                {"UseActivationDeactivationTime", false},
                {"ActivationTime", 0.0},
                {"DeactivationTime", 0.0},
                {"LoadFunction", null}
			};

		// Displacement
		public static readonly Dictionary<string, object> DefaultValuesDisplacement =
			new Dictionary<string, object> {
				{"ActivateDisplacementX", false},
				{"ActivateDisplacementY", false},
				{"ActivateDisplacementZ", false},
				{"DisplacementX", 0.0f},
				{"DisplacementY", 0.0f},
				{"DisplacementZ", 0.0f},
				{"CoordinateSystem", BcCoordinateSystem.Global},
				{"CoordinateSystemXAxis", BcCoordinateSystemAxis.Axis1},
				{"CoordinateSystemYAxis", BcCoordinateSystemAxis.Axis2},
				{"CoordinateSystemZAxis", BcCoordinateSystemAxis.Axis3},
				{"DisplacementXUnit", null},
				{"DisplacementYUnit", null},
				{"DisplacementZUnit", null},
                {"UseActivationDeactivationTime", false},
                {"ActivationTime", 0.0},
                {"DeactivationTime", 0.0},
				{"DisplacementXShapeId", 0},
				{"DisplacementYShapeId", 0},
				{"DisplacementZShapeId", 0}
			};

		// Rotation
		public static readonly Dictionary<string, object> DefaultValuesRotation =
			new Dictionary<string, object> {
				{"ActivateRotationX", false},
				{"ActivateRotationY", false},
				{"ActivateRotationZ", false},
				{"RotationX", 0.0f},
				{"RotationY", 0.0f},
				{"RotationZ", 0.0f},
				{"CoordinateSystem", BcCoordinateSystem.Global},
				{"UseActivationDeactivationTime", false},
				{"ActivationTime", 0.0},
				{"DeactivationTime", 0.0}
			};

		// LoadForce
		public static readonly Dictionary<string, object> DefaultValuesLoadForce =
			new Dictionary<string, object> {
				{"ActivateForceX", false},
				{"ActivateForceY", false},
				{"ActivateForceZ", false},
				{"ForceX", 100.0f},
				{"ForceY", 100.0f},
				{"ForceZ", 100.0f},
				{"CoordinateSystem", BcCoordinateSystem.Global},
				{"CoordinateSystemXAxis", BcCoordinateSystemAxis.Axis1},
				{"CoordinateSystemYAxis", BcCoordinateSystemAxis.Axis2},
				{"CoordinateSystemZAxis", BcCoordinateSystemAxis.Axis3},
				{"CoordinateUnits", null},
				{"F1XCoefficient", 0.0f},
				{"F2XCoefficient", 0.0f},
				{"F3XCoefficient", 0.0f},
				{"F1YCoefficient", 0.0f},
				{"F2YCoefficient", 0.0f},
				{"F3YCoefficient", 0.0f},
				{"F1ZCoefficient", 0.0f},
				{"F2ZCoefficient", 0.0f},
				{"F3ZCoefficient", 0.0f},
				{"UseActivationDeactivationTime", false},
				{"ActivationTime", 0.0},
				{"DeactivationTime", 1.0}
			};

		// LoadForcePoint
		public static readonly Dictionary<string, object> DefaultValuesLoadForcePoint =
			new Dictionary<string, object> {
				{"FX", 100.0f},
				{"FY", 100.0f},
				{"FZ", 100.0f},
				{"FXUnit", null},
				{"FYUnit", null},
				{"FZUnit", null},
				{"CoordinateSystem", 0}
			};

		// LoadForceCurve
		public static readonly Dictionary<string, object> DefaultValuesLoadForceCurve =
			new Dictionary<string, object> {
				{"FX", 100.0f},
				{"FY", 100.0f},
				{"FZ", 100.0f},
				{"FXUnit", null},
				{"FYUnit", null},
				{"FZUnit", null},
				{"CoordinateSystem", 0}
			};

		// LoadForceSurface
		public static readonly Dictionary<string, object> DefaultValuesLoadForceSurface =
			new Dictionary<string, object> {
				{"FX", 100.0f},
				{"FY", 100.0f},
				{"FZ", 100.0f},
				{"FXUnit", null},
				{"FYUnit", null},
				{"FZUnit", null},
				{"CoordinateSystem", 0}
			};

		// LoadMoment
		public static readonly Dictionary<string, object> DefaultValuesLoadMoment =
			new Dictionary<string, object> {
				{"ActivateMomentX", false},
				{"ActivateMomentY", false},
				{"ActivateMomentZ", false},
				{"MomentX", 0.0f},
				{"MomentY", 0.0f},
				{"MomentZ", 0.0f},
				{"CoordinateSystem", BcCoordinateSystem.Global},
				{"MomentXUnit", null},
				{"MomentYUnit", null},
				{"MomentZUnit", null},
				{"UseActivationDeactivationTime", false},
				{"ActivationTime", 0.0},
				{"DeactivationTime", 1.0}
			};

		// LoadForceUniversally
		public static readonly Dictionary<string, object> DefaultValuesLoadForceUniversally =
			new Dictionary<string, object> {
				{"ActivateForceX", true},
				{"ActivateForceY", false},
				{"ActivateForceZ", false},
				{"Force", -5000.0f},
				{"ForceUnit", null},
				{"DistanceUnit", null},
				{"UseActivationDeactivationTime", false},
				{"ActivationTime", 0.0},
				{"DeactivationTime", 1.0}
			};

		// LoadForceUniversallySurface
		public static readonly Dictionary<string, object> DefaultValuesLoadForceUniversallySurface =
			new Dictionary<string, object> {
				{"ActivateForceX", true},
				{"ActivateForceY", false},
				{"ActivateForceZ", false},
				{"Force", -5000.0f},
				{"ForceUnit", null},
				{"DistanceUnit", null}
			};

		// Weight
		public static readonly Dictionary<string, object> DefaultValuesWeight =
			new Dictionary<string, object> {
				{"ActivateWeightX", false},
				{"ActivateWeightY", false},
				{"ActivateWeightZ", false},
				{"DensityConstant", 23.5f},
				{"WeightX", 0.0f},
				{"WeightY", 0.0f},
				{"WeightZ", 0.0f},
				{"ActivateLinearArray", false},
				{"ZInitCoordinate", 0.0f},
				{"XZSlope", 0.0f},
				{"YZSlope", 0.0f},
				{"WeightXUnit", null},
				{"WeightYUnit", null},
				{"WeightZUnit", null}
			};

		// FixedContact
		public static readonly Dictionary<string, object> DefaultValuesFixedContact =
			new Dictionary<string, object> {
				{"ContactTypeFixed", false},
				{"NormalStiffness", "1e15 N/mm<sup>3</sup>"},
				{"EarlyActivationThreshold(PHIMIN)", 0.0},
				{"InitialContactPhi0", 2.5},
				{"MaximumPermitedContactPhiS", 160.0}
			};

		// Fixed1dBeamToSolid
		public static readonly Dictionary<string, object> DefaultValuesFixed1dBeamToSolid =
			new Dictionary<string, object> {
				{"FixedCondition1DBeamToSolid", ConstraintType.Exactly}
			};

		// Fixed2dShellToSolid
		public static readonly Dictionary<string, object> DefaultValuesFixed2dShellToSolid =
			new Dictionary<string, object> {
				{"FixedCondition2DShellToSolid", ConstraintType.Exactly}
			};

		// ShellSolidContact
		public static readonly Dictionary<string, object> DefaultValuesShellSolidContact =
			new Dictionary<string, object> {
				{"ProjectionMinimumError(BAREAMIN)", 0.0},
				{"ProjectionMediumError(BAREAMID)", 0.05},
				{"ProjectionMaximumError(BAREAMAX)", 0.007},
				{"MaximumPermittedAngleBetweenNormalsPHIS", 70.0},
				{"MinimumIterations(NITCSTMIN)", 5.0},
				{"MaximumIterations(NITCSTMAX)", 50.0},
				{"MinimalSearchEffort(IEFFORTMIN)", 4.0},
				{"IncrementalSearchEffort(IEFFORTINC)", 0.0},
				{"AdaptiveMediumSearchIterations(NITFRICMID)", 6.0},
				{"AdaptiveSmallSearchIterations(NITFRICMIN)", 3.0},
				{"NormalStiffnessFactor(AKNFACT)", 1.0}
			};

		// Temperature
		public static readonly Dictionary<string, object> DefaultValuesTemperature =
			new Dictionary<string, object> {
				{"Temperature", 0.0f},
				{"CoordinateSystem", BcCoordinateSystem.Global},
				{"CoordinateSystemXAxis", BcCoordinateSystemAxis.Axis1},
				{"CoordinateSystemYAxis", BcCoordinateSystemAxis.Axis2},
				{"CoordinateSystemZAxis", BcCoordinateSystemAxis.Axis3},
				{"TemperatureUnit", null},
				{"CoordinateUnits", null},
				{"XTempCoefficient", 0.0f},
				{"YTempCoefficient", 0.0f},
				{"ZTempCoefficient", 0.0f},
				{"XYTempCoefficient", 0.0f},
				{"XZTempCoefficient", 0.0f},
				{"YZTempCoefficient", 0.0f}
			};

		// Humidity
		public static readonly Dictionary<string, object> DefaultValuesHumidity =
			new Dictionary<string, object> {
				{"Humidity", 99.0f},
				{"CoordinateSystem", BcCoordinateSystem.Global},
				{"CoordinateSystemXAxis", BcCoordinateSystemAxis.Axis1},
				{"CoordinateSystemYAxis", BcCoordinateSystemAxis.Axis2},
				{"CoordinateSystemZAxis", BcCoordinateSystemAxis.Axis3},
				{"CoordinateUnits", null},
				{"XHumCoefficient", 0.0f},
				{"YHumCoefficient", 0.0f},
				{"ZHumCoefficient", 0.0f},
				{"XYHumCoefficient", 0.0f},
				{"XZHumCoefficient", 0.0f},
				{"YZHumCoefficient", 0.0f}
			};

		// InitialTemperature
		public static readonly Dictionary<string, object> DefaultValuesInitialTemperature =
			new Dictionary<string, object> {
				{"InitialTemperature", 20.0f},
				{"CoordinateSystem", BcCoordinateSystem.Global},
				{"CoordinateSystemXAxis", BcCoordinateSystemAxis.Axis1},
				{"CoordinateSystemYAxis", BcCoordinateSystemAxis.Axis2},
				{"CoordinateSystemZAxis", BcCoordinateSystemAxis.Axis3},
				{"InitialTemperatureUnit", null},
				{"CoordinateUnits", null},
				{"XTempCoefficient", 0.0f},
				{"YTempCoefficient", 0.0f},
				{"ZTempCoefficient", 0.0f},
				{"XYTempCoefficient", 0.0f},
				{"XZTempCoefficient", 0.0f},
				{"YZTempCoefficient", 0.0f}
			};

		// InitialHumidity
		public static readonly Dictionary<string, object> DefaultValuesInitialHumidity =
			new Dictionary<string, object> {
				{"InitialHumidity", 70.0f},
				{"CoordinateSystem", BcCoordinateSystem.Global},
				{"CoordinateSystemXAxis", BcCoordinateSystemAxis.Axis1},
				{"CoordinateSystemYAxis", BcCoordinateSystemAxis.Axis2},
				{"CoordinateSystemZAxis", BcCoordinateSystemAxis.Axis3},
				{"CoordinateUnits", null},
				{"XHumCoefficient", 0.0f},
				{"YHumCoefficient", 0.0f},
				{"ZHumCoefficient", 0.0f},
				{"XYHumCoefficient", 0.0f},
				{"XZHumCoefficient", 0.0f},
				{"YZHumCoefficient", 0.0f}
			};

		// InitialGapLoad
		public static readonly Dictionary<string, object> DefaultValuesInitialGapLoad =
			new Dictionary<string, object> {
				{"InitialGapLoad", 0.0f}
			};

		// InitialStrain
		public static readonly Dictionary<string, object> DefaultValuesInitialStrain =
			new Dictionary<string, object> {
				{"ActivateInitialStrainX", false},
				{"ActivateInitialStrainY", false},
				{"ActivateInitialStrainZ", false},
				{"InitialStrainX", 0.0f},
				{"InitialStrainY", 0.0f},
				{"InitialStrainZ", 0.0f},
				{"ActivateLinearArray", false},
				{"CoordinateSystem", BcCoordinateSystem.Global},
				{"CoordinateSystemXAxis", BcCoordinateSystemAxis.Axis1},
				{"CoordinateSystemYAxis", BcCoordinateSystemAxis.Axis2},
				{"CoordinateSystemZAxis", BcCoordinateSystemAxis.Axis3},
				{"CoordinateUnits", null},
				{"XBasePointCoordinate", 0.0},
				{"YBasePointCoordinate", 0.0},
				{"ZBasePointCoordinate", 0.0},
				{"KXCoordinateCoe", 0.0},
				{"KYCoordinateCoe", 0.0},
				{"KZCoordinateCoe", 0.0}
			};

		// PrestressingByStrain
		public static readonly Dictionary<string, object> DefaultValuesPrestressingByStrain =
			new Dictionary<string, object> {
				{"ActivateFunction", false},
				{"CreepReleaxationFunction", 0},
				{"TensioningFunction", 0},
				{"MainValue", 0.0f},
				{"ActivateInitialStrainX", false},
				{"ActivateInitialStrainY", false},
				{"ActivateInitialStrainZ", false},
				{"InitialStrainX", 0.0f},
				{"InitialStrainY", 0.0f},
				{"InitialStrainZ", 0.0f},
				{"ActivateLinearArray", false},
				{"CoordinateSystem", BcCoordinateSystem.Global},
				{"CoordinateSystemXAxis", BcCoordinateSystemAxis.Axis1},
				{"CoordinateSystemYAxis", BcCoordinateSystemAxis.Axis2},
				{"CoordinateSystemZAxis", BcCoordinateSystemAxis.Axis3},
				{"CoordinateUnits", null},
				{"XBasePointCoordinate", 0.0},
				{"YBasePointCoordinate", 0.0},
				{"ZBasePointCoordinate", 0.0},
				{"KXCoordinateCoe", 0.0},
				{"KYCoordinateCoe", 0.0},
				{"KZCoordinateCoe", 0.0},
				{"StressDistributionType", InitialStressDistributionType.BeforeLoading},
				{"SteelArea", 0.0},
				{"ElasticityModulus", 0.0},
				{"CreepFraction", 0.0}
			};

		// InitialStress
		public static readonly Dictionary<string, object> DefaultValuesInitialStress =
			new Dictionary<string, object> {
				{"ActivateInitialStressX", false},
				{"ActivateInitialStressY", false},
				{"ActivateInitialStressZ", false},
				{"InitialStressX", 0.0f},
				{"InitialStressY", 0.0f},
				{"InitialStressZ", 0.0f},
				{"ActivateLinearArray", false},
				{"CoordinateSystem", BcCoordinateSystem.Global},
				{"CoordinateSystemXAxis", BcCoordinateSystemAxis.Axis1},
				{"CoordinateSystemYAxis", BcCoordinateSystemAxis.Axis2},
				{"CoordinateSystemZAxis", BcCoordinateSystemAxis.Axis3},
				{"InitialStressXUnit", null},
				{"InitialStressYUnit", null},
				{"InitialStressZUnit", null},
				{"CoordinateUnits", null},
				{"XBasePointCoordinate", 0.0},
				{"YBasePointCoordinate", 0.0},
				{"ZBasePointCoordinate", 0.0},
				{"KXCoordinateCoe", 0.0},
				{"KYCoordinateCoe", 0.0},
				{"KZCoordinateCoe", 0.0}
			};

		// Chlorides
		public static readonly Dictionary<string, object> DefaultValuesChlorides =
			new Dictionary<string, object> {
				{"CoordinateSystem", BcCoordinateSystem.Global},
				{"CoordinateSystemXAxis", BcCoordinateSystemAxis.Axis1},
				{"CoordinateSystemYAxis", BcCoordinateSystemAxis.Axis2},
				{"CoordinateSystemZAxis", BcCoordinateSystemAxis.Axis3},
				{"SurfaceChlorides", "0.9 mass%/concrete-mass"},
				{"DRef", 0.0f},
				{"Tref", 23.0f},
				{"NymRefFactor", 0.3},
				{"AgeOfConcreteAtBegining", 0.01},
				{"ConcreteCover", 0.05f},
				{"MaxReinfDepth", 0.1f},
				{"C2SFlag", false},
				{"FTCh", 3.3e7f},
				{"CementMass", 375.0f},
				{"TParam", 6100.0},
				{"TAverOffset", 35.5f},
				{"SREPLIM", 6.0f},
				{"shLimBased", 1},
				{"ParameterA1", 5.0f},
				{"ParameterA2", 2000.0f},
				{"ParameterA3", 25000.0f},
				{"dropBasedStart", 0.9f},
				{"dropBasedTimeStep", 1.1f},
				{"dropBasedSize", 10},
				{"popovBasedStart", 0.9f},
				{"popovBasedTimeStep", 1.1f},
				{"popovBasedSize", 10},
				{"WD", 0.01f}
			};

		// Carbonation
		public static readonly Dictionary<string, object> DefaultValuesCarbonation =
			new Dictionary<string, object> {
				{"CoordinateSystem", BcCoordinateSystem.Global},
				{"CoordinateSystemXAxis", BcCoordinateSystemAxis.Axis1},
				{"CoordinateSystemYAxis", BcCoordinateSystemAxis.Axis2},
				{"CoordinateSystemZAxis", BcCoordinateSystemAxis.Axis3},
				{"NymRefFactor", 0.3},
				{"FTCh", 3.3e7f},
				{"WaterMass", 187.0f},
				{"CementMass", 375.0f},
				{"SCMMass", 0.0f},
				{"DHk0_ref", 0.0000025},
				{"NT", 0.5},
				{"EA_Rc", 40000},
				{"Tk", 20},
				{"Ta", 20},
				{"NC", 0.25},
				{"Ck", 0.7},
				{"fck", 30},
				{"Cb_eq", 0.005},
				{"C2SFlag", false},
				{"ConcreteCover", 0.05f},
				{"MaxReinfDepth", 0.1f},
				{"ParameterA1", 5.0f},
				{"ParameterA2", 2000.0f},
				{"ParameterA3", 250000.0f},
				{"WD", 0.01f}
			};

		// ASR
		public static readonly Dictionary<string, object> DefaultValuesASR =
			new Dictionary<string, object> {
				{"CoordinateSystem", BcCoordinateSystem.Global},
				{"CoordinateSystemXAxis", BcCoordinateSystemAxis.Axis1},
				{"CoordinateSystemYAxis", BcCoordinateSystemAxis.Axis2},
				{"CoordinateSystemZAxis", BcCoordinateSystemAxis.Axis3},
				{"ASRValue", Conditions.ASRMode.ApplyNothing},
				{"ASRFunctionType", 2},
				{"AltenativaTempFunction", false},
				{"UC", 170.0f},
				{"UL", 6430.0f},
				{"Theta0Ref", 45.0f},
				{"gammaF", 1.0},
				{"aCBg0", 6},
				{"aCBInert", 0},
				{"phi1aCB", 0.2},
				{"phi2aCG", 7.8},
				{"Tf", 4000.0},
				{"TSP", 2400.0},
				{"RelHumidityLimAtBegin", false},
				{"SlopeOfRelHumidityNom", 20.0},
				{"RelHumidityLimAlpha0", 0.62},
				{"SandMass", 1043.0},
				{"ASRMeassuredASRStrain", 0.7},
				{"TresholdAlkaliInConcrete", 3.4},
				{"TotalAlkaliInMortar", 3.4},
				{"SL", 0.0},
				{"SU", 0.0},
				{"TAverOffset", 0.0}
			};


		// Prestressing
		public static readonly Dictionary<string, object> DefaultValuesPrestressing =
			new Dictionary<string, object> {
				{"ActivateFunction", false},
				{"CreepReleaxationFunction", 0},
				{"TensioningFunction", 0},
				{"MainValue", 0.0f},
				{"ActivateInitialStressX", false},
				{"ActivateInitialStressY", false},
				{"ActivateInitialStressZ", false},
				{"InitialStressX", 0.0f},
				{"InitialStressY", 0.0f},
				{"InitialStressZ", 0.0f},
				{"ActivateLinearArray", false},
				{"CoordinateSystem", BcCoordinateSystem.Global},
				{"CoordinateSystemXAxis", BcCoordinateSystemAxis.Axis1},
				{"CoordinateSystemYAxis", BcCoordinateSystemAxis.Axis2},
				{"CoordinateSystemZAxis", BcCoordinateSystemAxis.Axis3},
				{"CoordinateUnits", null},
				{"XBasePointCoordinate", 0.0},
				{"YBasePointCoordinate", 0.0},
				{"ZBasePointCoordinate", 0.0},
				{"KXCoordinateCoe", 0.0},
				{"KYCoordinateCoe", 0.0},
				{"KZCoordinateCoe", 0.0},
				{"StressDistributionType", InitialStressDistributionType.BeforeLoading},
				{"SteelArea", 0.0},
				{"ElasticityModulus", 0.0},
				{"CreepFraction", 0.0},
			};


		// ForcesForNATM
		public static readonly Dictionary<string, object> DefaultValuesForcesForNATM =
			new Dictionary<string, object> {
				{"ActivateForceX", false},
				{"ActivateForceY", false},
				{"ActivateForceZ", false},
				{"ForceX", 100.0f},
				{"ForceY", 100.0f},
				{"ForceZ", 100.0f},
				{"CoordinateSystem", 0},
				{"CoordinateUnits", null},
				{"F1XCoefficient", 0.0f},
				{"F2XCoefficient", 0.0f},
				{"F3XCoefficient", 0.0f},
				{"F1YCoefficient", 0.0f},
				{"F2YCoefficient", 0.0f},
				{"F3YCoefficient", 0.0f},
				{"F1ZCoefficient", 0.0f},
				{"F2ZCoefficient", 0.0f},
				{"F3ZCoefficient", 0.0f}
			};

		// MomentsForNATM
		public static readonly Dictionary<string, object> DefaultValuesMomentsForNATM =
			new Dictionary<string, object> {
				{"ActivateMomentX", false},
				{"ActivateMomentY", false},
				{"ActivateMomentZ", false},
				{"MomentX", 0.0f},
				{"MomentY", 0.0f},
				{"MomentZ", 0.0f},
				{"CoordinateSystem", BcCoordinateSystem.Global}
			};

		// Import
		public static readonly Dictionary<string, object> DefaultValuesImport =
			new Dictionary<string, object> {
				{"CoordinateSystem", BcCoordinateSystem.Global},
				{"CoordinateSystemXAxis", BcCoordinateSystemAxis.Axis1},
				{"CoordinateSystemYAxis", BcCoordinateSystemAxis.Axis2},
				{"CoordinateSystemZAxis", BcCoordinateSystemAxis.Axis3},
				{"MapXAxis", BcCoordinateSystemAxis.Axis1},
				{"MapYAxis", BcCoordinateSystemAxis.Axis2},
				{"TemperatureDifferentStartTime", 0.0},
				{"TemperatureDifferentEndTime", 0.0},
			};

		// LumpedMass
		public static readonly Dictionary<string, object> DefaultValuesLumpedMass =
			new Dictionary<string, object> {
				{"ActivateLumpedMassX", false},
				{"ActivateLumpedMassY", false},
				{"ActivateLumpedMassZ", false},
				{"LumpedMassX", 1.0f},
				{"LumpedMassY", 1.0f},
				{"LumpedMassZ", 1.0f},
				{"CoordinateSystem", BcCoordinateSystem.Global},
				{"LumpedMassXUnit", null},
				{"LumpedMassYUnit", null},
				{"LumpedMassZUnit", null},
				{"UseActivationDeactivationTime", false},
				{"ActivationTime", 0.0},
				{"DeactivationTime", 1.0}
			};

		// Acceleration
		public static readonly Dictionary<string, object> DefaultValuesAcceleration =
			new Dictionary<string, object> {
				{"ActivateAccelerationX", false},
				{"ActivateAccelerationY", false},
				{"ActivateAccelerationZ", false},
				{"AccelerationX", 1.0f},
				{"AccelerationY", 1.0f},
				{"AccelerationZ", 1.0f},
				{"CoordinateSystem", BcCoordinateSystem.Global},
				{"AccelerationXUnit", null},
				{"AccelerationYUnit", null},
				{"AccelerationZUnit", null},
				{"UseActivationDeactivationTime", false},
				{"ActivationTime", 0.0},
				{"DeactivationTime", 1.0}
			};

		// MassAcceleration
		public static readonly Dictionary<string, object> DefaultValuesMassAcceleration =
			new Dictionary<string, object> {
				{"ActivateMassAccelerationX", false},
				{"ActivateMassAccelerationY", false},
				{"ActivateMassAccelerationZ", false},
				{"MassAccelerationX", 1.0f},
				{"MassAccelerationY", 1.0f},
				{"MassAccelerationZ", 1.0f},
				{"CoordinateSystem", BcCoordinateSystem.Global},
				{"UseActivationDeactivationTime", false},
				{"ActivationTime", 0.0},
				{"DeactivationTime", 1.0}
			};

		// Velocity
		public static readonly Dictionary<string, object> DefaultValuesVelocity =
			new Dictionary<string, object> {
				{"ActivateVelocityX", false},
				{"ActivateVelocityY", false},
				{"ActivateVelocityZ", false},
				{"VelocityX", 1.0f},
				{"VelocityY", 1.0f},
				{"VelocityZ", 1.0f},
				{"CoordinateSystem", BcCoordinateSystem.Global},
				{"VelocityXUnit", null},
				{"VelocityYUnit", null},
				{"VelocityZUnit", null},
				{"UseActivationDeactivationTime", false},
				{"ActivationTime", 0.0},
				{"DeactivationTime", 1.0}
			};

		// InitialAcceleration
		public static readonly Dictionary<string, object> DefaultValuesInitialAcceleration =
			new Dictionary<string, object> {
				{"ActivateInitialAccelerationX", false},
				{"ActivateInitialAccelerationY", false},
				{"ActivateInitialAccelerationZ", false},
				{"InitialAccelerationX", 1.0f},
				{"InitialAccelerationY", 1.0f},
				{"InitialAccelerationZ", 1.0f},
				{"InitialAccelerationXUnit", null},
				{"InitialAccelerationYUnit", null},
				{"InitialAccelerationZUnit", null},
				{"CoordinateSystem", BcCoordinateSystem.Global}
			};

		// InitialVelocity
		public static readonly Dictionary<string, object> DefaultValuesInitialVelocity =
			new Dictionary<string, object> {
				{"ActivateInitialVelocityX", false},
				{"ActivateInitialVelocityY", false},
				{"ActivateInitialVelocityZ", false},
				{"InitialVelocityX", 1.0f},
				{"InitialVelocityY", 1.0f},
				{"InitialVelocityZ", 1.0f},
				{"InitialVelocityXUnit", null},
				{"InitialVelocityYUnit", null},
				{"InitialVelocityZUnit", null},
				{"CoordinateSystem", BcCoordinateSystem.Global}
			};

		// DirichletTemperature
		public static readonly Dictionary<string, object> DefaultValuesDirichletTemperature =
			new Dictionary<string, object> {
				{"DirichletTemperature", 20.0f},
				{"DirichletTemperatureUnit", null}
			};

		// DirichletHumidity
		public static readonly Dictionary<string, object> DefaultValuesDirichletHumidity =
			new Dictionary<string, object> {
				{"DirichletHumidity", 3.45f}
			};

		// NeumannTemperature
		public static readonly Dictionary<string, object> DefaultValuesNeumannTemperature =
			new Dictionary<string, object> {
				{"TemperatureFlux", 50.0f},
				{"TemperatureFluxUnit", null}
			};

		// NeumannHumidity
		public static readonly Dictionary<string, object> DefaultValuesNeumannHumidity =
			new Dictionary<string, object> {
				{"HumidityFlux", 1e-8f},
				{"HumidityFluxUnit", null}
			};

		// MoistureTemperatureBoundary
		public static readonly Dictionary<string, object> DefaultValuesMoistureTemperatureBoundary =
			new Dictionary<string, object> {
				{"ActivateHeat", false},
				{"ActivateMoisture", false},
				{"ConvectionHeatTransferCoefficient", 4.2f},
				{"ConvectionHeatTransferCoefficientUnit", null},
				{"AmbienceTemperature", 20.0f},
				{"AmbienceTemperatureUnit", null},
				{"HeatEvaporation", 2407000.0f},
				{"HeatEvaporationUnit", null},
				{"ConvectionMoistureTransferCoefficient", 0.000016667f},
				{"ConvectionMoistureTransferCoefficientUnit", null},
				{"EvaporationMoistureTransferCoefficient", 0.0001f},
				{"EvaporationMoistureTransferCoefficientUnit", null},
				{"AirVelocity", 4.5f},
				{"AirVelocityUnit", null},
				{"AirPressure", 98500.0f},
				{"AirPressureUnit", null},
				{"FDiffFunction", false}
			};

		// FireBoundary
		public static readonly Dictionary<string, object> DefaultValuesFireBoundaryNominalHC =
			new Dictionary<string, object> {
				{"Convection", 23.0f},
				{"ConvectionUnit", null}
			};

		// FireBoundaryGeneric
		public static readonly Dictionary<string, object> DefaultValuesFireBoundaryGeneric =
			new Dictionary<string, object> {
				{"StartTime", 0.0},
				{"EndTime", 7200.0},
				{"SupportingSize", 0.0},
				{"UsePostFireCooling", false},
				{"C1", 1400.0},
				{"C2", 5.2},
				{"C3", 0.05},
				{"C4", 1000.0},
				{"C5", 0.04},
				{"T0", 20.0},
				{"PostFireCooling", 0.5f},
				{"PropertyData", 400.0}
			};

		// FireBoundaryModifiedHC
		public static readonly Dictionary<string, object> DefaultValuesFireBoundaryModifiedHC =
			new Dictionary<string, object> {
				{"StartTime", 0.0},
				{"EndTime", 7200.0},
				{"UsePostFireCooling", false},
				{"InitialTemperature", 20.0},
				{"HCurveConstant", -475.0},
				{"HCurveFactor", 132.0},
				{"QReference", 1200.0},
				{"DT1Abs", 130.0},
				{"DT1Rel", 1.0},
				{"AlphaG", 25.0},
				{"AlphaC", 0.05},
				{"EpsilonF", 0.7},
				{"EpsilonC", 0.7},
				{"OThresh", 500.0f},
				{"UThresh", 300.0f},
				{"TThresh", 10.0f},
				{"AlphaGT", 25.0},
				{"EpsilonFT", 0.7},
				{"PostFireCooling", 0.5f}
			};

		// FireBoundaryFireCurveETK
		public static readonly Dictionary<string, object> DefaultValuesFireBoundaryFireCurveETK =
			new Dictionary<string, object> {
				{"StartTime", 0.0},
				{"EndTime", 7200.0},
				{"UsePostFireCooling", false},
				{"InitialTemperature", 20.0},
				{"LambdaT", 1.5},
				{"KValue", 304.0},
				{"AlphaG", 80.0},
				{"AlphaC", 4.0},
				{"EpsilonF", 0.8},
				{"EpsilonC", 0.2},
				{"OThresh", 500.0f},
				{"UThresh", 300.0f},
				{"TThresh", 10.0f},
				{"ThresholdTemperature", 500.0},
				{"AlphaGT", 80.0},
				{"EpsilonFT", 0.7},
				{"PostFireCooling", 0.5f}
			};

		// InternalTemperatureSource
		public static readonly Dictionary<string, object> DefaultValuesInternalTemperatureSource =
			new Dictionary<string, object> {
				{"InternalTemperatureSource", 5000.0f},
				{"InternalTemperatureSourceUnit", null}
			};

		// Element types filters
		public static readonly List<int> ElTypeOnEntityStrictlyFilter = new List<int> {
			(int)ConditionType.Displacement,
			(int)ConditionType.Rotation,
			(int)ConditionType.LoadMoment,
			(int)ConditionType.Temperature,
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity,
			(int)ConditionType.InitialGapLoad,
			(int)ConditionType.InitialStrain,
			(int)ConditionType.PrestressingByStrain,
			(int)ConditionType.InitialStress,
			(int)ConditionType.Prestressing,
			(int)ConditionType.Chlorides,
			(int)ConditionType.Carbonation,
			(int)ConditionType.ASR,
			(int)ConditionType.DirichletTemperature,
			(int)ConditionType.DirichletHumidity,
			(int)ConditionType.NeumannTemperature,
			(int)ConditionType.NeumannHumidity,
			(int)ConditionType.InternalTemperatureSource,
			(int)ConditionType.LumpedMass,
			(int)ConditionType.Acceleration,
			(int)ConditionType.MassAcceleration,
			(int)ConditionType.Velocity,
			(int)ConditionType.InitialVelocity,
			(int)ConditionType.InitialAcceleration
		};

		/// <summary>
		/// These are condition types that may be placed on an entity through its element type. The
		/// strict list is the first 25 entries, and ElTypeOnHigherEntityFilter is the rest. Keep
		/// all three lists consistent when adding a type.
		/// </summary>
		public static readonly List<int> ElTypeOnEntityFilter = new List<int> {
			(int)ConditionType.Displacement,
			(int)ConditionType.Rotation,
			(int)ConditionType.LoadMoment,
			(int)ConditionType.Temperature,
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity,
			(int)ConditionType.InitialGapLoad,
			(int)ConditionType.InitialStrain,
			(int)ConditionType.PrestressingByStrain,
			(int)ConditionType.InitialStress,
			(int)ConditionType.Prestressing,
			(int)ConditionType.Chlorides,
			(int)ConditionType.Carbonation,
			(int)ConditionType.ASR,
			(int)ConditionType.DirichletTemperature,
			(int)ConditionType.DirichletHumidity,
			(int)ConditionType.NeumannTemperature,
			(int)ConditionType.NeumannHumidity,
			(int)ConditionType.InternalTemperatureSource,
			(int)ConditionType.LumpedMass,
			(int)ConditionType.Acceleration,
			(int)ConditionType.MassAcceleration,
			(int)ConditionType.Velocity,
			(int)ConditionType.InitialVelocity,
			(int)ConditionType.InitialAcceleration,
			(int)ConditionType.Constraint,
			(int)ConditionType.RotationConstraint,
			(int)ConditionType.Fixed1dBeamToSolid,
			(int)ConditionType.Fixed2dShellToSolid,
			(int)ConditionType.FixedContact,
			(int)ConditionType.LoadForce,
			(int)ConditionType.LoadForceUniversally,
			(int)ConditionType.Weight,
			(int)ConditionType.FixedContact,
			(int)ConditionType.ShellSolidContact,
			(int)ConditionType.ForcesForNATM,
			(int)ConditionType.MomentsForNATM
		};

		/// <summary>
		/// These are the entries of ElTypeOnEntityFilter that are not in the strict list.
		/// </summary>
		public static readonly List<int> ElTypeOnHigherEntityFilter = new List<int> {
			(int)ConditionType.Constraint,
			(int)ConditionType.RotationConstraint,
			(int)ConditionType.Fixed1dBeamToSolid,
			(int)ConditionType.Fixed2dShellToSolid,
			(int)ConditionType.FixedContact,
			(int)ConditionType.LoadForce,
			(int)ConditionType.LoadForceUniversally,
			(int)ConditionType.Weight,
			(int)ConditionType.FixedContact,
			(int)ConditionType.ShellSolidContact,
			(int)ConditionType.ForcesForNATM,
			(int)ConditionType.MomentsForNATM
		};

		// Conditions filters
		public static readonly List<int> ConditionTypeFilterPointStatic = new List<int> {
			(int)ConditionType.Constraint,
			(int)ConditionType.RotationConstraint,
			(int)ConditionType.Displacement,
			(int)ConditionType.Rotation,
			(int)ConditionType.LoadForce,
			(int)ConditionType.Temperature,
			(int)ConditionType.Humidity,
			(int)ConditionType.Chlorides,
			(int)ConditionType.Carbonation,
			(int)ConditionType.FixedContact,
			(int)ConditionType.LoadForceUniversally,
			(int)ConditionType.ASR,
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity,
			(int)ConditionType.InitialGapLoad,
			(int)ConditionType.InitialStrain,
			(int)ConditionType.PrestressingByStrain,
			(int)ConditionType.InitialStress,
			(int)ConditionType.Prestressing,
			(int)ConditionType.ForcesForNATM,
			(int)ConditionType.MomentsForNATM,
			(int)ConditionType.DirichletTemperature,
			(int)ConditionType.DirichletHumidity,
			(int)ConditionType.NeumannTemperature,
			(int)ConditionType.NeumannHumidity,
			(int)ConditionType.InternalTemperatureSource,
			(int)ConditionType.LoadForce
		};

		/// <summary>
		/// This is the static point list plus the six mass, acceleration and velocity types.
		/// </summary>
		public static readonly List<int> ConditionTypeFilterPointDynamic = new List<int> {
			(int)ConditionType.Constraint,
			(int)ConditionType.RotationConstraint,
			(int)ConditionType.Displacement,
			(int)ConditionType.Rotation,
			(int)ConditionType.LoadForce,
			(int)ConditionType.Temperature,
			(int)ConditionType.Humidity,
			(int)ConditionType.Chlorides,
			(int)ConditionType.Carbonation,
			(int)ConditionType.FixedContact,
			(int)ConditionType.LoadForceUniversally,
			(int)ConditionType.ASR,
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity,
			(int)ConditionType.InitialGapLoad,
			(int)ConditionType.InitialStrain,
			(int)ConditionType.PrestressingByStrain,
			(int)ConditionType.InitialStress,
			(int)ConditionType.Prestressing,
			(int)ConditionType.ForcesForNATM,
			(int)ConditionType.MomentsForNATM,
			(int)ConditionType.DirichletTemperature,
			(int)ConditionType.DirichletHumidity,
			(int)ConditionType.NeumannTemperature,
			(int)ConditionType.NeumannHumidity,
			(int)ConditionType.InternalTemperatureSource,
			(int)ConditionType.LoadForce,
			(int)ConditionType.LumpedMass,
			(int)ConditionType.Acceleration,
			(int)ConditionType.MassAcceleration,
			(int)ConditionType.Velocity,
			(int)ConditionType.InitialVelocity,
			(int)ConditionType.InitialAcceleration
		};

		/// <summary>
		/// The creep lists drop Chlorides, Carbonation, the prestressing types and InitialGapLoad
		/// from the static set.
		/// </summary>
		public static readonly List<int> ConditionTypeFilterPointCreep = new List<int> {
			(int)ConditionType.Constraint,
			(int)ConditionType.RotationConstraint,
			(int)ConditionType.Displacement,
			(int)ConditionType.Rotation,
			(int)ConditionType.LoadForce,
			(int)ConditionType.Temperature,
			(int)ConditionType.Humidity,
			(int)ConditionType.FixedContact,
			(int)ConditionType.LoadForceUniversally,
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity,
			(int)ConditionType.InitialStrain,
			(int)ConditionType.InitialStress,
			(int)ConditionType.ForcesForNATM,
			(int)ConditionType.MomentsForNATM,
			(int)ConditionType.DirichletTemperature,
			(int)ConditionType.DirichletHumidity,
			(int)ConditionType.NeumannTemperature,
			(int)ConditionType.NeumannHumidity,
			(int)ConditionType.InternalTemperatureSource,
			(int)ConditionType.LoadForce
		};

		/// <summary>
		/// ConditionTypeFilter uses this list for a Point subject when
		/// PreProject.Instance.AnalysisType is Transport. It is the only transport list that holds
		/// Constraint and FixedContact, and the only one without Weight; the curve, surface and
		/// solid transport lists share ten identical entries. In 2D or axisymmetric space
		/// ConditionTypesFilter_2d_Axisymmetric removes FixedContact, so a transport point there
		/// offers ten types when no load case is given.
		/// </summary>
		public static readonly List<int> ConditionTypeFilterPointTransport = new List<int> {
			(int)ConditionType.Constraint,
			(int)ConditionType.Temperature,
			(int)ConditionType.Humidity,
			(int)ConditionType.Chlorides,
			(int)ConditionType.Carbonation,
			(int)ConditionType.FixedContact,
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity,
			(int)ConditionType.DirichletTemperature,
			(int)ConditionType.DirichletHumidity,
			(int)ConditionType.InternalTemperatureSource
		};

		/// <summary>
		/// InternalTemperatureSource appears twice. Intersect and Except return distinct elements,
		/// so the duplicate disappears from load-case results. With no load case and no 2D removal,
		/// though, it is passed through as it stands.
		/// </summary>
		public static readonly List<int> ConditionTypeFilterCurveStatic = new List<int> {
			(int)ConditionType.Constraint,
			(int)ConditionType.Displacement,
			(int)ConditionType.Rotation,
			(int)ConditionType.LoadForce,
			(int)ConditionType.LoadMoment,
			(int)ConditionType.Temperature,
			(int)ConditionType.Humidity,
			(int)ConditionType.Chlorides,
			(int)ConditionType.Carbonation,
			(int)ConditionType.FixedContact,
			(int)ConditionType.Weight,
			(int)ConditionType.ASR,
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity,
			(int)ConditionType.InitialGapLoad,
			(int)ConditionType.InitialStrain,
			(int)ConditionType.PrestressingByStrain,
			(int)ConditionType.InitialStress,
			(int)ConditionType.Prestressing,
			(int)ConditionType.ForcesForNATM,
			(int)ConditionType.MomentsForNATM,
			(int)ConditionType.DirichletTemperature,
			(int)ConditionType.DirichletHumidity,
			(int)ConditionType.NeumannTemperature,
			(int)ConditionType.NeumannHumidity,
			(int)ConditionType.MoistureTemperatureBoundary,
			(int)ConditionType.InternalTemperatureSource,
			(int)ConditionType.InternalTemperatureSource,
			(int)ConditionType.LoadForce
		};

		/// <summary>
		/// The dynamic curve list is the static list plus the six mass, acceleration and velocity
		/// types.
		/// </summary>
		public static readonly List<int> ConditionTypeFilterCurveDynamic = new List<int> {
			(int)ConditionType.Constraint,
			(int)ConditionType.Displacement,
			(int)ConditionType.Rotation,
			(int)ConditionType.LoadForce,
			(int)ConditionType.LoadMoment,
			(int)ConditionType.Temperature,
			(int)ConditionType.Humidity,
			(int)ConditionType.Chlorides,
			(int)ConditionType.Carbonation,
			(int)ConditionType.FixedContact,
			(int)ConditionType.Weight,
			(int)ConditionType.ASR,
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity,
			(int)ConditionType.InitialGapLoad,
			(int)ConditionType.InitialStrain,
			(int)ConditionType.PrestressingByStrain,
			(int)ConditionType.InitialStress,
			(int)ConditionType.Prestressing,
			(int)ConditionType.ForcesForNATM,
			(int)ConditionType.MomentsForNATM,
			(int)ConditionType.DirichletTemperature,
			(int)ConditionType.DirichletHumidity,
			(int)ConditionType.NeumannTemperature,
			(int)ConditionType.NeumannHumidity,
			(int)ConditionType.MoistureTemperatureBoundary,
			(int)ConditionType.InternalTemperatureSource,
			(int)ConditionType.LoadForce,
			(int)ConditionType.LumpedMass,
			(int)ConditionType.Acceleration,
			(int)ConditionType.MassAcceleration,
			(int)ConditionType.Velocity,
			(int)ConditionType.InitialVelocity,
			(int)ConditionType.InitialAcceleration
		};

		/// <summary>
		/// Compared with the static curve list, this drops Chlorides, Carbonation, ASR,
		/// InitialGapLoad and the prestressing types.
		/// </summary>
		public static readonly List<int> ConditionTypeFilterCurveCreep = new List<int> {
			(int)ConditionType.Constraint,
			(int)ConditionType.Displacement,
			(int)ConditionType.Rotation,
			(int)ConditionType.LoadForce,
			(int)ConditionType.LoadMoment,
			(int)ConditionType.Temperature,
			(int)ConditionType.Humidity,
			(int)ConditionType.Weight,
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity,
			(int)ConditionType.InitialStrain,
			(int)ConditionType.InitialStress,
			(int)ConditionType.ForcesForNATM,
			(int)ConditionType.MomentsForNATM,
			(int)ConditionType.DirichletTemperature,
			(int)ConditionType.DirichletHumidity,
			(int)ConditionType.NeumannTemperature,
			(int)ConditionType.NeumannHumidity,
			(int)ConditionType.MoistureTemperatureBoundary,
			(int)ConditionType.InternalTemperatureSource,
			(int)ConditionType.LoadForce
		};

		/// <summary>
		/// The curve, surface and solid transport lists hold the same ten types in the same order.
		/// With a load case, the intersection decides what is left. LoadType.Fire, for example,
		/// leaves InitialTemperature, InitialHumidity and InternalTemperatureSource in that order,
		/// because Intersect keeps the order of this list rather than that of the load type list.
		/// </summary>
		public static readonly List<int> ConditionTypeFilterCurveTransport = new List<int> {
			(int)ConditionType.Temperature,
			(int)ConditionType.Humidity,
			(int)ConditionType.Chlorides,
			(int)ConditionType.Carbonation,
			(int)ConditionType.Weight,
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity,
			(int)ConditionType.DirichletTemperature,
			(int)ConditionType.DirichletHumidity,
			(int)ConditionType.InternalTemperatureSource
		};

		/// <summary>
		/// This is the list for a Surface subject in a Static analysis. FixedContact is listed
		/// twice, and the Except and Intersect calls in ConditionTypeFilter yield it once. Worked
		/// case, a 2D static surface with no load case: removing FixedContact, ShellSolidContact,
		/// the beam-to-solid and shell-to-solid types and LoadMoment, and then Weight, leaves 24
		/// distinct types from Constraint through LoadForce. In 3D with no load case no Except runs
		/// for surfaces, so both FixedContact entries reach the caller.
		/// </summary>
		public static readonly List<int> ConditionTypeFilterSurfaceStatic = new List<int> {
			(int)ConditionType.Constraint,
			(int)ConditionType.Fixed1dBeamToSolid,
			(int)ConditionType.Fixed2dShellToSolid,
			(int)ConditionType.FixedContact,
			(int)ConditionType.ShellSolidContact,
			(int)ConditionType.Displacement,
			(int)ConditionType.Rotation,
			(int)ConditionType.Temperature,
			(int)ConditionType.Humidity,
			(int)ConditionType.Chlorides,
			(int)ConditionType.Carbonation,
			(int)ConditionType.FixedContact,
			(int)ConditionType.Weight,
			(int)ConditionType.ASR,
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity,
			(int)ConditionType.InitialGapLoad,
			(int)ConditionType.InitialStrain,
			(int)ConditionType.PrestressingByStrain,
			(int)ConditionType.InitialStress,
			(int)ConditionType.Prestressing,
			(int)ConditionType.ForcesForNATM,
			(int)ConditionType.MomentsForNATM,
			(int)ConditionType.DirichletTemperature,
			(int)ConditionType.DirichletHumidity,
			(int)ConditionType.NeumannTemperature,
			(int)ConditionType.NeumannHumidity,
			(int)ConditionType.MoistureTemperatureBoundary,
			(int)ConditionType.InternalTemperatureSource,
			(int)ConditionType.LoadForce
		};

		/// <summary>
		/// Unlike the static surface list, this one also includes LoadForce and LoadMoment.
		/// </summary>
		public static readonly List<int> ConditionTypeFilterSurfaceDynamic = new List<int> {
			(int)ConditionType.Constraint,
			(int)ConditionType.Fixed1dBeamToSolid,
			(int)ConditionType.Fixed2dShellToSolid,
			(int)ConditionType.FixedContact,
			(int)ConditionType.ShellSolidContact,
			(int)ConditionType.Displacement,
			(int)ConditionType.Rotation,
			(int)ConditionType.LoadForce,
			(int)ConditionType.LoadMoment,
			(int)ConditionType.Temperature,
			(int)ConditionType.Humidity,
			(int)ConditionType.Chlorides,
			(int)ConditionType.Carbonation,
			(int)ConditionType.FixedContact,
			(int)ConditionType.Weight,
			(int)ConditionType.ASR,
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity,
			(int)ConditionType.InitialGapLoad,
			(int)ConditionType.InitialStrain,
			(int)ConditionType.PrestressingByStrain,
			(int)ConditionType.InitialStress,
			(int)ConditionType.Prestressing,
			(int)ConditionType.ForcesForNATM,
			(int)ConditionType.MomentsForNATM,
			(int)ConditionType.DirichletTemperature,
			(int)ConditionType.DirichletHumidity,
			(int)ConditionType.NeumannTemperature,
			(int)ConditionType.NeumannHumidity,
			(int)ConditionType.MoistureTemperatureBoundary,
			(int)ConditionType.InternalTemperatureSource,
			(int)ConditionType.LoadForce,
			(int)ConditionType.LumpedMass,
			(int)ConditionType.Acceleration,
			(int)ConditionType.MassAcceleration,
			(int)ConditionType.Velocity,
			(int)ConditionType.InitialVelocity,
			(int)ConditionType.InitialAcceleration
		};

		/// <summary>
		/// The creep surface list keeps ASR and drops Chlorides, Carbonation, NormalStiffness,
		/// Weight, InitialGapLoad and the prestressing types.
		/// </summary>
		public static readonly List<int> ConditionTypeFilterSurfaceCreep = new List<int> {
			(int)ConditionType.Constraint,
			(int)ConditionType.Fixed1dBeamToSolid,
			(int)ConditionType.Fixed2dShellToSolid,
			(int)ConditionType.FixedContact,
			(int)ConditionType.ShellSolidContact,
			(int)ConditionType.Displacement,
			(int)ConditionType.Rotation,
			(int)ConditionType.LoadForce,
			(int)ConditionType.LoadMoment,
			(int)ConditionType.Temperature,
			(int)ConditionType.Humidity,
			(int)ConditionType.ASR,
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity,
			(int)ConditionType.InitialStrain,
			(int)ConditionType.InitialStress,
			(int)ConditionType.ForcesForNATM,
			(int)ConditionType.MomentsForNATM,
			(int)ConditionType.DirichletTemperature,
			(int)ConditionType.DirichletHumidity,
			(int)ConditionType.NeumannTemperature,
			(int)ConditionType.NeumannHumidity,
			(int)ConditionType.MoistureTemperatureBoundary,
			(int)ConditionType.InternalTemperatureSource,
			(int)ConditionType.LoadForce
		};

		/// <summary>
		/// This holds the same ten entries as the curve transport list. For a surface in 2D or
		/// axisymmetric space, ConditionTypesSurfaceFilter_2d_Axisymmetric removes Weight and
		/// leaves nine. The general 2D filter removes nothing here, because none of its types
		/// appear in this list.
		/// </summary>
		public static readonly List<int> ConditionTypeFilterSurfaceTransport = new List<int> {
			(int)ConditionType.Temperature,
			(int)ConditionType.Humidity,
			(int)ConditionType.Chlorides,
			(int)ConditionType.Carbonation,
			(int)ConditionType.Weight,
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity,
			(int)ConditionType.DirichletTemperature,
			(int)ConditionType.DirichletHumidity,
			(int)ConditionType.InternalTemperatureSource
		};

		/// <summary>
		/// The static solid list has no LoadForce or LoadMoment. The dynamic and creep solid lists
		/// include both.
		/// </summary>
		public static readonly List<int> ConditionTypeFilterSolidStatic = new List<int> {
			(int)ConditionType.Constraint,
			(int)ConditionType.Displacement,
			(int)ConditionType.Rotation,
			(int)ConditionType.Temperature,
			(int)ConditionType.Humidity,
			(int)ConditionType.Chlorides,
			(int)ConditionType.Carbonation,
			(int)ConditionType.FixedContact,
			(int)ConditionType.Weight,
			(int)ConditionType.ASR,
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity,
			(int)ConditionType.InitialGapLoad,
			(int)ConditionType.InitialStrain,
			(int)ConditionType.PrestressingByStrain,
			(int)ConditionType.InitialStress,
			(int)ConditionType.Prestressing,
			(int)ConditionType.ForcesForNATM,
			(int)ConditionType.MomentsForNATM,
			(int)ConditionType.DirichletTemperature,
			(int)ConditionType.DirichletHumidity,
			(int)ConditionType.NeumannTemperature,
			(int)ConditionType.NeumannHumidity,
			(int)ConditionType.MoistureTemperatureBoundary,
			(int)ConditionType.InternalTemperatureSource
		};

		/// <summary>
		/// The dynamic solid list is the static solid list with LoadForce and LoadMoment inserted
		/// after Rotation, followed by the six mass, acceleration and velocity types, 33 entries in
		/// all. In 3D ConditionTypeFilter trims only curves, so a dynamic solid keeps LoadMoment,
		/// which a 3D dynamic curve loses.
		/// </summary>
		public static readonly List<int> ConditionTypeFilterSolidDynamic = new List<int> {
			(int)ConditionType.Constraint,
			(int)ConditionType.Displacement,
			(int)ConditionType.Rotation,
			(int)ConditionType.LoadForce,
			(int)ConditionType.LoadMoment,
			(int)ConditionType.Temperature,
			(int)ConditionType.Humidity,
			(int)ConditionType.Chlorides,
			(int)ConditionType.Carbonation,
			(int)ConditionType.FixedContact,
			(int)ConditionType.Weight,
			(int)ConditionType.ASR,
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity,
			(int)ConditionType.InitialGapLoad,
			(int)ConditionType.InitialStrain,
			(int)ConditionType.PrestressingByStrain,
			(int)ConditionType.InitialStress,
			(int)ConditionType.Prestressing,
			(int)ConditionType.ForcesForNATM,
			(int)ConditionType.MomentsForNATM,
			(int)ConditionType.DirichletTemperature,
			(int)ConditionType.DirichletHumidity,
			(int)ConditionType.NeumannTemperature,
			(int)ConditionType.NeumannHumidity,
			(int)ConditionType.MoistureTemperatureBoundary,
			(int)ConditionType.InternalTemperatureSource,
			(int)ConditionType.LumpedMass,
			(int)ConditionType.Acceleration,
			(int)ConditionType.MassAcceleration,
			(int)ConditionType.Velocity,
			(int)ConditionType.InitialVelocity,
			(int)ConditionType.InitialAcceleration
		};

		/// <summary>
		/// The creep solid list has 22 entries. It is the dynamic solid list without Chlorides,
		/// Carbonation, InitialGapLoad, PrestressingByStrain, Prestressing and the six dynamic
		/// types. ASR stays, as in the creep surface list, while the creep point and curve lists
		/// omit it. A LoadType.ASR case on a creep solid therefore yields ASR, InitialTemperature
		/// and InitialHumidity, but on a creep curve only the last two.
		/// </summary>
		public static readonly List<int> ConditionTypeFilterSolidCreep = new List<int> {
			(int)ConditionType.Constraint,
			(int)ConditionType.Displacement,
			(int)ConditionType.Rotation,
			(int)ConditionType.LoadForce,
			(int)ConditionType.LoadMoment,
			(int)ConditionType.Temperature,
			(int)ConditionType.Humidity,
			(int)ConditionType.FixedContact,
			(int)ConditionType.Weight,
			(int)ConditionType.ASR,
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity,
			(int)ConditionType.InitialStrain,
			(int)ConditionType.InitialStress,
			(int)ConditionType.ForcesForNATM,
			(int)ConditionType.MomentsForNATM,
			(int)ConditionType.DirichletTemperature,
			(int)ConditionType.DirichletHumidity,
			(int)ConditionType.NeumannTemperature,
			(int)ConditionType.NeumannHumidity,
			(int)ConditionType.MoistureTemperatureBoundary,
			(int)ConditionType.InternalTemperatureSource
		};

		/// <summary>
		/// This holds the same ten types as the other transport lists. ConditionTypeFilter does not
		/// check the subject against the space. The general 2D filter shares no entry with this
		/// list, and the Weight removal applies only to Surface, so in 2D or axisymmetric space
		/// this list would pass through whole.
		/// </summary>
		public static readonly List<int> ConditionTypeFilterSolidTransport = new List<int> {
			(int)ConditionType.Temperature,
			(int)ConditionType.Humidity,
			(int)ConditionType.Chlorides,
			(int)ConditionType.Carbonation,
			(int)ConditionType.Weight,
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity,
			(int)ConditionType.DirichletTemperature,
			(int)ConditionType.DirichletHumidity,
			(int)ConditionType.InternalTemperatureSource
		};

		/// <summary>
		/// These are the condition types offered for GmREType subjects in the Static, Dynamic and
		/// Creep analyses. TransportOnly has no REType list.
		/// </summary>
		public static readonly List<int> ConditionTypeFilterReinforcementCDS = new List<int> {
			(int)ConditionType.Displacement,
			(int)ConditionType.Rotation,
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity
		};

		// Load Type Condition Types Filters
		public static readonly List<int> ConditionTypeFilterBodyForce = new List<int> {
			(int)ConditionType.Displacement,
			(int)ConditionType.Rotation,
			(int)ConditionType.Weight,
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity,
			(int)ConditionType.InternalTemperatureSource
		};

		/// <summary>
		/// This is the list for the LumpedMass load type. No Static or Creep subject list contains
		/// LumpedMass, so in those analyses this load type leaves only InitialTemperature and
		/// InitialHumidity. For a dynamic point the result is InitialTemperature, InitialHumidity,
		/// LumpedMass, in the order of ConditionTypeFilterPointDynamic rather than the order given
		/// here.
		/// </summary>
		public static readonly List<int> ConditionTypeFilterLumpedMass = new List<int> {
			(int)ConditionType.LumpedMass,
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity
		};

		/// <summary>
		/// This is the list for the Supports load type. Only the static, dynamic and creep point
		/// lists contain RotationConstraint, so curves, surfaces and solids get at most Constraint
		/// plus the two initial types. The transport curve, surface and solid lists have no
		/// Constraint, which leaves just InitialTemperature and InitialHumidity there. The
		/// transport point list keeps Constraint. The Reinforcement list yields only the initial
		/// pair.
		/// </summary>
		public static readonly List<int> ConditionTypeFilterSupports = new List<int> {
			(int)ConditionType.Constraint,
			(int)ConditionType.RotationConstraint,
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity
		};

		/// <summary>
		/// The incremental and total force lists are identical, so ApplicationMethod changes
		/// nothing for Forces.
		/// </summary>
		public static readonly List<int> ConditionTypeFilterForcesIncremental = new List<int> {
			(int)ConditionType.LoadForce,
			(int)ConditionType.LoadMoment,
			(int)ConditionType.LoadForceUniversally,
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity,
			(int)ConditionType.InitialGapLoad
		};

		/// <summary>
		/// This is the total forces list. For a 3D static curve the intersection is LoadForce,
		/// InitialTemperature, InitialHumidity and InitialGapLoad. LoadMoment was already removed
		/// for 3D curves, LoadForceUniversally is not in the curve list, and the second LoadForce
		/// entry collapses because Intersect yields distinct values. A static point gives
		/// LoadForce, LoadForceUniversally and the three initial types.
		/// </summary>
		public static readonly List<int> ConditionTypeFilterForcesTotal = new List<int> {
			(int)ConditionType.LoadForce,
			(int)ConditionType.LoadMoment,
			(int)ConditionType.LoadForceUniversally,
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity,
			(int)ConditionType.InitialGapLoad
		};

		/// <summary>
		/// The prescribed deformation list holds the same four types as
		/// ConditionTypeFilterReinforcementCDS. A Reinforcement subject in a Static, Dynamic or
		/// Creep analysis therefore keeps all four under this load type. The transport lists hold
		/// neither Displacement nor Rotation, so transport subjects keep only InitialTemperature
		/// and InitialHumidity.
		/// </summary>
		public static readonly List<int> ConditionTypeFilterPrescribedDeformation = new List<int> {
			(int)ConditionType.Displacement,
			(int)ConditionType.Rotation,
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity
		};

		/// <summary>
		/// The incremental and total temperature lists are identical as well.
		/// </summary>
		public static readonly List<int> ConditionTypeFilterTemperatureIncremental = new List<int> {
			(int)ConditionType.Temperature,
			(int)ConditionType.Humidity,
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity,
			(int)ConditionType.Chlorides,
			(int)ConditionType.Carbonation,
			(int)ConditionType.ASR,
			(int)ConditionType.Prestressing,
			(int)ConditionType.MoistureTemperatureBoundary
		};

		/// <summary>
		/// This is the total temperature list. A creep solid intersected with it gives Temperature,
		/// Humidity, ASR, InitialTemperature, InitialHumidity and MoistureTemperatureBoundary.
		/// Chlorides, Carbonation and Prestressing drop out because the creep solid list lacks
		/// them. No point list contains MoistureTemperatureBoundary, so points never keep it.
		/// </summary>
		public static readonly List<int> ConditionTypeFilterTemperatureTotal = new List<int> {
			(int)ConditionType.Temperature,
			(int)ConditionType.Humidity,
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity,
			(int)ConditionType.Chlorides,
			(int)ConditionType.Carbonation,
			(int)ConditionType.ASR,
			(int)ConditionType.Prestressing,
			(int)ConditionType.MoistureTemperatureBoundary
		};

		/// <summary>
		/// This is the shrinkage list. Every subject list that ConditionTypeFilter can select
		/// contains InitialTemperature and InitialHumidity, and neither 2D filter removes them.
		/// This load type therefore yields exactly these two for any subject that has a list. The
		/// exception is a Reinforcement subject in Transport, which has no list and so ends up
		/// empty.
		/// </summary>
		public static readonly List<int> ConditionTypeFilterShrinkage = new List<int> {
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity
		};

		/// <summary>
		/// This is the list for the Prestressing load type. The creep lists, the transport lists
		/// and the Reinforcement list do not contain Prestressing, so in those cases the result is
		/// InitialTemperature and InitialHumidity alone.
		/// </summary>
		public static readonly List<int> ConditionTypeFilterPrestressing = new List<int> {
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity,
			(int)ConditionType.Prestressing
		};

		/// <summary>
		/// This is the list for the Humidity load type. Humidity appears in every point, curve,
		/// surface and solid list for all four analyses, so those subjects keep all three types.
		/// The Reinforcement list does not contain Humidity, so a Reinforcement subject gets only
		/// the initial pair.
		/// </summary>
		public static readonly List<int> ConditionTypeFilterHumidity = new List<int> {
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity,
			(int)ConditionType.Humidity
		};

		/// <summary>
		/// This is the list for the ASR load type. ASR is absent from the creep point and curve
		/// lists, from every transport list and from the Reinforcement list. Only static and
		/// dynamic point, curve, surface and solid subjects, and creep surfaces and solids, can
		/// keep it.
		/// </summary>
		public static readonly List<int> ConditionTypeFilterASR = new List<int> {
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity,
			(int)ConditionType.ASR
		};

		/// <summary>
		/// This is the list for the Corrosion load type. Chlorides and Carbonation appear in the
		/// static, dynamic and transport subject lists but in none of the creep lists. A creep load
		/// case of this type therefore offers only InitialTemperature and InitialHumidity.
		/// </summary>
		public static readonly List<int> ConditionTypeFilterCorrosion = new List<int> {
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity,
			(int)ConditionType.Chlorides,
			(int)ConditionType.Carbonation
		};

		/// <summary>
		/// This is the list for the Fire load type. InternalTemperatureSource is in every point,
		/// curve, surface and solid list, so those subjects always get all three types. A
		/// Reinforcement subject gets only the initial pair.
		/// </summary>
		public static readonly List<int> ConditionTypeFilterFire = new List<int> {
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity,
			(int)ConditionType.InternalTemperatureSource
		};

		/// <summary>
		/// This is the list for the TemperatureBoundary load type. No transport list contains the
		/// Neumann types or MoistureTemperatureBoundary, so transport subjects keep only the
		/// initial pair. No point list contains MoistureTemperatureBoundary, so a static point
		/// keeps InitialTemperature, InitialHumidity, NeumannTemperature and NeumannHumidity.
		/// </summary>
		public static readonly List<int> ConditionTypeFilterTemperatureBoundary = new List<int> {
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity,
			(int)ConditionType.NeumannTemperature,
			(int)ConditionType.NeumannHumidity,
			(int)ConditionType.MoistureTemperatureBoundary
		};

		/// <summary>
		/// The snow list is the temperature boundary list without MoistureTemperatureBoundary. It
		/// has the same four entries as ConditionTypeFilterWind, so Snow and Wind load cases always
		/// offer the same types for the same subject.
		/// </summary>
		public static readonly List<int> ConditionTypeFilterSnow = new List<int> {
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity,
			(int)ConditionType.NeumannTemperature,
			(int)ConditionType.NeumannHumidity
		};

		/// <summary>
		/// This is the wind list; it matches the snow list. A transport subject gets only
		/// InitialTemperature and InitialHumidity from it, since the transport lists have no
		/// Neumann types.
		/// </summary>
		public static readonly List<int> ConditionTypeFilterWind = new List<int> {
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity,
			(int)ConditionType.NeumannTemperature,
			(int)ConditionType.NeumannHumidity
		};

		/// <summary>
		/// This is the list for the InitialCondition load type. A creep point keeps
		/// InitialTemperature, InitialHumidity, InitialStrain and InitialStress, because
		/// InitialGapLoad and both prestressing types are absent from the creep lists. A transport
		/// subject keeps only the first two.
		/// </summary>
		public static readonly List<int> ConditionTypeFilterInitialCondition = new List<int> {
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity,
			(int)ConditionType.InitialGapLoad,
			(int)ConditionType.InitialStrain,
			(int)ConditionType.PrestressingByStrain,
			(int)ConditionType.InitialStress,
			(int)ConditionType.Prestressing
		};

		/// <summary>
		/// This is the list for the NATMSupport load type. Neither NATM type is in a transport list
		/// or in the Reinforcement list. In a Transport analysis this load type therefore leaves
		/// every subject empty, and IsSubjectEnabled returns false for all of them.
		/// </summary>
		public static readonly List<int> ConditionTypeFilterNATM = new List<int> {
			(int)ConditionType.ForcesForNATM,
			(int)ConditionType.MomentsForNATM
		};

		/// <summary>
		/// This list is applied with Except rather than Intersect. For a dynamic point the seven
		/// types are removed. What remains equals the static point list without
		/// LoadForceUniversally, with its repeated LoadForce entry collapsed to one. A static point
		/// has none of the six dynamic types, so only LoadForceUniversally is removed there.
		/// </summary>
		public static readonly List<int> ConditionTypeFilterGeneralIncremental = new List<int> {
			(int)ConditionType.LoadForceUniversally,
			(int)ConditionType.LumpedMass,
			(int)ConditionType.Acceleration,
			(int)ConditionType.MassAcceleration,
			(int)ConditionType.Velocity,
			(int)ConditionType.InitialVelocity,
			(int)ConditionType.InitialAcceleration
		};

		/// <summary>
		/// These are the types kept for a GeneralIncremental load case applied in total mode.
		/// </summary>
		public static readonly List<int> TotalConditions = new List<int> {
			(int)ConditionType.LoadForceUniversally,
			(int)ConditionType.LumpedMass,
			(int)ConditionType.Acceleration,
			(int)ConditionType.MassAcceleration,
			(int)ConditionType.Velocity,
			(int)ConditionType.InitialVelocity,
			(int)ConditionType.InitialAcceleration,
			(int)ConditionType.InitialTemperature,
			(int)ConditionType.InitialHumidity,
			(int)ConditionType.InitialGapLoad,
			(int)ConditionType.InitialStrain,
			(int)ConditionType.PrestressingByStrain,
			(int)ConditionType.InitialStress,
			(int)ConditionType.Prestressing,
			(int)ConditionType.ForcesForNATM,
			(int)ConditionType.MomentsForNATM
		};

		/// <summary>
		/// The coordinate system lists store BcCoordinateSystem values cast to int, in the same
		/// form as the condition type lists. This one offers Global alone.
		/// </summary>
		public static readonly List<int> CoordinateSystemFilterGlobalOnly = new List<int> {
			(int)BcCoordinateSystem.Global
		};

		/// <summary>
		/// This holds the 2D curve systems, Global and GlobalLinear. Under GlobalLinear the load
		/// force rules test the F1 to F3 coefficients together with the force value. Under Global
		/// they test the force value alone.
		/// </summary>
		public static readonly List<int> CoordinateSystemFilterCurve2D = new List<int> {
			(int)BcCoordinateSystem.Global,
			(int)BcCoordinateSystem.GlobalLinear
		};

		/// <summary>
		/// In the 3D surface list, Global and GlobalConstant fall in the value-only branch of
		/// validateLoadForceX and its Y and Z counterparts. LocalLinear falls in the branch that
		/// also reads the coefficients, and it is also one of the two systems in which the
		/// coefficient rules can fail.
		/// </summary>
		public static readonly List<int> CoordinateSystemFilterSurface3D = new List<int> {
			(int)BcCoordinateSystem.Global,
			(int)BcCoordinateSystem.GlobalConstant,
			(int)BcCoordinateSystem.LocalLinear
		};

		// Supports offer the systems their writers handle: a system referenced in 1D is a line,
		// in 2D a plane.
		public static readonly List<int> CoordinateSystemFilterConstraint3D = new List<int> {
			(int)BcCoordinateSystem.Global,
			(int)BcCoordinateSystem.InclinedLine,
			(int)BcCoordinateSystem.InclinedPlane
		};

		/// <summary>
		/// This holds the same three systems in the same order as
		/// CoordinateSystemFilterConstraint3D. The Constraint and RotationConstraint defaults start
		/// at Global, the first entry in both lists.
		/// </summary>
		public static readonly List<int> CoordinateSystemFilterConstraint2D = new List<int> {
			(int)BcCoordinateSystem.Global,
			(int)BcCoordinateSystem.InclinedLine,
			(int)BcCoordinateSystem.InclinedPlane
		};

		/// <summary>
		/// Take every X coefficient and ForceX as zero with X active. Under GlobalLinear or
		/// LocalLinear both the ForceX and ActivateForceX rules of RulesLoadForce fail. Under
		/// Global or Local only the ForceX rule fails, because the coefficient rule passes outside
		/// the two linear systems.
		/// </summary>
		public static readonly List<int> CoordinateSystemFilterLoadForce = new List<int> {
			(int)BcCoordinateSystem.Global,
			(int)BcCoordinateSystem.Local,
			(int)BcCoordinateSystem.GlobalLinear,
			(int)BcCoordinateSystem.LocalLinear
		};

		// Filtr for available types
		public static readonly List<int> ConditionTypesCurveFilter_3d = new List<int> {
			(int)ConditionType.LoadMoment
		};

		/// <summary>
		/// These types are removed from every subject list whenever the space is not 3D.
		/// </summary>
		public static readonly List<int> ConditionTypesFilter_2d_Axisymmetric =
			new List<int> {
				(int)ConditionType.FixedContact,
				(int)ConditionType.ShellSolidContact,
				(int)ConditionType.Fixed1dBeamToSolid,
				(int)ConditionType.Fixed2dShellToSolid,
				(int)ConditionType.FixedContact,
				(int)ConditionType.LoadMoment
			};

		/// <summary>
		/// ConditionTypeFilter applies this list only when the subject is Surface and the space is
		/// not Atena3D, after ConditionTypesFilter_2d_Axisymmetric. It removes Weight, which curves
		/// in 2D keep.
		/// </summary>
		public static readonly List<int> ConditionTypesSurfaceFilter_2d_Axisymmetric =
			new List<int> {
				(int)ConditionType.Weight
			};

		/// <summary>
		/// The 2D and axisymmetric subjects omit GmSolids.
		/// </summary>
		public static readonly ConditionSubject[] ConditionSubjects_2d_Axisymmetric = {
			ConditionSubject.Point,
			ConditionSubject.Curve,
			ConditionSubject.Surface,
			ConditionSubject.Reinforcement
		};

		/// <summary>
		/// GetAvailableConditionSubjects returns this array for Atena3D; it adds Solid to the 2D
		/// set. The array instance itself is handed out, so writing into a returned array changes
		/// it for every later caller.
		/// </summary>
		public static readonly ConditionSubject[] ConditionSubjects_3d = {
			ConditionSubject.Point,
			ConditionSubject.Curve,
			ConditionSubject.Surface,
			ConditionSubject.Solid,
			ConditionSubject.Reinforcement
		};

		/// <summary>
		/// GetAvailableConditionTypes returns this array for Static. The values are EntityDataTypes
		/// and do not depend on subject or space, unlike the int lists that ConditionTypeFilter
		/// uses. The 36 entries include AmLoadForce four times and AmFixedContact twice, so the
		/// entry count is not the count of distinct types.
		/// </summary>
		public static readonly EntityDataTypes[] ConditionTypes_Static = {
			EntityDataTypes.AmRotation,
			EntityDataTypes.AmTemperature,
			EntityDataTypes.AmHumidity,
			EntityDataTypes.AmChlorides,
			EntityDataTypes.AmCarbonation,
			EntityDataTypes.AmLoadForce,
			EntityDataTypes.AmWeight,
			EntityDataTypes.AmFixedContact,
			EntityDataTypes.AmConstraint,
			EntityDataTypes.AmLoadForceUniversally,
			EntityDataTypes.AmASR,
			EntityDataTypes.AmRotationConstraint,
			EntityDataTypes.AmDisplacement,
			EntityDataTypes.AmFixed1dBeamToSolid,
			EntityDataTypes.AmFixed2dShellToSolid,
			EntityDataTypes.AmFixedContact,
			EntityDataTypes.AmShellSolidContact,
			EntityDataTypes.AmInitialTemperature,
			EntityDataTypes.AmInitialHumidity,
			EntityDataTypes.AmInitialGapLoad,
			EntityDataTypes.AmInitialStrain,
			EntityDataTypes.AmPrestressingByStrain,
			EntityDataTypes.AmInitialStress,
			EntityDataTypes.AmPrestressing,
			EntityDataTypes.AmForcesForNATM,
			EntityDataTypes.AmMomentsForNATM,
			EntityDataTypes.AmDirichletTemperature,
			EntityDataTypes.AmDirichletHumidity,
			EntityDataTypes.AmNeumannTemperature,
			EntityDataTypes.AmNeumannHumidity,
			EntityDataTypes.AmInternalTemperatureSource,
			EntityDataTypes.AmLoadMoment,
			EntityDataTypes.AmMoistureTemperatureBoundary,
			EntityDataTypes.AmLoadForce,
			EntityDataTypes.AmLoadForce,
			EntityDataTypes.AmLoadForce
		};

		/// <summary>
		/// The dynamic array is the 36 static entries in the same order, followed by six more for
		/// lumped mass, acceleration, mass acceleration, velocity, initial velocity and initial
		/// acceleration, 42 in all.
		/// </summary>
		public static readonly EntityDataTypes[] ConditionTypes_Dynamic = {
			EntityDataTypes.AmRotation,
			EntityDataTypes.AmTemperature,
			EntityDataTypes.AmHumidity,
			EntityDataTypes.AmChlorides,
			EntityDataTypes.AmCarbonation,
			EntityDataTypes.AmLoadForce,
			EntityDataTypes.AmWeight,
			EntityDataTypes.AmFixedContact,
			EntityDataTypes.AmConstraint,
			EntityDataTypes.AmLoadForceUniversally,
			EntityDataTypes.AmASR,
			EntityDataTypes.AmRotationConstraint,
			EntityDataTypes.AmDisplacement,
			EntityDataTypes.AmFixed1dBeamToSolid,
			EntityDataTypes.AmFixed2dShellToSolid,
			EntityDataTypes.AmFixedContact,
			EntityDataTypes.AmShellSolidContact,
			EntityDataTypes.AmInitialTemperature,
			EntityDataTypes.AmInitialHumidity,
			EntityDataTypes.AmInitialGapLoad,
			EntityDataTypes.AmInitialStrain,
			EntityDataTypes.AmPrestressingByStrain,
			EntityDataTypes.AmInitialStress,
			EntityDataTypes.AmPrestressing,
			EntityDataTypes.AmForcesForNATM,
			EntityDataTypes.AmMomentsForNATM,
			EntityDataTypes.AmDirichletTemperature,
			EntityDataTypes.AmDirichletHumidity,
			EntityDataTypes.AmNeumannTemperature,
			EntityDataTypes.AmNeumannHumidity,
			EntityDataTypes.AmInternalTemperatureSource,
			EntityDataTypes.AmLoadMoment,
			EntityDataTypes.AmMoistureTemperatureBoundary,
			EntityDataTypes.AmLoadForce,
			EntityDataTypes.AmLoadForce,
			EntityDataTypes.AmLoadForce,
			EntityDataTypes.AmLumpedMass,
			EntityDataTypes.AmAccelaration,
			EntityDataTypes.AmMassAccelaration,
			EntityDataTypes.AmVelocity,
			EntityDataTypes.AmInitialVelocity,
			EntityDataTypes.AmInitialAcceleration
		};

		/// <summary>
		/// The creep array has 31 entries. It is the static array without AmChlorides,
		/// AmCarbonation, AmInitialGapLoad, AmPrestressingByStrain and AmPrestressing, with AmASR
		/// moved after AmMoistureTemperatureBoundary. AmLoadForce still appears four times.
		/// </summary>
		public static readonly EntityDataTypes[] ConditionTypes_Creep = {
			EntityDataTypes.AmRotation,
			EntityDataTypes.AmTemperature,
			EntityDataTypes.AmHumidity,
			EntityDataTypes.AmLoadForce,
			EntityDataTypes.AmWeight,
			EntityDataTypes.AmFixedContact,
			EntityDataTypes.AmConstraint,
			EntityDataTypes.AmLoadForceUniversally,
			EntityDataTypes.AmRotationConstraint,
			EntityDataTypes.AmDisplacement,
			EntityDataTypes.AmFixed1dBeamToSolid,
			EntityDataTypes.AmFixed2dShellToSolid,
			EntityDataTypes.AmFixedContact,
			EntityDataTypes.AmShellSolidContact,
			EntityDataTypes.AmInitialTemperature,
			EntityDataTypes.AmInitialHumidity,
			EntityDataTypes.AmInitialStrain,
			EntityDataTypes.AmInitialStress,
			EntityDataTypes.AmForcesForNATM,
			EntityDataTypes.AmMomentsForNATM,
			EntityDataTypes.AmDirichletTemperature,
			EntityDataTypes.AmDirichletHumidity,
			EntityDataTypes.AmNeumannTemperature,
			EntityDataTypes.AmNeumannHumidity,
			EntityDataTypes.AmInternalTemperatureSource,
			EntityDataTypes.AmLoadMoment,
			EntityDataTypes.AmMoistureTemperatureBoundary,
			EntityDataTypes.AmASR,
			EntityDataTypes.AmLoadForce,
			EntityDataTypes.AmLoadForce,
			EntityDataTypes.AmLoadForce
		};

		/// <summary>
		/// The transport array has 16 entries. It is the only one with AmFireBoundary and has no
		/// force, moment, displacement or rotation entries. It keeps AmConstraint, AmFixedContact
		/// and AmWeight. The transport int lists split those three by subject: Constraint and
		/// FixedContact only for points, Weight only for curves, surfaces and solids.
		/// </summary>
		public static readonly EntityDataTypes[] ConditionTypes_Transport = {
			EntityDataTypes.AmTemperature,
			EntityDataTypes.AmHumidity,
			EntityDataTypes.AmChlorides,
			EntityDataTypes.AmCarbonation,
			EntityDataTypes.AmWeight,
			EntityDataTypes.AmFixedContact,
			EntityDataTypes.AmConstraint,
			EntityDataTypes.AmInitialTemperature,
			EntityDataTypes.AmInitialHumidity,
			EntityDataTypes.AmDirichletTemperature,
			EntityDataTypes.AmDirichletHumidity,
			EntityDataTypes.AmInternalTemperatureSource,
			EntityDataTypes.AmMoistureTemperatureBoundary,
			EntityDataTypes.AmNeumannTemperature,
			EntityDataTypes.AmNeumannHumidity,
			EntityDataTypes.AmFireBoundary
		};
		#endregion

		#region Rules

		/// <summary>
		/// Common validation rules shared by all conditions.
		/// </summary>
		public static RulesCollection CommonRules = new RulesCollection {
			{ "IsUsed", new ValidationRule(validateIsUsed, "Condition has to be assigned to geometry.") }
		};

		/// <summary>
		/// Validation rules of Constraint condition.
		/// </summary>
		public static RulesCollection RulesConstraint = new RulesCollection {
			{ "Vector", new ValidationRule(validateConstraintVector, Validation.NoZeroVector) }
		};

		/// <summary>
		/// Validation rules of RotationConstraint condition.
		/// </summary>
		public static RulesCollection RulesRotationConstraint = new RulesCollection {
			{ "Vector", new ValidationRule(validateRotationConstraintVector, Validation.NoZeroVector) }
		};

		/// <summary>
		/// Validation rules of Displacement condition.
		/// </summary>
		public static RulesCollection RulesDisplacement = new RulesCollection();

		/// <summary>
		/// Validation rules of Rotation condition.
		/// </summary>
		public static RulesCollection RulesRotation = new RulesCollection();

		/// <summary>
		/// Validation rules of LoadForce condition.
		/// </summary>
		public static RulesCollection RulesLoadForce =
			new RulesCollection {
				{ "ActivateForceX", new ValidationRule(validateLoadForceXCoeff, "") },
				{ "ActivateForceY", new ValidationRule(validateLoadForceYCoeff, "") },
				{ "ActivateForceZ", new ValidationRule(validateLoadForceZCoeff, "") },
				{ "ForceX", new ValidationRule(validateLoadForceX, "") },
				{ "ForceY", new ValidationRule(validateLoadForceY, "") },
				{ "ForceZ", new ValidationRule(validateLoadForceZ, "") }
			};

		/// <summary>
		/// Validation rules of LoadForceUniversally condition.
		/// </summary>
		public static RulesCollection RulesLoadForceUniversally =
			new RulesCollection {
				{ "Force", new ValidationRule(validateLoadForceUniversally, Validation.NoZeroCoefficients) }
			};

		/// <summary>
		/// Validation rules of LoadMoment condition.
		/// </summary>
		public static RulesCollection RulesLoadMoment = new RulesCollection {
			{ "MomentX", new ValidationRule(validateLoadMomentX, Validation.NoZeroCoefficients) },
			{ "MomentY", new ValidationRule(validateLoadMomentY, Validation.NoZeroCoefficients) },
			{ "MomentZ", new ValidationRule(validateLoadMomentZ, Validation.NoZeroCoefficients) }
		};

		/// <summary>
		/// Validation rules of Weight condition.
		/// </summary>
		public static RulesCollection RulesWeight = new RulesCollection {
			{ "ActivateWeightX", new ValidationRule(isActivateWeightX, "") },
			{ "ActivateWeightY", new ValidationRule(isActivateWeightY, "") },
			{ "ActivateWeightZ", new ValidationRule(isActivateWeightZ, "") },
			{ "ZInitCoordinate", new ValidationRule(isActivateLinearTemperature, "") },
			{ "XZSlope", new ValidationRule(isActivateLinearTemperature, "") },
			{ "YZSlope", new ValidationRule(isActivateLinearTemperature, "") }
		};

		/// <summary>
		/// Validation rules of FixedContact condition.
		/// </summary>
		public static RulesCollection RulesFixedContact = new RulesCollection();

		/// <summary>
		/// Validation rules of Fixed1dBeamToSolid condition.
		/// </summary>
		public static RulesCollection RulesFixed1dBeamToSolid = new RulesCollection {
		};

		/// <summary>
		/// Validation rules of Fixed2dShellToSolid condition.
		/// </summary>
		public static RulesCollection RulesFixed2dShellToSolid = new RulesCollection {
		};

		/// <summary>
		/// Validation rules of ShellSolidContact condition.
		/// </summary>
		public static RulesCollection RulesShellSolidContact = new RulesCollection();

		/// <summary>
		/// Validation rules of Temperature condition.
		/// </summary>
		public static RulesCollection RulesTemperature = new RulesCollection();

		/// <summary>
		/// Validation rules of Humidity condition.
		/// </summary>
		public static RulesCollection RulesHumidity = new RulesCollection();

		/// <summary>
		/// Validation rules of InitialTemperature condition.
		/// </summary>
		public static RulesCollection RulesInitialTemperature = new RulesCollection();

		/// <summary>
		/// Validation rules of InitialHumidity condition.
		/// </summary>
		public static RulesCollection RulesInitialHumidity = new RulesCollection();

		/// <summary>
		/// Validation rules of InitialGapLoad condition.
		/// </summary>
		public static RulesCollection RulesInitialGapLoad = new RulesCollection();

		/// <summary>
		/// Validation rules of InitialStrain condition.
		/// </summary>
		public static RulesCollection RulesInitialStrain = new RulesCollection {
			{ "ActivateInitialStrainX", new ValidationRule(isActivateInitialStrainX, "") },
			{ "ActivateInitialStrainY", new ValidationRule(isActivateInitialStrainY, "") },
			{ "ActivateInitialStrainZ", new ValidationRule(isActivateInitialStrainZ, "") },
			{ "InitialStrainX", new ValidationRule(validateMainValueX, "") },
			{ "InitialStrainY", new ValidationRule(validateMainValueY, "") },
			{ "KZConstant", new ValidationRule(validateMainValueZ, "") }
		};

		/// <summary>
		/// Validation rules of PrestressingByStrain condition.
		/// </summary>
		public static RulesCollection RulesPrestressingByStrain = new RulesCollection {
			{ "InitialStrainX", new ValidationRule(isActivateInitialStrainX, "") },
			{ "InitialStrainY", new ValidationRule(isActivateInitialStrainY, "") },
			{ "InitialStrainZ", new ValidationRule(isActivateInitialStrainZ, "") },
			{ "MainValue", new ValidationRule(isActivatePrestressingByStrain, "") }
		};

		/// <summary>
		/// Validation rules of InitialStress condition.
		/// </summary>
		public static RulesCollection RulesInitialStress = new RulesCollection {
			{ "InitialStressX", new ValidationRule(isActivateInitialStressX, "") },
			{ "InitialStressY", new ValidationRule(isActivateInitialStressY, "") },
			{ "InitialStressZ", new ValidationRule(isActivateInitialStressZ, "") },
			{ "InitialStressX", new ValidationRule(validateMainValueX, "") },
			{ "InitialStressY", new ValidationRule(validateMainValueY, "") },
			{ "KZConstant", new ValidationRule(validateMainValueZ, "") }
		};

		/// <summary>
		/// Validation rules of Chlorides condition.
		/// </summary>
		public static RulesCollection RulesChlorides = new RulesCollection();

		/// <summary>
		/// Validation rules of Carbonation condition.
		/// </summary>
		public static RulesCollection RulesCarbonation = new RulesCollection();

		/// <summary>
		/// Validation rules of ASR condition.
		/// </summary>
		public static RulesCollection RulesASR = new RulesCollection();

		/// <summary>
		/// Validation rules of Prestressing condition.
		/// </summary>
		public static RulesCollection RulesPrestressing = new RulesCollection {
			{ "InitialStressX", new ValidationRule(isActivateInitialStressX, "") },
			{ "InitialStressY", new ValidationRule(isActivateInitialStressY, "") },
			{ "InitialStressZ", new ValidationRule(isActivateInitialStressZ, "") },
			{ "MainValue", new ValidationRule(isActivatePrestressing, "") }
		};

		/// <summary>
		/// Validation rules of ForcesForNATM condition.
		/// </summary>
		public static RulesCollection RulesForcesForNATM =
			new RulesCollection {
				{ "ActivateForceX", new ValidationRule(validateLoadForceXCoeff, "") },
				{ "ActivateForceY", new ValidationRule(validateLoadForceYCoeff, "") },
				{ "ActivateForceZ", new ValidationRule(validateLoadForceZCoeff, "") },
				{ "ForceX", new ValidationRule(validateLoadForceX, "") },
				{ "ForceY", new ValidationRule(validateLoadForceY, "") },
				{ "ForceZ", new ValidationRule(validateLoadForceZ, "") }
			};

		/// <summary>
		/// Validation rules of MomentsForNATM condition.
		/// </summary>
		public static RulesCollection RulesMomentsForNATM =
			new RulesCollection {
				{ "ActivateMomentX", new ValidationRule(validateLoadMomentX, Validation.NoZeroCoefficients) },
				{ "ActivateMomentY", new ValidationRule(validateLoadMomentY, Validation.NoZeroCoefficients) },
				{ "ActivateMomentZ", new ValidationRule(validateLoadMomentZ, Validation.NoZeroCoefficients) },
				{ "MomentX", new ValidationRule(validateLoadMomentX, Validation.NoZeroCoefficients) },
				{ "MomentY", new ValidationRule(validateLoadMomentY, Validation.NoZeroCoefficients) },
				{ "MomentZ", new ValidationRule(validateLoadMomentZ, Validation.NoZeroCoefficients) }
			};

		/// <summary>
		/// Validation rules of Import condition.
		/// </summary>
		public static RulesCollection RulesImport = new RulesCollection {
			{ "ImportFile", new ValidationRule(ValidateFile, "File cannot be empty.") },
			{ "TemperatureDifferentStartTime", new HashSet<RuleRecord> { Rule.Record(ErrorType.Error, Rule.MethodCall(validateTemperatureDifferentStartTime, isTemperatureDifferentTimeActive)) } },
			{ "TemperatureDifferentEndTime", new HashSet<RuleRecord> { Rule.Record(ErrorType.Error, Rule.MethodCall(validateTemperatureDifferentEndTime, isTemperatureDifferentTimeActive)) } }};

		/// <summary>
		/// Validation rules of LumpedMass condition.
		/// </summary>
		public static RulesCollection RulesLumpedMass = new RulesCollection {
			{ "ActivateLumpedMassX", new ValidationRule(isActivateLumpedMassX, "") },
			{ "ActivateLumpedMassY", new ValidationRule(isActivateLumpedMassY, "") },
			{ "ActivateLumpedMassZ", new ValidationRule(isActivateLumpedMassZ, "") }
		};

		/// <summary>
		/// Validation rules of Acceleration condition.
		/// </summary>
		public static RulesCollection RulesAcceleration = new RulesCollection {
			{ "ActivateAccelerationX", new ValidationRule(isActivateAccelerationX, "") },
			{ "ActivateAccelerationY", new ValidationRule(isActivateAccelerationY, "") },
			{ "ActivateAccelerationZ", new ValidationRule(isActivateAccelerationZ, "") }
		};

		/// <summary>
		/// Validation rules of MassAcceleration condition.
		/// </summary>
		public static RulesCollection RulesMassAcceleration = new RulesCollection {
			{ "ActivateMassAccelerationX", new ValidationRule(isActivateMassAccelerationX, "") },
			{ "ActivateMassAccelerationY", new ValidationRule(isActivateMassAccelerationY, "") },
			{ "ActivateMassAccelerationZ", new ValidationRule(isActivateMassAccelerationZ, "") }
		};

		/// <summary>
		/// Validation rules of Velocity condition.
		/// </summary>
		public static RulesCollection RulesVelocity = new RulesCollection {
			{ "ActivateVelocityX", new ValidationRule(isActivateVelocityX, "") },
			{ "ActivateVelocityY", new ValidationRule(isActivateVelocityY, "") },
			{ "ActivateVelocityZ", new ValidationRule(isActivateVelocityZ, "") }
		};

		/// <summary>
		/// Validation rules of InitialVelocity condition.
		/// </summary>
		public static RulesCollection RulesInitialVelocity = new RulesCollection {
			{ "ActivateInitialVelocityX", new ValidationRule(isActivateInitialVelocityX, "") },
			{ "ActivateInitialVelocityY", new ValidationRule(isActivateInitialVelocityY, "") },
			{ "ActivateInitialVelocityZ", new ValidationRule(isActivateInitialVelocityZ, "") }
		};

		/// <summary>
		/// Validation rules of InitialAcceleration condition.
		/// </summary>
		public static RulesCollection RulesInitialAcceleration = new RulesCollection {
			{ "ActivateInitialAccelerationX", new ValidationRule(isActivateInitialAccelerationX, "") },
			{ "ActivateInitialAccelerationY", new ValidationRule(isActivateInitialAccelerationY, "") },
			{ "ActivateInitialAccelerationZ", new ValidationRule(isActivateInitialAccelerationZ, "") }
		};

		/// <summary>
		/// Validation rules of DirichletTemperature condition.
		/// </summary>
		public static RulesCollection RulesDirichletTemperature = new RulesCollection();

		/// <summary>
		/// Validation rules of DirichletHumidity condition.
		/// </summary>
		public static RulesCollection RulesDirichletHumidity = new RulesCollection();

		/// <summary>
		/// Validation rules of NeumannTemperature condition.
		/// </summary>
		public static RulesCollection RulesNeumannTemperature = new RulesCollection();

		/// <summary>
		/// Validation rules of NeumannHumidity condition.
		/// </summary>
		public static RulesCollection RulesNeumannHumidity = new RulesCollection();

		/// <summary>
		/// Validation rules of MoistureTemperatureBoundary condition.
		/// </summary>
		public static RulesCollection RulesMoistureTemperatureBoundary = new RulesCollection();

		/// <summary>
		/// Validation rules of FireBoundary condition.
		/// </summary>
		public static RulesCollection RulesFireBoundary = new RulesCollection();

		/// <summary>
		/// Validation rules of InternalTemperatureSource condition.
		/// </summary>
		public static RulesCollection RulesInternalTemperatureSource = new RulesCollection();
		#endregion

		/// <summary>
		/// This overwrites the unit entries of the shared default dictionaries with the defaults of
		/// the current project unit system. Several keys, such as the PointUnit, DRefUnit and
		/// UCUnit entries, exist only after this runs. Callers that read the defaults must
		/// therefore call it first, and call it again after the unit system changes.
		/// </summary>
		public static void UpdateUnitsBaseSystems() {
			// The unit system is read once, so every entry written in this call uses the same
			// system.
			string unitsSystem = ProjectSettings.Instance.UnitsBaseSystem;

			// Each GetDefaultUnitsFor call takes a quantity name and the unit system string, and
			// its result is stored as an object value. The three displacement axes share the
			// LENGTH default and replace the null placeholders in DefaultValuesDisplacement. A
			// second call with the same unit system writes the same values again.
			DefaultValuesDisplacement["DisplacementXUnit"] = UnitsConverter.GetDefaultUnitsFor("LENGTH", unitsSystem);
			DefaultValuesDisplacement["DisplacementYUnit"] = UnitsConverter.GetDefaultUnitsFor("LENGTH", unitsSystem);
			DefaultValuesDisplacement["DisplacementZUnit"] = UnitsConverter.GetDefaultUnitsFor("LENGTH", unitsSystem);

			// DefaultValuesRotation starts with no unit keys. The Dictionary indexer adds a
			// missing key instead of throwing, so RotationXUnit, RotationYUnit and RotationZUnit
			// exist only after this call, each holding the ANGLE default.
			DefaultValuesRotation["RotationXUnit"] = UnitsConverter.GetDefaultUnitsFor("ANGLE", unitsSystem);
			DefaultValuesRotation["RotationYUnit"] = UnitsConverter.GetDefaultUnitsFor("ANGLE", unitsSystem);
			DefaultValuesRotation["RotationZUnit"] = UnitsConverter.GetDefaultUnitsFor("ANGLE", unitsSystem);

			// Only the CoordinateUnits entry of DefaultValuesLoadForce is written, with the LENGTH
			// default, replacing its null placeholder.
			DefaultValuesLoadForce["CoordinateUnits"] = UnitsConverter.GetDefaultUnitsFor("LENGTH", unitsSystem);

			// The force unit follows the dimension of the subject: point components use FORCE,
			// curve components LINEFORCE and surface components SURFACEFORCE. Each write replaces
			// a null placeholder from the initial dictionary.
			DefaultValuesLoadForcePoint["FXUnit"] = UnitsConverter.GetDefaultUnitsFor("FORCE", unitsSystem);
			DefaultValuesLoadForcePoint["FYUnit"] = UnitsConverter.GetDefaultUnitsFor("FORCE", unitsSystem);
			DefaultValuesLoadForcePoint["FZUnit"] = UnitsConverter.GetDefaultUnitsFor("FORCE", unitsSystem);

			// Curve force components take the LINEFORCE default, replacing the three nulls.
			DefaultValuesLoadForceCurve["FXUnit"] = UnitsConverter.GetDefaultUnitsFor("LINEFORCE", unitsSystem);
			DefaultValuesLoadForceCurve["FYUnit"] = UnitsConverter.GetDefaultUnitsFor("LINEFORCE", unitsSystem);
			DefaultValuesLoadForceCurve["FZUnit"] = UnitsConverter.GetDefaultUnitsFor("LINEFORCE", unitsSystem);
			// These keys are added by this method; they are not among the initial LoadForceCurve
			// defaults.
			DefaultValuesLoadForceCurve["PointUnit"] = UnitsConverter.GetDefaultUnitsFor("LENGTH", unitsSystem);
			// ValueAtPointUnit takes the same LINEFORCE default as FXUnit to FZUnit, so the
			// curve's point values and component values end up with one unit.
			DefaultValuesLoadForceCurve["ValueAtPointUnit"] =
				UnitsConverter.GetDefaultUnitsFor("LINEFORCE", unitsSystem);

			// Surface force components take SURFACEFORCE, replacing the three nulls in
			// DefaultValuesLoadForceSurface.
			DefaultValuesLoadForceSurface["FXUnit"] = UnitsConverter.GetDefaultUnitsFor("SURFACEFORCE", unitsSystem);
			DefaultValuesLoadForceSurface["FYUnit"] = UnitsConverter.GetDefaultUnitsFor("SURFACEFORCE", unitsSystem);
			DefaultValuesLoadForceSurface["FZUnit"] = UnitsConverter.GetDefaultUnitsFor("SURFACEFORCE", unitsSystem);
			// PointUnit is not in the initial DefaultValuesLoadForceSurface either. The indexer
			// adds it here with the LENGTH default.
			DefaultValuesLoadForceSurface["PointUnit"] = UnitsConverter.GetDefaultUnitsFor("LENGTH", unitsSystem);
			// The surface value-at-point unit is set to LINEFORCE, not SURFACEFORCE.
			DefaultValuesLoadForceSurface["ValueAtPointUnit"] = UnitsConverter.GetDefaultUnitsFor("LINEFORCE", unitsSystem);

			// Moment components take the MOMENT default, replacing the nulls in
			// DefaultValuesLoadMoment.
			DefaultValuesLoadMoment["MomentXUnit"] = UnitsConverter.GetDefaultUnitsFor("MOMENT", unitsSystem);
			DefaultValuesLoadMoment["MomentYUnit"] = UnitsConverter.GetDefaultUnitsFor("MOMENT", unitsSystem);
			DefaultValuesLoadMoment["MomentZUnit"] = UnitsConverter.GetDefaultUnitsFor("MOMENT", unitsSystem);

			// LoadForceUniversally pairs a LINEFORCE force unit with a LENGTH distance unit, and
			// both replace nulls in DefaultValuesLoadForceUniversally.
			DefaultValuesLoadForceUniversally["ForceUnit"] = UnitsConverter.GetDefaultUnitsFor("LINEFORCE", unitsSystem);
			DefaultValuesLoadForceUniversally["DistanceUnit"] = UnitsConverter.GetDefaultUnitsFor("LENGTH", unitsSystem);

			// The three specific weight axes share the SPECIFIC_WEIGHT default.
			DefaultValuesWeight["WeightXUnit"] = UnitsConverter.GetDefaultUnitsFor("SPECIFIC_WEIGHT", unitsSystem);
			DefaultValuesWeight["WeightYUnit"] = UnitsConverter.GetDefaultUnitsFor("SPECIFIC_WEIGHT", unitsSystem);
			DefaultValuesWeight["WeightZUnit"] = UnitsConverter.GetDefaultUnitsFor("SPECIFIC_WEIGHT", unitsSystem);

			// The Temperature condition value takes DELTA_UNIT_TEMPERATURE. InitialTemperature,
			// the ASR temperatures and the TAverOffset entries take UNIT_TEMPERATURE. The two
			// quantity names are separate lookups in UnitsConverter and need not give the same
			// unit.
			DefaultValuesTemperature["TemperatureUnit"] =
				UnitsConverter.GetDefaultUnitsFor("DELTA_UNIT_TEMPERATURE", unitsSystem);
			// CoordinateUnits is set to LENGTH here and again for Humidity, InitialTemperature,
			// InitialHumidity, InitialStrain and InitialStress, so all coordinate-based
			// coefficients share one length unit.
			DefaultValuesTemperature["CoordinateUnits"] = UnitsConverter.GetDefaultUnitsFor("LENGTH", unitsSystem);

			// HumidityUnit is not an initial Humidity key. The indexer adds it with the PERCENT
			// default.
			DefaultValuesHumidity["HumidityUnit"] = UnitsConverter.GetDefaultUnitsFor("PERCENT", unitsSystem);
			DefaultValuesHumidity["CoordinateUnits"] = UnitsConverter.GetDefaultUnitsFor("LENGTH", unitsSystem);
			// DirichletHumidityUnit is added the same way, also as PERCENT, so the Dirichlet and
			// plain humidity defaults share one unit.
			DefaultValuesDirichletHumidity["DirichletHumidityUnit"] = UnitsConverter.GetDefaultUnitsFor("PERCENT", unitsSystem);

			// InitialTemperatureUnit replaces its null placeholder with the UNIT_TEMPERATURE
			// default.
			DefaultValuesInitialTemperature["InitialTemperatureUnit"] = UnitsConverter.GetDefaultUnitsFor("UNIT_TEMPERATURE", unitsSystem);
			DefaultValuesInitialTemperature["CoordinateUnits"] = UnitsConverter.GetDefaultUnitsFor("LENGTH", unitsSystem);

			// InitialHumidityUnit is added with PERCENT, since the initial InitialHumidity
			// dictionary has no such key.
			DefaultValuesInitialHumidity["InitialHumidityUnit"] = UnitsConverter.GetDefaultUnitsFor("PERCENT", unitsSystem);
			DefaultValuesInitialHumidity["CoordinateUnits"] = UnitsConverter.GetDefaultUnitsFor("LENGTH", unitsSystem);

			// The per-axis strain unit keys are added with PERCENT, since
			// DefaultValuesInitialStrain starts without them.
			DefaultValuesInitialStrain["InitialStrainXUnit"] = UnitsConverter.GetDefaultUnitsFor("PERCENT", unitsSystem);
			DefaultValuesInitialStrain["InitialStrainYUnit"] = UnitsConverter.GetDefaultUnitsFor("PERCENT", unitsSystem);
			DefaultValuesInitialStrain["InitialStrainZUnit"] = UnitsConverter.GetDefaultUnitsFor("PERCENT", unitsSystem);
			DefaultValuesInitialStrain["CoordinateUnits"] = UnitsConverter.GetDefaultUnitsFor("LENGTH", unitsSystem);
			// PrestressingByStrain gets a single InitialStrainUnit key covering all axes, unlike
			// the three per-axis keys written for InitialStrain.
			DefaultValuesPrestressingByStrain["InitialStrainUnit"] = UnitsConverter.GetDefaultUnitsFor("PERCENT", unitsSystem);

			// The stress axes take STRESS, replacing the three null placeholders in
			// DefaultValuesInitialStress.
			DefaultValuesInitialStress["InitialStressXUnit"] = UnitsConverter.GetDefaultUnitsFor("STRESS", unitsSystem);
			DefaultValuesInitialStress["InitialStressYUnit"] = UnitsConverter.GetDefaultUnitsFor("STRESS", unitsSystem);
			DefaultValuesInitialStress["InitialStressZUnit"] = UnitsConverter.GetDefaultUnitsFor("STRESS", unitsSystem);
			DefaultValuesInitialStress["CoordinateUnits"] = UnitsConverter.GetDefaultUnitsFor("LENGTH", unitsSystem);

			// DefaultValuesChlorides starts with no unit keys, so every Chlorides entry written
			// from here on is new. DRefUnit uses DIFFUSIVITY.
			DefaultValuesChlorides["DRefUnit"] = UnitsConverter.GetDefaultUnitsFor("DIFFUSIVITY", unitsSystem);
			DefaultValuesChlorides["ConcreteCoverUnit"] = UnitsConverter.GetDefaultUnitsFor("LENGTH", unitsSystem);
			DefaultValuesChlorides["MaxReinfDepthUnit"] = UnitsConverter.GetDefaultUnitsFor("LENGTH", unitsSystem);
			// FTChUnit uses STRESS. The Carbonation block writes the same quantity under the same
			// key.
			DefaultValuesChlorides["FTChUnit"] = UnitsConverter.GetDefaultUnitsFor("STRESS", unitsSystem);
			// CementMassUnit uses DENSITY, the same quantity as the Carbonation masses and the ASR
			// sand and alkali entries.
			DefaultValuesChlorides["CementMassUnit"] = UnitsConverter.GetDefaultUnitsFor("DENSITY", unitsSystem);
			// TAverOffsetUnit uses UNIT_TEMPERATURE, matching the ASR key of the same name.
			DefaultValuesChlorides["TAverOffsetUnit"] =
				UnitsConverter.GetDefaultUnitsFor("UNIT_TEMPERATURE", unitsSystem);
			// ParameterA1 and ParameterA2 use LENGTH, and ParameterA3 uses LENGTH_STRESS. The
			// Carbonation block repeats this split.
			DefaultValuesChlorides["ParameterA1Unit"] = UnitsConverter.GetDefaultUnitsFor("LENGTH", unitsSystem);
			DefaultValuesChlorides["ParameterA2Unit"] = UnitsConverter.GetDefaultUnitsFor("LENGTH", unitsSystem);
			DefaultValuesChlorides["ParameterA3Unit"] = UnitsConverter.GetDefaultUnitsFor("LENGTH_STRESS", unitsSystem);
			// WDUnit is the last Chlorides unit key and uses LENGTH.
			DefaultValuesChlorides["WDUnit"] = UnitsConverter.GetDefaultUnitsFor("LENGTH", unitsSystem);

			// The Carbonation unit keys are all new as well. The keys it shares with Chlorides
			// (FTCh, CementMass, ConcreteCover, MaxReinfDepth, ParameterA1 to A3 and WD) get the
			// same quantity as in the Chlorides block.
			DefaultValuesCarbonation["FTChUnit"] = UnitsConverter.GetDefaultUnitsFor("STRESS", unitsSystem);
			DefaultValuesCarbonation["WaterMassUnit"] = UnitsConverter.GetDefaultUnitsFor("DENSITY", unitsSystem);
			DefaultValuesCarbonation["CementMassUnit"] = UnitsConverter.GetDefaultUnitsFor("DENSITY", unitsSystem);
			DefaultValuesCarbonation["SCMMassUnit"] = UnitsConverter.GetDefaultUnitsFor("DENSITY", unitsSystem);
			DefaultValuesCarbonation["ConcreteCoverUnit"] = UnitsConverter.GetDefaultUnitsFor("LENGTH", unitsSystem);
			DefaultValuesCarbonation["MaxReinfDepthUnit"] = UnitsConverter.GetDefaultUnitsFor("LENGTH", unitsSystem);
			DefaultValuesCarbonation["ParameterA1Unit"] = UnitsConverter.GetDefaultUnitsFor("LENGTH", unitsSystem);
			DefaultValuesCarbonation["ParameterA2Unit"] = UnitsConverter.GetDefaultUnitsFor("LENGTH", unitsSystem);
			DefaultValuesCarbonation["ParameterA3Unit"] = UnitsConverter.GetDefaultUnitsFor("LENGTH_STRESS", unitsSystem);
			DefaultValuesCarbonation["WDUnit"] = UnitsConverter.GetDefaultUnitsFor("LENGTH", unitsSystem);

			// The ASR unit keys are new. UCUnit, ULUnit and Theta0Unit take UNIT_TEMPERATURE.
			DefaultValuesASR["UCUnit"] = UnitsConverter.GetDefaultUnitsFor("UNIT_TEMPERATURE", unitsSystem);
			DefaultValuesASR["ULUnit"] = UnitsConverter.GetDefaultUnitsFor("UNIT_TEMPERATURE", unitsSystem);
			DefaultValuesASR["Theta0Unit"] = UnitsConverter.GetDefaultUnitsFor("UNIT_TEMPERATURE", unitsSystem);
			DefaultValuesASR["SandMassUnit"] = UnitsConverter.GetDefaultUnitsFor("DENSITY", unitsSystem);
			// The measured ASR strain uses DENSITY_DEPENDENCY, the only use of that quantity in
			// this method.
			DefaultValuesASR["ASRMeassuredASRStrainUnit"] = UnitsConverter.GetDefaultUnitsFor("DENSITY_DEPENDENCY", unitsSystem);
			DefaultValuesASR["TresholdAlkaliInConcreteUnit"] = UnitsConverter.GetDefaultUnitsFor("DENSITY", unitsSystem);
			DefaultValuesASR["TotalAlkaliInMortarUnit"] = UnitsConverter.GetDefaultUnitsFor("DENSITY", unitsSystem);
			// SLUnit and SUUnit take STRESS.
			DefaultValuesASR["SLUnit"] = UnitsConverter.GetDefaultUnitsFor("STRESS", unitsSystem);
			DefaultValuesASR["SUUnit"] = UnitsConverter.GetDefaultUnitsFor("STRESS", unitsSystem);
			// TAverOffsetUnit completes the ASR block with UNIT_TEMPERATURE, the same quantity as
			// the Chlorides entry.
			DefaultValuesASR["TAverOffsetUnit"] = UnitsConverter.GetDefaultUnitsFor("UNIT_TEMPERATURE", unitsSystem);

			// The "PrestressingUnit" key is not in the initial Prestressing defaults; it is added
			// by this method.
			DefaultValuesPrestressing["PrestressingUnit"] = UnitsConverter.GetDefaultUnitsFor("STRESS", unitsSystem);

			// The lumped mass axes take MASS, replacing the three nulls.
			DefaultValuesLumpedMass["LumpedMassXUnit"] = UnitsConverter.GetDefaultUnitsFor("MASS", unitsSystem);
			DefaultValuesLumpedMass["LumpedMassYUnit"] = UnitsConverter.GetDefaultUnitsFor("MASS", unitsSystem);
			DefaultValuesLumpedMass["LumpedMassZUnit"] = UnitsConverter.GetDefaultUnitsFor("MASS", unitsSystem);

			// The acceleration axes take ACCELERATION, replacing the three nulls.
			DefaultValuesAcceleration["AccelerationXUnit"] = UnitsConverter.GetDefaultUnitsFor("ACCELERATION", unitsSystem);
			DefaultValuesAcceleration["AccelerationYUnit"] = UnitsConverter.GetDefaultUnitsFor("ACCELERATION", unitsSystem);
			DefaultValuesAcceleration["AccelerationZUnit"] = UnitsConverter.GetDefaultUnitsFor("ACCELERATION", unitsSystem);

			// DefaultValuesMassAcceleration has no initial unit keys, so these three are added,
			// each with ACCELERATION.
			DefaultValuesMassAcceleration["MassAccelerationXUnit"] = UnitsConverter.GetDefaultUnitsFor("ACCELERATION", unitsSystem);
			DefaultValuesMassAcceleration["MassAccelerationYUnit"] = UnitsConverter.GetDefaultUnitsFor("ACCELERATION", unitsSystem);
			DefaultValuesMassAcceleration["MassAccelerationZUnit"] = UnitsConverter.GetDefaultUnitsFor("ACCELERATION", unitsSystem);

			// The velocity axes take VELOCITY, replacing the three nulls.
			DefaultValuesVelocity["VelocityXUnit"] = UnitsConverter.GetDefaultUnitsFor("VELOCITY", unitsSystem);
			DefaultValuesVelocity["VelocityYUnit"] = UnitsConverter.GetDefaultUnitsFor("VELOCITY", unitsSystem);
			DefaultValuesVelocity["VelocityZUnit"] = UnitsConverter.GetDefaultUnitsFor("VELOCITY", unitsSystem);

			// The initial acceleration axes use ACCELERATION, like Acceleration and
			// MassAcceleration.
			DefaultValuesInitialAcceleration["InitialAccelerationXUnit"] = UnitsConverter.GetDefaultUnitsFor("ACCELERATION", unitsSystem);
			DefaultValuesInitialAcceleration["InitialAccelerationYUnit"] = UnitsConverter.GetDefaultUnitsFor("ACCELERATION", unitsSystem);
			DefaultValuesInitialAcceleration["InitialAccelerationZUnit"] = UnitsConverter.GetDefaultUnitsFor("ACCELERATION", unitsSystem);

			// The initial velocity axes use VELOCITY, like Velocity.
			DefaultValuesInitialVelocity["InitialVelocityXUnit"] = UnitsConverter.GetDefaultUnitsFor("VELOCITY", unitsSystem);
			DefaultValuesInitialVelocity["InitialVelocityYUnit"] = UnitsConverter.GetDefaultUnitsFor("VELOCITY", unitsSystem);
			DefaultValuesInitialVelocity["InitialVelocityZUnit"] = UnitsConverter.GetDefaultUnitsFor("VELOCITY", unitsSystem);

			// DirichletTemperatureUnit uses DELTA_UNIT_TEMPERATURE, the same quantity as the
			// Temperature condition value, and replaces its null.
			DefaultValuesDirichletTemperature["DirichletTemperatureUnit"] =
				UnitsConverter.GetDefaultUnitsFor("DELTA_UNIT_TEMPERATURE", unitsSystem);

			// TemperatureFluxUnit uses K_TEMP_GRAV and replaces its null.
			DefaultValuesNeumannTemperature["TemperatureFluxUnit"] =
				UnitsConverter.GetDefaultUnitsFor("K_TEMP_GRAV", unitsSystem);
			// HumidityFluxUnit uses CONVECTION_MOISTURE, the quantity also used for two
			// MoistureTemperatureBoundary coefficients.
			DefaultValuesNeumannHumidity["HumidityFluxUnit"] =
				UnitsConverter.GetDefaultUnitsFor("CONVECTION_MOISTURE", unitsSystem);

			// All seven MoistureTemperatureBoundary unit entries replace nulls from the initial
			// dictionary. FDiffFunction and the two activation flags have no unit entry.
			DefaultValuesMoistureTemperatureBoundary["ConvectionHeatTransferCoefficientUnit"]
				= UnitsConverter.GetDefaultUnitsFor("CONVECTION", unitsSystem);
			DefaultValuesMoistureTemperatureBoundary["AmbienceTemperatureUnit"]
				= UnitsConverter.GetDefaultUnitsFor("UNIT_TEMPERATURE", unitsSystem);
			// HeatEvaporationUnit uses SPECIFIC_ENERGY.
			DefaultValuesMoistureTemperatureBoundary["HeatEvaporationUnit"]
				= UnitsConverter.GetDefaultUnitsFor("SPECIFIC_ENERGY", unitsSystem);
			// The convection and evaporation moisture coefficients share CONVECTION_MOISTURE.
			DefaultValuesMoistureTemperatureBoundary["ConvectionMoistureTransferCoefficientUnit"]
				= UnitsConverter.GetDefaultUnitsFor("CONVECTION_MOISTURE", unitsSystem);
			DefaultValuesMoistureTemperatureBoundary["EvaporationMoistureTransferCoefficientUnit"]
				= UnitsConverter.GetDefaultUnitsFor("CONVECTION_MOISTURE", unitsSystem);
			DefaultValuesMoistureTemperatureBoundary["AirVelocityUnit"]
				= UnitsConverter.GetDefaultUnitsFor("VELOCITY", unitsSystem);
			// AirPressureUnit uses STRESS, the same quantity as the stress entries.
			DefaultValuesMoistureTemperatureBoundary["AirPressureUnit"]
				= UnitsConverter.GetDefaultUnitsFor("STRESS", unitsSystem);

			// ConvectionUnit uses CONVECTION, the same quantity as
			// ConvectionHeatTransferCoefficientUnit.
			DefaultValuesFireBoundaryNominalHC["ConvectionUnit"] =
				UnitsConverter.GetDefaultUnitsFor("CONVECTION", unitsSystem);

			// InternalTemperatureSourceUnit uses C_TEMP_T and replaces its null. It is the last
			// entry this method writes.
			DefaultValuesInternalTemperatureSource["InternalTemperatureSourceUnit"] =
				UnitsConverter.GetDefaultUnitsFor("C_TEMP_T", unitsSystem);
		}

		/// <summary>
		/// Gets the available boundary condition subject types according to space type.
		/// </summary>
		/// <param name="spaceType">The type of finite element space.</param>
		/// <returns>The array of available boundary condition subject types dependent on the space type.</returns>
		public static ConditionSubject[] GetAvailableConditionSubjects(SpaceType spaceType) {
			// Axisymmetric and 2D share the same subject set, which has no solids. Any other space
			// type throws.
			switch (spaceType) {
				// Atena3D alone yields ConditionSubjects_3d, the only set with Solid. The arrays
				// are returned by reference, not copied.
				case SpaceType.Atena3D:
					return ConditionSubjects_3d;
				case SpaceType.Axisymmetric:
				case SpaceType.Atena2D:
					return ConditionSubjects_2d_Axisymmetric;
				default:
					throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Gets the available boundary condition types according to analysis type.
		/// </summary>
		/// <param name="analysisType">The analysis type.</param>
		/// <returns>The array of available boundary condition types.</returns>
		public static EntityDataTypes[] GetAvailableConditionTypes(AnalysisType analysisType) {
			// Any analysis type not listed here throws NotImplementedException rather than
			// returning an empty set.
			switch (analysisType) {
				// The result depends on the analysis type alone; subject, space type and load case
				// play no part, unlike in ConditionTypeFilter. Each case returns the shared array
				// instance.
				case AnalysisType.Static:
					return ConditionTypes_Static;
				case AnalysisType.Dynamic:
					return ConditionTypes_Dynamic;
				// Transport is the only analysis whose array includes AmFireBoundary.
				case AnalysisType.Transport:
					return ConditionTypes_Transport;
				case AnalysisType.Creep:
					return ConditionTypes_Creep;
				default:
					throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Predicate used for assigning condition to geometry.
		/// </summary>
		public static Predicate<IProjectEntity> GeometryAssignPredicate {
			// Returns a new predicate on each access. The predicate reads
			// ActiveState.BoundaryCondition when it is called, not when it is created, so it must
			// run while the condition being assigned is the active one.
			get {
				// The checks run in a fixed order: object kind, already selected, selection-only,
				// Reinforcement subject, strict element type list, then Point, Curve, Surface and
				// Solid shape. Each rejection logs one message through
				// MessageLoggingCenter.Instance.ErrorMessage and returns false. Only the first
				// failing check is therefore ever reported for a given object.
				return e => {
					// Anything that is not a GmObject is rejected first. The message uses cond, so
					// an active condition is required even on this path.
					var gmObject = e as GmObject;
					var cond = ActiveState.BoundaryCondition as AmCondition;
					// The message names the condition by its ConditionType and Id. For a
					// Constraint with Id 3 it reads "Constraint" (id=3) can be assigned only to
					// geometry.
					if (gmObject == null) {
						string message = string.Format("\"{0}\" (id={1}) can be assigned only to geometry.", cond.ConditionType, cond.Id);
						MessageLoggingCenter.Instance.ErrorMessage(message);
						return false;
					}
					// Geometry that is already selected is accepted before any of the subject,
					// element type or selection checks below.
					if (gmObject.IsSelected) {
						return true;
					}
					// A condition marked CanAssignOnlyToSelection needs either an existing
					// selection or one that is about to be linked.
					if (cond.CanAssignOnlyToSelection && gmObject.AmSelection == null && !gmObject.IsSelectionGoingToBeLinked()) {
						// This is reached only when the condition is selection-only, the geometry
						// has no AmSelection and IsSelectionGoingToBeLinked returns false. A
						// geometry with a pending link passes this check even without an
						// AmSelection.
						string message = string.Format("\"{0}\" (id={1}) can be assigned only to geometry with a selection.", cond.ConditionType, cond.Id);
						MessageLoggingCenter.Instance.ErrorMessage(message);
						return false;
					}
					// GmREType subjects accept only curves whose element type has main type
					// REType. Other geometry never reaches the later checks.
					if (cond.SubjectType == ConditionSubject.Reinforcement) {
						// Any geometry that is not a GmCurve becomes null here and is rejected by
						// the next test.
						var gmCurve = gmObject as GmCurve;
						// The || chain short-circuits. ElementType is read only after gmCurve is
						// known to be non-null, and ElementMainType only after ElementType is.
						if (gmCurve == null || gmCurve.ElementType == null || gmCurve.ElementType.ElementMainType != ElementMainType.REType) {
							// Like the strict element type message, this one formats the type
							// through GetName. The shape messages further on pass the
							// ConditionType value itself.
							string message = string.Format(Analysis.CanAssignToREType, cond.ConditionType.GetName());
							MessageLoggingCenter.Instance.ErrorMessage(message);
							return false;
						}
						// Success here returns before the strict BEType test. Displacement, for
						// example, is in both ConditionTypeFilterReinforcementCDS and
						// ElTypeOnEntityStrictlyFilter, yet on a REType curve it is accepted
						// without any BEType check.
						return true;
					}
					// For types in the strict list, the geometry or the parent the INP writer takes
					// its element type from (a face's or vertex's solid) must carry a BEType
					// element type. Conditions that can be assigned only to a selection are exempt
					// from this rule.
					if (ElTypeOnEntityStrictlyFilter.Contains((int)cond.ConditionType)) {
						// The geometry's own element type is used only if its main type is BEType.
						// Otherwise the one found through cond.GetGeometryWithElType is used, and
						// the null-conditional operators give null if that lookup or its
						// ElementType is null. A geometry whose own element type exists but is not
						// BEType therefore still gets this second lookup.
						ElementType elementType = gmObject.ElementType?.ElementMainType == ElementMainType.BEType
							? gmObject.ElementType : cond.GetGeometryWithElType(gmObject)?.ElementType;
						// Only types in ElTypeOnEntityStrictlyFilter reach this test. Constraint,
						// LoadForce, Weight and the other ElTypeOnHigherEntityFilter types skip
						// the whole block.
						if ((elementType == null || elementType.ElementMainType != ElementMainType.BEType) && !cond.CanAssignOnlyToSelection) {
							string message = string.Format(Analysis.CanAssignToBEType, cond.ConditionType.GetName());
							MessageLoggingCenter.Instance.ErrorMessage(message);
							return false;
						}
					}
					// A Point subject requires GmObjectType.Point. A passing point is not returned
					// here: it falls through the curve, surface and solid tests, none of which
					// match, and reaches the final return. The message lowercases the object type
					// name, so a surface picked for a point condition reports "surface".
					if (cond.SubjectType == ConditionSubject.Point && gmObject.GmObjectType != GmObjectType.Point) {
						string message = string.Format(Analysis.CanAssignOnlyToSelection, cond.ConditionType, gmObject.GmObjectType.ToString().ToLower());
						MessageLoggingCenter.Instance.ErrorMessage(message);
						return false;
					}
					// A curve subject also requires a GmSimpleCurve. Success returns here, so the
					// surface and solid checks do not apply to curves.
					if (cond.SubjectType == ConditionSubject.Curve) {
						// Within the curve branch the object type must be Curve first. The
						// GmSimpleCurve cast then separates simple curves from other curve
						// objects.
						if (gmObject.GmObjectType != GmObjectType.Curve) {
							string message = string.Format(Analysis.CanAssignOnlyToSelection, cond.ConditionType, gmObject.GmObjectType.ToString().ToLower());
							MessageLoggingCenter.Instance.ErrorMessage(message);
							return false;
						}
						var gmSimpleCurve = gmObject as GmSimpleCurve;
						// An object that reports GmObjectType.Curve but is not a GmSimpleCurve is
						// rejected with a message built inline rather than taken from Analysis.
						if (gmSimpleCurve == null) {
							string message = string.Format("\"{0}\" can be assigned only to a simple curve", cond.ConditionType);
							MessageLoggingCenter.Instance.ErrorMessage(message);
							return false;
						}
						return true;
					}
					// The surface and solid tests only reject. A matching surface or solid goes on
					// to the final return true.
					if (cond.SubjectType == ConditionSubject.Surface && gmObject.GmObjectType != GmObjectType.Surface) {
						string message = string.Format(Analysis.CanAssignOnlyToSelection, cond.ConditionType, gmObject.GmObjectType.ToString().ToLower());
						MessageLoggingCenter.Instance.ErrorMessage(message);
						return false;
					}
					// A Solid subject requires GmObjectType.Solid. Reinforcement and Curve
					// subjects never get here, since their branches return earlier.
					if (cond.SubjectType == ConditionSubject.Solid && gmObject.GmObjectType != GmObjectType.Solid) {
						string message = string.Format(Analysis.CanAssignOnlyToSelection, cond.ConditionType, gmObject.GmObjectType.ToString().ToLower());
						MessageLoggingCenter.Instance.ErrorMessage(message);
						return false;
					}
					// Subjects with no matching branch fall through to acceptance.
					return true;
				};
			}
		}

		/// <summary>
		/// This is the rule behind CommonRules "IsUsed". It reads the object from
		/// ActiveState.ValidatedObject rather than from param, so it runs only while the condition
		/// is set as the validated object.
		/// </summary>
		private static bool validateIsUsed(ErrorType errorType, object param) {
			// Clearing first keeps messages built by an earlier rule out of this rule's result.
			Validator.ClearMessages();
			var cond = ActiveState.ValidatedObject as AmCondition;
			// A used condition returns true and builds no message.
			if (cond.IsUsed) {
				return true;
			}
			Validator.BuildMessages(errorType, "Condition have to be assigned to geometry.");
			return false;
		}

		/// <summary>
		/// Each listed condition type must have at least one direction or flag active. Types not
		/// listed always pass.
		/// </summary>
		private static bool validateActivation(ErrorType errorType, object param) {
			// The same pattern as the other rules applies: clear, read
			// ActiveState.ValidatedObject, then test it. Each case casts that object to its
			// concrete class. Because the switch is on ConditionType, each cast relies on the type
			// value belonging to the matching class.
			Validator.ClearMessages();
			AmCondition cond = ActiveState.ValidatedObject as AmCondition;
			switch (cond.ConditionType) {
				// All three Constraint flags false with CoordinateSystem Global fails with the
				// constraint direction message. The same flags with InclinedLine pass.
				case ConditionType.Constraint:
					var constraint = cond as AmConstraint;
					// For Constraint and RotationConstraint, a non-global coordinate system allows
					// all three axis flags to be off. Only the Global system requires an active
					// direction.
					if (!constraint.ActivateConstraintX &&
					    !constraint.ActivateConstraintY &&
					    !constraint.ActivateConstraintZ &&
					    constraint.CoordinateSystem == BcCoordinateSystem.Global) {
						Validator.BuildMessages(errorType, string.Format(Validation.AtLeastOneActive, "constraint direction"));
						return false;
					}
					break;
				// RotationConstraint follows the Constraint rule, using its own three rotation
				// flags and the same Global test.
				case ConditionType.RotationConstraint:
					var rotationConstraint = ActiveState.ValidatedObject as AmRotationConstraint;
					if (!rotationConstraint.ActivateRotationConstraintX &&
					    !rotationConstraint.ActivateRotationConstraintY &&
					    !rotationConstraint.ActivateRotationConstraintZ &&
					    rotationConstraint.CoordinateSystem == BcCoordinateSystem.Global) {
						Validator.BuildMessages(errorType, string.Format(Validation.AtLeastOneActive, "rotation constraint direction"));
						return false;
					}
					break;
				// Displacement has no coordinate system exemption, so all three flags off fails in
				// any system. The defaults start with every flag false, so a new Displacement
				// fails here until an axis is switched on.
				case ConditionType.Displacement: {
						var displacement = ActiveState.ValidatedObject as AmDisplacement;
						if (!displacement.ActivateDisplacementX &&
						    !displacement.ActivateDisplacementY &&
						    !displacement.ActivateDisplacementZ) {
							Validator.BuildMessages(errorType, string.Format(Validation.AtLeastOneActive, "displacement direction"));
							return false;
						}
						break;
					}
				// Rotation, like Displacement, fails with all flags off in any system, and its
				// defaults are also all false.
				case ConditionType.Rotation:
					var rotation = ActiveState.ValidatedObject as AmRotation;
					if (!rotation.ActivateRotationX && !rotation.ActivateRotationY && !rotation.ActivateRotationZ) {
						Validator.BuildMessages(errorType, string.Format(Validation.AtLeastOneActive, "rotation direction"));
						return false;
					}
					break;
				// Only the flags are tested here. Zero force values on active axes are left to
				// validateLoadForceX and its Y and Z counterparts.
				case ConditionType.LoadForce:
					var loadForce = ActiveState.ValidatedObject as AmLoadForce;
					if (!loadForce.ActivateForceX && !loadForce.ActivateForceY && !loadForce.ActivateForceZ) {
						Validator.BuildMessages(errorType, string.Format(Validation.AtLeastOneActive, "load force direction"));
						return false;
					}
					break;
				// The LoadForceUniversally defaults set ActivateForceX to true, so a new instance
				// passes this case.
				case ConditionType.LoadForceUniversally:
					var loadForceUniversally = ActiveState.ValidatedObject as AmLoadForceUniversally;
					if (!loadForceUniversally.ActivateForceX &&
					    !loadForceUniversally.ActivateForceY &&
					    !loadForceUniversally.ActivateForceZ) {
						Validator.BuildMessages(errorType, string.Format(Validation.AtLeastOneActive, "load force universally direction"));
						return false;
					}
					break;
				// With all moment flags off this fails. Active axes with a zero value are caught
				// by validateLoadMomentX, Y and Z instead.
				case ConditionType.LoadMoment:
					var loadMoment = ActiveState.ValidatedObject as AmLoadMoment;
					if (!loadMoment.ActivateMomentX && !loadMoment.ActivateMomentY && !loadMoment.ActivateMomentZ) {
						Validator.BuildMessages(errorType, string.Format(Validation.AtLeastOneActive, "load moment direction"));
						return false;
					}
					break;
				// The Weight flags default to false, so a new Weight fails here until a direction
				// is chosen.
				case ConditionType.Weight:
					var weight = ActiveState.ValidatedObject as AmWeight;
					if (!weight.ActivateWeightX && !weight.ActivateWeightY && !weight.ActivateWeightZ) {
						Validator.BuildMessages(errorType, string.Format(Validation.AtLeastOneActive, "specific weight direction"));
						return false;
					}
					break;
				// InitialStrain and InitialStress fail with all three flags off. Their value
				// checks are in validateMainValueX, Y and Z.
				case ConditionType.InitialStrain: {
						var initialStrain = ActiveState.ValidatedObject as AmInitialStrain;
						if (!initialStrain.ActivateInitialStrainX &&
						    !initialStrain.ActivateInitialStrainY &&
						    !initialStrain.ActivateInitialStrainZ) {
							Validator.BuildMessages(errorType, string.Format(Validation.AtLeastOneActive, "initial strain direction"));
							return false;
						}
						break;
					}
				case ConditionType.InitialStress: {
						var initialStress = ActiveState.ValidatedObject as AmInitialStress;
						if (!initialStress.ActivateInitialStressX &&
						    !initialStress.ActivateInitialStressY &&
						    !initialStress.ActivateInitialStressZ) {
							Validator.BuildMessages(errorType, string.Format(Validation.AtLeastOneActive, "initial stress direction"));
							return false;
						}
						break;
					}
				// The NATM cases cast cond rather than reading ActiveState.ValidatedObject again;
				// both refer to the same object. Their defaults start with all flags false.
				case ConditionType.ForcesForNATM: {
						var forcesForNATM = cond as AmForcesForNATM;
						if (!forcesForNATM.ActivateForceX &&
							!forcesForNATM.ActivateForceY &&
							!forcesForNATM.ActivateForceZ) {
							Validator.BuildMessages(errorType, string.Format(Validation.AtLeastOneActive, "forces for NATM direction"));
							return false;
						}
						break;
					}
				case ConditionType.MomentsForNATM: {
						var momentsForNATM = cond as AmMomentsForNATM;
						if (!momentsForNATM.ActivateMomentX &&
						    !momentsForNATM.ActivateMomentY &&
						    !momentsForNATM.ActivateMomentZ) {
							Validator.BuildMessages(errorType, string.Format(Validation.AtLeastOneActive, "moments for NATM direction"));
							return false;
						}
						break;
					}
				// LumpedMass, Acceleration, MassAcceleration, Velocity and the two initial motion
				// conditions follow the same all-three-off rule, and each starts with all flags
				// false.
				case ConditionType.LumpedMass: {
						var lumpedMass = ActiveState.ValidatedObject as AmLumpedMass;
						if (!lumpedMass.ActivateLumpedMassX &&
						    !lumpedMass.ActivateLumpedMassY &&
						    !lumpedMass.ActivateLumpedMassZ) {
							Validator.BuildMessages(errorType, string.Format(Validation.AtLeastOneActive, "lumped mass direction"));
							return false;
						}
						break;
					}
				case ConditionType.Acceleration: {
						var acceleration = ActiveState.ValidatedObject as AmAcceleration;
						if (!acceleration.ActivateAccelerationX &&
						    !acceleration.ActivateAccelerationY &&
						    !acceleration.ActivateAccelerationZ) {
							Validator.BuildMessages(errorType, string.Format(Validation.AtLeastOneActive, "acceleration direction"));
							return false;
						}
						break;
					}
				case ConditionType.MassAcceleration: {
						var massAcceleration = ActiveState.ValidatedObject as AmMassAcceleration;
						if (!massAcceleration.ActivateMassAccelerationX &&
						    !massAcceleration.ActivateMassAccelerationY &&
						    !massAcceleration.ActivateMassAccelerationZ) {
							Validator.BuildMessages(errorType, string.Format(Validation.AtLeastOneActive, "mass acceleration direction"));
							return false;
						}
						break;
					}
				case ConditionType.Velocity: {
						var velocity = ActiveState.ValidatedObject as AmVelocity;
						if (!velocity.ActivateVelocityX &&
						    !velocity.ActivateVelocityY &&
						    !velocity.ActivateVelocityZ) {
							Validator.BuildMessages(errorType, string.Format(Validation.AtLeastOneActive, "velocity direction"));
							return false;
						}
						break;
					}
				case ConditionType.InitialAcceleration: {
						var initialAcceleration = ActiveState.ValidatedObject as AmInitialAcceleration;
						if (!initialAcceleration.ActivateInitialAccelerationX &&
						    !initialAcceleration.ActivateInitialAccelerationY &&
						    !initialAcceleration.ActivateInitialAccelerationZ) {
							Validator.BuildMessages(errorType, string.Format(Validation.AtLeastOneActive, "initial acceleration direction"));
							return false;
						}
						break;
					}
				case ConditionType.InitialVelocity: {
						var initialVelocity = ActiveState.ValidatedObject as AmInitialVelocity;
						if (!initialVelocity.ActivateInitialVelocityX &&
						    !initialVelocity.ActivateInitialVelocityY &&
						    !initialVelocity.ActivateInitialVelocityZ) {
							Validator.BuildMessages(errorType, string.Format(Validation.AtLeastOneActive, "initial velocity direction"));
							return false;
						}
						break;
					}
				// MoistureTemperatureBoundary has two flags, heat and moisture, rather than three
				// axes. It fails only when both are off, which is the default state.
				case ConditionType.MoistureTemperatureBoundary: {
						var moistureTemperatureBoundaryCondition = ActiveState.ValidatedObject as AmMoistureTemperatureBoundary;
						if (!moistureTemperatureBoundaryCondition.ActivateHeat &&
							!moistureTemperatureBoundaryCondition.ActivateMoisture) {
							Validator.BuildMessages(errorType, string.Format(Validation.AtLeastOneActive, "moisture temperature boundary direction"));
							return false;
						}
						break;
					}
			}
			// Types with no case, such as Temperature, Chlorides or FixedContact, always pass.
			return true;
		}

		/// <summary>
		/// This returns the flag's value and produces no message. The property is found by
		/// reflection, so a name that the runtime type does not have makes GetProperty return null
		/// and the call throws.
		/// </summary>
		private static bool isActivate(ErrorType errorType, object param, string propertyName) {
			Validator.ClearMessages();
			var cond = ActiveState.ValidatedObject as AmCondition;
			// The reflected value is unboxed to bool, so the named property must be a bool; a
			// property of another type makes the unbox throw InvalidCastException.
			var activate = (bool)(cond.GetType().GetProperty(propertyName).GetValue(cond));
			if (!activate) {
				return false;
			}
			return true;
		}

		#region IsActivate

		/// <summary>
		/// Each wrapper fixes one property name so that the method has the two-argument signature
		/// the rules take. The name string is matched exactly against the runtime type of
		/// ActiveState.ValidatedObject.
		/// </summary>
		private static bool isActivateConstraintX(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateConstraintX");
		}

		private static bool isActivateConstraintY(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateConstraintY");
		}

		private static bool isActivateConstraintZ(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateConstraintZ");
		}

		/// <summary>
		/// These rotation constraint wrappers read the ActivateRotationConstraint flags, the same
		/// names as the DefaultValuesRotationConstraint keys.
		/// </summary>
		private static bool isActivateRotationConstraintX(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateRotationConstraintX");
		}

		private static bool isActivateRotationConstraintY(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateRotationConstraintY");
		}

		private static bool isActivateRotationConstraintZ(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateRotationConstraintZ");
		}

		/// <summary>
		/// These displacement wrappers use names that match the DefaultValuesDisplacement keys.
		/// </summary>
		private static bool isActivateDisplacementX(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateDisplacementX");
		}

		private static bool isActivateDisplacementY(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateDisplacementY");
		}

		private static bool isActivateDisplacementZ(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateDisplacementZ");
		}

		/// <summary>
		/// These rotation wrappers use names that match the DefaultValuesRotation keys.
		/// </summary>
		private static bool isActivateRotationX(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateRotationX");
		}

		private static bool isActivateRotationY(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateRotationY");
		}

		private static bool isActivateRotationZ(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateRotationZ");
		}

		/// <summary>
		/// The force wrappers read ActivateForceX to ActivateForceZ. The LoadForce,
		/// LoadForceUniversally and ForcesForNATM defaults all carry these names.
		/// </summary>
		private static bool isActivateLoadForceX(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateForceX");
		}

		private static bool isActivateLoadForceY(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateForceY");
		}

		private static bool isActivateLoadForceZ(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateForceZ");
		}

		/// <summary>
		/// The moment wrappers read ActivateMomentX to ActivateMomentZ, the names in both the
		/// LoadMoment and MomentsForNATM defaults.
		/// </summary>
		private static bool isActivateLoadMomentX(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateMomentX");
		}

		private static bool isActivateLoadMomentY(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateMomentY");
		}

		private static bool isActivateLoadMomentZ(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateMomentZ");
		}

		/// <summary>
		/// RulesWeight binds these three to the Activate keys, so each Weight flag rule reports
		/// that flag's own value.
		/// </summary>
		private static bool isActivateWeightX(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateWeightX");
		}

		private static bool isActivateWeightY(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateWeightY");
		}

		private static bool isActivateWeightZ(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateWeightZ");
		}

		/// <summary>
		/// This reads ActivateLinearArray. RulesWeight binds it under ZInitCoordinate, XZSlope and
		/// YZSlope, so those three fields report true only while the flag is set. With
		/// ActivateLinearArray false, its default, all three report false.
		/// </summary>
		private static bool isActivateLinearTemperature(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateLinearArray");
		}

		/// <summary>
		/// These strain wrappers serve two tables: RulesInitialStrain binds them to the Activate
		/// keys, and RulesPrestressingByStrain binds them to the InitialStrain value keys.
		/// </summary>
		private static bool isActivateInitialStrainX(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateInitialStrainX");
		}

		private static bool isActivateInitialStrainY(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateInitialStrainY");
		}

		private static bool isActivateInitialStrainZ(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateInitialStrainZ");
		}

		/// <summary>
		/// This is the inverse of the flag. It also depends on a property named exactly
		/// ActivateFunction1 existing on the validated object.
		/// </summary>
		private static bool isActivatePrestressingByStrain(ErrorType errorType, object param) {
			// With ActivateFunction1 false, the MainValue rule of RulesPrestressingByStrain
			// reports true. Setting the flag turns the result to false.
			return !isActivate(errorType, param, "ActivateFunction1");
		}

		/// <summary>
		/// These stress wrappers are bound under the InitialStress value keys in both
		/// RulesInitialStress and RulesPrestressing.
		/// </summary>
		private static bool isActivateInitialStressX(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateInitialStressX");
		}

		private static bool isActivateInitialStressY(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateInitialStressY");
		}

		private static bool isActivateInitialStressZ(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateInitialStressZ");
		}

		/// <summary>
		/// Uses the same inverted ActivateFunction1 lookup as isActivatePrestressingByStrain.
		/// </summary>
		private static bool isActivatePrestressing(ErrorType errorType, object param) {
			// RulesPrestressing binds this under MainValue, as RulesPrestressingByStrain does with
			// its counterpart.
			return !isActivate(errorType, param, "ActivateFunction1");
		}

		/// <summary>
		/// These lumped mass wrappers back the three entries of RulesLumpedMass.
		/// </summary>
		private static bool isActivateLumpedMassX(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateLumpedMassX");
		}

		private static bool isActivateLumpedMassY(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateLumpedMassY");
		}

		private static bool isActivateLumpedMassZ(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateLumpedMassZ");
		}

		/// <summary>
		/// These acceleration wrappers back RulesAcceleration.
		/// </summary>
		private static bool isActivateAccelerationX(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateAccelerationX");
		}

		private static bool isActivateAccelerationY(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateAccelerationY");
		}

		private static bool isActivateAccelerationZ(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateAccelerationZ");
		}

		/// <summary>
		/// These mass acceleration wrappers back RulesMassAcceleration.
		/// </summary>
		private static bool isActivateMassAccelerationX(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateMassAccelerationX");
		}

		private static bool isActivateMassAccelerationY(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateMassAccelerationY");
		}

		private static bool isActivateMassAccelerationZ(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateMassAccelerationZ");
		}

		/// <summary>
		/// These initial acceleration wrappers back RulesInitialAcceleration.
		/// </summary>
		private static bool isActivateInitialAccelerationX(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateInitialAccelerationX");
		}

		private static bool isActivateInitialAccelerationY(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateInitialAccelerationY");
		}

		private static bool isActivateInitialAccelerationZ(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateInitialAccelerationZ");
		}

		/// <summary>
		/// These velocity wrappers back RulesVelocity.
		/// </summary>
		private static bool isActivateVelocityX(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateVelocityX");
		}

		private static bool isActivateVelocityY(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateVelocityY");
		}

		private static bool isActivateVelocityZ(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateVelocityZ");
		}

		/// <summary>
		/// These initial velocity wrappers back RulesInitialVelocity.
		/// </summary>
		private static bool isActivateInitialVelocityX(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateInitialVelocityX");
		}

		private static bool isActivateInitialVelocityY(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateInitialVelocityY");
		}

		private static bool isActivateInitialVelocityZ(ErrorType errorType, object param) {
			return isActivate(errorType, param, "ActivateInitialVelocityZ");
		}

		#endregion IsActivate

		/// <summary>
		/// A zero direction vector is rejected. The default Constraint vector is (1,0,0), so a new
		/// constraint passes this rule.
		/// </summary>
		private static bool validateConstraintVector(ErrorType errorType, object param) {
			Validator.ClearMessages();
			AmConstraint cond = ActiveState.ValidatedObject as AmConstraint;
			// The test ignores the Activate flags and the coordinate system. The vector must
			// differ from CcVector3d.Zero even when no axis is constrained.
			if (cond.Vector == CcVector3d.Zero) {
				Validator.BuildMessages(errorType, Validation.NoZeroVector);
				return false;
			}
			return true;
		}

		/// <summary>
		/// This is bound under the Vector key of RulesRotationConstraint and mirrors
		/// validateConstraintVector for AmRotationConstraint.
		/// </summary>
		private static bool validateRotationConstraintVector(ErrorType errorType, object param) {
			Validator.ClearMessages();
			AmRotationConstraint origin = ActiveState.ValidatedObject as AmRotationConstraint;
			// The default RotationConstraint vector is new CcVector3d(). It fails here until a
			// direction is entered, provided the parameterless constructor gives the zero vector.
			if (origin.Vector == CcVector3d.Zero) {
				Validator.BuildMessages(errorType, Validation.NoZeroVector);
				return false;
			}
			return true;
		}

		/// <summary>
		/// In the 2D and 3D referenced systems, an active X force fails only when all three
		/// coefficients and ForceX are zero. In every other system this rule always passes.
		/// </summary>
		private static bool validateLoadForceXCoeff(ErrorType errorType, object param) {
			Validator.ClearMessages();
			var loadForce = ActiveState.ValidatedObject as AmLoadForce;
			// The object is cast to AmLoadForce. The RulesForcesForNATM entries reuse this rule,
			// so it depends on what ActiveState.ValidatedObject holds at that time.
			if (loadForce.CoordinateSystem == BcCoordinateSystem.GlobalLinear || loadForce.CoordinateSystem == BcCoordinateSystem.LocalLinear) {
				// Worked case in GlobalLinear: X active, ForceX 0 and F1X, F2X and F3X all 0
				// fails, while setting F3XCoefficient to 0.5 makes it pass. validateLoadForceX
				// tests the same condition in these systems, so the ActivateForceX and ForceX
				// entries of RulesLoadForce fail or pass together.
				if (loadForce.ActivateForceX && loadForce.F1XCoefficient == 0 && loadForce.F2XCoefficient == 0 && loadForce.F3XCoefficient == 0 &&
				    loadForce.ForceX == 0) {
					Validator.BuildMessages(errorType, Validation.NoZeroCoefficients);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// In the Global, GlobalConstant and Local systems only ForceX is checked. In the
		/// remaining systems ForceX fails only when the F1 to F3 coefficients are zero as well. For
		/// example, ForceX = 0 with F2XCoefficient = 3 passes in LocalLinear but would fail in
		/// Global.
		/// </summary>
		private static bool validateLoadForceX(ErrorType errorType, object param) {
			Validator.ClearMessages();
			var loadForce = ActiveState.ValidatedObject as AmLoadForce;
			// Global, GlobalConstant and Local take the value-only branch. Every other
			// BcCoordinateSystem value, not only GlobalLinear and LocalLinear, goes on to the
			// coefficient test.
			if (loadForce.CoordinateSystem == BcCoordinateSystem.Global || loadForce.CoordinateSystem == BcCoordinateSystem.GlobalConstant || loadForce.CoordinateSystem == BcCoordinateSystem.Local) {
				if (loadForce.ActivateForceX && loadForce.ForceX == 0) {
					Validator.BuildMessages(errorType, Validation.NoZeroCoefficients);
					return false;
				}
				// Returning here means the coefficients never matter in the value-only systems,
				// whatever they hold.
				return true;
			}
			// This is reached for all remaining systems. An inactive X axis passes whatever the
			// values are.
			if (loadForce.ActivateForceX && loadForce.F1XCoefficient == 0 && loadForce.F2XCoefficient == 0 && loadForce.F3XCoefficient == 0 &&
			    loadForce.ForceX == 0) {
				Validator.BuildMessages(errorType, Validation.NoZeroCoefficients);
				return false;
			}
			return true;
		}

		/// <summary>
		/// This is the Y counterpart of validateLoadForceXCoeff.
		/// </summary>
		private static bool validateLoadForceYCoeff(ErrorType errorType, object param) {
			Validator.ClearMessages();
			var loadForce = ActiveState.ValidatedObject as AmLoadForce;
			// Y example in LocalLinear: Y active, ForceY 0 and F2YCoefficient 1.5 passes, while
			// all four values at zero fails.
			if (loadForce.CoordinateSystem == BcCoordinateSystem.GlobalLinear || loadForce.CoordinateSystem == BcCoordinateSystem.LocalLinear) {
				if (loadForce.ActivateForceY && loadForce.F1YCoefficient == 0 && loadForce.F2YCoefficient == 0 && loadForce.F3YCoefficient == 0 &&
				    loadForce.ForceY == 0) {
					Validator.BuildMessages(errorType, Validation.NoZeroCoefficients);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// This is the Y counterpart of validateLoadForceX.
		/// </summary>
		private static bool validateLoadForceY(ErrorType errorType, object param) {
			Validator.ClearMessages();
			var loadForce = ActiveState.ValidatedObject as AmLoadForce;
			// In Local, Y active with ForceY 0 fails even if F1YCoefficient is non-zero, because
			// this branch never reads the coefficients.
			if (loadForce.CoordinateSystem == BcCoordinateSystem.Global || loadForce.CoordinateSystem == BcCoordinateSystem.GlobalConstant || loadForce.CoordinateSystem == BcCoordinateSystem.Local) {
				if (loadForce.ActivateForceY && loadForce.ForceY == 0) {
					Validator.BuildMessages(errorType, Validation.NoZeroCoefficients);
					return false;
				}
				return true;
			}
			if (loadForce.ActivateForceY && loadForce.F1YCoefficient == 0 && loadForce.F2YCoefficient == 0 && loadForce.F3YCoefficient == 0 &&
			    loadForce.ForceY == 0) {
				Validator.BuildMessages(errorType, Validation.NoZeroCoefficients);
				return false;
			}
			return true;
		}

		/// <summary>
		/// This is the Z counterpart of validateLoadForceXCoeff.
		/// </summary>
		private static bool validateLoadForceZCoeff(ErrorType errorType, object param) {
			Validator.ClearMessages();
			var loadForce = ActiveState.ValidatedObject as AmLoadForce;
			// This is bound under ActivateForceZ, and it can fail only in GlobalLinear or
			// LocalLinear.
			if (loadForce.CoordinateSystem == BcCoordinateSystem.GlobalLinear || loadForce.CoordinateSystem == BcCoordinateSystem.LocalLinear) {
				if (loadForce.ActivateForceZ && loadForce.F1ZCoefficient == 0 && loadForce.F2ZCoefficient == 0 && loadForce.F3ZCoefficient == 0 &&
				    loadForce.ForceZ == 0) {
					Validator.BuildMessages(errorType, Validation.NoZeroCoefficients);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// This is the Z counterpart of validateLoadForceX.
		/// </summary>
		private static bool validateLoadForceZ(ErrorType errorType, object param) {
			Validator.ClearMessages();
			var loadForce = ActiveState.ValidatedObject as AmLoadForce;
			// This is bound under ForceZ. The default ForceZ of 100 passes in every system.
			if (loadForce.CoordinateSystem == BcCoordinateSystem.Global || loadForce.CoordinateSystem == BcCoordinateSystem.GlobalConstant || loadForce.CoordinateSystem == BcCoordinateSystem.Local) {
				if (loadForce.ActivateForceZ && loadForce.ForceZ == 0) {
					Validator.BuildMessages(errorType, Validation.NoZeroCoefficients);
					return false;
				}
				return true;
			}
			if (loadForce.ActivateForceZ && loadForce.F1ZCoefficient == 0 && loadForce.F2ZCoefficient == 0 && loadForce.F3ZCoefficient == 0 &&
			    loadForce.ForceZ == 0) {
				Validator.BuildMessages(errorType, Validation.NoZeroCoefficients);
				return false;
			}
			return true;
		}

		/// <summary>
		/// This is bound under the Force key of RulesLoadForceUniversally with the
		/// NoZeroCoefficients message.
		/// </summary>
		private static bool validateLoadForceUniversally(ErrorType errorType, object param) {
			Validator.ClearMessages();
			var loadForce = ActiveState.ValidatedObject as AmLoadForceUniversally;
			// The check applies to Force regardless of the activation flags. The default of -5000
			// passes.
			if (loadForce.Force == 0) {
				Validator.BuildMessages(errorType, Validation.NoZeroCoefficients);
				return false;
			}
			return true;
		}

		/// <summary>
		/// This serves MomentX of RulesLoadMoment and both MomentX and ActivateMomentX of
		/// RulesMomentsForNATM, and it always casts to AmLoadMoment. With the defaults, flag false
		/// and MomentX 0, it passes; switching the flag on without a value makes it fail.
		/// </summary>
		private static bool validateLoadMomentX(ErrorType errorType, object param) {
			Validator.ClearMessages();
			var loadMoment = ActiveState.ValidatedObject as AmLoadMoment;
			// The moment is checked only when its axis is active, so inactive axes may stay zero.
			if (loadMoment.ActivateMomentX && loadMoment.MomentX == 0) {
				Validator.BuildMessages(errorType, Validation.NoZeroCoefficients);
				return false;
			}
			return true;
		}

		/// <summary>
		/// This is the Y counterpart, and the same tables use it for their Y keys.
		/// </summary>
		private static bool validateLoadMomentY(ErrorType errorType, object param) {
			Validator.ClearMessages();
			var loadMoment = ActiveState.ValidatedObject as AmLoadMoment;
			if (loadMoment.ActivateMomentY && loadMoment.MomentY == 0) {
				Validator.BuildMessages(errorType, Validation.NoZeroCoefficients);
				return false;
			}
			return true;
		}

		/// <summary>
		/// This is the Z counterpart. Because the Activate and value keys of RulesMomentsForNATM
		/// share one method, both fields report the same result.
		/// </summary>
		private static bool validateLoadMomentZ(ErrorType errorType, object param) {
			Validator.ClearMessages();
			var loadMoment = ActiveState.ValidatedObject as AmLoadMoment;
			if (loadMoment.ActivateMomentZ && loadMoment.MomentZ == 0) {
				Validator.BuildMessages(errorType, Validation.NoZeroCoefficients);
				return false;
			}
			return true;
		}

		/// <summary>
		/// This is public and bound under ImportFile in RulesImport. param is the file path value,
		/// and its ToString result is used both to resolve the path and to build the message.
		/// </summary>
		public static bool ValidateFile(ErrorType errorType, object param) {
			Validator.ClearMessages();

			// The file check is skipped entirely for TransportOnly analyses.
			if (PreProject.Instance.AnalysisType != AnalysisType.Transport) {
				string filePath;
				// A path beginning with "..\" is resolved by dropping those three characters and
				// joining the rest to the project directory. For example, "..\t.out" becomes
				// "<projectDir>\t.out".
				if (param.ToString().StartsWith(@"..\")) {
					filePath = PreProject.Instance.ProjectDirectoryPath + "\\" + param.ToString().Substring(3);
				} else {
					// Any other path goes to File.Exists unchanged, including one starting with
					// ../. File.Exists resolves a relative path against the process's current
					// directory.
					filePath = param.ToString();
				}
				// File.Exists returns false without throwing for an empty or malformed path and
				// for a directory, so each of those produces the FileNotFound message.
				if (!File.Exists(filePath)) {
					// The message shows both the bare file name and the resolved path that was
					// tested.
					string fileName = Path.GetFileName(param.ToString());
					Validator.BuildMessages(errorType, string.Format(Validation.FileNotFound, fileName, filePath));
					return false;
				}
			}
			// Transport analyses and paths to existing files reach this return.
			return true;
		}

		/// <summary>
		/// The interval start and end rules run only for AmImportTemperature objects with
		/// UseIntervalTime set.
		/// </summary>
		private static bool isTemperatureDifferentTimeActive(ErrorType errorType, object param) {
			Validator.ClearMessages();
			var cond = ActiveState.ValidatedObject as AmCondition;
			// The is test runs before the explicit cast, and && short-circuits, so other condition
			// types return false without the cast being attempted.
			return cond is AmImportTemperature && ((AmImportTemperature)cond).UseIntervalTime;
		}

		private static bool validateTemperatureDifferentStartTime(ErrorType errorType, object param) {
			Validator.ClearMessages();
			var cond = ActiveState.ValidatedObject as AmCondition;
			if (cond is AmImportTemperature) {
				var temperature = cond as AmImportTemperature;
				// Start 100 with end 50 fails; start 50 with end 100 passes.
				if (temperature.TemperatureDifferentEndTime < temperature.TemperatureDifferentStartTime) {
					// The severity is always Hard, whatever errorType was passed in. The start and
					// end rules test the same inequality, so both fields are flagged together.
					Validator.BuildMessages(ErrorType.Error, string.Format(Validation.MustBeGreaterOrEqualFmt, Analysis.DifferentEndTime, Analysis.DifferentStartTime));
					return false;
				}
			}
			// Conditions other than AmImportTemperature pass without a check.
			return true;
		}

		/// <summary>
		/// This mirrors the start-time rule. It is bound under TemperatureDifferentEndTime with the
		/// same isTemperatureDifferentTimeActive guard.
		/// </summary>
		private static bool validateTemperatureDifferentEndTime(ErrorType errorType, object param) {
			Validator.ClearMessages();
			var cond = ActiveState.ValidatedObject as AmCondition;
			if (cond is AmImportTemperature) {
				var temperature = cond as AmImportTemperature;
				if (temperature.TemperatureDifferentEndTime < temperature.TemperatureDifferentStartTime) {
					// Equal start and end times are accepted, since only End < Start fails.
					Validator.BuildMessages(ErrorType.Error, string.Format(Validation.MustBeGreaterOrEqualFmt, Analysis.DifferentEndTime, Analysis.DifferentStartTime));
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// For an initial strain, an active X axis must not have a zero value. For an initial
		/// stress, both the outer and the inner condition test whether the value is zero, so a
		/// failure requires X to be active with a zero value.
		/// </summary>
		private static bool validateMainValueX(ErrorType errorType, object param) {
			Validator.ClearMessages();
			var cond = ActiveState.ValidatedObject as AmCondition;
			if (cond is AmInitialStrain) {
				var strain = cond as AmInitialStrain;
				// ActivateInitialStrainX true with InitialStrainX 0 fails. The defaults, flag
				// false and value 0, pass.
				if (strain.ActivateInitialStrainX && strain.InitialStrainX == 0) {
					Validator.BuildMessages(errorType, Validation.NoZeroCoefficients);
					return false;
				}
			} else if (cond is AmInitialStress && (cond as AmInitialStress).InitialStressX == 0) {
				var stress = cond as AmInitialStress;
				if (stress.ActivateInitialStressX && stress.InitialStressX == 0) {
					Validator.BuildMessages(errorType, Validation.NoZeroCoefficients);
					return false;
				}
			}
			// Conditions that are neither AmInitialStrain nor AmInitialStress pass here, and so do
			// stresses whose X value is non-zero.
			return true;
		}

		/// <summary>
		/// This is the Y counterpart of validateMainValueX, bound under InitialStrainY in
		/// RulesInitialStrain and InitialStressY in RulesInitialStress.
		/// </summary>
		private static bool validateMainValueY(ErrorType errorType, object param) {
			Validator.ClearMessages();
			var cond = ActiveState.ValidatedObject as AmCondition;
			if (cond is AmInitialStrain) {
				var strain = cond as AmInitialStrain;
				// Y active with InitialStrainY 0 fails; an inactive Y passes whatever the value.
				if (strain.ActivateInitialStrainY && strain.InitialStrainY == 0) {
					Validator.BuildMessages(errorType, Validation.NoZeroCoefficients);
					return false;
				}
			} else if (cond is AmInitialStress && (cond as AmInitialStress).InitialStressY == 0) {
				var stress = cond as AmInitialStress;
				if (stress.ActivateInitialStressY && stress.InitialStressY == 0) {
					Validator.BuildMessages(errorType, Validation.NoZeroCoefficients);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The Z rule reads KZConstant, not the Z strain or stress value, for strains and in the
		/// stress guard. A stress fails only when KZConstant and InitialStressZ are both zero with
		/// the Z axis active.
		/// </summary>
		private static bool validateMainValueZ(ErrorType errorType, object param) {
			Validator.ClearMessages();
			var cond = ActiveState.ValidatedObject as AmCondition;
			if (cond is AmInitialStrain) {
				var strain = cond as AmInitialStrain;
				// Z active with KZConstant 0 fails even when InitialStrainZ is 2. With KZConstant
				// 1 it passes even when InitialStrainZ is 0.
				if (strain.ActivateInitialStrainZ && strain.KZConstant == 0) {
					Validator.BuildMessages(errorType, Validation.NoZeroCoefficients);
					return false;
				}
			} else if (cond is AmInitialStress && (cond as AmInitialStress).KZConstant == 0) {
				var stress = cond as AmInitialStress;
				// For a stress with KZConstant 0 and Z active, InitialStressZ 0 fails and
				// InitialStressZ 5 passes. Any non-zero KZConstant skips this branch and passes.
				if (stress.ActivateInitialStressZ && stress.InitialStressZ == 0) {
					Validator.BuildMessages(errorType, Validation.NoZeroCoefficients);
					return false;
				}
			}
			return true;
		}


		/// <summary>
		/// Determines availability of boundary condition subject types according relevant load cases.
		/// </summary>
		/// <param name="subject">The boundary condition subject type.</param>
		/// <param name="loadCase">The relevant load case.</param>
		/// <returns><c>True</c> if boundary condition subject type is enabled</returns>
		public static bool IsSubjectEnabled(ConditionSubject subject, AmLoadCase loadCase) {
			// A subject is enabled only when at least one condition type survives the analysis,
			// space and load case filters.
			return ConditionTypeFilter(subject, loadCase).Count > 0;
		}


		/// <summary>
		/// Determines availability of boundary condition types according analysis type.
		/// </summary>
		/// <param name="subject">The boundary condition subject type.</param>
		/// <param name="loadCase">The relevant load case.</param>
		/// <returns>The List of available boundary condition types</returns>
		public static List<int> ConditionTypeFilter(ConditionSubject subject, AmLoadCase loadCase) {
			// If the analysis type is not matched, or the subject is not matched (GmREType in
			// TransportOnly, for example), the list stays empty. IsSubjectEnabled then reports
			// that subject as disabled.
			var listOfCondTypes = new List<int>();
			// returnFilter starts empty, so a load type with no case in the later switch leaves
			// the result empty.
			var returnFilter = new List<int>();
			// The analysis type and the space type are read from PreProject.Instance on every
			// call; nothing is cached between calls.
			var analysisType = PreProject.Instance.AnalysisType;
			// listOfCondTypes is pointed at one of the shared static lists. Except and Intersect
			// build new lists, so no step in this method writes into the shared ones.
			switch (analysisType) {
				// Static, Dynamic and Creep share ConditionTypeFilterReinforcementCDS for the
				// Reinforcement subject.
				case AnalysisType.Static:
					if (subject == ConditionSubject.Point) {
						listOfCondTypes = ConditionTypeFilterPointStatic;
					} else if (subject == ConditionSubject.Curve) {
						listOfCondTypes = ConditionTypeFilterCurveStatic;
					} else if (subject == ConditionSubject.Surface) {
						listOfCondTypes = ConditionTypeFilterSurfaceStatic;
					} else if (subject == ConditionSubject.Solid) {
						listOfCondTypes = ConditionTypeFilterSolidStatic;
					} else if (subject == ConditionSubject.Reinforcement) {
						listOfCondTypes = ConditionTypeFilterReinforcementCDS;
					}
					break;
				// The dynamic point, curve, surface and solid lists add the six mass and motion
				// types to the static sets.
				case AnalysisType.Dynamic:
					if (subject == ConditionSubject.Point) {
						listOfCondTypes = ConditionTypeFilterPointDynamic;
					} else if (subject == ConditionSubject.Curve) {
						listOfCondTypes = ConditionTypeFilterCurveDynamic;
					} else if (subject == ConditionSubject.Surface) {
						listOfCondTypes = ConditionTypeFilterSurfaceDynamic;
					} else if (subject == ConditionSubject.Solid) {
						listOfCondTypes = ConditionTypeFilterSolidDynamic;
					} else if (subject == ConditionSubject.Reinforcement) {
						listOfCondTypes = ConditionTypeFilterReinforcementCDS;
					}
					break;
				case AnalysisType.Transport:
					if (subject == ConditionSubject.Point) {
						listOfCondTypes = ConditionTypeFilterPointTransport;
					} else if (subject == ConditionSubject.Curve) {
						listOfCondTypes = ConditionTypeFilterCurveTransport;
					} else if (subject == ConditionSubject.Surface) {
						listOfCondTypes = ConditionTypeFilterSurfaceTransport;
					} else if (subject == ConditionSubject.Solid) {
						listOfCondTypes = ConditionTypeFilterSolidTransport;
					}
					break;
				// The creep lists drop the corrosion, gap load and prestressing types. ASR remains
				// only for surfaces and solids.
				case AnalysisType.Creep:
					if (subject == ConditionSubject.Point) {
						listOfCondTypes = ConditionTypeFilterPointCreep;
					} else if (subject == ConditionSubject.Curve) {
						listOfCondTypes = ConditionTypeFilterCurveCreep;
					} else if (subject == ConditionSubject.Surface) {
						listOfCondTypes = ConditionTypeFilterSurfaceCreep;
					} else if (subject == ConditionSubject.Solid) {
						listOfCondTypes = ConditionTypeFilterSolidCreep;
					} else if (subject == ConditionSubject.Reinforcement) {
						listOfCondTypes = ConditionTypeFilterReinforcementCDS;
					}
					break;
			}

			// In 3D only LoadMoment is removed, and only for curves. In 2D and axisymmetric space
			// the contact, beam-to-solid, shell-to-solid, NormalStiffness and LoadMoment types are
			// removed for every subject, and Weight is removed as well for surfaces.
			if (PreProject.Instance.SpaceType == SpaceType.Atena3D) {
				// A 3D static curve without a load case goes from the 29-entry curve list to 26
				// distinct types. LoadMoment is removed, and the repeated
				// InternalTemperatureSource and LoadForce entries collapse.
				if (subject == ConditionSubject.Curve) {
					listOfCondTypes = listOfCondTypes.Except(ConditionTypesCurveFilter_3d).ToList();
				}
			} else {
				// A 2D static point without a load case goes from 27 entries to 25: FixedContact
				// is removed and the repeated LoadForce collapses. A Reinforcement subject loses
				// nothing, since none of the removed types are in its list.
				listOfCondTypes = listOfCondTypes.Except(ConditionTypesFilter_2d_Axisymmetric).ToList();
				if (subject == ConditionSubject.Surface) {
					// Weight is removed only for surfaces; 2D curves keep it.
					listOfCondTypes = listOfCondTypes.Except(ConditionTypesSurfaceFilter_2d_Axisymmetric).ToList();
				}
			}
			// With no load case, the list for the analysis type and space is returned as it
			// stands. Each load type then keeps only its intersection with that list, so a type
			// that is absent for the subject stays absent whatever the load type allows.
			if (loadCase != null) {
				// From here the subject list is narrowed by the load type. Every case except
				// General in incremental mode intersects with a fixed list.
				switch (loadCase.LoadType) {
					case LoadType.BodyForce:
						// A 3D static solid gives Displacement, Rotation, Weight,
						// InitialTemperature, InitialHumidity and InternalTemperatureSource. A 2D
						// static surface gives the same list without Weight.
						returnFilter = listOfCondTypes.Intersect(ConditionTypeFilterBodyForce).ToList();
						break;
					case LoadType.LumpedMass:
						// LumpedMass survives only against the dynamic lists; in other analyses
						// only the two initial types remain.
						returnFilter = listOfCondTypes.Intersect(ConditionTypeFilterLumpedMass).ToList();
						break;
					case LoadType.Supports:
						// Supports keep RotationConstraint only for points, since no other subject
						// list holds it.
						returnFilter = listOfCondTypes.Intersect(ConditionTypeFilterSupports).ToList();
						break;
					case LoadType.Forces:
						if (loadCase.ApplicationMethod == ApplicationMethod.Incremental) {
							returnFilter = listOfCondTypes.Intersect(ConditionTypeFilterForcesIncremental).ToList();
						} else {
							returnFilter = listOfCondTypes.Intersect(ConditionTypeFilterForcesTotal).ToList();
						}
						break;
					case LoadType.PrescribedDeformation:
						// A static point keeps Displacement, Rotation, InitialTemperature and
						// InitialHumidity.
						returnFilter = listOfCondTypes.Intersect(ConditionTypeFilterPrescribedDeformation).ToList();
						break;
					case LoadType.Temperature:
						if (loadCase.ApplicationMethod == ApplicationMethod.Incremental) {
							// A static point gives Temperature, Humidity, Chlorides, Carbonation,
							// ASR, InitialTemperature, InitialHumidity and Prestressing. No point
							// list contains MoistureTemperatureBoundary, so it never survives for
							// points.
							returnFilter = listOfCondTypes.Intersect(ConditionTypeFilterTemperatureIncremental).ToList();
						} else {
							returnFilter = listOfCondTypes.Intersect(ConditionTypeFilterTemperatureTotal).ToList();
						}
						break;
					case LoadType.Shrinkage:
						// Shrinkage yields the two initial types for every subject that has a
						// list.
						returnFilter = listOfCondTypes.Intersect(ConditionTypeFilterShrinkage).ToList();
						break;
					case LoadType.Prestressing:
						// A static curve gives InitialTemperature, InitialHumidity and
						// Prestressing. Creep and transport subjects give only the first two.
						returnFilter = listOfCondTypes.Intersect(ConditionTypeFilterPrestressing).ToList();
						break;
					case LoadType.Humidity:
						// A Reinforcement subject gets only the two initial types here.
						returnFilter = listOfCondTypes.Intersect(ConditionTypeFilterHumidity).ToList();
						break;
					case LoadType.ASR:
						// A creep point or curve and every transport subject lose ASR here.
						returnFilter = listOfCondTypes.Intersect(ConditionTypeFilterASR).ToList();
						break;
					case LoadType.Corrosion:
						// In creep analyses Corrosion leaves only the initial pair.
						returnFilter = listOfCondTypes.Intersect(ConditionTypeFilterCorrosion).ToList();
						break;
					case LoadType.Fire:
						// Every point, curve, surface and solid subject keeps all three Fire
						// types.
						returnFilter = listOfCondTypes.Intersect(ConditionTypeFilterFire).ToList();
						break;
					case LoadType.TemperatureBoundary:
						// Transport subjects keep only the initial pair here.
						returnFilter = listOfCondTypes.Intersect(ConditionTypeFilterTemperatureBoundary).ToList();
						break;
					case LoadType.Snow:
						// Snow and Wind intersect with lists of the same content, so the results
						// of the two cases are identical.
						returnFilter = listOfCondTypes.Intersect(ConditionTypeFilterSnow).ToList();
						break;
					case LoadType.Wind:
						returnFilter = listOfCondTypes.Intersect(ConditionTypeFilterWind).ToList();
						break;
					case LoadType.InitialCondition:
						// A creep point keeps InitialTemperature, InitialHumidity, InitialStrain
						// and InitialStress.
						returnFilter = listOfCondTypes.Intersect(ConditionTypeFilterInitialCondition).ToList();
						break;
					case LoadType.NATMSupport:
						// In Transport every subject comes out empty for NATMSupport.
						returnFilter = listOfCondTypes.Intersect(ConditionTypeFilterNATM).ToList();
						break;
					case LoadType.General:
						if (loadCase.ApplicationMethod == ApplicationMethod.Incremental) {
							// The incremental general load case uses Except rather than Intersect:
							// it keeps everything except the seven listed types. The total variant
							// keeps only the TotalConditions list.
							returnFilter = listOfCondTypes.Except(ConditionTypeFilterGeneralIncremental).ToList();
						} else {
							// A static point gives ten types: LoadForceUniversally followed by the
							// initial, prestressing and NATM types, in the order of the point
							// list.
							returnFilter = listOfCondTypes.Intersect(TotalConditions).ToList();
						}
						break;
				}
			} else {
				// The shared static list itself is returned here, not a copy, whenever the space
				// is 3D and the subject is not curves. A caller that modifies the result also
				// changes the filter for every later call.
				returnFilter = listOfCondTypes;
			}
			// With a load case, the returned list is a new one built by Intersect or Except and
			// belongs to the caller.
			return returnFilter;
		}
	}
}
