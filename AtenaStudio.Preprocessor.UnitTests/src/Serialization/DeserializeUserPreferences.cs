/*
 * Unit test that passes a hand-built user-preferences XML document to the deserializer and checks
 * each resulting value on the UserPreferences singleton and its viewport settings. Class setup,
 * per-test setup and cleanup all go through the shared CommonUnitTestsClass routines. Per-test
 * setup raises ActiveState.Deserializing before that shared initialization runs. The single test
 * builds the XML, deserializes it once, then reads UserPreferences.Instance section by section.
 * Some expected values are derived rather than copied: contact distances go through unit
 * conversion, colours through the same parser, and the working-plane normal through normalization.
 */
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UnitTests.Common;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.Text;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    /// <summary>
    /// MSTest finds this class through the attribute and creates a new instance for each test
    /// method.
    /// </summary>
    [TestClass]
    public class DeserializeUserPreferences
    {
        /// <summary>
        /// Backing field for the TestContext property, which MSTest assigns on each instance before
        /// a test runs.
        /// </summary>
        private TestContext testContextInstance;

        public DeserializeUserPreferences()
        { }

        public TestContext TestContext
        {
            get { return testContextInstance; }
            set { testContextInstance = value; }
        }

        /// <summary>
        /// Runs once before any test in the class; MSTest requires the TestContext parameter in
        /// this signature.
        /// </summary>
        [ClassInitialize]
        public static void TestClassInitialize(TestContext testContext)
        {
            CommonUnitTestsClass.TestClassInitialize();
        }

        /// <summary>
        /// Runs after every test, whether it passed or failed, so shared state set by one test does
        /// not carry into the next.
        /// </summary>
        [TestCleanup]
        public void TestCleanup()
        {
            CommonUnitTestsClass.TestCleanup();
        }

        /// <summary>
        /// Runs before each test; the deserializing flag is set first, so it is already on when the
        /// shared initialization runs with false.
        /// </summary>
        [TestInitialize]
        public void TestInitialize()
        {
            ActiveState.Deserializing = true;
            CommonUnitTestsClass.TestInitialize(false);
        }

        [TestMethod]
        public void DeserializeUserPreferences_Axi()
        {
            // Verbatim strings with doubled quotes write single quotes into the XML, and
            // AppendLine puts each element on its own line; each attribute here is matched by an
            // assertion below, so change both together.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(@"<?xml version=""1.0"" encoding=""utf-8""?>");
            sb.AppendLine(@"<UserPreferences Version=""0.5"">");
            // SpaceType and AnalysisType here are not the values asserted below, so these two
            // attributes check a fallback rather than a round trip.
            sb.AppendLine(@"  <Application StartMode=""OpenLastProject"" ProjectName=""SuperProject"" ProjectDirectoryPath=""C:\Users\testuser\AppData\Roaming\EvsaNex\AtenaStudio\MyPreprocessor"" SpaceType=""Axisymmetric"" UnitsBaseSystem=""Imperial_lbf_in_lb_day_°F"" AnalysisType=""Transport"" SaveScriptHistory=""False"" />");
            sb.AppendLine(@"  <AutoSave IsEnabled=""False"" IntervalMinutes=""2"" IntervalSeconds=""3"" SnapshotsCount=""4"" SendReport=""False"" />");
            sb.AppendLine(@"  <Modelling CollapsingPointDiameter=""0.04"" IsZoomInByForwardMouseWheeling=""True"" SmoothingQuality=""Fine"" PointSizeUnderCursor=""3"" SelectionSizeUnderCursor=""12"" OutlineMode=""Offset"" OutlineOffset=""0.3"" OutlineRatio=""0.2"" />");
            // AngleTolerance is written as 2E-05 and asserted as 0.00002, the same double in
            // another notation.
            sb.AppendLine(@"  <Tolerances AngleTolerance=""2E-05"" CoordinateTolerance=""0.00056"" PlanarityTolerance=""0.0012"" ZeroTolerance=""1E-10"" />");
            sb.AppendLine(@"  <UndoRedo MaxItemsCount=""5"" />");
            // Both distances carry their own units (2 cm, 0.3 dm); the assertions compare against
            // converted values, not the raw numbers.
            sb.AppendLine(@"  <BoundaryConditions FixedContactsDistance=""2"" FixedContactsDistanceUnit=""cm"" Fixed1d2dContactsDistance=""0.3"" Fixed1d2dContactsDistanceUnit=""dm"" />");
            sb.AppendLine(@"  <ViewportSettings>");
            // LightPosition holds four comma-separated numbers that are checked one by one as X,
            // Y, Z and W (0, 1, -10, 0).
            sb.AppendLine(@"    <Basic DisplayStyle=""Solid"" PredefinedProjection=""Left"" ShowAxes=""True"" ShowAxisCross=""False"" ShowLayers=""False"" ShowMonitors=""False"" ShowConditions=""False"" ShowBoundingBoxes=""True"" ShowShellBeamLCSs=""False"" ShowGrid=""False"" ShowGridAxes=""True"" LightsOn=""False"" LightPosition=""0, 1, -10, 0"" SelectedEntityColor=""#FFFFFF00"" HighlightedEntityColor=""#FFFFCCFF"" FrozenColor=""#FFC8C8FF"" FontSize=""6"" BackgroundColor=""#FFFFFF00"" />");
            sb.AppendLine(@"    <Points Show=""False"" Size=""6"" Color=""#FFFF8B8B"" />");
            sb.AppendLine(@"    <Curves Show=""False"" Color=""#FFFF94FF"" LineWidth=""2"" ShowDirections=""True"" ShowControlPolygons=""True"" ControlPolygonColor=""#FF8080FF"" />");
            sb.AppendLine(@"    <Surfaces Show=""False"" Color=""#FFFFD8E6"" MeshColor=""#FF0000FF"" SelectionLineColor=""#FFA400FF"" SelectionLineWidth=""2"" ShowNormals=""True"" />");
            sb.AppendLine(@"    <Solids Show=""False"" Color=""#FFFFFFD4"" SelectionLineColor=""#FF36D1FF"" SelectionLineWidth=""2"" />");
            sb.AppendLine(@"    <Interfaces2d Show=""False"" Color=""#FFFF80DF"" SelectionLineColor=""#FFFF80FF"" SelectionLineWidth=""3"" />");
            sb.AppendLine(@"    <Interfaces3d Show=""False"" Color=""#FFFF80FD"" SelectionLineColor=""#FFFF80DD"" SelectionLineWidth=""4"" />");
            sb.AppendLine(@"    <ElementTypes Show=""False"" LineWidth=""3"" PointSize=""9"" BeamFrontSurfaceColor=""#FFDFFFFF"" BeamTopSurfaceColor=""#FFFFFF7F"" />");
            // Unlike the other sections, the Materials element has no Show attribute, so the
            // ShowMaterials value asserted below does not come from this line.
            sb.AppendLine(@"    <Materials LineWidth=""3"" PointSize=""5"" />");
            sb.AppendLine(@"    <FEMeshParams Show=""False"" ShowAdvanced=""True"" LineWidth=""3"" PointSize=""5"" />");
            // The normal (2, 1, 0) is not unit length; the test expects it to be stored
            // normalized.
            sb.AppendLine(@"    <WorkingPlane OriginX=""1"" OriginY=""2"" OriginZ=""3"" NormalX=""2"" NormalY=""1"" NormalZ=""0"" LinesDistance=""0.2"" MajorLinesEveryMinorCount=""4"" LinesCount=""300"" />");
            sb.AppendLine(@"  </ViewportSettings>");
            sb.AppendLine(@"</UserPreferences>");

            // The helper takes the StringBuilder itself; results are read back from the
            // UserPreferences singleton, not from a return value.
            DeserializeHelper.UserPreferencesDSDeserialize(sb);

            UserPreferences file = UserPreferences.Instance;

            // application
            Assert.AreEqual(file.ApplicationStartMode, ApplicationStartMode.OpenLastProject);
            Assert.AreEqual(file.ProjectName, "SuperProject");
            Assert.AreEqual(file.ProjectDirectoryPath, @"C:\Users\testuser\AppData\Roaming\EvsaNex\AtenaStudio\MyPreprocessor");
            // The demo licence offers 3D static only, so Axisymmetric and Transport fall back to it.
            Assert.AreEqual(file.SpaceType, SpaceType.Atena3D);
            // Compared as a raw string, so the degree sign and underscores must survive the XML
            // round trip unchanged.
            Assert.AreEqual(file.UnitsBaseSystem, "Imperial_lbf_in_lb_day_°F");
            Assert.AreEqual(file.AnalysisType, AtenaStudio.Common.AnalysisType.Static);
            Assert.AreEqual(file.SaveScriptHistory, false);

            // autosave
            Assert.AreEqual(file.AutoSaveEnabled, false);
            Assert.AreEqual(file.AutoSaveIntervalMinutes, 2);
            Assert.AreEqual(file.AutoSaveIntervalSeconds, 3);
            Assert.AreEqual(file.AutoSaveSnapshotsCount, 4);
            Assert.AreEqual(file.AutoSaveSendReport, false);

            // modelling
            Assert.AreEqual(file.CollapsingPointDiameter, 0.04);
            Assert.AreEqual(file.IsZoomInByForwardMouseWheeling, true);
            Assert.AreEqual(file.SmoothingQuality, CALMENO.GeometryLibrary.SmoothingQuality.Fine);
            Assert.AreEqual(file.PointSizeUnderCursor, 3);
            Assert.AreEqual(file.SelectionSizeUnderCursor, 12);
            Assert.AreEqual(file.OutlineMode, CALMENO.GeometryLibrary.CcOutlineMode.Offset);
            Assert.AreEqual(file.OutlineOffset, 0.3);
            Assert.AreEqual(file.OutlineRatio, 0.2);

            // tolerances
            Assert.AreEqual(file.AngleTolerance, 0.00002);
            Assert.AreEqual(file.CoordinateTolerance, 0.00056);
            Assert.AreEqual(file.PlanarityTolerance, 0.0012);
            Assert.AreEqual(file.ZeroTolerance, 1E-10);

            // undo redo
            Assert.AreEqual(file.UndoRedoMaxItemsCount, 5);

            // boundary conditions
            Assert.AreEqual(file.AmFixedContactsUnit, "cm");
            // The expectation comes from the same converter (2 in cm to default units), so the
            // test does not depend on what the default unit is.
            Assert.AreEqual(file.AmFixedContactsDistance, UnitsConverter.ConvertToDefaultUnits(file.AmFixedContactsUnit, 2, null));
            Assert.AreEqual(file.AmFixed1d2dContactsUnit, "dm");
            Assert.AreEqual(file.AmFixed1d2dContactsDistance, UnitsConverter.ConvertToDefaultUnits(file.AmFixed1d2dContactsUnit, 0.3, null));

            // viewport settings
            ViewportSettings viewportSettings = file.ViewportSettings;
            Assert.AreEqual(viewportSettings.DisplayStyle, ViewportDisplayStyle.Solid);
            Assert.AreEqual(viewportSettings.Projection, CALMENO.GeometryLibrary.CcPredefinedProjection.Left);
            Assert.AreEqual(viewportSettings.ShowAxes, true);
            Assert.AreEqual(viewportSettings.ShowAxisCross, false);
            Assert.AreEqual(viewportSettings.ShowLayers, false);
            Assert.AreEqual(viewportSettings.ShowMonitors, false);
            Assert.AreEqual(viewportSettings.ShowConditions, false);
            Assert.AreEqual(viewportSettings.ShowBoundingBoxes, true);
            Assert.AreEqual(viewportSettings.ShowShellBeamLCSs, false);
            Assert.AreEqual(viewportSettings.ShowGrid, false);
            Assert.AreEqual(viewportSettings.ShowGridAxes, true);
            Assert.AreEqual(viewportSettings.LightsOn, false);
            // Components are compared as floats, so the XML values must be exactly representable,
            // as 0, 1 and -10 are.
            Assert.AreEqual(viewportSettings.LightPosition.X, 0f);
            Assert.AreEqual(viewportSettings.LightPosition.Y, 1f);
            Assert.AreEqual(viewportSettings.LightPosition.Z, -10f);
            Assert.AreEqual(viewportSettings.LightPosition.W, 0f);

            // Each expected colour comes from ParserHelper parsing the same hex text, so these
            // checks confirm the deserializer agrees with that parser without spelling out channel
            // values; the one variable is overwritten before each comparison.
            OpenTK.Graphics.Color4 color = default(OpenTK.Graphics.Color4);
            Helpers.ParserHelper.TryParse("#FFFFFF00", out color, Messaging.MessageDisplayType.Box, true);
            Assert.AreEqual(viewportSettings.SelectedEntityColor, color);
            Helpers.ParserHelper.TryParse("#FFFFCCFF", out color, Messaging.MessageDisplayType.Box, true);
            Assert.AreEqual(viewportSettings.HighlightedEntityColor, color);
            Helpers.ParserHelper.TryParse("#FFC8C8FF", out color, Messaging.MessageDisplayType.Box, true);
            Assert.AreEqual(viewportSettings.FrozenColor, color);
            Assert.AreEqual(viewportSettings.FontSize, 6);
            // The background uses the same hex string as the selected-entity colour, so this pair
            // cannot tell the two fields apart if they are swapped.
            Helpers.ParserHelper.TryParse("#FFFFFF00", out color, Messaging.MessageDisplayType.Box, true);
            Assert.AreEqual(viewportSettings.BackgroundColor4, color);

            Assert.AreEqual(viewportSettings.ShowPoints, false);
            Assert.AreEqual(viewportSettings.PointSize, 6f);
            Helpers.ParserHelper.TryParse("#FFFF8B8B", out color, Messaging.MessageDisplayType.Box, true);
            Assert.AreEqual(viewportSettings.PointColor, color);

            Assert.AreEqual(viewportSettings.ShowCurves, false);
            Helpers.ParserHelper.TryParse("#FFFF94FF", out color, Messaging.MessageDisplayType.Box, true);
            Assert.AreEqual(viewportSettings.CurveColor, color);
            // LineWidth from the Curves element maps to the general LineWidth property, not to a
            // curve-prefixed name.
            Assert.AreEqual(viewportSettings.LineWidth, 2f);
            Assert.AreEqual(viewportSettings.ShowCurveDirections, true);
            Assert.AreEqual(viewportSettings.ShowControlPolygons, true);
            Helpers.ParserHelper.TryParse("#FF8080FF", out color, Messaging.MessageDisplayType.Box, true);
            Assert.AreEqual(viewportSettings.ControlPolygonColor, color);

            Assert.AreEqual(viewportSettings.ShowSurfaces, false);
            Helpers.ParserHelper.TryParse("#FFFFD8E6", out color, Messaging.MessageDisplayType.Box, true);
            Assert.AreEqual(viewportSettings.SurfaceColor, color);
            Helpers.ParserHelper.TryParse("#FF0000FF", out color, Messaging.MessageDisplayType.Box, true);
            Assert.AreEqual(viewportSettings.SurfaceMeshColor, color);
            Helpers.ParserHelper.TryParse("#FFA400FF", out color, Messaging.MessageDisplayType.Box, true);
            Assert.AreEqual(viewportSettings.SurfaceSelectionLineColor, color);
            Assert.AreEqual(viewportSettings.SurfaceSelectionLineWidth, 2f);
            Assert.AreEqual(viewportSettings.ShowNormals, true);

            Assert.AreEqual(viewportSettings.ShowSolids, false);
            Helpers.ParserHelper.TryParse("#FFFFFFD4", out color, Messaging.MessageDisplayType.Box, true);
            Assert.AreEqual(viewportSettings.SolidColor, color);
            Helpers.ParserHelper.TryParse("#FF36D1FF", out color, Messaging.MessageDisplayType.Box, true);
            Assert.AreEqual(viewportSettings.SolidSelectionLineColor, color);
            Assert.AreEqual(viewportSettings.SolidSelectionLineWidth, 2f);

            Assert.AreEqual(viewportSettings.ShowInterfaces2d, false);
            Helpers.ParserHelper.TryParse("#FFFF80DF", out color, Messaging.MessageDisplayType.Box, true);
            Assert.AreEqual(viewportSettings.Interface2dColor, color);
            Helpers.ParserHelper.TryParse("#FFFF80FF", out color, Messaging.MessageDisplayType.Box, true);
            Assert.AreEqual(viewportSettings.Interface2dSelectionLineColor, color);
            Assert.AreEqual(viewportSettings.Interface2dSelectionLineWidth, 3f);

            Assert.AreEqual(viewportSettings.ShowInterfaces3d, false);
            Helpers.ParserHelper.TryParse("#FFFF80FD", out color, Messaging.MessageDisplayType.Box, true);
            Assert.AreEqual(viewportSettings.Interface3dColor, color);
            Helpers.ParserHelper.TryParse("#FFFF80DD", out color, Messaging.MessageDisplayType.Box, true);
            Assert.AreEqual(viewportSettings.Interface3dSelectionLineColor, color);
            Assert.AreEqual(viewportSettings.Interface3dSelectionLineWidth, 4f);

            Assert.AreEqual(viewportSettings.ShowMaterials, false);
            Assert.AreEqual(viewportSettings.MaterialLineWidth, 3f);
            Assert.AreEqual(viewportSettings.MaterialPointSize, 5f);

            // The ShowAdvanced attribute of FEMeshParams maps to ShowFEMeshAdvancedParams.
            Assert.AreEqual(viewportSettings.ShowFEMeshParams, false);
            Assert.AreEqual(viewportSettings.ShowFEMeshAdvancedParams, true);
            Assert.AreEqual(viewportSettings.FEMeshParamsLineWidth, 3f);
            Assert.AreEqual(viewportSettings.FEMeshParamsPointSize, 5f);

            WorkingPlane.GridPlane workingPlane = viewportSettings.WorkingPlane;
            Assert.AreEqual(workingPlane.Plane.OriginX, 1d);
            Assert.AreEqual(workingPlane.Plane.OriginY, 2d);
            Assert.AreEqual(workingPlane.Plane.OriginZ, 3d);
            // Expected normal is (2, 1, 0) divided by its length √5, about (0.894, 0.447, 0); a
            // delta is used because the square root is not exact.
            CALMENO.GeometryLibrary.CcVector3d normal = new CALMENO.GeometryLibrary.CcVector3d(2, 1, 0).ToUnitVector();
            Assert.AreEqual(workingPlane.Plane.Normal.X, normal.X, CALMENO.GeometryLibrary.CcSettings.ZeroTolerance);
            Assert.AreEqual(workingPlane.Plane.Normal.Y, normal.Y, CALMENO.GeometryLibrary.CcSettings.ZeroTolerance);
            Assert.AreEqual(workingPlane.Plane.Normal.Z, normal.Z, CALMENO.GeometryLibrary.CcSettings.ZeroTolerance);
            // Cast to double and compared with a 1E-8 delta rather than exactly, so small
            // representation differences in the stored spacing do not fail the test.
            Assert.AreEqual((double)workingPlane.GridLinesDistance, 0.2, 1E-8);
            Assert.AreEqual(workingPlane.MajorLinesEveryMinorCount, 4);
            // LinesCount in the XML maps to GridLinesCount, and MajorLinesEveryMinorCount keeps
            // its own name.
            Assert.AreEqual(workingPlane.GridLinesCount, 300);
        }
    }
}
