/*
 * Reads a nested binary project description of load cases, construction states, calculation steps
 * and materials, and turns load cases and materials into preprocessor objects. Every Read method
 * calls its base Read first, so the stream layout nests from the most basic class to the most
 * derived one. TATLoadCase.Read registers an AmLoadCase in DataCenter while it reads. Material
 * classes build a Material from a template and push their read values into it before adding it to
 * DataCenter. GetTreeItem and ToString only present the values already read.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Finalization;
using AtenaStudio.Preprocessor.Data.Generators;
using AtenaStudio.Preprocessor.Data.Geometry;
using AtenaStudio.Preprocessor.Data.Loads;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Objects;
using AtenaStudio.Preprocessor.Data.Pr2Cpl;
using AtenaStudio.Preprocessor.Data.References;
using AtenaStudio.Preprocessor.Data.Repair;
using AtenaStudio.Preprocessor.Data.Settings;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using GeometryLibrary.Geometry;
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Controls;

namespace WelmeTec
{
    internal partial class Program
    {
        public partial class TATLoadCase : TATBase
        {
            /// <summary>
            /// Codes are stored as Int32 in the stream and cast directly; the named members take
            /// the implicit values 0 to 6 in declaration order, and lcc_None is -1.
            /// </summary>
            public enum TATLoadCaseCode
            {
                lcc_SelfWeight,
                lcc_Force,
                lcc_Support,
                lcc_Deformation,
                lcc_Temperature,
                lcc_Contraction,
                lcc_Prestressing,
                lcc_None = -1
            }

            /// <summary>
            /// Maps the stored code onto the analytic-model load type. Temperature becomes
            /// LoadType.Thermal, and any other value, including lcc_None or an out-of-range cast
            /// such as 9, falls to LoadType.Unknown.
            /// </summary>
            private LoadType GetLoadType()
            {
                switch (FCode)
                {
                    case TATLoadCaseCode.lcc_SelfWeight: return LoadType.SelfWeight;
                    case TATLoadCaseCode.lcc_Support: return LoadType.Support;
                    case TATLoadCaseCode.lcc_Force: return LoadType.Force;
                    case TATLoadCaseCode.lcc_Deformation: return LoadType.Deformation;
                    case TATLoadCaseCode.lcc_Temperature: return LoadType.Thermal;
                    case TATLoadCaseCode.lcc_Contraction: return LoadType.Contraction;
                    case TATLoadCaseCode.lcc_Prestressing: return LoadType.Prestressing;
                    default: return LoadType.Unknown;
                }
            }

            /// <summary>
            /// Picks a load category for each code. SelfWeight maps to Permanent, Force to
            /// Variable, Temperature to Environmental and Prestressing to Accidental. Support,
            /// Deformation, Contraction and any unlisted value map to Undefined.
            /// </summary>
            private LoadCategory GetLoadCategory()
            {
                switch (FCode)
                {
                    case TATLoadCaseCode.lcc_SelfWeight: return LoadCategory.Permanent;
                    case TATLoadCaseCode.lcc_Force: return LoadCategory.Variable;
                    case TATLoadCaseCode.lcc_Support: return LoadCategory.Undefined;
                    case TATLoadCaseCode.lcc_Deformation: return LoadCategory.Undefined;
                    case TATLoadCaseCode.lcc_Temperature: return LoadCategory.Environmental;
                    case TATLoadCaseCode.lcc_Contraction: return LoadCategory.Undefined;
                    case TATLoadCaseCode.lcc_Prestressing: return LoadCategory.Accidental;
                    default: return LoadCategory.Undefined;
                }
            }
            /// <summary>
            /// Adds nothing of its own and passes on the base result, so a failed base Add stops
            /// derived Add overrides before they do their own work.
            /// </summary>
            public override bool Add()
            {
                if (!base.Add())
                    return false;
                return true;
            }

            /// <summary>
            /// Field order must match the stream: base record, version, code, name, coefficient,
            /// maximum load, then an optional flag. Reading also has a side effect: each call
            /// creates and registers one AmLoadCase in DataCenter.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                // The record version decides whether the self-acting flag is present in the
                // stream.
                bd = ar.ReadVLI();
                FCode = (TATLoadCaseCode)ar.ReadInt32();
                FName = ar.ReadString();
                FCoefficient = ar.ReadDouble();
                FMaxLoad = ar.ReadDouble();
                // Only versions above 1 store the flag. For example, with bd = 1 no boolean is
                // consumed and FNameSelfActing is forced to false, so the next read starts at the
                // following field.
                if (bd > 1)
                    FNameSelfActing = ar.ReadBoolean();
                else
                    FNameSelfActing = false;

                // Type and category are derived from FCode through the two mapping methods, so
                // FCode must already be read at this point.
                AtenaStudio.Preprocessor.Data.AnalyticModel.AmLoadCase amLoadCase = new AtenaStudio.Preprocessor.Data.AnalyticModel.AmLoadCase(true) { LoadType = GetLoadType(), LoadCategory = GetLoadCategory() };
                // A suffix marks imported cases; a stored name "Dead" becomes "Dead Imported".
                amLoadCase.Name = $"{FName} Imported";
                amLoadCase.Multiplier = FCoefficient;
                amLoadCase.AutomaticName = FNameSelfActing;
                // ImportedId keeps the source record number, which ties the new load case back to
                // this record.
                amLoadCase.ImportedId = FNumber;
                AtenaStudio.Preprocessor.Data.AnalyticModel.AmLoadCase instance = amLoadCase;
                // Registration happens inside Read, so reading the same record again calls Add
                // with a second AmLoadCase.
                DataCenter.Instance.AmLoadCases.Add(instance, true);
                return true;
            }

            /// <summary>
            /// In advanced mode the base node and version come first, ahead of the always-shown
            /// characteristic values.
            /// </summary>
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem item = new TreeItem() { Header = "Characteristics" };
                if (advanced)
                {
                    item.Items.Add(base.GetTreeItem(advanced));
                    item.Items.Add(GetTreeViewValue("LVersion", bd));
                }

                item.Items.Add(GetTreeViewValue("FCode", FCode));
                item.Items.Add(GetTreeViewValue("FName", FName));
                item.Items.Add(GetTreeViewValue("FCoefficient", FCoefficient));
                item.Items.Add(GetTreeViewValue("FMaxLoad", FMaxLoad));
                item.Items.Add(GetTreeViewValue("FNameSelfActing", FNameSelfActing));
                return item;
            }
            public override string ToString()
            {
                string s = base.ToString();
                s += "TA3LoadCase :\n" +
                    "LVersion = " + bd.ToString() + "\n" +
                    "FCode = " + FCode.ToString() + "\n" +
                    "FName = " + FName + "\n" +
                    "FCoefficient = " + FCoefficient.ToString() + "\n" +
                    "FMaxLoad = " + FMaxLoad.ToString() + "\n" +
                    "FNameSelfActing = " + FNameSelfActing.ToString() + "\n";
                return s;
            }
        }

        /// <summary>
        /// Extends a load case with a list of load objects and a self-weight direction that follow
        /// the base load-case fields in the stream.
        /// </summary>
        private class TA3LoadCase : TATLoadCase
        {
            protected uint LVersion;
            /// <summary>
            /// Assigned only in Read, so Add and GetTreeItem depend on Read having run first on
            /// this instance.
            /// </summary>
            protected TA3LoadObjectList LoadObjectList;
            private TXYZPt FSelfWeightDirection;
            /// <summary>
            /// Runs the base Add first and then registers the load objects under this case's
            /// FNumber. The first failing step makes the whole Add return false.
            /// </summary>
            public override bool Add()
            {
                if (!base.Add())
                    return false;
                if (!LoadObjectList.Add(FNumber))
                    return false;
                return true;
            }

            public override bool Read(FineBinaryReader ar)
            {
                // The base Read already registered the AmLoadCase before the load objects below
                // are read.
                base.Read(ar);

                LVersion = ar.ReadVLI();

                LoadObjectList = new Program.TA3LoadObjectList();
                // Load objects form a list ended by a dk_None marker. Each pass reads the kind,
                // and a kind other than dk_None is followed by its object data; the stream must
                // contain the marker, or reading runs past the list.
                TATDataKind kind = (TATDataKind)ar.ReadInt32();
                while (kind != TATDataKind.dk_None)
                {
                    // FCode is passed along so that each load object is read in the context of
                    // this case's load code.
                    LoadObjectList.Read(ar, TATDataAttrKind.dk_A3PropertyLoad, true, kind, FCode);
                    kind = (TATDataKind)ar.ReadInt32();
                }
                // The direction is created at the origin and then overwritten from the stream, so
                // it holds a value even before its own Read returns.
                FSelfWeightDirection = new TXYZPt(0, 0, 0);
                FSelfWeightDirection.Read(ar);

                return true;
            }

            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem item = new TreeItem() { Header = FName };
                item.Items.Add(base.GetTreeItem(advanced));
                if (advanced)
                {
                    item.Items.Add(GetTreeViewValue("LVersion", LVersion));
                }
                item.Items.Add(LoadObjectList.GetTreeItem());
                item.Items.Add(GetTreeViewValue("FSelfWeightDirection", FSelfWeightDirection));
                return item;
            }

            public override string ToString()
            {
                return base.ToString() + "TA3LoadCase :\n"
                    + "LVersion = " + LVersion.ToString() + "\n";
            }

        }

        /// <summary>
        /// Holds only a version and a name after the base record.
        /// </summary>
        private class TATConstructionState : TATBase
        {
            protected uint LVersion;
            public string FName;
            public override bool Add()
            {
                if (!base.Add())
                    return false;
                return true;
            }

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                LVersion = ar.ReadVLI();
                FName = ar.ReadString();

                return true;
            }

            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem item = new TreeItem() { Header = FName };
                if (advanced)
                {
                    item.Items.Add(base.GetTreeItem(advanced));
                    item.Items.Add(GetTreeViewValue("LVersion", LVersion));
                }
                item.Items.Add(GetTreeViewValue("FName", FName));
                return item;
            }

            public override string ToString()
            {
                string s = base.ToString();
                s += "TATConstructionState :\n" +
                    "LVersion = " + LVersion.ToString() + "\n" +
                    "FName = " + FName + "\n";
                return s;
            }

        }

        /// <summary>
        /// Reads a calculation step: its referenced load cases, then integer references to a
        /// construction state and a calculation parameter, then a coefficient.
        /// </summary>
        private class TATCalculationStep : TATBase
        {

            protected uint LVersion;
            /// <summary>
            /// Created at declaration, so Read can fill it directly without a null check.
            /// </summary>
            public TBsFastObjectList FLoadCases = new TBsFastObjectList();

            public int FConstructionState;
            public int FCalculationParameter;
            public double FCoefficient;

            public override bool Add()
            {
                if (!base.Add())
                    return false;
                return true;
            }

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                LVersion = ar.ReadVLI();
                // No data kind or load code is given here, so the list reads its entries without a
                // typed lead-in kind or load-case context.
                FLoadCases.Read(ar, TATDataAttrKind.dk_A3PropertyLoad, true, TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode.lcc_None);
                FConstructionState = ar.ReadInt32();
                FCalculationParameter = ar.ReadInt32();
                FCoefficient = ar.ReadDouble();

                return true;
            }

            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem item = new TreeItem() { Header = "TATCalculationStep" };
                if (advanced)
                {
                    item.Items.Add(base.GetTreeItem(advanced));
                    item.Items.Add(GetTreeViewValue("LVersion", LVersion));
                }
                return item;
            }

            public override string ToString()
            {
                return base.ToString() + "TATConstructionState :\n"
                    + "LVersion = " + LVersion.ToString() + "\n";
            }
        }

        /// <summary>
        /// Root of the material record chain: every material record starts with a 16-bit signature
        /// and a variable-length version.
        /// </summary>
        private class TBsComObject
        {
            protected uint Version;

            private Int16 Signature;

            /// <summary>
            /// Consumes exactly the signature and version, leaving the stream at the first field of
            /// the derived class.
            /// </summary>
            public virtual bool Read(FineBinaryReader ar)
            {
                Signature = ar.ReadInt16();
                Version = ar.ReadVLI();
                return true;
            }

            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem item = new TreeItem() { Header = "TATMaterial" };
                if (advanced)
                {
                    item.Items.Add(GetTreeViewValue("LVersion", Version));
                }
                return item;
            }

            public override string ToString()
            {
                return "TATConstructionState :\n"
                    + "LVersion = " + Version.ToString() + "\n";
            }
        }

        /// <summary>
        /// Adds a material version and a name on top of the common header, and turns a read record
        /// into a templated Material registered in DataCenter.
        /// </summary>
        private class TATMaterial : TBsComObject
        {
            protected uint MaterialVersion;

            public string FName;

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                MaterialVersion = ar.ReadVLI();
                FName = ar.ReadString();
                return true;
            }

            /// <summary>
            /// Picks a template generator in two passes, creates a Material from it named after
            /// FName, and tags it with ID. An empty prototype means any prototype matches.
            /// </summary>
            public Material? CreateMaterial(int ID, MaterialType materialType, string prototype = "")
            {

                // Templates are loaded before the search so that MaterialGenerators is filled when
                // it is queried.
                TemplatesManager.LoadMaterialTemplates();
                var generator = TemplatesManager.MaterialGenerators
                    .Where(g =>
                    {
                        if (prototype == "" || g.Prototype == prototype)
                        {
                            if (g.ParentObject.Type == materialType)
                            {
                                if (g.ParentObject.AnalysisTypes.Contains(PreProject.Instance.AnalysisType))
                                {
                                    // First pass: besides prototype, material type and current
                                    // analysis type, the generator name must also equal
                                    // ActiveState.LastCode.
                                    return g.Name == ActiveState.LastCode;
                                }
                            }
                        }
                        return false;
                    })
                    .OrderBy(g => (-g.DisplayPriority))
                    .FirstOrDefault();

                // Second pass: the same filters without the LastCode match, so some generator of
                // the right type and analysis is still found.
                if (generator == null)
                {
                    generator = TemplatesManager.MaterialGenerators
                    .Where(g =>
                    {
                        if (prototype == "" || g.Prototype == prototype)
                        {
                            if (g.ParentObject.Type == materialType)
                            {
                                return g.ParentObject.AnalysisTypes.Contains(PreProject.Instance.AnalysisType);
                            }
                        }
                        return false;
                    })
                    .OrderBy(g => (-g.DisplayPriority))
                    .FirstOrDefault();
                }

                // If no generator matches in either pass, generator is null at this point and null
                // is returned to the caller.
                if (generator == null) return null;
                // With no prototype requested, the chosen generator's own prototype is used, so
                // the template lookup below always gets a concrete prototype.
                if(prototype == "" )
                    prototype = generator.Prototype;
                Material? material = TemplatesManager.CreateFromTemplate<Material>(FName, prototype, generator.Name);
                if (material == null) return null;
                material.ImportedId = ID;
                // The new material becomes the active templated object before its on-change
                // functions run, and this order is kept.
                ActiveState.TemplatedObject = material;
                material.ExecuteOnChangeFunctions();
                return material;
            }
            /// <summary>
            /// Translates the stored type name into a MaterialType. Both cementitious names map to
            /// Nonlinear3DCementitious and "Spring" maps to SpringPlasticity.
            /// </summary>
            public void AddMaterial(int ID, string type, AtenaStudio.Preprocessor.Data.Materials.Material? material = null)
            {
                AtenaStudio.Preprocessor.Data.Materials.MaterialType materialType;
                switch (type)
                {
                    case "Elastic":
                        materialType = AtenaStudio.Preprocessor.Data.Materials.MaterialType.Elastic;
                        break;
                    case "CC3DNonLinCementitious2":
                        materialType = AtenaStudio.Preprocessor.Data.Materials.MaterialType.Nonlinear3DCementitious;
                        break;
                    case "Cementitious2_User":
                        materialType = AtenaStudio.Preprocessor.Data.Materials.MaterialType.Nonlinear3DCementitious;
                        break;
                    case "Steel":
                        materialType = AtenaStudio.Preprocessor.Data.Materials.MaterialType.Steel;
                        break;
                    case "Reinforcement":
                        materialType = AtenaStudio.Preprocessor.Data.Materials.MaterialType.Reinforcement;
                        break;
                    case "Interface":
                        materialType = AtenaStudio.Preprocessor.Data.Materials.MaterialType.Interface;
                        break;
                    case "Spring":
                        materialType = AtenaStudio.Preprocessor.Data.Materials.MaterialType.SpringPlasticity;
                        break;

                    // An unrecognised type name returns without creating or adding anything, so
                    // such records produce no material.
                    default:
                        return;
                }
                AddMaterial(ID, materialType, material);
            }

            /// <summary>
            /// When no material is supplied, one is built from the templates for this ID and type.
            /// The result is then added to DataCenter's materials.
            /// </summary>
            public void AddMaterial(int ID, AtenaStudio.Preprocessor.Data.Materials.MaterialType materialType, AtenaStudio.Preprocessor.Data.Materials.Material? material = null)
            {
                if (material == null)
                {
                    material = CreateMaterial(ID, materialType);
                }
                DataCenter.Instance.Materials.Add(material, true);
            }

            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem item = new TreeItem() { Header = FName };
                if (advanced)
                {
                    item.Items.Add(base.GetTreeItem(advanced));
                    item.Items.Add(GetTreeViewValue("LVersion", MaterialVersion));
                }
                return item;
            }

            public override string ToString()
            {
                return base.ToString() + "TATConstructionState :\n"
                    + "LVersion = " + MaterialVersion.ToString() + "\n";
            }
        }

        /// <summary>
        /// Adds no fields of its own; Read simply defers to the base vector.
        /// </summary>
        private class TBsFastVectorWithPrecision : TBsFastVector
        {
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                return true;
            }

            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem item = new TreeItem() { Header = "TA3Property" };
                if (advanced)
                {
                    item.Items.Add(base.GetTreeItem(advanced));
                }
                return item;
            }

            public override string ToString()
            {
                return base.ToString();
            }
        }

        /// <summary>
        /// Adds no fields either; point vectors read exactly like the base vector.
        /// </summary>
        private class TBsFastXYPtVector : TBsFastVectorWithPrecision
        {
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                return true;
            }

            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem item = new TreeItem() { Header = "TA3Property" };
                if (advanced)
                {
                    item.Items.Add(base.GetTreeItem(advanced));
                }
                return item;
            }

            public override string ToString()
            {
                return base.ToString();
            }
        }

        /// <summary>
        /// A material function record: base object, version, then a vector of XY points read
        /// through TBsFastXYPtVector.
        /// </summary>
        private class TATMaterialFunctionAdapter : TBsObject
        {
            /// <summary>
            /// Created at declaration because Read fills it in place.
            /// </summary>
            private TBsFastXYPtVector FXYPtVector = new Program.TBsFastXYPtVector();
            protected uint LVersion;
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                LVersion = ar.ReadVLI();
                FXYPtVector.Read(ar);
                return true;
            }

            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem item = new TreeItem() { Header = "TATMaterial" };
                if (advanced)
                {
                    item.Items.Add(base.GetTreeItem(advanced));
                    item.Items.Add(GetTreeViewValue("LVersion", LVersion));
                }
                else
                {
                    // In simple mode the base node replaces the new one, so the header comes from
                    // the base class.
                    item = base.GetTreeItem(advanced);
                }
                return item;
            }

            public override string ToString()
            {
                return base.ToString() + "TATConstructionState :\n"
                    + "LVersion = " + LVersion.ToString() + "\n";
            }
        }

        /// <summary>
        /// Fixed-layout record: a 32-bit size followed by one double.
        /// </summary>
        private class TCCGenerMaterialRecord1
        {

            private uint Size;
            private double Rcu;
            public bool Read(FineBinaryReader ar)
            {
                // Fields are read in stream order with no check of Size against the bytes actually
                // consumed.
                Size = ar.ReadUInt32();
                Rcu = ar.ReadDouble();
                return true;
            }

            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem item = new TreeItem() { Header = "TCCGenerMaterialRecord1" };
                if (advanced)
                {
                    item.Items.Add(GetTreeViewValue("Size", Size));
                }
                item.Items.Add(GetTreeViewValue("Size", Size));
                item.Items.Add(GetTreeViewValue("Rcu", Rcu));
                return item;
            }

            public override string ToString()
            {
                string s = base.ToString();
                s += "TCCGenerMaterialRecord1 :\n" +
                    "Size = " + Size.ToString() + "\n" +
                    "Rcu = " + Rcu.ToString() + "\n";
                return s;
            }
        }

        /// <summary>
        /// Fixed-layout record: a 32-bit size followed by four doubles, read in order E, Mu, Phi,
        /// C.
        /// </summary>
        private class TCCGenerMaterialRecord2
        {

            private uint Size;
            private double E;
            private double Mu;
            private double Phi;
            private double C;

            public bool Read(FineBinaryReader ar)
            {
                Size = ar.ReadUInt32();
                E = ar.ReadDouble();
                Mu = ar.ReadDouble();
                Phi = ar.ReadDouble();
                C = ar.ReadDouble();
                return true;
            }

            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem item = new TreeItem() { Header = "TCCGenerMaterialRecord1" };
                if (advanced)
                {
                    item.Items.Add(GetTreeViewValue("Size", Size));
                }
                item.Items.Add(GetTreeViewValue("E", E));
                item.Items.Add(GetTreeViewValue("Mu", Mu));
                item.Items.Add(GetTreeViewValue("Phi", Phi));
                item.Items.Add(GetTreeViewValue("C", C));
                return item;
            }

            public override string ToString()
            {
                string s = base.ToString();
                s += "TCCGenerMaterialRecord1 :\n" +
                    "Size = " + Size.ToString() + "\n" +
                    "E = " + E.ToString() + "\n" +
                    "Mu = " + Mu.ToString() + "\n" +
                    "Phi = " + Phi.ToString() + "\n" +
                    "C = " + C.ToString() + "\n";
                return s;
            }
        }

        /// <summary>
        /// Fixed-layout record mixing doubles with enum codes stored as UInt32.
        /// </summary>
        private class TCCGenerMaterialRecord3
        {
            /// <summary>
            /// Every enum here starts at 1, so a stored 0 casts to a value with no named member and
            /// prints as its number.
            /// </summary>
            private enum TCCMaterialReinforcementBondGenerator
            {
                ccmrbg_Bigaj = 1,
                ccmrbg_CEBFIB,
                ccmrbg_User,
            };

            private enum TCCMaterialReinforcementBondType
            {
                ccmrbt_Ribbed = 1,
                ccmrbt_SmoothCold,
                ccmrbt_SmoothHot,
            };

            private enum TCCMaterialReinforcementBondCord
            {
                ccmrbc_NotClipped = 1,
                ccmrbc_Clipped
            }

            private enum TCCMaterialReinforcementBondCohesion
            {
                ccmrbch_Best = 1,
                ccmrbch_Good,
                ccmrbch_Bad
            }

            private uint Size;
            private TCCMaterialReinforcementBondGenerator BondGenerator;
            private double Rcu;
            private double Diameter;
            private TCCMaterialReinforcementBondType BondType;
            private TCCMaterialReinforcementBondCord BondCord;
            private TCCMaterialReinforcementBondCohesion BondCohesion;
            public bool Read(FineBinaryReader ar)
            {
                Size = ar.ReadUInt32();
                // Each enum code is read as UInt32 and cast, so unknown values are kept as they
                // are rather than rejected.
                BondGenerator = (TCCMaterialReinforcementBondGenerator)ar.ReadUInt32();
                Rcu = ar.ReadDouble();
                Diameter = ar.ReadDouble();
                BondType = (TCCMaterialReinforcementBondType)ar.ReadUInt32();
                BondCord = (TCCMaterialReinforcementBondCord)ar.ReadUInt32();
                BondCohesion = (TCCMaterialReinforcementBondCohesion)ar.ReadUInt32();
                return true;
            }

            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem item = new TreeItem() { Header = "TCCGenerMaterialRecord1" };
                if (advanced)
                {
                    item.Items.Add(GetTreeViewValue("Size", Size));
                }
                item.Items.Add(GetTreeViewValue("BondGenerator", BondGenerator));
                item.Items.Add(GetTreeViewValue("Rcu", Rcu));
                item.Items.Add(GetTreeViewValue("Diameter", Diameter));
                item.Items.Add(GetTreeViewValue("BondType", BondType));
                item.Items.Add(GetTreeViewValue("BondCord", BondCord));
                item.Items.Add(GetTreeViewValue("BondCohesion", BondCohesion));
                return item;
            }

            public override string ToString()
            {
                string s = base.ToString();
                s += "TCCGenerMaterialRecord1 :\n" +
                    "Size = " + Size.ToString() + "\n" +
                    "BondGenerator = " + BondGenerator.ToString() + "\n" +
                    "Diameter = " + Diameter.ToString() + "\n" +
                    "BondType = " + BondType.ToString() + "\n" +
                    "BondCord = " + BondCord.ToString() + "\n" +
                    "BondCohesion = " + BondCohesion.ToString() + "\n";
                return s;
            }
        }

        /// <summary>
        /// Adds the elastic basics, E, Mu, Rho and Alpha, after the TATMaterial fields and writes
        /// them into a supplied Material.
        /// </summary>
        private class TATMaterialBasicParam : TATMaterial
        {

            protected uint ParamVersion;
            public double FE;

            public double FMu;

            public double FRho;

            public double FAlpha;

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                // These four doubles follow the version in this fixed order, and the order must
                // match the stream.
                ParamVersion = ar.ReadVLI();
                FE = ar.ReadDouble();
                FMu = ar.ReadDouble();
                FRho = ar.ReadDouble();
                FAlpha = ar.ReadDouble();

                return true;
            }

            /// <summary>
            /// Unlike the base overload, a null material returns at once without creating or adding
            /// anything; only a supplied material gets values and is passed on.
            /// </summary>
            public void AddMaterial(int ID, string type, AtenaStudio.Preprocessor.Data.Materials.Material? material = null)
            {
                if (material == null)
                {
                    return;
                }
                // Reinforcement materials name their modulus parameter differently, so the
                // parameter name is chosen from the runtime type.
                string nameE = material is ReinforcementMaterial ? "Young's modulus E_s" : "Young's modulus";
                // E is scaled by 1E6 before it is stored; a stored FE of 30000 becomes 3.0E10.
                SetValue(material, nameE, FE * 1E6);
                SetValue(material, "Poisson's ratio", FMu);
                // Density is scaled by 100000; a stored FRho of 0.023 becomes 2300.
                SetValue(material, "Rho density", FRho * 100000);
                SetValue(material, "Thermal expansion", FAlpha);

                // Continues into TATMaterial.AddMaterial, which maps the type name and adds the
                // material to DataCenter, or drops it for an unknown name.
                base.AddMaterial(ID, type, material);
            }

            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem item = new TreeItem() { Header = "TATMaterial" };
                if (advanced)
                {
                    item.Items.Add(base.GetTreeItem(advanced));
                    item.Items.Add(GetTreeViewValue("LVersion", ParamVersion));
                }
                else
                {
                    // In simple mode the base TATMaterial node, headed by FName, receives the four
                    // values added below.
                    item = base.GetTreeItem(advanced);
                }
                item.Items.Add(GetTreeViewValue("FE", FE));
                item.Items.Add(GetTreeViewValue("FMu", FMu));
                item.Items.Add(GetTreeViewValue("FRho", FRho));
                item.Items.Add(GetTreeViewValue("FAlpha", FAlpha));
                return item;
            }

            public override string ToString()
            {
                return base.ToString() + "TATConstructionState :\n"
                    + "LVersion = " + ParamVersion.ToString() + "\n";
            }
        }

        private partial class TATMaterial3DCementitiousBasic : TATMaterialBasicParam
        {
            /// <summary>
            /// Cementitious parameters on top of the basic elastic set.
            /// </summary>
            protected uint LVersion;


            private double FFt;
            private double FFc;
            private bool FPlaneStrain;
            private double FGf;
            private double FWd;
            private double FEpsCP;
            private double FFc0;
            private double FExc;
            private double FBeta;
            private double FFixed;

            private int FNumRadialCracks;

            private bool FSMaxInput;
            private double FSMaxValue;
            private bool FCtsInput;
            private double FCtsValue;
            private bool FUnloadingInput;
            private double FUnloadingValue;
            private double FCompC;
            private double FShearFactor;
            private bool FAggregateInterlockMCF;
            private double FAggregateSize;

            /// <summary>
            /// Always builds a Nonlinear3DCementitious material, whatever the type text says. It
            /// fills the cementitious parameters and hands the material to the basic-parameter
            /// overload, which adds E, Mu, Rho and Alpha and then registers it when the type name
            /// is known.
            /// </summary>
            public void AddMaterial(int ID, string type)
            {
                Material? material = CreateMaterial(ID, MaterialType.Nonlinear3DCementitious);
                // No matching template means no material, and nothing is added.
                if (material == null) return;
                // Ft, Fc and Gf are scaled by 1E6 (an FFt of 3.0 becomes 3.0E6); the other values
                // below are written unscaled.
                SetValue(material, "Tension strength Ft", FFt * 1E6);
                SetValue(material, "Compression strength Fc", FFc * 1E6);
                SetValue(material, "Fracture energy Gf", FGf * 1E6);
                SetValue(material, "Activate crack spacing", FSMaxInput);
                // The three-argument form passes the value together with its matching input flag,
                // and each value follows its Activate switch.
                SetValue(material, "Crack spacing", FSMaxValue, FSMaxInput);
                SetValue(material, "Activate tension stiffening", FCtsInput);
                SetValue(material, "Tension stiffening", FCtsValue, FCtsInput);
                // The shear factor switch is always turned on, and the read value is written
                // without a flag.
                SetValue(material, "Activate shear factor", true);
                SetValue(material, "Shear factor", FShearFactor);
                SetValue(material, "Activate unloading factor", FUnloadingInput);
                SetValue(material, "Unloading factor", FUnloadingValue, FUnloadingInput);
                SetValue(material, "Critical comp disp Wd", FWd);
                SetValue(material, "Plastic strain EPS CP", FEpsCP);
                SetValue(material, "Fc reduction", FCompC);
                SetValue(material, "Onset of crushing Fc0", FFc0);
                SetValue(material, "Excentricity EXC", FExc);
                SetValue(material, "Dir of pl flow BETA", FBeta);
                SetValue(material, "Fixed crack", FFixed);
                // Marked as modified before it goes through the base chain and into DataCenter.
                material.IsModified = true;
                base.AddMaterial(ID, type, material);
            }
        }
    }
}
