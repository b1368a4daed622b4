/*
 * Reads one load record from the binary import stream and later turns it into a condition on
 * already imported geometry. Read takes DataKind and FCode from its caller, and together they
 * decide which index fields follow in the stream and which per-code attribute object parses the
 * rest. Add needs Read to have run first: it maps DataKind to a condition subject, finds the
 * target geometry with GetGeometry through ImportedId lookups in DataCenter.Instance, and passes
 * it to the matching attribute object. A joint not found on its solid's boundary is looked up
 * among all points and fixed onto a curve, surface or solid of its macroelement.
 */
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using System;
using System.CodeDom.Compiler;
using System.Linq;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TA3Load : TBsObject, IBsFastObject
    {

        #region Properties

        protected TATDataKind DataKind;
        protected TATLoadCase.TATLoadCaseCode FCode;
        protected uint Version;
        public int FIndex;
        protected int FInternalNumber;
        /// <summary>
        /// Zero-based macroelement index for joint, line and surface records; -1 for macroelement,
        /// bar reinforcement, cable and plane reinforcement records, which store none.
        /// </summary>
        protected int TA3Macroelement;
        /// <summary>
        /// For joint, line and surface records, this is the zero-based vertex, edge or face index,
        /// matched as FATBase + 1 against ImportedId; for macroelement records it is matched
        /// against the solid's ImportedId unchanged.
        /// </summary>
        protected int FATBase;
        protected bool FSelected;

        /// <summary>
        /// Read fills only the attribute object matching FCode (and DataKind for forces), and Add
        /// uses that same object; the temperature and contraction objects are read, but Add has no
        /// case for them.
        /// </summary>
        private TA3LoadAttrSelfWeight A3LoadAttrSelfWeight = new TA3LoadAttrSelfWeight();
        private TA3LoadAttrForceJoint A3LoadAttrForceJoint = new TA3LoadAttrForceJoint();
        private TA3LoadAttrForceLine A3LoadAttrForceLine = new TA3LoadAttrForceLine();
        private TA3LoadAttrForceSurface A3LoadAttrForceSurface = new TA3LoadAttrForceSurface();
        private TA3LoadAttrSupport A3LoadAttrSupport = new TA3LoadAttrSupport();
        private TA3LoadAttrDeformation A3LoadAttrDeformation = new TA3LoadAttrDeformation();
        private TA3LoadAttrTemperature A3LoadAttrTemperature = new TA3LoadAttrTemperature();
        private TA3LoadAttrContraction A3LoadAttrContraction = new TA3LoadAttrContraction();
        private TA3LoadAttrPrestressing A3LoadAttrPrestressing = new TA3LoadAttrPrestressing();

        #endregion

        #region Methods

        /// <summary>
        /// Kinds other than these four fall back to Point; keep this in step with
        /// GetConditionSubjectTypeName, whose result is passed alongside this value.
        /// </summary>
        private ConditionSubject GetConditionSubjectType()
        {
            switch (DataKind)
            {
                case TBsObject.TATDataKind.dk_Joint: return ConditionSubject.Point;
                case TBsObject.TATDataKind.dk_Line: return ConditionSubject.Curve;
                case TBsObject.TATDataKind.dk_Surface: return ConditionSubject.Surface;
                case TBsObject.TATDataKind.dk_Macroelement: return ConditionSubject.Solid;
                default: return ConditionSubject.Point;
            }
        }

        private string GetConditionSubjectTypeName()
        {
            switch (DataKind)
            {
                case TBsObject.TATDataKind.dk_Joint: return "Point";
                case TBsObject.TATDataKind.dk_Line: return "Curve";
                case TBsObject.TATDataKind.dk_Surface: return "Surface";
                case TBsObject.TATDataKind.dk_Macroelement: return "Solid";
                default: return "Point";
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Tries, within CcSettings.CoordinateTolerance, the curves, then the surfaces, then the
        /// solids surrounding the point. It returns the first curve or surface whose highest
        /// geometry parents include the solid with Id solidId, or that solid itself, and null when
        /// nothing matches.
        /// </summary>
        protected GmObject GetGeometryMesh(GmPoint point, int solidId)
        {
            foreach (GmCurve gmCurve in DataCenter.Instance.GmCurves.FindCurvesSurroundingPoint(point, CcSettings.CoordinateTolerance))
            {
                if (gmCurve.GetHighestGeometryParents().Any(p => p.Id == solidId))
                {
                    return gmCurve;
                }
            }

            foreach (GmSurface gmSurface in DataCenter.Instance.GmSurfaces.FindSurfacesSurroundingPoint(point, CcSettings.CoordinateTolerance))
            {
                if (gmSurface.GetHighestGeometryParents().Any(p => p.Id == solidId))
                {
                    return gmSurface;
                }
            }

            foreach (GmSolid gmSolid in DataCenter.Instance.GmSolids.FindSolidsSurroundingPoint(point, CcSettings.CoordinateTolerance))
            {
                if (gmSolid.Id == solidId)
                {
                    return gmSolid;
                }
            }

            return null;
        }
        /// <summary>
        /// The looked-up entity, possibly null, is passed on to the point and also returned.
        /// </summary>
        protected GmObject FixOnGeometryMesh(GmPoint point, int solidId)
        {
            GmObject foundGeom = GetGeometryMesh(point, solidId);

            point.FixOnGeometryMesh(foundGeom, true, false, null);
            return foundGeom;
        }

        /// <summary>
        /// In every lookup the last match wins. Last() throws when no solid has the searched
        /// ImportedId, and the cast fails if that solid is not a GmFacetedBrepSolid; a missing
        /// vertex, edge or face just yields null, as do kinds not handled below.
        /// </summary>
        public GmObject GetGeometry(int macroelementID)
        {
            switch (DataKind)
            {
                case TBsObject.TATDataKind.dk_Joint:
                    int vertexID = this.FATBase + 1; // 0 based in A3
                    // The search stops at the first boundary edge whose start or end point has
                    // ImportedId vertexID; a vertex shared by many edges is returned the first
                    // time it is seen.
                    foreach (GmSurface gmSurface in ((GmFacetedBrepSolid)(DataCenter.Instance.GmSolids.Where(p => p.ImportedId == macroelementID)).Last()).OuterBoundary.Faces)
                        foreach (GmCurve face in gmSurface.OuterBoundary.Edges)
                        {
                            if (face.StartPoint.ImportedId == vertexID)
                            {
                                return face.StartPoint;
                            }
                            else if (face.EndPoint.ImportedId == vertexID)
                            {
                                return face.EndPoint;
                            }
                        }
                    // Key for points off the solid's boundary: the macroelement number plus one
                    // goes into the upper bits and the vertex id is XORed into the low bits. For
                    // example, TA3Macroelement 2 and FATBase 4 give vertexID 5 and (3 << 16) ^ 5 =
                    // 196613; shift binds tighter than XOR.
                    int importedId = (this.TA3Macroelement + 1) << 16 ^ vertexID;

                    if (vertexID > 0)
                    {
                        DataCenter.Instance.GmPoints.Where(p => p.ImportedId == importedId);
                        // Searched by TA3Macroelement without adding one; its Id, not its
                        // ImportedId, is what GetGeometryMesh compares.
                        GmFacetedBrepSolid macroelementByMacroelementID = (GmFacetedBrepSolid)DataCenter.Instance.GmSolids.Where(p => p.ImportedId == this.TA3Macroelement).Last();
                        // LastOrDefault() gives null when nothing matches, and the point is fixed
                        // only when found.
                        GmPoint lastPointByImportedId = DataCenter.Instance.GmPoints.Where(p => p.ImportedId == importedId).LastOrDefault();

                        if (lastPointByImportedId != null)
                        {
                            this.FixOnGeometryMesh(lastPointByImportedId, macroelementByMacroelementID.Id);
                            return lastPointByImportedId;
                        }
                    }
                    break;

                case TBsObject.TATDataKind.dk_Line:
                    // The first face that has an edge with ImportedId FATBase + 1 supplies the
                    // result, the last such edge if several match.
                    foreach (var surface in ((GmFacetedBrepSolid)(DataCenter.Instance.GmSolids.Where(p => p.ImportedId == macroelementID)).Last()).OuterBoundary.Faces)
                    {
                        var faces = surface.OuterBoundary.Edges.Where(p => p.ImportedId == this.FATBase + 1);
                        if (faces.Count() > 0)
                        {
                            return faces.Last();
                        }
                    }
                    break;

                case TBsObject.TATDataKind.dk_Surface:
                    foreach (GmSurface gmSurface in ((GmFacetedBrepSolid)(DataCenter.Instance.GmSolids.Where(p => p.ImportedId == macroelementID)).Last()).OuterBoundary.Faces)
                    {
                        if(gmSurface.ImportedId == this.FATBase + 1)
                        {
                            return gmSurface;
                        }
                    }
                    break;

                case TBsObject.TATDataKind.dk_Macroelement:
                    // The macroelementID argument is not used here, since Read sets
                    // TA3Macroelement to -1 for these records.
                    return (GmFacetedBrepSolid)((DataCenter.Instance.GmSolids.Where(p => p.ImportedId == this.FATBase)).Last());
            }

            return null;
        }

        /// <summary>
        /// Returns false when the base Add fails or no geometry is found. Otherwise it returns the
        /// chosen attribute object's result, or true without creating anything for force loads on
        /// macroelements and for codes with no case here, such as temperature and contraction.
        /// </summary>
        public override bool Add(int loadCaseId)
        {
            if (!base.Add())
                return false;

            ConditionSubject conditionSubjectType = GetConditionSubjectType();

            GmObject geometry = GetGeometry(this.TA3Macroelement);
            if (geometry == null)
            {
                return false;
            }
            string conditionSubjectTypeName = GetConditionSubjectTypeName();

            switch (FCode)
            {
                case TATLoadCase.TATLoadCaseCode.lcc_SelfWeight:
                    return A3LoadAttrSelfWeight.Add(conditionSubjectType, loadCaseId, geometry, conditionSubjectTypeName);
                case TATLoadCase.TATLoadCaseCode.lcc_Force:
                    switch (DataKind)
                    {
                        case TBsObject.TATDataKind.dk_Macroelement:
                            break;
                        case TBsObject.TATDataKind.dk_Joint:
                            return A3LoadAttrForceJoint.Add(conditionSubjectType, loadCaseId, geometry, conditionSubjectTypeName);
                        case TBsObject.TATDataKind.dk_Line:
                            return A3LoadAttrForceLine.Add(conditionSubjectType, loadCaseId, geometry, conditionSubjectTypeName);
                        case TBsObject.TATDataKind.dk_Surface:
                            return A3LoadAttrForceSurface.Add(conditionSubjectType, loadCaseId, geometry, conditionSubjectTypeName);
                    }
                    break;
                case TATLoadCase.TATLoadCaseCode.lcc_Support:
                    return A3LoadAttrSupport.Add(conditionSubjectType, loadCaseId, geometry, conditionSubjectTypeName);
                case TATLoadCase.TATLoadCaseCode.lcc_Deformation:
                    return A3LoadAttrDeformation.Add(conditionSubjectType, loadCaseId, geometry, conditionSubjectTypeName);

                case TATLoadCase.TATLoadCaseCode.lcc_Prestressing:
                    // Prestressing gets only the subject type, not the load case or the geometry.
                    return A3LoadAttrPrestressing.Add(conditionSubjectType);

            }
            return true;
        }

        #endregion
        /// <summary>
        /// The stream has no markers, so the order is fixed: base data, Version, FIndex,
        /// FInternalNumber, one or two Int32 indices by DataKind, the FCode attribute block, then
        /// the selected flag.
        /// </summary>
        public bool Read(FineBinaryReader ar, TATDataKind _DataKind, TATLoadCase.TATLoadCaseCode _FCode)
        {
            DataKind = _DataKind;
            FCode = _FCode;

            base.Read(ar);
            Version = ar.ReadVLI();
            FIndex = ar.ReadInt32();
            FInternalNumber = ar.ReadInt32();

            // Other kinds read no index, leaving TA3Macroelement and FATBase unchanged.
            switch (DataKind)
            {
                case TBsObject.TATDataKind.dk_Joint:
                case TBsObject.TATDataKind.dk_Line:
                case TBsObject.TATDataKind.dk_Surface:
                    this.TA3Macroelement = ar.ReadInt32();
                    FATBase = ar.ReadInt32();
                    break;
                case TBsObject.TATDataKind.dk_Macroelement:
                case TBsObject.TATDataKind.dk_BarReinforcement:
                case TBsObject.TATDataKind.dk_Cable:
                case TBsObject.TATDataKind.dk_PlaneReinforcement:
                    this.TA3Macroelement = -1;
                    FATBase = ar.ReadInt32();
                    break;
            }

            switch (FCode)
            {
                case TATLoadCase.TATLoadCaseCode.lcc_SelfWeight:
                    A3LoadAttrSelfWeight.Read(ar);
                    break;
                case TATLoadCase.TATLoadCaseCode.lcc_Prestressing:
                    A3LoadAttrPrestressing.Read(ar);
                    break;
                case TATLoadCase.TATLoadCaseCode.lcc_Contraction:
                    A3LoadAttrContraction.Read(ar);
                    break;
                case TATLoadCase.TATLoadCaseCode.lcc_Temperature:
                    A3LoadAttrTemperature.Read(ar);
                    break;
                case TATLoadCase.TATLoadCaseCode.lcc_Deformation:
                    A3LoadAttrDeformation.Read(ar);
                    break;
                case TATLoadCase.TATLoadCaseCode.lcc_Support:
                    A3LoadAttrSupport.Read(ar);
                    break;
                case TATLoadCase.TATLoadCaseCode.lcc_Force:
                    // Force records of other kinds, including macroelements, have no attribute
                    // block here.
                    switch (DataKind)
                    {
                        case TBsObject.TATDataKind.dk_Macroelement:
                            break;
                        case TBsObject.TATDataKind.dk_Joint:
                            A3LoadAttrForceJoint.Read(ar);
                            break;
                        case TBsObject.TATDataKind.dk_Line:
                            A3LoadAttrForceLine.Read(ar);
                            break;
                        case TBsObject.TATDataKind.dk_Surface:
                            A3LoadAttrForceSurface.Read(ar);
                            break;
                    }
                    break;
            }

            FSelected = ar.ReadBoolean();
            return true;
        }

        public override string ToString()
        {
            string s = base.ToString();
            s += "TBsFastObjectList :\n" +
                "Version = " + Version.ToString() + "\n" +
                "FIndex = " + FIndex.ToString() + "\n" +
                "FInternalNumber = " + FInternalNumber.ToString() + "\n" +
                "FATBase = " + FATBase.ToString() + "\n";
            return s;
        }
    }
}
