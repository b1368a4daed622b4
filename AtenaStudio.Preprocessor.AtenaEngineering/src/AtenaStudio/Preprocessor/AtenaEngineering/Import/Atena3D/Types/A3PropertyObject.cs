/*
 * Decodes one counted list from a binary model stream into typed arrays chosen by an attribute
 * kind, and later pushes a single id down to the items it loaded. TBsFastObjectList.Read first
 * reads the common TBsObject header, then its own version and item count, and then repeats a
 * per-kind read Count times. Each kind either collects Int32 references into an ID array or
 * constructs full objects and reads them into an object array. Loads are kept in a two-dimensional
 * grid of TBsFastObject cells keyed by load data kind and load case code, and each cell holds
 * either objects or IDs. Add walks only the arrays whose lengths Read recorded, so it reaches only
 * items that were read as full objects.
 */
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    /// <summary>
    /// One instance can hold several kinds at once, since each kind has its own arrays and Read
    /// touches only those of the kind passed in. Version and Count reflect the latest read.
    /// </summary>
    internal class TBsFastObjectList : TBsObject
    {
        /// <summary>
        /// List format version, read after the base header. It is a separate field from the private
        /// version kept inside TBsObject.
        /// </summary>
        public UInt32 Version;
        /// <summary>
        /// Item count read from the stream. It sizes every array allocated during Read and bounds
        /// the read loop.
        /// </summary>
        public UInt32 Count;
        /// <summary>
        /// Length fields like this one are set only when full objects of that kind are read, and
        /// Add uses them as loop bounds. They stay 0 after ID-only reads.
        /// </summary>
        protected int A3AttrMacroelementLength = 0;
        protected TA3AttrMacroelement[] A3AttrMacroelement = null;
        /// <summary>
        /// Each ID array beside an object array holds the Int32 references read when ReferencesFrom
        /// is true, in stream order.
        /// </summary>
        protected Int32[] A3AttrMacroelementID = null;
        protected TA3AttrContact[] A3AttrContact = null;
        protected Int32[] A3AttrContactID = null;
        protected Int32 A3AttrBarReinforcementLength = 0;
        public TA3AttrBarReinforcement[] A3AttrBarReinforcement = null;
        protected Int32[] A3AttrBarReinforcementID = null;
        protected TA3AttrCable[] A3AttrCable = null;
        protected Int32[] A3AttrCableID = null;
        protected TA3AttrPlaneReinforcement[] A3AttrPlaneReinforcement = null;
        protected Int32[] A3AttrPlaneReinforcementID = null;
        protected TA3AttrJointSpring[] A3AttrJointSpring = null;
        protected Int32[] A3AttrJointSpringID = null;
        protected TA3AttrLineSpring[] A3AttrLineSpring = null;
        protected Int32[] A3AttrLineSpringID = null;
        protected TA3AttrSurfaceSpring[] A3AttrSurfaceSpring = null;
        protected Int32[] A3AttrSurfaceSpringID = null;
        /// <summary>
        /// Sizes of the load grid's two dimensions, taken from the enum name counts during a load
        /// read. Add uses them to walk the grid.
        /// </summary>
        protected Int32 LoadDataKindLength = 0;
        protected Int32 FCodeLength = 0;
        /// <summary>
        /// Stays null until a dk_A3PropertyLoad read. Cells are created only for the coordinates
        /// actually read, so most entries can be null.
        /// </summary>
        public TBsFastObject<TA3Load>[,] A3Load = null;  //[LoadDataKind,TATLoadCaseCode]
        protected Int32 A3MeshGroupLength = 0;
        protected TA3MeshGroup[] A3MeshGroup = null;
        protected Int32[] A3MeshGroupID = null;
        protected TA3GeomObject[] A3GeomObject = null;
        protected Int32[] A3GeomObjectID = null;
        public TA3MacroJoint[] A3MacroJoint = null;
        protected Int32[] A3MacroJointID = null;
        public TA3MacroLine[] A3MacroLine = null;
        public Int32[] A3MacroLineID = null;
        protected T3DMeshHalfEdge[] F3DMeshHalfEdge = null;
        protected Int32[] F3DMeshHalfEdgeID = null;
        protected TA3MacroOpening[] A3MacroOpening = null;
        protected Int32[] A3MacroOpeningID = null;
        public TA3MacroSurface[] A3MacroSurface = null;
        public Int32[] A3MacroSurfaceID = null;
        protected Int32  ATMonitorLength = 0;
        protected TATMonitor[] ATMonitor = null;
        protected Int32[] ATMonitorID = null;
        protected Int32 T3DMeshContactFaceLength = 0;
        protected T3DMeshContactFace[] T3DMeshContactFace = null;
        protected Int32[] T3DMeshContactFaceID = null;

        /// <summary>
        /// Scans the load grid row by row, with load data kind as the outer loop and case code as
        /// the inner loop, and returns the first cell that was created, or null if none was.
        /// Example: with cells at [3,0] and [1,5] it returns [1,5], because row 1 is reached first.
        /// The grid must already exist, since GetLength is called on it directly.
        /// </summary>
        public TBsFastObject<TA3Load> GetA3Load()
        {
            for (int iLoadDataKind = 0; iLoadDataKind < this.A3Load.GetLength(0); iLoadDataKind++)
            {
                for (int FCode = 0; FCode < this.A3Load.GetLength(1); FCode++)
                {
                    if(this.A3Load[iLoadDataKind, FCode ] != null)
                    {
                        return this.A3Load[iLoadDataKind, FCode];
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Compares the first load cell of this list with B, first by count and then by IDs
        /// position by position, and returns false at the first mismatch. Order matters, so IDs
        /// {4,7} and {7,4} differ. It reads the IDs arrays, which TBsFastObject.Read fills only for
        /// reads with ReferencesFrom true.
        /// </summary>
        public bool CompareA3Load(TBsFastObject<TA3Load> B)
        {
            TBsFastObject<TA3Load> A = this.GetA3Load();
            // If the two cells differ in count, the IDs are never looked at.
            if (A.count != B.count)
            {
                return false;
            }
            for (int Index = 0; Index < A.count; Index++)
            {
                if (A.IDs[Index] != B.IDs[Index])
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Pushes Id to loads, macroelements, bar reinforcements and contact faces, and calls the
        /// parameterless Add on mesh groups and monitors. Other kinds are not visited. Each loop is
        /// bounded by the length Read recorded and skips null slots, so a kind that was never read
        /// leaves its loop empty. Always returns true.
        /// </summary>
        public override bool Add(Int32 Id)
        {
            // Visits every grid cell, including the last row and column used for -1 keys.
            for(int iLoadDataKind = 0; iLoadDataKind < this.LoadDataKindLength; iLoadDataKind++)
            {
                for(int FCode = 0;FCode < this.FCodeLength; FCode++)
                {
                    // Cells that were never read remain null and are skipped.
                    if(this.A3Load[iLoadDataKind, FCode ] != null)
                    {
                        this.A3Load[iLoadDataKind, FCode].Add(Id);
                    }
                }
            }
            for(int MeshGroup = 0; MeshGroup < this.A3MeshGroupLength; MeshGroup++)
            {
                if(this.A3MeshGroup[MeshGroup] != null)
                {
                    // Mesh groups receive no Id; only the parameterless overload is called.
                    this.A3MeshGroup[MeshGroup].Add();
                }
            }
            for (int Macroelement = 0; Macroelement < this.A3AttrMacroelementLength; Macroelement++)
            {
                if(this.A3AttrMacroelement[Macroelement] != null)
                {
                    this.A3AttrMacroelement[Macroelement].Add(Id);
                }
            }
            for (int BarReinforcement = 0; BarReinforcement < this.A3AttrBarReinforcementLength; BarReinforcement++)
            {
                if(this.A3AttrBarReinforcement[BarReinforcement] != null)
                {
                    this.A3AttrBarReinforcement[BarReinforcement].Add(Id);
                }
            }
            for (int iATMonitor = 0; iATMonitor < this.ATMonitorLength; iATMonitor++)
            {
                if(this.ATMonitor[iATMonitor] != null)
                {
                    this.ATMonitor[iATMonitor].Add();
                }
            }
            for (int iT3DMeshContactFace = 0; iT3DMeshContactFace < this.T3DMeshContactFaceLength; iT3DMeshContactFace++)
            {
                if (this.T3DMeshContactFace[iT3DMeshContactFace] != null)
                {
                    this.T3DMeshContactFace[iT3DMeshContactFace].Add(Id);
                }
            }
            return true;
        }

        /// <summary>
        /// Reads with kind dk_None, which matches no case. The header, version and count are
        /// consumed, but no items are.
        /// </summary>
        public bool Read(FineBinaryReader ar) => Read(ar,TATDataAttrKind.dk_None);
        /// <summary>
        /// Reads Count items of a single kind. ReferencesFrom true means each item is a bare Int32
        /// reference; false means each item is a full serialized object. LoadDataKind and FCode are
        /// used only by the load kind, to choose the grid cell and to pass on to each TA3Load.
        /// Returns true on every path that completes, and exceptions from the reader propagate to
        /// the caller.
        /// </summary>
        public bool Read(FineBinaryReader ar, TATDataAttrKind DataKind,bool ReferencesFrom = false , TATDataKind LoadDataKind = TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode FCode = TATLoadCase.TATLoadCaseCode.lcc_None)
        {
            // The common header (sign, version, optional instance GUID) comes before the list's
            // own fields, so this call must stay first.
            base.Read(ar);
            
            this.Version = ar.ReadVLI();
            this.Count = ar.ReadVLI();
            // Each pass reads exactly one item of the chosen kind, so the stream must hold Count
            // items of that kind back to back.
            for (int i = 0; i < this.Count; i++)
            {
                switch (DataKind)  //DataKind,ReferencesFrom,LoadDataKind,FCode
                {
                    case TATDataAttrKind.dk_A3PropertyAttrMacroelement:
                        {
                            if(ReferencesFrom == true)
                            {
                                // Allocated on the first item with room for all Count references.
                                // Later items reuse it, and an array left from an earlier read is
                                // kept.
                                if(A3AttrMacroelementID == null)
                                {
                                    A3AttrMacroelementID = new int[Count];
                                }
                                A3AttrMacroelementID[i] = ar.ReadInt32();
                            }
                            else
                            {
                                // Set on every item, so it equals Count once the loop ends, which
                                // is the bound Add relies on.
                                A3AttrMacroelementLength = (int)this.Count;
                                if (this.A3AttrMacroelement == null)
                                {
                                    this.A3AttrMacroelement = new TA3AttrMacroelement[Count];
                                }
                                this.A3AttrMacroelement[i] = new TA3AttrMacroelement();
                                // Macroelements are read with no load data kind and no case code.
                                this.A3AttrMacroelement[i].Read(ar, TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode.lcc_None);
                            }
                        }
                        break;
                    case TATDataAttrKind.dk_A3PropertyAttrContact:
                        {
                            if (ReferencesFrom == true)
                            {
                                if(A3AttrContactID == null)
                                {
                                    A3AttrContactID = new int[Count];
                                }
                                A3AttrContactID[i] = ar.ReadInt32();
                            }
                            else
                            {
                                // The contact, cable, plane reinforcement and spring kinds record
                                // no length, so Add never reaches the objects stored for them.
                                if(A3AttrContact == null)
                                {
                                    A3AttrContact = new TA3AttrContact[Count];
                                }
                                A3AttrContact[i] = new TA3AttrContact();
                                A3AttrContact[i].Read(ar);
                            }
                        }
                        break;
                    case TATDataAttrKind.dk_A3PropertyBarReinforcement:
                        {
                            if (ReferencesFrom == true)
                            {
                                if(A3AttrBarReinforcementID == null)
                                {
                                    A3AttrBarReinforcementID = new int[Count];
                                }
                                A3AttrBarReinforcementID[i] = ar.ReadInt32();
                            }
                            else
                            {
                                A3AttrBarReinforcementLength = (int)this.Count;
                                if (this.A3AttrBarReinforcement == null)
                                {
                                    this.A3AttrBarReinforcement = new TA3AttrBarReinforcement[Count];
                                }
                                this.A3AttrBarReinforcement[i] = new TA3AttrBarReinforcement();
                                this.A3AttrBarReinforcement[i].Read(ar);
                            }
                        }
                        break;
                    case TATDataAttrKind.dk_A3PropertyCable:
                        {
                            if (ReferencesFrom == true)
                            {
                                if(A3AttrCableID == null)
                                {
                                    A3AttrCableID = new int[Count];
                                }
                                A3AttrCableID[i] = ar.ReadInt32();
                            }
                            else
                            {
                                if(A3AttrCable == null)
                                {
                                    A3AttrCable = new TA3AttrCable[Count];
                                }
                                A3AttrCable[i] = new TA3AttrCable();
                                A3AttrCable[i].Read(ar);
                            }
                        }
                        break;
                    case TATDataAttrKind.dk_A3PropertyPlaneReinforcement:
                        {
                            if (ReferencesFrom == true)
                            {
                                if(A3AttrPlaneReinforcementID == null)
                                {
                                    A3AttrPlaneReinforcementID = new int[Count];
                                }
                                A3AttrPlaneReinforcementID[i] = ar.ReadInt32();
                            }
                            else
                            {
                                if(A3AttrPlaneReinforcement == null)
                                {
                                    A3AttrPlaneReinforcement = new TA3AttrPlaneReinforcement[Count];
                                }
                                A3AttrPlaneReinforcement[i] = new TA3AttrPlaneReinforcement();
                                A3AttrPlaneReinforcement[i].Read(ar);
                            }
                        }
                        break;
                    case TATDataAttrKind.dk_A3PropertyJointSpring:
                        {
                            if (ReferencesFrom == true)
                            {
                                if(A3AttrJointSpringID == null)
                                {
                                    A3AttrJointSpringID = new int[Count];
                                }
                                A3AttrJointSpringID[i] = ar.ReadInt32();
                            }
                            else
                            {
                                if(A3AttrJointSpring == null)
                                {
                                    A3AttrJointSpring = new TA3AttrJointSpring[Count];
                                }
                                A3AttrJointSpring[i] = new TA3AttrJointSpring();
                                A3AttrJointSpring[i].Read(ar);
                            }
                        }
                        break;
                    case TATDataAttrKind.dk_A3PropertyLineSpring:
                        {
                            if (ReferencesFrom == true)
                            {
                                if(A3AttrLineSpringID == null)
                                {
                                    A3AttrLineSpringID = new int[Count];
                                }
                                A3AttrLineSpringID[i] = ar.ReadInt32();
                            }
                            else
                            {
                                if(A3AttrLineSpring == null)
                                {
                                    A3AttrLineSpring = new TA3AttrLineSpring[Count];
                                }
                                A3AttrLineSpring[i] = new TA3AttrLineSpring();
                                A3AttrLineSpring[i].Read(ar);
                            }
                        }
                        break;
                    case TATDataAttrKind.dk_A3PropertySurfaceSpring:
                        {
                            if (ReferencesFrom == true)
                            {
                                if(A3AttrSurfaceSpringID == null)
                                {
                                    A3AttrSurfaceSpringID = new int[Count];
                                }
                                A3AttrSurfaceSpringID[i] = ar.ReadInt32();
                            }
                            else
                            {
                                if(A3AttrSurfaceSpring == null)
                                {
                                    A3AttrSurfaceSpring = new TA3AttrSurfaceSpring[Count];
                                }
                                A3AttrSurfaceSpring[i] = new TA3AttrSurfaceSpring();
                                A3AttrSurfaceSpring[i].Read(ar);
                            }
                        }
                        break;
                    case TATDataAttrKind.dk_A3PropertyLoad:
                        {
                            // Both sizes are the number of names in the enum, including the -1
                            // "none" member, which leaves one extra slot for it. Example:
                            // TATDataKind has 20 names, giving rows 0 to 19, where 0 to 18 are its
                            // regular values and 19 takes dk_None.
                            LoadDataKindLength = Enum.GetNames(typeof(TBsObject.TATDataKind)).Length;
                            FCodeLength = Enum.GetNames(typeof(TATLoadCase.TATLoadCaseCode)).Length;
                            // The grid is created once and shared by all later load reads on this
                            // list, each of which may fill a different cell.
                            if (A3Load == null)
                            {
                                A3Load = new TBsFastObject<TA3Load>[LoadDataKindLength, FCodeLength];
                            }
                            // Convert.ToInt32 on an enum gives its underlying value; for example,
                            // dk_Material gives 4.
                            int TmpLoadDataKind = Convert.ToInt32(LoadDataKind);
                            int TmpFCode = Convert.ToInt32(FCode);
                            // A -1 key such as dk_None cannot index the array, so it is moved to
                            // the last slot; for example, dk_None becomes row 19.
                            if(TmpLoadDataKind == -1)
                            {
                                TmpLoadDataKind = LoadDataKindLength - 1;
                            }
                            if(TmpFCode == -1)
                            {
                                TmpFCode = FCodeLength - 1;
                            }
                            // All Count items of one call land in the same cell, and the cell
                            // tracks position i and the total itself.
                            if (A3Load[TmpLoadDataKind, TmpFCode] == null)
                            {
                                A3Load[TmpLoadDataKind, TmpFCode] = new TBsFastObject<TA3Load>();
                            }
                            // A fresh TA3Load is passed on each pass, but the cell uses it only
                            // when ReferencesFrom is false.
                            A3Load[TmpLoadDataKind, TmpFCode].Read(new TA3Load(), ar, i, Count, ReferencesFrom, LoadDataKind, FCode); 
                        }
                        break;
                    case TATDataAttrKind.dk_A3PropertyMeshGroup:
                        {
                            if (ReferencesFrom == true)
                            {
                                if(A3MeshGroupID == null)
                                {
                                    A3MeshGroupID = new int[Count];
                                }
                                A3MeshGroupID[i] = ar.ReadInt32();
                            }
                            else
                            {
                                // From mesh groups onward, each full object is preceded by one
                                // byte. The byte is consumed here so that the object's Read starts
                                // at its own data; its value is not kept.
                                byte AStored = ar.ReadByte(); 
                                // Set on every item, which lets Add walk the mesh groups.
                                A3MeshGroupLength = (int)Count;
                                if (A3MeshGroup == null)
                                {
                                    A3MeshGroup = new TA3MeshGroup[Count];
                                }
                                A3MeshGroup[i] = new TA3MeshGroup();
                                A3MeshGroup[i].Read(ar);
                            }
                        }
                        break;
                    case TATDataAttrKind.dk_A3PropertyGeomObject:
                        {
                            if (ReferencesFrom == true)
                            {
                                if(A3GeomObjectID == null)
                                {
                                    A3GeomObjectID = new int[Count];
                                }
                                A3GeomObjectID[i] = ar.ReadInt32();
                            }
                            else
                            {
                                byte AStored = ar.ReadByte(); 
                                if(A3GeomObject == null)
                                {
                                    A3GeomObject = new TA3GeomObject[Count];
                                }
                                A3GeomObject[i] = new TA3GeomObject();
                                // Geometry objects also receive their position in the list.
                                A3GeomObject[i].Read(i, ar);
                            }
                        }
                        break;
                    // Vertices, edges, half-edges, holes and faces go into the macro joint, macro
                    // line, mesh half-edge, macro opening and macro surface arrays respectively.
                    case TATDataAttrKind.dk_A3Vertices:
                        {
                            if (ReferencesFrom == true)
                            {
                                if(A3MacroJointID == null)
                                {
                                    A3MacroJointID = new int[Count];
                                }
                                A3MacroJointID[i] = ar.ReadInt32();
                            }
                            else
                            {
                                byte AStored = ar.ReadByte(); 
                                if(A3MacroJoint == null)
                                {
                                    A3MacroJoint = new TA3MacroJoint[Count];
                                }
                                A3MacroJoint[i] = new TA3MacroJoint();
                                A3MacroJoint[i].Read(ar);
                            }
                        }
                        break;
                    case TATDataAttrKind.dk_A3Edges:
                        {
                            if (ReferencesFrom == true)
                            {
                                if(A3MacroLineID == null)
                                {
                                    A3MacroLineID = new int[Count];
                                }
                                A3MacroLineID[i] = ar.ReadInt32();
                            }
                            else
                            {
                                byte AStored = ar.ReadByte(); 
                                if(A3MacroLine == null)
                                {
                                    A3MacroLine = new TA3MacroLine[Count];
                                }
                                A3MacroLine[i] = new TA3MacroLine();
                                A3MacroLine[i].Read(ar);
                            }
                        }
                        break;
                    case TATDataAttrKind.dk_A3HalfEdges:
                        {
                            if(ReferencesFrom == true)
                            {
                                if(F3DMeshHalfEdgeID == null)
                                {
                                    F3DMeshHalfEdgeID = new int[Count];
                                }
                                F3DMeshHalfEdgeID[i] = ar.ReadInt32();
                            }
                            else
                            {
                                byte AStored = ar.ReadByte(); 
                                if(F3DMeshHalfEdge == null)
                                {
                                    F3DMeshHalfEdge = new T3DMeshHalfEdge[Count];
                                }
                                F3DMeshHalfEdge[i] = new T3DMeshHalfEdge();
                                F3DMeshHalfEdge[i].Read(ar);
                            }
                        }
                        break;
                    case TATDataAttrKind.dk_A3Holes:
                        {
                            if (ReferencesFrom == true)
                            {
                                if(A3MacroOpeningID == null)
                                {
                                    A3MacroOpeningID = new int[Count];
                                }
                                A3MacroOpeningID[i] = ar.ReadInt32();
                            }
                            else
                            {
                                byte AStored = ar.ReadByte(); 
                                if(A3MacroOpening == null)
                                {
                                    A3MacroOpening = new TA3MacroOpening[Count];
                                }
                                A3MacroOpening[i] = new TA3MacroOpening();
                                A3MacroOpening[i].Read(ar);
                            }
                        }
                        break;
                    case TATDataAttrKind.dk_A3Faces:
                        {
                            if (ReferencesFrom == true)
                            {
                                if(A3MacroSurfaceID == null)
                                {
                                    A3MacroSurfaceID = new int[Count];
                                }
                                A3MacroSurfaceID[i] = ar.ReadInt32();
                            }
                            else
                            {
                                byte AStored = ar.ReadByte(); 
                                if(A3MacroSurface == null)
                                {
                                    A3MacroSurface = new TA3MacroSurface[Count];
                                }
                                A3MacroSurface[i] = new TA3MacroSurface();
                                A3MacroSurface[i].Read(ar);
                            }
                        }
                        break;
                    case TATDataAttrKind.dk_ATMonitor:
                        {
                            if (ReferencesFrom == true)
                            {
                                if(ATMonitorID == null)
                                {
                                    ATMonitorID = new int[Count];
                                }
                                ATMonitorID[i] = ar.ReadInt32();
                            }
                            else
                            {
                                byte AStored = ar.ReadByte(); 
                                // Monitors record their length, so Add can reach them.
                                ATMonitorLength = (int)this.Count;
                                if(ATMonitor == null)
                                {
                                    ATMonitor = new TATMonitor[Count];
                                }
                                ATMonitor[i] = new TATMonitor();
                                ATMonitor[i].Read(ar);
                            }
                        }
                        break;
                    case TATDataAttrKind.dk_3DMeshContactFace:
                        {
                            if(ReferencesFrom == true)
                            {
                                if(T3DMeshContactFaceID == null)
                                {
                                    T3DMeshContactFaceID = new int[Count];
                                }
                                T3DMeshContactFaceID[i] = ar.ReadInt32();
                            }
                            else
                            {
                                byte AStored = ar.ReadByte();
                                // Recorded so that Add can pass Id to each contact face.
                                T3DMeshContactFaceLength = (int)Count;
                                if (this.T3DMeshContactFace == null) 
                                {
                                    this.T3DMeshContactFace = new T3DMeshContactFace[Count];
                                }
                                this.T3DMeshContactFace[i] = new T3DMeshContactFace();
                                this.T3DMeshContactFace[i].Read(ar);
                            }
                        }
                        break;
                    // dk_GapFaces and dk_None read nothing per item, so the loop runs Count times
                    // without consuming any data.
                    default:
                        break;
                }
            }
        return (true);
        }
    }
    /// <summary>
    /// Holds one cell of the load grid, which is either Count full objects or Count Int32
    /// references, filled one position per Read call. The type parameter only constrains the
    /// declaration; storage and Read use IBsFastObject directly.
    /// </summary>
    public class TBsFastObject<T> where T : IBsFastObject
    {
        /// <summary>
        /// Total number of items. It is set to the Count passed on every Read, not to the number of
        /// positions filled so far.
        /// </summary>
        public UInt32 count;
        public IBsFastObject[] Object;
        public int[] IDs;
        /// <summary>
        /// Forwards LoadCaseId to each stored object up to count, skipping null positions. When
        /// only IDs were read, Object is null and the loop does not run.
        /// </summary>
        public bool Add(int LoadCaseId)
        {
            for (int i = 0; this.Object != null && i < this.count; i++)
            {
                if(this.Object[i] != null)
                {
                    this.Object[i].Add(LoadCaseId);
                }
            }
            return true;
        }
        /// <summary>
        /// Stores the item at position Index of Count. With ReferencesFrom true it reads an Int32
        /// into IDs. Otherwise it consumes one leading byte, stores NewObj and lets it read itself
        /// using LoadDataKind and FCode as passed in, not the remapped grid indexes. Both arrays
        /// are sized to Count on first use.
        /// </summary>
        public bool Read(IBsFastObject NewObj,FineBinaryReader ar, int Index,UInt32 Count, bool ReferencesFrom = false, TBsObject.TATDataKind LoadDataKind = TBsObject.TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode FCode = TATLoadCase.TATLoadCaseCode.lcc_None)
        {
            // Overwritten on every call, so it reflects the last Count passed.
            this.count = Count;
            if (ReferencesFrom == true)
            {
                if(this.IDs == null)
                {
                    this.IDs = new int[Count];
                }
                this.IDs[Index] = ar.ReadInt32();
            }
            else
            {
                byte AStored = ar.ReadByte();
                if(this.Object == null)
                {
                    this.Object = new IBsFastObject[Count];
                }
                // The caller's object becomes the stored instance, so each position needs its own
                // NewObj.
                this.Object[Index] = NewObj;
                this.Object[Index].Read(ar, LoadDataKind, FCode);
            }
            return true;
    }
    }
}
