/*
 * Reads load attributes, load data and property records of a 3D model from a FineBinaryReader
 * stream, and turns support and forced-displacement attributes into analytic-model conditions
 * attached to load cases. The Read methods on derived types call their base Read first and then
 * take their own fields in a fixed order, so the statement order in each Read is the stream
 * layout. TA3LoadData.Read loops over tagged records until a terminating code and sends each
 * record to one of its preallocated attribute objects, chosen by data kind and load case code. The
 * support Add and its displacement override find the load case by imported id, fill an
 * AmConstraint or AmDisplacement from the values already read, register it in DataCenter and
 * attach it to that load case. The GetTreeItem methods build TreeItem nodes for display and add
 * version details only when advanced is set.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelmeTec
{
    partial class Program
    {
        private partial class TA3LoadAttrForceSurface : TA3LoadAttrForce
        {
            /// <summary>
            /// A single value is declared here, so a stored code of 0 casts to
            /// lflt_ContinuousWhole; any other stored code casts to an unnamed enum value.
            /// </summary>
            private enum TA3LoadForceSurfaceType
            {
                lflt_ContinuousWhole,       //ただ有荷重が壁全体に連続分布 
            }
        }

        /// <summary>
        /// Holds one support attribute as read from the stream; its three flags decide which axes
        /// are constrained when Add builds an analytic condition. TA3LoadAttrDeformation derives
        /// from it and reuses the same flags as displacement switches.
        /// </summary>
        private class TA3LoadAttrSupport : TA3LoadAttr
        {
            /// <summary>
            /// Version integer read right after the base record; GetTreeItem lists it under the
            /// label "LVersion".
            /// </summary>
            protected UInt32 bj;
            /// <summary>
            /// Decoded from a UInt32 in Read and mapped to the analytic coordinate system by
            /// GetCoordSystemType.
            /// </summary>
            private TA3CoordinateSystemType FCoordSystemType;
            private int FUserCoordSystem;       //CoordSystemTypeが CSTUser のときだけ有効。
            public bool FSupportX;              //; X方向支持.
            public bool FSupportY;              //; Y方向支持.
            public bool FSupportZ;              //; Z方向支持.
            /// <summary>
            /// Maps the stored coordinate system type to the analytic one. Global and Local map
            /// directly; cst_User and any other value fall through to the global system, so a user
            /// system number read into FUserCoordSystem does not reach the analytic condition.
            /// </summary>
            public BcCoordinateSystem GetCoordSystemType()
            {
                switch (FCoordSystemType)
                {
                    case TA3CoordinateSystemType.cst_Global:
                        return BcCoordinateSystem.Global_Coordinate_System;
                    case TA3CoordinateSystemType.cst_Local:
                        return BcCoordinateSystem.Local_Coordinate_System;
                    default:
                        break;
                }
                return BcCoordinateSystem.Global_Coordinate_System;
            }
            /// <summary>
            /// Builds a support condition for one load case. It creates the constraint, binds it to
            /// the load case found by imported id, copies the three axis flags and the coordinate
            /// system, names it, attaches the geometry when one is given, registers it in
            /// DataCenter and attaches it to the load case. Read must have run first, since the
            /// flags and coordinate system come from the stream.
            /// </summary>
            public virtual bool Add(ConditionSubject subjectType, int LoadCaseId, GmObject Geometry, string Name)
            {
                AmConstraint AmCondition = new AmConstraint(subjectType);

                // Where picks every load case with this imported id and Last takes the one nearest
                // the end of the collection. If none matches, Last throws
                // InvalidOperationException, so the load cases must be loaded before Add is
                // called.
                var LC = DataCenter.Instance.AmLoadCases.Where(p => p.ImportedId == LoadCaseId).Last();

                AmCondition.SetLoadCase(LC, false);
                // Each flag read from the stream switches the constraint on one axis; for example
                // X true and Y, Z false constrains the X axis only.
                AmCondition.ActivateConstraintX = FSupportX;
                AmCondition.ActivateConstraintY = FSupportY;
                AmCondition.ActivateConstraintZ = FSupportZ;
                AmCondition.CoordinateSystem = GetCoordSystemType();
                // The name joins the caller's name, the geometry id and the load case id. For
                // example "Wall", id 12 and load case 3 give "Wall 12 Support LC3". A null
                // Geometry leaves the id empty in the name.
                AmCondition.Name = Name + " " + Geometry?.Id.ToString() + " Support LC" + LoadCaseId.ToString();

                if (AmCondition.Name == null) return false;

                // With a null Geometry the condition is still created, named and registered, but
                // it carries no geometry subject.
                if (Geometry != null)
                {
                    AmCondition.AddGeometrySubject(Geometry);
                }

                // The condition is added to the global condition list before being attached to the
                // load case, so it is in that list even though the load case only gets it in the
                // next two calls.
                DataCenter.Instance.AmConditions.Add(AmCondition);

                // Remove runs before Add so the pair of calls attaches this condition object to LC
                // afresh.
                LC.RemoveCondition(AmCondition, false );
                LC.AddCondition(AmCondition, false);

                return true;
            }
            /// <summary>
            /// The stream holds the base record, then the version integer, the coordinate system
            /// type, an optional Int32 user system number and three Booleans for X, Y and Z, in
            /// this order.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                bj = ar.ReadVLI();
                FCoordSystemType = (TA3CoordinateSystemType)ar.ReadUInt32();
                // The user system number is only present in the stream for cst_User; for other
                // types nothing is read and the field is set to 0, so reading it unconditionally
                // would shift every later field.
                if (FCoordSystemType == TA3CoordinateSystemType.cst_User)
                    FUserCoordSystem = ar.ReadInt32();
                else
                    FUserCoordSystem = 0;
                FSupportX = ar.ReadBoolean();
                FSupportY = ar.ReadBoolean();
                FSupportZ = ar.ReadBoolean();
                return true;
            }
            /// <summary>
            /// With advanced false the node has the header only; with advanced true it also carries
            /// the base attribute node and the version value.
            /// </summary>
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem ret = new TreeItem() { Header = "TA3PropertyMacroelement" };
                if (advanced)
                {
                    ret.Items.Add(base.GetTreeItem(advanced));
                    ret.Items.Add(GetTreeViewValue("LVersion", bj));
                }
                return ret;
            }
        }

        /// <summary>
        /// A forced displacement attribute: it keeps the support flags and coordinate system of its
        /// base and adds one displacement value per axis.
        /// </summary>
        private class TA3LoadAttrDeformation : TA3LoadAttrSupport
        {
            /// <summary>
            /// Version integer read after the full support record, separate from the inherited bj.
            /// </summary>
            protected UInt32 LVersion;
            private double FDeformationX;       //; 強制変位X.
            private double FDeformationY;       //; 強制変位Y.
            private double FDeformationZ;       //; 強制変位Z.
            /// <summary>
            /// Builds a displacement condition in the same steps as the support condition, with the
            /// same lookup rule. If no load case matches, Last throws; a null Geometry leaves the
            /// id empty in the name.
            /// </summary>
            public override bool Add(ConditionSubject subjectType, int LoadCaseId, GmObject Geometry, string Name)
            {
                AmDisplacement AmCondition = new AmDisplacement(subjectType);

                var LC = DataCenter.Instance.AmLoadCases.Where(p => p.ImportedId == LoadCaseId).Last();
                AmCondition.SetLoadCase(LC, false);

                // The inherited support flags decide which displacement components are active,
                // while the three displacement values are copied whether or not their axis is
                // active; for example FSupportY false with FDeformationY 2.5 stores 2.5 on an
                // inactive Y component.
                AmCondition.ActivateDisplacementX = FSupportX;
                AmCondition.DisplacementX = FDeformationX;
                AmCondition.ActivateDisplacementY = FSupportY;
                AmCondition.DisplacementY = FDeformationY;
                AmCondition.ActivateDisplacementZ = FSupportZ;
                AmCondition.DisplacementZ = FDeformationZ;
                // The same mapping as the support condition: cst_User and unknown types end up
                // global.
                AmCondition.CoordinateSystem = GetCoordSystemType();
                AmCondition.Name = Name + " " + Geometry?.Id.ToString() + " Displacement LC" + LoadCaseId.ToString();

                if (AmCondition.Name == null) return false;

                if (Geometry != null)
                {
                    AmCondition.AddGeometrySubject(Geometry);
                }

                // Registration and the remove-then-add attachment follow the same order as in the
                // support Add.
                DataCenter.Instance.AmConditions.Add(AmCondition);

                LC.RemoveCondition(AmCondition, false);
                LC.AddCondition(AmCondition, false);

                return true;
            }
            /// <summary>
            /// The full support record comes first through base.Read, including its own version and
            /// optional user system number, then this class's version and the X, Y and Z
            /// displacements as doubles.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                LVersion = ar.ReadVLI();
                FDeformationX = ar.ReadDouble();
                FDeformationY = ar.ReadDouble();
                FDeformationZ = ar.ReadDouble();
                return true;
            }
            /// <summary>
            /// Declared with new, so it hides the base GetTreeItem only when called through a
            /// TA3LoadAttrDeformation reference; its advanced node nests the support node, which
            /// itself nests the base attribute node.
            /// </summary>
            public new TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem ret = new TreeItem() { Header = "TA3PropertyMacroelement" };
                if (advanced)
                {
                    ret.Items.Add(base.GetTreeItem(advanced));
                    ret.Items.Add(GetTreeViewValue("LVersion", LVersion));
                }
                return ret;
            }
        }

        /// <summary>
        /// A temperature load attribute: the stream holds the base record, a version integer, the
        /// temperature type as UInt32 and one double value.
        /// </summary>
        private class TA3LoadAttrTemperature : TA3LoadAttr
        {
            enum TA3LoadTemperatureType
            {
                ltt_Constant,
            }

            protected UInt32 LVersion;
            private TA3LoadTemperatureType FTemperatureType;
            private double FValue;
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                LVersion = ar.ReadVLI();
                // Any stored type code other than 0 casts to a value with no name in the enum,
                // since only ltt_Constant is declared.
                FTemperatureType = (TA3LoadTemperatureType)ar.ReadUInt32();
                FValue = ar.ReadDouble();
                return true;
            }
            public new TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem ret = new TreeItem() { Header = "TA3LoadAttrTemperature" };
                if (advanced)
                {
                    ret.Items.Add(base.GetTreeItem(advanced));
                    ret.Items.Add(GetTreeViewValue("LVersion", LVersion));
                }
                return ret;
            }
        }

        /// <summary>
        /// Has the same stream layout as the temperature attribute: base record, version integer, a
        /// UInt32 type code and one double.
        /// </summary>
        private class TA3LoadAttrContraction : TA3LoadAttr
        {
            enum TA3LoadContractionType
            {
                ltt_Constant,
            }

            protected UInt32 LVersion;
            private TA3LoadContractionType FTemperatureType;
            private double FValue;
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                LVersion = ar.ReadVLI();
                FTemperatureType = (TA3LoadContractionType)ar.ReadUInt32();
                FValue = ar.ReadDouble();
                return true;
            }
            public new TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem ret = new TreeItem() { Header = "TA3LoadAttrTemperature" };
                if (advanced)
                {
                    ret.Items.Add(base.GetTreeItem(advanced));
                    ret.Items.Add(GetTreeViewValue("LVersion", LVersion));
                }
                return ret;
            }
        }
        /// <summary>
        /// A prestressing attribute whose record holds the base fields, a version integer and one
        /// double value.
        /// </summary>
        private class TA3LoadAttrPrestressing : TA3LoadAttr
        {
            protected UInt32 LVersion;
            private double FValue;
            public bool Add(ConditionSubject subjectType)
            {
                return true;
            }
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                LVersion = ar.ReadVLI();
                FValue = ar.ReadDouble();
                return true;
            }
            public new TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem ret = new TreeItem() { Header = "TA3LoadAttrTemperature" };
                if (advanced)
                {
                    ret.Items.Add(base.GetTreeItem(advanced));
                    ret.Items.Add(GetTreeViewValue("LVersion", LVersion));
                }
                return ret;
            }
        }
        /// <summary>
        /// Collects every load attribute of one topology object: one slot per pair of data kind and
        /// load case code that Read understands, each with a flag read from the stream.
        /// </summary>
        private class TA3LoadData : TA3TopoData
        {
            /// <summary>
            /// The numbers are the Int32 codes stored in the stream; -1 marks the end of the record
            /// list in Read.
            /// </summary>
            enum TATLoadCaseCode
            {
                lcc_SelfWeight = 0,
                lcc_Force = 1,
                lcc_Support = 2,
                lcc_Deformation = 3,
                lcc_Temperature = 4,
                lcc_Contraction = 5,
                lcc_Prestressing = 6,
                lcc_None = -1,
            };
            protected UInt32 LVersion;
            /// <summary>
            /// Holds the code of the record being read; after Read finishes it is always lcc_None,
            /// the code that stops the loop.
            /// </summary>
            TATLoadCaseCode LoadCaseCode;
            /// <summary>
            /// Overwritten for each record; after Read it holds the kind of the last record, or its
            /// old value if the list was empty.
            /// </summary>
            TBsObject.TATDataKind DataKind;
            /// <summary>
            /// The twenty flags below are each read as the Boolean that follows its attribute
            /// record; a flag whose record never appears keeps its default of false.
            /// </summary>
            bool FA3LoadAttrSelfWeightMacroelementOK;
            bool FA3LoadAttrSelfWeightBarReinforcementOK;
            bool FA3LoadAttrSelfWeightCableOK;
            bool FA3LoadAttrSelfWeightPlaneReinforcementOK;
            bool FA3LoadAttrForceJointOK;
            bool FA3LoadAttrForceLineOK;
            bool FA3LoadAttrForceSurfaceOK;
            bool FA3LoadAttrSupportJointOK;
            bool FA3LoadAttrSupportLineOK;
            bool FA3LoadAttrSupportSurfaceOK;
            bool FA3LoadAttrDeformationJointOK;
            bool FA3LoadAttrDeformationLineOK;
            bool FA3LoadAttrDeformationSurfaceOK;
            bool FA3LoadAttrTemperatureMacroelementOK;
            bool FA3LoadAttrTemperatureBarReinforcementOK;
            bool FA3LoadAttrTemperatureCableOK;
            bool FA3LoadAttrTemperaturePlaneReinforcementOK;
            bool FA3LoadAttrContractionMacroelementOK;
            bool FA3LoadAttrPrestressingBarReinforcementOK;
            bool FA3LoadAttrPrestressingCableOK;
            /// <summary>
            /// All twenty attribute objects are created up front so Read can fill whichever one a
            /// record selects without a null check.
            /// </summary>
            TA3LoadAttrSelfWeight FA3LoadAttrSelfWeightMacroelement = new TA3LoadAttrSelfWeight();
            TA3LoadAttrSelfWeight FA3LoadAttrSelfWeightBarReinforcement = new TA3LoadAttrSelfWeight();
            TA3LoadAttrSelfWeight FA3LoadAttrSelfWeightCable = new TA3LoadAttrSelfWeight();
            TA3LoadAttrSelfWeight FA3LoadAttrSelfWeightPlaneReinforcement = new TA3LoadAttrSelfWeight();
            TA3LoadAttrForceJoint FA3LoadAttrForceJoint = new TA3LoadAttrForceJoint();
            TA3LoadAttrForceLine FA3LoadAttrForceLine = new TA3LoadAttrForceLine();
            TA3LoadAttrForceSurface FA3LoadAttrForceSurface = new TA3LoadAttrForceSurface();
            TA3LoadAttrSupport FA3LoadAttrSupportJoint = new TA3LoadAttrSupport();
            TA3LoadAttrSupport FA3LoadAttrSupportLine = new TA3LoadAttrSupport();
            TA3LoadAttrSupport FA3LoadAttrSupportSurface = new TA3LoadAttrSupport();
            TA3LoadAttrDeformation FA3LoadAttrDeformationJoint = new TA3LoadAttrDeformation();
            TA3LoadAttrDeformation FA3LoadAttrDeformationLine = new TA3LoadAttrDeformation();
            TA3LoadAttrDeformation FA3LoadAttrDeformationSurface = new TA3LoadAttrDeformation();
            TA3LoadAttrTemperature FA3LoadAttrTemperatureMacroelement = new TA3LoadAttrTemperature();
            TA3LoadAttrTemperature FA3LoadAttrTemperatureBarReinforcement = new TA3LoadAttrTemperature();
            TA3LoadAttrTemperature FA3LoadAttrTemperatureCable = new TA3LoadAttrTemperature();
            TA3LoadAttrTemperature FA3LoadAttrTemperaturePlaneReinforcement = new TA3LoadAttrTemperature();
            TA3LoadAttrContraction FA3LoadAttrContractionMacroelement = new TA3LoadAttrContraction();
            TA3LoadAttrPrestressing FA3LoadAttrPrestressingBarReinforcement = new TA3LoadAttrPrestressing();
            TA3LoadAttrPrestressing FA3LoadAttrPrestressingCable = new TA3LoadAttrPrestressing();

            public override bool Add()
            {
                if (!base.Add())
                    return false;
                return true;
            }

            /// <summary>
            /// The stream holds the base topology data and a version integer, then a list of
            /// records ended by code -1; each record is a load case code, a data kind, the
            /// attribute record and a Boolean. For example the Int32 values 2 and the joint kind,
            /// followed by a support record, true and -1, fill FA3LoadAttrSupportJoint, set its
            /// flag and end the loop.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                // If the base record fails, nothing more is read and the result is false;
                // otherwise the method returns true whatever the records hold.
                if (!base.Read(ar))
                    return false;
                LVersion = ar.ReadVLI();
                // The first code is read before the loop, so a list that starts with -1 leaves
                // every attribute object and flag untouched.
                LoadCaseCode = (TATLoadCaseCode)ar.ReadInt32();

                // Each slot keeps one attribute, so a second record with the same kind and code
                // reads over the first one and its flag.
                while (LoadCaseCode != TATLoadCaseCode.lcc_None)
                {
                    DataKind = (TBsObject.TATDataKind)ar.ReadInt32();
                    // A data kind or code pair without a case here reads no attribute and no flag;
                    // the next Int32 in the stream is then taken as the following load case code.
                    switch (DataKind)
                    {
                        case TBsObject.TATDataKind.dk_Joint:
                            switch (LoadCaseCode)
                            {
                                case TATLoadCaseCode.lcc_Force:
                                    {
                                        // The attribute object consumes its own record, and the
                                        // Boolean stored right after it becomes this slot's flag.
                                        FA3LoadAttrForceJoint.Read(ar);
                                        FA3LoadAttrForceJointOK = ar.ReadBoolean();
                                        break;
                                    }
                                case TATLoadCaseCode.lcc_Support:
                                    {
                                        FA3LoadAttrSupportJoint.Read(ar);
                                        FA3LoadAttrSupportJointOK = ar.ReadBoolean();
                                        break;
                                    }
                                case TATLoadCaseCode.lcc_Deformation:
                                    {
                                        FA3LoadAttrDeformationJoint.Read(ar);
                                        FA3LoadAttrDeformationJointOK = ar.ReadBoolean();
                                        break;
                                    }
                            }
                            break;
                        // Line kinds accept the same three codes as joints: force, support and
                        // deformation.
                        case TBsObject.TATDataKind.dk_Line:
                            switch (LoadCaseCode)
                            {
                                case TATLoadCaseCode.lcc_Force:
                                    {
                                        FA3LoadAttrForceLine.Read(ar);
                                        FA3LoadAttrForceLineOK = ar.ReadBoolean();
                                        break;
                                    }
                                case TATLoadCaseCode.lcc_Support:
                                    {
                                        FA3LoadAttrSupportLine.Read(ar);
                                        FA3LoadAttrSupportLineOK = ar.ReadBoolean();
                                        break;
                                    }
                                case TATLoadCaseCode.lcc_Deformation:
                                    {
                                        FA3LoadAttrDeformationLine.Read(ar);
                                        FA3LoadAttrDeformationLineOK = ar.ReadBoolean();
                                        break;
                                    }
                            }
                            break;
                        // Surface kinds also take force, support and deformation, with the surface
                        // force attribute in place of the line one.
                        case TBsObject.TATDataKind.dk_Surface:
                            switch (LoadCaseCode)
                            {
                                case TATLoadCaseCode.lcc_Force:
                                    {
                                        FA3LoadAttrForceSurface.Read(ar);
                                        FA3LoadAttrForceSurfaceOK = ar.ReadBoolean();
                                        break;
                                    }
                                case TATLoadCaseCode.lcc_Support:
                                    {
                                        FA3LoadAttrSupportSurface.Read(ar);
                                        FA3LoadAttrSupportSurfaceOK = ar.ReadBoolean();
                                        break;
                                    }
                                case TATLoadCaseCode.lcc_Deformation:
                                    {
                                        FA3LoadAttrDeformationSurface.Read(ar);
                                        FA3LoadAttrDeformationSurfaceOK = ar.ReadBoolean();
                                        break;
                                    }
                            }
                            break;
                        // Macroelements take self weight, temperature and contraction; contraction
                        // is accepted for this kind only.
                        case TBsObject.TATDataKind.dk_Macroelement:
                            switch (LoadCaseCode)
                            {
                                case TATLoadCaseCode.lcc_SelfWeight:
                                    {
                                        FA3LoadAttrSelfWeightMacroelement.Read(ar);
                                        FA3LoadAttrSelfWeightMacroelementOK = ar.ReadBoolean();
                                        break;
                                    }
                                case TATLoadCaseCode.lcc_Temperature:
                                    {
                                        FA3LoadAttrTemperatureMacroelement.Read(ar);
                                        FA3LoadAttrTemperatureMacroelementOK = ar.ReadBoolean();
                                        break;
                                    }
                                case TATLoadCaseCode.lcc_Contraction:
                                    {
                                        FA3LoadAttrContractionMacroelement.Read(ar);
                                        FA3LoadAttrContractionMacroelementOK = ar.ReadBoolean();
                                        break;
                                    }

                            }
                            break;
                        // Bar reinforcement takes self weight, temperature and prestressing.
                        case TBsObject.TATDataKind.dk_BarReinforcement:

                            switch (LoadCaseCode)
                            {
                                case TATLoadCaseCode.lcc_SelfWeight:
                                    {
                                        FA3LoadAttrSelfWeightBarReinforcement.Read(ar);
                                        FA3LoadAttrSelfWeightBarReinforcementOK = ar.ReadBoolean();
                                        break;
                                    }
                                case TATLoadCaseCode.lcc_Temperature:
                                    {
                                        FA3LoadAttrTemperatureBarReinforcement.Read(ar);
                                        FA3LoadAttrTemperatureBarReinforcementOK = ar.ReadBoolean();
                                        break;
                                    }
                                case TATLoadCaseCode.lcc_Prestressing:
                                    {
                                        FA3LoadAttrPrestressingBarReinforcement.Read(ar);
                                        FA3LoadAttrPrestressingBarReinforcementOK = ar.ReadBoolean();
                                        break;
                                    }

                            }
                            break;
                        // Cables take the same three codes as bar reinforcement, each stored in
                        // its own cable slot.
                        case TBsObject.TATDataKind.dk_Cable:

                            switch (LoadCaseCode)
                            {
                                case TATLoadCaseCode.lcc_SelfWeight:
                                    {
                                        FA3LoadAttrSelfWeightCable.Read(ar);
                                        FA3LoadAttrSelfWeightCableOK = ar.ReadBoolean();
                                        break;
                                    }
                                case TATLoadCaseCode.lcc_Temperature:
                                    {
                                        FA3LoadAttrTemperatureCable.Read(ar);
                                        FA3LoadAttrTemperatureCableOK = ar.ReadBoolean();
                                        break;
                                    }
                                case TATLoadCaseCode.lcc_Prestressing:
                                    {
                                        FA3LoadAttrPrestressingCable.Read(ar);
                                        FA3LoadAttrPrestressingCableOK = ar.ReadBoolean();
                                        break;
                                    }

                            }
                            break;
                        // Plane reinforcement takes only self weight and temperature.
                        case TBsObject.TATDataKind.dk_PlaneReinforcement:
                            switch (LoadCaseCode)
                            {
                                case TATLoadCaseCode.lcc_SelfWeight:
                                    {
                                        FA3LoadAttrSelfWeightPlaneReinforcement.Read(ar);
                                        FA3LoadAttrSelfWeightPlaneReinforcementOK = ar.ReadBoolean();
                                        break;
                                    }
                                case TATLoadCaseCode.lcc_Temperature:
                                    {
                                        FA3LoadAttrTemperaturePlaneReinforcement.Read(ar);
                                        FA3LoadAttrTemperaturePlaneReinforcementOK = ar.ReadBoolean();
                                        break;
                                    }
                            }
                            break;
                    }
                    // The next code is read at the end of each pass, so the loop stops as soon as
                    // the stream gives -1.
                    LoadCaseCode = (TATLoadCaseCode)ar.ReadInt32();
                }

                return true;
            }
            /// <summary>
            /// With advanced true the node nests the base node and the version; with advanced false
            /// the base node is returned itself instead of being wrapped.
            /// </summary>
            public new TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem ret = new TreeItem() { Header = "TA3LoadData" };
                if (advanced)
                {
                    ret.Items.Add(base.GetTreeItem(advanced));
                    ret.Items.Add(GetTreeViewValue("LVersion", LVersion));
                }
                else
                {
                    ret = base.GetTreeItem(advanced);
                }
                return ret;
            }
            public override String ToString()
            {
                return base.ToString() + "TATConstructionState :\n" +
                    "LVersion = " + LVersion.ToString() + "\n"
                ;
            }
        }

        /// <summary>
        /// A property record holding a list of attribute entries; the list is read with a data
        /// attribute kind given by the caller.
        /// </summary>
        private class TA3Property : TBsObject
        {
            protected UInt32 Version;

            /// <summary>
            /// Created only in Read, so Add and GetTreeItem must come after Read; before it the
            /// field is null.
            /// </summary>
            public TBsFastObjectList FAttrList;//中身、アドレス
            //------------------------------------------------------------------
            public override bool Add(int Id)
            {
                if (!base.Add())
                    return false;
                FAttrList.Add(Id);
                return true;
            }
            /// <summary>
            /// The stream holds the base record, a version integer and then the attribute list,
            /// whose layout depends on DataKind.
            /// </summary>
            public virtual bool Read(FineBinaryReader ar, TBsObject.TATDataAttrKind DataKind)
            {
                base.Read(ar);
                Version = ar.ReadVLI();
                // A new list is made on each call, so calling Read again replaces the entries from
                // an earlier read instead of adding to them.
                FAttrList = new TBsFastObjectList();//中身、アドレス
                FAttrList.Read(ar, DataKind);
                return true;
            }
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem ret = new TreeItem() { Header = "TATBase" };
                if (advanced)
                {
                    ret.Items.Add(base.GetTreeItem(advanced));
                    ret.Items.Add(GetTreeViewValue("Version", Version));
                }
                // The attribute list node is appended in both modes, after the version details
                // when advanced is set.
                ret.Items.Add(FAttrList.GetTreeItem());
                return ret;
            }
            public override String ToString()
            {
                String ret = base.ToString();
                ret += "TATBase :\n" +
                    "Version = " + Version.ToString() + "\n" +
                    "FAttrList = " + FAttrList?.ToString() + "\n"
                ;
                return ret;
            }
        }

        /// <summary>
        /// Common attribute record: the base record, then a version integer and a used flag.
        /// </summary>
        private class TA3Attr : TBsObject
        {
            protected UInt32 Version;
            protected bool FUsed;
            /// <summary>
            /// The load case id is not used; the method returns true without changing any state.
            /// </summary>
            public override bool Add(int LoadCaseId)
            {
                //* 戻り値 - OK なら true です.
                return true;
            }
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                Version = ar.ReadVLI();
                FUsed = ar.ReadBoolean();
                return true;

            }
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem ret = new TreeItem() { Header = "TA3Property" };
                if (advanced)
                {
                    ret.Items.Add(base.GetTreeItem(advanced));
                    ret.Items.Add(GetTreeViewValue("Version", Version));
                }

                // FUsed is listed in both modes, while the version is listed only in advanced
                // mode.
                ret.Items.Add(GetTreeViewValue("FUsed", FUsed));
                return ret;
            }
            public override String ToString()
            {
                String ret = base.ToString();
                ret += "TATBase :\n" +
                    "Version = " + Version.ToString() + "\n" +
                    "FUsed = " + FUsed.ToString() + "\n"
                ;
                return ret;
            }
        }

        /// <summary>
        /// TA3FastDoubleVector もしくは TA3FastIntegerVector        ..
        /// </summary>
        private class TBsFastVector : TBsObject
        {
            /// <summary>
            /// These are filled from the header that Read takes before the items.
            /// </summary>
            protected UInt32 ItemVersion;
            protected UInt32 StoredItemSize;
            /// <summary>
            /// Public so callers can see how many items Read consumed; Items has exactly this many
            /// entries after Read.
            /// </summary>
            public UInt32 Count;
            /// <summary>
            /// Each entry is a point; entries whose stored size is not 16 stay at the zero point
            /// they were created with.
            /// </summary>
            TXYPt[] Items;
            /// <summary>
            /// The first variable-length integer is read and discarded, but it still has to be
            /// consumed to keep the stream aligned. Each item then takes its stored size, and only an
            /// item of two doubles is read as a TXYPt.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                ar.ReadVLI();
                ItemVersion = ar.ReadVLI();
                StoredItemSize = ar.ReadVLI();
                Count = ar.ReadVLI();
                List<TXYPt> points = new List<TXYPt>();
                for (UInt32 i = 0; i < Count; i++)
                {
                    TXYPt pt = new TXYPt(0, 0, 0);
                    // For example StoredItemSize 8 and Count 3 skip 24 bytes and leave Items with
                    // three zero points, while size 16 and Count 2 read two points.
                    if (StoredItemSize == 16) pt.Read(ar); else ar.ReadBytes((int)StoredItemSize);
                    points.Add(pt);
                }
                Items = points.ToArray();
                return true;

            }
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem ret = new TreeItem() { Header = "TA3Property" };
                if (advanced)
                {
                    ret.Items.Add(base.GetTreeItem(advanced));
                    ret.Items.Add(GetTreeViewValue("ItemVersion", ItemVersion));
                }
                return ret;
            }
            public override String ToString()
            {
                String ret = base.ToString();
                ret += "TATBase :\n" +
                    "ItemVersion = " + ItemVersion.ToString() + "\n"
                ;
                return ret;
            }
        }

        /// <summary>
        /// Reads exactly the same layout as its base, so integer vectors go through the same
        /// size-based item handling as point vectors.
        /// </summary>
        private class TBsFastIntegerVector : TBsFastVector
        {
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                return true;

            }
            /// <summary>
            /// Hides the base GetTreeItem; in advanced mode its node nests the base vector node,
            /// which holds the item version.
            /// </summary>
            public new TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem ret = new TreeItem() { Header = "TA3Property" };
                if (advanced)
                {
                    ret.Items.Add(base.GetTreeItem(advanced));
                }
                return ret;
            }
            public override String ToString()
            {
                String ret = base.ToString();
                return ret;
            }
        }

        /// <summary>
        /// 標準属性における材料一覧のプロパティ
        /// </summary>
        private class TA3MacroelementStandardMaterial
        {
            /// <summary>
            /// Version of this material record; below 2 the stored composite rate uses the older 0
            /// to 1 scale.
            /// </summary>
            protected UInt32 LVersion;
            private int Material;               //!< 材料番号
            private double Part;                //!< 複合率[%]
            private TA3CoordinateSystemType FCoordSystemType;
            private int FUserCoordSystem;
            enum TA3MaterialDirection { a3md_X, a3md_Y, a3md_Z, a3md_Other };
            private TA3MaterialDirection Direction;
            /// <summary>
            /// Created once with the object so Read can fill it in place.
            /// </summary>
            private TXYZPt Orientation = new TXYZPt(0, 0, 0);
            private int CCID;
            /// <summary>
            /// Reads the record in a fixed order: version, material number, composite rate,
            /// coordinate system type, an optional user system number, direction, orientation and
            /// an integer id. The optional number is present only for cst_User.
            /// </summary>
            public bool Read(FineBinaryReader ar, TBsObject.TATDataKind _DataKind = TBsObject.TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode FCode = TATLoadCase.TATLoadCaseCode.lcc_None)
            {
                LVersion = ar.ReadVLI();
                Material = ar.ReadInt32();
                Part = ar.ReadDouble();
                // Old records keep the rate as a fraction; for example a stored 0.35 with version
                // 1 becomes 35, while the same value with version 2 stays 0.35.
                if (LVersion < 2)
                {
                    //修正前の複合率は,1-ModifyRate[1/100](0.0〜1.0)の範囲．
                    Part *= 100;
                }
                FCoordSystemType = (TA3CoordinateSystemType)ar.ReadUInt32();
                if (FCoordSystemType == TA3CoordinateSystemType.cst_User)
                    FUserCoordSystem = ar.ReadInt32();
                else
                    FUserCoordSystem = 0;
                // Read as an Int32 and cast, so values 0 to 3 map to X, Y, Z and Other, and any
                // other number becomes an unnamed direction.
                Direction = (TA3MaterialDirection)ar.ReadInt32();
                Orientation.Read(ar);
                CCID = ar.ReadInt32();
                return true;
            }
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem ret = new TreeItem() { Header = "TA3Property" };
                if (advanced)
                {
                    ret.Items.Add(GetTreeViewValue("Version", LVersion));
                }
                return ret;
            }
            /// <summary>
            /// The class has no explicit base, so base.ToString() here gives the type's full name
            /// before the version text.
            /// </summary>
            public override String ToString()
            {
                String ret = base.ToString();
                ret += "TATBase :\n" +
                    "Version = " + LVersion.ToString() + "\n"
                ;
                return ret;
            }
        }

        /// <summary>
        /// 板属性において, 基本層の材料物性を表します.
        /// </summary>
        private class TA3MacroelementPlateBasicLayer
        {

            /// <summary>
            /// Version of this layer record; it decides whether the rate is rescaled in Read.
            /// </summary>
            protected UInt32 LVersion;
            public int Material;             //!< 材料番号
            double Part;             //!< 複合率[%]
            /// <summary>
            /// The record holds only a version, a material number and a composite rate, read in
            /// that order.
            /// </summary>
            public bool Read(FineBinaryReader ar, TBsObject.TATDataKind _DataKind = TBsObject.TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode FCode = TATLoadCase.TATLoadCaseCode.lcc_None)
            {
                LVersion = ar.ReadVLI();
                Material = ar.ReadInt32();
                Part = ar.ReadDouble();
                // For example a stored rate of 0.8 in a version 1 record becomes 80; records of
                // version 2 or later keep the stored value.
                if (LVersion < 2)
                {
                    //修正前の複合率は,1-ModifyRate[1/100](0.0〜1.0)の範囲．
                    Part *= 100;
                }
                return true;
            }
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem ret = new TreeItem() { Header = "TA3Property" };
                if (advanced)
                {
                    ret.Items.Add(GetTreeViewValue("Version", LVersion));
                }
                return ret;
            }
            public override String ToString()
            {
                String ret = base.ToString();
                ret += "TATBase :\n" +
                    "Version = " + LVersion.ToString() + "\n"
                ;
                return ret;
            }
        }
        /// <summary>
        ///  板属性において, 補強層の材料物性を表します.
        /// </summary>
        private partial class TA3MacroelementPlateReinforcementLayer
        {
            /// <summary>
            /// Only the fields are declared in this class body; each holds one value of a
            /// reinforcement layer.
            /// </summary>
            protected UInt32 LVersion;
            private int Material;       //!< 材料番号
            private double Area;        //!< 鉄筋量[cm2]
            private TA3MacroelementPlateReinforcementLayerType ReinforcementLayerType;
            private double Distance;               //の距離[cm]
            private double RotationAngleDeg;        //の角度[度]
            private int CCID;
        }


    }
}
