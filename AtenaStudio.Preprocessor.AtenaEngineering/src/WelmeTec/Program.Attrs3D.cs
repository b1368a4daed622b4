/*
 * Reads binary attribute records for macroelements, contacts, bar reinforcement, cables, springs,
 * mesh groups and 3D entities from a FineBinaryReader into private classes nested in Program. A
 * macroelement can also become an element type on an imported solid. Each Read first lets its base
 * class consume its part of the stream. It then reads a variable-length version number that
 * decides which later fields exist, so fields must be read in the exact stream order.
 * TA3AttrMacroelement.Read fills counted lists of materials and plate layers, and its Add then
 * uses the material indices it read to look up imported materials in DataCenter.Instance.
 */
using System;
using System.Linq;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;

namespace WelmeTec
{
    internal partial class Program
    {
        //ATENAELEMENTS
        private partial class TA3MacroelementPlateReinforcementLayer
        {
            /// <summary>
            /// Each layer owns its own bar record. The type name resolves to the nested
            /// DA3PreDlgReinforcementBars below, not the one declared directly in Program, and Read
            /// fills this instance in place.
            /// </summary>
            private DA3PreDlgReinforcementBars GenArea = new DA3PreDlgReinforcementBars();

            /// <summary>
            /// Stored in the stream as an Int32 and cast in Read. The cast keeps any integer, so
            /// only 0 and 1 match a named member.
            /// </summary>
            private enum TA3MacroelementPlateReinforcementLayerType
            {
                a3mprlt_Upper, // upper part of cross-section
                a3mprlt_Lower, // lower part of cross-section
            }
            /// <summary>
            /// Reads one reinforcement layer in fixed order: version, material index, area, bar
            /// record, layer type, distance, rotation angle in degrees and CCID. No field depends
            /// on the version, and _DataKind and FCode are not used. It always returns true.
            /// </summary>
            public bool Read(FineBinaryReader ar, TBsObject.TATDataKind _DataKind = TBsObject.TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode FCode = TATLoadCase.TATLoadCaseCode.lcc_None)
            {
                LVersion = ar.ReadVLI();
                Material = ar.ReadInt32();
                Area = ar.ReadDouble();
                // The bar record sits between the area and the layer type in the stream, so it has
                // to be read here for the following fields to line up.
                GenArea.Read(ar);
                ReinforcementLayerType = (TA3MacroelementPlateReinforcementLayerType)ar.ReadInt32();
                Distance = ar.ReadDouble();
                RotationAngleDeg = ar.ReadDouble();
                CCID = ar.ReadInt32();
                return true;
            }
            /// <summary>
            /// Builds a display node headed "TA3Property". The version child is added only when
            /// advanced is true, so a default call returns a node with no children.
            /// </summary>
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem treeItem = new TreeItem
                {
                    Header = "TA3Property"
                };

                if (advanced)
                {
                    treeItem.Items.Add(GetTreeViewValue("Version", LVersion));
                }
                return treeItem;
            }
            public override string ToString()
            {
                return base.ToString() + "TATBase :\nVersion = " + LVersion + "\n";
            }

            /// <summary>
            /// Bar diameter and count for one layer; how the count is stored depends on the
            /// version, which Read checks.
            /// </summary>
            private class DA3PreDlgReinforcementBars
            {
                protected uint LVersion;
                /// <summary>
                /// bar diameter [m]
                /// </summary>
                private double Diameter = 0.0;
                /// <summary>
                /// number of bars [-]
                /// </summary>
                private double Count = 0.0;

                public bool Read(FineBinaryReader ar)
                {
                    LVersion = ar.ReadVLI();
                    Diameter = ar.ReadDouble();
                    // Records of version 0 or 1 store the count as an Int32 that is widened to
                    // double, so 4 becomes 4.0. From version 2 on it is stored directly as a
                    // double, which can hold a fractional count.
                    if (LVersion < 2)
                    {
                        Count = Convert.ToDouble(ar.ReadInt32());
                    }
                    else
                    {
                        Count = ar.ReadDouble();
                    }
                    return true;
                }
                public TreeItem GetTreeItem(bool advanced = false)
                {
                    TreeItem treeItem = new TreeItem
                    {
                        Header = "TA3Property"
                    };

                    if (advanced)
                    {
                        treeItem.Items.Add(GetTreeViewValue("Version", LVersion));
                    }
                    return treeItem;
                }
                public override string ToString()
                {
                    return base.ToString() + "TATBase :\nVersion = " + LVersion + "\n";
                }
            }
        }
        /// <summary>
        /// Macroelement attribute: a basic standard material index or, from version 2, lists of
        /// other standard materials, plate basic layers and plate reinforcement layers. The
        /// TBsFastVector fields carry only the counts read from the stream, and the matching arrays
        /// hold the parsed items.
        /// </summary>
        private class TA3AttrMacroelement : TA3Attr, IBsFastObject
        {
            protected uint LVersion;
            /// <summary>
            /// Zero-based material index. A negative value sends Add to the first plate basic layer
            /// instead.
            /// </summary>
            protected int FStandardBasicMaterial;
            protected TBsFastVector FStandardOtherMaterials;
            protected TBsFastVector FPlateBasicLayers;
            protected TBsFastVector FPlateReinforcementLayers;

            private TA3MacroelementStandardMaterial[] PA3MacroelementStandardMaterial;
            private TA3MacroelementPlateBasicLayer[] PA3MacroelementPlateBasicLayer;
            private TA3MacroelementPlateReinforcementLayer[] PA3MacroelementPlateReinforcementLayer;
            /// <summary>
            /// Creates a BEProxyType for the solid whose ImportedId equals MacroelementId,
            /// registers it, attaches it to that solid and then assigns a material. Returns false
            /// only when a needed material is not found, and by then the type is already registered
            /// and attached. With neither a standard material nor a plate layer, it returns true
            /// and sets no material.
            /// </summary>
            public override bool Add(int MacroelementId)
            {
                BEProxyType beProxyType = new BEProxyType(); // Initiate new BEProxy type
                beProxyType.ImportedId = MacroelementId; // set ID due the "HAS" 

                // Last throws InvalidOperationException when no solid has this ImportedId. The
                // cast throws InvalidCastException when the match is not a GmFacetedBrepSolid.
                GmFacetedBrepSolid gmFacetedBrepSolid = (GmFacetedBrepSolid)DataCenter.Instance.GmSolids.Where(p => p.ImportedId == MacroelementId).Last(); // We want the last one since due the import the row is being reset and inserted again
                beProxyType.Name = gmFacetedBrepSolid.Name; // set BEProxy Type name based on geomType name

                // Registration and attachment happen before any material lookup, so a failed
                // lookup below still leaves this type in DataCenter and on the solid.
                DataCenter.Instance.ElementTypes.Add(beProxyType); // dodání elementTyp na ke geomu 
                gmFacetedBrepSolid.SetElementType(beProxyType);

                if (FStandardBasicMaterial >= 0)
                {
                    // Imported material IDs are one greater than the stored index, so
                    // FStandardBasicMaterial 0 matches ImportedId 1. With no match the method
                    // stops with false.
                    if (DataCenter.Instance.Materials.Where(m => m.ImportedId == FStandardBasicMaterial + 1).Count() < 1)
                    {
                        return false;
                    }
                    // When several materials share the ID, the last one in the collection is
                    // taken, as with the solid lookup above.
                    Material mat = DataCenter.Instance.Materials.Where(m => m.ImportedId == FStandardBasicMaterial + 1).Last();
                    beProxyType.SetMaterial(mat);
                }
                else if (FPlateBasicLayers != null && FPlateBasicLayers.Count > 0 && PA3MacroelementPlateBasicLayer[0] != null)
                {
                    // Like the standard branch, this matches on ImportedId and adds one to the
                    // layer's material index. If no material matches, the method returns false.
                    if (DataCenter.Instance.Materials.Where(m => m.ImportedId == PA3MacroelementPlateBasicLayer[0].Material + 1).Count() < 1)
                    {
                        return false;
                    }
                    // The material comes from the first basic layer alone; the material indices of
                    // later layers are not read here.
                    Material mat2 = DataCenter.Instance.Materials.Where(m => m.ImportedId == PA3MacroelementPlateBasicLayer[0].Material + 1).Last();
                    beProxyType.SetMaterial(mat2);
                }
                return true;
            }
            /// <summary>
            /// Reads the base attribute, then the version and the basic material index. Version 0
            /// or 1 records carry one boolean after the index that is read and dropped, and no
            /// lists follow, so the list fields stay null. From version 2, three lists follow, each
            /// a UInt32 count and then that many items.
            /// </summary>
            public bool Read(FineBinaryReader ar, TBsObject.TATDataKind _DataKind = TBsObject.TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode FCode = TATLoadCase.TATLoadCaseCode.lcc_None)
            {
                // The base record comes first in the stream and must be consumed before the
                // version.
                base.Read(ar);
                LVersion = ar.ReadVLI();
                FStandardBasicMaterial = ar.ReadInt32();
                if (LVersion < 2)
                {
                    ar.ReadBoolean();
                }
                else
                {
                    FStandardOtherMaterials = new TBsFastVector
                    {
                        Count = ar.ReadUInt32()
                    };
                    // The array length equals the count just read. A count of zero gives an empty
                    // array and skips the loop.
                    PA3MacroelementStandardMaterial = new TA3MacroelementStandardMaterial[FStandardOtherMaterials.Count];
                    for (int i = 0; i < FStandardOtherMaterials.Count; i++)
                    {
                        // A new array starts with null entries, so each slot gets a fresh object
                        // before its Read.
                        if (PA3MacroelementStandardMaterial[i] == null)
                        {
                            PA3MacroelementStandardMaterial[i] = new TA3MacroelementStandardMaterial();
                        }
                        PA3MacroelementStandardMaterial[i].Read(ar);
                    }
                    FPlateBasicLayers = new TBsFastVector
                    {
                        Count = ar.ReadUInt32()
                    };
                    // Plate basic layers follow the standard materials. Add later reads the
                    // material of element 0.
                    PA3MacroelementPlateBasicLayer = new TA3MacroelementPlateBasicLayer[FPlateBasicLayers.Count];
                    for (int j = 0; j < FPlateBasicLayers.Count; j++)
                    {
                        if (PA3MacroelementPlateBasicLayer[j] == null)
                        {
                            PA3MacroelementPlateBasicLayer[j] = new TA3MacroelementPlateBasicLayer();
                        }
                        PA3MacroelementPlateBasicLayer[j].Read(ar);
                    }

                    FPlateReinforcementLayers = new TBsFastVector
                    {
                        Count = ar.ReadUInt32()
                    };
                    // Reinforcement layers come last. Each is read with
                    // TA3MacroelementPlateReinforcementLayer.Read using its default arguments.
                    PA3MacroelementPlateReinforcementLayer = new TA3MacroelementPlateReinforcementLayer[FPlateReinforcementLayers.Count];
                    for (int k = 0; k < FPlateReinforcementLayers.Count; k++)
                    {
                        if (PA3MacroelementPlateReinforcementLayer[k] == null)
                        {
                            PA3MacroelementPlateReinforcementLayer[k] = new TA3MacroelementPlateReinforcementLayer();
                        }
                        PA3MacroelementPlateReinforcementLayer[k].Read(ar);
                    }
                }

                return true;
            }
            /// <summary>
            /// The base node and version appear only in advanced mode, while FUsed, which comes
            /// from the base class, is always listed.
            /// </summary>
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem treeItem = new TreeItem
                {
                    Header = "TA3Property"
                };

                if (advanced)
                {
                    treeItem.Items.Add(base.GetTreeItem(advanced));
                    treeItem.Items.Add(GetTreeViewValue("Version", LVersion));
                }
                treeItem.Items.Add(GetTreeViewValue("FUsed", FUsed));

                return treeItem;
            }
            public override string ToString()
            {
                string text = base.ToString();
                return text + "TATBase :\nVersion = " + LVersion + "\nFUsed = " + FUsed + "\n";
            }
        }
        /// <summary>
        /// Contact attribute: a contact type and a material index, read after the base record.
        /// </summary>
        private class TA3AttrContact : TA3Attr
        {
            protected uint LVersion;
            protected TA3ContactType FContactType;
            protected int FContactMaterial;
            /// <summary>
            /// Fixed order: base record, version, contact type, material index. No field depends on
            /// the version.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                LVersion = ar.ReadVLI();
                // Stored as an Int32. Values 0, 1 and 2 map to ct_Fixed, ct_Free and ct_GAP in
                // declaration order.
                FContactType = (TA3ContactType)ar.ReadInt32();
                FContactMaterial = ar.ReadInt32();
                return true;
            }
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem treeItem = new TreeItem
                {
                    Header = "TA3Property"
                };

                if (advanced)
                {
                    treeItem.Items.Add(base.GetTreeItem(advanced));
                    treeItem.Items.Add(GetTreeViewValue("Version", Version));
                }
                return treeItem;
            }
            public override string ToString()
            {
                return base.ToString() + "TATBase :\nVersion = " + Version + "\n";
            }
            protected enum TA3ContactType
            {
                ct_Fixed,
                ct_Free,
                ct_GAP
            }
        }
        /// <summary>
        /// Program-level bar record, used by the bar reinforcement and cable attributes. The
        /// constructor defaults give a zero diameter and count when Read is never called.
        /// </summary>
        private class DA3PreDlgReinforcementBars
        {
            private uint LVersion;
            /// <summary>
            /// bar diameter [m]
            /// </summary>
            public double Diameter;
            /// <summary>
            /// number of bars [-]
            /// </summary>
            private double Count;
            public DA3PreDlgReinforcementBars(double _Diameter = 0.0, double _Count = 0.0)
            {
                Diameter = _Diameter;
                Count = _Count;
            }
            public bool Read(FineBinaryReader ar)
            {
                LVersion = ar.ReadVLI();
                Diameter = ar.ReadDouble();
                // Same version rule as the layer's bar record: an Int32 count before version 2 and
                // a double count from version 2 on.
                if (LVersion < 2)
                {
                    Count = Convert.ToDouble(ar.ReadInt32());
                }
                else
                {
                    Count = ar.ReadDouble();
                }
                return true;
            }
        }
        /// <summary>
        /// Bar reinforcement attribute: material, area, optional bar data, cohesion settings and
        /// slip fixing at both ends.
        /// </summary>
        private class TA3AttrBarReinforcement : TA3Attr
        {
            public enum TA3ReinforcementCohesionType
            {
                rct_Fixed = 0,
                rct_Parameters = 1,
            }

            protected uint LVersion;
            public int FMaterial;
            /// <summary>
            /// area of reinforcement [m2]
            /// </summary>
            public double FArea;
            /// <summary>
            /// designation of the generated reinforcement
            /// </summary>
            public DA3PreDlgReinforcementBars FGenArea;
            /// <summary>
            /// cohesion: fixed cohesion / cohesion parameters (radius, length)
            /// </summary>
            public TA3ReinforcementCohesionType FCohesionType;
            /// <summary>
            /// cohesion perimeter [mm]
            /// </summary>
            public double FPerimeter;
            /// <summary>
            /// cohesion material / aggregation material
            /// </summary>
            public int FCohesionMaterial;
            /// <summary>
            /// the first cohesion node is fixed
            /// </summary>
            public bool FFixSlipBegin;
            /// <summary>
            /// the last cohesion node is fixed
            /// </summary>
            public bool FFixSlipEnd;

            /// <summary>
            /// Accepts any ID, changes nothing and always reports success.
            /// </summary>
            public override bool Add(int BarReinforcementId)
            {
                return true;
            }

            /// <summary>
            /// Reads in fixed order: base record, version, material, area, bar data from version 2,
            /// cohesion type, perimeter, cohesion material and both slip flags.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                LVersion = ar.ReadVLI();
                FMaterial = ar.ReadInt32();
                FArea = ar.ReadDouble();
                // Created before the version check so FGenArea is never null. Version 0 or 1
                // records hold no bar data in the stream and keep the constructor's zero values.
                FGenArea = new DA3PreDlgReinforcementBars();
                if (LVersion > 1)
                {
                    FGenArea.Read(ar);
                }
                // Read as a UInt32 and cast: 0 is rct_Fixed and 1 is rct_Parameters.
                FCohesionType = (TA3ReinforcementCohesionType)ar.ReadUInt32();
                FPerimeter = ar.ReadDouble();
                FCohesionMaterial = ar.ReadInt32();
                // The two slip flags close the record, the begin flag first and then the end flag.
                FFixSlipBegin = ar.ReadBoolean();
                FFixSlipEnd = ar.ReadBoolean();

                return true;
            }
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem treeItem = new TreeItem
                {
                    Header = "TA3Property"
                };

                if (advanced)
                {
                    treeItem.Items.Add(base.GetTreeItem(advanced));
                    treeItem.Items.Add(GetTreeViewValue("Version", Version));
                }
                return treeItem;
            }
            public override string ToString()
            {
                return base.ToString() + "TATBase :\nVersion = " + Version + "\n";
            }
        }
        /// <summary>
        /// Cable attribute: material, area, optional bar data, active anchor end, friction,
        /// cohesion and radius.
        /// </summary>
        private class TA3AttrCable : TA3Attr
        {
            private enum TA3CableActiveAnchor
            {
                caa_Begin = 0,
                caa_End = 1,
            }

            protected uint LVersion;
            protected int FMaterial;
            private double FArea;
            private DA3PreDlgReinforcementBars FGenArea;
            private TA3CableActiveAnchor FActiveAnchor;
            private double FFriction;
            private double FCohesion;
            private double FRadius;
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                LVersion = ar.ReadVLI();
                FMaterial = ar.ReadInt32();
                FArea = ar.ReadDouble();
                // Same gating as for bar reinforcement: bar data is in the stream only from
                // version 2, and otherwise the zero defaults stay.
                FGenArea = new DA3PreDlgReinforcementBars();
                if (LVersion > 1)
                {
                    FGenArea.Read(ar);
                }
                // Read as a UInt32: 0 marks the beginning as the active anchor, 1 marks the end.
                FActiveAnchor = (TA3CableActiveAnchor)ar.ReadUInt32();
                FFriction = ar.ReadDouble();
                FCohesion = ar.ReadDouble();
                FRadius = ar.ReadDouble();
                return true;
            }
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem treeItem = new TreeItem
                {
                    Header = "TA3Property"
                };

                if (advanced)
                {
                    treeItem.Items.Add(base.GetTreeItem(advanced));
                    treeItem.Items.Add(GetTreeViewValue("Version", Version));
                }
                return treeItem;
            }
            public override string ToString()
            {
                return base.ToString() + "TATBase :\nVersion = " + Version + "\n";
            }
        }
        /// <summary>
        /// Plane reinforcement holds only a version number after the base record.
        /// </summary>
        private class TA3AttrPlaneReinforcement : TA3Attr
        {
            protected uint LVersion;
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                LVersion = ar.ReadVLI();
                return true;
            }
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem treeItem = new TreeItem
                {
                    Header = "TA3Property"
                };

                if (advanced)
                {
                    treeItem.Items.Add(base.GetTreeItem(advanced));
                    treeItem.Items.Add(GetTreeViewValue("Version", Version));
                }
                return treeItem;
            }
            public override string ToString()
            {
                return base.ToString() + "TATBase :\nVersion = " + Version + "\n";
            }
        }
        /// <summary>
        /// Base for the joint, line and surface spring attributes. It reads a material index after
        /// the base record.
        /// </summary>
        private class TA3AttrSpring : TA3Attr
        {
            protected uint bk;
            protected int FMaterial;
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                bk = ar.ReadVLI();
                FMaterial = ar.ReadInt32();
                // When bk, the value from ReadVLI, is below 2, one extra boolean follows the
                // material. It is read and discarded so the next field starts at the right
                // position.
                if (bk < 2)
                {
                    ar.ReadBoolean();
                }
                return true;
            }
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem treeItem = new TreeItem
                {
                    Header = "TA3Property"
                };

                if (advanced)
                {
                    treeItem.Items.Add(base.GetTreeItem(advanced));
                    treeItem.Items.Add(GetTreeViewValue("Version", Version));
                }
                return treeItem;
            }
            public override string ToString()
            {
                return base.ToString() + "TATBase :\nVersion = " + Version + "\n";
            }
        }
        /// <summary>
        /// Joint spring: after the whole spring record, including the optional boolean, it reads
        /// only its own version number.
        /// </summary>
        private class TA3AttrJointSpring : TA3AttrSpring
        {
            protected uint LVersion;
            public override bool Read(FineBinaryReader ar)
            {
                // The spring part has to be read completely first because this version number
                // follows it in the stream.
                base.Read(ar);
                LVersion = ar.ReadVLI();
                return true;
            }
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem treeItem = new TreeItem
                {
                    Header = "TA3Property"
                };
                if (advanced)
                {
                    treeItem.Items.Add(base.GetTreeItem(advanced));
                    treeItem.Items.Add(GetTreeViewValue("Version", Version));
                }
                return treeItem;
            }
            public override string ToString()
            {
                return base.ToString() + "TATBase :\nVersion = " + Version + "\n";
            }
        }
        /// <summary>
        /// Line spring: same layout as the joint spring, with its own version number read after the
        /// spring record.
        /// </summary>
        private class TA3AttrLineSpring : TA3AttrSpring
        {
            protected uint LVersion;
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                LVersion = ar.ReadVLI();
                return true;
            }
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem treeItem = new TreeItem
                {
                    Header = "TA3Property"
                };
                if (advanced)
                {
                    treeItem.Items.Add(base.GetTreeItem(advanced));
                    treeItem.Items.Add(GetTreeViewValue("Version", Version));
                }
                return treeItem;
            }
            public override string ToString()
            {
                return base.ToString() + "TATBase :\nVersion = " + Version + "\n";
            }
        }
        /// <summary>
        /// Surface spring: same layout as the other springs, with a trailing version number.
        /// </summary>
        private class TA3AttrSurfaceSpring : TA3AttrSpring
        {
            protected uint LVersion;
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                LVersion = ar.ReadVLI();
                return true;
            }
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem treeItem = new TreeItem
                {
                    Header = "TA3Property"
                };
                if (advanced)
                {
                    treeItem.Items.Add(base.GetTreeItem(advanced));
                    treeItem.Items.Add(GetTreeViewValue("Version", Version));
                }
                return treeItem;
            }
            public override string ToString()
            {
                return base.ToString() + "TATBase :\nVersion = " + Version + "\n";
            }
        }
        /// <summary>
        /// Mesh group: generation flag, mesh source, generator GUID, lists of macroelements and
        /// contacts, and from version 2 the element degree.
        /// </summary>
        private class TA3MeshGroup : TBsObject
        {
            private enum TA3MeshSource
            {
                msrc_Import = 0,
                msrc_Generator = 1,
            }

            protected uint LVersion;
            private bool FGenerated;
            private TA3MeshSource FMeshSource;
            private TGUID FMeshGenerator;
            private TATBaseObjectList FMacroelements;
            private TATBaseObjectList FContacts;
            private int FElementDegree;
            /// <summary>
            /// Passes the base result through: false when base.Add fails, otherwise true.
            /// </summary>
            public override bool Add()
            {
                if (!base.Add())
                {
                    return false;
                }
                return true;
            }
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                LVersion = ar.ReadVLI();
                FGenerated = ar.ReadBoolean();
                // Read as a UInt32: 0 means imported, 1 means generated.
                FMeshSource = (TA3MeshSource)ar.ReadUInt32();
                // The GUID object is created empty and then filled from the stream.
                FMeshGenerator = new TGUID("");
                FMeshGenerator.Read(ar);
                FMacroelements = new TATBaseObjectList();
                // Both lists are read tagged with their data kind and with codes. The contacts
                // follow the macroelements in the stream.
                FMacroelements.Read(ar, TATDataKind.dk_Macroelement, withCode: true);
                FContacts = new TATBaseObjectList();
                FContacts.Read(ar, TATDataKind.dk_Contact, withCode: true);
                // Element degree exists only from version 2. Older records get 0.
                if (LVersion > 1)
                {
                    FElementDegree = ar.ReadInt32();
                }
                else
                {
                    FElementDegree = 0;
                }
                return true;
            }
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem treeItem = new TreeItem
                {
                    Header = "TA3Property"
                };
                if (advanced)
                {
                    treeItem.Items.Add(base.GetTreeItem(advanced));
                    treeItem.Items.Add(GetTreeViewValue("Version", LVersion));
                }

                return treeItem;
            }
            public override string ToString()
            {
                return base.ToString() + "TATBase :\nVersion = " + LVersion + "\n";
            }
        }
        /// <summary>
        /// Common 3D entity record: an Id and an entity type read after the base record.
        /// </summary>
        private class T3DBase : TBsObject
        {
            private enum TEntityType
            {
                etSolid,
                etVirtual
            }

            protected uint bl;
            public int Id;

            private TEntityType EntityType;
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                bl = ar.ReadVLI();
                Id = ar.ReadInt32();
                // When bl, the value from ReadVLI, is below 2, two booleans come before the entity
                // type and are skipped.
                if (bl < 2)
                {
                    ar.ReadBoolean();
                    ar.ReadBoolean();
                }
                // Read as a UInt32: 0 is etSolid and 1 is etVirtual.
                EntityType = (TEntityType)ar.ReadUInt32();
                return true;
            }
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem treeItem = new TreeItem
                {
                    Header = "TA3Property"
                };
                if (advanced)
                {
                    treeItem.Items.Add(base.GetTreeItem(advanced));
                    treeItem.Items.Add(GetTreeViewValue("Version", bl));
                }

                return treeItem;
            }
            public override string ToString()
            {
                return base.ToString() + "TATBase :\nVersion = " + bl + "\n";
            }
        }
        private partial class T3DObject : T3DBase
        {
            protected uint bm;
            private bool FMergedContruction;
        }
    }
}
