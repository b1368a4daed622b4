/*
 * Builds a dynamic shear-beam scenario inside the shared DataCenter.Instance project, looking up
 * materials, load cases, geometry and element types only by fixed index, so those entries must
 * already exist. The first two methods put materials onto the beam, plate and reinforcement types,
 * setting both the passed view models and the stored type entries. The tasks method creates one
 * dynamic task with two intervals, and the conditions method creates the supports, weight,
 * prescribed displacement and contacts. Both use load cases 1, 2, 4 and 10, so those indices have
 * to agree. Each condition and the single monitor is also written into ScriptManager's script
 * history as a generated script.
 */
using System;
using System.Linq;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Collections;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.ViewModel;

namespace AtenaStudio.Preprocessor.Tests
{
    public static partial class TestTA
    {
        //Nadefinuje beamy
        private static void ShearBeam_Dynamic_BETypes(BETypeViewModel beamVM, BETypeViewModel platesVM)
        {
            // The view models and the stored BETypes entries are set separately; beamVM and
            // BETypes[0] both get Materials[1], and platesVM and BETypes[1] both get Materials[2].
            beamVM.SelectedMaterial = DataCenter.Instance.Materials[1];
            platesVM.SelectedMaterial = DataCenter.Instance.Materials[2];

            DataCenter.Instance.ElementTypes.BETypes[0].SetMaterial(DataCenter.Instance.Materials[1]);
            DataCenter.Instance.ElementTypes.BETypes[1].SetMaterial(DataCenter.Instance.Materials[2]);
        }

        //Nadefine reinforcement
        private static void ShearBeam_Dynamic_REType(RETypeViewModel viewModel)
        {
            // The `as` cast leaves Material null if Materials[3] is not a ReinforcementMaterial,
            // while the next line still passes the uncast entry to RETypes[0].
            viewModel.Material = DataCenter.Instance.Materials[3] as ReinforcementMaterial;
            DataCenter.Instance.ElementTypes.RETypes[0].SetMaterial(DataCenter.Instance.Materials[3]);
        }

        /// <summary>
        /// Creates one dynamic task with two intervals: the first applies load cases 2, 1, 4 and
        /// 10, and the second keeps only 2 and 10, dropping gravity and the prescribed
        /// displacement.
        /// </summary>
        private static void ShearBeam_Dynamic_Tasks()
        {
            // task 1
            var am0 = new AmTaskDynamic();
            // The task is registered in AmTasks before its view model is built, so it is already
            // in the project while intervals and load cases are configured.
            DataCenter.Instance.AmTasks.Add(am0);

            // Both damping coefficients are set through the initializer to the same value,
            // 0.00005.
            var am0VM = new AmTaskViewModel(am0, false) { Description = "Dynamic task", DampingMassCoeff = 0.00005, DampingStiffnessCoeff = 0.00005 };

            // Last() throws on an empty sequence, so this relies on the new view model already
            // exposing at least one active interval.
            var interval0 = am0VM.ActiveIntervals.Last();
            interval0.Name = "Prescribed displacement";
            interval0.NumberOfSteps = 5;
            interval0.IntervalMultiplier = 1.0;
            interval0.SavingMode = SavingMode.SaveAll;
            // Here Duration 3.0 divided by IntegrationTime 0.6 gives 5, the same as NumberOfSteps.
            interval0.Duration = 3.0;
            interval0.IntegrationTime = 0.6;

            // The indices match the conditions method: 2 holds the supports, 1 the weight, 4 the
            // prescribed displacement and 10 the contacts.
            var loadCase = DataCenter.Instance.AmLoadCases[2];
            interval0.AddLoadCaseExecute(loadCase);
            loadCase = DataCenter.Instance.AmLoadCases[1];
            interval0.AddLoadCaseExecute(loadCase);
            loadCase = DataCenter.Instance.AmLoadCases[4];
            interval0.AddLoadCaseExecute(loadCase);
            loadCase = DataCenter.Instance.AmLoadCases[10];
            interval0.AddLoadCaseExecute(loadCase);

            // A second interval is added, and the next line takes it as the last active interval.
            am0VM.IntervalAddExecute(null);

            var interval1 = am0VM.ActiveIntervals.Last();
            interval1.Name = "Free";
            interval1.NumberOfSteps = 20;
            interval1.IntervalMultiplier = 1.0;
            interval1.SavingMode = SavingMode.SaveAll;
            // This interval is much shorter, 0.08, with a far smaller IntegrationTime of 0.0001
            // and 20 steps.
            interval1.Duration = 0.08;
            interval1.IntegrationTime = 0.0001;

            // Only the support case (2) and the contact case (10) stay active in this interval.
            loadCase = DataCenter.Instance.AmLoadCases[2];
            interval1.AddLoadCaseExecute(loadCase);
            loadCase = DataCenter.Instance.AmLoadCases[10];
            interval1.AddLoadCaseExecute(loadCase);
        }

        /// <summary>
        /// Each block follows one pattern: create the view model for a subject kind and load case,
        /// set the condition type, add the condition to AmConditions, and bind it to the load case.
        /// It then names it, sets type-specific values and attaches one geometry entity. Last, it
        /// records the same condition and entity as a script through
        /// BoundaryConditionToGeometryAssignCommand.
        /// </summary>
        private static void ShearBeam_Dynamic_Conditions()
        {
            var nodes = DataCenter.Instance.GmPoints;
            var curves = DataCenter.Instance.GmCurves;
            var surfaces = DataCenter.Instance.GmSurfaces;
            var solids = DataCenter.Instance.GmSolids;

            // support line (19)
            var amVM0 = new AmConditionsViewModel(ConditionSubject.Curve, DataCenter.Instance.AmLoadCases[2]);
            amVM0.ConditionType = ConditionType.Constraint;
            DataCenter.Instance.AmConditions.Add(amVM0.Condition);
            // The condition is bound with SetLoadCase to the same load case its view model was
            // built with.
            amVM0.Condition.SetLoadCase(DataCenter.Instance.AmLoadCases[2], true, true);
            amVM0.Name = "Podpora linie";
            // Curve 19 is held in global Y and Z only, leaving X free.
            amVM0.Constraint.ActivateConstraintX = false;
            amVM0.Constraint.ActivateConstraintY = true;
            amVM0.Constraint.ActivateConstraintZ = true;
            amVM0.Constraint.SelectedCoordinateSystem = BcCoordinateSystem.Global;
            amVM0.Condition.AddGeometrySubject(curves[19], true);
            // The script tuple repeats the entity passed to AddGeometrySubject, so the recorded
            // script and the live model refer to the same curve.
            var params0 = new Tuple<AmCondition, System.Collections.Generic.IEnumerable<Interfaces.IProjectEntity>>(amVM0.Condition, new[] { curves[19] });
            var script0 = BoundaryConditionToGeometryAssignCommand.Instance.ToScript(params0);
            ScriptManager.Instance.ScriptHistory.AddScript(script0, true, true);

            // support surface (3)
            var amVM1 = new AmConditionsViewModel(ConditionSubject.Surface, DataCenter.Instance.AmLoadCases[2]);
            amVM1.ConditionType = ConditionType.Constraint;
            DataCenter.Instance.AmConditions.Add(amVM1.Condition);
            amVM1.Condition.SetLoadCase(DataCenter.Instance.AmLoadCases[2], true, true);
            amVM1.Name = "Podpora surface";
            // Surface 3 is held only in global X, so it complements the Y and Z constraint on
            // curve 19.
            amVM1.Constraint.ActivateConstraintX = true;
            amVM1.Constraint.ActivateConstraintY = false;
            amVM1.Constraint.ActivateConstraintZ = false;
            amVM1.Constraint.SelectedCoordinateSystem = BcCoordinateSystem.Global;
            amVM1.Condition.AddGeometrySubject(surfaces[3], true);
            var params1 = new Tuple<AmCondition, System.Collections.Generic.IEnumerable<Interfaces.IProjectEntity>>(amVM1.Condition, new[] { surfaces[3] });
            var script1 = BoundaryConditionToGeometryAssignCommand.Instance.ToScript(params1);
            ScriptManager.Instance.ScriptHistory.AddScript(script1, true, true);

            // gravity load (1)
            var amVM2 = new AmConditionsViewModel(ConditionSubject.Solid, DataCenter.Instance.AmLoadCases[1]);
            // The weight goes on solid 1 in load case 1, which only the first interval applies.
            amVM2.ConditionType = ConditionType.Weight;
            DataCenter.Instance.AmConditions.Add(amVM2.Condition);
            amVM2.Condition.SetLoadCase(DataCenter.Instance.AmLoadCases[1], true, true);
            amVM2.Name = "Vlastni vaha";
            amVM2.Weight.ActivateWeightZ = true;
            // Only the Z weight component is activated, and its value is negative.
            amVM2.Weight.WeightZ = -23000;
            amVM2.Condition.AddGeometrySubject(solids[1], true);
            var params2 = new Tuple<AmCondition, System.Collections.Generic.IEnumerable<Interfaces.IProjectEntity>>(amVM2.Condition, new[] { solids[1] });
            var script2 = BoundaryConditionToGeometryAssignCommand.Instance.ToScript(params2);
            ScriptManager.Instance.ScriptHistory.AddScript(script2, true, true);

            // prescribed displacement (6)
            var amVM3 = new AmConditionsViewModel(ConditionSubject.Curve, DataCenter.Instance.AmLoadCases[4]);
            amVM3.ConditionType = ConditionType.Displacement;
            DataCenter.Instance.AmConditions.Add(amVM3.Condition);
            amVM3.Condition.SetLoadCase(DataCenter.Instance.AmLoadCases[4], true, true);
            amVM3.Name = "Linie posun";
            amVM3.Displacement.ActivateDisplacementZ = true;
            // A Z displacement of -1e-4 is prescribed on curve 6 in load case 4, which is active
            // only during the first interval.
            amVM3.Displacement.DisplacementZ = -1e-4;
            amVM3.Displacement.SelectedCoordinateSystem = BcCoordinateSystem.Global;
            amVM3.Condition.AddGeometrySubject(curves[6], true);
            var params3 = new Tuple<AmCondition, System.Collections.Generic.IEnumerable<Interfaces.IProjectEntity>>(amVM3.Condition, new[] { curves[6] });
            var script3 = BoundaryConditionToGeometryAssignCommand.Instance.ToScript(params3);
            ScriptManager.Instance.ScriptHistory.AddScript(script3, true, true);

            // contact: top (1,9)
            // contact: master
            var amVM4 = new AmConditionsViewModel(ConditionSubject.Surface, DataCenter.Instance.AmLoadCases[10]);
            // The four contact conditions form two pairs through ContactName. "Top" joins master
            // surface 1 with slave surface 9, and "Bottom" joins master surface 2 with slave
            // surface 14. All four use load case 10, which both intervals keep.
            amVM4.ConditionType = ConditionType.FixedContact;
            DataCenter.Instance.AmConditions.Add(amVM4.Condition);
            amVM4.Condition.SetLoadCase(DataCenter.Instance.AmLoadCases[10], true, true);
            amVM4.Name = "Master Top";
            amVM4.FixedContact.ContactName = "Top";
            amVM4.FixedContact.TypeOfCondition = BcMasterSlave.Master;
            amVM4.Condition.AddGeometrySubject(surfaces[1], true);
            var params4 = new Tuple<AmCondition, System.Collections.Generic.IEnumerable<Interfaces.IProjectEntity>>(amVM4.Condition, new[] { surfaces[1] });
            var script4 = BoundaryConditionToGeometryAssignCommand.Instance.ToScript(params4);
            ScriptManager.Instance.ScriptHistory.AddScript(script4, true, true);

            // contact: slave
            var amVM5 = new AmConditionsViewModel(ConditionSubject.Surface, DataCenter.Instance.AmLoadCases[10]);
            amVM5.ConditionType = ConditionType.FixedContact;
            DataCenter.Instance.AmConditions.Add(amVM5.Condition);
            amVM5.Condition.SetLoadCase(DataCenter.Instance.AmLoadCases[10], true, true);
            amVM5.Name = "Slave Top";
            amVM5.FixedContact.ContactName = "Top";
            // This slave shares the name "Top" with the master on surface 1, and the two differ
            // only in TypeOfCondition and geometry.
            amVM5.FixedContact.TypeOfCondition = BcMasterSlave.Slave;
            amVM5.Condition.AddGeometrySubject(surfaces[9], true);
            var params5 = new Tuple<AmCondition, System.Collections.Generic.IEnumerable<Interfaces.IProjectEntity>>(amVM5.Condition, new[] { surfaces[9] });
            var script5 = BoundaryConditionToGeometryAssignCommand.Instance.ToScript(params5);
            ScriptManager.Instance.ScriptHistory.AddScript(script5, true, true);

            // contact: bottom (2,14)
            // contact: master
            var amVM6 = new AmConditionsViewModel(ConditionSubject.Surface, DataCenter.Instance.AmLoadCases[10]);
            amVM6.ConditionType = ConditionType.FixedContact;
            DataCenter.Instance.AmConditions.Add(amVM6.Condition);
            amVM6.Condition.SetLoadCase(DataCenter.Instance.AmLoadCases[10], true, true);
            amVM6.Name = "Master Bottom";
            amVM6.FixedContact.ContactName = "Bottom";
            amVM6.FixedContact.TypeOfCondition = BcMasterSlave.Master;
            amVM6.Condition.AddGeometrySubject(surfaces[2], true);
            var params6 = new Tuple<AmCondition, System.Collections.Generic.IEnumerable<Interfaces.IProjectEntity>>(amVM6.Condition, new[] { surfaces[2] });
            var script6 = BoundaryConditionToGeometryAssignCommand.Instance.ToScript(params6);
            ScriptManager.Instance.ScriptHistory.AddScript(script6, true, true);

            // contact: slave
            var amVM7 = new AmConditionsViewModel(ConditionSubject.Surface, DataCenter.Instance.AmLoadCases[10]);
            amVM7.ConditionType = ConditionType.FixedContact;
            DataCenter.Instance.AmConditions.Add(amVM7.Condition);
            amVM7.Condition.SetLoadCase(DataCenter.Instance.AmLoadCases[10], true, true);
            amVM7.Name = "Slave Bottom";
            // This slave shares the name "Bottom" with the master on surface 2.
            amVM7.FixedContact.ContactName = "Bottom";
            amVM7.FixedContact.TypeOfCondition = BcMasterSlave.Slave;
            amVM7.Condition.AddGeometrySubject(surfaces[14], true);
            var params7 = new Tuple<AmCondition, System.Collections.Generic.IEnumerable<Interfaces.IProjectEntity>>(amVM7.Condition, new[] { surfaces[14] });
            var script7 = BoundaryConditionToGeometryAssignCommand.Instance.ToScript(params7);
            ScriptManager.Instance.ScriptHistory.AddScript(script7, true, true);
        }

        /// <summary>
        /// Creates a single monitor on point 34 and records its geometry assignment as a script, in
        /// the same way conditions are recorded.
        /// </summary>
        private static void ShearBeam_Dynamic_Monitors()
        {
            var nodes = DataCenter.Instance.GmPoints;

            var amVM0 = new AmMonitorViewModel(MonitorSubject.All);
            // The monitor model is passed to MonitorCreateCommand before its name, components and
            // output settings are assigned through the view model.
            MonitorCreateCommand.Instance.Execute(amVM0.Model);
            amVM0.Name = "Displ Z";
            // Only the third component is enabled, matching the "Displ Z" name with Displacements
            // output.
            amVM0.Component1 = false;
            amVM0.Component2 = false;
            amVM0.Component3 = true;
            amVM0.OutputDataType = OutputDataType.Displacements;
            // The value is taken from the nearest IP of a solid element, per the NearestElement
            // and NearestElementType settings.
            amVM0.NearestElement = NearestElement.IP;
            amVM0.NearestElementType = NearestElementType.Solid;
            amVM0.Monitor.AddGeometrySubject(nodes[34], true);
            // The tuple carries the same monitor and point 34 as the line above, so
            // MonitorToGeometryAssignCommand scripts exactly that assignment.
            var params0 = new Tuple<AmMonitor, System.Collections.Generic.IEnumerable<Interfaces.IProjectEntity>>(amVM0.Monitor, new[] { nodes[34] });
            var script0 = MonitorToGeometryAssignCommand.Instance.ToScript(params0);
            ScriptManager.Instance.ScriptHistory.AddScript(script0, true, true);
        }
    }
}
