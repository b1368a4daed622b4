/*
 * Holds the default property values and the validation rules for element geometries in static
 * dictionaries keyed by property name or by a vector component key such as "LocalAxisZ_X". Each
 * default dictionary maps a property to a boxed starting value. Each rule collection maps a
 * property to a set of error and warning records, and each record is either a numeric range or a
 * call to one of the private check methods further down. Most of those methods ignore their param
 * argument and read ActiveState.ValidatedObject, cast to the element type, beam cell, shell layer
 * or spring they expect. The two Update methods rewrite shared shell-layer entries from a
 * thickness, so whichever thickness was passed last governs every layer handled afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Common.Validation;
using CALMENO.GeometryLibrary;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Data.ElementGeometries;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using IdealisationType = AtenaStudio.Preprocessor.Data.ElementTypes.IdealisationType;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    /// <summary>
    /// Contains default validation rules and default values of geometries.
    /// </summary>
    public static class ElementGeometryConstants
    {
        #region Values
        /// <summary>
        /// Shared, mutable default values keyed by property name. Because they are static, changing
        /// a value here affects every new geometry.
        /// </summary>
        public static readonly Dictionary<string, object> DefaultValues2D = new Dictionary<string, object>()
        {
            { nameof( Geometry2D.Thickness ), 1 },
            { nameof( Geometry2D.ThicknessUnit ), DimensionUnit.MeterUnitName },
        };

        /// <summary>
        /// Holds only the plane-stress idealisation. The thickness defaults for 2D geometries are
        /// in DefaultValues2D above.
        /// </summary>
        public static readonly Dictionary<string, object> DefaultValues2D_Space2D3D = new Dictionary<string, object>()
        {
            { nameof( Geometry2D.Idealisation ), IdealisationType.PLANE_STRESS },
        };

        /// <summary>
        /// Reinforcement in an axisymmetric model gets ONE_D, the same idealisation the cable and
        /// truss defaults use, not AXISYMMETRIC.
        /// </summary>
        public static readonly Dictionary<string, object> DefaultValues2D_AxisymmetricReinf = new Dictionary<string, object>()
        {
            { nameof( Geometry2D.Idealisation ), IdealisationType.ONE_D },
        };

        /// <summary>
        /// Sets the AXISYMMETRIC idealisation and nothing else.
        /// </summary>
        public static readonly Dictionary<string, object> DefaultValues2D_Axisymmetric = new Dictionary<string, object>
        {
            { nameof( Geometry2D.Idealisation ), IdealisationType.AXISYMMETRIC },
        };

        /// <summary>
        /// 3D geometries get THREE_D, the same idealisation that DefaultValuesBeam3D and
        /// DefaultValuesShell3D set.
        /// </summary>
        public static readonly Dictionary<string, object> DefaultValues3D = new Dictionary<string, object>()
        {
            {nameof( Geometry3D.Idealisation ), IdealisationType.THREE_D },
        };

        /// <summary>
        /// The eight solid heights of 0.05 sum to 0.4 and the six widths sum to 0.3, matching
        /// ReferenceHeight and ReferenceWidth below. The user-edited flag lists have the same
        /// lengths, 8 and 6, so change the lengths of both lists together. NumberOfIPsInR is 2, the
        /// one value the RulesBeam warning range [2, 2] accepts. The keys "DefineLocalAxisZ" and
        /// "ReinfBarAreaUnit" are plain strings, so renaming a property does not update them the
        /// way nameof would.
        /// </summary>
        public static readonly Dictionary<string, object> DefaultValuesBeam = new Dictionary<string, object>()
        {
            { nameof( GeometryBeam.SolidHeights ), new List<double>() { 0.05, 0.05, 0.05, 0.05, 0.05, 0.05, 0.05, 0.05 } },
            { nameof( GeometryBeam.SolidWidths ), new List<double>() { 0.05, 0.05, 0.05, 0.05, 0.05, 0.05 } },
            { nameof( GeometryBeam.SolidHeightsUserEdited ), new List<bool>() { false, false, false, false, false, false, false, false } },
            { nameof( GeometryBeam.SolidWidthsUserEdited ), new List<bool>() { false, false, false, false, false, false } },
            { nameof( GeometryBeam.ReferenceUnit ), DimensionUnit.MeterUnitName },
            { nameof( GeometryBeam.IsFiberRaster ), true },
            { nameof( GeometryBeam.ReferenceWidth ), 0.3 },
            { nameof( GeometryBeam.ReferenceHeight ), 0.4 },
            { nameof( GeometryBeam.NumberOfIPsInR ), 2 }, // Between 2-3 of s-direction.
            { "DefineLocalAxisZ", true },
            { nameof( GeometryBeam.LocalAxisZ ), new CcVector3d( 0, 0, 1 ) },
            { nameof( GeometryBeam.ReduceTau_XY ), false },
            { nameof( GeometryBeam.ReduceTau_XZ ), false },
            { "ReinfBarAreaUnit", AreaUnit.MilliMeterSquaredName },
        };

        /// <summary>
        /// Sets the BEAM_3D idealisation and nothing else.
        /// </summary>
        public static readonly Dictionary<string, object> DefaultValuesBeam1D = new Dictionary<string, object>()
        {
            { nameof( ElementGeometry.Idealisation ), IdealisationType.BEAM_3D },
        };

        /// <summary>
        /// LocalAxisX starts as (1, 0, 0). This is not the zero vector, so the default passes
        /// validateBeamLocalAxisX.
        /// </summary>
        public static readonly Dictionary<string, object> DefaultValuesBeam3D = new Dictionary<string, object>()
        {
            { nameof( Geometry3D.Idealisation ), IdealisationType.THREE_D },
            { nameof( GeometryBeam3D.LocalAxisX ), new CcVector3d( 1, 0, 0 ) },
        };

        public static readonly Dictionary<string, object> DefaultValuesBeam_Axisymmetric = new Dictionary<string, object>()
        {

        };

        /// <summary>
        /// Each value is boxed according to its literal type. 10458000, 2100000 and 10000 become
        /// int, 26400000000 becomes long because it exceeds int.MaxValue, and 0.1 becomes double.
        /// Code that reads these entries must therefore convert the value rather than unbox it
        /// straight to double. As bare numbers, 10458000 lies inside the MaxBondStrength warning
        /// range up to 40000000, 2100000 lies inside the SlipUnloadCoefficient warning range up to
        /// 10000000, and WobbleCoefficient 0.0001 sits on the closed lower bound of its ranges.
        /// FrictionConstantUnit is a literal string, not a constant from a unit class.
        /// </summary>
        public static readonly Dictionary<string, object> DefaultValuesCable = new Dictionary<string, object>()
        {
            { nameof( GeometryCable.MaxBondStrength ), 10458000 },
            { nameof( GeometryCable.MaxBondStrengthUnit ), PressureUnit.MegaPascalName },

            { nameof( GeometryCable.BondSlipStiffness ), 26400000000 },
            { nameof( GeometryCable.BondSlipStiffnessUnit ), BondSlipStiffnessUnit.MPa_mm_Name },

            { nameof( GeometryCable.SlipUnloadCoefficient ), 2100000 },
            { nameof( GeometryCable.SlipUnloadCoefficientUnit ), PressureUnit.MegaPascalName },
            
            { nameof( GeometryCable.CrossSectionAreaUnit ), AreaUnit.MilliMeterSquaredName },

            { nameof( GeometryCable.AnchorType ), REAnchorType.Both },
            { nameof( GeometryCable.FrictionCoefficient ), 0.1 },
            { nameof( GeometryCable.FrictionConstant ), 10000 },
            { nameof( GeometryCable.FrictionConstantUnit ), "MN/m" },
            { nameof( GeometryCable.DeviatorRadius ), 0.1 },
            { nameof( GeometryCable.DeviatorRadiusUnit ), DimensionUnit.MeterUnitName },
            { nameof( GeometryCable.WobbleCoefficient ), 0.0001 },
            { nameof( GeometryCable.ReinforcementPerimeterUnit ), DimensionUnit.MilliMeterName },

            { nameof( GeometryCable.IsActiveDependencyFunctions ), false },
            { nameof( GeometryCable.IsActiveTemperature ), false },
            { nameof( GeometryCable.IsActiveCorrosion ), false },
            { nameof( GeometryCable.IsActiveLocation ), false },
            { nameof( GeometryCable.IsActiveAging ), false },
            { nameof( GeometryCable.IsActiveRadiation ), false },
        };

        /// <summary>
        /// The Bar, Tendon and Mesh sets share the ONE_D idealisation and differ only in
        /// ReinforcementPerimeter. The remaining cable settings are in DefaultValuesCable.
        /// </summary>
        public static readonly Dictionary<string, object> DefaultValuesCable_Bar = new Dictionary<string, object>()
        {
            { nameof( ElementGeometry.Idealisation ), IdealisationType.ONE_D },
            { nameof( GeometryCable.ReinforcementPerimeter ), 0.03769911184307752 },
        };

        /// <summary>
        /// The tendon perimeter, about 0.0481, lies above the 0.0376992 warning floor in
        /// RulesCable_Tendon, so this default does not warn.
        /// </summary>
        public static readonly Dictionary<string, object> DefaultValuesCable_Tendon = new Dictionary<string, object>()
        {
            { nameof( ElementGeometry.Idealisation ), IdealisationType.ONE_D },
            { nameof( GeometryCable.ReinforcementPerimeter ), 0.04806636759992383 },
        };

        /// <summary>
        /// RulesCable_Mesh has no entries, so this perimeter has no mesh-specific range to meet.
        /// </summary>
        public static readonly Dictionary<string, object> DefaultValuesCable_Mesh = new Dictionary<string, object>()
        {
            { nameof( ElementGeometry.Idealisation ), IdealisationType.ONE_D },
            { nameof( GeometryCable.ReinforcementPerimeter ), 0.025132741228718346 },
        };

        /// <summary>
        /// CrossSectionArea is 1.0 as a double, unlike the int 1 used for the 2D Thickness. As a
        /// bare number it sits exactly on the closed upper bound of the RulesTruss error range, so
        /// it passes that range, while any larger area fails it.
        /// </summary>
        public static readonly Dictionary<string, object> DefaultValuesTruss = new Dictionary<string, object>()
        {
            { nameof( ElementGeometry.Idealisation ), IdealisationType.ONE_D },
            { nameof( GeometryTruss.CrossSectionArea ), 1.0 },
            { nameof( GeometryTruss.CrossSectionAreaUnit ), AreaUnit.MilliMeterSquaredName },
        };

        // The reference thickness is artificial because it should have been calculated with orthotropic values.
        public static readonly Dictionary<string, object> DefaultValuesShell = new Dictionary<string, object>()
        {
            { nameof( GeometryShell.SolidThickness ), new List<double>() { 0.05, 0.05, 0.05, 0.05, 0.05, 0.05 } },
            { nameof( GeometryShell.SolidThicknessUserEdited ), new List<bool>() { false, false, false, false, false, false } },
            { nameof( GeometryShell.LocalAxisZ ), new CcVector3d( 0, 0, 1 ) },
            { nameof( GeometryShell.LocalAxisXDefinition ), AxisDefinition.Automatic },
            { nameof( GeometryShell.LocalAxisX ), new CcVector3d( 1, 0, 0 ) },
            { nameof( GeometryShell.ReferenceThickness ), 0.3 },
            { nameof( GeometryShell.ReferenceUnit ), DimensionUnit.MeterUnitName },
            { nameof( GeometryShell.ReduceTau_XY ), false },
            { nameof( GeometryShell.ReduceTau_XZ_YZ ), false },
        };

        /// <summary>
        /// Starts without Diameter or Cover keys. UpdateDefaultValuesShellLayerParams adds them on
        /// its first call and overwrites them on later calls. Reading those keys through the
        /// indexer before that call throws KeyNotFoundException. NumberOfProfiles 5 lies in the
        /// RulesShellCalculator warning range [4, 20].
        /// </summary>
        public static readonly Dictionary<string, object> DefaultValuesShellLayer = new Dictionary<string, object>()
        {
            { nameof( ShellReinfLayer.Enabled ), true },
            { nameof( ShellReinfLayer.IsCalculator ), true },
            { nameof( ShellReinfLayer.Location ), ReinforcementLocation.Both },
            { nameof( ShellReinfLayer.NumberOfProfiles ), 5 },
            { nameof( ShellReinfLayer.Vector ), new CcVector3d( 1, 0, 0 ) },
            { nameof( ShellReinfLayer.ActiveInCompression ), true },
            { nameof( ShellReinfLayer.ReferenceUnit ), DimensionUnit.MilliMeterName },
            { nameof( ShellReinfLayer.CrossSectionAreaUnit ), AreaUnit.MilliMeterSquaredName },
        };

        /// <summary>
        /// Shells in 2D get the SHELL idealisation, while DefaultValuesShell3D below uses THREE_D.
        /// </summary>
        public static readonly Dictionary<string, object> DefaultValuesShell2D = new Dictionary<string, object>()
        {
            { nameof( Geometry2D.Idealisation ), IdealisationType.SHELL },
        };

        public static readonly Dictionary<string, object> DefaultValuesShell3D = new Dictionary<string, object>()
        {
            { nameof( Geometry3D.Idealisation ), IdealisationType.THREE_D },
        };

        /// <summary>
        /// Only direction 1 starts active, which is enough for validateActivationOfSpringDirections
        /// to pass. The three direction vectors are the unit axes, none of them zero, so the
        /// direction checks pass as well. Vector lengths of 1.0 sit inside both RulesSpring length
        /// ranges.
        /// </summary>
        public static readonly Dictionary<string, object> DefaultValuesSpring = new Dictionary<string, object>()
        {
            { nameof( GeometrySpring.ActivateSpring1 ), true },
            { nameof( GeometrySpring.ActivateSpring2 ), false },
            { nameof( GeometrySpring.ActivateSpring3 ), false },
            { nameof( GeometrySpring.DirectionVector1 ), new CcVector3d( 1, 0, 0 ) },
            { nameof( GeometrySpring.DirectionVector2 ), new CcVector3d( 0, 1, 0 ) },
            { nameof( GeometrySpring.DirectionVector3 ), new CcVector3d( 0, 0, 1 ) },
            { nameof( GeometrySpring.VectorLength1 ), 1.0d },
            { nameof( GeometrySpring.VectorLength2 ), 1.0d },
            { nameof( GeometrySpring.VectorLength3 ), 1.0d },
            { nameof( GeometrySpring.VectorLengthUnit ), DimensionUnit.MeterUnitName },
        };

        /// <summary>
        /// Areas of 1.0 lie in both RulesPointSpring ranges, [0, 10000] and [0.0001, 100].
        /// </summary>
        public static readonly Dictionary<string, object> DefaultValuesPointSpring = new Dictionary<string, object>()
        {
            { nameof( GeometryPointSpring.CrossSectionArea1 ), 1.0d },
            { nameof( GeometryPointSpring.CrossSectionArea2 ), 1.0d },
            { nameof( GeometryPointSpring.CrossSectionArea3 ), 1.0d },
            { nameof( GeometryPointSpring.CrossSectionAreaUnit ), AreaUnit.MeterSquaredName },
        };

        /// <summary>
        /// Besides the three thicknesses, this set also carries the three IsVectorLocal flags,
        /// named through GeometrySurfaceSpring. Curve springs therefore start with the same flag
        /// values as DefaultValuesSurfaceSpring.
        /// </summary>
        public static readonly Dictionary<string, object> DefaultValuesCurveSpring = new Dictionary<string, object>()
        {
            { nameof( GeometryCurveSpring.Thickness1 ), 1.0d },
            { nameof( GeometryCurveSpring.Thickness2 ), 1.0d },
            { nameof( GeometryCurveSpring.Thickness3 ), 1.0d },
            { nameof( GeometryCurveSpring.ThicknessUnit ), DimensionUnit.MeterUnitName },

            { nameof( GeometrySurfaceSpring.IsVectorLocal1 ), false },
            { nameof( GeometrySurfaceSpring.IsVectorLocal2 ), false },
            { nameof( GeometrySurfaceSpring.IsVectorLocal3 ), false },
        };

        /// <summary>
        /// RulesSurfaceSpring has no entries, so these flags have no matching range rules.
        /// </summary>
        public static readonly Dictionary<string, object> DefaultValuesSurfaceSpring = new Dictionary<string, object>()
        {
            { nameof( GeometrySurfaceSpring.IsVectorLocal1 ), false },
            { nameof( GeometrySurfaceSpring.IsVectorLocal2 ), false },
            { nameof( GeometrySurfaceSpring.IsVectorLocal3 ), false },
        };

        /// <summary>
        /// Mutates the shared DefaultValuesShellLayer, so every layer created after this call gets
        /// these Diameter and Cover defaults. The thickness bands are [0, 0.03), [0.03, 0.06),
        /// [0.06, 0.12) and 0.12 and above.
        /// </summary>
        public static void UpdateDefaultValuesShellLayerParams( double thickness )
        {
            // For very thin shells the defaults scale with the thickness so they stay inside it.
            // Example: thickness 0.02 gives a diameter of 0.01 and a cover of 0.002.
            if( thickness < 0.03 )
            {
                // Assigning through the Dictionary indexer inserts the key when it is missing and
                // replaces the value otherwise. The first call therefore creates the Diameter and
                // Cover entries that DefaultValuesShellLayer starts without.
                DefaultValuesShellLayer[ nameof( ShellReinfLayer.Diameter ) ] = 0.5 * thickness;
                DefaultValuesShellLayer[ nameof( ShellReinfLayer.Cover ) ] = 0.1 * thickness;
            }
            else if( thickness < 0.06 )
            {
                // A thickness of 0.05 lands here and gives diameter 0.008 and cover 0.015, fixed
                // values that no longer scale with the thickness. 0.03 itself also lands here,
                // because the first test is a strict less-than.
                DefaultValuesShellLayer[ nameof( ShellReinfLayer.Diameter ) ] = 0.008; // Test values for now.
                DefaultValuesShellLayer[ nameof( ShellReinfLayer.Cover ) ] = 0.015;  // Test values for now.
            }
            else if( thickness < 0.12 )
            {
                // A thickness of 0.1 gives diameter 0.010 and cover 0.020. 0.06 itself lands here
                // as well.
                DefaultValuesShellLayer[ nameof( ShellReinfLayer.Diameter ) ] = 0.010; // Test values for now.
                DefaultValuesShellLayer[ nameof( ShellReinfLayer.Cover ) ] = 0.020;  // Test values for now.
            }
            else
            {
                // Every thickness from 0.12 up ends here. A NaN thickness also ends here, because
                // every less-than comparison with NaN is false.
                DefaultValuesShellLayer[ nameof( ShellReinfLayer.Diameter ) ] = 0.012; // Test values for now.
                DefaultValuesShellLayer[ nameof( ShellReinfLayer.Cover ) ] = 0.025;  // Test values for now.
            }
        }

        /// <summary>
        /// Replaces the Diameter, Cover and Distance rule sets in RulesShellCalculator for the
        /// given shell thickness, using the same bands as UpdateDefaultValuesShellLayerParams. The
        /// rules are static and shared, so they stay as the last call set them until this runs
        /// again. Calling it with the same thickness as the default update keeps the default
        /// diameter and cover inside the error range. Example: thickness 0.2 gives a default
        /// diameter of 0.012, which lies in (0, 0.2].
        /// </summary>
        public static void UpdateDefaultRulesShellLayerParams( double thickness )
        {
            // Below 0.03 there is no warning band, only the error range up to the thickness
            // itself, because such thin shells fall outside every warning range.
            if( thickness < 0.03 )
            {
                // Diameter is gated by canValidateShellReinfLayer, so it applies to any enabled
                // layer. Cover is gated by isCalculatorChecked, so it applies only when the
                // calculator is on. A thickness of 0.02 gives a Diameter range of (0, 0.02], and
                // the matching default of 0.01 fits inside it.
                RulesShellCalculator[ nameof( ShellReinfLayer.Diameter ) ] = new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<double>.LeftOpenInterval( 0, thickness, canValidateShellReinfLayer ) )
                };

                RulesShellCalculator[ nameof( ShellReinfLayer.Cover ) ] = new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<double>.LeftOpenInterval( 0, thickness, isCalculatorChecked ) )
                };
            }
            else if( thickness < 0.06 )
            {
                // Assigning a new HashSet drops every record the previous call left for this key.
                // For example, moving from 0.1 to 0.04 removes the Diameter warning range. A
                // thickness of 0.04 gives the Diameter range (0, 0.04], which holds the 0.008
                // default.
                RulesShellCalculator[ nameof( ShellReinfLayer.Diameter ) ] = new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<double>.LeftOpenInterval( 0, thickness, canValidateShellReinfLayer ) ),
                };

                // The cover warning range [0.005, 0.025] does not depend on the thickness. With a
                // thickness of 0.04, the 0.015 default cover passes both records.
                RulesShellCalculator[ nameof( ShellReinfLayer.Cover ) ] = new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<double>.LeftOpenInterval( 0, thickness, isCalculatorChecked ) ),
                    Rule.Record( ErrorType.Warning, Rule<double>.ClosedInterval( 0.005, 0.025, isCalculatorChecked ) )
                };
            }
            else if( thickness < 0.12 )
            {
                // This diameter warning range is left-open, so 0.004 itself warns while 0.025
                // passes. The 0.010 default for a thickness of 0.1 lies inside it.
                RulesShellCalculator[ nameof( ShellReinfLayer.Diameter ) ] = new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<double>.LeftOpenInterval( 0, thickness, canValidateShellReinfLayer ) ),
                    Rule.Record( ErrorType.Warning, Rule<double>.LeftOpenInterval( 0.004, 0.025, canValidateShellReinfLayer ) ),
                };

                // With a thickness of 0.1, the 0.020 default cover lies in [0.010, 0.030].
                RulesShellCalculator[ nameof( ShellReinfLayer.Cover ) ] = new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<double>.LeftOpenInterval( 0, thickness, isCalculatorChecked ) ),
                    Rule.Record( ErrorType.Warning, Rule<double>.ClosedInterval( 0.010, 0.030, isCalculatorChecked ) )
                };
            }
            else
            {
                // A thickness of 0.5 gives an error range of (0, 0.5] and a warning range of
                // [0.006, 0.032]. The 0.012 default meets both.
                RulesShellCalculator[ nameof( ShellReinfLayer.Diameter ) ] = new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<double>.LeftOpenInterval( 0, thickness, canValidateShellReinfLayer ) ),
                    Rule.Record( ErrorType.Warning, Rule<double>.ClosedInterval( 0.006, 0.032, canValidateShellReinfLayer ) ),
                };

                // With a thickness of 0.5, the 0.025 default cover lies in [0.010, 0.050].
                RulesShellCalculator[ nameof( ShellReinfLayer.Cover ) ] = new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<double>.LeftOpenInterval( 0, thickness, isCalculatorChecked ) ),
                    Rule.Record( ErrorType.Warning, Rule<double>.ClosedInterval( 0.010, 0.050, isCalculatorChecked ) )
                };
            }

            // Distance gets a position check that reads Diameter and CrossSectionArea, plus a hard
            // range from 0 to the thickness. This set is rebuilt on every call, so it always
            // follows the thickness last passed in.
            RulesShellCalculator[ nameof( ShellReinfLayer.Distance ) ] = new HashSet<RuleRecord>()
            {
                Rule.Record( ErrorType.Error, Rule.MethodCall( validateShellReinforcementPosition ) ),
                Rule.Record( ErrorType.Error, Rule<double>.ClosedInterval( 0, thickness ) ),
            };
        }
        #endregion

        #region Rules
        // 2D type elements
        public static RulesCollection Rules2D = new RulesCollection()
        {
            {
                nameof( Geometry2D.Thickness ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<double>.ClosedInterval( 0, 1000, isVisibleThickness ) ),
                    Rule.Record( ErrorType.Warning, Rule<double>.ClosedInterval( 0.001, 10, isVisibleThickness ) ),
                }
            },
        };

        /// <summary>
        /// Holds no entries. The thickness ranges exist only in Rules2D.
        /// </summary>
        public static RulesCollection Rules3D = new RulesCollection()
        {
            
        };

        // 1D type elements
        public static RulesCollection RulesCable = new RulesCollection()
        {
            {
                nameof( GeometryCable.DeviatorRadius ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<double>.ClosedInterval( 0.0001, 10000, isVisibleExternalCable ) ),
                    Rule.Record( ErrorType.Warning, Rule<double>.ClosedInterval( 0.0001, 1000, isVisibleExternalCable ) )
                }
            },
            {
                nameof( GeometryCable.FrictionCoefficient ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<double>.ClosedInterval( 0.0001, 1000000, isVisibleExternalCable ) ),
                    Rule.Record( ErrorType.Warning, Rule<double>.ClosedInterval( 0.0001, 1000, isVisibleExternalCable ) )
                }
            },
            {
                nameof( GeometryCable.FrictionConstant ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<double>.ClosedInterval( 100, 1000000000000, isVisibleExternalCable ) ),
                    Rule.Record( ErrorType.Warning, Rule<double>.ClosedInterval( 100, 1000000000, isVisibleExternalCable ) )
                }
            },
            {
                nameof( GeometryCable.WobbleCoefficient ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<double>.ClosedInterval( 0.0001, 0.02, isVisibleUnbondedTendon ) ),
                    Rule.Record( ErrorType.Warning, Rule<double>.ClosedInterval( 0.0001, 0.02, isVisibleUnbondedTendon ) )
                }
            },
            {
                nameof( GeometryCable.SlipUnloadCoefficient ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<double>.OpenInterval( 0, 100000000, isVisibleSlipUnloadCoefficient ) ),
                    Rule.Record( ErrorType.Warning, Rule<double>.ClosedInterval( 0, 10000000, isVisibleSlipUnloadCoefficient ) ),
                }
            },
            {
                nameof( GeometryCable.MaxBondStrength ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<double>.ClosedInterval( 0.00001, 1000000000, isVisibleMaxBondStrength ) ),
                    Rule.Record( ErrorType.Warning, Rule<double>.ClosedInterval( 0.00001, 40000000, isVisibleMaxBondStrength ) ),
                }
            },
        };

        /// <summary>
        /// The lower error bounds allow very small bar sizes. The bar's default perimeter of about
        /// 0.0377 lies inside both ranges.
        /// </summary>
        public static RulesCollection RulesCable_Bar = new RulesCollection()
        {
            { nameof( GeometryCable.ReinforcementPerimeter ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<double>.OpenInterval( 3.1415E-05, 1000 ) ),
                    Rule.Record( ErrorType.Warning, Rule<double>.ClosedInterval( 0.012566, 10 ) ),
                }
            },
            { nameof( GeometryCable.CrossSectionArea ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<double>.OpenInterval( 7.853750000000001E-07, 1 ) ),
                    Rule.Record( ErrorType.Warning, Rule<double>.ClosedInterval( 1.2566000000000001E-05, 0.01 ) ),
                } 
            }
        };

        /// <summary>
        /// Tendons get higher warning floors than bars: the perimeter floor is 0.0376992 against
        /// 0.012566, and the area floor is 0.000093 against about 1.2566E-05. Neither key has a
        /// condition method, so both apply whenever these rules are checked.
        /// </summary>
        public static RulesCollection RulesCable_Tendon = new RulesCollection()
        {
            { nameof( GeometryCable.ReinforcementPerimeter ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<double>.OpenInterval( 3.1416E-05, 1000 ) ),
                    Rule.Record( ErrorType.Warning, Rule<double>.ClosedInterval( 0.0376992, 10 ) ),
                }
            },
            { nameof( GeometryCable.CrossSectionArea ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<double>.OpenInterval( 0.00001, 1 ) ),
                    Rule.Record( ErrorType.Warning, Rule<double>.ClosedInterval( 0.000093, 0.01 ) ),
                } 
            }
        };

        /// <summary>
        /// Holds no entries, so mesh reinforcement gets no perimeter or area range here.
        /// </summary>
        public static RulesCollection RulesCable_Mesh = new RulesCollection()
        {
            
        };

        /// <summary>
        /// Both records are gated by isNotGeometry2D, so they are skipped for an RECurveType whose
        /// geometry is a Geometry2D. As a bare number, an area of 1 passes the closed error range
        /// [7.854E-11, 1] but falls outside the warning range [0.0000125664, 0.01].
        /// </summary>
        public static RulesCollection RulesTruss = new RulesCollection()
        {
            { nameof( GeometryTruss.CrossSectionArea ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<double>.ClosedInterval( 7.854000000000001E-11, 1, isNotGeometry2D ) ),
                    Rule.Record( ErrorType.Warning, Rule<double>.ClosedInterval( 0.0000125664, 0.01, isNotGeometry2D ) ),
                } 
            }
        };
        
        /// <summary>
        /// The whole LocalAxisZ vector and its _X, _Y and _Z component keys all call the same
        /// validateBeamLocalAxisZ, so editing any one component re-checks the full vector.
        /// NumberOfIPsInR warns for any value other than 2 within the error range 1 to 100; for
        /// example, 3 passes the error record and raises a warning. SolidWidthsNumber and
        /// SolidHeightsNumber share the ranges 1 to 60 for errors and 4 to 20 for warnings.
        /// </summary>
        public static RulesCollection RulesBeam = new RulesCollection()
        {
            { nameof( GeometryBeam.SolidMaterialIds ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateBeamSolidMaterials ) )
                }
            },
            { nameof( GeometryBeam.SolidHeights ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateBeamSolidHeights ) ),
                }
            },
             { nameof( GeometryBeam.SolidWidths ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateBeamSolidWidths ) ),
                }
            },
             { "LocalAxisZ_X", new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateBeamLocalAxisZ ) ),
                }
            },
             { "LocalAxisZ_Y", new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateBeamLocalAxisZ ) ),
                }
            },
             { "LocalAxisZ_Z", new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateBeamLocalAxisZ ) ),
                }
            },
            { "LocalAxisZ", new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateBeamLocalAxisZ ) ),
                }
            },
            { nameof( GeometryBeam.NumberOfIPsInR ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<int>.ClosedInterval( 1, 100 ) ),
                    Rule.Record( ErrorType.Warning, Rule<int>.ClosedInterval( 2, 2 ) ),
                }
            },
            { nameof( GeometryBeam.ReferenceHeight ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<double>.ClosedInterval( 0.00001, 1000 ) ),
                    Rule.Record( ErrorType.Warning, Rule<double>.ClosedInterval( 0.01, 1 ) ),
                }
            },
            { nameof( GeometryBeam.ReferenceWidth ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<double>.ClosedInterval( 0.00001, 1000 ) ),
                    Rule.Record( ErrorType.Warning, Rule<double>.ClosedInterval( 0.01, 1 ) ),
                }
            },
            { nameof( GeometryBeam.SolidWidthsNumber ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<int>.ClosedInterval( 1, 60 ) ),
                    Rule.Record( ErrorType.Warning, Rule<int>.ClosedInterval( 4, 20 ) )
                }
            },
            { nameof( GeometryBeam.SolidHeightsNumber ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<int>.ClosedInterval( 1, 60 ) ),
                    Rule.Record( ErrorType.Warning, Rule<int>.ClosedInterval( 4, 20 ) )
                }
            },
        };

        /// <summary>
        /// Uses the same two reference keys as RulesBeam but with higher floors: 0.0001 for errors
        /// and 0.1 for warnings. A reference height of 0.05 passes RulesBeam without a warning but
        /// warns here. The defaults 0.3 and 0.4 pass both collections.
        /// </summary>
        public static RulesCollection RulesBeam1D = new RulesCollection()
        {
            {
                nameof( GeometryBeam.ReferenceHeight ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<double>.ClosedInterval( 0.0001, 1000 ) ),
                    Rule.Record( ErrorType.Warning, Rule<double>.ClosedInterval( 0.1, 1 ) ),
                }
            },
            {
                nameof( GeometryBeam.ReferenceWidth ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<double>.ClosedInterval( 0.0001, 1000 ) ),
                    Rule.Record( ErrorType.Warning, Rule<double>.ClosedInterval( 0.1, 1 ) ),
                }
            },
        };
        
        /// <summary>
        /// Every key here calls validateBeamLocalAxisX, which casts the geometry to GeometryBeam3D.
        /// These rules therefore fit only element types whose geometry is of that type.
        /// </summary>
        public static RulesCollection RulesBeam3D = new RulesCollection()
        {
            { "LocalAxisX_X", new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateBeamLocalAxisX ) ),
                }
            },
            { "LocalAxisX_Y", new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateBeamLocalAxisX ) ),
                }
            },
            { "LocalAxisX_Z", new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateBeamLocalAxisX ) ),
                }
            },
            { "LocalAxisX", new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateBeamLocalAxisX ) ),
                }
            },            
        };

        /// <summary>
        /// Checked with a BeamCell as the validated object. The two AreaST range records are gated
        /// by isFiberCoords, and validateBeamSolidArea returns true at once when the raster is on,
        /// so with the raster on nothing about AreaST can fail. Example with the raster off: an
        /// area of 0.05 passes the error range (0.000001, 1000] but warns against [0.10, 1.00].
        /// </summary>
        public static RulesCollection RulesBeamSolidCell = new RulesCollection()
        {
            { "AreaST", new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateBeamSolidArea ) ),
                    Rule.Record( ErrorType.Error, Rule<double>.LeftOpenInterval( 0.000001, 1000, isFiberCoords ) ),
                    Rule.Record( ErrorType.Warning, Rule<double>.ClosedInterval( 0.10, 1.00, isFiberCoords ) ),
                    
                }
            },
            { nameof( BeamCell.CoordS ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateBeamSolidCoordS ) ),
                }
            },   
            { nameof( BeamCell.CoordT ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateBeamSolidCoordT ) ),
                }
            },        
            { nameof( BeamCell.Material ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateBeamSolidMaterial ) ),
                }
            },        
        };

        /// <summary>
        /// Unlike the solid-cell ranges, these area ranges have no condition, and the rebar
        /// position checks skip only disabled cells, not the raster case. Example: an area of 0.005
        /// passes (0.0000001, 100] and warns against [0.01, 0.1].
        /// </summary>
        public static RulesCollection RulesBeamRebarCell = new RulesCollection()
        {
            { "AreaST", new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateBeamRebarArea ) ),
                    Rule.Record( ErrorType.Error, Rule<double>.LeftOpenInterval( 0.0000001, 100 ) ),
                    Rule.Record( ErrorType.Warning, Rule<double>.ClosedInterval( 0.01, 0.1 ) ),
                }
            },
            { nameof( BeamCell.CoordS ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateBeamRebarCoordS ) ),
                }
            },
            { nameof( BeamCell.CoordT ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateBeamRebarCoordT ) ),
                }
            },
            { nameof( BeamCell.Material ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateBeamRebarMaterial ) ),
                }
            },
        };
        
        /// <summary>
        /// The local X keys use validateShellLocalAxisX, which ignores the vector when the X axis
        /// is automatic. The local Z keys use validateShellLocalAxisZ, which rejects a zero vector
        /// regardless of the axis definition. The default six solid thicknesses of 0.05 sum to 0.3,
        /// the default ReferenceThickness, which lies inside both ReferenceThickness ranges.
        /// </summary>
        public static RulesCollection RulesShell = new RulesCollection()
        {
            { nameof( GeometryShell.SolidMaterialIds ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateShellSolidMaterials ) )
                }
            },
            { nameof( GeometryShell.SolidThickness ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateShellSolidThickness ) ),
                }
            },		
            { nameof( GeometryShell.ReferenceThickness ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<double>.ClosedInterval( 0.00001, 1000 ) ),
                    Rule.Record( ErrorType.Warning, Rule<double>.ClosedInterval( 0.01, 1 ) ),
                }
            },
            { nameof( GeometryShell.SolidThicknessNumber ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<int>.ClosedInterval( 1, 60 ) ),
                    Rule.Record( ErrorType.Warning, Rule<int>.ClosedInterval( 4, 20 ) )
                }
            },
            { "LocalAxisX_X", new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateShellLocalAxisX ) ),
                }
            },
            { "LocalAxisX_Y", new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateShellLocalAxisX ) ),
                }
            },
             { "LocalAxisX_Z", new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateShellLocalAxisX ) ),
                }
            },
            { "LocalAxisX", new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateShellLocalAxisX ) ),
                }
            },
            { "LocalAxisZ_X", new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateShellLocalAxisZ ) ),
                }
            },
             { "LocalAxisZ_Y", new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateShellLocalAxisZ ) ),
                }
            },
             { "LocalAxisZ_Z", new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateShellLocalAxisZ ) ),
                }
            },
            { "LocalAxisZ", new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateShellLocalAxisZ ) ),
                }
            },

        };

        /// <summary>
        /// Holds the fixed shell-layer rules. Diameter, Cover and Distance are added later by
        /// UpdateDefaultRulesShellLayerParams.
        /// </summary>
        public static RulesCollection RulesShellCalculator = new RulesCollection()
        {
            { nameof( ShellReinfLayer.NumberOfProfiles ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<int>.ClosedInterval( 1, 60, isCalculatorChecked ) ),
                    Rule.Record( ErrorType.Warning, Rule<int>.ClosedInterval( 4, 20, isCalculatorChecked ) )
                }
            },
            { nameof( ShellReinfLayer.CrossSectionArea ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<double>.LeftOpenInterval( 0.0000001, 100, canValidateShellReinfLayer ) ),
                    Rule.Record( ErrorType.Warning, Rule<double>.ClosedInterval( 0.01, 1, canValidateShellReinfLayer ) )
                }
            }, // There are also default cross sections defined.
            { "Vector_X", new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateShellReinfLayerVector ) ),
                }
            },
             { "Vector_Y", new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateShellReinfLayerVector ) ),
                }
            },
            { "Vector_Z", new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateShellReinfLayerVector ) ),
                }
            },
            {
                nameof( ShellReinfLayer.Vector ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateShellReinfLayerVector ) ),
                }
            },
        };

        /// <summary>
        /// Holds no entries, like RulesShell3D below. The shell ranges are in RulesShell.
        /// </summary>
        public static RulesCollection RulesShell2D = new RulesCollection()
        {

        };

        public static RulesCollection RulesShell3D = new RulesCollection()
        {

        };

        // Spring
        public static RulesCollection RulesSpring = new RulesCollection()
        {
            { nameof( GeometrySpring.VectorLength1 ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<double>.ClosedInterval( 0, 10000, isActivatedSpringDirection1 ) ), // Maybe another check costs some time, but I think that should be solid.
                    Rule.Record( ErrorType.Warning, Rule<double>.ClosedInterval( 0.001, 100, isActivatedSpringDirection1 ) )
                }
            }, // There are also default lengths defined.
            { nameof( GeometrySpring.VectorLength2 ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<double>.ClosedInterval( 0, 10000, isActivatedSpringDirection2 ) ),
                    Rule.Record( ErrorType.Warning, Rule<double>.ClosedInterval( 0.001, 100, isActivatedSpringDirection2 ) )
                }
            }, // There are also default lengths defined.
            { nameof( GeometrySpring.VectorLength3 ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<double>.ClosedInterval( 0, 10000, isActivatedSpringDirection3 ) ),
                    Rule.Record( ErrorType.Warning, Rule<double>.ClosedInterval( 0.001, 100, isActivatedSpringDirection3 ) )
                }
            }, // There are also default lengths defined.
            { "Direction1_X", new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateSpringDirection1, isActivatedSpringDirection1 ) ),
                }
            },
             { "Direction1_Y", new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateSpringDirection1, isActivatedSpringDirection1 ) ),
                }
            },
             { "Direction1_Z", new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateSpringDirection1, isActivatedSpringDirection1 ) ),
                }
            },
             { nameof( GeometrySpring.DirectionVector1 ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateSpringDirection1, isActivatedSpringDirection1 ) ),
                }
            },
             { "Direction2_X", new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateSpringDirection2, isActivatedSpringDirection2 ) ),
                }
            },
             { "Direction2_Y", new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateSpringDirection2, isActivatedSpringDirection2 ) ),
                }
            },
             { "Direction2_Z", new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateSpringDirection2, isActivatedSpringDirection2 ) ),
                }
            },
             { nameof( GeometrySpring.DirectionVector2 ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateSpringDirection2, isActivatedSpringDirection2 ) ),
                }
            },
             { "Direction3_X", new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateSpringDirection3, isActivatedSpringDirection3 ) ),
                }
            },
             { "Direction3_Y", new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateSpringDirection3, isActivatedSpringDirection3 ) ),
                }
            },
             { "Direction3_Z", new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateSpringDirection3, isActivatedSpringDirection3 ) ),
                }
            },
             { nameof( GeometrySpring.DirectionVector3 ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateSpringDirection3, isActivatedSpringDirection3 ) ),
                }
            },
             { nameof( GeometrySpring.ActivateSpring1 ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateActivationOfSpringDirections ) ),
                }
            },
             { nameof( GeometrySpring.ActivateSpring2 ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateActivationOfSpringDirections ) ),
                }
            },
             { nameof( GeometrySpring.ActivateSpring3 ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateActivationOfSpringDirections ) ),
                }
            },
             { nameof( GeometrySpring.Material1 ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateSpringMaterial1, isActivatedSpringDirection1 ) ),
                }
            },
             { nameof( GeometrySpring.Material2 ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateSpringMaterial2, isActivatedSpringDirection2 ) ),
                }
            },
             { nameof( GeometrySpring.Material3 ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule.MethodCall( validateSpringMaterial3, isActivatedSpringDirection3 ) ),
                }
            },
        };

        /// <summary>
        /// These ranges have no condition, so an area is checked even for an inactive direction,
        /// unlike the RulesSpring vector lengths. An area of zero passes the error range [0, 10000]
        /// and warns, because the warning range starts at 0.0001.
        /// </summary>
        public static RulesCollection RulesPointSpring = new RulesCollection()
        {
            { nameof( GeometryPointSpring.CrossSectionArea1 ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<double>.ClosedInterval( 0, 10000 ) ),
                    Rule.Record( ErrorType.Warning, Rule<double>.ClosedInterval( 0.0001, 100 ) )
                }
            },
            { nameof( GeometryPointSpring.CrossSectionArea2 ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<double>.ClosedInterval( 0, 10000 ) ),
                    Rule.Record( ErrorType.Warning, Rule<double>.ClosedInterval( 0.0001, 100 ) )
                }
            },
            { nameof( GeometryPointSpring.CrossSectionArea3 ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<double>.ClosedInterval( 0, 10000 ) ),
                    Rule.Record( ErrorType.Warning, Rule<double>.ClosedInterval( 0.0001, 100 ) )
                }
            },
        };

        /// <summary>
        /// Applies the same ranges as RulesPointSpring to thicknesses. The 1.0 defaults pass both.
        /// </summary>
        public static RulesCollection RulesCurveSpring = new RulesCollection()
        {
            { nameof( GeometryCurveSpring.Thickness1 ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<double>.ClosedInterval( 0, 10000 ) ),
                    Rule.Record( ErrorType.Warning, Rule<double>.ClosedInterval( 0.0001, 100 ) )
                }
            },
            { nameof( GeometryCurveSpring.Thickness2 ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<double>.ClosedInterval( 0, 10000 ) ),
                    Rule.Record( ErrorType.Warning, Rule<double>.ClosedInterval( 0.0001, 100 ) )
                }
            },
            { nameof( GeometryCurveSpring.Thickness3 ), new HashSet<RuleRecord>()
                {
                    Rule.Record( ErrorType.Error, Rule<double>.ClosedInterval( 0, 10000 ) ),
                    Rule.Record( ErrorType.Warning, Rule<double>.ClosedInterval( 0.0001, 100 ) )
                }
            },
        };

        public static RulesCollection RulesSurfaceSpring = new RulesCollection()
        {

        };
        #endregion

        /// <summary>
        /// Rule condition that returns true when no RECurveType is being validated, so the truss
        /// area rule also applies to other validated objects.
        /// </summary>
        private static bool isNotGeometry2D( ErrorType errorType, object param )
        {
            var elementType = ActiveState.ValidatedObject as RECurveType;
            // For an RECurveType, this returns false only when its Geometry is a Geometry2D. A
            // null Geometry gives true, because an is-test on null is false.
            return elementType == null || !( elementType.Geometry is Geometry2D );
        }

        // beam, solid
        #region Beam Solid validations
        private static bool validateBeamSolidMaterials( ErrorType errorType, object param )
        {
            // Clears earlier messages so that a failure reports only this check's message. The
            // other check methods below start the same way.
            Validator.ClearMessages();

            // Cast without a null check, so this rule must only be registered for element types
            // whose Geometry is a GeometryBeam.
            var shellGeom = ( ActiveState.ValidatedObject as ElementType ).Geometry as GeometryBeam;

            // With the raster off, this check passes whatever the ids are.
            if( shellGeom.IsFiberRaster )
            {
                // With a fiber raster, at least one material id must be 1 or above, since ids
                // below 1 count as unassigned. An empty id list makes All return true, so it also
                // fails here.
                if( shellGeom.SolidMaterialIds.All( id => id < 1 ) )
                {
                    // Example: the ids [0, 0, 0] all fall below 1 and report AtLeastOneMaterial,
                    // while [0, 2, 0] passes because one id is 2.
                    Validator.BuildMessages( errorType, Validation.AtLeastOneMaterial );
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Casts to GeometryBeam3D rather than GeometryBeam, because it reads LocalAxisX, which
        /// DefaultValuesBeam3D sets to (1, 0, 0).
        /// </summary>
        private static bool validateBeamLocalAxisX( ErrorType errorType, object param )
        {
            Validator.ClearMessages();

            var shellGeom = ( ActiveState.ValidatedObject as ElementType ).Geometry as GeometryBeam3D;

            // Each of the four LocalAxisX keys in RulesBeam3D lands here, and the whole vector is
            // compared, not only the edited component.
            if( shellGeom.LocalAxisX == CcVector3d.Zero )
            {
                Validator.BuildMessages( errorType, Validation.NoZeroVector );
                return false;
            }

            return true;
        }

        /// <summary>
        /// Shared by the four LocalAxisZ keys in RulesBeam. DefaultValuesBeam sets the axis to (0,
        /// 0, 1), which passes.
        /// </summary>
        private static bool validateBeamLocalAxisZ( ErrorType errorType, object param )
        {
            Validator.ClearMessages();

            var shellGeom = ( ActiveState.ValidatedObject as ElementType ).Geometry as GeometryBeam;

            if( shellGeom.LocalAxisZ == CcVector3d.Zero )
            {
                Validator.BuildMessages( errorType, Validation.NoZeroVector );
                return false;
            }

            return true;
        }

        /// <summary>
        /// Unlike the solid-cell checks, this one does not look at IsFiberRaster, so enabled rebar
        /// cells are checked in both modes. A disabled cell returns true without any test.
        /// </summary>
        private static bool validateBeamRebarCoordS( ErrorType errorType, object param )
        {
            Validator.ClearMessages();

            var rebar = ( ActiveState.ValidatedObject as BeamCell );

            if( rebar.Enabled )
            {
                // The coordinate must lie within half the reference width on either side of the
                // centre, bounds included. Example: a width of 0.3 allows -0.15 to 0.15.
                if( rebar.CoordS < -rebar.Geometry.ReferenceWidth / 2 || rebar.CoordS > rebar.Geometry.ReferenceWidth / 2 )
                {
                    // The message is formatted with the cell Id, so it names the failing cell.
                    Validator.BuildMessages( errorType, string.Format( Validation.OutPositionOfFiberSolidCell, rebar.Id ) );
                    return false;
                }
            }

            return true;
        }

        private static bool validateBeamRebarCoordT( ErrorType errorType, object param )
        {
            Validator.ClearMessages();

            var rebar = ( ActiveState.ValidatedObject as BeamCell );
            
            if( rebar.Enabled )
            {
                // Same rule on T against half the reference height. Example: a height of 0.4
                // allows -0.2 to 0.2.
                if( rebar.CoordT < -rebar.Geometry.ReferenceHeight / 2 || rebar.CoordT > rebar.Geometry.ReferenceHeight / 2 )
                {
                    Validator.BuildMessages( errorType, string.Format( Validation.OutPositionOfFiberSolidCell, rebar.Id ) );
                    return false;
                }
            }            

            return true;
        }

        private static bool validateBeamRebarArea( ErrorType errorType, object param )
        {
            Validator.ClearMessages();

            var rebar = ( ActiveState.ValidatedObject as BeamCell );
            GeometryBeam beamGeom = rebar.Geometry;

            if( rebar.Enabled )
            {
                // The area rule repeats the S and T checks together, so one out-of-bounds cell
                // produces both a position message and an area message.
                if( rebar.CoordS < -beamGeom.ReferenceWidth / 2 || rebar.CoordS > beamGeom.ReferenceWidth / 2 ||
                    rebar.CoordT < -beamGeom.ReferenceHeight / 2 || rebar.CoordT > beamGeom.ReferenceHeight / 2 )
                {
                    Validator.BuildMessages( errorType, string.Format( Validation.OutAreaOfFiberSolidCell, rebar.Id ) );
                    return false;
                }
            }

            return true;
        }

        private static bool validateBeamRebarMaterial( ErrorType errorType, object param )
        {
            Validator.ClearMessages();

            var rebar = ( ActiveState.ValidatedObject as BeamCell );

            // Rebar cells are checked only when fiber coordinates are used, not with the raster.
            if( !rebar.Geometry.IsFiberRaster )
            {
                if( rebar.Enabled )
                {
                    // Checked before the list lookup, so the GetType call in the message below
                    // never runs on null.
                    if( rebar.Material == null )
                    {
                        Validator.BuildMessages( errorType, Validation.NotNullRequired );
                        return false;
                    }

                    // The material must come from the list of available reinforcement materials,
                    // not just be non-null. The out error value is not used.
                    var materials = ElementType.GetAvailableReMaterials( out Material error, true );

                    // Example: a material that is not null but is missing from the returned list
                    // fails here, and the message shows its class display name.
                    if( !materials.Contains( rebar.Material ) )
                    {
                        Validator.BuildMessages( errorType, string.Format( Validation.NotTypeOf, rebar.Material.GetType().GetClassDisplayString( false ) ) );
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// With the raster on, positions are not checked at all and the method returns true.
        /// </summary>
        private static bool validateBeamSolidCoordS( ErrorType errorType, object param )
        {
            Validator.ClearMessages();

            var solid = ( ActiveState.ValidatedObject as BeamCell );
            if( !solid.Geometry.IsFiberRaster )
            {
                if( solid.Enabled )
                {
                    // The bounds are inclusive, so a cell exactly at half the width passes. With a
                    // width of 0.3, a CoordS of 0.15 passes and 0.151 fails.
                    if( solid.CoordS < -solid.Geometry.ReferenceWidth / 2 || solid.CoordS > solid.Geometry.ReferenceWidth / 2 )
                    {
                        Validator.BuildMessages( errorType, string.Format( Validation.OutPositionOfFiberSolidCell, solid.Id ) );
                        return false;
                    }
                }
            }

            return true;
        }

        private static bool validateBeamSolidCoordT( ErrorType errorType, object param )
        {
            Validator.ClearMessages();

            var solid = ( ActiveState.ValidatedObject as BeamCell );
            if( !solid.Geometry.IsFiberRaster )
            {
                if( solid.Enabled )
                {
                    if( solid.CoordT < -solid.Geometry.ReferenceHeight / 2 || solid.CoordT > solid.Geometry.ReferenceHeight / 2 )
                    {
                        Validator.BuildMessages( errorType, string.Format( Validation.OutPositionOfFiberSolidCell, solid.Id ) );
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Solid-cell counterpart of validateBeamRebarArea, but it also returns true when the
        /// raster is on, like the other solid checks.
        /// </summary>
        private static bool validateBeamSolidArea( ErrorType errorType, object param )
        {
            Validator.ClearMessages();

            var solid = ( ActiveState.ValidatedObject as BeamCell );
            GeometryBeam beamGeom = solid.Geometry;

            if( !beamGeom.IsFiberRaster )
            {
                if( solid.Enabled )
                {
                    if( solid.CoordS < -beamGeom.ReferenceWidth / 2 || solid.CoordS > beamGeom.ReferenceWidth / 2 ||
                        solid.CoordT < -beamGeom.ReferenceHeight / 2 || solid.CoordT > beamGeom.ReferenceHeight / 2 )
                    {
                        Validator.BuildMessages( errorType, string.Format( Validation.OutAreaOfFiberSolidCell, solid.Id ) );
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Solid counterpart of validateBeamRebarMaterial. Both skip the raster case, and they
        /// differ only in which material list they consult.
        /// </summary>
        private static bool validateBeamSolidMaterial( ErrorType errorType, object param )
        {
            Validator.ClearMessages();

            var solid = ( ActiveState.ValidatedObject as BeamCell );

            if( !solid.Geometry.IsFiberRaster )
            {
                if( solid.Enabled )
                {
                    if( solid.Material == null )
                    {
                        Validator.BuildMessages( errorType, Validation.NotNullRequired );
                        return false;
                    }

                    // Solid cells are checked against a different list, the available Be
                    // materials, than the one rebar cells use.
                    var materials = ElementType.GetAvailableBeMaterials( out Material error );

                    // A non-null material that is not in the Be list fails, and the message shows
                    // its class display name.
                    if( !materials.Contains( solid.Material ) )
                    {
                        Validator.BuildMessages( errorType, string.Format( Validation.NotTypeOf, solid.Material.GetType().GetClassDisplayString( false ) ) );
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Rule condition that despite its name returns true when the raster is off, so the AreaST
        /// range rules apply only to explicit fiber cells.
        /// </summary>
        private static bool isFiberCoords( ErrorType errorType, object param )
        {
            Validator.ClearMessages();

            var solid = ( ActiveState.ValidatedObject as BeamCell );
            return !solid.Geometry.IsFiberRaster;
        }

        /// <summary>
        /// Rejects only negative heights. A zero height passes this check even though the message
        /// says zero is not allowed.
        /// </summary>
        private static bool validateBeamSolidHeights( ErrorType errorType, object param )
        {
            Validator.ClearMessages();

            // Cast without a null check. Example: the heights [0.05, -0.01] fail because the Any
            // test finds -0.01.
            var shellGeom = ( ActiveState.ValidatedObject as ElementType ).Geometry as GeometryBeam;

            // The same rule applies to every entry in the list. An empty list passes.
            if( shellGeom.SolidHeights.Any( t => t < 0 ) )
            {
                Validator.BuildMessages( errorType, Validation.NoNegativeOrZeroNumber );
                return false;
            }

            return true;
        }

        /// <summary>
        /// Applies the same test as validateBeamSolidHeights to the width list, so a single
        /// negative width fails the whole list.
        /// </summary>
        private static bool validateBeamSolidWidths( ErrorType errorType, object param )
        {
            Validator.ClearMessages();

            var shellGeom = ( ActiveState.ValidatedObject as ElementType ).Geometry as GeometryBeam;

            if( shellGeom.SolidWidths.Any( t => t < 0 ) )
            {
                Validator.BuildMessages( errorType, Validation.NoNegativeOrZeroNumber );
                return false;
            }

            return true;
        }
        #endregion

        // shell
        #region Shell Solid validations
        private static bool validateShellReinforcementPosition( ErrorType errorType, object param )
        {
            Validator.ClearMessages();

            var shellReinfLayer = ( ActiveState.ValidatedObject as ShellReinfLayer );

            if( shellReinfLayer.Enabled )
            {
                // The bound is the geometry's ReferenceThickness. This can differ from the
                // thickness last passed to UpdateDefaultRulesShellLayerParams, which sets the
                // separate closed range [0, thickness] on Distance.
                var Sh = shellReinfLayer.Geometry.ReferenceThickness;

                // The layer is valid only when both its diameter and its cross-section area, each
                // halved, fit between 0 and the shell's reference thickness around Distance.
                // Example: thickness 0.3, Distance 0.02 and Diameter 0.012 give a span of 0.014 to
                // 0.026, which passes.
                if( shellReinfLayer.Distance + shellReinfLayer.Diameter / 2 > Sh ||
                    shellReinfLayer.Distance + shellReinfLayer.CrossSectionArea / 2 > Sh ||
                    shellReinfLayer.Distance - shellReinfLayer.Diameter / 2 < 0 ||
                    shellReinfLayer.Distance - shellReinfLayer.CrossSectionArea / 2 < 0 )
                {
                    // Failing example: a thickness of 0.3, Distance 0.005 and Diameter 0.012 give
                    // 0.005 - 0.006 = -0.001, which is below 0, so the layer is reported by its
                    // Id.
                    Validator.BuildMessages( errorType, string.Format( Validation.OutPositionOfShellReinfLayer, shellReinfLayer.Id ) );
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Acts as a rule condition. Cover and NumberOfProfiles are checked only when the
        /// calculator is on; when no ShellReinfLayer is being validated, the rules are skipped.
        /// </summary>
        private static bool isCalculatorChecked( ErrorType errorType, object param )
        {
            // Unlike canValidateShellReinfLayer, this condition tests for null first and does not
            // clear messages.
            var shellReinfLayer = ( ActiveState.ValidatedObject as ShellReinfLayer );

            if( shellReinfLayer == null )
            {
                return false;
            }

            else
            {
                // Example: an enabled layer with IsCalculator false skips its Cover and
                // NumberOfProfiles rules. Its Diameter and CrossSectionArea rules, which are gated
                // by Enabled, still run.
                return shellReinfLayer.IsCalculator;
            }
        }


        private static bool validateShellSolidMaterials( ErrorType errorType, object param )
        {
            Validator.ClearMessages();

            var shellGeometry = ( ActiveState.ValidatedObject as ElementType ).Geometry as GeometryShell;

            // Unlike the beam check, every shell layer needs a material; any id below 1 fails. An
            // empty list passes.
            if( shellGeometry.SolidMaterialIds.Any( id => id < 1 ) )
            {
                // Example: the ids [1, 0, 2] fail because of the 0, while
                // validateBeamSolidMaterials would accept them with the raster on.
                Validator.BuildMessages( errorType, Validation.AllMaterialsRequired );
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Shell version of the beam height test: a single negative entry in SolidThickness fails
        /// the whole list.
        /// </summary>
        private static bool validateShellSolidThickness( ErrorType errorType, object param )
        {
            Validator.ClearMessages();

            var shellGeom = ( ActiveState.ValidatedObject as ElementType ).Geometry as GeometryShell;

            if( shellGeom.SolidThickness.Any( t => t < 0 ) )
            {
                Validator.BuildMessages( errorType, Validation.NoNegativeOrZeroNumber );
                return false;
            }

            return true;
        }

        private static bool validateShellLocalAxisX( ErrorType errorType, object param )
        {
            Validator.ClearMessages();

            var shellGeometry = ( ActiveState.ValidatedObject as ElementType ).Geometry as GeometryShell;

            // A zero X axis is an error only when the axis is defined by vector. When the
            // definition is Automatic, the stored vector is ignored.
            if( shellGeometry.LocalAxisXDefinition == AxisDefinition.ByVector && shellGeometry.LocalAxisX == CcVector3d.Zero )
            {
                Validator.BuildMessages( errorType, Validation.NoZeroVector );
                return false;
            }

            return true;
        }

        /// <summary>
        /// Z has no automatic mode here, so a zero Z fails whatever LocalAxisXDefinition is.
        /// </summary>
        private static bool validateShellLocalAxisZ( ErrorType errorType, object param )
        {
            Validator.ClearMessages();

            var shellGeom = ( ActiveState.ValidatedObject as ElementType ).Geometry as GeometryShell;

            if( shellGeom.LocalAxisZ == CcVector3d.Zero )
            {
                Validator.BuildMessages( errorType, Validation.NoZeroVector );
                return false;
            }

            return true;
        }

        /// <summary>
        /// Condition for the Diameter and CrossSectionArea ranges. Those ranges run for any enabled
        /// layer, whether or not IsCalculator is on.
        /// </summary>
        private static bool canValidateShellReinfLayer( ErrorType errorType, object param )
        {
            Validator.ClearMessages();
            return ( ActiveState.ValidatedObject as ShellReinfLayer ).Enabled;
        }

        /// <summary>
        /// Whole-vector check shared by the Vector key and its _X, _Y and _Z component keys. A
        /// disabled layer passes even with a zero vector.
        /// </summary>
        private static bool validateShellReinfLayerVector( ErrorType errorType, object param )
        {
            Validator.ClearMessages();

            var shellReinfLayer = ( ActiveState.ValidatedObject as ShellReinfLayer );

            if( shellReinfLayer.Enabled )
            {
                if( shellReinfLayer.Vector == CcVector3d.Zero )
                {
                    Validator.BuildMessages( errorType, Validation.NoZeroVector );
                    return false;
                }
            }

            return true;
        }
        #endregion

        // spring
        #region Spring validations
        private static bool isActivatedSpringDirection1( ErrorType errorType, object param )
        {
            // Condition for the direction 1 length, direction and material records in RulesSpring.
            // The methods for directions 2 and 3 below do the same with their own flags.
            Validator.ClearMessages();
            var geometrySpring = ( ActiveState.ValidatedObject as SpringType ).Geometry as GeometrySpring;
            return geometrySpring.ActivateSpring1;
        }

        private static bool isActivatedSpringDirection2( ErrorType errorType, object param )
        {
            Validator.ClearMessages();
            var geometrySpring = ( ActiveState.ValidatedObject as SpringType ).Geometry as GeometrySpring;
            return geometrySpring.ActivateSpring2;
        }

        private static bool isActivatedSpringDirection3( ErrorType errorType, object param )
        {
            Validator.ClearMessages();
            var geometrySpring = ( ActiveState.ValidatedObject as SpringType ).Geometry as GeometrySpring;
            return geometrySpring.ActivateSpring3;
        }

        private static bool validateSpringDirection1( ErrorType errorType, object param )
        {
            Validator.ClearMessages();

            var geometrySpring = ( ActiveState.ValidatedObject as SpringType ).Geometry as GeometrySpring;

            // The activation check is repeated inside the method even though the rule already has
            // an activation condition. That way the method stays correct if it is called without
            // that condition.
            if( geometrySpring.ActivateSpring1 && geometrySpring.DirectionVector1 == CcVector3d.Zero )
            {
                Validator.BuildMessages( errorType, Validation.NoZeroVector );
                return false;
            }

            return true;
        }

        private static bool validateSpringDirection2( ErrorType errorType, object param )
        {
            Validator.ClearMessages();

            var geometrySpring = ( ActiveState.ValidatedObject as SpringType ).Geometry as GeometrySpring;

            if( geometrySpring.ActivateSpring2 && geometrySpring.DirectionVector2 == CcVector3d.Zero )
            {
                Validator.BuildMessages( errorType, Validation.NoZeroVector );
                return false;
            }

            return true;
        }

        private static bool validateSpringDirection3( ErrorType errorType, object param )
        {
            Validator.ClearMessages();

            var geometrySpring = ( ActiveState.ValidatedObject as SpringType ).Geometry as GeometrySpring;

            if( geometrySpring.ActivateSpring3 && geometrySpring.DirectionVector3 == CcVector3d.Zero )
            {
                Validator.BuildMessages( errorType, Validation.NoZeroVector );
                return false;
            }

            return true;
        }

        /// <summary>
        /// Attached to each of the three ActivateSpring keys with no condition, so it runs even
        /// when the edited flag is off.
        /// </summary>
        private static bool validateActivationOfSpringDirections( ErrorType errorType, object param )
        {
            Validator.ClearMessages();

            var geometrySpring = ( ActiveState.ValidatedObject as SpringType ).Geometry as GeometrySpring;

            // At least one of the three spring directions must be on. The same rule is attached to
            // all three flags, so turning off the last one flags whichever flag was edited.
            if( !geometrySpring.ActivateSpring1 && !geometrySpring.ActivateSpring2 && !geometrySpring.ActivateSpring3 )
            {
                // Example: turning off direction 1 while directions 2 and 3 are already off leaves
                // no active direction and fails. DefaultValuesSpring starts with only direction 1
                // on.
                Validator.BuildMessages( errorType, Validation.AtLeastOneActiveSpringDirection );
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each of the three wrappers picks its own direction's flag and material and passes them
        /// to validateSpringMaterial, which performs the actual checks.
        /// </summary>
        private static bool validateSpringMaterial1( ErrorType errorType, object param )
        {
            Validator.ClearMessages();
            var geometrySpring = ( ActiveState.ValidatedObject as SpringType ).Geometry as GeometrySpring;
            return validateSpringMaterial( errorType, geometrySpring.ActivateSpring1, geometrySpring.Material1 );
        }

        private static bool validateSpringMaterial2( ErrorType errorType, object param )
        {
            Validator.ClearMessages();
            var geometrySpring = ( ActiveState.ValidatedObject as SpringType ).Geometry as GeometrySpring;
            return validateSpringMaterial( errorType, geometrySpring.ActivateSpring2, geometrySpring.Material2 );
        }

        private static bool validateSpringMaterial3( ErrorType errorType, object param )
        {
            Validator.ClearMessages();
            var geometrySpring = ( ActiveState.ValidatedObject as SpringType ).Geometry as GeometrySpring;
            return validateSpringMaterial( errorType, geometrySpring.ActivateSpring3, geometrySpring.Material3 );
        }

        /// <summary>
        /// A material is needed only for active directions. It must be non-null, be a
        /// SpringMaterial and pass its own validation, checked in that order so each step may rely
        /// on the one before.
        /// </summary>
        private static bool validateSpringMaterial( ErrorType errorType, bool isActivated, Material material )
        {
            Validator.ClearMessages();

            if( isActivated )
            {
                if( material == null )
                {
                    Validator.BuildMessages( errorType, Validation.NotNullRequired );
                    return false;
                }

                // A non-null material of another class fails, and the message names the display
                // string of SpringMaterial.
                if( !( material is SpringMaterial ) )
                {
                    Validator.BuildMessages( errorType, string.Format( Validation.MustBETypeOf, typeof( SpringMaterial ).GetClassDisplayString( false ) ) );
                    return false;
                }

                // Indirect validation.
                var activeObject = ActiveState.ValidatedObject;
                // Reading IsValid runs the material's own validation. ActiveState.ValidatedObject
                // is saved before and restored after, so rules that run later for this spring
                // still read the spring type, whatever that validation leaves in ActiveState.
                var isValid = material.IsValid;
                ActiveState.ValidatedObject = activeObject;

                if( !isValid )
                {
                    // Reports the generic ValueValid message, not the material's own messages.
                    Validator.BuildMessages( errorType, Validation.ValueValid );
                    return false;
                }
            }

            return true;
        }
        #endregion

        // cable
        #region Cable validations
        private static bool isVisibleMaxBondStrength( ErrorType errorType, object param )
        {
            // Rule condition: bond strength exists only for Bond and CyclicBond bond types. When
            // no RECurveType is being validated, the rule is skipped.
            var element = ActiveState.ValidatedObject as RECurveType;

            // Returning false here skips both MaxBondStrength records.
            if( element == null )
            {
                return false;
            }
            else
            {
                // Example: CyclicBond returns true here and also in
                // isVisibleSlipUnloadCoefficient, so both MaxBondStrength and
                // SlipUnloadCoefficient are checked. Plain Bond gets only MaxBondStrength.
                return element.ReBondType == REBondType.Bond || element.ReBondType == REBondType.CyclicBond;
            }
        }

        private static bool isVisibleSlipUnloadCoefficient( ErrorType errorType, object param )
        {
            var element = ActiveState.ValidatedObject as RECurveType;

            if( element == null )
            {
                return false;
            }
            else
            {
                // The slip unload coefficient applies only to CyclicBond, a subset of the types
                // that show bond strength.
                return element.ReBondType == REBondType.CyclicBond;
            }
        }

        /// <summary>
        /// Condition for the two WobbleCoefficient records in RulesCable. With any other bond type,
        /// or when no RECurveType is being validated, both records are skipped.
        /// </summary>
        private static bool isVisibleUnbondedTendon( ErrorType errorType, object param )
        {
            var element = ActiveState.ValidatedObject as RECurveType;

            if( element == null )
            {
                return false;
            }
            else
            {
                return element.ReBondType == REBondType.UnbondedTendon;
            }
        }

        /// <summary>
        /// Condition for the DeviatorRadius, FrictionCoefficient and FrictionConstant records,
        /// which are therefore checked only for ExternalCable.
        /// </summary>
        private static bool isVisibleExternalCable( ErrorType errorType, object param )
        {
            var element = ActiveState.ValidatedObject as RECurveType;

            if( element == null )
            {
                return false;
            }
            else
            {
                return element.ReBondType == REBondType.ExternalCable;
            }
        }

        /// <summary>
        /// Reads the project-wide space type from PreProject.Instance rather than from the
        /// validated object. The same geometry can therefore pass or skip the Rules2D thickness
        /// ranges depending on the project setting.
        /// </summary>
        private static bool isVisibleThickness( ErrorType errorType, object param )
        {
            // Thickness is checked only outside Space3D. In 3D the thickness rule is skipped
            // entirely.
            return PreProject.Instance.SpaceType != Settings.SpaceType.Atena3D;
        }        

        /// <summary>
        /// Unlike the other checks, this one takes its vector from param rather than from
        /// ActiveState.ValidatedObject.
        /// </summary>
        private static bool validateDirectionVector( ErrorType errorType, object param )
        {
            Validator.ClearMessages();

            // An unboxing cast, so param must be a boxed CcVector3d; a null or any other type
            // throws.
            var direction = ( CcVector3d )param;

            if( direction == CcVector3d.Zero )
            {
                Validator.BuildMessages( errorType, Validation.NoZeroVector );
                return false;
            }

            return true;
        }


        #endregion
    }
}
