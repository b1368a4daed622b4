/*
 * Builds a static shear-beam test model in the preprocessor and holds a script-based material
 * setup for a dynamic variant. ShearBeam_Static resets the project and then calls the setup
 * helpers in a fixed order. All of them work on the shared DataCenter.Instance collections through
 * hard-coded indices. So materials must exist before element types take them, and load cases
 * before the task and conditions use them. Each boundary condition is added to the model directly
 * and also recorded as a script in ScriptManager's history.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AtenaStudio.Preprocessor;
using AtenaStudio.Common;
using AtenaStudio.ObjectModel;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Collections;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Tests
{
   public static partial class TestTA
   {
      #region Dynamic Beam

      /// <summary>
      /// Defines three materials by building a script line by line and running it in one call,
      /// rather than through the view models. The "Concrete1", "Elastic1" and "Reinforcement1"
      /// names are the keys that later lines of the script refer to.
      /// </summary>
      private static void ShearBeam_Dynamic_Materials()
      {
         var script = new StringBuilder();

         // For each material, the generator parameters are set first, then the generator runs,
         // then materialEdit changes single parameters. The edits come after the run so they act
         // on the parameter set the run produced.
         script.AppendLine(@"material(name = ""Concrete1"", prototype = ""CC3DNonLinCementitious2"", generator = ""EuroCode 2"")");
         script.AppendLine(@"materialGeneratorEdit(material = ""Concrete1"", parameter = ""StrengthClass"", value = ""20/25"")");
         script.AppendLine(@"materialGeneratorEdit(material = ""Concrete1"", parameter = ""GenerateFor"", value = ""Mean"")");
         script.AppendLine(@"materialGeneratorRun(material = ""Concrete1"")");
         script.AppendLine(@"materialEdit(name = ""Concrete1"", parameter = ""Young's modulus"", value = ""31720"", unit = ""MPa"")");
         script.AppendLine(@"materialEdit(name = ""Concrete1"", parameter = ""Tension strength Ft"", value = ""1.64"", unit = ""MPa"")");
         script.AppendLine(@"materialEdit(name = ""Concrete1"", parameter = ""Compression strength Fc"", value = ""-28.48"", unit = ""MPa"")");
         script.AppendLine(@"materialEdit(name = ""Concrete1"", parameter = ""Fc reduction"", value = ""0.8"")");

         script.AppendLine(@"material(name = ""Elastic1"", prototype = ""Elastic"", generator = ""Main"")");
         script.AppendLine(@"materialGeneratorRun(material = ""Elastic1"")");
         script.AppendLine(@"materialEdit(name = ""Elastic1"", parameter = ""Young's modulus"", value = ""200"", unit = ""GPa"")");

         script.AppendLine(@"material(name = ""Reinforcement1"", prototype = ""CCReinforcement"", generator = ""EuroCode 2"")");
         script.AppendLine(@"materialGeneratorRun(material = ""Reinforcement1"")");
         script.AppendLine(@"materialEdit(name = ""Reinforcement1"", parameter = ""Young's modulus"", value = ""208"", unit = ""GPa"")");
         // Edits cells of a function table by row and column. The script does not declare
         // "3_Reinf_function", so these lines depend on it existing when they execute.
         script.AppendLine(@"functionRecordEdit(name = ""3_Reinf_function"", row = 2, col = 2, value = ""560"", unit = ""MPa"")");
         script.AppendLine(@"functionRecordEdit(name = ""3_Reinf_function"", row = 3, col = 2, value = ""560"", unit = ""MPa"")");
         script.AppendLine(@"functionRecordEdit(name = ""3_Reinf_function"", row = 2, col = 1, value = ""0.002692"")");

         object o;
         // The whole script text is executed at once. The output object is not read afterwards.
         ScriptManager.Instance.ExecuteScript(script.ToString(), out o, false);
      }

      #endregion

      #region Static Shear Beam

      /// <summary>
      /// Builds the complete static model. The order is the dependency order: geometry, then
      /// materials, then element types that take those materials, then load cases, then the task
      /// and conditions that refer to those load cases, then monitors.
      /// </summary>
      private static void ShearBeam_Static()
      {
         // Clears the project first, so the hard-coded collection indices used by the later
         // helpers start from a known state.
         initClear();
         ProjectSettings.Instance.AnalysisType = AnalysisType.Static;
         ShearBeam_Geometry();
         ShearBeam_Static_Materials();
         ShearBeam_Static_addZJ();
         // The view models created here are passed on to the static-specific helper, which sets
         // their materials.
         ShearBeam_BETypes(out var beamVM, out var platesVM);
         ShearBeam_Static_BETypes(beamVM, platesVM);
         ShearBeam_Static_REType(ShearBeam_REType());
         // Adds a single point at x = 1.265, y = 0.095, z = 0 through the command rather than
         // adding it to the collection directly.
         PointsCreateCommand.Instance.Execute(new GmPoint(1.265, 0.095, 0));
         ShearBeam_SolutionParameters();
         ShearBeam_LoadCases();
         ShearBeam_Static_Tasks();
         ShearBeam_Static_Conditions();
         ShearBeam_Static_Monitors();
         // CollectionVM can be null, so the switch refresh runs only when it exists. The fit-all
         // view command runs in either case.
         if (PreWindowManager.Instance.CollectionVM != null)
         {
            PreWindowManager.Instance.CollectionVM.UpdateAllSwitches();
         }
         ViewFitAllCommand.Instance.Execute(false);
      }

      /// <summary>
      /// Sets the same material in two places: on the view model, and on the element type in the
      /// data model through SetMaterial. Materials[1] goes to the first element type and
      /// Materials[2] to the second, so the material collection must already hold at least three
      /// entries.
      /// </summary>
      private static void ShearBeam_Static_BETypes(BETypeViewModel beamVM, BETypeViewModel platesVM)
      {
         beamVM.SelectedMaterial = DataCenter.Instance.Materials[1];
         platesVM.SelectedMaterial = DataCenter.Instance.Materials[2];
         DataCenter.Instance.ElementTypes.BETypes[0].SetMaterial(
             DataCenter.Instance.Materials[1], null);
         DataCenter.Instance.ElementTypes.BETypes[1].SetMaterial(
             DataCenter.Instance.Materials[2], null);
      }

      private static void ShearBeam_Static_REType(RETypeViewModel viewModel)
      {
         // The 'as' cast gives null if Materials[3] is not a ReinforcementMaterial. In that case
         // the view model gets null, while the next line still passes Materials[3] to RETypes[0].
         viewModel.Material = DataCenter.Instance.Materials[3] as ReinforcementMaterial;
         DataCenter.Instance.ElementTypes.RETypes[0].SetMaterial(
             DataCenter.Instance.Materials[3], null);
      }

      /// <summary>
      /// Creates a static task and adds it to the model. It then edits the last active interval
      /// that the new task view model exposes; Last() throws if that list is empty.
      /// </summary>
      private static void ShearBeam_Static_Tasks()
      {
         var task = new AmTaskStatic();
         DataCenter.Instance.AmTasks.Add(task);
         var loadInterval = new AmTaskViewModel(task, false) { Description = "Static task" }.ActiveIntervals.Last();
         loadInterval.Name = "Load";
         // The interval is given 40 steps and a multiplier of 40, and no results are saved during
         // it.
         loadInterval.NumberOfSteps = 40;
         loadInterval.IntervalMultiplier = 40;
         loadInterval.SavingMode = SavingMode.WithoutSaving;
         // Load cases 2, 4 and 10 are the same ones the conditions below are assigned to, so every
         // condition created there is part of this interval.
         var loadCase = DataCenter.Instance.AmLoadCases[2];
         loadInterval.AddLoadCaseExecute(loadCase);
         loadCase = DataCenter.Instance.AmLoadCases[4];
         loadInterval.AddLoadCaseExecute(loadCase);
         loadCase = DataCenter.Instance.AmLoadCases[10];
         loadInterval.AddLoadCaseExecute(loadCase);
      }

      /// <summary>
      /// Each condition follows the same sequence. A view model is created for a geometry kind and
      /// load case, and its condition is added to AmConditions and bound to that load case. The
      /// condition is then configured, attached to one geometry entity, and turned into a script
      /// that is appended to the script history.
      /// </summary>
      private static void ShearBeam_Static_Conditions()
      {
         var points = DataCenter.Instance.GmPoints;
         var curves = DataCenter.Instance.GmCurves;
         var surfaces = DataCenter.Instance.GmSurfaces;
         // Podpora line

         var viewModel = new AmConditionsViewModel(ConditionSubject.Curve, DataCenter.Instance.AmLoadCases[2])
         {
            ConditionType = ConditionType.Constraint
         };
         DataCenter.Instance.AmConditions.Add(viewModel.Condition);
         // The load case is set explicitly even though the view model was already built with it.
         viewModel.Condition.SetLoadCase(DataCenter.Instance.AmLoadCases[2], false, true);
         viewModel.Name = "Podpora linie";
         viewModel.Constraint.ActivateConstraintX = false;
         // On curves[19], translation is fixed in global Y and Z and left free in X.
         viewModel.Constraint.ActivateConstraintY = true;
         viewModel.Constraint.ActivateConstraintZ = true;
         viewModel.Constraint.SelectedCoordinateSystem = BcCoordinateSystem.Global;
         viewModel.Condition.AddGeometrySubject(curves[19], true);
         // The tuple names the same condition and entity as the line above it, so the recorded
         // script matches the assignment just made.
         var parametersTuple = new Tuple<AmCondition, IEnumerable<IProjectEntity>>(viewModel.Condition, new IProjectEntity[] { curves[19] });
         var script = BoundaryConditionToGeometryAssignCommand.Instance.ToScript(parametersTuple);
         ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);


         // Podpora surface
         viewModel = new AmConditionsViewModel(ConditionSubject.Surface, DataCenter.Instance.AmLoadCases[2])
         {
            ConditionType = ConditionType.Constraint
         };
         DataCenter.Instance.AmConditions.Add(viewModel.Condition);
         viewModel.Condition.SetLoadCase(DataCenter.Instance.AmLoadCases[2], false, true);
         viewModel.Name = "Podpora surface";
         // The surface support is the mirror of the line support: only global X is fixed, on
         // surfaces[3].
         viewModel.Constraint.ActivateConstraintX = true;
         viewModel.Constraint.ActivateConstraintY = false;
         viewModel.Constraint.ActivateConstraintZ = false;
         viewModel.Constraint.SelectedCoordinateSystem = BcCoordinateSystem.Global;
         viewModel.Condition.AddGeometrySubject(surfaces[3], true);
         parametersTuple = new Tuple<AmCondition, IEnumerable<IProjectEntity>>(viewModel.Condition, new IProjectEntity[] { surfaces[3] });
         script = BoundaryConditionToGeometryAssignCommand.Instance.ToScript(parametersTuple);
         ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

         // Posunuti
         viewModel = new AmConditionsViewModel(ConditionSubject.Point, DataCenter.Instance.AmLoadCases[4])
         {
            ConditionType = ConditionType.Displacement
         };
         DataCenter.Instance.AmConditions.Add(viewModel.Condition);
         viewModel.Condition.SetLoadCase(DataCenter.Instance.AmLoadCases[4], false, true);
         viewModel.Name = "Bod posun";
         viewModel.Displacement.ActivateDisplacementZ = true;
         // Prescribes a global Z displacement of -0.0001 at points[29] under load case 4, while
         // the supports sit in load case 2.
         viewModel.Displacement.DisplacementZ = -0.0001;
         viewModel.Displacement.SelectedCoordinateSystem = BcCoordinateSystem.Global;
         viewModel.Condition.AddGeometrySubject(points[29], true);
         parametersTuple = new Tuple<AmCondition, IEnumerable<IProjectEntity>>(viewModel.Condition, new IProjectEntity[] { points[29] });
         script = BoundaryConditionToGeometryAssignCommand.Instance.ToScript(parametersTuple);
         ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);


         // Propojeni master Bottom-Top
         // Master Top
         viewModel = new AmConditionsViewModel(ConditionSubject.Surface, DataCenter.Instance.AmLoadCases[10])
         {
            ConditionType = ConditionType.FixedContact
         };
         DataCenter.Instance.AmConditions.Add(viewModel.Condition);
         viewModel.Condition.SetLoadCase(DataCenter.Instance.AmLoadCases[10], false, true);
         viewModel.Name = "Master Top";
         // ContactName is what pairs a master with its slave. "Top" links surfaces[1] (master)
         // with surfaces[9] (slave), and "Bottom" below links surfaces[2] with surfaces[14]. All
         // four contact conditions are in load case 10.
         viewModel.FixedContact.ContactName = "Top";
         viewModel.FixedContact.TypeOfCondition = BcMasterSlave.Master;
         viewModel.Condition.AddGeometrySubject(surfaces[1], true);
         parametersTuple = new Tuple<AmCondition, IEnumerable<IProjectEntity>>(viewModel.Condition, new IProjectEntity[] { surfaces[1] });
         script = BoundaryConditionToGeometryAssignCommand.Instance.ToScript(parametersTuple);
         ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);



         // Slave Top
         viewModel = new AmConditionsViewModel(ConditionSubject.Surface, DataCenter.Instance.AmLoadCases[10])
         {
            ConditionType = ConditionType.FixedContact
         };
         DataCenter.Instance.AmConditions.Add(viewModel.Condition);
         viewModel.Condition.SetLoadCase(DataCenter.Instance.AmLoadCases[10], false, true);
         viewModel.Name = "Slave Top";
         viewModel.FixedContact.ContactName = "Top";
         // This uses the same contact name as the master above, with only the role and the surface
         // changed.
         viewModel.FixedContact.TypeOfCondition = BcMasterSlave.Slave;
         viewModel.Condition.AddGeometrySubject(surfaces[9], true);
         parametersTuple = new Tuple<AmCondition, IEnumerable<IProjectEntity>>(viewModel.Condition, new IProjectEntity[] { surfaces[9] });
         script = BoundaryConditionToGeometryAssignCommand.Instance.ToScript(parametersTuple);
         ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);


         // Master Bottom
         viewModel = new AmConditionsViewModel(ConditionSubject.Surface, DataCenter.Instance.AmLoadCases[10])
         {
            ConditionType = ConditionType.FixedContact
         };
         DataCenter.Instance.AmConditions.Add(viewModel.Condition);
         viewModel.Condition.SetLoadCase(DataCenter.Instance.AmLoadCases[10], false, true);
         viewModel.Name = "Master Bottom";
         viewModel.FixedContact.ContactName = "Bottom";
         // This starts the second contact pair. It has its own name, so it is not merged with the
         // "Top" pair.
         viewModel.FixedContact.TypeOfCondition = BcMasterSlave.Master;
         viewModel.Condition.AddGeometrySubject(surfaces[2], true);
         parametersTuple = new Tuple<AmCondition, IEnumerable<IProjectEntity>>(viewModel.Condition, new IProjectEntity[] { surfaces[2] });
         script = BoundaryConditionToGeometryAssignCommand.Instance.ToScript(parametersTuple);
         ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);


         // Slave Bottom
         viewModel = new AmConditionsViewModel(ConditionSubject.Surface, DataCenter.Instance.AmLoadCases[10])
         {
            ConditionType = ConditionType.FixedContact
         };
         DataCenter.Instance.AmConditions.Add(viewModel.Condition);
         viewModel.Condition.SetLoadCase(DataCenter.Instance.AmLoadCases[10], false, true);
         viewModel.Name = "Slave Bottom";
         viewModel.FixedContact.ContactName = "Bottom";
         viewModel.FixedContact.TypeOfCondition = BcMasterSlave.Slave;
         // surfaces[14] is the highest surface index used, so the surface collection must hold at
         // least fifteen entries when this runs.
         viewModel.Condition.AddGeometrySubject(surfaces[14], true);
         parametersTuple = new Tuple<AmCondition, IEnumerable<IProjectEntity>>(viewModel.Condition, new IProjectEntity[] { surfaces[14] });
         script = BoundaryConditionToGeometryAssignCommand.Instance.ToScript(parametersTuple);
         ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
      }
      #endregion
  }
}
