/*
 * Reads 3D macroelement, contact, reinforcement, cable, spring and mesh records from a binary
 * stream in a fixed field order, and turns reinforcement joints and lines into geometry points and
 * curves. Each class derived from TATBase calls its parent's Read first and then reads its own
 * version number and fields, so the class chain sets the byte layout of a record. TA3Base.Read
 * picks one property block by data kind. Reinforcement and cable records read a list of owned
 * items that ends at dk_None, turning joint and line kinds into reinforcement joint and line
 * kinds. TA3ReinfJoint.Add stores points in the shared DataCenter list under a key built from the
 * Id, and TA3ReinfLine.Add finds its end points by that key, so joints must be added before the
 * lines that use them.
 */
using System;
using System.Linq;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;

namespace WelmeTec
{
    partial class Program
    {
        /// <summary>
        /// Common head of the 3D records here. After the TATBase fields it holds a version number
        /// in ca and at most one property block per data kind. A block is created on first read and
        /// reused after that.
        /// </summary>
        private class TA3Base: TATBase
        {
            /// <summary>
            /// Version number read right after the TATBase fields. GetTreeItem and ToString show it
            /// under the label LVersion.
            /// </summary>
            protected uint ca;
            private TA3PropertyMacroelement FA3PropertyMacroelement;
            private TA3PropertyContact FA3PropertyContact;
            /// <summary>
            /// Public, unlike the other property fields, so code outside this class can reach the
            /// bar reinforcement block.
            /// </summary>
            public TA3PropertyBarReinforcement FA3PropertyBarReinforcement;
            private TA3PropertyCable FA3PropertyCable;
            private TA3PropertyPlaneReinforcement FA3PropertyPlaneReinforcement;
            private TA3PropertyJointSpring FA3PropertyJointSpring;
            private TA3PropertyLineSpring FA3PropertyLineSpring;
            private TA3PropertySurfaceSpring FA3PropertySurfaceSpring;
            /// <summary>
            /// Returns false as soon as TATBase's Add fails, before any property block is touched.
            /// Otherwise it hands the Id on and returns true.
            /// </summary>
            public override bool Add(int Id)
            {
                if (!base.Add())
                    return false;
                // Only the macroelement and bar reinforcement blocks take the Id; the other
                // property blocks are not given it. A block that was never read stays null and is
                // skipped.
                if (FA3PropertyMacroelement != null)
                {
                    FA3PropertyMacroelement.Add(Id);
                }
                if (FA3PropertyBarReinforcement != null)
                {
                    FA3PropertyBarReinforcement.Add(Id);
                }
                return true;
            }
            /// <summary>
            /// Reads with dk_None, which matches no case in the switch, so only the TATBase fields,
            /// ca and the trailing Int32 are consumed.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                return Read(ar, TBsObject.TATDataKind.dk_None);
            }
            /// <summary>
            /// Fields are consumed in stream order: TATBase data, ca as a variable-length integer,
            /// one property block chosen by DataKind, then one Int32 that is read and discarded.
            /// Subclasses pass their own kind, so the block read must match the record type or
            /// every later read is misaligned.
            /// </summary>
            public bool Read(FineBinaryReader ar, TBsObject.TATDataKind DataKind)
            {
                base.Read(ar);
                ca = ar.ReadVLI();
                // A kind with no case here reads no property block at all.
                switch (DataKind)
                {
                    case TBsObject.TATDataKind.dk_Macroelement:
                        {
                            // Created only when missing, so reading the same object again refills
                            // the existing block instead of replacing it.
                            if (FA3PropertyMacroelement == null)
                            {
                                FA3PropertyMacroelement = new TA3PropertyMacroelement();
                            }
                            FA3PropertyMacroelement.Read(ar);
                            break;
                        }
                    case TBsObject.TATDataKind.dk_Contact:
                        {
                            if (FA3PropertyContact == null)
                            {
                                FA3PropertyContact = new TA3PropertyContact();
                            }
                            FA3PropertyContact.Read(ar);

                            break;
                        }
                    case TBsObject.TATDataKind.dk_BarReinforcement:
                        {
                            if (FA3PropertyBarReinforcement == null)
                            {
                                FA3PropertyBarReinforcement = new TA3PropertyBarReinforcement();
                            }
                            FA3PropertyBarReinforcement.Read(ar);
                            break;
                        }
                    case TBsObject.TATDataKind.dk_Cable:
                        {
                            if (FA3PropertyCable == null)
                            {
                                FA3PropertyCable = new TA3PropertyCable();
                            }
                            FA3PropertyCable.Read(ar);
                            break;
                        }
                    case TBsObject.TATDataKind.dk_PlaneReinforcement:
                        {
                            if (FA3PropertyPlaneReinforcement == null)
                            {
                                FA3PropertyPlaneReinforcement = new TA3PropertyPlaneReinforcement();
                            }
                            FA3PropertyPlaneReinforcement.Read(ar);
                            break;
                        }
                    case TBsObject.TATDataKind.dk_JointSpring:
                        {
                            if (FA3PropertyJointSpring == null)
                            {
                                FA3PropertyJointSpring = new TA3PropertyJointSpring();
                            }
                            FA3PropertyJointSpring.Read(ar);
                            break;
                        }
                    case TBsObject.TATDataKind.dk_LineSpring:
                        {
                            if (FA3PropertyLineSpring == null)
                            {
                                FA3PropertyLineSpring = new TA3PropertyLineSpring();
                            }
                            FA3PropertyLineSpring.Read(ar);
                            break;
                        }
                    case TBsObject.TATDataKind.dk_SurfaceSpring:
                        {
                            if (FA3PropertySurfaceSpring == null)
                            {
                                FA3PropertySurfaceSpring = new TA3PropertySurfaceSpring();
                            }
                            FA3PropertySurfaceSpring.Read(ar);
                            break;
                        }
                }
                // A trailing Int32 ends every TA3Base record whatever the kind. Without this read,
                // every field read afterwards by the subclass would be shifted.
                ar.ReadInt32();
                return true;
            }

            /// <summary>
            /// Adds the TATBase node and the ca value as children only when advanced is true.
            /// Otherwise the node holds just its header.
            /// </summary>
            public TreeItem GetTreeItem(bool advanced = false)
            {
                var result = new TreeItem() { Header = "TA3Base" };
                if (advanced)
                {
                    result.Items.Add(base.GetTreeItem(advanced));
                    result.Items.Add(GetTreeViewValue("LVersion", ca));
                }
                return result;
            }

            /// <summary>
            /// Appends a label line and ca, shown as LVersion, to the TATBase text. The subclasses
            /// repeat this pattern with their own version field.
            /// </summary>
            public override string ToString()
            {
                return base.ToString() + 
                    $"TATConstructionState :\n" +
                    $"LVersion = " + ca + "\n";
            }
        }

        /// <summary>
        /// Settings of a translation. The size and both points are read whatever mode is stored.
        /// </summary>
        private class DA3Translate
        {
            private enum TA3TranslateMode
            {
                tm_XAxe,
                tm_YAxe,
                tm_ZAxe,
                tm_2Pts
            };
            private TA3CoordinateSystemType CoordSystemType;
            private int UserCoordSystem;
            private TA3TranslateMode TranslateMode;
            private double Size;
            private TXYZPt Pt1;
            private TXYZPt Pt2;
            /// <summary>
            /// The points are made here because Read fills them in place through TXYZPt.Read. A
            /// null point would throw a NullReferenceException there.
            /// </summary>
            public DA3Translate()
            {
                Pt1 = new TXYZPt(0, 0, 0);
                Pt2 = new TXYZPt(0, 0, 0);
            }
            public bool Read(FineBinaryReader ar)
            {
                // Enum values are cast straight from the stored UInt32 with no range check, so an
                // unknown number becomes an unnamed enum value rather than an error.
                CoordSystemType = (TA3CoordinateSystemType)ar.ReadUInt32();
                UserCoordSystem = ar.ReadInt32();
                TranslateMode = (TA3TranslateMode)ar.ReadUInt32();
                Size = ar.ReadDouble();
                Pt1.Read(ar);
                Pt2.Read(ar);
                return true;
            }
        };

        /// <summary>
        /// Settings of a rotation. Unlike a translation it stores three points, with Pt read before
        /// Pt1 and Pt2, and all three are read regardless of RotateMode.
        /// </summary>
        private class DA3Rotate
        {
            private enum TA3RotateMode
            {
                rm_XAxe,
                rm_YAxe,
                rm_ZAxe,
                rm_2Pts
            };
            private TA3CoordinateSystemType CoordSystemType;
            private int UserCoordSystem;
            private TA3RotateMode RotateMode;
            private double Angle;
            private TXYZPt Pt = new TXYZPt(0, 0, 0);
            private TXYZPt Pt1 = new TXYZPt(0, 0, 0);
            private TXYZPt Pt2 = new TXYZPt(0, 0, 0);
            public bool Read(FineBinaryReader ar)
            {
                CoordSystemType = (TA3CoordinateSystemType)ar.ReadUInt32();
                UserCoordSystem = ar.ReadInt32();
                RotateMode = (TA3RotateMode)ar.ReadUInt32();
                Angle = ar.ReadDouble();
                Pt.Read(ar);
                Pt1.Read(ar);
                Pt2.Read(ar);
                return true;
            }
        };

        /// <summary>
        /// Settings of a mirror, in the same layout as the other transforms: coordinate system,
        /// user index, mode and one double, then three points read for every mode.
        /// </summary>
        private class DA3Mirror
        {
            private enum TA3MirrorMode
            {
                mm_XYPlane,
                mm_XZPlane,
                mm_YZPlane,
                mm_3Pts
            };
            TA3CoordinateSystemType CoordSystemType;
            int UserCoordSystem;
            TA3MirrorMode MirrorMode;
            double Offset;
            TXYZPt Pt1 = new TXYZPt(0, 0, 0);
            TXYZPt Pt2 = new TXYZPt(0, 0, 0);
            TXYZPt Pt3 = new TXYZPt(0, 0, 0);
            public bool Read(FineBinaryReader ar)
            {
                CoordSystemType = (TA3CoordinateSystemType)ar.ReadUInt32();
                UserCoordSystem = ar.ReadInt32();
                MirrorMode = (TA3MirrorMode)ar.ReadUInt32();
                Offset = ar.ReadDouble();
                Pt1.Read(ar);
                Pt2.Read(ar);
                Pt3.Read(ar);
                return true;
            }
        };
        /// <summary>
        /// Copy options: the copy count as an Int32, followed by two booleans in the order loads,
        /// then springs.
        /// </summary>
        private class DA3Copy
        {
            int NumberOfCopies;
            bool CopyLoads;
            bool CopySprings;
            public bool Read(FineBinaryReader ar)
            {
                NumberOfCopies = ar.ReadInt32();
                CopyLoads = ar.ReadBoolean();
                CopySprings = ar.ReadBoolean();
                return true;
            }
        };

        /// <summary>
        /// Macroelement record. TA3Base reads the macroelement property block first, then this
        /// class reads its own version, mesh group, coordinate system, a list of entries, an active
        /// flag and, for newer files, two angles.
        /// </summary>
        private class TA3Macroelement : TA3Base
        {
            /// <summary>
            /// Besides mdk_None this enum has four names. That count sets both the FFocused length
            /// and how many Int32 values old files carry after FActive.
            /// </summary>
            private enum TA3MacroelementDataKind
            {
                mdk_Joint,
                mdk_Line,
                mdk_Surface,
                mdk_Opening,
                mdk_None = -1
            };
            protected uint LVersion;
            protected int FMeshGroup;
            protected int FUserCoordSystem;
            protected int[] FFocused;
            protected bool FActive;
            protected double FLocalCSZenithDeg;
            protected double FLocalCSAzimuthDeg;
            private TA3CoordinateSystemType FCoordSystemType;

            /// <summary>
            /// Forwards to TA3Base.Add and adds nothing of its own; a false from the base is passed
            /// on.
            /// </summary>
            public override bool Add(int Id)
            {
                if (!base.Add(Id))
                    return false;

                return true;
            }

            public override bool Read(FineBinaryReader ar)
            {
                // Passing dk_Macroelement makes TA3Base read the macroelement property block
                // before the fields below.
                base.Read(ar, TBsObject.TATDataKind.dk_Macroelement);
                LVersion = ar.ReadVLI();
                FMeshGroup = ar.ReadInt32();
                FCoordSystemType = (TA3CoordinateSystemType)ar.ReadUInt32();
                // The user coordinate system index is stored only for cst_User. For any other type
                // nothing is read and the index is set to 0.
                if (FCoordSystemType == TA3CoordinateSystemType.cst_User)
                {
                    FUserCoordSystem = ar.ReadInt32();
                }
                else
                {
                    FUserCoordSystem = 0;
                }
                // Enum.GetNames gives five names including mdk_None, so the array has 4 slots, one
                // per real kind.
                FFocused = new int[Enum.GetNames(typeof(TA3MacroelementDataKind)).Length - 1];
                TA3MacroelementDataKind TATDataKind;
                // Entries are a kind followed by one Int32 and run until a kind of -1 (mdk_None).
                // The Int32 is consumed but not stored.
                while ((TATDataKind = (TA3MacroelementDataKind)ar.ReadInt32()) != TA3MacroelementDataKind.mdk_None)
                {
                    ar.ReadInt32();
                }
                FActive = ar.ReadBoolean();
                // Files with LVersion 0 or 1 carry four extra Int32 values here (five enum names
                // minus one), and they are skipped. For example, LVersion 1 skips four values and
                // then takes the zero angles below.
                if (LVersion < 2)
                {
                    for (int index = 0; index < Enum.GetNames(typeof(TA3MacroelementDataKind)).Length - 1; ++index)
                    {
                        ar.ReadInt32();
                    }
                }
                // The two angles exist only from version 3 on; earlier files get 0 degrees for
                // both.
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

            /// <summary>
            /// Declared with new, so it hides TA3Base.GetTreeItem rather than overriding it. A call
            /// through a TA3Base reference runs the base version.
            /// </summary>
            public new TreeItem GetTreeItem(bool advanced = false)
            {
                var result = new TreeItem() { Header = "TA3Base" };
                if (advanced)
                {
                    result.Items.Add(base.GetTreeItem(advanced));
                    result.Items.Add(GetTreeViewValue("LVersion", LVersion));
                }
                return result;
            }

            public override string ToString()
            {
                return base.ToString() +
                    $"TATConstructionState :\n" +
                    $"LVersion = " + LVersion + "\n";
            }
        }

        /// <summary>
        /// Contact record. After TA3Base reads the contact property block, it adds its own version
        /// and an active flag.
        /// </summary>
        private class TA3Contact : TA3Base
        {
            protected uint LVersion;
            protected bool FActive;

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar, TATDataKind.dk_Contact);
                LVersion = ar.ReadVLI();
                // When Version is below 2 no flag is stored and the contact counts as active;
                // otherwise one boolean is read.
                if (Version < 2)
                {
                    FActive = true;
                }
                else
                {
                    FActive = ar.ReadBoolean();
                }
                return true;
            }

            /// <summary>
            /// Not marked new or override, so like the other GetTreeItem methods it hides the
            /// inherited one. Which one runs depends on the static type of the reference.
            /// </summary>
            public TreeItem GetTreeItem(bool advanced = false)
            {
                var result = new TreeItem() { Header = "TA3Base" };
                if (advanced)
                {
                    result.Items.Add(base.GetTreeItem(advanced));
                    result.Items.Add(GetTreeViewValue("LVersion", LVersion));
                }
                return result;
            }

            public override string ToString()
            {
                return base.ToString() +
                    $"TATConstructionState :\n" +
                    $"LVersion = " + LVersion + "\n";
            }
        }

        /// <summary>
        /// Bar reinforcement record. After the coordinate system it reads its owned reinforcement
        /// joints and lines, an active flag, legacy values for old files and, from version 3, two
        /// angles.
        /// </summary>
        private class TA3BarReinforcement : TA3Base
        {
            /// <summary>
            /// Two names besides mdk_None, so old files carry two Int32 values after FActive.
            /// </summary>
            private enum TA3BarReinforcemenDataKind
            {
                mdk_Joint,
                mdk_Line,
                mdk_None = -1
            };
            protected uint LVersion;
            protected int FUserCoordSystem;
            protected bool FActive;
            protected double FLocalCSZenithDeg;
            protected double FLocalCSAzimuthDeg;

            /// <summary>
            /// Receives the owned reinforcement joints and lines read in the loop below.
            /// </summary>
            private TATOwnedBaseObjectList FDataCollection = new TATOwnedBaseObjectList();
            private TA3CoordinateSystemType FCoordSystemType;

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar, TATDataKind.dk_BarReinforcement);
                LVersion = ar.ReadVLI();
                FCoordSystemType = (TA3CoordinateSystemType)ar.ReadUInt32();
                if (FCoordSystemType == TA3CoordinateSystemType.cst_User)
                {
                    FUserCoordSystem = ar.ReadInt32();
                }
                else
                {
                    FUserCoordSystem = 0;
                }
                TATDataKind TATDataKind;
                // Reads kinds until dk_None. After each kind, FDataCollection.Read consumes one
                // owned object.
                while ((TATDataKind = (TATDataKind)ar.ReadInt32()) != TATDataKind.dk_None)
                {
                    TATDataKind DataKindOwnedBy = TATDataKind.dk_None;
                    // Joint and line kinds are turned into their reinforcement counterparts. Any
                    // other kind passes dk_None to the collection.
                    switch (TATDataKind)
                    {
                        case TATDataKind.dk_Joint:
                            {
                                DataKindOwnedBy = TATDataKind.dk_ReinfJoint;
                                break;
                            }
                        case TATDataKind.dk_Line:
                            {
                                DataKindOwnedBy = TATDataKind.dk_ReinfLine;
                                break;
                            }
                    }
                    FDataCollection.Read(ar, DataKindOwnedBy);
                }
                FActive = ar.ReadBoolean();
                // For LVersion below 2, two legacy Int32 values are skipped (three enum names
                // minus one).
                if (LVersion < 2)
                {
                    for (int index = 0; index < Enum.GetNames(typeof(TA3BarReinforcemenDataKind)).Length - 1; ++index)
                    {
                        ar.ReadInt32();
                    }
                }
                // As for macroelements, the angles exist from version 3 on and default to 0
                // degrees before that.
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

            public new TreeItem GetTreeItem(bool advanced = false)
            {
                var result = new TreeItem() { Header = "TA3Base" };
                if (advanced)
                {
                    result.Items.Add(base.GetTreeItem(advanced));
                    result.Items.Add(GetTreeViewValue("LVersion", LVersion));
                }
                return result;
            }

            public override string ToString()
            {
                return base.ToString() +
                    $"TATConstructionState :\n" +
                    $"LVersion = " + LVersion + "\n";
            }
        }

        /// <summary>
        /// Cable record, laid out like bar reinforcement up to the active flag, with no angles
        /// after it.
        /// </summary>
        private class TA3Cable : TA3Base
        {
            /// <summary>
            /// This enum has no None entry, so the Length - 1 below comes to 1.
            /// </summary>
            private enum TATDataKindOwnedByCable
            {
                dk_Joint,
                dk_Line
            };
            protected uint LVersion;
            private TA3CoordinateSystemType FCoordSystemType;
            private int FUserCoordSystem;
            private bool FActive;

            private TATOwnedBaseObjectList FDataCollection = new TATOwnedBaseObjectList();
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar, TATDataKind.dk_Cable);
                LVersion = ar.ReadVLI();
                FCoordSystemType = (TA3CoordinateSystemType)ar.ReadUInt32();
                if (FCoordSystemType == TA3CoordinateSystemType.cst_User)
                {
                    FUserCoordSystem = ar.ReadInt32();
                }
                else
                {
                    FUserCoordSystem = 0;
                }

                TATDataKind TATDataKind;
                // Same list format as bar reinforcement: a kind, then one owned object, until
                // dk_None. Joint and line kinds are read as reinforcement joints and lines.
                while ((TATDataKind = (TATDataKind)ar.ReadInt32()) != TATDataKind.dk_None)
                {
                    TATDataKind DataKindOwnedBy = TATDataKind.dk_None;
                    switch (TATDataKind)
                    {
                        case TATDataKind.dk_Joint:
                            {
                                DataKindOwnedBy = TATDataKind.dk_ReinfJoint;
                                break;
                            }
                        case TATDataKind.dk_Line:
                            {
                                DataKindOwnedBy = TATDataKind.dk_ReinfLine;
                                break;
                            }
                    }
                    FDataCollection.Read(ar, DataKindOwnedBy);
                }
                FActive = ar.ReadBoolean();
                // When Version is below 2, one Int32 is skipped, since the enum has two names and
                // one is subtracted.
                if (Version < 2)
                {
                    for (int index = 0; index < Enum.GetNames(typeof(TATDataKindOwnedByCable)).Length - 1; ++index)
                    {
                        ar.ReadInt32();
                    }
                }
                return true;
            }

            public new TreeItem GetTreeItem(bool advanced = false)
            {
                var result = new TreeItem() { Header = "TA3Base" };
                if (advanced)
                {
                    result.Items.Add(base.GetTreeItem(advanced));
                    result.Items.Add(GetTreeViewValue("LVersion", LVersion));
                }
                return result;
            }

            public override string ToString()
            {
                return base.ToString() +
                    $"TATConstructionState :\n" +
                    $"LVersion = " + LVersion + "\n";
            }
        }

        /// <summary>
        /// Only the plane reinforcement property block (through TA3Base) and a version number are
        /// read.
        /// </summary>
        private class TA3PlaneReinforcement : TA3Base
        {
            protected uint LVersion;
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar, TATDataKind.dk_PlaneReinforcement);
                LVersion = ar.ReadVLI();
                return true;
            }

            public new TreeItem GetTreeItem(bool advanced = false)
            {
                var result = new TreeItem() { Header = "TA3Base" };
                if (advanced)
                {
                    result.Items.Add(base.GetTreeItem(advanced));
                    result.Items.Add(GetTreeViewValue("LVersion", LVersion));
                }
                return result;
            }

            public override string ToString()
            {
                return base.ToString() +
                    $"TATConstructionState :\n" +
                    $"LVersion = " + LVersion + "\n";
            }
        }
        /// <summary>
        /// Shared layout of joint, line and surface springs. Its Read takes the kind from the
        /// subclass, so TA3Base reads the matching spring property block.
        /// </summary>
        private class TA3Spring : TA3Base
        {
            /// <summary>
            /// Spring-level version number, shown as LVersion in the tree and text output.
            /// </summary>
            protected uint cb;
            private int FTempMacroelement;
            private int FMacroOwnedBase;
            private bool FActive;
            /// <summary>
            /// Order: TA3Base fields, cb, the two Int32 references, then the active flag when
            /// Version is 2 or more. Below 2 no flag is stored and true is used.
            /// </summary>
            public bool Read(FineBinaryReader ar, TATDataKind DataKind)
            {
                base.Read(ar, DataKind);
                cb = ar.ReadVLI();
                FTempMacroelement = ar.ReadInt32();
                FMacroOwnedBase = ar.ReadInt32();
                if (Version < 2)
                {
                    FActive = true;
                }
                else
                {
                    FActive = ar.ReadBoolean();
                }
                return true;
            }

            public new TreeItem GetTreeItem(bool advanced = false)
            {
                var result = new TreeItem() { Header = "TA3Base" };
                if (advanced)
                {
                    result.Items.Add(base.GetTreeItem(advanced));
                    result.Items.Add(GetTreeViewValue("LVersion", cb));
                }
                return result;
            }

            public override string ToString()
            {
                return base.ToString() +
                    $"TATConstructionState :\n" +
                    $"LVersion = " + cb + "\n";
            }
        }

        /// <summary>
        /// Joint spring: the whole TA3Spring layout read with dk_JointSpring, followed by one more
        /// version number of its own.
        /// </summary>
        private class TA3JointSpring : TA3Spring
        {
            protected uint LVersion;
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar, TATDataKind.dk_JointSpring);
                LVersion = ar.ReadVLI();
                return true;
            }

            public new TreeItem GetTreeItem(bool advanced = false)
            {
                var result = new TreeItem() { Header = "TA3Base" };
                if (advanced)
                {
                    result.Items.Add(base.GetTreeItem(advanced));
                    result.Items.Add(GetTreeViewValue("LVersion", LVersion));
                }
                return result;
            }

            public override string ToString()
            {
                return base.ToString() +
                    $"TATConstructionState :\n" +
                    $"LVersion = " + LVersion + "\n";
            }
        }

        /// <summary>
        /// Line spring: the TA3Spring layout read with dk_LineSpring, then its own version number.
        /// </summary>
        private class TA3LineSpring : TA3Spring
        {
            protected uint LVersion;
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar, TATDataKind.dk_LineSpring);
                LVersion = ar.ReadVLI();
                return true;
            }

            public new TreeItem GetTreeItem(bool advanced = false)
            {
                var result = new TreeItem() { Header = "TA3Base" };
                if (advanced)
                {
                    result.Items.Add(base.GetTreeItem(advanced));
                    result.Items.Add(GetTreeViewValue("LVersion", LVersion));
                }
                return result;
            }

            public override string ToString()
            {
                return base.ToString() +
                    $"TATConstructionState :\n" +
                    $"LVersion = " + LVersion + "\n";
            }
        }

        /// <summary>
        /// Surface spring: the TA3Spring layout read with dk_SurfaceSpring, then its own version
        /// number.
        /// </summary>
        private class TA3SurfaceSpring : TA3Spring
        {
            protected uint LVersion;
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar, TATDataKind.dk_SurfaceSpring);
                LVersion = ar.ReadVLI();
                return true;
            }

            public new TreeItem GetTreeItem(bool advanced = false)
            {
                var result = new TreeItem() { Header = "TA3Base" };
                if (advanced)
                {
                    result.Items.Add(base.GetTreeItem(advanced));
                    result.Items.Add(GetTreeViewValue("LVersion", LVersion));
                }
                return result;
            }

            public override string ToString()
            {
                return base.ToString() +
                    $"TATConstructionState :\n" +
                    $"LVersion = " + LVersion + "\n";
            }
        }

        /// <summary>
        /// Base of owned items such as reinforcement joints and lines. It holds only the TATBase
        /// fields and a version number, cc.
        /// </summary>
        private class TATOwnedBase: TATBase
        {
            protected uint cc;
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                cc = ar.ReadVLI();
                return true;
            }

            public new TreeItem GetTreeItem(bool advanced = false)
            {
                var result = new TreeItem() { Header = "TA3Base" };
                if (advanced)
                {
                    result.Items.Add(base.GetTreeItem(advanced));
                    result.Items.Add(GetTreeViewValue("LVersion", cc));
                }
                return result;
            }

            public override string ToString()
            {
                return base.ToString() +
                    $"TATConstructionState :\n" +
                    $"LVersion = " + cc + "\n";
            }
        }

        /// <summary>
        /// Adds a second version number, cd, after the TATOwnedBase fields. A reinforcement item
        /// therefore starts with TATBase data and two variable-length integers before its own
        /// version.
        /// </summary>
        private class TA3ReinfOwnedBase: TATOwnedBase
        {
            protected uint cd;
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                cd = ar.ReadVLI();
                return true;
            }

            public new TreeItem GetTreeItem(bool advanced = false)
            {
                var result = new TreeItem() { Header = "TA3Base" };
                if (advanced)
                {
                    result.Items.Add(base.GetTreeItem(advanced));
                    result.Items.Add(GetTreeViewValue("LVersion", cd));
                }
                return result;
            }

            public override string ToString()
            {
                return base.ToString() +
                    $"TATConstructionState :\n" +
                    $"LVersion = " + cd + "\n";
            }
        }

        private class TA3ReinfJoint: TA3ReinfOwnedBase
        {
            protected uint LVersion;
            TXYZPt FXYZPt = new TXYZPt(0, 0, 0);
            /// <summary>
            /// Creates a geometry point at the stored coordinates and appends it to the shared
            /// DataCenter point list. ImportedId puts Id + 1 in the upper bits and XORs in FNumber:
            /// Id 2 with FNumber 5 gives (3 &lt;&lt; 16) ^ 5 = 196613. TA3ReinfLine.Add searches
            /// for this key, so points must be added first.
            /// </summary>
            public override bool Add(int Id)
            {
                GmPoint point = new GmPoint(FXYZPt.X, FXYZPt.Y, FXYZPt.Z);
                point.ImportedId = (((Id + 1) << 16) ^ FNumber);
                point.Name = $"ReinfJoint {FNumber} - {Id}";
                var pt = point;
                DataCenter.Instance.GmPoints.Add(pt);

                return true;
            }
            /// <summary>
            /// After the two owned-base version numbers come this class's version and the point's
            /// coordinates.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                LVersion = ar.ReadVLI();
                FXYZPt.Read(ar);
                return true;
            }

            public new TreeItem GetTreeItem(bool advanced = false)
            {
                var result = new TreeItem() { Header = "TA3Base" };
                if (advanced)
                {
                    result.Items.Add(base.GetTreeItem(advanced));
                    result.Items.Add(GetTreeViewValue("LVersion", LVersion));
                }
                return result;
            }

            public override string ToString()
            {
                return base.ToString() +
                    $"TATConstructionState :\n" +
                    $"LVersion = " + LVersion + "\n";
            }
        }

        /// <summary>
        /// Line between two reinforcement joints, given by the indices FJointBeg and FJointEnd.
        /// </summary>
        private class TA3ReinfLine : TA3ReinfOwnedBase
        {
            protected uint LVersion;
            public int FJointBeg;
            public int FJointEnd;


            public override bool Add(int Id)
            {
                // Rebuilds the key that TA3ReinfJoint.Add gave the end joints, with the joint
                // index plus one in place of FNumber. Id 0 with FJointBeg 3 gives 65536 ^ 4 =
                // 65540, which matches a joint with FNumber 4 added under Id 0.
                int tmpJointImportedIdBeg = ((Id + 1) << 16) ^ (FJointBeg + 1);
                int tmpJointImportedIdEnd = ((Id + 1) << 16) ^ (FJointEnd + 1);
                // Last picks the most recently added match when several points share a key, and
                // throws InvalidOperationException when none does. The joints must therefore
                // already be in the list.
                GmPoint JointBegObject = DataCenter.Instance.GmPoints.Where(p => p.ImportedId == tmpJointImportedIdBeg).Last();
                GmPoint JointEndObject = DataCenter.Instance.GmPoints.Where(p => p.ImportedId == tmpJointImportedIdEnd).Last();

                GmLineCurve line = new GmLineCurve(JointBegObject, JointEndObject);
                // Same key scheme as the points, but stored on the curve, so a line and a joint
                // with equal numbers under one Id share a value in separate lists.
                line.ImportedId = (((Id + 1) << 16) ^ FNumber);
                line.Name = $"ReinfLine {FNumber} - {Id}";
                var l = line;
                DataCenter.Instance.GmCurves.Add(l);

                return true;
            }
            /// <summary>
            /// After the owned-base fields and its version, only the two joint indices are stored;
            /// the coordinates come from the points found in Add.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                LVersion = ar.ReadVLI();
                FJointBeg = ar.ReadInt32();
                FJointEnd = ar.ReadInt32();
                return true;
            }

            public new TreeItem GetTreeItem(bool advanced = false)
            {
                var result = new TreeItem() { Header = "TA3Base" };
                if (advanced)
                {
                    result.Items.Add(base.GetTreeItem(advanced));
                    result.Items.Add(GetTreeViewValue("LVersion", LVersion));
                }
                return result;
            }

            public override string ToString()
            {
                return base.ToString() +
                    $"TATConstructionState :\n" +
                    $"LVersion = " + LVersion + "\n";
            }
        }

        private partial class TA3MeshBase : TATBase
        {
            /// <summary>
            /// Version of the mesh record, read right after the TATBase fields.
            /// </summary>
            protected uint LVersion;
            public int FTempMacroelement;
            private int FATBase;
            public TA3MeshAttrJoint A3MeshAttrJoint;
            public TA3MeshAttrLine A3MeshAttrLine;
            public TA3MeshAttrSurface A3MeshAttrSurface;
            public TA3MeshAttrMacroelement A3MeshAttrMacroelement;
            public TA3MeshAttrContact A3MeshAttrContact;

            /// <summary>
            /// Unlike TA3Base.Read, no trailing Int32 follows the attribute block. Joint, line and
            /// surface records store FTempMacroelement and FATBase before their attributes, while
            /// macroelement and contact records store only FATBase. Any other kind reads nothing
            /// after LVersion.
            /// </summary>
            public bool Read(FineBinaryReader ar, TATDataKind DataKind)
            {
                base.Read(ar);
                LVersion = ar.ReadVLI();
                switch (DataKind)
                {
                    case TATDataKind.dk_Joint:
                        {
                            FTempMacroelement = ar.ReadInt32();
                            FATBase = ar.ReadInt32();
                            // Created on first use and refilled on later reads, as in TA3Base.
                            if (A3MeshAttrJoint == null)
                            {
                                A3MeshAttrJoint = new TA3MeshAttrJoint();
                            }
                            A3MeshAttrJoint.Read(ar);
                            break;
                        }
                    case TATDataKind.dk_Line:
                        {
                            FTempMacroelement = ar.ReadInt32();
                            FATBase = ar.ReadInt32();
                            if (A3MeshAttrLine == null)
                            {
                                A3MeshAttrLine = new TA3MeshAttrLine();
                            }
                            A3MeshAttrLine.Read(ar);
                            break;
                        }
                    case TATDataKind.dk_Surface:
                        {
                            FTempMacroelement = ar.ReadInt32();
                            FATBase = ar.ReadInt32();
                            if (A3MeshAttrSurface == null)
                            {
                                A3MeshAttrSurface = new TA3MeshAttrSurface();
                            }
                            A3MeshAttrSurface.Read(ar);
                            break;
                        }
                    case TATDataKind.dk_Macroelement:
                        {
                            FATBase = ar.ReadInt32();
                            if (A3MeshAttrMacroelement == null)
                            {
                                A3MeshAttrMacroelement = new TA3MeshAttrMacroelement();
                            }
                            A3MeshAttrMacroelement.Read(ar);
                            break;
                        }
                    case TATDataKind.dk_Contact:
                        {
                            FATBase = ar.ReadInt32();
                            if (A3MeshAttrContact == null)
                            {
                                A3MeshAttrContact = new TA3MeshAttrContact();
                            }
                            A3MeshAttrContact.Read(ar);
                            break;
                        }
                }
                return true;
            }

        }
    }
}
