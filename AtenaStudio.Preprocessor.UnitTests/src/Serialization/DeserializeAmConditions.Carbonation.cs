/*
 * Builds an XML project with one ten-sided polygonal surface that carries a single carbonation
 * boundary condition, then checks that every carbonation field and link survives loading. The XML
 * is assembled line by line in a StringBuilder and passed to DeserializeHelper. Every assertion
 * then reads the shared DataCenter.Instance store, so it relies on whatever the helper leaves
 * there. Values that have a unit are compared with UnitsConverter output rather than fixed
 * numbers, so the test holds whatever the default units are.
 */
using System;
using System.Linq;
using System.Text;

using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Gid;
using AtenaStudio.Preprocessor.Settings;

using CALMENO.GeometryLibrary;

using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
	public partial class DeserializeAmConditions
	{
		/// <summary>
		/// Covers the carbonation condition's own attributes and also its links to a load case, a
		/// surface and a function, in both directions.
		/// </summary>
		[TestMethod]
		public void DeserializeAmCarbonation()
		{
			// Each AppendLine adds one XML line, so the text is readable line by line and
			// whitespace inside attribute values is kept as written.
			var sb = new StringBuilder();
			sb.AppendLine("<Data>");
			sb.AppendLine("    <Geometry>");
			sb.AppendLine("      <Points>");
			// Each point names the two curves that meet at it: point 1 ends curve 10 and starts
			// curve 1, and point 2 ends curve 1 and starts curve 2.
			sb.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"1.2, -1.3, 0\" Curves=\"1, 10\" />");
			sb.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"0.5, -2.1, 0\" Curves=\"1, 2\" />");
			sb.AppendLine("        <Point Id=\"3\" Flag=\"1\" Layer=\"1\" XYZ=\"0.6, -1.4, 0\" Curves=\"2, 3\" />");
			sb.AppendLine("        <Point Id=\"4\" Flag=\"1\" Layer=\"1\" XYZ=\"1.4, -0.4, 0\" Curves=\"3, 4\" />");
			sb.AppendLine("        <Point Id=\"5\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.6, -1.4, 0\" Curves=\"4, 5\" />");
			sb.AppendLine("        <Point Id=\"6\" Flag=\"1\" Layer=\"1\" XYZ=\"1.6, 0.3, 0\" Curves=\"5, 6\" />");
			sb.AppendLine("        <Point Id=\"7\" Flag=\"1\" Layer=\"1\" XYZ=\"0.9, -0.1, 0\" Curves=\"6, 7\" />");
			sb.AppendLine("        <Point Id=\"8\" Flag=\"1\" Layer=\"1\" XYZ=\"0.1, 1.3, 0\" Curves=\"7, 8\" />");
			sb.AppendLine("        <Point Id=\"9\" Flag=\"1\" Layer=\"1\" XYZ=\"1.9, 1.1, 0\" Curves=\"8, 9\" />");
			sb.AppendLine("        <Point Id=\"10\" Flag=\"1\" Layer=\"1\" XYZ=\"3, -0.5, 0\" Curves=\"9, 10\" />");
			sb.AppendLine("      </Points>");
			sb.AppendLine("      <Curves>");
			// Each segment runs from point S to point E, giving the chain 1→2→…→10→1, a closed
			// loop. Every segment names surface 1 as its owner.
			sb.AppendLine("        <LineSegment Id=\"1\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Surfaces=\"1\" />");
			sb.AppendLine("        <LineSegment Id=\"2\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"3\" Surfaces=\"1\" />");
			sb.AppendLine("        <LineSegment Id=\"3\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"4\" Surfaces=\"1\" />");
			sb.AppendLine("        <LineSegment Id=\"4\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"5\" Surfaces=\"1\" />");
			sb.AppendLine("        <LineSegment Id=\"5\" Flag=\"1\" Layer=\"1\" S=\"5\" E=\"6\" Surfaces=\"1\" />");
			sb.AppendLine("        <LineSegment Id=\"6\" Flag=\"1\" Layer=\"1\" S=\"6\" E=\"7\" Surfaces=\"1\" />");
			sb.AppendLine("        <LineSegment Id=\"7\" Flag=\"1\" Layer=\"1\" S=\"7\" E=\"8\" Surfaces=\"1\" />");
			sb.AppendLine("        <LineSegment Id=\"8\" Flag=\"1\" Layer=\"1\" S=\"8\" E=\"9\" Surfaces=\"1\" />");
			sb.AppendLine("        <LineSegment Id=\"9\" Flag=\"1\" Layer=\"1\" S=\"9\" E=\"10\" Surfaces=\"1\" />");
			sb.AppendLine("        <LineSegment Id=\"10\" Flag=\"1\" Layer=\"1\" S=\"10\" E=\"1\" Surfaces=\"1\" />");
			sb.AppendLine("      </Curves>");
			sb.AppendLine("      <Surfaces>");
			// The outer boundary lists the same ten edges, starting at 2 and wrapping to 1.
			// Conditions="1" is the surface-side half of the link whose other half is
			// GeometryIds="1" on the condition.
			sb.AppendLine("        <PolygonalSurface Id=\"1\" Flag=\"1\" Conditions=\"1\" Layer=\"1\" OuterBoundaryEdges=\"2, 3, 4, 5, 6, 7, 8, 9, 10, 1\" />");
			sb.AppendLine("      </Surfaces>");
			sb.AppendLine("    </Geometry>");
			sb.AppendLine("    <BoundaryConditions>");
			// Many numeric attributes come with a paired *Unit attribute. The checks below expect
			// each stored value to equal the raw number converted from that unit. KCO2, CO2, RH,
			// RHAver, RCorr, ParameterB and Psi have no unit and are expected verbatim.
			sb.AppendLine("      <AmCarbonation Id=\"1\" Name=\"Carbonation\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Surface\" GeometryIds=\"1\" WaterMass=\"0.1001\" WaterMassUnit=\"ton/m^3\" CementMass=\"0.0002002\" CementMassUnit=\"kton/m^3\" SCMMass=\"0.0012\" SCMMassUnit=\"g/cm^3\" KCO2=\"0.6\" CO2=\"0.00045\" RH=\"0.76\" ConcreteCover=\"4\" ConcreteCoverUnit=\"dm\" MaxReinfDepth=\"2\" MaxReinfDepthUnit=\"dm\" ActivateFunction=\"True\" Function=\"1\" RHAver=\"0.3\" FTCh=\"3.4\" FTChUnit=\"Pa\" DxCorrDtSpalling=\"0.003236\" DxCorrDtSpallingUnit=\"in/sec\" RCorr=\"4\" ActivateAdvancedParameters=\"True\" ParameterA1=\"0.8\" ParameterA1Unit=\"mm\" ParameterA2=\"0.0004\" ParameterA2Unit=\"dm\" ParameterA3=\"-0.02\" ParameterA3Unit=\"m/kPa\" WD=\"10.3\" WDUnit=\"dm\" ParameterB=\"10.1\" MaxCorrDt=\"727.2\" MaxCorrDtUnit=\"hour\" Psi=\"2\" />");
			sb.AppendLine("    </BoundaryConditions>");
			sb.AppendLine("    <LoadCases>");
			// There are four load cases, but only case 4 lists Conditions="1", which matches
			// LoadCase="4" on the carbonation condition.
			sb.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInSubincrement=\"False\" Color=\"#FF008000\" />");
			sb.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FF0000FF\" />");
			sb.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInSubincrement=\"False\" Color=\"#FFFF0000\" />");
			sb.AppendLine("      <AmLoadCase Id=\"4\" Name=\"General\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"General\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FFFFA500\" Conditions=\"1\" />");
			sb.AppendLine("    </LoadCases>");
			sb.AppendLine("    <SolutionParameters>");
			// The two solution-parameter sets are part of the project data, but nothing below
			// asserts on them.
			sb.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
			sb.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
			sb.AppendLine("      </AmParameters>");
			sb.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
			sb.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
			sb.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
			sb.AppendLine("      </AmParameters>");
			sb.AppendLine("    </SolutionParameters>");
			sb.AppendLine("    <Functions>");
			// Function 1 is the target of Function="1" on the condition. Its time and multiplier
			// series each run from 0 to 1.
			sb.AppendLine("      <AmFunction Id=\"1\" Name=\"1_Function_for_Carbonation\" FunctionType=\"Incremental\" CanChangeFunctionType=\"True\" IsDefinedByListOfCoords=\"True\">");
			sb.AppendLine("        <HorizontalSeries Name=\"Time\" MustBeMonotone=\"True\">0; 1</HorizontalSeries>");
			sb.AppendLine("        <VerticalSeries Name=\"Multiplier\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0; 1</VerticalSeries>");
			sb.AppendLine("      </AmFunction>");
			sb.AppendLine("    </Functions>");
			sb.AppendLine("    <Layers>");
			// The single layer lists all ten points, all ten curves and the surface, matching
			// Layer="1" on each entity.
			sb.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" IsActive=\"True\" Points=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10\" Curves=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10\" Surfaces=\"1\" Color=\"#FF008000\" />");
			sb.AppendLine("    </Layers>");
			sb.AppendLine("  </Data>");

			// The analysis type is set to Static on the global settings before the data is loaded.
			ProjectSettings.Instance.AnalysisType = AtenaStudio.Common.AnalysisType.Static;

			// The helper receives the builder itself. Everything checked afterwards comes from the
			// state it leaves in DataCenter.Instance.
			DeserializeHelper.DeserializeSerializeDeserialize(sb);

			// Geometry is checked first, because the condition assertions below look up
			// GmSurfaces[1] and expect it to exist.
			DeserializeHelper.CheckGeometryValidity();

			// Check number of conditions and load cases
			Assert.AreEqual(DataCenter.Instance.AmLoadCases.Count, 4);

			// Exactly one condition and four load cases are expected, matching the counts in the
			// XML.
			Assert.AreEqual(DataCenter.Instance.AmConditions.Count, 1);
			// This confirms that the only condition is an AmCarbonation, so the following `as`
			// cast yields a non-null object.
			Assert.AreEqual(DataCenter.Instance.AmConditions.Values
				.OfType<AmCarbonation>()
				.Count(), 1);

			// Check AmCarbonation condition
			var amCarbonation = DataCenter.Instance.AmConditions[1] as AmCarbonation;
			// The name and the AutomaticName flag come straight from the XML attributes.
			Assert.AreEqual(amCarbonation.Name, "Carbonation");
			Assert.AreEqual(amCarbonation.AutomaticName, true);
			// The load case is compared with the object stored under id 4, not with the number 4.
			// This proves the id was resolved to a reference.
			Assert.AreEqual(amCarbonation.LoadCase, DataCenter.Instance.AmLoadCases[4]);
			// SubjectType="Surface" in the XML must map to the ConditionSubject.Surface enum
			// value.
			Assert.AreEqual(amCarbonation.SubjectType, ConditionSubject.Surface);

			// Check connection
			Assert.AreEqual(amCarbonation.AssignedGeometry.First(), DataCenter.Instance.GmSurfaces[1]);
			// First() assumes the surface holds exactly this condition at the front of its list.
			// With one condition in the project, nothing else can be there.
			Assert.AreEqual(DataCenter.Instance.GmSurfaces[1].AmConditions.First(), amCarbonation);

			// Check custom properties
			// 1.
			Assert.AreEqual(amCarbonation.WaterMass, UnitsConverter.ConvertToDefaultUnits(amCarbonation.WaterMassUnit, 0.1001));
			// Each unit string must come back exactly as written in the XML. The following pairs
			// follow the same value-then-unit pattern.
			Assert.AreEqual(amCarbonation.WaterMassUnit, "ton/m^3");
			// 2.
			Assert.AreEqual(amCarbonation.CementMass, UnitsConverter.ConvertToDefaultUnits(amCarbonation.CementMassUnit, 0.0002002));
			Assert.AreEqual(amCarbonation.CementMassUnit, "kton/m^3");
			// 3.
			Assert.AreEqual(amCarbonation.SCMMass, UnitsConverter.ConvertToDefaultUnits(amCarbonation.SCMMassUnit, 0.0012));
			Assert.AreEqual(amCarbonation.SCMMassUnit, "g/cm^3");
			// 4.
			Assert.AreEqual(amCarbonation.KCO2, 0.6);
			// 5.
			Assert.AreEqual(amCarbonation.CO2, 0.00045);
			// 6.
			Assert.AreEqual(amCarbonation.RH, 0.76);
			// 7.
			Assert.AreEqual(amCarbonation.ConcreteCover, UnitsConverter.ConvertToDefaultUnits(amCarbonation.ConcreteCoverUnit, 4));
			Assert.AreEqual(amCarbonation.ConcreteCoverUnit, "dm");
			// 8.
			Assert.AreEqual(amCarbonation.MaxReinfDepth, UnitsConverter.ConvertToDefaultUnits(amCarbonation.MaxReinfDepthUnit, 2));
			Assert.AreEqual(amCarbonation.MaxReinfDepthUnit, "dm");
			// 9.
			Assert.AreEqual(amCarbonation.ActivateFunction1, true);
			// The function is compared with the stored object for id 1, so the reference must have
			// been resolved.
			Assert.AreEqual(amCarbonation.Function1, DataCenter.Instance.AmFunctions[1]);
			// The function also records the condition that uses it, so the link is checked from
			// both ends, like the surface link.
			Assert.AreEqual(DataCenter.Instance.AmFunctions[1].ParentAmConditions.First(), amCarbonation);
			// 10.
			Assert.AreEqual(amCarbonation.RHAver, 0.3);
			// 11.
			Assert.AreEqual(amCarbonation.FTCh, UnitsConverter.ConvertToDefaultUnits(amCarbonation.FTChUnit, 3.4));
			Assert.AreEqual(amCarbonation.FTChUnit, "Pa");
			// 12.
			Assert.AreEqual(amCarbonation.DxCorrDtSpalling, UnitsConverter.ConvertToDefaultUnits(amCarbonation.DxCorrDtSpallingUnit, 0.003236));
			Assert.AreEqual(amCarbonation.DxCorrDtSpallingUnit, "in/sec");
			// 13.
			Assert.AreEqual(amCarbonation.RCorr, 4);
			// 14.
			Assert.AreEqual(amCarbonation.ActivateAdvancedParameters, true);
			// 15.
			Assert.AreEqual(amCarbonation.ParameterA1, UnitsConverter.ConvertToDefaultUnits(amCarbonation.ParameterA1Unit, 0.8));
			Assert.AreEqual(amCarbonation.ParameterA1Unit, "mm");
			// 16.
			Assert.AreEqual(amCarbonation.ParameterA2, UnitsConverter.ConvertToDefaultUnits(amCarbonation.ParameterA2Unit, 0.0004));
			Assert.AreEqual(amCarbonation.ParameterA2Unit, "dm");
			// 17.
			Assert.AreEqual(amCarbonation.ParameterA3, UnitsConverter.ConvertToDefaultUnits(amCarbonation.ParameterA3Unit, -0.02));
			Assert.AreEqual(amCarbonation.ParameterA3Unit, "m/kPa");
			// 18.
			Assert.AreEqual(amCarbonation.WD, UnitsConverter.ConvertToDefaultUnits(amCarbonation.WDUnit, 10.3));
			Assert.AreEqual(amCarbonation.WDUnit, "dm");
			// 19.
			Assert.AreEqual(amCarbonation.ParameterB, 10.1);
			// 20.
			Assert.AreEqual(amCarbonation.MaxCorrDt, UnitsConverter.ConvertToDefaultUnits(amCarbonation.MaxCorrDtUnit, 727.2));
			Assert.AreEqual(amCarbonation.MaxCorrDtUnit, "hour");
			// 21.
			Assert.AreEqual(amCarbonation.Psi, 2);
		}
	}
}
