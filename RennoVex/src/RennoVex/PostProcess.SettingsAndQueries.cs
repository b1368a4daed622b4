/*
 * Holds the post-processor's drawing settings and cut-plane collections, and answers the scene's
 * queries and actions. Objects come from CreateNew, which builds one only when FEModelIsSet
 * reports a model, or from CreateCopy, which builds one and then pulls chosen settings groups from
 * a source through UpdatePostProcess. Cut planes, their generators and their annotations sit in
 * collections keyed by the plane object; PlaneDefinition has no equality override, so the same
 * instance, not its ID, ties them together. CheckCutPlaneErrors and valueThresholdsToStrings work
 * locally through PlaneDefinition's vector methods and LINQ. Most other queries answer empty, zero
 * or false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoVex
{
    /// <summary>
    /// The rest of PostProcess: the settings the post-processor keeps for drawing, and the calls
    /// into the native kernel (stubs/RennoVex.Native). Without the kernel there is no model, no
    /// result data and no licence: queries answer empty, actions that need the kernel fail through
    /// their false return, and the licence calls refuse.
    /// </summary>
    public partial class PostProcess
    {
        /// <summary>
        /// A set, so adding a type twice keeps a single entry and removing an absent type does
        /// nothing; HasDrawEntityType reads it.
        /// </summary>
        private readonly HashSet<DrawEntityTypes> drawEntityTypes = new HashSet<DrawEntityTypes>();

        /// <summary>
        /// Every collection is created here, so later code can add to them and UpdatePostProcess
        /// can copy from them without null checks. Lights start on, the model is drawn filled with
        /// an outline, and the undeformed model as an outline. CreateCopy reads IsPreprocessorMode
        /// without an instance, so it is static, and each construction sets it for all objects.
        /// </summary>
        private PostProcess(bool isPreprocessor)
        {
            cutPlanes = new List<PlaneDefinition>();
            cutPlaneAnnotations = new Dictionary<PlaneDefinition, PlaneAnnotation>();
            cutPlanesGenerators = new Dictionary<PlaneDefinition, PlanesGenerator>();
            cutPlanes1DEvolutions = new Dictionary<PlanesGenerator, Planes1DEvolution>();
            cachedOutputItems = new List<int>();
            lightsOn = true;
            modelViewStyle = ModelViewStyle.FilledWithOutline;
            undeformedModelStyle = ModelViewStyle.Outline;
            IsPreprocessorMode = isPreprocessor;
        }

        /// <summary>The post-process object of the kernel's loaded FE model: without the kernel no model is
        /// loaded (FEModelIsSet is false), so there is none, and the callers keep their scene without one.</summary>
        public static PostProcess CreateNew(bool isPreprocessor)
        {
            return FEModelIsSet() ? new PostProcess(isPreprocessor) : null;
        }

        /// <summary>A new object with the settings groups of the source copied over.</summary>
        public static PostProcess CreateCopy(PostProcess source, SceneViewGroups groups)
        {
            // The copy's mode comes from the static IsPreprocessorMode, not from the source, and
            // passing it back to the constructor reassigns the same value. Settings outside the
            // requested groups keep the constructor defaults.
            PostProcess copy = new PostProcess(IsPreprocessorMode);
            copy.UpdatePostProcess(source, groups);
            return copy;
        }

        /// <summary>Takes over the cut planes and the view style of the source.</summary>
        public void UpdatePostProcess(PostProcess source, SceneViewGroups groups)
        {
            // Each flag in groups is tested on its own, so ViewStyle | Cuts takes both; flags
            // other than these two change nothing here.
            if (groups.HasFlag(SceneViewGroups.ViewStyle))
            {
                modelViewStyle = source.modelViewStyle;
                undeformedModelStyle = source.undeformedModelStyle;
            }
            if (groups.HasFlag(SceneViewGroups.Cuts))
            {
                // The new collections are shallow: they hold the same PlaneDefinition,
                // PlanesGenerator and PlaneAnnotation objects as the source. Editing a plane
                // therefore shows in both objects, while adding or removing a plane in one leaves
                // the other's collection alone. The 1D evolutions and cached output items are left
                // as they were.
                cutPlanes = new List<PlaneDefinition>(source.cutPlanes);
                cutPlanesGenerators = new Dictionary<PlaneDefinition, PlanesGenerator>(source.cutPlanesGenerators);
                cutPlaneAnnotations = new Dictionary<PlaneDefinition, PlaneAnnotation>(source.cutPlaneAnnotations);
            }
        }

        public static bool FEModelIsSet()
        {
            return false;
        }

        /// <summary>Kernel licence: none. Returns false with no date (maintenance ended).</summary>
        public static bool GetEndOfMaintenance(out int day, out int month, out int year, out bool isTrialVersion)
        {
            day = 0;
            month = 0;
            year = 0;
            isTrialVersion = false;
            return false;
        }

        /// <summary>Kernel licence: none. Returns false with no features.</summary>
        public static bool GetLicenceFeatures(out bool pythonPreprocessor, out bool pythonPostprocessor, out int analysisTypes, out int spaceTypes)
        {
            pythonPreprocessor = false;
            pythonPostprocessor = false;
            analysisTypes = 0;
            spaceTypes = 0;
            return false;
        }

        public static string GetLicenceString()
        {
            return string.Empty;
        }

        /// <summary>The kernel's update check; nothing to check without it. The silent start-up check stays
        /// quiet; asked for, it fails with an exception, which the caller reports.</summary>
        public static void RunUpdateCheck(bool silent)
        {
            if (!silent)
                throw new NotSupportedException("No update check is available here: the analysis kernel is not available.");
        }

        public static string GetProductVersionString()
        {
            return AtenaStudioVersionInfo.VersionString;
        }

        public static string ModifyToCStringA(string text)
        {
            return text;
        }

        /// <summary>The kernel's expression evaluator: not here, so evaluation fails with a message.</summary>
        public static bool EvaluateExpression(string expression, double x, out double result, out string message)
        {
            // The result is zeroed and the message filled on every call, so a caller that shows
            // the message on false always has text.
            result = 0;
            message = "The analysis kernel is not available.";
            return false;
        }

        public static bool EvaluateExpression(string expression, string[] names, double[][] values, ref double[] result, ref string message)
        {
            // The result is passed by ref and not touched, so the caller's array, null or not,
            // comes back as it went in.
            message = "The analysis kernel is not available.";
            return false;
        }

        public static List<string> GetDataTypesForLocation(string location, DataFormat format)
        {
            return new List<string>();
        }

        public static List<string> GetItemsForDataType(string dataType, string location, out bool lockTaken)
        {
            lockTaken = false;
            return new List<string>();
        }

        public static int getRequestId(string dataType, string location)
        {
            return -1;
        }

        public static List<string> GetNodalDeformationsDataTypes()
        {
            return new List<string>();
        }

        /// <summary>Integrating stress needs the kernel's results: fails, leaving the annotation given (a new empty one for none).</summary>
        public bool IntegrateStressOnCutPlane(PlaneDefinition plane, ref PlaneAnnotation annotation)
        {
            // A passed annotation comes back as the same object with its values unchanged. Only a
            // null one is replaced, by a new annotation bound to plane that is disabled, hidden
            // and all zero. The false return tells the caller that no integration took place.
            annotation ??= new PlaneAnnotation(plane);
            return false;
        }

        /// <summary>Arrow length of a cut plane comes from the model size, which only the kernel knows.</summary>
        private double getArrowLengthOfFirstEnabledCutPlane()
        {
            return 0;
        }

        /// <summary>Drawing is done by the kernel: nothing drawn.</summary>
        public bool RenderScene(IntPtr deviceContext, bool forceRedraw)
        {
            return false;
        }

        /// <summary>Checks that the plane's definition gives a plane (a normal, a tangent, three distinct points off one line).</summary>
        public void CheckCutPlaneErrors(PlaneDefinition plane, out CutPlaneErrorTypes error, out ThreePointsIdentity identity)
        {
            // Starts from no error and no coincident points; the checks below overwrite these, and
            // each early return keeps the first error found.
            error = CutPlaneErrorTypes.PlaneOK;
            identity = ThreePointsIdentity.NotIdentical;
            if (plane.PlaneDefinitionType == PlaneDefinitionTypes.ByThreePoints)
            {
                // Points are compared coordinate by coordinate with exact equality. Points
                // differing by any rounding amount therefore count as distinct, and are caught
                // later only if the normal comes out exactly zero.
                bool same12 = plane.Point1X == plane.Point2X && plane.Point1Y == plane.Point2Y && plane.Point1Z == plane.Point2Z;
                bool same13 = plane.Point1X == plane.Point3X && plane.Point1Y == plane.Point3Y && plane.Point1Z == plane.Point3Z;
                bool same23 = plane.Point2X == plane.Point3X && plane.Point2Y == plane.Point3Y && plane.Point2Z == plane.Point3Z;
                // If point 1 equals point 2 and point 1 equals point 3, then point 2 equals point
                // 3, so two tests are enough for the all-equal case. Any two equal pairs imply the
                // third, so otherwise at most one pair matches, and it is named by the 1-2, 1-3,
                // 2-3 order.
                identity = same12 && same13 ? ThreePointsIdentity.IdentityOfAll
                    : same12 ? ThreePointsIdentity.IdentityOfFirstAndSecond
                    : same13 ? ThreePointsIdentity.IdentityOfFirstAndThird
                    : same23 ? ThreePointsIdentity.IdentityOfSecondAndThird
                    : ThreePointsIdentity.NotIdentical;
                if (identity != ThreePointsIdentity.NotIdentical)
                {
                    error = CutPlaneErrorTypes.PlanePointsIdentity;
                    return;
                }
            }
            // With three points the normal is the normalised cross product of P2-P1 and P3-P1;
            // otherwise it is NormalDirection less NormalOrigin. Normalising keeps a zero vector
            // at exactly zero, which the test below relies on.
            plane.GetNormalVector(out double nx, out double ny, out double nz);
            bool noNormal = nx == 0 && ny == 0 && nz == 0;
            // For three distinct points a zero cross product means they lie on one line. For
            // example, (0,0,0), (1,0,0), (2,0,0) give P2-P1 = (1,0,0), P3-P1 = (2,0,0) and a cross
            // product of (0,0,0). This is reported as PointsOnTheLine, with no tangent check.
            if (noNormal && plane.PlaneDefinitionType == PlaneDefinitionTypes.ByThreePoints)
            {
                error = CutPlaneErrorTypes.PointsOnTheLine;
                return;
            }
            // The tangent has its normal part removed, so a tangent parallel to the normal also
            // counts as zero. For example, normal (0,0,1) and tangent (0,0,3) give d = 3 and
            // (0,0,3) - 3·(0,0,1) = (0,0,0). With a zero normal nothing is removed, and only a
            // tangent whose two ends coincide is zero.
            plane.GetTangentVector(out double tx, out double ty, out double tz);
            bool noTangent = tx == 0 && ty == 0 && tz == 0;
            // Only origin-and-normal planes reach here with a zero normal, when NormalDirection
            // equals NormalOrigin. A fresh PlaneDefinition, with all coordinates zero, is reported
            // as NormalAndTangent.
            if (noNormal && noTangent)
                error = CutPlaneErrorTypes.NormalAndTangent;
            else if (noNormal)
                error = CutPlaneErrorTypes.NormalVectorIsZero;
            else if (noTangent)
                error = CutPlaneErrorTypes.TangentVectorIsZero;
        }

        /// <summary>Releases the native object; none is held without the kernel.</summary>
        private void releaseNativeObject()
        {
        }


        /// <summary>
        /// These are auto-properties: a value set is stored and read back unchanged. Members with a
        /// private setter keep their default of zero or false unless assigned inside the class.
        /// </summary>
        public double ActualMaxCrackWidth { get; private set; }
        public double ActualMinCrackWidth { get; private set; }
        public bool AreDisplayedScalars { get; private set; }
        /// <summary>
        /// Static, so the unit strings are shared by every PostProcess object rather than copied
        /// per object.
        /// </summary>
        public static string BaseForceUnits { get; set; }
        public static string BaseLengthUnits { get; set; }
        public bool CacheOutputData { get; set; }
        public bool CanUseVBO { get; private set; }
        public double CrackInIPsAlpha { get; set; }
        public double CrackInIPsBlue { get; set; }
        public double CrackInIPsGreen { get; set; }
        public double CrackInIPsRed { get; set; }
        public double CrackOutlineAlpha { get; set; }
        public double CrackOutlineBlue { get; set; }
        public double CrackOutlineGreen { get; set; }
        public double CrackOutlineRed { get; set; }
        public double CrackSurfaceAlpha { get; set; }
        public double CrackSurfaceBlue { get; set; }
        public double CrackSurfaceGreen { get; set; }
        public double CrackSurfaceRed { get; set; }
        public CracksDrawingStyle CracksStyle { get; set; }
        public double CracksWidthMultiplier { get; set; }
        public CutPlaneViewStyles CutPlaneViewStyle { get; set; }
        public double DeformationsScale { get; set; }
        public bool DrawFullModelOutline { get; set; }
        public bool DrawLegend { get; set; }
        public float Evolution1DAboveBlue { get; set; }
        public float Evolution1DAboveGreen { get; set; }
        public float Evolution1DAboveRed { get; set; }
        public float Evolution1DBelowBlue { get; set; }
        public float Evolution1DBelowGreen { get; set; }
        public float Evolution1DBelowRed { get; set; }
        public bool Evolution1DDrawArea { get; set; }
        public bool Evolution1DIsFixedDisplacement { get; set; }
        public float Evolution1DLineWidth { get; set; }
        public int Evolution1DLocalExtremesCount { get; set; }
        public int Evolution1DNeighbourhoodOfLocalExtremes { get; set; }
        public double Evolution1DScale { get; set; }
        public bool Evolution1DShowAllLocalExtremes { get; set; }
        public bool Evolution1DShowFirstLast { get; set; }
        public bool Evolution1DShowGuidingLines { get; set; }
        public bool Evolution1DShowLabels { get; set; }
        public bool Evolution1DShowLocalExtremes { get; set; }
        public bool Evolution1DShowMinMax { get; set; }
        public bool Evolution1DUseAutoDisplacementAxis { get; set; }
        public int Evolution1DValueFormat { get; set; }
        public int Evolution1DValuePrecision { get; set; }
        public bool ExportingTo3DPrinterFormat { get; set; }
        public float FaceTransparencyLevel { get; set; }
        public bool FixViewCenterCoords { get; set; }
        public int FontSize { get; set; }
        public double HorizontalScrollPosition { get; set; }
        public bool InvertBackgroundColor { get; set; }
        public bool Is3D { get; private set; }
        /// <summary>
        /// Nullable and never assigned here, so it starts null, a third state apart from true and
        /// false.
        /// </summary>
        public bool? IsEnabledFaceTransparency { get; set; }
        public bool IsLegendVertical { get; set; }
        public bool IsSetProcessObject { get; private set; }
        public bool IsSetSelectionMode { get; private set; }
        public double LegendBackgroundAlpha { get; set; }
        public double LegendBackgroundBlue { get; set; }
        public double LegendBackgroundGreen { get; set; }
        public double LegendBackgroundRed { get; set; }
        public double LimitValueMax { get; set; }
        public double LimitValueMin { get; set; }
        public float LineWidth { get; set; }
        public float LineWidth1DElements { get; set; }
        public int MaxCracksLevel { get; set; }
        public double MinCracksWidth { get; set; }
        public double MinOffset { get; private set; }
        public bool NeedToUpdateScalarColorScale_Standard { get; set; }
        public bool NeedToUpdateScalarColorScale_UserDefined { get; set; }
        public bool NeedToUpdateTensorColorScale_UserDefined { get; set; }
        public bool NeedToUpdateVectorColorScale_UserDefined { get; set; }
        public double NegligibleAngleDifference { get; set; }
        public double PlanesDeltaX { get; private set; }
        public double PlanesDeltaY { get; private set; }
        public double PlanesDeltaZ { get; private set; }
        public int QuadraticsSize { get; set; }
        public ColorScaleTypes ScalarColorScaleType { get; set; }
        public bool ScalarDrawIsoAreas { get; set; }
        public SelectMethods SelectMethod { get; set; }
        public int Show1dBeamsAnd2dShellsAs3dObjects { get; set; }
        public bool ShowAxes { get; set; }
        public bool ShowAxisCross { get; set; }
        public bool ShowAxisCrossInRight { get; set; }
        public bool ShowCracksAsDepressions { get; set; }
        public bool ShowGCodePath { get; set; }
        public bool ShowHiddenFaces { get; set; }
        public bool ShowHiddenSymbols { get; set; }
        public bool ShowInactiveElements { get; set; }
        public double TensorArrowScale { get; set; }
        public ColorScaleTypes TensorColorScaleType { get; set; }
        public bool TensorDrawIsoAreas { get; set; }
        public bool TensorIsFixedMaxLength { get; set; }
        public double TensorLengthScale { get; set; }
        public float TensorLineWidth { get; set; }
        public int TensorMinMaxValuesCount { get; set; }
        public float TensorNegativeAlpha { get; set; }
        public float TensorNegativeBlue { get; set; }
        public float TensorNegativeGreen { get; set; }
        public float TensorNegativeRed { get; set; }
        public float TensorPositiveAlpha { get; set; }
        public float TensorPositiveBlue { get; set; }
        public float TensorPositiveGreen { get; set; }
        public float TensorPositiveRed { get; set; }
        public bool TensorShowAllTensors { get; set; }
        public bool TensorShowAllValues { get; set; }
        public bool TensorShowLabels { get; set; }
        public bool TensorShowMinMaxValues { get; set; }
        public bool TensorShowTensorsInverse { get; set; }
        public double TensorShowTensorsMax { get; set; }
        public double TensorShowTensorsMin { get; set; }
        public double TensorShowTensorsTrueMax { get; private set; }
        public double TensorShowTensorsTrueMin { get; private set; }
        public bool TensorShowValuesInverse { get; set; }
        public double TensorShowValuesMaxRange { get; set; }
        public double TensorShowValuesMinRange { get; set; }
        public bool TensorShowValuesRange { get; set; }
        public bool TensorUseOnlyTwoColors { get; set; }
        public int TensorValueFormat { get; set; }
        public int TensorValuePrecision { get; set; }
        public bool UseAutoCrackWidthMultiplier { get; set; }
        public bool UseRelativeDeformationsScale { get; set; }
        public bool UseVBO { get; set; }
        public ValueLimitsOptions ValueLimitsOption { get; set; }
        public double VectorArrowScale { get; set; }
        public ColorScaleTypes VectorColorScaleType { get; set; }
        public bool VectorDrawIsoAreas { get; set; }
        public bool VectorIsFixedMaxLength { get; set; }
        public int VectorLargestValuesCount { get; set; }
        public double VectorLengthScale { get; set; }
        public float VectorLineWidth { get; set; }
        public float VectorMonoAlpha { get; set; }
        public float VectorMonoBlue { get; set; }
        public float VectorMonoGreen { get; set; }
        public float VectorMonoRed { get; set; }
        public bool VectorShowAllValues { get; set; }
        public bool VectorShowAllVectors { get; set; }
        public bool VectorShowLabels { get; set; }
        public bool VectorShowLargestValues { get; set; }
        public bool VectorShowValuesInverse { get; set; }
        public double VectorShowValuesMaxRange { get; set; }
        public double VectorShowValuesMinRange { get; set; }
        public bool VectorShowValuesRange { get; set; }
        public bool VectorShowVectorsInverse { get; set; }
        public double VectorShowVectorsMax { get; set; }
        public double VectorShowVectorsMin { get; set; }
        public double VectorShowVectorsTrueMax { get; private set; }
        public double VectorShowVectorsTrueMin { get; private set; }
        public bool VectorUseOnlyOneColor { get; set; }
        public int VectorValueFormat { get; set; }
        public int VectorValuePrecision { get; set; }
        public double VerticalScrollPosition { get; set; }
        public double XMax { get; private set; }
        public double XMin { get; private set; }
        public double YMax { get; private set; }
        public double YMin { get; private set; }
        public double ZMax { get; private set; }
        public double ZMin { get; private set; }

        /// <summary>
        /// Together with RemoveDrawEntityType, UnsetAllDrawEntityTypes and HasDrawEntityType, this
        /// keeps a set of types in memory; adding a type already present changes nothing.
        /// </summary>
        public void AddDrawEntityType(DrawEntityTypes type)
        {
            drawEntityTypes.Add(type);
        }

        public void ClearResultData(ResultType resultType, bool canDeallocate)
        {
        }

        public void ClearSelection(SelectionMode mode)
        {
        }

        public bool ClearSignal()
        {
            return default;
        }

        public void CreateDatabaseForResultData(ResultType resultType)
        {
        }

        public void DisplayResultData(ResultType resultType, string dataType, int itemIndex, DataLocation location)
        {
        }

        /// <summary>The export writes the kernel's drawn model: without the kernel nothing is written, so it
        /// fails with an exception, which the caller reports.</summary>
        public void ExportTo3dPrinterFormat(string fileName, string format)
        {
            throw new InvalidOperationException("The analysis kernel is not available: no 3D printer file was written.");
        }

        public void FixEvolution1DDisplacements()
        {
        }

        public void FixTensorMaxLength()
        {
        }

        public void FixVectorMaxLength()
        {
        }

        public static List<string> GetAllDataLocations()
        {
            return new List<string>();
        }

        public List<ElementGroup> GetAllElementGroups()
        {
            return new List<ElementGroup>();
        }

        public List<int> GetAllElementIpsInElement(int groupId, int elementId)
        {
            return new List<int>();
        }

        public List<int> GetAllElementsInGroup(int groupId)
        {
            return new List<int>();
        }

        public List<int> GetAllMacroNodeIDs()
        {
            return new List<int>();
        }

        public List<int> GetAllNodeIDs()
        {
            return new List<int>();
        }

        /// <summary>
        /// Each call returns a fresh list, so a caller can add to it without affecting later calls.
        /// </summary>
        public List<PlaneDefinition> GetCurrentClippingPlanes()
        {
            return new List<PlaneDefinition>();
        }

        public string GetCurrentDeformationsDataType()
        {
            return string.Empty;
        }

        public string GetCurrentResultDataType(ResultType resultType)
        {
            return string.Empty;
        }

        public string GetCurrentResultValueUnitsString(ResultType resultType)
        {
            return string.Empty;
        }

        public static string GetModuleType(string resultFile)
        {
            return string.Empty;
        }

        public void GetNodeCoordinates(int nodeId, bool deformed, out double x, out double y, out double z)
        {
            x = default;
            y = default;
            z = default;
        }

        /// <summary>
        /// The out list comes back null, the default for a reference type, unlike the list queries
        /// here, which return empty lists; callers must test it before iterating.
        /// </summary>
        public void GetNodeCoordsFromSelections(ref List<string> selectionNames, out List<List<ASPoint>> coordinates)
        {
            coordinates = default;
        }

        public void GetPlaneCenterInWindowCoordinates(PlaneDefinition plane, out double x, out double y, out double z)
        {
            x = default;
            y = default;
            z = default;
        }

        /// <summary>
        /// Answers the same as GetCurrentResultDataLocation for the same result type.
        /// </summary>
        public DataLocation GetResultShowLocation(ResultType resultType)
        {
            return GetCurrentResultDataLocation(resultType);
        }

        public bool GetResultVisible(ResultType resultType)
        {
            return default;
        }

        public Dictionary<int, Dictionary<int, List<int>>> GetSelectedElementIPs()
        {
            return new Dictionary<int, Dictionary<int, List<int>>>();
        }

        public Dictionary<int, List<int>> GetSelectedElements()
        {
            return new Dictionary<int, List<int>>();
        }

        public List<int> GetSelectedNodes()
        {
            return new List<int>();
        }

        public static List<string> GetSelectionNamesFromCore(string dataName)
        {
            return new List<string>();
        }

        public static SelectionTypes GetSelectionType(string selectionName)
        {
            return default;
        }

        public static List<int> GetSelectionValues(string selectionName)
        {
            return new List<int>();
        }

        public int GetT3DCurveSegments()
        {
            return default;
        }

        /// <summary>
        /// A zero-length array rather than null, so callers can read its Length without a check.
        /// </summary>
        public double[] GetZoomInFrameMatrix()
        {
            return new double[0];
        }

        /// <summary>
        /// True from an AddDrawEntityType of this type until a RemoveDrawEntityType of it or a call
        /// to UnsetAllDrawEntityTypes.
        /// </summary>
        public bool HasDrawEntityType(DrawEntityTypes type)
        {
            return drawEntityTypes.Contains(type);
        }

        public void InitNodalAndElementsOpFlags()
        {
        }

        public bool IsDrawT3DHoles()
        {
            return default;
        }

        public bool IsDrawT3DSolid()
        {
            return default;
        }

        public bool IsDrawT3DVirtual()
        {
            return default;
        }

        public bool IsDrawT3DWire()
        {
            return default;
        }

        public bool IsSetT3dQuadric(DrawEntityTypes type)
        {
            return default;
        }

        public bool IsShownT3dIds(DrawEntityTypes type)
        {
            return default;
        }

        /// <summary>
        /// Removing a type that is not in the set leaves it unchanged.
        /// </summary>
        public void RemoveDrawEntityType(DrawEntityTypes type)
        {
            drawEntityTypes.Remove(type);
        }

        public void ResetCamera()
        {
        }

        public void RestoreUnavailableColorScales()
        {
        }

        public void SaveAndResetUnavailableColorScales()
        {
        }

        public void ScrollView(int deltaX, int deltaY, double width, double height)
        {
        }

        public void SelectAll(SelectionMode mode)
        {
        }

        public void SelectArea(SelectionMode mode, bool add, int x1, int y1, int x2, int y2)
        {
        }

        public void SelectElementIPs(Dictionary<int, Dictionary<int, List<int>>> elementIPs)
        {
        }

        public void SelectElements(Dictionary<int, List<int>> elements)
        {
        }

        public void SelectNodes(List<int> nodeIds)
        {
        }

        public void SetClippingPlanes(List<PlaneDefinition> planes)
        {
        }

        public void SetCutPlanes(List<PlaneDefinition> planes, Dictionary<PlaneDefinition, PlanesGenerator> generators)
        {
        }

        public bool SetDeformationsDataType(string dataType)
        {
            return default;
        }

        public void SetDrawT3DHoles(bool value)
        {
        }

        public void SetDrawT3DSolid(bool value)
        {
        }

        public void SetDrawT3DVirtual(bool value)
        {
        }

        public void SetDrawT3dWire(bool value)
        {
        }

        public void SetEvolution1DDisplacementAxisIntoPostProcessObject()
        {
        }

        public void SetLightPosition(float x, float y, float z)
        {
        }

        /// <summary>
        /// Stores the style that UpdatePostProcess copies when the ViewStyle group is requested;
        /// the constructor's default is FilledWithOutline.
        /// </summary>
        public void SetModelViewStyle(ModelViewStyle style)
        {
            modelViewStyle = style;
        }

        public void SetT3DCurveSegments(int segments)
        {
        }

        public void SetT3dQuadric(DrawEntityTypes type)
        {
        }

        /// <summary>
        /// Stores the undeformed style that UpdatePostProcess copies with the ViewStyle group; the
        /// constructor's default is Outline.
        /// </summary>
        public void SetUndeformedModelStyle(ModelViewStyle style)
        {
            undeformedModelStyle = style;
        }

        public void SetZoomInFrameMatrix(double[] matrix)
        {
        }

        public void ShowHideT3dIds(DrawEntityTypes type, bool show)
        {
        }

        public void SignalElement(int elementId, int groupId, bool insertToSignalData)
        {
        }

        public void SignalMacroNode(int id, bool insertToSignalData)
        {
        }

        public void SignalNode(int id, bool insertToSignalData)
        {
        }

        /// <summary>
        /// After this, HasDrawEntityType answers false for every type until types are added again.
        /// </summary>
        public void UnsetAllDrawEntityTypes()
        {
            drawEntityTypes.Clear();
        }

        public void UnsetT3dQuadric(DrawEntityTypes type)
        {
        }

        public void Update1DEvolutionDisplacementsAbovePlanes()
        {
        }

        public void UpdateCutPlane1DEvolutions()
        {
        }

        public void UpdatePlaneAnnotations()
        {
        }

        public void UpdatePlaneCenter(PlaneDefinition plane, bool deformed, bool recompute)
        {
        }

        public void setCrackInIPsColor(double red, double green, double blue, double alpha)
        {
        }

        public void setCrackOutlineColor(double red, double green, double blue, double alpha)
        {
        }

        public void setCrackSurfaceColor(double red, double green, double blue, double alpha)
        {
        }

        public void setLegendBackgroundColor(double red, double green, double blue, double alpha)
        {
        }

        /// <summary>One label per threshold: fixed or exponential with the given decimals, otherwise the
        /// shortest text that reads back to the value; in the invariant culture, in which the colour
        /// scale parses its labels.</summary>
        public static List<string> valueThresholdsToStrings(int count, double[] values, int valueFormat, bool autoPrecision, int precision, out int usedPrecision, out int valueLength, out int forcedValueLength)
        {
            // Fixed gives "F" plus the precision, so precision 2 turns 1.5 into "1.50".
            // Exponential gives "E" plus the precision, so 1234.5 becomes "1.23E+003". Any other
            // format value uses "R", which ignores precision.
            string format = valueFormat == (int)ValueFormatTypes.Fixed ? "F" + precision : valueFormat == (int)ValueFormatTypes.Exponential ? "E" + precision : "R";
            // Take(count) bounds the list: a count above values.Length yields every value, and
            // zero or a negative count yields none; a null values array throws.
            List<string> texts = values.Take(count).Select(v => v.ToString(format, System.Globalization.CultureInfo.InvariantCulture)).ToList();
            // The returned precision is the one passed in, even when the "R" format ignores it.
            usedPrecision = precision;
            // Both lengths are the character count of the longest label, so "1.50" and "12.25"
            // give 5. With no labels both are 0, which avoids calling Max on an empty sequence,
            // since that throws.
            valueLength = forcedValueLength = texts.Count == 0 ? 0 : texts.Max(t => t.Length);
            return texts;
        }
    }
}
