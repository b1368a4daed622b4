/*
 * Builds parts of a shear-beam test model through the shared DataCenter and ScriptManager
 * singletons: transport-analysis boundary conditions, a temperature monitor, a transport material,
 * and a creep-analysis setup. The condition and monitor helpers each create a view model, register
 * its model, set its properties and attach geometry directly. They then render that same geometry
 * assignment as script text with an assign command and append it to the script history. The
 * material helper instead builds script text and runs it through ScriptManager. ShearBeam_Creep
 * calls its helpers in a fixed order, because later steps read collections by fixed index
 * (materials, element types, load cases, surfaces, points) and those entries must already exist.
 */
using System;
using System.Collections.Generic;
using System.Text;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Collections;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;

namespace AtenaStudio.Preprocessor.Tests
{
    public static partial class TestTA
    {
        /// <summary>
        /// Creates eight conditions in four blocks, two conditions per block. There are four
        /// Dirichlet temperature conditions: surfaces 15 and 16 at 40.0, and surfaces 8 and 7 at
        /// 10.0. There are four fixed-contact conditions: master surface 1 with slave 9 under
        /// ContactName "Top", and master 2 with slave 14 under "Bottom".
        /// </summary>
        private static void ShearBeam_Transport_Conditions()
        {
            GmPointsCollection points = DataCenter.Instance.GmPoints;
            GmCurvesCollection curves = DataCenter.Instance.GmCurves;
            GmSurfacesCollection surfaces = DataCenter.Instance.GmSurfaces;

            // heating
            AmConditionsViewModel conditionVM = new AmConditionsViewModel(
                ConditionSubject.All, DataCenter.Instance.AmLoadCases[2]);
            // The condition type is set before the condition is registered and before its
            // DirichletTemperature settings are filled in below.
            conditionVM.ConditionType = ConditionType.DirichletTemperature;

            // Registers the condition in the DataCenter collection. SetLoadCase then links it to
            // the load case at index 5; the meaning of the two true flags is defined by
            // AmCondition.
            DataCenter.Instance.AmConditions.Add(conditionVM.Condition);
            conditionVM.Condition.SetLoadCase(DataCenter.Instance.AmLoadCases[5], true, true);
            conditionVM.Name = "teplota40_1";
            conditionVM.DirichletTemperature.DirichletTemperature = 40.0;

            // Attaches surface 15 directly. The tuple below names the same condition and surface,
            // so the generated script describes exactly this assignment.
            conditionVM.Condition.AddGeometrySubject(surfaces[15], true);

            Tuple<AmCondition, IEnumerable<IProjectEntity>> arguments = new Tuple<AmCondition, IEnumerable<IProjectEntity>>(
                conditionVM.Condition, new IProjectEntity[] { surfaces[15] });
            // The text is only appended to the history below; the assignment itself was already
            // made by AddGeometrySubject above.
            string script = BoundaryConditionToGeometryAssignCommand.Instance.ToScript(arguments);
            ScriptManager.Instance.ScriptHistory.AddScript(script);

            // Each block builds a fresh view model and reuses only the local variables, so
            // conditions created earlier keep their own settings.
            conditionVM = new AmConditionsViewModel(
                ConditionSubject.All, DataCenter.Instance.AmLoadCases[5]);
            conditionVM.ConditionType = ConditionType.DirichletTemperature;

            DataCenter.Instance.AmConditions.Add(conditionVM.Condition);
            conditionVM.Condition.SetLoadCase(DataCenter.Instance.AmLoadCases[5], true, true);
            conditionVM.Name = "teplota40_2";
            conditionVM.DirichletTemperature.DirichletTemperature = 40.0;

            conditionVM.Condition.AddGeometrySubject(surfaces[16], true);

            arguments = new Tuple<AmCondition, IEnumerable<IProjectEntity>>(
                conditionVM.Condition, new IProjectEntity[] { surfaces[16] });
            script = BoundaryConditionToGeometryAssignCommand.Instance.ToScript(arguments);
            ScriptManager.Instance.ScriptHistory.AddScript(script);

            // cooling
            conditionVM = new AmConditionsViewModel(
                ConditionSubject.All, DataCenter.Instance.AmLoadCases[5]);
            conditionVM.ConditionType = ConditionType.DirichletTemperature;

            DataCenter.Instance.AmConditions.Add(conditionVM.Condition);
            conditionVM.Condition.SetLoadCase(DataCenter.Instance.AmLoadCases[5], true, true);
            conditionVM.Name = "teplota10_1";
            // The cooling pair uses 10.0, against 40.0 for the heating pair, and targets surfaces
            // 8 and 7.
            conditionVM.DirichletTemperature.DirichletTemperature = 10.0;

            conditionVM.Condition.AddGeometrySubject(surfaces[8], true);

            arguments = new Tuple<AmCondition, IEnumerable<IProjectEntity>>(
                conditionVM.Condition, new IProjectEntity[] { surfaces[8] });
            script = BoundaryConditionToGeometryAssignCommand.Instance.ToScript(arguments);
            ScriptManager.Instance.ScriptHistory.AddScript(script);

            conditionVM = new AmConditionsViewModel(
                ConditionSubject.All, DataCenter.Instance.AmLoadCases[5]);
            conditionVM.ConditionType = ConditionType.DirichletTemperature;

            DataCenter.Instance.AmConditions.Add(conditionVM.Condition);
            conditionVM.Condition.SetLoadCase(DataCenter.Instance.AmLoadCases[5], true, true);
            conditionVM.Name = "teplota10_2";
            conditionVM.DirichletTemperature.DirichletTemperature = 10.0;

            conditionVM.Condition.AddGeometrySubject(surfaces[7], true);

            arguments = new Tuple<AmCondition, IEnumerable<IProjectEntity>>(
                conditionVM.Condition, new IProjectEntity[] { surfaces[7] });
            script = BoundaryConditionToGeometryAssignCommand.Instance.ToScript(arguments);
            ScriptManager.Instance.ScriptHistory.AddScript(script);

            // master + slave: top
            conditionVM = new AmConditionsViewModel(
                ConditionSubject.All, DataCenter.Instance.AmLoadCases[10]);
            // The contact conditions belong to the load case at index 10, both through the
            // constructor and through SetLoadCase.
            conditionVM.ConditionType = ConditionType.FixedContact;

            DataCenter.Instance.AmConditions.Add(conditionVM.Condition);
            conditionVM.Condition.SetLoadCase(DataCenter.Instance.AmLoadCases[10], true, true);
            conditionVM.Name = "Master Top";
            // The master and slave conditions of one pair share this ContactName ("Top" here,
            // "Bottom" below); TypeOfCondition sets which side each one is.
            conditionVM.FixedContact.ContactName = "Top";
            conditionVM.FixedContact.TypeOfCondition = BcMasterSlave.Master;

            conditionVM.Condition.AddGeometrySubject(surfaces[1], true);

            arguments = new Tuple<AmCondition, IEnumerable<IProjectEntity>>(
                conditionVM.Condition, new IProjectEntity[] { surfaces[1] });
            script = BoundaryConditionToGeometryAssignCommand.Instance.ToScript(arguments);
            ScriptManager.Instance.ScriptHistory.AddScript(script);

            conditionVM = new AmConditionsViewModel(
                ConditionSubject.All, DataCenter.Instance.AmLoadCases[10]);
            conditionVM.ConditionType = ConditionType.FixedContact;

            DataCenter.Instance.AmConditions.Add(conditionVM.Condition);
            conditionVM.Condition.SetLoadCase(DataCenter.Instance.AmLoadCases[10], true, true);
            conditionVM.Name = "Slave Top";
            conditionVM.FixedContact.ContactName = "Top";
            // Slave side of the "Top" pair, attached to surface 9 against master surface 1.
            conditionVM.FixedContact.TypeOfCondition = BcMasterSlave.Slave;

            conditionVM.Condition.AddGeometrySubject(surfaces[9], true);

            arguments = new Tuple<AmCondition, IEnumerable<IProjectEntity>>(
                conditionVM.Condition, new IProjectEntity[] { surfaces[9] });
            script = BoundaryConditionToGeometryAssignCommand.Instance.ToScript(arguments);
            ScriptManager.Instance.ScriptHistory.AddScript(script);

            // master + slave: bottom
            conditionVM = new AmConditionsViewModel(
                ConditionSubject.All, DataCenter.Instance.AmLoadCases[10]);
            conditionVM.ConditionType = ConditionType.FixedContact;

            DataCenter.Instance.AmConditions.Add(conditionVM.Condition);
            conditionVM.Condition.SetLoadCase(DataCenter.Instance.AmLoadCases[10], true, true);
            conditionVM.Name = "Master Bottom";
            conditionVM.FixedContact.ContactName = "Bottom";
            conditionVM.FixedContact.TypeOfCondition = BcMasterSlave.Master;

            conditionVM.Condition.AddGeometrySubject(surfaces[2], true);

            arguments = new Tuple<AmCondition, IEnumerable<IProjectEntity>>(
                conditionVM.Condition, new IProjectEntity[] { surfaces[2] });
            script = BoundaryConditionToGeometryAssignCommand.Instance.ToScript(arguments);
            ScriptManager.Instance.ScriptHistory.AddScript(script);

            conditionVM = new AmConditionsViewModel(
                ConditionSubject.All, DataCenter.Instance.AmLoadCases[10]);
            conditionVM.ConditionType = ConditionType.FixedContact;

            DataCenter.Instance.AmConditions.Add(conditionVM.Condition);
            conditionVM.Condition.SetLoadCase(DataCenter.Instance.AmLoadCases[10], true, true);
            conditionVM.Name = "Slave Bottom";
            conditionVM.FixedContact.ContactName = "Bottom";
            // Slave side of the "Bottom" pair, attached to surface 14 against master surface 2.
            conditionVM.FixedContact.TypeOfCondition = BcMasterSlave.Slave;

            conditionVM.Condition.AddGeometrySubject(surfaces[14], true);

            arguments = new Tuple<AmCondition, IEnumerable<IProjectEntity>>(
                conditionVM.Condition, new IProjectEntity[] { surfaces[14] });
            script = BoundaryConditionToGeometryAssignCommand.Instance.ToScript(arguments);
            ScriptManager.Instance.ScriptHistory.AddScript(script);
        }

        /// <summary>
        /// Creates one temperature monitor on point 30 and records its geometry assignment in the
        /// script history, in the same way as the conditions.
        /// </summary>
        private static void ShearBeam_Transport_Monitors()
        {
            GmPointsCollection points = DataCenter.Instance.GmPoints;

            AmMonitorViewModel monitorVM = new AmMonitorViewModel(MonitorSubject.All);
            // The monitor model is created through the command first; its name and output settings
            // are set afterwards through the view model.
            MonitorCreateCommand.Instance.Execute(monitorVM.Model);
            monitorVM.Name = "Temperature";
            monitorVM.Component1 = false;
            // Only the second component is enabled; the first and third are switched off.
            monitorVM.Component2 = true;
            monitorVM.Component3 = false;
            monitorVM.OutputDataType = OutputDataType.ElemTotalTemperature;
            // Output is taken from the integration point of the nearest solid element.
            monitorVM.NearestElement = NearestElement.IP;
            monitorVM.NearestElementType = NearestElementType.Solid;
            monitorVM.Monitor.AddGeometrySubject(points[30], true);

            Tuple<AmMonitor, IEnumerable<IProjectEntity>> arguments = new Tuple<AmMonitor, IEnumerable<IProjectEntity>>(
                monitorVM.Monitor, new IProjectEntity[] { points[30] });
            string script = MonitorToGeometryAssignCommand.Instance.ToScript(arguments);
            ScriptManager.Instance.ScriptHistory.AddScript(script);
        }

        /// <summary>
        /// Creates the material by running script text. The material() call must come first, then
        /// the generator run. Each later edit refers to the material by the name "Temperature", so
        /// renaming it means changing every line.
        /// </summary>
        private static void ShearBeam_Transport_Materials()
        {
            StringBuilder scriptBuilder = new StringBuilder();
            scriptBuilder.AppendLine(@"material(name = ""Temperature"", prototype = ""Transport"", generator = ""Main"")");
            scriptBuilder.AppendLine(@"materialGeneratorRun(material = ""Temperature"")");
            // Each edit switches one named parameter on with the string value "True".
            scriptBuilder.AppendLine(@"materialEdit(name = ""Temperature"", parameter = ""Activate temperature"", value = ""True"")");
            scriptBuilder.AppendLine(@"materialEdit(name = ""Temperature"", parameter = ""Activate moisture"", value = ""True"")");
            scriptBuilder.AppendLine(@"materialEdit(name = ""Temperature"", parameter = ""Activate concrete model CERHYD"", value = ""True"")");

            object result;
            // The result object is not used.
            ScriptManager.Instance.ExecuteScript(scriptBuilder.ToString(), out result);
        }

        /// <summary>
        /// Sets up the creep variant of the shear beam. The order of calls matters: geometry and
        /// materials are created first, and the BE and RE type helpers then pick materials by
        /// index.
        /// </summary>
        private static void ShearBeam_Creep()
        {
            initClear();
            // The analysis type is set after initClear and before any model data is built.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Creep;

            // geometry
            ShearBeam_Geometry();

            // materials
            ShearBeam_Creep_Materials();

            // BE types
            BETypeViewModel beamViewModel, platesViewModel;
            // The shared BE type helper returns its two view models through out parameters, and
            // the creep step then changes their materials.
            ShearBeam_BETypes(out beamViewModel, out platesViewModel);
            ShearBeam_Creep_BETypes(beamViewModel, platesViewModel);

            // RE types
            ShearBeam_Creep_REType(ShearBeam_REType());

            // points
            PointsCreateCommand.Instance.Execute(new GmPoint(1.265, 0.095, 0));

            // solution parameters
            ShearBeam_SolutionParameters();

            // load cases 
            ShearBeam_LoadCases();

            //tasks
            ShearBeam_Creep_Tasks();

            // conditions
            ShearBeam_Creep_Conditions();

            // monitors
            ShearBeam_Creep_Monitors();

            // The collection view model can be null, so the switch refresh is skipped when it is
            // absent.
            if (PreWindowManager.Instance.CollectionVM != null)
            {
                PreWindowManager.Instance.CollectionVM.UpdateAllSwitches();
            }

            // Fits the view to the whole model, passing false to the command.
            ViewFitAllCommand.Instance.Execute(false);
        }

        /// <summary>
        /// Assigns materials in two ways. The view models get materials 1 and 2, while BE types 0
        /// and 1 get materials 2 and 3 through SetMaterial. These are separate assignments, so
        /// changing one pair does not change the other.
        /// </summary>
        private static void ShearBeam_Creep_BETypes(BETypeViewModel beamVM, BETypeViewModel platesVM)
        {
            beamVM.SelectedMaterial = DataCenter.Instance.Materials[1];
            platesVM.SelectedMaterial = DataCenter.Instance.Materials[2];
            DataCenter.Instance.ElementTypes.BETypes[0].SetMaterial(DataCenter.Instance.Materials[2]);
            DataCenter.Instance.ElementTypes.BETypes[1].SetMaterial(DataCenter.Instance.Materials[3]);
        }

        private static void ShearBeam_Creep_REType(RETypeViewModel viewModel)
        {
            // The as cast gives null if material 3 is not a ReinforcementMaterial. RE type 0 gets
            // material 4 separately through SetMaterial.
            viewModel.Material = DataCenter.Instance.Materials[3] as ReinforcementMaterial;
            DataCenter.Instance.ElementTypes.RETypes[0].SetMaterial(DataCenter.Instance.Materials[4]);
        }
    }
}
