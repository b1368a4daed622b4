/*
 * Builds small test models in the shared DataCenter from code. Each handler first calls initClear.
 * It then adds points, then line curves between those points, then four-curve surfaces bounded by
 * those curves, and each object type is registered only after the objects it is built from.
 * OneCubeItem_Click goes further and makes a full static analysis setup: a solid, materials
 * defined through ScriptManager script text, load cases, a parameter set and a static task whose
 * intervals receive the load cases. Both handlers call UpdateAllLinkIds once everything is added,
 * then fit the view.
 */
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.Tests
{
    public static partial class TestTA
    {
        /// <summary>
        /// Builds one unit cube as a complete static model: geometry down to a solid, six
        /// materials, four load cases, one parameter set and a static task.
        /// </summary>
        public static void OneCubeItem_Click(object sender, RoutedEventArgs e)
        {
            initClear();

            // Static is set here to match the AmTaskStatic created further down.
            ProjectSettings.Instance.AnalysisType = AtenaStudio.Common.AnalysisType.Static;

            // Corners of the unit cube: indices 0–3 lie in the plane y = 0 and 4–7 repeat them at
            // y = 1, so point i+4 sits over point i along y; e.g. point 1 (1,0,0) pairs with point
            // 5 (1,1,0).
            var points = new GmPoint[8]
            {
                new GmPoint(0, 0, 0),
                new GmPoint(1, 0, 0),
                new GmPoint(1, 0, 1),
                new GmPoint(0, 0, 1),
                new GmPoint(0, 1, 0),
                new GmPoint(1, 1, 0),
                new GmPoint(1, 1, 1),
                new GmPoint(0, 1, 1),
            };

            // Points go into DataCenter before any curve is built on them.
            foreach (var pt in points)
                DataCenter.Instance.GmPoints.Add(pt);

            // Twelve edges: 0–3 close the ring at y = 0 (p0→p1→p2→p3→p0), 4–7 close the ring at y
            // = 1, and 8–11 join point i to point i+4.
            var curves = new GmLineCurve[12]
            {
                new GmLineCurve(points[0], points[1]),
                new GmLineCurve(points[1], points[2]),
                new GmLineCurve(points[2], points[3]),
                new GmLineCurve(points[3], points[0]),

                new GmLineCurve(points[4], points[5]),
                new GmLineCurve(points[5], points[6]),
                new GmLineCurve(points[6], points[7]),
                new GmLineCurve(points[7], points[4]),

                new GmLineCurve(points[0], points[4]),
                new GmLineCurve(points[1], points[5]),
                new GmLineCurve(points[2], points[6]),
                new GmLineCurve(points[3], points[7]),
            };
            foreach (var curve in curves)
                DataCenter.Instance.GmCurves.Add(curve);

            // Each face is a closed loop of four curves listed around its boundary, some used
            // against their stored direction; e.g. {0, 9, 4, 8} runs p0→p1→p5→p4→p0 and is the
            // face z = 0. In order the faces are y = 0, y = 1, z = 0, x = 1, z = 1 and x = 0, and
            // every edge lies in exactly two of them.
            var surfaces = new GmSurface[6]
            {
                GmSurface.Create(new GmLineCurve[] { curves[0], curves[1], curves[2], curves[3]}),
                GmSurface.Create(new GmLineCurve[] { curves[4], curves[5], curves[6], curves[7]}),
                GmSurface.Create(new GmLineCurve[] { curves[0], curves[9], curves[4], curves[8]}),
                GmSurface.Create(new GmLineCurve[] { curves[1], curves[10], curves[5], curves[9]}),
                GmSurface.Create(new GmLineCurve[] { curves[2], curves[10], curves[6], curves[11]}),
                GmSurface.Create(new GmLineCurve[] { curves[3], curves[11], curves[7], curves[8]}),
            };
            foreach (var surface in surfaces)
                DataCenter.Instance.GmSurfaces.Add(surface);

            // The solid is created from all six faces, which together close the cube.
            var solid = GmSolid.Create(surfaces);
            DataCenter.Instance.GmSolids.Add(solid);

            string scriptText;
            // Each material is defined by newline-separated script commands: material creates it
            // from a prototype and generator, and materialGeneratorRun names the same material
            // string. That string can hold a space, as "Concrete 2" does.
            scriptText = "material(name = \"Concrete1\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")" +
                "\nmaterialGeneratorRun(material = \"Concrete1\")";
            ScriptManager.Instance.ExecuteScript(scriptText, out object _, false);
            // For Concrete 2 the generator is changed with materialGeneratorSet, naming a
            // different prototype, between creation and the run.
            scriptText = "material(name = \"Concrete 2\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")\n";
            scriptText += "materialGeneratorSet(name = \"Concrete 2\", prototype = \"CC3DNonLinCementitious3\", generator = \"EuroCode 2\")\n";
            scriptText += "materialGeneratorRun(material = \"Concrete 2\")";
            ScriptManager.Instance.ExecuteScript(scriptText, out object _, false);
            scriptText = "material(name = \"Interface1\", prototype = \"Interface\", generator = \"Main\")" +
                "\nmaterialGeneratorRun(material = \"Interface1\")";
            ScriptManager.Instance.ExecuteScript(scriptText, out object _, false);
            scriptText = "material(name = \"Spring1\", prototype = \"Spring\", generator = \"Main\")" +
                "\nmaterialGeneratorRun(material = \"Spring1\")";
            ScriptManager.Instance.ExecuteScript(scriptText, out object _, false);
            // Generator parameters are edited by their displayed names, and every edit comes
            // before materialGeneratorRun in the same script.
            scriptText = "material(name = \"Reinforcement1\", prototype = \"CCReinforcement\", generator = \"EuroCode 2\")";
            scriptText += "\nmaterialGeneratorEdit(material = \"Reinforcement1\", parameter = \"Epsilon u_k\", value = 0.025)";
            scriptText += "\nmaterialGeneratorEdit(material = \"Reinforcement1\", parameter = \"Parameter k\", value = 1.05)";
            scriptText += "\nmaterialGeneratorRun(material = \"Reinforcement1\")";
            ScriptManager.Instance.ExecuteScript(scriptText, out object _, false);
            // Reinforcement2 repeats Reinforcement1's two edits and also sets the type of
            // reinforcement to Tendon.
            scriptText = "material(name = \"Reinforcement2\", prototype = \"CCReinforcement\", generator = \"EuroCode 2\")";
            scriptText += "\nmaterialGeneratorEdit(material = \"Reinforcement2\", parameter = \"Epsilon u_k\", value = 0.025)";
            scriptText += "\nmaterialGeneratorEdit(material = \"Reinforcement2\", parameter = \"Parameter k\", value = 1.05)";
            scriptText += "\nmaterialGeneratorEdit(material = \"Reinforcement2\", parameter = \"Type of reinforcement\", value = \"Tendon\")";
            scriptText += "\nmaterialGeneratorRun(material = \"Reinforcement2\")";
            ScriptManager.Instance.ExecuteScript(scriptText, out object _, false);

            // Each load case comes from a fresh AmLoadCaseViewModel, and only its LoadCase is
            // added; the first three keep default settings.
            var loadCaseAm = new AmLoadCaseViewModel();
            DataCenter.Instance.AmLoadCases.Add(loadCaseAm.LoadCase, true);

            loadCaseAm = new AmLoadCaseViewModel();
            DataCenter.Instance.AmLoadCases.Add(loadCaseAm.LoadCase, true);

            loadCaseAm = new AmLoadCaseViewModel();
            DataCenter.Instance.AmLoadCases.Add(loadCaseAm.LoadCase, true);

            // The fourth case is switched to prestressing through the view model's initializer
            // before its LoadCase is added.
            loadCaseAm = new AmLoadCaseViewModel
            {
                LoadType = LoadType.Prestressing
            };
            DataCenter.Instance.AmLoadCases.Add(loadCaseAm.LoadCase, true);

            // One parameter set is added, taken from a new AmParametersViewModel the same way as
            // the load cases.
            var paramsAm = new AmParametersViewModel();
            DataCenter.Instance.AmParameters.Add(paramsAm.Parameters, true);


            // The static task is wrapped in a view model so that its active intervals can be
            // filled.
            var analysisAm = new Data.AnalyticModel.AmTaskStatic();

            var analysisVM = new AmTaskViewModel(analysisAm, false);

            // AddAllLoadCasesExecute runs for every active interval only after all four load cases
            // are in DataCenter.
            foreach (var intervalVm in analysisVM.ActiveIntervals)
            {
                intervalVm.AddAllLoadCasesExecute(true);
            }

            // Steps and time are recomputed after the intervals are filled and before the task is
            // added to DataCenter.
            analysisVM.Task.UpdateStepsAndTime();
            DataCenter.Instance.AmTasks.Add(analysisAm, true);


            // Pri vytváraní testovacích modelov nie je potrebné ukladať a používať ID nodov/bodov, ale LinkId.
            // Linkovanie si môžete pozrieť v metódach, ktoré sú spustené v 'GlavneOkno_Loaded' (analysis.LinkIds, pp.LinkIds, ...). 
            DataCenter.Instance.UpdateAllLinkIds();

            // Called after every script above has run.
            ScriptManager.Instance.ClearHistory();

            // Fits the view to the newly built model; the command is given null as its parameter.
            Commands.ViewFitAllCommand.Instance.Execute(null);
        }

        /// <summary>
        /// Builds three unit cubes that share faces and edges. Cube one spans x 0–1, cube two spans
        /// x 1–2 over the same y range, and cube three spans x 1–2 and y −1–0. Only points, curves
        /// and surfaces are added: no solid, material, load case or task, and the analysis type is
        /// left as it is.
        /// </summary>
        private static void ThreeCubesItem_Click(object sender, RoutedEventArgs e)
        {
            initClear();

            // Points 0–7 repeat the single cube; 8–11 are the x = 2 corners for y = 0 and y = 1,
            // and 12–15 form the ring at y = −1 spanning x 1–2.
            var points = new GmPoint[16]
            {
                new GmPoint(0, 0, 0),
                new GmPoint(1, 0, 0),
                new GmPoint(1, 0, 1),
                new GmPoint(0, 0, 1),
                new GmPoint(0, 1, 0),
                new GmPoint(1, 1, 0),
                new GmPoint(1, 1, 1),
                new GmPoint(0, 1, 1),
                new GmPoint(2, 0, 0),
                new GmPoint(2, 0, 1),
                new GmPoint(2, 1, 0),
                new GmPoint(2, 1, 1),
                new GmPoint(1, -1, 0),
                new GmPoint(2, -1, 0),
                new GmPoint(2, -1, 1),
                new GmPoint(1, -1, 1),
            };

            foreach (var pt in points)
                DataCenter.Instance.GmPoints.Add(pt, true);

            /*
             * Kocka prva: [0-7]
             * Kocka druha: [1-11]
             * Kocka tretia: [12-15]
             */
            var curves = new GmLineCurve[28]
            {
                new GmLineCurve(points[0], points[1]),
                new GmLineCurve(points[1], points[2]),
                new GmLineCurve(points[2], points[3]),
                new GmLineCurve(points[3], points[0]),

                new GmLineCurve(points[4], points[5]),
                new GmLineCurve(points[5], points[6]),
                new GmLineCurve(points[6], points[7]),
                new GmLineCurve(points[7], points[4]),

                new GmLineCurve(points[0], points[4]),
                new GmLineCurve(points[1], points[5]),
                new GmLineCurve(points[2], points[6]),
                new GmLineCurve(points[3], points[7]),

                new GmLineCurve(points[1], points[8]),
                new GmLineCurve(points[8], points[9]),
                new GmLineCurve(points[9], points[2]),
                new GmLineCurve(points[5], points[10]),

                new GmLineCurve(points[10], points[11]),
                new GmLineCurve(points[11], points[6]),
                new GmLineCurve(points[8], points[10]),
                new GmLineCurve(points[9], points[11]),

                new GmLineCurve(points[12], points[13]),
                new GmLineCurve(points[13], points[14]),
                new GmLineCurve(points[14], points[15]),
                new GmLineCurve(points[15], points[12]),

                new GmLineCurve(points[12], points[1]),
                new GmLineCurve(points[13], points[8]),
                new GmLineCurve(points[14], points[9]),
                new GmLineCurve(points[15], points[2]),
            };

            // Curves 0–11 repeat cube one. 12–19 are cube two's new edges (e.g. 12 is p1→p8, 18 is
            // p8→p10). 20–23 close the ring at y = −1, and 24–27 join that ring to points 1, 8, 9
            // and 2.
            foreach (var curve in curves)
                DataCenter.Instance.GmCurves.Add(curve, true);

            // Sixteen faces in all. Cube two adds five, because its x = 1 face is cube one's
            // surface built from curves 1, 10, 5 and 9 and is not repeated. The second group ends
            // with the y = −1 face of cube three, built from curves 20–23. Cube three's y = 0 face
            // is the first surface of that group, shared with cube two, so cube three also adds
            // only five.
            var surfaces = new GmSurface[16]
            {
                // One cube
                GmSurface.Create(new GmLineCurve[] { curves[0], curves[1], curves[2], curves[3]}),
                GmSurface.Create(new GmLineCurve[] { curves[4], curves[5], curves[6], curves[7]}),
                GmSurface.Create(new GmLineCurve[] { curves[0], curves[9], curves[4], curves[8]}),
                GmSurface.Create(new GmLineCurve[] { curves[1], curves[10], curves[5], curves[9]}),
                GmSurface.Create(new GmLineCurve[] { curves[2], curves[10], curves[6], curves[11]}),
                GmSurface.Create(new GmLineCurve[] { curves[3], curves[11], curves[7], curves[8]}),

                // Two cube
                GmSurface.Create(new GmLineCurve[] { curves[12], curves[13], curves[14], curves[1]}),
                GmSurface.Create(new GmLineCurve[] { curves[15], curves[16], curves[17], curves[5]}),
                GmSurface.Create(new GmLineCurve[] { curves[12], curves[18], curves[15], curves[9]}),
                GmSurface.Create(new GmLineCurve[] { curves[13], curves[19], curves[16], curves[18]}),
                GmSurface.Create(new GmLineCurve[] { curves[14], curves[19], curves[17], curves[10]}),
                GmSurface.Create(new GmLineCurve[] { curves[20], curves[21], curves[22], curves[23]}),

                // Three cube
                GmSurface.Create(new GmLineCurve[] { curves[20], curves[25], curves[12], curves[24]}),
                GmSurface.Create(new GmLineCurve[] { curves[21], curves[26], curves[13], curves[25]}),
                GmSurface.Create(new GmLineCurve[] { curves[22], curves[26], curves[14], curves[27]}),
                GmSurface.Create(new GmLineCurve[] { curves[23], curves[27], curves[1], curves[24]}),
            };

            foreach (var surface in surfaces)
                DataCenter.Instance.GmSurfaces.Add(surface, true);

            // Called once, after all points, curves and surfaces are in DataCenter, as in
            // OneCubeItem_Click.
            DataCenter.Instance.UpdateAllLinkIds();

            // Fits the view to the three cubes; unlike OneCubeItem_Click, the script history is
            // not cleared first.
            Commands.ViewFitAllCommand.Instance.Execute(null);
        }
    }
}
