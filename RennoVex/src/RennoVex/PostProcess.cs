/*
 * Exposes a native post-processing object, held as a raw pointer, to managed callers: some methods
 * pass that pointer to native routines, some read or write process-wide native values directly,
 * and many only hold display settings in managed fields. Cut planes form a chain of lookups: each
 * plane maps to an annotation and to a planes generator, and each generator maps to a 1D
 * evolution; the Selected* properties walk this chain from selectedPlane. Visibility requests are
 * only stored with a pending flag, and legend strings go into 'future' slots while the 'current'
 * ones are left untouched. The native object is released only on the explicit Dispose path.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;


namespace RennoVex
{
    public partial class PostProcess : IDisposable
    {
        /// <summary>
        /// Dispatches on the drawing method, and values not listed do nothing. Only Immediate has
        /// setup: the first call runs Module1.pfq, seeds srand with the current time from _time64
        /// and sets Module1.hoo, so later calls go straight to Module1.pfs.
        /// </summary>
        public static unsafe void RenderTestModel(OpenGLDrawingMethod method)
        {
            switch (method)
            {
                case OpenGLDrawingMethod.Immediate:
                    if (!Module1.hoo)
                    {
                        Module1.pfq();
                        Module1.srand((uint)Module1._time64(0));
                        Module1.hoo = true;
                    }
                    Module1.pfs();
                    break;
                case OpenGLDrawingMethod.DisplayLists:
                    Module1.pfw();
                    break;
                case OpenGLDrawingMethod.VertexArrays:
                    Module1.pfx();
                    break;
                case OpenGLDrawingMethod.VertexBufferObject:
                    Module1.pfz();
                    break;
                case OpenGLDrawingMethod.VBO_and_IBO:
                    Module1.pgb();
                    break;
            }
        }

        /// <summary>
        /// Reads through the native pointer Module1.hys, so the value is shared process-wide rather
        /// than per instance; SetMaxOutputRecordLength writes the same location.
        /// </summary>
        public static unsafe int GetMaxOutputRecordLength()
        {
            return *Module1.hys;
        }

        public static unsafe void SetMaxOutputRecordLength(int value)
        {
            *Module1.hys = value;
        }

        /// <summary>
        /// Module1.feh is an int flag: any nonzero value reads as true, and the setter stores
        /// exactly 1 or 0. The MarshalAs(U1) attributes here and on the other bool members mark
        /// them as one-byte booleans for marshaling and leave managed behavior unchanged.
        /// </summary>
        public static bool IsPreprocessorMode
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool a;
                if (Module1.feh == 0)
                {
                    a = false;
                }
                else
                {
                    a = true;
                }
                return a;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                Module1.feh = value ? 1 : 0;
            }
        }

        /// <summary>
        /// True whenever Module1.qfi returns nonzero.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsLicenseExpired()
        {
            return Module1.qfi() != 0;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool RefreshFeModelDimension()
        {
            // Without a native object there is nothing to refresh, so this reports false instead
            // of calling Module1.itc.
            if (postProcessPtr == null)
                return false;

            bool refreshed = Module1.itc(postProcessPtr) != 0;

            // Keeps this object reachable until the native call on its pointer has returned.
            GC.KeepAlive(this);

            return refreshed;
        }

        /// <summary>
        /// Only records the request: the caller's list is kept by reference and the matching reset
        /// flag is raised, and nothing here touches the native object. The element and node setters
        /// below follow the same pattern.
        /// </summary>
        public void SetVisibleDomainGroups(List<Tuple<int, bool>> groupsToShow)
        {
            visibleGroupsTemp = groupsToShow;
            visibleGroupsNeedReset = true;
        }

        public void SetVisibleDomainElements(Dictionary<int, List<int>> elementIDs)
        {
            visibleElementIDsTemp = elementIDs;
            visibleElementsNeedReset = true;
        }

        public void SetVisibleDomainNodes(List<int> nodeIDs)
        {
            visibleNodeIDsTemp = nodeIDs;
            visibleNodesNeedReset = true;
        }

        /// <summary>
        /// Disables and hides every cut-plane annotation and every 1D evolution but leaves them in
        /// their dictionaries, so they can be turned back on. Both dictionaries must be non-null
        /// for the loops to run.
        /// </summary>
        public void TurnOffResultsComputedOnlyInPostProcessor()
        {
            foreach (PlaneAnnotation current in cutPlaneAnnotations.Values)
            {
                current.IsEnabled = false;
                current.IsShown = false;
            }
            foreach (Planes1DEvolution current2 in cutPlanes1DEvolutions.Values)
            {
                current2.IsEnabled = false;
                current2.IsShown = false;
            }

            GC.KeepAlive(this);
        }

        public int MaxCachedOutputItemsCount
        {
            get { return this.maxCachedOutputItemsCount; }
            set { this.maxCachedOutputItemsCount = value; }
        }

        public bool UseRelativePlanesDelta
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return this.useRelativePlanesDelta; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { this.useRelativePlanesDelta = value; }
        }

        public double RelativePlanesDelta
        {
            get { return this.relativePlanesDelta; }
            set { this.relativePlanesDelta = value; }
        }

        public double AbsolutePlanesDeltaX
        {
            get { return this.absolutePlanesDeltaX; }
            set { this.absolutePlanesDeltaX = value; }
        }

        public double AbsolutePlanesDeltaY
        {
            get { return this.absolutePlanesDeltaY; }
            set { this.absolutePlanesDeltaY = value; }
        }

        public double AbsolutePlanesDeltaZ
        {
            get { return this.absolutePlanesDeltaZ; }
            set { this.absolutePlanesDeltaZ = value; }
        }

        public bool IsForcedToRedraw
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return this.isForcedToRedraw; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { this.isForcedToRedraw = value; }
        }

        public ModelViewStyle GetModelViewStyle()
        {
            return modelViewStyle;
        }

        /// <summary>
        /// First copies the iso-area flag and color-scale type into the matching Scalar, Vector or
        /// Tensor properties, and any other result type skips that step. The settings are then
        /// pushed to the native object in every case, and only the result of that push is returned.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool SetColorScaleSettings(ColorScaleSettings colorScale)
        {
            if (colorScale.ResultsType == ResultType.Scalar)
            {
                ScalarDrawIsoAreas = colorScale.DrawIsoAreas;
                ScalarColorScaleType = colorScale.ColorScaleType;
            }
            else if (colorScale.ResultsType == ResultType.Vector)
            {
                VectorDrawIsoAreas = colorScale.DrawIsoAreas;
                VectorColorScaleType = colorScale.ColorScaleType;
            }
            else if (colorScale.ResultsType == ResultType.Tensor)
            {
                TensorDrawIsoAreas = colorScale.DrawIsoAreas;
                TensorColorScaleType = colorScale.ColorScaleType;
            }

            bool result = colorScale.SetColorScaleInPostProcessObject(postProcessPtr);

            GC.KeepAlive(this);

            return result;
        }

        /// <summary>
        /// Both overloads build the settings from the native object; this one also passes the
        /// requested scale type and iso-area flag.
        /// </summary>
        public unsafe ColorScaleSettings GetColorScaleSettings(ResultType resultType, ColorScaleTypes type, [MarshalAs(UnmanagedType.U1)] bool drawIsoAreas)
        {
            return new ColorScaleSettings(postProcessPtr, type, drawIsoAreas, resultType);
        }

        public unsafe ColorScaleSettings GetColorScaleSettings(ResultType resultType)
        {
            return new ColorScaleSettings(postProcessPtr, resultType);
        }

        /// <summary>
        /// Forwards to the string overload using the enum member's name, so DataLocation.NONE
        /// becomes "NONE"; GetItemsForDataType and getRequestId forward the same way.
        /// </summary>
        public static List<string> GetDataTypesForLocation(DataLocation location, DataFormat format)
        {
            return GetDataTypesForLocation(location.ToString(), format);
        }

        public static List<string> GetItemsForDataType(string dataType, DataLocation location, out bool lockTaken)
        {
            return GetItemsForDataType(dataType, location.ToString(), out lockTaken);
        }

        public bool AnyEnabledCutPlane
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // A null or empty list means no enabled plane; otherwise the loop stops at the
                // first enabled one.
                if (cutPlanes != null && cutPlanes.Count > 0)
                {
                    foreach (PlaneDefinition current in cutPlanes)
                    {
                        if (current.IsEnabled)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        public bool LightsOn
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return this.lightsOn; }
            set { this.lightsOn = value; }
        }

        public double CutPlanesFontSize
        {
            get { return this.cutPlanesFontSize; }
            set { this.cutPlanesFontSize = value; }
        }

        public bool DrawDeformedModel
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return this.drawDeformedModel; }
            set { this.drawDeformedModel = value; }
        }

        public ModelViewStyle GetUndeformedModelStyle()
        {
            return this.undeformedModelStyle;
        }

        /// <summary>
        /// Raises all three reset flags without changing the stored lists, so the last requested
        /// nodes, elements and groups become pending again.
        /// </summary>
        public void ResetVisibleGroups()
        {
            visibleNodesNeedReset = true;
            visibleElementsNeedReset = true;
            visibleGroupsNeedReset = true;
        }

        /// <summary>
        /// Writes the "future" string only; the matching "current" string is left alone here.
        /// Evolution and types not listed are handled as shown, others are ignored.
        /// </summary>
        public void SetResultLegendValueString(ResultType resultType, string legendString)
        {
            switch (resultType)
            {
                case ResultType.Scalar:
                    futureScalarLegendValueString = legendString;
                    break;
                case ResultType.Evolution:
                    futureEvolution1DLegendValueString = legendString;
                    break;
                case ResultType.Vector:
                    futureVectorLegendValueString = legendString;
                    break;
                case ResultType.Tensor:
                    futureTensorLegendValueString = legendString;
                    break;
            }
        }

        /// <summary>
        /// The saved location fields are ints cast straight to DataLocation, and result types not
        /// listed give NONE.
        /// </summary>
        public DataLocation GetCurrentResultDataLocation(ResultType resultType)
        {
            switch (resultType)
            {
                case ResultType.Scalar:
                    return (DataLocation)saved_output_loc_type;

                case ResultType.Evolution:
                    return (DataLocation)saved_evolution_1D_output_loc_type;

                case ResultType.Vector:
                    return (DataLocation)saved_vector_output_loc_type;

                case ResultType.Tensor:
                    return (DataLocation)saved_tensor_output_loc_type;
            }
            return DataLocation.NONE;
        }

        /// <summary>
        /// Subtracting 1 turns the saved item id into an index, so id 3 gives 2. An id of 0 gives
        /// -1, the same value returned for Vector, Tensor and unlisted types, which have no saved
        /// item id.
        /// </summary>
        public int GetCurrentResultItemIndex(ResultType resultType)
        {
            switch (resultType)
            {
                case ResultType.Scalar:
                    return saved_item_id - 1;

                case ResultType.Evolution:
                    return saved_evolution_1D_item_id - 1;

                case ResultType.Vector:
                case ResultType.Tensor:
                    return -1;
            }
            return -1;
        }

        public double Evolution1DDisplacementAxisX
        {
            get { return this.evolution1DDisplacementAxisX; }
            set { this.evolution1DDisplacementAxisX = value; }
        }

        public double Evolution1DDisplacementAxisY
        {
            get { return this.evolution1DDisplacementAxisY; }
            set { this.evolution1DDisplacementAxisY = value; }
        }

        public double Evolution1DDisplacementAxisZ
        {
            get { return this.evolution1DDisplacementAxisZ; }
            set { this.evolution1DDisplacementAxisZ = value; }
        }

        public bool ClippingAutomaticUpdatePosition
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return this.clippingAutomaticUpdatePosition; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { this.clippingAutomaticUpdatePosition = value; }
        }

        public List<PlaneDefinition> GetCutPlanes()
        {
            return this.cutPlanes;
        }

        /// <summary>
        /// Passes the id straight to Module1.lpz together with this object's native pointer.
        /// </summary>
        public unsafe void ClearIntersectionInfo(int id)
        {
            Module1.lpz(postProcessPtr, id);

            GC.KeepAlive(this);
        }

        public PlaneDefinition SelectedPlane
        {
            get { return this.selectedPlane; }
            set { this.selectedPlane = value; }
        }

        public bool CutsAutomaticUpdatePosition
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return this.cutsAutomaticUpdatePosition; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { this.cutsAutomaticUpdatePosition = value; }
        }

        public Dictionary<PlaneDefinition, PlanesGenerator> GetCutPlanesGenerators()
        {
            return this.cutPlanesGenerators;
        }

        /// <summary>
        /// selectedPlane must be a key in cutPlanesGenerators, or the indexer throws
        /// KeyNotFoundException. With no selected plane the result is null.
        /// </summary>
        public PlanesGenerator SelectedPlanesGenerator
        {
            get
            {
                PlanesGenerator result;
                if (selectedPlane != null)
                {
                    result = this.cutPlanesGenerators[selectedPlane];
                }
                else
                {
                    result = null;
                }

                GC.KeepAlive(this);

                return result;
            }
        }

        public Dictionary<PlaneDefinition, PlaneAnnotation> GetCutPlaneAnnotations()
        {
            return this.cutPlaneAnnotations;
        }

        public void SetCutPlaneAnnotations(Dictionary<PlaneDefinition, PlaneAnnotation> annotations)
        {
            this.cutPlaneAnnotations = annotations;
        }

        /// <summary>
        /// The font size becomes 0.7 of the first enabled plane's arrow length, so a length of 10
        /// gives 7. Lengths below 1 leave the current size unchanged.
        /// </summary>
        public void UpdateCutPlanesFontSize()
        {
            double arrowLengthOfFirstEnabledCutPlane = this.getArrowLengthOfFirstEnabledCutPlane();
            if (arrowLengthOfFirstEnabledCutPlane >= 1)
            {
                this.cutPlanesFontSize = arrowLengthOfFirstEnabledCutPlane * 0.7;
            }
        }

        /// <summary>
        /// Same lookup as SelectedPlanesGenerator but in cutPlaneAnnotations, so the selected plane
        /// must be a key there too.
        /// </summary>
        public PlaneAnnotation SelectedPlaneAnnotation
        {
            get
            {
                PlaneAnnotation result;
                if (selectedPlane != null)
                {
                    result = this.cutPlaneAnnotations[selectedPlane];
                }
                else
                {
                    result = null;
                }

                GC.KeepAlive(this);

                return result;
            }
        }

        public float LegendWidth
        {
            get { return this.legendWidth; }
            set { this.legendWidth = value; }
        }

        public float LegendHeight
        {
            get { return this.legendHeight; }
            set { this.legendHeight = value; }
        }

        public double CutPlaneAxisScale
        {
            get { return this.cutPlaneAxisScale; }
            set { this.cutPlaneAxisScale = value; }
        }

        public bool UpdateCutPlanesFontSizeNeeded
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return this.updateCutPlanesFontSizeNeeded; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { this.updateCutPlanesFontSizeNeeded = value; }
        }

        public bool NeedToUpdatePlaneAnnotations
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return this.needToUpdatePlaneAnnotations; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { this.needToUpdatePlaneAnnotations = value; }
        }

        public bool NeedToRecalculatePlaneAnnotations
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return this.needToRecalculatePlaneAnnotations; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { this.needToRecalculatePlaneAnnotations = value; }
        }

        public Dictionary<PlanesGenerator, Planes1DEvolution> GetCutPlanes1DEvolutions()
        {
            return this.cutPlanes1DEvolutions;
        }

        public void SetCutPlane1DEvolutions(Dictionary<PlanesGenerator, Planes1DEvolution> planes1DEvolutions)
        {
            this.cutPlanes1DEvolutions = planes1DEvolutions;
        }

        /// <summary>
        /// Walks the chain from plane to generator to evolution. The SelectedPlanesGenerator getter
        /// runs twice, repeating the generator lookup each time, and the generator must be a key in
        /// cutPlanes1DEvolutions.
        /// </summary>
        public Planes1DEvolution SelectedPlanes1DEvolution
        {
            get
            {
                Planes1DEvolution result;
                if (SelectedPlanesGenerator != null)
                {
                    result = this.cutPlanes1DEvolutions[SelectedPlanesGenerator];
                }
                else
                {
                    result = null;
                }

                GC.KeepAlive(this);

                return result;
            }
        }

        /// <summary>
        /// These displacement values, and the fixed ones below, have no setter, so only code inside
        /// this class can change them.
        /// </summary>
        public double Evolutions1DDisplacement_Nx
        {
            get { return this.evolutions1DDisplacement_Nx; }
        }

        public double Evolutions1DDisplacement_Vy
        {
            get { return this.evolutions1DDisplacement_Vy; }
        }

        public double Evolutions1DDisplacement_Vz
        {
            get { return this.evolutions1DDisplacement_Vz; }
        }

        public double Evolutions1DDisplacement_Mx
        {
            get { return this.evolutions1DDisplacement_Mx; }
        }

        public double Evolutions1DDisplacement_My
        {
            get { return this.evolutions1DDisplacement_My; }
        }

        public double Evolutions1DDisplacement_Mz
        {
            get { return this.evolutions1DDisplacement_Mz; }
        }

        public double Evolutions1DDisplacement_Forces
        {
            get { return this.evolutions1DDisplacement_Forces; }
        }

        public double Evolutions1DDisplacement_Moments
        {
            get { return this.evolutions1DDisplacement_Moments; }
        }

        public double Evolutions1DFixedDisplacement_Nx
        {
            get { return this.evolutions1DFixedDisplacement_Nx; }
        }

        public double Evolutions1DFixedDisplacement_Vy
        {
            get { return this.evolutions1DFixedDisplacement_Vy; }
        }

        public double Evolutions1DFixedDisplacement_Vz
        {
            get { return this.evolutions1DFixedDisplacement_Vz; }
        }

        public double Evolutions1DFixedDisplacement_Mx
        {
            get { return this.evolutions1DFixedDisplacement_Mx; }
        }

        public double Evolutions1DFixedDisplacement_My
        {
            get { return this.evolutions1DFixedDisplacement_My; }
        }

        public double Evolutions1DFixedDisplacement_Mz
        {
            get { return this.evolutions1DFixedDisplacement_Mz; }
        }

        public double Evolutions1DFixedDisplacement_Forces
        {
            get { return this.evolutions1DFixedDisplacement_Forces; }
        }

        public double Evolutions1DFixedDisplacement_Moments
        {
            get { return this.evolutions1DFixedDisplacement_Moments; }
        }

        /// <summary>
        /// Unlike the displacement values above, the per-component scales can be set from outside.
        /// </summary>
        public double Evolutions1DScale_Nx
        {
            get { return this.evolutions1DScale_Nx; }
            set { this.evolutions1DScale_Nx = value; }
        }

        public double Evolutions1DScale_Vy
        {
            get { return this.evolutions1DScale_Vy; }
            set { this.evolutions1DScale_Vy = value; }
        }

        public double Evolutions1DScale_Vz
        {
            get { return this.evolutions1DScale_Vz; }
            set { this.evolutions1DScale_Vz = value; }
        }

        public double Evolutions1DScale_Mx
        {
            get { return this.evolutions1DScale_Mx; }
            set { this.evolutions1DScale_Mx = value; }
        }

        public double Evolutions1DScale_My
        {
            get { return this.evolutions1DScale_My; }
            set { this.evolutions1DScale_My = value; }
        }

        public double Evolutions1DScale_Mz
        {
            get { return this.evolutions1DScale_Mz; }
            set { this.evolutions1DScale_Mz = value; }
        }

        public bool SameEvolution1DDisplacementForForces
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return this.sameEvolution1DDisplacementForForces; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { this.sameEvolution1DDisplacementForForces = value; }
        }

        public bool SameEvolution1DDisplacementForMoments
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return this.sameEvolution1DDisplacementForMoments; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { this.sameEvolution1DDisplacementForMoments = value; }
        }

        public static int getRequestId(string dataType, DataLocation location)
        {
            return getRequestId(dataType, location.ToString());
        }

        /// <summary>
        /// Passes flag and setFlag through to Module1.isw with a trailing 0, and keeps this object
        /// alive for the duration of the call.
        /// </summary>
        private unsafe void changeFlagForAllNodes(uint flag, int setFlag)
        {
            Module1.isw(postProcessPtr, flag, setFlag, 0);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Gives the annotation's legend the fixed offsets 50 and -50, whatever the plane's
        /// geometry.
        /// </summary>
        private void initCutPlaneLegendPosition(PlaneAnnotation plane)
        {
            plane.LegendX = 50;
            plane.LegendY = -50;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// The native object is released only when this is called with true, as the public Dispose
        /// does; a call with false does nothing.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (!disposing)
                return;

            releaseNativeObject();
        }

        /// <summary>
        /// After release, tells the runtime not to run a finalizer for this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Null means there is no native object. RefreshFeModelDimension checks for this, while the
        /// other native calls pass the pointer on as it is.
        /// </summary>
        private unsafe CCPostProcess* postProcessPtr;

        /// <summary>
        /// The last selected request, item and location for each result type. Location fields hold
        /// DataLocation values as ints, and GetCurrentResultItemIndex reads item ids back minus 1.
        /// </summary>
        private int saved_request_id;

        private int saved_item_id;

        private int saved_output_loc_type;

        private int saved_evolution_1D_request_id;

        private int saved_evolution_1D_item_id;

        private int saved_evolution_1D_output_loc_type;

        private int saved_vector_request_id;

        private int saved_vector_output_loc_type;

        private int saved_tensor_request_id;

        private int saved_tensor_output_loc_type;

        // Backup of already set output items. Serves for avoiding unnecessary re-sets.
        private List<int> cachedOutputItems;

        // Saves past history of maximum number of items stored in cachedOutputItems
        private int maxCachedOutputItemsCount;

        private bool lightsOn;

        private bool drawDeformedModel;

        private ModelViewStyle modelViewStyle;

        private ModelViewStyle undeformedModelStyle;

        private bool isForcedToRedraw;

        private DrawEntityTypes drawEntityType;

        // Temps for passing parameters to update visible...
        private List<Tuple<int, bool>> visibleGroupsTemp;

        private Dictionary<int, List<int>> visibleElementIDsTemp;

        private List<int> visibleNodeIDsTemp;

        /// <summary>
        /// Each flag marks the matching temp list as pending; the SetVisibleDomain* methods and
        /// ResetVisibleGroups only ever set these flags to true.
        /// </summary>
        private bool visibleGroupsNeedReset;

        private bool visibleElementsNeedReset;

        private bool visibleNodesNeedReset;

    	// Legend of the result appearing on iso-planes
        private string futureScalarLegendValueString;

        /// <summary>
        /// Each 'current' string pairs with the 'future' one above it, and
        /// SetResultLegendValueString writes only the future side.
        /// </summary>
        private string currentScalarLegendValueString;

        private string futureEvolution1DLegendValueString;

        private string currentEvolution1DLegendValueString;

        private string futureVectorLegendValueString;

        private string currentVectorLegendValueString;

        private string futureTensorLegendValueString;

        private string currentTensorLegendValueString;

        private float legendWidth;

        private float legendHeight;

        private double cutPlaneAxisScale;

        /// <summary>
        /// Written by UpdateCutPlanesFontSize as 0.7 of an arrow length, or directly through
        /// CutPlanesFontSize.
        /// </summary>
        private double cutPlanesFontSize;

        private bool updateCutPlanesFontSizeNeeded;

        private bool needToUpdatePlaneAnnotations;

        private bool needToRecalculatePlaneAnnotations;

        private bool cutsAutomaticUpdatePosition;

        // Optimized cuts stuff
        private List<PlaneDefinition> cutPlanes;

        private PlaneDefinition selectedPlane;

        /// <summary>
        /// Keyed by the same PlaneDefinition objects as cutPlanesGenerators, and the Selected*
        /// properties look up selectedPlane in both.
        /// </summary>
        private Dictionary<PlaneDefinition, PlaneAnnotation> cutPlaneAnnotations;

        private Dictionary<PlaneDefinition, PlanesGenerator> cutPlanesGenerators;

        /// <summary>
        /// Keyed by generator rather than by plane, so reaching an evolution from a plane takes two
        /// lookups.
        /// </summary>
        private Dictionary<PlanesGenerator, Planes1DEvolution> cutPlanes1DEvolutions;

        // Evolution 1D diagram stuff
        private double evolutions1DDisplacement_Nx;

        private double evolutions1DDisplacement_Vy;

        private double evolutions1DDisplacement_Vz;

        private double evolutions1DDisplacement_Mx;

        private double evolutions1DDisplacement_My;

        private double evolutions1DDisplacement_Mz;

        private double evolutions1DDisplacement_Forces;

        private double evolutions1DDisplacement_Moments;

        private double evolutions1DFixedDisplacement_Nx;

        private double evolutions1DFixedDisplacement_Vy;

        private double evolutions1DFixedDisplacement_Vz;

        private double evolutions1DFixedDisplacement_Mx;

        private double evolutions1DFixedDisplacement_My;

        private double evolutions1DFixedDisplacement_Mz;

        private double evolutions1DFixedDisplacement_Forces;

        private double evolutions1DFixedDisplacement_Moments;

        private bool sameEvolution1DDisplacementForForces;

        private bool sameEvolution1DDisplacementForMoments;

        private double evolutions1DScale_Nx;

        private double evolutions1DScale_Vy;

        private double evolutions1DScale_Vz;

        private double evolutions1DScale_Mx;

        private double evolutions1DScale_My;

        private double evolutions1DScale_Mz;

        // Clipping
        private bool clippingAutomaticUpdatePosition;

        private double absolutePlanesDeltaX;

        private double absolutePlanesDeltaY;

        private double absolutePlanesDeltaZ;

        private double relativePlanesDelta;

        private bool useRelativePlanesDelta;

        private double evolution1DDisplacementAxisX;

        private double evolution1DDisplacementAxisY;

        private double evolution1DDisplacementAxisZ;

        /// <summary>
        /// Minimum and maximum scale bounds are held separately for scalar, vector and tensor
        /// results.
        /// </summary>
        private double saved_scalar_scale_min_val;

        private double saved_scalar_scale_max_val;

        private double saved_vector_scale_min_val;

        private double saved_vector_scale_max_val;

        private double saved_tensor_scale_min_val;

        private double saved_tensor_scale_max_val;
    }
}
