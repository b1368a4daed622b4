/*
 * Verifies that dynamic, transport, creep and static analysis tasks keep their settings,
 * intervals, load cases, construction processes, functions and generators through a load, save and
 * reload cycle. Each test writes a whole project into a StringBuilder and sets
 * ProjectSettings.Instance.AnalysisType to match the task element. It then runs
 * DeserializeHelper.DeserializeSerializeDeserialize and reads the result from DataCenter.Instance
 * by the Ids used in the XML. Links are checked from both ends: the holder of an Id must point to
 * the referenced object, and that object must list the holder in turn. All tests share these
 * singletons, so common setup and cleanup wrap every test.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UnitTests.Common;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.Linq;
using System.Text;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    /// <summary>
    /// Round-trip tests for analysis tasks. Each test builds project XML in memory, loads it, saves
    /// it and loads it again, then checks the second load. Values and links are asserted only after
    /// that, so anything lost on saving fails the test as well as anything lost on loading.
    /// </summary>
    [TestClass]
    public class DeserializeAmTasks
    {
        /// <summary>
        /// MSTest creates a fresh instance of this class for each test method, so this empty
        /// constructor holds no state. The per-test state lives in the DataCenter and
        /// ProjectSettings singletons and is prepared in TestInitialize instead.
        /// </summary>
        public DeserializeAmTasks()
        {
        }

        /// <summary>
        /// Set by MSTest for each test run.
        /// </summary>
        public TestContext TestContext { get; set; }

        /// <summary>
        /// Inicializace třídy pro testování
        /// </summary>
        [ClassInitialize()]
        public static void TestClassInitialize(TestContext testContext)
        {
            // Runs once before any test in this class.
            CommonUnitTestsClass.TestClassInitialize();
        }

        /// <summary>
        /// Métoda slouží pro uklizení po spuštění každého testu
        /// </summary>
        [TestCleanup()]
        public void TestCleanup()
        {
            // Runs after every test, so the shared DataCenter state does not carry over between
            // tests.
            CommonUnitTestsClass.TestCleanup();
        }

        /// <summary>
        /// Métoda slouží pro inicializaci při spuštění každého testu
        /// </summary>
        [TestInitialize()]
        public void TestInitialize()
        {
            // Počáteční nastavení
            ActiveState.Deserializing = true; // Pro testy, ve kterých se nevytvářejí geometrické entity pomocí kreslení (viz CcDimension, GeometryHelper.Load)
            // Called after ActiveState.Deserializing is set, so the flag is already in place for
            // this initialisation.
            CommonUnitTestsClass.TestInitialize(false);
        }

        /// <summary>
        /// Loads a dynamic task solved by the HilberHughesTaylor method, with one interval and one
        /// interval load case. Only the method, both damping coefficients, and the interval's
        /// integration time and unit are asserted. HughesAlpha, NewmarkBetaHHT, NewmarkGammaHHT,
        /// StartTime and the multiplier settings are in the input but are not checked here.
        /// </summary>
        [TestMethod]
        public void DeserializeAmTaskDynamic_GeneralProperties()
        {
            // The project is built line by line with AppendLine. Its sections refer to each other
            // by Id: the interval's SolutionParameters attribute points into SolutionParameters,
            // and each IntervalLoadCase's LoadCase attribute points into LoadCases. Both target
            // sections come after Tasks in the text, so every such reference is written before the
            // object it names.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<Data>");
            // Every test in this class starts from an empty Geometry element, so no geometric
            // entities are defined. The assertions concern only task data and the objects the task
            // refers to.
            sb.AppendLine("    <Geometry />");
            sb.AppendLine("    <Tasks>");
            // The element name matches the AmTaskDynamic class that the reloaded task is cast to
            // below. With a different class the cast would yield null.
            sb.AppendLine("      <AmTaskDynamic Id=\"1\" Name=\"Task\" AutomaticName=\"True\" ShowPointsInCourseFunction=\"True\">");
            // Mass and stiffness damping get different values, 0.6 and 0.7, so a save or load that
            // swapped the two would fail the assertions. The alpha, beta and gamma attributes are
            // present in the input but are not checked.
            sb.AppendLine("        <DynamicSettings DynamicAnalysisMethod=\"HilberHughesTaylor\" HughesAlpha=\"-0.3\" NewmarkBetaHHT=\"0.4\" NewmarkGammaHHT=\"0.5\" DampingMassCoeff=\"0.6\" DampingStiffnessCoeff=\"0.7\" />");
            // The dynamic task still carries a Transport element, with result import and base
            // temperature and humidity switched off. Nothing from it is asserted.
            sb.AppendLine("        <Transport ImportResults=\"False\" ActivateBaseTemperature=\"False\" ActivateBaseHumidity=\"False\" />");
            sb.AppendLine("        <Intervals>");
            // StartTime 60 has no unit attribute, while the integration time carries
            // IntegrationTimeUnit, which the assertions below use for conversion.
            // SolutionParameters="1" names the Newton-Raphson set defined further down.
            sb.AppendLine("          <Interval Id=\"1\" Name=\"Interval 1\" AutomaticName=\"True\" SortOrder=\"0\" SolutionParameters=\"1\" IsActive=\"True\" StartStep=\"0\" StartTime=\"60\" IntegrationTime=\"0.001666666666667\" IntegrationTimeUnit=\"min\" SavingMode=\"SaveAll\">");
            // Five steps with the interval multiplier active at 1. These values go through the
            // round trip but are not asserted in this test.
            sb.AppendLine("            <MultiplierDefinition MultiplierDefinitionByFunction=\"False\" NumberOfSteps=\"5\" ActivateIntervalMultiplier=\"True\" IntervalMultiplier=\"1\" />");
            sb.AppendLine("            <IntervalLoadCases>");
            // LoadCase="1" ties this entry to the Body force load case defined under LoadCases.
            // The Name attribute repeats that load case's name.
            sb.AppendLine("              <IntervalLoadCase Id=\"1\" Name=\"Body force\" AutomaticName=\"True\" IsActive=\"True\" LoadCase=\"1\" Multiplier=\"1\" StepNumbersText=\"\" />");
            sb.AppendLine("            </IntervalLoadCases>");
            sb.AppendLine("          </Interval>");
            sb.AppendLine("        </Intervals>");
            sb.AppendLine("      </AmTaskDynamic>");
            sb.AppendLine("    </Tasks>");
            sb.AppendLine("    <LoadCases>");
            // Three load cases are defined, but the interval refers only to Id 1. The other two,
            // each with its own LoadType and LoadCategory pair, are not referenced by the task.
            sb.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FF008000\" />");
            sb.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"False\" Color=\"#FF0000FF\" />");
            sb.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FFFF0000\" />");
            sb.AppendLine("    </LoadCases>");
            sb.AppendLine("    <SolutionParameters>");
            // Two solution parameter sets are defined, and only Id 1 is referenced here. The
            // Arc-Length set carries an additional ArcLength element that the Newton-Raphson set
            // lacks.
            sb.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sb.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sb.AppendLine("      </AmParameters>");
            sb.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sb.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sb.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
            sb.AppendLine("      </AmParameters>");
            sb.AppendLine("    </SolutionParameters>");
            sb.AppendLine("    <Layers>");
            // A single layer is defined. None of the tested objects refer to it.
            sb.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" Color=\"#FF008000\" IsActive=\"True\" />");
            sb.AppendLine("    </Layers>");
            sb.AppendLine("  </Data>");
            // The analysis type is set before the round trip so that loading runs under the type
            // matching the task element in the XML.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Dynamic;

            // Provedení deserializace, serializace a deserializace
            DeserializeHelper.DeserializeSerializeDeserialize(sb);

            // Exactly one task must exist after the round trip. A count of 0 or 2 means the task
            // was lost or duplicated along the way.
            Assert.AreEqual(DataCenter.Instance.AmTasks.Count, 1);
            // AmTasks is indexed by task Id, here 1, while Intervals and IntervalLoadCases are
            // indexed by position from 0.
            AmTaskDynamic amcanTask = DataCenter.Instance.AmTasks[1] as AmTaskDynamic;
            // The enum value comes from the DynamicAnalysisMethod attribute text, so the name
            // written on save must parse back to the same member.
            Assert.AreEqual(amcanTask.DynamicAnalysisMethod, DynamicAnalysisMethod.HilberHughesTaylor);
            // Doubles are compared exactly, without a tolerance, so 0.6 must be written on save in
            // a form that parses back to the identical double. The same holds for 0.7 on the next
            // line.
            Assert.AreEqual(amcanTask.DampingMassCoeff, 0.6);
            Assert.AreEqual(amcanTask.DampingStiffnessCoeff, 0.7);
            // The expected value in the next assertion is computed from this same loaded unit, so
            // a wrong unit would shift both sides alike. This text comparison is what pins the
            // unit to min.
            Assert.AreEqual(amcanTask.Intervals[0].IntegrationTimeUnit, "min");
            // IntegrationTime is stored in default units, so the expected value goes through the
            // same converter and unit. For example, 0.001666666666667 min is about 0.1 s. The
            // stored number is therefore not the raw attribute value.
            Assert.AreEqual(amcanTask.Intervals[0].IntegrationTime, UnitsConverter.ConvertToDefaultUnits(amcanTask.Intervals[0].IntegrationTimeUnit, 0.001666666666667, null));
        }

        /// <summary>
        /// Loads a transport task with CrankNicholson time integration and with export of results
        /// and geometry switched on. It checks theta, the export flag, both export paths and
        /// ShowPointsInCourseFunction. The interval, load case and parameter sets are present but
        /// not asserted.
        /// </summary>
        [TestMethod]
        public void DeserializeAmTaskTransport_GeneralProperties()
        {
            // Same project layout as the dynamic test: Tasks first, then LoadCases,
            // SolutionParameters and Layers.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<Data>");
            sb.AppendLine("    <Geometry />");
            sb.AppendLine("    <Tasks>");
            // This task element has no DynamicSettings or Transport child. Its own settings sit in
            // TransportSettings instead.
            sb.AppendLine("      <AmTaskTransport Id=\"1\" Name=\"Task\" AutomaticName=\"True\" ShowPointsInCourseFunction=\"True\">");
            // The backslashes are escaped in this C# string and compared with verbatim strings
            // below, so each path holds single backslashes.
            sb.AppendLine("        <TransportSettings TransientTimeIntegration=\"CrankNicholson\" CrankNicholsonTheta=\"0.9\" ExportTransportResults=\"True\" ExportResultsTo=\"..\\JJThermal_Results.thw\" ExportGeometryTo=\"..\\KKThermal_Results.bin\" />");
            sb.AppendLine("        <Intervals>");
            // The interval has StartTime 3600 but no IntegrationTime or IntegrationTimeUnit,
            // unlike the dynamic test.
            sb.AppendLine("          <Interval Id=\"1\" Name=\"Interval 1\" AutomaticName=\"True\" SortOrder=\"0\" SolutionParameters=\"1\" IsActive=\"True\" StartStep=\"0\" StartTime=\"3600\" SavingMode=\"SaveAll\">");
            sb.AppendLine("            <MultiplierDefinition MultiplierDefinitionByFunction=\"False\" NumberOfSteps=\"5\" ActivateIntervalMultiplier=\"True\" IntervalMultiplier=\"1\" />");
            sb.AppendLine("            <IntervalLoadCases>");
            // The only interval load case links to load case 4, the Temperature case, which is
            // also the only load case defined in this project.
            sb.AppendLine("              <IntervalLoadCase Id=\"4\" Name=\"Temperature\" AutomaticName=\"True\" IsActive=\"True\" LoadCase=\"4\" Multiplier=\"1\" StepNumbersText=\"\" />");
            sb.AppendLine("            </IntervalLoadCases>");
            sb.AppendLine("          </Interval>");
            sb.AppendLine("        </Intervals>");
            sb.AppendLine("      </AmTaskTransport>");
            sb.AppendLine("    </Tasks>");
            sb.AppendLine("    <LoadCases>");
            sb.AppendLine("      <AmLoadCase Id=\"4\" Name=\"Temperature\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Temperature\" LoadCategory=\"Temperature\" ApplyInAllSubsteps=\"False\" Color=\"#FFFFA500\" />");
            sb.AppendLine("    </LoadCases>");
            sb.AppendLine("    <SolutionParameters>");
            // These AmParameters elements omit the RepeatNoConvergedStep attribute that the other
            // tests include, so this test also loads parameter sets without it.
            sb.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\">");
            sb.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sb.AppendLine("      </AmParameters>");
            sb.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\">");
            sb.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sb.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
            sb.AppendLine("      </AmParameters>");
            sb.AppendLine("    </SolutionParameters>");
            sb.AppendLine("    <Layers>");
            sb.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" Color=\"#FF008000\" IsActive=\"True\" />");
            sb.AppendLine("    </Layers>");
            sb.AppendLine("  </Data>");
            // The thermal analysis type matches the AmTaskTransport element.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Transport;

            // Provedení deserializace, serializace a deserializace
            DeserializeHelper.DeserializeSerializeDeserialize(sb);

            Assert.AreEqual(DataCenter.Instance.AmTasks.Count, 1);
            // The as cast yields null if the reloaded task is not an AmTaskTransport. The next
            // assertion then throws a NullReferenceException, which also fails the test.
            AmTaskTransport amcanTask = DataCenter.Instance.AmTasks[1] as AmTaskTransport;
            // ShowPointsInCourseFunction is True here and False in the creep test, so both values
            // are covered.
            Assert.AreEqual(amcanTask.ShowPointsInCourseFunction, true);
            Assert.AreEqual(amcanTask.TransientTimeIntegration, TransientTimeIntegration.CrankNicholson);
            // Theta 0.9 is compared exactly, so the saved text must parse back to the same double.
            Assert.AreEqual(amcanTask.CrankNicholsonTheta, 0.9);
            Assert.AreEqual(amcanTask.ExportTransportResults, true);
            // The relative path must come back unchanged as text. A reload that turned it into an
            // absolute path would fail this check.
            Assert.AreEqual(amcanTask.ExportResultsTo, @"..\JJThermal_Results.thw");
            // The geometry path has a different file name and extension from the results path, so
            // a swap between the two properties fails one of these two checks.
            Assert.AreEqual(amcanTask.ExportGeometryTo, @"..\KKThermal_Results.bin");
        }

        /// <summary>
        /// Loads a creep task whose retardation time bounds are given explicitly, with automatic
        /// mode off for both. It checks the per-decade counts, the automatic flags, both bounds
        /// with their units, and ShowPointsInCourseFunction set to false.
        /// </summary>
        [TestMethod]
        public void DeserializeAmTaskCreep_GeneralProperties()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<Data>");
            sb.AppendLine("    <Geometry />");
            sb.AppendLine("    <Tasks>");
            sb.AppendLine("      <AmTaskCreep Id=\"1\" Name=\"Task\" AutomaticName=\"True\" ShowPointsInCourseFunction=\"False\">");
            // The From and To values use different units, day and min. This checks that each bound
            // keeps its own unit through the round trip.
            sb.AppendLine("        <CreepSettings RetardationTimesPerDecade=\"3\" RetardationTimesFromAutomatic=\"False\" RetardationTimesFrom=\"8\" RetardationTimesFromUnit=\"day\" RetardationTimesToAutomatic=\"False\" RetardationTimesTo=\"432000\" RetardationTimesToUnit=\"min\" SampleTimesPerDecade=\"3\" />");
            // This Transport element adds ActivateCreepMaterials, which the dynamic test's
            // Transport element does not have. It is not asserted.
            sb.AppendLine("        <Transport ImportResults=\"False\" ActivateBaseTemperature=\"False\" ActivateBaseHumidity=\"False\" ActivateCreepMaterials=\"False\" />");
            sb.AppendLine("        <Intervals>");
            // The interval starts at 864000 with no unit attribute. This value is not asserted.
            sb.AppendLine("          <Interval Id=\"1\" Name=\"Interval 1\" AutomaticName=\"True\" SortOrder=\"0\" SolutionParameters=\"1\" IsActive=\"True\" StartStep=\"0\" StartTime=\"864000\" SavingMode=\"SaveAll\">");
            sb.AppendLine("            <MultiplierDefinition MultiplierDefinitionByFunction=\"False\" NumberOfSteps=\"5\" ActivateIntervalMultiplier=\"True\" IntervalMultiplier=\"1\" />");
            sb.AppendLine("            <IntervalLoadCases>");
            sb.AppendLine("              <IntervalLoadCase Id=\"1\" Name=\"Body force\" AutomaticName=\"True\" IsActive=\"True\" LoadCase=\"1\" Multiplier=\"1\" StepNumbersText=\"\" />");
            sb.AppendLine("            </IntervalLoadCases>");
            sb.AppendLine("          </Interval>");
            sb.AppendLine("        </Intervals>");
            sb.AppendLine("      </AmTaskCreep>");
            sb.AppendLine("    </Tasks>");
            sb.AppendLine("    <LoadCases>");
            sb.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FF008000\" />");
            sb.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"False\" Color=\"#FF0000FF\" />");
            sb.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FFFF0000\" />");
            sb.AppendLine("    </LoadCases>");
            sb.AppendLine("    <SolutionParameters>");
            sb.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sb.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sb.AppendLine("      </AmParameters>");
            sb.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sb.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sb.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
            sb.AppendLine("      </AmParameters>");
            sb.AppendLine("    </SolutionParameters>");
            sb.AppendLine("    <Layers>");
            sb.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" Color=\"#FF008000\" IsActive=\"True\" />");
            sb.AppendLine("    </Layers>");
            sb.AppendLine("  </Data>");
            // This analysis type is used with AmTaskCreep in both creep tests.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Creep;

            // Provedení deserializace, serializace a deserializace
            DeserializeHelper.DeserializeSerializeDeserialize(sb);

            Assert.AreEqual(DataCenter.Instance.AmTasks.Count, 1);
            AmTaskCreep amcanTask = DataCenter.Instance.AmTasks[1] as AmTaskCreep;
            Assert.AreEqual(amcanTask.ShowPointsInCourseFunction, false);
            Assert.AreEqual(amcanTask.RetardationTimesPerDecade, 3);
            // With RetardationTimesFromAutomatic false, the explicit lower bound from the XML is
            // the value that must be kept. The next assertions check it.
            Assert.AreEqual(amcanTask.RetardationTimesFromAutomatic, false);
            // RetardationTimesFrom is compared after conversion from "day", because it is stored
            // in default units, not as the raw 8.
            Assert.AreEqual(amcanTask.RetardationTimesFrom, UnitsConverter.ConvertToDefaultUnits(amcanTask.RetardationTimesFromUnit, 8, null));
            // The expected value above is computed from the loaded unit, so this check on the unit
            // text is what ties the lower bound to day. Without it, a wrong unit would move both
            // sides of that comparison together.
            Assert.AreEqual(amcanTask.RetardationTimesFromUnit, "day");
            Assert.AreEqual(amcanTask.RetardationTimesToAutomatic, false);
            // 432000 min is 7200 h, which is 300 days. The stored value is that length in default
            // units, so it is compared through the converter.
            Assert.AreEqual(amcanTask.RetardationTimesTo, UnitsConverter.ConvertToDefaultUnits(amcanTask.RetardationTimesToUnit, 432000, null));
            // In the same way, this check pins the upper bound's unit to min, since the comparison
            // above uses whatever unit was loaded.
            Assert.AreEqual(amcanTask.RetardationTimesToUnit, "min");
            Assert.AreEqual(amcanTask.SampleTimesPerDecade, 3);
        }

        /// <summary>
        /// Loads a dynamic task with three intervals, written in the order Id 1, 3, 2, and checks
        /// them by position. The first interval has two interval load cases with step numbers and
        /// functions. The second adds fatigue and eigenvalue settings and a cycles function. The
        /// third holds an inactive interval load case. Most links asserted here are checked from
        /// both sides.
        /// </summary>
        [TestMethod]
        public void DeserializeAmTaskDynamic_FatigueEigenvalueILC()
        {
            // Unlike the first three tests, this project adds a Functions section after
            // SolutionParameters, holding the functions that the interval load cases and fatigue
            // settings point to.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<Data>");
            sb.AppendLine("    <Geometry />");
            sb.AppendLine("    <Tasks>");
            sb.AppendLine("      <AmTaskDynamic Id=\"1\" Name=\"Task\" AutomaticName=\"True\" ShowPointsInCourseFunction=\"False\">");
            // The Newmark method uses the NewmarkBeta and NewmarkGamma attributes rather than the
            // HHT-suffixed ones of the first test. Both damping coefficients are 0.8 here and are
            // not asserted.
            sb.AppendLine("        <DynamicSettings DynamicAnalysisMethod=\"Newmark\" NewmarkBeta=\"0.25\" NewmarkGamma=\"0.5\" DampingMassCoeff=\"0.8\" DampingStiffnessCoeff=\"0.8\" />");
            sb.AppendLine("        <Transport ImportResults=\"False\" ActivateBaseTemperature=\"False\" ActivateBaseHumidity=\"False\" />");
            sb.AppendLine("        <Intervals>");
            // This interval has no StartTime, StartStep or SortOrder. Loading must fall back to
            // defaults and still produce an interval with the asserted values.
            sb.AppendLine("          <Interval Id=\"1\" Name=\"First interval\" SolutionParameters=\"2\" IsActive=\"True\" IntegrationTime=\"0.005\" IntegrationTimeUnit=\"min\" SavingMode=\"SaveEachNthPlusLastOne\" NthStepToSave=\"2\">");
            // Three steps for the first interval, while the second and third use 8 and 6. The step
            // counts therefore tell the intervals apart, as do the interval multipliers 1.5, 3.1
            // and 1.
            sb.AppendLine("            <MultiplierDefinition MultiplierDefinitionByFunction=\"False\" NumberOfSteps=\"3\" ActivateIntervalMultiplier=\"True\" IntervalMultiplier=\"1.5\" />");
            sb.AppendLine("            <IntervalLoadCases>");
            // StepNumbersText "1,3" is parsed into the StepNumbers sequence 1, 3. Both the text
            // and the parsed values are asserted below.
            sb.AppendLine("              <IntervalLoadCase Id=\"3\" Name=\"Forces\" IsActive=\"True\" LoadCase=\"3\" Multiplier=\"1.5\" StepNumbersText=\"1,3\" Function=\"1\" />");
            // Load case 4 is referenced by all three intervals, so after loading AmLoadCases[4]
            // holds several interval load cases. The assertions only require that this one is
            // among them. Interval load case Id 4 also repeats in the other two intervals.
            sb.AppendLine("              <IntervalLoadCase Id=\"4\" Name=\"General\" IsActive=\"True\" LoadCase=\"4\" Multiplier=\"1.8\" StepNumbersText=\"1,2\" />");
            sb.AppendLine("            </IntervalLoadCases>");
            sb.AppendLine("          </Interval>");
            // Interval Id 3 is written second. It uses parameter set 1 and a 0.2 sec integration
            // time, with the unit given as sec this time.
            sb.AppendLine("          <Interval Id=\"3\" Name=\"Second interval\" SolutionParameters=\"1\" IsActive=\"True\" IntegrationTime=\"0.2\" IntegrationTimeUnit=\"sec\" SavingMode=\"SaveAll\">");
            // Eight steps with an interval multiplier of 3.1. These values differ from the first
            // interval's, so a mix-up between intervals would fail the assertions.
            sb.AppendLine("            <MultiplierDefinition MultiplierDefinitionByFunction=\"False\" NumberOfSteps=\"8\" ActivateIntervalMultiplier=\"True\" IntervalMultiplier=\"3.1\" />");
            // FunctionForCycles="3" points to the incremental AmFunction Id 3 below. The
            // assertions check the fatigue values and the function link. The Fatigue element's own
            // Activate attribute is not asserted.
            sb.AppendLine("            <Fatigue Activate=\"True\" FatigueInterval=\"Automatic\" NumberOfFatigueCycles=\"200\" FatigueCodLoadCoeff=\"20\" FunctionForCycles=\"3\" NumStepLoad=\"20\" NumStepApply=\"15\" NumStepUnload=\"10\" FatigueApply=\"Top\" />");
            // All nine attributes are asserted below. Activate is checked through the interval's
            // Eigenvalue property.
            sb.AppendLine("            <Eigenvalue Activate=\"True\" NumberOfEigenvalues=\"7\" MaxEigenvalError=\"1E-05\" MaxNumberSubspaceIterations=\"12\" SturmSequence=\"False\" MaxNumberJacobiIterations=\"12\" NumberProjectionVectors=\"14\" ShiftEigenvalues=\"1\" NormalizeEigenvectors=\"False\" />");
            sb.AppendLine("            <IntervalLoadCases>");
            // This Supports entry is the first interval load case of the second interval. It is
            // only counted, not inspected.
            sb.AppendLine("              <IntervalLoadCase Id=\"2\" Name=\"Supports\" IsActive=\"True\" LoadCase=\"2\" Multiplier=\"1\" StepNumbersText=\"1,3\" />");
            // This load case has a Function but no StepNumbersText. Only its function link is
            // asserted.
            sb.AppendLine("              <IntervalLoadCase Id=\"4\" Name=\"General\" IsActive=\"True\" LoadCase=\"4\" Multiplier=\"1\" Function=\"2\" />");
            sb.AppendLine("            </IntervalLoadCases>");
            sb.AppendLine("          </Interval>");
            // The third interval has no Fatigue or Eigenvalue element. Of its data, only
            // SavingMode, the load case count and the first entry's IsActive flag are asserted.
            sb.AppendLine("          <Interval Id=\"2\" Name=\"Third interval\" SolutionParameters=\"1\" IsActive=\"True\" IntegrationTime=\"0.2\" IntegrationTimeUnit=\"sec\" SavingMode=\"SaveAll\">");
            sb.AppendLine("            <MultiplierDefinition MultiplierDefinitionByFunction=\"False\" NumberOfSteps=\"6\" ActivateIntervalMultiplier=\"True\" IntervalMultiplier=\"1\" />");
            sb.AppendLine("            <IntervalLoadCases>");
            // IsActive is False on the first entry. An inactive interval load case still counts
            // toward the total of two asserted below.
            sb.AppendLine("              <IntervalLoadCase Id=\"1\" Name=\"Body force\" IsActive=\"False\" LoadCase=\"1\" Multiplier=\"1\" />");
            sb.AppendLine("              <IntervalLoadCase Id=\"4\" Name=\"General\" IsActive=\"True\" LoadCase=\"4\" Multiplier=\"1\" />");
            sb.AppendLine("            </IntervalLoadCases>");
            sb.AppendLine("          </Interval>");
            sb.AppendLine("        </Intervals>");
            sb.AppendLine("      </AmTaskDynamic>");
            sb.AppendLine("    </Tasks>");
            sb.AppendLine("    <LoadCases>");
            sb.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FF008000\" />");
            sb.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"False\" Color=\"#FF0000FF\" />");
            sb.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FFFF0000\" />");
            // Load case 4 is the only one with Multiplier 2 and ApplyInAllSubsteps True. These
            // load case values are not asserted, only the links to it.
            sb.AppendLine("      <AmLoadCase Id=\"4\" Name=\"General\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"2\" LoadType=\"General\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"True\" Color=\"#FFFFA500\" />");
            sb.AppendLine("    </LoadCases>");
            sb.AppendLine("    <SolutionParameters>");
            sb.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sb.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sb.AppendLine("      </AmParameters>");
            sb.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sb.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sb.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
            sb.AppendLine("      </AmParameters>");
            sb.AppendLine("    </SolutionParameters>");
            // Three functions are defined. Functions 1 and 2 carry the same two points and differ
            // only in Id and name.
            sb.AppendLine("    <Functions>");
            sb.AppendLine("      <AmFunction Id=\"1\" Name=\"Function\" FunctionType=\"Total\" CanChangeFunctionType=\"True\" IsDefinedByListOfCoords=\"True\">");
            sb.AppendLine("        <HorizontalSeries Name=\"x\" MustBeMonotone=\"False\">0; 1</HorizontalSeries>");
            sb.AppendLine("        <VerticalSeries Name=\"y\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0; 1</VerticalSeries>");
            sb.AppendLine("      </AmFunction>");
            sb.AppendLine("      <AmFunction Id=\"2\" Name=\"Function (2)\" FunctionType=\"Total\" CanChangeFunctionType=\"True\" IsDefinedByListOfCoords=\"True\">");
            sb.AppendLine("        <HorizontalSeries Name=\"x\" MustBeMonotone=\"False\">0; 1</HorizontalSeries>");
            sb.AppendLine("        <VerticalSeries Name=\"y\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0; 1</VerticalSeries>");
            sb.AppendLine("      </AmFunction>");
            // Function 3 is the cycles function used by the second interval's fatigue settings. It
            // is Incremental, and its HorizontalSeries has no Name attribute, unlike the other
            // two.
            sb.AppendLine("      <AmFunction Id=\"3\" Name=\"Function_for_Cycles_3\" FunctionType=\"Incremental\" CanChangeFunctionType=\"True\" IsDefinedByListOfCoords=\"True\">");
            sb.AppendLine("        <HorizontalSeries MustBeMonotone=\"False\">1; 2</HorizontalSeries>");
            sb.AppendLine("        <VerticalSeries Name=\"Number of cycles\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">1000; 1000</VerticalSeries>");
            sb.AppendLine("      </AmFunction>");
            sb.AppendLine("    </Functions>");
            sb.AppendLine("    <Layers>");
            sb.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" Color=\"#FF008000\" IsActive=\"True\" />");
            sb.AppendLine("    </Layers>");
            sb.AppendLine("  </Data>");
            // Dynamic matches the AmTaskDynamic element, as in the first test.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Dynamic;

            // Provedení deserializace, serializace a deserializace
            DeserializeHelper.DeserializeSerializeDeserialize(sb);

            Assert.AreEqual(DataCenter.Instance.AmTasks.Count, 1);

            // Ověření AmTaskDynamic
            AmTaskDynamic amTask = DataCenter.Instance.AmTasks[1] as AmTaskDynamic;
            // The XML defines three intervals. The count guards the indexed access below.
            Assert.AreEqual(amTask.Intervals.Count, 3);

            // Index 0 holds the interval written first in the XML, Id 1.
            AmInterval interval1 = amTask.Intervals[0];
            Assert.AreEqual(interval1.Id, 1);
            Assert.AreEqual(interval1.Name, "First interval");
            // Only this interval refers to parameter set 2, the Arc-Length set, while the other
            // two use set 1. A reload that linked every interval to the first set would fail here.
            Assert.AreEqual(interval1.Parameters, DataCenter.Instance.AmParameters[2]);
            // Links are checked in both directions. The interval must point to parameter set 2,
            // and that set must list the interval back, so both sides are rebuilt on load.
            Assert.IsTrue(DataCenter.Instance.AmParameters[2].Intervals.Contains(interval1));
            Assert.IsTrue(interval1.IsActive);
            Assert.AreEqual(interval1.IntegrationTimeUnit, "min");
            // 0.005 min is 0.3 s. The comparison goes through the converter because the property
            // holds the converted value, not 0.005.
            Assert.AreEqual(interval1.IntegrationTime, UnitsConverter.ConvertToDefaultUnits(interval1.IntegrationTimeUnit, 0.005, null));
            // SaveEachNthPlusLastOne goes with NthStepToSave 2. Both come from attributes of the
            // Interval element itself.
            Assert.AreEqual(interval1.SavingMode, SavingMode.SaveEachNthPlusLastOne);
            Assert.AreEqual(interval1.NthStepToSave, 2);
            Assert.AreEqual(interval1.MultiplierDefinitionByFunction, false);
            Assert.AreEqual(interval1.NumberOfSteps, 3);
            Assert.AreEqual(interval1.ActivateIntervalMultiplier, true);
            Assert.AreEqual(interval1.IntervalMultiplier, 1.5);
            Assert.AreEqual(interval1.Eigenvalue, false); // První interval tento parametr nemá
            // Two load cases must survive, in XML order: Id 3 first, then Id 4.
            Assert.AreEqual(interval1.IntervalLoadCases.Count, 2);

            // Index 0 is the Forces entry, Id 3, written first in this interval.
            AmIntervalLoadCase interval1ILC1 = interval1.IntervalLoadCases[0];
            Assert.AreEqual(interval1ILC1.Id, 3);
            Assert.AreEqual(interval1ILC1.Name, "Forces");
            Assert.AreEqual(interval1ILC1.IsActive, true);
            Assert.AreEqual(interval1ILC1.LoadCase, DataCenter.Instance.AmLoadCases[3]);
            // The load case collection must list this interval load case back. A broken back-link
            // would leave the load case unaware of its use.
            Assert.IsTrue(DataCenter.Instance.AmLoadCases[3].IntervalLoadCases.Contains(interval1ILC1));
            // The interval load case multiplier 1.5 comes from the IntervalLoadCase element. The
            // Forces load case's own Multiplier is 1 and stays separate.
            Assert.AreEqual(interval1ILC1.Multiplier, 1.5);
            // StepNumbersText keeps the text exactly as written, with no space after the comma.
            Assert.AreEqual(interval1ILC1.StepNumbersText, "1,3");
            // ElementAt comes from System.Linq, so StepNumbers only has to be enumerable. The
            // values 1 and 3 are checked by position.
            Assert.AreEqual(interval1ILC1.StepNumbers.ElementAt(0), 1);
            Assert.AreEqual(interval1ILC1.StepNumbers.ElementAt(1), 3);
            // The Function attribute 1 links this entry to the first function. An interval load
            // case does not need a Function attribute, as the next entry shows.
            Assert.AreEqual(interval1ILC1.Function, DataCenter.Instance.AmFunctions[1]);
            // The function must record this interval load case as a parent. This is the reverse
            // link to the Function attribute.
            Assert.IsTrue(DataCenter.Instance.AmFunctions[1].ParentIntervalLoadCases.Contains(interval1ILC1));

            // The second entry, Id 4, references the General load case, which the other two
            // intervals also reference.
            AmIntervalLoadCase interval1ILC2 = interval1.IntervalLoadCases[1];
            Assert.AreEqual(interval1ILC2.Id, 4);
            Assert.AreEqual(interval1ILC2.Name, "General");
            Assert.AreEqual(interval1ILC2.IsActive, true);
            Assert.AreEqual(interval1ILC2.LoadCase, DataCenter.Instance.AmLoadCases[4]);
            Assert.IsTrue(DataCenter.Instance.AmLoadCases[4].IntervalLoadCases.Contains(interval1ILC2));
            // 1.8 is read from this entry's Multiplier attribute. The General load case's own
            // Multiplier of 2 must not take its place.
            Assert.AreEqual(interval1ILC2.Multiplier, 1.8);
            Assert.AreEqual(interval1ILC2.StepNumbersText, "1,2");
            Assert.AreEqual(interval1ILC2.StepNumbers.ElementAt(0), 1);
            // The second interval load case has no Function attribute, so no function link is
            // asserted for it.
            Assert.AreEqual(interval1ILC2.StepNumbers.ElementAt(1), 2);
            // Function neobsahuje

            AmInterval interval2 = amTask.Intervals[1];
            // Id 3 at index 1 confirms that the list follows the order of the XML elements.
            Assert.AreEqual(interval2.Id, 3);
            // The second interval points to parameter set 1. Unlike the first interval, only this
            // side of the link is asserted.
            Assert.AreEqual(interval2.Parameters, DataCenter.Instance.AmParameters[1]);
            Assert.AreEqual(interval2.IsActive, true);
            Assert.AreEqual(interval2.Name, "Second interval");
            Assert.AreEqual(interval2.MultiplierDefinitionByFunction, false);
            Assert.AreEqual(interval2.NumberOfSteps, 8);
            Assert.AreEqual(interval2.ActivateIntervalMultiplier, true);
            Assert.AreEqual(interval2.IntervalMultiplier, 3.1);
            // FatigueInterval, the cycle count and FatigueCodLoadCoeff come from the Fatigue child
            // element of the Id 3 interval.
            Assert.AreEqual(interval2.FatigueInterval, FatigueInterval.Automatic);
            Assert.AreEqual(interval2.NumberOfFatigueCycles, 200);
            Assert.AreEqual(interval2.FatigueCodLoadCoeff, 20);
            // FunctionForCycles points to function 3, and function 3 must list this interval among
            // its parent intervals.
            Assert.AreEqual(interval2.FunctionForCycles, DataCenter.Instance.AmFunctions[3]);
            Assert.IsTrue(DataCenter.Instance.AmFunctions[3].ParentIntervals.Contains(interval2));
            // The three step counts 20, 15 and 10 differ, so the load, apply and unload properties
            // are each tied to their own attribute.
            Assert.AreEqual(interval2.NumStepLoad, 20);
            Assert.AreEqual(interval2.NumStepApply, 15);
            Assert.AreEqual(interval2.NumStepUnload, 10);
            // FatigueApply="Top" in the XML maps to the FatigueMode enum, whose type name differs
            // from the attribute name.
            Assert.AreEqual(interval2.FatigueApply, FatigueMode.Top);
            // Eigenvalue follows the Activate attribute of the Eigenvalue element. The first
            // interval has no such element and yields false.
            Assert.AreEqual(interval2.Eigenvalue, true);
            Assert.AreEqual(interval2.NumberOfEigenvalues, 7);
            // 1E-05 in the XML and 0.00001 here are the same double literal, so exact equality
            // holds after parsing.
            Assert.AreEqual(interval2.MaxEigenvalError, 0.00001);
            Assert.AreEqual(interval2.MaxNumberSubspaceIterations, 12);
            Assert.AreEqual(interval2.SturmSequence, false);
            Assert.AreEqual(interval2.MaxNumberJacobiIterations, 12);
            Assert.AreEqual(interval2.NumberProjectionVectors, 14);
            // ShiftEigenvalues is written as the integer 1 in the XML and compared with the
            // literal 1.
            Assert.AreEqual(interval2.ShiftEigenvalues, 1);
            Assert.AreEqual(interval2.NormalizeEigenvectors, false);
            // Only the second load case is inspected, for its link to function 2.
            Assert.AreEqual(interval2.IntervalLoadCases.Count, 2);
            // Index 1 is the General entry with Function="2". The Supports entry at index 0 is
            // left unchecked.
            AmIntervalLoadCase interval2ILC2 = interval2.IntervalLoadCases[1];
            Assert.AreEqual(interval2ILC2.Function, DataCenter.Instance.AmFunctions[2]);
            Assert.IsTrue(DataCenter.Instance.AmFunctions[2].ParentIntervalLoadCases.Contains(interval2ILC2));

            // The intervals keep document order, not Id order. The XML lists Ids 1, 3, 2, so the
            // third entry here has Id 2, just as the second entry above has Id 3.
            AmInterval interval3 = amTask.Intervals[2];
            Assert.AreEqual(interval3.SavingMode, SavingMode.SaveAll); // Ostatní se nedeserializují, jelikož vkládaný Interval v deserializovaném Parameters vypadá následovně: <Interval Id = "2" />
            // The inactive Body force entry and the General entry both survive, giving a count of
            // 2.
            Assert.AreEqual(interval3.IntervalLoadCases.Count, 2);
            // An inactive interval load case must stay inactive and must keep its position as the
            // first entry.
            Assert.AreEqual(interval3.IntervalLoadCases[0].IsActive, false);
        }

        /// <summary>
        /// Loads a creep task that imports transport results from files. Its second interval has a
        /// TransportImportSection with EachStep import and a temperature time window given in week
        /// and hour units.
        /// </summary>
        [TestMethod]
        public void DeserializeAmTaskCreep_TransportImportSection()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<Data>");
            sb.AppendLine("    <Geometry />");
            sb.AppendLine("    <Tasks>");
            sb.AppendLine("      <AmTaskCreep Id=\"1\" Name=\"Task\" AutomaticName=\"True\" ShowPointsInCourseFunction=\"False\">");
            // Both retardation bounds are automatic, and the XML gives neither the From or To
            // value nor their units.
            sb.AppendLine("        <CreepSettings RetardationTimesPerDecade=\"2\" RetardationTimesFromAutomatic=\"True\" RetardationTimesToAutomatic=\"True\" SampleTimesPerDecade=\"2\" />");
            // ImportResults is True here, so the file paths, time unit and interval counts are
            // read rather than left at their defaults.
            sb.AppendLine("        <Transport ImportResults=\"True\" ImportResultFile=\"..\\Thermal_Results.thw\" ImportGeometryFile=\"..\\Thermal_Results.bin\" TimeUnit=\"sec\" ActivateBaseTemperature=\"False\" ActivateBaseHumidity=\"False\" ActivateCreepMaterials=\"True\" NumberOfIntervalsTemperature=\"29\" NumberOfIntervalsHumidity=\"39\" />");
            sb.AppendLine("        <Intervals>");
            // The first interval has no IntervalLoadCases element and no StartTime. It is reloaded
            // as part of the task all the same.
            sb.AppendLine("          <Interval Id=\"1\" Name=\"Interval 1\" SolutionParameters=\"1\" IsActive=\"True\" SavingMode=\"SaveAll\">");
            // This MultiplierDefinition also carries ActivateStepMultiplier False, which the
            // earlier tests do not set.
            sb.AppendLine("            <MultiplierDefinition MultiplierDefinitionByFunction=\"False\" NumberOfSteps=\"5\" ActivateStepMultiplier=\"False\" ActivateIntervalMultiplier=\"True\" IntervalMultiplier=\"1\" />");
            sb.AppendLine("          </Interval>");
            sb.AppendLine("          <Interval Id=\"2\" Name=\"Interval 2\" SolutionParameters=\"1\" IsActive=\"True\" SavingMode=\"SaveAll\">");
            sb.AppendLine("            <MultiplierDefinition MultiplierDefinitionByFunction=\"False\" NumberOfSteps=\"5\" ActivateStepMultiplier=\"False\" ActivateIntervalMultiplier=\"True\" IntervalMultiplier=\"1\" />");
            // The start and end times use different units, week and hour. 369.6 hour is 15.4 days,
            // which is 2.2 weeks.
            sb.AppendLine("            <TransportImportSection TransportImport=\"EachStep\" ApplyTemperatureToReinforcement=\"False\" TemperatureDifferentTimeActive=\"True\" TemperatureDifferentStartTime=\"1.3\" TemperatureDifferentStartTimeUnit=\"week\" TemperatureDifferentEndTime=\"369.6\" TemperatureDifferentEndTimeUnit=\"hour\" />");
            sb.AppendLine("            <IntervalLoadCases>");
            sb.AppendLine("              <IntervalLoadCase Id=\"4\" Name=\"Temperature\" IsActive=\"True\" LoadCase=\"4\" Multiplier=\"1\" />");
            sb.AppendLine("            </IntervalLoadCases>");
            sb.AppendLine("          </Interval>");
            sb.AppendLine("        </Intervals>");
            sb.AppendLine("      </AmTaskCreep>");
            sb.AppendLine("    </Tasks>");
            sb.AppendLine("    <LoadCases>");
            // Only the Temperature load case is defined, matching the single interval load case of
            // the second interval.
            sb.AppendLine("      <AmLoadCase Id=\"4\" Name=\"Temperature\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Temperature\" LoadCategory=\"Temperature\" ApplyInAllSubsteps=\"False\" Color=\"#FFFFA500\" />");
            sb.AppendLine("    </LoadCases>");
            sb.AppendLine("    <SolutionParameters>");
            sb.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sb.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sb.AppendLine("      </AmParameters>");
            sb.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sb.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sb.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
            sb.AppendLine("      </AmParameters>");
            sb.AppendLine("    </SolutionParameters>");
            sb.AppendLine("    <Layers>");
            sb.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" Color=\"#FF008000\" IsActive=\"True\" />");
            sb.AppendLine("    </Layers>");
            sb.AppendLine("  </Data>");
            // Creep matches the AmTaskCreep element.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Creep;

            // Provedení deserializace, serializace a deserializace
            DeserializeHelper.DeserializeSerializeDeserialize(sb);

            // Only the task count is asserted. The test passes when the import and transport
            // section survive the save and reload without error.
            Assert.AreEqual(DataCenter.Instance.AmTasks.Count, 1);
        }

        /// <summary>
        /// Loads a static task whose second interval has four construction process rows, which
        /// change or reset element types before given steps. The project includes two beam and two
        /// reinforcing bar element types, their concrete and reinforcement materials, and the
        /// functions those refer to, so the rows have element types to point to. Each row's Id,
        /// ActivateRow flag, base type, action, target type and step are asserted, and every
        /// element type a row names must list the row back.
        /// </summary>
        [TestMethod]
        public void DeserializeAmTaskStatic_ConstructionProcesses()
        {
            // This project adds ElementTypes and Materials sections before Tasks and a Functions
            // section after SolutionParameters.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<Data>");
            sb.AppendLine("    <Geometry />");
            sb.AppendLine("    <ElementTypes>");
            // BeamType Id 1 uses material 1, the concrete. Beam Id 3 below differs from it only in
            // Id, name and color, and is the target type of rows 1 and 4.
            sb.AppendLine("      <BeamType Id=\"1\" Name=\"Beam\" Flag=\"1\" AutomaticName=\"True\" Description=\"\" Color=\"#FF0000FF\" TargetGmType=\"Solid\" Material=\"1\" PreferredFeType=\"CCIsoBrick8x\" Linearity=\"Linear\" GammaRef=\"0\" GammaCoef=\"0\" PrepareCalculation=\"False\" InitialStrain=\"Default\" InitialStress=\"Default\" IgnoreNegativeJacobian=\"False\" IgnoreElementTypeException=\"False\" FEMeshQuadratic=\"False\" FEMeshStructured=\"True\" SubtypeInt=\"0\" UserDefinedSubtype=\"\">");
            sb.AppendLine("        <Geometry3D />");
            sb.AppendLine("      </BeamType>");
            // ReinforcingBarType Id 2 uses material 2 and points to function 2 through
            // FunctionForBondStrength. Bar Id 4 below points to function 3 instead.
            sb.AppendLine("      <ReinforcingBarType Id=\"2\" Name=\"Bar\" Flag=\"1\" AutomaticName=\"True\" Description=\"\" Color=\"#FFA52A2A\" TargetGmType=\"Curve\" Material=\"2\" Linearity=\"Linear\" GammaRef=\"0\" GammaCoef=\"0\" PrepareCalculation=\"False\" InitialStrain=\"Default\" InitialStress=\"Default\" IgnoreNegativeJacobian=\"False\" IgnoreElementTypeException=\"False\" FEMeshQuadratic=\"False\" FEMeshStructured=\"True\" SubtypeInt=\"0\" UserDefinedSubtype=\"\" ReBondType=\"Bond\" IsCalculator=\"True\">");
            sb.AppendLine("        <MinimumLength Value=\"1\" Unit=\"mm\" />");
            sb.AppendLine("        <GeometryCable>");
            // 113.097335529233 mm² equals π·6², the area for the 12 mm ProfileDiameter below. The
            // ReinforcementPerimeter of 37.6991118430775 mm equals π·12.
            sb.AppendLine("          <CrossSectionArea Value=\"113.097335529233\" Unit=\"mm^2\" />");
            sb.AppendLine("          <SlipUnloadCoefficient Value=\"2.1\" Unit=\"MPa\" />");
            sb.AppendLine("          <WobbleCoefficient Value=\"0.0001\" />");
            sb.AppendLine("          <FrictionCoefficient Value=\"0.1\" />");
            sb.AppendLine("          <FrictionConstant Value=\"0.01\" Unit=\"MN/m\" />");
            sb.AppendLine("          <DeviatorRadius Value=\"0.1\" Unit=\"m\" />");
            sb.AppendLine("          <AnchorType Value=\"Both\" />");
            sb.AppendLine("          <BarEnd Value=\"FixedStart\" />");
            sb.AppendLine("          <MaxBondStrength Value=\"10.458\" Unit=\"MPa\" />");
            sb.AppendLine("          <FunctionForBondStrength Value=\"2\" />");
            sb.AppendLine("          <ReinforcementPerimeter Value=\"37.6991118430775\" Unit=\"mm\" />");
            sb.AppendLine("        </GeometryCable>");
            sb.AppendLine("        <NumProfiles Value=\"1\" />");
            sb.AppendLine("        <ProfileDiameter Value=\"12\" Unit=\"mm\" />");
            sb.AppendLine("        <IsEmbeddedReinforcement Value=\"True\" />");
            sb.AppendLine("        <IsEmbedShortBars Value=\"True\" />");
            sb.AppendLine("      </ReinforcingBarType>");
            sb.AppendLine("      <BeamType Id=\"3\" Name=\"Beam (2)\" Flag=\"1\" AutomaticName=\"True\" Description=\"\" Color=\"#FFFF00FF\" TargetGmType=\"Solid\" Material=\"1\" PreferredFeType=\"CCIsoBrick8x\" Linearity=\"Linear\" GammaRef=\"0\" GammaCoef=\"0\" PrepareCalculation=\"False\" InitialStrain=\"Default\" InitialStress=\"Default\" IgnoreNegativeJacobian=\"False\" IgnoreElementTypeException=\"False\" FEMeshQuadratic=\"False\" FEMeshStructured=\"True\" SubtypeInt=\"0\" UserDefinedSubtype=\"\">");
            sb.AppendLine("        <Geometry3D />");
            sb.AppendLine("      </BeamType>");
            // Bar Id 4 is the target type of row 3. It differs from bar 2 in name, color and bond
            // strength function.
            sb.AppendLine("      <ReinforcingBarType Id=\"4\" Name=\"Bar (2)\" Flag=\"1\" AutomaticName=\"True\" Description=\"\" Color=\"#FFFF6347\" TargetGmType=\"Curve\" Material=\"2\" Linearity=\"Linear\" GammaRef=\"0\" GammaCoef=\"0\" PrepareCalculation=\"False\" InitialStrain=\"Default\" InitialStress=\"Default\" IgnoreNegativeJacobian=\"False\" IgnoreElementTypeException=\"False\" FEMeshQuadratic=\"False\" FEMeshStructured=\"True\" SubtypeInt=\"0\" UserDefinedSubtype=\"\" ReBondType=\"Bond\" IsCalculator=\"True\">");
            sb.AppendLine("        <MinimumLength Value=\"1\" Unit=\"mm\" />");
            sb.AppendLine("        <GeometryCable>");
            sb.AppendLine("          <CrossSectionArea Value=\"113.097335529233\" Unit=\"mm^2\" />");
            sb.AppendLine("          <SlipUnloadCoefficient Value=\"2.1\" Unit=\"MPa\" />");
            sb.AppendLine("          <WobbleCoefficient Value=\"0.0001\" />");
            sb.AppendLine("          <FrictionCoefficient Value=\"0.1\" />");
            sb.AppendLine("          <FrictionConstant Value=\"0.01\" Unit=\"MN/m\" />");
            sb.AppendLine("          <DeviatorRadius Value=\"0.1\" Unit=\"m\" />");
            sb.AppendLine("          <AnchorType Value=\"Both\" />");
            sb.AppendLine("          <BarEnd Value=\"FixedStart\" />");
            sb.AppendLine("          <MaxBondStrength Value=\"10.458\" Unit=\"MPa\" />");
            sb.AppendLine("          <FunctionForBondStrength Value=\"3\" />");
            sb.AppendLine("          <ReinforcementPerimeter Value=\"37.6991118430775\" Unit=\"mm\" />");
            sb.AppendLine("        </GeometryCable>");
            sb.AppendLine("        <NumProfiles Value=\"1\" />");
            sb.AppendLine("        <ProfileDiameter Value=\"12\" Unit=\"mm\" />");
            sb.AppendLine("        <IsEmbeddedReinforcement Value=\"True\" />");
            sb.AppendLine("        <IsEmbedShortBars Value=\"True\" />");
            sb.AppendLine("      </ReinforcingBarType>");
            sb.AppendLine("    </ElementTypes>");
            // The concrete and reinforcement materials carry full generator, sub-generator and
            // parameter sets. Of these, only the count of each material kind is asserted.
            sb.AppendLine("    <Materials>");
            // ElementTypes="1, 3" lists the two beam types, and each of them names this material
            // through Material="1". The relation is therefore written from both sides in the XML.
            sb.AppendLine("      <ConcreteMaterial Id=\"1\" Name=\"Concrete\" Flag=\"1\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" Color=\"#FF808080\" ElementTypes=\"1, 3\">");
            sb.AppendLine("        <Generator Name=\"EuroCode 2\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\">");
            sb.AppendLine("          <EnumParameter Name=\"StrengthClass\" Value=\"12/15\" />");
            sb.AppendLine("          <EnumParameter Name=\"GenerateFor\" Value=\"Design\" />");
            sb.AppendLine("        </Generator>");
            sb.AppendLine("        <SubGenerators>");
            sb.AppendLine("          <SubGenerator Name=\"GFf\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" SubName=\"GFf\">");
            sb.AppendLine("            <EnumParameter Name=\"FibresType\" Value=\"BC48\" />");
            sb.AppendLine("            <EnumParameter Name=\"BarChip48StrengthClass\" Value=\"C25/30\" />");
            sb.AppendLine("            <EnumParameter Name=\"BarChip48FibresWeight\" Value=\"2.5\" />");
            sb.AppendLine("            <EnumParameter Name=\"Dramix5dStrengthClass\" Value=\"C40/50\" />");
            sb.AppendLine("            <EnumParameter Name=\"Dramix5dFibresWeight\" Value=\"20\" />");
            sb.AppendLine("            <EnumParameter Name=\"HookedEndSteelStrengthClass\" Value=\"C25/30\" />");
            sb.AppendLine("            <EnumParameter Name=\"HookedEndSteelFibresWeight\" Value=\"20\" />");
            sb.AppendLine("            <RealParameter Name=\"G_Ff\" Value=\"0\" Unit=\"N/mm\" />");
            sb.AppendLine("          </SubGenerator>");
            sb.AppendLine("          <SubGenerator Name=\"Generate_Parameters_for_aggregate_type\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" SubName=\"ConcreteTempDep\">");
            sb.AppendLine("            <EnumParameter Name=\"Aggregate_type\" Value=\"Siliceous\" />");
            sb.AppendLine("          </SubGenerator>");
            sb.AppendLine("        </SubGenerators>");
            sb.AppendLine("        <EnumParameter Name=\"Material_Prototype\" Value=\"CC3DNonLinCementitious2\" />");
            sb.AppendLine("        <RealParameter Name=\"Young's modulus\" Value=\"27\" Unit=\"GPa\" />");
            sb.AppendLine("        <RealParameter Name=\"Poisson's ratio\" Value=\"0.2\" />");
            sb.AppendLine("        <RealParameter Name=\"Tension strength Ft\" Value=\"0.733333333333333\" Unit=\"MPa\" />");
            sb.AppendLine("        <RealParameter Name=\"Compression strength Fc\" Value=\"-8\" Unit=\"MPa\" />");
            sb.AppendLine("        <RealParameter Name=\"Fracture energy Gf\" Value=\"1.83333333333333E-05\" Unit=\"MN/m\" />");
            sb.AppendLine("        <RealParameter Name=\"G_Ff\" Value=\"1.7\" Unit=\"N/mm\" />");
            sb.AppendLine("        <RealParameter Name=\"w_f\" Value=\"3.5\" Unit=\"mm\" />");
            sb.AppendLine("        <GeneratorParameter Name=\"Generate_GFf\" SubGenerator=\"GFf\" GeneratorSubName=\"GFf\" />");
            sb.AppendLine("        <RealParameter Name=\"Fixed crack\" Value=\"1\" />");
            sb.AppendLine("        <BoolParameter Name=\"Activate crack spacing\" Value=\"False\" />");
            sb.AppendLine("        <RealParameter Name=\"Crack_Spacing\" Value=\"0.05\" Unit=\"m\" />");
            sb.AppendLine("        <BoolParameter Name=\"Activate crack spacing min\" Value=\"False\" />");
            sb.AppendLine("        <RealParameter Name=\"Crack spacing min\" Value=\"0.01\" Unit=\"m\" />");
            sb.AppendLine("        <BoolParameter Name=\"Activate tension stiffening\" Value=\"False\" />");
            sb.AppendLine("        <RealParameter Name=\"Tension stiffening\" Value=\"0.4\" />");
            sb.AppendLine("        <BoolParameter Name=\"Activate aggregate interlock\" Value=\"True\" />");
            sb.AppendLine("        <RealParameter Name=\"Agg size\" Value=\"0.02\" Unit=\"m\" />");
            sb.AppendLine("        <BoolParameter Name=\"Activate shear factor\" Value=\"False\" />");
            sb.AppendLine("        <RealParameter Name=\"Shear factor\" Value=\"20\" />");
            sb.AppendLine("        <BoolParameter Name=\"Activate unloading factor\" Value=\"False\" />");
            sb.AppendLine("        <RealParameter Name=\"Unloading factor\" Value=\"0\" />");
            sb.AppendLine("        <RealParameter Name=\"Plastic strain EPS CP\" Value=\"-0.00147551447958879\" />");
            sb.AppendLine("        <RealParameter Name=\"Onset of crushing Fc0\" Value=\"-1.54\" Unit=\"MPa\" />");
            sb.AppendLine("        <RealParameter Name=\"Critical comp disp Wd\" Value=\"-0.0005\" Unit=\"m\" />");
            sb.AppendLine("        <RealParameter Name=\"Fc reduction\" Value=\"0.5\" />");
            sb.AppendLine("        <BoolParameter Name=\"Activate crush band min\" Value=\"False\" />");
            sb.AppendLine("        <RealParameter Name=\"Crush band min\" Value=\"0.3\" Unit=\"m\" />");
            sb.AppendLine("        <RealParameter Name=\"Excentricity EXC\" Value=\"0.52\" />");
            sb.AppendLine("        <RealParameter Name=\"Dir of pl flow BETA\" Value=\"0\" />");
            sb.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"0.0023\" Unit=\"kton/m^3\" />");
            sb.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
            sb.AppendLine("        <BoolParameter Name=\"Activate substepping\" Value=\"False\" />");
            sb.AppendLine("        <RealParameter Name=\"Substeps per Ft\" Value=\"3\" />");
            sb.AppendLine("        <RealParameter Name=\"Max substeps\" Value=\"20\" />");
            sb.AppendLine("        <BoolParameter Name=\"Limit tau crack\" Value=\"False\" />");
            sb.AppendLine("        <RealParameter Name=\"Radial cracks\" Value=\"10\" />");
            sb.AppendLine("        <RealParameter Name=\"Beta fatigue\" Value=\"0.06\" />");
            sb.AppendLine("        <RealParameter Name=\"Ksi fatigue\" Value=\"0.0001\" />");
            sb.AppendLine("        <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"Generate_Parameters_for_aggregate_type\" GeneratorSubName=\"ConcreteTempDep\" />");
            sb.AppendLine("        <FunctionParameter Name=\"Function_for_E\" />");
            sb.AppendLine("        <FunctionParameter Name=\"Function_for_FT\" />");
            sb.AppendLine("        <FunctionParameter Name=\"Function_for_FC\" />");
            sb.AppendLine("        <FunctionParameter Name=\"Function_for_FC0\" />");
            sb.AppendLine("        <FunctionParameter Name=\"Function_for_WD\" />");
            sb.AppendLine("        <FunctionParameter Name=\"Function for EPS CP\" />");
            sb.AppendLine("        <FunctionParameter Name=\"Function_for_GF\" />");
            sb.AppendLine("        <FunctionParameter Name=\"Function_for_EPS_T\" />");
            sb.AppendLine("      </ConcreteMaterial>");
            // ElementTypes="2, 4" matches the two bar types, which both give Material="2".
            sb.AppendLine("      <ReinforcementMaterial Id=\"2\" Name=\"Reinforcement\" Flag=\"1\" Prototype=\"CCReinforcement\" IsModified=\"False\" Color=\"#FF008000\" ElementTypes=\"2, 4\">");
            sb.AppendLine("        <Generator Name=\"EuroCode 2\" Prototype=\"CCReinforcement\" IsModified=\"False\">");
            sb.AppendLine("          <EnumParameter Name=\"Type of reinforcement\" Value=\"Bar\" />");
            sb.AppendLine("          <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />");
            sb.AppendLine("          <RealParameter Name=\"Characteristic yield strength f_yk\" Value=\"500\" Unit=\"MPa\" />");
            sb.AppendLine("          <EnumParameter Name=\"Class of reinforcement\" Value=\"A\" />");
            sb.AppendLine("          <RealParameter Name=\"Epsilon u_k\" Value=\"0.025\" />");
            sb.AppendLine("          <RealParameter Name=\"Parameter k\" Value=\"1.05\" />");
            sb.AppendLine("          <EnumParameter Name=\"GenerateFor\" Value=\"Design\" />");
            sb.AppendLine("        </Generator>");
            sb.AppendLine("        <SubGenerators>");
            sb.AppendLine("          <SubGenerator Name=\"ReinfTempDep\" Prototype=\"CCReinforcement\" IsModified=\"False\" SubName=\"ReinfTempDep\">");
            sb.AppendLine("            <EnumParameter Name=\"Reinf_type\" Value=\"hot_rolled_steel\" />");
            sb.AppendLine("          </SubGenerator>");
            sb.AppendLine("        </SubGenerators>");
            sb.AppendLine("        <EnumParameter Name=\"Type of reinforcement\" Value=\"Bar\" />");
            sb.AppendLine("        <EnumParameter Name=\"Material_Prototype\" Value=\"CCReinforcement\" />");
            sb.AppendLine("        <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />");
            // The reinforcement material refers to function 1, and the bar types refer to
            // functions 2 and 3. These cross-references must resolve on load.
            sb.AppendLine("        <FunctionParameter Name=\"Reinf_function\" Function=\"1\" />");
            sb.AppendLine("        <RealParameter Name=\"Bauschinger exp R\" Value=\"0.7\" />");
            sb.AppendLine("        <RealParameter Name=\"Menegotto Pinto C1\" Value=\"500\" Unit=\"MN/m^2\" />");
            sb.AppendLine("        <RealParameter Name=\"Menegotto Pinto C2\" Value=\"50\" />");
            sb.AppendLine("        <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"ReinfTempDep\" GeneratorSubName=\"ReinfTempDep\" />");
            sb.AppendLine("        <FunctionParameter Name=\"Function_for_F_Multiplier\" />");
            sb.AppendLine("        <FunctionParameter Name=\"Function_for_Reinf_EPS_T\" />");
            sb.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"7850\" Unit=\"kg/m^3\" />");
            sb.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
            sb.AppendLine("        <BoolParameter Name=\"Active_in_Compresion\" Value=\"True\" />");
            sb.AppendLine("        <EnumParameter Name=\"Geometrical_Non-Linearity\" Value=\"Linear\" />");
            sb.AppendLine("      </ReinforcementMaterial>");
            sb.AppendLine("    </Materials>");
            sb.AppendLine("    <Tasks>");
            // The static task has no DynamicSettings. Only a Transport element, with import and
            // base values switched off, comes before its intervals.
            sb.AppendLine("      <AmTaskStatic Id=\"1\" Name=\"Task\" AutomaticName=\"True\" ShowPointsInCourseFunction=\"False\">");
            sb.AppendLine("        <Transport ImportResults=\"False\" ActivateBaseTemperature=\"False\" ActivateBaseHumidity=\"False\" />");
            sb.AppendLine("        <Intervals>");
            sb.AppendLine("          <Interval Id=\"1\" Name=\"Interval 1\" SolutionParameters=\"1\" IsActive=\"True\" SavingMode=\"SaveAll\">");
            sb.AppendLine("            <MultiplierDefinition MultiplierDefinitionByFunction=\"False\" NumberOfSteps=\"5\" ActivateStepMultiplier=\"False\" ActivateIntervalMultiplier=\"True\" IntervalMultiplier=\"1\" />");
            sb.AppendLine("            <IntervalLoadCases>");
            sb.AppendLine("              <IntervalLoadCase Id=\"1\" Name=\"Body force\" IsActive=\"True\" LoadCase=\"1\" Multiplier=\"1\" />");
            sb.AppendLine("            </IntervalLoadCases>");
            sb.AppendLine("          </Interval>");
            // Interval 2 pairs its single Supports load case with the construction process block
            // below.
            sb.AppendLine("          <Interval Id=\"2\" Name=\"Interval 2\" SolutionParameters=\"1\" IsActive=\"True\" SavingMode=\"SaveAll\">");
            sb.AppendLine("            <MultiplierDefinition MultiplierDefinitionByFunction=\"False\" NumberOfSteps=\"5\" ActivateStepMultiplier=\"False\" ActivateIntervalMultiplier=\"True\" IntervalMultiplier=\"1\" />");
            sb.AppendLine("            <IntervalLoadCases>");
            sb.AppendLine("              <IntervalLoadCase Id=\"2\" Name=\"Supports\" IsActive=\"True\" LoadCase=\"2\" Multiplier=\"1\" />");
            sb.AppendLine("            </IntervalLoadCases>");
            // The block holds four rows written in Id order 1 to 4, which is the order the
            // assertions expect by index.
            sb.AppendLine("            <IntervalConstructionProcesses Activate=\"True\">");
            // Element type Ids are shared across beam and bar types. Ids 1 and 3 are beams and Ids
            // 2 and 4 are bars, so ElementTypes[n] below is looked up by these Ids regardless of
            // kind.
            sb.AppendLine("              <IntervalConstructionProcess Id=\"1\" ActivateRow=\"True\" ElementType=\"1\" Action=\"ChangeElementTypeAndReset\" AnotherElementType=\"3\" DoBeforeStep=\"3\" />");
            // An inactive row with a Reset action and no AnotherElementType. It must still load
            // and keep its Id, ActivateRow and step.
            sb.AppendLine("              <IntervalConstructionProcess Id=\"2\" ActivateRow=\"False\" ElementType=\"1\" Action=\"Reset\" DoBeforeStep=\"2\" />");
            // Row 3 is the only row that starts from a bar type: bar 2 becomes bar 4, with a
            // reset, before step 1.
            sb.AppendLine("              <IntervalConstructionProcess Id=\"3\" ActivateRow=\"True\" ElementType=\"2\" Action=\"ChangeElementTypeAndReset\" AnotherElementType=\"4\" DoBeforeStep=\"1\" />");
            // Row 4 repeats row 1's pair of element types 1 and 3 with a different action and
            // step, and shares step 2 with row 2. Rows are therefore neither merged by element
            // type pair nor by step, as the count of four below requires.
            sb.AppendLine("              <IntervalConstructionProcess Id=\"4\" ActivateRow=\"False\" ElementType=\"1\" Action=\"ChangeElementType\" AnotherElementType=\"3\" DoBeforeStep=\"2\" />");
            sb.AppendLine("            </IntervalConstructionProcesses>");
            sb.AppendLine("          </Interval>");
            sb.AppendLine("        </Intervals>");
            sb.AppendLine("      </AmTaskStatic>");
            sb.AppendLine("    </Tasks>");
            sb.AppendLine("    <LoadCases>");
            sb.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FF008000\" />");
            sb.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"False\" Color=\"#FF0000FF\" />");
            sb.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FFFF0000\" />");
            sb.AppendLine("    </LoadCases>");
            sb.AppendLine("    <SolutionParameters>");
            sb.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sb.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sb.AppendLine("      </AmParameters>");
            sb.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sb.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sb.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
            sb.AppendLine("      </AmParameters>");
            sb.AppendLine("    </SolutionParameters>");
            sb.AppendLine("    <Functions>");
            // Function 1 is the function named by the reinforcement material's Reinf_function
            // parameter. It is Total, and CanChangeFunctionType is False.
            sb.AppendLine("      <AmFunction Id=\"1\" Name=\"2_Reinf_function\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\">");
            sb.AppendLine("        <HorizontalSeries Name=\"Eps\" MustBeMonotone=\"True\">0; 0.00217391304347826; 0.0225</HorizontalSeries>");
            sb.AppendLine("        <VerticalSeries Name=\"Sigma\" IsShown=\"True\" Color=\"#FFFF0000\" Unit=\"MPa\" MustBeMonotone=\"False\">0; 434.782608695652; 454.140786749482</VerticalSeries>");
            sb.AppendLine("      </AmFunction>");
            // Functions 2 and 3 hold identical series and differ only in Id and name, one for each
            // bar type's bond strength.
            sb.AppendLine("      <AmFunction Id=\"2\" Name=\"2_Function_for_Bond_Strength\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\">");
            sb.AppendLine("        <HorizontalSeries Name=\"Strength\" Unit=\"m\" MustBeMonotone=\"True\">0; 0.00025; 0.0005; 0.001; 0.003; 0.015</HorizontalSeries>");
            sb.AppendLine("        <VerticalSeries Name=\"Stress\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0.4; 0.5252; 0.758; 1; 1; 0.4</VerticalSeries>");
            sb.AppendLine("      </AmFunction>");
            sb.AppendLine("      <AmFunction Id=\"3\" Name=\"4_Function_for_Bond_Strength\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\">");
            sb.AppendLine("        <HorizontalSeries Name=\"Strength\" Unit=\"m\" MustBeMonotone=\"True\">0; 0.00025; 0.0005; 0.001; 0.003; 0.015</HorizontalSeries>");
            sb.AppendLine("        <VerticalSeries Name=\"Stress\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0.4; 0.5252; 0.758; 1; 1; 0.4</VerticalSeries>");
            sb.AppendLine("      </AmFunction>");
            sb.AppendLine("    </Functions>");
            sb.AppendLine("    <Layers>");
            sb.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" Color=\"#FF008000\" IsActive=\"True\" />");
            sb.AppendLine("    </Layers>");
            sb.AppendLine("  </Data>");
            // This analysis type is used with AmTaskStatic in the static tests.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;

            // Provedení deserializace, serializace a deserializace
            DeserializeHelper.DeserializeSerializeDeserialize(sb);

            Assert.AreEqual(DataCenter.Instance.AmTasks.Count, 1);

            // Ověření BeamType
            Assert.AreEqual(DataCenter.Instance.ElementTypes.REBarTypes.Count, 2);
            // The two bar types and two beam types are counted separately, so each kind must be
            // restored to its own collection.
            Assert.AreEqual(DataCenter.Instance.ElementTypes.BEBeamTypes.Count, 2);

            // Ověření materiálu
            Assert.AreEqual(DataCenter.Instance.Materials.Concretes.Count, 1);
            // One material of each kind must be restored. The materials are not examined further.
            Assert.AreEqual(DataCenter.Instance.Materials.Reinforcements.Count, 1);

            // Ověření AmInterval
            AmTask task = DataCenter.Instance.AmTasks[1];
            // Two intervals must survive. Only the second has construction processes.
            Assert.AreEqual(task.Intervals.Count, 2);

            // The second interval, at index 1, is the one with construction processes.
            AmInterval interval2 = task.Intervals[1];
            // ConstructionProcess comes from the Activate attribute of
            // IntervalConstructionProcesses.
            Assert.AreEqual(interval2.ConstructionProcess, true);
            // All four rows must be restored, including the two inactive ones.
            Assert.AreEqual(interval2.ConstructionProcesses.Count, 4);
            // Rows are checked by position, and each row's Id is its index plus one because they
            // were written in that order.
            AmIntervalConstructionProcess ip1interval2 = interval2.ConstructionProcesses[0];
            Assert.AreEqual(ip1interval2.Id, 1);
            Assert.AreEqual(ip1interval2.ActivateRow, true);
            // BaseElementType comes from the row's ElementType attribute, while AnotherElementType
            // below comes from the attribute of the same name.
            Assert.AreEqual(ip1interval2.BaseElementType, DataCenter.Instance.ElementTypes[1]);
            // Both the base element type and the target element type must list the construction
            // process. The same check is repeated for each row that has a target.
            Assert.IsTrue(DataCenter.Instance.ElementTypes[1].ConstructionProcesses.Contains(ip1interval2));
            Assert.AreEqual(ip1interval2.Action, ConstructionProcessType.ChangeElementTypeAndReset);
            Assert.AreEqual(ip1interval2.AnotherElementType, DataCenter.Instance.ElementTypes[3]);
            Assert.IsTrue(DataCenter.Instance.ElementTypes[3].ConstructionProcesses.Contains(ip1interval2));
            Assert.AreEqual(ip1interval2.DoBeforeStep, 3);
            AmIntervalConstructionProcess ip2interval2 = interval2.ConstructionProcesses[1];
            Assert.AreEqual(ip2interval2.Id, 2);
            // ActivateRow false must survive the round trip. The inactive row is still loaded and
            // linked to its element type, as the following lines check.
            Assert.AreEqual(ip2interval2.ActivateRow, false);
            Assert.AreEqual(ip2interval2.BaseElementType, DataCenter.Instance.ElementTypes[1]);
            Assert.IsTrue(DataCenter.Instance.ElementTypes[1].ConstructionProcesses.Contains(ip2interval2));
            Assert.AreEqual(ip2interval2.Action, ConstructionProcessType.Reset);
            // A Reset row has no target element type, so only its base link is asserted.
            Assert.AreEqual(ip2interval2.DoBeforeStep, 2);
            // Row 3 links bar types, so its base and target are reinforcing bar types rather than
            // beams.
            AmIntervalConstructionProcess ip3interval2 = interval2.ConstructionProcesses[2];
            Assert.AreEqual(ip3interval2.Id, 3);
            Assert.AreEqual(ip3interval2.ActivateRow, true);
            Assert.AreEqual(ip3interval2.BaseElementType, DataCenter.Instance.ElementTypes[2]);
            Assert.IsTrue(DataCenter.Instance.ElementTypes[2].ConstructionProcesses.Contains(ip3interval2));
            Assert.AreEqual(ip3interval2.Action, ConstructionProcessType.ChangeElementTypeAndReset);
            Assert.AreEqual(ip3interval2.AnotherElementType, DataCenter.Instance.ElementTypes[4]);
            Assert.IsTrue(DataCenter.Instance.ElementTypes[4].ConstructionProcesses.Contains(ip3interval2));
            Assert.AreEqual(ip3interval2.DoBeforeStep, 1);
            // Row 4 uses the same element types as row 1, so ElementTypes[1] and ElementTypes[3]
            // each list more than one row. Contains checks only that this row is present.
            AmIntervalConstructionProcess ip4interval2 = interval2.ConstructionProcesses[3];
            Assert.AreEqual(ip4interval2.Id, 4);
            Assert.AreEqual(ip4interval2.ActivateRow, false);
            Assert.AreEqual(ip4interval2.BaseElementType, DataCenter.Instance.ElementTypes[1]);
            Assert.IsTrue(DataCenter.Instance.ElementTypes[1].ConstructionProcesses.Contains(ip4interval2));
            Assert.AreEqual(ip4interval2.Action, ConstructionProcessType.ChangeElementType);
            Assert.AreEqual(ip4interval2.AnotherElementType, DataCenter.Instance.ElementTypes[3]);
            Assert.IsTrue(DataCenter.Instance.ElementTypes[3].ConstructionProcesses.Contains(ip4interval2));
            Assert.AreEqual(ip4interval2.DoBeforeStep, 2);
        }

        /// <summary>
        /// Loads a dynamic task with two intervals whose time and multiplier are both defined by
        /// functions, and whose single interval load cases each use a function. Six functions are
        /// defined so each link points to a different Id: 3 to 6 for time and multiplier, 1 and 2
        /// for the load cases. Each link is checked from both sides.
        /// </summary>
        [TestMethod]
        public void DeserializeAmTaskStatic_Functions()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<Data>");
            sb.AppendLine("    <Geometry />");
            sb.AppendLine("    <Tasks>");
            // HasHorizontalAxisStepUnit is set on the task element before Intervals. The existing
            // note on the assertion below relies on this ordering.
            sb.AppendLine("      <AmTaskDynamic Id=\"1\" Name=\"Task\" AutomaticName=\"True\" ShowPointsInCourseFunction=\"False\" HasHorizontalAxisStepUnit=\"True\">");
            // The Newmark settings match the fatigue test. They are not asserted here.
            sb.AppendLine("        <DynamicSettings DynamicAnalysisMethod=\"Newmark\" NewmarkBeta=\"0.25\" NewmarkGamma=\"0.5\" DampingMassCoeff=\"0.8\" DampingStiffnessCoeff=\"0.8\" />");
            sb.AppendLine("        <Transport ImportResults=\"False\" ActivateBaseTemperature=\"False\" ActivateBaseHumidity=\"False\" />");
            sb.AppendLine("        <Intervals>");
            // Interval 1 still carries IntegrationTime and its unit, although its time is defined
            // by a function. Neither is asserted.
            sb.AppendLine("          <Interval Id=\"1\" Name=\"Interval 1\" SolutionParameters=\"1\" IsActive=\"True\" IntegrationTime=\"0.2\" IntegrationTimeUnit=\"sec\" SavingMode=\"SaveAll\">");
            sb.AppendLine("            <TimeDefinition TimeDefinitionByFunction=\"True\" FunctionForTime=\"3\" />");
            // MultiplierDefinition gives only the by-function flag and function 4, with no
            // NumberOfSteps or interval multiplier.
            sb.AppendLine("            <MultiplierDefinition MultiplierDefinitionByFunction=\"True\" FunctionForMultiplier=\"4\" />");
            sb.AppendLine("            <IntervalLoadCases>");
            sb.AppendLine("              <IntervalLoadCase Id=\"2\" Name=\"Supports\" IsActive=\"True\" LoadCase=\"2\" Multiplier=\"1\" Function=\"1\" />");
            sb.AppendLine("            </IntervalLoadCases>");
            sb.AppendLine("          </Interval>");
            // Interval 2 follows the same pattern as interval 1, using functions 5 and 6.
            sb.AppendLine("          <Interval Id=\"2\" Name=\"Interval 2\" SolutionParameters=\"1\" IsActive=\"True\" IntegrationTime=\"0.2\" IntegrationTimeUnit=\"sec\" SavingMode=\"SaveAll\">");
            sb.AppendLine("            <TimeDefinition TimeDefinitionByFunction=\"True\" FunctionForTime=\"5\" />");
            sb.AppendLine("            <MultiplierDefinition MultiplierDefinitionByFunction=\"True\" FunctionForMultiplier=\"6\" />");
            sb.AppendLine("            <IntervalLoadCases>");
            // The load case here is Body force with function 2, while interval 1 used Supports
            // with function 1.
            sb.AppendLine("              <IntervalLoadCase Id=\"1\" Name=\"Body force\" IsActive=\"True\" LoadCase=\"1\" Multiplier=\"1\" Function=\"2\" />");
            sb.AppendLine("            </IntervalLoadCases>");
            sb.AppendLine("          </Interval>");
            sb.AppendLine("        </Intervals>");
            sb.AppendLine("      </AmTaskDynamic>");
            sb.AppendLine("    </Tasks>");
            sb.AppendLine("    <LoadCases>");
            sb.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FF008000\" />");
            sb.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"False\" Color=\"#FF0000FF\" />");
            sb.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FFFF0000\" />");
            sb.AppendLine("    </LoadCases>");
            sb.AppendLine("    <SolutionParameters>");
            sb.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sb.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sb.AppendLine("      </AmParameters>");
            sb.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sb.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sb.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
            sb.AppendLine("      </AmParameters>");
            sb.AppendLine("    </SolutionParameters>");
            sb.AppendLine("    <Functions>");
            sb.AppendLine("      <AmFunction Id=\"1\" Name=\"Function\" FunctionType=\"Total\" CanChangeFunctionType=\"True\" IsDefinedByListOfCoords=\"True\">");
            sb.AppendLine("        <HorizontalSeries Name=\"x\" MustBeMonotone=\"False\">0; 1</HorizontalSeries>");
            sb.AppendLine("        <VerticalSeries Name=\"y\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0; 1</VerticalSeries>");
            sb.AppendLine("      </AmFunction>");
            sb.AppendLine("      <AmFunction Id=\"2\" Name=\"Function (2)\" FunctionType=\"Total\" CanChangeFunctionType=\"True\" IsDefinedByListOfCoords=\"True\">");
            sb.AppendLine("        <HorizontalSeries Name=\"x\" MustBeMonotone=\"False\">0; 1</HorizontalSeries>");
            sb.AppendLine("        <VerticalSeries Name=\"y\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0; 1</VerticalSeries>");
            sb.AppendLine("      </AmFunction>");
            // Functions 3 to 6 all have five points, local step index 0 to 4, with the same
            // vertical values. They differ by Id and name, and the time and multiplier functions
            // also differ in vertical series name.
            sb.AppendLine("      <AmFunction Id=\"3\" Name=\"Function_for_Time_1\" FunctionType=\"Incremental\" CanChangeFunctionType=\"True\" IsDefinedByListOfCoords=\"True\">");
            sb.AppendLine("        <HorizontalSeries Name=\"Local step index\" MustBeMonotone=\"True\">0; 1; 2; 3; 4</HorizontalSeries>");
            sb.AppendLine("        <VerticalSeries Name=\"Time\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0; 0.5; 0.5; 0.6; 0.6</VerticalSeries>");
            sb.AppendLine("      </AmFunction>");
            sb.AppendLine("      <AmFunction Id=\"4\" Name=\"Function_for_Multiplier_1\" FunctionType=\"Incremental\" CanChangeFunctionType=\"True\" IsDefinedByListOfCoords=\"True\">");
            sb.AppendLine("        <HorizontalSeries Name=\"Local step index\" MustBeMonotone=\"True\">0; 1; 2; 3; 4</HorizontalSeries>");
            sb.AppendLine("        <VerticalSeries Name=\"Step multiplier\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0; 0.5; 0.5; 0.6; 0.6</VerticalSeries>");
            sb.AppendLine("      </AmFunction>");
            sb.AppendLine("      <AmFunction Id=\"5\" Name=\"Function_for_Time_2\" FunctionType=\"Incremental\" CanChangeFunctionType=\"True\" IsDefinedByListOfCoords=\"True\">");
            sb.AppendLine("        <HorizontalSeries Name=\"Local step index\" MustBeMonotone=\"True\">0; 1; 2; 3; 4</HorizontalSeries>");
            sb.AppendLine("        <VerticalSeries Name=\"Time\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0; 0.5; 0.5; 0.6; 0.6</VerticalSeries>");
            sb.AppendLine("      </AmFunction>");
            sb.AppendLine("      <AmFunction Id=\"6\" Name=\"Function_for_Multiplier_2\" FunctionType=\"Incremental\" CanChangeFunctionType=\"True\" IsDefinedByListOfCoords=\"True\">");
            sb.AppendLine("        <HorizontalSeries Name=\"Local step index\" MustBeMonotone=\"True\">0; 1; 2; 3; 4</HorizontalSeries>");
            sb.AppendLine("        <VerticalSeries Name=\"Step multiplier\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0; 0.5; 0.5; 0.6; 0.6</VerticalSeries>");
            sb.AppendLine("      </AmFunction>");
            sb.AppendLine("    </Functions>");
            sb.AppendLine("    <Layers>");
            sb.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" Color=\"#FF008000\" IsActive=\"True\" />");
            sb.AppendLine("    </Layers>");
            sb.AppendLine("  </Data>");
            ProjectSettings.Instance.AnalysisType = AnalysisType.Dynamic;

            // Provedení deserializace, serializace a deserializace
            DeserializeHelper.DeserializeSerializeDeserialize(sb);

            Assert.AreEqual(DataCenter.Instance.AmTasks.Count, 1);

            // Ověření AmTaskCreep anebo AmTaskDynamic
            AmTask task = DataCenter.Instance.AmTasks[1];
            // Two intervals must survive. Both are inspected below.
            Assert.AreEqual(task.Intervals.Count, 2);
            Assert.AreEqual(task.HasHorizontalAxisStepUnit, true); // Jelikož se HasHorizontalAxisStepUnit deserializuje dříve než Intervaly a ty si podle něj nastaví StepUnit u Function pokud DefinedByList = true

            // První AmInterval
            AmInterval interval1 = task.Intervals[0];
            // The TimeDefinition element here has no Activate attribute, yet
            // ActivateTimeDefinition must come back true.
            Assert.AreEqual(interval1.ActivateTimeDefinition, true);
            // TimeDefinitionByFunction true goes with the FunctionForTime link, which the next
            // lines check from both sides.
            Assert.AreEqual(interval1.TimeDefinitionByFunction, true);
            // The time and multiplier functions are linked to the interval, and each function must
            // list the interval among its parent intervals.
            Assert.AreEqual(interval1.FunctionForTime, DataCenter.Instance.AmFunctions[3]);
            Assert.IsTrue(DataCenter.Instance.AmFunctions[3].ParentIntervals.Contains(interval1));
            Assert.AreEqual(interval1.MultiplierDefinitionByFunction, true);
            Assert.AreEqual(interval1.FunctionForMultiplier, DataCenter.Instance.AmFunctions[4]);
            Assert.IsTrue(DataCenter.Instance.AmFunctions[4].ParentIntervals.Contains(interval1));
            // Each interval has one interval load case, so index 0 is its only entry.
            AmIntervalLoadCase interval1ILC1 = interval1.IntervalLoadCases[0];
            Assert.AreEqual(interval1ILC1.Function, DataCenter.Instance.AmFunctions[1]);
            Assert.IsTrue(DataCenter.Instance.AmFunctions[1].ParentIntervalLoadCases.Contains(interval1ILC1));

            // Druhý AmInterval
            AmInterval interval2 = task.Intervals[1];
            // The second interval repeats the first interval's checks with its own functions 5 and
            // 6, and with function 2 for its load case.
            Assert.AreEqual(interval2.ActivateTimeDefinition, true);
            Assert.AreEqual(interval2.TimeDefinitionByFunction, true);
            Assert.AreEqual(interval2.FunctionForTime, DataCenter.Instance.AmFunctions[5]);
            Assert.IsTrue(DataCenter.Instance.AmFunctions[5].ParentIntervals.Contains(interval2));
            Assert.AreEqual(interval2.MultiplierDefinitionByFunction, true);
            Assert.AreEqual(interval2.FunctionForMultiplier, DataCenter.Instance.AmFunctions[6]);
            Assert.IsTrue(DataCenter.Instance.AmFunctions[6].ParentIntervals.Contains(interval2));
            AmIntervalLoadCase interval2ILC1 = interval2.IntervalLoadCases[0];
            Assert.AreEqual(interval2ILC1.Function, DataCenter.Instance.AmFunctions[2]);
            Assert.IsTrue(DataCenter.Instance.AmFunctions[2].ParentIntervalLoadCases.Contains(interval2ILC1));
        }

        /// <summary>
        /// Loads a static task whose two intervals each carry an IntervalGenerator with the same
        /// name, prototype and sub name but different parameter values. It checks that each
        /// interval gets its own values back. The intervals also carry TimeDefinition,
        /// TransportImportSection, Fatigue and Eigenvalue elements, and the parameter sets carry
        /// LineSearch, ConditionalBreakCriteria and Others elements. Only the generator values and
        /// the geometry check are asserted.
        /// </summary>
        [TestMethod]
        public void DeserializeAmTask_Generators()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<Data>");
            sb.AppendLine("    <Geometry />");
            sb.AppendLine("    <Tasks>");
            // HasHorizontalAxisStepUnit is True here too, but this test does not assert it.
            sb.AppendLine("      <AmTaskStatic Id=\"1\" Name=\"Task\" AutomaticName=\"True\" ShowPointsInCourseFunction=\"False\" HasHorizontalAxisStepUnit=\"True\">");
            // ImportResults is False, yet the file paths, time unit, base temperature and base
            // humidity with their units are present. None of them is asserted.
            sb.AppendLine("        <Transport ImportResults=\"False\" ImportResultFile=\"..\\Thermal_Results.thw\" ImportGeometryFile=\"..\\Thermal_Results.bin\" TimeUnit=\"sec\" ActivateBaseTemperature=\"False\" BaseTemperature=\"20\" BaseTemperatureUnit=\"°C\" ActivateBaseHumidity=\"False\" BaseHumidity=\"50\" BaseHumidityUnit=\"%\" />");
            // RestartAnalysis is switched off. Its stored step and deletion mode are not asserted.
            sb.AppendLine("        <RestartAnalysis Activate=\"False\" StoredStepForRestart=\"1\" OldResultDeletion=\"Ask\" />");
            sb.AppendLine("        <Intervals>");
            // NthStepToSave 10 is given even though SavingMode is SaveAll.
            sb.AppendLine("          <Interval Id=\"1\" Name=\"Interval 1\" SolutionParameters=\"1\" IsActive=\"True\" SavingMode=\"SaveAll\" NthStepToSave=\"10\">");
            sb.AppendLine("            <TimeDefinition Activate=\"False\" TimeDefinitionByFunction=\"False\" FunctionForTime=\"0\" Duration=\"1\" DurationUnit=\"sec\" />");
            sb.AppendLine("            <MultiplierDefinition MultiplierDefinitionByFunction=\"False\" FunctionForMultiplier=\"0\" NumberOfSteps=\"50\" ActivateStepMultiplier=\"False\" StepMultiplier=\"0.02\" ActivateIntervalMultiplier=\"True\" IntervalMultiplier=\"1\" />");
            sb.AppendLine("            <TransportImportSection TransportImport=\"No\" ApplyTemperatureToReinforcement=\"True\" TemperatureDifferentTimeActive=\"False\" TemperatureDifferentStartTime=\"0\" TemperatureDifferentStartTimeUnit=\"sec\" TemperatureDifferentEndTime=\"0\" TemperatureDifferentEndTimeUnit=\"sec\" />");
            // Interval 1's fatigue settings point to function 1 for cycles, and interval 2's point
            // to function 2.
            sb.AppendLine("            <Fatigue FatigueInterval=\"Automatic\" NumberOfFatigueCycles=\"1000\" FatigueCodLoadCoeff=\"1\" FunctionForCycles=\"1\" NumStepLoad=\"10\" NumStepApply=\"5\" NumStepUnload=\"10\" FatigueApply=\"Bottom\" />");
            sb.AppendLine("            <Eigenvalue Activate=\"False\" NumberOfEigenvalues=\"6\" MaxEigenvalError=\"1E-06\" MaxNumberSubspaceIterations=\"14\" SturmSequence=\"True\" MaxNumberJacobiIterations=\"10\" NumberProjectionVectors=\"15\" ShiftEigenvalues=\"0\" NormalizeEigenvectors=\"True\" />");
            // In interval 1 the IntervalGenerator directly follows Eigenvalue, while in interval 2
            // it follows IntervalLoadCases. The generator is therefore read in both positions.
            sb.AppendLine("            <IntervalGenerator Name=\"Help_Calculator\" Prototype=\"IntervalFatigue\" IsModified=\"False\" SubName=\"FatigueSubsteps\">");
            // The parameter values 3 and 4 are written as integers, and the assertions compare
            // them with 3.0 and 4.0.
            sb.AppendLine("              <RealParameter Name=\"Num_Load_Collectives\" Value=\"3\" />");
            sb.AppendLine("              <RealParameter Name=\"Num_Cycles_per_Collect\" Value=\"4\" />");
            sb.AppendLine("            </IntervalGenerator>");
            sb.AppendLine("          </Interval>");
            sb.AppendLine("          <Interval Id=\"2\" Name=\"Interval 2\" SolutionParameters=\"1\" IsActive=\"True\" SavingMode=\"SaveAll\" NthStepToSave=\"10\">");
            sb.AppendLine("            <TimeDefinition Activate=\"False\" TimeDefinitionByFunction=\"False\" FunctionForTime=\"0\" Duration=\"1\" DurationUnit=\"sec\" />");
            sb.AppendLine("            <MultiplierDefinition MultiplierDefinitionByFunction=\"False\" FunctionForMultiplier=\"0\" NumberOfSteps=\"50\" ActivateStepMultiplier=\"False\" StepMultiplier=\"0.02\" ActivateIntervalMultiplier=\"True\" IntervalMultiplier=\"1\" />");
            sb.AppendLine("            <TransportImportSection TransportImport=\"No\" ApplyTemperatureToReinforcement=\"True\" TemperatureDifferentTimeActive=\"False\" TemperatureDifferentStartTime=\"0\" TemperatureDifferentStartTimeUnit=\"sec\" TemperatureDifferentEndTime=\"0\" TemperatureDifferentEndTimeUnit=\"sec\" />");
            sb.AppendLine("            <Fatigue FatigueInterval=\"Automatic\" NumberOfFatigueCycles=\"1000\" FatigueCodLoadCoeff=\"1\" FunctionForCycles=\"2\" NumStepLoad=\"10\" NumStepApply=\"5\" NumStepUnload=\"10\" FatigueApply=\"Bottom\" />");
            sb.AppendLine("            <Eigenvalue Activate=\"False\" NumberOfEigenvalues=\"6\" MaxEigenvalError=\"1E-06\" MaxNumberSubspaceIterations=\"14\" SturmSequence=\"True\" MaxNumberJacobiIterations=\"10\" NumberProjectionVectors=\"15\" ShiftEigenvalues=\"0\" NormalizeEigenvectors=\"True\" />");
            sb.AppendLine("            <IntervalLoadCases>");
            sb.AppendLine("              <IntervalLoadCase Id=\"1\" Name=\"Body force\" IsActive=\"True\" LoadCase=\"1\" Multiplier=\"1\" />");
            sb.AppendLine("            </IntervalLoadCases>");
            // This generator has the same Name, Prototype and SubName as interval 1's, with values
            // 55 and 66.
            sb.AppendLine("            <IntervalGenerator Name=\"Help_Calculator\" Prototype=\"IntervalFatigue\" IsModified=\"False\" SubName=\"FatigueSubsteps\">");
            sb.AppendLine("              <RealParameter Name=\"Num_Load_Collectives\" Value=\"55\" />");
            sb.AppendLine("              <RealParameter Name=\"Num_Cycles_per_Collect\" Value=\"66\" />");
            sb.AppendLine("            </IntervalGenerator>");
            sb.AppendLine("          </Interval>");
            sb.AppendLine("        </Intervals>");
            sb.AppendLine("      </AmTaskStatic>");
            sb.AppendLine("    </Tasks>");
            sb.AppendLine("    <LoadCases>");
            sb.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FF008000\" />");
            sb.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"False\" Color=\"#FF0000FF\" />");
            sb.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FFFF0000\" />");
            sb.AppendLine("    </LoadCases>");
            sb.AppendLine("    <SolutionParameters>");
            sb.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            // These parameter sets carry more attributes than in the other tests, such as
            // SolverIterationLimit and NegligibleSizeAbsolute, plus LineSearch,
            // ConditionalBreakCriteria and Others elements. None of them is asserted.
            sb.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" SolverIterationLimit=\"10000\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" NegligibleSizeAbsolute=\"1E-05\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sb.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLength=\"0.0001\" StepLengthAtNode=\"False\" StepLengthOnceNode=\"10\" StepLengthOnceDirection=\"x\" StepLengthOnceMultiplier=\"0.3\" />");
            sb.AppendLine("        <LineSearch LineSearchIteration=\"WithIterations\" LineSearchIterationLimit=\"3\" UnbalancedEnergyLimit=\"0.8\" MinimumEta=\"0.1\" MaximumEta=\"1\" />");
            sb.AppendLine("        <ConditionalBreakCriteria ConvergenceIterCriteria_1=\"10000\" ConvergenceStepCriteria_1=\"10\" ConvergenceIterCriteria_2=\"10000\" ConvergenceStepCriteria_2=\"10\" ConvergenceIterCriteria_3=\"10000\" ConvergenceStepCriteria_3=\"10\" ConvergenceIterCriteria_4=\"100000\" ConvergenceStepCriteria_4=\"100\" />");
            sb.AppendLine("        <Others BestIterationForCriteria_1=\"False\" BestIterationForCriteria_2=\"True\" BestIterationForCriteria_3=\"True\" BestIterationForCriteria_4=\"False\" BestIterationMinId=\"10\" StepLoadReductionAllowance=\"5\" ReduceStepLoadCoeff=\"0.5\" />");
            sb.AppendLine("      </AmParameters>");
            sb.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sb.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" SolverIterationLimit=\"10000\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" NegligibleSizeAbsolute=\"1E-05\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sb.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLength=\"0.0001\" StepLengthAtNode=\"False\" StepLengthOnceNode=\"10\" StepLengthOnceDirection=\"x\" StepLengthOnceMultiplier=\"0.3\" />");
            sb.AppendLine("        <LineSearch LineSearchIteration=\"WithIterations\" LineSearchIterationLimit=\"3\" UnbalancedEnergyLimit=\"0.8\" MinimumEta=\"0.1\" MaximumEta=\"1\" />");
            sb.AppendLine("        <ConditionalBreakCriteria ConvergenceIterCriteria_1=\"10000\" ConvergenceStepCriteria_1=\"10\" ConvergenceIterCriteria_2=\"10000\" ConvergenceStepCriteria_2=\"10\" ConvergenceIterCriteria_3=\"10000\" ConvergenceStepCriteria_3=\"10\" ConvergenceIterCriteria_4=\"100000\" ConvergenceStepCriteria_4=\"100\" />");
            sb.AppendLine("        <Others BestIterationForCriteria_1=\"False\" BestIterationForCriteria_2=\"True\" BestIterationForCriteria_3=\"True\" BestIterationForCriteria_4=\"False\" BestIterationMinId=\"10\" StepLoadReductionAllowance=\"5\" ReduceStepLoadCoeff=\"0.5\" />");
            sb.AppendLine("      </AmParameters>");
            sb.AppendLine("    </SolutionParameters>");
            sb.AppendLine("    <Functions>");
            // The cycles functions match their interval's generator. Function 1 has 3 points of 4
            // cycles, matching Num_Load_Collectives 3 and Num_Cycles_per_Collect 4. Function 2 has
            // 55 points of 66, matching 55 and 66.
            sb.AppendLine("      <AmFunction Id=\"1\" Name=\"Function_for_Cycles_1\" FunctionType=\"Incremental\" CanChangeFunctionType=\"True\" IsDefinedByListOfCoords=\"True\" EquationSamplesCount=\"10\">");
            sb.AppendLine("        <HorizontalSeries MustBeMonotone=\"False\">1; 2; 3</HorizontalSeries>");
            sb.AppendLine("        <VerticalSeries Name=\"Number of cycles\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">4; 4; 4</VerticalSeries>");
            sb.AppendLine("      </AmFunction>");
            sb.AppendLine("      <AmFunction Id=\"2\" Name=\"Function_for_Cycles_2\" FunctionType=\"Incremental\" CanChangeFunctionType=\"True\" IsDefinedByListOfCoords=\"True\" EquationSamplesCount=\"10\">");
            // Function 2 has 55 horizontal points, 1 to 55, each with 66 cycles.
            sb.AppendLine("        <HorizontalSeries MustBeMonotone=\"False\">1; 2; 3; 4; 5; 6; 7; 8; 9; 10; 11; 12; 13; 14; 15; 16; 17; 18; 19; 20; 21; 22; 23; 24; 25; 26; 27; 28; 29; 30; 31; 32; 33; 34; 35; 36; 37; 38; 39; 40; 41; 42; 43; 44; 45; 46; 47; 48; 49; 50; 51; 52; 53; 54; 55</HorizontalSeries>");
            sb.AppendLine("        <VerticalSeries Name=\"Number of cycles\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66; 66</VerticalSeries>");
            sb.AppendLine("      </AmFunction>");
            sb.AppendLine("    </Functions>");
            sb.AppendLine("    <Layers>");
            sb.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" Color=\"#FF008000\" IsActive=\"True\" />");
            sb.AppendLine("    </Layers>");
            sb.AppendLine("  </Data>");
            // Static matches the AmTaskStatic element.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;

            // Provedení deserializace, serializace a deserializace
            DeserializeHelper.DeserializeSerializeDeserialize(sb);

            // Geometry is checked after the round trip. This makes sure that loading tasks with
            // generators has not left the empty geometry in an invalid state.
            DeserializeHelper.CheckGeometryValidity();

            // Ověření AmTaskStatic
            AmTask task = DataCenter.Instance.AmTasks[1];
            // Interval 1 has no IntervalLoadCases element and interval 2 has one. The generator
            // values must survive the round trip either way.
            AmInterval interval1 = task.Intervals[0]; // Ověření generátorů pro formulář Interval (vygenerované z import generátorů, controlu atd.)
            // Sub-generators are stored under a key built from the interval's prototype and
            // generator name. Look the key up the same way rather than writing it out as text, or
            // a change to the key format would break the lookup.
            string key = TemplatesManager.GetGenOrSubGenKey(interval1.Prototype, interval1.GenerateIntervalParameter.GeneratorName);
            TemplateGenerator<AmInterval> subGenerator = interval1.SubGenerators[key];
            // The expected values are written as doubles. If GetValue returns a boxed double, an
            // int literal would not compare equal through the object overload of AreEqual.
            Assert.AreEqual(subGenerator.Parameters["Num_Load_Collectives"].GetValue(), 3.0);
            Assert.AreEqual(subGenerator.Parameters["Num_Cycles_per_Collect"].GetValue(), 4.0);
            AmInterval interval2 = task.Intervals[1]; // Ověření generátorů pro formulář Intervaly (vygenerované z generátorů pro task)
            // The key is recomputed from interval 2's own properties and looked up in
            // interval2.SubGenerators, not in interval 1's collection.
            key = TemplatesManager.GetGenOrSubGenKey(interval2.Prototype, interval2.GenerateIntervalParameter.GeneratorName);
            TemplateGenerator<AmInterval> subGenerator2 = interval2.SubGenerators[key];
            // Each interval must keep its own values, 55 and 66, rather than those of interval 1,
            // 3 and 4. Both intervals use the same generator name and prototype, so a shared
            // instance would show up here.
            Assert.AreEqual(subGenerator2.Parameters["Num_Load_Collectives"].GetValue(), 55.0);
            Assert.AreEqual(subGenerator2.Parameters["Num_Cycles_per_Collect"].GetValue(), 66.0);
        }
    }
}
