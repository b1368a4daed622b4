/*
 * Reads the topology block of an imported stream and turns part of it into mesh settings. Read
 * goes in a fixed order: base data, a version, user coordinate systems, property prototypes and
 * mesh attributes in two lists ended by dk_None, then mesh groups and, from version 2, a copy
 * operation. Optional parts depend on the version. Derived readers such as the load data call this
 * Read first, so their own fields start where it stops. Add must run after Read, because it takes
 * the element size and mesh type from the macroelement mesh list that Read fills, and registers
 * both with DataCenter for one imported solid.
 */
using System;
using System.Linq;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.AtenaEngineering.Import;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    /// <summary>
    /// Topology data: property prototypes, reinforcement generation settings, mesh attributes per
    /// entity kind, mesh groups and a copy operation, read in that fixed order.
    /// </summary>
    internal class TA3TopoData : TATBaseData
    {
        // variables

        protected UInt32 Version;

        /// <summary>
        /// User coordinate systems come first, since spring properties may point to one by index.
        /// </summary>
        protected TBsFastObjectList FUserCSCollection;
        /// <summary>
        /// Read as a raw 32-bit integer straight after the collection, with no check against the
        /// number of systems in it.
        /// </summary>
        protected int FUserCSFocused;

        // properties
        private TA3PropertyMacroelement FA3PropertyMacroelement;
        /// <summary>
        /// Each OK flag holds the boolean stored right after its property record; it stays false
        /// when that kind never appears in the list.
        /// </summary>
        private bool FPrototypeMacroelementOK;
        private TA3PropertyContact FA3PropertyContact;
        private bool FPrototypeContactOK;
        private TA3PropertyBarReinforcement FA3PropertyBarReinforcement;
        private bool FPrototypeBarReinforcementOK;
        private TA3PropertyCable FA3PropertyCable;
        private bool FPrototypeCableOK;
        private TA3PropertyPlaneReinforcement FA3PropertyPlaneReinforcement;
        private bool FPrototypePlaneReinforcementOK;
        private TA3PropertyJointSpring FA3PropertyJointSpring;
        private bool FPrototypeJointSpringOK;
        private TA3PropertyLineSpring FA3PropertyLineSpring;
        private bool FPrototypeLineSpringOK;
        private TA3PropertySurfaceSpring FA3PropertySurfaceSpring;
        private bool FPrototypeSurfaceSpringOK;

        //Mesh generator
        private DA3PreDlgReinforcementBars FBarReinforcementGenData;
        private DA3PreDlgReinforcementBars FCableGenData;
        /// <summary>
        /// Read for every version, straight after the generation data.
        /// </summary>
        private double FMeshDefaultLength;

        //joint instance
        private TA3MeshJointObjectList FA3MeshJointObjectList;
        /// <summary>
        /// Each mesh kind keeps an object list, an attribute and a flag, read in that order from
        /// one list entry.
        /// </summary>
        private TA3MeshAttrJoint FA3MeshAttrJoint;
        private bool FMeshPrototypeJointOK;
        //line instance
        private TA3MeshLineObjectList FA3MeshLineObjectList;
        private TA3MeshAttrLine FA3MeshAttrLine;
        private bool FMeshPrototypeLineOK;
        //surface instance
        private TA3MeshSurfaceObjectList FA3MeshSurfaceObjectList;
        private TA3MeshAttrSurface FA3MeshAttrSurface;
        private bool FMeshPrototypeSurfaceOK;
        //macroelement instance
        public TA3MeshMacroelementObjectList FA3MeshMacroelementObjectList;
        /// <summary>
        /// Add takes its attribute from the first entry of the object list above, not from this
        /// field.
        /// </summary>
        public TA3MeshAttrMacroelement FA3MeshAttrMacroelement;
        private bool FMeshPrototypeMacroelementOK;
        //contact instance
        private TA3MeshContactObjectList FA3MeshContactObjectList;
        public TA3MeshAttrContact FA3MeshAttrContact;
        private bool FMeshPrototypeContactOK;

        /// <summary>
        /// Created anew on each Read, so groups from an earlier Read are dropped.
        /// </summary>
        private TBsFastObjectList FMeshGroups;
        /// <summary>
        /// Left null when the stream version is 1 or lower.
        /// </summary>
        private Operation FOperation;


        // methods
        public override Boolean Add()
        {
            // Builds mesh size and mesh type settings for the imported solid from the first
            // macroelement's mesh attribute.
            if (!base.Add())
                return false;

            //get mesh data

            //find macroelement parameters
            TA3MeshAttrMacroelement A3MeshAttribute = this.FA3MeshMacroelementObjectList.A3MeshBase[0].A3MeshAttrMacroelement;

            // The solid lookup below uses this fixed id, so it targets the solid imported with id
            // 0.
            int MacroelementId = 0;

            //create mesh size
            GmSolid Solid = DataCenter.Instance.GmSolids.Where(p => p.ImportedId == MacroelementId).Last();
            // The name is built from the solid's name, so a solid named "Block" gives
            // "MeshSizeSolidParams Block".
            FEMeshSizeSolidParams FEMeshSizeParams = new FEMeshSizeSolidParams("MeshSizeSolidParams " + Solid.Name);

            FEMeshSizeParams.SizeDefinition = FEMeshSizeDefinition.UserDefined;
            // Element size is one tenth of the stored length; a stored length of 0.5 gives a size
            // of 0.05.
            FEMeshSizeParams.Size = A3MeshAttribute.FLength / 10;


            // Each parameter object is linked to the solid first and then added to its DataCenter
            // collection; the mesh type object below follows the same two steps.
            FEMeshSizeParams.AddGmObject(Solid, true, null, false);
            DataCenter.Instance.FEMeshSizeParams.Add(FEMeshSizeParams, true, null);

            //create mesh
            FEMeshTypeSolidParams FEMeshTypeSolidParams = new FEMeshTypeSolidParams("MeshTypeSolidParams " + Solid.Name);

            // Brick mesh type maps to hexahedral elements; every other type gives tetrahedral
            // elements.
            if (A3MeshAttribute.FMeshAttrMacroelementMeshType == TA3MeshAttrMacroelement.TA3MeshAttrMacroelementMeshType.mamt_Brick)
            {
                FEMeshTypeSolidParams.Hexa = true;
            }
            else
            {
                FEMeshTypeSolidParams.Hexa = false;
            }

            FEMeshTypeSolidParams.AddGmObject(Solid, true, null, false);
            DataCenter.Instance.FEMeshTypeParams.Add(FEMeshTypeSolidParams, true, null);

            return true;
        }


        /// <summary>
        /// Returns false only when the base read fails. Once the base succeeds, every remaining
        /// field is read and the result is true.
        /// </summary>
        public override Boolean Read(FineBinaryReader ar)
        {
            if (!base.Read(ar))
                return false;

            // This version controls whether reinforcement generation data and the operation block
            // are present.
            this.Version = ar.ReadVLI();

            // A new collection replaces any earlier one, so calling Read again does not merge
            // coordinate systems.
            this.FUserCSCollection = new TBsFastObjectList();
            this.FUserCSCollection.Read(ar);
            this.FUserCSFocused = ar.ReadInt32();

            // The first kind is read before the loop, so a stream that starts this list with
            // dk_None yields no prototypes and leaves every property null.
            TBsObject.TATDataKind DataKind = (TBsObject.TATDataKind)ar.ReadInt32();
            // Property prototypes are listed by data kind up to dk_None; a kind not handled here
            // reads nothing and so misaligns the stream.
            while (DataKind != TBsObject.TATDataKind.dk_None)
            {
                switch (DataKind)
                {
                    // Each case reads the property record and then its boolean flag; both reads
                    // are needed to reach the next kind code.
                    case (TBsObject.TATDataKind.dk_Macroelement):
                        {
                            // Each property object is created only when first seen, and a repeated
                            // kind overwrites the same object.
                            if (this.FA3PropertyMacroelement == null)
                            {
                                this.FA3PropertyMacroelement = new TA3PropertyMacroelement();
                            }
                            this.FA3PropertyMacroelement.Read(ar);
                            this.FPrototypeMacroelementOK = ar.ReadBoolean();
                        }; break;

                    case TBsObject.TATDataKind.dk_Contact:
                        {
                            if (this.FA3PropertyContact == null)
                            {
                                this.FA3PropertyContact = new TA3PropertyContact();
                            }
                            this.FA3PropertyContact.Read(ar);
                            this.FPrototypeContactOK = ar.ReadBoolean();
                        }; break;

                    case TBsObject.TATDataKind.dk_BarReinforcement:
                        {
                            if (this.FA3PropertyBarReinforcement == null)
                            {
                                this.FA3PropertyBarReinforcement = new TA3PropertyBarReinforcement();
                            }
                            this.FA3PropertyBarReinforcement.Read(ar);
                            this.FPrototypeBarReinforcementOK = ar.ReadBoolean();
                        }; break;

                    case TBsObject.TATDataKind.dk_Cable:
                        {
                            if (this.FA3PropertyCable == null)
                            {
                                this.FA3PropertyCable = new TA3PropertyCable();
                            }
                            this.FA3PropertyCable.Read(ar);
                            this.FPrototypeCableOK = ar.ReadBoolean();
                        }; break;

                    case TBsObject.TATDataKind.dk_PlaneReinforcement:
                        {
                            if (this.FA3PropertyPlaneReinforcement == null)
                            {
                                this.FA3PropertyPlaneReinforcement = new TA3PropertyPlaneReinforcement();
                            }
                            this.FA3PropertyPlaneReinforcement.Read(ar);
                            this.FPrototypePlaneReinforcementOK = ar.ReadBoolean();
                        }; break;

                    case TBsObject.TATDataKind.dk_JointSpring:
                        {
                            if (this.FA3PropertyJointSpring == null)
                            {
                                this.FA3PropertyJointSpring = new TA3PropertyJointSpring();
                            }
                            this.FA3PropertyJointSpring.Read(ar);
                            this.FPrototypeJointSpringOK = ar.ReadBoolean();
                        }; break;

                    case TBsObject.TATDataKind.dk_LineSpring:
                        {
                            if (this.FA3PropertyLineSpring == null)
                            {
                                this.FA3PropertyLineSpring = new TA3PropertyLineSpring();
                            }
                            this.FA3PropertyLineSpring.Read(ar);
                            this.FPrototypeLineSpringOK = ar.ReadBoolean();
                        }; break;

                    case TBsObject.TATDataKind.dk_SurfaceSpring:

                        {
                            if (this.FA3PropertySurfaceSpring == null)
                            {
                                this.FA3PropertySurfaceSpring = new TA3PropertySurfaceSpring();
                            }
                            this.FA3PropertySurfaceSpring.Read(ar);
                            this.FPrototypeSurfaceSpringOK = ar.ReadBoolean();
                        }; break;


                }
                // Read at the end of every pass, including passes where no case matched.
                DataKind = (TBsObject.TATDataKind)ar.ReadInt32();
            }

            // Generation data defaults to zeroed settings, which stays in place for streams of
            // version 2 or lower.
            this.FBarReinforcementGenData = new DA3PreDlgReinforcementBars(0, 0);
            // Bars and cables get separate objects, so reading one never changes the other.
            this.FCableGenData = new DA3PreDlgReinforcementBars(0, 0);
            // Version 3 and above carry bar data first, then cable data; the order of these two
            // reads must match the stream.
            if (this.Version > 2)
            {
                this.FBarReinforcementGenData.Read(ar);
                this.FCableGenData.Read(ar);
            }
            // The default mesh length is always present, whatever the version.
            this.FMeshDefaultLength = ar.ReadDouble();

            // Mesh attribute list per data kind, also ended by dk_None; each entry holds an object
            // list, an attribute and a flag.
            DataKind = (TBsObject.TATDataKind)ar.ReadInt32();
            // Same pattern as the property list: the kind is read, its entry is consumed, and the
            // next kind is read at the bottom until dk_None.
            while (DataKind != TBsObject.TATDataKind.dk_None)
            {
                switch (DataKind)
                {
                    case (TBsObject.TATDataKind.dk_Joint):
                        {
                            if (this.FA3MeshJointObjectList == null)
                            {
                                this.FA3MeshJointObjectList = new TA3MeshJointObjectList();
                            }
                            // The object list must be read before its attribute, since both follow
                            // the kind code one after the other.
                            this.FA3MeshJointObjectList.Read(ar);
                            if (this.FA3MeshAttrJoint == null)
                            {
                                this.FA3MeshAttrJoint = new TA3MeshAttrJoint();
                            }
                            this.FA3MeshAttrJoint.Read(ar);
                            this.FMeshPrototypeJointOK = ar.ReadBoolean();
                        }; break;

                    case TBsObject.TATDataKind.dk_Line:
                        {
                            if (this.FA3MeshLineObjectList == null)
                            {
                                this.FA3MeshLineObjectList = new TA3MeshLineObjectList();
                            }
                            this.FA3MeshLineObjectList.Read(ar);
                            if (this.FA3MeshAttrLine == null)
                            {
                                this.FA3MeshAttrLine = new TA3MeshAttrLine();
                            }
                            this.FA3MeshAttrLine.Read(ar);
                            this.FMeshPrototypeLineOK = ar.ReadBoolean();
                        }; break;

                    case TBsObject.TATDataKind.dk_Surface:
                        {
                            if (this.FA3MeshSurfaceObjectList == null)
                            {
                                this.FA3MeshSurfaceObjectList = new TA3MeshSurfaceObjectList();
                            }
                            this.FA3MeshSurfaceObjectList.Read(ar);
                            if (this.FA3MeshAttrSurface == null)
                            {
                                this.FA3MeshAttrSurface = new TA3MeshAttrSurface();
                            }
                            this.FA3MeshAttrSurface.Read(ar);
                            this.FMeshPrototypeSurfaceOK = ar.ReadBoolean();
                        }; break;

                    case TBsObject.TATDataKind.dk_Macroelement:
                        {
                            if (this.FA3MeshMacroelementObjectList == null)
                            {
                                this.FA3MeshMacroelementObjectList = new TA3MeshMacroelementObjectList();
                            }
                            // These are the macroelement entries that Add reads later, starting
                            // with the first one.
                            this.FA3MeshMacroelementObjectList.Read(ar);
                            if (this.FA3MeshAttrMacroelement == null)
                            {
                                this.FA3MeshAttrMacroelement = new TA3MeshAttrMacroelement();
                            }
                            this.FA3MeshAttrMacroelement.Read(ar);
                            this.FMeshPrototypeMacroelementOK = ar.ReadBoolean();
                        }; break;

                    case TBsObject.TATDataKind.dk_Contact:
                        {
                            if (this.FA3MeshContactObjectList == null)
                            {
                                this.FA3MeshContactObjectList = new TA3MeshContactObjectList();
                            }
                            this.FA3MeshContactObjectList.Read(ar);
                            if (this.FA3MeshAttrContact == null)
                            {
                                this.FA3MeshAttrContact = new TA3MeshAttrContact();
                            }
                            this.FA3MeshAttrContact.Read(ar);
                            this.FMeshPrototypeContactOK = ar.ReadBoolean();
                        }; break;
                }

                DataKind = (TBsObject.TATDataKind)ar.ReadInt32();
            }

            //mesh group
            this.FMeshGroups = new TBsFastObjectList();
            // Mesh groups are stored as attribute records with no data kind or load case attached.
            this.FMeshGroups.Read(ar, TBsObject.TATDataAttrKind.dk_A3PropertyMeshGroup, false, TBsObject.TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode.lcc_None);


            // The copy operation block exists only from version 2 onward; for older streams
            // FOperation stays null.
            if (this.Version > 1)
            {
                // A new Operation is made each time, with its four transforms ready to be read in
                // place.
                this.FOperation = new Operation();
                this.FOperation.Read(ar);
            }


            return true;
        }

        /// <summary>
        /// Copy operation settings; every transform is stored whatever the chosen mode, so all four
        /// are read in order.
        /// </summary>
        private class Operation
        {
            /// <summary>
            /// Cast from an unsigned 32-bit value without a range check, so a stored number outside
            /// the enum is kept as it is.
            /// </summary>
            private TA3OperationMode FOperationMode;
            private DA3Translate FOperationTranslate;
            private DA3Rotate FOperationRotate;
            private DA3Mirror FOperationMirror;
            private DA3Copy FOperationCopy;

            /// <summary>
            /// The transforms are built here so that Read can fill existing objects instead of
            /// creating them.
            /// </summary>
            public Operation()
            {
                FOperationTranslate = new DA3Translate();
                FOperationRotate = new DA3Rotate();
                FOperationMirror = new DA3Mirror();
                FOperationCopy = new DA3Copy();
            }

            public Boolean Read(FineBinaryReader ar)
            {
                // The block version is read to move past it; no field depends on it at present.
                UInt32 Version = ar.ReadVLI();
                // The mode comes before the transforms; the transforms are then read in a fixed
                // order: translate, rotate, mirror, copy.
                this.FOperationMode = (TA3OperationMode)ar.ReadUInt32();
                this.FOperationTranslate.Read(ar);
                this.FOperationRotate.Read(ar);
                this.FOperationMirror.Read(ar);
                this.FOperationCopy.Read(ar);

                return true;
            }

            /// <summary>
            /// Only three modes are listed, yet Read still consumes the copy transform, because the
            /// stream holds all four transforms.
            /// </summary>
            private enum TA3OperationMode
            {
                om_Translate = 0,
                om_Rotate = 1,
                om_Mirror = 2,
            }



        }

    }
}
