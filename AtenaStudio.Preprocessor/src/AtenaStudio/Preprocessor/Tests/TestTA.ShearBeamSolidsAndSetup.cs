/*
 * Builds pieces of a shear-beam test model directly in the shared DataCenter collections: three
 * solids made from existing surfaces, beam and plate element types, a rebar type on two new line
 * curves, ten load cases, nine solution parameter sets and a transport task. ShearBeam_Transport
 * clears the model, sets the analysis type and then calls the builders in a fixed sequence. Later
 * steps look up items that earlier steps created by fixed index, such as surfaces 1 to 20, solids
 * 1 to 3, Materials[1] and load cases 5 and 10. Reordering these calls, or changing what an
 * earlier step creates, shifts what those indexes resolve to.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using System.Linq;

namespace AtenaStudio.Preprocessor.Tests
{
    public static partial class TestTA
    {
        /// <summary>
        /// Groups surfaces 1–6, 7–13 and 14–20 into three named solids, each through
        /// SolidsBySurfacesCreateCommand. The surfaces must already exist as GmPolygonalSurface;
        /// the as cast puts null into the list for a surface of any other type.
        /// </summary>
        private static void ShearBeam_Solids()
        {
            var surfaces = DataCenter.Instance.GmSurfaces;
            var solids = DataCenter.Instance.GmSolids;

            SolidsBySurfacesCreateCommand.Instance.Execute(GmSolid.Create(new System.Collections.Generic.List<GmPolygonalSurface>()
            {
                surfaces[1] as GmPolygonalSurface,
                surfaces[2] as GmPolygonalSurface,
                surfaces[3] as GmPolygonalSurface,
                surfaces[4] as GmPolygonalSurface,
                surfaces[5] as GmPolygonalSurface,
                surfaces[6] as GmPolygonalSurface,
            }, "Beam solid"));

            // The plate solids take seven bounding surfaces each, whereas the beam solid takes
            // six.
            SolidsBySurfacesCreateCommand.Instance.Execute(GmSolid.Create(new System.Collections.Generic.List<GmPolygonalSurface>()
            {
                surfaces[7] as GmPolygonalSurface,
                surfaces[8] as GmPolygonalSurface,
                surfaces[9] as GmPolygonalSurface,
                surfaces[10] as GmPolygonalSurface,
                surfaces[11] as GmPolygonalSurface,
                surfaces[12] as GmPolygonalSurface,
                surfaces[13] as GmPolygonalSurface,
            }, "Bottom plate solid"));

            SolidsBySurfacesCreateCommand.Instance.Execute(GmSolid.Create(new System.Collections.Generic.List<GmPolygonalSurface>()
            {
                surfaces[14] as GmPolygonalSurface,
                surfaces[15] as GmPolygonalSurface,
                surfaces[16] as GmPolygonalSurface,
                surfaces[17] as GmPolygonalSurface,
                surfaces[18] as GmPolygonalSurface,
                surfaces[19] as GmPolygonalSurface,
                surfaces[20] as GmPolygonalSurface,
            }, "Top plate solid"));
        }

        /// <summary>
        /// Runs for i = 1 to 10 and adds one load case per pass, so the collection grows by ten.
        /// </summary>
        public static void ShearBeam_LoadCases()
        {
            for (int i = 1; i < 11; i++)
            {
                var vm = new AmLoadCaseViewModel();
                // The view model's LoadCase is added to DataCenter first, and its properties are
                // set through the view model afterwards.
                DataCenter.Instance.AmLoadCases.Add(vm.LoadCase);
                vm.Description = string.Format("This is programmatically generated testing LoadCase {0}.", i);
                vm.Multiplier = 1.0;

                // Cases 8 and 9 receive the same type and category. Cases 5 to 10 never set
                // ApplyInAllSubsteps, so it keeps the view model's default.
                switch (i)
                {
                    case 1:
                        vm.LoadType = LoadType.Forces;
                        vm.LoadCategory = LoadCategory.Undefined;
                        vm.ApplyInAllSubsteps = true;
                        break;
                    case 2:
                        vm.LoadType = LoadType.Prestressing;
                        vm.LoadCategory = LoadCategory.LiveLoad;
                        vm.ApplyInAllSubsteps = true;
                        break;
                    case 3:
                        vm.LoadType = LoadType.PrescribedDeformation;
                        vm.LoadCategory = LoadCategory.DeadLoad;
                        vm.ApplyInAllSubsteps = false;
                        break;
                    case 4:
                        vm.LoadType = LoadType.InitialCondition;
                        vm.LoadCategory = LoadCategory.LiveLoad;
                        vm.ApplyInAllSubsteps = false;
                        break;
                    case 5:
                        vm.LoadType = LoadType.PrescribedDeformation;
                        vm.LoadCategory = LoadCategory.Prestressing;
                        break;
                    case 6:
                        vm.LoadType = LoadType.PrescribedDeformation;
                        vm.LoadCategory = LoadCategory.LiveLoad;
                        break;
                    case 7:
                        vm.LoadType = LoadType.Shrinkage;
                        vm.LoadCategory = LoadCategory.Undefined;
                        break;
                    case 8:
                        vm.LoadType = LoadType.General;
                        vm.LoadCategory = LoadCategory.Earthquake;
                        break;
                    case 9:
                        vm.LoadType = LoadType.General;
                        vm.LoadCategory = LoadCategory.Earthquake;
                        break;
                    case 10:
                        vm.LoadType = LoadType.Forces;
                        vm.LoadCategory = LoadCategory.LiveLoad;
                        break;
                }
            }
        }

        /// <summary>
        /// Creates a beam type and a plate type, assigns them to solids, and records an assignment
        /// script for each. The types[1] and types[2] lookups assume the new types are found at
        /// those positions in ElementTypes.
        /// </summary>
        private static void ShearBeam_BETypes(out BETypeViewModel beamVM, out BETypeViewModel platesVM)
        {
            var solids = DataCenter.Instance.GmSolids;
            var types = DataCenter.Instance.ElementTypes;

            beamVM = new BETypeViewModel(BEMainType.BeamType, ElementTypeCreateCommand.Instance.Stamp);
            types.Add(beamVM.ElementType);

            beamVM.ElementSubtypeViewModel.SelectedSubtype = BEBeamSubtype.Beam;
            beamVM.ElementType.SetMaterial(beamVM.SelectedMaterial, null);
            beamVM.Name = "Shear beam";
            // Solid 1 gets the beam type. The script is generated only after this assignment.
            solids[1].SetElementType(types[1], false, true);
            var script = ElementTypeToGeometryAssignCommand.Instance.ToScript(beamVM.ElementType);
            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

            // Solids 2 and 3 below share this one plate type. Here the material is set before the
            // subtype, while the beam type above sets the subtype first.
            platesVM = new BETypeViewModel(BEMainType.PlateType, ElementTypeCreateCommand.Instance.Stamp);
            types.Add(platesVM.ElementType);

            platesVM.ElementType.SetMaterial(platesVM.SelectedMaterial, null);

            platesVM.ElementSubtypeViewModel.SelectedSubtype = BEPlateSubtype.UserDefined;
            platesVM.Name = "Plates";
            solids[2].SetElementType(types[2], false, true);
            solids[3].SetElementType(types[2], false, true);

            script = ElementTypeToGeometryAssignCommand.Instance.ToScript(platesVM.ElementType);
            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

            //additional settings
            types[1].Geometry = new Geometry3D(types[1]);
            // Both types get a fresh Geometry3D that replaces the geometry object they had.
            types[2].Geometry = new Geometry3D(types[2]);

            types[1].TargetGmType = GmObjectType.Solid;
            types[2].TargetGmType = GmObjectType.Solid;
            // The beam meshes as structured 8-node bricks and the plates as unstructured 4-node
            // quads, both targeting solid objects.
            types[1].PreferredFeType = FeType.CCIsoBrick8x;
            types[2].PreferredFeType = FeType.CCIsoQuad4x;
            types[1].FEMeshStructured = true;
            types[2].FEMeshStructured = false;
        }

        /// <summary>
        /// Adds two parallel line curves at y = 0.05 and y = 0.14, both at z = 0.05 and running
        /// from x = 0.05 to x = 1.275, so each is 1.225 long. Attaches both curves to one new bar
        /// reinforcement type and returns that type's view model.
        /// </summary>
        private static RETypeViewModel ShearBeam_REType()
        {
            var gmPoints = DataCenter.Instance.GmPoints;
            var gmCurves = DataCenter.Instance.GmCurves;
            var startP = new GmPoint(0.05, 0.05, 0.05, "b");
            var endP = new GmPoint(1.275, 0.05, 0.05);
            var startP2 = new GmPoint(0.05, 0.14, 0.05);
            var endP2 = new GmPoint(1.275, 0.14, 0.05);

            // The points are created through the command before the lines that reference them.
            PointsCreateCommand.Instance.Execute(startP);
            PointsCreateCommand.Instance.Execute(endP);
            PointsCreateCommand.Instance.Execute(startP2);
            PointsCreateCommand.Instance.Execute(endP2);
            var line = new GmLineCurve(startP, endP, "Rebar 1 curve");
            var line2 = new GmLineCurve(startP2, endP2, "Rebar 2 curve");
            LinesCreateCommand.Instance.Execute(line);
            LinesCreateCommand.Instance.Execute(line2);

            var vm = new RETypeViewModel(REMainType.BarType, ElementTypeCreateCommand.Instance.Stamp);
            DataCenter.Instance.ElementTypes.Add(vm.REType);

            vm.SelectedBondType = REBondType.Bond;
            vm.REType.SetMaterial(vm.Material, null);
            (vm.REType.Geometry as GeometryTruss).CrossSectionArea = vm.CrossSectionArea;
            vm.Name = "Rebars";
            vm.ProfileDiameter = 0.026;
            vm.ProfileDiameterUnit = "mm";
            // Both curves are attached to the type before its script is generated, so one script
            // covers both.
            vm.REType.AddGmObject(line, true);
            vm.REType.AddGmObject(line2, true);
            var script = ElementTypeToGeometryAssignCommand.Instance.ToScript(vm.REType);
            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

            return vm;
        }

        /// <summary>
        /// Runs for i = 1 to 9. Each set has an iteration limit of 40 and an ExtendAccuracyFactor
        /// equal to its index, from 1 to 9.
        /// </summary>
        public static void ShearBeam_SolutionParameters()
        {
            for (int i = 1; i < 10; i++)
            {
                var vm = new AmParametersViewModel();
                // The model is registered by the command before the view model edits it.
                SolutionParametersCreateCommand.Instance.Execute(vm.Model);
                vm.Description = string.Format("This is programmatically generated testing SolutionParameters {0}.", i);
                vm.IterationLimit = 40;
                vm.ExtendAccuracyFactor = i;
                // Case 1 picks full Newton-Raphson with the lowest-error iteration and line
                // search. Cases 2–5 change only the linear solver. Cases 6–9 set NewtonRaphson and
                // then leave the default solver, or pick LU, ICCG or LUCN.
                switch (i)
                {
                    case 1:
                        vm.SolutionMethodSubtype = SolutionMethodSubtype.FullNR;
                        vm.UseIterationWithLowestError = true;
                        vm.UseLineSearch = true;
                        break;
                    case 2:
                        vm.LinearSolver = LinearSolverType.LU;
                        break;
                    case 3:
                        vm.LinearSolver = LinearSolverType.ICCG;
                        break;
                    case 4:
                        vm.LinearSolver = LinearSolverType.LUCN;
                        break;
                    case 5:
                        vm.LinearSolver = LinearSolverType.PARDISO;
                        break;
                    case 6:
                        vm.SolutionMethod = SolutionMethod.NewtonRaphson;
                        break;
                    case 7:
                        vm.SolutionMethod = SolutionMethod.NewtonRaphson;
                        vm.LinearSolver = LinearSolverType.LU;
                        break;
                    case 8:
                        vm.SolutionMethod = SolutionMethod.NewtonRaphson;
                        vm.LinearSolver = LinearSolverType.ICCG;
                        break;
                    case 9:
                        vm.SolutionMethod = SolutionMethod.NewtonRaphson;
                        vm.LinearSolver = LinearSolverType.LUCN;
                        break;
                }
            }
        }

        /// <summary>
        /// initClear runs first so that the indexed lookups in later steps start from an empty
        /// model.
        /// </summary>
        private static void ShearBeam_Transport()
        {
            initClear();

            // The analysis type is set before geometry and materials are built.
            ProjectSettings.Instance.AnalysisType = AtenaStudio.Common.AnalysisType.Transport;
            ShearBeam_Geometry();
            ShearBeam_Transport_Materials();
            // The element types are built with their default materials, and
            // ShearBeam_Transport_BETypes then replaces those with the transport material.
            ShearBeam_BETypes(out var beamVM, out var platesVM);
            ShearBeam_Transport_BETypes(beamVM, platesVM);

            //some points for loads
            PointsCreateCommand.Instance.Execute(new GmPoint(1.265d, 0.095d, 0));

            // Parameters and load cases must exist before the tasks step, which reads load cases 5
            // and 10.
            ShearBeam_SolutionParameters();
            ShearBeam_LoadCases();

            ShearBeam_Transport_Tasks();
            ShearBeam_Transport_Conditions();
            ShearBeam_Transport_Monitors();

            // The collection view model may be null, so the switch refresh is skipped in that
            // case.
            if (PreWindowManager.Instance.CollectionVM != null) PreWindowManager.Instance.CollectionVM.UpdateAllSwitches();
            ViewFitAllCommand.Instance.Execute(false);
        }

        /// <summary>
        /// Puts Materials[1] on both view models and also calls SetMaterial directly on the first
        /// two BE types. BETypes is read from index 0, while Materials is read at index 1.
        /// </summary>
        private static void ShearBeam_Transport_BETypes(BETypeViewModel beamVM, BETypeViewModel platesVM)
        {
            beamVM.SelectedMaterial = DataCenter.Instance.Materials[1];
            platesVM.SelectedMaterial = DataCenter.Instance.Materials[1];
            DataCenter.Instance.ElementTypes.BETypes[0].SetMaterial(DataCenter.Instance.Materials[1], null);
            DataCenter.Instance.ElementTypes.BETypes[1].SetMaterial(DataCenter.Instance.Materials[1], null);
        }

        /// <summary>
        /// Adds one transport task and configures the last active interval of its view model.
        /// </summary>
        private static void ShearBeam_Transport_Tasks()
        {
            var newTask = new AmTaskTransport();
            DataCenter.Instance.AmTasks.Add(newTask);

            // The view model is used only to set the description and export flag; just its last
            // ActiveIntervals entry is kept.
            var newIntVm = new AmTaskViewModel(newTask, false)
            {
                Description = "Transport task",
                ExportTransportResults = true,
            }.ActiveIntervals.Last();

            newIntVm.Name = "Temp";
            // The interval covers a duration of 360000 in ten steps, with an interval multiplier
            // of 1 and every step saved.
            newIntVm.NumberOfSteps = 10;
            newIntVm.IntervalMultiplier = 1;
            newIntVm.SavingMode = SavingMode.SaveAll;

            newIntVm.Duration = 360000;
            newIntVm.IntegrationTime = 4;

            // Adds load cases 5 and 10, so the load case collection must already contain these
            // indexes from ShearBeam_LoadCases.
            var lc = DataCenter.Instance.AmLoadCases[5];
            newIntVm.AddLoadCaseExecute(lc);

            lc = DataCenter.Instance.AmLoadCases[10];
            newIntVm.AddLoadCaseExecute(lc);
        }
    }
}
