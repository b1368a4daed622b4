/*
 * Turns exported condition and monitor records into analytic-model objects. The caller builds a
 * GidCondition around one attribute dictionary of names and text values, then calls
 * CreateCondition or CreateMonitor with the record's name. ConditionMap or MonitorMap turns that
 * name into an object type and subject. For conditions, GetPropertyMap picks a per-type table that
 * says which property each attribute sets, which unit or partner property goes with it, and how to
 * parse the text. Reflection then writes each matching attribute. CheckActivationCondition derives
 * axis flags afterwards, and the finished object is registered in DataCenter and linked to the
 * geometry object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.AnalyticModel.Conditions;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Common;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Helpers;

namespace AtenaStudio.Preprocessor.Gid
{
    /// <summary>
    /// The mapping tables are static and shared by every instance, while the attribute dictionary
    /// belongs to one instance. One instance can therefore create several objects from the same
    /// attributes. Each Create call walks the whole dictionary again and keeps only the keys that
    /// its own map knows, so attributes for other kinds of objects can sit in the same dictionary
    /// without effect.
    /// </summary>
    public sealed class GidCondition : GidImport
    {
        #region Readonly + Static Fields

        /// <summary>
        /// Maps exported condition names to (type, subject). Both
        /// "Reinforcement_Inactivity_for_Line" and "Elements_Activity_for_Line" give the same pair,
        /// and so do the "Int_" and "Internal_" Temp_Source names.
        /// </summary>
        public static Dictionary<string, Tuple<ConditionType, ConditionSubject>> ConditionMap =
            new Dictionary<string, Tuple<ConditionType, ConditionSubject>>
            {
                {"Constraint_for_Point",
                    Tuple.Create(ConditionType.Constraint, ConditionSubject.Point)},
                {"Constraint_for_Line",
                    Tuple.Create(ConditionType.Constraint, ConditionSubject.Curve)},
                {"Constraint_for_Surface",
                    Tuple.Create(ConditionType.Constraint, ConditionSubject.Surface)},
                {"Rotation_Constraint_for_Point",
                    Tuple.Create(ConditionType.RotationConstraint, ConditionSubject.Point)},
                {"Rotation_Constraint_for_Line",
                    Tuple.Create(ConditionType.RotationConstraint, ConditionSubject.Curve)},
                {"Rotation_Constraint_for_Surface",
                    Tuple.Create(ConditionType.RotationConstraint, ConditionSubject.Surface)},
                {"Load_Force_for_Point",
                    Tuple.Create(ConditionType.LoadForce, ConditionSubject.Point)},
                {"Load_Force_for_Line",
                    Tuple.Create(ConditionType.LoadForce, ConditionSubject.Curve)},
                {"Load_Force_for_Surface",
                    Tuple.Create(ConditionType.LoadForce, ConditionSubject.Surface)},
                {"Load_Moment_for_Point",
                    Tuple.Create(ConditionType.LoadMoment, ConditionSubject.Point)},
                {"Load_universally_for_Line",
                    Tuple.Create(ConditionType.LoadForceUniversally, ConditionSubject.Curve)},
                {"Load_universally_for_Surface",
                    Tuple.Create(ConditionType.LoadForceUniversally, ConditionSubject.Surface)},
                {"Displacement_for_Point",
                    Tuple.Create(ConditionType.Displacement, ConditionSubject.Point)},
                {"Displacement_for_Line",
                    Tuple.Create(ConditionType.Displacement, ConditionSubject.Curve)},
                {"Displacement_for_Surface",
                    Tuple.Create(ConditionType.Displacement, ConditionSubject.Surface)},
                {"Rotation_for_Point",
                    Tuple.Create(ConditionType.Rotation, ConditionSubject.Point)},
                {"Rotation_for_Line",
                    Tuple.Create(ConditionType.Rotation, ConditionSubject.Curve)},
                {"Weight_for_1Dbeam_Line",
                    Tuple.Create(ConditionType.Weight, ConditionSubject.Curve)},
                {"Weight_for_Reinf_Line",
                    Tuple.Create(ConditionType.Weight, ConditionSubject.Reinforcement)},
                {"Weight_for_2DElem_Surface",
                    Tuple.Create(ConditionType.Weight, ConditionSubject.Surface)},
                {"Weight_for_Volume",
                    Tuple.Create(ConditionType.Weight, ConditionSubject.Solid)},
                {"ASR_for_Volume",
                    Tuple.Create(ConditionType.ASR, ConditionSubject.Solid)},
                {"Carbonation_for_Line",
                    Tuple.Create(ConditionType.Carbonation, ConditionSubject.Curve)},
                {"Carbonation_for_Surface",
                    Tuple.Create(ConditionType.Carbonation, ConditionSubject.Surface)},
                {"Chlorides_for_Line",
                    Tuple.Create(ConditionType.Chlorides, ConditionSubject.Curve)},
                {"Chlorides_for_Surface",
                    Tuple.Create(ConditionType.Chlorides, ConditionSubject.Surface)},
                {"Temperature_for_Reinf_Line",
                    Tuple.Create(ConditionType.Temperature, ConditionSubject.Reinforcement)},
                {"Temperature_for_2DElem_Surface",
                    Tuple.Create(ConditionType.Temperature, ConditionSubject.Surface)},
                {"Temperature_for_Volume",
                    Tuple.Create(ConditionType.Temperature, ConditionSubject.Solid)},
                {"Initial_Strain_for_Reinf_Line",
                    Tuple.Create(ConditionType.PrestressingByStrain, ConditionSubject.Reinforcement)},
                {"Initial_Strain_for_2DElem_Surface",
                    Tuple.Create(ConditionType.InitialStrain, ConditionSubject.Surface)},
                {"Initial_Strain_for_Volume",
                    Tuple.Create(ConditionType.InitialStrain, ConditionSubject.Solid)},
                {"Prestressing_for_Reinf_Line",
                    Tuple.Create(ConditionType.Prestressing, ConditionSubject.Reinforcement)},
                {"Initial_Gap_Load_for_Volume",
                    Tuple.Create(ConditionType.InitialGapLoad, ConditionSubject.Solid)},
                {"Fixed_Contact_for_Point",
                    Tuple.Create(ConditionType.FixedContact, ConditionSubject.Point)},
                {"Fixed_Contact_for_Line",
                    Tuple.Create(ConditionType.FixedContact, ConditionSubject.Curve)},
                {"Fixed_Contact_for_Surface",
                    Tuple.Create(ConditionType.FixedContact, ConditionSubject.Surface)},
                {"Fixed_Contact_for_Volume",
                    Tuple.Create(ConditionType.FixedContact, ConditionSubject.Solid)},
                {"Fixed_2D_Shell_to_Solid_for_Point",
                    Tuple.Create(ConditionType.Fixed2dShellToSolid, ConditionSubject.Point)},
                {"Fixed_2D_Shell_to_Solid_for_Line",
                    Tuple.Create(ConditionType.Fixed2dShellToSolid, ConditionSubject.Curve)},
                {"Fixed_2D_Shell_to_Solid_for_Surface",
                    Tuple.Create(ConditionType.Fixed2dShellToSolid, ConditionSubject.Surface)},
                {"Fixed_1D_Beam_to_Solid_for_Point",
                    Tuple.Create(ConditionType.Fixed1dBeamToSolid, ConditionSubject.Point)},
                {"Fixed_1D_Beam_to_Solid_for_Line",
                    Tuple.Create(ConditionType.Fixed1dBeamToSolid, ConditionSubject.Curve)},
                {"Fixed_1D_Beam_to_Solid_for_Surface",
                    Tuple.Create(ConditionType.Fixed1dBeamToSolid, ConditionSubject.Surface)},
                {"Shell_Solid_Contact",
                    Tuple.Create(ConditionType.ShellSolidContact, ConditionSubject.Surface)},
                {"Boundary_Reactions_for_Line",
                    Tuple.Create(ConditionType.ForcesForNATM, ConditionSubject.Curve)},
                {"Reinforcement_Inactivity_for_Line",
                    Tuple.Create(ConditionType.None, ConditionSubject.Curve)},
                {"Elements_Activity_for_Line",
                    Tuple.Create(ConditionType.None, ConditionSubject.Curve)},
                {"Elements_Activity_for_Surface",
                    Tuple.Create(ConditionType.None, ConditionSubject.Surface)},
                {"Elements_Activity_for_Volume",
                    Tuple.Create(ConditionType.None, ConditionSubject.Solid)},
                {"Lumped_Mass_for_Point",
                    Tuple.Create(ConditionType.LumpedMass, ConditionSubject.Point)},
                {"Acceleration_for_Point",
                    Tuple.Create(ConditionType.Acceleration, ConditionSubject.Point)},
                {"Acceleration_for_Line",
                    Tuple.Create(ConditionType.Acceleration, ConditionSubject.Curve)},
                {"Acceleration_for_Surface",
                    Tuple.Create(ConditionType.Acceleration, ConditionSubject.Surface)},
                {"Acceleration_for_Volume",
                    Tuple.Create(ConditionType.Acceleration, ConditionSubject.Solid)},
                {"Velocity_for_Point",
                    Tuple.Create(ConditionType.Velocity, ConditionSubject.Point)},
                {"Velocity_for_Line",
                    Tuple.Create(ConditionType.Velocity, ConditionSubject.Curve)},
                {"Velocity_for_Surface",
                    Tuple.Create(ConditionType.Velocity, ConditionSubject.Surface)},
                {"Velocity_for_Volume",
                    Tuple.Create(ConditionType.Velocity, ConditionSubject.Solid)},
                {"Initial_Acceleration_for_Point",
                    Tuple.Create(ConditionType.InitialAcceleration, ConditionSubject.Point)},
                {"Initial_Acceleration_for_Line",
                    Tuple.Create(ConditionType.InitialAcceleration, ConditionSubject.Curve)},
                {"Initial_Acceleration_for_Surface",
                    Tuple.Create(ConditionType.InitialAcceleration, ConditionSubject.Surface)},
                {"Initial_Acceleration_for_Volume",
                    Tuple.Create(ConditionType.InitialAcceleration, ConditionSubject.Solid)},
                {"Initial_Velocity_for_Point",
                    Tuple.Create(ConditionType.InitialVelocity, ConditionSubject.Point)},
                {"Initial_Velocity_for_Line",
                    Tuple.Create(ConditionType.InitialVelocity, ConditionSubject.Curve)},
                {"Initial_Velocity_for_Surface",
                    Tuple.Create(ConditionType.InitialVelocity, ConditionSubject.Surface)},
                {"Initial_Velocity_for_Volume",
                    Tuple.Create(ConditionType.InitialVelocity, ConditionSubject.Solid)},
                {"Dirichlet_Temperature_for_Point",
                    Tuple.Create(ConditionType.DirichletTemperature, ConditionSubject.Point)},
                {"Dirichlet_Temperature_for_Line",
                    Tuple.Create(ConditionType.DirichletTemperature, ConditionSubject.Curve)},
                {"Dirichlet_Temperature_for_Surface",
                    Tuple.Create(ConditionType.DirichletTemperature, ConditionSubject.Surface)},
                {"Dirichlet_Temperature_for_Volume",
                    Tuple.Create(ConditionType.DirichletTemperature, ConditionSubject.Solid)},
                {"Dirichlet_Humidity_for_Point",
                    Tuple.Create(ConditionType.DirichletHumidity, ConditionSubject.Point)},
                {"Dirichlet_Humidity_for_Line",
                    Tuple.Create(ConditionType.DirichletHumidity, ConditionSubject.Curve)},
                {"Dirichlet_Humidity_for_Surface",
                    Tuple.Create(ConditionType.DirichletHumidity, ConditionSubject.Surface)},
                {"Dirichlet_Humidity_for_Volume",
                    Tuple.Create(ConditionType.DirichletHumidity, ConditionSubject.Solid)},
                {"Neumann_Temperature_for_Line",
                    Tuple.Create(ConditionType.NeumannTemperature, ConditionSubject.Curve)},
                {"Neumann_Temperature_for_Surface",
                    Tuple.Create(ConditionType.NeumannTemperature, ConditionSubject.Surface)},
                {"Neumann_Humidity_for_Line",
                    Tuple.Create(ConditionType.NeumannHumidity, ConditionSubject.Curve)},
                {"Neumann_Humidity_for_Surface",
                    Tuple.Create(ConditionType.NeumannHumidity, ConditionSubject.Surface)},
                {"Moisture_Temperature_Boundary_for_Line",
                    Tuple.Create(ConditionType.MoistureTemperatureBoundary, ConditionSubject.Curve)},
                {"Moisture_Temperature_Boundary_for_Surface",
                    Tuple.Create(ConditionType.MoistureTemperatureBoundary, ConditionSubject.Surface)},
                {"Fire_Boundary_for_Line",
                    Tuple.Create(ConditionType.FireBoundary, ConditionSubject.Curve)},
                {"Fire_Boundary_for_Surface",
                    Tuple.Create(ConditionType.FireBoundary, ConditionSubject.Surface)},
                {"Int_Temp_Source_for_Surface",
                    Tuple.Create(ConditionType.InternalTemperatureSource, ConditionSubject.Surface)},
                {"Int_Temp_Source_for_Volume",
                    Tuple.Create(ConditionType.InternalTemperatureSource, ConditionSubject.Solid)},
                {"Internal_Temp_Source_for_Surface",
                    Tuple.Create(ConditionType.InternalTemperatureSource, ConditionSubject.Surface)},
                {"Internal_Temp_Source_for_Volume",
                    Tuple.Create(ConditionType.InternalTemperatureSource, ConditionSubject.Solid)},
            };

        /// <summary>
        /// Selection names map only to a subject, with no condition type. There is one key per
        /// geometry kind, using the same naming as ConditionMap: "Line" gives Curve and "Volume"
        /// gives Solid, so "Selection_Nodes_for_Volume" yields ConditionSubject.Solid.
        /// </summary>
        public static Dictionary<string, ConditionSubject> SelectionMap =
            new Dictionary<string, ConditionSubject>
            {
                {"Selection_Nodes_for_Point",   ConditionSubject.Point},
                {"Selection_Nodes_for_Line",    ConditionSubject.Curve},
                {"Selection_Nodes_for_Surface", ConditionSubject.Surface},
                {"Selection_Nodes_for_Volume",  ConditionSubject.Solid},
            };

        /// <summary>
        /// Several exported names map to the same subject. For example, Monitor and MaxMonitor on a
        /// line both give MonitorSubject.Curve.
        /// </summary>
        public static Dictionary<string, MonitorSubject> MonitorMap =
            new Dictionary<string, MonitorSubject>
            {
                {"Monitor_for_Point",             MonitorSubject.Point},
                {"Monitor_for_Point_Nearest_Node_IP", MonitorSubject.Point},
                {"Monitor_for_Line",              MonitorSubject.Curve},
                {"Monitor_for_Surface",           MonitorSubject.Surface},
                {"Monitor_for_Volume",            MonitorSubject.Solid},
                {"MaxMonitor_for_Line",           MonitorSubject.Curve},
                {"MaxMonitor_for_Surface",        MonitorSubject.Surface},
                {"MaxMonitor_for_Volume",         MonitorSubject.Solid}
            };
        #endregion

        #region Private Readonly + Static Fields

        /// <summary>
        /// For the constraint maps, Dof 4-6 multipliers write to the same F1-F3 coefficients as Dof
        /// 1-3. When both are present, the one enumerated later wins.
        /// </summary>
        private static Dictionary<string, Tuple<string, string, Type>> AmConstraintPropertyMap =
            new Dictionary<string, Tuple<string, string, Type>>
            {
                {"Coordinate_System",
                    Tuple.Create(nameof(AmConstraint.CoordinateSystem), default(string), typeof(BcCoordinateSystem))},
                {"X-Constraint",
                    Tuple.Create(nameof(AmConstraint.ActivateConstraintX), default(string), typeof(bool))},
                {"Y-Constraint",
                    Tuple.Create(nameof(AmConstraint.ActivateConstraintY), default(string), typeof(bool))},
                {"Z-Constraint",
                    Tuple.Create(nameof(AmConstraint.ActivateConstraintZ), default(string), typeof(bool))},
                {"Slave_dof",
                    Tuple.Create(nameof(AmConstraint.DisplacementDirection), default(string), typeof(DisplacementDirection))},
                {"Multiplier_for_Dof_1_f1",
                    Tuple.Create(nameof(AmConstraint.F1Coefficient), default(string), typeof(double))},
                {"Multiplier_for_Dof_2_f2",
                    Tuple.Create(nameof(AmConstraint.F2Coefficient), default(string), typeof(double))},
                {"Multiplier_for_Dof_3_f3",
                    Tuple.Create(nameof(AmConstraint.F3Coefficient), default(string), typeof(double))},
                {"Multiplier_for_Dof_4_f4",
                    Tuple.Create(nameof(AmConstraint.F1Coefficient), default(string), typeof(double))},
                {"Multiplier_for_Dof_5_f5",
                    Tuple.Create(nameof(AmConstraint.F2Coefficient), default(string), typeof(double))},
                {"Multiplier_for_Dof_6_f6",
                    Tuple.Create(nameof(AmConstraint.F3Coefficient), default(string), typeof(double))},
                {"Normal_Vector_x",
                    Tuple.Create(nameof(AmConstraint.Vector), default(string), typeof(CcVector3d))},
                {"Normal_Vector_y",
                    Tuple.Create(nameof(AmConstraint.Vector), default(string), typeof(CcVector3d))},
                {"Normal_Vector_z",
                    Tuple.Create(nameof(AmConstraint.Vector), default(string), typeof(CcVector3d))},
            };

        /// <summary>
        /// This table follows the constraint table key for key, with two differences. The three
        /// flags are read from "X-Rotation-Constraint" and the like, and Slave_dof parses into
        /// RotationDisplacementDirection instead of DisplacementDirection. The three
        /// Normal_Vector_* keys all target the single Vector property. The CcVector3d branch in
        /// CreateCondition merges them one axis at a time, so "Normal_Vector_y" = "1" sets only Y.
        /// </summary>
        private static Dictionary<string, Tuple<string, string, Type>> AmRotationConstraintPropertyMap =
            new Dictionary<string, Tuple<string, string, Type>>
            {
                {"Coordinate_System",
                    Tuple.Create(nameof(AmRotationConstraint.CoordinateSystem), default(string), typeof(BcCoordinateSystem))},
                {"X-Rotation-Constraint",
                    Tuple.Create(nameof(AmRotationConstraint.ActivateRotationConstraintX), default(string), typeof(bool))},
                {"Y-Rotation-Constraint",
                    Tuple.Create(nameof(AmRotationConstraint.ActivateRotationConstraintY), default(string), typeof(bool))},
                {"Z-Rotation-Constraint",
                    Tuple.Create(nameof(AmRotationConstraint.ActivateRotationConstraintZ), default(string), typeof(bool))},
                {"Slave_dof",
                    Tuple.Create(nameof(AmRotationConstraint.DisplacementDirection), default(string), typeof(RotationDisplacementDirection))},
                {"Multiplier_for_Dof_1_f1",
                    Tuple.Create(nameof(AmRotationConstraint.F1Coefficient), default(string), typeof(double))},
                {"Multiplier_for_Dof_2_f2",
                    Tuple.Create(nameof(AmRotationConstraint.F2Coefficient), default(string), typeof(double))},
                {"Multiplier_for_Dof_3_f3",
                    Tuple.Create(nameof(AmRotationConstraint.F3Coefficient), default(string), typeof(double))},
                {"Multiplier_for_Dof_4_f4",
                    Tuple.Create(nameof(AmRotationConstraint.F1Coefficient), default(string), typeof(double))},
                {"Multiplier_for_Dof_5_f5",
                    Tuple.Create(nameof(AmRotationConstraint.F2Coefficient), default(string), typeof(double))},
                {"Multiplier_for_Dof_6_f6",
                    Tuple.Create(nameof(AmRotationConstraint.F3Coefficient), default(string), typeof(double))},
                {"Normal_Vector_x",
                    Tuple.Create(nameof(AmRotationConstraint.Vector), default(string), typeof(CcVector3d))},
                {"Normal_Vector_y",
                    Tuple.Create(nameof(AmRotationConstraint.Vector), default(string), typeof(CcVector3d))},
                {"Normal_Vector_z",
                    Tuple.Create(nameof(AmRotationConstraint.Vector), default(string), typeof(CcVector3d))},
            };

        /// <summary>
        /// Entries of the form *_TYPE reverse the order of their tuple items; see the
        /// AmFunctionType branch in CreateCondition.
        /// </summary>
        private static Dictionary<string, Tuple<string, string, Type>> AmDisplacementPropertyMap =
            new Dictionary<string, Tuple<string, string, Type>>
            {
                {"Coordinate_System",
                    Tuple.Create(nameof(AmDisplacement.CoordinateSystem), default(string), typeof(BcCoordinateSystem))},
                {"X-Displacement",
                    Tuple.Create(nameof(AmDisplacement.DisplacementX), nameof(AmDisplacement.DisplacementXUnit), typeof(Double))},
                {"Y-Displacement",
                    Tuple.Create(nameof(AmDisplacement.DisplacementY), nameof(AmDisplacement.DisplacementYUnit), typeof(Double))},
                {"Z-Displacement",
                    Tuple.Create(nameof(AmDisplacement.DisplacementZ), nameof(AmDisplacement.DisplacementZUnit), typeof(Double))},
                {"Displ_FUNCTION_X_DEFINITION",
                    Tuple.Create(nameof(AmDisplacement.ActivateFunction1), default(string), typeof(bool))},
                {"Displ_FUNCTION_Y_DEFINITION",
                    Tuple.Create(nameof(AmDisplacement.ActivateFunction2), default(string), typeof(bool))},
                {"Displ_FUNCTION_Z_DEFINITION",
                    Tuple.Create(nameof(AmDisplacement.ActivateFunction3), default(string), typeof(bool))},
                {"Displ_FUNCTION_X_MAT",
                    Tuple.Create(nameof(AmDisplacement.Function1), nameof(AmDisplacement.ActivateFunction1), typeof(AmFunction))},
                {"Displ_FUNCTION_Y_MAT",
                    Tuple.Create(nameof(AmDisplacement.Function2), nameof(AmDisplacement.ActivateFunction2), typeof(AmFunction))},
                {"Displ_FUNCTION_Z_MAT",
                    Tuple.Create(nameof(AmDisplacement.Function3), nameof(AmDisplacement.ActivateFunction3), typeof(AmFunction))},
                {"Displ_FUNCTION_X_TYPE",
                    Tuple.Create(nameof(AmDisplacement.ActivateFunction1), nameof(AmDisplacement.Function1), typeof(AmFunctionType))},
                {"Displ_FUNCTION_Y_TYPE",
                    Tuple.Create(nameof(AmDisplacement.ActivateFunction2), nameof(AmDisplacement.Function2), typeof(AmFunctionType))},
                {"Displ_FUNCTION_Z_TYPE",
                    Tuple.Create(nameof(AmDisplacement.ActivateFunction3), nameof(AmDisplacement.Function3), typeof(AmFunctionType))},
            };

        /// <summary>
        /// This table has the same layout as the displacement table. It has three values with their
        /// own unit properties, three *_DEFINITION flags, three *_MAT function links, and three
        /// *_TYPE entries whose first two items are swapped. No key here sets ActivateRotationX to
        /// Z. Those flags are derived afterwards from the stored rotation values in
        /// CheckActivationCondition, so a rotation of exactly 0 leaves that axis off.
        /// </summary>
        private static Dictionary<string, Tuple<string, string, Type>> AmRotationPropertyMap =
            new Dictionary<string, Tuple<string, string, Type>>
            {
                {"Coordinate_System",
                    Tuple.Create(nameof(AmRotation.CoordinateSystem), default(string), typeof(BcCoordinateSystem))},
                {"X-Rotation",
                    Tuple.Create(nameof(AmRotation.RotationX), nameof(AmRotation.RotationXUnit), typeof(Double))},
                {"Y-Rotation",
                    Tuple.Create(nameof(AmRotation.RotationY), nameof(AmRotation.RotationYUnit), typeof(Double))},
                {"Z-Rotation",
                    Tuple.Create(nameof(AmRotation.RotationZ), nameof(AmRotation.RotationZUnit), typeof(Double))},
                {"Rot_FUNCTION_X_DEFINITION",
                    Tuple.Create(nameof(AmRotation.ActivateFunction1), default(string), typeof(bool))},
                {"Rot_FUNCTION_Y_DEFINITION",
                    Tuple.Create(nameof(AmRotation.ActivateFunction2), default(string), typeof(bool))},
                {"Rot_FUNCTION_Z_DEFINITION",
                    Tuple.Create(nameof(AmRotation.ActivateFunction3), default(string), typeof(bool))},
                {"Rot_FUNCTION_X_MAT",
                    Tuple.Create(nameof(AmRotation.Function1), nameof(AmRotation.ActivateFunction1), typeof(AmFunction))},
                {"Rot_FUNCTION_Y_MAT",
                    Tuple.Create(nameof(AmRotation.Function2), nameof(AmRotation.ActivateFunction2), typeof(AmFunction))},
                {"Rot_FUNCTION_Z_MAT",
                    Tuple.Create(nameof(AmRotation.Function3), nameof(AmRotation.ActivateFunction3), typeof(AmFunction))},
                {"Rot_FUNCTION_X_TYPE",
                    Tuple.Create(nameof(AmRotation.ActivateFunction1), nameof(AmRotation.Function1), typeof(AmFunctionType))},
                {"Rot_FUNCTION_Y_TYPE",
                    Tuple.Create(nameof(AmRotation.ActivateFunction2), nameof(AmRotation.Function2), typeof(AmFunctionType))},
                {"Rot_FUNCTION_Z_TYPE",
                    Tuple.Create(nameof(AmRotation.ActivateFunction3), nameof(AmRotation.Function3), typeof(AmFunctionType))},
            };

        /// <summary>
        /// The six point coordinates share PointUnit, and the six point values share
        /// ValueAtPointUnit. Whichever of those keys comes last in enumeration with an accepted
        /// unit therefore sets the unit for all six numbers. The Comp_*_Coeff_* entries have no
        /// unit property, so only their numbers are kept. Force_Component_* flags are kept for line
        /// and surface loads. For point loads they are recomputed from ForceX to Z afterwards, so
        /// "Force_Component_X" = "0" together with a nonzero X-Force still ends up switched on.
        /// </summary>
        private static Dictionary<string, Tuple<string, string, Type>> AmLoadForcePropertyMap =
            new Dictionary<string, Tuple<string, string, Type>>
            {
                {"Coordinate_System",
                    Tuple.Create(nameof(AmLoadForce.CoordinateSystem), default(string), typeof(BcCoordinateSystem))},
                {"Force_Component_X",
                    Tuple.Create(nameof(AmLoadForce.ActivateForceX), default(string), typeof(bool))},
                {"Force_Component_Y",
                    Tuple.Create(nameof(AmLoadForce.ActivateForceY), default(string), typeof(bool))},
                {"Force_Component_Z",
                    Tuple.Create(nameof(AmLoadForce.ActivateForceZ), default(string), typeof(bool))},
                {"X-Force",
                    Tuple.Create(nameof(AmLoadForce.ForceX), nameof(AmLoadForce.FXUnit), typeof(double))},
                {"Y-Force",
                    Tuple.Create(nameof(AmLoadForce.ForceY), nameof(AmLoadForce.FYUnit), typeof(double))},
                {"Z-Force",
                    Tuple.Create(nameof(AmLoadForce.ForceZ), nameof(AmLoadForce.FZUnit), typeof(double))},
                {"Comp_X_Coeff_X",
                    Tuple.Create(nameof(AmLoadForce.F1XCoefficient), default(string), typeof(double))},
                {"Comp_X_Coeff_Y",
                    Tuple.Create(nameof(AmLoadForce.F2XCoefficient), default(string), typeof(double))},
                {"Comp_X_Coeff_Z",
                    Tuple.Create(nameof(AmLoadForce.F3XCoefficient), default(string), typeof(double))},
                {"Comp_Y_Coeff_X",
                    Tuple.Create(nameof(AmLoadForce.F1YCoefficient), default(string), typeof(double))},
                {"Comp_Y_Coeff_Y",
                    Tuple.Create(nameof(AmLoadForce.F2YCoefficient), default(string), typeof(double))},
                {"Comp_Y_Coeff_Z",
                    Tuple.Create(nameof(AmLoadForce.F3YCoefficient), default(string), typeof(double))},
                {"Comp_Z_Coeff_X",
                    Tuple.Create(nameof(AmLoadForce.F1ZCoefficient), default(string), typeof(double))},
                {"Comp_Z_Coeff_Y",
                    Tuple.Create(nameof(AmLoadForce.F2ZCoefficient), default(string), typeof(double))},
                {"Comp_Z_Coeff_Z",
                    Tuple.Create(nameof(AmLoadForce.F3ZCoefficient), default(string), typeof(double))},
                {"Point_A_x",
                    Tuple.Create(nameof(AmLoadForce.AXPoint), nameof(AmLoadForce.PointUnit), typeof(double))},
                {"Point_A_y",
                    Tuple.Create(nameof(AmLoadForce.AYPoint), nameof(AmLoadForce.PointUnit), typeof(double))},
                {"Point_A_z",
                    Tuple.Create(nameof(AmLoadForce.AZPoint), nameof(AmLoadForce.PointUnit), typeof(double))},
                {"Point_A_value_for_x",
                    Tuple.Create(nameof(AmLoadForce.AXValue), nameof(AmLoadForce.ValueAtPointUnit), typeof(double))},
                {"Point_A_value_for_y",
                    Tuple.Create(nameof(AmLoadForce.AYValue), nameof(AmLoadForce.ValueAtPointUnit), typeof(double))},
                {"Point_A_value_for_z",
                    Tuple.Create(nameof(AmLoadForce.AZValue), nameof(AmLoadForce.ValueAtPointUnit), typeof(double))},
                {"Point_B_x",
                    Tuple.Create(nameof(AmLoadForce.BXPoint), nameof(AmLoadForce.PointUnit), typeof(double))},
                {"Point_B_y",
                    Tuple.Create(nameof(AmLoadForce.BYPoint), nameof(AmLoadForce.PointUnit), typeof(double))},
                {"Point_B_z",
                    Tuple.Create(nameof(AmLoadForce.BZPoint), nameof(AmLoadForce.PointUnit), typeof(double))},
                {"Point_B_value_for_x",
                    Tuple.Create(nameof(AmLoadForce.BXValue), nameof(AmLoadForce.ValueAtPointUnit), typeof(double))},
                {"Point_B_value_for_y",
                    Tuple.Create(nameof(AmLoadForce.BYValue), nameof(AmLoadForce.ValueAtPointUnit), typeof(double))},
                {"Point_B_value_for_z",
                    Tuple.Create(nameof(AmLoadForce.BZValue), nameof(AmLoadForce.ValueAtPointUnit), typeof(double))},
            };

        /// <summary>
        /// A_DIV and B_DIV go through int.Parse, so they must be plain integer text such as "4".
        /// Text such as "4.0" or an empty string throws, and the exception stops CreateCondition
        /// before the condition is registered. Force_Value and Distance use the double branch and
        /// keep a unit only when it is recognised.
        /// </summary>
        private static Dictionary<string, Tuple<string, string, Type>> AmLoadForceUniversallyPropertyMap =
            new Dictionary<string, Tuple<string, string, Type>>
            {
                {"Force_Component_X",
                    Tuple.Create(nameof(AmLoadForceUniversally.ActivateForceX), default(string), typeof(bool))},
                {"Force_Component_Y",
                    Tuple.Create(nameof(AmLoadForceUniversally.ActivateForceY), default(string), typeof(bool))},
                {"Force_Component_Z",
                    Tuple.Create(nameof(AmLoadForceUniversally.ActivateForceZ), default(string), typeof(bool))},
                {"Force_Value",
                    Tuple.Create(nameof(AmLoadForceUniversally.Force), nameof(AmLoadForceUniversally.ForceUnit), typeof(double))},
                {"A_DIV",
                    Tuple.Create(nameof(AmLoadForceUniversally.ADivision), default(string), typeof(int))},
                {"B_DIV",
                    Tuple.Create(nameof(AmLoadForceUniversally.BDivision), default(string), typeof(int))},
                {"Distance",
                    Tuple.Create(nameof(AmLoadForceUniversally.Distance), nameof(AmLoadForceUniversally.DistanceUnit), typeof(double))},
            };

        /// <summary>
        /// Only the three moment values are read. The activation flags come from
        /// CheckActivationCondition afterwards, so a moment of 0 on an axis leaves that axis off,
        /// and any nonzero value, including a negative one, switches it on.
        /// </summary>
        private static Dictionary<string, Tuple<string, string, Type>> AmLoadMomentPropertyMap =
            new Dictionary<string, Tuple<string, string, Type>>
            {
                {"X-Moment",
                    Tuple.Create(nameof(AmLoadMoment.MomentX), nameof(AmLoadMoment.MomentXUnit), typeof(double))},
                {"Y-Moment",
                    Tuple.Create(nameof(AmLoadMoment.MomentY), nameof(AmLoadMoment.MomentYUnit), typeof(double))},
                {"Z-Moment",
                    Tuple.Create(nameof(AmLoadMoment.MomentZ), nameof(AmLoadMoment.MomentZUnit), typeof(double))},
            };

        /// <summary>
        /// "Body_Force_Value" carries typeof(AmWeight) so that CreateCondition sends it to
        /// SetWeigthCondition. Because of that, the WeightX and WeightXUnit names in this entry are
        /// not used for setting the value.
        /// </summary>
        private static Dictionary<string, Tuple<string, string, Type>> AmWeightPropertyMap =
            new Dictionary<string, Tuple<string, string, Type>>
            {
                {"Direction_for_BODY_LOAD",
                    Tuple.Create(nameof(AmWeight.Direction_for_BODY_LOAD), default(string), typeof(string))},
                {"Body_Force_Value",
                    Tuple.Create(nameof(AmWeight.WeightX), nameof(AmWeight.WeightXUnit), typeof(AmWeight))},
            };

        /// <summary>
        /// Type_of_Cond parses into BcMasterSlave by matching the enum's description text. The
        /// three Do_NOT_Connect_* entries carry AmFixedContact as their third item only as a marker
        /// that sends them to the inverted-bool branch. Use_current_coordinates is an ordinary
        /// flag, true for "1" or another accepted "on" word. ContactName is copied as raw text.
        /// </summary>
        private static Dictionary<string, Tuple<string, string, Type>> AmFixedContactPropertyMap =
            new Dictionary<string, Tuple<string, string, Type>>
            {
                {"Type_of_Cond",
                    Tuple.Create(nameof(AmFixedContact.TypeOfCondition), default(string), typeof(BcMasterSlave))},
                {"ContactName",
                    Tuple.Create(nameof(AmFixedContact.ContactName), default(string),
                        typeof(string))},
                {"Do_NOT_Connect_X",
                    Tuple.Create(nameof(AmFixedContact.ConnectX), default(string),
                        typeof(AmFixedContact))},
                {"Do_NOT_Connect_Y",
                    Tuple.Create(nameof(AmFixedContact.ConnectY), default(string),
                        typeof(AmFixedContact))},
                {"Do_NOT_Connect_Z",
                    Tuple.Create(nameof(AmFixedContact.ConnectZ), default(string),
                        typeof(AmFixedContact))},
                {"Use_current_coordinates",
                    Tuple.Create(nameof(AmFixedContact.UseCurrentCoordinates), default(string), typeof(bool))},
            };

        /// <summary>
        /// Here Type_of_Cond is a plain flag, not an enum. It becomes true only for an accepted
        /// "on" word such as "SOLID" or "1"; any other text gives false. The six Do_NOT_Connect_*
        /// entries use the inverted branch, so "1" clears the matching Connect* flag. Rotation_Arms
        /// goes through int.Parse and must be integer text. The two FIX_ROTATION entries parse
        /// their enums by description.
        /// </summary>
        private static Dictionary<string, Tuple<string, string, Type>> AmFixed1dBeamToSolidPropertyMap =
            new Dictionary<string, Tuple<string, string, Type>>
            {
                {"Type_of_Cond",
                    Tuple.Create(nameof(AmFixed1dBeamToSolid.SolidCondition), default(string), typeof(bool))},
                {"ContactName",
                    Tuple.Create(nameof(AmFixed1dBeamToSolid.ContactName), default(string),
                        typeof(string))},
                {"Do_NOT_Connect_Displacement_X",
                    Tuple.Create(nameof(AmFixed1dBeamToSolid.ConnectDisplacementX), default(string),
                        typeof(AmFixed1dBeamToSolid))},
                {"Do_NOT_Connect_Displacement_Y",
                    Tuple.Create(nameof(AmFixed1dBeamToSolid.ConnectDisplacementY), default(string),
                        typeof(AmFixed1dBeamToSolid))},
                {"Do_NOT_Connect_Displacement_Z",
                    Tuple.Create(nameof(AmFixed1dBeamToSolid.ConnectDisplacementZ), default(string),
                        typeof(AmFixed1dBeamToSolid))},
                {"Do_NOT_Connect_Rotation_X",
                    Tuple.Create(nameof(AmFixed1dBeamToSolid.ConnectRotationX), default(string),
                        typeof(AmFixed1dBeamToSolid))},
                {"Do_NOT_Connect_Rotation_Y",
                    Tuple.Create(nameof(AmFixed1dBeamToSolid.ConnectRotationY), default(string),
                        typeof(AmFixed1dBeamToSolid))},
                {"Do_NOT_Connect_Rotation_Z",
                    Tuple.Create(nameof(AmFixed1dBeamToSolid.ConnectRotationZ), default(string),
                        typeof(AmFixed1dBeamToSolid))},
                {"Rotation_Arms",
                    Tuple.Create(nameof(AmFixed1dBeamToSolid.RotationArms), default(string), typeof(int))},
                {"FIX_ROTATION_xx",
                    Tuple.Create(nameof(AmFixed1dBeamToSolid.FixRotationVertically), default(string),
                        typeof(FixRotationVertically))},
                {"FIX_ROTATION_HOR_xx",
                    Tuple.Create(nameof(AmFixed1dBeamToSolid.FixRotationHorizontally), default(string),
                        typeof(FixRotationHorizontally))},
            };

        /// <summary>
        /// This is the beam-to-solid table without the two FIX_ROTATION entries. Type_of_Cond is
        /// again a flag that is true for "SOLID", the Do_NOT_Connect_* keys are inverted, and
        /// Rotation_Arms must be integer text for int.Parse.
        /// </summary>
        private static Dictionary<string, Tuple<string, string, Type>> AmFixed2dShellToSolidPropertyMap =
            new Dictionary<string, Tuple<string, string, Type>>
            {
                {"Type_of_Cond",
                    Tuple.Create(nameof(AmFixed2dShellToSolid.SolidCondition), default(string), typeof(bool))},
                {"ContactName",
                    Tuple.Create(nameof(AmFixed2dShellToSolid.ContactName), default(string), typeof(string))},
                {"Do_NOT_Connect_Displacement_X",
                    Tuple.Create(nameof(AmFixed2dShellToSolid.ConnectDisplacementX), default(string),
                        typeof(AmFixed2dShellToSolid))},
                {"Do_NOT_Connect_Displacement_Y",
                    Tuple.Create(nameof(AmFixed2dShellToSolid.ConnectDisplacementY), default(string),
                        typeof(AmFixed2dShellToSolid))},
                {"Do_NOT_Connect_Displacement_Z",
                    Tuple.Create(nameof(AmFixed2dShellToSolid.ConnectDisplacementZ), default(string),
                        typeof(AmFixed2dShellToSolid))},
                {"Do_NOT_Connect_Rotation_X",
                    Tuple.Create(nameof(AmFixed2dShellToSolid.ConnectRotationX), default(string),
                        typeof(AmFixed2dShellToSolid))},
                {"Do_NOT_Connect_Rotation_Y",
                    Tuple.Create(nameof(AmFixed2dShellToSolid.ConnectRotationY), default(string),
                        typeof(AmFixed2dShellToSolid))},
                {"Do_NOT_Connect_Rotation_Z",
                    Tuple.Create(nameof(AmFixed2dShellToSolid.ConnectRotationZ), default(string),
                        typeof(AmFixed2dShellToSolid))},
                {"Rotation_Arms",
                    Tuple.Create(nameof(AmFixed2dShellToSolid.RotationArms), default(string), typeof(int))},
            };

        /// <summary>
        /// "dT" and "Constant" target the same property. Which one applies depends on
        /// ActivateLinearArray, which is set from "Space_function".
        /// </summary>
        private static Dictionary<string, Tuple<string, string, Type>> AmTemperaturePropertyMap =
            new Dictionary<string, Tuple<string, string, Type>>
            {
                {"Space_function",
                    Tuple.Create(nameof(AmTemperature.ActivateLinearArray), default(string),
                        typeof(bool))},
                {"dT",
                    Tuple.Create(nameof(AmTemperature.Constant), nameof(AmTemperature.TemperatureUnit),
                        typeof(AmTemperature))},
                { "Constant",
                    Tuple.Create(nameof(AmTemperature.Constant), nameof(AmTemperature.TemperatureUnit),
                        typeof(AmTemperature))},
                {"Coeff_X",
                    Tuple.Create(nameof(AmTemperature.CoefficientX), default(string),
                        typeof(double))},
                {"Coeff_Y",
                    Tuple.Create(nameof(AmTemperature.CoefficientY), default(string),
                        typeof(double))},
                {"Coeff_Z",
                    Tuple.Create(nameof(AmTemperature.CoefficientZ), default(string),
                        typeof(double))},
            };

        /// <summary>
        /// All four entries write their unit into the single InitialTemperatureUnit property. If
        /// the constant and the coefficients carry different accepted units, the one enumerated
        /// last sets the unit shown for all four numbers. A bare number leaves the unit property
        /// untouched.
        /// </summary>
        private static Dictionary<string, Tuple<string, string, Type>> AmInitialTemperaturePropertyMap =
            new Dictionary<string, Tuple<string, string, Type>>
            {
                {"CONST_Temperature",
                    Tuple.Create(nameof(AmInitialTemperature.Constant),
                        nameof(AmInitialTemperature.InitialTemperatureUnit), typeof(double))},
                {"COEFF_X_Temperature",
                    Tuple.Create(nameof(AmInitialTemperature.CoefficientX),
                        nameof(AmInitialTemperature.InitialTemperatureUnit), typeof(double))},
                {"COEFF_Y_Temperature",
                    Tuple.Create(nameof(AmInitialTemperature.CoefficientY),
                        nameof(AmInitialTemperature.InitialTemperatureUnit), typeof(double))},
                {"COEFF_Z_Temperature",
                    Tuple.Create(nameof(AmInitialTemperature.CoefficientZ),
                        nameof(AmInitialTemperature.InitialTemperatureUnit), typeof(double))},
            };

        /// <summary>
        /// This works the same way as the initial-temperature table. All four values share
        /// InitialHumidityUnit, so the last accepted unit in enumeration order applies to the
        /// constant and all three coefficients.
        /// </summary>
        private static Dictionary<string, Tuple<string, string, Type>> AmInitialHumidityPropertyMap =
            new Dictionary<string, Tuple<string, string, Type>>
            {
                {"CONST_Humidity",
                    Tuple.Create(nameof(AmInitialHumidity.Constant),
                        nameof(AmInitialHumidity.InitialHumidityUnit), typeof(double))},
                {"COEFF_X_Humidity",
                    Tuple.Create(nameof(AmInitialHumidity.CoefficientX),
                        nameof(AmInitialHumidity.InitialHumidityUnit), typeof(double))},
                {"COEFF_Y_Humidity",
                    Tuple.Create(nameof(AmInitialHumidity.CoefficientY),
                        nameof(AmInitialHumidity.InitialHumidityUnit), typeof(double))},
                {"COEFF_Z_Humidity",
                    Tuple.Create(nameof(AmInitialHumidity.CoefficientZ),
                        nameof(AmInitialHumidity.InitialHumidityUnit), typeof(double))},
            };

        /// <summary>
        /// INIT_STEP_ID is parsed with int.Parse. An empty or non-integer value throws, and no
        /// condition is registered for that record.
        /// </summary>
        private static Dictionary<string, Tuple<string, string, Type>> AmInitialGapLoadPropertyMap =
            new Dictionary<string, Tuple<string, string, Type>>
            {
                {"INIT_STEP_ID",
                    Tuple.Create(nameof(AmInitialGapLoad.InitialStepNumber), default(string), typeof(int))},
            };

        /// <summary>
        /// DOF_1 to DOF_3 are plain flags, true for "1" and false for "0" or any other text. No
        /// value or unit is read for this condition type.
        /// </summary>
        private static Dictionary<string, Tuple<string, string, Type>> AmForcesForNATMPropertyMap =
            new Dictionary<string, Tuple<string, string, Type>>
            {
                {"DOF_1",
                    Tuple.Create(nameof(AmForcesForNATM.ActivateForceX), default(string), typeof(bool))},
                {"DOF_2",
                    Tuple.Create(nameof(AmForcesForNATM.ActivateForceY), default(string), typeof(bool))},
                {"DOF_3",
                    Tuple.Create(nameof(AmForcesForNATM.ActivateForceZ), default(string), typeof(bool))},
            };

        /// <summary>
        /// SelectionName is copied verbatim into Name. The string branch does no trimming or
        /// checking, so an empty value gives an empty name.
        /// </summary>
        private static Dictionary<string, Tuple<string, string, Type>> AmSelectionNodesPropertyMap =
            new Dictionary<string, Tuple<string, string, Type>>
            {
                {"SelectionName",
                    Tuple.Create(nameof(AmSelection.Name), default(string), typeof(string))},
            };

        /// <summary>
        /// SurfaceNameIdentification is copied verbatim as text into SurfaceNameIdentifier.
        /// </summary>
        private static Dictionary<string, Tuple<string, string, Type>> AmShellSolidContactPropertyMap =
            new Dictionary<string, Tuple<string, string, Type>>
            {
                {"SurfaceNameIdentification",
                    Tuple.Create(nameof(AmShellSolidContact.SurfaceNameIdentifier), default(string), typeof(string))},
            };

        /// <summary>
        /// None of the strain values has a unit property (Item2 is null). The double branch
        /// therefore stores only the number and drops any unit text. The three Strain_Component_*
        /// flags are set directly from the attributes, and CheckActivationCondition does not touch
        /// them.
        /// </summary>
        private static Dictionary<string, Tuple<string, string, Type>> AmInitialStrainPropertyMap =
            new Dictionary<string, Tuple<string, string, Type>>
            {
                {"Strain_Component_XX",
                    Tuple.Create(nameof(AmInitialStrain.ActivateInitialStrainX), default(string), typeof(bool))},
                {"Strain_Component_YY",
                    Tuple.Create(nameof(AmInitialStrain.ActivateInitialStrainY), default(string), typeof(bool))},
                {"Strain_Component_ZZ",
                    Tuple.Create(nameof(AmInitialStrain.ActivateInitialStrainZ), default(string), typeof(bool))},
                {"X-Value",
                    Tuple.Create(nameof(AmInitialStrain.InitialStrainX), default(string), typeof(double))},
                {"Y-Value",
                    Tuple.Create(nameof(AmInitialStrain.InitialStrainY), default(string), typeof(double))},
                {"Z-Value",
                    Tuple.Create(nameof(AmInitialStrain.InitialStrainZ), default(string), typeof(double))},
            };

        /// <summary>
        /// GetPropertyMap returns this table for PrestressingByStrain, which ConditionMap gives to
        /// "Initial_Strain_for_Reinf_Line". X-Value is the only value and keeps its unit only if
        /// recognised. Definition_by_function switches the function on, and FUNCTION_for_prestrain
        /// links it by GidImportName. There is no *_TYPE key, so the linked function's type is left
        /// as it is.
        /// </summary>
        private static Dictionary<string, Tuple<string, string, Type>> AmInitialStrainReinfPropertyMap =
            new Dictionary<string, Tuple<string, string, Type>>
            {
                {"X-Value",
                    Tuple.Create(nameof(AmPrestressingByStrain.InitialStrain),
                        nameof(AmPrestressingByStrain.InitialStrainUnit), typeof(double))},
                {"Definition_by_function",
                    Tuple.Create(nameof(AmPrestressingByStrain.ActivateFunction1), default(string), typeof(bool))},
                {"FUNCTION_for_prestrain",
                    Tuple.Create(nameof(AmPrestressingByStrain.Function1), nameof(AmPrestressingByStrain.ActivateFunction1),
                        typeof(AmFunction))},
                {"DIRECTION",
                    Tuple.Create(nameof(AmPrestressingByStrain.Direction), default(string),
                        typeof(StressStrainDirection))},
            };

        /// <summary>
        /// Only the prestressing magnitude, with its unit, and the PrestressingDirection enum are
        /// read. The direction text must match one of the enum's descriptions.
        /// </summary>
        private static Dictionary<string, Tuple<string, string, Type>> PrestressingReinfPropertyMap =
            new Dictionary<string, Tuple<string, string, Type>>
            {
                {"X-Value",
                    Tuple.Create(nameof(AmPrestressing.Prestressing),
                        nameof(AmPrestressing.PrestressingUnit), typeof(double))},
                {"DIRECTION",
                    Tuple.Create(nameof(AmPrestressing.PrestressingDirection), default(string),
                        typeof(PrestressingDirection))},
            };

        /// <summary>
        /// Unlike the initial-strain table, each stress value here has its own unit property, so
        /// the double branch checks and stores a unit separately for X, Y and Z.
        /// </summary>
        private static Dictionary<string, Tuple<string, string, Type>> AmInitialStressPropertyMap =
            new Dictionary<string, Tuple<string, string, Type>>
            {
                {"Stress_Component_XX",
                    Tuple.Create(nameof(AmInitialStress.ActivateInitialStressX), default(string), typeof(bool))},
                {"Stress_Component_YY",
                    Tuple.Create(nameof(AmInitialStress.ActivateInitialStressY), default(string), typeof(bool))},
                {"Stress_Component_ZZ",
                    Tuple.Create(nameof(AmInitialStress.ActivateInitialStressZ), default(string), typeof(bool))},
                {"X-Value",
                    Tuple.Create(nameof(AmInitialStress.InitialStressX), nameof(AmInitialStress.InitialStressXUnit), typeof(double))},
                {"Y-Value",
                    Tuple.Create(nameof(AmInitialStress.InitialStressY), nameof(AmInitialStress.InitialStressYUnit), typeof(double))},
                {"Z-Value",
                    Tuple.Create(nameof(AmInitialStress.InitialStressZ), nameof(AmInitialStress.InitialStressZUnit), typeof(double))},
            };

        /// <summary>
        /// Several keys, such as CEMENT_MASS, CONCRETE_COVER, A1 to A3 and W_D, have the same names
        /// as in the carbonation table. Only the table for the condition's own type is consulted,
        /// so they never collide. M_COEFF, CS, CL_CRIT, R_CORR, B and PSI have no unit property and
        /// keep only their numbers. Activate_Total_Function and TOTAL_FUNCTION_MAT are applied
        /// independently: one sets the flag, the other links the function.
        /// </summary>
        private static Dictionary<string, Tuple<string, string, Type>> AmChloridesPropertyMap =
            new Dictionary<string, Tuple<string, string, Type>>
            {
                {"D_REF",
                    Tuple.Create(nameof(AmChlorides.DRef), nameof(AmChlorides.DRefUnit), typeof(double))},
                {"TIME_D_REF",
                    Tuple.Create(nameof(AmChlorides.TimeDRef), nameof(AmChlorides.TimeDRefUnit), typeof(double))},
                {"M_COEFF",
                    Tuple.Create(nameof(AmChlorides.MCoeff), default(string), typeof(double))},
                {"TIME_M_COEFF",
                    Tuple.Create(nameof(AmChlorides.TimeMCoeff), nameof(AmChlorides.TimeMCoeffUnit), typeof(double))},
                {"CS",
                    Tuple.Create(nameof(AmChlorides.CS), default(string), typeof(double))},
                {"CL_CRIT",
                    Tuple.Create(nameof(AmChlorides.CLCrit), default(string), typeof(double))},
                {"CONCRETE_COVER",
                    Tuple.Create(nameof(AmChlorides.ConcreteCover), nameof(AmChlorides.ConcreteCoverUnit), typeof(double))},
                {"MAX_REINF_DEPTH",
                    Tuple.Create(nameof(AmChlorides.MaxReinfDepth), nameof(AmChlorides.MaxReinfDepthUnit), typeof(double))},
                {"F_T_CH",
                    Tuple.Create(nameof(AmChlorides.FTCh), nameof(AmChlorides.FTChUnit), typeof(double))},
                {"DX_CORR_DT_SPALLING",
                    Tuple.Create(nameof(AmChlorides.DxCorrDtSpalling), nameof(AmChlorides.DxCorrDtSpallingUnit), typeof(double))},
                {"R_CORR",
                    Tuple.Create(nameof(AmChlorides.RCorr), default(string), typeof(double))},
                {"Activate_Total_Function",
                    Tuple.Create(nameof(AmChlorides.ActivateFunction1), default(string), typeof(bool))},
                {"TOTAL_FUNCTION_MAT",
                    Tuple.Create(nameof(AmChlorides.Function1), nameof(AmChlorides.ActivateFunction1),
                        typeof(AmFunction))},
                {"CEMENT_MASS",
                    Tuple.Create(nameof(AmChlorides.CementMass), nameof(AmChlorides.CementMassUnit), typeof(double))},
                {"T_AVER_OFFSET",
                    Tuple.Create(nameof(AmChlorides.TAverOffset), nameof(AmChlorides.TAverOffsetUnit), typeof(double))},
                {"Immediate_update_corrosion",
                    Tuple.Create(nameof(AmChlorides.ActivateImmediateUpdateCorrosion), default(string), typeof(bool))},
                {"View_Advanced_durability_parameters",
                    Tuple.Create(nameof(AmChlorides.ActivateAdvancedParameters), default(string), typeof(bool))},
                {"A1",
                    Tuple.Create(nameof(AmChlorides.ParameterA1), nameof(AmChlorides.ParameterA1Unit), typeof(double))},
                {"A2",
                    Tuple.Create(nameof(AmChlorides.ParameterA2), nameof(AmChlorides.ParameterA2Unit), typeof(double))},
                {"A3",
                    Tuple.Create(nameof(AmChlorides.ParameterA3), nameof(AmChlorides.ParameterA3Unit), typeof(double))},
                {"W_D",
                    Tuple.Create(nameof(AmChlorides.WD), nameof(AmChlorides.WDUnit), typeof(double))},
                {"B",
                    Tuple.Create(nameof(AmChlorides.ParameterB), default(string), typeof(double))},
                {"MAX_CORR_DT",
                    Tuple.Create(nameof(AmChlorides.MaxCorrDt), nameof(AmChlorides.MaxCorrDtUnit), typeof(double))},
                {"PSI",
                    Tuple.Create(nameof(AmChlorides.Psi), default(string), typeof(double))},
            };

        /// <summary>
        /// KCO2, CO2, RH, R_CORR, B and PSI have no unit property, so only their numbers are stored
        /// even if the text carries a unit. The flag keys, such as Immediate_update_corrosion, are
        /// true for "1".
        /// </summary>
        private static Dictionary<string, Tuple<string, string, Type>> AmCarbonationPropertyMap =
            new Dictionary<string, Tuple<string, string, Type>>
            {
                {"WATER_MASS",
                    Tuple.Create(nameof(AmCarbonation.WaterMass), nameof(AmCarbonation.WaterMassUnit), typeof(double))},
                {"CEMENT_MASS",
                    Tuple.Create(nameof(AmCarbonation.CementMass), nameof(AmCarbonation.CementMassUnit), typeof(double))},
                {"SCM_MASS",
                    Tuple.Create(nameof(AmCarbonation.SCMMass), nameof(AmCarbonation.SCMMassUnit), typeof(double))},
                {"KCO2",
                    Tuple.Create(nameof(AmCarbonation.KCO2), default(string), typeof(double))},
                {"CO2",
                    Tuple.Create(nameof(AmCarbonation.CO2), default(string), typeof(double))},
                {"RH",
                    Tuple.Create(nameof(AmCarbonation.RH), default(string), typeof(double))},
                {"Activate_Total_Function",
                    Tuple.Create(nameof(AmCarbonation.ActivateFunction1), default(string), typeof(bool))},
                {"TOTAL_FUNCTION_MAT",
                    Tuple.Create(nameof(AmCarbonation.Function1), nameof(AmCarbonation.ActivateFunction1),
                        typeof(AmFunction))},
                {"CONCRETE_COVER",
                    Tuple.Create(nameof(AmCarbonation.ConcreteCover), nameof(AmCarbonation.ConcreteCoverUnit), typeof(double))},
                {"MAX_REINF_DEPTH",
                    Tuple.Create(nameof(AmCarbonation.MaxReinfDepth), nameof(AmCarbonation.MaxReinfDepthUnit), typeof(double))},
                {"F_T_CH",
                    Tuple.Create(nameof(AmCarbonation.FTCh), nameof(AmCarbonation.FTChUnit), typeof(double))},
                {"DX_CORR_DT_SPALLING",
                    Tuple.Create(nameof(AmCarbonation.DxCorrDtSpalling), nameof(AmCarbonation.DxCorrDtSpallingUnit), typeof(double))},
                {"R_CORR",
                    Tuple.Create(nameof(AmCarbonation.RCorr), default(string), typeof(double))},
                {"Immediate_update_corrosion",
                    Tuple.Create(nameof(AmCarbonation.ActivateImmediateUpdateCorrosion), default(string), typeof(bool))},
                {"View_Advanced_durability_parameters",
                    Tuple.Create(nameof(AmCarbonation.ActivateAdvancedParameters), default(string), typeof(bool))},
                {"A1",
                    Tuple.Create(nameof(AmCarbonation.ParameterA1), nameof(AmCarbonation.ParameterA1Unit), typeof(double))},
                {"A2",
                    Tuple.Create(nameof(AmCarbonation.ParameterA2), nameof(AmCarbonation.ParameterA2Unit), typeof(double))},
                {"A3",
                    Tuple.Create(nameof(AmCarbonation.ParameterA3), nameof(AmCarbonation.ParameterA3Unit), typeof(double))},
                {"W_D",
                    Tuple.Create(nameof(AmCarbonation.WD), nameof(AmCarbonation.WDUnit), typeof(double))},
                {"B",
                    Tuple.Create(nameof(AmCarbonation.ParameterB), default(string), typeof(double))},
                {"MAX_CORR_DT",
                    Tuple.Create(nameof(AmCarbonation.MaxCorrDt), nameof(AmCarbonation.MaxCorrDtUnit), typeof(double))},
                {"PSI",
                    Tuple.Create(nameof(AmCarbonation.Psi), default(string), typeof(double))},
            };

        /// <summary>
        /// TIME_FNC_ID is the only function entry, and no key in this table sets ActivateFunction1.
        /// The AmFunction branch does not read the second item, so linking a function leaves that
        /// flag as it was. MAX_NUMBER_OF_ITERS is read as a double rather than through int.Parse,
        /// so "100.0" is accepted. ASR_MODE parses by description, and every APPLY_* key is a flag
        /// that is true for "1".
        /// </summary>
        private static Dictionary<string, Tuple<string, string, Type>> AmASRPropertyMap =
            new Dictionary<string, Tuple<string, string, Type>>
            {
                {"U_C",
                    Tuple.Create(nameof(AmASR.UC), nameof(AmASR.UCUnit), typeof(double))},
                {"U_L",
                    Tuple.Create(nameof(AmASR.UL), nameof(AmASR.ULUnit), typeof(double))},
                {"TAU_C_0",
                    Tuple.Create(nameof(AmASR.TauC0), nameof(AmASR.TauC0Unit), typeof(double))},
                {"TAU_L_0",
                    Tuple.Create(nameof(AmASR.TauL0), nameof(AmASR.TauL0Unit), typeof(double))},
                {"THETA_0",
                    Tuple.Create(nameof(AmASR.Theta0), nameof(AmASR.Theta0Unit), typeof(double))},
                {"TIME_FNC_ID",
                    Tuple.Create(nameof(AmASR.Function1), nameof(AmASR.ActivateFunction1), typeof(AmFunction))},
                {"SAND_MASS",
                    Tuple.Create(nameof(AmASR.SandMass), nameof(AmASR.SandMassUnit), typeof(double))},
                {"REQUIRED_ALKALI_PER_REACTIVE_SILICA",
                    Tuple.Create(nameof(AmASR.ReqAlkaliPerReactiveSilica), default(string), typeof(double))},
                {"PROPORTION_REACTIVE_SILICA",
                    Tuple.Create(nameof(AmASR.ProportionReactiveSilica), default(string), typeof(double))},
                {"PROPORTION_REACTIVE_PARTICLES_IN_SAND",
                    Tuple.Create(nameof(AmASR.ProportionReactiveParticlesInSand), default(string), typeof(double))},
                {"ASR_MEASSURED_ASR_STRAIN",
                    Tuple.Create(nameof(AmASR.ASRMeassuredASRStrain), nameof(AmASR.ASRMeassuredASRStrainUnit), typeof(double))},
                {"THRESHOLD_ALKALI_IN_CONCRETE",
                    Tuple.Create(nameof(AmASR.TresholdAlkaliInConcrete), nameof(AmASR.TresholdAlkaliInConcreteUnit), typeof(double))},
                {"TOTAL_ALKALI_IN_MORTAR",
                    Tuple.Create(nameof(AmASR.TotalAlkaliInMortar), nameof(AmASR.TotalAlkaliInMortarUnit), typeof(double))},
                {"STEP_TIME_INCR",
                    Tuple.Create(nameof(AmASR.StepTimeINCR), nameof(AmASR.StepTimeINCRUnit), typeof(double))},
                {"MAX_NUMBER_OF_ITERS",
                    Tuple.Create(nameof(AmASR.MaxNumberOfIters), default(string), typeof(double))},
                {"BETA_SHAPE_FACTOR",
                    Tuple.Create(nameof(AmASR.BetaShapeFactor), default(string), typeof(double))},
                {"ASR_MODE",
                    Tuple.Create(nameof(AmASR.ASRMode), default(string), typeof(ASRMode))},
                {"APPLY_INIT_STRAINS",
                    Tuple.Create(nameof(AmASR.InitStrains), default(string), typeof(bool))},
                {"APPLY_INIT_STRESSES",
                    Tuple.Create(nameof(AmASR.InitStresses), default(string), typeof(bool))},
                {"APPLY_INIT_STRESSES_DIRECT",
                    Tuple.Create(nameof(AmASR.InitStressesDirect), default(string), typeof(bool))},
                {"APPLY_INIT_STRESSES_INDIRECT",
                    Tuple.Create(nameof(AmASR.InitStressesIndirect), default(string), typeof(bool))},
                {"APPLY_REDUCTION_E",
                    Tuple.Create(nameof(AmASR.ReductionE), default(string), typeof(bool))},
                {"APPLY_REDUCTION_FT",
                    Tuple.Create(nameof(AmASR.ReductionFT), default(string), typeof(bool))},
                {"APPLY_REDUCTION_GF",
                    Tuple.Create(nameof(AmASR.ReductionGF), default(string), typeof(bool))},
                {"APPLY_REDUCTION_ALL",
                    Tuple.Create(nameof(AmASR.ReductionAll), default(string), typeof(bool))},
                {"S_L",
                    Tuple.Create(nameof(AmASR.SL), nameof(AmASR.SLUnit), typeof(double))},
                {"S_U",
                    Tuple.Create(nameof(AmASR.SU), nameof(AmASR.SUUnit), typeof(double))},
                {"BETA_E",
                    Tuple.Create(nameof(AmASR.BetaE), default(string), typeof(double))},
                {"BETA_FT",
                    Tuple.Create(nameof(AmASR.BetaFT), default(string), typeof(double))},
                {"BETA_GF",
                    Tuple.Create(nameof(AmASR.BetaGF), default(string), typeof(double))},
                {"T_AVER_OFFSET",
                    Tuple.Create(nameof(AmASR.TAverOffset), nameof(AmASR.TAverOffsetUnit), typeof(double))},
                {"H_MIN",
                    Tuple.Create(nameof(AmASR.HMin), default(string), typeof(double))},
                {"H_AVER",
                    Tuple.Create(nameof(AmASR.HAver), default(string), typeof(double))},
            };

        /// <summary>
        /// Only the three mass values are read. CheckActivationCondition afterwards switches on
        /// each axis whose stored mass is nonzero, so a mass of 0 on Z leaves ActivateLumpedMassZ
        /// false.
        /// </summary>
        private static Dictionary<string, Tuple<string, string, Type>> AmLumpedMassPropertyMap =
            new Dictionary<string, Tuple<string, string, Type>>
            {
                {"Dof-X_Value",
                    Tuple.Create(nameof(AmLumpedMass.LumpedMassX), nameof(AmLumpedMass.LumpedMassXUnit), typeof(double))},
                {"Dof-Y_Value",
                    Tuple.Create(nameof(AmLumpedMass.LumpedMassY), nameof(AmLumpedMass.LumpedMassYUnit), typeof(double))},
                {"Dof-Z_Value",
                    Tuple.Create(nameof(AmLumpedMass.LumpedMassZ), nameof(AmLumpedMass.LumpedMassZUnit), typeof(double))},
            };

        /// <summary>
        /// This table follows the displacement pattern. The constants feed ActivateAccelerationX to
        /// Z in CheckActivationCondition, so "Accel_Const_Z" = "0" leaves the Z axis off even when
        /// a Z function is linked and activated. The *_TYPE entries change the linked function's
        /// type only if the matching *_DEFINITION flag is already true.
        /// </summary>
        private static Dictionary<string, Tuple<string, string, Type>> AmAccelerationPropertyMap =
            new Dictionary<string, Tuple<string, string, Type>>
            {
                {"Accel_Const_X",
                    Tuple.Create(nameof(AmAcceleration.AccelerationX), nameof(AmAcceleration.AccelerationXUnit), typeof(double))},
                {"Accel_Const_Y",
                    Tuple.Create(nameof(AmAcceleration.AccelerationY), nameof(AmAcceleration.AccelerationYUnit), typeof(double))},
                {"Accel_Const_Z",
                    Tuple.Create(nameof(AmAcceleration.AccelerationZ), nameof(AmAcceleration.AccelerationZUnit), typeof(double))},
                {"Accel_FUNCTION_X_DEFINITION",
                    Tuple.Create(nameof(AmAcceleration.ActivateFunction1), default(string), typeof(bool))},
                {"Accel_FUNCTION_Y_DEFINITION",
                    Tuple.Create(nameof(AmAcceleration.ActivateFunction2), default(string), typeof(bool))},
                {"Accel_FUNCTION_Z_DEFINITION",
                    Tuple.Create(nameof(AmAcceleration.ActivateFunction3), default(string), typeof(bool))},
                {"Accel_FUNCTION_X_MAT",
                    Tuple.Create(nameof(AmAcceleration.Function1), nameof(AmAcceleration.ActivateFunction1), typeof(AmFunction))},
                {"Accel_FUNCTION_Y_MAT",
                    Tuple.Create(nameof(AmAcceleration.Function2), nameof(AmAcceleration.ActivateFunction2), typeof(AmFunction))},
                {"Accel_FUNCTION_Z_MAT",
                    Tuple.Create(nameof(AmAcceleration.Function3), nameof(AmAcceleration.ActivateFunction3), typeof(AmFunction))},
                {"Accel_FUNCTION_X_TYPE",
                    Tuple.Create(nameof(AmAcceleration.ActivateFunction1), nameof(AmAcceleration.Function1), typeof(AmFunctionType))},
                {"Accel_FUNCTION_Y_TYPE",
                    Tuple.Create(nameof(AmAcceleration.ActivateFunction2), nameof(AmAcceleration.Function2), typeof(AmFunctionType))},
                {"Accel_FUNCTION_Z_TYPE",
                    Tuple.Create(nameof(AmAcceleration.ActivateFunction3), nameof(AmAcceleration.Function3), typeof(AmFunctionType))},
            };

        /// <summary>
        /// The velocity map reuses the Accel_FUNCTION_* key names for its own function fields.
        /// </summary>
        private static Dictionary<string, Tuple<string, string, Type>> AmVelocityPropertyMap =
            new Dictionary<string, Tuple<string, string, Type>>
            {
                {"Vel_Const_X",
                    Tuple.Create(nameof(AmVelocity.VelocityX), nameof(AmVelocity.VelocityXUnit), typeof(double))},
                {"Vel_Const_Y",
                    Tuple.Create(nameof(AmVelocity.VelocityY), nameof(AmVelocity.VelocityYUnit), typeof(double))},
                {"Vel_Const_Z",
                    Tuple.Create(nameof(AmVelocity.VelocityZ), nameof(AmVelocity.VelocityZUnit), typeof(double))},
                {"Accel_FUNCTION_X_DEFINITION",
                    Tuple.Create(nameof(AmVelocity.ActivateFunction1), default(string), typeof(bool))},
                {"Accel_FUNCTION_Y_DEFINITION",
                    Tuple.Create(nameof(AmVelocity.ActivateFunction2), default(string), typeof(bool))},
                {"Accel_FUNCTION_Z_DEFINITION",
                    Tuple.Create(nameof(AmVelocity.ActivateFunction3), default(string), typeof(bool))},
                {"Accel_FUNCTION_X_MAT",
                    Tuple.Create(nameof(AmVelocity.Function1), nameof(AmVelocity.ActivateFunction1), typeof(AmFunction))},
                {"Accel_FUNCTION_Y_MAT",
                    Tuple.Create(nameof(AmVelocity.Function2), nameof(AmVelocity.ActivateFunction2), typeof(AmFunction))},
                {"Accel_FUNCTION_Z_MAT",
                    Tuple.Create(nameof(AmVelocity.Function3), nameof(AmVelocity.ActivateFunction3), typeof(AmFunction))},
                {"Accel_FUNCTION_X_TYPE",
                    Tuple.Create(nameof(AmVelocity.ActivateFunction1), nameof(AmVelocity.Function1), typeof(AmFunctionType))},
                {"Accel_FUNCTION_Y_TYPE",
                    Tuple.Create(nameof(AmVelocity.ActivateFunction2), nameof(AmVelocity.Function2), typeof(AmFunctionType))},
                {"Accel_FUNCTION_Z_TYPE",
                    Tuple.Create(nameof(AmVelocity.ActivateFunction3), nameof(AmVelocity.Function3), typeof(AmFunctionType))},
            };

        /// <summary>
        /// Only constants are read. The activation flags are derived afterwards from whether each
        /// stored value is nonzero.
        /// </summary>
        private static Dictionary<string, Tuple<string, string, Type>> AmInitialAccelerationPropertyMap =
            new Dictionary<string, Tuple<string, string, Type>>
            {
                {"Accel_Const_X",
                    Tuple.Create(nameof(AmInitialAcceleration.InitialAccelerationX), nameof(AmInitialAcceleration.InitialAccelerationXUnit), typeof(double))},
                {"Accel_Const_Y",
                    Tuple.Create(nameof(AmInitialAcceleration.InitialAccelerationY), nameof(AmInitialAcceleration.InitialAccelerationYUnit), typeof(double))},
                {"Accel_Const_Z",
                    Tuple.Create(nameof(AmInitialAcceleration.InitialAccelerationZ), nameof(AmInitialAcceleration.InitialAccelerationZUnit), typeof(double))},
            };

        /// <summary>
        /// Only constants are read. The "Vel_Const_*" key names match the velocity table, and the
        /// flags are derived afterwards from nonzero values.
        /// </summary>
        private static Dictionary<string, Tuple<string, string, Type>> AmInitialVelocityPropertyMap =
            new Dictionary<string, Tuple<string, string, Type>>
            {
                {"Vel_Const_X",
                    Tuple.Create(nameof(AmInitialVelocity.InitialVelocityX), nameof(AmInitialVelocity.InitialVelocityXUnit), typeof(double))},
                {"Vel_Const_Y",
                    Tuple.Create(nameof(AmInitialVelocity.InitialVelocityY), nameof(AmInitialVelocity.InitialVelocityYUnit), typeof(double))},
                {"Vel_Const_Z",
                    Tuple.Create(nameof(AmInitialVelocity.InitialVelocityZ), nameof(AmInitialVelocity.InitialVelocityZUnit), typeof(double))},
            };

        /// <summary>
        /// Activate_Incremental_FUNCTION_TYPE is a flag despite its name. It goes through the bool
        /// branch, so "FUNCTION_FROM_MATERIAL" or "1" switches the function on.
        /// Incremental_FUNCTION_MAT links the function by GidImportName and forces that function's
        /// type to Incremental.
        /// </summary>
        private static Dictionary<string, Tuple<string, string, Type>> AmDirichletTemperaturePropertyMap =
            new Dictionary<string, Tuple<string, string, Type>>
            {
                {"Temperature",
                    Tuple.Create(nameof(AmDirichletTemperature.DirichletTemperature),
                        nameof(AmDirichletTemperature.DirichletTemperatureUnit), typeof(double))},
                {"Activate_Incremental_FUNCTION_TYPE",
                    Tuple.Create(nameof(AmDirichletTemperature.ActivateFunction1), default(string), typeof(bool))},
                {"Incremental_FUNCTION_MAT",
                    Tuple.Create(nameof(AmDirichletTemperature.Function1), nameof(AmDirichletTemperature.ActivateFunction1),
                        typeof(AmFunction))},
            };

        /// <summary>
        /// Humidity has no unit property, so the double branch stores only the number and ignores
        /// any unit in the text.
        /// </summary>
        private static Dictionary<string, Tuple<string, string, Type>> AmDirichletHumidityPropertyMap =
            new Dictionary<string, Tuple<string, string, Type>>
            {
                {"Humidity",
                    Tuple.Create(nameof(AmDirichletHumidity.DirichletHumidity), default(string), typeof(double))},
            };

        /// <summary>
        /// The exported key is "Temperature", but the value goes into TemperatureFlux. Its unit is
        /// checked against the known quantities like any other double. The function keys behave as
        /// in the Dirichlet temperature table, including the forced Incremental type.
        /// </summary>
        private static Dictionary<string, Tuple<string, string, Type>> AmNeumannTemperaturePropertyMap =
            new Dictionary<string, Tuple<string, string, Type>>
            {
                {"Temperature",
                    Tuple.Create(nameof(AmNeumannTemperature.TemperatureFlux),
                        nameof(AmNeumannTemperature.TemperatureFluxUnit), typeof(double))},
                {"Activate_Incremental_FUNCTION_TYPE",
                    Tuple.Create(nameof(AmNeumannTemperature.ActivateFunction1), default(string), typeof(bool))},
                {"Incremental_FUNCTION_MAT",
                    Tuple.Create(nameof(AmNeumannTemperature.Function1), nameof(AmNeumannTemperature.ActivateFunction1),
                        typeof(AmFunction))},
            };

        /// <summary>
        /// The single key "Humidity" fills HumidityFlux. Unlike the Dirichlet humidity table, this
        /// entry has a unit property, so a recognised unit is kept.
        /// </summary>
        private static Dictionary<string, Tuple<string, string, Type>> AmNeumannHumidityPropertyMap =
            new Dictionary<string, Tuple<string, string, Type>>
            {
                {"Humidity",
                    Tuple.Create(nameof(AmNeumannHumidity.HumidityFlux), nameof(AmNeumannHumidity.HumidityFluxUnit), typeof(double))},
            };

        /// <summary>
        /// The three *_FUNCTION_TYPE keys here are flags, not AmFunctionType entries, so they only
        /// switch a function on, and this condition never changes a function's type. Function1 to
        /// Function3 belong to ambient temperature, humidity and air velocity, in that order. The
        /// section switches, such as HEAT_CONVECTION_AND_RADIATION, are plain flags that are true
        /// for "1". CheckActivationCondition later sets ActivateHeat and ActivateMoisture
        /// regardless of these keys.
        /// </summary>
        private static Dictionary<string, Tuple<string, string, Type>> AmMoistureTemperatureBoundaryPropertyMap =
            new Dictionary<string, Tuple<string, string, Type>>
            {
                {"Ambient_Temperature",
                    Tuple.Create(nameof(AmMoistureTemperatureBoundary.AmbienceTemperature),
                        nameof(AmMoistureTemperatureBoundary.AmbienceTemperatureUnit), typeof(double))},
                {"AmbiTemper_FUNCTION_TYPE",
                    Tuple.Create(nameof(AmMoistureTemperatureBoundary.ActivateFunction1), default(string), typeof(bool))},
                {"AmbiTemper_FUNCTION_MAT",
                    Tuple.Create(nameof(AmMoistureTemperatureBoundary.Function1), nameof(AmMoistureTemperatureBoundary.ActivateFunction1),
                        typeof(AmFunction))},
                {"Humidity",
                    Tuple.Create(nameof(AmMoistureTemperatureBoundary.Humidity), nameof(AmMoistureTemperatureBoundary.HumidityUnit), typeof(double))},
                {"Humidity_FUNCTION_TYPE",
                    Tuple.Create(nameof(AmMoistureTemperatureBoundary.ActivateFunction2), default(string), typeof(bool))},
                {"Humidity_FUNCTION_MAT",
                    Tuple.Create(nameof(AmMoistureTemperatureBoundary.Function2), nameof(AmMoistureTemperatureBoundary.ActivateFunction2),
                        typeof(AmFunction))},

                {"HEAT_CONVECTION_AND_RADIATION",
                    Tuple.Create(nameof(AmMoistureTemperatureBoundary.ActivateHeatConvectionRadiation), default(string), typeof(bool))},
                {"Convection_T",
                    Tuple.Create(nameof(AmMoistureTemperatureBoundary.ConvectionHeatTransferCoefficient), nameof(AmMoistureTemperatureBoundary.ConvectionHeatTransferCoefficientUnit), typeof(double))},
                {"Emissivity_T",
                    Tuple.Create(nameof(AmMoistureTemperatureBoundary.Emissivity), default(string), typeof(double))},

                {"HEAT_EVAPORATION",
                    Tuple.Create(nameof(AmMoistureTemperatureBoundary.ActivateHeatAdvancedParameters), default(string), typeof(bool))},
                {"EVAPORATION_HEAT",
                    Tuple.Create(nameof(AmMoistureTemperatureBoundary.HeatEvaporation), nameof(AmMoistureTemperatureBoundary.HeatEvaporationUnit), typeof(double))},

                {"MOISTURE_CONVECTION",
                    Tuple.Create(nameof(AmMoistureTemperatureBoundary.ActivateMoistureConvection), default(string), typeof(bool))},
                {"Convection_W",
                    Tuple.Create(nameof(AmMoistureTemperatureBoundary.ConvectionMoistureTransferCoefficient), nameof(AmMoistureTemperatureBoundary.ConvectionMoistureTransferCoefficientUnit), typeof(double))},

                {"MOISTURE_EVAPORATION",
                    Tuple.Create(nameof(AmMoistureTemperatureBoundary.ActivateMoistureEvaporation), default(string), typeof(bool))},
                {"EVAPORATION_MOISTURE",
                    Tuple.Create(nameof(AmMoistureTemperatureBoundary.EvaporationMoistureTransferCoefficient), nameof(AmMoistureTemperatureBoundary.EvaporationMoistureTransferCoefficientUnit), typeof(double))},

                {"AIR_PRESSURE",
                    Tuple.Create(nameof(AmMoistureTemperatureBoundary.AirPressure), nameof(AmMoistureTemperatureBoundary.AirPressureUnit), typeof(double))},

                {"AIR_VELOCITY",
                    Tuple.Create(nameof(AmMoistureTemperatureBoundary.AirVelocity), nameof(AmMoistureTemperatureBoundary.AirVelocityUnit), typeof(double))},
                {"AirVelocity_FUNCTION_TYPE",
                    Tuple.Create(nameof(AmMoistureTemperatureBoundary.ActivateFunction3), default(string), typeof(bool))},
                {"AirVelocity_FUNCTION_MAT",
                    Tuple.Create(nameof(AmMoistureTemperatureBoundary.Function3), nameof(AmMoistureTemperatureBoundary.ActivateFunction3),
                        typeof(AmFunction))},
            };

        /// <summary>
        /// Temperature_Max and Temperature_Min share TemperatureUnit, so whichever of the two is
        /// enumerated later with an accepted unit sets the unit for both. Fire_Type parses by
        /// description, and Emissivity has no unit property.
        /// </summary>
        private static Dictionary<string, Tuple<string, string, Type>> AmFireBoundaryPropertyMap =
            new Dictionary<string, Tuple<string, string, Type>>
            {
                {"Fire_Type",
                    Tuple.Create(nameof(AmFireBoundary.FireType), default(string), typeof(FireType))},
                {"Convection",
                    Tuple.Create(nameof(AmFireBoundary.Convection), nameof(AmFireBoundary.ConvectionUnit), typeof(double))},
                {"Emissivity",
                    Tuple.Create(nameof(AmFireBoundary.Emissivity), default(string), typeof(double))},
                {"Temperature_Max",
                    Tuple.Create(nameof(AmFireBoundary.TemperatureMax), nameof(AmFireBoundary.TemperatureUnit), typeof(double))},
                {"Temperature_Min",
                    Tuple.Create(nameof(AmFireBoundary.TemperatureMin), nameof(AmFireBoundary.TemperatureUnit), typeof(double))},
            };

        /// <summary>
        /// Both the "Int_" and the "Internal_" names in ConditionMap arrive at this table.
        /// Power_Source_FUNCTION_TYPE is its one AmFunctionType entry.
        /// Power_Source_FUNCTION_DEFINITION is an ordinary flag that is true for "1" or
        /// "FUNCTION_FROM_MATERIAL".
        /// </summary>
        private static Dictionary<string, Tuple<string, string, Type>> AmInternalTemperatureSourcePropertyMap =
            new Dictionary<string, Tuple<string, string, Type>>
            {
                {"Power_Source",
                    Tuple.Create(nameof(AmInternalTemperatureSource.InternalTemperatureSource),
                        nameof(AmInternalTemperatureSource.InternalTemperatureSourceUnit), typeof(double))},
                {"Power_Source_FUNCTION_DEFINITION",
                    Tuple.Create(nameof(AmInternalTemperatureSource.ActivateFunction1), default(string), typeof(bool))},
                {"Power_Source_FUNCTION_MAT",
                    Tuple.Create(nameof(AmInternalTemperatureSource.Function1), nameof(AmInternalTemperatureSource.ActivateFunction1),
                        typeof(AmFunction))},
                {"Power_Source_FUNCTION_TYPE",
                    Tuple.Create(nameof(AmInternalTemperatureSource.ActivateFunction1), nameof(AmInternalTemperatureSource.Function1),
                        typeof(AmFunctionType))},
            };

        /// <summary>
        /// Values are AmMonitor property names. How each one is handled is decided by the
        /// property's runtime type in CreateMonitor.
        /// </summary>
        private static Dictionary<string, string> AmMonitorPropertyMap = new Dictionary<string, string>
        {
            { "Output_Data",     nameof(AmMonitor.OutputDataType)     },
            { "Nearest",         nameof(AmMonitor.NearestElement)     },
            { "Data_Attribute",  nameof(AmMonitor.OutputDataType)     },
            { "Dir-X",           nameof(AmMonitor.Component1)         },
            { "Dir-Y",           nameof(AmMonitor.Component2)         },
            { "Dir-Z",           nameof(AmMonitor.Component3)         },
            { "Comp-4",          nameof(AmMonitor.Component4)         },
            { "Comp-5",          nameof(AmMonitor.Component5)         },
            { "Comp-6",          nameof(AmMonitor.Component6)         },
            { "Draw_Each_Iteration", nameof(AmMonitor.DrawEachIteration)},
            { "Item_At",             nameof(AmMonitor.Component1)           },
            { "Global_MM",           nameof(AmMonitor.MathOperation)        }
        };
        #endregion


        #region Fields + Properties
        /// <summary>
        /// Attribute name-to-value pairs for the current geometry entry. They are shared by
        /// CreateCondition and CreateMonitor and are read in the dictionary's enumeration order.
        /// </summary>
        private Dictionary<string, string> ConditionDictionary;
        #endregion

        /// <summary>
        /// The caller's dictionary is stored by reference, not copied. Entries the caller adds or
        /// changes later are seen by the next CreateCondition or CreateMonitor call on this
        /// instance.
        /// </summary>
        public GidCondition(Dictionary<string, string> conditionDictionary)
        {
            ConditionDictionary = conditionDictionary;
        }

        /// <summary>
        /// Builds one condition from the exported name and the shared attribute dictionary, fills
        /// in its properties, adds it to DataCenter, attaches it to gmObject and assigns the load
        /// case. An unknown name only logs a warning. The method always returns true.
        /// </summary>
        public bool CreateCondition(GmObject gmObject, Data.AnalyticModel.AmLoadCase loadCase, string conditionName, int geometryId, int interval)
        {
            // The out variable holds the (type, subject) tuple, not a bare ConditionType. The
            // lookup uses the dictionary's default comparer, so the name must match exactly, case
            // included, and "constraint_for_point" falls to the warning below.
            if (ConditionMap.TryGetValue(conditionName, out var conditionType))
            {
                // Item1 is the ConditionType and Item2 the ConditionSubject taken from
                // ConditionMap.
                AmCondition condition = AmCondition.Create(conditionType.Item1, conditionType.Item2);

                // AutomaticName is switched off so the generated name set on the next line stays
                // fixed.
                condition.AutomaticName = false;
                // The name combines type, geometry id and interval, for example "Constraint 12 Int
                // 3". GetSuitableName makes it unique among existing condition names.
                condition.Name = NamesHelper.GetSuitableName(string.Format("{0} {1} Int {2}", conditionType.Item1, geometryId, interval), DataCenter.Instance.AmConditions.Select(c => c.Name));
                
                // Returns null for a type with no map, for example ElementsActivity or
                // Acceleration-free types not listed in GetPropertyMap. TryGetValue on that null
                // would throw as soon as the condition dictionary holds any entry.
                var propertyMap = GetPropertyMap(conditionType.Item1);

                // Keys are applied one by one in the dictionary's enumeration order. Dictionary
                // does not promise any order as part of its contract, so the order-dependent keys,
                // such as Space_function before dT, and Direction_for_BODY_LOAD before
                // Body_Force_Value, rely on how the caller filled it.
                foreach (var conProp in ConditionDictionary)
                {
                    // Keys that are missing from the map for this condition type are ignored, so
                    // the dictionary may carry attributes that belong to other conditions.
                    if (propertyMap.TryGetValue(conProp.Key, out Tuple<string, string, Type> propertyTypeTuple))
                    {
                        // Look up the target property by name on the concrete condition type. Map
                        // entries whose property this subclass does not have are skipped without a
                        // warning.
                        PropertyInfo targetProperty = condition.GetType().GetProperty(propertyTypeTuple.Item1);
                        if (targetProperty == null)
                            continue;

                        // Each attribute is handled according to the table's third item, not the
                        // property's real type. The checks run from top to bottom and the first
                        // match wins. Some tables put a marker type there, such as AmWeight,
                        // AmTemperature or one of the fixed-contact classes, to reach a special
                        // branch further down.
                        if (propertyTypeTuple.Item3 == typeof(string))
                        {
                            // Text properties receive the raw value unchanged, including an empty
                            // string.
                            targetProperty.SetValue(condition, conProp.Value);
                        }
                        else if (propertyTypeTuple.Item3 == typeof(bool))
                        {
                            bool boolValue = false;
                            // Several exported words count as "on" for a flag: "1", "LINEAR",
                            // "SOLID" and "FUNCTION_FROM_MATERIAL". Any other text, including "0"
                            // and the empty string, becomes false.
                            if (conProp.Value == "1")
                                boolValue = true;
                            else if (conProp.Value == "LINEAR")
                                boolValue = true;
                            else if (conProp.Value == "SOLID")
                                boolValue = true;
                            else if (conProp.Value == "FUNCTION_FROM_MATERIAL")
                                boolValue = true;

                            // The flag is always written, so when two keys map to the same flag,
                            // the one enumerated later overwrites the earlier result.
                            targetProperty.SetValue(condition, boolValue);
                        }
                        else if (propertyTypeTuple.Item3 == typeof(int))
                        {
                            // int.Parse throws on an empty or non-numeric value, which stops the
                            // whole condition from being created.
                            targetProperty.SetValue(condition, int.Parse(conProp.Value));
                        }
                        else if (propertyTypeTuple.Item3 == typeof(double))
                        {
                            // The number and the unit are both taken from the same text by helpers
                            // defined in the base class. This branch never splits the text itself.
                            double dValue = ConvertToDouble(conProp.Value);
                            string unit = ExtractUnit(conProp.Value);
                            // The unit is applied only when the map names a unit property (Item2)
                            // and the exported value carries a unit. A bare number, or an entry
                            // with no unit property, stores just the value.
                            if (propertyTypeTuple.Item2 != null && !string.IsNullOrEmpty(unit))
                            {
                                // The unit property is looked up only when a unit is actually
                                // present and the table names one.
                                PropertyInfo unitProperty = condition.GetType().GetProperty(propertyTypeTuple.Item2);

                                // GetQuantityFor turns the unit text into a quantity, or returns
                                // null when it does not know the text. For a known quantity there
                                // are three outcomes. A unit in the first list is stored silently.
                                // A unit in the second list is stored and logged. A unit in
                                // neither list still gets its number stored, but the unit property
                                // keeps its previous value and nothing is logged.
                                var quantity = UnitsConverter.GetQuantityFor(unit);
                                if (quantity != null)
                                {
                                    // The value is stored only when the unit text maps to a known
                                    // quantity. If the unit is unknown, the warning is logged and
                                    // the property keeps its default value.
                                    targetProperty.SetValue(condition, dValue);

                                    // The first lookup passes false and the second passes true. A
                                    // unit found only by the second lookup is still stored as it
                                    // was exported, even though the warning names a default unit.
                                    if (UnitsConverter.GetAvailableUnitsForQuantity(quantity, false).Any(u => u == unit))
                                    {
                                        // This is the plain case: the exported unit is accepted
                                        // and no warning is logged.
                                        unitProperty.SetValue(condition, unit);
                                    }
                                    else if (UnitsConverter.GetAvailableUnitsForQuantity(quantity, true).Any(u => u == unit))
                                    {
                                        string defaultUnit = UnitsConverter.GetDefaultUnitsFor(quantity, ProjectSettings.Instance.UnitsBaseSystem);

                                        unitProperty.SetValue(condition, unit);
                                        ActiveState.Log.Warning($"Unsupported unit \"{unit}\" at condition {condition.Name}",
                                            $"Unit \"{unit}\" is not supported\", the default unit \"{defaultUnit}\" has been set.");
                                    }
                                }
                                else
                                {
                                    ActiveState.Log.Warning($"Unknown unit \"{unit}\" at condition {condition.Name}",
                                        $"Unit \"{unit}\" is unknown, the default value has been set.");
                                }

                            }
                            else
                            {
                                // This path is taken for a bare number, or for table entries
                                // without a unit property. Any unit text is discarded, and only
                                // the number reaches the property.
                                targetProperty.SetValue(condition, dValue);
                            }
                        }
                        else if (propertyTypeTuple.Item3 == typeof(CcVector3d))
                        {
                            // Each Normal_Vector_* key yields one number, which the checks below
                            // write into the matching axis.
                            double dValue = ConvertToDouble(conProp.Value);

                            // GetValue returns a copy of the vector, which gets one component
                            // changed and is then written back whole. Each of the three
                            // Normal_Vector_* keys updates its own axis and keeps the others, so
                            // their order does not matter.
                            CcVector3d vector = (CcVector3d)targetProperty.GetValue(condition);
                            // The axis is chosen by the key's suffix: "Normal_Vector_x" contains
                            // "Vector_x". The check is case-sensitive, so a key ending in a
                            // capital X matches no branch, and the vector is written back
                            // unchanged.
                            if (conProp.Key.Contains("Vector_x"))
                            {
                                vector.X = dValue;
                            }
                            else if (conProp.Key.Contains("Vector_y"))
                            {
                                vector.Y = dValue;
                            }
                            else if (conProp.Key.Contains("Vector_z"))
                            {
                                vector.Z = dValue;
                            }

                            targetProperty.SetValue(condition, vector);
                        }
                        else if (propertyTypeTuple.Item3 == typeof(AmFunction))
                        {
                            // LastOrDefault is used so that when several functions share the same
                            // GidImportName, the most recently added one wins. If no function
                            // matches, the property keeps its current value.
                            var function = DataCenter.Instance.AmFunctions.LastOrDefault(v => v.GidImportName == conProp.Value);

                            if (function != null)
                            {
                                // The property receives the shared AmFunction object from
                                // DataCenter itself. It is a reference type, so any later change
                                // to it is visible through every condition that links it.
                                targetProperty.SetValue(condition, function);

                                // Functions read from "Incremental_FUNCTION_MAT" are forced to
                                // Incremental. This changes the shared AmFunction object itself,
                                // so every condition that uses it sees the new type.
                                if (conProp.Key == "Incremental_FUNCTION_MAT")
                                {
                                    (targetProperty.GetValue(condition) as AmFunction).FunctionType = AmFunctionType.Incremental;
                                }
                            }
                        }
                        else if (propertyTypeTuple.Item3 == typeof(AmFunctionType))
                        {
                            // For AmFunctionType entries, Item1 names the activation flag and
                            // Item2 the function property. This is the reverse of the AmFunction
                            // entries, and it only takes effect if the *_DEFINITION and *_MAT keys
                            // were handled earlier in the same loop.
                            var activate = (bool)condition.GetType().GetProperty(propertyTypeTuple.Item1).GetValue(condition);
                            // This reads the activation flag written by the earlier *_DEFINITION
                            // key. If the flag is still false, the type text in this attribute is
                            // ignored.
                            if (activate)
                            {
                                // The as cast gives null when no function was linked by a *_MAT
                                // key, and then the update is skipped.
                                var function = condition.GetType().GetProperty(propertyTypeTuple.Item2).GetValue(condition) as AmFunction;
                                if (function != null)
                                {
                                    // The text is matched against AmFunctionType descriptions. The
                                    // new type is written onto the shared function object, so
                                    // every condition that links the same function sees it.
                                    function.FunctionType = conProp.Value.GetValueFromDescription<AmFunctionType>();
                                }
                            }
                        }
                        else if (propertyTypeTuple.Item3.IsEnum)
                        {
                            // The branches with their own type checks above run first, so a type
                            // with a dedicated branch never reaches this generic enum handling.
                            Enum enumValue = null;
                            // Each case calls the generic helper with a fixed type argument,
                            // because the generic method needs its type at compile time and cannot
                            // take the runtime Type in Item3.
                            if (propertyTypeTuple.Item3 == typeof(BcCoordinateSystem))
                            {
                                enumValue = conProp.Value.GetValueFromDescription<BcCoordinateSystem>();
                            }
                            else if (propertyTypeTuple.Item3 == typeof(DisplacementDirection))
                            {
                                enumValue = conProp.Value.GetValueFromDescription<DisplacementDirection>();
                            }
                            else if (propertyTypeTuple.Item3 == typeof(RotationDisplacementDirection))
                            {
                                enumValue = conProp.Value.GetValueFromDescription<RotationDisplacementDirection>();
                            }
                            else if (propertyTypeTuple.Item3 == typeof(ASRMode))
                            {
                                enumValue = conProp.Value.GetValueFromDescription<ASRMode>();
                            }
                            else if (propertyTypeTuple.Item3 == typeof(StressStrainDirection))
                            {
                                enumValue = conProp.Value.GetValueFromDescription<StressStrainDirection>();
                            }
                            else if (propertyTypeTuple.Item3 == typeof(PrestressingDirection))
                            {
                                enumValue = conProp.Value.GetValueFromDescription<PrestressingDirection>();
                            }
                            else if (propertyTypeTuple.Item3 == typeof(BcMasterSlave))
                            {
                                enumValue = conProp.Value.GetValueFromDescription<BcMasterSlave>();
                            }
                            else if (propertyTypeTuple.Item3 == typeof(FixRotationVertically))
                            {
                                enumValue = conProp.Value.GetValueFromDescription<FixRotationVertically>();
                            }
                            else if (propertyTypeTuple.Item3 == typeof(FixRotationHorizontally))
                            {
                                enumValue = conProp.Value.GetValueFromDescription<FixRotationHorizontally>();
                            }
                            else if (propertyTypeTuple.Item3 == typeof(FireType))
                            {
                                enumValue = conProp.Value.GetValueFromDescription<FireType>();
                            }

                            // Every enum type used in the tables has a case above, so enumValue
                            // holds a parsed value whenever a table entry reaches this line.
                            targetProperty.SetValue(condition, enumValue);
                        }
                        else if (propertyTypeTuple.Item3 == typeof(AmFixedContact) 
                                    || propertyTypeTuple.Item3 == typeof(AmFixed1dBeamToSolid)
                                    || propertyTypeTuple.Item3 == typeof(AmFixed2dShellToSolid))
                        {
                            // The map keys are "Do_NOT_Connect_*" while the properties are
                            // Connect*, so the value is inverted. "1" (do not connect) sets false,
                            // and every other value, including "0" or an empty string, sets true.
                            bool boolValue = conProp.Value == "1" ? false : true;
                            targetProperty.SetValue(condition, boolValue);
                        }
                        else if (propertyTypeTuple.Item3 == typeof(AmTemperature))
                        {
                            // Only the temperature table uses AmTemperature as its marker, so this
                            // branch runs only for Temperature conditions.
                            var temperatureCondition = condition as AmTemperature;
                            // "dT" is read only when ActivateLinearArray is false and "Constant"
                            // only when it is true, so "Space_function" must already have been
                            // applied when these keys arrive. The loop follows the dictionary's
                            // enumeration order, so if "dT" or "Constant" comes before
                            // "Space_function", the flag still holds its default and may pick the
                            // other key.
                            if ((conProp.Key == "dT" && !temperatureCondition.ActivateLinearArray) 
                                || (conProp.Key == "Constant" && temperatureCondition.ActivateLinearArray))
                            {
                                // Space_function = "LINEAR" sets ActivateLinearArray to true, so
                                // "Constant" is taken. Any other value leaves it false, and "dT"
                                // is taken instead.
                                temperatureCondition.Constant = ConvertToDouble(conProp.Value);
                                // Unlike the double branch, the unit is stored exactly as
                                // extracted, with no check against known quantities, and an empty
                                // unit text is stored as it is.
                                temperatureCondition.TemperatureUnit = ExtractUnit(conProp.Value);
                            }
                        }
                        else if (propertyTypeTuple.Item3 == typeof(AmWeight))
                        {
                            // Only the weight table uses AmWeight as its marker, so this cast is
                            // reached only for Weight conditions.
                            var weightCondition = condition as AmWeight;
                            // The sign and axis come from Direction_for_BODY_LOAD, which must
                            // already be set. If "Body_Force_Value" is enumerated first, the
                            // direction is still its default, no branch in SetWeigthCondition
                            // matches, and the value is dropped.
                            SetWeigthCondition(weightCondition, conProp.Value, weightCondition.Direction_for_BODY_LOAD);
                        }
                    }
                }

                // check for activation of x, y and z axis
                CheckActivationCondition(condition);
                
                // The condition is registered in DataCenter before the geometry and load case are
                // linked to it.
                DataCenter.Instance.AmConditions.Add(condition);
                condition.AddGeometrySubject(gmObject, true);
                // The two flags passed to SetLoadCase change how the load case is attached; keep
                // them as they are unless SetLoadCase is also reviewed.
                condition.SetLoadCase(loadCase, false, true);
            }
            else
            {
                // An unknown name is skipped, yet the method still returns true, so callers cannot
                // detect the skip from the result.
                ActiveState.Log.Warning($"Unknown condition \"{conditionName}\"",
                    "The condition is skipped.");
            }
            // True is returned on both paths. Exceptions from int.Parse or from reflection
            // propagate to the caller and are not turned into false.
            return true;
        }

        /// <summary>
        /// Currently a placeholder: nothing is created and it always returns true.
        /// </summary>
        public bool CreateSelection(GmObject gmObject, string selectionName, int geometryId, int interval)
        {
            return true;
        }

        /// <summary>
        /// Creates a monitor for a name found in MonitorMap, sets its properties from the shared
        /// dictionary and attaches it to gmObject. An unknown name logs a warning. The method
        /// always returns true.
        /// </summary>
        public bool CreateMonitor(GmObject gmObject, string monitorName, int geometryId, int interval)
        {
            // Here the out variable is a MonitorSubject, not a ConditionType. As with conditions,
            // the name must match a key exactly, including case.
            if (MonitorMap.TryGetValue(monitorName, out var conditionType))
            {
                // The subject from MonitorMap goes to the constructor. A Monitor name and a
                // MaxMonitor name for the same geometry kind start as identical monitors. They
                // differ only in the attributes the dictionary supplies, such as Item_At and
                // Global_MM.
                AmMonitor monitor = new AmMonitor(conditionType);
                // Automatic naming is switched off so that the generated name assigned next is
                // kept.
                monitor.AutomaticName = false;
                // The name is made from geometry id and interval, for example "Monitor 12 Int 3",
                // and is made unique among existing monitor names.
                monitor.Name = NamesHelper.GetSuitableName(string.Format("Monitor {0} Int {1}", geometryId, interval), DataCenter.Instance.AmMonitors.Select(m => m.Name));
                
                // Unlike CreateCondition, there is a single table for every monitor kind, so any
                // monitor attribute present in the dictionary is applied whatever the monitor's
                // subject.
                foreach (var conProp in ConditionDictionary)
                {
                    // Two keys, "Output_Data" and "Data_Attribute", both target OutputDataType.
                    // Whichever is enumerated last wins.
                    if (AmMonitorPropertyMap.TryGetValue(conProp.Key, out string monitorPropertyName))
                    {
                        PropertyInfo setProperty = monitor.GetType().GetProperty(monitorPropertyName);
                        // The branch depends on the property's actual type. Keys whose property
                        // has a type not handled here are ignored. GetProperty is not
                        // null-checked, so every name in AmMonitorPropertyMap must exist on
                        // AmMonitor.
                        if (setProperty.PropertyType == typeof(bool))
                        {
                            // "Item_At" maps to Component1, which is a bool, but its value selects
                            // components by number. It is therefore sent to SetMaxMonitor instead
                            // of being treated as a flag.
                            if (conProp.Key == "Item_At")
                                SetMaxMonitor(monitor, conProp.Value);
                            else
                                setProperty.SetValue(monitor, conProp.Value == "1" ? true : false);
                        }
                        else if (setProperty.PropertyType == typeof(OutputDataType))
                        {
                            // Both Output_Data and Data_Attribute text is matched against the
                            // OutputDataType descriptions.
                            setProperty.SetValue(monitor, conProp.Value.GetValueFromDescription<OutputDataType>());
                        }
                        else if (setProperty.PropertyType == typeof(NearestElement))
                        {
                           
                            // The Nearest text selects a NearestElement value by its description.
                            setProperty.SetValue(monitor, conProp.Value.GetValueFromDescription<NearestElement>());
                        }
                        else if (setProperty.PropertyType == typeof(MathOperation))
                        {
                           
                            // Global_MM selects the MathOperation by its description.
                            setProperty.SetValue(monitor, conProp.Value.GetValueFromDescription<MathOperation>());
                        }
                    }
                }
                // Monitors get no load case, unlike conditions. They are only registered and then
                // linked to the geometry object.
                DataCenter.Instance.AmMonitors.Add(monitor);
                // The monitor is linked to gmObject only after it has been added to DataCenter,
                // following the same order that CreateCondition uses for conditions.
                monitor.AddGeometrySubject(gmObject, true);
            }
            else
            {
                // No monitor object is created for an unknown name, and DataCenter is left
                // unchanged.
                ActiveState.Log.Warning($"Unknown monitor \"{monitorName}\"",
                    "The monitor is skipped.");
            }
            // True is returned for both created and skipped monitors, so the result carries no
            // information about the outcome.
            return true;
        }

        /// <summary>
        /// Picks the attribute map for a condition type. Every map entry is (property name, unit or
        /// partner property name, handling type). Types not listed here return null.
        /// </summary>
        private Dictionary<string, Tuple<string, string, Type>> GetPropertyMap(ConditionType condtype)
        {
            // Each listed condition type gets exactly one table. The returned dictionary is the
            // shared static instance, not a copy, so callers must only read it.
            switch (condtype)
            {
                case ConditionType.Constraint:
                    return AmConstraintPropertyMap;
                case ConditionType.RotationConstraint:
                    return AmRotationConstraintPropertyMap;
                case ConditionType.Displacement:
                    return AmDisplacementPropertyMap;
                case ConditionType.Rotation:
                    return AmRotationPropertyMap;
                case ConditionType.LoadForce:
                    return AmLoadForcePropertyMap;
                case ConditionType.LoadForceUniversally:
                    return AmLoadForceUniversallyPropertyMap;
                case ConditionType.LoadMoment:
                    return AmLoadMomentPropertyMap;
                case ConditionType.Weight:
                    return AmWeightPropertyMap;
                case ConditionType.FixedContact:
                    return AmFixedContactPropertyMap;
                case ConditionType.Fixed1dBeamToSolid:
                    return AmFixed1dBeamToSolidPropertyMap;
                case ConditionType.Fixed2dShellToSolid:
                    return AmFixed2dShellToSolidPropertyMap;
                case ConditionType.Temperature:
                    return AmTemperaturePropertyMap;
                case ConditionType.InitialTemperature:
                    return AmInitialTemperaturePropertyMap;
                case ConditionType.InitialHumidity:
                    return AmInitialHumidityPropertyMap;
                case ConditionType.InitialGapLoad:
                    return AmInitialGapLoadPropertyMap;
                case ConditionType.ForcesForNATM:
                    return AmForcesForNATMPropertyMap;
                // Selection-node conditions use a table with a single SelectionName entry.
                case ConditionType.SelectionNodes:
                    return AmSelectionNodesPropertyMap;
                case ConditionType.ShellSolidContact:
                    return AmShellSolidContactPropertyMap;
                case ConditionType.InitialStrain:
                    return AmInitialStrainPropertyMap;
                // PrestressingByStrain uses the reinforcement strain table. Its keys differ from
                // the InitialStrain table, even though ConditionMap names both of them
                // "Initial_Strain_for_*".
                case ConditionType.PrestressingByStrain:
                    return AmInitialStrainReinfPropertyMap;
                // Prestressing, which ConditionMap gives to "Prestressing_for_Reinf_Line", reads
                // only magnitude and direction.
                case ConditionType.Prestressing:
                    return PrestressingReinfPropertyMap;
                case ConditionType.InitialStress:
                    return AmInitialStressPropertyMap;
                case ConditionType.Chlorides:
                    return AmChloridesPropertyMap;
                case ConditionType.Carbonation:
                    return AmCarbonationPropertyMap;
                case ConditionType.ASR:
                    return AmASRPropertyMap;
                case ConditionType.LumpedMass:
                    return AmLumpedMassPropertyMap;
                case ConditionType.Acceleration:
                    return AmAccelerationPropertyMap;
                case ConditionType.Velocity:
                    return AmVelocityPropertyMap;
                case ConditionType.InitialAcceleration:
                    return AmInitialAccelerationPropertyMap;
                case ConditionType.InitialVelocity:
                    return AmInitialVelocityPropertyMap;
                case ConditionType.DirichletTemperature:
                    return AmDirichletTemperaturePropertyMap;
                case ConditionType.DirichletHumidity:
                    return AmDirichletHumidityPropertyMap;
                case ConditionType.NeumannTemperature:
                    return AmNeumannTemperaturePropertyMap;
                case ConditionType.NeumannHumidity:
                    return AmNeumannHumidityPropertyMap;
                case ConditionType.MoistureTemperatureBoundary:
                    return AmMoistureTemperatureBoundaryPropertyMap;
                case ConditionType.FireBoundary:
                    return AmFireBoundaryPropertyMap;
                case ConditionType.InternalTemperatureSource:
                    return AmInternalTemperatureSourcePropertyMap;
                // Any type not listed above, including ConditionType.None, ends up here.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Only the types listed here get flags derived from values. A component is switched on
        /// exactly when its value is nonzero; for example, DisplacementX of 0.002 gives
        /// ActivateDisplacementX = true, and 0 gives false. Moisture-temperature boundaries always
        /// get both heat and moisture switched on.
        /// </summary>
        private void CheckActivationCondition(AmCondition condition)
        {
            // This runs after every attribute has been applied, so the flags it derives replace
            // any flag an attribute set. The if/else chain stops at the first matching type. Load
            // forces are recomputed only for point subjects; line and surface loads keep their
            // Force_Component_* flags. The comparison with 0 is exact, so even 1e-12 switches an
            // axis on.
            if (condition is AmDisplacement)
            {
                (condition as AmDisplacement).ActivateDisplacementX = (condition as AmDisplacement).DisplacementX == 0 ? false : true;
                (condition as AmDisplacement).ActivateDisplacementY = (condition as AmDisplacement).DisplacementY == 0 ? false : true;
                (condition as AmDisplacement).ActivateDisplacementZ = (condition as AmDisplacement).DisplacementZ == 0 ? false : true;
            }
            else if (condition is AmRotation)
            {
                (condition as AmRotation).ActivateRotationX = (condition as AmRotation).RotationX == 0 ? false : true;
                (condition as AmRotation).ActivateRotationY = (condition as AmRotation).RotationY == 0 ? false : true;
                (condition as AmRotation).ActivateRotationZ = (condition as AmRotation).RotationZ == 0 ? false : true;
            }
            else if (condition is AmLoadForce && condition.SubjectType == ConditionSubject.Point)
            {
                (condition as AmLoadForce).ActivateForceX = (condition as AmLoadForce).ForceX == 0 ? false : true;
                (condition as AmLoadForce).ActivateForceY = (condition as AmLoadForce).ForceY == 0 ? false : true;
                (condition as AmLoadForce).ActivateForceZ = (condition as AmLoadForce).ForceZ == 0 ? false : true;
            }
            else if (condition is AmLoadMoment)
            {
                (condition as AmLoadMoment).ActivateMomentX = (condition as AmLoadMoment).MomentX == 0 ? false : true;
                (condition as AmLoadMoment).ActivateMomentY = (condition as AmLoadMoment).MomentY == 0 ? false : true;
                (condition as AmLoadMoment).ActivateMomentZ = (condition as AmLoadMoment).MomentZ == 0 ? false : true;
            }
            else if (condition is AmLumpedMass)
            {
                (condition as AmLumpedMass).ActivateLumpedMassX = (condition as AmLumpedMass).LumpedMassX == 0 ? false : true;
                (condition as AmLumpedMass).ActivateLumpedMassY = (condition as AmLumpedMass).LumpedMassY == 0 ? false : true;
                (condition as AmLumpedMass).ActivateLumpedMassZ = (condition as AmLumpedMass).LumpedMassZ == 0 ? false : true;
            }
            else if (condition is AmAcceleration)
            {
                (condition as AmAcceleration).ActivateAccelerationX = (condition as AmAcceleration).AccelerationX == 0 ? false : true;
                (condition as AmAcceleration).ActivateAccelerationY = (condition as AmAcceleration).AccelerationY == 0 ? false : true;
                (condition as AmAcceleration).ActivateAccelerationZ = (condition as AmAcceleration).AccelerationZ == 0 ? false : true;
            }
            else if (condition is AmVelocity)
            {
                (condition as AmVelocity).ActivateVelocityX = (condition as AmVelocity).VelocityX == 0 ? false : true;
                (condition as AmVelocity).ActivateVelocityY = (condition as AmVelocity).VelocityY == 0 ? false : true;
                (condition as AmVelocity).ActivateVelocityZ = (condition as AmVelocity).VelocityZ == 0 ? false : true;
            }
            else if (condition is AmInitialAcceleration)
            {
                (condition as AmInitialAcceleration).ActivateInitialAccelerationX = (condition as AmInitialAcceleration).InitialAccelerationX == 0 ? false : true;
                (condition as AmInitialAcceleration).ActivateInitialAccelerationY = (condition as AmInitialAcceleration).InitialAccelerationY == 0 ? false : true;
                (condition as AmInitialAcceleration).ActivateInitialAccelerationZ = (condition as AmInitialAcceleration).InitialAccelerationZ == 0 ? false : true;
            }
            else if (condition is AmInitialVelocity)
            {
                (condition as AmInitialVelocity).ActivateInitialVelocityX = (condition as AmInitialVelocity).InitialVelocityX == 0 ? false : true;
                (condition as AmInitialVelocity).ActivateInitialVelocityY = (condition as AmInitialVelocity).InitialVelocityY == 0 ? false : true;
                (condition as AmInitialVelocity).ActivateInitialVelocityZ = (condition as AmInitialVelocity).InitialVelocityZ == 0 ? false : true;
            }
            else if (condition is AmMoistureTemperatureBoundary)
            {
                (condition as AmMoistureTemperatureBoundary).ActivateHeat = true;
                (condition as AmMoistureTemperatureBoundary).ActivateMoisture = true;
            }
        }

        /// <summary>
        /// Direction text must be exactly one of "+X", "-X", "+Y", "-Y", "+Z" or "-Z". A minus
        /// direction negates the value; for example, "-Z" with 9.81 stores WeightZ = -9.81. Any
        /// other text leaves the condition unchanged.
        /// </summary>
        private void SetWeigthCondition(AmWeight condition, string value, string direction)
        {
            // The number and unit come from the same text, and the unit is stored without the
            // quantity check that CreateCondition applies to double values.
            double dValue = ConvertToDouble(value);
            string unit = ExtractUnit(value);

            // The direction must match exactly, including the sign and the capital letter, so "Z"
            // or "+z" sets nothing.
            if (direction == "+X")
            {
                // Only the chosen axis is switched on and set. The other axes keep whatever values
                // they already had.
                condition.ActivateWeightX = true;
                condition.WeightX = dValue;
                condition.WeightXUnit = unit;
            }
            else if (direction == "-X")
            {
                condition.ActivateWeightX = true;
                // The value is negated, so 9.81 with "-X" stores -9.81, and an exported -9.81
                // becomes 9.81.
                condition.WeightX = dValue * (-1);
                condition.WeightXUnit = unit;
            }
            else if (direction == "+Y")
            {
                condition.ActivateWeightY = true;
                condition.WeightY = dValue;
                condition.WeightYUnit = unit;
            }
            else if (direction == "-Y")
            {
                condition.ActivateWeightY = true;
                condition.WeightY = dValue * (-1);
                condition.WeightYUnit = unit;
            }
            else if (direction == "+Z")
            {
                condition.ActivateWeightZ = true;
                condition.WeightZ = dValue;
                condition.WeightZUnit = unit;
            }
            else if (direction == "-Z")
            {
                condition.ActivateWeightZ = true;
                condition.WeightZ = dValue * (-1);
                condition.WeightZUnit = unit;
            }
        }

        /// <summary>
        /// The value is a component number from "1" to "6", or "all" for all six. Selected
        /// components are only ever switched on here, never off. Unmatched text does nothing.
        /// </summary>
        private void SetMaxMonitor(AmMonitor monitor, string value)
        {
            // ToString on a string returns the same text. Matching is exact, so "ALL" or " 1" with
            // a leading space switches nothing on.
            switch (value.ToString())
            {
                case "1":
                    // Component1 is also the target of Dir-X in AmMonitorPropertyMap. A Dir-X of
                    // "0" enumerated after Item_At "1" clears it again.
                    monitor.Component1 = true;
                    break;
                case "2":
                    monitor.Component2 = true;
                    break;
                case "3":
                    monitor.Component3 = true;
                    break;
                case "4":
                    monitor.Component4 = true;
                    break;
                case "5":
                    monitor.Component5 = true;
                    break;
                case "6":
                    monitor.Component6 = true;
                    break;
                // "all" switches on all six components at once, and this again never clears any of
                // them.
                case "all":
                    monitor.Component1 = true;
                    monitor.Component2 = true;
                    monitor.Component3 = true;
                    monitor.Component4 = true;
                    monitor.Component5 = true;
                    monitor.Component6 = true;
                    break;
            }
        }
    }
}
