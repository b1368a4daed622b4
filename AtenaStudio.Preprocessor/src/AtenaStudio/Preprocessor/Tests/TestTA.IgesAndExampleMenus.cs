/*
 * Builds test and example content for the preprocessor's menus. Some click handlers clear the
 * model and fill the shared DataCenter collections with hand-made points, line curves and
 * surfaces. Others import bundled IGES files, run or load scripts, or open a dialog, and small
 * helpers attach these handlers to a parent MenuItem. Geometry handlers keep one order: initClear,
 * then points, then curves that hold those same point objects, then surfaces made from those
 * curves, and finally UpdateAllLinkIds and a fit-all of the view.
 */
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.UserInterface;
using ICSharpCode.AvalonEdit.Document;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Security.Policy;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using Xceed.Wpf.Toolkit;
using Menu = System.Windows.Controls.Menu;
using MenuItem = System.Windows.Controls.MenuItem;
using Timer = System.Windows.Forms.Timer;
using Utils = AtenaStudio.Utils;
using Vector = System.Windows.Vector;

namespace AtenaStudio.Preprocessor.Tests
{
    //! [Main test data]
    public static partial class TestTA
    {
        /// <summary>
        /// Builds three unit squares that share edges: square 0 (nodes 0-1-2-3) spans x 0..1,
        /// square 1 (nodes 1-4-5-2) spans x 1..2, and square 2 (nodes 1-4-6-7) spans x 1..2 and y
        /// -1..0, so every face has its own points and lines but reuses neighbouring ones.
        /// </summary>
        private static void ThreeSquaresItem_Click(object sender, RoutedEventArgs e)
        {
            // Runs first so the new entities are not mixed with what was in the model before.
            initClear();        // inicializace

            //! [create nodes]
            var nodes = new GmPoint[]
            {
                new GmPoint(0.0, 0.0, 0.0), //0
                new GmPoint(1.0, 0.0, 0.0), //1
                new GmPoint(1.0, 1.0, 0.0), //2
                new GmPoint(0.0, 1.0, 0.0), //3

                new GmPoint(2.0, 0.0, 0.0), //4
                new GmPoint(2.0, 1.0, 0.0), //5
                new GmPoint(2.0, -1.0, 0.0), //6
                new GmPoint(1.0, -1.0, 0.0), //7
            };

            // Points go into DataCenter before the curves that hold them, following the
            // points-then-curves-then-surfaces order.
            foreach (var item in nodes)
                DataCenter.Instance.GmPoints.Add(item);

            //! [create nodes]

            //! [create lines]
            var lines = new GmLineCurve[]
            {
                new GmLineCurve(nodes[0], nodes[1]), //0
                new GmLineCurve(nodes[1], nodes[2]), //1
                new GmLineCurve(nodes[2], nodes[3]), //2
                new GmLineCurve(nodes[3], nodes[0]), //3

                new GmLineCurve(nodes[1], nodes[4]), //4
                new GmLineCurve(nodes[4], nodes[5]), //5
                new GmLineCurve(nodes[5], nodes[2]), //6
                new GmLineCurve(nodes[4], nodes[6]), //7
                new GmLineCurve(nodes[6], nodes[7]), //8
                new GmLineCurve(nodes[7], nodes[1]), //9
            };

            foreach (var item in lines)
                DataCenter.Instance.GmCurves.Add(item);
            //! [create lines]

            //! [create faces]
            var faces = new GmSurface[]
            {
                GmSurface.Create(new GmLineCurve[] { lines[0], lines[1], lines[2], lines[3] }), //0
                GmSurface.Create(new GmLineCurve[] { lines[4], lines[5], lines[6], lines[1] }), //1
                GmSurface.Create(new GmLineCurve[] { lines[9], lines[8], lines[7], lines[4] }) //2
            };

            foreach (var item in faces)
                DataCenter.Instance.GmSurfaces.Add(item);
            //! [create faces]

            DataCenter.Instance.UpdateAllLinkIds();
            // Called only after all points, curves and surfaces are in DataCenter and
            // UpdateAllLinkIds has run, so the fit covers the whole new model.
            ViewFitAllCommand.Instance.Execute(null);

        }
        /// <summary>
        /// Makes curves with no surfaces: a triangle of nodes 0, 1 and 2, plus two open segments
        /// from (3,0) and to (2,2). Node 2 therefore ends up in four lines.
        /// </summary>
        private static void LineSegments_Click(object sender, RoutedEventArgs e)
        {
            // Clears the model the same way the other geometry examples do, before any point is
            // added.
            initClear();

            // body
            var nodes = new GmPoint[]
            {
                new GmPoint(1.0, 1.0, 0.0),
                new GmPoint(0.0, 1.0, 0.0),
                new GmPoint(1.0, 0.0, 0.0),
                new GmPoint(3, 0, 0),
                new GmPoint(2, 2, 0)
            };

            // The points must be in DataCenter before the lines that hold them are added.
            foreach (var n in nodes)
                DataCenter.Instance.GmPoints.Add(n);

            // The last two lines share node 2 with the triangle but close no loop, so they stay
            // free segments.
            var lines = new GmLineCurve[]
            {
                new GmLineCurve(nodes[0],nodes[1]),
                new GmLineCurve(nodes[1],nodes[2]),
                new GmLineCurve(nodes[2],nodes[0]),
                new GmLineCurve(nodes[3],nodes[2]),
                new GmLineCurve(nodes[2],nodes[4]),
            };

            // Only curves are added here; no GmSurface.Create call is made.
            foreach (var item in lines)
                DataCenter.Instance.GmCurves.Add(item);

            // Runs after all entities are added, as in the other geometry examples.
            DataCenter.Instance.UpdateAllLinkIds();
            // Fits the view only after the new geometry is in place.
            ViewFitAllCommand.Instance.Execute(null);
        }
        private static void OneCubeOnlyLinesItem_Click(object sender, RoutedEventArgs e)
        {

            // Clears the previous model before the cube is built.
            initClear();        // inicializace

            //! [create nodes]
            var nodes = new GmPoint[]
            {
                new GmPoint(0.0, 0.0, 0.0), //0
                new GmPoint(1.0, 0.0, 0.0), //1
                new GmPoint(1.0, 0.0, 1.0), //2
                new GmPoint(0.0, 0.0, 1.0), //3
                new GmPoint(0.0, 1.0, 0.0), //4
                new GmPoint(1.0, 1.0, 0.0), //5
                new GmPoint(1.0, 1.0, 1.0), //6
                new GmPoint(0.0, 1.0, 1.0)  //7
            };

            // Adds all eight corners before any edge that holds them.
            foreach (var item in nodes)
                DataCenter.Instance.GmPoints.Add(item);

            //! [create nodes]

            //! [create lines]
            var lines = new GmLineCurve[]
            {
                new GmLineCurve(nodes[0], nodes[1]), // 0
                new GmLineCurve(nodes[1], nodes[2]), // 1
                new GmLineCurve(nodes[2], nodes[3]), // 2
                new GmLineCurve(nodes[3], nodes[0]), // 3
                new GmLineCurve(nodes[4], nodes[5]), // 4
                new GmLineCurve(nodes[5], nodes[6]), // 5
                new GmLineCurve(nodes[6], nodes[7]), // 6
                new GmLineCurve(nodes[7], nodes[4]), // 7

                new GmLineCurve(nodes[0], nodes[4]), // 8
                new GmLineCurve(nodes[1], nodes[5]), // 9
                new GmLineCurve(nodes[2], nodes[6]), // 10
                new GmLineCurve(nodes[3], nodes[7]), // 11

            };

            // Adds all twelve edges; no surfaces are created.
            foreach (var item in lines)
                DataCenter.Instance.GmCurves.Add(item);
            //! [create lines]

            DataCenter.Instance.UpdateAllLinkIds();
            // Fits the view after UpdateAllLinkIds has run.
            ViewFitAllCommand.Instance.Execute(null);
        }

        /// <summary>
        /// Mixes two ways of building geometry: helper methods that create arcs, then script
        /// commands run through the console. The arc helpers run first, so the script's numeric
        /// point ids can refer to entities that already exist.
        /// </summary>
        private static void SurfacesFrom4GeneralCurvesItem_Click(object sender, RoutedEventArgs e)
        {
            initClear();        // inicializace  

            // Each helper call adds its own set of arcs to the cleared model.
            CreateSameArcs();

            CreateDifferentArcs1();
            CreateDifferentArcs2();

            // The script text is built line by line and sent as one string, so all four commands
            // run in a single Execute call.
            var sb = new StringBuilder();

            // A plain number as a startPoint or endPoint is an id of an existing entity, while a
            // bracketed triple gives coordinates. Each command starts where the previous "# id"
            // marks, and the chain ends at id 9.
            sb.AppendLine("line(startPoint = 10, endPoint = [0.7, -1.5, 0]) # id = 13");
            sb.AppendLine("line(startPoint = 13, endPoint = [-1.8, -2.4, 0]) # id = 14");
            sb.AppendLine("line(startPoint = 14, endPoint = [-5, -0.2, 0]) # id = 15");
            sb.AppendLine("line(startPoint = 15, endPoint = 9) # id = 16");

            // Unlike the hand-built examples, nothing is added to DataCenter here and
            // UpdateAllLinkIds is not called.
            ScriptExecuteCommand.Instance.Execute(sb.ToString()); // executes strings in the console in the output window
            
            // Redraws instead of running ViewFitAllCommand, so the view is not refit to the new
            // geometry.
            PreWindowManager.Instance.RedrawAllViewports(false, true); // redraws viewports
        }

        /// <summary>
        /// Adds one "IGES import" submenu to the given item, with one entry per bundled IGES file.
        /// Entries appear in the order they are added, not in the order of the item variable
        /// numbers.
        /// </summary>
        private static void createSubMenusToIGES(MenuItem menuItem)
        {
            MenuItem itemSub = new MenuItem();
            itemSub.Header = "IGES import";
            menuItem.Items.Add(itemSub);

            MenuItem item1 = new MenuItem();
            item1.Header = "Cube";
            item1.Click += ImportIgesCube_Click;
            itemSub.Items.Add(item1);

            MenuItem item2 = new MenuItem();
            item2.Header = "L-bar";
            item2.Click += ImportIgesLBar_Click;
            itemSub.Items.Add(item2);

            MenuItem item9 = new MenuItem();
            item9.Header = "Shear wall cash";
            item9.Click += ImportIgesShearWallCASH_Click;
            itemSub.Items.Add(item9);

            MenuItem item10 = new MenuItem();
            item10.Header = "Shear beam 3d";
            item10.Click += ImportIgesShearbeam3d_Click;
            itemSub.Items.Add(item10);

            MenuItem item3 = new MenuItem();
            item3.Header = "B-spline";
            item3.Click += ImportIgesBSpline_Click;
            itemSub.Items.Add(item3);

            MenuItem item4 = new MenuItem();
            item4.Header = "Tubbing";
            item4.Click += ImportIgesTubbing_Click;
            itemSub.Items.Add(item4);

            MenuItem item5 = new MenuItem();
            item5.Header = "Tunnel with holes";
            item5.Click += ImportIgesTunnel_Click;
            itemSub.Items.Add(item5);
        }
        /// <summary>
        /// The file name is joined to the examples folder by plain concatenation, so the folder
        /// value must already end with a path separator. The tuple passes the format tag, the bare
        /// file name and the full path.
        /// </summary>
        private static void importIges(string fileName)
        {
            string s = AppFoldersHelper.PreprocessorIgesExamplesFolder + fileName;
            ImportCommand.Instance.Execute(new Tuple<string, string, string>("IGES", fileName, s));
        }
        private static void ImportIgesShearbeam3d_Click(object sender, RoutedEventArgs e)
        {
            // Each handler only passes its own file name to importIges.
            importIges("Shearbeam3d.igs");
        }
        public static void ImportIgesCube_Click(object sender, RoutedEventArgs e)
        {
            importIges("cube.igs");
        }
        private static void ImportIgesLBar_Click(object sender, RoutedEventArgs e)
        {
            importIges("LBar.igs");
        }
        private static void ImportIgesTunnel_Click(object sender, RoutedEventArgs e)
        {
            importIges("tunnel.igs");
        }
        private static void ImportIgesBSpline_Click(object sender, RoutedEventArgs e)
        {
            importIges("spline.igs");
        }
        public static void ImportIgesTubbing_Click(object sender, RoutedEventArgs e)
        {
            importIges("tubbing.igs");
        }
        private static void ImportIgesShearWallCASH_Click(object sender, RoutedEventArgs e)
        {
            importIges("ShearWallCASH.igs");
        }

        /// <summary>
        /// Adds an "Industrial floor" submenu with a tetrahedron entry and a hexahedron entry, each
        /// tied to its own script file.
        /// </summary>
        private static void createSubmenusToIndustrialFloor(MenuItem menuItem)
        {
            MenuItem itemSub = new MenuItem();
            itemSub.Header = "Industrial floor";
            menuItem.Items.Add(itemSub);

            MenuItem item1 = new MenuItem();
            item1.Header = "Industrial floor - tetrahedrons";
            item1.Click += IndustrialFloorTetrahedronsItem_Click;
            itemSub.Items.Add(item1);

            MenuItem item2 = new MenuItem();
            item2.Header = "Industrial floor - hexahedrons";
            item2.Click += IndustrialFloorHexahedronsItem_Click;
            itemSub.Items.Add(item2);
        }
        /// <summary>
        /// Clears the model, loads a script file into the script window and brings that window
        /// forward. The script is not run here; the user runs it from the window.
        /// </summary>
        private static void IndustrialFloorTetrahedronsItem_Click(object sender, RoutedEventArgs e)
        {
            initClear();
            // File.ReadAllText throws if the file is missing, and at that point the model has
            // already been cleared.
            string script = System.IO.File.ReadAllText(AppFoldersHelper.PreprocessorScriptModelsFolder + @"industrial_floor_tetrahedrons_script.txt");

            var scriptWindow = PreWindowManager.Instance.ScriptWindowVM;
            scriptWindow.UserScript = script;
            PreWindowManager.Instance.FocusAnchorableWindow(scriptWindow);
        }
        /// <summary>
        /// Works the same way as the tetrahedron handler and differs only in the script file it
        /// loads.
        /// </summary>
        private static void IndustrialFloorHexahedronsItem_Click(object sender, RoutedEventArgs e)
        {
            initClear();
            string script = System.IO.File.ReadAllText(AppFoldersHelper.PreprocessorScriptModelsFolder + "industrial_floor_hexahedrons_script.txt");

            var scriptWindow = PreWindowManager.Instance.ScriptWindowVM;
            scriptWindow.UserScript = script;
            PreWindowManager.Instance.FocusAnchorableWindow(scriptWindow);
        }

        /// <summary>
        /// Adds a single entry with no children, so its own Click opens the window directly.
        /// </summary>
        private static void createSubmenusToTemperatureGeolocator(MenuItem menuItem)
        {
            MenuItem itemSub = new MenuItem();
            itemSub.Header = "Temperature geolocator";
            menuItem.Items.Add(itemSub);
            itemSub.Click += MainItem_Click;
        }
        private static void MainItem_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog is modal: the handler does not return until the window is closed.
            var window = new TemperatureGeolocatorTestWindow();
            window.ShowDialog();
        }

        /// <summary>
        /// Adds a submenu with four ShearBeam3D analysis variants, each one a thin handler that
        /// calls the matching ShearBeam_ method.
        /// </summary>
        private static void createSubmenusToShearbeam(MenuItem menuItem)
        {
            MenuItem itemSub = new MenuItem();
            itemSub.Header = "ShearBeam 3D - polygonal";
            menuItem.Items.Add(itemSub);

            MenuItem item1 = new MenuItem();
            item1.Header = "ShearBeam3D - static";
            item1.Click += ShearBeamStatic_Click;
            itemSub.Items.Add(item1);

            MenuItem item2 = new MenuItem();
            item2.Header = "ShearBeam3D - dynamic";
            item2.Click += ShearBeamDynamic_Click;
            itemSub.Items.Add(item2);

            MenuItem item3 = new MenuItem();
            item3.Header = "ShearBeam3D - creep";
            item3.Click += ShearBeamCreep_Click;
            itemSub.Items.Add(item3);

            MenuItem item4 = new MenuItem();
            item4.Header = "ShearBeam3D - transport";
            item4.Click += ShearBeamTransportItem_Click;
            itemSub.Items.Add(item4);
        }
        private static void ShearBeamTransportItem_Click(object sender, RoutedEventArgs e)
        {
            // The handler ignores sender and e and only forwards the call.
            ShearBeam_Transport();
        }
        private static void ShearBeamCreep_Click(object sender, RoutedEventArgs e)
        {
            ShearBeam_Creep();
        }
        private static void ShearBeamDynamic_Click(object sender, RoutedEventArgs e)
        {
            ShearBeam_Dynamic();
        }
        private static void ShearBeamStatic_Click(object sender, RoutedEventArgs e)
        {
            ShearBeam_Static();
        }

        //! [ShearBeam data]
        public static void ShearBeam_Geometry()
        {
            // Builds the shear beam in stages, each of which may use entities from the stages
            // before it: points, then lines, then faces, then solids. The view is fitted only
            // after all four stages have run.
            ShearBeam_Points();
            ShearBeam_Lines();
            ShearBeam_Faces();
            ShearBeam_Solids();
            // Passes false here, whereas the other examples in this class pass null to the same
            // command.
            ViewFitAllCommand.Instance.Execute(false);
        }
        //! [ShearBeam data]
    }
    //! [Main test data]
}
