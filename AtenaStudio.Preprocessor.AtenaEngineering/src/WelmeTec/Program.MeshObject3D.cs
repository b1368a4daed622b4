/*
 * Reads a 3D object record and a mesh object record from a FineBinaryReader stream, and turns the
 * object's vertices, edges and faces into geometry held in DataCenter.Instance. T3DObject.Read
 * consumes the stream in a fixed order. When points already exist, it links vertex pairs into
 * GmLineCurve instances, builds surfaces from face border edges and gathers them into one GmSolid
 * tagged with the caller's index i. T3DMeshObject.Read runs that object read first, then loads
 * element, node, half-edge and face arrays, and gates optional fields on its own version number
 * bn. Both classes also expose a display tree item and a text form.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Serialization.IO;
using AtenaStudio.Preprocessor.Data.Serialization.DXF;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Commands;
using System.Security.Cryptography.X509Certificates;
using zlib.net;
using System.IO;
using System.Linq;
using CALMENO.GeometryLibrary;





namespace WelmeTec
{
    partial class Program
    {
        #region T3DObject tree

        private partial class T3DObject : T3DBase
        {
            #region Members

            /// <summary>
            /// Vertex list read straight from the stream; its A3MacroJoint items carry the FNumber
            /// values used to look up existing GmPoint entries by ImportedId.
            /// </summary>
            public TBsFastObjectList FVertices = new TBsFastObjectList();
            /// <summary>
            /// Half-edges are read only to advance the stream; nothing in this method uses them
            /// afterwards.
            /// </summary>
            private TBsFastObjectList FHalfEdges = new TBsFastObjectList();
            /// <summary>
            /// Filled only for version 2 and above. Each edge's FVertex1 and FVertex2 are positions
            /// in FVertices, not vertex numbers.
            /// </summary>
            private TBsFastObjectList FEdges = new TBsFastObjectList();
            private TBsFastObjectList FHoles = new TBsFastObjectList();
            /// <summary>
            /// Faces whose FBorderEdges ids are resolved to curves to build surfaces and the solid.
            /// </summary>
            private TBsFastObjectList FFaces = new TBsFastObjectList();
            private TXYZPt FGravityCenter = new TXYZPt(0, 0, 0);
            private TXYZBox FBoundingBox = new TXYZBox();
            #endregion

            #region Methods

            /// <summary>
            /// Parameter i is the object's index; it becomes the solid's ImportedId and name
            /// suffix, and it salts the ids of unconnected vertices. The reads must stay in stream
            /// order: base, version, vertices, half-edges, edges and holes (version 2 and above),
            /// faces, gravity center, bounding box and merged flag. Skipping or reordering one read
            /// shifts every later value.
            /// </summary>
            public virtual bool Read(int i, FineBinaryReader ar)
            {
                base.Read(ar);
                // bm is this record's version and chooses between the two edge layouts below.
                bm = ar.ReadVLI();
                FVertices.Read(ar, TATDataAttrKind.dk_A3Vertices, false, TATDataKind.dk_None, TATLoadCaseCode.lcc_None);
                FHalfEdges.Read(ar, TATDataAttrKind.dk_A3HalfEdges, false, TATDataKind.dk_None, TATLoadCaseCode.lcc_None);

                // Verze1
                if (bm < 2)
                {
                    // Curves are built only if points were already loaded elsewhere, because every
                    // endpoint is resolved from DataCenter.Instance.GmPoints by ImportedId.
                    if (!DataCenter.Instance.GmPoints.IsEmpty)
                    {
                        // Without an edge list, edges are inferred from shared line ids. Two
                        // vertices whose FVertexEdges lists contain the same id become the
                        // endpoints of one curve. The cost grows with vertices squared times ids
                        // squared.
                        foreach (TA3MacroJoint vertex1 in FVertices.A3MacroJoint)
                        {
                            if (vertex1.FVertexEdges.A3MacroLineID != null)
                            {
                                foreach (int id in vertex1.FVertexEdges.A3MacroLineID)
                                {

                                    foreach (TA3MacroJoint vertex2 in FVertices.A3MacroJoint)
                                    {
                                        // The strict FNumber ordering visits each unordered vertex
                                        // pair once, so a shared id between vertices 3 and 7
                                        // yields one curve, not two. A vertex is never paired with
                                        // itself.
                                        if (vertex1.FNumber < vertex2.FNumber)
                                        {
                                            if (vertex2.FVertexEdges.A3MacroLineID != null)
                                            {
                                                foreach (int id2 in vertex2.FVertexEdges.A3MacroLineID)
                                                {
                                                    if (id == id2)
                                                    {


                                                        // Last picks the most recently added point with that
                                                        // imported id when several match, and throws
                                                        // InvalidOperationException if none matches.
                                                        GmPoint p1 = DataCenter.Instance.GmPoints.Where(p => p.ImportedId == vertex1.FNumber).Last();
                                                        GmPoint p2 = DataCenter.Instance.GmPoints.Where(p => p.ImportedId == vertex2.FNumber).Last();
                                                        // The shared line id becomes the curve's ImportedId
                                                        // and name, so the face loop below can look curves
                                                        // up by the raw border edge id when bm is below 2.
                                                        GmLineCurve l = new GmLineCurve(new CcLineCurve(p1.CcPoint, p2.CcPoint), null,null,false);
                                                        p1.AddParentCurve(l);
                                                        p2.AddParentCurve(l);
                                                        l.ImportedId=id;
                                                        l.Name = id.ToString();
                                                        DataCenter.Instance.GmCurves.Add(l);

                                                    }
                                                }

                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }


                }

                else
                {

                    // The edge list is read before the point check so that the stream stays
                    // aligned even when no points exist.
                    FEdges.Read(ar, TATDataAttrKind.dk_A3Edges, false, TATDataKind.dk_None, TATLoadCaseCode.lcc_None);

                    if (!DataCenter.Instance.GmPoints.IsEmpty)
                    {


                        foreach (TA3MacroLine line in FEdges.A3MacroLine)
                        {
                            // Indexing by FVertex1 and FVertex2 needs them to be valid positions
                            // in FVertices; an out-of-range value throws.
                            TA3MacroJoint v1 = FVertices.A3MacroJoint[line.FVertex1];
                            TA3MacroJoint v2 = FVertices.A3MacroJoint[line.FVertex2];
                            GmPoint p1 = DataCenter.Instance.GmPoints.Where(p => p.ImportedId == v1.FNumber).Last();
                            GmPoint p2 = DataCenter.Instance.GmPoints.Where(p => p.ImportedId == v2.FNumber).Last();
                            // The curve takes the edge's own FNumber as ImportedId. The face loop
                            // maps border edge indices to this number through FEdges.
                            GmLineCurve l = new GmLineCurve(new CcLineCurve(p1.CcPoint, p2.CcPoint))
                            {
                                ImportedId = line.FNumber,
                                Name = line.FNumber.ToString()
                            };
                            // Both endpoints register the curve as a parent, which links points to
                            // the curves that use them.
                            p1.AddParentCurve(l);
                            p2.AddParentCurve(l);
                            DataCenter.Instance.GmCurves.Add(l);



                        }
                        


                        // Finds vertices that no edge touches, by a linear scan of all edges per
                        // vertex, and gives their points a new imported id.
                        foreach (TA3MacroJoint fVertex in FVertices.A3MacroJoint)
                        {
                            bool pointExistsC = false;
                            foreach (TA3MacroLine line in FEdges.A3MacroLine)
                            {

                                TA3MacroJoint v1 = FVertices.A3MacroJoint[line.FVertex1];
                                TA3MacroJoint v2 = FVertices.A3MacroJoint[line.FVertex2];
                                // Vertices are compared by FNumber after resolving the edge's
                                // indices, so two entries sharing a number count as the same
                                // vertex.
                                if (fVertex.FNumber == v1.FNumber || fVertex.FNumber == v2.FNumber)
                                {
                                    pointExistsC = true;
                                    break;

                                }

                            }
                                if (pointExistsC == false)
                                {
                                GmPoint p = DataCenter.Instance.GmPoints.Where(po => po.ImportedId == fVertex.FNumber).Last();
                                // Addition binds tighter than shift, so the new id is ((i + 1) <<
                                // 16) XOR FNumber. For i = 0 and FNumber = 5 this gives 65536 ^ 5
                                // = 65541. Lookups by the plain vertex number no longer match this
                                // point afterwards.
                                p.ImportedId = (i+1<<16) ^ fVertex.FNumber;
                                // The changed ImportedId is written back through Update on the
                                // same collection.
                                DataCenter.Instance.GmPoints.Update(p);

                                

                                }
                        }
                        
                    }
                    // Holes exist in the stream only from version 2 on and are read after edges.
                    // Nothing here uses them.
                    FHoles.Read(ar, TATDataAttrKind.dk_A3Holes, false, TATDataKind.dk_None, TATLoadCaseCode.lcc_None);
                }

                // Faces are read in every version and always after the edge-dependent section.
                FFaces.Read(ar, TATDataAttrKind.dk_A3Faces, false, TATDataKind.dk_None, TATLoadCaseCode.lcc_None);

                // Surfaces and the solid are built only when curves exist, including curves added
                // by earlier objects. The faces are still read from the stream either way.
                if (!DataCenter.Instance.GmCurves.IsEmpty)
                {

                    List<GmPolygonalSurface> surfaces = new List<GmPolygonalSurface>();
                    foreach (TA3MacroSurface face in FFaces.A3MacroSurface)
                    {

                        List<GmLineCurve> l_list = new List<GmLineCurve>();
                        // Each border edge id resolves to one curve. The cast and Last throw if
                        // the match is missing or is not a GmLineCurve.
                        foreach (int edgeindex in face.FBorderEdges.A3MacroLineID)
                        {
                            // Below version 2 the object has no edge list, and its curves carry
                            // the border edge id as imported id.
                            int lineNumber = bm < 2 ? edgeindex : FEdges.A3MacroLine[edgeindex].FNumber;
                            // When several curves share the id, Last takes the one added most
                            // recently, normally the one created by this object.
                            GmLineCurve l = (GmLineCurve)DataCenter.Instance.GmCurves.Where(p => p.ImportedId == lineNumber).Last();
                            l_list.Add(l);
                            
                            



                        }

                        // The face's border curves pass to GmSurface.Create as simple curves. Any
                        // curve whose CcCurve is not a CcSimpleCurve becomes null in that
                        // sequence.
                        GmSurface s = GmSurface.Create(l_list.Select(c => c.CcCurve as CcSimpleCurve));
                        // The object cast makes this a reference null test that ignores any
                        // overloaded == operator. Faces for which Create returns null are left
                        // out.
                        if ((object)s != null) {
                            s.ImportedId = face.FNumber;
                            DataCenter.Instance.GmSurfaces.Add(s);
                            // The as cast yields null when the created surface is not a
                            // GmPolygonalSurface, and that null is still added to the list.
                            surfaces.Add(s as GmPolygonalSurface);
                        }
                    }
                    // All surfaces from this object's faces go into one solid. If Create returns
                    // null, no solid is stored and the surfaces stay in GmSurfaces.
                    GmSolid gmSolid = GmSolid.Create(surfaces);
                    if ((object)gmSolid != null)
                    {
                        gmSolid.ImportedId = i;
                        // For i = 4 the name is "Macroelement 4", matching ImportedId 4.
                        gmSolid.Name = "Macroelement " + i.ToString();
                        DataCenter.Instance.GmSolids.Add(gmSolid);
                    }






                }
                // These trailing values follow the faces in every version and are read even when
                // no geometry was built.
                FGravityCenter.Read(ar);
                FBoundingBox.Read(ar);
                FMergedContruction = ar.ReadBoolean();
                return true;


            }

            /// <summary>
            /// Advanced mode adds the base item and the version. The vertex list is added in both
            /// modes and is the only child in basic mode.
            /// </summary>
            public Program.TreeItem GetTreeItem(bool advanced = false)
            {
                Program.TreeItem item = new Program.TreeItem();
                item.Header = "T3DObject";
                if (advanced)
                {
                    item.Items.Add(base.GetTreeItem(advanced));
                    item.Items.Add(Program.GetTreeViewValue("Version", bm));
                }

                item.Items.Add(FVertices.GetTreeItem(advanced));
                return item;
            }
            public override string ToString()
            {
                // Appends this record's version after the base text.
                return base.ToString() + "TATBase :\nVersion = " + bm.ToString() + "\n";
            }
        }
        #endregion
        #endregion

        #region T3DMeshObject Tree

        private partial class T3DMeshObject : T3DObject
        {
            /// <summary>
            /// Mesh record version, read after the whole object part. It decides node layout and
            /// which optional trailing fields exist.
            /// </summary>
            protected uint bn;
            private TCC1DElement[] FElements1D;
            private TCC2DElement[] FElements2D;
            private TCC3DElement[] FElements3D;
            private TUzelKP[] FFENodes;
            private THranaKP[] FFEHalfEdges;
            private TPlocha[] FFEFaces;
            /// <summary>
            /// Stored counts read from the stream after the arrays; they are not checked against
            /// the array lengths.
            /// </summary>
            private uint FFEFacesCount;
            private uint FFEHalfEdgesCount;
            private TXYZPt[] FOriginalFENodes;
            private TXYZPt[][] FOriginalInternalPoints;
            private TBsFastIntegerVector FGroupIDs;
            private TElementDimension FElementsDimension;
            private bool FCrossSectionObject;
            private TMeshObjectType FMeshObjectType;
            #region Load Function
            /// <summary>
            /// Each loader reads an Int32 count and then that many records. A count of zero gives
            /// an empty array, and a negative count makes the array allocation throw
            /// OverflowException.
            /// </summary>
            private TCC1DElement[] LoadPolePrvku1D(FineBinaryReader ar)
            {
                int num = ar.ReadInt32();
                TCC1DElement[] prvek1DArray = new TCC1DElement[num];
                for (int index = 0; index < num; ++index)
                {
                    prvek1DArray[index] = new TCC1DElement();
                    prvek1DArray[index].Read(ar);
                }
                return prvek1DArray;
            }

            private TCC2DElement[] LoadPolePrvku2D(FineBinaryReader ar)
            {
                int num = ar.ReadInt32();
                TCC2DElement[] prvek2DArray = new TCC2DElement[num];
                for (int index = 0; index < num; ++index)
                {
                    prvek2DArray[index] = new TCC2DElement();
                    prvek2DArray[index].Read(ar);
                }
                return prvek2DArray;
            }

            private TCC3DElement[] LoadPolePrvku3D(FineBinaryReader ar)
            {
                int num = ar.ReadInt32();
                TCC3DElement[] prvek3Darray = new TCC3DElement[num];
                for (int index = 0; index < num; ++index)
                {
                    prvek3Darray[index] = new TCC3DElement();
                    prvek3Darray[index].Read(ar);
                }
                return prvek3Darray;
            }

            /// <summary>
            /// Versions above 5 carry an extra variable-length integer before the count; it is read
            /// and discarded. The same version number then decides each node's layout.
            /// </summary>
            private TUzelKP[] LoadFENodesArray(FineBinaryReader ar, uint version)
            {
                if (version > 5U)
                    ar.ReadVLI();
                int num = ar.ReadInt32();
                TUzelKP[] uzelKpArray = new TUzelKP[num];
                for (int index = 0; index < num; ++index)
                {
                    uzelKpArray[index] = new TUzelKP();
                    uzelKpArray[index].Read(ar, version);
                }
                return uzelKpArray;
            }

            private THranaKP[] LoadPoleHranaKP(FineBinaryReader ar)
            {
                int num = ar.ReadInt32();
                THranaKP[] thranaKpArray = new THranaKP[num];
                for (int index = 0; index < num; ++index)
                {
                    thranaKpArray[index] = new THranaKP();
                    thranaKpArray[index].Read(ar);
                }
                return thranaKpArray;
            }

            private TPlocha[] LoadPolePlochKP(FineBinaryReader ar)
            {
                int num = ar.ReadInt32();
                TPlocha[] tplochaArray = new TPlocha[num];
                for (int index = 0; index < num; ++index)
                {
                    tplochaArray[index] = new TPlocha();
                    tplochaArray[index].Read(ar);
                }
                return tplochaArray;
            }

            #endregion
            /// <summary>
            /// The object part, including all geometry creation in the base Read, finishes before
            /// any mesh data is read. Field order follows the stream layout, so every version gate
            /// here must match the writer.
            /// </summary>
            public override bool Read(int i, FineBinaryReader ar)
            {
                base.Read(i, ar);
                bn = ar.ReadVLI();
                FElements1D = LoadPolePrvku1D(ar);
                FElements2D = LoadPolePrvku2D(ar);
                FElements3D = LoadPolePrvku3D(ar);
                // Versions 0 and 1 share node layout 0. Higher versions pass through, so bn = 3
                // reads nodes without a global index, and bn = 6 adds the leading integer, the
                // global index and interpolation info.
                switch (bn)
                {
                    case 0:
                    case 1:
                        FFENodes = LoadFENodesArray(ar, 0U);
                        break;
                    default:
                        FFENodes = LoadFENodesArray(ar, bn);
                        break;
                }

                FFEHalfEdges = LoadPoleHranaKP(ar);
                FFEFaces = LoadPolePlochKP(ar);
                // Records older than version 2 hold two extra Int32 values here. They are read
                // only to step past them.
                if (bn < 2U)
                {
                    int num = (int)ar.ReadInt32();
                    num = (int)ar.ReadInt32();
                }
                FFEFacesCount = ar.ReadUInt32();
                FFEHalfEdgesCount = ar.ReadUInt32();
                FOriginalFENodes = ar.ReadXYZPtDynArray();
                FOriginalInternalPoints = ar.ReadXYZPtDynArray2D();
                // Group ids exist only from version 3 on; below that FGroupIDs stays null.
                if (bn >= 3U)
                {
                    FGroupIDs = new TBsFastIntegerVector();
                    FGroupIDs.Read(ar);
                }
                // Without a stored dimension, versions below 4 default to ed_none2.
                if (bn >= 4U)
                    FElementsDimension = (TElementDimension)ar.ReadInt32();
                else
                    FElementsDimension = TElementDimension.ed_none2;
                // Version 5 and above append the cross-section flag, the mesh object type and one
                // more boolean, which is read only to advance the stream.
                if (bn >= 5U)
                {
                    FCrossSectionObject = ar.ReadBoolean();
                    FMeshObjectType = (TMeshObjectType)ar.ReadInt32();
                    ar.ReadBoolean();
                }
                return true;
            }


            /// <summary>
            /// Advanced mode wraps the base item and the version under a new header. Basic mode
            /// returns the base item itself and drops the new one.
            /// </summary>
            public Program.TreeItem GetTreeItem(bool advanced = false)
            {
                Program.TreeItem item = new Program.TreeItem();
                item.Header = "THranaKP";
                if (advanced)
                {
                    item.Items.Add(base.GetTreeItem(advanced));
                    item.Items.Add(Program.GetTreeViewValue("Version", this.bn));
                }
                else
                    item = base.GetTreeItem(advanced);
                return item;
            }
            public override string ToString()
            {
                // Uses bn, the mesh version, rather than the object version shown by the base
                // text.
                return base.ToString() + "TATBase :\nVersion = " + bn.ToString() + "\n";
            }

            #region CC1DElements

            /// <summary>
            /// One 1D element record. Its fields are read in declaration-independent stream order
            /// by Read.
            /// </summary>
            private class TCC1DElement
            {
                private int Cislo;
                private int Index;
                private int GlobalIndex;
                private uint GroupID;
                private uint GroupIndex;
                private TTypeCC1DElement Typ;
                private int[] Uzly;
                private int HranaKP;
                private TXYZPt[] IntegracniBody;

                /// <summary>
                /// The Int32 type value is cast to the enum without a range check, so values
                /// outside the listed members are kept as they are.
                /// </summary>
                public bool Read(FineBinaryReader ar)
                {
                    this.Cislo = ar.ReadInt32();
                    this.Index = ar.ReadInt32();
                    this.GlobalIndex = ar.ReadInt32();
                    this.Typ = (TTypeCC1DElement)ar.ReadInt32();
                    this.GroupID = ar.ReadUInt32();
                    this.GroupIndex = ar.ReadUInt32();
                    this.Uzly = ar.ReadLongintDynArray();
                    this.HranaKP = ar.ReadInt32();
                    this.IntegracniBody = ar.ReadXYZPtDynArray();
                    // Teziste and BoundingBox are read into the instances created by their field
                    // initializers, which run before Read is called.
                    this.Teziste.Read(ar);
                    this.BoundingBox.Read(ar);
                    return true;
                }

                private TXYZPt Teziste = new TXYZPt(0.0, 0.0, 0.0);
                private TXYZBox BoundingBox = new TXYZBox();
                /// <summary>
                /// Member order sets each integer value, starting at 0, so the stream's type codes
                /// depend on it. Inserting or reordering members changes how stored elements
                /// decode.
                /// </summary>
                private enum TTypeCC1DElement
                {
                    CCIsoTruss2_2D,
                    CCIsoTruss2_ASym,
                    CCIsoTruss2_3D,
                    CCIsoTruss3_2D,
                    CCIsoTruss3_ASym,
                    CCIsoTruss3_3D,
                    CCExternalCable_2D,
                    CCExternalCable_3D,
                    CCBarWithBond_2D,
                    CCBarWithBond_3D,
                    CCBarWithMemoryBond_3D,
                    CCCircumferentialTruss_ASym,
                    CCIsoGap4_2D,
                    CCIsoGap4_ASym,
                    CCSpring_2D,
                    CCSpring_ASym,
                    CCSpring_3D,
                    CCLineSpring_2D,
                    CCLineSpring_ASym,
                    CCLineSpring_3D,
                    IsoTruss2_2D,
                    IsoTruss2_3D,
                    IsoTruss3_2D,
                    IsoTruss3_3D,
                }
            }

            #endregion
            #region CC2DElements
            private class TCC2DElement
            {
                private int Cislo;
                private int Index;
                private int GlobalIndex;
                private uint GroupID;
                private uint GroupIndex;
                private TTypeCC2DElement Typ;
                private int[] Uzly;
                private int[] PlochyKP;
                private TXYZPt[] IntegracniBody;

                /// <summary>
                /// Same layout as the 1D record, except that an integer array PlochyKP replaces the
                /// single HranaKP value.
                /// </summary>
                public bool Read(FineBinaryReader ar)
                {
                    this.Cislo = ar.ReadInt32();
                    this.Index = ar.ReadInt32();
                    this.GlobalIndex = ar.ReadInt32();
                    this.Typ = (TTypeCC2DElement)ar.ReadInt32();
                    this.GroupID = ar.ReadUInt32();
                    this.GroupIndex = ar.ReadUInt32();
                    this.Uzly = ar.ReadLongintDynArray();
                    this.PlochyKP = ar.ReadLongintDynArray();
                    this.IntegracniBody = ar.ReadXYZPtDynArray();
                    this.Teziste.Read(ar);
                    this.BoundingBox.Read(ar);
                    return true;
                }

                private TXYZPt Teziste = new TXYZPt(0.0, 0.0, 0.0);
                private TXYZBox BoundingBox = new TXYZBox();

                /// <summary>
                /// Type codes map by position from 0, so the member order must match the stored
                /// numbering.
                /// </summary>
                private enum TTypeCC2DElement
                {
                    CCIsoTriangle3_2D,
                    CCIsoTriangle3_ASym,
                    CCIsoTriangle3_3D,
                    IsoTriangle3_2D,
                    IsoTriangle6_2D,
                    CCIsoQuad4_2D,
                    CCIsoQuad4_ASym,
                    CCIsoQuad4_3D,
                    CCIsoQuad8_2D,
                    CCIsoQuad9_2D,
                    CCIsoQuad8_ASym,
                    CCIsoQuad9_ASym,
                    CCIsoQuad9_3D,
                    CCQ104_2D,
                    CCQ10Sbeta4_2D,
                    CCIsoGap6_3D,
                    CCIsoGap12_3D,
                    CCIsoGap8_3D,
                    CCIsoGap16_3D,
                    CCPlaneSpring_3D,
                    IsoQuad4_2D,
                    CCIsoTriangle6_2D,
                    CCIsoTriangle6_ASym,
                    CCIsoTriangle6_3D,
                    CCIsoQuad8_3D,
                    CCCustom2DCutX_3D,
                }
                #endregion
            }



            #region Load3D

            private class TCC3DElement
            {
                private int Cislo;
                private int Index;
                private int GlobalIndex;
                private uint GroupID;
                private uint GroupIndex;
                private TTypeCC3DElement Typ;
                private int[] Uzly;
                private int[] Plochy;
                private double[] OrientaceNormal;
                private TXYZPt[] IntegracniBody;

                /// <summary>
                /// Extends the 2D layout with a double array OrientaceNormal read between Plochy
                /// and IntegracniBody.
                /// </summary>
                public bool Read(FineBinaryReader ar)
                {
                    Cislo = ar.ReadInt32();
                    Index = ar.ReadInt32();
                    GlobalIndex = ar.ReadInt32();
                    Typ = (TTypeCC3DElement)ar.ReadInt32();
                    GroupID = ar.ReadUInt32();
                    GroupIndex = ar.ReadUInt32();
                    Uzly = ar.ReadLongintDynArray();
                    Plochy = ar.ReadLongintDynArray();
                    OrientaceNormal = ar.ReadDoubleDynArray();
                    IntegracniBody = ar.ReadXYZPtDynArray();
                    Teziste.Read(ar);
                    BoundingBox.Read(ar);
                    return true;
                }

                private TXYZPt Teziste = new TXYZPt(0.0, 0.0, 0.0);
                private TXYZBox BoundingBox = new TXYZBox();

                /// <summary>
                /// As with the other element enums, position is the stored code, so members must
                /// not be reordered.
                /// </summary>
                private enum TTypeCC3DElement
                {
                    CCIsoTetra,
                    CCIsoBrick,
                    CCIsoPenta,
                    CCIsoWedge,
                    IsoTetra,
                    IsoBrick,
                    IsoWedge,
                    IsoTetra10_3D,
                    IsoBrick20_3D,
                    IsoWedge15_3D,
                    CCAhmadElement22S8_3D,
                    CCAhmadElement32H9_3D,
                    CCAhmadElement32L9_3D,
                    CCAhmadElement33H9_3D,
                    CCAhmadElement33L9_3D,
                    CCIsoTetra10,
                    CCIsoBrick20,
                    CCIsoWedge15,
                    CCIsoShellBrick8_3D,
                    CCIsoShellBrick10_3D,
                    CCIsoShellBrick12_3D,
                    CCIsoShellBrick14_3D,
                    CCIsoShellBrick16_3D,
                    CCIsoShellBrick18_3D,
                    CCIsoShellWedge6_3D,
                    CCIsoShellWedge8_3D,
                    CCIsoShellWedge10_3D,
                    CCIsoShellWedge12_3D,
                }
            }


            #endregion
            #region KPUzelTree
            private partial class TUzelKP
            {
                private uint ver_FENode;
                private int Cislo;
                private int Index;
                private int GlobalIndex;
                private TXYZPt Bod = new TXYZPt(0.0, 0.0, 0.0);
                private int Hrana;
                private int Universal;
                private TNodeInterpolationInfo NodeInterpolationInfo = new TNodeInterpolationInfo();
                private bool selected;
                /// <summary>
                /// The layout depends on the version argument from the mesh record, not on
                /// ver_FENode read from the node itself. With version 5 or below there is no
                /// GlobalIndex, and a selected flag follows Universal.
                /// </summary>
                public bool Read(FineBinaryReader ar, uint version)
                {
                    this.ver_FENode = ar.ReadVLI();
                    this.Cislo = ar.ReadInt32();
                    this.Index = ar.ReadInt32();
                    // Above version 5 the global index sits between Index and the point. Below
                    // that GlobalIndex stays 0.
                    if ((uint)version > 5U)
                        this.GlobalIndex = ar.ReadInt32();
                    this.Bod.Read(ar);
                    this.Hrana = ar.ReadInt32();
                    this.Universal = ar.ReadInt32();
                    if ((uint)version > 5U)
                        this.NodeInterpolationInfo.Read(ar);
                    else
                        this.selected = ar.ReadBoolean();
                    return true;
                }

                private partial class TNodeInterpolationInfo
                {
                    /// <summary>
                    /// Filled when the owning node's version is above 5. It is read into the
                    /// instance created by the node's field initializer.
                    /// </summary>
                    private uint ver_NodeInterpolationInfo;
                    private int GlobalIndex1;
                    private int GlobalIndex2;
                    private int Index1;
                    private int Index2;
                    private double AlphaCoeff;
                }
            }


            #endregion
        }
        #endregion
    }

}
