/*
 * Builds a developer menu of geometry-library checks and routes each click to a static CcTest
 * method. CreateSubmenus fills a caller-supplied WPF MenuItem with one submenu per library class,
 * each holding a batch entry, and for most classes a separator plus entries for single checks;
 * every entry is wired to a private Click handler below. Single-check handlers pass true to their
 * CcTest method, while the batch handlers pass false and then report success through the shared
 * MessageCenter singleton. The top-level batch handler chains eight class batches and raises the
 * public RunAll flag around them, so other code can read whether a full run is in progress.
 */
using System.Windows;
using System.Windows.Controls;
using AtenaStudio.Common;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Tests
{
    /// <summary>
    /// Contains tests of CC.GeometryLibrary
    /// </summary>
    public static class TestCCGL
    {
        #region MEMBERS
        /// <summary>
        /// Indicates that all tests of CC.GeometryLibrary are being run
        /// </summary>
        public static bool RunAll = false;
        #endregion MEMBERS

        #region METHODS
        /// <summary>
        /// Creates submenus related to CC.GeometryLibrary tests
        /// </summary>
        /// <param name="menuItem">Parent menu item</param>
        public static void CreateSubmenus(MenuItem menuItem)
        {
            // Create "Run all tests"
            MenuItem subMenuItem = new MenuItem();
            // The root-level batch entry comes first, so it sits at the top of the parent menu
            // above every per-class submenu.
            subMenuItem.Header = "Run all tests";
            // The handler is attached before the item is added to the menu, so the entry responds
            // to clicks as soon as the parent menu opens.
            subMenuItem.Click += AllTests_Click;
            // Items.Add appends, so the order of Add calls in this method is the order the user
            // sees; the method does not clear the parent first, so calling it twice on the same
            // item would add the whole tree twice.
            menuItem.Items.Add(subMenuItem);
            
            // Create separator
            Separator separator = new Separator();
            // A new Separator is created for each divider because a WPF element can belong to only
            // one parent at a time, so one instance cannot be reused across places in the tree.
            menuItem.Items.Add(separator);

            // Create "CcPoint"
            subMenuItem = new MenuItem();
            // The header text is the only link between this submenu and the class it covers; the
            // handlers are matched by the names wired below, not by this string.
            subMenuItem.Header = "CcPoint";
            // A class submenu gets no Click handler of its own; it only opens to show its
            // children, which go into subMenuItem.Items below rather than into the root.
            menuItem.Items.Add(subMenuItem);
            // Create "Run all tests"
            MenuItem subSubMenuItem = new MenuItem();
            subSubMenuItem.Header = "Run all CcPoint tests";
            // Routes to AllCcPointTests_Click, which runs the six point checks in a fixed order
            // and shows one success message when they all return.
            subSubMenuItem.Click += AllCcPointTests_Click;
            // Placed first inside the submenu, above an inner separator, so the batch entry is set
            // apart from the single-check entries that follow.
            subMenuItem.Items.Add(subSubMenuItem);
            // Create separator
            separator = new Separator();
            subMenuItem.Items.Add(separator);
            // Create "Constructors test"
            subSubMenuItem = new MenuItem();
            subSubMenuItem.Header = "Constructors test";
            // Each single-check entry maps one to one onto the CcTest method of matching name
            // through a thin handler that passes true.
            subSubMenuItem.Click += CcPointConstructorsTest_Click;
            subMenuItem.Items.Add(subSubMenuItem);
            // Create "Duplicate test"
            subSubMenuItem = new MenuItem();
            subSubMenuItem.Header = "Duplicate test";
            subSubMenuItem.Click += CcPointDuplicateTest_Click;
            subMenuItem.Items.Add(subSubMenuItem);
            // Create "IsGeometricallySame test"
            subSubMenuItem = new MenuItem();
            subSubMenuItem.Header = "IsGeometricallySame test";
            subSubMenuItem.Click += CcPointIsGeometricallySameTest_Click;
            subMenuItem.Items.Add(subSubMenuItem);
            // Create "IsInPlane test"
            subSubMenuItem = new MenuItem();
            subSubMenuItem.Header = "IsInPlane test";
            subSubMenuItem.Click += CcPointIsInPlaneTest_Click;
            subMenuItem.Items.Add(subSubMenuItem);
            // Create "MoveTo test"
            subSubMenuItem = new MenuItem();
            subSubMenuItem.Header = "MoveTo test";
            subSubMenuItem.Click += CcPointMoveToTest_Click;
            subMenuItem.Items.Add(subSubMenuItem);
            // Create "IsValidWithLog test"
            subSubMenuItem = new MenuItem();
            subSubMenuItem.Header = "IsValidWithLog test";
            subSubMenuItem.Click += CcPointIsValidWithLogTest_Click;
            subMenuItem.Items.Add(subSubMenuItem);

            // Create separator
            separator = new Separator();
            // Root-level divider between the point group and the line-curve group.
            menuItem.Items.Add(separator);

            // Create "CcLineCurve"
            subMenuItem = new MenuItem();
            subMenuItem.Header = "CcLineCurve";
            menuItem.Items.Add(subMenuItem);
            // Create "Run all tests"
            subSubMenuItem = new MenuItem();
            subSubMenuItem.Header = "Run all CcLineCurve tests";
            // The line-curve batch covers the constructor and duplicate checks, the same two
            // offered as single entries below.
            subSubMenuItem.Click += AllCcLineCurveTests_Click;
            subMenuItem.Items.Add(subSubMenuItem);
            // Create separator
            separator = new Separator();
            subMenuItem.Items.Add(separator);
            // Create "Constructors test"
            subSubMenuItem = new MenuItem();
            subSubMenuItem.Header = "Constructors test";
            subSubMenuItem.Click += CcLineCurveConstructorsTest_Click;
            subMenuItem.Items.Add(subSubMenuItem);
            // Create "Duplicate test"
            subSubMenuItem = new MenuItem();
            subSubMenuItem.Header = "Duplicate test";
            subSubMenuItem.Click += CcLineCurveDuplicateTest_Click;
            subMenuItem.Items.Add(subSubMenuItem);

            // Create separator
            separator = new Separator();
            // Root-level divider before the surface classes; from here through CcRuledSurface the
            // six surface submenus are appended with no separators between them, so they appear as
            // one visual block.
            menuItem.Items.Add(separator);
            
            // Create "CcCircularSurface"
            subMenuItem = new MenuItem();
            subMenuItem.Header = "CcCircularSurface";
            menuItem.Items.Add(subMenuItem);
            // Create "Run all tests"
            subSubMenuItem = new MenuItem();
            subSubMenuItem.Header = "Run all CcCircularSurface tests";
            // Each surface submenu follows the same pattern: a batch entry, an inner separator and
            // a single constructor-check entry that runs the same check.
            subSubMenuItem.Click += AllCcCircularSurfaceTests_Click;
            subMenuItem.Items.Add(subSubMenuItem);
            // Create separator
            separator = new Separator();
            subMenuItem.Items.Add(separator);
            // Create "Constructors test"
            subSubMenuItem = new MenuItem();
            subSubMenuItem.Header = "Constructors test";
            // For circular surfaces the batch and this single entry call the same CcTest method,
            // differing only in the boolean passed.
            subSubMenuItem.Click += CcCircularSurfaceConstructorsTest_Click;
            subMenuItem.Items.Add(subSubMenuItem);
            
            // Create "CcEllipticSurface"
            subMenuItem = new MenuItem();
            subMenuItem.Header = "CcEllipticSurface";
            menuItem.Items.Add(subMenuItem);
            // Create "Run all tests"
            subSubMenuItem = new MenuItem();
            subSubMenuItem.Header = "Run all CcEllipticSurface tests";
            subSubMenuItem.Click += AllCcEllipticSurfaceTests_Click;
            subMenuItem.Items.Add(subSubMenuItem);
            // Create separator
            separator = new Separator();
            subMenuItem.Items.Add(separator);
            // Create "Constructors test"
            subSubMenuItem = new MenuItem();
            subSubMenuItem.Header = "Constructors test";
            // Same layout as the circular submenu, wired to the elliptic handlers.
            subSubMenuItem.Click += CcEllipticSurfaceConstructorsTest_Click;
            subMenuItem.Items.Add(subSubMenuItem);
            
            // Create "CcExtrudedSurface"
            subMenuItem = new MenuItem();
            subMenuItem.Header = "CcExtrudedSurface";
            menuItem.Items.Add(subMenuItem);
            // Create "Run all tests"
            subSubMenuItem = new MenuItem();
            subSubMenuItem.Header = "Run all CcExtrudedSurface tests";
            subSubMenuItem.Click += AllCcExtrudedSurfaceTests_Click;
            subMenuItem.Items.Add(subSubMenuItem);
            // Create separator
            separator = new Separator();
            subMenuItem.Items.Add(separator);
            // Create "Constructors test"
            subSubMenuItem = new MenuItem();
            subSubMenuItem.Header = "Constructors test";
            // Same layout again, wired to the extruded-surface handlers.
            subSubMenuItem.Click += CcExtrudedSurfaceConstructorsTest_Click;
            subMenuItem.Items.Add(subSubMenuItem);
            
            // Create "CcPolygonalSurface"
            subMenuItem = new MenuItem();
            subMenuItem.Header = "CcPolygonalSurface";
            menuItem.Items.Add(subMenuItem);
            // Create "Run all tests"
            subSubMenuItem = new MenuItem();
            subSubMenuItem.Header = "Run all CcPolygonalSurface tests";
            subSubMenuItem.Click += AllCcPolygonalSurfaceTests_Click;
            subMenuItem.Items.Add(subSubMenuItem);
            // Create separator
            separator = new Separator();
            subMenuItem.Items.Add(separator);
            // Create "Constructors test"
            subSubMenuItem = new MenuItem();
            subSubMenuItem.Header = "Constructors test";
            // Same layout, wired to the polygonal-surface handlers.
            subSubMenuItem.Click += CcPolygonalSurfaceConstructorsTest_Click;
            subMenuItem.Items.Add(subSubMenuItem);
            
            // Create "CcRevolvedSurface"
            subMenuItem = new MenuItem();
            subMenuItem.Header = "CcRevolvedSurface";
            menuItem.Items.Add(subMenuItem);
            // Create "Run all tests"
            subSubMenuItem = new MenuItem();
            subSubMenuItem.Header = "Run all CcRevolvedSurface tests";
            subSubMenuItem.Click += AllCcRevolvedSurfaceTests_Click;
            subMenuItem.Items.Add(subSubMenuItem);
            // Create separator
            separator = new Separator();
            subMenuItem.Items.Add(separator);
            // Create "Constructors test"
            subSubMenuItem = new MenuItem();
            subSubMenuItem.Header = "Constructors test";
            // Same layout, wired to the revolved-surface handlers.
            subSubMenuItem.Click += CcRevolvedSurfaceConstructorsTest_Click;
            subMenuItem.Items.Add(subSubMenuItem);
            
            // Create "CcRuledSurface"
            subMenuItem = new MenuItem();
            subMenuItem.Header = "CcRuledSurface";
            menuItem.Items.Add(subMenuItem);
            // Create "Run all tests"
            subSubMenuItem = new MenuItem();
            subSubMenuItem.Header = "Run all CcRuledSurface tests";
            subSubMenuItem.Click += AllCcRuledSurfaceTests_Click;
            subMenuItem.Items.Add(subSubMenuItem);
            // Create separator
            separator = new Separator();
            subMenuItem.Items.Add(separator);
            // Create "Constructors test"
            subSubMenuItem = new MenuItem();
            subSubMenuItem.Header = "Constructors test";
            // Last of the six surface submenus; the next root-level separator closes the surface
            // block.
            subSubMenuItem.Click += CcRuledSurfaceConstructorsTest_Click;
            subMenuItem.Items.Add(subSubMenuItem);

            // Create separator
            separator = new Separator();
            menuItem.Items.Add(separator);

            // Create "CcSurfaceAnalyzer"
            subMenuItem = new MenuItem();
            subMenuItem.Header = "CcSurfaceAnalyzer";
            menuItem.Items.Add(subMenuItem);
            // Create "Run all tests"
            subSubMenuItem = new MenuItem();
            subSubMenuItem.Header = "Run all CcSurfaceAnalyzer tests";
            // Routes to AllCcSurfaceAnalyzerTests_Click, which runs the polygonal analyzer check
            // and then the ruled one.
            subSubMenuItem.Click += AllCcSurfaceAnalyzerTests_Click;
            subMenuItem.Items.Add(subSubMenuItem);
            // Create separator
            separator = new Separator();
            subMenuItem.Items.Add(separator);
            // Create "Polygonal surface test"
            subSubMenuItem = new MenuItem();
            subSubMenuItem.Header = "Polygonal surface test";
            // Single analyzer checks are split by surface kind rather than by constructor, unlike
            // the surface submenus above.
            subSubMenuItem.Click += CcSurfaceAnalyzerPolygonalTest_Click;
            subMenuItem.Items.Add(subSubMenuItem);
            // Create "Ruled surface test"
            subSubMenuItem = new MenuItem();
            subSubMenuItem.Header = "Ruled surface test";
            subSubMenuItem.Click += CcSurfaceAnalyzerRuledTest_Click;
            subMenuItem.Items.Add(subSubMenuItem);

            // Create separator
            separator = new Separator();
            menuItem.Items.Add(separator);

            // Create "CcCoordinateSystem"
            subMenuItem = new MenuItem();
            subMenuItem.Header = "CcCoordinateSystem";
            menuItem.Items.Add(subMenuItem);
            // Create "Run all tests"
            subSubMenuItem = new MenuItem();
            subSubMenuItem.Header = "Run all CcCoordinateSystem tests";
            // The coordinate-system submenu has only this batch entry and no inner separator, as
            // there are no single-check items under it.
            subSubMenuItem.Click += AllCcCoordinateSystemTests_Click;
            subMenuItem.Items.Add(subSubMenuItem);
            
            // Create separator
            separator = new Separator();
            menuItem.Items.Add(separator);
            
            // Create "CcPlane"
            subMenuItem = new MenuItem();
            subMenuItem.Header = "CcPlane";
            menuItem.Items.Add(subMenuItem);
            // Create "Run all tests"
            subSubMenuItem = new MenuItem();
            subSubMenuItem.Header = "Run all CcPlane tests";
            // The plane submenu is the last item appended, again with a batch entry only.
            subSubMenuItem.Click += AllCcPlaneTests_Click;
            subMenuItem.Items.Add(subSubMenuItem);
        }

        /// <summary>
        /// Runs all CC.GeometryLibrary tests
        /// </summary>
        private static void AllTests_Click(object sender, RoutedEventArgs e)
        {
            // Raised before any group runs so that code executing below can see, through this
            // public static flag, that a full run is in progress; being static, the flag is shared
            // across the whole process.
            RunAll = true;
            
            // CcPoint tests
            AllCcPointTests_Click(null, null);

            // CcLineCurve tests
            AllCcLineCurveTests_Click(null, null);

            // CcCircularSurface tests
            AllCcCircularSurfaceTests_Click(null, null);

            // CcEllipticSurface tests
            AllCcEllipticSurfaceTests_Click(null, null);

            // CcExtrudedSurface tests
            AllCcExtrudedSurfaceTests_Click(null, null);

            // CcPolygonalSurface tests
            AllCcPolygonalSurfaceTests_Click(null, null);

            // CcRevolvedSurface tests
            AllCcRevolvedSurfaceTests_Click(null, null);

            // CcRuledSurface tests
            AllCcRuledSurfaceTests_Click(null, null);

            // Reset only after all eight group handlers return; if any of them throws, control
            // leaves the method before this line and RunAll stays true. The eight groups are
            // points, line curves and the six surface types; the analyzer, coordinate-system and
            // plane batches run only from their own menu entries.
            RunAll = false;

            // Each group handler above already issues its own success message, so a full run makes
            // nine SuccessMessage calls with this summary last; it is reached only when no group
            // threw.
            Messaging.MessageCenter.Instance.SuccessMessage("All CC.GeometryLibrary tests successfully passed.");
        }   
        #endregion METHODS

        #region CCPOINT TESTS
        /// <summary>
        /// Runs all CcPoint tests
        /// </summary>
        private static void AllCcPointTests_Click(object sender, RoutedEventArgs e)
        {
            // Batch runs pass false to every check, while the single-entry handlers below pass
            // true to the same methods.
            CcTest.CcPointConstructorsTest(false);
            CcTest.CcPointDuplicateTest(false);
            CcTest.CcPointIsGeometricallySameTest(false);
            // Checks run strictly in sequence; a throw from any one of them stops the remaining
            // point checks.
            CcTest.CcPointIsInPlaneTest(false);
            CcTest.CcPointMoveToTest(false);
            // Last of the six point checks, matching the last single entry in the point submenu.
            CcTest.CcPointIsValidWithLogTest(false);
            // Reaching this line means all six calls returned normally; the handler never reads
            // sender or e, so the null arguments from AllTests_Click reach no code that uses them.
            Messaging.MessageCenter.Instance.SuccessMessage("All CcPoint tests successfully passed.");
        }   

        /// <summary>
        /// Runs CcPointConstructorsTest test
        /// </summary>
        private static void CcPointConstructorsTest_Click(object sender, RoutedEventArgs e)
        {
            // Single run from the menu: compared with the batch path the only differences are the
            // true argument and that this handler shows no success message.
            CcTest.CcPointConstructorsTest(true);
        }  

        /// <summary>
        /// Runs CcPointDuplicateTest test
        /// </summary>
        private static void CcPointDuplicateTest_Click(object sender, RoutedEventArgs e)
        {
            // Same single-run pattern as the constructor handler above, for the duplicate check.
            CcTest.CcPointDuplicateTest(true);
        }    

        /// <summary>
        /// Runs CcPointIsGeometricallySameTest test
        /// </summary>
        private static void CcPointIsGeometricallySameTest_Click(object sender, RoutedEventArgs e)
        {
            // Single run of the geometric-sameness check with true.
            CcTest.CcPointIsGeometricallySameTest(true);
        } 

        /// <summary>
        /// Runs CcPointIsInPlaneTest test
        /// </summary>
        private static void CcPointIsInPlaneTest_Click(object sender, RoutedEventArgs e)
        {
            // Single run of the in-plane check with true.
            CcTest.CcPointIsInPlaneTest(true);
        } 

        /// <summary>
        /// Runs CcPointMoveToTest test
        /// </summary>
        private static void CcPointMoveToTest_Click(object sender, RoutedEventArgs e)
        {
            // Single run of the move check with true.
            CcTest.CcPointMoveToTest(true);
        } 

        /// <summary>
        /// Runs CcPointIsValidWithLogTest test
        /// </summary>
        private static void CcPointIsValidWithLogTest_Click(object sender, RoutedEventArgs e)
        {
            // Single run of the validity-with-log check with true.
            CcTest.CcPointIsValidWithLogTest(true);
        } 
        #endregion CCPOINT TESTS

        #region CCLINECURVE TESTS
        /// <summary>
        /// Runs all CcLineCurve tests
        /// </summary>
        private static void AllCcLineCurveTests_Click(object sender, RoutedEventArgs e)
        {
            // Constructor check first, then the duplicate check, both with false.
            CcTest.CcLineCurveConstructorsTest(false);
            CcTest.CcLineCurveDuplicateTest(false);
            // Shown only if both line-curve checks returned without throwing.
            Messaging.MessageCenter.Instance.SuccessMessage("All CcLineCurve tests successfully passed.");
        }   

        /// <summary>
        /// Runs CcLineCurveConstructorsTest test
        /// </summary>
        private static void CcLineCurveConstructorsTest_Click(object sender, RoutedEventArgs e)
        {
            // Single run with true and no success message.
            CcTest.CcLineCurveConstructorsTest(true);
        }  

        /// <summary>
        /// Runs CcLineCurveDuplicateTest test
        /// </summary>
        private static void CcLineCurveDuplicateTest_Click(object sender, RoutedEventArgs e)
        {
            // Single run of the line-curve duplicate check with true.
            CcTest.CcLineCurveDuplicateTest(true);
        }    
        #endregion CCLINECURVE TESTS

        #region CCCIRCULARSURFACE TESTS
        /// <summary>
        /// Runs all CcCircularSurface tests
        /// </summary>
        private static void AllCcCircularSurfaceTests_Click(object sender, RoutedEventArgs e)
        {
            // The circular-surface group has a single check, so the batch and single entries run
            // the same method.
            CcTest.CcCircularSurfaceConstructorsTest(false);
            // Shown only if the constructor check returned; during a full run this is one of the
            // eight group messages.
            Messaging.MessageCenter.Instance.SuccessMessage("All CcCircularSurface tests successfully passed.");
        }   

        /// <summary>
        /// Runs CcCircularSurfaceConstructorsTest test
        /// </summary>
        private static void CcCircularSurfaceConstructorsTest_Click(object sender, RoutedEventArgs e)
        {
            // Single run with true; no success message follows.
            CcTest.CcCircularSurfaceConstructorsTest(true);
        }    
        #endregion CCCIRCULARSURFACE TESTS

        #region CCELLIPTICSURFACE TESTS
        /// <summary>
        /// Runs all CcEllipticSurface tests
        /// </summary>
        private static void AllCcEllipticSurfaceTests_Click(object sender, RoutedEventArgs e)
        {
            // One check for elliptic surfaces, called with false for the batch path.
            CcTest.CcEllipticSurfaceConstructorsTest(false);
            // Group message, also issued during a full run.
            Messaging.MessageCenter.Instance.SuccessMessage("All CcEllipticSurface tests successfully passed.");
        }   

        /// <summary>
        /// Runs CcEllipticSurfaceConstructorsTest test
        /// </summary>
        private static void CcEllipticSurfaceConstructorsTest_Click(object sender, RoutedEventArgs e)
        {
            // Single run with true.
            CcTest.CcEllipticSurfaceConstructorsTest(true);
        }    
        #endregion CCELLIPTICSURFACE TESTS

        #region CCEXTRUDEDSURFACE TESTS
        /// <summary>
        /// Runs all CcExtrudedSurface tests
        /// </summary>
        private static void AllCcExtrudedSurfaceTests_Click(object sender, RoutedEventArgs e)
        {
            // One check for extruded surfaces, called with false.
            CcTest.CcExtrudedSurfaceConstructorsTest(false);
            // Group message, also issued during a full run.
            Messaging.MessageCenter.Instance.SuccessMessage("All CcExtrudedSurface tests successfully passed.");
        }   

        /// <summary>
        /// Runs CcExtrudedSurfaceConstructorsTest test
        /// </summary>
        private static void CcExtrudedSurfaceConstructorsTest_Click(object sender, RoutedEventArgs e)
        {
            // Single run with true.
            CcTest.CcExtrudedSurfaceConstructorsTest(true);
        }    
        #endregion CCEXTRUDEDSURFACE TESTS

        #region CCPOLYGONALSURFACE TESTS
        /// <summary>
        /// Runs all CcPolygonalSurface tests
        /// </summary>
        private static void AllCcPolygonalSurfaceTests_Click(object sender, RoutedEventArgs e)
        {
            // One check for polygonal surfaces, called with false.
            CcTest.CcPolygonalSurfaceConstructorsTest(false);
            // Group message, also issued during a full run.
            Messaging.MessageCenter.Instance.SuccessMessage("All CcPolygonalSurface tests successfully passed.");
        }   

        /// <summary>
        /// Runs CcPolygonalSurfaceConstructorsTest test
        /// </summary>
        private static void CcPolygonalSurfaceConstructorsTest_Click(object sender, RoutedEventArgs e)
        {
            // Single run with true.
            CcTest.CcPolygonalSurfaceConstructorsTest(true);
        }    
        #endregion CCPOLYGONALSURFACE TESTS

        #region CCREVOLVEDSURFACE TESTS
        /// <summary>
        /// Runs all CcRevolvedSurface tests
        /// </summary>
        private static void AllCcRevolvedSurfaceTests_Click(object sender, RoutedEventArgs e)
        {
            // One check for revolved surfaces, called with false.
            CcTest.CcRevolvedSurfaceConstructorsTest(false);
            // Group message, also issued during a full run.
            Messaging.MessageCenter.Instance.SuccessMessage("All CcRevolvedSurface tests successfully passed.");
        }   

        /// <summary>
        /// Runs CcRevolvedSurfaceConstructorsTest test
        /// </summary>
        private static void CcRevolvedSurfaceConstructorsTest_Click(object sender, RoutedEventArgs e)
        {
            // Single run with true.
            CcTest.CcRevolvedSurfaceConstructorsTest(true);
        }    
        #endregion CCREVOLVEDSURFACE TESTS

        #region CCRULEDSURFACE TESTS
        /// <summary>
        /// Runs all CcRuledSurface tests
        /// </summary>
        private static void AllCcRuledSurfaceTests_Click(object sender, RoutedEventArgs e)
        {
            // One check for ruled surfaces, called with false; this is the last group
            // AllTests_Click runs.
            CcTest.CcRuledSurfaceConstructorsTest(false);
            // During a full run this is the eighth group message, issued just before the summary.
            Messaging.MessageCenter.Instance.SuccessMessage("All CcRuledSurface tests successfully passed.");
        }   

        /// <summary>
        /// Runs CcRuledSurfaceConstructorsTest test
        /// </summary>
        private static void CcRuledSurfaceConstructorsTest_Click(object sender, RoutedEventArgs e)
        {
            // Single run with true.
            CcTest.CcRuledSurfaceConstructorsTest(true);
        }    
        #endregion CCRULEDSURFACE TESTS

        #region CCSURFACEANALYZER TESTS
        /// <summary>
        /// Runs all CcSurfaceAnalyzer tests
        /// </summary>
        private static void AllCcSurfaceAnalyzerTests_Click(object sender, RoutedEventArgs e)
        {
            // Polygonal analyzer check runs first with false.
            CcTest.CcSurfaceAnalyzerPolygonalTest(false);
            // Runs only if the polygonal analyzer check returned normally.
            CcTest.CcSurfaceAnalyzerRuledTest(false);
            // Shown after both the polygonal and the ruled analyzer checks have returned.
            Messaging.MessageCenter.Instance.SuccessMessage("All CcSurfaceAnalyzerPolygonal tests successfully passed.");
        }   

        /// <summary>
        /// Runs CcSurfaceAnalyzerPolygonalTest test
        /// </summary>
        private static void CcSurfaceAnalyzerPolygonalTest_Click(object sender, RoutedEventArgs e)
        {
            // Single run of the polygonal analyzer check with true.
            CcTest.CcSurfaceAnalyzerPolygonalTest(true);
        }    

        /// <summary>
        /// Runs CcSurfaceAnalyzerRuledTest test
        /// </summary>
        private static void CcSurfaceAnalyzerRuledTest_Click(object sender, RoutedEventArgs e)
        {
            // Single run of the ruled analyzer check with true.
            CcTest.CcSurfaceAnalyzerRuledTest(true);
        }    
        #endregion CCSURFACEANALYZER TESTS

        #region CCCOORDINATESYSTEM TESTS
        /// <summary>
        /// Runs all CcCoordinateSystem tests
        /// </summary>
        private static void AllCcCoordinateSystemTests_Click(object sender, RoutedEventArgs e)
        {
            // CcOrthonormalXYZTest takes no argument, unlike the other checks, so this group has
            // no single-versus-batch distinction and the menu offers only this entry.
            CcTest.CcOrthonormalXYZTest();
            // Shown only if the orthonormal check returned without throwing.
            Messaging.MessageCenter.Instance.SuccessMessage("All CcCoordinateSystem tests successfully passed.");
        }   
        #endregion CCCOORDINATESYSTEM TESTS

        #region CCPLANE TESTS
        /// <summary>
        /// Runs all CcPlane tests
        /// </summary>
        private static void AllCcPlaneTests_Click(object sender, RoutedEventArgs e)
        {
            // The plane batch runs only the constructor check, with false, and has no single entry
            // in the menu.
            CcTest.CcPlaneConstructorsTest(false);
            // Shown only if the plane constructor check returned without throwing.
            Messaging.MessageCenter.Instance.SuccessMessage("All CcPlane tests successfully passed.");
        }   
        #endregion CCPLANE TESTS
    }
}
