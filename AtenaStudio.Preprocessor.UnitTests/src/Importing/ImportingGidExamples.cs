/*
 * Tests the import of GiD projects and files by driving GidImporterManager directly on the test
 * thread and then checking the import log and the imported data. Each test first resets the shared
 * singletons (DataCenter, MessageCenter, LoggingCenter, settings) and stores a new log in
 * ActiveState.Log, which the importer is given and the assertions read. The example tests pass a
 * file name to importStatic3dExample, importStatic2dExample or importStaticAxiExample. Each of
 * these sets the space type and builds a path, and importGidExample then imports, finalizes,
 * filters the logged errors and round-trips serialization. The smaller tests write a temporary
 * .mat or .geo file, import it with the "oneFile" argument and check single materials, element
 * types or points.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Gid;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UnitTests;
using AtenaStudio.Preprocessor.UnitTests.Common;
using AtenaStudio.Preprocessor.UnitTests.Serialization;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;

namespace AtenaStudio.Preprocessor.UnitTests.Importing
{
    /// <summary>
    /// Shared static state (ActiveState flags, singleton centers, thread culture) is set up in
    /// TestInitialize and partly undone in TestCleanup, so the tests depend on MSTest calling those
    /// around each method.
    /// </summary>
    [TestClass]
    public class ImportingGidExamples
    {
        /// <summary>
        /// Relative to the test output folder, four levels up, with Windows backslash separators;
        /// the example projects must exist under this linked folder or every Static3D test fails on
        /// a missing file.
        /// </summary>
        private const string examplesDir = @"..\..\..\..\AtenaExamples_Lnk\Atena-Gid\Tutorial.Static3D";
        /// <summary>
        /// The 2D and the axisymmetric examples both live here; the helpers differ only in the
        /// space type they set.
        /// </summary>
        private const string examples2dDir = @"..\..\..\..\AtenaExamples_Lnk\Atena-Gid\Tutorial.Static2D";

        /// <summary>
        /// Backing field for the TestContext property, which MSTest assigns before each test runs.
        /// </summary>
        private TestContext testContextInstance;

        public ImportingGidExamples()
        {
        }

        public TestContext TestContext
        {
            get { return testContextInstance; }
            set { testContextInstance = value; }
        }

        /// <summary>
        /// Runs once before any test of the class; MSTest requires it to be static and to take a
        /// TestContext.
        /// </summary>
        [ClassInitialize]
        public static void TestClassInitialize(TestContext testContext)
        {
            // The program's folders are copied to the roaming folder and the material templates
            // loaded, as at the program's start.
            CommonUnitTestsClass.TestClassInitialize();
            TemplatesManager.LoadMaterialTemplates();
        }

        /// <summary>
        /// Turns off the importing flags that TestInitialize sets, so code run after a test does
        /// not still see import mode.
        /// </summary>
        [TestCleanup]
        public void TestCleanup()
        {
            ActiveState.Importing = false;
            ActiveState.BatchImporting = false;
        }

        [TestInitialize]
        public void TestInitialize()
        {
            // Wipes data left by a previous test, since DataCenter is a singleton shared by all
            // tests in the process.
            DataCenter.Instance.Clear(true, true);
            // Static 3D is the default here; the example helpers overwrite SpaceType before
            // importing.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;
            ProjectSettings.Instance.SpaceType = SpaceType.Atena3D;
            ScriptManager.Instance.Initialize();

            // Sets en-US both for the current thread and as the default for new threads, so
            // parsing and formatting use dot decimals whatever the machine's locale; the geometry
            // test switches to de-DE on purpose to check that the importer does not rely on this.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("en-US");
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = new System.Globalization.CultureInfo("en-US");
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo("en-US");

            // Both flags stay set for the whole test and are cleared again in TestCleanup.
            ActiveState.Importing = true;
            ActiveState.BatchImporting = true;
            MessageCenter.Instance.Clear();
            DataHelper.AddDefaultLayer();
        }
        /// <summary>
        /// Runs a full project import of one example: reset of all shared state, import of the .geo
        /// file with the "all" argument, finalizing, the error check and a serialization
        /// round-trip. filePathWithoutExtension must name the .geo file without its extension, for
        /// example ...\ShearBeam3D.gid\ShearBeam3D.
        /// </summary>
        private void importGidExample(string filePathWithoutExtension, bool testInpWriting = false)
        {
            DataCenter.Instance.Clear(true, true);
            MessageCenter.Instance.Clear();
            LoggingCenter.Instance.Clear();
            UserPreferences.Instance.SetDefault(false);
            ProjectSettings.Instance.SetDefault(false);
            // A fresh project-import log; the importer writes to it and the error assertion below
            // reads its Errors.
            ActiveState.Log = LoggingCenter.Instance.CreateLog(LogType.GIDprojectImport);

            var importer = new GidImporterManager(ActiveState.Log);
            // Copies whatever space type ProjectSettings holds at this point after SetDefault.
            importer.SpaceType = ProjectSettings.Instance.SpaceType;
            importer.SetPath(filePathWithoutExtension + ".geo");
            // The "all" argument is handed to the importer through DoWorkEventArgs.Argument; its
            // Result is read back after the call returns.
            var da = new System.ComponentModel.DoWorkEventArgs("all");
            // Called directly with a null sender, so the import runs synchronously on the test
            // thread instead of on a BackgroundWorker.
            importer.BackgroundWorker_DoWork(null, da);

            // Debug.Assert only takes effect in builds with DEBUG defined; MSTest does not report
            // it as an assertion failure.
            System.Diagnostics.Debug.Assert(da.Result == null);
            // Finalizing comes before the checks so that the serialization round-trip sees the
            // project as it would stand after a normal import.
            DataCenter.Instance.FinalizeImportingOrDeserializing();
            // Counts the logged errors whose short message mentions none of the listed prototype
            // names and requires that count to be zero. Errors about those prototypes are
            // tolerated. For example, a log with one error containing "CCSmearedReinf" and one
            // error about something else gives a count of 1, and the test fails.
            Assert.AreEqual(
                ActiveState.Log.Errors.Count(msg => 
                    !msg.ShortMessage.Contains("CCDigiconTrack")
                    && !msg.ShortMessage.Contains("CCDummyMaaterial")
                    && !msg.ShortMessage.Contains("CCVirtualMaaterial")
                    && !msg.ShortMessage.Contains("CCPlaneStrainElastIsotropic")
                    // in gid, we have CCPlaneStressElast  and CCPlaneStrainElast
                    && !msg.ShortMessage.Contains("CCPlaneStressElastIsotropic")
                    && !msg.ShortMessage.Contains("CCPlaneStressSteel")
                    && !msg.ShortMessage.Contains("CCASymElastIsotropic")
                    && !msg.ShortMessage.Contains("CC2DBiLinearSteelVonMises")
                    && !msg.ShortMessage.Contains("CCSmearedReinf")
                ),0);
            
            // After the import passes, the project is serialized and deserialized again through
            // the shared test helper.
            DeserializeHelper.SerializeDeserialize(false);
            return;
        }
        /// <summary>
        /// GiD > Only materials: a shell whose smeared reinforcement has no template in the
        /// program is reported and skipped, the material after it is still read, and it stays in
        /// the project although no geometry uses it yet.
        /// </summary>
        [TestMethod]
        public void ImportMaterials_MissingReinforcementTemplateIsReported_AndTheNextMaterialKept()
        {
            // A fixed name in the temp folder; the file is written, imported and deleted within
            // this test.
            string matFile = Path.Combine(Path.GetTempPath(), "ImportingGidMaterials.mat");
            // Material file layout as read by the importer: a NUMBER/MATERIAL header,
            // QUESTION/VALUE pairs and END MATERIAL. Material 1 is a shell with reinforcement slot
            // 01 switched on, and material 2 follows it to show that reading goes on.
            File.WriteAllLines(matFile, new[]
            {
                "NUMBER: 1 MATERIAL: Slab",
                "QUESTION: Material_Prototype",
                "VALUE: CCShellMaterial",
                "QUESTION: Activate_Reinforcement_01",
                "VALUE: 1",
                "QUESTION: Reinf_01_Material_Prototype",
                "VALUE: CCSmearedReinf",
                "END MATERIAL",
                "NUMBER: 2 MATERIAL: Wall concrete",
                "QUESTION: Material_Prototype",
                "VALUE: CC3DElastIsotropic",
                "QUESTION: Idealisation",
                "VALUE: 3D",
                "END MATERIAL",
            });
            // This test does not go through importGidExample, so the data center state is the one
            // TestInitialize left, and only the log is replaced.
            LoggingCenter.Instance.Clear();
            ActiveState.Log = LoggingCenter.Instance.CreateLog(LogType.GIDmaterialsImport);

            var importer = new GidImporterManager(ActiveState.Log);
            importer.SetPath(matFile);
            // The "oneFile" argument is used for the single-file imports, unlike the "all"
            // argument used for example projects.
            importer.BackgroundWorker_DoWork(null, new DoWorkEventArgs("oneFile"));
            DataCenter.Instance.FinalizeImportingOrDeserializing();
            File.Delete(matFile);

            // The expected entity name joins the material name Slab with the reinforcement slot
            // Reinf_01.
            Assert.IsTrue(ActiveState.Log.Errors.Any(msg => msg.ShortMessage.Contains("\"CCReinforcement\" in entity \"Slab_Reinf_01\"")));
            // ImportedId 2 must come from "NUMBER: 2" in the file, showing that the second
            // material was read after the first one's error.
            Assert.IsTrue(DataCenter.Instance.Materials.Any(m => m.Name == "Wall concrete" && m.ImportedId == 2));
        }

        /// <summary>
        /// GiD > Only materials: an SBETA concrete gets its SBETA parameters from the file.
        /// </summary>
        [TestMethod]
        public void ImportMaterials_SbetaConcrete_GetsItsSbetaParameters()
        {
            // A single SBETA material with one parameter; unlike the previous test, the import is
            // not finalized before the check.
            string matFile = Path.Combine(Path.GetTempPath(), "ImportingGidSbeta.mat");
            File.WriteAllLines(matFile, new[]
            {
                "NUMBER: 1 MATERIAL: Sbeta",
                "QUESTION: Material_Prototype",
                "VALUE: CCSBETAMaterial",
                "QUESTION: Compressive_to_Cracks-COMPRED",
                "VALUE: 0.65",
                "END MATERIAL",
            });
            LoggingCenter.Instance.Clear();
            ActiveState.Log = LoggingCenter.Instance.CreateLog(LogType.GIDmaterialsImport);

            var importer = new GidImporterManager(ActiveState.Log);
            importer.SetPath(matFile);
            importer.BackgroundWorker_DoWork(null, new DoWorkEventArgs("oneFile"));
            File.Delete(matFile);

            var material = DataCenter.Instance.Materials.Single(m => m.Name == "Sbeta");
            // The file question Compressive_to_Cracks-COMPRED must reach the parameter named
            // "Compressive to cracks COMPRED" with value 0.65, compared within 1e-9.
            Assert.AreEqual(0.65, (double)material.Parameters["Compressive to cracks COMPRED"].GetValue(), 1e-9);
        }

        /// <summary>
        /// GiD > Only materials: a combined material's cycling smeared reinforcement gets the
        /// cycling reinforcement prototype.
        /// </summary>
        [TestMethod]
        public void ImportMaterials_CombinedWithCyclingSmearedReinforcement_KeepsItsPrototype()
        {
            string matFile = Path.Combine(Path.GetTempPath(), "ImportingGidCombined.mat");
            // A combined material with smeared reinforcement slot 01 switched on and the cycling
            // smeared prototype.
            File.WriteAllLines(matFile, new[]
            {
                "NUMBER: 1 MATERIAL: Combined",
                "QUESTION: Material_Prototype",
                "VALUE: CCCombinedMaterial",
                "QUESTION: Activate_Smeared_Reinf_01",
                "VALUE: 1",
                "QUESTION: Reinf_01_Material_Prototype",
                "VALUE: CCCyclingSmearedReinf",
                "END MATERIAL",
            });
            LoggingCenter.Instance.Clear();
            ActiveState.Log = LoggingCenter.Instance.CreateLog(LogType.GIDmaterialsImport);

            var importer = new GidImporterManager(ActiveState.Log);
            importer.SetPath(matFile);
            importer.BackgroundWorker_DoWork(null, new DoWorkEventArgs("oneFile"));
            File.Delete(matFile);

            // Single throws unless exactly one material is named Combined_Reinf_01, the material
            // name plus the slot suffix.
            var reinforcement = DataCenter.Instance.Materials.Single(m => m.Name == "Combined_Reinf_01");
            // The file's value CCCyclingSmearedReinf is expected to arrive as the prototype
            // CCCyclingReinforcement.
            Assert.AreEqual("CCCyclingReinforcement", reinforcement.Parameters["Material_Prototype"].GetValue());
        }

        /// <summary>
        /// GiD > Only materials: a 3D beam whose base material is not in the file still gets its
        /// element type.
        /// </summary>
        [TestMethod]
        public void ImportMaterials_BeamWithUnknownBaseMaterial_KeepsItsElementType()
        {
            string matFile = Path.Combine(Path.GetTempPath(), "ImportingGidBeam.mat");
            // Use_Base_Material names Concrete, which this file does not define.
            File.WriteAllLines(matFile, new[]
            {
                "NUMBER: 1 MATERIAL: Beam",
                "QUESTION: Material_Prototype",
                "VALUE: CCBeam3DMaterial",
                "QUESTION: Idealisation",
                "VALUE: Beam3D",
                "QUESTION: Use_Base_Material",
                "VALUE: Concrete",
                "END MATERIAL",
            });
            LoggingCenter.Instance.Clear();
            ActiveState.Log = LoggingCenter.Instance.CreateLog(LogType.GIDmaterialsImport);

            var importer = new GidImporterManager(ActiveState.Log);
            importer.SetPath(matFile);
            importer.BackgroundWorker_DoWork(null, new DoWorkEventArgs("oneFile"));
            File.Delete(matFile);

            // The element type takes the material's name and number (Beam, 1) although its base
            // material could not be resolved.
            Assert.IsTrue(DataCenter.Instance.ElementTypes.Any(t => t.Name == "Beam" && t.ImportedId == 1));
        }

        /// <summary>
        /// GiD > Only geometry, an ASCII file read under a comma-decimal culture: points keep their
        /// dot-decimal coordinates, and a volume whose surface is missing is skipped whole, so the
        /// point after it is still read.
        /// </summary>
        [TestMethod]
        public void ImportGeometry_CommaDecimalCultureAndVolumeWithMissingSurface_ReadsEveryPoint()
        {
            string geoFile = Path.Combine(Path.GetTempPath(), "ImportingGidGeometry.geo");
            // An ASCII geometry file with a point, a volume that refers to a missing surface 7,
            // and a second point. Only the two point coordinates matter to the check below.
            File.WriteAllLines(geoFile, new[]
            {
                "RAMSAN-ASCII-gid-v7", "ATENA-Static", "1",
                "0", // no layers
                "0", // no mesh data
                "1 1 0 0 0 0 0 0 0", "1.5 2.5 0.5",
                "9 2 0 0 0 0 0 0 0", "1", "7", "1", "0.5 0.5 0.5", // volume on a missing surface 7
                "1 3 0 0 0 0 0 0 0", "4.5 0 0",
                "0",
            });
            LoggingCenter.Instance.Clear();
            ActiveState.Log = LoggingCenter.Instance.CreateLog(LogType.GIDprojectImport);

            // The current culture is saved so that the finally block can restore it even when the
            // import throws, keeping en-US for the later tests on this thread.
            var culture = CultureInfo.CurrentCulture;
            try
            {
                // de-DE uses the comma as decimal separator and the dot as group separator, so
                // culture-dependent parsing would read "1.5" as 15.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                var importer = new GidImporterManager(ActiveState.Log);
                importer.SetPath(geoFile);
                importer.BackgroundWorker_DoWork(null, new DoWorkEventArgs("oneFile"));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                // Deleting here removes the temp file whether or not the import succeeded.
                File.Delete(geoFile);
            }

            // Order and count both matter: exactly two points with X equal to 1.5 and then 4.5. A
            // skipped second point or a culture misparse would give a different array.
            CollectionAssert.AreEqual(new[] { 1.5, 4.5 }, DataCenter.Instance.GmPoints.Select(p => p.CcPoint.Location.X).ToArray());
        }

        #region Static3D
        /// <summary>
        /// Builds examplesDir\name.gid\name. For example, "ShearBeam3D" becomes
        /// ..\Tutorial.Static3D\ShearBeam3D.gid\ShearBeam3D, to which importGidExample appends
        /// .geo.
        /// </summary>
        private void importStatic3dExample(string fileName, bool testInpWriting = false)
        {
            ProjectSettings.Instance.SpaceType = SpaceType.Atena3D;
            var filePathWithoutExtension = string.Format(@"{0}\{1}.gid\{1}", examplesDir, fileName);
            importGidExample(filePathWithoutExtension, testInpWriting);
        }
        /// <summary>
        /// Same layout one folder deeper under Strengthening; names with spaces, such as
        /// "3DBeam-strengthening-A-6 lamellas", are used unchanged in the path.
        /// </summary>
        private void importStatic3dStrengtheningExample(string fileName, bool testInpWriting = false)
        {
            ProjectSettings.Instance.SpaceType = SpaceType.Atena3D;
            var filePathWithoutExtension = string.Format(@"{0}\{1}.gid\{1}", examplesDir + @"\Strengthening", fileName);
            importGidExample(filePathWithoutExtension, testInpWriting);
        }

        /// <summary>
        /// Each test imports one example folder. The method names replace '-' and '+' from the
        /// folder names with '_' because C# identifiers cannot contain them, so the string
        /// argument, not the method name, must match the folder.
        /// </summary>
        [TestMethod]
        public void ImportStatic3d_1Dbeam_middleforced() { importStatic3dExample("1Dbeam_middleforced"); }
        [TestMethod]
        public void ImportStatic3d_8beams_loading_test() { importStatic3dExample("8beams_loading_test"); }
        [TestMethod]
        public void ImportStatic3d_BeamWithBeamElements() { importStatic3dExample("BeamWithBeamElements"); }
        [TestMethod]
        public void ImportStatic3d_BeamWithCarbonation_30years() { importStatic3dExample("BeamWithCarbonation_30years"); }
        [TestMethod]
        public void ImportStatic3d_BeamWithCarbonation_60years() { importStatic3dExample("BeamWithCarbonation_60years"); }
        [TestMethod]
        public void ImportStatic3d_BeamWithChlorides_30years() { importStatic3dExample("BeamWithChlorides_30years"); }
        [TestMethod]
        public void ImportStatic3d_BeamWithChlorides_60years() { importStatic3dExample("BeamWithChlorides_60years"); }
        [TestMethod]
        public void ImportStatic3d_BeamWithChlorides_CorrosionEffectOnBond() { importStatic3dExample("BeamWithChlorides_CorrosionEffectOnBond"); }
        [TestMethod]
        public void ImportStatic3d_BondCabel_Injected_Both() { importStatic3dExample("BondCabel_Injected_Both"); }
        [TestMethod]
        public void ImportStatic3d_BondCabel_Injected_Left() { importStatic3dExample("BondCabel_Injected_Left"); }
        [TestMethod]
        public void ImportStatic3d_BondCabel_Injected_Right() { importStatic3dExample("BondCabel_Injected_Right"); }
        [TestMethod]
        public void ImportStatic3d_Bridge_ConstructionProcess_3D() { importStatic3dExample("Bridge_ConstructionProcess_3D"); }
        [TestMethod]
        public void ImportStatic3d_Building_2DShell_1DBeam() { importStatic3dExample("Building_2DShell_1DBeam"); }
        [TestMethod]
        public void ImportStatic3d_CyclicReinforcementSteelDRCTest() { importStatic3dExample("CyclicReinforcementSteelDRCTest"); }
        [TestMethod]
        public void ImportStatic3d_DirectTensionFatigue() { importStatic3dExample("DirectTensionFatigue"); }
        [TestMethod]
        public void ImportStatic3d_Frame1DBeamsFixedHinge() { importStatic3dExample("Frame1DBeamsFixedHinge"); }
        [TestMethod]
        public void ImportStatic3d_FrameSolidsAndBeam() { importStatic3dExample("FrameSolidsAndBeam"); }
        [TestMethod]
        public void ImportStatic3d_FrameSolidsAndShell() { importStatic3dExample("FrameSolidsAndShell"); }
        [TestMethod]
        public void ImportStatic3d_FrameWithHingesSolidsAndBeams1() { importStatic3dExample("FrameWithHingesSolidsAndBeams1"); }
        [TestMethod]
        public void ImportStatic3d_FrameWithHingesSolidsAndShell() { importStatic3dExample("FrameWithHingesSolidsAndShell"); }
        [TestMethod]
        public void ImportStatic3d_FrameWithHingesSolidsAndShell2() { importStatic3dExample("FrameWithHingesSolidsAndShell2"); }
        [TestMethod]
        public void ImportStatic3d_HoneycombWall_3Dprinting_bricks() { importStatic3dExample("HoneycombWall_3Dprinting_bricks"); }
        [TestMethod]
        public void ImportStatic3d_HouseTUD_3Dprint() { importStatic3dExample("HouseTUD_3Dprint"); }
        [TestMethod]
        public void ImportStatic3d_InterfaceWithShear3D() { importStatic3dExample("InterfaceWithShear3D"); }
        [TestMethod]
        public void ImportStatic3d_InterfaceWithShear3D_OpenGap() { importStatic3dExample("InterfaceWithShear3D-OpenGap"); }
        [TestMethod]
        public void ImportStatic3d_ShearBeam3D() { importStatic3dExample("ShearBeam3D"); }
        [TestMethod]
        public void ImportStatic3d_ShearBeam3D_1dbeam() { importStatic3dExample("ShearBeam3D_1dbeam"); }
        [TestMethod]
        public void ImportStatic3d_ShearBeam3D_asr() { importStatic3dExample("ShearBeam3D_asr"); }
        [TestMethod]
        public void ImportStatic3d_ShearWallCASH() { importStatic3dExample("ShearWallCASH"); }
        [TestMethod]
        public void ImportStatic3d_SlabWithColumn() { importStatic3dExample("SlabWithColumn"); }
        [TestMethod]
        public void ImportStatic3d_SlabWithColumn_1Beam_2Dshell() { importStatic3dExample("SlabWithColumn_1Beam+2Dshell"); }
        [TestMethod]
        public void ImportStatic3d_SlabWithColumn_beam() { importStatic3dExample("SlabWithColumn_beam"); }
        [TestMethod]
        public void ImportStatic3d_SmallCantileverWithTorsion() { importStatic3dExample("SmallCantileverWithTorsion"); }
        [TestMethod]
        public void ImportStatic3d_SmallCantileverWithTorsion_DiscreteBars() { importStatic3dExample("SmallCantileverWithTorsion_DiscreteBars"); }

        [TestMethod]
        public void ImportStatic3d_3DBeam_strengthening() { importStatic3dStrengtheningExample("3DBeam-strengthening"); }
        [TestMethod]
        public void ImportStatic3d_3DBeam_strengthening_A_6_lamellas() { importStatic3dStrengtheningExample("3DBeam-strengthening-A-6 lamellas"); }
        [TestMethod]
        public void ImportStatic3d_3DBeam_strengthening_A_8_lamellas() { importStatic3dStrengtheningExample("3DBeam-strengthening-A-8 lamellas"); }
        [TestMethod]
        public void ImportStatic3d_3DBeam_strengthening_B_fabric_2Dcomposite() { importStatic3dStrengtheningExample("3DBeam-strengthening-B-fabric-2Dcomposite"); }
        [TestMethod]
        public void ImportStatic3d_3DBeam_strengthening_B_fabric_2Dplasticity() { importStatic3dStrengtheningExample("3DBeam-strengthening-B-fabric-2Dplasticity"); }
        [TestMethod]
        public void ImportStatic3d_3DBeam_strengthening_B_fabric_2Dshell() { importStatic3dStrengtheningExample("3DBeam-strengthening-B-fabric-2Dshell"); }
        [TestMethod]
        public void ImportStatic3d_3DBeam_strengthening_B_fabric_3Dshell() { importStatic3dStrengtheningExample("3DBeam-strengthening-B-fabric-3Dshell"); }

        [TestMethod]
        public void ImportStatic3d_Tunnel3DWithConstructionProcess() { importStatic3dExample("Tunnel3DWithConstructionProcess"); }
        [TestMethod]
        public void ImportStatic3d_Tunnel3DWithConstructionProcessNew() { importStatic3dExample("Tunnel3DWithConstructionProcessNew"); }
        #endregion Static3D
        #region Static2D
        /// <summary>
        /// Plane 2D examples: sets SpaceType to Atena2D and reads from the Static2D folder.
        /// </summary>
        private void importStatic2dExample(string fileName, bool testInpWriting = false)
        {
            ProjectSettings.Instance.SpaceType = SpaceType.Atena2D;
            var filePathWithoutExtension = string.Format(@"{0}\{1}.gid\{1}", examples2dDir, fileName);
            importGidExample(filePathWithoutExtension, testInpWriting);
        }
        /// <summary>
        /// Axisymmetric examples share the Static2D folder; only the space type differs from
        /// importStatic2dExample.
        /// </summary>
        private void importStaticAxiExample(string fileName, bool testInpWriting = false)
        {
            ProjectSettings.Instance.SpaceType = SpaceType.Axisymmetric;
            var filePathWithoutExtension = string.Format(@"{0}\{1}.gid\{1}", examples2dDir, fileName);
            importGidExample(filePathWithoutExtension, testInpWriting);
        }

        [TestMethod]
        public void ImportStaticAxi_axisym() { importStaticAxiExample("axisym"); }

        [TestMethod]
        public void ImportStatic2d_CyclicColumn() { importStatic2dExample("CyclicColumn"); }
        [TestMethod]
        public void ImportStatic2d_FourPointRCBeam() { importStatic2dExample("FourPointRCBeam"); }
        [TestMethod]
        public void ImportStatic2d_FourPointRCBeam_demo() { importStatic2dExample("FourPointRCBeam_demo"); }
        [TestMethod]
        public void ImportStatic2d_InterfaceWithShear() { importStatic2dExample("InterfaceWithShear"); }
        [TestMethod]
        public void ImportStatic2d_Slab_Strip_Toronto() { importStatic2dExample("Slab_Strip_Toronto"); }
        [TestMethod]
        public void ImportStatic2d_TunnelWithConstructionProcess() { importStatic2dExample("TunnelWithConstructionProcess"); }
        #endregion Static2D
        #region _servers only
        /// <summary>
        /// Imports every .geo file found at any depth below each direct subfolder of path; files
        /// lying directly in path are not visited. Unlike importGidExample, it receives the path
        /// with its extension, does not reset settings or finalize, and checks topology instead of
        /// round-tripping serialization. A null exceptFiles skips nothing.
        /// </summary>
        private void importGidExamples(string path, string[] exceptFiles)
        {
            var extension = ".geo";
            foreach (var item in System.IO.Directory.GetDirectories(path))
            {
                System.IO.DirectoryInfo fi = new System.IO.DirectoryInfo(item);
                // EndsWith here is case-sensitive, so a file ending in ".GEO" is not picked up.
                var files = System.IO.Directory.EnumerateFiles(item, "*", System.IO.SearchOption.AllDirectories).Where(s => s.EndsWith(extension)).ToList();
                foreach (var path2 in files)
                {
                    if (exceptFiles != null)
                    {
                        string fileName = Path.GetFileNameWithoutExtension(path2);
                        // Matches whole file names without extension, exactly and
                        // case-sensitively, against the array.
                        if (exceptFiles.Contains(fileName))
                        {
                            continue;
                        }
                    }

                    // Shared state is reset for every file so that one import cannot leak objects
                    // or log entries into the next file's checks.
                    DataCenter.Instance.Clear(true, true);
                    MessageCenter.Instance.Clear();
                    LoggingCenter.Instance.Clear();
                    ActiveState.Log = LoggingCenter.Instance.CreateLog(LogType.GIDprojectImport);

                    var importer = new GidImporterManager(ActiveState.Log);
                    importer.SetPath(path2);
                    var da = new System.ComponentModel.DoWorkEventArgs("all");
                    importer.BackgroundWorker_DoWork(null, da);
                    // Same tolerated-prototype filter as in importGidExample; any other error in
                    // this file's log fails the whole run at this file.
                    Assert.AreEqual(
                        ActiveState.Log.Errors.Count(msg =>
                                !msg.ShortMessage.Contains("CCDigiconTrack")
                                && !msg.ShortMessage.Contains("CCDummyMaaterial")
                                && !msg.ShortMessage.Contains("CCVirtualMaaterial")
                                && !msg.ShortMessage.Contains("CCPlaneStrainElastIsotropic")
                                // in gid, we have CCPlaneStressElast  and CCPlaneStrainElast
                                && !msg.ShortMessage.Contains("CCPlaneStressElastIsotropic")
                                && !msg.ShortMessage.Contains("CCPlaneStressSteel")
                                && !msg.ShortMessage.Contains("CCASymElastIsotropic")
                                && !msg.ShortMessage.Contains("CC2DBiLinearSteelVonMises")
                                && !msg.ShortMessage.Contains("CCSmearedReinf")
                            ), 0);

                    // Runs after every file that passes the error check, so a topology failure
                    // names the first bad file in the walk order.
                    DeserializeHelper.CheckGeometryTopology();
                }
            }
        }
        #endregion
    }
}
