/*
 * Reads the 3D topology data block that follows the TATBaseData fields, then creates mesh size and
 * mesh type settings for one solid. Read walks the stream in a fixed order: its own version, user
 * coordinate systems, a tag-terminated list of property prototypes, reinforcement and cable
 * generation data, a default mesh length, a tag-terminated list of mesh records, mesh groups and,
 * from version 2, an operation block. Add relies on that state, in particular the macroelement
 * mesh list, so Read must succeed before Add is called. Results go into DataCenter.Instance as
 * FEMeshSizeParams and FEMeshTypeParams entries.
 */
using System;
using System.Linq;
using AtenaStudio.Part;
using AtenaStudio.Common.Utilities.Math;
using AtenaStudio.Common.DataModel;
using AtenaStudio.Common.DataModel.Geometry;
using AtenaStudio.Common.DataModel.Geometry.Components;
using AtenaStudio.Common.DataModel.Ovk;
using AtenaStudio.Common.Geometry;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.State;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Common.Modularization;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Shapes;
using AtenaStudio.Preprocessor.Data.ExtensionPackage;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.AnalyticModel.AmModel;

namespace WelmeTec
{
    partial class Program
    {
        // cc_a3Comm
        private class TA3TopoData : TATBaseData
        {
            /// <summary>
            /// Hides the Version that TATBaseData.Read assigns, so the base format version and this
            /// block's version are held separately.
            /// </summary>
            protected uint Version;
            protected TBsFastObjectList FUserCSCollection;
            protected int FUserCSFocused;
            /// <summary>
            /// Each property prototype is paired with a flag read right after it; the object stays
            /// null when its kind does not occur in the stream.
            /// </summary>
            TA3PropertyMacroelement FA3PropertyMacroelement;
            bool FPrototypeMacroelementOK;
            TA3PropertyContact FA3PropertyContact;
            bool FPrototypeContactOK;
            TA3PropertyBarReinforcement FA3PropertyBarReinforcement;
            bool FPrototypeBarReinforcementOK;
            TA3PropertyCable FA3PropertyCable;
            bool FPrototypeCableOK;
            TA3PropertyPlaneReinforcement FA3PropertyPlaneReinforcement;
            bool FPrototypePlaneReinforcementOK;
            TA3PropertyJointSpring FA3PropertyJointSpring;
            bool FPrototypeJointSpringOK;
            TA3PropertyLineSpring FA3PropertyLineSpring;
            bool FPrototypeLineSpringOK;
            TA3PropertySurfaceSpring FA3PropertySurfaceSpring;
            bool FPrototypeSurfaceSpringOK;
            /// <summary>
            /// Null until Read, which replaces them with (0.0, 0.0) defaults and fills them from
            /// the stream only when Version is above 2.
            /// </summary>
            DA3PreDlgReinforcementBars FBarReinforcementGenData = null;
            DA3PreDlgReinforcementBars FCableGenData = null;
            double FMeshDefaultLength;
            /// <summary>
            /// Each mesh record is an object list, an attribute and a prototype flag; the objects
            /// stay null for kinds absent from the stream.
            /// </summary>
            TA3MeshJointObjectList FA3MeshJointObjectList;
            TA3MeshAttrJoint FA3MeshAttrJoint;
            bool FMeshPrototypeJointOK;
            TA3MeshLineObjectList FA3MeshLineObjectList;
            TA3MeshAttrLine FA3MeshAttrLine;
            bool FMeshPrototypeLineOK;
            TA3MeshSurfaceObjectList FA3MeshSurfaceObjectList;
            TA3MeshAttrSurface FA3MeshAttrSurface;
            bool FMeshPrototypeSurfaceOK;
            /// <summary>
            /// Add reads the first entry of this list, so it must be non-null and non-empty before
            /// Add runs.
            /// </summary>
            public TA3MeshMacroelementObjectList FA3MeshMacroelementObjectList;
            public TA3MeshAttrMacroelement FA3MeshAttrMacroelement;
            bool FMeshPrototypeMacroelementOK;
            TA3MeshContactObjectList FA3MeshContactObjectList;
            public TA3MeshAttrContact FA3MeshAttrContact;
            bool FMeshPrototypeContactOK;
            TBsFastObjectList FMeshGroups;
            /// <summary>
            /// Stays null for Version 1, because the operation block is read only when Version
            /// exceeds 1.
            /// </summary>
            Operation FOperation;

            public override bool Add()
            {
                // Nothing is created when the base Add fails.
                if (!base.Add())
                {
                    return false;
                }

                TA3MeshAttrMacroelement AttrMacroelement;
                int MacroelementId;

                // The attribute comes from the first entry of the macroelement object list, not
                // from FA3MeshAttrMacroelement.
                AttrMacroelement = FA3MeshMacroelementObjectList.A3MeshBase[0].A3MeshAttrMacroelement;
                // The solid is always looked up by ImportedId 0; Last picks the most recent match
                // and throws when no imported solid has that id.
                MacroelementId = 0;

                var mac = DataCenter.Instance.GmSolids.Where((p => p.ImportedId == MacroelementId)).Last();

                // Named after the solid; for example, a solid named Wall gives
                // "MeshSizeSolidParams Wall".
                FEMeshSizeSolidParams meshsizeParams = new FEMeshSizeSolidParams("MeshSizeSolidParams " + mac.Name);
                meshsizeParams.SizeDefinition = FEMeshSizeDefinition.Length;
                // For example, FLength 0.5 gives an element size of 0.05.
                meshsizeParams.Size = AttrMacroelement.FLength / 10;
                meshsizeParams.AddGmObject(mac);
                DataCenter.Instance.FEMeshSizeParams.Add(meshsizeParams);

                FEMeshTypeSolidParams meshtype = new FEMeshTypeSolidParams("MeshTypeSolidParams " + mac.Name);
                // Hexa is set only for mamt_Brick; every other mesh type leaves it false.
                if (AttrMacroelement.FMeshAttrMacroelementMeshType == TA3MeshAttrMacroelement.TA3MeshAttrMacroelementMeshType.mamt_Brick)
                {
                    meshtype.Hexa = true;
                }
                else
                {
                    meshtype.Hexa = false;
                }
                // The size and type parameters are attached to the same solid.
                meshtype.AddGmObject(mac);
                DataCenter.Instance.FEMeshTypeParams.Add(meshtype);
                return true;
            }


            public override bool Read(FineBinaryReader ar)
            {
                // The base block must be read first, since this block follows it in the stream.
                if (!base.Read(ar))
                {
                    return false;
                }
                // This block's own version, read right after the base data; later branches test it
                // against 1 and 2.
                Version = ar.ReadVLI();

                FUserCSCollection = new TBsFastObjectList();
                FUserCSCollection.Read(ar);
                FUserCSFocused = ar.ReadInt32();

                // Each property record starts with an Int32 kind tag; dk_None ends the list.
                TATBaseData.TATDataKind classType = (TATBaseData.TATDataKind)ar.ReadInt32();

                // The loop stops only on dk_None, so the stream must close each list with that
                // tag.
                while (classType != TATBaseData.TATDataKind.dk_None)
                {
                    switch (classType)
                    {
                        case TATDataKind.dk_Macroelement:
                            // An existing object is reused, so a second record of the same kind is
                            // read into the same object and overwrites it.
                            if (FA3PropertyMacroelement == null)
                            {
                                FA3PropertyMacroelement = new TA3PropertyMacroelement();
                            }
                            FA3PropertyMacroelement.Read(ar);
                            // The flag comes straight after the property data, inside the same
                            // record.
                            FPrototypeMacroelementOK = ar.ReadBoolean();
                            break;
                        case TATDataKind.dk_Contact:
                            if (FA3PropertyContact == null)
                            {
                                FA3PropertyContact = new TA3PropertyContact();
                            }
                            FA3PropertyContact.Read(ar);
                            FPrototypeContactOK = ar.ReadBoolean();
                            break;
                        case TATDataKind.dk_BarReinforcement:
                            if (FA3PropertyBarReinforcement == null)
                            {
                                FA3PropertyBarReinforcement = new TA3PropertyBarReinforcement();
                            }
                            FA3PropertyBarReinforcement.Read(ar);
                            FPrototypeBarReinforcementOK = ar.ReadBoolean();
                            break;
                        case TATDataKind.dk_Cable:
                            if (FA3PropertyCable == null)
                            {
                                FA3PropertyCable = new TA3PropertyCable();
                            }
                            FA3PropertyCable.Read(ar);
                            FPrototypeCableOK = ar.ReadBoolean();
                            break;
                        case TATDataKind.dk_PlaneReinforcement:
                            if (FA3PropertyPlaneReinforcement == null)
                            {
                                FA3PropertyPlaneReinforcement = new TA3PropertyPlaneReinforcement();
                            }
                            FA3PropertyPlaneReinforcement.Read(ar);
                            FPrototypePlaneReinforcementOK = ar.ReadBoolean();
                            break;
                        case TATDataKind.dk_JointSpring:
                            if (FA3PropertyJointSpring == null)
                            {
                                FA3PropertyJointSpring = new TA3PropertyJointSpring();
                            }
                            FA3PropertyJointSpring.Read(ar);
                            FPrototypeJointSpringOK = ar.ReadBoolean();
                            break;
                        case TATDataKind.dk_LineSpring:
                            if (FA3PropertyLineSpring == null)
                            {
                                FA3PropertyLineSpring = new TA3PropertyLineSpring();
                            }
                            FA3PropertyLineSpring.Read(ar);
                            FPrototypeLineSpringOK = ar.ReadBoolean();
                            break;
                        case TATDataKind.dk_SurfaceSpring:
                            if (FA3PropertySurfaceSpring == null)
                            {
                                FA3PropertySurfaceSpring = new TA3PropertySurfaceSpring();
                            }
                            FA3PropertySurfaceSpring.Read(ar);
                            FPrototypeSurfaceSpringOK = ar.ReadBoolean();
                            break;
                    }

                    // The next tag is read at the end of each pass; a tag that matches no case
                    // reads nothing else before it.
                    classType = (TATBaseData.TATDataKind)ar.ReadInt32();
                }
                // Defaults are created first so that Version 1 and 2 data, which lacks these
                // blocks, still leaves non-null objects.
                FBarReinforcementGenData = new DA3PreDlgReinforcementBars(0.0, 0.0);
                FCableGenData = new DA3PreDlgReinforcementBars(0.0, 0.0);
                // Both blocks are present only for Version 3 and above, bar data first and cable
                // data second.
                if (Version > 2)//Version1, 2 対応
                {
                    FBarReinforcementGenData.Read(ar);
                    FCableGenData.Read(ar);
                }
                // Read for every version, after the optional generation data.
                FMeshDefaultLength = ar.ReadDouble();
                classType = (TATBaseData.TATDataKind)ar.ReadInt32();

                // Mesh records use the same tag-terminated layout; here dk_Contact and
                // dk_Macroelement select mesh lists rather than the property prototypes read
                // above.
                while (classType != TATBaseData.TATDataKind.dk_None)
                {
                    switch (classType)
                    {
                        case TATDataKind.dk_Joint:
                            // Each mesh record is read as object list, then attribute, then
                            // prototype flag, and this order must match the stream.
                            if (FA3MeshJointObjectList == null)
                            {
                                FA3MeshJointObjectList = new TA3MeshJointObjectList();
                            }
                            FA3MeshJointObjectList.Read(ar);
                            if (FA3MeshAttrJoint == null)
                            {
                                FA3MeshAttrJoint = new TA3MeshAttrJoint();
                            }
                            FA3MeshAttrJoint.Read(ar);
                            FMeshPrototypeJointOK = ar.ReadBoolean();
                            break;
                        case TATDataKind.dk_Line:
                            if (FA3MeshLineObjectList == null)
                            {
                                FA3MeshLineObjectList = new TA3MeshLineObjectList();
                            }
                            FA3MeshLineObjectList.Read(ar);
                            if (FA3MeshAttrLine == null)
                            {
                                FA3MeshAttrLine = new TA3MeshAttrLine();
                            }
                            FA3MeshAttrLine.Read(ar);
                            FMeshPrototypeLineOK = ar.ReadBoolean();
                            break;
                        case TATDataKind.dk_Surface:
                            if (FA3MeshSurfaceObjectList == null)
                            {
                                FA3MeshSurfaceObjectList = new TA3MeshSurfaceObjectList();
                            }
                            FA3MeshSurfaceObjectList.Read(ar);
                            if (FA3MeshAttrSurface == null)
                            {
                                FA3MeshAttrSurface = new TA3MeshAttrSurface();
                            }
                            FA3MeshAttrSurface.Read(ar);
                            FMeshPrototypeSurfaceOK = ar.ReadBoolean();
                            break;
                        case TATDataKind.dk_Macroelement:
                            if (FA3MeshMacroelementObjectList == null)
                            {
                                FA3MeshMacroelementObjectList = new TA3MeshMacroelementObjectList();
                            }
                            FA3MeshMacroelementObjectList.Read(ar);
                            if (FA3MeshAttrMacroelement == null)
                            {
                                FA3MeshAttrMacroelement = new TA3MeshAttrMacroelement();
                            }
                            FA3MeshAttrMacroelement.Read(ar);
                            FMeshPrototypeMacroelementOK = ar.ReadBoolean();
                            break;
                        case TATDataKind.dk_Contact:
                            if (FA3MeshContactObjectList == null)
                            {
                                FA3MeshContactObjectList = new TA3MeshContactObjectList();
                            }
                            FA3MeshContactObjectList.Read(ar);
                            if (FA3MeshAttrContact == null)
                            {
                                FA3MeshAttrContact = new TA3MeshAttrContact();
                            }
                            FA3MeshAttrContact.Read(ar);
                            FMeshPrototypeContactOK = ar.ReadBoolean();
                            break;
                    }

                    classType = (TATBaseData.TATDataKind)ar.ReadInt32();
                }
                FMeshGroups = new TBsFastObjectList();
                // Mesh groups are read as the dk_A3PropertyMeshGroup attribute kind.
                FMeshGroups.Read(ar, TATDataAttrKind.dk_A3PropertyMeshGroup);
                if (Version > 1)//Version1対応
                {
                    // A new Operation is created on each Read; for Version 1 the previous value,
                    // or null, is kept.
                    FOperation = new Operation();
                    FOperation.Read(ar);
                }

                return true;
            }

            /// <summary>
            /// Holds a transform operation block: a mode and four transform settings that are
            /// always stored together.
            /// </summary>
            class Operation
            {
                TA3OperationMode FOperationMode;
                DA3Translate FOperationTranslate;
                DA3Rotate FOperationRotate;
                DA3Mirror FOperationMirror;
                DA3Copy FOperationCopy;
                /// <summary>
                /// The four objects are created here because Read fills them in place.
                /// </summary>
                public Operation()
                {
                    this.FOperationTranslate = new DA3Translate();
                    this.FOperationRotate = new DA3Rotate();
                    this.FOperationMirror = new DA3Mirror();
                    this.FOperationCopy = new DA3Copy();
                }
                public bool Read(FineBinaryReader ar)
                {
                    // The block's version number is read only to advance the stream and is not
                    // stored.
                    ar.ReadVLI();
                    this.FOperationMode = (TA3OperationMode)ar.ReadUInt32();

                    // All four settings are read in this fixed order whatever the mode, so the
                    // stream always contains each of them.
                    FOperationTranslate.Read(ar);
                    FOperationRotate.Read(ar);
                    FOperationMirror.Read(ar);
                    FOperationCopy.Read(ar);

                    return true;
                }
                private enum TA3OperationMode
                {
                    om_Translate,
                    om_Rotate,
                    om_Mirror,
                };
            }
        }
    }
}
