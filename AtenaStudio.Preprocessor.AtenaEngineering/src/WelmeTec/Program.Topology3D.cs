/*
 * Reads versioned binary records of a 3D topology: vertices, edges, half-edges, faces, holes and
 * contact faces, plus their mesh and macro subclasses. Each Read first calls its base Read and
 * then reads its own version number and fields, so the order of reads must match the byte stream
 * exactly. A field newer than the stored version is either given a default or, for old layouts,
 * read and thrown away to keep the stream aligned. Two records also change the shared DataCenter:
 * a macro joint registers a geometric point, and a contact face creates a load case with a master
 * and a slave contact condition. GetTreeItem builds display tree nodes, and ToString adds a
 * version line to the base text.
 */
using System;
using System.Linq;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using WelmeTec;

namespace WelmeTec
{
    partial class Program
    {


        partial class T3DMeshObject : T3DObject
        {
            partial class TUzelKP
            {
                partial class TNodeInterpolationInfo
                {
                    /// <summary>
                    /// Reads a version number, two global indices, then local indices and a
                    /// coefficient, and always returns true. Before version 2 the local indices are
                    /// not stored and are derived from the global ones.
                    /// </summary>
                    public bool Read(FineBinaryReader ar)
                    {
                        ver_NodeInterpolationInfo = ar.ReadVLI();
                        GlobalIndex1 = ar.ReadInt32();
                        GlobalIndex2 = ar.ReadInt32();
                        if (ver_NodeInterpolationInfo >= 2)
                        {
                            Index1 = ar.ReadInt32();
                            Index2 = ar.ReadInt32();
                        }
                        else
                        {
                            // Older records hold only global indices, so each local index is its
                            // global index minus one. For example, GlobalIndex1 = 5 gives Index1 =
                            // 4.
                            Index1 = (GlobalIndex1 - 1);
                            Index2 = (GlobalIndex2 - 1);
                        }
                        AlphaCoeff = ar.ReadDouble();
                        return true;
                    }
                }
            }


            /// <summary>
            /// Has no version field of its own. Read always takes nine Int32 values and then two
            /// Booleans in a fixed order, so any change to this layout shifts every later read in
            /// the stream.
            /// </summary>
            class THranaKP
            {
                int Cislo;
                int Index;
                int Vrchol1;
                int Vrchol2;
                int Hrana1;
                int Hrana2;
                int DalsiHrana;
                int Plocha;
                int Universal;
                bool Selected;
                bool Marked;

                public bool Read(FineBinaryReader ar)
                {
                    Cislo = ar.ReadInt32();
                    Index = ar.ReadInt32();
                    Vrchol1 = ar.ReadInt32();
                    Vrchol2 = ar.ReadInt32();
                    Hrana1 = ar.ReadInt32();
                    Hrana2 = ar.ReadInt32();
                    DalsiHrana = ar.ReadInt32();
                    Plocha = ar.ReadInt32();
                    Universal = ar.ReadInt32();
                    Selected = ar.ReadBoolean();
                    Marked = ar.ReadBoolean();
                    return true;
                }
            }


            /// <summary>
            /// Fixed-layout record with no version field. After three Int32 values come a point
            /// read in place, a double, two Int32 values, a point array, an int array, one more
            /// Int32 and a Boolean.
            /// </summary>
            class TPlocha
            {
                int Cislo;
                int Index;
                int Hrana;
                /// <summary>
                /// Created up front because Read fills the existing object in place rather than
                /// assigning a new one.
                /// </summary>
                TXYZPt Normala = new TXYZPt(0.0, 0.0, 0.0);
                double D;
                int Vlastnik1;
                int Vlastnik2;
                TXYZPt[] Body;
                int[] IndexyBodu;
                int Universal;
                bool Selected;

                public bool Read(FineBinaryReader ar)
                {
                    Cislo = ar.ReadInt32();
                    Index = ar.ReadInt32();
                    Hrana = ar.ReadInt32();
                    Normala.Read(ar);
                    D = ar.ReadDouble();
                    Vlastnik1 = ar.ReadInt32();
                    Vlastnik2 = ar.ReadInt32();
                    Body = ar.ReadXYZPtDynArray();
                    IndexyBodu = ar.ReadLongintDynArray();
                    Universal = ar.ReadInt32();
                    Selected = ar.ReadBoolean();
                    return true;
                }
            }

            /// <summary>
            /// The first three members take the values 0, 1 and 2. ed_none2 is set explicitly to
            /// -2.
            /// </summary>
            enum TElementDimension {ed_1D, ed_2D, ed_3D, ed_none2 = -2};
            enum TMeshObjectType {motObject3D, motContact, motBarReinforcement, motExternalCable, motPlaneReinforcement, motJointSpring, motLineSpring, motSurfaceSpring, motUnknown1D, motUnknown2D, motUnknown3D};

        }

        /// <summary>
        /// Adds only a version number after the base record. The base Read here takes an index as
        /// well as the reader.
        /// </summary>
        class TA3GeomObject : T3DMeshObject
        {
            protected uint LVersion;

            public override bool Read(int i,FineBinaryReader ar)
            {
                base.Read(i, ar);
                LVersion = ar.ReadVLI();
                return true;
            }

            /// <summary>
            /// In advanced mode the base node and the version are nested under a new header.
            /// Otherwise the base node itself is returned, so the simple tree shows no separate
            /// level for this class.
            /// </summary>
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem node = new TreeItem { Header = "TA3GeomObject" };

                if (advanced) {
                    node.Items.Add(base.GetTreeItem(advanced));
                    node.Items.Add(GetTreeViewValue("Version", LVersion));
                }
                else {
                    node = base.GetTreeItem(advanced);
                }

                return node;
            }


            /// <summary>
            /// Adds this class's version to the base text. Every class below in the chain does the
            /// same, so the full text lists one version line per level.
            /// </summary>
            public override string ToString()
            {
                return base.ToString() + "TATBase :\nVersion = " + LVersion.ToString() + "\n";
            }

        }

        /// <summary>
        /// Vertex record: a point, its edge list and a binding. Which fields are stored depends on
        /// the version bo, read right after the base fields.
        /// </summary>
        class T3DVertex : T3DBase
        {
            protected uint bo;
            public TXYZPt FXYZPt = new TXYZPt(0.0, 0.0, 0.0);
            public TBsFastObjectList FVertexEdges = new TBsFastObjectList();
            enum TVertexVirtualBinding {vvbNone, vvbEdge, vvbFace, vvbObject};
            TVertexVirtualBinding FVirtualBinding;
            int FBindingNumber;

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                bo = ar.ReadVLI();
                FXYZPt.Read(ar);
                // Versions below 2 store a single Int32 where later versions store the edge list.
                // It is read and discarded only so that the next reads stay aligned.
                if (bo < 2)
                {
                    ar.ReadInt32();
                }
                else
                {
                    FVertexEdges.Read(ar, TBsObject.TATDataAttrKind.dk_A3Edges, true, TBsObject.TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode.lcc_None);
                }
                // Versions below 3 store no binding, so the vertex gets vvbNone and a binding
                // number of -1.
                if (bo < 3)
                {
                    FVirtualBinding = TVertexVirtualBinding.vvbNone;
                    FBindingNumber = -1;
                }
                else
                {
                    // The raw Int32 is cast to the enum without any range check. A value other
                    // than 0 to 3 gives an undeclared enum value.
                    FVirtualBinding = (TVertexVirtualBinding)ar.ReadInt32();
                    FBindingNumber = ar.ReadInt32();
                }
                return true;
            }

            public TreeItem GetTreeItem(bool advanced = false)
            {
                // The header is the point object itself. The point and the edge list are always
                // added as children; advanced mode puts the base node and the version before them.
                TreeItem node = new TreeItem { Header = FXYZPt };

                if (advanced)
                {
                    node.Items.Add(base.GetTreeItem(advanced));
                    node.Items.Add(GetTreeViewValue("Version", bo));
                }
                node.Items.Add(FXYZPt.GetTreeItem());
                node.Items.Add(FVertexEdges.GetTreeItem(advanced));

                return node;
            }

            public override string ToString()
            {
                return base.ToString() + "TATBase :\nVersion = " + bo.ToString() + "\n";
            }

        }

        /// <summary>
        /// Adds a mesh node number and an element array after the vertex fields, under its own
        /// version bp.
        /// </summary>
        class T3DMeshVertex : T3DVertex
        {
            protected uint bp;
            public int FFENode;
            int[] FElements3D;

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                bp = ar.ReadVLI();
                FFENode = ar.ReadInt32();
                FElements3D = ar.ReadIntegerDynArray();
                return true;
            }

            /// <summary>
            /// The non-advanced branch returns the vertex node unchanged, so a plain tree shows the
            /// point rather than this class's header.
            /// </summary>
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem node = new TreeItem { Header = "T3DMeshVertex" };

                if (advanced)
                {
                    node.Items.Add(base.GetTreeItem(advanced));
                    node.Items.Add(GetTreeViewValue("Version", bp));
                }
                else {
                    node = base.GetTreeItem(advanced);
                }

                return node;
            }

            public override string ToString()
            {
                return base.ToString() + "TATBase :\nVersion = " + bp.ToString() + "\n";
            }

        }

        /// <summary>
        /// Macro joint: a vertex with its own version, a second point, a selection flag, a number
        /// and two local angles. Reading it also registers a geometric point in DataCenter.
        /// </summary>
        class TA3MacroJoint : T3DMeshVertex
        {
            protected uint LVersion;
            bool FSelected;
            public int FNumber;
            TXYZPt FCSXYZPt = new TXYZPt(0.0, 0.0, 0.0);
            double FLocalCSZenithDeg;
            double FLocalCSAzimuthDeg;

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                LVersion = ar.ReadVLI();
                FCSXYZPt.Read(ar);
                FSelected = ar.ReadBoolean();
                // Version 1 stores the number as UInt16, which limits it to 0 through 65535. From
                // version 2 on it is a full Int32.
                if (LVersion < 2)
                {
                    FNumber = ar.ReadUInt16();
                }
                else
                {
                    FNumber = ar.ReadInt32();
                }
				// Uses FXYZPt, already filled by T3DVertex.Read through the base chain, and tags
				// the point with FNumber. Every call to Read adds one point. It is added before
				// the angles are read, so it stays in GmPoints even if a later read throws.
				GmPoint p = new GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(FXYZPt.X, FXYZPt.Y, FXYZPt.Z)) { ImportedId = FNumber };
				DataCenter.Instance.GmPoints.Add(p);
				// Versions below 3 carry no local angles, so both are set to zero.
				if (LVersion < 3)
                {
                    FLocalCSZenithDeg = 0.0;
                    FLocalCSAzimuthDeg = 0.0;
                }
                else
                {
                    FLocalCSZenithDeg = ar.ReadDouble();
                    FLocalCSAzimuthDeg = ar.ReadDouble();
                }
                return true;
            }

            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem node = new TreeItem { Header = "TA3Property" };

                if (advanced)
                {
                    node.Items.Add(base.GetTreeItem(advanced));
                    node.Items.Add(GetTreeViewValue("Version", LVersion));
                }
                else {
                    node = base.GetTreeItem(advanced);
                }

                return node;
            }

            public override string ToString()
            {
                return base.ToString() + "TATBase :\nVersion = " + LVersion.ToString() + "\n";
            }

        }

        /// <summary>
        /// Edge record: two vertex indices, two half-edge indices, a half-edge list and a binding,
        /// under version bq.
        /// </summary>
        class T3DEdge : T3DBase
        {
            protected uint bq;
            public int FVertex1;
            public int FVertex2;
            int FHalfEdge1;
            int FHalfEdge2;
            TBsFastObjectList FVirtualHalfEdges = new TBsFastObjectList();
            enum TEdgeVirtualBinding {evbNone, evbFace, evbObject };
            TEdgeVirtualBinding FVirtualBinding;
            int FBindingNumber;

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                bq = ar.ReadVLI();
                FVertex1 = ar.ReadInt32();
                FVertex2 = ar.ReadInt32();
                FHalfEdge1 = ar.ReadInt32();
                FHalfEdge2 = ar.ReadInt32();
                // Unlike the vertex edge list, this list is present in every version.
                FVirtualHalfEdges.Read(ar, TBsObject.TATDataAttrKind.dk_A3HalfEdges, true, TBsObject.TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode.lcc_None);
                // Versions below 2 store no binding, so the defaults are evbNone and -1. From
                // version 2 on, the raw Int32 is cast without a range check.
                if (bq < 2)
                {
                    FVirtualBinding = TEdgeVirtualBinding.evbNone;
                    FBindingNumber = -1;
                }
                else
                {
                    FVirtualBinding = (TEdgeVirtualBinding)ar.ReadInt32();
                    FBindingNumber = ar.ReadInt32();
                }
                return true;
            }

            /// <summary>
            /// Unlike the vertex, the non-advanced mode returns a bare node with no children. The
            /// same pattern holds for every GetTreeItem below.
            /// </summary>
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem node = new TreeItem { Header = "TA3Property" };

                if (advanced)
                {
                    node.Items.Add(base.GetTreeItem(advanced));
                    node.Items.Add(GetTreeViewValue("Version", bq));
                }

                return node;
            }

            public override string ToString()
            {
                return base.ToString() + "TATBase :\nVersion = " + bq.ToString() + "\n";
            }

        }

        /// <summary>
        /// Adds two int arrays after the edge fields, under its own version br. There is no version
        /// branching.
        /// </summary>
        class T3DMeshEdge : T3DEdge
        {
            protected uint br;
            int[] FFENodes;
            int[] FElements3D;

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                br = ar.ReadVLI();
                FFENodes = ar.ReadIntegerDynArray();
                FElements3D = ar.ReadIntegerDynArray();
                return true;
            }

            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem node = new TreeItem { Header = "TA3Property" };

                if (advanced)
                {
                    node.Items.Add(base.GetTreeItem(advanced));
                    node.Items.Add(GetTreeViewValue("Version", br));
                }

                return node;
            }

            public override string ToString()
            {
                return base.ToString() + "TATBase :\nVersion = " + br.ToString() + "\n";
            }

        }

        /// <summary>
        /// Macro line. It reads the flag, then the number, then the angle. Unlike the macro joint,
        /// reading it adds nothing to DataCenter.
        /// </summary>
        class TA3MacroLine : T3DMeshEdge
        {
            protected uint LVersion;
            bool FSelected;
            public int FNumber;
            double FLocalCSAngleDeg;

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                LVersion = ar.ReadVLI();
                FSelected = ar.ReadBoolean();
                // The number is UInt16 in version 1 and Int32 from version 2, as for the joint.
                if (LVersion < 2)
                {
                    FNumber = ar.ReadUInt16();
                }
                else
                {
                    FNumber = ar.ReadInt32();
                }
                // The local angle exists only from version 3. Earlier records get 0.0.
                if (LVersion < 3)
                {
                    FLocalCSAngleDeg = 0.0;
                }
                else
                {
                    FLocalCSAngleDeg = ar.ReadDouble();
                }
                return true;
            }

            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem node = new TreeItem { Header = "TA3Property" };

                if (advanced)
                {
                    node.Items.Add(base.GetTreeItem(advanced));
                    node.Items.Add(GetTreeViewValue("Version", LVersion));
                }

                return node;
            }

            public override string ToString()
            {
                return base.ToString() + "TATBase :\nVersion = " + LVersion.ToString() + "\n";
            }

        }

        /// <summary>
        /// Half-edge record. It reads the type as a raw Int32 cast to TEdgeType, then vertex, edge
        /// and next links, an optional owner edge and the surface.
        /// </summary>
        class T3DHalfEdge : T3DBase
        {
            protected uint bs;
            enum TEdgeType {etShape, etHidden, etNontopology};
            TEdgeType EdgeType;
            int Vertex1;
            int Vertex2;
            int Edge1;
            int Edge2;
            int NextEdge;
            int OwnerEdge;
            int Surface;
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                bs = ar.ReadVLI();
                EdgeType = (TEdgeType)ar.ReadInt32();
                Vertex1 = ar.ReadInt32();
                Vertex2 = ar.ReadInt32();
                Edge1 = ar.ReadInt32();
                Edge2 = ar.ReadInt32();
                NextEdge = ar.ReadInt32();
                // OwnerEdge is stored only from version 2. For older records it keeps its field
                // default of 0, and the next Int32 is read as Surface.
                if (bs >= 2)
                {
                    OwnerEdge = ar.ReadInt32();
                }
                Surface = ar.ReadInt32();
                return true;
            }

            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem node = new TreeItem { Header = "TA3Property" };

                if (advanced)
                {
                    node.Items.Add(base.GetTreeItem(advanced));
                    node.Items.Add(GetTreeViewValue("Version", bs));
                }

                return node;
            }

            public override string ToString()
            {
                return base.ToString() + "TATBase :\nVersion = " + bs.ToString() + "\n";
            }

        }

        /// <summary>
        /// Version 3 and later store one array, which is kept. Older layouts store two or three
        /// arrays, which are read and discarded.
        /// </summary>
        class T3DMeshHalfEdge : T3DHalfEdge
        {
            protected uint LVersion;
            protected int[] FFEHalfEdges;

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                LVersion = ar.ReadVLI();
                // Old layout trace: with LVersion = 1 two arrays are skipped; with LVersion = 2
                // the inner check also skips a third, leading one.
                if (LVersion <= 2)
                {
                    if (LVersion > 1)
                    {
                        ar.ReadIntegerDynArray();
                    }
                    ar.ReadIntegerDynArray();
                    ar.ReadIntegerDynArray();
                }
                else
                {
                    FFEHalfEdges = ar.ReadIntegerDynArray();
                }
                return true;
            }

            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem node = new TreeItem { Header = "TA3Property" };

                if (advanced)
                {
                    node.Items.Add(base.GetTreeItem(advanced));
                    node.Items.Add(GetTreeViewValue("Version", LVersion));
                }

                return node;
            }

            public override string ToString()
            {
                return base.ToString() + "TATBase :\nVersion = " + LVersion.ToString() + "\n";
            }

        }

        /// <summary>
        /// Face record: an edge index, a plane normal with D, an outer polygon and, depending on
        /// version bt, inner polygons, border edges, holes and a number position.
        /// </summary>
        class T3DFace : T3DBase
        {
            protected uint bt;
            int FFaceEdge;
            TXYZPt FNormalVector = new TXYZPt(0.0, 0.0, 0.0);
            double D;
            TXYZPt[] FPolygon;
            public TBsFastObjectList FBorderEdges = new TBsFastObjectList();
            public TBsFastObjectList FFaceHoles = new TBsFastObjectList();
            TXYZPt[][] FInnerPolygons;
            TXYZPt FNumberPosition = new TXYZPt(0.0, 0.0, 0.0);
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                bt = ar.ReadVLI();
                FFaceEdge = ar.ReadInt32();
                FNormalVector.Read(ar);
                D = ar.ReadDouble();
                FPolygon = ar.ReadXYZPtDynArray();
                // The checks are nested. Inner polygons come from version 2, and border edges and
                // holes only from version 3. The number position from version 4 is checked
                // separately and otherwise stays at the origin set by its initializer.
                if (bt >= 2)
                {
                    FInnerPolygons = ar.ReadXYZPtDynArray2D();
                    if (bt >= 3)
                    {
                        FBorderEdges.Read(ar, TBsObject.TATDataAttrKind.dk_A3Edges, true, TBsObject.TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode.lcc_None);
                        FFaceHoles.Read(ar, TBsObject.TATDataAttrKind.dk_A3Holes, true, TBsObject.TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode.lcc_None);
                    }
                }
                if (bt >= 4)
                {
                    FNumberPosition.Read(ar);
                }
                return true;
            }

            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem node = new TreeItem { Header = "TA3Property" };

                if (advanced)
                {
                    node.Items.Add(base.GetTreeItem(advanced));
                    node.Items.Add(GetTreeViewValue("Version", bt));
                }

                return node;
            }

            public override string ToString()
            {
                return base.ToString() + "TATBase :\nVersion = " + bt.ToString() + "\n";
            }

        }

        /// <summary>
        /// Adds mesh arrays after the face fields. FFENodes is stored only when the version is
        /// above 1, so for version 1 it stays null and the next array read becomes FFEFaces.
        /// </summary>
        class T3DMeshFace : T3DFace
        {
            protected uint ver_T3DMeshFace;
            int[] FFENodes;
            int[] FFEFaces;
            int[] FElements3D;

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                ver_T3DMeshFace = ar.ReadVLI();
                if (ver_T3DMeshFace > 1)
                {
                    FFENodes = ar.ReadIntegerDynArray();
                }
                FFEFaces = ar.ReadIntegerDynArray();
                FElements3D = ar.ReadIntegerDynArray();

                return true;
            }

            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem node = new TreeItem { Header = "TA3Property" };

                if (advanced)
                {
                    node.Items.Add(base.GetTreeItem(advanced));
                    node.Items.Add(GetTreeViewValue("Version", bt));
                }

                return node;
            }

            public override string ToString()
            {
                return base.ToString() + "TATBase :\nVersion = " + bt.ToString() + "\n";
            }

        }

        /// <summary>
        /// Hole record: the owner face, border edges stored as a half-edge list, a polygon, a
        /// number position and a face edge index. There is no version branching beyond the version
        /// read.
        /// </summary>
        class T3DHole : T3DBase
        {
            protected uint bu;
            int FOwnerFace;
            TBsFastObjectList FBorderEdges = new TBsFastObjectList();
            TXYZPt[] FPolygon;
            TXYZPt FNumberPosition = new TXYZPt(0.0, 0.0, 0.0);
            int FFaceEdge;
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                bu = ar.ReadVLI();
                FOwnerFace = ar.ReadInt32();
                FBorderEdges.Read(ar, TBsObject.TATDataAttrKind.dk_A3HalfEdges, true, TBsObject.TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode.lcc_None);
                FPolygon = ar.ReadXYZPtDynArray();
                FNumberPosition.Read(ar);
                FFaceEdge = ar.ReadInt32();
                return true;
            }

            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem node = new TreeItem { Header = "TA3Property" };

                if (advanced)
                {
                    node.Items.Add(base.GetTreeItem(advanced));
                    node.Items.Add(GetTreeViewValue("Version", bu));
                }

                return node;
            }

            public override string ToString()
            {
                return base.ToString() + "TATBase :\nVersion = " + bu.ToString() + "\n";
            }
        }

        /// <summary>
        /// Macro opening: a hole plus a selection flag, border line orientations and a number. The
        /// number is UInt16 before version 2 and Int32 after.
        /// </summary>
        class TA3MacroOpening : T3DHole
        {
            protected uint LVersion;
            bool FSelected;
            int[] FBorderLinesOrientation;
            int FNumber;
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                LVersion = ar.ReadVLI();
                FSelected = ar.ReadBoolean();
                FBorderLinesOrientation = ar.ReadLongintDynArray();
                if (LVersion < 2)
                {
                    FNumber = ar.ReadUInt16();
                }
                else
                {
                    FNumber = ar.ReadInt32();
                }
                return true;
            }

            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem node = new TreeItem { Header = "TA3Property" };

                if (advanced)
                {
                    node.Items.Add(base.GetTreeItem(advanced));
                    node.Items.Add(GetTreeViewValue("Version", LVersion));
                }

                return node;
            }

            public override string ToString()
            {
                return base.ToString() + "TATBase :\nVersion = " + LVersion.ToString() + "\n";
            }

        }

        /// <summary>
        /// Macro surface: a mesh face plus a flag, border line orientations, a number and a local
        /// angle. The layout is the same as the opening's, with the angle added from version 3.
        /// </summary>
        class TA3MacroSurface : T3DMeshFace
        {
            protected uint LVersion;
            bool FSelected;
            int[] FBorderLinesOrientation;
            public int FNumber;
            double FLocalCSAngleDeg;

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                LVersion = ar.ReadVLI();
                FSelected = ar.ReadBoolean();
                FBorderLinesOrientation = ar.ReadLongintDynArray();
                // FNumber is public here, while the opening keeps its number private.
                if (LVersion < 2)
                {
                    FNumber = ar.ReadUInt16();
                }
                else
                {
                    FNumber = ar.ReadInt32();
                }
                if (LVersion < 3)
                {
                    FLocalCSAngleDeg = 0.0;
                }
                else
                {
                    FLocalCSAngleDeg = ar.ReadDouble();
                }
                return true;
            }

            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem node = new TreeItem { Header = "TA3Property" };

                if (advanced)
                {
                    node.Items.Add(base.GetTreeItem(advanced));
                    node.Items.Add(GetTreeViewValue("Version", LVersion));
                }

                return node;
            }

            public override string ToString()
            {
                return base.ToString() + "TATBase :\nVersion = " + LVersion.ToString() + "\n";
            }

        }

        /// <summary>
        /// Contact between two faces of two objects. Read takes the indices and the polygons. Add
        /// turns the contact into a load case with a master and a slave condition in DataCenter.
        /// </summary>
        class T3DContactFace : T3DBase
        {
            protected uint bv;
            public bool WithoutMesh;
            int FFace1;
            int FFace2;
            int FObject1;
            int FObject2;
            bool FSameGeometry;
            int Count;
            TXYZPt FNumberPosition;

            /// <summary>
            /// One contact polygon: an outer border point array followed by a 2D array of hole
            /// polygons.
            /// </summary>
            class TPolygonWithHoles
            {
                TXYZPt[] Border;
                TXYZPt[][] Holes;

                public bool Read(FineBinaryReader ar)
                {
                    Border = ar.ReadXYZPtDynArray();
                    Holes = ar.ReadXYZPtDynArray2D();
                    return true;
                }
            }
            TPolygonWithHoles[] FPolygonsWithHoles;
            /// <summary>
            /// Builds one fixed contact condition on a face of a solid, adds it to the global
            /// condition list and attaches it to the load case whose ImportedId matches. Always
            /// returns true.
            /// </summary>
            bool AddContact(int LoadCaseId, int ObjectId, int FaceId, string ContactName, BcMasterSlave TypeOfCondition)
            {
				AmFixedContact pCondition = new AmFixedContact(ConditionSubject.csContact);
				// Last picks the most recently added match when ImportedIds repeat. If nothing
				// matches, Enumerable.Last throws InvalidOperationException.
				AmLoadCase loadCase = DataCenter.Instance.AmLoadCases.Where(p => p.ImportedId == LoadCaseId).Last();
				pCondition.SetLoadCase(loadCase);
				DataCenter.Instance.AmConditions.Add(pCondition);
				loadCase.RemoveCondition(pCondition);
				loadCase.AddCondition(pCondition);
				// The solid is found by ObjectId and cast to GmFacetedBrepSolid, and the face is
				// then found by ImportedId among its outer boundary faces. A missing match throws,
				// as above.
				GmFacetedBrepSolid solid = (GmFacetedBrepSolid)DataCenter.Instance.GmSolids.Where(p => p.ImportedId == ObjectId).Last();
				GmSurface face = solid.OuterBoundary.Faces.Where(p => p.ImportedId == FaceId).Last();
				pCondition.AddGeometrySubject(face);
				// For example, condition 7 of type slmsMaster on solid 2, face 5 is named "7 :
				// slmsMaster 2 / 5".
				pCondition.Name = pCondition.Id + " : " + TypeOfCondition + " " +
					solid.Id + " / " + face.Id;
				pCondition.ContactName = ContactName;
				pCondition.TypeOfCondition = TypeOfCondition;
				return true;
            }

            /// <summary>
            /// Creates a contact load case whose ImportedId is this record's Id and adds it to
            /// DataCenter first, because AddContact finds it by that ImportedId. The second
            /// object's face becomes the master and the first object's face the slave.
            /// </summary>
            public override bool Add(int LoadCaseId)
            {
                // Object indices are shown one-based. For example, FObject1 = 0 and FObject2 = 3
                // give "Contact 1 - 4".
                string contactName = "Contact " + (FObject1 + 1).ToString() + " - " + (FObject2 + 1).ToString();
				AmLoadCase pLoadCase = new AmLoadCase(true) {
					LoadType = LoadType.ltContact,
					LoadCategory = LoadCategory.lcDisp,
					ImportedId = this.Id
				};
				DataCenter.Instance.AmLoadCases.Add(pLoadCase);
                // Face indices are passed with +1, while object indices are passed unchanged and
                // matched directly against solid ImportedIds.
                AddContact(pLoadCase.ImportedId, FObject2, FFace2 + 1, contactName, BcMasterSlave.slmsMaster);
                AddContact(pLoadCase.ImportedId, FObject1, FFace1 + 1, contactName, BcMasterSlave.slmsSlave);
                return true;
            }

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                bv = ar.ReadVLI();
                // Records of version 2 or lower are flagged as having no mesh.
                WithoutMesh = bv <= 2;
                FFace1 = ar.ReadInt32();
                FFace2 = ar.ReadInt32();
                FObject1 = ar.ReadInt32();
                FObject2 = ar.ReadInt32();
                FSameGeometry = ar.ReadBoolean();
                // Count sets the size of the polygon array. A count of zero gives an empty array
                // and no polygon reads.
                Count = ar.ReadInt32();
                FPolygonsWithHoles = new TPolygonWithHoles[Count];
                for (int i = 0; i < Count; i++)
                {
                    FPolygonsWithHoles[i] = new TPolygonWithHoles();
                    FPolygonsWithHoles[i].Read(ar);
                }
                // Unlike the other classes, FNumberPosition is created only here, so for version-1
                // records it stays null.
                if (bv >= 2)
                {
                    FNumberPosition = new TXYZPt(0.0, 0.0, 0.0);
                    FNumberPosition.Read(ar);
                }
                return true;
            }

            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem node = new TreeItem { Header = "TA3Property" };

                if (advanced)
                {
                    node.Items.Add(base.GetTreeItem(advanced));
                    node.Items.Add(GetTreeViewValue("Version", bv));
                }

                return node;
            }

            public override string ToString()
            {
                return base.ToString() + "TATBase :\nVersion = " + bv.ToString() + "\n";
            }

        }

        partial class T3DMeshContactFace : T3DContactFace
        {
            protected uint LVersion;
            int[] FFace1FENodes;
            int[] FFace2FENodes;
            int[] FFace1Elements3D;
            int[] FFace2Elements3D;
            /// <summary>
            /// Calls the base Add overload with no arguments and returns true whatever that call
            /// returns.
            /// </summary>
            public override bool Add()
            {
                base.Add();
                return true;
            }
        }
    }
}
