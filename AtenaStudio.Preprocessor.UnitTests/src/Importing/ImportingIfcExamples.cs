/*
 * Runs a large set of sample IFC files through the importer, one file per MSTest method, and fails
 * a test when the file is missing, the import throws or logs an error, or the model cannot be
 * saved and reloaded. Each test passes a base name to a chain of small folder helpers. Each helper
 * adds one subfolder and calls the next, and the chain ends in ImportIfcExample, which resolves
 * the file under a shared examples root. That method clears the process-wide data, message and
 * logging centers, creates a fresh log in ActiveState.Log, runs the importer's worker method on
 * the calling thread, finalizes the import, checks the error count and round-trips the model. A
 * per-instance flag and T3dGlobalOptions settings decide whether meshing also runs, so a test must
 * set them before its import call.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Ifc;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.UnitTests.Common;
using System.ComponentModel;
using System.IO;
using AtenaStudio.Preprocessor.UnitTests.Serialization;

namespace AtenaStudio.Preprocessor.UnitTests.Importing
{
    /// <summary>
    /// Each test imports one sample file by relative path, asserts no logged errors, and checks
    /// save and reload. One test also runs meshing.
    /// </summary>
    [TestClass]
    public class ImportingIfcExamples
    {
        /// <summary>
        /// When true, ImportIfcExample also runs the meshing check after the round-trip. Cleared
        /// before every test.
        /// </summary>
        private bool _runComplexTest;

        /// <summary>
        /// Does no work of its own. MSTest builds a new instance for each test method and then
        /// calls TestInitialize, so all per-test preparation is done there.
        /// </summary>
        public ImportingIfcExamples()
        {
        }

        /// <summary>
        /// Backing store for TestContext. It starts as null on each new instance and holds only
        /// what MSTest assigns.
        /// </summary>
        private TestContext testContextInstance;
        /// <summary>
        /// MSTest sets this property on each test instance.
        /// </summary>
        public TestContext TestContext
        {
            // Returns the stored context without checks, so it yields null if read before MSTest
            // has assigned it.
            get
            {
                return testContextInstance;
            }
            set
            {
                // MSTest assigns the context once per test instance, after construction and before
                // TestInitialize runs.
                testContextInstance = value;
            }
        }

        #region Additional test attributes
        /// <summary>
        /// MSTest requires this public static signature with a TestContext parameter. The parameter
        /// is not passed on to the shared setup.
        /// </summary>
        [ClassInitialize]
        public static void TestClassInitialize(TestContext testContext)
        {
            // Runs once per class before any test, separate from the per-test setup below.
            CommonUnitTestsClass.TestClassInitialize();
        }

        [TestCleanup]
        public void TestCleanup()
        {
            // Shared per-test cleanup, run after each test whether it passed or failed.
            CommonUnitTestsClass.TestCleanup();
        }

        /// <summary>
        /// MSTest calls this after constructing the instance and setting TestContext, and before
        /// the test body. A test that needs meshing therefore has to set the flag inside its own
        /// body, because a value set earlier would be overwritten here.
        /// </summary>
        [TestInitialize]
        public void TestInitialize()
        {
            // Shared per-test setup; each import also clears the singleton centers itself.
            CommonUnitTestsClass.TestInitialize(true);
            // Reset before each test so a test that enabled the meshing check does not turn it on
            // for later tests in the same run.
            _runComplexTest = false;
        }
        #endregion

        /// <summary>
        /// IFC example
        /// </summary>
        /// <param name="fileName"></param>
        private void ImportIfcExample(string fileName)
        {
            // Resolves relative to the test working directory, four levels up, so the examples
            // folder must sit beside the output tree. The ".ifc" extension is tried first.
            string path = Path.Combine("..", "..", "..", "..", "AtenaExamples_Lnk", "Atena-Ifc", $"{fileName}.ifc");

            // Falls back to the name as given, so callers can pass a file that already carries its
            // own extension, such as "TestZip.ifczip".
            if (!File.Exists(path))
            {
                // Uses the same root and subfolders as the first attempt, with fileName left
                // unchanged. For a base name that has no matching file, both attempts miss and the
                // test fails below.
                path = Path.Combine("..", "..", "..", "..", "AtenaExamples_Lnk", "Atena-Ifc", fileName);

                // Reached only when the .ifc variant was also missing, so the failure message
                // shows this second path, without the added .ifc, rather than the one tried first.
                if (!File.Exists(path))
                {
                    // Assert.IsTrue(false) throws, so a missing file ends the test here and
                    // nothing below runs on a bad path.
                    Assert.IsTrue(false, string.Format("File not found: {0}", path));
                }
            }

            // The data, message and logging centers are process-wide singletons. They are emptied
            // before every import so entities or errors from an earlier test cannot leak into this
            // one's checks.
            DataCenter.Instance.Clear(true, true);
            MessageCenter.Instance.Clear();
            // ActiveState.Log may still point to the previous test's log at this point. It is
            // replaced right after this clear, so nothing below reads the old log.
            LoggingCenter.Instance.Clear();

            // The log is created only after LoggingCenter is cleared, and ActiveState.Log is set
            // before the importer is built, so the importer and later steps write to this fresh
            // log.
            ActiveState.Log = LoggingCenter.Instance.CreateLog(LogType.IfcImport, null);

            // The importer receives the same log instance that is asserted on below; passing a
            // different log would hide import errors from the check.
            IfcImporter ifcImporter = new IfcImporter(ActiveState.Log);

            // The worker below receives only an empty string as its argument, so the path must be
            // handed over through SetPath before the worker call.
            ifcImporter.SetPath(path);

            // The worker method is called directly on this thread with a null sender, so the
            // import finishes synchronously before the next line. The argument string carries no
            // meaning here.
            DoWorkEventArgs doWorkEventArgs = new DoWorkEventArgs("");
            // No BackgroundWorker runs this, so an exception thrown during import is not captured
            // into a completion event. It propagates out of this call and fails the test directly.
            // The Result and Cancel fields of the event arguments are not read afterwards; success
            // is judged only by the log.
            ifcImporter.BackgroundWorker_DoWork(null, doWorkEventArgs);

            // Import is finalized before the error count is read, so errors raised during
            // finalization are also counted.
            DataCenter.Instance.FinalizeImportingOrDeserializing();

            // Any error logged by import or finalization fails the test; warnings are not checked.
            Assert.AreEqual(ActiveState.Log.Errors.Count, 0);

            // Round-trips the imported model through save and reload, so a model that imports but
            // cannot be stored still fails.
            DeserializeHelper.SerializeDeserialize(false);

            // The meshing check is off by default; a test turns it on by setting _runComplexTest
            // before calling this method.
            if (_runComplexTest)
            {
                // Runs last, after the error-count assertion and the round-trip have both passed,
                // so a meshing failure is reported only for files that import and store cleanly.
                CommonUnitTestsClass.RunComplexTest();
            }
        }

        /// <summary>
        /// IFC official example
        /// </summary>
        /// <param name="fileName"></param>
        private void ImportIfcExample_Official(string fileName)
        {
            // Subfolder names use backslashes inside verbatim strings, so these paths only resolve
            // on Windows.
            ImportIfcExample($@"Official\{fileName}");
        }

        /// <summary>
        /// IFC official IFC4 example
        /// </summary>
        /// <param name="fileName"></param>
        private void ImportIfcExample_Official_IFC4(string fileName)
        {
            // Files live under Official\IFC4_ADD2_TC1; each test passes the base name without its
            // extension.
            ImportIfcExample_Official($@"IFC4_ADD2_TC1\{fileName}");
        }

        /// <summary>
        /// The path tried first is
        /// ..\..\..\..\AtenaExamples_Lnk\Atena-Ifc\Official\IFC4_ADD2_TC1\basin-faceted-brep.ifc,
        /// reached through the IFC4 helper, the Official helper and the shared import method in
        /// that order.
        /// </summary>
        [TestMethod]
        public void Import_Official_IFC4_basin_faceted_brep()
        {
            ImportIfcExample_Official_IFC4("basin-faceted-brep");
        }

        /// <summary>
        /// Same folder as the faceted variant above; the two files differ only in the suffix after
        /// basin-. Each test gets freshly cleared centers and its own log.
        /// </summary>
        [TestMethod]
        public void Import_Official_IFC4_basin_tessellation()
        {
            ImportIfcExample_Official_IFC4("basin-tessellation");
        }

        /// <summary>
        /// Hyphens in the base name stay hyphens in the path. Only the method name replaces them
        /// with underscores.
        /// </summary>
        [TestMethod]
        public void Import_Official_IFC4_beam_extruded_solid()
        {
            ImportIfcExample_Official_IFC4("beam-extruded-solid");
        }
        
        [TestMethod]
        public void Import_Official_IFC4_beam_revolved_solid()
        {
            ImportIfcExample_Official_IFC4("beam-revolved-solid");
        }

        [TestMethod]
        public void Import_Official_IFC4_beam_standard_case()
        {
            ImportIfcExample_Official_IFC4("beam-standard-case");
        }

        /// <summary>
        /// The method name maps to the file name by turning each underscore after the group prefix
        /// into a hyphen: beam_straight_i_shape_tessellated becomes
        /// beam-straight-i-shape-tessellated.
        /// </summary>
        [TestMethod]
        public void Import_Official_IFC4_beam_straight_i_shape_tessellated()
        {
            ImportIfcExample_Official_IFC4("beam-straight-i-shape-tessellated");
        }

        [TestMethod]
        public void Import_Official_IFC4_beam_varying_cardinal_points()
        {
            ImportIfcExample_Official_IFC4("beam-varying-cardinal-points");
        }

        [TestMethod]
        public void Import_Official_IFC4_beam_varying_extrusion_paths()
        {
            ImportIfcExample_Official_IFC4("beam-varying-extrusion-paths");
        }

        [TestMethod]
        public void Import_Official_IFC4_beam_varying_profiles()
        {
            ImportIfcExample_Official_IFC4("beam-varying-profiles");
        }

        /// <summary>
        /// If this file were absent, the failure message would show the fallback path ending in
        /// IFC4_ADD2_TC1\brep-model, without the .ifc extension.
        /// </summary>
        [TestMethod]
        public void Import_Official_IFC4_brep_model()
        {
            ImportIfcExample_Official_IFC4("brep-model");
        }

        [TestMethod]
        public void Import_Official_IFC4_column_extruded_solid()
        {
            ImportIfcExample_Official_IFC4("column-extruded-solid");
        }
        
        /// <summary>
        /// Like every test here, this one fails only on a missing file, an exception, a logged
        /// error or a failed round-trip. Warnings in the log do not count.
        /// </summary>
        [TestMethod]
        public void Import_Official_IFC4_construction_scheduling_task()
        {
            ImportIfcExample_Official_IFC4("construction-scheduling-task");
        }

        [TestMethod]
        public void Import_Official_IFC4_csg_primitive()
        {
            ImportIfcExample_Official_IFC4("csg-primitive");
        }

        [TestMethod]
        public void Import_Official_IFC4_extruded_solid()
        {
            ImportIfcExample_Official_IFC4("extruded-solid");
        }

        [TestMethod]
        public void Import_Official_IFC4_mapped_shape_with_multiple_items()
        {
            ImportIfcExample_Official_IFC4("mapped-shape-with-multiple-items");
        }

        [TestMethod]
        public void Import_Official_IFC4_mapped_shape_without_transformation()
        {
            ImportIfcExample_Official_IFC4("mapped-shape-without-transformation");
        }

        [TestMethod]
        public void Import_Official_IFC4_mapped_shape_with_transformation()
        {
            ImportIfcExample_Official_IFC4("mapped-shape-with-transformation");
        }

        [TestMethod]
        public void Import_Official_IFC4_polygonal_face_tessellation()
        {
            ImportIfcExample_Official_IFC4("polygonal-face-tessellation");
        }

        [TestMethod]
        public void Import_Official_IFC4_slab_openings()
        {
            ImportIfcExample_Official_IFC4("slab-openings");
        }

        [TestMethod]
        public void Import_Official_IFC4_reinforcing_assembly()
        {
            ImportIfcExample_Official_IFC4("reinforcing-assembly");
        }

        [TestMethod]
        public void Import_Official_IFC4_reinforcing_stirrup()
        {
            ImportIfcExample_Official_IFC4("reinforcing-stirrup");
        }

        [TestMethod]
        public void Import_Official_IFC4_slab_standard_case()
        {
            ImportIfcExample_Official_IFC4("slab-standard-case");
        }

        [TestMethod]
        public void Import_Official_IFC4_slab_tessellated_unique_vertices()
        {
            ImportIfcExample_Official_IFC4("slab-tessellated-unique-vertices");
        }

        [TestMethod]
        public void Import_Official_IFC4_surface_model()
        {
            ImportIfcExample_Official_IFC4("surface-model");
        }

        [TestMethod]
        public void Import_Official_IFC4_tessellated_item()
        {
            ImportIfcExample_Official_IFC4("tessellated-item");
        }

        /// <summary>
        /// Meshing stays off for this and every Official test, because none of them sets the flag
        /// before importing.
        /// </summary>
        [TestMethod]
        public void Import_Official_IFC4_tessellation_with_blob_texture()
        {
            ImportIfcExample_Official_IFC4("tessellation-with-blob-texture");
        }

        [TestMethod]
        public void Import_Official_IFC4_tessellation_with_image_texture()
        {
            ImportIfcExample_Official_IFC4("tessellation-with-image-texture");
        }

        [TestMethod]
        public void Import_Official_IFC4_tessellation_with_individual_colors()
        {
            ImportIfcExample_Official_IFC4("tessellation-with-individual-colors");
        }

        [TestMethod]
        public void Import_Official_IFC4_wall_standard_case()
        {
            ImportIfcExample_Official_IFC4("wall-standard-case");
        }

        [TestMethod]
        public void Import_Official_IFC4_wall_with_opening_and_window()
        {
            ImportIfcExample_Official_IFC4("wall-with-opening-and-window");
        }

        /// <summary>
        /// IFC official IFC4x1 example
        /// </summary>
        /// <param name="fileName"></param>
        private void ImportIfcExample_Official_IFC4x1(string fileName)
        {
            // Files live under Official\IFC4x1_FINAL.
            ImportIfcExample_Official($@"IFC4x1_FINAL\{fileName}");
        }

        /// <summary>
        /// Reuses the IFC4 base names under Official\IFC4x1_FINAL, so this resolves to
        /// ...\Official\IFC4x1_FINAL\basin-faceted-brep.ifc. It is checked independently of the
        /// IFC4 copy.
        /// </summary>
        [TestMethod]
        public void Import_Official_IFC4x1_basin_faceted_brep()
        {
            ImportIfcExample_Official_IFC4x1("basin-faceted-brep");
        }

        [TestMethod]
        public void Import_Official_IFC4x1_basin_tessellation()
        {
            ImportIfcExample_Official_IFC4x1("basin-tessellation");
        }

        [TestMethod]
        public void Import_Official_IFC4x1_beam_extruded_solid()
        {
            ImportIfcExample_Official_IFC4x1("beam-extruded-solid");
        }

        [TestMethod]
        public void Import_Official_IFC4x1_beam_revolved_solid()
        {
            ImportIfcExample_Official_IFC4x1("beam-revolved-solid");
        }

        [TestMethod]
        public void Import_Official_IFC4x1_beam_standard_case()
        {
            ImportIfcExample_Official_IFC4x1("beam-standard-case");
        }

        [TestMethod]
        public void Import_Official_IFC4x1_beam_straight_i_shape_tessellated()
        {
            ImportIfcExample_Official_IFC4x1("beam-straight-i-shape-tessellated");
        }

        [TestMethod]
        public void Import_Official_IFC4x1_beam_varying_cardinal_points()
        {
            ImportIfcExample_Official_IFC4x1("beam-varying-cardinal-points");
        }

        [TestMethod]
        public void Import_Official_IFC4x1_beam_varying_extrusion_paths()
        {
            ImportIfcExample_Official_IFC4x1("beam-varying-extrusion-paths");
        }

        [TestMethod]
        public void Import_Official_IFC4x1_beam_varying_profiles()
        {
            ImportIfcExample_Official_IFC4x1("beam-varying-profiles");
        }

        [TestMethod]
        public void Import_Official_IFC4x1_brep_model()
        {
            ImportIfcExample_Official_IFC4x1("brep-model");
        }

        [TestMethod]
        public void Import_Official_IFC4x1_column_extruded_solid()
        {
            ImportIfcExample_Official_IFC4x1("column-extruded-solid");
        }

        /// <summary>
        /// In this class this base name appears only in the IFC4x1 and IFC4x3 groups; the IFC4
        /// group has no test for it.
        /// </summary>
        [TestMethod]
        public void Import_Official_IFC4x1_column_straight_rectangle_tessellation()
        {
            ImportIfcExample_Official_IFC4x1("column-straight-rectangle-tessellation");
        }

        [TestMethod]
        public void Import_Official_IFC4x1_construction_scheduling_task()
        {
            ImportIfcExample_Official_IFC4x1("construction-scheduling-task");
        }

        [TestMethod]
        public void Import_Official_IFC4x1_csg_primitive()
        {
            ImportIfcExample_Official_IFC4x1("csg-primitive");
        }

        [TestMethod]
        public void Import_Official_IFC4x1_extruded_solid()
        {
            ImportIfcExample_Official_IFC4x1("extruded-solid");
        }

        [TestMethod]
        public void Import_Official_IFC4x1_mapped_shape_with_multiple_items()
        {
            ImportIfcExample_Official_IFC4x1("mapped-shape-with-multiple-items");
        }

        [TestMethod]
        public void Import_Official_IFC4x1_mapped_shape_without_transformation()
        {
            ImportIfcExample_Official_IFC4x1("mapped-shape-without-transformation");
        }

        [TestMethod]
        public void Import_Official_IFC4x1_mapped_shape_with_transformation()
        {
            ImportIfcExample_Official_IFC4x1("mapped-shape-with-transformation");
        }

        [TestMethod]
        public void Import_Official_IFC4x1_polygonal_face_tessellation()
        {
            ImportIfcExample_Official_IFC4x1("polygonal-face-tessellation");
        }

        [TestMethod]
        public void Import_Official_IFC4x1_reinforcing_assembly()
        {
            ImportIfcExample_Official_IFC4x1("reinforcing-assembly");
        }

        [TestMethod]
        public void Import_Official_IFC4x1_reinforcing_stirrup()
        {
            ImportIfcExample_Official_IFC4x1("reinforcing-stirrup");
        }

        [TestMethod]
        public void Import_Official_IFC4x1_slab_openings()
        {
            ImportIfcExample_Official_IFC4x1("slab-openings");
        }

        [TestMethod]
        public void Import_Official_IFC4x1_slab_standard_case()
        {
            ImportIfcExample_Official_IFC4x1("slab-standard-case");
        }

        [TestMethod]
        public void Import_Official_IFC4x1_slab_tessellated_unique_vertices()
        {
            ImportIfcExample_Official_IFC4x1("slab-tessellated-unique-vertices");
        }

        [TestMethod]
        public void Import_Official_IFC4x1_surface_model()
        {
            ImportIfcExample_Official_IFC4x1("surface-model");
        }

        /// <summary>
        /// terrain-surface is imported only from the IFC4x1 folder in this class.
        /// </summary>
        [TestMethod]
        public void Import_Official_IFC4x1_terrain_surface()
        {
            ImportIfcExample_Official_IFC4x1("terrain-surface");
        }

        [TestMethod]
        public void Import_Official_IFC4x1_tessellated_item()
        {
            ImportIfcExample_Official_IFC4x1("tessellated-item");
        }

        [TestMethod]
        public void Import_Official_IFC4x1_tessellation_with_blob_texture()
        {
            ImportIfcExample_Official_IFC4x1("tessellation-with-blob-texture");
        }

        [TestMethod]
        public void Import_Official_IFC4x1_tessellation_with_image_texture()
        {
            ImportIfcExample_Official_IFC4x1("tessellation-with-image-texture");
        }

        /// <summary>
        /// tessellation-with-pixel-texture is tested in the IFC4x1 and IFC4x3 groups but not in the
        /// IFC4 group.
        /// </summary>
        [TestMethod]
        public void Import_Official_IFC4x1_tessellation_with_pixel_texture()
        {
            ImportIfcExample_Official_IFC4x1("tessellation-with-pixel-texture");
        }

        [TestMethod]
        public void Import_Official_IFC4x1_wall_standard_case()
        {
            ImportIfcExample_Official_IFC4x1("wall-standard-case");
        }

        [TestMethod]
        public void Import_Official_IFC4x1_wall_with_opening_and_window()
        {
            ImportIfcExample_Official_IFC4x1("wall-with-opening-and-window");
        }

        /// <summary>
        /// IFC official IFC4x3 example
        /// </summary>
        /// <param name="fileName"></param>
        private void ImportIfcExample_Official_IFC4x3(string fileName)
        {
            // Files live under Official\IFC4x3_ADD2.
            ImportIfcExample_Official($@"IFC4x3_ADD2\{fileName}");
        }

        /// <summary>
        /// Resolves first to ...\Official\IFC4x3_ADD2\basin-faceted-brep.ifc. This folder name
        /// carries its own suffix and differs from the IFC4 and IFC4x1 folder names.
        /// </summary>
        [TestMethod]
        public void Import_Official_IFC4x3_basin_faceted_brep()
        {
            ImportIfcExample_Official_IFC4x3("basin-faceted-brep");
        }

        [TestMethod]
        public void Import_Official_IFC4x3_basin_tessellation()
        {
            ImportIfcExample_Official_IFC4x3("basin-tessellation");
        }

        [TestMethod]
        public void Import_Official_IFC4x3_beam_extruded_solid()
        {
            ImportIfcExample_Official_IFC4x3("beam-extruded-solid");
        }

        /// <summary>
        /// beam-parametric-cross-section appears only in the IFC4x3 group.
        /// </summary>
        [TestMethod]
        public void Import_Official_IFC4x3_beam_parametric_cross_section()
        {
            ImportIfcExample_Official_IFC4x3("beam-parametric-cross-section");
        }

        [TestMethod]
        public void Import_Official_IFC4x3_beam_revolved_solid()
        {
            ImportIfcExample_Official_IFC4x3("beam-revolved-solid");
        }

        [TestMethod]
        public void Import_Official_IFC4x3_beam_straight_i_shape_tessellated()
        {
            ImportIfcExample_Official_IFC4x3("beam-straight-i-shape-tessellated");
        }

        [TestMethod]
        public void Import_Official_IFC4x3_beam_varying_cardinal_points()
        {
            ImportIfcExample_Official_IFC4x3("beam-varying-cardinal-points");
        }

        [TestMethod]
        public void Import_Official_IFC4x3_beam_varying_extrusion_paths()
        {
            ImportIfcExample_Official_IFC4x3("beam-varying-extrusion-paths");
        }

        [TestMethod]
        public void Import_Official_IFC4x3_beam_varying_profiles()
        {
            ImportIfcExample_Official_IFC4x3("beam-varying-profiles");
        }

        [TestMethod]
        public void Import_Official_IFC4x3_brep_model()
        {
            ImportIfcExample_Official_IFC4x3("brep-model");
        }

        [TestMethod]
        public void Import_Official_IFC4x3_column_extruded_solid()
        {
            ImportIfcExample_Official_IFC4x3("column-extruded-solid");
        }

        [TestMethod]
        public void Import_Official_IFC4x3_column_straight_rectangle_tessellation()
        {
            ImportIfcExample_Official_IFC4x3("column-straight-rectangle-tessellation");
        }

        [TestMethod]
        public void Import_Official_IFC4x3_construction_scheduling_task()
        {
            ImportIfcExample_Official_IFC4x3("construction-scheduling-task");
        }

        [TestMethod]
        public void Import_Official_IFC4x3_csg_primitive()
        {
            ImportIfcExample_Official_IFC4x3("csg-primitive");
        }

        [TestMethod]
        public void Import_Official_IFC4x3_extruded_solid()
        {
            ImportIfcExample_Official_IFC4x3("extruded-solid");
        }

        /// <summary>
        /// The three geographic-referencing files are separate tests, so a failure in one does not
        /// stop the other two. They differ only in the suffix after geographic-referencing-.
        /// </summary>
        [TestMethod]
        public void Import_Official_IFC4x3_geographic_referencing_gk()
        {
            ImportIfcExample_Official_IFC4x3("geographic-referencing-gk");
        }

        [TestMethod]
        public void Import_Official_IFC4x3_geographic_referencing_rigid_operation()
        {
            ImportIfcExample_Official_IFC4x3("geographic-referencing-rigid-operation");
        }

        [TestMethod]
        public void Import_Official_IFC4x3_geographic_referencing_utm()
        {
            ImportIfcExample_Official_IFC4x3("geographic-referencing-utm");
        }

        [TestMethod]
        public void Import_Official_IFC4x3_mapped_shape_with_multiple_items()
        {
            ImportIfcExample_Official_IFC4x3("mapped-shape-with-multiple-items");
        }

        [TestMethod]
        public void Import_Official_IFC4x3_mapped_shape_without_transformation()
        {
            ImportIfcExample_Official_IFC4x3("mapped-shape-without-transformation");
        }

        [TestMethod]
        public void Import_Official_IFC4x3_mapped_shape_with_transformation()
        {
            ImportIfcExample_Official_IFC4x3("mapped-shape-with-transformation");
        }

        [TestMethod]
        public void Import_Official_IFC4x3_polygonal_face_tessellation()
        {
            ImportIfcExample_Official_IFC4x3("polygonal-face-tessellation");
        }

        [TestMethod]
        public void Import_Official_IFC4x3_reinforcing_assembly()
        {
            ImportIfcExample_Official_IFC4x3("reinforcing-assembly");
        }

        [TestMethod]
        public void Import_Official_IFC4x3_reinforcing_stirrup()
        {
            ImportIfcExample_Official_IFC4x3("reinforcing-stirrup");
        }

        /// <summary>
        /// slab-extruded-solid, triangulated-item and wall-extruded-solid appear only in this
        /// group.
        /// </summary>
        [TestMethod]
        public void Import_Official_IFC4x3_slab_extruded_solid()
        {
            ImportIfcExample_Official_IFC4x3("slab-extruded-solid");
        }

        [TestMethod]
        public void Import_Official_IFC4x3_slab_openings()
        {
            ImportIfcExample_Official_IFC4x3("slab-openings");
        }

        [TestMethod]
        public void Import_Official_IFC4x3_slab_tessellated_unique_vertices()
        {
            ImportIfcExample_Official_IFC4x3("slab-tessellated-unique-vertices");
        }

        [TestMethod]
        public void Import_Official_IFC4x3_surface_model()
        {
            ImportIfcExample_Official_IFC4x3("surface-model");
        }

        [TestMethod]
        public void Import_Official_IFC4x3_tessellation_with_blob_texture()
        {
            ImportIfcExample_Official_IFC4x3("tessellation-with-blob-texture");
        }

        [TestMethod]
        public void Import_Official_IFC4x3_tessellation_with_image_texture()
        {
            ImportIfcExample_Official_IFC4x3("tessellation-with-image-texture");
        }

        [TestMethod]
        public void Import_Official_IFC4x3_tessellation_with_individual_colors()
        {
            ImportIfcExample_Official_IFC4x3("tessellation-with-individual-colors");
        }

        [TestMethod]
        public void Import_Official_IFC4x3_tessellation_with_pixel_texture()
        {
            ImportIfcExample_Official_IFC4x3("tessellation-with-pixel-texture");
        }

        [TestMethod]
        public void Import_Official_IFC4x3_triangulated_item()
        {
            ImportIfcExample_Official_IFC4x3("triangulated-item");
        }

        [TestMethod]
        public void Import_Official_IFC4x3_wall_extruded_solid()
        {
            ImportIfcExample_Official_IFC4x3("wall-extruded-solid");
        }

        /// <summary>
        /// IFC PP example
        /// </summary>
        /// <param name="fileName"></param>
        private void ImportIfcExample_PP(string fileName)
        {
            // Adds PP as the top folder under Atena-Ifc. For example, Profiles\Circle becomes
            // ..\..\..\..\AtenaExamples_Lnk\Atena-Ifc\PP\Profiles\Circle.ifc on the first lookup.
            ImportIfcExample($@"PP\{fileName}");
        }

        /// <summary>
        /// IFC PP CsgPrimitives example
        /// </summary>
        /// <param name="fileName"></param>
        private void ImportIfcExample_PP_CsgPrimitives(string fileName)
        {
            // Files sit under PP\CsgPrimitives. Each test passes a hyphenated base name such as
            // csg-block, and ImportIfcExample appends .ifc later.
            ImportIfcExample_PP($@"CsgPrimitives\{fileName}");
        }

        [TestMethod]
        public void Import_PP_CsgPrimitives_csg_block()
        {
            // Resolves to ...\Atena-Ifc\PP\CsgPrimitives\csg-block.ifc after passing through three
            // helpers.
            ImportIfcExample_PP_CsgPrimitives("csg-block");
        }

        [TestMethod]
        public void Import_PP_CsgPrimitives_csg_cone()
        {
            ImportIfcExample_PP_CsgPrimitives("csg-cone");
        }

        [TestMethod]
        public void Import_PP_CsgPrimitives_csg_cylinder()
        {
            ImportIfcExample_PP_CsgPrimitives("csg-cylinder");
        }

        [TestMethod]
        public void Import_PP_CsgPrimitives_csg_pyramid()
        {
            ImportIfcExample_PP_CsgPrimitives("csg-pyramid");
        }

        [TestMethod]
        public void Import_PP_CsgPrimitives_csg_sphere()
        {
            ImportIfcExample_PP_CsgPrimitives("csg-sphere");
        }

        /// <summary>
        /// IFC PP FixedIFC example
        /// </summary>
        /// <param name="fileName"></param>
        private void ImportIfcExample_PP_FixedIFC(string fileName)
        {
            // The folder name contains a space and is kept exactly as it appears on disk.
            ImportIfcExample_PP($@"Fixed IFC\{fileName}");
        }

        [TestMethod]
        public void Import_PP_FixedIFC_101229_revolved_area()
        {
            // The same file name is also imported from a subfolder under Other by a separate test.
            // Only the folder prefix keeps the two paths apart.
            ImportIfcExample_PP_FixedIFC("101229 revolved area");
        }

        [TestMethod]
        public void Import_PP_FixedIFC_131008_pipe_parametric()
        {
            ImportIfcExample_PP_FixedIFC("131008 pipe parametric");
        }

        [TestMethod]
        public void Import_PP_FixedIFC_export_waffle_ifc2x3()
        {
            // Ends in ...\PP\Fixed IFC\export waffle ifc2x3.ifc. The spaces in the folder and file
            // names reach File.Exists unchanged.
            ImportIfcExample_PP_FixedIFC("export waffle ifc2x3");
        }

        /// <summary>
        /// IFC PP Profiles example
        /// </summary>
        /// <param name="fileName"></param>
        private void ImportIfcExample_PP_Profiles(string fileName)
        {
            // Suffix variants of one shape, such as IShape-R and IShape-S, are separate files and
            // separate tests. The suffix is passed through unchanged.
            ImportIfcExample_PP($@"Profiles\{fileName}");
        }

        [TestMethod]
        public void Import_PP_Profiles_ArbitraryClosed()
        {
            // Resolves to ...\PP\Profiles\ArbitraryClosed.ifc.
            ImportIfcExample_PP_Profiles("ArbitraryClosed");
        }

        [TestMethod]
        public void Import_PP_Profiles_ArbitraryProfileWithVoids()
        {
            ImportIfcExample_PP_Profiles("ArbitraryProfileWithVoids");
        }

        /// <summary>
        /// The four AsymmetricIShape files differ only in a two-letter suffix, which has a hyphen
        /// in the file name and an underscore in the method name.
        /// </summary>
        [TestMethod]
        public void Import_PP_Profiles_AsymmetricIShape_RR()
        {
            ImportIfcExample_PP_Profiles("AsymmetricIShape-RR");
        }

        [TestMethod]
        public void Import_PP_Profiles_AsymmetricIShape_RS()
        {
            ImportIfcExample_PP_Profiles("AsymmetricIShape-RS");
        }

        [TestMethod]
        public void Import_PP_Profiles_AsymmetricIShape_SR()
        {
            ImportIfcExample_PP_Profiles("AsymmetricIShape-SR");
        }

        [TestMethod]
        public void Import_PP_Profiles_AsymmetricIShape_SS()
        {
            ImportIfcExample_PP_Profiles("AsymmetricIShape-SS");
        }

        [TestMethod]
        public void Import_PP_Profiles_Circle()
        {
            ImportIfcExample_PP_Profiles("Circle");
        }

        [TestMethod]
        public void Import_PP_Profiles_CircleHollow()
        {
            ImportIfcExample_PP_Profiles("CircleHollow");
        }

        [TestMethod]
        public void Import_PP_Profiles_CShape_R()
        {
            ImportIfcExample_PP_Profiles("CShape-R");
        }

        [TestMethod]
        public void Import_PP_Profiles_CShape_S()
        {
            ImportIfcExample_PP_Profiles("CShape-S");
        }

        [TestMethod]
        public void Import_PP_Profiles_IShape_R()
        {
            ImportIfcExample_PP_Profiles("IShape-R");
        }

        [TestMethod]
        public void Import_PP_Profiles_IShape_S()
        {
            ImportIfcExample_PP_Profiles("IShape-S");
        }

        [TestMethod]
        public void Import_PP_Profiles_LShape_R()
        {
            ImportIfcExample_PP_Profiles("LShape-R");
        }

        [TestMethod]
        public void Import_PP_Profiles_LShape_S()
        {
            ImportIfcExample_PP_Profiles("LShape-S");
        }

        [TestMethod]
        public void Import_PP_Profiles_Rectangle()
        {
            ImportIfcExample_PP_Profiles("Rectangle");
        }

        /// <summary>
        /// The four RectangleHollow files follow the same two-letter suffix pattern as
        /// AsymmetricIShape and are imported one per test.
        /// </summary>
        [TestMethod]
        public void Import_PP_Profiles_RectangleHollow_RR()
        {
            ImportIfcExample_PP_Profiles("RectangleHollow-RR");
        }

        [TestMethod]
        public void Import_PP_Profiles_RectangleHollow_RS()
        {
            ImportIfcExample_PP_Profiles("RectangleHollow-RS");
        }

        [TestMethod]
        public void Import_PP_Profiles_RectangleHollow_SR()
        {
            ImportIfcExample_PP_Profiles("RectangleHollow-SR");
        }

        [TestMethod]
        public void Import_PP_Profiles_RectangleHollow_SS()
        {
            ImportIfcExample_PP_Profiles("RectangleHollow-SS");
        }

        [TestMethod]
        public void Import_PP_Profiles_RoundedRectangle()
        {
            ImportIfcExample_PP_Profiles("RoundedRectangle");
        }

        [TestMethod]
        public void Import_PP_Profiles_TShape_R()
        {
            ImportIfcExample_PP_Profiles("TShape-R");
        }

        [TestMethod]
        public void Import_PP_Profiles_TShape_S()
        {
            ImportIfcExample_PP_Profiles("TShape-S");
        }

        [TestMethod]
        public void Import_PP_Profiles_UShape_R()
        {
            ImportIfcExample_PP_Profiles("UShape-R");
        }

        [TestMethod]
        public void Import_PP_Profiles_UShape_S()
        {
            ImportIfcExample_PP_Profiles("UShape-S");
        }

        [TestMethod]
        public void Import_PP_Profiles_ZShape_R()
        {
            ImportIfcExample_PP_Profiles("ZShape-R");
        }

        [TestMethod]
        public void Import_PP_Profiles_ZShape_S()
        {
            ImportIfcExample_PP_Profiles("ZShape-S");
        }

        /// <summary>
        /// IFC PP ShearBeam example
        /// </summary>
        /// <param name="fileName"></param>
        private void ImportIfcExample_PP_ShearBeam(string fileName)
        {
            // Only one file is imported through this folder; its path becomes
            // PP\ShearBeam\ShearBeam01.ifc under the examples root.
            ImportIfcExample_PP($@"ShearBeam\{fileName}");
        }

        [TestMethod]
        public void Import_PP_ShearBeam_ShearBeam01()
        {
            ImportIfcExample_PP_ShearBeam("ShearBeam01");
        }

        /// <summary>
        /// IFC Other example
        /// </summary>
        /// <param name="fileName"></param>
        private void ImportIfcExample_Other(string fileName)
        {
            // Second top-level folder beside Official and PP. Each helper for the Other tree adds
            // its subfolder and reaches this method, either directly or through one more helper.
            ImportIfcExample($@"Other\{fileName}");
        }

        /// <summary>
        /// IFC Other BIMcollab example
        /// </summary>
        /// <param name="fileName"></param>
        private void ImportIfcExample_Other_BIMcollab(string fileName)
        {
            // Adds one subfolder under Other. The single test that uses it passes a name
            // containing a space, which Path.Combine keeps unchanged.
            ImportIfcExample_Other($@"BIMcollab\{fileName}");
        }

        [TestMethod]
        public void Import_Other_BIMcollab_06_BIMcollab_Example_Limestone_walls()
        {
            // The file name keeps a space before its last word, while the method name uses an
            // underscore in that place.
            ImportIfcExample_Other_BIMcollab("06_BIMcollab_Example_Limestone walls");
        }

        /// <summary>
        /// IFC Other BimServer example
        /// </summary>
        /// <param name="fileName"></param>
        private void ImportIfcExample_Other_BimServer(string fileName)
        {
            // Adds one subfolder under Other. The base names here mix upper and lower case and are
            // passed through without any change of case.
            ImportIfcExample_Other($@"BimServer\{fileName}");
        }

        [TestMethod]
        public void Import_Other_BimServer_Allplan_Smiley_West()
        {
            ImportIfcExample_Other_BimServer("Allplan-Smiley-West");
        }

        [TestMethod]
        public void Import_Other_BimServer_BathroomWindow()
        {
            ImportIfcExample_Other_BimServer("BathroomWindow");
        }

        [TestMethod]
        public void Import_Other_BimServer_Copy_of_WallOnly()
        {
            // Copy of WallOnly and WallOnly are separate files in the same folder. The name with
            // spaces is passed as it stands.
            ImportIfcExample_Other_BimServer("Copy of WallOnly");
        }

        [TestMethod]
        public void Import_Other_BimServer_Example()
        {
            // The file name is lower case while the method name is capitalised. File.Exists on
            // Windows ignores case, so this lookup does not depend on how the name is capitalised.
            ImportIfcExample_Other_BimServer("example");
        }

        [TestMethod]
        public void Import_Other_BimServer_Ifc4()
        {
            // ifc4 here is a file base name inside this subfolder, not a folder; it resolves to
            // ifc4.ifc.
            ImportIfcExample_Other_BimServer("ifc4");
        }

        [TestMethod]
        public void Import_Other_BimServer_MergeTest()
        {
            ImportIfcExample_Other_BimServer("MergeTest");
        }

        [TestMethod]
        public void Import_Other_BimServer_Revit_Quantities()
        {
            // The string passed here, revit_quantities, is what forms the path; the capitalised
            // method name plays no part in finding the file.
            ImportIfcExample_Other_BimServer("revit_quantities");
        }

        [TestMethod]
        public void Import_Other_BimServer_TST()
        {
            ImportIfcExample_Other_BimServer("TST");
        }

        [TestMethod]
        public void Import_Other_BimServer_WallOnly()
        {
            ImportIfcExample_Other_BimServer("WallOnly");
        }

        [TestMethod]
        public void Import_Other_BimServer_WallOnlyAddedSpace()
        {
            ImportIfcExample_Other_BimServer("WallOnlyAddedSpace");
        }

        [TestMethod]
        public void Import_Other_BimServer_WallStandardCase_01A()
        {
            ImportIfcExample_Other_BimServer("WallStandardCase-01A");
        }

        [TestMethod]
        public void Import_Other_BimServer_x()
        {
            // The one-letter base name is passed as it stands and resolves to x.ifc in this
            // subfolder.
            ImportIfcExample_Other_BimServer("x");
        }

        /// <summary>
        /// IFC Other Obvatro example
        /// </summary>
        /// <param name="fileName"></param>
        private void ImportIfcExample_Other_Obvatro(string fileName)
        {
            // Adds one subfolder under Other. Some base names here also occur in other subfolders,
            // and each copy is a separate test with its own path.
            ImportIfcExample_Other($@"Obvatro\{fileName}");
        }

        [TestMethod]
        public void Import_Other_Obvatro_2018_04_13_digiCON_Versuchsobjekt()
        {
            ImportIfcExample_Other_Obvatro("2018_04_13_digiCON_Versuchsobjekt");
        }

        [TestMethod]
        public void Import_Other_Obvatro_ExtrudedRectangleHollowProfile()
        {
            ImportIfcExample_Other_Obvatro("ExtrudedRectangleHollowProfile");
        }

        [TestMethod]
        public void Import_Other_Obvatro_ExtrudedRectangleProfile()
        {
            ImportIfcExample_Other_Obvatro("ExtrudedRectangleProfile");
        }

        [TestMethod]
        public void Import_Other_Obvatro_GeoTechExample()
        {
            ImportIfcExample_Other_Obvatro("GeoTechExample");
        }

        [TestMethod]
        public void Import_Other_Obvatro_IfcReinforcingBar()
        {
            // IfcReinforcingBar is also imported from two other subfolders under Other. Each copy
            // gets its own cleared centers and log.
            ImportIfcExample_Other_Obvatro("IfcReinforcingBar");
        }

        [TestMethod]
        public void Import_Other_Obvatro_Se_Lab_ParametricModel_Without_Bolts_ArchiCAD()
        {
            // Differs from the TestFiles copy, whose file name carries a leading underscore, so
            // the two tests open different files.
            ImportIfcExample_Other_Obvatro("Se-Lab_ParametricModel_Without_Bolts_ArchiCAD");
        }

        [TestMethod]
        public void Import_Other_Obvatro_ShearBeamES()
        {
            ImportIfcExample_Other_Obvatro("ShearBeamES");
        }

        [TestMethod]
        public void Import_Other_Obvatro_ShearBeamFB()
        {
            ImportIfcExample_Other_Obvatro("ShearBeamFB");
        }

        /// <summary>
        /// IFC Other IFC2X3 example
        /// </summary>
        /// <param name="fileName"></param>
        private void ImportIfcExample_Other_IFC2X3(string fileName)
        {
            // Adds IFC2X3 directly under Other. This folder is different from the IFC2X3 folder
            // nested one level deeper further down, even where the base names, such as Simple, are
            // the same.
            ImportIfcExample_Other($@"IFC2X3\{fileName}");
        }

        [TestMethod]
        public void Import_Other_IFC2X3_2018_04_13_digiCON_Versuchsobjekt()
        {
            ImportIfcExample_Other_IFC2X3("2018_04_13_digiCON_Versuchsobjekt");
        }

        [TestMethod]
        public void Import_Other_IFC2X3_chirajara()
        {
            ImportIfcExample_Other_IFC2X3("chirajara");
        }

        [TestMethod]
        public void Import_Other_IFC2X3_Simple()
        {
            ImportIfcExample_Other_IFC2X3("Simple");
        }

        /// <summary>
        /// Simple and Simple-Rewritten are also imported from the nested IFC2X3 folder further
        /// down; these two tests open the copies directly under Other\IFC2X3.
        /// </summary>
        [TestMethod]
        public void Import_Other_IFC2X3_Simple_Rewritten()
        {
            ImportIfcExample_Other_IFC2X3("Simple-Rewritten");
        }

        /// <summary>
        /// IFC Other IfcOpenShell example
        /// </summary>
        /// <param name="fileName"></param>
        private void ImportIfcExample_Other_IfcOpenShell(string fileName)
        {
            // Adds one subfolder under Other. Its base names use underscores, and several of them,
            // such as faceted_brep and acad2010_walls, also appear in TestFiles and are imported
            // there separately.
            ImportIfcExample_Other($@"IfcOpenShell\{fileName}");
        }

        [TestMethod]
        public void Import_Other_IfcOpenShell_acad2010_walls()
        {
            ImportIfcExample_Other_IfcOpenShell("acad2010_walls");
        }

        [TestMethod]
        public void Import_Other_IfcOpenShell_basic_shape_Brep()
        {
            // The five basic_shape_ files share a prefix, differ only in the final word, and are
            // each checked as their own test.
            ImportIfcExample_Other_IfcOpenShell("basic_shape_Brep");
        }

        [TestMethod]
        public void Import_Other_IfcOpenShell_basic_shape_CSG()
        {
            ImportIfcExample_Other_IfcOpenShell("basic_shape_CSG");
        }

        [TestMethod]
        public void Import_Other_IfcOpenShell_basic_shape_SurfaceModel()
        {
            ImportIfcExample_Other_IfcOpenShell("basic_shape_SurfaceModel");
        }

        [TestMethod]
        public void Import_Other_IfcOpenShell_basic_shape_SweptSolid()
        {
            ImportIfcExample_Other_IfcOpenShell("basic_shape_SweptSolid");
        }

        [TestMethod]
        public void Import_Other_IfcOpenShell_basic_shape_Tessellation()
        {
            ImportIfcExample_Other_IfcOpenShell("basic_shape_Tessellation");
        }

        [TestMethod]
        public void Import_Other_IfcOpenShell_building_element_configuration_wall()
        {
            ImportIfcExample_Other_IfcOpenShell("building_element_configuration_wall");
        }

        [TestMethod]
        public void Import_Other_IfcOpenShell_construction_scheduling_task()
        {
            ImportIfcExample_Other_IfcOpenShell("construction_scheduling_task");
        }

        [TestMethod]
        public void Import_Other_IfcOpenShell_faceted_brep()
        {
            ImportIfcExample_Other_IfcOpenShell("faceted_brep");
        }

        [TestMethod]
        public void Import_Other_IfcOpenShell_IfcArbitraryOpenProfileDef()
        {
            ImportIfcExample_Other_IfcOpenShell("IfcArbitraryOpenProfileDef");
        }

        [TestMethod]
        public void Import_Other_IfcOpenShell_IfcCircleProfileDef()
        {
            ImportIfcExample_Other_IfcOpenShell("IfcCircleProfileDef");
        }

        [TestMethod]
        public void Import_Other_IfcOpenShell_IfcCShapeProfileDef()
        {
            // Unlike the TestFiles copy of this name, this import leaves meshing off, because the
            // flag is not set in this test.
            ImportIfcExample_Other_IfcOpenShell("IfcCShapeProfileDef");
        }

        [TestMethod]
        public void Import_Other_IfcOpenShell_IfcIShapeProfileDef()
        {
            ImportIfcExample_Other_IfcOpenShell("IfcIShapeProfileDef");
        }

        [TestMethod]
        public void Import_Other_IfcOpenShell_IfcLShapeProfileDef()
        {
            ImportIfcExample_Other_IfcOpenShell("IfcLShapeProfileDef");
        }

        [TestMethod]
        public void Import_Other_IfcOpenShell_IfcRectangleProfileDef()
        {
            ImportIfcExample_Other_IfcOpenShell("IfcRectangleProfileDef");
        }

        [TestMethod]
        public void Import_Other_IfcOpenShell_IfcReinforcingBar()
        {
            ImportIfcExample_Other_IfcOpenShell("IfcReinforcingBar");
        }

        [TestMethod]
        public void Import_Other_IfcOpenShell_IfcTShapeProfileDef()
        {
            ImportIfcExample_Other_IfcOpenShell("IfcTShapeProfileDef");
        }

        [TestMethod]
        public void Import_Other_IfcOpenShell_IfcUShapeProfileDef()
        {
            ImportIfcExample_Other_IfcOpenShell("IfcUShapeProfileDef");
        }

        [TestMethod]
        public void Import_Other_IfcOpenShell_IfcZShapeProfileDef()
        {
            ImportIfcExample_Other_IfcOpenShell("IfcZShapeProfileDef");
        }

        [TestMethod]
        public void Import_Other_IfcOpenShell_mapped_shape_multiple()
        {
            ImportIfcExample_Other_IfcOpenShell("mapped_shape_multiple");
        }

        [TestMethod]
        public void Import_Other_IfcOpenShell_mapped_shape_representation()
        {
            ImportIfcExample_Other_IfcOpenShell("mapped_shape_representation");
        }

        [TestMethod]
        public void Import_Other_IfcOpenShell_mapped_shape_transformation()
        {
            ImportIfcExample_Other_IfcOpenShell("mapped_shape_transformation");
        }

        [TestMethod]
        public void Import_Other_IfcOpenShell_standard_case_element_beam()
        {
            ImportIfcExample_Other_IfcOpenShell("standard_case_element_beam");
        }

        /// <summary>
        /// IFC Other IFC-SDK example
        /// </summary>
        /// <param name="fileName"></param>
        private void ImportIfcExample_Other_IFC_SDK(string fileName)
        {
            // Adds the IFC-SDK subfolder under Other. The hyphen is part of the folder name, while
            // the helper name uses an underscore.
            ImportIfcExample_Other($@"IFC-SDK\{fileName}");
        }

        [TestMethod]
        public void Import_Other_IFC_SDK_2Sallesbrep()
        {
            // Resolves first to ...\Atena-Ifc\Other\IFC-SDK\2Sallesbrep.ifc.
            ImportIfcExample_Other_IFC_SDK("2Sallesbrep");
        }

        [TestMethod]
        public void Import_Other_IFC_SDK_builtModel()
        {
            ImportIfcExample_Other_IFC_SDK("builtModel");
        }

        [TestMethod]
        public void Import_Other_IFC_SDK_test_1()
        {
            ImportIfcExample_Other_IFC_SDK("test_1");
        }

        /// <summary>
        /// IFC Other RhinoxIFC example
        /// </summary>
        /// <param name="fileName"></param>
        private void ImportIfcExample_Other_RhinoxIFC(string fileName)
        {
            // Adds one subfolder under Other whose base names contain spaces; those spaces become
            // part of the final path unchanged.
            ImportIfcExample_Other($@"RhinoxIFC\{fileName}");
        }

        [TestMethod]
        public void Import_Other_RhinoxIFC_101115_gothic_facet_brep()
        {
            ImportIfcExample_Other_RhinoxIFC("101115 gothic facet brep");
        }

        [TestMethod]
        public void Import_Other_RhinoxIFC_101229_revolved_area()
        {
            ImportIfcExample_Other_RhinoxIFC("101229 revolved area");
        }

        [TestMethod]
        public void Import_Other_RhinoxIFC_120510_wall_standard_case()
        {
            ImportIfcExample_Other_RhinoxIFC("120510 wall standard case");
        }

        [TestMethod]
        public void Import_Other_RhinoxIFC_120518_ifc_city()
        {
            ImportIfcExample_Other_RhinoxIFC("120518 ifc city");
        }

        [TestMethod]
        public void Import_Other_RhinoxIFC_120920_ifc_city_site()
        {
            ImportIfcExample_Other_RhinoxIFC("120920 ifc city site");
        }

        [TestMethod]
        public void Import_Other_RhinoxIFC_131116_planar_panels()
        {
            ImportIfcExample_Other_RhinoxIFC("131116 planar panels");
        }

        [TestMethod]
        public void Import_Other_RhinoxIFC_example_2()
        {
            ImportIfcExample_Other_RhinoxIFC("example 2");
        }

        [TestMethod]
        public void Import_Other_RhinoxIFC_export_waffle_ifc2x3()
        {
            ImportIfcExample_Other_RhinoxIFC("export waffle ifc2x3");
        }

        [TestMethod]
        public void Import_Other_RhinoxIFC_test_tower()
        {
            // Resolves to test tower.ifc inside this subfolder, with the space kept in the path.
            ImportIfcExample_Other_RhinoxIFC("test tower");
        }

        /// <summary>
        /// IFC Other RhinoxIFC/110519_Great_Court_Roof_ifc_models_and_grasshopper example
        /// </summary>
        /// <param name="fileName"></param>
        private void ImportIfcExample_Other_RhinoxIFC_110519(string fileName)
        {
            // The subfolder name contains spaces that must match the disk exactly.
            ImportIfcExample_Other($@"RhinoxIFC\110519 Great Court Roof ifc models and grasshopper\{fileName}");
        }

        /// <summary>
        /// IFC Other TestFiles example
        /// </summary>
        /// <param name="fileName"></param>
        private void ImportIfcExample_Other_TestFiles(string fileName)
        {
            // Adds the TestFiles subfolder under Other. One of its files is also meshed after
            // import.
            ImportIfcExample_Other($@"TestFiles\{fileName}");
        }

        [TestMethod]
        public void Import_Other_TestFiles__Se_Lab_ParametricModel_Without_Bolts_ArchiCAD()
        {
            // The leading underscore is part of the file name.
            ImportIfcExample_Other_TestFiles("_Se-Lab_ParametricModel_Without_Bolts_ArchiCAD");
        }

        [TestMethod]
        public void Import_Other_TestFiles_acad2010_walls()
        {
            ImportIfcExample_Other_TestFiles("acad2010_walls");
        }

        [TestMethod]
        public void Import_Other_TestFiles_faceted_brep()
        {
            ImportIfcExample_Other_TestFiles("faceted_brep");
        }

        [TestMethod]
        public void Import_Other_TestFiles_IfcArbitraryOpenProfileDef()
        {
            ImportIfcExample_Other_TestFiles("IfcArbitraryOpenProfileDef");
        }

        [TestMethod]
        public void Import_Other_TestFiles_IfcCircleProfileDef()
        {
            ImportIfcExample_Other_TestFiles("IfcCircleProfileDef");
        }

        [TestMethod]
        public void Import_Other_TestFiles_IfcCompositeProfileDef()
        {
            // Among the profile tests, this name appears only in this folder. The nested IFC2X3
            // folder has a differently named IfcCompositeProfileDefTest.
            ImportIfcExample_Other_TestFiles("IfcCompositeProfileDef");
        }

        [TestMethod]
        public void Import_Other_TestFiles_IfcCShapeProfileDef()
        {
            // The only test here that runs the full meshing check. Both settings must be in place
            // before the import call, because the flag is read at the end of ImportIfcExample.
            _runComplexTest = true;
            // The mesh size is set before import so that meshing uses 0.3 and not the default.
            T3dGlobalOptions.Instance.DefaultMeshSize.Value = 0.3;
            // Runs the full chain in order: import, finalize, error check, save-and-reload, and
            // then meshing with a mesh size of 0.3.
            ImportIfcExample_Other_TestFiles("IfcCShapeProfileDef");
        }

        [TestMethod]
        public void Import_Other_TestFiles_IfcIShapeProfileDef()
        {
            ImportIfcExample_Other_TestFiles("IfcIShapeProfileDef");
        }

        [TestMethod]
        public void Import_Other_TestFiles_IfcLShapeProfileDef()
        {
            ImportIfcExample_Other_TestFiles("IfcLShapeProfileDef");
        }

        [TestMethod]
        public void Import_Other_TestFiles_IfcRectangleProfileDef()
        {
            ImportIfcExample_Other_TestFiles("IfcRectangleProfileDef");
        }

        [TestMethod]
        public void Import_Other_TestFiles_IfcReinforcingBar()
        {
            ImportIfcExample_Other_TestFiles("IfcReinforcingBar");
        }

        [TestMethod]
        public void Import_Other_TestFiles_IfcTShapeProfileDef()
        {
            ImportIfcExample_Other_TestFiles("IfcTShapeProfileDef");
        }

        [TestMethod]
        public void Import_Other_TestFiles_IfcUShapeProfileDef()
        {
            ImportIfcExample_Other_TestFiles("IfcUShapeProfileDef");
        }

        [TestMethod]
        public void Import_Other_TestFiles_IfcZShapeProfileDef()
        {
            ImportIfcExample_Other_TestFiles("IfcZShapeProfileDef");
        }

        [TestMethod]
        public void Import_Other_TestFiles_Ref()
        {
            // Ref is also imported from the nested IFC2X3 folder; each test resolves to its own
            // Ref.ifc.
            ImportIfcExample_Other_TestFiles("Ref");
        }

        /// <summary>
        /// IFC Other xBIMExamples example
        /// </summary>
        /// <param name="fileName"></param>
        private void ImportIfcExample_Other_xBIMExamples(string fileName)
        {
            // Adds one subfolder under Other and is reached only through the IFC2X3 helper below.
            ImportIfcExample_Other($@"xBIMExamples\{fileName}");
        }

        /// <summary>
        /// IFC Other xBIMExamples/IFC2X3 example
        /// </summary>
        /// <param name="fileName"></param>
        private void ImportIfcExample_Other_xBIMExamples_IFC2X3(string fileName)
        {
            // Nests IFC2X3 one level below the previous subfolder, giving
            // Other\<subfolder>\IFC2X3\name. For HelloWall, the first lookup ends in
            // IFC2X3\HelloWall.ifc.
            ImportIfcExample_Other_xBIMExamples($@"IFC2X3\{fileName}");
        }

        [TestMethod]
        public void Import_Other_xBIMExamples_IFC2X3_19_TwoProxy()
        {
            // Spaces and hyphens in these example names are part of the file names on disk; the
            // test method names swap them for underscores.
            ImportIfcExample_Other_xBIMExamples_IFC2X3("19 - TwoProxy");
        }

        [TestMethod]
        public void Import_Other_xBIMExamples_IFC2X3_2_IfcExtrudedAreaSolid_IfcArbitraryClosedProfileDef_IfcCompositeCurve()
        {
            // The file name mixes a leading number, a hyphen followed by a space, and further
            // hyphens. All of it goes into the path unchanged; only the method name flattens it to
            // underscores.
            ImportIfcExample_Other_xBIMExamples_IFC2X3("2- IfcExtrudedAreaSolid-IfcArbitraryClosedProfileDef-IfcCompositeCurve");
        }

        [TestMethod]
        public void Import_Other_xBIMExamples_IFC2X3_3_IfcExtrudedAreaSolid_IfcCircularProfileDef()
        {
            ImportIfcExample_Other_xBIMExamples_IFC2X3("3- IfcExtrudedAreaSolid-IfcCircularProfileDef");
        }

        [TestMethod]
        public void Import_Other_xBIMExamples_IFC2X3_4walls1floorSite()
        {
            ImportIfcExample_Other_xBIMExamples_IFC2X3("4walls1floorSite");
        }

        [TestMethod]
        public void Import_Other_xBIMExamples_IFC2X3_5_IfcRevolvedAreaSolid_IfcCircularHollowProfileDef()
        {
            ImportIfcExample_Other_xBIMExamples_IFC2X3("5- IfcRevolvedAreaSolid-IfcCircularHollowProfileDef");
        }

        [TestMethod]
        public void Import_Other_xBIMExamples_IFC2X3_DoubleBackSlashName()
        {
            // Passed as a plain name, it resolves to ...\IFC2X3\DoubleBackSlashName.ifc like any
            // other base name.
            ImportIfcExample_Other_xBIMExamples_IFC2X3("DoubleBackSlashName");
        }

        [TestMethod]
        public void Import_Other_xBIMExamples_IFC2X3_FourWalls()
        {
            ImportIfcExample_Other_xBIMExamples_IFC2X3("FourWalls");
        }

        [TestMethod]
        public void Import_Other_xBIMExamples_IFC2X3_FourWallsDoorWindows()
        {
            ImportIfcExample_Other_xBIMExamples_IFC2X3("FourWallsDoorWindows");
        }

        [TestMethod]
        public void Import_Other_xBIMExamples_IFC2X3_HelloWall()
        {
            ImportIfcExample_Other_xBIMExamples_IFC2X3("HelloWall");
        }

        [TestMethod]
        public void Import_Other_xBIMExamples_IFC2X3_IfcCompositeProfileDefTest()
        {
            ImportIfcExample_Other_xBIMExamples_IFC2X3("IfcCompositeProfileDefTest");
        }

        [TestMethod]
        public void Import_Other_xBIMExamples_IFC2X3_IfcFacetedBRepWithIncorrectlyOrientedFaces()
        {
            ImportIfcExample_Other_xBIMExamples_IFC2X3("IfcFacetedBRepWithIncorrectlyOrientedFaces");
        }

        [TestMethod]
        public void Import_Other_xBIMExamples_IFC2X3_long_running_boolean()
        {
            // This class sets no timeout on any test, so this import runs until the worker
            // returns.
            ImportIfcExample_Other_xBIMExamples_IFC2X3("long-running-boolean");
        }

        [TestMethod]
        public void Import_Other_xBIMExamples_IFC2X3_OneWall()
        {
            ImportIfcExample_Other_xBIMExamples_IFC2X3("OneWall");
        }

        [TestMethod]
        public void Import_Other_xBIMExamples_IFC2X3_OneWallTwoWindows()
        {
            ImportIfcExample_Other_xBIMExamples_IFC2X3("OneWallTwoWindows");
        }

        [TestMethod]
        public void Import_Other_xBIMExamples_IFC2X3_Ref()
        {
            ImportIfcExample_Other_xBIMExamples_IFC2X3("Ref");
        }

        [TestMethod]
        public void Import_Other_xBIMExamples_IFC2X3_Simple()
        {
            ImportIfcExample_Other_xBIMExamples_IFC2X3("Simple");
        }

        [TestMethod]
        public void Import_Other_xBIMExamples_IFC2X3_Simple_Rewritten()
        {
            ImportIfcExample_Other_xBIMExamples_IFC2X3("Simple-Rewritten");
        }

        [TestMethod]
        public void Import_Other_xBIMExamples_IFC2X3_SimpleWall()
        {
            ImportIfcExample_Other_xBIMExamples_IFC2X3("SimpleWall");
        }

        [TestMethod]
        public void Import_Other_xBIMExamples_IFC2X3_SweptExtrusion()
        {
            ImportIfcExample_Other_xBIMExamples_IFC2X3("SweptExtrusion");
        }

        [TestMethod]
        public void Import_Other_xBIMExamples_IFC2X3_TwoProxy()
        {
            // TwoProxy and 19 - TwoProxy are different files in this folder, each imported by its
            // own test.
            ImportIfcExample_Other_xBIMExamples_IFC2X3("TwoProxy");
        }

        [TestMethod]
        public void Import_Other_xBIMExamples_IFC2X3_TwoWallsTwoColour()
        {
            ImportIfcExample_Other_xBIMExamples_IFC2X3("TwoWallsTwoColour");
        }

        [TestMethod]
        public void Import_Other_xBIMExamples_IFC2X3_TestZip()
        {
            // The full file name with its ".ifczip" extension is passed, so the first lookup for
            // "TestZip.ifczip.ifc" misses and the fallback path without an added extension is
            // used.
            ImportIfcExample_Other_xBIMExamples_IFC2X3("TestZip.ifczip");
        }
    }
}
