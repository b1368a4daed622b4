/*
 * Reads a binary model stream into per-kind arrays of 3D objects, and turns stored load records
 * into condition attributes on the imported geometry. TBsFastObjectList.Read reads a version and
 * an element count. For each element it then reads either a bare Int32 reference or a whole
 * object, and the attribute kind the caller passes picks the target array. Loads go instead into a
 * two-dimensional grid of TBsFastObject<TA3Load> containers, keyed by data kind and load-case
 * code. TA3Load reads one load record with its attribute payload, and its Add later resolves the
 * record to a GmObject in DataCenter.Instance for the matching attribute type. Read must run
 * before Add, since Add depends on DataKind, FCode, TA3Macroelement and FATBase set while reading.
 */
using System;

using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.AttributeModel;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Data.FiniteElementModel;
using AtenaStudio.Preprocessor.Commands;
using System.Security.Policy;
using System.Xml.Schema;

namespace WelmeTec
{
    partial class Program
    {
        /// <summary>
        /// Holds the contents of counted lists read from the stream. Each Read call fills only the
        /// arrays tied to the attribute kind it is given and leaves the others as they were.
        /// </summary>
        class TBsFastObjectList : TBsObject
        {
            /// <summary>
            /// Reads the header inherited from TBsObject, then Version and Count as variable-length
            /// integers, then Count elements in a row. With ReferencesFrom set, each element is one
            /// Int32 stored in the kind's ID array; otherwise it is a whole object read by its own
            /// Read. The caller must pass the DataKind the data was written with, or every later
            /// read is misaligned. LoadDataKind and FCode matter only for dk_A3PropertyLoad. The
            /// single return gives true.
            /// </summary>
            public bool Read(FineBinaryReader ar, TATDataAttrKind DataKind, bool ReferencesFrom = false, TBsObject.TATDataKind LoadDataKind = TBsObject.TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode FCode = TATLoadCase.TATLoadCaseCode.lcc_None)
            {
                // The base part comes first in the stream, ahead of Version, so it must be read
                // before anything else.
                base.Read(ar);
                // Version is stored, but it does not change how the elements below are parsed.
                Version = ar.ReadVLI();
                // Count drives the loop and sets the size of every array allocated below.
                Count = ar.ReadVLI();
                // With Count zero the loop body never runs, so no array is created and the arrays
                // keep whatever they held before, null on a fresh object.
                for (int i = 0; i < Count; i++)
                {
                    // The kind is the same for every element, so one branch runs each time and all
                    // Count elements land in the same array.
                    switch (DataKind)
                    {
                        // dk_None and unlisted kinds consume nothing. For such a kind only the
                        // header is read, and any elements stay unread in the stream.
                        case TATDataAttrKind.dk_None: break;
                        case TATDataAttrKind.dk_A3PropertyAttrMacroelement:
                            if (ReferencesFrom)
                            {
                                // Each array is sized from Count on the first element and reused
                                // afterwards. An array left from an earlier call is kept as is,
                                // not resized.
                                if (A3AttrMacroelementID == null)
                                    A3AttrMacroelementID = new int[Count];
                                A3AttrMacroelementID[i] = ar.ReadInt32();
                            }
                            else
                            {
                                // The length is written on every pass with the same value, so it
                                // equals Count once the loop ends.
                                A3AttrMacroelementLength = (int)Count;
                                if (A3AttrMacroelement == null)
                                    A3AttrMacroelement = new TA3AttrMacroelement[Count];
                                A3AttrMacroelement[i] = new TA3AttrMacroelement();
                                // Macroelements are read with dk_None and lcc_None as kind and
                                // code.
                                A3AttrMacroelement[i].Read(ar, TBsObject.TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode.lcc_None);
                            }
                            break;
                        case TATDataAttrKind.dk_A3PropertyAttrContact:
                            if (ReferencesFrom)
                            {
                                if (A3AttrContactID == null)
                                    A3AttrContactID = new int[Count];
                                A3AttrContactID[i] = ar.ReadInt32();
                            }
                            else
                            {
                                if (A3AttrContact == null)
                                    A3AttrContact = new Program.TA3AttrContact[Count];
                                A3AttrContact[i] = new Program.TA3AttrContact();
                                A3AttrContact[i].Read(ar);
                            }
                            break;
                        case TATDataAttrKind.dk_A3PropertyBarReinforcement:
                            if (ReferencesFrom)
                            {
                                if (A3AttrBarReinforcementID == null)
                                    A3AttrBarReinforcementID = new int[Count];
                                A3AttrBarReinforcementID[i] = ar.ReadInt32();
                            }
                            else
                            {
                                A3AttrBarReinforcementLength = (int)Count;
                                if (A3AttrBarReinforcement == null)
                                    A3AttrBarReinforcement = new TA3AttrBarReinforcement[Count];
                                A3AttrBarReinforcement[i] = new TA3AttrBarReinforcement();
                                A3AttrBarReinforcement[i].Read(ar);
                            }
                            break;
                        case TATDataAttrKind.dk_A3PropertyCable:
                            if (ReferencesFrom)
                            {
                                if (A3AttrCableID == null)
                                    A3AttrCableID = new int[Count];
                                A3AttrCableID[i] = ar.ReadInt32();
                            }
                            else
                            {
                                if (A3AttrCable == null)
                                    A3AttrCable = new TA3AttrCable[Count];
                                A3AttrCable[i] = new Program.TA3AttrCable();
                                A3AttrCable[i].Read(ar);
                            }
                            break;
                        case TATDataAttrKind.dk_A3PropertyPlaneReinforcement:
                            if (ReferencesFrom)
                            {
                                if (A3AttrPlaneReinforcementID == null)
                                    A3AttrPlaneReinforcementID = new int[Count];
                                A3AttrPlaneReinforcementID[i] = ar.ReadInt32();
                            }
                            else
                            {
                                if (A3AttrPlaneReinforcement == null)
                                    A3AttrPlaneReinforcement = new TA3AttrPlaneReinforcement[Count];
                                A3AttrPlaneReinforcement[i] = new TA3AttrPlaneReinforcement();
                                A3AttrPlaneReinforcement[i].Read(ar);
                            }
                            break;
                        case TATDataAttrKind.dk_A3PropertyJointSpring:
                            if (ReferencesFrom)
                            {
                                if (A3AttrJointSpringID == null)
                                    A3AttrJointSpringID = new int[Count];
                                A3AttrJointSpringID[i] = ar.ReadInt32();
                            }
                            else
                            {
                                if (A3AttrJointSpring == null)
                                    A3AttrJointSpring = new TA3AttrJointSpring[Count];
                                A3AttrJointSpring[i] = new TA3AttrJointSpring();
                                A3AttrJointSpring[i].Read(ar);
                            }
                            break;
                        case TATDataAttrKind.dk_A3PropertyLineSpring:
                            if (ReferencesFrom)
                            {
                                if (A3AttrLineSpringID == null)
                                    A3AttrLineSpringID = new int[Count];
                                A3AttrLineSpringID[i] = ar.ReadInt32();
                            }
                            else
                            {
                                if (A3AttrLineSpring == null)
                                    A3AttrLineSpring = new TA3AttrLineSpring[Count];
                                A3AttrLineSpring[i] = new TA3AttrLineSpring();
                                A3AttrLineSpring[i].Read(ar);
                            }
                            break;
                        case TATDataAttrKind.dk_A3PropertySurfaceSpring:
                            if (ReferencesFrom)
                            {
                                if (A3AttrSurfaceSpringID == null)
                                    A3AttrSurfaceSpringID = new int[Count];
                                A3AttrSurfaceSpringID[i] = ar.ReadInt32();
                            }
                            else
                            {
                                if (A3AttrSurfaceSpring == null)
                                    A3AttrSurfaceSpring = new TA3AttrSurfaceSpring[Count];
                                A3AttrSurfaceSpring[i] = new TA3AttrSurfaceSpring();
                                A3AttrSurfaceSpring[i].Read(ar);
                            }
                            break;
                        // Load elements are not split by ReferencesFrom here; the flag is passed
                        // on to the slot container instead.
                        case TATDataAttrKind.dk_A3PropertyLoad:
                            // Each grid dimension equals the number of names in its enum, giving
                            // one slot per name. This relies on the underlying enum values running
                            // from 0 upward without gaps.
                            LoadDataKindLength = Enum.GetNames(typeof(TBsObject.TATDataKind)).Length;
                            FCodeLength = Enum.GetNames(typeof(TATLoadCase.TATLoadCaseCode)).Length;
                            // The grid is created once and shared by all later load reads on this
                            // list, so loads of different kinds and codes accumulate side by side.
                            if (A3Load == null)
                                A3Load = new TBsFastObject<TA3Load>[LoadDataKindLength, FCodeLength];
                            // The enum values become grid indexes; for example, a kind with value
                            // 2 and a code with value 3 land in A3Load[2, 3].
                            int load_index1 = Convert.ToInt32(LoadDataKind);
                            int load_index2 = Convert.ToInt32(FCode);
                            // A value of -1 would fall outside the grid, so it is sent to the last
                            // slot of that dimension; with five kind names, -1 becomes index 4.
                            if (load_index1 == -1) load_index1 = LoadDataKindLength - 1;
                            if (load_index2 == -1) load_index2 = FCodeLength - 1;
                            // Each slot's container is created on first use and then reused for
                            // every i, so all Count loads of one call go into the same container.
                            if (A3Load[load_index1, load_index2] == null)
                                A3Load[load_index1, load_index2] = new TBsFastObject<TA3Load>();
                            // A fresh TA3Load is passed for each element, along with the index i,
                            // the total Count, the reference flag, the kind and the code.
                            A3Load[load_index1, load_index2].Read(new TA3Load(), ar, i, Count, ReferencesFrom, LoadDataKind, FCode);
                            break;
                        case TATDataAttrKind.dk_A3PropertyMeshGroup:
                            if (ReferencesFrom)
                            {
                                if (A3MeshGroupID == null)
                                    A3MeshGroupID = new int[Count];
                                A3MeshGroupID[i] = ar.ReadInt32();
                            }
                            else
                            {
                                // Records of this kind carry one byte ahead of the object data. It
                                // is read and discarded so that TA3MeshGroup.Read starts at its
                                // first field; removing this read would shift every later field by
                                // one byte.
                                ar.ReadByte();
                                A3MeshGroupLength = (int)Count;
                                if (A3MeshGroup == null)
                                    A3MeshGroup = new TA3MeshGroup[Count];
                                A3MeshGroup[i] = new TA3MeshGroup();
                                A3MeshGroup[i].Read(ar);
                            }
                            break;
                        case TATDataAttrKind.dk_A3PropertyGeomObject:
                            if (ReferencesFrom)
                            {
                                if (A3GeomObjectID == null)
                                    A3GeomObjectID = new int[Count];
                                A3GeomObjectID[i] = ar.ReadInt32();
                            }
                            else
                            {
                                // The same leading byte is skipped here. The element index i is
                                // also passed to the geometry object's Read.
                                ar.ReadByte();
                                if (A3GeomObject == null)
                                    A3GeomObject = new TA3GeomObject[Count];
                                A3GeomObject[i] = new TA3GeomObject();
                                A3GeomObject[i].Read(i, ar);
                            }
                            break;
                        case TATDataAttrKind.dk_A3Vertices:
                            if (ReferencesFrom)
                            {
                                if (A3MacroJointID == null)
                                    A3MacroJointID = new int[Count];
                                A3MacroJointID[i] = ar.ReadInt32();
                            }
                            else
                            {
                                // Vertices, edges, half-edges, holes and faces all skip one
                                // leading byte in the same way before reading the object.
                                ar.ReadByte();
                                if (A3MacroJoint == null)
                                    A3MacroJoint = new TA3MacroJoint[Count];
                                A3MacroJoint[i] = new TA3MacroJoint();
                                A3MacroJoint[i].Read(ar);
                            }
                            break;
                        case TATDataAttrKind.dk_A3Edges:
                            if (ReferencesFrom)
                            {
                                if (A3MacroLineID == null)
                                    A3MacroLineID = new int[Count];
                                A3MacroLineID[i] = ar.ReadInt32();
                            }
                            else
                            {
                                ar.ReadByte();
                                if (A3MacroLine == null)
                                    A3MacroLine = new TA3MacroLine[Count];
                                A3MacroLine[i] = new TA3MacroLine();
                                A3MacroLine[i].Read(ar);
                            }
                            break;
                        case TATDataAttrKind.dk_A3HalfEdges:
                            if (ReferencesFrom)
                            {
                                if (F3DMeshHalfEdgeID == null)
                                    F3DMeshHalfEdgeID = new int[Count];
                                F3DMeshHalfEdgeID[i] = ar.ReadInt32();
                            }
                            else
                            {
                                ar.ReadByte();
                                if (F3DMeshHalfEdge == null)
                                    F3DMeshHalfEdge = new T3DMeshHalfEdge[Count];
                                F3DMeshHalfEdge[i] = new T3DMeshHalfEdge();
                                F3DMeshHalfEdge[i].Read(ar);
                            }
                            break;
                        case TATDataAttrKind.dk_A3Holes:
                            if (ReferencesFrom)
                            {
                                if (A3MacroOpeningID == null)
                                    A3MacroOpeningID = new int[Count];
                                A3MacroOpeningID[i] = ar.ReadInt32();
                            }
                            else
                            {
                                ar.ReadByte();
                                if (A3MacroOpening == null)
                                    A3MacroOpening = new TA3MacroOpening[Count];
                                A3MacroOpening[i] = new TA3MacroOpening();
                                A3MacroOpening[i].Read(ar);
                            }
                            break;
                        case TATDataAttrKind.dk_A3Faces:
                            if (ReferencesFrom)
                            {
                                if (A3MacroSurfaceID == null)
                                    A3MacroSurfaceID = new int[Count];
                                A3MacroSurfaceID[i] = ar.ReadInt32();
                            }
                            else
                            {
                                ar.ReadByte();
                                if (A3MacroSurface == null)
                                    A3MacroSurface = new TA3MacroSurface[Count];
                                A3MacroSurface[i] = new TA3MacroSurface();
                                A3MacroSurface[i].Read(ar);
                            }
                            break;
                        case TATDataAttrKind.dk_ATMonitor:
                            if (ReferencesFrom)
                            {
                                if (ATMonitorID == null)
                                    ATMonitorID = new int[Count];
                                ATMonitorID[i] = ar.ReadInt32();
                            }
                            else
                            {
                                // Monitors skip the leading byte as well and record their count in
                                // ATMonitorLength.
                                ar.ReadByte();
                                ATMonitorLength = (int)Count;
                                if (ATMonitor == null)
                                    ATMonitor = new TATMonitor[Count];
                                ATMonitor[i] = new TATMonitor();
                                ATMonitor[i].Read(ar);
                            }
                            break;
                        case TATDataAttrKind.dk_3DMeshContactFace:
                            if (ReferencesFrom)
                            {
                                if (T3DMeshContactFaceID == null)
                                    T3DMeshContactFaceID = new int[Count];
                                T3DMeshContactFaceID[i] = ar.ReadInt32();
                            }
                            else
                            {
                                // The this. prefix tells the field apart from the nested type
                                // Program.T3DMeshContactFace, which has the same name.
                                ar.ReadByte();
                                T3DMeshContactFaceLength = (int)Count;
                                if (this.T3DMeshContactFace == null)
                                    this.T3DMeshContactFace = new Program.T3DMeshContactFace[Count];
                                this.T3DMeshContactFace[i] = new Program.T3DMeshContactFace();
                                this.T3DMeshContactFace[i].Read(ar);
                            }
                            break;
                        default: break;
                    }
                }
                return true;
            }
            /// <summary>
            /// Builds a display node. Its header starts as the class name and is overwritten by
            /// each populated collection, so when both A3GeomObject and A3MacroJoint hold items the
            /// header ends as A3MacroJoint.
            /// </summary>
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem ti = new TreeItem() { Header = "TBsFastObjectList" };
                // Base fields, Version and Count appear only in advanced mode.
                if (advanced)
                {
                    ti.Items.Add(base.GetTreeItem(advanced));
                    ti.Items.Add(GetTreeViewValue("Version", Version));
                    ti.Items.Add(GetTreeViewValue("Count", Count));
                }
                if (A3GeomObject != null)
                {
                    // Count() here is the LINQ extension over the array and yields its length.
                    for (int i = 0; i < A3GeomObject.Count(); i++)
                    {
                        // The header is set inside the loop, so an array that exists but is empty
                        // leaves the header unchanged.
                        ti.Header = "A3GeomObject";
                        ti.Items.Add(A3GeomObject[i].GetTreeItem(advanced));
                    }
                }
                if (A3MacroJoint != null)
                {
                    for (int i = 0; i < A3MacroJoint.Count(); i++)
                    {
                        ti.Header = "A3MacroJoint";
                        ti.Items.Add(A3MacroJoint[i].GetTreeItem(advanced));
                    }
                }
                // Edge references are listed as plain values, one child per ID, and do not change
                // the header. Other arrays filled by Read do not appear in this tree.
                if (A3MacroLineID != null)
                {
                    for (int i = 0; i < A3MacroLineID.Count(); i++)
                    {
                        ti.Items.Add(GetTreeViewValue("A3MacroLineID", A3MacroLineID[i]));
                    }
                }
                return ti;
            }
            /// <summary>
            /// Appends this list's fields after the base text, one name = value pair per line.
            /// </summary>
            public override string ToString()
            {
                string st = base.ToString();
                st = st + "TBsFastObjectList :\n"
                + "Version = " + Version.ToString() + "\n"
                + "Count = " + Count.ToString() + "\n";
                return st;
            }
        }
        /// <summary>
        /// One load record: the kind of object it applies to, the load-case code, the position of
        /// the target in the model, and the attribute data for that code.
        /// </summary>
        class TA3Load : TBsObject, IBsFastObject
        {
            /// <summary>
            /// DataKind and FCode are not read from the stream. Read copies them from its
            /// arguments, so they reflect what the caller passed.
            /// </summary>
            protected TBsObject.TATDataKind DataKind;
            protected TATLoadCase.TATLoadCaseCode FCode;
            protected uint Version;
            public int FIndex;
            protected int FInternalNumber;
            /// <summary>
            /// Stays -1 for records that carry no macroelement reference: the macroelement-level
            /// kinds set it to -1, and kinds Read does not list leave it at this initial value.
            /// </summary>
            protected int TA3Macroelement = -1;
            /// <summary>
            /// GetGeometry compares ImportedId with FATBase + 1 for joints, lines and surfaces, but
            /// with FATBase itself for macroelements.
            /// </summary>
            protected int FATBase;
            protected bool FSelected;
            /// <summary>
            /// Maps the record's kind to the subject type passed to the attribute Add calls. Any
            /// kind other than joint, line, surface or macroelement falls back to JOINT.
            /// </summary>
            private ConditionSubject GetConditionSubjectType()
            {
                switch (DataKind)
                {
                    case TBsObject.TATDataKind.dk_Joint:
                        return ConditionSubject.JOINT;
                    case TBsObject.TATDataKind.dk_Line:
                        return ConditionSubject.LINE;
                    case TBsObject.TATDataKind.dk_Surface:
                        return ConditionSubject.SURFACE;
                    case TBsObject.TATDataKind.dk_Macroelement:
                        return ConditionSubject.SOLID;
                    default:
                        return ConditionSubject.JOINT;
                }
            }
            /// <summary>
            /// Gives the display name that matches GetConditionSubjectType, with the same fallback
            /// to Point for unlisted kinds.
            /// </summary>
            private string GetConditionSubjectTypeName()
            {
                switch (DataKind)
                {
                    case TBsObject.TATDataKind.dk_Joint:
                        return "Point";
                    case TBsObject.TATDataKind.dk_Line:
                        return "Curve";
                    case TBsObject.TATDataKind.dk_Surface:
                        return "Surface";
                    case TBsObject.TATDataKind.dk_Macroelement:
                        return "Solid";
                    default:
                        return "Point";
                }
            }
            /// <summary>
            /// Finds the geometry near point, within CcSettings.CoordinateTolerance, that belongs
            /// to the solid with Id solidId. Curves are searched first, then surfaces, then solids,
            /// so a point on an edge of the solid resolves to that curve rather than a face or the
            /// solid. Returns null when nothing in range belongs to the solid.
            /// </summary>
            protected GmObject GetGeometryMesh(GmPoint point, int solidId)
            {
                foreach (GmCurve curve in DataCenter.Instance.GmCurves.FindCurvesSurroundingPoint(point, CcSettings.CoordinateTolerance))
                {
                    // A curve counts only if one of its highest geometry parents is the solid
                    // itself, so curves of other solids that touch the same point are skipped.
                    foreach (GmObject geometryParent in curve.GetHighestGeometryParents())
                    {
                        if (geometryParent.Id == solidId)
                            return curve;
                    }
                }
                foreach (GmSurface surface in DataCenter.Instance.GmSurfaces.FindSurfacesSurroundingPoint(point, CcSettings.CoordinateTolerance))
                {
                    foreach (GmObject geometryParent in surface.GetHighestGeometryParents())
                    {
                        if (geometryParent.Id == solidId)
                            return surface;
                    }
                }
                // For solids, the candidate's own Id is compared directly.
                foreach (GmSolid solid in DataCenter.Instance.GmSolids.FindSolidsSurroundingPoint(point, CcSettings.CoordinateTolerance))
                {
                    if (solid.Id == solidId)
                        return solid;
                }
                return null;
            }
            /// <summary>
            /// Attaches point to the object found by GetGeometryMesh and returns that object. When
            /// nothing is found, null is passed to FixOnGeometryMesh and returned.
            /// </summary>
            protected GmObject FixOnGeometryMesh(GmPoint point, int solidId)
            {
                GmObject gem = GetGeometryMesh(point, solidId);
                point.FixOnGeometryMesh(gem, true, false, null);
                return gem;
            }
            /// <summary>
            /// Resolves this load record to an object in DataCenter.Instance according to DataKind.
            /// For joints, lines and surfaces, macroelementID selects the solid by ImportedId; for
            /// a macroelement load the solid is picked by FATBase and macroelementID is not used.
            /// Returns null when nothing matches or the kind has no case.
            /// </summary>
            public GmObject GetGeometry(int macroelementID)
            {
                GmObject gm = null;
                switch (DataKind)
                {
                    case TBsObject.TATDataKind.dk_Joint:
                        // Points are matched by ImportedId equal to FATBase + 1; for FATBase 4 the
                        // search looks for ImportedId 5.
                        Int32 importedId = FATBase + 1;
                        // Last() throws InvalidOperationException when no solid has this
                        // ImportedId, and the cast throws InvalidCastException when the last match
                        // is not a GmFacetedBrepSolid. When several solids share the id, the last
                        // one is used.
                        foreach (GmSurface face in ((GmFacetedBrepSolid)DataCenter.Instance.GmSolids.Where(sol => sol.ImportedId == macroelementID).Last()).OuterBoundary.Faces)
                        {
                            // Only the edges of each face's outer boundary are scanned. The first
                            // edge whose start or end point carries the id supplies the returned
                            // point.
                            foreach (GmCurve curve in face.OuterBoundary.Edges)
                            {
                                if (curve.StartPoint.ImportedId == importedId)
                                    return curve.StartPoint;
                                if (curve.EndPoint.ImportedId == importedId)
                                    return curve.EndPoint;
                            }
                        }
                        // Fallback id for points not found on the solid's edges: the macroelement
                        // index plus one is shifted left by 16 bits and XORed with importedId,
                        // since the shift binds tighter than ^. For TA3Macroelement 2 and FATBase
                        // 4 this gives (3 << 16) ^ 5 = 196613.
                        Int32 importedIdBak = (TA3Macroelement + 1) << 16 ^ importedId;
                        // importedId is positive whenever FATBase is zero or more.
                        if (importedId > 0)
                        {
                            DataCenter.Instance.GmPoints.Where(x => x.ImportedId == importedIdBak);
                            // Here the solid is looked up by MacroelementId, not ImportedId, and
                            // LastOrDefault yields null instead of throwing when nothing matches.
                            GmFacetedBrepSolid refSolid = (GmFacetedBrepSolid)DataCenter.Instance.GmSolids.Where(sol => sol.MacroelementId == macroelementID).LastOrDefault();
                            GmPoint point = DataCenter.Instance.GmPoints.Where(x => x.ImportedId == importedIdBak).LastOrDefault();
                            // The point is fixed onto that solid's geometry before it is returned,
                            // so the caller receives a point already attached to nearby geometry.
                            if (point != null && refSolid != null)
                            {
                                FixOnGeometryMesh(point, refSolid.Id);
                                return point;
                            }
                        }
                        // If neither search succeeds, the switch breaks and the method returns
                        // null.
                        break;
                    case TBsObject.TATDataKind.dk_Line:
                        foreach (GmSurface face in ((GmFacetedBrepSolid)DataCenter.Instance.GmSolids.Where(sol => sol.ImportedId == macroelementID).Last()).OuterBoundary.Faces)
                        {
                            // Edges are matched face by face by ImportedId FATBase + 1. The first
                            // face with any match returns its last matching edge.
                            IEnumerable<GmSimpleCurve> edges = face.OuterBoundary.Edges.Where(x => x.ImportedId == FATBase + 1);
                            if (edges.Count() > 0) return edges.Last();
                        }
                        break;
                    case TBsObject.TATDataKind.dk_Surface:
                        foreach (GmSurface face in ((GmFacetedBrepSolid)DataCenter.Instance.GmSolids.Where(sol => sol.ImportedId == macroelementID).Last()).OuterBoundary.Faces)
                        {
                            // Faces are matched by their own ImportedId FATBase + 1, and the first
                            // match is returned.
                            if (face.ImportedId == FATBase + 1)
                                return face;
                        }
                        break;
                    case TBsObject.TATDataKind.dk_Macroelement:
                        // Macroelement loads compare the solid's ImportedId with FATBase directly,
                        // without adding one. Like the other cases, this throws when no solid
                        // matches.
                        return (GmFacetedBrepSolid)DataCenter.Instance.GmSolids.Where(sol => sol.ImportedId == FATBase).Last();
                }
                return null;
            }
            /// <summary>
            /// Turns the record into a condition attribute for load case loadCaseId, using the
            /// values set by Read. Returns false when the base Add fails or the target geometry
            /// cannot be resolved; otherwise the result comes from the attribute type for FCode.
            /// Codes with no case here, such as lcc_Temperature and lcc_Contraction, and force on a
            /// macroelement, return true without adding anything.
            /// </summary>
            public override bool Add(int loadCaseId)
            {
                if (false == base.Add()) return false;
                ConditionSubject subjectType = GetConditionSubjectType();
                // TA3Macroelement, read from the stream, is the macroelementID used to find the
                // solid. It is -1 for records that carry no macroelement reference.
                GmObject gmObject = GetGeometry(TA3Macroelement);
                if (null == gmObject) return false;
                string subjectTypeName = GetConditionSubjectTypeName();
                // The code picks the attribute type. For force, the data kind then selects joint,
                // line or surface force, mirroring the branches in Read.
                switch (FCode)
                {
                    case TATLoadCase.TATLoadCaseCode.lcc_SelfWeight:
                        return A3LoadAttrSelfWeight.Add(subjectType, loadCaseId, gmObject, subjectTypeName);
                    case TATLoadCase.TATLoadCaseCode.lcc_Force:
                        switch (DataKind)
                        {
                            case TBsObject.TATDataKind.dk_Macroelement:
                                break;
                            case TBsObject.TATDataKind.dk_Joint:
                                return A3LoadAttrForceJoint.Add(subjectType, loadCaseId, gmObject, subjectTypeName);
                            case TBsObject.TATDataKind.dk_Line:
                                return A3LoadAttrForceLine.Add(subjectType, loadCaseId, gmObject, subjectTypeName);
                            case TBsObject.TATDataKind.dk_Surface:
                                return A3LoadAttrForceSurface.Add(subjectType, loadCaseId, gmObject, subjectTypeName);
                        }
                        break;
                    case TATLoadCase.TATLoadCaseCode.lcc_Support:
                        return A3LoadAttrSupport.Add(subjectType, loadCaseId, gmObject, subjectTypeName);
                    case TATLoadCase.TATLoadCaseCode.lcc_Deformation:
                        return A3LoadAttrDeformation.Add(subjectType, loadCaseId, gmObject, subjectTypeName);
                    case TATLoadCase.TATLoadCaseCode.lcc_Prestressing:
                        // Prestressing receives only the subject type, unlike the other attribute
                        // types.
                        return A3LoadAttrPrestressing.Add(subjectType);
                    case TATLoadCase.TATLoadCaseCode.lcc_None:
                    default: break;
                }
                return true;
            }
            /// <summary>
            /// Reads one load record in stream order: base part, Version, FIndex, FInternalNumber,
            /// the location fields for the kind, the attribute data for the code, then the
            /// selection flag. _DataKind and _FCode are not in the stream and must match how the
            /// record was written; a wrong value skips or adds fields and misaligns everything
            /// after it.
            /// </summary>
            public bool Read(FineBinaryReader ar, TBsObject.TATDataKind _DataKind, TATLoadCase.TATLoadCaseCode _FCode)
            {
                DataKind = _DataKind;
                FCode = _FCode;
                base.Read(ar);
                Version = ar.ReadVLI();
                FIndex = ar.ReadInt32();
                FInternalNumber = ar.ReadInt32();
                // Joint, line and surface records carry two Int32 values, the macroelement index
                // and then FATBase. Macroelement, bar reinforcement, cable and plane reinforcement
                // records carry only FATBase. Any other kind reads neither and leaves both fields
                // unchanged.
                switch (DataKind)
                {
                    case TBsObject.TATDataKind.dk_Joint:
                    case TBsObject.TATDataKind.dk_Line:
                    case TBsObject.TATDataKind.dk_Surface:
                        TA3Macroelement = ar.ReadInt32();
                        FATBase = ar.ReadInt32();
                        break;
                    case TBsObject.TATDataKind.dk_Macroelement:
                    case TBsObject.TATDataKind.dk_BarReinforcement:
                    case TBsObject.TATDataKind.dk_Cable:
                    case TBsObject.TATDataKind.dk_PlaneReinforcement:
                        TA3Macroelement = -1;
                        FATBase = ar.ReadInt32();
                        break;
                }
                // Each code reads its own attribute payload. Force on a macroelement, lcc_None and
                // any code without a case read nothing here.
                switch (FCode)
                {
                    case TATLoadCase.TATLoadCaseCode.lcc_SelfWeight:
                        A3LoadAttrSelfWeight.Read(ar);
                        break;
                    case TATLoadCase.TATLoadCaseCode.lcc_Force:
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
                    case TATLoadCase.TATLoadCaseCode.lcc_Support:
                        A3LoadAttrSupport.Read(ar);
                        break;
                    case TATLoadCase.TATLoadCaseCode.lcc_Deformation:
                        A3LoadAttrDeformation.Read(ar);
                        break;
                    case TATLoadCase.TATLoadCaseCode.lcc_Temperature:
                        A3LoadAttrTemperature.Read(ar);
                        break;
                    case TATLoadCase.TATLoadCaseCode.lcc_Contraction:
                        A3LoadAttrContraction.Read(ar);
                        break;
                    case TATLoadCase.TATLoadCaseCode.lcc_Prestressing:
                        A3LoadAttrPrestressing.Read(ar);
                        break;
                    case TATLoadCase.TATLoadCaseCode.lcc_None:
                        break;
                }
                // The selection flag is the last field of every record and comes after any
                // attribute data.
                FSelected = ar.ReadBoolean();
                return true;
            }
            /// <summary>
            /// Display node headed by the data kind value. FIndex, FInternalNumber and FATBase
            /// always appear; the base part and Version only in advanced mode.
            /// </summary>
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem ti = new TreeItem() { Header = DataKind };
                if (advanced)
                {
                    ti.Items.Add(base.GetTreeItem(advanced));
                    ti.Items.Add(GetTreeViewValue("Version", Version));
                }
                ti.Items.Add(GetTreeViewValue("FIndex", FIndex));
                ti.Items.Add(GetTreeViewValue("FInternalNumber", FInternalNumber));
                ti.Items.Add(GetTreeViewValue("FATBase", FATBase));
                return ti;
            }
            /// <summary>
            /// Appends Version, FIndex, FInternalNumber and FATBase to the base text, one per line.
            /// </summary>
            public override string ToString()
            {
                string st = base.ToString();
                st = st + "TBsFastObjectList :\n"
                + "Version = " + Version.ToString() + "\n"
                + "FIndex = " + FIndex.ToString() + "\n"
                + "FInternalNumber = " + FInternalNumber.ToString() + "\n"
                + "FATBase = " + FATBase.ToString() + "\n";
                return st;
            }
        }
    }
}
