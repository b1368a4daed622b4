/*
 * Builds a fixed, multi-level WPF menu tree of geometry test commands and appends it to the menu
 * item the caller passes in. CreateSubmenus fills that item top-down in code order. Category
 * headers go directly into the given item, subgroups go into a category, and clickable leaves go
 * into a category or a subgroup. Two local variables, plus a third from the NURBS surfaces
 * subgroup on, are reassigned for each new entry at their level. Only leaves get a Click handler,
 * each a static method of this partial class, so picking a leaf runs that handler. The three
 * static Random fields sit at class level, where every part of the partial class can reach them.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.Tests
{
    public static partial class TestCC
    {
        #region Fields

        /// <summary>
        /// Static fields, so each Random is created once during type initialization and then shared
        /// by all code in every part of TestCC. System.Random is not thread-safe, so these should
        /// only be used from one thread at a time, such as the UI thread that runs the Click
        /// handlers.
        /// </summary>
        private static Random random0 = new Random();
        private static Random random1 = new Random();
        private static Random random2 = new Random();

        #endregion

        #region Methods

        /// <summary>
        /// Appends 14 entries to menuItem: 12 category items and 2 separators. It never clears or
        /// checks existing items, so calling it twice on the same item duplicates the whole tree. A
        /// null menuItem throws NullReferenceException at the first menuItem.Items access, after
        /// one unattached MenuItem has already been built. The on-screen order of items is exactly
        /// the order of the Add calls below.
        /// </summary>
        public static void CreateSubmenus(MenuItem menuItem)
        {
            // Reused for every category. parentMenuItem holds the current top-level category and
            // subParentMenuItem its current child. Each reassignment is harmless only because the
            // previous object has already been added to its parent; reassigning before the Add
            // would silently drop that item from the menu.
            MenuItem parentMenuItem, subParentMenuItem;

            // Every entry follows the same steps: create it, set Header, attach Click for leaves
            // only, then Add it to its parent. The handler is a static method group wrapped in
            // RoutedEventHandler, so each handler must take (object sender, RoutedEventArgs e).
            parentMenuItem = new MenuItem();
            parentMenuItem.Header = "Cutting and clipping";
            // The category is attached to the caller's item before its children exist. WPF item
            // collections update live, so children added afterwards still appear; the only
            // requirement is that the parent object exists before anything is added to it.
            menuItem.Items.Add(parentMenuItem);

            // First leaf of the cutting category. Only leaves like this receive a Click handler;
            // category and subgroup headers get none and just open their submenus when selected.
            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "Curves cutting and clipping";
            // The handler runs on the UI thread when the user picks this item. Any exception it
            // throws propagates through WPF event dispatch rather than being handled here.
            subParentMenuItem.Click += new RoutedEventHandler(CurvesCutClipTest_Click);
            parentMenuItem.Items.Add(subParentMenuItem);

            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "Surfaces cutting and clipping";
            subParentMenuItem.Click += new RoutedEventHandler(SurfacesCutClipTest_Click);
            parentMenuItem.Items.Add(subParentMenuItem);

            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "Solids cutting and clipping";
            subParentMenuItem.Click += new RoutedEventHandler(SolidsCutClipTest_Click);
            parentMenuItem.Items.Add(subParentMenuItem);

            // Assigning a new object to parentMenuItem starts the second category. The
            // subParentMenuItem items that follow now attach here instead of to the cutting group,
            // because each Add targets whatever object the variable currently holds.
            parentMenuItem = new MenuItem();
            parentMenuItem.Header = "NURBS curve creation";
            menuItem.Items.Add(parentMenuItem);

            // Four leaves follow, one per source curve type. The type name in each header is plain
            // display text and is not checked against the handler that runs.
            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "NURBS curve from CcCircle";
            subParentMenuItem.Click += new RoutedEventHandler(NurbsCurveFromCircleTest_Click);
            parentMenuItem.Items.Add(subParentMenuItem);

            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "NURBS curve from CcCircularArc";
            subParentMenuItem.Click += new RoutedEventHandler(NurbsCurveFromCircularArcTest_Click);
            parentMenuItem.Items.Add(subParentMenuItem);

            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "NURBS curve from CcEllipse";
            subParentMenuItem.Click += new RoutedEventHandler(NurbsCurveFromEllipseTest_Click);
            parentMenuItem.Items.Add(subParentMenuItem);

            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "NURBS curve from CcLineSegment";
            subParentMenuItem.Click += new RoutedEventHandler(NurbsCurveFromLineSegmentTest_Click);
            parentMenuItem.Items.Add(subParentMenuItem);


            // Third category, with three leaves split into two blocks by the separator below.
            parentMenuItem = new MenuItem();
            parentMenuItem.Header = "NURBS surface creation";
            menuItem.Items.Add(parentMenuItem);

            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "NURBS surface from CcRevolvedSurface - #1";
            subParentMenuItem.Click += new RoutedEventHandler(NurbsSurfaceFromRevolvedSurfaceTest1_Click);
            parentMenuItem.Items.Add(subParentMenuItem);

            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "NURBS surface from CcRevolvedSurface - #2";
            subParentMenuItem.Click += new RoutedEventHandler(NurbsSurfaceFromRevolvedSurfaceTest2_Click);
            parentMenuItem.Items.Add(subParentMenuItem);

            // This Separator lives inside the category rather than the top-level menu. Because of
            // where its Add call sits, it appears between the two revolved-surface tests and the
            // many-surfaces test.
            parentMenuItem.Items.Add(new Separator());

            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "NURBS surfaces from many surfaces";
            subParentMenuItem.Click += new RoutedEventHandler(NurbsSurfaceFromManySurfacesTest_Click);
            parentMenuItem.Items.Add(subParentMenuItem);

            // Fourth category, holding three compound-curve leaves.
            parentMenuItem = new MenuItem();
            parentMenuItem.Header = "Compound curves creation";
            menuItem.Items.Add(parentMenuItem);

            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "PolyCurve";
            subParentMenuItem.Click += new RoutedEventHandler(PolyCurveTest_Click);
            parentMenuItem.Items.Add(subParentMenuItem);

            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "PolylineCurve";
            subParentMenuItem.Click += new RoutedEventHandler(PolylineCurveTest_Click);
            parentMenuItem.Items.Add(subParentMenuItem);

            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "RoundedPolylineCurve";
            subParentMenuItem.Click += new RoutedEventHandler(RoundedPolylineCurveTest_Click);
            parentMenuItem.Items.Add(subParentMenuItem);

            // Fifth category, with a single leaf. A category with one child still opens a submenu
            // rather than acting as a button itself.
            parentMenuItem = new MenuItem();
            parentMenuItem.Header = "Reinforcements";
            menuItem.Items.Add(parentMenuItem);

            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "Bars";
            subParentMenuItem.Click += new RoutedEventHandler(ReinforcementBarsTest_Click);
            parentMenuItem.Items.Add(subParentMenuItem);

            // Sixth category. It has five direct leaves and five subgroups (NURBS, Planar,
            // Extruded, Revolved and Ruled), for 5 + 5 + 1 + 4 + 7 + 4 = 26 clickable tests in
            // all.
            parentMenuItem = new MenuItem();
            parentMenuItem.Header = "Surfaces creation";
            menuItem.Items.Add(parentMenuItem);

            // The first three direct leaves come before any subgroup, so they appear at the top of
            // this category.
            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "Polygonal surfaces";
            subParentMenuItem.Click += new RoutedEventHandler(PolygonalSurfacesTest_Click);
            parentMenuItem.Items.Add(subParentMenuItem);

            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "Circular surfaces";
            subParentMenuItem.Click += new RoutedEventHandler(CircularSurfacesTest_Click);
            parentMenuItem.Items.Add(subParentMenuItem);

            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "Elliptic surfaces";
            subParentMenuItem.Click += new RoutedEventHandler(EllipticSurfacesTest_Click);
            parentMenuItem.Items.Add(subParentMenuItem);

            // A subgroup rather than a leaf, so it gets no Click handler. It must stay in
            // subParentMenuItem until all five of its leaves have been added through menuItemTest.
            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "NURBS surfaces";
            parentMenuItem.Items.Add(subParentMenuItem);

            // Third nesting level, declared at first use and reused for every later leaf under a
            // subgroup. Its items go into subParentMenuItem, not parentMenuItem.
            MenuItem menuItemTest = new MenuItem();
            menuItemTest.Header = "NURBS surface #1";
            menuItemTest.Click += new RoutedEventHandler(NurbsSurface1Test_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "NURBS surface #2";
            menuItemTest.Click += new RoutedEventHandler(NurbsSurface2Test_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "NURBS surface #3";
            menuItemTest.Click += new RoutedEventHandler(NurbsSurface3Test_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "NURBS surface #4";
            menuItemTest.Click += new RoutedEventHandler(NurbsSurface4Test_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "NURBS surface #5";
            menuItemTest.Click += new RoutedEventHandler(NurbsSurface5Test_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            // Reassigning subParentMenuItem closes the NURBS subgroup, and the planar leaf below
            // goes into this new one. Moving this assignment above the preceding Adds would send
            // NURBS leaves into the wrong subgroup.
            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "Planar surfaces";
            parentMenuItem.Items.Add(subParentMenuItem);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Planar surface #1";
            menuItemTest.Click += new RoutedEventHandler(PlanarSurface1Test_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            // Back to direct leaves of the category. Rectangular and Regular polygonal sit between
            // two subgroup blocks, so their position follows code order, not grouping by kind.
            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "Rectangular surfaces";
            subParentMenuItem.Click += new RoutedEventHandler(RectangularSurfacesTest_Click);
            parentMenuItem.Items.Add(subParentMenuItem);

            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "Regular polygonal surfaces";
            subParentMenuItem.Click += new RoutedEventHandler(RegularPolygonalSurfacesTest_Click);
            parentMenuItem.Items.Add(subParentMenuItem);

            // Subgroup of four extrusion leaves, filled through menuItemTest while
            // subParentMenuItem still points at it.
            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "Extruded surfaces";
            parentMenuItem.Items.Add(subParentMenuItem);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Extruded line";
            menuItemTest.Click += new RoutedEventHandler(ExtrudedLineSurfaceTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Extruded circular arc";
            menuItemTest.Click += new RoutedEventHandler(ExtrudedCircularArcSurfaceTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Extruded elliptic arc";
            menuItemTest.Click += new RoutedEventHandler(ExtrudedEllipticArcSurfaceTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Extruded shared NURBS curve";
            menuItemTest.Click += new RoutedEventHandler(ExtrudedNurbsCurveSurfaceTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            // Subgroup of seven revolution leaves. The two line variants are told apart only by
            // the bracketed word in their headers and by their different handlers.
            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "Revolved surfaces";
            parentMenuItem.Items.Add(subParentMenuItem);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Revolved line (parallel)";
            menuItemTest.Click += new RoutedEventHandler(RevolvedParallelLineSurfaceTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Revolved line (extraordinary)";
            menuItemTest.Click += new RoutedEventHandler(RevolvedExtraordinaryLineSurfaceTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Revolved circular arc";
            menuItemTest.Click += new RoutedEventHandler(RevolvedCircularArcSurfaceTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Revolved circle";
            menuItemTest.Click += new RoutedEventHandler(RevolvedCircleSurfaceTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Revolved elliptic arc";
            menuItemTest.Click += new RoutedEventHandler(RevolvedEllipticArcSurfaceTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Revolved ellipse";
            menuItemTest.Click += new RoutedEventHandler(RevolvedEllipseSurfaceTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Revolved NURBS curve";
            menuItemTest.Click += new RoutedEventHandler(RevolvedNurbsCurveSurfaceTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            // Subgroup of four ruled-surface leaves. The last two headers differ only in the
            // bracketed word, so their handlers are what tell the two apart.
            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "Ruled surfaces";
            parentMenuItem.Items.Add(subParentMenuItem);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Ruled nonplanar square";
            menuItemTest.Click += new RoutedEventHandler(RuledSurface1Test_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Ruled line -> arc";
            menuItemTest.Click += new RoutedEventHandler(RuledSurface2Test_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Ruled arc -> arc (convex)";
            menuItemTest.Click += new RoutedEventHandler(RuledSurface3Test_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Ruled arc -> arc (concave)";
            menuItemTest.Click += new RoutedEventHandler(RuledSurface4Test_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            // Seventh category. All of its 28 tests sit inside six subgroups (2 + 8 + 1 + 1 + 7 +
            // 9), so nothing in it is clickable directly.
            parentMenuItem = new MenuItem();
            parentMenuItem.Header = "Solids creation";
            menuItem.Items.Add(parentMenuItem);

            // The first subgroup of solids, with two leaves.
            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "Block solids";
            parentMenuItem.Items.Add(subParentMenuItem);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Block cube";
            menuItemTest.Click += new RoutedEventHandler(BlockCubeTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "4 blocks";
            menuItemTest.Click += new RoutedEventHandler(BlockMultiTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            // Extruded solids subgroup with eight leaves. The last two share the ruled-surface
            // wording and differ in the bracketed text and their handlers.
            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "Extruded solids";
            parentMenuItem.Items.Add(subParentMenuItem);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Extruded circular surface";
            menuItemTest.Click += new RoutedEventHandler(ExtrudedCircularSolidTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Extruded elliptic surface";
            menuItemTest.Click += new RoutedEventHandler(ExtrudedEllipticSolidTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Extruded planar surface";
            menuItemTest.Click += new RoutedEventHandler(ExtrudedPlanarSolidTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Extruded polygonal surface";
            menuItemTest.Click += new RoutedEventHandler(ExtrudedPolygonalSolidTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Extruded rectangular surface";
            menuItemTest.Click += new RoutedEventHandler(ExtrudedRectangularSolidTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Extruded regular polygonal surface";
            menuItemTest.Click += new RoutedEventHandler(ExtrudedRegularPolygonalSolidTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Extruded ruled surface (by 4 edges)";
            menuItemTest.Click += new RoutedEventHandler(ExtrudedRuled4EdgesSolidTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Extruded ruled surface (by 2 curves)";
            menuItemTest.Click += new RoutedEventHandler(ExtrudedRuled2CurvesSolidTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            // Two single-leaf subgroups follow, each still a submenu with one entry.
            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "Faceted brep solids";
            parentMenuItem.Items.Add(subParentMenuItem);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Faceted brep cube";
            menuItemTest.Click += new RoutedEventHandler(FacetedCubeTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "General brep solids";
            parentMenuItem.Items.Add(subParentMenuItem);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Skewed cube";
            menuItemTest.Click += new RoutedEventHandler(SkewedCubeTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            // Revolved solids subgroup with seven leaves. This is one fewer than the extruded
            // subgroup, which also has a 2-curve ruled entry.
            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "Revolved solids";
            parentMenuItem.Items.Add(subParentMenuItem);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Revolved circular surface";
            menuItemTest.Click += new RoutedEventHandler(RevolvedCircularSolidTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Revolved elliptic surface";
            menuItemTest.Click += new RoutedEventHandler(RevolvedEllipticSolidTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Revolved planar surface";
            menuItemTest.Click += new RoutedEventHandler(RevolvedPlanarSolidTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Revolved polygonal surface";
            menuItemTest.Click += new RoutedEventHandler(RevolvedPolygonalSolidTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Revolved rectangular surface";
            menuItemTest.Click += new RoutedEventHandler(RevolvedRectangularSolidTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Revolved regular polygonal surface";
            menuItemTest.Click += new RoutedEventHandler(RevolvedRegularPolygonalSolidTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Revolved ruled surface (by 4 edges)";
            menuItemTest.Click += new RoutedEventHandler(RevolvedRuled4EdgesSolidTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            // Ruled solids subgroup with nine leaves, the largest group in this category.
            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "Ruled solids";
            parentMenuItem.Items.Add(subParentMenuItem);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Right pyramidal frustum";
            menuItemTest.Click += new RoutedEventHandler(RuledRightPyramidalFrustumSolidTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Conical frustum";
            menuItemTest.Click += new RoutedEventHandler(RuledConicalFrustumSolidTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Hyperboloid";
            menuItemTest.Click += new RoutedEventHandler(RuledHyperboloidSolidTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Circular wedge";
            menuItemTest.Click += new RoutedEventHandler(RuledCircularWedgeSolidTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Cut cylinder";
            menuItemTest.Click += new RoutedEventHandler(RuledCutCylinderSolidTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Cut profile #1";
            menuItemTest.Click += new RoutedEventHandler(RuledCutProfileSolid1Test_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Cut profile #2";
            menuItemTest.Click += new RoutedEventHandler(RuledCutProfileSolid2Test_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Circular -> elliptic";
            menuItemTest.Click += new RoutedEventHandler(RuledCircularEllipticSolidTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Circular -> rectangular";
            menuItemTest.Click += new RoutedEventHandler(RuledCircularRectangularSolidTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            // Top-level separator between the creation categories and the manipulation categories.
            // A WPF Separator is an element that can have only one logical parent, so each later
            // separator is a new instance; adding one instance to two places throws
            // InvalidOperationException.
            Separator separator = new Separator();
            menuItem.Items.Add(separator);

            // Eighth category, with six curve leaves and no subgroups.
            parentMenuItem = new MenuItem();
            parentMenuItem.Header = "Curves manipulation";
            menuItem.Items.Add(parentMenuItem);

            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "Circle curve";
            subParentMenuItem.Click += new RoutedEventHandler(CircleCurveManipulationTest_Click);
            parentMenuItem.Items.Add(subParentMenuItem);

            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "Circular arc curve";
            subParentMenuItem.Click += new RoutedEventHandler(CircularArcCurveManipulationTest_Click);
            parentMenuItem.Items.Add(subParentMenuItem);

            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "Ellipse curve";
            subParentMenuItem.Click += new RoutedEventHandler(EllipseCurveManipulationTest_Click);
            parentMenuItem.Items.Add(subParentMenuItem);

            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "Elliptic arc curve";
            subParentMenuItem.Click += new RoutedEventHandler(EllipticArcCurveManipulationTest_Click);
            parentMenuItem.Items.Add(subParentMenuItem);

            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "Line curve";
            subParentMenuItem.Click += new RoutedEventHandler(LineCurveManipulationTest_Click);
            parentMenuItem.Items.Add(subParentMenuItem);

            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "NURBS curve";
            subParentMenuItem.Click += new RoutedEventHandler(NurbsCurveManipulationTest_Click);
            parentMenuItem.Items.Add(subParentMenuItem);

            // Ninth category, mixing seven direct leaves with three subgroups (NURBS and Planar
            // with one leaf each, Ruled with two), in interleaved code order.
            parentMenuItem = new MenuItem();
            parentMenuItem.Header = "Surfaces manipulation";
            menuItem.Items.Add(parentMenuItem);

            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "Circular surface";
            subParentMenuItem.Click += new RoutedEventHandler(CircularSurfaceManipulationTest_Click);
            parentMenuItem.Items.Add(subParentMenuItem);

            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "Elliptic surface";
            subParentMenuItem.Click += new RoutedEventHandler(EllipticSurfaceManipulationTest_Click);
            parentMenuItem.Items.Add(subParentMenuItem);

            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "Extruded surface";
            subParentMenuItem.Click += new RoutedEventHandler(ExtrudedSurfaceManipulationTest_Click);
            parentMenuItem.Items.Add(subParentMenuItem);

            // A one-leaf subgroup. Its leaf goes in through menuItemTest, so subParentMenuItem
            // must not be reassigned until that Add has run.
            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "NURBS surface";
            parentMenuItem.Items.Add(subParentMenuItem);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "NURBS surface #1";
            menuItemTest.Click += new RoutedEventHandler(NurbsSurfaceManipulation1Test_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "Planar surface";
            parentMenuItem.Items.Add(subParentMenuItem);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Planar surface #1";
            menuItemTest.Click += new RoutedEventHandler(PlanarSurfaceManipulation1Test_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            // Direct leaves resume after the two single-leaf subgroups and continue until the
            // Ruled subgroup.
            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "Polygonal surface";
            subParentMenuItem.Click += new RoutedEventHandler(PolygonalSurfaceManipulationTest_Click);
            parentMenuItem.Items.Add(subParentMenuItem);

            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "Rectangular surface";
            subParentMenuItem.Click += new RoutedEventHandler(RectangularSurfaceManipulationTest_Click);
            parentMenuItem.Items.Add(subParentMenuItem);

            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "Regular polygonal surface";
            subParentMenuItem.Click += new RoutedEventHandler(RegularPolygonalSurfaceManipulationTest_Click);
            parentMenuItem.Items.Add(subParentMenuItem);

            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "Revolved surface";
            subParentMenuItem.Click += new RoutedEventHandler(RevolvedSurfaceManipulationTest_Click);
            parentMenuItem.Items.Add(subParentMenuItem);

            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "Ruled surface";
            parentMenuItem.Items.Add(subParentMenuItem);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Ruled surface by 4 edges";
            menuItemTest.Click += new RoutedEventHandler(RuledSurface4EdgesManipulationTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Ruled surface by 2 curves";
            menuItemTest.Click += new RoutedEventHandler(RuledSurface2CurvesManipulationTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            // A fresh Separator for the same single-parent reason as before, placed between the
            // manipulation categories and the collapse and separation categories.
            separator = new Separator();
            menuItem.Items.Add(separator);

            // Tenth category, with one subgroup holding one leaf.
            parentMenuItem = new MenuItem();
            parentMenuItem.Header = "Surfaces collapsion";
            menuItem.Items.Add(parentMenuItem);

            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "Two squares";
            parentMenuItem.Items.Add(subParentMenuItem);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Create collapsible";
            menuItemTest.Click += new RoutedEventHandler(TwoSquaresCollapseCreateTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            // Eleventh category, with three subgroups, each holding a single leaf. All three
            // leaves share the header text "Create separatable", so only the parent subgroup
            // header and the attached handler tell them apart.
            parentMenuItem = new MenuItem();
            parentMenuItem.Header = "Surfaces separation";
            menuItem.Items.Add(parentMenuItem);

            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "Two squares";
            parentMenuItem.Items.Add(subParentMenuItem);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Create separatable";
            menuItemTest.Click += new RoutedEventHandler(TwoSquaresSeparateCreateTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "Two shapes";
            parentMenuItem.Items.Add(subParentMenuItem);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Create separatable";
            menuItemTest.Click += new RoutedEventHandler(TwoShapesSeparateCreateTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "Double E";
            parentMenuItem.Items.Add(subParentMenuItem);

            menuItemTest = new MenuItem();
            menuItemTest.Header = "Create separatable";
            menuItemTest.Click += new RoutedEventHandler(DoubleESeparateCreateTest_Click);
            subParentMenuItem.Items.Add(menuItemTest);

            // Roles swap here: subParentMenuItem now holds a top-level category added straight to
            // the caller's item, and parentMenuItem holds its leaves. From this point the variable
            // names no longer reflect depth; the Add target does.
            subParentMenuItem = new MenuItem();
            subParentMenuItem.Header = "CcTriangulator";
            menuItem.Items.Add(subParentMenuItem);

            parentMenuItem = new MenuItem();
            parentMenuItem.Header = "Triangle";
            // Leaves of this last category attach to subParentMenuItem. Each gets its own Click
            // handler, as every leaf in the tree does.
            parentMenuItem.Click += new RoutedEventHandler(TriangleTriangulatorTest_Click);
            subParentMenuItem.Items.Add(parentMenuItem);

            parentMenuItem = new MenuItem();
            parentMenuItem.Header = "Square";
            parentMenuItem.Click += new RoutedEventHandler(SquareTriangulatorTest_Click);
            subParentMenuItem.Items.Add(parentMenuItem);

            parentMenuItem = new MenuItem();
            parentMenuItem.Header = "Reversed square";
            parentMenuItem.Click += new RoutedEventHandler(ReversedSquareTriangulatorTest_Click);
            subParentMenuItem.Items.Add(parentMenuItem);

            parentMenuItem = new MenuItem();
            parentMenuItem.Header = "Pentagon";
            parentMenuItem.Click += new RoutedEventHandler(PentagonTriangulatorTest_Click);
            subParentMenuItem.Items.Add(parentMenuItem);

            parentMenuItem = new MenuItem();
            parentMenuItem.Header = "Straight Angle Pentagon";
            parentMenuItem.Click += new RoutedEventHandler(StraightAngleTriangulatorTest_Click);
            subParentMenuItem.Items.Add(parentMenuItem);

            // A separator inside the last category, created fresh for the single-parent rule. It
            // splits its 11 leaves into 5 before and 6 after.
            separator = new Separator();
            subParentMenuItem.Items.Add(separator);

            parentMenuItem = new MenuItem();
            parentMenuItem.Header = "Dart 1";
            parentMenuItem.Click += new RoutedEventHandler(Dart1TriangulatorTest_Click);
            subParentMenuItem.Items.Add(parentMenuItem);

            parentMenuItem = new MenuItem();
            parentMenuItem.Header = "Dart 2";
            parentMenuItem.Click += new RoutedEventHandler(Dart2TriangulatorTest_Click);
            subParentMenuItem.Items.Add(parentMenuItem);

            parentMenuItem = new MenuItem();
            parentMenuItem.Header = "Concave 1";
            parentMenuItem.Click += new RoutedEventHandler(Concave1TriangulatorTest_Click);
            subParentMenuItem.Items.Add(parentMenuItem);

            parentMenuItem = new MenuItem();
            parentMenuItem.Header = "Concave 2";
            parentMenuItem.Click += new RoutedEventHandler(Concave2TriangulatorTest_Click);
            subParentMenuItem.Items.Add(parentMenuItem);

            parentMenuItem = new MenuItem();
            parentMenuItem.Header = "Concave 3";
            parentMenuItem.Click += new RoutedEventHandler(Concave3TriangulatorTest_Click);
            subParentMenuItem.Items.Add(parentMenuItem);

            parentMenuItem = new MenuItem();
            parentMenuItem.Header = "Eberly";
            parentMenuItem.Click += new RoutedEventHandler(EberlyTriangulatorTest_Click);
            // Last Add of the method. Nothing is returned, so the caller sees the result only
            // through menuItem.Items.
            subParentMenuItem.Items.Add(parentMenuItem);
        }

        #endregion
    }
}
