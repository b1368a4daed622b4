/*
 * Adds one test to the partial DeserializeAmConditions class. It writes a small transport model as
 * XML: one extruded solid, two moisture temperature boundaries, one load case, two solver
 * parameter sets and three time functions. It then hands that XML to
 * DeserializeHelper.DeserializeSerializeDeserialize. The results are read from the shared
 * DataCenter.Instance store rather than from a return value, so every check must come after the
 * helper call. The test takes the boundary stored under key 2, compares its flags, unit strings
 * and values with the XML attributes, and checks its three function links in both directions.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Settings;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Linq;
using System.Text;
using AtenaStudio.Common;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    public partial class DeserializeAmConditions
    {
        /// <summary>
        /// Moisture temperature boundary deserialize test.
        /// </summary>
        [TestMethod]
        public void DeserializeAmMoistureTemperatureBoundary()
        {
            #region Data initialization
            // Ids in this document are cross-references. Points list curves, curves list their end
            // points and surfaces, surfaces list solids and conditions, and the load case lists
            // its conditions, so changing one Id means updating every element that names it.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<Data>");
            sb.AppendLine("    <Geometry>");
            sb.AppendLine("      <Points>");
            // Points 3 and 4 are points 1 and 2 moved by the solid's extrusion vector (0, -0.1,
            // 0.6). For example, point 1 at (2.1, -0.8, 0) becomes point 3 at (2.1, -0.9, 0.6).
            sb.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"2.1, -0.8, 0\" Curves=\"1, 2, 6\" />");
            sb.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"0.1, -1.6, 0\" Curves=\"1, 2, 5\" />");
            sb.AppendLine("        <Point Id=\"3\" Flag=\"1\" Layer=\"1\" XYZ=\"2.1, -0.9, 0.6\" Curves=\"3, 4, 6\" />");
            // The x value 0.0999999999999998 differs from point 2's 0.1 only by floating-point
            // rounding, so points 2 and 4 still line up along the extrusion vector.
            sb.AppendLine("        <Point Id=\"4\" Flag=\"1\" Layer=\"1\" XYZ=\"0.0999999999999998, -1.7, 0.6\" Curves=\"3, 4, 5\" />");
            sb.AppendLine("      </Points>");
            sb.AppendLine("      <Curves>");
            // Arcs 1 and 2 join points 1 and 2 in opposite directions and together form the closed
            // outer boundary of base surface 1. Arcs 3 and 4 repeat them on the top face with each
            // plane origin shifted by (0, -0.1, 0.6), e.g. y -1.38928571428571 at z 0 becomes
            // -1.48928571428571 at z 0.6. Radius, domain and axes stay the same.
            sb.AppendLine("        <CircularArc Id=\"1\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Surfaces=\"1, 3\" Radius=\"1.09615771433397\" Domain=\"0, 3.51573756934731\">");
            sb.AppendLine("          <Plane Origin=\"1.17571428571429, -1.38928571428571, 0\" XAxis=\"0.843205044492445, 0.537592087871922, 0\" YAxis=\"0.537592087871922, -0.843205044492445, 0\" />");
            sb.AppendLine("        </CircularArc>");
            sb.AppendLine("        <CircularArc Id=\"2\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"1\" Surfaces=\"1, 4\" Radius=\"1.53979965799694\" Domain=\"0, 4.73389352796689\">");
            sb.AppendLine("          <Plane Origin=\"0.691304347826087, -0.178260869565217, 0\" XAxis=\"-0.384013819431088, -0.923327345249748, 0\" YAxis=\"-0.923327345249748, 0.384013819431088, 0\" />");
            sb.AppendLine("        </CircularArc>");
            sb.AppendLine("        <CircularArc Id=\"3\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"4\" Surfaces=\"2, 3\" Radius=\"1.09615771433397\" Domain=\"0, 3.51573756934731\">");
            sb.AppendLine("          <Plane Origin=\"1.17571428571429, -1.48928571428571, 0.6\" XAxis=\"0.843205044492445, 0.537592087871922, 0\" YAxis=\"0.537592087871922, -0.843205044492445, 0\" />");
            sb.AppendLine("        </CircularArc>");
            sb.AppendLine("        <CircularArc Id=\"4\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"3\" Surfaces=\"2, 4\" Radius=\"1.53979965799694\" Domain=\"0, 4.73389352796689\">");
            sb.AppendLine("          <Plane Origin=\"0.691304347826087, -0.278260869565217, 0.6\" XAxis=\"-0.384013819431088, -0.923327345249748, 0\" YAxis=\"-0.923327345249748, 0.384013819431088, 0\" />");
            sb.AppendLine("        </CircularArc>");
            // The two line segments run from each bottom point to its top copy (2 to 4 and 1 to
            // 3). Both are shared by side surfaces 3 and 4, and each of those surfaces lists both
            // segments among its edges.
            sb.AppendLine("        <LineSegment Id=\"5\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"4\" Surfaces=\"3, 4\" />");
            sb.AppendLine("        <LineSegment Id=\"6\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"3\" Surfaces=\"3, 4\" />");
            sb.AppendLine("      </Curves>");
            sb.AppendLine("      <Surfaces>");
            // Base surface 1 carries condition 2 and side surface 4 carries condition 1. These
            // match the GeometryIds of the two boundaries below, so each surface's Conditions list
            // and each condition's GeometryIds name each other.
            sb.AppendLine("        <PlanarSurface Id=\"1\" Flag=\"1\" Conditions=\"2\" Layer=\"1\" OuterBoundaryEdges=\"1, 2\" Solids=\"1\" />");
            sb.AppendLine("        <PlanarSurface Id=\"2\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"3, 4\" Solids=\"1\" />");
            sb.AppendLine("        <RuledSurface Id=\"3\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"1, 5, 3, 6\" Solids=\"1\" />");
            sb.AppendLine("        <RuledSurface Id=\"4\" Flag=\"1\" Conditions=\"1\" Layer=\"1\" OuterBoundaryEdges=\"2, 6, 4, 5\" Solids=\"1\" />");
            sb.AppendLine("      </Surfaces>");
            sb.AppendLine("      <Solids>");
            // Surface 1 is named as the base surface, and the extrusion vector is the same offset
            // that separates the bottom and top points and arc planes.
            sb.AppendLine("        <ExtrudedSolid Id=\"1\" Flag=\"1\" Layer=\"1\" OuterSurfaces=\"1, 2, 3, 4\" BaseSurface=\"1\" ExtrusionVector=\"0, -0.1, 0.6\" />");
            sb.AppendLine("      </Solids>");
            sb.AppendLine("    </Geometry>");
            sb.AppendLine("    <BoundaryConditions>");
            // Boundary 1 sits on surface 4 and turns on heat, convection-radiation, advanced heat,
            // moisture and evaporation, with moisture convection and ActivateMoistureZalnetecCalc
            // off. Its three FunctionFor attributes name functions 1, 2 and 3 by Id. Several
            // attribute names differ from the properties the assertions read:
            // HeatTransferCoefficient, MoistureEvaporation and ActivateMoistureZalnetecCalc are
            // checked through ConvectionHeatTransferCoefficient,
            // EvaporationMoistureTransferCoefficient and ActivateMoistureCemstoneCalc.
            sb.AppendLine("      <AmMoistureTemperatureBoundary Id=\"1\" Name=\"Moisture temperature boundary\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Surface\" GeometryIds=\"4\"" +
                " ActivateHeat=\"True\" AmbienceTemperature=\"370\" AmbienceTemperatureUnit=\"K\" ActivateFunctionForAmbienceTemperature=\"True\" FunctionForAmbienceTemperature=\"1\"" +
                " ActivateHeatConvectionRadiation=\"True\" HeatTransferCoefficient=\"30.2\" HeatTransferCoefficientUnit=\"J/sec/K/m^2\" Emissivity=\"0.95\"" +
                " ActivateHeatAdvancedParameters=\"True\" HeatEvaporation=\"2310000\" HeatEvaporationUnit=\"Nm/kg\"" +
                " ActivateMoisture=\"True\" Humidity=\"0.4\" HumidityUnit=\"-\" ActivateFunctionForHumidity=\"True\" FunctionForHumidity=\"2\"" +
                " ActivateMoistureConvection=\"False\" ActivateMoistureEvaporation=\"True\" MoistureEvaporation=\"0.1\" EvaporationMoistureTransferCoefficientUnit=\"ton/sec/m^2\"" +
                " AirPressure=\"3940.94488188976\" AirPressureUnit=\"in/sec\" AirVelocity=\"0.21\" AirVelocityUnit=\"m/sec\" ActivateFunctionForAirVelocity=\"True\" FunctionForAirVelocity=\"3\"" +
                " ActivateMoistureZalnetecCalc=\"False\" />");
            // Boundary 2 repeats every attribute of boundary 1 except Id, Name and GeometryIds
            // (surface 1 here). Since no assertion reads those three, the value checks below hold
            // whichever of the two is stored under key 2.
            sb.AppendLine("      <AmMoistureTemperatureBoundary Id=\"2\" Name=\"Moisture temperature boundary (2)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Surface\" GeometryIds=\"1\"" +
                " ActivateHeat=\"True\" AmbienceTemperature=\"370\" AmbienceTemperatureUnit=\"K\" ActivateFunctionForAmbienceTemperature=\"True\" FunctionForAmbienceTemperature=\"1\"" +
                " ActivateHeatConvectionRadiation=\"True\" HeatTransferCoefficient=\"30.2\" HeatTransferCoefficientUnit=\"J/sec/K/m^2\" Emissivity=\"0.95\"" +
                " ActivateHeatAdvancedParameters=\"True\" HeatEvaporation=\"2310000\" HeatEvaporationUnit=\"Nm/kg\"" +
                " ActivateMoisture=\"True\" Humidity=\"0.4\" HumidityUnit=\"-\" ActivateFunctionForHumidity=\"True\" FunctionForHumidity=\"2\"" +
                " ActivateMoistureConvection=\"False\" ActivateMoistureEvaporation=\"True\" MoistureEvaporation=\"0.1\" EvaporationMoistureTransferCoefficientUnit=\"ton/sec/m^2\"" +
                " AirPressure=\"3940.94488188976\" AirPressureUnit=\"in/sec\" AirVelocity=\"0.21\" AirVelocityUnit=\"m/sec\" ActivateFunctionForAirVelocity=\"True\" FunctionForAirVelocity=\"3\"" +
                " ActivateMoistureZalnetecCalc=\"False\" />");
            sb.AppendLine("    </BoundaryConditions>");
            sb.AppendLine("    <LoadCases>");
            // Load case 4 lists both conditions, matching the LoadCase="4" attribute on each
            // boundary.
            sb.AppendLine("      <AmLoadCase Id=\"4\" Name=\"General\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"General\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FFFFA500\" Conditions=\"1, 2\" />");
            sb.AppendLine("    </LoadCases>");
            sb.AppendLine("    <SolutionParameters>");
            // The Newton-Raphson and Arc-Length parameter sets share the same General settings,
            // and the second adds an ArcLength element. No assertion in this test reads either
            // set.
            sb.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\">");
            sb.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\"" +
                                              " ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\"" +
                                              " ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sb.AppendLine("      </AmParameters>");
            sb.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\">");
            sb.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\"" +
                                              " ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\"" +
                                              " ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sb.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\"" +
                                                " ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
            sb.AppendLine("      </AmParameters>");
            sb.AppendLine("    </SolutionParameters>");
            sb.AppendLine("    <Functions>");
            // Functions 1 to 3 hold the same two-point series, time 0 to 1 against multiplier 0 to
            // 1. Only their Ids and names differ, and the Ids are what the boundaries' FunctionFor
            // attributes point to.
            sb.AppendLine("      <AmFunction Id=\"1\" Name=\"1_Function_for_Ambience_Temperature\" FunctionType=\"Incremental\" CanChangeFunctionType=\"True\" IsDefinedByListOfCoords=\"True\">");
            sb.AppendLine("        <HorizontalSeries Name=\"Time\" MustBeMonotone=\"True\">0; 1</HorizontalSeries>");
            sb.AppendLine("        <VerticalSeries Name=\"Multiplier\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0; 1</VerticalSeries>");
            sb.AppendLine("      </AmFunction>");
            sb.AppendLine("      <AmFunction Id=\"2\" Name=\"1_Function_for_Humidity\" FunctionType=\"Incremental\" CanChangeFunctionType=\"True\" IsDefinedByListOfCoords=\"True\">");
            sb.AppendLine("        <HorizontalSeries Name=\"Time\" MustBeMonotone=\"True\">0; 1</HorizontalSeries>");
            sb.AppendLine("        <VerticalSeries Name=\"Multiplier\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0; 1</VerticalSeries>");
            sb.AppendLine("      </AmFunction>");
            sb.AppendLine("      <AmFunction Id=\"3\" Name=\"1_Function_for_Air_Velocity\" FunctionType=\"Incremental\" CanChangeFunctionType=\"True\" IsDefinedByListOfCoords=\"True\">");
            sb.AppendLine("        <HorizontalSeries Name=\"Time\" MustBeMonotone=\"True\">0; 1</HorizontalSeries>");
            sb.AppendLine("        <VerticalSeries Name=\"Multiplier\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0; 1</VerticalSeries>");
            sb.AppendLine("      </AmFunction>");
            sb.AppendLine("    </Functions>");
            sb.AppendLine("    <Layers>");
            // The single layer lists every point, curve, surface and solid Id, and each geometry
            // element refers back to it through Layer="1".
            sb.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" IsActive=\"True\"" +
                                  " Points=\"1, 2, 3, 4\" Curves=\"1, 2, 3, 4, 5, 6\" Surfaces=\"1, 2, 3, 4\" Solids=\"1\" Color=\"#FF008000\" />");
            sb.AppendLine("    </Layers>");
            sb.AppendLine("  </Data>");
            #endregion

            // The analysis type is set on the project settings before the helper runs, so anything
            // read from ProjectSettings.Instance during loading sees Transport rather than an
            // earlier value.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Transport;
            DeserializeHelper.DeserializeSerializeDeserialize(sb);

            DeserializeHelper.CheckGeometryValidity();
            // The as cast yields null if the entry under key 2 is another condition type. In that
            // case the first property access below throws a NullReferenceException instead of
            // failing an assertion.
            AmMoistureTemperatureBoundary amMoistureTemperatureBoundary = DataCenter.Instance.AmConditions[2] as AmMoistureTemperatureBoundary;

            // Heat
            Assert.AreEqual(amMoistureTemperatureBoundary.ActivateHeat, true);

            // AmbienceTemperature
            Assert.AreEqual(amMoistureTemperatureBoundary.AmbienceTemperatureUnit, "K");
            // The expected value is computed with UnitsConverter.ConvertToDefaultUnits from the
            // stored unit string and the raw attribute value. The property is therefore expected
            // to hold the value in default units while the unit string keeps the unit as written.
            // The same pattern repeats for every unit-bearing value below.
            Assert.AreEqual(amMoistureTemperatureBoundary.AmbienceTemperature, UnitsConverter.ConvertToDefaultUnits(amMoistureTemperatureBoundary.AmbienceTemperatureUnit, 370));
            // ActivateFunction1 and Function1 correspond to ActivateFunctionForAmbienceTemperature
            // and FunctionForAmbienceTemperature. The Id 1 in the XML must resolve to the same
            // object that AmFunctions holds under key 1.
            Assert.AreEqual(amMoistureTemperatureBoundary.ActivateFunction1, true);
            Assert.AreEqual(amMoistureTemperatureBoundary.Function1, DataCenter.Instance.AmFunctions[1]);
            // The link is also checked from the function side: function 1's ParentAmConditions
            // must contain this boundary.
            Assert.IsTrue(DataCenter.Instance.AmFunctions[1].ParentAmConditions.Contains(amMoistureTemperatureBoundary));

            // Convection, radiation
            Assert.AreEqual(amMoistureTemperatureBoundary.ActivateHeatConvectionRadiation, true);
            // The unit comes from HeatTransferCoefficientUnit, while the property carries the
            // Convection prefix.
            Assert.AreEqual(amMoistureTemperatureBoundary.ConvectionHeatTransferCoefficientUnit, "J/sec/K/m^2");
            Assert.AreEqual(amMoistureTemperatureBoundary.ConvectionHeatTransferCoefficient, UnitsConverter.ConvertToDefaultUnits(amMoistureTemperatureBoundary.ConvectionHeatTransferCoefficientUnit, 30.2));
            // Emissivity has no unit attribute, so it is compared directly with 0.95 with no
            // conversion.
            Assert.AreEqual(amMoistureTemperatureBoundary.Emissivity, 0.95);

            // Advanced parameters
            Assert.AreEqual(amMoistureTemperatureBoundary.ActivateHeatAdvancedParameters, true);
            Assert.AreEqual(amMoistureTemperatureBoundary.HeatEvaporationUnit, "Nm/kg");
            // The evaporation heat of 2310000 is converted from "Nm/kg" in the same way as the
            // temperature.
            Assert.AreEqual(amMoistureTemperatureBoundary.HeatEvaporation, UnitsConverter.ConvertToDefaultUnits(amMoistureTemperatureBoundary.HeatEvaporationUnit, 2310000));

            // Moisture
            Assert.AreEqual(amMoistureTemperatureBoundary.ActivateMoisture, true);

            // Humidity
            Assert.AreEqual(amMoistureTemperatureBoundary.HumidityUnit, "-");
            // Humidity's unit is "-", yet it still goes through the converter like every other
            // unit-bearing value.
            Assert.AreEqual(amMoistureTemperatureBoundary.Humidity, UnitsConverter.ConvertToDefaultUnits(amMoistureTemperatureBoundary.HumidityUnit, 0.4));
            Assert.AreEqual(amMoistureTemperatureBoundary.ActivateFunction2, true); ;
            // Function2 comes from FunctionForHumidity="2" and must be the object stored under key
            // 2.
            Assert.AreEqual(amMoistureTemperatureBoundary.Function2, DataCenter.Instance.AmFunctions[2]);
            Assert.IsTrue(DataCenter.Instance.AmFunctions[2].ParentAmConditions.Contains(amMoistureTemperatureBoundary));

            // Convection, evaporation
            Assert.AreEqual(amMoistureTemperatureBoundary.ActivateMoistureConvection, false);
            // ActivateMoistureConvection above is written False in the XML while evaporation is
            // True, so these two lines check that both states are read back distinctly.
            Assert.AreEqual(amMoistureTemperatureBoundary.ActivateMoistureEvaporation, true);
            Assert.AreEqual(amMoistureTemperatureBoundary.EvaporationMoistureTransferCoefficientUnit, "ton/sec/m^2");
            // The coefficient comes from the MoistureEvaporation attribute, while its unit comes
            // from EvaporationMoistureTransferCoefficientUnit.
            Assert.AreEqual(amMoistureTemperatureBoundary.EvaporationMoistureTransferCoefficient, UnitsConverter.ConvertToDefaultUnits(amMoistureTemperatureBoundary.EvaporationMoistureTransferCoefficientUnit, 0.1));

            // Advanced parameters
            Assert.AreEqual(amMoistureTemperatureBoundary.AirPressureUnit, "in/sec");
            // The unit string is asserted exactly as written, "in/sec", and the expected pressure
            // is converted from it like the other values.
            Assert.AreEqual(amMoistureTemperatureBoundary.AirPressure, UnitsConverter.ConvertToDefaultUnits(amMoistureTemperatureBoundary.AirPressureUnit, 3940.94488188976));
            Assert.AreEqual(amMoistureTemperatureBoundary.AirVelocityUnit, "m/sec");
            // Air velocity 0.21 with unit "m/sec" follows the same converted comparison.
            Assert.AreEqual(amMoistureTemperatureBoundary.AirVelocity, UnitsConverter.ConvertToDefaultUnits(amMoistureTemperatureBoundary.AirVelocityUnit, 0.21));
            Assert.AreEqual(amMoistureTemperatureBoundary.ActivateFunction3, true);
            // Function3 comes from FunctionForAirVelocity="3", the last of the three function
            // links. The final check, on ActivateMoistureCemstoneCalc, corresponds to
            // ActivateMoistureZalnetecCalc="False" in the XML.
            Assert.AreEqual(amMoistureTemperatureBoundary.Function3, DataCenter.Instance.AmFunctions[3]);
            Assert.IsTrue(DataCenter.Instance.AmFunctions[3].ParentAmConditions.Contains(amMoistureTemperatureBoundary));

            // Cement-stone calculator
            Assert.AreEqual(amMoistureTemperatureBoundary.ActivateMoistureCemstoneCalc, false);
        }
    }
}
