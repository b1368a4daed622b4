/*
 * Verifies that geometry survives a load, save and load cycle. Each test method writes a project
 * as XML text, passes the builder to DeserializeHelper.DeserializeSerializeDeserialize and then
 * asserts on the points, curves, surfaces and solids found in DataCenter.Instance. The cases cover
 * rational NURBS faces in a general B-rep, edge orientation in a surface boundary loop,
 * FixedToMesh links in both directions, hole surfaces and hole solids. State is shared through
 * singletons, so the MSTest call order matters: class setup runs once, then for each test the
 * Deserializing flag and common initialization, the test body, and the common cleanup that empties
 * the stores before the next test.
 */
using System;
using System.Linq;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UnitTests.Common;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
#pragma warning disable CA1001
    /// <summary>
    /// Every test loads an XML project, saves it and loads it again, then checks the global
    /// DataCenter. The checks therefore cover the second load, after a full round trip. Collection
    /// indexers are used with the Id values from the XML: GmSurfaces[4] is the surface written with
    /// Id="4".
    /// </summary>
    [TestClass]
    public class DeserializeGeometry
    {
        /// <summary>
        /// TestContext is set by MSTest before each test runs. No test in this class reads it.
        /// </summary>
        private TestContext testContextInstance;
        /// <summary>
        /// MSTest assigns the context through this public property, which it finds by the name
        /// TestContext and its type. The getter and setter only pass the private field through,
        /// with no checks or side effects, so whatever the framework supplies, null included, is
        /// stored as it is. Nothing else in the class writes to the field.
        /// </summary>
        public TestContext TestContext { get { return testContextInstance; } set { testContextInstance = value; } }

        /// <summary>
        /// Shared setup runs once for the whole class, before any test. The per-test setup below
        /// depends on it having run.
        /// </summary>
        [ClassInitialize]
        public static void TestClassInitialize(TestContext testContext)
        {
            // ClassInitialize must be static and take a TestContext. The context is not passed on
            // to the common setup.
            CommonUnitTestsClass.TestClassInitialize();
        }

        /// <summary>
        /// The common cleanup runs after every test. Each test fills the DataCenter singleton, so
        /// without this step objects from one test would be counted in the next.
        /// </summary>
        [TestCleanup()]
        public void TestCleanup()
        {
            // Leaving this out would change the Count assertions in later tests, because the
            // counts would include leftovers.
            CommonUnitTestsClass.TestCleanup();
        }

        /// <summary>
        /// Setup runs before every test in this class.
        /// </summary>
        [TestInitialize()]
        public void TestInitialize()
        {
            // The Deserializing flag is switched on before the common initialization, so that
            // initialization already runs with the flag set. Swapping these two lines changes the
            // state the common setup sees.
            Preprocessor.Settings.ActiveState.Deserializing = true;
            // The false argument is passed as it stands. Its meaning is set by
            // CommonUnitTestsClass.
            CommonUnitTestsClass.TestInitialize(false);
        }

        /// <summary>
        /// A closed box built from two rational NURBS faces (3 and 4) and four ruled faces (5 to
        /// 8). The faces are bounded by eight degree-4 NURBS curves and four line segments, and all
        /// six are joined into one general B-rep solid.
        /// </summary>
        [TestMethod]
        public void DeserializeNurbsSurfacesAndGeneralSolid()
        {
            // The XML is kept verbatim in a verbatim string. Doubled quotes ("") stand for single
            // quotes in the XML. Attribute values such as Id, S/E, Surfaces and Solids refer to
            // objects by Id, so editing one Id means editing every list that names it.
            var sb = new System.Text.StringBuilder();
            // NURBS surfaces 3 and 4 each hold 6 × 6 = 36 control points, listed row by row. This
            // matches ControlPointsCountU and ControlPointsCountV. The GeneralBrep lists its faces
            // in the order 8, 7, 3, 5, 4, 6 rather than by Id, which checks that face order in
            // OuterSurfaces is kept independently of Id order.
            sb.AppendLine(@"<Data>
    <Geometry>
      <Points>
        <Point Id=""9"" Flag=""1"" Layer=""1"" XYZ=""6, 0, 1"" Curves=""9, 12, 24"" />
        <Point Id=""10"" Flag=""1"" Layer=""1"" XYZ=""11, 0, 1"" Curves=""9, 10, 21"" />
        <Point Id=""11"" Flag=""1"" Layer=""1"" XYZ=""11, 5, 1"" Curves=""10, 11, 22"" />
        <Point Id=""12"" Flag=""1"" Layer=""1"" XYZ=""6, 5, 1"" Curves=""11, 12, 23"" />
        <Point Id=""13"" Flag=""1"" Layer=""1"" XYZ=""6, 5, 6"" Curves=""13, 16, 23"" />
        <Point Id=""14"" Flag=""1"" Layer=""1"" XYZ=""11, 5, 6"" Curves=""13, 14, 22"" />
        <Point Id=""15"" Flag=""1"" Layer=""1"" XYZ=""11, 0, 6"" Curves=""14, 15, 21"" />
        <Point Id=""16"" Flag=""1"" Layer=""1"" XYZ=""6, 0, 6"" Curves=""15, 16, 24"" />
      </Points>
      <Curves>
        <NurbsCurve Id=""9"" Flag=""1"" Layer=""1"" S=""9"" E=""10"" Surfaces=""3, 8"" Degree=""4"">
          <Knots Values=""0, 0, 0, 0, 0.5, 1, 1, 1, 1"" />
          <ControlPoints>
            <ControlPoint X=""6"" Y=""0"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""7"" Y=""0"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""8"" Y=""0"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""9"" Y=""0"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""10"" Y=""0"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""11"" Y=""0"" Z=""1"" Weight=""1"" />
          </ControlPoints>
        </NurbsCurve>
        <NurbsCurve Id=""10"" Flag=""1"" Layer=""1"" S=""10"" E=""11"" Surfaces=""3, 5"" Degree=""4"">
          <Knots Values=""0, 0, 0, 0, 0.5, 1, 1, 1, 1"" />
          <ControlPoints>
            <ControlPoint X=""11"" Y=""0"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""11"" Y=""1"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""11"" Y=""2"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""11"" Y=""3"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""11"" Y=""4"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""11"" Y=""5"" Z=""1"" Weight=""1"" />
          </ControlPoints>
        </NurbsCurve>
        <NurbsCurve Id=""11"" Flag=""1"" Layer=""1"" S=""12"" E=""11"" Surfaces=""3, 6"" Degree=""4"">
          <Knots Values=""0, 0, 0, 0, 0.5, 1, 1, 1, 1"" />
          <ControlPoints>
            <ControlPoint X=""6"" Y=""5"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""7"" Y=""5"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""8"" Y=""5"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""9"" Y=""5"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""10"" Y=""5"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""11"" Y=""5"" Z=""1"" Weight=""1"" />
          </ControlPoints>
        </NurbsCurve>
        <NurbsCurve Id=""12"" Flag=""1"" Layer=""1"" S=""9"" E=""12"" Surfaces=""3, 7"" Degree=""4"">
          <Knots Values=""0, 0, 0, 0, 0.5, 1, 1, 1, 1"" />
          <ControlPoints>
            <ControlPoint X=""6"" Y=""0"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""6"" Y=""1"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""6"" Y=""2"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""6"" Y=""3"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""6"" Y=""4"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""6"" Y=""5"" Z=""1"" Weight=""1"" />
          </ControlPoints>
        </NurbsCurve>
        <NurbsCurve Id=""13"" Flag=""1"" Layer=""1"" S=""13"" E=""14"" Surfaces=""4, 6"" Degree=""4"">
          <Knots Values=""0, 0, 0, 0, 0.5, 1, 1, 1, 1"" />
          <ControlPoints>
            <ControlPoint X=""6"" Y=""5"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""7"" Y=""5"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""8"" Y=""5"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""9"" Y=""5"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""10"" Y=""5"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""11"" Y=""5"" Z=""6"" Weight=""1"" />
          </ControlPoints>
        </NurbsCurve>
        <NurbsCurve Id=""14"" Flag=""1"" Layer=""1"" S=""14"" E=""15"" Surfaces=""4, 5"" Degree=""4"">
          <Knots Values=""0, 0, 0, 0, 0.5, 1, 1, 1, 1"" />
          <ControlPoints>
            <ControlPoint X=""11"" Y=""5"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""11"" Y=""4"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""11"" Y=""3"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""11"" Y=""2"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""11"" Y=""1"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""11"" Y=""0"" Z=""6"" Weight=""1"" />
          </ControlPoints>
        </NurbsCurve>
        <NurbsCurve Id=""15"" Flag=""1"" Layer=""1"" S=""16"" E=""15"" Surfaces=""4, 8"" Degree=""4"">
          <Knots Values=""0, 0, 0, 0, 0.5, 1, 1, 1, 1"" />
          <ControlPoints>
            <ControlPoint X=""6"" Y=""0"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""7"" Y=""0"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""8"" Y=""0"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""9"" Y=""0"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""10"" Y=""0"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""11"" Y=""0"" Z=""6"" Weight=""1"" />
          </ControlPoints>
        </NurbsCurve>
        <NurbsCurve Id=""16"" Flag=""1"" Layer=""1"" S=""13"" E=""16"" Surfaces=""4, 7"" Degree=""4"">
          <Knots Values=""0, 0, 0, 0, 0.5, 1, 1, 1, 1"" />
          <ControlPoints>
            <ControlPoint X=""6"" Y=""5"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""6"" Y=""4"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""6"" Y=""3"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""6"" Y=""2"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""6"" Y=""1"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""6"" Y=""0"" Z=""6"" Weight=""1"" />
          </ControlPoints>
        </NurbsCurve>
        <LineSegment Id=""21"" Flag=""1"" Layer=""1"" S=""10"" E=""15"" Surfaces=""5, 8"" />
        <LineSegment Id=""22"" Flag=""1"" Layer=""1"" S=""14"" E=""11"" Surfaces=""5, 6"" />
        <LineSegment Id=""23"" Flag=""1"" Layer=""1"" S=""12"" E=""13"" Surfaces=""6, 7"" />
        <LineSegment Id=""24"" Flag=""1"" Layer=""1"" S=""16"" E=""9"" Surfaces=""7, 8"" />
      </Curves>
      <Surfaces>
        <NurbsSurface Id=""3"" Name=""Translated"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""9, 10, 11, 12"" Solids=""1"" IsRational=""True"" OrderU=""5"" OrderV=""5"" ControlPointsCountU=""6"" ControlPointsCountV=""6"">
          <ControlPoints>
            <ControlPoint X=""6"" Y=""0"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""7"" Y=""0"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""8"" Y=""0"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""9"" Y=""0"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""10"" Y=""0"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""11"" Y=""0"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""6"" Y=""1"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""3.5"" Y=""0.5"" Z=""0"" Weight=""0.5"" />
            <ControlPoint X=""4"" Y=""0.5"" Z=""0"" Weight=""0.5"" />
            <ControlPoint X=""4.5"" Y=""0.5"" Z=""0"" Weight=""0.5"" />
            <ControlPoint X=""5"" Y=""0.5"" Z=""0"" Weight=""0.5"" />
            <ControlPoint X=""11"" Y=""1"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""6"" Y=""2"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""3.5"" Y=""1"" Z=""0"" Weight=""0.5"" />
            <ControlPoint X=""76"" Y=""19"" Z=""28.5"" Weight=""9.5"" />
            <ControlPoint X=""85.5"" Y=""19"" Z=""28.5"" Weight=""9.5"" />
            <ControlPoint X=""5"" Y=""1"" Z=""0"" Weight=""0.5"" />
            <ControlPoint X=""11"" Y=""2"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""6"" Y=""3"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""3.5"" Y=""1.5"" Z=""0"" Weight=""0.5"" />
            <ControlPoint X=""76"" Y=""28.5"" Z=""28.5"" Weight=""9.5"" />
            <ControlPoint X=""85.5"" Y=""28.5"" Z=""28.5"" Weight=""9.5"" />
            <ControlPoint X=""5"" Y=""1.5"" Z=""0"" Weight=""0.5"" />
            <ControlPoint X=""11"" Y=""3"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""6"" Y=""4"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""3.5"" Y=""2"" Z=""0"" Weight=""0.5"" />
            <ControlPoint X=""4"" Y=""2"" Z=""0"" Weight=""0.5"" />
            <ControlPoint X=""4.5"" Y=""2"" Z=""0"" Weight=""0.5"" />
            <ControlPoint X=""5"" Y=""2"" Z=""0"" Weight=""0.5"" />
            <ControlPoint X=""11"" Y=""4"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""6"" Y=""5"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""7"" Y=""5"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""8"" Y=""5"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""9"" Y=""5"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""10"" Y=""5"" Z=""1"" Weight=""1"" />
            <ControlPoint X=""11"" Y=""5"" Z=""1"" Weight=""1"" />
          </ControlPoints>
          <KnotsU Values=""0, 0, 0, 0, 0.5, 1, 1, 1, 1"" />
          <KnotsV Values=""0, 0, 0, 0, 0.5, 1, 1, 1, 1"" />
        </NurbsSurface>
        <NurbsSurface Id=""4"" Name=""Rotated 2"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""13, 14, 15, 16"" Solids=""1"" IsRational=""True"" OrderU=""5"" OrderV=""5"" ControlPointsCountU=""6"" ControlPointsCountV=""6"">
          <ControlPoints>
            <ControlPoint X=""6"" Y=""5"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""7"" Y=""5"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""8"" Y=""5"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""9"" Y=""5"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""10"" Y=""5"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""11"" Y=""5"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""6"" Y=""4"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""3.5"" Y=""2"" Z=""3.5"" Weight=""0.5"" />
            <ControlPoint X=""4"" Y=""2"" Z=""3.5"" Weight=""0.5"" />
            <ControlPoint X=""4.5"" Y=""2"" Z=""3.5"" Weight=""0.5"" />
            <ControlPoint X=""5"" Y=""2"" Z=""3.5"" Weight=""0.5"" />
            <ControlPoint X=""11"" Y=""4"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""6"" Y=""3"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""3.5"" Y=""1.5"" Z=""3.5"" Weight=""0.5"" />
            <ControlPoint X=""76"" Y=""28.5"" Z=""38"" Weight=""9.5"" />
            <ControlPoint X=""85.5"" Y=""28.5"" Z=""38"" Weight=""9.5"" />
            <ControlPoint X=""5"" Y=""1.5"" Z=""3.5"" Weight=""0.5"" />
            <ControlPoint X=""11"" Y=""3"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""6"" Y=""2"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""3.5"" Y=""1"" Z=""3.5"" Weight=""0.5"" />
            <ControlPoint X=""76"" Y=""19"" Z=""38"" Weight=""9.5"" />
            <ControlPoint X=""85.5"" Y=""19"" Z=""38"" Weight=""9.5"" />
            <ControlPoint X=""5"" Y=""1"" Z=""3.5"" Weight=""0.5"" />
            <ControlPoint X=""11"" Y=""2"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""6"" Y=""1"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""3.5"" Y=""0.5"" Z=""3.5"" Weight=""0.5"" />
            <ControlPoint X=""4"" Y=""0.5"" Z=""3.5"" Weight=""0.5"" />
            <ControlPoint X=""4.5"" Y=""0.5"" Z=""3.5"" Weight=""0.5"" />
            <ControlPoint X=""5"" Y=""0.5"" Z=""3.5"" Weight=""0.5"" />
            <ControlPoint X=""11"" Y=""1"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""6"" Y=""0"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""7"" Y=""0"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""8"" Y=""0"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""9"" Y=""0"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""10"" Y=""0"" Z=""6"" Weight=""1"" />
            <ControlPoint X=""11"" Y=""0"" Z=""6"" Weight=""1"" />
          </ControlPoints>
          <KnotsU Values=""0, 0, 0, 0, 0.5, 1, 1, 1, 1"" />
          <KnotsV Values=""0, 0, 0, 0, 0.5, 1, 1, 1, 1"" />
        </NurbsSurface>
        <RuledSurface Id=""5"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""22, 10, 21, 14"" Solids=""1"" />
        <RuledSurface Id=""6"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""11, 22, 13, 23"" Solids=""1"" />
        <RuledSurface Id=""7"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""12, 23, 16, 24"" Solids=""1"" />
        <RuledSurface Id=""8"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""15, 21, 9, 24"" Solids=""1"" />
      </Surfaces>
      <Solids>
        <GeneralBrep Id=""1"" Flag=""1"" Layer=""1"" OuterSurfaces=""8, 7, 3, 5, 4, 6"" />
      </Solids>
    </Geometry>
    <Layers>
      <Layer Id=""1"" Name=""Layer 1"" Flag=""1"" OrderIndex=""1"" IsTransparent=""False"" Color=""#FF808080"" IsActive=""True"" Points=""9, 10, 11, 12, 13, 14, 15, 16"" Curves=""9, 10, 11, 12, 13, 14, 15, 16, 21, 22, 23, 24"" Surfaces=""3, 4, 5, 6, 7, 8"" Solids=""1"" />
    </Layers>
 </Data>");
            // This loads, saves and reloads in one call. Everything asserted below reflects the
            // state after the reload, not after the first parse.
            DeserializeHelper.DeserializeSerializeDeserialize(sb);
            // Only this test and the fixed-to-mesh test also run the general validity check. The
            // hole tests rely on their own assertions.
            DeserializeHelper.CheckGeometryValidity();

            // Expected counts come straight from the XML: 8 points, 12 curves (8 NURBS plus 4
            // lines), 6 surfaces and 1 solid. A duplicate or dropped object on save makes these
            // fail.
            Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 8);
            // GmCurves holds NURBS curves and line segments in one collection, so this count does
            // not tell the two kinds apart. A line segment that came back as a NURBS curve, or the
            // reverse, would still give 12. Only the total number of curve objects is checked
            // here, not their classes or their endpoints S and E.
            Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 12);
            // The six surfaces are the two NurbsSurface entries (3 and 4) and the four
            // RuledSurface entries (5 to 8). The ruled surfaces carry nothing in the XML but their
            // boundary edges and their solid, so this count also shows that surfaces with no data
            // of their own besides edges are written on save and read back.
            Assert.AreEqual(DataCenter.Instance.GmSurfaces.Count, 6);
            // The single entry is the GeneralBrep with Id 1. The lookups GmSolids[1] and
            // ParentSolids further down depend on that Id, so renumbering the solid in the XML
            // means changing those indexers as well.
            Assert.AreEqual(DataCenter.Instance.GmSolids.Count, 1);

            // The "as" cast yields null if surface 4 came back as a different class. The IsNotNull
            // check that follows turns this into a clear failure instead of a
            // NullReferenceException.
            var srf4 = DataCenter.Instance.GmSurfaces[4] as GmNurbsSurface;
            // Assert.IsNotNull throws when it fails and ends the test at this point, so the lines
            // below can read srf4.CcNurbsSurface without a guard. The Name attribute written for
            // this surface is not asserted anywhere in the test.
            Assert.IsNotNull(srf4);
            // IsRational="True" in the XML must survive the round trip. The surface mixes weights
            // 1, 0.5 and 9.5, so losing the flag would change the geometry.
            Assert.IsTrue(srf4.CcNurbsSurface.IsRational);
            // Order 5 in U and V is stored as written. The bounding curves declare Degree 4, which
            // is one less than the order.
            Assert.AreEqual(srf4.CcNurbsSurface.OrderU, 5);
            // For both directions the check is only on the order value. The nine values written in
            // KnotsU and KnotsV are not compared after the reload, so a change in the knot vectors
            // alone would not make this test fail.
            Assert.AreEqual(srf4.CcNurbsSurface.OrderV, 5);
            // 6 control points per direction. Together with the row-by-row list this gives 36
            // points.
            Assert.AreEqual(srf4.CcNurbsSurface.ControlPointsCountU, 6);
            // With row-by-row storage the last point sits at index 35, which is (6 − 1) × 6 + (6 −
            // 1). The Last() call below reads exactly that entry. If the two counts were swapped
            // on save, the product would still be 36 and the Last() check would not notice, but
            // these two separate asserts would.
            Assert.AreEqual(srf4.CcNurbsSurface.ControlPointsCountV, 6);
            // The last control point of surface 4 in the XML is (11, 0, 6) with weight 1. Checking
            // it confirms that neither the count nor the order of the 36 points changed between
            // save and reload. A reversed or truncated list would put a different point last.
            var lastControl = srf4.CcNurbsSurface.ControlPoints.Last();
            // Surface 4 starts its first row at (6, 5, 6) and ends its last row at (11, 0, 6), the
            // mirror of surface 3, whose rows run from y = 0 to y = 5. The expected last point is
            // therefore the box corner held by point 15, where curves 14 and 15 end. No tolerance
            // is passed, so X must equal 11 exactly.
            Assert.AreEqual(lastControl.X, 11);
            // Y = 0 separates this point from the first point of the same row, (6, 0, 6), and from
            // the start of the list, (6, 5, 6). A list that came back reversed would end in (6, 5,
            // 6) and fail here.
            Assert.AreEqual(lastControl.Y, 0);
            // Z = 6 is the height of the top face. Whole numbers such as 11, 0 and 6 are formatted
            // and parsed without rounding, so exact comparison is enough for all three
            // coordinates.
            Assert.AreEqual(lastControl.Z, 6);
            // Weight is compared separately from X/Y/Z. For a rational surface the weight is
            // stored apart from the coordinates, so a lost weight would not show in the
            // coordinates.
            Assert.AreEqual(lastControl.Weight, 1);
            // The loaded surface offers its inner control points for editing: 4 by 4 of the 6 by 6.
            Assert.AreEqual(16, srf4.InteractiveParts.Count());

            // Solid 1 must come back as the general B-rep class. A cast to GmGeneralBrepSolid that
            // yields null means the solid type was not kept.
            var sld1 = DataCenter.Instance.GmSolids[1] as GmGeneralBrepSolid;
            // A failed cast ends the test here, before the sld1.OuterBoundary reads below. The
            // class name GmGeneralBrepSolid is the only thing tying the loaded solid to the
            // GeneralBrep element in the XML.
            Assert.IsNotNull(sld1);
            // All six faces named in OuterSurfaces must be in the outer boundary. Face identity is
            // compared against the instances in GmSurfaces, so the reload must link faces to the
            // same objects that the collection holds, not to copies.
            Assert.IsTrue(sld1.OuterBoundary.Faces.Contains(DataCenter.Instance.GmSurfaces[8]));
            // Surface 8 is the ruled face at y = 0, bounded by curves 9, 21, 15 and 24, which run
            // from x = 6 to x = 11 and from z = 1 to z = 6. Contains tests membership only, so
            // this line and the five after it pass for any order of Faces, as long as each face is
            // the very instance held in GmSurfaces.
            Assert.IsTrue(sld1.OuterBoundary.Faces.Contains(DataCenter.Instance.GmSurfaces[7]));
            // Surface 7 is the ruled face at x = 6, bounded by curves 12, 23, 16 and 24. Its two
            // NURBS edges 12 and 16 lie on the bottom and top faces, and its two line edges 23 and
            // 24 are vertical.
            Assert.IsTrue(sld1.OuterBoundary.Faces.Contains(DataCenter.Instance.GmSurfaces[3]));
            // Surface 3 is the rational NURBS bottom face at z = 1. It is the only bottom face, so
            // losing it would leave the solid open on one side.
            Assert.IsTrue(sld1.OuterBoundary.Faces.Contains(DataCenter.Instance.GmSurfaces[5]));
            // Surface 5 is the ruled face at x = 11, whose outer edges 22, 10, 21 and 14 join
            // points 11, 10, 15 and 14. Curve 22 runs down from point 14 to point 11 and curve 21
            // runs up from point 10 to point 15.
            Assert.IsTrue(sld1.OuterBoundary.Faces.Contains(DataCenter.Instance.GmSurfaces[4]));
            // Surface 4 is the rational NURBS top face at z = 6, the same instance checked in
            // detail above. Surface 6, the ruled face at y = 5, is the last of the six and is
            // checked in the next line.
            Assert.IsTrue(sld1.OuterBoundary.Faces.Contains(DataCenter.Instance.GmSurfaces[6]));
            // This checks the back link from face to solid: the surface's Solids="1" attribute
            // must rebuild ParentSolids. Only face 6 is checked this way.
            Assert.IsTrue(DataCenter.Instance.GmSurfaces[6].ParentSolids.Contains(sld1));
        }

        /// <summary>
        /// A flat NURBS surface whose boundary curve 3 runs against the generated edge it replaces.
        /// The edge must take the opposite orientation, so the loop still runs end to start.
        /// </summary>
        [TestMethod]
        public void DeserializeNurbsSurfaceWithReversedBoundaryCurve()
        {
            // The builder receives one AppendLine call, which adds the whole XML followed by a
            // line break. The helper takes the builder itself, not a string, so the builder must
            // be filled completely before it is passed on.
            var sb = new System.Text.StringBuilder();
            // The project is the unit square at z = 0, with four degree-1 NURBS curves and a
            // bilinear 2 × 2 NURBS surface whose knot vectors are "0, 1". Curves 1, 2 and 3 follow
            // the loop 1 → 2 → 3 → 4, but curve 4 is written with S = 1 and E = 4. It is therefore
            // traversed end to start when the loop closes from point 4 back to point 1. The
            // surface has no Solids attribute and no layer other than 1.
            sb.AppendLine(@"<Data>
    <Geometry>
      <Points>
        <Point Id=""1"" Flag=""1"" Layer=""1"" XYZ=""0, 0, 0"" Curves=""1, 4"" />
        <Point Id=""2"" Flag=""1"" Layer=""1"" XYZ=""1, 0, 0"" Curves=""1, 2"" />
        <Point Id=""3"" Flag=""1"" Layer=""1"" XYZ=""1, 1, 0"" Curves=""2, 3"" />
        <Point Id=""4"" Flag=""1"" Layer=""1"" XYZ=""0, 1, 0"" Curves=""3, 4"" />
      </Points>
      <Curves>
        <NurbsCurve Id=""1"" Flag=""1"" Layer=""1"" S=""1"" E=""2"" Surfaces=""1"" Degree=""1"">
          <Knots Values=""0, 1"" />
          <ControlPoints>
            <ControlPoint X=""0"" Y=""0"" Z=""0"" Weight=""1"" />
            <ControlPoint X=""1"" Y=""0"" Z=""0"" Weight=""1"" />
          </ControlPoints>
        </NurbsCurve>
        <NurbsCurve Id=""2"" Flag=""1"" Layer=""1"" S=""2"" E=""3"" Surfaces=""1"" Degree=""1"">
          <Knots Values=""0, 1"" />
          <ControlPoints>
            <ControlPoint X=""1"" Y=""0"" Z=""0"" Weight=""1"" />
            <ControlPoint X=""1"" Y=""1"" Z=""0"" Weight=""1"" />
          </ControlPoints>
        </NurbsCurve>
        <NurbsCurve Id=""3"" Flag=""1"" Layer=""1"" S=""3"" E=""4"" Surfaces=""1"" Degree=""1"">
          <Knots Values=""0, 1"" />
          <ControlPoints>
            <ControlPoint X=""1"" Y=""1"" Z=""0"" Weight=""1"" />
            <ControlPoint X=""0"" Y=""1"" Z=""0"" Weight=""1"" />
          </ControlPoints>
        </NurbsCurve>
        <NurbsCurve Id=""4"" Flag=""1"" Layer=""1"" S=""1"" E=""4"" Surfaces=""1"" Degree=""1"">
          <Knots Values=""0, 1"" />
          <ControlPoints>
            <ControlPoint X=""0"" Y=""0"" Z=""0"" Weight=""1"" />
            <ControlPoint X=""0"" Y=""1"" Z=""0"" Weight=""1"" />
          </ControlPoints>
        </NurbsCurve>
      </Curves>
      <Surfaces>
        <NurbsSurface Id=""1"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""1, 2, 3, 4"" IsRational=""False"" OrderU=""2"" OrderV=""2"" ControlPointsCountU=""2"" ControlPointsCountV=""2"">
          <ControlPoints>
            <ControlPoint X=""0"" Y=""0"" Z=""0"" Weight=""1"" />
            <ControlPoint X=""1"" Y=""0"" Z=""0"" Weight=""1"" />
            <ControlPoint X=""0"" Y=""1"" Z=""0"" Weight=""1"" />
            <ControlPoint X=""1"" Y=""1"" Z=""0"" Weight=""1"" />
          </ControlPoints>
          <KnotsU Values=""0, 1"" />
          <KnotsV Values=""0, 1"" />
        </NurbsSurface>
      </Surfaces>
    </Geometry>
    <Layers>
      <Layer Id=""1"" Name=""Layer 1"" Flag=""1"" OrderIndex=""1"" IsTransparent=""False"" Color=""#FF808080"" IsActive=""True"" Points=""1, 2, 3, 4"" Curves=""1, 2, 3, 4"" Surfaces=""1"" />
    </Layers>
 </Data>");
            // No CheckGeometryValidity call follows. The only check is the loop below, which reads
            // the boundary the surface holds after the second load.
            DeserializeHelper.DeserializeSerializeDeserialize(sb);

            // Surface 1 is the only surface in the XML. The chain
            // CcSurface.SurfaceBrep.OuterBoundary is read once into boundary, and a null at any
            // step ends the test with a NullReferenceException instead of an assertion message.
            var boundary = DataCenter.Instance.GmSurfaces[1].CcSurface.SurfaceBrep.OuterBoundary;
            // The bound 4 matches the four curves in OuterBoundaryEdges. If the boundary held more
            // edges, the extra ones and the seam back to edge 0 would not be checked, because the
            // wrap uses 4 and not the real edge count.
            for (int i = 0; i < 4; i++)
            {
                // The modulo closes the loop. For i = 3, next is 0, so the last edge is compared
                // with the first, and the seam from point 4 back to point 1 is tested as well.
                int next = (i + 1) % 4;
                // An orientation of true means the edge is walked as stored, so its exit point is
                // PointAtEnd. False means it is walked backwards and leaves at PointAtStart. For
                // curve 4 as written, (0, 0, 0) to (0, 1, 0), a false flag gives (0, 0, 0) as the
                // exit point, which is the point where the loop closes.
                var end = boundary.EdgesOrientations[i] ? boundary.Edges[i].PointAtEnd : boundary.Edges[i].PointAtStart;
                // The entry point of the next edge follows the same rule in mirror form: true
                // enters at PointAtStart, false at PointAtEnd. If the edges follow the curve
                // order, then at i = 2 curve 3 leaves at (0, 1, 0), and curve 4 with orientation
                // false enters at its PointAtEnd, (0, 1, 0).
                var start = boundary.EdgesOrientations[next] ? boundary.Edges[next].PointAtStart : boundary.Edges[next].PointAtEnd;
                // The exit and entry points must be closer than 1e-9. With the wrong flag on curve
                // 4, its entry point would be (0, 0, 0). The distance from (0, 1, 0) would then be
                // 1, one side of the unit square, and this assertion would fail for that pair.
                Assert.IsTrue(end.DistanceTo(start) < 1e-9);
            }
        }

        /// <summary>
        /// Points, a curve and points again fixed to the mesh of a surface, a curve and a solid.
        /// The FixedToMesh attribute names the target by a type prefix and an Id ("Srf-1", "C-6",
        /// "Sld-1"). The links must be rebuilt in both directions after the reload.
        /// </summary>
        [TestMethod]
        public void DeserializeGeometry_FixedToMesh()
        {
            // Points 7, 10 and 19 carry no Curves attribute. They are free points held only by
            // their FixedToMesh link. Curve 5 is likewise not part of any surface boundary.
            var sb = new System.Text.StringBuilder();
            // Surface 1 is a quad on points 1 to 4 at z = 0, listed from edge 2 onwards, and
            // belongs to no solid. Surfaces 2 to 7 close a box over x from −1.5 to 0, y from 1.5
            // to 2.5 and z from 0 to 1.1. The top points 15 to 18 equal the base points 11 to 14
            // plus the extrusion vector (0, 0, 1.1). Point 19 at (−1, 2, 0.5) lies inside that
            // box, and point 10 at (−1.1, 0.1, 0) lies on segment 6, between x = −0.5 and x = −2.
            sb.AppendLine(@"<Data>
    <Geometry>
      <Points>
        <Point Id=""1"" Flag=""1"" Layer=""1"" XYZ=""1.5, -1.8, 0"" Curves=""1, 4"" />
        <Point Id=""2"" Flag=""1"" Layer=""1"" XYZ=""1, -2.4, 0"" Curves=""1, 2"" />
        <Point Id=""3"" Flag=""1"" Layer=""1"" XYZ=""-0.5, -1.7, 0"" Curves=""2, 3"" />
        <Point Id=""4"" Flag=""1"" Layer=""1"" XYZ=""1, 0.5, 0"" Curves=""3, 4"" />
        <Point Id=""5"" Flag=""1"" Layer=""1"" XYZ=""1, -1.5, 0"" Curves=""5"" />
        <Point Id=""6"" Flag=""1"" Layer=""1"" XYZ=""0.3, -1.6, 0"" Curves=""5"" />
        <Point Id=""7"" Flag=""1"" Layer=""1"" FixedToMesh=""Srf-1"" XYZ=""0.7, -0.7, 0"" />
        <Point Id=""8"" Flag=""1"" Layer=""1"" XYZ=""-0.5, 0.1, 0"" Curves=""6"" />
        <Point Id=""9"" Flag=""1"" Layer=""1"" XYZ=""-2, 0.1, 0"" Curves=""6"" />
        <Point Id=""10"" Flag=""1"" Layer=""1"" FixedToMesh=""C-6"" XYZ=""-1.1, 0.1, 0"" />
        <Point Id=""11"" Flag=""1"" Layer=""1"" XYZ=""0, 1.5, 0"" Curves=""7, 10, 16"" />
        <Point Id=""12"" Flag=""1"" Layer=""1"" XYZ=""-1.5, 1.5, 0"" Curves=""7, 8, 15"" />
        <Point Id=""13"" Flag=""1"" Layer=""1"" XYZ=""-1.5, 2.5, 0"" Curves=""8, 9, 17"" />
        <Point Id=""14"" Flag=""1"" Layer=""1"" XYZ=""0, 2.5, 0"" Curves=""9, 10, 18"" />
        <Point Id=""15"" Flag=""1"" Layer=""1"" XYZ=""0, 1.5, 1.1"" Curves=""11, 14, 16"" />
        <Point Id=""16"" Flag=""1"" Layer=""1"" XYZ=""-1.5, 1.5, 1.1"" Curves=""11, 12, 15"" />
        <Point Id=""17"" Flag=""1"" Layer=""1"" XYZ=""-1.5, 2.5, 1.1"" Curves=""12, 13, 17"" />
        <Point Id=""18"" Flag=""1"" Layer=""1"" XYZ=""0, 2.5, 1.1"" Curves=""13, 14, 18"" />
        <Point Id=""19"" Flag=""1"" Layer=""1"" FixedToMesh=""Sld-1"" XYZ=""-1, 2, 0.5"" />
      </Points>
      <Curves>
        <LineSegment Id=""1"" Flag=""1"" Layer=""1"" S=""1"" E=""2"" Surfaces=""1"" />
        <LineSegment Id=""2"" Flag=""1"" Layer=""1"" S=""2"" E=""3"" Surfaces=""1"" />
        <LineSegment Id=""3"" Flag=""1"" Layer=""1"" S=""3"" E=""4"" Surfaces=""1"" />
        <LineSegment Id=""4"" Flag=""1"" Layer=""1"" S=""4"" E=""1"" Surfaces=""1"" />
        <LineSegment Id=""5"" Flag=""1"" Layer=""1"" FixedToMesh=""Srf-1"" S=""5"" E=""6"" />
        <LineSegment Id=""6"" Flag=""1"" Layer=""1"" S=""8"" E=""9"" />
        <LineSegment Id=""7"" Flag=""1"" Layer=""1"" S=""11"" E=""12"" Surfaces=""2, 4"" />
        <LineSegment Id=""8"" Flag=""1"" Layer=""1"" S=""12"" E=""13"" Surfaces=""2, 5"" />
        <LineSegment Id=""9"" Flag=""1"" Layer=""1"" S=""13"" E=""14"" Surfaces=""2, 6"" />
        <LineSegment Id=""10"" Flag=""1"" Layer=""1"" S=""14"" E=""11"" Surfaces=""2, 7"" />
        <LineSegment Id=""11"" Flag=""1"" Layer=""1"" S=""15"" E=""16"" Surfaces=""3, 4"" />
        <LineSegment Id=""12"" Flag=""1"" Layer=""1"" S=""16"" E=""17"" Surfaces=""3, 5"" />
        <LineSegment Id=""13"" Flag=""1"" Layer=""1"" S=""17"" E=""18"" Surfaces=""3, 6"" />
        <LineSegment Id=""14"" Flag=""1"" Layer=""1"" S=""18"" E=""15"" Surfaces=""3, 7"" />
        <LineSegment Id=""15"" Flag=""1"" Layer=""1"" S=""12"" E=""16"" Surfaces=""4, 5"" />
        <LineSegment Id=""16"" Flag=""1"" Layer=""1"" S=""11"" E=""15"" Surfaces=""4, 7"" />
        <LineSegment Id=""17"" Flag=""1"" Layer=""1"" S=""13"" E=""17"" Surfaces=""5, 6"" />
        <LineSegment Id=""18"" Flag=""1"" Layer=""1"" S=""14"" E=""18"" Surfaces=""6, 7"" />
      </Curves>
      <Surfaces>
        <PolygonalSurface Id=""1"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""2, 3, 4, 1"" />
        <PolygonalSurface Id=""2"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""7, 8, 9, 10"" Solids=""1"" />
        <PolygonalSurface Id=""3"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""11, 12, 13, 14"" Solids=""1"" />
        <PolygonalSurface Id=""4"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""7, 15, 11, 16"" Solids=""1"" />
        <PolygonalSurface Id=""5"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""8, 17, 12, 15"" Solids=""1"" />
        <PolygonalSurface Id=""6"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""9, 18, 13, 17"" Solids=""1"" />
        <PolygonalSurface Id=""7"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""10, 16, 14, 18"" Solids=""1"" />
      </Surfaces>
      <Solids>
        <ExtrudedSolid Id=""1"" Flag=""1"" Layer=""1"" OuterSurfaces=""2, 3, 4, 5, 6, 7"" BaseSurface=""2"" ExtrusionVector=""0, 0, 1.1"" />
      </Solids>
    </Geometry>
    <LoadCases>
      <AmLoadCase Id=""1"" Name=""Body force"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""BodyForce"" LoadCategory=""DeadLoad"" ApplyInAllSubsteps=""False"" Color=""#FF008000"" />
      <AmLoadCase Id=""2"" Name=""Supports"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""Supports"" LoadCategory=""Undefined"" ApplyInAllSubsteps=""False"" Color=""#FF0000FF"" />
      <AmLoadCase Id=""3"" Name=""Forces"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""Forces"" LoadCategory=""LiveLoad"" ApplyInAllSubsteps=""False"" Color=""#FFFF0000"" />
    </LoadCases>
    <SolutionParameters>
      <AmParameters Id=""1"" Name=""Newton-Raphson"" AutomaticName=""True"" UseLineSearch=""False"" UseCustomBreakCriteria=""False"" UseIterationWithLowestError=""False"" RepeatNoConvergedStep=""False"">
        <General SolutionMethod=""NewtonRaphson"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""ModifiedNR"" LinearSolver=""PARDISO"" ExtendAccuracyFactor=""2"" SolverIterationLimit=""10000"" PardisoRequiredAccuracy=""1E-08"" IterationLimit=""60"" NegligibleSizeType=""Relative"" NegligibleSizeRelative=""1E-06"" NegligibleSizeAbsolute=""1E-05"" ConvergenceMainCriteria_1=""0.01"" ConvergenceMainCriteria_2=""0.01"" ConvergenceMainCriteria_3=""0.01"" ConvergenceMainCriteria_4=""0.0001"" />
        <ArcLength ArcLengthType=""ConsistentlyLinearised"" ArcLengthOptimization=""Constant"" LoadDisplacementRatio=""0.2"" LoadingDisplacement=""RatioConstant"" ReferenceNumberOfIterations=""10"" BaseStepLength=""First"" StepLength=""0.0001"" StepLengthAtNode=""False"" StepLengthOnceNode=""10"" StepLengthOnceDirection=""x"" StepLengthOnceMultiplier=""0.3"" />
        <LineSearch LineSearchIteration=""WithIterations"" LineSearchIterationLimit=""3"" UnbalancedEnergyLimit=""0.8"" MinimumEta=""0.1"" MaximumEta=""1"" />
        <ConditionalBreakCriteria ConvergenceIterCriteria_1=""10000"" ConvergenceStepCriteria_1=""10"" ConvergenceIterCriteria_2=""10000"" ConvergenceStepCriteria_2=""10"" ConvergenceIterCriteria_3=""10000"" ConvergenceStepCriteria_3=""10"" ConvergenceIterCriteria_4=""100000"" ConvergenceStepCriteria_4=""100"" />
        <Others BestIterationForCriteria_1=""False"" BestIterationForCriteria_2=""True"" BestIterationForCriteria_3=""True"" BestIterationForCriteria_4=""False"" BestIterationMinId=""10"" StepLoadReductionAllowance=""5"" ReduceStepLoadCoeff=""0.5"" />
      </AmParameters>
      <AmParameters Id=""2"" Name=""Arc-Length"" AutomaticName=""True"" UseLineSearch=""False"" UseCustomBreakCriteria=""False"" UseIterationWithLowestError=""False"" RepeatNoConvergedStep=""False"">
        <General SolutionMethod=""ArcLength"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""ModifiedNR"" LinearSolver=""PARDISO"" ExtendAccuracyFactor=""2"" SolverIterationLimit=""10000"" PardisoRequiredAccuracy=""1E-08"" IterationLimit=""60"" NegligibleSizeType=""Relative"" NegligibleSizeRelative=""1E-06"" NegligibleSizeAbsolute=""1E-05"" ConvergenceMainCriteria_1=""0.01"" ConvergenceMainCriteria_2=""0.01"" ConvergenceMainCriteria_3=""0.01"" ConvergenceMainCriteria_4=""0.0001"" />
        <ArcLength ArcLengthType=""ConsistentlyLinearised"" ArcLengthOptimization=""Constant"" LoadDisplacementRatio=""0.2"" LoadingDisplacement=""RatioConstant"" ReferenceNumberOfIterations=""10"" BaseStepLength=""First"" StepLength=""0.0001"" StepLengthAtNode=""False"" StepLengthOnceNode=""10"" StepLengthOnceDirection=""x"" StepLengthOnceMultiplier=""0.3"" />
        <LineSearch LineSearchIteration=""WithIterations"" LineSearchIterationLimit=""3"" UnbalancedEnergyLimit=""0.8"" MinimumEta=""0.1"" MaximumEta=""1"" />
        <ConditionalBreakCriteria ConvergenceIterCriteria_1=""10000"" ConvergenceStepCriteria_1=""10"" ConvergenceIterCriteria_2=""10000"" ConvergenceStepCriteria_2=""10"" ConvergenceIterCriteria_3=""10000"" ConvergenceStepCriteria_3=""10"" ConvergenceIterCriteria_4=""100000"" ConvergenceStepCriteria_4=""100"" />
        <Others BestIterationForCriteria_1=""False"" BestIterationForCriteria_2=""True"" BestIterationForCriteria_3=""True"" BestIterationForCriteria_4=""False"" BestIterationMinId=""10"" StepLoadReductionAllowance=""5"" ReduceStepLoadCoeff=""0.5"" />
      </AmParameters>
    </SolutionParameters>
    <Layers>
      <Layer Id=""1"" Name=""Layer 1"" Flag=""1"" OrderIndex=""1"" IsTransparent=""False"" Color=""#FF008000"" IsActive=""True"" Points=""1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19"" Curves=""1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18"" Surfaces=""1, 2, 3, 4, 5, 6, 7"" Solids=""1"" />
    </Layers>
  </Data>");
            // The analysis type is set to 3D before loading, because this project contains an
            // extruded solid. The setting is a global singleton, so it stays in effect for later
            // code in the same run unless the common cleanup resets it.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;
            // The load cases and solution parameters in the XML are not asserted. They are loaded
            // alongside the geometry so that the round trip runs over a whole project section.
            DeserializeHelper.DeserializeSerializeDeserialize(sb);
            // This runs after the reload and before the link assertions, so a broken geometry
            // state is reported first, ahead of the more specific FixedToMesh checks.
            DeserializeHelper.CheckGeometryValidity();

            // Point 7 is written with FixedToMesh="Srf-1". After the reload its target must be the
            // surface with Id 1.
            var pt7 = DataCenter.Instance.GmPoints[7];
            // Assert.AreEqual compares with Equals. Unless the geometry classes override it, this
            // means the very instance stored under Id 1, not a copy with the same Id. The surface
            // it names is the stand-alone quad that no solid uses.
            Assert.AreEqual(pt7.FixedToGeometryMesh, DataCenter.Instance.GmSurfaces[1]);
            // The reverse side: surface 1 must list point 7 among its FixedGmObjects. Checking
            // only one direction would miss a link rebuilt on one side alone.
            Assert.IsTrue(DataCenter.Instance.GmSurfaces[1].FixedGmObjects.Contains(pt7));
            // Point 10 is fixed to curve 6, a segment not used by any surface. The target may be a
            // stand-alone curve.
            var pt10 = DataCenter.Instance.GmPoints[10];
            // The point is expected to link to the segment object itself, found through the "C-"
            // prefix in "C-6". Curve 6 joins points 8 and 9 and has no Surfaces attribute, so the
            // only link it has besides its end points is this fixed point.
            Assert.AreEqual(pt10.FixedToGeometryMesh, DataCenter.Instance.GmCurves[6]);
            // The reverse list on curve 6 must contain the same point instance read above as pt10.
            // A link restored only on the point's side would pass the previous line and fail here.
            Assert.IsTrue(DataCenter.Instance.GmCurves[6].FixedGmObjects.Contains(pt10));
            // Point 19 is fixed to solid 1, the extruded solid. The fixed object need not lie on a
            // boundary face.
            var pt19 = DataCenter.Instance.GmPoints[19];
            // The "Sld-" prefix must resolve to GmSolids, not to GmSurfaces. Surfaces and solids
            // both have an object with Id 1 in this project, so resolving the prefix to the wrong
            // collection would produce a link to the wrong object of a different kind.
            Assert.AreEqual(pt19.FixedToGeometryMesh, DataCenter.Instance.GmSolids[1]);
            // The extruded solid keeps its own FixedGmObjects list, separate from those of its six
            // faces. Point 19 must show up here even though it lies on none of surfaces 2 to 7.
            Assert.IsTrue(DataCenter.Instance.GmSolids[1].FixedGmObjects.Contains(pt19));
            // Curve 5 is fixed to surface 1 as well, so one surface may own several fixed objects
            // of different kinds (point 7 and curve 5).
            var crv5 = DataCenter.Instance.GmCurves[5];
            // Curve 5 runs from point 5 at (1, −1.5, 0) to point 6 at (0.3, −1.6, 0), in the plane
            // z = 0 of surface 1. It has no Surfaces attribute, so the FixedToMesh link is its
            // only tie to the surface.
            Assert.AreEqual(crv5.FixedToGeometryMesh, DataCenter.Instance.GmSurfaces[1]);
            // After this line, surface 1's FixedGmObjects is known to hold both pt7 and crv5.
            // Since only Contains is used, any further entries in the list would not make the test
            // fail.
            Assert.IsTrue(DataCenter.Instance.GmSurfaces[1].FixedGmObjects.Contains(crv5));
        }

        /// <summary>
        /// Two planar caps (surfaces 1 and 4), each with one hole surface (2 and 3), and an
        /// extruded solid. The hole surfaces appear only nested inside HoleSurfaces, not as
        /// top-level surface entries.
        /// </summary>
        [TestMethod]
        public void DeserializeExtrudedHoleInPlanarSurface()
        {
            // The hole edges combine a NURBS curve given by sample points (no knots or control
            // points) with a line segment back to the start. A hole boundary is therefore a closed
            // loop of two curves.
            var sb = new System.Text.StringBuilder();
            // The material, element type and solver sections are carried along but not checked.
            // Surface 4 is listed after surface 1 and before 5, with its hole (Id 3) nested inside
            // it, so Ids are not read in ascending order.
            sb.AppendLine(@"<Data>
    <Geometry>
      <Points>
        <Point Id=""1"" Flag=""1"" Layer=""1"" XYZ=""2, -0.4, 0"" Curves=""1, 4, 16"" />
        <Point Id=""2"" Flag=""1"" Layer=""1"" XYZ=""1.2, -3, 0"" Curves=""1, 2, 19"" />
        <Point Id=""3"" Flag=""1"" Layer=""1"" XYZ=""-1.6, -0.6, 0"" Curves=""2, 3, 18"" />
        <Point Id=""4"" Flag=""1"" Layer=""1"" XYZ=""-0.4, 1.4, 0"" Curves=""3, 5, 17"" />
        <Point Id=""5"" Flag=""1"" Layer=""1"" XYZ=""0.872617122219951, 1.08154280554988, 0"" Curves=""4, 5, 15"" />
        <Point Id=""6"" Flag=""1"" Layer=""1"" XYZ=""0.8, -0.4, 0"" Curves=""6, 7, 21"" />
        <Point Id=""7"" Flag=""1"" Layer=""1"" XYZ=""-0.3, -1, 0"" Curves=""6, 7, 20"" />
        <Point Id=""8"" Flag=""1"" Layer=""1"" XYZ=""2, -0.3, 2.7"" Curves=""8, 12, 16"" />
        <Point Id=""9"" Flag=""1"" Layer=""1"" XYZ=""0.872617122219951, 1.18154280554988, 2.7"" Curves=""8, 9, 15"" />
        <Point Id=""10"" Flag=""1"" Layer=""1"" XYZ=""-0.4, 1.5, 2.7"" Curves=""9, 10, 17"" />
        <Point Id=""11"" Flag=""1"" Layer=""1"" XYZ=""-1.6, -0.5, 2.7"" Curves=""10, 11, 18"" />
        <Point Id=""12"" Flag=""1"" Layer=""1"" XYZ=""1.2, -2.9, 2.7"" Curves=""11, 12, 19"" />
        <Point Id=""13"" Flag=""1"" Layer=""1"" XYZ=""0.8, -0.3, 2.7"" Curves=""13, 14, 21"" />
        <Point Id=""14"" Flag=""1"" Layer=""1"" XYZ=""-0.3, -0.9, 2.7"" Curves=""13, 14, 20"" />
      </Points>
      <Curves>
        <LineSegment Id=""1"" Flag=""1"" Layer=""1"" S=""1"" E=""2"" Surfaces=""1, 9"" />
        <LineSegment Id=""2"" Flag=""1"" Layer=""1"" S=""2"" E=""3"" Surfaces=""1, 8"" />
        <LineSegment Id=""3"" Flag=""1"" Layer=""1"" S=""3"" E=""4"" Surfaces=""1, 7"" />
        <CircularArc Id=""4"" Flag=""1"" Layer=""1"" S=""1"" E=""5"" Surfaces=""1, 5"" Radius=""1.81107702762748"" Domain=""0, 1.07963272850864"">
          <Plane Origin=""0.2, -0.6, 0"" XAxis=""0.993883734673619, 0.110431526074847, 0"" YAxis=""-0.110431526074847, 0.993883734673619, 0"" />
        </CircularArc>
        <LineSegment Id=""5"" Flag=""1"" Layer=""1"" S=""5"" E=""4"" Surfaces=""1, 6"" />
        <NurbsCurve Id=""6"" Flag=""1"" Layer=""1"" S=""6"" E=""7"" Surfaces=""2, 10"" Degree=""3"">
          <SamplePoints>
            <SamplePoint XYZ=""1.3, -1, 0"" />
            <SamplePoint XYZ=""0.5, -1.8, 0"" />
          </SamplePoints>
        </NurbsCurve>
        <LineSegment Id=""7"" Flag=""1"" Layer=""1"" S=""7"" E=""6"" Surfaces=""2, 11"" />
        <CircularArc Id=""8"" Flag=""1"" Layer=""1"" S=""8"" E=""9"" Surfaces=""4, 5"" Radius=""1.81107702762748"" Domain=""0, 1.07963272850864"">
          <Plane Origin=""0.2, -0.5, 2.7"" XAxis=""0.993883734673619, 0.110431526074847, 0"" YAxis=""-0.110431526074847, 0.993883734673619, 0"" />
        </CircularArc>
        <LineSegment Id=""9"" Flag=""1"" Layer=""1"" S=""9"" E=""10"" Surfaces=""4, 6"" />
        <LineSegment Id=""10"" Flag=""1"" Layer=""1"" S=""11"" E=""10"" Surfaces=""4, 7"" />
        <LineSegment Id=""11"" Flag=""1"" Layer=""1"" S=""12"" E=""11"" Surfaces=""4, 8"" />
        <LineSegment Id=""12"" Flag=""1"" Layer=""1"" S=""8"" E=""12"" Surfaces=""4, 9"" />
        <NurbsCurve Id=""13"" Flag=""1"" Layer=""1"" S=""13"" E=""14"" Surfaces=""3, 10"" Degree=""3"">
          <SamplePoints>
            <SamplePoint XYZ=""1.3, -0.9, 2.7"" />
            <SamplePoint XYZ=""0.5, -1.7, 2.7"" />
          </SamplePoints>
        </NurbsCurve>
        <LineSegment Id=""14"" Flag=""1"" Layer=""1"" S=""14"" E=""13"" Surfaces=""3, 11"" />
        <LineSegment Id=""15"" Flag=""1"" Layer=""1"" S=""5"" E=""9"" Surfaces=""5, 6"" />
        <LineSegment Id=""16"" Flag=""1"" Layer=""1"" S=""1"" E=""8"" Surfaces=""5, 9"" />
        <LineSegment Id=""17"" Flag=""1"" Layer=""1"" S=""4"" E=""10"" Surfaces=""6, 7"" />
        <LineSegment Id=""18"" Flag=""1"" Layer=""1"" S=""3"" E=""11"" Surfaces=""7, 8"" />
        <LineSegment Id=""19"" Flag=""1"" Layer=""1"" S=""2"" E=""12"" Surfaces=""8, 9"" />
        <LineSegment Id=""20"" Flag=""1"" Layer=""1"" S=""7"" E=""14"" Surfaces=""10, 11"" />
        <LineSegment Id=""21"" Flag=""1"" Layer=""1"" S=""6"" E=""13"" Surfaces=""10, 11"" />
      </Curves>
      <Surfaces>
        <PlanarSurface Id=""1"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""4, 5, 3, 2, 1"" Solids=""1"">
          <HoleSurfaces>
            <PlanarSurface Id=""2"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""6, 7"" />
          </HoleSurfaces>
        </PlanarSurface>
        <PlanarSurface Id=""4"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""8, 9, 10, 11, 12"" Solids=""1"">
          <HoleSurfaces>
            <PlanarSurface Id=""3"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""13, 14"" />
          </HoleSurfaces>
        </PlanarSurface>
        <ExtrudedSurface Id=""5"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""4, 15, 8, 16"" Solids=""1"" ExtrusionVector=""0, 0.1, 2.7"" />
        <ExtrudedSurface Id=""6"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""5, 17, 9, 15"" Solids=""1"" ExtrusionVector=""0, 0.1, 2.7"" />
        <ExtrudedSurface Id=""7"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""3, 17, 10, 18"" Solids=""1"" ExtrusionVector=""0, 0.1, 2.7"" />
        <ExtrudedSurface Id=""8"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""2, 18, 11, 19"" Solids=""1"" ExtrusionVector=""0, 0.1, 2.7"" />
        <ExtrudedSurface Id=""9"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""1, 19, 12, 16"" Solids=""1"" ExtrusionVector=""0, 0.1, 2.7"" />
        <ExtrudedSurface Id=""10"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""6, 20, 13, 21"" Solids=""1"" ExtrusionVector=""0, 0.1, 2.7"" />
        <ExtrudedSurface Id=""11"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""7, 21, 14, 20"" Solids=""1"" ExtrusionVector=""0, 0.1, 2.7"" />
      </Surfaces>
      <Solids>
        <ExtrudedSolid Id=""1"" Flag=""1"" Layer=""1"" ElementType=""1"" OuterSurfaces=""1, 4, 5, 6, 7, 8, 9, 10, 11"" BaseSurface=""1"" ExtrusionVector=""0, 0.1, 2.7"" />
      </Solids>
    </Geometry>
    <ElementTypes>
      <UnspecifiedType Id=""1"" Name=""Unspecified types"" Flag=""1"" AutomaticName=""True"" Color=""#FF00FFFF"" Solids=""1"" Material=""1"" Linearity=""Linear"" IgnoreNegativeJacobian=""False"" IgnoreElementTypeException=""False"" FEMeshStructured=""False"" FEMeshQuadratic=""False"" GammaRef=""0"" GammaCoef=""0"" PrepareCalculation=""False"" InitialStrain=""Default"" InitialStress=""Default"" SubtypeInt=""0"" TargetGmType=""Solid"">
        <Geometry3D />
      </UnspecifiedType>
    </ElementTypes>
    <Materials>
      <ConcreteMaterial Id=""1"" Name=""Concrete"" Flag=""1"" Prototype=""CC3DNonLinCementitious2"" IsModified=""False"" Color=""#FF00008B"" ElementTypes=""1"">
        <Generator Name=""EuroCode 2"" Prototype=""CC3DNonLinCementitious2"" IsModified=""False"">
          <EnumParameter Name=""StrengthClass"" Value=""12/15"" />
          <EnumParameter Name=""GenerateFor"" Value=""Design"" />
        </Generator>
        <SubGenerators>
          <SubGenerator Name=""GFf"" Prototype=""CC3DNonLinCementitious2"" IsModified=""False"" SubName=""GFf"">
            <EnumParameter Name=""Type"" Value=""BC48"" />
            <EnumParameter Name=""BC48_Concrete"" Value=""C25/30"" />
            <EnumParameter Name=""BC48_Weight_of_fibres"" Value=""2.5"" />
            <EnumParameter Name=""Dramix5d_Concrete"" Value=""C40/50"" />
            <EnumParameter Name=""Dramix5d_Weight_of_fibres"" Value=""20"" />
            <EnumParameter Name=""Hooked_end_steel_Concrete"" Value=""C25/30"" />
            <EnumParameter Name=""Hooked_end_steel_Weight_of_fibres"" Value=""20"" />
            <RealParameter Name=""Calculated_GFF"" Value=""0"" Unit=""N/mm"" />
            <RealParameter Name=""Calculated_WFF"" Value=""0"" Unit=""mm"" />
          </SubGenerator>
          <SubGenerator Name=""Generate_Parameters_for_aggregate_type"" Prototype=""CC3DNonLinCementitious2"" IsModified=""False"" SubName=""ConcreteTempDep"">
            <EnumParameter Name=""Aggregate_type"" Value=""Siliceous"" />
          </SubGenerator>
        </SubGenerators>
        <EnumParameter Name=""Material_Prototype"" Value=""CC3DNonLinCementitious2"" />
        <RealParameter Name=""Young's modulus"" Value=""27"" Unit=""GPa"" />
        <RealParameter Name=""Poisson's ratio"" Value=""0.2"" />
        <RealParameter Name=""Tension strength Ft"" Value=""0.733333333333333"" Unit=""MPa"" />
        <RealParameter Name=""Compression strength Fc"" Value=""-8"" Unit=""MPa"" />
        <RealParameter Name=""Fracture energy Gf"" Value=""1.83333333333333E-05"" Unit=""MN/m"" />
        <RealParameter Name=""Fixed crack"" Value=""1"" />
        <BoolParameter Name=""Activate crack spacing"" Value=""False"" />
        <RealParameter Name=""Crack spacing"" Value=""0.05"" Unit=""m"" />
        <BoolParameter Name=""Activate crack spacing min"" Value=""False"" />
        <RealParameter Name=""Crack spacing min"" Value=""0.01"" Unit=""m"" />
        <BoolParameter Name=""Activate tension stiffening"" Value=""False"" />
        <RealParameter Name=""Tension stiffening"" Value=""0.4"" />
        <BoolParameter Name=""Activate aggregate interlock"" Value=""True"" />
        <RealParameter Name=""Agg size"" Value=""0.02"" Unit=""m"" />
        <BoolParameter Name=""Activate shear factor"" Value=""False"" />
        <RealParameter Name=""Shear factor"" Value=""20"" />
        <BoolParameter Name=""Activate unloading factor"" Value=""False"" />
        <RealParameter Name=""Unloading factor"" Value=""0"" />
        <RealParameter Name=""GFF"" Value=""1.7"" Unit=""N/mm"" />
        <RealParameter Name=""WFF"" Value=""3.5"" Unit=""mm"" />
        <GeneratorParameter Name=""Generate GFF WFF"" SubGenerator=""GFf"" GeneratorSubName=""GFf"" />
        <RealParameter Name=""Plastic strain EPS CP"" Value=""-0.00147551447958879"" />
        <RealParameter Name=""Onset of crushing Fc0"" Value=""-1.54"" Unit=""MPa"" />
        <RealParameter Name=""Critical comp disp Wd"" Value=""-0.0005"" Unit=""m"" />
        <RealParameter Name=""Fc reduction"" Value=""0.5"" />
        <BoolParameter Name=""Activate crush band min"" Value=""False"" />
        <RealParameter Name=""Crush band min"" Value=""0.3"" Unit=""m"" />
        <RealParameter Name=""Excentricity EXC"" Value=""0.52"" />
        <RealParameter Name=""Dir of pl flow BETA"" Value=""0"" />
        <RealParameter Name=""Rho density"" Value=""0.0023"" Unit=""kton/m^3"" />
        <RealParameter Name=""Thermal expansion"" Value=""1.2E-05"" Unit=""°C^-1"" />
        <BoolParameter Name=""Activate substepping"" Value=""False"" />
        <RealParameter Name=""Substeps per Ft"" Value=""3"" />
        <RealParameter Name=""Max substeps"" Value=""20"" />
        <BoolParameter Name=""Limit tau crack"" Value=""False"" />
        <RealParameter Name=""Radial cracks"" Value=""10"" />
        <RealParameter Name=""Beta fatigue"" Value=""0.06"" />
        <RealParameter Name=""Ksi fatigue"" Value=""0.0001"" />
        <GeneratorParameter Name=""Generate parameters"" SubGenerator=""Generate_Parameters_for_aggregate_type"" GeneratorSubName=""ConcreteTempDep"" />
        <FunctionParameter Name=""Function for E"" />
        <FunctionParameter Name=""Function for FT"" />
        <FunctionParameter Name=""Function for FC"" />
        <FunctionParameter Name=""Function for FC0"" />
        <FunctionParameter Name=""Function for WD"" />
        <FunctionParameter Name=""Function for EPS CP"" />
        <FunctionParameter Name=""Function for GF"" />
        <FunctionParameter Name=""Function for EPS T"" />
      </ConcreteMaterial>
    </Materials>
    <LoadCases>
      <AmLoadCase Id=""1"" Name=""Body force"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""BodyForce"" LoadCategory=""DeadLoad"" ApplyInAllSubsteps=""False"" Color=""#FFD3D3D3"" />
      <AmLoadCase Id=""2"" Name=""Supports"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""Supports"" LoadCategory=""Undefined"" ApplyInAllSubsteps=""False"" Color=""#FF008000"" />
      <AmLoadCase Id=""3"" Name=""Forces"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""Forces"" LoadCategory=""LiveLoad"" ApplyInAllSubsteps=""False"" Color=""#FFBDB76B"" />
    </LoadCases>
    <SolutionParameters>
      <AmParameters Id=""1"" Name=""Newton-Raphson"" AutomaticName=""True"" UseLineSearch=""True"" UseCustomBreakCriteria=""False"" UseIterationWithLowestError=""False"" RepeatNoConvergedStep=""False"">
        <General SolutionMethod=""NewtonRaphson"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""ModifiedNR"" LinearSolver=""PARDISO"" ExtendAccuracyFactor=""2"" SolverIterationLimit=""10000"" PardisoRequiredAccuracy=""1E-08"" IterationLimit=""60"" NegligibleSizeType=""Relative"" NegligibleSizeRelative=""1E-06"" NegligibleSizeAbsolute=""1E-05"" ConvergenceMainCriteria_1=""0.01"" ConvergenceMainCriteria_2=""0.01"" ConvergenceMainCriteria_3=""0.01"" ConvergenceMainCriteria_4=""0.0001"" />
        <ArcLength ArcLengthType=""ConsistentlyLinearised"" ArcLengthOptimization=""Constant"" LoadDisplacementRatio=""0.2"" LoadingDisplacement=""RatioConstant"" ReferenceNumberOfIterations=""10"" BaseStepLength=""First"" StepLength=""0.0001"" StepLengthAtNode=""False"" StepLengthOnceNode=""10"" StepLengthOnceDirection=""x"" StepLengthOnceMultiplier=""0.3"" />
        <LineSearch LineSearchIteration=""WithIterations"" LineSearchIterationLimit=""3"" UnbalancedEnergyLimit=""0.8"" MinimumEta=""0.1"" MaximumEta=""1"" />
        <ConditionalBreakCriteria ConvergenceIterCriteria_1=""10000"" ConvergenceStepCriteria_1=""10"" ConvergenceIterCriteria_2=""10000"" ConvergenceStepCriteria_2=""10"" ConvergenceIterCriteria_3=""10000"" ConvergenceStepCriteria_3=""10"" ConvergenceIterCriteria_4=""100000"" ConvergenceStepCriteria_4=""100"" />
        <Others BestIterationForCriteria_1=""False"" BestIterationForCriteria_2=""True"" BestIterationForCriteria_3=""True"" BestIterationForCriteria_4=""False"" BestIterationSearchRange=""10"" StepLoadReductionAllowance=""5"" ReduceStepLoadCoeff=""0.5"" />
      </AmParameters>
      <AmParameters Id=""2"" Name=""Arc-Length"" AutomaticName=""True"" UseLineSearch=""True"" UseCustomBreakCriteria=""False"" UseIterationWithLowestError=""False"" RepeatNoConvergedStep=""False"">
        <General SolutionMethod=""ArcLength"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""ModifiedNR"" LinearSolver=""PARDISO"" ExtendAccuracyFactor=""2"" SolverIterationLimit=""10000"" PardisoRequiredAccuracy=""1E-08"" IterationLimit=""60"" NegligibleSizeType=""Relative"" NegligibleSizeRelative=""1E-06"" NegligibleSizeAbsolute=""1E-05"" ConvergenceMainCriteria_1=""0.01"" ConvergenceMainCriteria_2=""0.01"" ConvergenceMainCriteria_3=""0.01"" ConvergenceMainCriteria_4=""0.0001"" />
        <ArcLength ArcLengthType=""ConsistentlyLinearised"" ArcLengthOptimization=""Constant"" LoadDisplacementRatio=""0.2"" LoadingDisplacement=""RatioConstant"" ReferenceNumberOfIterations=""10"" BaseStepLength=""First"" StepLength=""0.0001"" StepLengthAtNode=""False"" StepLengthOnceNode=""10"" StepLengthOnceDirection=""x"" StepLengthOnceMultiplier=""0.3"" />
        <LineSearch LineSearchIteration=""WithIterations"" LineSearchIterationLimit=""3"" UnbalancedEnergyLimit=""0.8"" MinimumEta=""0.1"" MaximumEta=""1"" />
        <ConditionalBreakCriteria ConvergenceIterCriteria_1=""10000"" ConvergenceStepCriteria_1=""10"" ConvergenceIterCriteria_2=""10000"" ConvergenceStepCriteria_2=""10"" ConvergenceIterCriteria_3=""10000"" ConvergenceStepCriteria_3=""10"" ConvergenceIterCriteria_4=""100000"" ConvergenceStepCriteria_4=""100"" />
        <Others BestIterationForCriteria_1=""False"" BestIterationForCriteria_2=""True"" BestIterationForCriteria_3=""True"" BestIterationForCriteria_4=""False"" BestIterationSearchRange=""10"" StepLoadReductionAllowance=""5"" ReduceStepLoadCoeff=""0.5"" />
      </AmParameters>
    </SolutionParameters>
    <Layers>
      <Layer Id=""1"" Name=""Layer 1"" Flag=""1"" OrderIndex=""1"" IsExpanded=""True"" IsTransparent=""False"" Color=""#FFBDB76B"" IsActive=""True"" Points=""1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14"" Curves=""1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21"" Surfaces=""1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11"" Solids=""1"" />
    </Layers>
 </Data>");
            // 3D analysis must be set before the load, as in the other solid tests.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;
            // No validity check follows here. The test relies on the explicit counts and links
            // below.
            DeserializeHelper.DeserializeSerializeDeserialize(sb);
            // Only one solid exists, because this project has no HoleSolids element. Its
            // ElementType="1" points to the UnspecifiedType entry, whose Solids attribute lists
            // the same solid back.
            Assert.AreEqual(DataCenter.Instance.GmSolids.Count, 1);
            // 11 surfaces: nine top-level entries plus the two nested hole surfaces. A count of 9
            // would mean nested holes were not registered in GmSurfaces.
            Assert.AreEqual(DataCenter.Instance.GmSurfaces.Count, 11);
            // 21 curves and 14 points, as in the XML, including the NURBS hole edges defined by
            // sample points.
            Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 21);
            // Points 1 to 7 lie at z = 0 and points 8 to 14 at z = 2.7, each shifted by the
            // extrusion vector. For example, point 1 at (2, −0.4, 0) plus (0, 0.1, 2.7) gives
            // point 8 at (2, −0.3, 2.7).
            Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 14);

            // Solid 1 has nine outer faces. Hole surfaces 2 and 3 are not among them, since
            // OuterSurfaces lists 1, 4 and 5 to 11.
            var gsld = DataCenter.Instance.GmSolids[1];
            // The nine entries in OuterSurfaces are 1, 4, 5, 6, 7, 8, 9, 10 and 11. Surfaces 10
            // and 11 are the side walls extruded from the hole edges 6 and 7. The walls of the
            // hole therefore count as outer faces of the solid, while the hole surfaces 2 and 3
            // themselves do not.
            Assert.AreEqual(gsld.OuterBoundary.Faces.Count, 9);
            // Each face carries one orientation entry. The two lists must stay the same length,
            // and a mismatch after the reload shows up here.
            Assert.AreEqual(gsld.OuterBoundary.FacesOrientations.Count, 9);

            // This is the bottom cap at z = 0, bounded by the arc 4 and segments 5, 3, 2 and 1 in
            // that listed order, with hole 2 nested inside it in the XML.
            var surface1 = DataCenter.Instance.GmSurfaces[1];
            // Surface 1 owns exactly one hole, nested inside it in the XML.
            Assert.IsTrue(surface1.HasHoleSurfaces);
            // The hole is bounded by curve 6, a degree-3 NURBS given by two sample points, and
            // segment 7 back from point 7 to point 6. Count() enumerates the hole list, and the
            // value 1 matches the single nested entry.
            Assert.AreEqual(surface1.HoleSurfaces.Count(), 1);
            // The hole must point back to its owner through ParentHoleSurface. Nesting in the XML
            // is the only place this parent link is written.
            Assert.AreEqual(surface1.HoleSurfaces.ElementAt(0).ParentHoleSurface, surface1);

            // The same holds for the top cap, surface 4, and its hole surface 3.
            var surface4 = DataCenter.Instance.GmSurfaces[4];
            // Surface 4 is the top cap at z = 2.7. Its hole, surface 3, is bounded by curves 13
            // and 14, which are the bottom hole edges 6 and 7 shifted by the extrusion vector.
            Assert.IsTrue(surface4.HasHoleSurfaces);
            // Exactly one hole is expected. A duplicate created when the nested entry is read
            // again on the second load would give 2 here.
            Assert.AreEqual(surface4.HoleSurfaces.Count(), 1);
            // ElementAt(0) is reached only after the count check above has passed, so it never
            // runs on an empty list. The parent must be surface4 itself, not surface1, which also
            // checks that the two caps' holes are not mixed up.
            Assert.AreEqual(surface4.HoleSurfaces.ElementAt(0).ParentHoleSurface, surface4);
        }

        /// <summary>
        /// A hole modeled as a whole solid: extruded solid 2 sits nested inside solid 1 under
        /// HoleSolids. Both share one element type entry, which lists only solid 1.
        /// </summary>
        [TestMethod]
        public void DeseriliazeHoleInSolid()
        {
            // Hole solid 2 has its own six faces (7 to 12), bound only to Solids="2". Its
            // extrusion vector (0, 0.05, 0.75) is half of the outer one (0, 0.1, 1.5).
            var sb = new System.Text.StringBuilder();
            // The outer box has base points 1 to 4 at z = 0 and top points 5 to 8 at z = 1.5. The
            // hole box has base points 9 to 12 at z = 0.375 and top points 13 to 16 at z = 1.125,
            // inside the outer height range. For example, point 9 at (0.9, −0.5625, 0.375) plus
            // (0, 0.05, 0.75) gives point 13 at (0.9, −0.5125, 1.125). The layer lists both
            // solids, while the element type lists only solid 1.
            sb.AppendLine(@"<Data>
  <Geometry>
    <Points>
      <Point Id=""1"" Flag=""1"" Layer=""1"" XYZ=""1.6, -0.7, 0"" Curves=""1, 4, 10"" />
      <Point Id=""2"" Flag=""1"" Layer=""1"" XYZ=""1.1, -2.5, 0"" Curves=""1, 2, 9"" />
      <Point Id=""3"" Flag=""1"" Layer=""1"" XYZ=""-1.7, -0.1, 0"" Curves=""2, 3, 11"" />
      <Point Id=""4"" Flag=""1"" Layer=""1"" XYZ=""-0.2, 1.4, 0"" Curves=""3, 4, 12"" />
      <Point Id=""5"" Flag=""1"" Layer=""1"" XYZ=""1.6, -0.6, 1.5"" Curves=""5, 8, 10"" />
      <Point Id=""6"" Flag=""1"" Layer=""1"" XYZ=""1.1, -2.4, 1.5"" Curves=""5, 6, 9"" />
      <Point Id=""7"" Flag=""1"" Layer=""1"" XYZ=""-1.7, 8.32667268468867E-17, 1.5"" Curves=""6, 7, 11"" />
      <Point Id=""8"" Flag=""1"" Layer=""1"" XYZ=""-0.2, 1.5, 1.5"" Curves=""7, 8, 12"" />
      <Point Id=""9"" Flag=""1"" Layer=""1"" XYZ=""0.9, -0.5625, 0.375"" Curves=""13, 16, 22"" />
      <Point Id=""10"" Flag=""1"" Layer=""1"" XYZ=""0.65, -1.4625, 0.375"" Curves=""13, 14, 21"" />
      <Point Id=""11"" Flag=""1"" Layer=""1"" XYZ=""-0.75, -0.2625, 0.375"" Curves=""14, 15, 23"" />
      <Point Id=""12"" Flag=""1"" Layer=""1"" XYZ=""8.32667268468867E-17, 0.4875, 0.375"" Curves=""15, 16, 24"" />
      <Point Id=""13"" Flag=""1"" Layer=""1"" XYZ=""0.9, -0.5125, 1.125"" Curves=""17, 20, 22"" />
      <Point Id=""14"" Flag=""1"" Layer=""1"" XYZ=""0.65, -1.4125, 1.125"" Curves=""17, 18, 21"" />
      <Point Id=""15"" Flag=""1"" Layer=""1"" XYZ=""-0.75, -0.2125, 1.125"" Curves=""18, 19, 23"" />
      <Point Id=""16"" Flag=""1"" Layer=""1"" XYZ=""8.32667268468867E-17, 0.5375, 1.125"" Curves=""19, 20, 24"" />
    </Points>
    <Curves>
      <LineSegment Id=""1"" Flag=""1"" Layer=""1"" S=""1"" E=""2"" Surfaces=""1, 3"" />
      <LineSegment Id=""2"" Flag=""1"" Layer=""1"" S=""2"" E=""3"" Surfaces=""1, 4"" />
      <LineSegment Id=""3"" Flag=""1"" Layer=""1"" S=""3"" E=""4"" Surfaces=""1, 5"" />
      <LineSegment Id=""4"" Flag=""1"" Layer=""1"" S=""1"" E=""4"" Surfaces=""1, 6"" />
      <LineSegment Id=""5"" Flag=""1"" Layer=""1"" S=""5"" E=""6"" Surfaces=""2, 3"" />
      <LineSegment Id=""6"" Flag=""1"" Layer=""1"" S=""6"" E=""7"" Surfaces=""2, 4"" />
      <LineSegment Id=""7"" Flag=""1"" Layer=""1"" S=""7"" E=""8"" Surfaces=""2, 5"" />
      <LineSegment Id=""8"" Flag=""1"" Layer=""1"" S=""5"" E=""8"" Surfaces=""2, 6"" />
      <LineSegment Id=""9"" Flag=""1"" Layer=""1"" S=""2"" E=""6"" Surfaces=""3, 4"" />
      <LineSegment Id=""10"" Flag=""1"" Layer=""1"" S=""1"" E=""5"" Surfaces=""3, 6"" />
      <LineSegment Id=""11"" Flag=""1"" Layer=""1"" S=""3"" E=""7"" Surfaces=""4, 5"" />
      <LineSegment Id=""12"" Flag=""1"" Layer=""1"" S=""4"" E=""8"" Surfaces=""5, 6"" />
      <LineSegment Id=""13"" Flag=""1"" Layer=""1"" S=""9"" E=""10"" Surfaces=""7, 9"" />
      <LineSegment Id=""14"" Flag=""1"" Layer=""1"" S=""10"" E=""11"" Surfaces=""7, 10"" />
      <LineSegment Id=""15"" Flag=""1"" Layer=""1"" S=""11"" E=""12"" Surfaces=""7, 11"" />
      <LineSegment Id=""16"" Flag=""1"" Layer=""1"" S=""9"" E=""12"" Surfaces=""7, 12"" />
      <LineSegment Id=""17"" Flag=""1"" Layer=""1"" S=""13"" E=""14"" Surfaces=""8, 9"" />
      <LineSegment Id=""18"" Flag=""1"" Layer=""1"" S=""14"" E=""15"" Surfaces=""8, 10"" />
      <LineSegment Id=""19"" Flag=""1"" Layer=""1"" S=""15"" E=""16"" Surfaces=""8, 11"" />
      <LineSegment Id=""20"" Flag=""1"" Layer=""1"" S=""13"" E=""16"" Surfaces=""8, 12"" />
      <LineSegment Id=""21"" Flag=""1"" Layer=""1"" S=""10"" E=""14"" Surfaces=""9, 10"" />
      <LineSegment Id=""22"" Flag=""1"" Layer=""1"" S=""9"" E=""13"" Surfaces=""9, 12"" />
      <LineSegment Id=""23"" Flag=""1"" Layer=""1"" S=""11"" E=""15"" Surfaces=""10, 11"" />
      <LineSegment Id=""24"" Flag=""1"" Layer=""1"" S=""12"" E=""16"" Surfaces=""11, 12"" />
    </Curves>
    <Surfaces>
      <PolygonalSurface Id=""1"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""1, 2, 3, 4"" Solids=""1"" />
      <PolygonalSurface Id=""2"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""5, 6, 7, 8"" Solids=""1"" />
      <ExtrudedSurface Id=""3"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""1, 9, 5, 10"" Solids=""1"" ExtrusionVector=""0, 0.1, 1.5"" />
      <ExtrudedSurface Id=""4"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""2, 11, 6, 9"" Solids=""1"" ExtrusionVector=""0, 0.1, 1.5"" />
      <ExtrudedSurface Id=""5"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""3, 12, 7, 11"" Solids=""1"" ExtrusionVector=""0, 0.1, 1.5"" />
      <ExtrudedSurface Id=""6"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""4, 12, 8, 10"" Solids=""1"" ExtrusionVector=""0, 0.1, 1.5"" />
      <PolygonalSurface Id=""7"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""13, 14, 15, 16"" Solids=""2"" />
      <PolygonalSurface Id=""8"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""17, 18, 19, 20"" Solids=""2"" />
      <ExtrudedSurface Id=""9"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""13, 21, 17, 22"" Solids=""2"" ExtrusionVector=""0, 0.05, 0.75"" />
      <ExtrudedSurface Id=""10"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""14, 23, 18, 21"" Solids=""2"" ExtrusionVector=""0, 0.05, 0.75"" />
      <ExtrudedSurface Id=""11"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""15, 24, 19, 23"" Solids=""2"" ExtrusionVector=""0, 0.05, 0.75"" />
      <ExtrudedSurface Id=""12"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""16, 24, 20, 22"" Solids=""2"" ExtrusionVector=""0, 0.05, 0.75"" />
    </Surfaces>
    <Solids>
      <ExtrudedSolid Id=""1"" Flag=""1"" Layer=""1"" ElementType=""1"" OuterSurfaces=""1, 2, 3, 4, 5, 6"" BaseSurface=""1"" ExtrusionVector=""0, 0.1, 1.5"">
        <HoleSolids>
          <ExtrudedSolid Id=""2"" Flag=""1"" Layer=""1"" OuterSurfaces=""7, 8, 9, 10, 11, 12"" BaseSurface=""7"" ExtrusionVector=""0, 0.05, 0.75"" />
        </HoleSolids>
      </ExtrudedSolid>
    </Solids>
  </Geometry>
  <ElementTypes>
    <UnspecifiedType Id=""1"" Name=""Unspecified types"" Flag=""1"" AutomaticName=""True"" Color=""#FF00FFFF"" Solids=""1"" Material=""1"" Linearity=""Linear"" IgnoreNegativeJacobian=""False"" IgnoreElementTypeException=""False"" FEMeshStructured=""False"" FEMeshQuadratic=""False"" GammaRef=""0"" GammaCoef=""0"" PrepareCalculation=""False"" InitialStrain=""Default"" InitialStress=""Default"" SubtypeInt=""0"" TargetGmType=""Solid"">
      <Geometry3D />
    </UnspecifiedType>
  </ElementTypes>
  <Materials>
    <ConcreteMaterial Id=""1"" Name=""Concrete"" Flag=""1"" Prototype=""CC3DNonLinCementitious2"" IsModified=""False"" Color=""#FF00008B"" ElementTypes=""1"">
      <Generator Name=""EuroCode 2"" Prototype=""CC3DNonLinCementitious2"" IsModified=""False"">
        <EnumParameter Name=""StrengthClass"" Value=""12/15"" />
        <EnumParameter Name=""GenerateFor"" Value=""Design"" />
      </Generator>
      <SubGenerators>
        <SubGenerator Name=""GFf"" Prototype=""CC3DNonLinCementitious2"" IsModified=""False"" SubName=""GFf"">
          <EnumParameter Name=""Type"" Value=""BC48"" />
          <EnumParameter Name=""BC48_Concrete"" Value=""C25/30"" />
          <EnumParameter Name=""BC48_Weight_of_fibres"" Value=""2.5"" />
          <EnumParameter Name=""Dramix5d_Concrete"" Value=""C40/50"" />
          <EnumParameter Name=""Dramix5d_Weight_of_fibres"" Value=""20"" />
          <EnumParameter Name=""Hooked_end_steel_Concrete"" Value=""C25/30"" />
          <EnumParameter Name=""Hooked_end_steel_Weight_of_fibres"" Value=""20"" />
          <RealParameter Name=""Calculated_GFF"" Value=""0"" Unit=""N/mm"" />
          <RealParameter Name=""Calculated_WFF"" Value=""0"" Unit=""mm"" />
        </SubGenerator>
        <SubGenerator Name=""Generate_Parameters_for_aggregate_type"" Prototype=""CC3DNonLinCementitious2"" IsModified=""False"" SubName=""ConcreteTempDep"">
          <EnumParameter Name=""Aggregate_type"" Value=""Siliceous"" />
        </SubGenerator>
      </SubGenerators>
      <EnumParameter Name=""Material_Prototype"" Value=""CC3DNonLinCementitious2"" />
      <RealParameter Name=""Young's modulus"" Value=""27"" Unit=""GPa"" />
      <RealParameter Name=""Poisson's ratio"" Value=""0.2"" />
      <RealParameter Name=""Tension strength Ft"" Value=""0.733333333333333"" Unit=""MPa"" />
      <RealParameter Name=""Compression strength Fc"" Value=""-8"" Unit=""MPa"" />
      <RealParameter Name=""Fracture energy Gf"" Value=""1.83333333333333E-05"" Unit=""MN/m"" />
      <RealParameter Name=""Fixed crack"" Value=""1"" />
      <BoolParameter Name=""Activate crack spacing"" Value=""False"" />
      <RealParameter Name=""Crack spacing"" Value=""0.05"" Unit=""m"" />
      <BoolParameter Name=""Activate crack spacing min"" Value=""False"" />
      <RealParameter Name=""Crack spacing min"" Value=""0.01"" Unit=""m"" />
      <BoolParameter Name=""Activate tension stiffening"" Value=""False"" />
      <RealParameter Name=""Tension stiffening"" Value=""0.4"" />
      <BoolParameter Name=""Activate aggregate interlock"" Value=""True"" />
      <RealParameter Name=""Agg size"" Value=""0.02"" Unit=""m"" />
      <BoolParameter Name=""Activate shear factor"" Value=""False"" />
      <RealParameter Name=""Shear factor"" Value=""20"" />
      <BoolParameter Name=""Activate unloading factor"" Value=""False"" />
      <RealParameter Name=""Unloading factor"" Value=""0"" />
      <RealParameter Name=""GFF"" Value=""1.7"" Unit=""N/mm"" />
      <RealParameter Name=""WFF"" Value=""3.5"" Unit=""mm"" />
      <GeneratorParameter Name=""Generate GFF WFF"" SubGenerator=""GFf"" GeneratorSubName=""GFf"" />
      <RealParameter Name=""Plastic strain EPS CP"" Value=""-0.00147551447958879"" />
      <RealParameter Name=""Onset of crushing Fc0"" Value=""-1.54"" Unit=""MPa"" />
      <RealParameter Name=""Critical comp disp Wd"" Value=""-0.0005"" Unit=""m"" />
      <RealParameter Name=""Fc reduction"" Value=""0.5"" />
      <BoolParameter Name=""Activate crush band min"" Value=""False"" />
      <RealParameter Name=""Crush band min"" Value=""0.3"" Unit=""m"" />
      <RealParameter Name=""Excentricity EXC"" Value=""0.52"" />
      <RealParameter Name=""Dir of pl flow BETA"" Value=""0"" />
      <RealParameter Name=""Rho density"" Value=""0.0023"" Unit=""kton/m^3"" />
      <RealParameter Name=""Thermal expansion"" Value=""1.2E-05"" Unit=""°C^-1"" />
      <BoolParameter Name=""Activate substepping"" Value=""False"" />
      <RealParameter Name=""Substeps per Ft"" Value=""3"" />
      <RealParameter Name=""Max substeps"" Value=""20"" />
      <BoolParameter Name=""Limit tau crack"" Value=""False"" />
      <RealParameter Name=""Radial cracks"" Value=""10"" />
      <RealParameter Name=""Beta fatigue"" Value=""0.06"" />
      <RealParameter Name=""Ksi fatigue"" Value=""0.0001"" />
      <GeneratorParameter Name=""Generate parameters"" SubGenerator=""Generate_Parameters_for_aggregate_type"" GeneratorSubName=""ConcreteTempDep"" />
      <FunctionParameter Name=""Function for E"" />
      <FunctionParameter Name=""Function for FT"" />
      <FunctionParameter Name=""Function for FC"" />
      <FunctionParameter Name=""Function for FC0"" />
      <FunctionParameter Name=""Function for WD"" />
      <FunctionParameter Name=""Function for EPS CP"" />
      <FunctionParameter Name=""Function for GF"" />
      <FunctionParameter Name=""Function for EPS T"" />
    </ConcreteMaterial>
  </Materials>
  <LoadCases>
    <AmLoadCase Id=""1"" Name=""Body force"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""BodyForce"" LoadCategory=""DeadLoad"" ApplyInAllSubsteps=""False"" Color=""#FFD3D3D3"" />
    <AmLoadCase Id=""2"" Name=""Supports"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""Supports"" LoadCategory=""Undefined"" ApplyInAllSubsteps=""False"" Color=""#FF008000"" />
    <AmLoadCase Id=""3"" Name=""Forces"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""Forces"" LoadCategory=""LiveLoad"" ApplyInAllSubsteps=""False"" Color=""#FFBDB76B"" />
  </LoadCases>
  <SolutionParameters>
    <AmParameters Id=""1"" Name=""Newton-Raphson"" AutomaticName=""True"" UseLineSearch=""True"" UseCustomBreakCriteria=""False"" UseIterationWithLowestError=""False"" RepeatNoConvergedStep=""False"">
      <General SolutionMethod=""NewtonRaphson"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""ModifiedNR"" LinearSolver=""PARDISO"" ExtendAccuracyFactor=""2"" SolverIterationLimit=""10000"" PardisoRequiredAccuracy=""1E-08"" IterationLimit=""60"" NegligibleSizeType=""Relative"" NegligibleSizeRelative=""1E-06"" NegligibleSizeAbsolute=""1E-05"" ConvergenceMainCriteria_1=""0.01"" ConvergenceMainCriteria_2=""0.01"" ConvergenceMainCriteria_3=""0.01"" ConvergenceMainCriteria_4=""0.0001"" />
      <ArcLength ArcLengthType=""ConsistentlyLinearised"" ArcLengthOptimization=""Constant"" LoadDisplacementRatio=""0.2"" LoadingDisplacement=""RatioConstant"" ReferenceNumberOfIterations=""10"" BaseStepLength=""First"" StepLength=""0.0001"" StepLengthAtNode=""False"" StepLengthOnceNode=""10"" StepLengthOnceDirection=""x"" StepLengthOnceMultiplier=""0.3"" />
      <LineSearch LineSearchIteration=""WithIterations"" LineSearchIterationLimit=""3"" UnbalancedEnergyLimit=""0.8"" MinimumEta=""0.1"" MaximumEta=""1"" />
      <ConditionalBreakCriteria ConvergenceIterCriteria_1=""10000"" ConvergenceStepCriteria_1=""10"" ConvergenceIterCriteria_2=""10000"" ConvergenceStepCriteria_2=""10"" ConvergenceIterCriteria_3=""10000"" ConvergenceStepCriteria_3=""10"" ConvergenceIterCriteria_4=""100000"" ConvergenceStepCriteria_4=""100"" />
      <Others BestIterationForCriteria_1=""False"" BestIterationForCriteria_2=""True"" BestIterationForCriteria_3=""True"" BestIterationForCriteria_4=""False"" BestIterationSearchRange=""10"" StepLoadReductionAllowance=""5"" ReduceStepLoadCoeff=""0.5"" />
    </AmParameters>
    <AmParameters Id=""2"" Name=""Arc-Length"" AutomaticName=""True"" UseLineSearch=""True"" UseCustomBreakCriteria=""False"" UseIterationWithLowestError=""False"" RepeatNoConvergedStep=""False"">
      <General SolutionMethod=""ArcLength"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""ModifiedNR"" LinearSolver=""PARDISO"" ExtendAccuracyFactor=""2"" SolverIterationLimit=""10000"" PardisoRequiredAccuracy=""1E-08"" IterationLimit=""60"" NegligibleSizeType=""Relative"" NegligibleSizeRelative=""1E-06"" NegligibleSizeAbsolute=""1E-05"" ConvergenceMainCriteria_1=""0.01"" ConvergenceMainCriteria_2=""0.01"" ConvergenceMainCriteria_3=""0.01"" ConvergenceMainCriteria_4=""0.0001"" />
      <ArcLength ArcLengthType=""ConsistentlyLinearised"" ArcLengthOptimization=""Constant"" LoadDisplacementRatio=""0.2"" LoadingDisplacement=""RatioConstant"" ReferenceNumberOfIterations=""10"" BaseStepLength=""First"" StepLength=""0.0001"" StepLengthAtNode=""False"" StepLengthOnceNode=""10"" StepLengthOnceDirection=""x"" StepLengthOnceMultiplier=""0.3"" />
      <LineSearch LineSearchIteration=""WithIterations"" LineSearchIterationLimit=""3"" UnbalancedEnergyLimit=""0.8"" MinimumEta=""0.1"" MaximumEta=""1"" />
      <ConditionalBreakCriteria ConvergenceIterCriteria_1=""10000"" ConvergenceStepCriteria_1=""10"" ConvergenceIterCriteria_2=""10000"" ConvergenceStepCriteria_2=""10"" ConvergenceIterCriteria_3=""10000"" ConvergenceStepCriteria_3=""10"" ConvergenceIterCriteria_4=""100000"" ConvergenceStepCriteria_4=""100"" />
      <Others BestIterationForCriteria_1=""False"" BestIterationForCriteria_2=""True"" BestIterationForCriteria_3=""True"" BestIterationForCriteria_4=""False"" BestIterationSearchRange=""10"" StepLoadReductionAllowance=""5"" ReduceStepLoadCoeff=""0.5"" />
    </AmParameters>
  </SolutionParameters>
  <Layers>
    <Layer Id=""1"" Name=""Layer 1"" Flag=""1"" OrderIndex=""1"" IsExpanded=""True"" IsTransparent=""False"" Color=""#FFBDB76B"" IsActive=""True"" Points=""1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16"" Curves=""1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24"" Surfaces=""1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12"" Solids=""1, 2"" />
  </Layers>
</Data>");
            // 3D analysis is set before the load, because solids are present.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;
            // No CheckGeometryValidity call is made in this test. All assertions below read the
            // state after the second load.
            DeserializeHelper.DeserializeSerializeDeserialize(sb);
            // 2 solids: the outer one and its nested hole. The hole solid must also be registered
            // in GmSolids, not only attached to its parent.
            Assert.AreEqual(DataCenter.Instance.GmSolids.Count, 2);
            // 12 surfaces, 24 curves and 16 points, counting those of both the outer solid and the
            // hole solid.
            Assert.AreEqual(DataCenter.Instance.GmSurfaces.Count, 12);
            // 24 curves are 12 per box, times two: four base edges, four top edges and four
            // vertical edges. Curves 1 to 12 belong to the outer box and 13 to 24 to the hole.
            Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 24);
            // 16 points are the 8 corners of each box. Points 1 to 8 are the outer corners and 9
            // to 16 the hole corners.
            Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 16);

            // The outer boundary keeps six faces. The hole solid's faces must not be merged into
            // it.
            var solidWithHole = DataCenter.Instance.GmSolids[1];
            // Six entries from OuterSurfaces "1, 2, 3, 4, 5, 6". If the hole's faces 7 to 12 were
            // merged in, the count would be 12.
            Assert.AreEqual(solidWithHole.OuterBoundary.Faces.Count, 6);
            // One orientation per outer face, as in the extruded-hole test.
            Assert.AreEqual(solidWithHole.OuterBoundary.FacesOrientations.Count, 6);
            // HasHoleSolids must be true after the reload. This shows the nested HoleSolids
            // element was written back on save.
            Assert.IsTrue(solidWithHole.HasHoleSolids);
            // Only the first hole is checked. Its ParentHoleSolid must be solid 1, the same
            // instance held in GmSolids.
            Assert.AreEqual(solidWithHole.HoleSolids.ElementAt(0).ParentHoleSolid, solidWithHole);
        }

        /// <summary>
        /// Four revolved solids (1, 3, 5, 7), each with one revolved hole solid nested inside it.
        /// Every solid has two planar caps and two revolved side faces, and its edges are circular
        /// arcs.
        /// </summary>
        [TestMethod]
        public void DeserializeSolidsWithHole()
        {
            // The revolved side faces come in pairs with Angle values that differ only in the last
            // digits (1.02041037911811 and 1.0204103791181). Both forms are read as written.
            var sb = new System.Text.StringBuilder();
            // Solid 3 lists its hole solid 4, whose surfaces 9 to 12 come before the outer
            // surfaces 13 to 16. Solids 5 and 7 follow the same pattern. Loading must resolve
            // references by Id regardless of the order of entries, and the hole Ids (2, 4, 6, 8)
            // are not always one above the owner's Id in the surface list.
            sb.AppendLine(@"  <Data>
 <Geometry>
   <Points>
     <Point Id=""1"" Flag=""1"" Layer=""1"" XYZ=""1.1, -1.8, 0"" Curves=""1, 2, 6"" />
     <Point Id=""2"" Flag=""1"" Layer=""1"" XYZ=""0.0999999999999999, 1.2, 0"" Curves=""1, 2, 5"" />
     <Point Id=""3"" Flag=""1"" Layer=""1"" XYZ=""1.1, -2.83919983315969, 1.65694707928259"" Curves=""3, 4, 6"" />
     <Point Id=""4"" Flag=""1"" Layer=""1"" XYZ=""0.0999999999999999, -1.27015117360192, 4.21391526522859"" Curves=""3, 4, 5"" />
     <Point Id=""5"" Flag=""1"" Layer=""1"" XYZ=""0.85, -1.29729025503336, 0.848255766684687"" Curves=""7, 8, 12"" />
     <Point Id=""6"" Flag=""1"" Layer=""1"" XYZ=""0.35, 0.20270974496664, 0.848255766684687"" Curves=""7, 8, 11"" />
     <Point Id=""7"" Flag=""1"" Layer=""1"" XYZ=""0.85, -1.8168901716132, 1.67672930632598"" Curves=""9, 10, 12"" />
     <Point Id=""8"" Flag=""1"" Layer=""1"" XYZ=""0.35, -1.03236584183432, 2.95521339929898"" Curves=""9, 10, 11"" />
     <Point Id=""9"" Flag=""1"" Layer=""1"" XYZ=""0.5, 1.29458051006672, 2.40348846663063"" Curves=""13, 14, 18"" />
     <Point Id=""10"" Flag=""1"" Layer=""1"" XYZ=""-0.5, 4.29458051006672, 2.40348846663063"" Curves=""13, 14, 17"" />
     <Point Id=""11"" Flag=""1"" Layer=""1"" XYZ=""0.5, 0.255380676907034, 4.06043554591322"" Curves=""15, 16, 18"" />
     <Point Id=""12"" Flag=""1"" Layer=""1"" XYZ=""-0.5, 1.8244293364648, 6.61740373185921"" Curves=""15, 16, 17"" />
     <Point Id=""13"" Flag=""1"" Layer=""1"" XYZ=""0.25, 1.79729025503336, 3.25174423331531"" Curves=""19, 20, 24"" />
     <Point Id=""14"" Flag=""1"" Layer=""1"" XYZ=""-0.25, 3.29729025503336, 3.25174423331531"" Curves=""19, 20, 23"" />
     <Point Id=""15"" Flag=""1"" Layer=""1"" XYZ=""0.25, 1.27769033845352, 4.08021777295661"" Curves=""21, 22, 24"" />
     <Point Id=""16"" Flag=""1"" Layer=""1"" XYZ=""-0.25, 2.0622146682324, 5.35870186592961"" Curves=""21, 22, 23"" />
     <Point Id=""17"" Flag=""1"" Layer=""1"" XYZ=""-0.100000000000001, 4.38916102013344, 4.80697693326125"" Curves=""25, 26, 30"" />
     <Point Id=""18"" Flag=""1"" Layer=""1"" XYZ=""-1.1, 7.38916102013344, 4.80697693326125"" Curves=""25, 26, 29"" />
     <Point Id=""19"" Flag=""1"" Layer=""1"" XYZ=""-0.100000000000001, 3.34996118697375, 6.46392401254384"" Curves=""27, 28, 30"" />
     <Point Id=""20"" Flag=""1"" Layer=""1"" XYZ=""-1.1, 4.91900984653152, 9.02089219848984"" Curves=""27, 28, 29"" />
     <Point Id=""21"" Flag=""1"" Layer=""1"" XYZ=""-0.35, 4.89187076510008, 5.65523269994594"" Curves=""31, 32, 36"" />
     <Point Id=""22"" Flag=""1"" Layer=""1"" XYZ=""-0.850000000000001, 6.39187076510008, 5.65523269994594"" Curves=""31, 32, 35"" />
     <Point Id=""23"" Flag=""1"" Layer=""1"" XYZ=""-0.35, 4.37227084852024, 6.48370623958723"" Curves=""33, 34, 36"" />
     <Point Id=""24"" Flag=""1"" Layer=""1"" XYZ=""-0.850000000000001, 5.15679517829912, 7.76219033256023"" Curves=""33, 34, 35"" />
     <Point Id=""25"" Flag=""1"" Layer=""1"" XYZ=""-0.700000000000001, 7.48374153020016, 7.21046539989188"" Curves=""37, 38, 42"" />
     <Point Id=""26"" Flag=""1"" Layer=""1"" XYZ=""-1.7, 10.4837415302002, 7.21046539989188"" Curves=""37, 38, 41"" />
     <Point Id=""27"" Flag=""1"" Layer=""1"" XYZ=""-0.700000000000001, 6.44454169704047, 8.86741247917447"" Curves=""39, 40, 42"" />
     <Point Id=""28"" Flag=""1"" Layer=""1"" XYZ=""-1.7, 8.01359035659824, 11.4243806651205"" Curves=""39, 40, 41"" />
     <Point Id=""29"" Flag=""1"" Layer=""1"" XYZ=""-0.950000000000001, 7.9864512751668, 8.05872116657656"" Curves=""43, 44, 48"" />
     <Point Id=""30"" Flag=""1"" Layer=""1"" XYZ=""-1.45, 9.4864512751668, 8.05872116657656"" Curves=""43, 44, 47"" />
     <Point Id=""31"" Flag=""1"" Layer=""1"" XYZ=""-0.950000000000001, 7.46685135858696, 8.88719470621786"" Curves=""45, 46, 48"" />
     <Point Id=""32"" Flag=""1"" Layer=""1"" XYZ=""-1.45, 8.25137568836584, 10.1656787991909"" Curves=""45, 46, 47"" />
   </Points>
   <Curves>
     <CircularArc Id=""1"" Flag=""1"" Layer=""1"" S=""1"" E=""2"" Surfaces=""1, 3"" Radius=""1.58113883008419"" Domain=""0, 3.14159265358979"">
       <Plane Origin=""0.6, -0.3, 0"" XAxis=""0.316227766016838, -0.948683298050514, 0"" YAxis=""-0.948683298050514, -0.316227766016838, 0"" />
     </CircularArc>
     <CircularArc Id=""2"" Flag=""1"" Layer=""1"" S=""2"" E=""1"" Surfaces=""1, 4"" Radius=""1.58113883008419"" Domain=""0, 3.14159265358979"">
       <Plane Origin=""0.6, -0.3, 0"" XAxis=""-0.316227766016838, 0.948683298050514, 0"" YAxis=""0.948683298050514, 0.316227766016838, 0"" />
     </CircularArc>
     <CircularArc Id=""3"" Flag=""1"" Layer=""1"" S=""3"" E=""4"" Surfaces=""2, 3"" Radius=""1.58113883008419"" Domain=""0, 3.14159265358979"">
       <Plane Origin=""0.6, -2.0546755033808, 2.93543117225559"" XAxis=""0.316227766016838, -0.496176752383668, -0.808584337217829"" YAxis=""-0.948683298050514, -0.165392250794556, -0.269528112405943"" />
     </CircularArc>
     <CircularArc Id=""4"" Flag=""1"" Layer=""1"" S=""4"" E=""3"" Surfaces=""2, 4"" Radius=""1.58113883008419"" Domain=""0, 3.14159265358979"">
       <Plane Origin=""0.6, -2.0546755033808, 2.93543117225559"" XAxis=""-0.316227766016838, 0.496176752383668, 0.808584337217829"" YAxis=""0.948683298050514, 0.165392250794556, 0.269528112405943"" />
     </CircularArc>
     <CircularArc Id=""5"" Flag=""1"" Layer=""1"" S=""2"" E=""4"" Surfaces=""3, 4"" Radius=""5.00099990001999"" Domain=""0, 1.02041037911811"">
       <Plane Origin=""0.0999999999999999, -3.8, -0.0999999999999999"" XAxis=""0, 0.999800059980007, 0.0199960011996001"" YAxis=""0, -0.0199960011996001, 0.999800059980007"" />
     </CircularArc>
     <CircularArc Id=""6"" Flag=""1"" Layer=""1"" S=""1"" E=""3"" Surfaces=""3, 4"" Radius=""2.00249843945008"" Domain=""0, 1.0204103791181"">
       <Plane Origin=""1.1, -3.8, -0.100000000000001"" XAxis=""0, 0.998752338877845, 0.0499376169438927"" YAxis=""0, -0.0499376169438927, 0.998752338877845"" />
     </CircularArc>
     <CircularArc Id=""7"" Flag=""1"" Layer=""1"" S=""5"" E=""6"" Surfaces=""5, 7"" Radius=""0.790569415042095"" Domain=""0, 3.14159265358979"">
       <Plane Origin=""0.6, -0.54729025503336, 0.848255766684687"" XAxis=""0.316227766016838, -0.948683298050514, 0"" YAxis=""-0.948683298050514, -0.316227766016838, 0"" />
     </CircularArc>
     <CircularArc Id=""8"" Flag=""1"" Layer=""1"" S=""6"" E=""5"" Surfaces=""5, 8"" Radius=""0.790569415042095"" Domain=""0, 3.14159265358979"">
       <Plane Origin=""0.6, -0.54729025503336, 0.848255766684687"" XAxis=""-0.316227766016838, 0.948683298050514, 0"" YAxis=""0.948683298050514, 0.316227766016838, 0"" />
     </CircularArc>
     <CircularArc Id=""9"" Flag=""1"" Layer=""1"" S=""7"" E=""8"" Surfaces=""6, 7"" Radius=""0.790569415042095"" Domain=""0, 3.14159265358979"">
       <Plane Origin=""0.6, -1.42462800672376, 2.31597135281248"" XAxis=""0.316227766016838, -0.496176752383668, -0.808584337217829"" YAxis=""-0.948683298050514, -0.165392250794556, -0.269528112405943"" />
     </CircularArc>
     <CircularArc Id=""10"" Flag=""1"" Layer=""1"" S=""8"" E=""7"" Surfaces=""6, 8"" Radius=""0.790569415042095"" Domain=""0, 3.14159265358979"">
       <Plane Origin=""0.6, -1.42462800672376, 2.31597135281248"" XAxis=""-0.316227766016838, 0.496176752383668, 0.808584337217829"" YAxis=""0.948683298050514, 0.165392250794556, 0.269528112405943"" />
     </CircularArc>
     <CircularArc Id=""11"" Flag=""1"" Layer=""1"" S=""6"" E=""8"" Surfaces=""7, 8"" Radius=""2.50049995001"" Domain=""0, 1.02041037911811"">
       <Plane Origin=""0.35, -2.29729025503336, 0.798255766684687"" XAxis=""0, 0.999800059980007, 0.0199960011996001"" YAxis=""0, -0.0199960011996001, 0.999800059980007"" />
     </CircularArc>
     <CircularArc Id=""12"" Flag=""1"" Layer=""1"" S=""5"" E=""7"" Surfaces=""7, 8"" Radius=""1.00124921972504"" Domain=""0, 1.0204103791181"">
       <Plane Origin=""0.85, -2.29729025503336, 0.798255766684687"" XAxis=""0, 0.998752338877845, 0.0499376169438927"" YAxis=""0, -0.0499376169438927, 0.998752338877845"" />
     </CircularArc>
     <CircularArc Id=""13"" Flag=""1"" Layer=""1"" S=""9"" E=""10"" Surfaces=""13, 15"" Radius=""1.58113883008419"" Domain=""0, 3.14159265358979"">
       <Plane Origin=""-1.11022302462516E-16, 2.79458051006672, 2.40348846663063"" XAxis=""0.316227766016838, -0.948683298050514, 0"" YAxis=""-0.948683298050514, -0.316227766016838, 0"" />
     </CircularArc>
     <CircularArc Id=""14"" Flag=""1"" Layer=""1"" S=""10"" E=""9"" Surfaces=""13, 16"" Radius=""1.58113883008419"" Domain=""0, 3.14159265358979"">
       <Plane Origin=""-6.66133814775094E-16, 2.79458051006672, 2.40348846663063"" XAxis=""-0.316227766016838, 0.948683298050514, 0"" YAxis=""0.948683298050514, 0.316227766016838, 0"" />
     </CircularArc>
     <CircularArc Id=""15"" Flag=""1"" Layer=""1"" S=""11"" E=""12"" Surfaces=""14, 15"" Radius=""1.58113883008419"" Domain=""0, 3.14159265358979"">
       <Plane Origin=""-1.11022302462516E-16, 1.03990500668592, 5.33891963888621"" XAxis=""0.316227766016838, -0.496176752383668, -0.808584337217829"" YAxis=""-0.948683298050514, -0.165392250794556, -0.269528112405943"" />
     </CircularArc>
     <CircularArc Id=""16"" Flag=""1"" Layer=""1"" S=""12"" E=""11"" Surfaces=""14, 16"" Radius=""1.58113883008419"" Domain=""0, 3.14159265358979"">
       <Plane Origin=""-6.66133814775094E-16, 1.03990500668592, 5.33891963888621"" XAxis=""-0.316227766016838, 0.496176752383668, 0.808584337217829"" YAxis=""0.948683298050514, 0.165392250794556, 0.269528112405943"" />
     </CircularArc>
     <CircularArc Id=""17"" Flag=""1"" Layer=""1"" S=""10"" E=""12"" Surfaces=""15, 16"" Radius=""5.00099990001999"" Domain=""0, 1.02041037911811"">
       <Plane Origin=""-0.5, -0.705419489933278, 2.30348846663063"" XAxis=""0, 0.999800059980007, 0.0199960011996001"" YAxis=""0, -0.0199960011996001, 0.999800059980007"" />
     </CircularArc>
     <CircularArc Id=""18"" Flag=""1"" Layer=""1"" S=""9"" E=""11"" Surfaces=""15, 16"" Radius=""2.00249843945008"" Domain=""0, 1.0204103791181"">
       <Plane Origin=""0.5, -0.705419489933282, 2.30348846663062"" XAxis=""0, 0.998752338877845, 0.0499376169438927"" YAxis=""0, -0.0499376169438927, 0.998752338877845"" />
     </CircularArc>
     <CircularArc Id=""19"" Flag=""1"" Layer=""1"" S=""13"" E=""14"" Surfaces=""9, 11"" Radius=""0.790569415042095"" Domain=""0, 3.14159265358979"">
       <Plane Origin=""0, 2.54729025503336, 3.25174423331531"" XAxis=""0.316227766016838, -0.948683298050514, 0"" YAxis=""-0.948683298050514, -0.316227766016838, 0"" />
     </CircularArc>
     <CircularArc Id=""20"" Flag=""1"" Layer=""1"" S=""14"" E=""13"" Surfaces=""9, 12"" Radius=""0.790569415042095"" Domain=""0, 3.14159265358979"">
       <Plane Origin=""-3.33066907387547E-16, 2.54729025503336, 3.25174423331531"" XAxis=""-0.316227766016838, 0.948683298050514, 0"" YAxis=""0.948683298050514, 0.316227766016838, 0"" />
     </CircularArc>
     <CircularArc Id=""21"" Flag=""1"" Layer=""1"" S=""15"" E=""16"" Surfaces=""10, 11"" Radius=""0.790569415042095"" Domain=""0, 3.14159265358979"">
       <Plane Origin=""0, 1.66995250334296, 4.71945981944311"" XAxis=""0.316227766016838, -0.496176752383668, -0.808584337217829"" YAxis=""-0.948683298050514, -0.165392250794556, -0.269528112405943"" />
     </CircularArc>
     <CircularArc Id=""22"" Flag=""1"" Layer=""1"" S=""16"" E=""15"" Surfaces=""10, 12"" Radius=""0.790569415042095"" Domain=""0, 3.14159265358979"">
       <Plane Origin=""-3.33066907387547E-16, 1.66995250334296, 4.71945981944311"" XAxis=""-0.316227766016838, 0.496176752383668, 0.808584337217829"" YAxis=""0.948683298050514, 0.165392250794556, 0.269528112405943"" />
     </CircularArc>
     <CircularArc Id=""23"" Flag=""1"" Layer=""1"" S=""14"" E=""16"" Surfaces=""11, 12"" Radius=""2.50049995001"" Domain=""0, 1.02041037911811"">
       <Plane Origin=""-0.25, 0.797290255033361, 3.20174423331531"" XAxis=""0, 0.999800059980007, 0.0199960011996001"" YAxis=""0, -0.0199960011996001, 0.999800059980007"" />
     </CircularArc>
     <CircularArc Id=""24"" Flag=""1"" Layer=""1"" S=""13"" E=""15"" Surfaces=""11, 12"" Radius=""1.00124921972504"" Domain=""0, 1.0204103791181"">
       <Plane Origin=""0.25, 0.797290255033359, 3.20174423331531"" XAxis=""0, 0.998752338877845, 0.0499376169438927"" YAxis=""0, -0.0499376169438927, 0.998752338877845"" />
     </CircularArc>
     <CircularArc Id=""25"" Flag=""1"" Layer=""1"" S=""17"" E=""18"" Surfaces=""21, 23"" Radius=""1.58113883008419"" Domain=""0, 3.14159265358979"">
       <Plane Origin=""-0.6, 5.88916102013344, 4.80697693326125"" XAxis=""0.316227766016838, -0.948683298050514, 0"" YAxis=""-0.948683298050514, -0.316227766016838, 0"" />
     </CircularArc>
     <CircularArc Id=""26"" Flag=""1"" Layer=""1"" S=""18"" E=""17"" Surfaces=""21, 24"" Radius=""1.58113883008419"" Domain=""0, 3.14159265358979"">
       <Plane Origin=""-0.600000000000001, 5.88916102013344, 4.80697693326125"" XAxis=""-0.316227766016838, 0.948683298050514, 0"" YAxis=""0.948683298050514, 0.316227766016838, 0"" />
     </CircularArc>
     <CircularArc Id=""27"" Flag=""1"" Layer=""1"" S=""19"" E=""20"" Surfaces=""22, 23"" Radius=""1.58113883008419"" Domain=""0, 3.14159265358979"">
       <Plane Origin=""-0.6, 4.13448551675264, 7.74240810551684"" XAxis=""0.316227766016838, -0.496176752383668, -0.808584337217829"" YAxis=""-0.948683298050514, -0.165392250794556, -0.269528112405943"" />
     </CircularArc>
     <CircularArc Id=""28"" Flag=""1"" Layer=""1"" S=""20"" E=""19"" Surfaces=""22, 24"" Radius=""1.58113883008419"" Domain=""0, 3.14159265358979"">
       <Plane Origin=""-0.600000000000001, 4.13448551675264, 7.74240810551684"" XAxis=""-0.316227766016838, 0.496176752383668, 0.808584337217829"" YAxis=""0.948683298050514, 0.165392250794556, 0.269528112405943"" />
     </CircularArc>
     <CircularArc Id=""29"" Flag=""1"" Layer=""1"" S=""18"" E=""20"" Surfaces=""23, 24"" Radius=""5.00099990001999"" Domain=""0, 1.02041037911811"">
       <Plane Origin=""-1.1, 2.38916102013344, 4.70697693326125"" XAxis=""0, 0.999800059980007, 0.0199960011996001"" YAxis=""0, -0.0199960011996001, 0.999800059980007"" />
     </CircularArc>
     <CircularArc Id=""30"" Flag=""1"" Layer=""1"" S=""17"" E=""19"" Surfaces=""23, 24"" Radius=""2.00249843945008"" Domain=""0, 1.0204103791181"">
       <Plane Origin=""-0.100000000000001, 2.38916102013344, 4.70697693326125"" XAxis=""0, 0.998752338877845, 0.0499376169438927"" YAxis=""0, -0.0499376169438927, 0.998752338877845"" />
     </CircularArc>
     <CircularArc Id=""31"" Flag=""1"" Layer=""1"" S=""21"" E=""22"" Surfaces=""17, 19"" Radius=""0.790569415042095"" Domain=""0, 3.14159265358979"">
       <Plane Origin=""-0.6, 5.64187076510008, 5.65523269994594"" XAxis=""0.316227766016838, -0.948683298050514, 0"" YAxis=""-0.948683298050514, -0.316227766016838, 0"" />
     </CircularArc>
     <CircularArc Id=""32"" Flag=""1"" Layer=""1"" S=""22"" E=""21"" Surfaces=""17, 20"" Radius=""0.790569415042095"" Domain=""0, 3.14159265358979"">
       <Plane Origin=""-0.600000000000001, 5.64187076510008, 5.65523269994594"" XAxis=""-0.316227766016838, 0.948683298050514, 0"" YAxis=""0.948683298050514, 0.316227766016838, 0"" />
     </CircularArc>
     <CircularArc Id=""33"" Flag=""1"" Layer=""1"" S=""23"" E=""24"" Surfaces=""18, 19"" Radius=""0.790569415042095"" Domain=""0, 3.14159265358979"">
       <Plane Origin=""-0.6, 4.76453301340968, 7.12294828607373"" XAxis=""0.316227766016838, -0.496176752383668, -0.808584337217829"" YAxis=""-0.948683298050514, -0.165392250794556, -0.269528112405943"" />
     </CircularArc>
     <CircularArc Id=""34"" Flag=""1"" Layer=""1"" S=""24"" E=""23"" Surfaces=""18, 20"" Radius=""0.790569415042095"" Domain=""0, 3.14159265358979"">
       <Plane Origin=""-0.600000000000001, 4.76453301340968, 7.12294828607373"" XAxis=""-0.316227766016838, 0.496176752383668, 0.808584337217829"" YAxis=""0.948683298050514, 0.165392250794556, 0.269528112405943"" />
     </CircularArc>
     <CircularArc Id=""35"" Flag=""1"" Layer=""1"" S=""22"" E=""24"" Surfaces=""19, 20"" Radius=""2.50049995001"" Domain=""0, 1.02041037911811"">
       <Plane Origin=""-0.850000000000001, 3.89187076510008, 5.60523269994594"" XAxis=""0, 0.999800059980007, 0.0199960011996001"" YAxis=""0, -0.0199960011996001, 0.999800059980007"" />
     </CircularArc>
     <CircularArc Id=""36"" Flag=""1"" Layer=""1"" S=""21"" E=""23"" Surfaces=""19, 20"" Radius=""1.00124921972504"" Domain=""0, 1.0204103791181"">
       <Plane Origin=""-0.35, 3.89187076510008, 5.60523269994594"" XAxis=""0, 0.998752338877845, 0.0499376169438927"" YAxis=""0, -0.0499376169438927, 0.998752338877845"" />
     </CircularArc>
     <CircularArc Id=""37"" Flag=""1"" Layer=""1"" S=""25"" E=""26"" Surfaces=""29, 31"" Radius=""1.58113883008419"" Domain=""0, 3.14159265358979"">
       <Plane Origin=""-1.2, 8.98374153020016, 7.21046539989188"" XAxis=""0.316227766016838, -0.948683298050514, 0"" YAxis=""-0.948683298050514, -0.316227766016838, 0"" />
     </CircularArc>
     <CircularArc Id=""38"" Flag=""1"" Layer=""1"" S=""26"" E=""25"" Surfaces=""29, 32"" Radius=""1.58113883008419"" Domain=""0, 3.14159265358979"">
       <Plane Origin=""-1.2, 8.98374153020016, 7.21046539989188"" XAxis=""-0.316227766016838, 0.948683298050514, 0"" YAxis=""0.948683298050514, 0.316227766016838, 0"" />
     </CircularArc>
     <CircularArc Id=""39"" Flag=""1"" Layer=""1"" S=""27"" E=""28"" Surfaces=""30, 31"" Radius=""1.58113883008419"" Domain=""0, 3.14159265358979"">
       <Plane Origin=""-1.2, 7.22906602681936, 10.1458965721475"" XAxis=""0.316227766016838, -0.496176752383668, -0.808584337217829"" YAxis=""-0.948683298050514, -0.165392250794556, -0.269528112405943"" />
     </CircularArc>
     <CircularArc Id=""40"" Flag=""1"" Layer=""1"" S=""28"" E=""27"" Surfaces=""30, 32"" Radius=""1.58113883008419"" Domain=""0, 3.14159265358979"">
       <Plane Origin=""-1.2, 7.22906602681936, 10.1458965721475"" XAxis=""-0.316227766016838, 0.496176752383668, 0.808584337217829"" YAxis=""0.948683298050514, 0.165392250794556, 0.269528112405943"" />
     </CircularArc>
     <CircularArc Id=""41"" Flag=""1"" Layer=""1"" S=""26"" E=""28"" Surfaces=""31, 32"" Radius=""5.00099990001999"" Domain=""0, 1.02041037911811"">
       <Plane Origin=""-1.7, 5.48374153020016, 7.11046539989188"" XAxis=""0, 0.999800059980007, 0.0199960011996001"" YAxis=""0, -0.0199960011996001, 0.999800059980007"" />
     </CircularArc>
     <CircularArc Id=""42"" Flag=""1"" Layer=""1"" S=""25"" E=""27"" Surfaces=""31, 32"" Radius=""2.00249843945008"" Domain=""0, 1.0204103791181"">
       <Plane Origin=""-0.700000000000001, 5.48374153020016, 7.11046539989187"" XAxis=""0, 0.998752338877845, 0.0499376169438927"" YAxis=""0, -0.0499376169438927, 0.998752338877845"" />
     </CircularArc>
     <CircularArc Id=""43"" Flag=""1"" Layer=""1"" S=""29"" E=""30"" Surfaces=""25, 27"" Radius=""0.790569415042095"" Domain=""0, 3.14159265358979"">
       <Plane Origin=""-1.2, 8.7364512751668, 8.05872116657656"" XAxis=""0.316227766016838, -0.948683298050514, 0"" YAxis=""-0.948683298050514, -0.316227766016838, 0"" />
     </CircularArc>
     <CircularArc Id=""44"" Flag=""1"" Layer=""1"" S=""30"" E=""29"" Surfaces=""25, 28"" Radius=""0.790569415042095"" Domain=""0, 3.14159265358979"">
       <Plane Origin=""-1.2, 8.7364512751668, 8.05872116657656"" XAxis=""-0.316227766016838, 0.948683298050514, 0"" YAxis=""0.948683298050514, 0.316227766016838, 0"" />
     </CircularArc>
     <CircularArc Id=""45"" Flag=""1"" Layer=""1"" S=""31"" E=""32"" Surfaces=""26, 27"" Radius=""0.790569415042095"" Domain=""0, 3.14159265358979"">
       <Plane Origin=""-1.2, 7.8591135234764, 9.52643675270436"" XAxis=""0.316227766016838, -0.496176752383668, -0.808584337217829"" YAxis=""-0.948683298050514, -0.165392250794556, -0.269528112405943"" />
     </CircularArc>
     <CircularArc Id=""46"" Flag=""1"" Layer=""1"" S=""32"" E=""31"" Surfaces=""26, 28"" Radius=""0.790569415042095"" Domain=""0, 3.14159265358979"">
       <Plane Origin=""-1.2, 7.8591135234764, 9.52643675270436"" XAxis=""-0.316227766016838, 0.496176752383668, 0.808584337217829"" YAxis=""0.948683298050514, 0.165392250794556, 0.269528112405943"" />
     </CircularArc>
     <CircularArc Id=""47"" Flag=""1"" Layer=""1"" S=""30"" E=""32"" Surfaces=""27, 28"" Radius=""2.50049995001"" Domain=""0, 1.02041037911811"">
       <Plane Origin=""-1.45, 6.9864512751668, 8.00872116657656"" XAxis=""0, 0.999800059980007, 0.0199960011996001"" YAxis=""0, -0.0199960011996001, 0.999800059980007"" />
     </CircularArc>
     <CircularArc Id=""48"" Flag=""1"" Layer=""1"" S=""29"" E=""31"" Surfaces=""27, 28"" Radius=""1.00124921972504"" Domain=""0, 1.0204103791181"">
       <Plane Origin=""-0.950000000000001, 6.9864512751668, 8.00872116657656"" XAxis=""0, 0.998752338877845, 0.0499376169438927"" YAxis=""0, -0.0499376169438927, 0.998752338877845"" />
     </CircularArc>
   </Curves>
   <Surfaces>
     <PlanarSurface Id=""1"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""1, 2"" Solids=""1"" />
     <PlanarSurface Id=""2"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""3, 4"" Solids=""1"" />
     <RevolvedSurface Id=""3"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""1, 5, 3, 6"" Solids=""1"" AxisOfRevolution_Position=""0, -3.8, -0.1"" AxisOfRevolution_Direction=""1, 0, 0"" Angle=""1.02041037911811"" />
     <RevolvedSurface Id=""4"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""2, 6, 4, 5"" Solids=""1"" AxisOfRevolution_Position=""0, -3.8, -0.1"" AxisOfRevolution_Direction=""1, 0, 0"" Angle=""1.0204103791181"" />
     <PlanarSurface Id=""5"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""7, 8"" Solids=""2"" />
     <PlanarSurface Id=""6"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""9, 10"" Solids=""2"" />
     <RevolvedSurface Id=""7"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""7, 11, 9, 12"" Solids=""2"" AxisOfRevolution_Position=""0.3, -2.29729025503336, 0.798255766684687"" AxisOfRevolution_Direction=""1, 0, 0"" Angle=""1.02041037911811"" />
     <RevolvedSurface Id=""8"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""8, 12, 10, 11"" Solids=""2"" AxisOfRevolution_Position=""0.3, -2.29729025503336, 0.798255766684687"" AxisOfRevolution_Direction=""1, 0, 0"" Angle=""1.0204103791181"" />
     <PlanarSurface Id=""9"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""19, 20"" Solids=""4"" />
     <PlanarSurface Id=""10"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""21, 22"" Solids=""4"" />
     <RevolvedSurface Id=""11"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""19, 23, 21, 24"" Solids=""4"" AxisOfRevolution_Position=""-0.3, 0.79729025503336, 3.20174423331531"" AxisOfRevolution_Direction=""1, 0, 0"" Angle=""1.02041037911811"" />
     <RevolvedSurface Id=""12"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""20, 24, 22, 23"" Solids=""4"" AxisOfRevolution_Position=""-0.3, 0.79729025503336, 3.20174423331531"" AxisOfRevolution_Direction=""1, 0, 0"" Angle=""1.0204103791181"" />
     <PlanarSurface Id=""13"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""13, 14"" Solids=""3"" />
     <PlanarSurface Id=""14"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""15, 16"" Solids=""3"" />
     <RevolvedSurface Id=""15"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""13, 17, 15, 18"" Solids=""3"" AxisOfRevolution_Position=""-0.6, -0.70541948993328, 2.30348846663063"" AxisOfRevolution_Direction=""1, 0, 0"" Angle=""1.02041037911811"" />
     <RevolvedSurface Id=""16"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""14, 18, 16, 17"" Solids=""3"" AxisOfRevolution_Position=""-0.6, -0.70541948993328, 2.30348846663063"" AxisOfRevolution_Direction=""1, 0, 0"" Angle=""1.0204103791181"" />
     <PlanarSurface Id=""17"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""31, 32"" Solids=""6"" />
     <PlanarSurface Id=""18"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""33, 34"" Solids=""6"" />
     <RevolvedSurface Id=""19"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""31, 35, 33, 36"" Solids=""6"" AxisOfRevolution_Position=""-0.9, 3.89187076510008, 5.60523269994594"" AxisOfRevolution_Direction=""1, 0, 0"" Angle=""1.02041037911811"" />
     <RevolvedSurface Id=""20"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""32, 36, 34, 35"" Solids=""6"" AxisOfRevolution_Position=""-0.9, 3.89187076510008, 5.60523269994594"" AxisOfRevolution_Direction=""1, 0, 0"" Angle=""1.0204103791181"" />
     <PlanarSurface Id=""21"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""25, 26"" Solids=""5"" />
     <PlanarSurface Id=""22"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""27, 28"" Solids=""5"" />
     <RevolvedSurface Id=""23"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""25, 29, 27, 30"" Solids=""5"" AxisOfRevolution_Position=""-1.2, 2.38916102013344, 4.70697693326125"" AxisOfRevolution_Direction=""1, 0, 0"" Angle=""1.02041037911811"" />
     <RevolvedSurface Id=""24"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""26, 30, 28, 29"" Solids=""5"" AxisOfRevolution_Position=""-1.2, 2.38916102013344, 4.70697693326125"" AxisOfRevolution_Direction=""1, 0, 0"" Angle=""1.0204103791181"" />
     <PlanarSurface Id=""25"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""43, 44"" Solids=""8"" />
     <PlanarSurface Id=""26"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""45, 46"" Solids=""8"" />
     <RevolvedSurface Id=""27"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""43, 47, 45, 48"" Solids=""8"" AxisOfRevolution_Position=""-1.5, 6.9864512751668, 8.00872116657656"" AxisOfRevolution_Direction=""1, 0, 0"" Angle=""1.02041037911811"" />
     <RevolvedSurface Id=""28"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""44, 48, 46, 47"" Solids=""8"" AxisOfRevolution_Position=""-1.5, 6.9864512751668, 8.00872116657656"" AxisOfRevolution_Direction=""1, 0, 0"" Angle=""1.0204103791181"" />
     <PlanarSurface Id=""29"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""37, 38"" Solids=""7"" />
     <PlanarSurface Id=""30"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""39, 40"" Solids=""7"" />
     <RevolvedSurface Id=""31"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""37, 41, 39, 42"" Solids=""7"" AxisOfRevolution_Position=""-1.8, 5.48374153020016, 7.11046539989188"" AxisOfRevolution_Direction=""1, 0, 0"" Angle=""1.02041037911811"" />
     <RevolvedSurface Id=""32"" Flag=""1"" Layer=""1"" OuterBoundaryEdges=""38, 42, 40, 41"" Solids=""7"" AxisOfRevolution_Position=""-1.8, 5.48374153020016, 7.11046539989188"" AxisOfRevolution_Direction=""1, 0, 0"" Angle=""1.0204103791181"" />
   </Surfaces>
   <Solids>
     <RevolvedSolid Id=""1"" Flag=""1"" Layer=""1"" ElementType=""1"" OuterSurfaces=""1, 2, 3, 4"" BaseSurface=""1"" AxisOfRevolution_Position=""0, -3.8, -0.1"" AxisOfRevolution_Direction=""1, 0, 0"" Angle=""1.02041037911811"">
       <HoleSolids>
         <RevolvedSolid Id=""2"" Flag=""1"" Layer=""1"" OuterSurfaces=""5, 6, 7, 8"" BaseSurface=""5"" AxisOfRevolution_Position=""0.3, -2.29729025503336, 0.798255766684687"" AxisOfRevolution_Direction=""1, 0, 0"" Angle=""1.02041037911811"" />
       </HoleSolids>
     </RevolvedSolid>
     <RevolvedSolid Id=""3"" Flag=""1"" Layer=""1"" ElementType=""1"" OuterSurfaces=""13, 14, 15, 16"" BaseSurface=""13"" AxisOfRevolution_Position=""-0.6, -0.70541948993328, 2.30348846663063"" AxisOfRevolution_Direction=""1, 0, 0"" Angle=""1.02041037911811"">
       <HoleSolids>
         <RevolvedSolid Id=""4"" Flag=""1"" Layer=""1"" OuterSurfaces=""9, 10, 11, 12"" BaseSurface=""9"" AxisOfRevolution_Position=""-0.3, 0.79729025503336, 3.20174423331531"" AxisOfRevolution_Direction=""1, 0, 0"" Angle=""1.02041037911811"" />
       </HoleSolids>
     </RevolvedSolid>
     <RevolvedSolid Id=""5"" Flag=""1"" Layer=""1"" ElementType=""1"" OuterSurfaces=""21, 22, 23, 24"" BaseSurface=""21"" AxisOfRevolution_Position=""-1.2, 2.38916102013344, 4.70697693326125"" AxisOfRevolution_Direction=""1, 0, 0"" Angle=""1.02041037911811"">
       <HoleSolids>
         <RevolvedSolid Id=""6"" Flag=""1"" Layer=""1"" OuterSurfaces=""17, 18, 19, 20"" BaseSurface=""17"" AxisOfRevolution_Position=""-0.9, 3.89187076510008, 5.60523269994594"" AxisOfRevolution_Direction=""1, 0, 0"" Angle=""1.02041037911811"" />
       </HoleSolids>
     </RevolvedSolid>
     <RevolvedSolid Id=""7"" Flag=""1"" Layer=""1"" ElementType=""1"" OuterSurfaces=""29, 30, 31, 32"" BaseSurface=""29"" AxisOfRevolution_Position=""-1.8, 5.48374153020016, 7.11046539989188"" AxisOfRevolution_Direction=""1, 0, 0"" Angle=""1.02041037911811"">
       <HoleSolids>
         <RevolvedSolid Id=""8"" Flag=""1"" Layer=""1"" OuterSurfaces=""25, 26, 27, 28"" BaseSurface=""25"" AxisOfRevolution_Position=""-1.5, 6.9864512751668, 8.00872116657656"" AxisOfRevolution_Direction=""1, 0, 0"" Angle=""1.02041037911811"" />
       </HoleSolids>
     </RevolvedSolid>
   </Solids>
 </Geometry>
 <ElementTypes>
   <UnspecifiedType Id=""1"" Name=""Unspecified types"" Flag=""1"" AutomaticName=""True"" Color=""#FF00FFFF"" Solids=""1, 3, 5, 7"" Material=""1"" Linearity=""Linear"" IgnoreNegativeJacobian=""False"" IgnoreElementTypeException=""False"" FEMeshStructured=""False"" FEMeshQuadratic=""False"" GammaRef=""0"" GammaCoef=""0"" PrepareCalculation=""False"" InitialStrain=""Default"" InitialStress=""Default"" SubtypeInt=""0"" TargetGmType=""Solid"">
     <Geometry3D />
   </UnspecifiedType>
 </ElementTypes>
 <Materials>
   <ConcreteMaterial Id=""1"" Name=""Concrete"" Flag=""1"" Prototype=""CC3DNonLinCementitious2"" IsModified=""False"" Color=""#FF00008B"" ElementTypes=""1"">
     <Generator Name=""EuroCode 2"" Prototype=""CC3DNonLinCementitious2"" IsModified=""False"">
       <EnumParameter Name=""StrengthClass"" Value=""12/15"" />
       <EnumParameter Name=""GenerateFor"" Value=""Design"" />
     </Generator>
     <SubGenerators>
       <SubGenerator Name=""GFf"" Prototype=""CC3DNonLinCementitious2"" IsModified=""False"" SubName=""GFf"">
         <EnumParameter Name=""Type"" Value=""BC48"" />
         <EnumParameter Name=""BC48_Concrete"" Value=""C25/30"" />
         <EnumParameter Name=""BC48_Weight_of_fibres"" Value=""2.5"" />
         <EnumParameter Name=""Dramix5d_Concrete"" Value=""C40/50"" />
         <EnumParameter Name=""Dramix5d_Weight_of_fibres"" Value=""20"" />
         <EnumParameter Name=""Hooked_end_steel_Concrete"" Value=""C25/30"" />
         <EnumParameter Name=""Hooked_end_steel_Weight_of_fibres"" Value=""20"" />
         <RealParameter Name=""Calculated_GFF"" Value=""1.69"" Unit=""N/mm"" />
         <RealParameter Name=""Calculated_WFF"" Value=""3.5"" Unit=""mm"" />
       </SubGenerator>
       <SubGenerator Name=""Generate_Parameters_for_aggregate_type"" Prototype=""CC3DNonLinCementitious2"" IsModified=""False"" SubName=""ConcreteTempDep"">
         <EnumParameter Name=""Aggregate_type"" Value=""Siliceous"" />
       </SubGenerator>
     </SubGenerators>
     <EnumParameter Name=""Material_Prototype"" Value=""CC3DNonLinCementitious2"" />
     <RealParameter Name=""Young's modulus"" Value=""27"" Unit=""GPa"" />
     <RealParameter Name=""Poisson's ratio"" Value=""0.2"" />
     <RealParameter Name=""Tension strength Ft"" Value=""0.733333333333333"" Unit=""MPa"" />
     <RealParameter Name=""Compression strength Fc"" Value=""-8"" Unit=""MPa"" />
     <RealParameter Name=""Fracture energy Gf"" Value=""1.83333333333333E-05"" Unit=""MN/m"" />
     <RealParameter Name=""Fixed crack"" Value=""1"" />
     <BoolParameter Name=""Activate crack spacing"" Value=""False"" />
     <RealParameter Name=""Crack spacing"" Value=""0.05"" Unit=""m"" />
     <BoolParameter Name=""Activate crack spacing min"" Value=""False"" />
     <RealParameter Name=""Crack spacing min"" Value=""0.01"" Unit=""m"" />
     <BoolParameter Name=""Activate tension stiffening"" Value=""False"" />
     <RealParameter Name=""Tension stiffening"" Value=""0.4"" />
     <BoolParameter Name=""Activate aggregate interlock"" Value=""True"" />
     <RealParameter Name=""Agg size"" Value=""0.02"" Unit=""m"" />
     <BoolParameter Name=""Activate shear factor"" Value=""False"" />
     <RealParameter Name=""Shear factor"" Value=""20"" />
     <BoolParameter Name=""Activate unloading factor"" Value=""False"" />
     <RealParameter Name=""Unloading factor"" Value=""0"" />
     <RealParameter Name=""GFF"" Value=""1.7"" Unit=""N/mm"" />
     <RealParameter Name=""WFF"" Value=""3.5"" Unit=""mm"" />
     <GeneratorParameter Name=""Generate GFF WFF"" SubGenerator=""GFf"" GeneratorSubName=""GFf"" />
     <RealParameter Name=""Plastic strain EPS CP"" Value=""-0.00147551447958879"" />
     <RealParameter Name=""Onset of crushing Fc0"" Value=""-1.54"" Unit=""MPa"" />
     <RealParameter Name=""Critical comp disp Wd"" Value=""-0.0005"" Unit=""m"" />
     <RealParameter Name=""Fc reduction"" Value=""0.5"" />
     <BoolParameter Name=""Activate crush band min"" Value=""False"" />
     <RealParameter Name=""Crush band min"" Value=""0.3"" Unit=""m"" />
     <RealParameter Name=""Excentricity EXC"" Value=""0.52"" />
     <RealParameter Name=""Dir of pl flow BETA"" Value=""0"" />
     <RealParameter Name=""Rho density"" Value=""0.0023"" Unit=""kton/m^3"" />
     <RealParameter Name=""Thermal expansion"" Value=""1.2E-05"" Unit=""°C^-1"" />
     <BoolParameter Name=""Activate substepping"" Value=""False"" />
     <RealParameter Name=""Substeps per Ft"" Value=""3"" />
     <RealParameter Name=""Max substeps"" Value=""20"" />
     <BoolParameter Name=""Limit tau crack"" Value=""False"" />
     <RealParameter Name=""Radial cracks"" Value=""10"" />
     <RealParameter Name=""Beta fatigue"" Value=""0.06"" />
     <RealParameter Name=""Ksi fatigue"" Value=""0.0001"" />
     <GeneratorParameter Name=""Generate parameters"" SubGenerator=""Generate_Parameters_for_aggregate_type"" GeneratorSubName=""ConcreteTempDep"" />
     <FunctionParameter Name=""Function for E"" />
     <FunctionParameter Name=""Function for FT"" />
     <FunctionParameter Name=""Function for FC"" />
     <FunctionParameter Name=""Function for FC0"" />
     <FunctionParameter Name=""Function for WD"" />
     <FunctionParameter Name=""Function for EPS CP"" />
     <FunctionParameter Name=""Function for GF"" />
     <FunctionParameter Name=""Function for EPS T"" />
   </ConcreteMaterial>
 </Materials>
 <LoadCases>
   <AmLoadCase Id=""1"" Name=""Body force"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""BodyForce"" LoadCategory=""DeadLoad"" ApplyInAllSubsteps=""False"" Color=""#FFD3D3D3"" />
   <AmLoadCase Id=""2"" Name=""Supports"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""Supports"" LoadCategory=""Undefined"" ApplyInAllSubsteps=""False"" Color=""#FF008000"" />
   <AmLoadCase Id=""3"" Name=""Forces"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""Forces"" LoadCategory=""LiveLoad"" ApplyInAllSubsteps=""False"" Color=""#FFBDB76B"" />
 </LoadCases>
 <SolutionParameters>
   <AmParameters Id=""1"" Name=""Newton-Raphson"" AutomaticName=""True"" UseLineSearch=""True"" UseCustomBreakCriteria=""False"" UseIterationWithLowestError=""False"" RepeatNoConvergedStep=""False"">
     <General SolutionMethod=""NewtonRaphson"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""ModifiedNR"" LinearSolver=""PARDISO"" ExtendAccuracyFactor=""2"" SolverIterationLimit=""10000"" PardisoRequiredAccuracy=""1E-08"" IterationLimit=""60"" NegligibleSizeType=""Relative"" NegligibleSizeRelative=""1E-06"" NegligibleSizeAbsolute=""1E-05"" ConvergenceMainCriteria_1=""0.01"" ConvergenceMainCriteria_2=""0.01"" ConvergenceMainCriteria_3=""0.01"" ConvergenceMainCriteria_4=""0.0001"" />
     <ArcLength ArcLengthType=""ConsistentlyLinearised"" ArcLengthOptimization=""Constant"" LoadDisplacementRatio=""0.2"" LoadingDisplacement=""RatioConstant"" ReferenceNumberOfIterations=""10"" BaseStepLength=""First"" StepLength=""0.0001"" StepLengthAtNode=""False"" StepLengthOnceNode=""10"" StepLengthOnceDirection=""x"" StepLengthOnceMultiplier=""0.3"" />
     <LineSearch LineSearchIteration=""WithIterations"" LineSearchIterationLimit=""3"" UnbalancedEnergyLimit=""0.8"" MinimumEta=""0.1"" MaximumEta=""1"" />
     <ConditionalBreakCriteria ConvergenceIterCriteria_1=""10000"" ConvergenceStepCriteria_1=""10"" ConvergenceIterCriteria_2=""10000"" ConvergenceStepCriteria_2=""10"" ConvergenceIterCriteria_3=""10000"" ConvergenceStepCriteria_3=""10"" ConvergenceIterCriteria_4=""100000"" ConvergenceStepCriteria_4=""100"" />
     <Others BestIterationForCriteria_1=""False"" BestIterationForCriteria_2=""True"" BestIterationForCriteria_3=""True"" BestIterationForCriteria_4=""False"" BestIterationSearchRange=""10"" StepLoadReductionAllowance=""5"" ReduceStepLoadCoeff=""0.5"" />
   </AmParameters>
   <AmParameters Id=""2"" Name=""Arc-Length"" AutomaticName=""True"" UseLineSearch=""True"" UseCustomBreakCriteria=""False"" UseIterationWithLowestError=""False"" RepeatNoConvergedStep=""False"">
     <General SolutionMethod=""ArcLength"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""ModifiedNR"" LinearSolver=""PARDISO"" ExtendAccuracyFactor=""2"" SolverIterationLimit=""10000"" PardisoRequiredAccuracy=""1E-08"" IterationLimit=""60"" NegligibleSizeType=""Relative"" NegligibleSizeRelative=""1E-06"" NegligibleSizeAbsolute=""1E-05"" ConvergenceMainCriteria_1=""0.01"" ConvergenceMainCriteria_2=""0.01"" ConvergenceMainCriteria_3=""0.01"" ConvergenceMainCriteria_4=""0.0001"" />
     <ArcLength ArcLengthType=""ConsistentlyLinearised"" ArcLengthOptimization=""Constant"" LoadDisplacementRatio=""0.2"" LoadingDisplacement=""RatioConstant"" ReferenceNumberOfIterations=""10"" BaseStepLength=""First"" StepLength=""0.0001"" StepLengthAtNode=""False"" StepLengthOnceNode=""10"" StepLengthOnceDirection=""x"" StepLengthOnceMultiplier=""0.3"" />
     <LineSearch LineSearchIteration=""WithIterations"" LineSearchIterationLimit=""3"" UnbalancedEnergyLimit=""0.8"" MinimumEta=""0.1"" MaximumEta=""1"" />
     <ConditionalBreakCriteria ConvergenceIterCriteria_1=""10000"" ConvergenceStepCriteria_1=""10"" ConvergenceIterCriteria_2=""10000"" ConvergenceStepCriteria_2=""10"" ConvergenceIterCriteria_3=""10000"" ConvergenceStepCriteria_3=""10"" ConvergenceIterCriteria_4=""100000"" ConvergenceStepCriteria_4=""100"" />
     <Others BestIterationForCriteria_1=""False"" BestIterationForCriteria_2=""True"" BestIterationForCriteria_3=""True"" BestIterationForCriteria_4=""False"" BestIterationSearchRange=""10"" StepLoadReductionAllowance=""5"" ReduceStepLoadCoeff=""0.5"" />
   </AmParameters>
 </SolutionParameters>
 <Layers>
   <Layer Id=""1"" Name=""Layer 1"" Flag=""1"" OrderIndex=""1"" IsExpanded=""True"" IsTransparent=""False"" Color=""#FFBDB76B"" IsActive=""True"" Points=""1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 31, 32"" Curves=""1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35, 36, 37, 38, 39, 40, 41, 42, 43, 44, 45, 46, 47, 48"" Surfaces=""1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 31, 32"" Solids=""1, 2, 3, 4, 5, 6, 7, 8"" />
 </Layers>
</Data>");
            // 3D analysis is set before the load, as in the other solid tests.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;
            // No validity check is run. Only counts and the hole links of three of the four solids
            // with holes are asserted.
            DeserializeHelper.DeserializeSerializeDeserialize(sb);

            // 8 solids: four outer solids plus four nested hole solids, all registered at top
            // level after the reload.
            Assert.AreEqual(DataCenter.Instance.GmSolids.Count, 8);
            // 32 surfaces, 48 curves and 32 points. These are eight solids with 4 faces, 6 arcs
            // and 4 points each, so 8 × 4 = 32, 8 × 6 = 48 and 8 × 4 = 32.
            Assert.AreEqual(DataCenter.Instance.GmSurfaces.Count, 32);
            // Each solid has 6 arcs. Each of its two caps is bounded by two half-circle arcs with
            // domain 0 to π, which makes four, and two side arcs with domain of about 1.02 join
            // the caps. That gives 4 + 2 = 6 per solid.
            Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 48);
            // Each solid has 4 points, two on each cap, where its two half-circle arcs meet. For
            // example, points 1 and 2 are the ends of arcs 1 and 2 on the base cap of solid 1.
            Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 32);

            // Solid 1: four outer faces (two caps, two revolved sides), each with its orientation.
            // Its hole solid 2 links back to it.
            var solidWithHole1 = DataCenter.Instance.GmSolids[1];
            // Solid 1's faces come from OuterSurfaces "1, 2, 3, 4". These are the two planar caps
            // 1 and 2 and the revolved sides 3 and 4, all with Solids="1".
            Assert.AreEqual(solidWithHole1.OuterBoundary.Faces.Count, 4);
            // One orientation per face is expected, so 4 as well. If the faces were read without
            // their orientations, or the orientations were duplicated, the two counts would
            // differ.
            Assert.AreEqual(solidWithHole1.OuterBoundary.FacesOrientations.Count, 4);
            // Solid 1 has a single HoleSolids child, the RevolvedSolid with Id 2, whose surfaces 5
            // to 8 carry Solids="2".
            Assert.IsTrue(solidWithHole1.HasHoleSolids);
            // ElementAt(0) is solid 2, the only hole, and its parent link must be the same
            // instance as the one read from GmSolids[1].
            Assert.AreEqual(solidWithHole1.HoleSolids.ElementAt(0).ParentHoleSolid, solidWithHole1);

            // Solid 3 is the case where the hole's surfaces (9 to 12) have lower Ids than the
            // owner's surfaces (13 to 16). It checks that this ordering does not break the parent
            // link.
            var solidWithHole2 = DataCenter.Instance.GmSolids[3];
            // Solid 3's OuterSurfaces "13, 14, 15, 16" are the caps 13 and 14 and the revolved
            // sides 15 and 16. In the surface list they come after its hole's surfaces, 9 to 12.
            Assert.AreEqual(solidWithHole2.OuterBoundary.Faces.Count, 4);
            // Four orientation entries are expected, one for each of faces 13 to 16.
            Assert.AreEqual(solidWithHole2.OuterBoundary.FacesOrientations.Count, 4);
            // The only HoleSolids child of solid 3 is solid 4. Its axis of revolution passes
            // through (−0.3, 0.797…, 3.20…), which is not the axis of solid 3.
            Assert.IsTrue(solidWithHole2.HasHoleSolids);
            // The parent of hole 4 must be the same instance as GmSolids[3]. A link to solid 1,
            // the previous solid with a hole, would fail this line.
            Assert.AreEqual(solidWithHole2.HoleSolids.ElementAt(0).ParentHoleSolid, solidWithHole2);

            // Solid 7 is checked as well. Solid 5 and its hole 6 are counted above but not
            // asserted here.
            var solidWithHole3 = DataCenter.Instance.GmSolids[7];
            // Solid 7's OuterSurfaces "29, 30, 31, 32" come after its hole's surfaces 25 to 28,
            // which again have lower Ids than the owner's surfaces.
            Assert.AreEqual(solidWithHole3.OuterBoundary.Faces.Count, 4);
            // Four orientation entries are expected, one per face, as for solids 1 and 3.
            Assert.AreEqual(solidWithHole3.OuterBoundary.FacesOrientations.Count, 4);
            // Solid 7 holds hole 8, nested as the last HoleSolids entry in the XML.
            Assert.IsTrue(solidWithHole3.HasHoleSolids);
            // Hole 8's parent must be the same instance as GmSolids[7]. This is the last assertion
            // in the class, and the common cleanup then runs before the next test.
            Assert.AreEqual(solidWithHole3.HoleSolids.ElementAt(0).ParentHoleSolid, solidWithHole3);
        }
    }
#pragma warning restore CA1001
}
