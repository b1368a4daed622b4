/*
 * Menu-driven test routines that fill the preprocessor's data model with small sample projects: a
 * single spiral curve, or a unit cube with materials, element types, load cases, parameters and a
 * static task. CreateSubmenus attaches the routines as Click handlers under a supplied menu item.
 * The three cube handlers follow the same order. They reset the shared singletons through
 * initClear, add cube points, curves, surfaces and a solid to DataCenter, and then run script
 * strings through ScriptManager that create materials and then element types, which name both the
 * materials and the geometry. After that they add load cases, parameters and a task, refresh link
 * ids, clear the script history and fit the view. Every routine works only through global
 * singletons, so it replaces whatever project is currently loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Text;
using AtenaStudio;
using AtenaStudio.ObjectModel;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.T3d;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Localization;

namespace AtenaStudio.Preprocessor.Tests
{
    /// <summary>
    /// Holds only static members. There is no per-instance state, so each handler reads and writes
    /// the application-wide singletons directly.
    /// </summary>
    public static class TestMZ
    {
        /// <summary>
        /// Resets every singleton the cube handlers rely on, covering undo/redo, T3d objects, model
        /// data, project and global options, messages and script history, so that each sample
        /// starts from an empty project. Each cube handler calls this first, before it adds
        /// anything.
        /// </summary>
        private static void initClear()
        {
            UndoRedo.Instance.ClearAll();
            T3dManager.Instance.DisposeAll();
            DataCenter.Instance.Clear(true, true);
            PreProject.Instance.SetDefault();
            T3dGlobalOptions.Instance.SetDefault();
            MessageCenter.Instance.Clear();
            ScriptManager.Instance.ClearHistory();
        }

        /// <summary>
        /// Appends four child items to the given menu item and wires each one to a handler below.
        /// Nothing is removed first, so calling this twice on the same menu item adds a second set
        /// of four entries.
        /// </summary>
        public static void CreateSubmenus(MenuItem menuItem)
        {
            var spiralCurvesItem = new MenuItem() { Header = "Spiral Curves Test" };
            spiralCurvesItem.Click += GmSpiralCurvesTest_Click;
            menuItem.Items.Add(spiralCurvesItem);
            var elementTypesItem = new MenuItem() { Header = "Cube with element types" };
            elementTypesItem.Click += CubeWithElementTypesItem_Click;
            menuItem.Items.Add(elementTypesItem);
            var beam1DItem = new MenuItem() { Header = "Cube with Beam1D" };
            beam1DItem.Click += CubeWithBeam1D_Click;
            menuItem.Items.Add(beam1DItem);
            var shell2DItem = new MenuItem() { Header = "Cube with Shell2D" };
            shell2DItem.Click += CubeWithShell2D_Click;
            menuItem.Items.Add(shell2DItem);
        }

        /// <summary>
        /// Builds one spiral curve between two stored points. Unlike the cube handlers, it clears
        /// only DataCenter and leaves undo/redo, options and script history as they are.
        /// </summary>
        private static void GmSpiralCurvesTest_Click(object sender, RoutedEventArgs e)
        {
            // slope and turns feed both the end-point height (slope * turns) and the CcSpiral
            // itself, so the end point stays consistent with the spiral if either value changes.
            var slope = 0.5;
            var turns = 3.3;


            DataCenter.Instance.Clear(true, true);
            // gm1 is only used to measure the radius and is never added to DataCenter, so the
            // stored curve runs from gm2 to gm3.
            var gm1 = new GmPoint(0, 0, 0, null);
            var gm2 = new GmPoint(1, 0, 0, null);
            // The radius is the distance from the origin to gm2, so radius = 1.
            var radius = gm1.Location.DistanceTo(gm2.Location);
            // Worked numbers: angle = 3.3 * 2π ≈ 20.73 rad, which is 0.6π past three full turns.
            // gm3 is then about (cos 108°, sin 108°, 0.5 * 3.3) ≈ (-0.309, 0.951, 1.65).
            var angle = turns * 2 * Math.PI;
            var gm3 = new GmPoint(radius * Math.Cos(angle), radius * Math.Sin(angle), slope * turns, null);
            DataCenter.Instance.GmPoints.Add(gm2);
            DataCenter.Instance.GmPoints.Add(gm3);
            // The spiral lies on the world XY plane with the same radius, slope and turns used to
            // place gm3, and its start and end points are taken from the two stored GmPoints.
            var c = new CcSpiralCurve(new CcSpiral(CcPlane.WorldXY, radius, slope, turns), gm2.CcPoint, gm3.CcPoint, -1);
            DataCenter.Instance.GmCurves.Add(new GmSpiralCurve(c, null));
            // Link ids are refreshed after all points and the curve are in DataCenter, so the
            // curve's references to gm2 and gm3 can be resolved.
            DataCenter.Instance.UpdateAllLinkIds();
            Commands.ViewFitAllCommand.Instance.Execute(false);
        }

        /// <summary>
        /// Builds the cube plus three straight internal curves, then defines six materials and many
        /// element types, several of them assigned to numbered solids, surfaces, curves or points.
        /// Ends by adding analysis data for a static task.
        /// </summary>
        public static void CubeWithElementTypesItem_Click(object sender, RoutedEventArgs e)
        {
            initClear();
            // The analysis type is set before any analysis objects are created below.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;

            // CUBE GEOMETRY

            var points = new GmPoint[]
            {
                new GmPoint(0,0,0,null),
                new GmPoint(1,0,0,null),
                new GmPoint(1,0,1,null),
                new GmPoint(0,0,1,null),
                new GmPoint(0,1,0,null),
                new GmPoint(1,1,0,null),
                new GmPoint(1,1,1,null),
                new GmPoint(0,1,1,null),
                new GmPoint(0,0.3,0.1,null),
                new GmPoint(1,0.3,0.1,null),
                new GmPoint(0,0.5,0.1,null),
                new GmPoint(1,0.5,0.1,null),
                new GmPoint(0,0.7,0.1,null),
                new GmPoint(1,0.7,0.1,null),
            };
            // Points 0 to 3 form the face at y = 0 and points 4 to 7 the face at y = 1. Points 8
            // to 13 come in pairs at x = 0 and x = 1, at y = 0.3, 0.5 and 0.7 and z = 0.1, and
            // each pair becomes a line through the cube. Each point is added to DataCenter before
            // any curve that uses it.
            foreach (var point in points) DataCenter.Instance.GmPoints.Add(point, false);

            // Curves 0 to 3 go around the y = 0 face and curves 4 to 7 around the y = 1 face.
            // Curves 8 to 11 join matching corners (0–4, 1–5, 2–6, 3–7). Curves 12 to 14 are the
            // three internal lines built from points 8 to 13.
            var curves = new GmLineCurve[]
            {
                new GmLineCurve(points[0], points[1], null, null),
                new GmLineCurve(points[1], points[2], null, null),
                new GmLineCurve(points[2], points[3], null, null),
                new GmLineCurve(points[3], points[0], null, null),
                new GmLineCurve(points[4], points[5], null, null),
                new GmLineCurve(points[5], points[6], null, null),
                new GmLineCurve(points[6], points[7], null, null),
                new GmLineCurve(points[7], points[4], null, null),
                new GmLineCurve(points[0], points[4], null, null),
                new GmLineCurve(points[1], points[5], null, null),
                new GmLineCurve(points[2], points[6], null, null),
                new GmLineCurve(points[3], points[7], null, null),
                new GmLineCurve(points[8], points[9], null, null),
                new GmLineCurve(points[10], points[11], null, null),
                new GmLineCurve(points[12], points[13], null, null),
            };
            foreach (var curve in curves) DataCenter.Instance.GmCurves.Add(curve, false);

            // Each face is built from four edge curves: the y = 0 face, the y = 1 face, z = 0
            // (curves 0, 9, 4, 8), x = 1 (1, 10, 5, 9), z = 1 (2, 10, 6, 11) and x = 0 (3, 11, 7,
            // 8). The internal curves 12 to 14 are not part of any face.
            var surfaces = new GmSurface[]
            {
                GmSurface.Create(new GmLineCurve[]{curves[0], curves[1], curves[2], curves[3]},null),
                GmSurface.Create(new GmLineCurve[]{curves[4], curves[5], curves[6], curves[7]},null),
                GmSurface.Create(new GmLineCurve[]{curves[0], curves[9], curves[4], curves[8]},null),
                GmSurface.Create(new GmLineCurve[]{curves[1], curves[10], curves[5], curves[9]},null),
                GmSurface.Create(new GmLineCurve[]{curves[2], curves[10], curves[6], curves[11]},null),
                GmSurface.Create(new GmLineCurve[]{curves[3], curves[11], curves[7], curves[8]},null),
            };
            foreach (var surface in surfaces) DataCenter.Instance.GmSurfaces.Add(surface, false);

            // The solid is closed by all six faces. It is added last because it is built from the
            // surfaces already stored.
            var solid = GmSolid.Create(surfaces, null);
            DataCenter.Instance.GmSolids.Add(solid, false);

            // MATERIALS

            string code = "material(name = \"Concrete1\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")" + "\n" +
                          "materialGeneratorRun(material = \"Concrete1\")";
            // The material scripts run before any element type script, because the element types
            // name these materials. The out value from ExecuteScript is discarded here and in
            // every call below.
            ScriptManager.Instance.ExecuteScript(code, out _, false);

            // Concrete2 is created with one prototype and then switched to another through
            // materialGeneratorSet. The generator run comes last, so it uses the changed
            // prototype.
            code = "material(name = \"Concrete2\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")" + "\n";
            code += "materialGeneratorSet(name = \"Concrete2\", prototype = \"CC3DNonLinCementitious3\", generator = \"EuroCode 2\")" + "\n";
            code += "materialGeneratorRun(material = \"Concrete2\")";
            ScriptManager.Instance.ExecuteScript(code, out _, false);

            code = "material(name = \"Interface1\", prototype = \"Interface\", generator = \"Main\")" + "\n" +
                   "materialGeneratorRun(material = \"Interface1\")";
            ScriptManager.Instance.ExecuteScript(code, out _, false);

            code = "material(name = \"Spring1\", prototype = \"Spring\", generator = \"Main\")" + "\n" +
                   "materialGeneratorRun(material = \"Spring1\")";
            ScriptManager.Instance.ExecuteScript(code, out _, false);

            // Two generator parameters are edited before materialGeneratorRun, so the run uses the
            // edited values 0.025 and 1.05.
            code = "material(name = \"Reinforcement1\", prototype = \"CCReinforcement\", generator = \"EuroCode 2\")";
            code += "\nmaterialGeneratorEdit(material = \"Reinforcement1\", parameter = \"Epsilon u_k\", value = 0.025)";
            code += "\nmaterialGeneratorEdit(material = \"Reinforcement1\", parameter = \"Parameter k\", value = 1.05)";
            code += "\nmaterialGeneratorRun(material = \"Reinforcement1\")";
            ScriptManager.Instance.ExecuteScript(code, out _, false);

            // Same as Reinforcement1, plus a third edit that sets "Type of reinforcement" to
            // "Tendon" before the run.
            code = "material(name = \"Reinforcement2\", prototype = \"CCReinforcement\", generator = \"EuroCode 2\")";
            code += "\nmaterialGeneratorEdit(material = \"Reinforcement2\", parameter = \"Epsilon u_k\", value = 0.025)";
            code += "\nmaterialGeneratorEdit(material = \"Reinforcement2\", parameter = \"Parameter k\", value = 1.05)";
            code += "\nmaterialGeneratorEdit(material = \"Reinforcement2\", parameter = \"Type of reinforcement\", value = \"Tendon\")";
            code += "\nmaterialGeneratorRun(material = \"Reinforcement2\")";
            ScriptManager.Instance.ExecuteScript(code, out _, false);

            // ELEMENT TYPES JOINT SINGLE MATERIAL

            code = "elementType(name = \"Beam\", type = \"BeamType\", material = \"Concrete1\")";
            // "Beam" is only created and is never assigned to any geometry.
            ScriptManager.Instance.ExecuteScript(code, out _, false);

            code = "elementType(name = \"Column\", type = \"ColumnType\", material = \"Concrete1\")";
            // The Column type is assigned to solid 1, the only solid added above.
            code += "\nelementTypeToGeometryAssign(name = \"Column\", solids = 1)";
            ScriptManager.Instance.ExecuteScript(code, out _, false);

            // The target geometry type is switched to Surface and the geometry is changed to 2D
            // before the preferred FE type is set and the type is assigned to surface 5. The
            // assignment comes last, after all edits have been made.
            code = "elementType(name = \"Plate\", type = \"PlateType\", material = \"Concrete1\")";
            code += "\nelementTypeEdit(name = \"Plate\", parameter = \"TargetGmType\", value = \"Surface\")";
            code += "\nelementGeometryChange(name = \"Plate\", geometryType = \"Geometry2D\")";
            code += "\nelementTypeEdit(name = \"Plate\", parameter = \"PreferredFeType\", value = \"CCIsoQuad4x\")";
            code += "\nelementTypeToGeometryAssign(name = \"Plate\", surfaces = 5)";
            ScriptManager.Instance.ExecuteScript(code, out _, false);

            // Wall 1 uses shell geometry. Its LocalAxisX is set component by component (x = 0, y =
            // 1), and only the components named here are changed.
            code = "elementType(name = \"Wall 1\", type = \"WallType\", material = \"Concrete1\")";
            code += "\nelementTypeEdit(name = \"Wall 1\", parameter = \"TargetGmType\", value = \"Surface\")";
            code += "\nelementGeometryChange(name = \"Wall 1\", geometryType = \"GeometryShell2D\")";
            code += "\nelementGeometryVectorSet(name = \"Wall 1\", parameter = \"LocalAxisX\", coord = \"x\", value = 0)";
            code += "\nelementGeometryVectorSet(name = \"Wall 1\", parameter = \"LocalAxisX\", coord = \"y\", value = 1)";
            code += "\nelementTypeEdit(name = \"Wall 1\", parameter = \"FEMeshQuadratic\", value = \"True\")";
            code += "\nelementTypeToGeometryAssign(name = \"Wall 1\", surfaces = 6)";
            ScriptManager.Instance.ExecuteScript(code, out _, false);

            // Wall 2 gives cells 4, 2 and 0 the material Concrete2 before it is assigned to
            // surface 1. The cell indices are listed out of order, and each call sets a single
            // cell.
            code = "elementType(name = \"Wall 2\", type = \"WallType\", material = \"Concrete1\")";
            code += "\nelementTypeEdit(name = \"Wall 2\", parameter = \"TargetGmType\", value = \"Surface\")";
            code += "\nelementGeometryChange(name = \"Wall 2\", geometryType = \"GeometryShell2D\")";
            code += "\nelementTypeEdit(name = \"Wall 2\", parameter = \"FEMeshQuadratic\", value = \"true\")";
            code += "\nelementGeometryMaterialToCellAssign(name = \"Wall 2\", index = 4, material = \"Concrete2\")";
            code += "\nelementGeometryMaterialToCellAssign(name = \"Wall 2\", index = 2, material = \"Concrete2\")";
            code += "\nelementGeometryMaterialToCellAssign(name = \"Wall 2\", index = 0, material = \"Concrete2\")";
            code += "\nelementTypeToGeometryAssign(name = \"Wall 2\", surfaces = 1)";
            ScriptManager.Instance.ExecuteScript(code, out _, false);

            // "Unspecified" only gets a Beam3D geometry and quadratic meshing. It is not assigned
            // to any geometry.
            code = "elementType(name = \"Unspecified\", type = \"ProxyType\", material = \"Concrete1\")";
            code += "\nelementGeometryChange(name = \"Unspecified\", geometryType = \"GeometryBeam3D\")";
            code += "\nelementTypeEdit(name = \"Unspecified\", parameter = \"FEMeshQuadratic\", value = \"True\")";
            ScriptManager.Instance.ExecuteScript(code, out _, false);

            code = "elementType(name = \"Unspecified 2\", type = \"ProxyType\", material = \"Concrete1\")";
            code += "\nelementTypeEdit(name = \"Unspecified 2\", parameter = \"TargetGmType\", value = \"Curve\")";
            code += "\nelementGeometryChange(name = \"Unspecified 2\", geometryType = \"GeometryBeam1D\")";
            code += "\nelementTypeEdit(name = \"Unspecified 2\", parameter = \"FEMeshQuadratic\", value = \"True\")";
            // Both raster sizes are set to 7 (isColumn True and False) before the per-cell
            // assignments, giving a 7 by 7 raster of 49 cells. The cell indices that follow (9 up
            // to 40) are all below 49.
            code += "\nelementGeometryRasterSizeSet(name = \"Unspecified 2\", isColumn = \"True\", value = 7, material = \"Concrete1\")";
            code += "\nelementGeometryRasterSizeSet(name = \"Unspecified 2\", isColumn = \"False\", value = 7, material = \"Concrete1\")";
            code += "\nelementGeometryMaterialToCellAssign(name = \"Unspecified 2\", index = 9, material = \"Concrete2\")";
            code += "\nelementGeometryMaterialToCellAssign(name = \"Unspecified 2\", index = 11, material = \"Concrete2\")";
            code += "\nelementGeometryMaterialToCellAssign(name = \"Unspecified 2\", index = 19, material = \"Concrete2\")";
            code += "\nelementGeometryMaterialToCellAssign(name = \"Unspecified 2\", index = 15, material = \"Concrete2\")";
            code += "\nelementGeometryMaterialToCellAssign(name = \"Unspecified 2\", index = 31, material = \"Concrete2\")";
            code += "\nelementGeometryMaterialToCellAssign(name = \"Unspecified 2\", index = 24, material = \"Concrete2\")";
            code += "\nelementGeometryMaterialToCellAssign(name = \"Unspecified 2\", index = 36, material = \"Concrete2\")";
            code += "\nelementGeometryMaterialToCellAssign(name = \"Unspecified 2\", index = 40, material = \"Concrete2\")";
            // Only the y and z components of LocalAxisZ are set here, to 1 and 0. The x component
            // keeps whatever value it already had.
            code += "\nelementGeometryVectorSet(name = \"Unspecified 2\", parameter = \"LocalAxisZ\", coord = \"y\", value = 1)";
            code += "\nelementGeometryVectorSet(name = \"Unspecified 2\", parameter = \"LocalAxisZ\", coord = \"z\", value = 0)";
            code += "\nelementTypeToGeometryAssign(name = \"Unspecified 2\", curves = 2)";
            ScriptManager.Instance.ExecuteScript(code, out _, false);

            // Bar and Tendon are assigned to curves 13 and 15. Both use Reinforcement1, and Tendon
            // is also set to the unbonded bond type.
            code = "elementType(name = \"Bar\", type = \"BarType\", material = \"Reinforcement1\")";
            code += "\nelementTypeToGeometryAssign(name = \"Bar\", curves = 13)";
            ScriptManager.Instance.ExecuteScript(code, out _, false);
            code = "elementType(name = \"Tendon\", type = \"TendonType\", material = \"Reinforcement1\")";
            code += "\nelementTypeEdit(name = \"Tendon\", parameter = \"ReBondType\", value = \"UnbondedTendon\")";
            code += "\nelementTypeToGeometryAssign(name = \"Tendon\", curves = 15)";
            ScriptManager.Instance.ExecuteScript(code, out _, false);

            // ELEMENT TYPES JOINT MULTIPLE MATERIAL

            code = "elementType(name = \"Spring 1\", type = \"SpringPointType\", material = \"Spring1\")";
            // Spring 1 sets all three material slots to Spring1 and a downward DirectionVector1 (x
            // = 0, z = -1) before it is assigned to point 2.
            code += "\nelementGeometryMaterialSet(name = \"Spring 1\", parameter = \"Material1\", material = \"Spring1\")";
            code += "\nelementGeometryMaterialSet(name = \"Spring 1\", parameter = \"Material2\", material = \"Spring1\")";
            code += "\nelementGeometryMaterialSet(name = \"Spring 1\", parameter = \"Material3\", material = \"Spring1\")";
            code += "\nelementGeometryVectorSet(name = \"Spring 1\", parameter = \"DirectionVector1\", coord = \"x\", value = 0)";
            code += "\nelementGeometryVectorSet(name = \"Spring 1\", parameter = \"DirectionVector1\", coord = \"z\", value = -1)";
            code += "\nelementTypeToGeometryAssign(name = \"Spring 1\", points = 2)";
            ScriptManager.Instance.ExecuteScript(code, out _, false);

            // Spring 2 uses the surface variant with DirectionVector1 x = 0, y = 1, and is
            // assigned to surface 2.
            code = "elementType(name = \"Spring 2\", type = \"SpringSurfaceType\", material = \"Spring1\")";
            code += "\nelementGeometryMaterialSet(name = \"Spring 2\", parameter = \"Material1\", material = \"Spring1\")";
            code += "\nelementGeometryMaterialSet(name = \"Spring 2\", parameter = \"Material2\", material = \"Spring1\")";
            code += "\nelementGeometryMaterialSet(name = \"Spring 2\", parameter = \"Material3\", material = \"Spring1\")";
            code += "\nelementGeometryVectorSet(name = \"Spring 2\", parameter = \"DirectionVector1\", coord = \"x\", value = 0)";
            code += "\nelementGeometryVectorSet(name = \"Spring 2\", parameter = \"DirectionVector1\", coord = \"y\", value = 1)";
            code += "\nelementTypeToGeometryAssign(name = \"Spring 2\", surfaces = 2)";
            ScriptManager.Instance.ExecuteScript(code, out _, false);

            // Spring 3 uses the curve variant with the same downward direction as Spring 1, and is
            // assigned to curve 5.
            code = "elementType(name = \"Spring 3\", type = \"SpringCurveType\", material = \"Spring1\")";
            code += "\nelementGeometryMaterialSet(name = \"Spring 3\", parameter = \"Material1\", material = \"Spring1\")";
            code += "\nelementGeometryMaterialSet(name = \"Spring 3\", parameter = \"Material2\", material = \"Spring1\")";
            code += "\nelementGeometryMaterialSet(name = \"Spring 3\", parameter = \"Material3\", material = \"Spring1\")";
            code += "\nelementGeometryVectorSet(name = \"Spring 3\", parameter = \"DirectionVector1\", coord = \"x\", value = 0)";
            code += "\nelementGeometryVectorSet(name = \"Spring 3\", parameter = \"DirectionVector1\", coord = \"z\", value = -1)";
            code += "\nelementTypeToGeometryAssign(name = \"Spring 3\", curves = 5)";
            ScriptManager.Instance.ExecuteScript(code, out _, false);

            // Both interface element types are only created with Interface1 and are not assigned
            // to any geometry.
            code = "elementType(name = \"Interface 2D\", type = \"Interface2D\", material = \"Interface1\")";
            ScriptManager.Instance.ExecuteScript(code, out _, false);

            code = "elementType(name = \"Interface 3D\", type = \"Interface3D\", material = \"Interface1\")";
            ScriptManager.Instance.ExecuteScript(code, out _, false);

            // BEGIN ANALYSIS CODE

            // LOADS

            var lc = new AmLoadCaseViewModel();
            // Three load cases are added with the view model's defaults. A fourth is then
            // configured before it is added.
            DataCenter.Instance.AmLoadCases.Add(lc.LoadCase);
            lc = new AmLoadCaseViewModel();
            DataCenter.Instance.AmLoadCases.Add(lc.LoadCase);
            lc = new AmLoadCaseViewModel();
            DataCenter.Instance.AmLoadCases.Add(lc.LoadCase);
            lc = new AmLoadCaseViewModel();
            // The fourth case is named "General" and given the General load type. The condition
            // script below refers to it by that name, so it must be added before that script runs.
            lc.LoadType = LoadType.General;
            lc.Name = "General";
            DataCenter.Instance.AmLoadCases.Add(lc.LoadCase);

            // Creates a GlobalShellNodes condition on curve 2 in load case "General".
            code = "condition(name = \"Global shell nodes\", subjectType = \"Curve\", conditionType = \"GlobalShellNodes\", loadCase = \"General\")";
            code += "\nconditionToGeometryAssign(name = \"Global shell nodes\", curves = 2)";
            ScriptManager.Instance.ExecuteScript(code, out _, false);

            // PARAMETERS

            var pars = new AmParametersViewModel();
            // A single parameters object with its view-model defaults is added to DataCenter.
            DataCenter.Instance.AmParameters.Add(pars.Parameters);

            // TASK STATIC

            var t = new AmTaskStatic();
            // The task view model wraps the new static task. Each active interval then gets all
            // load cases, using the cases that were added to DataCenter above. Steps and time are
            // recomputed only after that, and the task is stored last.
            var vt = new AmTaskViewModel(t, false);
            foreach (var vi in vt.ActiveIntervals) vi.AddAllLoadCasesExecute(true);
            vt.Task.UpdateStepsAndTime();
            DataCenter.Instance.AmTasks.Add(t);


            // Link ids are refreshed once, after all geometry and analysis objects are in
            // DataCenter.
            DataCenter.Instance.UpdateAllLinkIds();

            // The script history is cleared after setup, so the scripts run above do not stay in
            // it. The view is then fitted to the new model.
            ScriptManager.Instance.ClearHistory();
            Commands.ViewFitAllCommand.Instance.Execute(null);
        }



        /// <summary>
        /// Builds the plain cube, with no internal curves, and a single Beam 1D element type on
        /// nine of its twelve edges. It then changes the beam orientation vectors of several of
        /// those curves and adds the same analysis data as the other cube handlers.
        /// </summary>
        public static void CubeWithBeam1D_Click(object sender, RoutedEventArgs e)
        {
            initClear();
            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;

            // CUBE GEOMETRY

            var points = new GmPoint[]
            {
                new GmPoint(0,0,0,null),
                new GmPoint(1,0,0,null),
                new GmPoint(1,0,1,null),
                new GmPoint(0,0,1,null),
                new GmPoint(0,1,0,null),
                new GmPoint(1,1,0,null),
                new GmPoint(1,1,1,null),
                new GmPoint(0,1,1,null),
            };
            // Same eight corner points, twelve edges, six faces and one solid as the first cube,
            // minus the extra points 8 to 13 and the three internal curves.
            foreach (var point in points) DataCenter.Instance.GmPoints.Add(point, false);

            var curves = new GmLineCurve[]
            {
                new GmLineCurve(points[0], points[1], null, null),
                new GmLineCurve(points[1], points[2], null, null),
                new GmLineCurve(points[2], points[3], null, null),
                new GmLineCurve(points[3], points[0], null, null),
                new GmLineCurve(points[4], points[5], null, null),
                new GmLineCurve(points[5], points[6], null, null),
                new GmLineCurve(points[6], points[7], null, null),
                new GmLineCurve(points[7], points[4], null, null),
                new GmLineCurve(points[0], points[4], null, null),
                new GmLineCurve(points[1], points[5], null, null),
                new GmLineCurve(points[2], points[6], null, null),
                new GmLineCurve(points[3], points[7], null, null),
            };
            foreach (var curve in curves) DataCenter.Instance.GmCurves.Add(curve, false);

            var surfaces = new GmSurface[]
            {
                GmSurface.Create(new GmLineCurve[]{curves[0], curves[1], curves[2], curves[3]},null),
                GmSurface.Create(new GmLineCurve[]{curves[4], curves[5], curves[6], curves[7]},null),
                GmSurface.Create(new GmLineCurve[]{curves[0], curves[9], curves[4], curves[8]},null),
                GmSurface.Create(new GmLineCurve[]{curves[1], curves[10], curves[5], curves[9]},null),
                GmSurface.Create(new GmLineCurve[]{curves[2], curves[10], curves[6], curves[11]},null),
                GmSurface.Create(new GmLineCurve[]{curves[3], curves[11], curves[7], curves[8]},null),
            };
            foreach (var surface in surfaces) DataCenter.Instance.GmSurfaces.Add(surface, false);

            var solid = GmSolid.Create(surfaces, null);
            DataCenter.Instance.GmSolids.Add(solid, false);

            // MATERIALS

            string code = "material(name = \"Concrete1\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")" + "\n" +
                          "materialGeneratorRun(material = \"Concrete1\")";
            ScriptManager.Instance.ExecuteScript(code, out _, false);

            // The element type is moved to Curve targets with Beam1D geometry. Its reference width
            // and height are set to 0.1 and 0.2 before the raster and cell edits that follow.
            code = "elementType(name = \"Beam 1D\", type = \"BeamType\", material = \"Concrete1\")";
            code += "\nelementTypeEdit(name = \"Beam 1D\", parameter = \"TargetGmType\", value = \"Curve\")";
            code += "\nelementGeometryChange(name = \"Beam 1D\", geometryType = \"GeometryBeam1D\")";
            code += "\nelementTypeEdit(name = \"Beam 1D\", parameter = \"FEMeshQuadratic\", value = \"True\")";
            code += "\nelementGeometryEdit(name = \"Beam 1D\", parameter = \"ReferenceWidth\", value = 0.1)";
            code += "\nelementGeometryEdit(name = \"Beam 1D\", parameter = \"ReferenceHeight\", value = 0.2)";
            // The raster is 3 (isColumn True) by 4 (isColumn False), giving 12 cells. The six cell
            // indices below (4 to 11) are all below 12.
            code += "\nelementGeometryRasterSizeSet(name = \"Beam 1D\", isColumn = \"True\", value = 3, material = \"Concrete1\")";
            code += "\nelementGeometryRasterSizeSet(name = \"Beam 1D\", isColumn = \"False\", value = 4, material = \"Concrete1\")";
            // Each of the listed cells gets the material string "null", one cell per call.
            code += "\nelementGeometryMaterialToCellAssign(name = \"Beam 1D\", index = 4, material = \"null\")";
            code += "\nelementGeometryMaterialToCellAssign(name = \"Beam 1D\", index = 5, material = \"null\")";
            code += "\nelementGeometryMaterialToCellAssign(name = \"Beam 1D\", index = 7, material = \"null\")";
            code += "\nelementGeometryMaterialToCellAssign(name = \"Beam 1D\", index = 8, material = \"null\")";
            code += "\nelementGeometryMaterialToCellAssign(name = \"Beam 1D\", index = 10, material = \"null\")";
            code += "\nelementGeometryMaterialToCellAssign(name = \"Beam 1D\", index = 11, material = \"null\")";
            // LocalAxisZ is set to x = 1, z = 0. Its y component is not touched here.
            code += "\nelementGeometryVectorSet(name = \"Beam 1D\", parameter = \"LocalAxisZ\", coord = \"x\", value = 1)";
            code += "\nelementGeometryVectorSet(name = \"Beam 1D\", parameter = \"LocalAxisZ\", coord = \"z\", value = 0)";
            // The type is assigned to curves 1 to 9 in one call using a list. The other three
            // curves get no element type.
            code += "\nelementTypeToGeometryAssign(name = \"Beam 1D\", curves = [1, 2, 3, 4, 5, 6, 7, 8, 9])";
            ScriptManager.Instance.ExecuteScript(code, out _, false);

            //LET'S ASSIGN SOME FUNNY CURVE VECTORS

            var coding = new StringBuilder();
            // Every curve named in these commands (3 to 9) is one of the curves that got Beam 1D
            // just above. Curves 3, 5 and 7 get user-defined V3 vectors, and 4, 6, 8 and 9 get a
            // V1 direction setting. AppendLine ends each command with the platform newline rather
            // than the "\n" used in the other scripts.
            coding.AppendLine("curvesBeamVectorChange(curves = 3, mode = \"UserDefined\", manualV3 = [0, 0, -1])");
            coding.AppendLine("curvesBeamVectorChange(curves = 4, reverseV1Direction = \"Opposite\")");
            coding.AppendLine("curvesBeamVectorChange(curves = 5, mode = \"UserDefined\", manualV3 = [1, 2, 3])");
            coding.AppendLine("curvesBeamVectorChange(curves = 6, reverseV1Direction = \"Opposite\")");
            coding.AppendLine("curvesBeamVectorChange(curves = 7, mode = \"UserDefined\", manualV3 = [0, 1, 0])");
            coding.AppendLine("curvesBeamVectorChange(curves = 8, reverseV1Direction = \"Identical\")");
            coding.AppendLine("curvesBeamVectorChange(curves = 9, reverseV1Direction = \"Reversed\")");
            // This batch goes through ScriptExecuteCommand rather than
            // ScriptManager.ExecuteScript, and it runs after the beam type has been assigned to
            // those curves.
            Commands.ScriptExecuteCommand.Instance.Execute(coding.ToString());

            // BEGIN ANALYSIS CODE

            // LOADS

            var lc = new AmLoadCaseViewModel();
            DataCenter.Instance.AmLoadCases.Add(lc.LoadCase);
            lc = new AmLoadCaseViewModel();
            DataCenter.Instance.AmLoadCases.Add(lc.LoadCase);
            lc = new AmLoadCaseViewModel();
            DataCenter.Instance.AmLoadCases.Add(lc.LoadCase);
            lc = new AmLoadCaseViewModel();
            lc.LoadType = LoadType.General;
            // Unlike the first cube handler, the fourth load case is given the General type but no
            // name, and no condition refers to it.
            DataCenter.Instance.AmLoadCases.Add(lc.LoadCase);

            // PARAMETERS

            var pars = new AmParametersViewModel();
            DataCenter.Instance.AmParameters.Add(pars.Parameters);

            // TASK STATIC

            var t = new AmTaskStatic();
            var vt = new AmTaskViewModel(t, false);
            foreach (var vi in vt.ActiveIntervals) vi.AddAllLoadCasesExecute(true);
            vt.Task.UpdateStepsAndTime();
            DataCenter.Instance.AmTasks.Add(t);


            // Link ids are refreshed, the script history is cleared and the view is fitted, in the
            // same order as in the other cube handlers.
            DataCenter.Instance.UpdateAllLinkIds();

            ScriptManager.Instance.ClearHistory();
            Commands.ViewFitAllCommand.Instance.Execute(null);
        }



        /// <summary>
        /// Builds the plain cube with a single shell element type on all six faces, changes the
        /// shell vectors of five of those faces, and adds the same analysis data as the other cube
        /// handlers.
        /// </summary>
        public static void CubeWithShell2D_Click(object sender, RoutedEventArgs e)
        {
            initClear();
            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;

            // CUBE GEOMETRY

            var points = new GmPoint[]
            {
                new GmPoint(0,0,0,null),
                new GmPoint(1,0,0,null),
                new GmPoint(1,0,1,null),
                new GmPoint(0,0,1,null),
                new GmPoint(0,1,0,null),
                new GmPoint(1,1,0,null),
                new GmPoint(1,1,1,null),
                new GmPoint(0,1,1,null),
            };
            foreach (var point in points) DataCenter.Instance.GmPoints.Add(point, false);

            var curves = new GmLineCurve[]
            {
                new GmLineCurve(points[0], points[1], null, null),
                new GmLineCurve(points[1], points[2], null, null),
                new GmLineCurve(points[2], points[3], null, null),
                new GmLineCurve(points[3], points[0], null, null),
                new GmLineCurve(points[4], points[5], null, null),
                new GmLineCurve(points[5], points[6], null, null),
                new GmLineCurve(points[6], points[7], null, null),
                new GmLineCurve(points[7], points[4], null, null),
                new GmLineCurve(points[0], points[4], null, null),
                new GmLineCurve(points[1], points[5], null, null),
                new GmLineCurve(points[2], points[6], null, null),
                new GmLineCurve(points[3], points[7], null, null),
            };
            foreach (var curve in curves) DataCenter.Instance.GmCurves.Add(curve, false);

            var surfaces = new GmSurface[]
            {
                GmSurface.Create(new GmLineCurve[]{curves[0], curves[1], curves[2], curves[3]},null),
                GmSurface.Create(new GmLineCurve[]{curves[4], curves[5], curves[6], curves[7]},null),
                GmSurface.Create(new GmLineCurve[]{curves[0], curves[9], curves[4], curves[8]},null),
                GmSurface.Create(new GmLineCurve[]{curves[1], curves[10], curves[5], curves[9]},null),
                GmSurface.Create(new GmLineCurve[]{curves[2], curves[10], curves[6], curves[11]},null),
                GmSurface.Create(new GmLineCurve[]{curves[3], curves[11], curves[7], curves[8]},null),
            };
            foreach (var surface in surfaces) DataCenter.Instance.GmSurfaces.Add(surface, false);

            var solid = GmSolid.Create(surfaces, null);
            DataCenter.Instance.GmSolids.Add(solid, false);

            // MATERIALS

            string code = "material(name = \"Concrete1\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")" + "\n" +
                          "materialGeneratorRun(material = \"Concrete1\")";
            ScriptManager.Instance.ExecuteScript(code, out _, false);

            // The element type is moved to Surface targets with shell geometry and quadratic
            // meshing, and is then assigned to surfaces 1 to 6 in one call. This covers every face
            // added above.
            code = "elementType(name = \"Shell 2D\", type = \"SlabType\", material = \"Concrete1\")";
            code += "\nelementTypeEdit(name = \"Shell 2D\", parameter = \"TargetGmType\", value = \"Surface\")";
            code += "\nelementGeometryChange(name = \"Shell 2D\", geometryType = \"GeometryShell2D\")";
            code += "\nelementTypeEdit(name = \"Shell 2D\", parameter = \"FEMeshQuadratic\", value = \"True\")";
            code += "\nelementTypeToGeometryAssign(name = \"Shell 2D\", surfaces = [1, 2, 3, 4, 5, 6])";
            ScriptManager.Instance.ExecuteScript(code, out _, false);

            // LET'S ASSIGN SOME FUNNY SHELL VECTORS

            var coding = new StringBuilder();
            // These commands touch surfaces 2 to 6, which all carry Shell 2D after the assignment
            // above. Surfaces 2 and 3 get a normal-direction setting; 4 uses an automatic V1,
            // while 5 and 6 get manual V1 vectors.
            coding.AppendLine("surfacesShellVectorChange(surfaces = 2, reverseNormalDirection = \"Opposite\")");
            coding.AppendLine("surfacesShellVectorChange(surfaces = 3, reverseNormalDirection = \"Identical\")");
            coding.AppendLine("surfacesShellVectorChange(surfaces = 4, mode = \"UserDefined\", automaticV1 = \"True\")");
            coding.AppendLine("surfacesShellVectorChange(surfaces = 5, mode = \"UserDefined\", manualV1 = [4, 5, 6])");
            coding.AppendLine("surfacesShellVectorChange(surfaces = 6, mode = \"UserDefined\", manualV1 = [0, -1, 0])");
            // As in the Beam1D handler, the batch runs through ScriptExecuteCommand after the
            // shell type has been assigned.
            Commands.ScriptExecuteCommand.Instance.Execute(coding.ToString());

            // BEGIN ANALYSIS CODE

            // LOADS

            var lc = new AmLoadCaseViewModel();
            // The load cases, parameters and static task are set up exactly as in the Beam1D
            // handler, including the unnamed General case.
            DataCenter.Instance.AmLoadCases.Add(lc.LoadCase);
            lc = new AmLoadCaseViewModel();
            DataCenter.Instance.AmLoadCases.Add(lc.LoadCase);
            lc = new AmLoadCaseViewModel();
            DataCenter.Instance.AmLoadCases.Add(lc.LoadCase);
            lc = new AmLoadCaseViewModel();
            lc.LoadType = LoadType.General;
            DataCenter.Instance.AmLoadCases.Add(lc.LoadCase);

            // PARAMETERS

            var pars = new AmParametersViewModel();
            DataCenter.Instance.AmParameters.Add(pars.Parameters);

            // TASK STATIC

            var t = new AmTaskStatic();
            // As in the other cube handlers, load cases are attached to each active interval
            // before steps and time are recomputed and the task is stored.
            var vt = new AmTaskViewModel(t, false);
            foreach (var vi in vt.ActiveIntervals) vi.AddAllLoadCasesExecute(true);
            vt.Task.UpdateStepsAndTime();
            DataCenter.Instance.AmTasks.Add(t);


            // The final refresh, history clear and view fit happen after all objects are in
            // DataCenter.
            DataCenter.Instance.UpdateAllLinkIds();

            ScriptManager.Instance.ClearHistory();
            Commands.ViewFitAllCommand.Instance.Execute(null);
        }
    }
}
