/*
 * Builds a shear-beam creep test model by writing straight into the shared DataCenter.Instance
 * collections, and holds the entry point for a dynamic variant of the same beam. The creep helpers
 * make a creep task with two time intervals, boundary and contact conditions, a Z displacement
 * monitor, and materials defined as script text that ScriptManager runs in one call. Conditions
 * and monitors pick load cases, points, curves, surfaces and solids by fixed index, so the
 * geometry and load cases must already exist when they run. Each geometry assignment made on the
 * model is also added to ScriptManager's script history.
 */
namespace AtenaStudio.Preprocessor.Tests
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using System.Threading;
	using System.Windows;
	using System.Windows.Forms;
	using System.Windows.Threading;
	using AtenaStudio.Common;
	using AtenaStudio.ObjectModel;
	using AtenaStudio.ObjectModel;
	using AtenaStudio.Preprocessor.Collections;
	using AtenaStudio.Preprocessor.Commands;
	using AtenaStudio.Preprocessor.Data;
	using AtenaStudio.Preprocessor.Data.AnalyticModel;
	using AtenaStudio.Preprocessor.Data.Collections;
	using AtenaStudio.Preprocessor.Data.GeometricModel;
	using AtenaStudio.Preprocessor.Data.Storage;
	using AtenaStudio.Preprocessor.Data.Scripting;
	using AtenaStudio.Preprocessor;
	using AtenaStudio.Preprocessor.Interfaces;
	using AtenaStudio.Preprocessor.Settings;
	using AtenaStudio.Preprocessor.UserInterface;
	using AtenaStudio.Preprocessor.UserInterface;
	using AtenaStudio.Preprocessor.ViewModel;

	public static partial class TestTA
	{
		#region ShearBeam_Creep
		/// <summary>
		/// Creates the creep task, registers it in AmTasks and wraps it in a view model, whose
		/// interval list is then used to set up the time stages.
		/// </summary>
		private static void ShearBeam_Creep_Tasks()
		{
			#region Task1
			// Creep analysis
			var task1 = new AmTaskCreep();
			DataCenter.Instance.AmTasks.Add(task1, true);
			var taskVM1 = new AmTaskViewModel(task1, false);
			taskVM1.Description = "Creep task";

			// The start time is in seconds: 24 * 60 * 60 * 28 = 2,419,200 s, which is 28 days.
			task1.StartTime = 24 * 60 * 60 * 28;

			// interval = self weight
			var interval2 = taskVM1.ActiveIntervals.Last();
			// No interval is added before this point, so Last() returns the interval the view
			// model already holds, and that interval becomes the self-weight stage. Last() throws
			// if the list is empty.
			interval2.Name = "Self weight";
			interval2.NumberOfSteps = 5;
			interval2.IntervalMultiplier = 1;
			interval2.SavingMode = SavingMode.SaveEachNthPlusLastOne;
			// Duration is in seconds: 24 * 60 * 60 = 86,400 s, one day.
			interval2.Duration = 24.0 * 60.0 * 60.0;
			// Load cases are taken by index, and the same indices are used in
			// ShearBeam_Creep_Conditions: 2 holds the supports, 1 the self weight, 10 the
			// master-slave contacts. The variable names do not follow the indices; LC4 is index
			// 10.
			var LC2 = DataCenter.Instance.AmLoadCases[2];
			interval2.AddLoadCaseExecute(LC2);

			var LC1 = DataCenter.Instance.AmLoadCases[1];
			interval2.AddLoadCaseExecute(LC1);

			var LC4 = DataCenter.Instance.AmLoadCases[10];
			interval2.AddLoadCaseExecute(LC4);

			// interval = ageing
			taskVM1.IntervalAddExecute(null);
			// IntervalAddExecute appends a new interval, so Last() now returns that new one and
			// not the self-weight stage.
			var interval1 = taskVM1.ActiveIntervals.Last();
			interval1.Name = "Free";
			interval1.NumberOfSteps = 20;
			interval1.IntervalMultiplier = 1;
			interval1.SavingMode = SavingMode.SaveEachNthPlusLastOne;
			// 10 * 365 * 24 * 60 * 60 = 315,360,000 s, ten 365-day years, split into 20 steps.
			interval1.Duration = 10 * 365.0 * 24.0 * 60.0 * 60.0;
			// This stage adds load cases 2 and 10 again but not load case 1.
			var LC3 = DataCenter.Instance.AmLoadCases[2];
			interval1.AddLoadCaseExecute(LC3);

			var LC5 = DataCenter.Instance.AmLoadCases[10];
			interval1.AddLoadCaseExecute(LC5);
			#endregion
		}

		/// <summary>
		/// Every block follows the same order: build a condition view model for a subject kind and
		/// load case, set its type, add the condition to AmConditions, bind the load case, name it,
		/// set its type-specific options, attach one geometry entity, then turn the same condition
		/// and entity into a BoundaryConditionToGeometryAssignCommand script and append it to the
		/// history.
		/// </summary>
		private static void ShearBeam_Creep_Conditions()
		{
			var points = DataCenter.Instance.GmPoints;
			var curves = DataCenter.Instance.GmCurves;
			var surfaces = DataCenter.Instance.GmSurfaces;
			var solids = DataCenter.Instance.GmSolids;

			// podpora linie
			var support1 = new AmConditionsViewModel(ConditionSubject.Curve, DataCenter.Instance.AmLoadCases[2]);
			// The condition type is set before the condition is added to the collection and before
			// the Constraint settings are used.
			support1.ConditionType = ConditionType.Constraint;
			DataCenter.Instance.AmConditions.Add(support1.Condition, true);
			support1.Condition.SetLoadCase(DataCenter.Instance.AmLoadCases[2], true, true);
			support1.Name = "Podpora linie";
			// Curve 19 is fixed in global Y and Z and left free in X.
			support1.Constraint.ActivateConstraintX = false;
			support1.Constraint.ActivateConstraintY = true;
			support1.Constraint.ActivateConstraintZ = true;
			support1.Constraint.SelectedCoordinateSystem = BcCoordinateSystem.Global;
			support1.Condition.AddGeometrySubject(curves[19], true);
			// The script is built from the same condition and entity array that was just assigned,
			// so the history records the assignment already made on the model.
			var parameters = new Tuple<AmCondition, IEnumerable<IProjectEntity>>(support1.Condition, new IProjectEntity[] { curves[19] });
			var script = BoundaryConditionToGeometryAssignCommand.Instance.ToScript(parameters);
			ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true, removeEmptyEntries: true);

			// podpora surfaces
			var support2 = new AmConditionsViewModel(ConditionSubject.Surface, DataCenter.Instance.AmLoadCases[2]);
			support2.ConditionType = ConditionType.Constraint;
			DataCenter.Instance.AmConditions.Add(support2.Condition, true);
			support2.Condition.SetLoadCase(DataCenter.Instance.AmLoadCases[2], true, true);
			support2.Name = "Podpora surface";
			// Surface 3 is fixed only in global X, the reverse of the curve support.
			support2.Constraint.ActivateConstraintX = true;
			support2.Constraint.ActivateConstraintY = false;
			support2.Constraint.ActivateConstraintZ = false;
			support2.Constraint.SelectedCoordinateSystem = BcCoordinateSystem.Global;
			support2.Condition.AddGeometrySubject(surfaces[3], true);
			parameters = new Tuple<AmCondition, IEnumerable<IProjectEntity>>(support2.Condition, new IProjectEntity[] { surfaces[3] });
			script = BoundaryConditionToGeometryAssignCommand.Instance.ToScript(parameters);
			ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true, removeEmptyEntries: true);

			// vlastni tize
			var dblBodyG = new AmConditionsViewModel(ConditionSubject.Solid, DataCenter.Instance.AmLoadCases[1]);
			// Self weight is bound to load case 1 and applied to solid 1.
			dblBodyG.ConditionType = ConditionType.Weight;
			DataCenter.Instance.AmConditions.Add(dblBodyG.Condition, true);
			dblBodyG.Condition.SetLoadCase(DataCenter.Instance.AmLoadCases[1], true, true);
			dblBodyG.Name = "Vlastni vaha";
			dblBodyG.Weight.ActivateWeightZ = true;
			// Only the Z component is active, and its negative sign sets the direction along
			// global Z.
			dblBodyG.Weight.WeightZ = -23.0E3;
			dblBodyG.Condition.AddGeometrySubject(solids[1], true);
			parameters = new Tuple<AmCondition, IEnumerable<IProjectEntity>>(dblBodyG.Condition, new IProjectEntity[] { solids[1] });
			script = BoundaryConditionToGeometryAssignCommand.Instance.ToScript(parameters);
			ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true, removeEmptyEntries: true);

			// Master-Slave interface #1 behind
			var support3 = new AmConditionsViewModel(ConditionSubject.Surface, DataCenter.Instance.AmLoadCases[10]);
			// Contacts are paired by ContactName: "Top" joins master surface 1 with slave surface
			// 9, and "Bottom" further down joins master surface 2 with slave surface 14. All four
			// use load case 10.
			support3.ConditionType = ConditionType.FixedContact;
			DataCenter.Instance.AmConditions.Add(support3.Condition, true);
			support3.Condition.SetLoadCase(DataCenter.Instance.AmLoadCases[10], true, true);
			support3.Name = "Master Top";
			support3.FixedContact.ContactName = "Top";
			support3.FixedContact.TypeOfCondition = BcMasterSlave.Master;
			support3.Condition.AddGeometrySubject(surfaces[1], true);
			parameters = new Tuple<AmCondition, IEnumerable<IProjectEntity>>(support3.Condition, new IProjectEntity[] { surfaces[1] });
			script = BoundaryConditionToGeometryAssignCommand.Instance.ToScript(parameters);
			ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true, removeEmptyEntries: true);

			// interface #1 slave Side infront -> flexible block
			var support4 = new AmConditionsViewModel(ConditionSubject.Surface, DataCenter.Instance.AmLoadCases[10]);
			support4.ConditionType = ConditionType.FixedContact;
			DataCenter.Instance.AmConditions.Add(support4.Condition, true);
			support4.Condition.SetLoadCase(DataCenter.Instance.AmLoadCases[10], true, true);
			support4.Name = "Slave Top";
			support4.FixedContact.ContactName = "Top";
			// Same ContactName as the master above, with the Slave role.
			support4.FixedContact.TypeOfCondition = BcMasterSlave.Slave;
			support4.Condition.AddGeometrySubject(surfaces[9], true);
			parameters = new Tuple<AmCondition, IEnumerable<IProjectEntity>>(support4.Condition, new IProjectEntity[] { surfaces[9] });
			script = BoundaryConditionToGeometryAssignCommand.Instance.ToScript(parameters);
			ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true, removeEmptyEntries: true);

			// interface #2 master Side infront
			var support5 = new AmConditionsViewModel(ConditionSubject.Surface, DataCenter.Instance.AmLoadCases[10]);
			support5.ConditionType = ConditionType.FixedContact;
			DataCenter.Instance.AmConditions.Add(support5.Condition, true);
			support5.Condition.SetLoadCase(DataCenter.Instance.AmLoadCases[10], true, true);
			support5.Name = "Master Bottom";
			support5.FixedContact.ContactName = "Bottom";
			// A new ContactName starts the second master-slave pair.
			support5.FixedContact.TypeOfCondition = BcMasterSlave.Master;
			support5.Condition.AddGeometrySubject(surfaces[2], true);
			parameters = new Tuple<AmCondition, IEnumerable<IProjectEntity>>(support5.Condition, new IProjectEntity[] { surfaces[2] });
			script = BoundaryConditionToGeometryAssignCommand.Instance.ToScript(parameters);
			ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true, removeEmptyEntries: true);

			// interface #2 slave Side infront -> flexible block
			var support6 = new AmConditionsViewModel(ConditionSubject.Surface, DataCenter.Instance.AmLoadCases[10]);
			support6.ConditionType = ConditionType.FixedContact;
			DataCenter.Instance.AmConditions.Add(support6.Condition, true);
			support6.Condition.SetLoadCase(DataCenter.Instance.AmLoadCases[10], true, true);
			support6.Name = "Slave Bottom";
			support6.FixedContact.ContactName = "Bottom";
			support6.FixedContact.TypeOfCondition = BcMasterSlave.Slave;
			support6.Condition.AddGeometrySubject(surfaces[14], true);
			parameters = new Tuple<AmCondition, IEnumerable<IProjectEntity>>(support6.Condition, new IProjectEntity[] { surfaces[14] });
			script = BoundaryConditionToGeometryAssignCommand.Instance.ToScript(parameters);
			ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true, removeEmptyEntries: true);
		}

		private static void ShearBeam_Creep_Monitors()
		{
			var points = DataCenter.Instance.GmPoints;

			// displ Z on the point #34
			var monitor7 = new AmMonitorViewModel(MonitorSubject.Point);
			// The monitor model is created through MonitorCreateCommand before it is configured,
			// and the settings are then made through the view model.
			MonitorCreateCommand.Instance.Execute(monitor7.Model);
			monitor7.Name = "Displ Z";
			monitor7.Component1 = false;
			monitor7.Component2 = false;
			// Only the third component is on, so just the Z displacement is reported, taken at the
			// solid-element node nearest to point 34.
			monitor7.Component3 = true;
			monitor7.OutputDataType = OutputDataType.Displacements;
			monitor7.NearestElement = NearestElement.Node;
			monitor7.NearestElementType = NearestElementType.Solid;
			monitor7.Monitor.AddGeometrySubject(points[34], true);
			// As with conditions, the point assignment is also written to the script history
			// through MonitorToGeometryAssignCommand.
			var parameters = new Tuple<AmMonitor, IEnumerable<IProjectEntity>>(monitor7.Monitor, new IProjectEntity[] { points[34] });
			var script = MonitorToGeometryAssignCommand.Instance.ToScript(parameters);
			ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true, removeEmptyEntries: true);
		}

		/// <summary>
		/// Builds one script, line by line, and runs it in a single ExecuteScript call, so line
		/// order is run order. For each material the generator is run before the materialEdit
		/// lines, so the edits set values after generation.
		/// </summary>
		private static void ShearBeam_Creep_Materials()
		{
			var source = new StringBuilder();
			// Concrete
			source.AppendLine("material(name = \"Concrete1\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
			source.AppendLine("materialGeneratorEdit(material = \"Concrete1\", parameter = \"StrengthClass\", value = \"20/25\")");
			source.AppendLine("materialGeneratorEdit(material = \"Concrete1\", parameter = \"GenerateFor\", value = \"Mean\")");
			source.AppendLine("materialGeneratorRun(material = \"Concrete1\")");
            // Manual edits overwrite generated concrete values: 31,720 MPa modulus, 1.64 MPa
            // tension, -28.48 MPa compression (negative sign), and 0.8 for Fc reduction.
            source.AppendLine("materialEdit(name = \"Concrete1\", parameter = \"Young's modulus\", value = \"31720\", unit = \"MPa\")");
			source.AppendLine("materialEdit(name = \"Concrete1\", parameter = \"Tension strength Ft\", value = \"1.64\", unit = \"MPa\")");
			source.AppendLine("materialEdit(name = \"Concrete1\", parameter = \"Compression strength Fc\", value = \"-28.48\", unit = \"MPa\")");
			source.AppendLine("materialEdit(name = \"Concrete1\", parameter = \"Fc reduction\", value = \"0.8\")");
			// CreepCon
			source.AppendLine("material(name = \"Creep1\", prototype = \"CreepConcrete_MC2010_EN1992\", generator = \"general\")");
			source.AppendLine("materialGeneratorRun(material = \"Creep1\")");
			// Creep1 refers to Concrete1 by name, so Concrete1 must be defined earlier in the same
			// script.
			source.AppendLine("materialEdit(name = \"Creep1\", parameter = \"Use_Base_Material\", value = \"Concrete1\")");
			// Elastic CCBeamContSuppLayer
			source.AppendLine("material(name = \"Elastic1\", prototype = \"Elastic\", generator = \"Main\")");
			source.AppendLine("materialGeneratorRun(material = \"Elastic1\")");
			source.AppendLine("materialEdit(name = \"Elastic1\", parameter = \"Young's modulus\", value = \"200\", unit = \"GPa\")");
			// Kovova vyztuz
			source.AppendLine("material(name = \"Reinforcement1\", prototype = \"CCReinforcement\", generator = \"EuroCode 2\")");
			source.AppendLine("materialGeneratorRun(material = \"Reinforcement1\")");
			source.AppendLine("materialEdit(name = \"Reinforcement1\", parameter = \"Young's modulus\", value = \"208\", unit = \"GPa\")");
			// Function records are addressed by name, row and column: rows 2 and 3 in column 2 get
			// 560 MPa.
			source.AppendLine("functionRecordEdit(name = \"4_Reinf_function\", row = 2, col = 2, value = \"560\", unit = \"MPa\")");
			source.AppendLine("functionRecordEdit(name = \"4_Reinf_function\", row = 3, col = 2, value = \"560\", unit = \"MPa\")");
			// 0.002692 equals 560 MPa divided by the 208 GPa modulus set above (560 / 208,000 ≈
			// 0.0026923).
			source.AppendLine("functionRecordEdit(name = \"4_Reinf_function\", row = 2, col = 1, value = \"0.002692\")");
			object result;
			// The script's result is not used after the call.
			ScriptManager.Instance.ExecuteScript(source.ToString(), out result, false);

		}

		#endregion

		#region ShearBeam_Dynamic

		/// <summary>
		/// Rebuilds the project for a dynamic run. initClear goes first, and the analysis type is
		/// set to Dynamic before geometry and materials are made. Load cases are created before the
		/// tasks and conditions that look them up by index.
		/// </summary>
		private static void ShearBeam_Dynamic()
		{
			// clear
			initClear();
			// dynamic analysis settings
			ProjectSettings.Instance.AnalysisType = AnalysisType.Dynamic;
			// geometry
			ShearBeam_Geometry();
			// material
			ShearBeam_Dynamic_Materials();
			// bendinga shear materails
			BETypeViewModel BeShear;
			BETypeViewModel BeBending;
			// The shared ShearBeam_BETypes helper returns the shear and bending element types
			// through out parameters, and these are then passed to the dynamic element-type setup.
			ShearBeam_BETypes(out BeShear, out BeBending);
			// bemtypes 
			ShearBeam_Dynamic_BETypes(BeShear, BeBending);
			// rebars
			ShearBeam_Dynamic_REType(ShearBeam_REType());
			// dynamic point mass
			PointsCreateCommand.Instance.Execute(new GmPoint(1.265, 0.095, 0.0));
			// solution parameters
			ShearBeam_SolutionParameters();
			// load cases
			ShearBeam_LoadCases();
			// task static, buckling and dynamic
			ShearBeam_Dynamic_Tasks();
			// conditions, constraints and forces
			ShearBeam_Dynamic_Conditions();
			// monitors
			ShearBeam_Dynamic_Monitors();

			// update window
			if (PreWindowManager.Instance.CollectionVM != null)
				PreWindowManager.Instance.CollectionVM.UpdateAllSwitches();

			// final fitall view
			ViewFitAllCommand.Instance.Execute(false);
		}

		#endregion

	}
}
