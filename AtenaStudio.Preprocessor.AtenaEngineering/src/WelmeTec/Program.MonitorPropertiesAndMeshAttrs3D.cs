/*
 * Reads preprocessor model objects from a binary project stream with FineBinaryReader: 3D
 * contact-face mesh data, monitors, typed properties for macroelements, contacts, reinforcements,
 * cables and springs, mesh object lists, and mesh attributes. Each Read calls a base reader first,
 * and most then read a version number before their own fields, so the call order fixes the byte
 * layout and must match the stream exactly. Version checks supply defaults for fields that older
 * streams lack. The monitor class also turns its data into an AmMonitor that is registered in
 * DataCenter and tied to a matching or new GmPoint. Each class can also render itself as a
 * TreeItem and as a text dump for inspection.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Core;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Material;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Storage.IO;
using AtenaStudio.Preprocessor.EntityOptions;
using CC.Base.Commands;
using CC.Base.Log;
using CALMENO.GeometryLibrary;
using MetroFramework.Forms;
using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows;
using System.Windows.Forms;
using AtenaStudio.Preprocessor.Settings;

namespace WelmeTec
{
    partial class Program
    {
        partial class T3DMeshContactFace : T3DContactFace
        {
            #region Methods

            /// <summary>
            /// Reads the base contact-face fields, then the mesh block only when WithoutMesh is
            /// false. When WithoutMesh is true, nothing after the base fields is consumed and
            /// LVersion and the four arrays keep their previous values. It returns true whatever
            /// the base reader reported.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                if (!WithoutMesh)
                {
                    // The version is read before the arrays, but nothing in this method branches
                    // on it, so every version has the same four-array layout.
                    LVersion = ar.ReadVLI();                    // Read the version

                    // The four arrays must be read in this fixed order (face 1 nodes, face 2
                    // nodes, face 1 elements, face 2 elements). Swapping any two would put the
                    // wrong arrays in these fields and misalign nothing else, since each array
                    // carries its own length.
                    FFace1FENodes = ar.ReadIntegerDynArray();
                    FFace2FENodes = ar.ReadIntegerDynArray();
                    FFace1Elements3D = ar.ReadIntegerDynArray();
                    FFace2Elements3D = ar.ReadIntegerDynArray();
                }
                return true;
            }

            /// <summary>
            /// Without advanced, the node is only a fixed-header label with no children. With
            /// advanced, it nests the base class's tree and adds the version read in Read.
            /// </summary>
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem trvItem = new TreeItem() { Header = "TA3Property" };
                if (advanced)
                {
                    trvItem.Items.Add(base.GetTreeItem(advanced));
                    trvItem.Items.Add(GetTreeViewValue("Version", LVersion));
                }
                return trvItem;
            }

            /// <summary>
            /// Appends a section heading and the version line to the base class's text, so the dump
            /// lists parent fields first.
            /// </summary>
            public override string ToString()
            {
                string str = base.ToString();

                str += "TATBase :\n";
                str += "Version = " + LVersion + "\n";

                return str;
            }
            #endregion
        }

        /// <summary>
        /// Holds one monitor definition exactly as stored in the stream. Add then converts it into
        /// an AmMonitor in DataCenter, attached to a geometric point at FValuePoint.
        /// </summary>
        private class TATMonitor : TBsObject
        {
            #region Enums
            /// <summary>
            /// Members are cast from Int32 in Read, so their order fixes the numbers
            /// (dk_Macroelement = 0 through dk_SurfaceSpring = 7). Reordering them would
            /// misinterpret stored files.
            /// </summary>
            enum TATDataKindTopological
            {
                dk_Macroelement,				// Meshed macroelement, contact or spring
                dk_Contact,
                dk_BarReinforcement,			// Meshed reinforcement
                dk_Cable,						// Meshed reinforcement
                dk_PlaneReinforcement,			// Meshed reinforcement
                dk_JointSpring,
                dk_LineSpring,
                dk_SurfaceSpring
            };

            /// <summary>
            /// Read casts a stored Int32 to this enum, so the declared order is the file encoding:
            /// mk_None = 0, mk_Global = 1, up to mk_ValueElementInternalPoint = 13.
            /// GetNearestElementType branches on these values.
            /// </summary>
            enum TATMonitorKind
            {
                mk_None,
                mk_Global,
                mk_MaxNodes,
                mk_MinNodes,
                mk_MaxElements,
                mk_MinElements,
                mk_MaxElementNodes,
                mk_MinElementNodes,
                mk_MaxElementInternalPoints,
                mk_MinElementInternalPoints,
                mk_ValueNode,
                mk_ValueElement,
                mk_ValueElementNode,
                mk_ValueElementInternalPoint
            };
            /// <summary>
            /// Stored as Int32: mmmr_All = 0, mmmr_Selected = 1.
            /// </summary>
            enum TATMonitorMinMaxRange
            {
                mmmr_All,
                mmmr_Selected
            };
            #endregion
            #region Private variables
            /// <summary>
            /// Version of the monitor record. Read uses it to choose between legacy and current
            /// layouts.
            /// </summary>
            protected uint LVersion;
            private int FNumber;
            private bool FSelected;
            private string FName;
            private TATMonitorKind FKind;
            private TATDataKindTopological FTopoDataKind;
            private string FValue;
            private string FItem;
            private TATMonitorMinMaxRange FMinMaxRange;
            /// <summary>
            /// Created up front because Read fills it in place through its own Read.
            /// </summary>
            TBsFastObjectList FMinMaxItems = new TBsFastObjectList();
            private int FValueTopoItem;
            /// <summary>
            /// Allocated at construction because Read fills it in place. GetPoint compares its
            /// coordinates against existing points.
            /// </summary>
            private TXYZPt FValuePoint = new TXYZPt(0, 0, 0);
            private int FFirstStep;
            private string FCCUID;
            private int FCCID;
            #endregion
            #region Private methods

            /// <summary>
            /// Maps the monitor kind to the nearest-element target of AmMonitor. Node kinds give
            /// Node and internal-point kinds give GP_All. All element and element-node kinds fall
            /// to the default and give None; for example, mk_MaxElements yields None and
            /// mk_MinElementInternalPoints yields GP_All.
            /// </summary>
            private NearestElement GetNearestElementType()
            {
                switch (FKind)
                {
                    case TATMonitorKind.mk_None:
                    case TATMonitorKind.mk_Global:
                        return NearestElement.None;
                    case TATMonitorKind.mk_MaxNodes:
                    case TATMonitorKind.mk_MinNodes:
                    case TATMonitorKind.mk_ValueNode:
                        return NearestElement.Node;
                    case TATMonitorKind.mk_MaxElementInternalPoints:
                    case TATMonitorKind.mk_MinElementInternalPoints:
                    case TATMonitorKind.mk_ValueElementInternalPoint:
                        return NearestElement.GP_All;
                    default:
                        return NearestElement.None;
                }
            }
            /// <summary>
            /// Uses exact, case-sensitive string matches on the stored value name. "Reactions" maps
            /// to InternalReactions. Any other text, including null or empty, falls back to
            /// Displacements.
            /// </summary>
            private OutputDataType GetOutputDataType()
            {
                if (FValue == "Displacements")
                    return OutputDataType.Displacements;
                else if (FValue == "External_Forces")
                    return OutputDataType.ExternalForces;
                else if (FValue == "Reactions")
                    return OutputDataType.InternalReactions;
                else return OutputDataType.Displacements;
            }
            /// <summary>
            /// Each branch assigns true and returns the value of that assignment, so a match sets
            /// exactly one component flag and returns true. Any other item text, for example
            /// "Component 4", sets nothing and returns false. Add ignores the result.
            /// </summary>
            private bool SetComponent(AmMonitor monitor)
            {
                if (FItem == "Component 1")
                    return monitor.Component1 = true;
                else if (FItem == "Component 2")
                    return monitor.Component2 = true;
                else if (FItem == "Component 3")
                    return monitor.Component3 = true;
                else return false;
            }
            /// <summary>
            /// Looks for an existing point with exactly equal X, Y and Z, using floating-point
            /// equality with no tolerance. The first match gets the monitor and is returned. If
            /// there is no match, a new point is built from FValuePoint, given the monitor,
            /// appended to DataCenter's GmPoints and returned.
            /// </summary>
            private GmPoint GetPoint(AmMonitor monitor)
            {
                // The collection is only added to after the loop ends, so enumeration is never
                // disturbed by the insertion.
                foreach (var point in DataCenter.Instance.GmPoints)
                {
                    if ((point.X == FValuePoint.X) && (point.Y == FValuePoint.Y) && (point.Z == FValuePoint.Z))
                    {
                        point.AddMonitor(monitor);
                        return point;
                    }
                }
                GmPoint newPoint = new GmPoint(new CcPoint3d(FValuePoint.X, FValuePoint.Y, FValuePoint.Z));
                newPoint.AddMonitor(monitor);
                DataCenter.Instance.GmPoints.Add(newPoint);
                return newPoint;
            }

            #endregion
            #region Methods

            /// <summary>
            /// Builds the AmMonitor, always with the Node subject whatever FKind holds, and fills
            /// name, output type, nearest-element kind and one component. It registers the monitor
            /// in DataCenter before resolving the point, then links the point back as a geometry
            /// subject. The point itself also holds the monitor, so the link goes both ways.
            /// </summary>
            public override bool Add()
            {
                AmMonitor newMonitor = new AmMonitor(MonitorSubject.Node);
                newMonitor.Name = FName;
                newMonitor.OutputDataType = GetOutputDataType();
                newMonitor.NearestElement = GetNearestElementType();
                SetComponent(newMonitor);
                DataCenter.Instance.AmMonitors.Add(newMonitor);
                GmPoint monPoint = GetPoint(newMonitor);
                if (monPoint == null)
                    return false;
                newMonitor.AddGeometrySubject(monPoint);
                return true;
            }
            /// <summary>
            /// Field order here is the stored monitor layout and must not change. The version gates
            /// two legacy differences. Version 1 reads and discards a double and reads the CCID as
            /// UInt16. Version 2 still discards the double but reads an Int32 CCID. Version 3 and
            /// later skip the double and read an Int32.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                LVersion = ar.ReadVLI();                   // Read the version

                FNumber = ar.ReadInt32();
                FSelected = ar.ReadBoolean();
                FName = ar.ReadString();
                FKind = (TATMonitorKind)ar.ReadInt32();
                FTopoDataKind = (TATDataKindTopological)ar.ReadInt32();
                FValue = ar.ReadString();
                FItem = ar.ReadString();
                // Older streams carry an extra double at this point. It is read only to advance
                // past it and is not stored.
                if (LVersion < 3)
                    ar.ReadDouble();
                FMinMaxRange = (TATMonitorMinMaxRange)ar.ReadInt32();
                // The item list and the point below deserialize themselves from the same reader,
                // so they consume their own bytes in sequence.
                FMinMaxItems.Read(ar);
                FValueTopoItem = ar.ReadInt32();
                FValuePoint.Read(ar);
                FFirstStep = ar.ReadInt32();
                FCCUID = ar.ReadString();
                // The identifier width changed between versions: 2 bytes before version 2, 4 bytes
                // from then on. Reading the wrong width would shift every later field in the
                // stream.
                if (LVersion < 2)
                    FCCID = ar.ReadUInt16();
                else
                    FCCID = ar.ReadInt32();
                return true;
            }

            /// <summary>
            /// Without advanced, it returns a bare header node. With advanced, it adds the base
            /// class's tree and the monitor version, but none of the monitor's own settings.
            /// </summary>
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem trvItem = new TreeItem() { Header = "TA3Property" };
                if (advanced)
                {
                    trvItem.Items.Add(base.GetTreeItem(advanced));
                    trvItem.Items.Add(GetTreeViewValue("Version", LVersion));
                }
                return trvItem;
            }

            /// <summary>
            /// Appends only a heading and the version to the base text; the monitor fields are not
            /// listed.
            /// </summary>
            public override string ToString()
            {
                string str = base.ToString();

                str += "TATBase :\n";
                str += "Version = " + LVersion + "\n";

                return str;
            }
            #endregion
        }

        /// <summary>
        /// Macroelement property: after the shared property fields, it holds the element type and
        /// the plate-thickness data. Which of these are present in the stream depends on the
        /// version.
        /// </summary>
        private class TA3PropertyMacroelement : TA3Property
        {
            #region Enums
            private enum T3DPlateThicknessError
            {
                pteOK,
                pteBadElementType,
                pteNonParallelPlateSides,
                pteNonOrthogonalNormalVector,
                pteMultipleElementLayers,
                pteVariableThickness
            };
            private enum TA3MacroelementType
            {
                a3mt_Standard,
                a3mt_Plate,
                a3mt_Ahmad,
                a3mt_IsoShell
            };
            #endregion
            #region Private variables
            protected uint LVersion;
            private TA3MacroelementType FMacroelementType;
            private double FPlateThickness;
            private T3DPlateThicknessError FPlateThicknessError;
            #endregion
            #region Methods

            /// <summary>
            /// Delegates entirely to the base Add, so its result equals the base result.
            /// </summary>
            public override bool Add(int Id)
            {
                if (!base.Add(Id))
                    return false;
                return true;
            }
            public override bool Read(FineBinaryReader ar)
            {
                // Reads the shared property fields under the macroelement attribute kind before
                // this class's own version and fields.
                base.Read(ar, TATDataAttrKind.dk_A3PropertyAttrMacroelement);

                LVersion = ar.ReadVLI();

                // Version 0 or 1 streams store no type, so Standard is assumed. Version 2 and
                // later read it as Int32.
                if (LVersion < 2)
                    FMacroelementType = TA3MacroelementType.a3mt_Standard;
                else
                    FMacroelementType = (TA3MacroelementType)ar.ReadInt32();

                // Thickness fields exist only from version 3. For example, a version 2 stream
                // reads the type but gets thickness 0 and pteOK without consuming any more bytes.
                if (LVersion < 3)
                {
                    FPlateThickness = 0;
                    FPlateThicknessError = T3DPlateThicknessError.pteOK;
                }
                else
                {
                    FPlateThickness = ar.ReadDouble();
                    FPlateThicknessError = (T3DPlateThicknessError)ar.ReadInt32();
                }

                return true;
            }

            /// <summary>
            /// Unlike the other property classes, the type, thickness and thickness-error values
            /// are added even when advanced is false. Only the base tree and the version depend on
            /// advanced.
            /// </summary>
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem trvItem = new TreeItem() { Header = "TA3PropertyMacroelement" };
                {
                    if (advanced)
                    {
                        trvItem.Items.Add(base.GetTreeItem(advanced));
                        trvItem.Items.Add(GetTreeViewValue("LVersion", LVersion));
                    }
                    trvItem.Items.Add(GetTreeViewValue("FMacroelementType", FMacroelementType));
                    trvItem.Items.Add(GetTreeViewValue("FPlateThickness", FPlateThickness));
                    trvItem.Items.Add(GetTreeViewValue("FPlateThicknessError", FPlateThicknessError));
                }

                return trvItem;
            }

            public override string ToString()
            {
                string str = base.ToString();

                str += "TATConstructionState :\n";
                str += "LVersion = " + LVersion + "\n";
                str += "FMacroelementType = " + FMacroelementType + "\n";
                str += "FPlateThickness = " + FPlateThickness + "\n";
                str += "FPlateThicknessError = " + FPlateThicknessError + "\n";

                return str;
            }

            #endregion

        }

        /// <summary>
        /// Contact property: after the shared property fields and a version, it may store which
        /// macroelement is preferred as master.
        /// </summary>
        private class TA3PropertyContact : TA3Property
        {
            #region Enums
            /// <summary>
            /// Stored as Int32: a3pm_Auto = 0, a3pm_Macroelement1 = 1, a3pm_Macroelement2 = 2.
            /// </summary>
            protected enum TA3PreferredMaster
            {
                a3pm_Auto,
                a3pm_Macroelement1,
                a3pm_Macroelement2
            }

            #endregion
            #region Private variables
            protected uint LVersion;
            protected TA3PreferredMaster FPreferredMaster;
            #endregion
            #region Methods

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar, TATDataAttrKind.dk_A3PropertyAttrContact);

                LVersion = ar.ReadVLI();
                // The preferred-master field exists only from version 2. Version 0 or 1 streams
                // default to a3pm_Auto and read nothing more.
                if (LVersion > 1)
                    FPreferredMaster = (TA3PropertyContact.TA3PreferredMaster)ar.ReadInt32();
                else FPreferredMaster = TA3PreferredMaster.a3pm_Auto;

                return true;
            }

            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem trvItem = new TreeItem() { Header = "TA3PropertyMacroelement" };
                {
                    if (advanced)
                    {
                        trvItem.Items.Add(base.GetTreeItem(advanced));
                        trvItem.Items.Add(GetTreeViewValue("LVersion", LVersion));
                    }
                }

                return trvItem;
            }

            public override string ToString()
            {
                string str = base.ToString();

                str += "TATConstructionState :\n";
                str += "LVersion = " + LVersion + "\n";

                return str;
            }

            #endregion
        }

        /// <summary>
        /// Bar reinforcement property: the shared property fields read under its own attribute
        /// kind, followed by a version and nothing else.
        /// </summary>
        private class TA3PropertyBarReinforcement : TA3Property
        {
            #region Private variables
            protected uint LVersion;
            #endregion
            #region Methods

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar, TATDataAttrKind.dk_A3PropertyBarReinforcement);

                LVersion = ar.ReadVLI();
                return true;
            }

            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem trvItem = new TreeItem() { Header = "TA3PropertyMacroelement" };
                {
                    if (advanced)
                    {
                        trvItem.Items.Add(base.GetTreeItem(advanced));
                        trvItem.Items.Add(GetTreeViewValue("LVersion", LVersion));
                    }
                }

                return trvItem;
            }

            public override string ToString()
            {
                string str = base.ToString();

                str += "TATConstructionState :\n";
                str += "LVersion = " + LVersion + "\n";

                return str;
            }

            #endregion
        }

        /// <summary>
        /// Cable property: the shared fields under the cable attribute kind, then only a version.
        /// </summary>
        private class TA3PropertyCable : TA3Property
        {
            #region Private variables
            protected uint LVersion;
            #endregion
            #region Methods

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar, TATDataAttrKind.dk_A3PropertyCable);

                LVersion = ar.ReadVLI();
                return true;
            }

            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem trvItem = new TreeItem() { Header = "TA3PropertyMacroelement" };
                {
                    if (advanced)
                    {
                        trvItem.Items.Add(base.GetTreeItem(advanced));
                        trvItem.Items.Add(GetTreeViewValue("LVersion", LVersion));
                    }
                }

                return trvItem;
            }

            public override string ToString()
            {
                string str = base.ToString();

                str += "TATConstructionState :\n";
                str += "LVersion = " + LVersion + "\n";

                return str;
            }

            #endregion
        }

        /// <summary>
        /// Plane reinforcement property: the shared fields under its kind, then only a version.
        /// </summary>
        private class TA3PropertyPlaneReinforcement : TA3Property
        {
            #region Private variables
            protected uint LVersion;
            #endregion
            #region Methods

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar, TATDataAttrKind.dk_A3PropertyPlaneReinforcement);

                LVersion = ar.ReadVLI();
                return true;
            }

            public TreeItem GetTreeItem(bool advanced = false)
            {

                TreeItem trvItem = new TreeItem() { Header = "TA3PropertyMacroelement" };
                {
                    if (advanced)
                    {
                        trvItem.Items.Add(base.GetTreeItem(advanced));
                        trvItem.Items.Add(GetTreeViewValue("LVersion", LVersion));
                    }
                }

                return trvItem;
            }

            public override string ToString()
            {
                string str = base.ToString();

                str += "TATConstructionState :\n";
                str += "LVersion = " + LVersion + "\n";

                return str;
            }

            #endregion
        }

        /// <summary>
        /// Common spring property data read after the shared property fields. The joint, line and
        /// surface spring classes call this Read with their own attribute kind, then read their
        /// extra fields after it.
        /// </summary>
        private class TA3PropertySpring : TA3Property
        {
            #region Enums
            /// <summary>
            /// Read as UInt32, so the order fixes the codes: sd_PlusX = 0 through sd_Other = 6.
            /// </summary>
            private enum TA3SpringDirection
            {
                sd_PlusX,
                sd_MinusX,
                sd_PlusY,
                sd_MinusY,
                sd_PlusZ,
                sd_MinusZ,
                sd_Other
            };
            #endregion
            #region Private variables
            /// <summary>
            /// Version of the spring block. The tree and the text dump show it under the label
            /// "LVersion".
            /// </summary>
            protected uint bw;
            protected TA3CoordinateSystemType FCoordSystemType;
            protected int FUserCoordSystem;
            private TA3SpringDirection FDirection;
            private TXYZPt FOrientation;
            private double FLength;
            #endregion
            #region Methods

            /// <summary>
            /// The caller's DataKind is passed straight to the base reader, so the same spring
            /// layout serves every spring subtype. The layout is: version, coordinate-system type,
            /// optional user system index, direction, orientation vector, then length.
            /// </summary>
            public override bool Read(FineBinaryReader ar, TATDataAttrKind DataKind)
            {
                base.Read(ar, DataKind);

                bw = ar.ReadVLI();
                FCoordSystemType = (TA3CoordinateSystemType)ar.ReadUInt32();
                // The user coordinate-system index is stored only when the type is cst_User. For
                // any other type, no bytes are read and the index is set to 0.
                if (FCoordSystemType == TA3CoordinateSystemType.cst_User)
                    FUserCoordSystem = ar.ReadInt32();
                else
                    FUserCoordSystem = 0;
                FDirection = (TA3SpringDirection)ar.ReadUInt32();
                // A new vector is allocated on each read, so re-reading never leaves values from
                // an earlier record in it.
                FOrientation = new TXYZPt(0, 0, 0);
                FOrientation.Read(ar);
                FLength = ar.ReadDouble();

                return true;
            }

            public TreeItem GetTreeItem(bool advanced = false)
            {

                TreeItem trvItem = new TreeItem() { Header = "TA3PropertyMacroelement" };
                {
                    if (advanced)
                    {
                        trvItem.Items.Add(base.GetTreeItem(advanced));
                        trvItem.Items.Add(GetTreeViewValue("LVersion", bw));
                    }
                }

                return trvItem;
            }

            public override string ToString()
            {
                string str = base.ToString();

                str += "TATConstructionState :\n";
                str += "LVersion = " + bw + "\n";

                return str;
            }

            #endregion
        }

        /// <summary>
        /// Joint spring: full stream order is the shared property fields, the spring block, then
        /// its own version and area.
        /// </summary>
        private class TA3PropertyJointSpring : TA3PropertySpring
        {
            #region Private variables
            protected uint LVersion;
            protected double FArea;
            #endregion
            #region Methods

            public override bool Read(FineBinaryReader ar)
            {
                // Calls the spring-level Read with the joint-spring kind, which in turn reads the
                // shared property fields first.
                base.Read(ar, TATDataAttrKind.dk_A3PropertyJointSpring);

                LVersion = ar.ReadVLI();
                FArea = ar.ReadDouble();

                return true;
            }

            public TreeItem GetTreeItem(bool advanced = false)
            {

                TreeItem trvItem = new TreeItem() { Header = "TA3PropertyMacroelement" };
                {
                    if (advanced)
                    {
                        trvItem.Items.Add(base.GetTreeItem(advanced));
                        trvItem.Items.Add(GetTreeViewValue("LVersion", LVersion));
                    }
                }

                return trvItem;
            }

            public override string ToString()
            {
                string str = base.ToString();

                str += "TATConstructionState :\n";
                str += "LVersion = " + LVersion + "\n";

                return str;
            }

            #endregion
        }

        /// <summary>
        /// Line spring: same chain as the joint spring, ending with its own version and a width.
        /// </summary>
        private class TA3PropertyLineSpring : TA3PropertySpring
        {
            #region Private variables
            protected uint LVersion;
            protected double FWidth;
            #endregion
            #region Methods

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar, TATDataAttrKind.dk_A3PropertyLineSpring);

                LVersion = ar.ReadVLI();
                FWidth = ar.ReadDouble();

                return true;
            }

            public TreeItem GetTreeItem(bool advanced = false)
            {

                TreeItem trvItem = new TreeItem() { Header = "TA3PropertyMacroelement" };
                {
                    if (advanced)
                    {
                        trvItem.Items.Add(base.GetTreeItem(advanced));
                        trvItem.Items.Add(GetTreeViewValue("LVersion", LVersion));
                    }
                }

                return trvItem;
            }

            public override string ToString()
            {
                string str = base.ToString();

                str += "TATConstructionState :\n";
                str += "LVersion = " + LVersion + "\n";

                return str;
            }

            #endregion
        }

        /// <summary>
        /// Surface spring: the spring chain followed only by its own version.
        /// </summary>
        private class TA3PropertySurfaceSpring : TA3PropertySpring
        {
            #region Private variables
            protected uint LVersion;
            #endregion
            #region Methods

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar, TATDataAttrKind.dk_A3PropertySurfaceSpring);

                LVersion = ar.ReadVLI();

                return true;
            }

            public TreeItem GetTreeItem(bool advanced = false)
            {

                TreeItem trvItem = new TreeItem() { Header = "TA3PropertyMacroelement" };
                {
                    if (advanced)
                    {
                        trvItem.Items.Add(base.GetTreeItem(advanced));
                        trvItem.Items.Add(GetTreeViewValue("LVersion", LVersion));
                    }
                }

                return trvItem;
            }

            public override string ToString()
            {
                string str = base.ToString();

                str += "TATConstructionState :\n";
                str += "LVersion = " + LVersion + "\n";

                return str;
            }

            #endregion
        }

        /// <summary>
        /// Base for the typed mesh object lists. It reads the list through TATBaseObjectList with a
        /// fixed false flag and the given mesh-base kind, then reads its own version.
        /// </summary>
        private class TA3MeshBaseObjectList : TATBaseObjectList
        {
            #region Private variables
            protected uint LVersion;
            #endregion
            #region Methods

            /// <summary>
            /// Declared with new, so this body runs only when the object is typed as this class or
            /// a subclass. A call through a TATBaseObjectList reference runs the base method
            /// instead. MeshBaseDataKind defaults to dk_None when a caller omits it.
            /// </summary>
            new public bool Read(FineBinaryReader ar, TATDataKind DataKind, TATDataKind MeshBaseDataKind = TATDataKind.dk_None)
            {
                base.Read(ar, DataKind, false, MeshBaseDataKind);

                LVersion = ar.ReadVLI();

                return true;
            }

            public TreeItem GetTreeItem(bool advanced = false)
            {

                TreeItem trvItem = new TreeItem() { Header = "TA3PropertyMacroelement" };
                {
                    if (advanced)
                    {
                        trvItem.Items.Add(base.GetTreeItem(advanced));
                        trvItem.Items.Add(GetTreeViewValue("LVersion", LVersion));
                    }
                }

                return trvItem;
            }

            public override string ToString()
            {
                string str = base.ToString();

                str += "TATConstructionState :\n";
                str += "LVersion = " + LVersion + "\n";

                return str;
            }

            #endregion
        }

        /// <summary>
        /// Joint mesh list. Its parameterless Read supplies dk_MeshBase plus dk_Joint to the
        /// inherited three-argument Read.
        /// </summary>
        private class TA3MeshJointObjectList : TA3MeshBaseObjectList
        {
            #region Methods

            /// <summary>
            /// The unqualified call resolves to the inherited overload with the kinds, not to this
            /// method, so there is no recursion. It returns true without checking that call's
            /// result.
            /// </summary>
            new public bool Read(FineBinaryReader ar)
            {
                Read(ar, TATDataKind.dk_MeshBase, TATDataKind.dk_Joint);

                return true;
            }

            /// <summary>
            /// Adds nothing and returns the tree built by TA3MeshBaseObjectList unchanged.
            /// </summary>
            new public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem trvItem = base.GetTreeItem(advanced);

                return trvItem;
            }

            public override string ToString()
            {
                string str = base.ToString();

                return str;
            }

            #endregion
        }

        /// <summary>
        /// Line mesh list: same pattern as the joint list, with dk_Line as the mesh-base kind.
        /// </summary>
        private class TA3MeshLineObjectList : TA3MeshBaseObjectList
        {
            #region Methods

            new public bool Read(FineBinaryReader ar)
            {
                Read(ar, TATDataKind.dk_MeshBase, TATDataKind.dk_Line);

                return true;
            }

            new public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem trvItem = base.GetTreeItem(advanced);

                return trvItem;
            }

            public override string ToString()
            {
                string str = base.ToString();

                return str;
            }

            #endregion
        }

        /// <summary>
        /// Surface mesh list: same pattern, with dk_Surface as the mesh-base kind.
        /// </summary>
        private class TA3MeshSurfaceObjectList : TA3MeshBaseObjectList
        {
            #region Methods

            new public bool Read(FineBinaryReader ar)
            {
                Read(ar, TATDataKind.dk_MeshBase, TATDataKind.dk_Surface);

                return true;
            }

            new public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem trvItem = base.GetTreeItem(advanced);

               
                return trvItem;
            }

            public override string ToString()
            {
                string str = base.ToString();

                
                return str;
            }

            #endregion
        }

        /// <summary>
        /// Macroelement mesh list: same pattern, with dk_Macroelement as the mesh-base kind.
        /// </summary>
        private class TA3MeshMacroelementObjectList : TA3MeshBaseObjectList
        {
            #region Methods

            new public bool Read(FineBinaryReader ar)
            {
                Read(ar, TATDataKind.dk_MeshBase, TATDataKind.dk_Macroelement);

                return true;
            }

            new public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem trvItem = base.GetTreeItem(advanced);


                return trvItem;
            }

            public override string ToString()
            {
                string str = base.ToString();
               
                return str;
            }

            #endregion
        }

        /// <summary>
        /// Contact mesh list: same pattern, with dk_Contact as the mesh-base kind.
        /// </summary>
        private class TA3MeshContactObjectList : TA3MeshBaseObjectList
        {
            #region Methods

            new public bool Read(FineBinaryReader ar)
            {
                Read(ar, TATDataKind.dk_MeshBase, TATDataKind.dk_Contact);

                return true;
            }

            new public TreeItem GetTreeItem(bool advanced = false)
            {

                TreeItem trvItem = base.GetTreeItem(advanced);
               
                return trvItem;
            }

            public override string ToString()
            {
                string str = base.ToString();

               
                return str;
            }

            #endregion
        }

        /// <summary>
        /// Root of the mesh attributes: the TBsObject fields followed by this layer's version in
        /// bx. Subclasses extend the layout by overriding the kind-taking Read.
        /// </summary>
        private class TA3MeshAttr : TBsObject
        {
            #region Private variables
            protected uint bx;
            #endregion
            #region Methods

            /// <summary>
            /// Virtual, so a subclass's parameterless Read calling base.Read(ar, kind) dispatches
            /// to the most derived override. The kind is not passed to TBsObject here.
            /// </summary>
            virtual public bool Read(FineBinaryReader ar, TATDataKind DataKind)
            {
                base.Read(ar);

                bx = ar.ReadVLI();
                return true;
            }

            public TreeItem GetTreeItem(bool advanced = false)
            {

                TreeItem trvItem = new TreeItem() { Header = "TA3PropertyMacroelement" };
                {
                    if (advanced)
                    {
                        trvItem.Items.Add(base.GetTreeItem(advanced));
                        trvItem.Items.Add(GetTreeViewValue("LVersion", bx));
                    }
                }

                return trvItem;
            }

            public override string ToString()
            {
                string str = base.ToString();

                str += "TATConstructionState :\n";
                str += "LVersion = " + bx + "\n";

                return str;
            }

            #endregion
        }

        /// <summary>
        /// Adds a thickening block after the root attribute fields: its own version in bz, then the
        /// type, length and coefficient.
        /// </summary>
        private class TA3MeshAttrThickening : TA3MeshAttr
        {
            #region Enums
            /// <summary>
            /// Read as UInt32: mtt_AbsoluteLength = 0, mtt_RelativeCoefficient = 1,
            /// mtt_NoThickening = 2.
            /// </summary>
            public enum TA3MeshThickeningType
            {
                mtt_AbsoluteLength,
                mtt_RelativeCoefficient,
                mtt_NoThickening
            };
            #endregion
            #region Private variables
            protected uint bz;
            #endregion
            #region Public variables
            public TA3MeshThickeningType FThickeningType;
            public double FLength;
            public double FCoefficient;
            #endregion
            #region Methods

            /// <summary>
            /// Both the length and the coefficient are always read, whatever the thickening type.
            /// The stored layout is fixed-size, and the type only tells users which value applies.
            /// </summary>
            override public bool Read(FineBinaryReader ar, TATDataKind DataKind)
            {
                base.Read(ar, DataKind);

                bz = ar.ReadVLI();
                FThickeningType = (TA3MeshThickeningType)ar.ReadUInt32();
                FLength = ar.ReadDouble();
                FCoefficient = ar.ReadDouble();

                return true;
            }

            public TreeItem GetTreeItem(bool advanced = false)
            {

                TreeItem trvItem = new TreeItem() { Header = "TA3PropertyMacroelement" };
                {
                    if (advanced)
                    {
                        trvItem.Items.Add(base.GetTreeItem(advanced));
                        trvItem.Items.Add(GetTreeViewValue("LVersion", bz));
                    }
                }

                return trvItem;
            }

            public override string ToString()
            {
                string str = base.ToString();

                str += "TATConstructionState :\n";
                str += "LVersion = " + bz + "\n";

                return str;
            }

            #endregion
        }

        /// <summary>
        /// Joint mesh attribute. Its stream is the TBsObject fields, bx, the thickening block and
        /// then its own version.
        /// </summary>
        private class TA3MeshAttrJoint : TA3MeshAttrThickening
        {
            #region Private variables
            protected uint LVersion;
            #endregion
            #region Methods

            /// <summary>
            /// Hides the base Read with new. The call below goes through the virtual Read(ar,
            /// kind), which resolves to the thickening override and so reads the root and
            /// thickening blocks in order.
            /// </summary>
            new public bool Read(FineBinaryReader ar)
            {
                base.Read(ar, TATDataKind.dk_Joint);

                LVersion = ar.ReadVLI();

                return true;
            }

            /// <summary>
            /// The base call here reaches the thickening class's tree, which in turn nests the root
            /// attribute's tree, giving three levels when advanced is true.
            /// </summary>
            new public TreeItem GetTreeItem(bool advanced = false)
            {

                TreeItem trvItem = new TreeItem() { Header = "TA3PropertyMacroelement" };
                {
                    if (advanced)
                    {
                        trvItem.Items.Add(base.GetTreeItem(advanced));
                        trvItem.Items.Add(GetTreeViewValue("LVersion", LVersion));
                    }
                }

                return trvItem;
            }

            public override string ToString()
            {
                string str = base.ToString();

                str += "TATConstructionState :\n";
                str += "LVersion = " + LVersion + "\n";

                return str;
            }

            #endregion
        }

        /// <summary>
        /// Line mesh attribute: the same thickening chain read with dk_Line, then its own version.
        /// </summary>
        private class TA3MeshAttrLine : TA3MeshAttrThickening
        {
            #region Private variables
            protected uint LVersion;
            #endregion
            #region Methods

            new public bool Read(FineBinaryReader ar)
            {
                base.Read(ar, TATDataKind.dk_Line);

                LVersion = ar.ReadVLI();

                return true;
            }

            new public TreeItem GetTreeItem(bool advanced = false)
            {

                TreeItem trvItem = new TreeItem() { Header = "TA3PropertyMacroelement" };
                {
                    if (advanced)
                    {
                        trvItem.Items.Add(base.GetTreeItem(advanced));
                        trvItem.Items.Add(GetTreeViewValue("LVersion", LVersion));
                    }
                }

                return trvItem;
            }

            public override string ToString()
            {
                string str = base.ToString();

                str += "TATConstructionState :\n";
                str += "LVersion = " + LVersion + "\n";

                return str;
            }

            #endregion
        }

        /// <summary>
        /// Surface mesh attribute: the thickening chain read with dk_Surface, then its own version.
        /// </summary>
        private class TA3MeshAttrSurface : TA3MeshAttrThickening
        {
            #region Private variables
            protected uint LVersion;
            #endregion
            #region Methods

            new public bool Read(FineBinaryReader ar)
            {
                base.Read(ar, TATDataKind.dk_Surface);

                LVersion = ar.ReadVLI();

                return true;
            }

            new public TreeItem GetTreeItem(bool advanced = false)
            {

                TreeItem trvItem = new TreeItem() { Header = "TA3PropertyMacroelement" };
                {
                    if (advanced)
                    {
                        trvItem.Items.Add(base.GetTreeItem(advanced));
                        trvItem.Items.Add(GetTreeViewValue("LVersion", LVersion));
                    }
                }

                return trvItem;
            }

            public override string ToString()
            {
                string str = base.ToString();

                str += "TATConstructionState :\n";
                str += "LVersion = " + LVersion + "\n";

                return str;
            }

            #endregion
        }

        /// <summary>
        /// Macroelement mesh attribute: the thickening chain, then its own version and the mesh
        /// type.
        /// </summary>
        private class TA3MeshAttrMacroelement : TA3MeshAttrThickening
        {
            #region Enums
            /// <summary>
            /// Read as UInt32: mamt_Tetra = 0, mamt_Brick = 1, mamt_BrickAndTetra = 2, mamt_Extrude
            /// = 3.
            /// </summary>
            public enum TA3MeshAttrMacroelementMeshType
            {
                mamt_Tetra,
                mamt_Brick,
                mamt_BrickAndTetra,
                mamt_Extrude
            };
            #endregion
            #region Private variables
            protected uint LVersion;
            #endregion
            #region Public variables
            public TA3MeshAttrMacroelementMeshType FMeshAttrMacroelementMeshType;
            #endregion
            #region Methods

            new public bool Read(FineBinaryReader ar)
            {
                base.Read(ar, TATDataKind.dk_Macroelement);

                LVersion = ar.ReadVLI();
                // The mesh type follows the version directly, so the version must be read first to
                // keep later fields aligned.
                FMeshAttrMacroelementMeshType = (TA3MeshAttrMacroelementMeshType)ar.ReadUInt32();


                return true;
            }

            new public TreeItem GetTreeItem(bool advanced = false)
            {

                TreeItem trvItem = new TreeItem() { Header = "TA3PropertyMacroelement" };
                {
                    if (advanced)
                    {
                        trvItem.Items.Add(base.GetTreeItem(advanced));
                        trvItem.Items.Add(GetTreeViewValue("LVersion", LVersion));
                    }
                }

                return trvItem;
            }

            public override string ToString()
            {
                string str = base.ToString();

                str += "TATConstructionState :\n";
                str += "LVersion = " + LVersion + "\n";

                return str;
            }

            #endregion
        }

        /// <summary>
        /// Contact mesh attribute. It derives from TA3MeshAttr directly rather than from the
        /// thickening class, so its stream has no thickening block: the TBsObject fields, bx, then
        /// its own version.
        /// </summary>
        private class TA3MeshAttrContact : TA3MeshAttr
        {
            #region Private variables
            protected uint LVersion;
            #endregion
            #region Methods

            new public bool Read(FineBinaryReader ar)
            {
                base.Read(ar, TATDataKind.dk_Contact);

                LVersion = ar.ReadVLI();

                return true;
            }

            new public TreeItem GetTreeItem(bool advanced = false)
            {

                TreeItem trvItem = new TreeItem() { Header = "TA3PropertyMacroelement" };
                {
                    if (advanced)
                    {
                        trvItem.Items.Add(base.GetTreeItem(advanced));
                        trvItem.Items.Add(GetTreeViewValue("LVersion", LVersion));
                    }
                }

                return trvItem;
            }

            public override string ToString()
            {
                string str = base.ToString();

                str += "TATConstructionState :\n";
                str += "LVersion = " + LVersion + "\n";

                return str;
            }

            #endregion
        }
    }
}
