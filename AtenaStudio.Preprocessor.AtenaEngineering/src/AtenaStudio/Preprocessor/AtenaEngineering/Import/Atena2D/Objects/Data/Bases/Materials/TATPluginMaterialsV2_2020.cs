/*
 * Reads 2D material records from a binary stream and turns some of them into templated
 * preprocessor materials. Each concrete reader calls base.Read first, so the shared header (its
 * own version, the name and the usage block) precedes a per-class version and the class-specific
 * fields. Defaults are filled in for fields that older versions lack. The AddMaterial methods copy
 * a subset of the read values, scaled where needed, onto a material built by CreateMaterial, which
 * picks a template generator for the material type, the current analysis type and the last used
 * code. The finished material is registered in the shared DataCenter material list, so Read must
 * run before AddMaterial.
 */
using System;
using System.Linq;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases.Materials {
    internal class TATMaterialElast2D : TATMaterial2D {
        public uint Version;

        enum TElastTyp {
            etPlaneStressElastIsotropic,
            etPlaneStrainElastIsotropic,
            etAsymElastIsotropic,
            et3DElastIsotropic,
            et1DElastIsotropic,
        }
        TElastTyp ch_elasttyp;
        double ch_E;
        double ch_Mu;
        double ch_Rho;
        double ch_Alpha;

        /// <summary>
        /// This has the same signature as the inherited overload and hides it. A supplied material
        /// is filled in place; otherwise a new Elastic one is created, and a null result ends the
        /// call. Values are scaled before storing: ch_E = 30000 becomes 3.0e10 and ch_Rho = 0.025
        /// becomes 2500. base.AddMaterial then receives the type string and the filled material.
        /// </summary>
        public void AddMaterial(string type, AtenaStudio.Preprocessor.Data.Materials.Material material = null)
        {
            if (material == null) material = CreateMaterial(AtenaStudio.Preprocessor.Data.Materials.MaterialType.Elastic);  //it executes functions OnChange
            if (material == null) return;

            MaterialValue.Set(material, "Young's modulus", ch_E * 1.0e6, true, true);
            MaterialValue.Set(material, "Poisson's ratio", ch_Mu, true, true);
            MaterialValue.Set(material, "Rho density", ch_Rho * (100.0 * 1000.0), true, true); //[kN.m^-3]
            MaterialValue.Set(material, "Thermal expansion", ch_Alpha, true, true);
            material.IsModified = true;
            base.AddMaterial(type, material);
        }
        /// <summary>
        /// After the base header the layout is fixed and does not depend on Version: version, the
        /// type as a 32-bit integer cast to TElastTyp, then E, Mu, Rho and Alpha.
        /// </summary>
        public override bool Read(FineBinaryReader ar) {
            base.Read(ar);
            Version = ar.ReadUInt32();
            ch_elasttyp = (TElastTyp)ar.ReadInt32();
            ch_E = ar.ReadDouble();
            ch_Mu = ar.ReadDouble();
            ch_Rho = ar.ReadDouble();
            ch_Alpha = ar.ReadDouble();
            return true;
        }
    }

    internal class TATMaterialInterface2D : TATMaterial2D {
        public uint Version;

        enum TInterfTyp {
            it2DInterface,
            it3DInterface,
        }
        TInterfTyp ch_interftyp;
        double ch_Knn;
        double ch_Ktt;
        double ch_C;
        double ch_Friction;
        double ch_Ft;
        double ch_KnnMin;
        double ch_KttMin;
        bool ch_UserSoftHardInput;
        TFineObjectStream ch_Function_TensionSoftHard;
        TFineObjectStream ch_Function_CohesionSoftHard;
        int ch_Id_TensionSoftHard;
        int ch_Id_CohesionSoftHard;

        /// <summary>
        /// Always builds a fresh Interface material and overrides its prototype with CC2DInterface.
        /// Stiffnesses, cohesion and strengths are copied scaled by 1.0e6, while the friction
        /// coefficient and the soft/hard flag pass unchanged. The final call resolves to the
        /// inherited string overload, which maps the type name and registers the material.
        /// </summary>
        public void AddMaterial(string type)
        {
            var material = CreateMaterial(AtenaStudio.Preprocessor.Data.Materials.MaterialType.Interface);  //it executes functions OnChange
            if (material == null) return;

            MaterialValue.Set(material, "Material_Prototype", "CC2DInterface", true, true);
            MaterialValue.Set(material, "Normal stiffness K NN", ch_Knn * 1.0e6, true, true);
            MaterialValue.Set(material, "Tangential stiffness K TT", ch_Ktt * 1.0e6, true, true);
            MaterialValue.Set(material, "Cohesion", ch_C * 1.0e6, true, true);
            MaterialValue.Set(material, "Friction coeficient", ch_Friction, true, true);
            MaterialValue.Set(material, "Tension strength Ft", ch_Ft * 1.0e6, true, true);
            MaterialValue.Set(material, "User defined softening hardening", ch_UserSoftHardInput, true, true);
            MaterialValue.Set(material, "Min norm stiff K NN MIN", ch_KnnMin * 1.0e6, true, true);
            MaterialValue.Set(material, "Min tang stiff K TT MIN", ch_KttMin * 1.0e6, true, true);
            material.IsModified = true;
            AddMaterial(type, material);
        }
        /// <summary>
        /// Version 0 data has no Ft, which then becomes 0, so AddMaterial writes a tension strength
        /// of 0. Below version 2 the soft/hard block is absent, and on a fresh object the flag
        /// stays false, both function streams null and both ids 0.
        /// </summary>
        public override bool Read(FineBinaryReader ar) {
            base.Read(ar);
            Version = ar.ReadUInt32();
            ch_interftyp = (TInterfTyp)ar.ReadInt32();
            ch_Knn = ar.ReadDouble();
            ch_Ktt = ar.ReadDouble();
            ch_C = ar.ReadDouble();
            ch_Friction = ar.ReadDouble();
            if (Version > 0)
                ch_Ft = ar.ReadDouble();
            else
                ch_Ft = 0;
            ch_KnnMin = ar.ReadDouble();
            ch_KttMin = ar.ReadDouble();
            if (Version > 1) {
                ch_UserSoftHardInput = ar.ReadBoolean();
                // Both function streams are read in full before the two ids, which follow them in
                // the file.
                ch_Function_TensionSoftHard = new TFineObjectStream();
                ch_Function_TensionSoftHard.Read(ar, true);
                ch_Function_CohesionSoftHard = new TFineObjectStream();
                ch_Function_CohesionSoftHard.Read(ar, true);
                ch_Id_TensionSoftHard = ar.ReadInt32();
                ch_Id_CohesionSoftHard = ar.ReadInt32();
            }
            return true;
        }
    }
    internal class TATMaterialMicroplane42D : TATMaterial2D {
        public uint Version;
        double ch_E;
        double ch_Mu;
        bool ch_PlaneStrain;
        double ch_k1;
        double ch_k2;
        double ch_k3;
        double ch_k4;
        double ch_k5;
        enum TNumOfPlanes {
            np_21,
            np_28,
            np_37,
            np_61,
        }
        TNumOfPlanes ch_np;
        double ch_band;
        int ch_TypeNumber;
        double ch_Rho;
        double ch_Alpha;
        int ch_numradialcracks;
        double ch_Rcu;
        bool ch_Advanced;
        double[] chM4_C;
        double[] chM7_C;

        /// <summary>
        /// Optional fields are interleaved, not appended, so each Version test sits at its field's
        /// position. For Version 2, for example, the reader takes E, Mu, the plane-strain flag, k1
        /// to k4, the plane count and band, substitutes 4 for the type number, then reads Rho,
        /// Alpha, the radial-crack count, Rcu, the advanced flag and 21 coefficients. It reads no
        /// k5, which becomes 0.0001, and no chM7_C.
        /// </summary>
        public override bool Read(FineBinaryReader ar) {
            base.Read(ar);
            Version = ar.ReadUInt32();
            ch_E = ar.ReadDouble();
            ch_Mu = ar.ReadDouble();
            if (Version > 1)
                ch_PlaneStrain = ar.ReadBoolean();
            else
                ch_PlaneStrain = false;
            ch_k1 = ar.ReadDouble();
            ch_k2 = ar.ReadDouble();
            ch_k3 = ar.ReadDouble();
            ch_k4 = ar.ReadDouble();
            if (Version > 3)
                ch_k5 = ar.ReadDouble();
            else
                ch_k5 = 0.0001;
            // The plane count is stored as an index into TNumOfPlanes, so 0 gives np_21 and 3
            // gives np_61; the cast does not check the range.
            ch_np = (TNumOfPlanes)ar.ReadInt32();
            ch_band = ar.ReadDouble();
            if (Version > 2)
                ch_TypeNumber = ar.ReadInt32();
            else
                ch_TypeNumber = 4;

            ch_Rho = ar.ReadDouble();
            ch_Alpha = ar.ReadDouble();
            if (Version > 1)
                ch_numradialcracks = ar.ReadInt32();
            else
                ch_numradialcracks = 3;
            ch_Rcu = ar.ReadDouble();
            // chM4_C is created only for Version above 0 and then always holds 21 values; for
            // Version 0 it stays null on a fresh object.
            if (Version > 0) {
                ch_Advanced = ar.ReadBoolean();
                chM4_C = new double[21];
                for (int i = 0; i < 21; i++)
                    chM4_C[i] = ar.ReadDouble();
            }
            else
                ch_Advanced = false;
            // chM7_C holds 20 values and is read only from Version 5 on.
            if (Version > 4) {
                chM7_C = new double[20];
                for (int i = 0; i < 20; i++)
                    chM7_C[i] = ar.ReadDouble();
            }
            return true;
        }
    }
    internal class TATMaterialReinforcement2D : TATMaterialFunction {
        public uint Version;

        enum TReinfTyp {
            trLinear,
            trBiLinear,
            trMultilinear,
            trBilinearHardening,
        }
        double ch_E;
        TReinfTyp ch_reinftyp;
        double ch_SigmaY;
        double ch_Rho;
        double ch_Alpha;
        double ch_SigmaT;
        double ch_EpsLim;
        bool ch_ActiveInCompression;


        /// <summary>
        /// As in the elastic variant, a supplied material is filled in place. Only E, Rho and Alpha
        /// are copied: E scaled by 1.0E6 (200000 becomes 2.0e11) and Rho by 100000 (the old-file
        /// default 7.85e-2 becomes 7850). base.AddMaterial receives the type string and the filled
        /// material.
        /// </summary>
        public void AddMaterial(string type, AtenaStudio.Preprocessor.Data.Materials.Material material = null)
        {
            if (material == null) material = CreateMaterial(AtenaStudio.Preprocessor.Data.Materials.MaterialType.Reinforcement);  //it executes functions OnChange
            if (material == null) return;

            MaterialValue.Set(material, "Young's modulus E_s", ch_E * 1.0E6, true, true);
            MaterialValue.Set(material, "Rho density", ch_Rho * (100.0 * 1000.0), true, true); //[kN.m^-3]
            MaterialValue.Set(material, "Thermal expansion", ch_Alpha, true, true);
            material.IsModified = true;
            base.AddMaterial(type, material);
        }
        /// <summary>
        /// Each Version threshold adds a later block: above 0 the type and yield stress, above 1
        /// Rho and Alpha, above 2 SigmaT and EpsLim, and from 4 the compression flag. For Version
        /// 2, for example, the type, SigmaY, Rho and Alpha are read after E, while SigmaT, EpsLim
        /// and the flag take 578, 0.05 and true.
        /// </summary>
        public override bool Read(FineBinaryReader ar) {
            base.Read(ar);
            Version = ar.ReadUInt32();
            ch_E = ar.ReadDouble();
            if (Version > 0) {
                // The type is read as an unsigned 32-bit value, which takes the same four bytes as
                // the signed read in the smeared variant.
                ch_reinftyp = (TReinfTyp)ar.ReadUInt32();
                ch_SigmaY = ar.ReadDouble();
            }
            else {
                ch_reinftyp = TReinfTyp.trLinear;
                ch_SigmaY = 500.0;
            }
            if (Version > 1) {
                ch_Rho = ar.ReadDouble();
                ch_Alpha = ar.ReadDouble();
            }
            else {
                ch_Rho = 7.85e-2; // for compatibility ... [kN.m^-3]
                ch_Alpha = 1.2e-5;
            }
            if (Version > 2) {
                ch_SigmaT = ar.ReadDouble();
                ch_EpsLim = ar.ReadDouble();
            }
            else {
                ch_SigmaT = 578.0; // for compatibility with Atena 5.3.7
                ch_EpsLim = 0.05;
            }
            if (Version < 4)
                ch_ActiveInCompression = true;
            else
                ch_ActiveInCompression = ar.ReadBoolean();
            return true;
        }
    }
    internal class TATMaterialReinforcementBond2D : TATMaterialFunction {
        public uint Version;

        enum TReinfBondGenerator {
            rbgBigaj,
            rbgCEBFIB,
            rbgUser,
        }
        TReinfBondGenerator ch_Generator;
        enum TReinfBondTyp {
            rbtZebirkova,
            rbtHladkaStudena,
            rbtHladkaTepla,
        }
        TReinfBondTyp ch_Typ;
        enum TReinfBondZpevneni {
            rbzBezSevreni,
            rbzSevreny,
        }
        TReinfBondZpevneni ch_Zpevneni;
        enum TKvalitaSoudrznosti {
            ksVyborna,
            ksDobra,
            ksSpatna,
            ksNone = -1,
        }
        double ch_Rcu;
        double ch_D;
        TKvalitaSoudrznosti ch_Kvalita;

        /// <summary>
        /// The blocks are tested from the higher threshold down, which is also stream order.
        /// Generator, type and hardening come first when Version is above 1, then Rcu, D and bond
        /// quality when Version is above 0. Version 0 gives the user generator with NaN Rcu and D
        /// and quality ksNone (-1). Version 1 reads only the second block and takes the first
        /// block's defaults.
        /// </summary>
        public override bool Read(FineBinaryReader ar) {
            base.Read(ar);
            Version = ar.ReadUInt32();
            if (Version > 1) {
                ch_Generator = (TReinfBondGenerator)ar.ReadInt32();
                ch_Typ = (TReinfBondTyp)ar.ReadInt32();
                ch_Zpevneni = (TReinfBondZpevneni)ar.ReadInt32();
            }
            else {
                ch_Generator = TReinfBondGenerator.rbgUser;
                ch_Typ = TReinfBondTyp.rbtZebirkova;
                ch_Zpevneni = TReinfBondZpevneni.rbzSevreny;
            }
            if (Version > 0) {
                ch_Rcu = ar.ReadDouble();
                ch_D = ar.ReadDouble();
                ch_Kvalita = (TKvalitaSoudrznosti)ar.ReadInt32();
            }
            else {
                ch_Rcu = double.NaN;
                ch_D = double.NaN;
                ch_Kvalita = TKvalitaSoudrznosti.ksNone;
            }
            return true;
        }
    }

    internal class TATMaterialSBETA2D : TATMaterial2D {
        public uint Version;
        double ch_E;
        double ch_Mu;
        double ch_Ft;
        double ch_Fc;
        double ch_Gf;
        double ch_Wd;
        double ch_EpsC;
        enum TShearType {
            stFixed,             
            stVariable,
        }
        TShearType ch_ShearType;
        double ch_ShearFixed;
        double ch_Rho;
        double ch_Alpha;

        enum TTensionSofteningType {
            tstExponential,
            tstLinear,
            tstLocalStrain,
            tstSFRC,
            tstSFRCLocalStrain,
        }
        TTensionSofteningType ch_TenSoftTyp;
        double ch_C1;
        double ch_C2;
        double ch_C3;
        enum TCompressionSofteningType {
            cstCrushBand,       
            cstSofteningModulus,
        }
        TCompressionSofteningType ch_ComSofTyp;
        double ch_CompRed;
        double ch_Cd;

        enum TTensionCompresionInteraction {
            tciLinear,
            tciHyperbolaA,
            tciHyperbolaB,
        }
        TTensionCompresionInteraction ch_CSType;

        double ch_Rcu;
        enum TCrackModel {
            cmFixed,
            cmRotated,
        }
        TCrackModel ch_CrackModel;

        /// <summary>
        /// Creates a Concrete material. Stiffness, strengths and fracture energy are copied scaled
        /// by 1.0e6, EpsC, Wd and the Fc reduction are copied unscaled, and Rho is scaled by
        /// 100000. For Version 0 data, ch_CompRed still holds its default 0 when written.
        /// </summary>
        public void AddMaterial(string type)
        {
            var material = CreateMaterial(AtenaStudio.Preprocessor.Data.Materials.MaterialType.Concrete);  //it executes functions OnChange
            if (material == null) return;

            MaterialValue.Set(material, "Young's modulus", ch_E * 1.0e6, true, true);
            MaterialValue.Set(material, "Poisson's ratio", ch_Mu, true, true);
            MaterialValue.Set(material, "Tension strength Ft", ch_Ft * 1.0e6, true, true);
            MaterialValue.Set(material, "Compression strength Fc", ch_Fc * 1.0e6, true, true);
            MaterialValue.Set(material, "Fracture energy Gf", ch_Gf * 1.0e6, true, true);
            MaterialValue.Set(material, "Plastic strain EPS CP", ch_EpsC, true, true);
            MaterialValue.Set(material, "Critical comp disp Wd", ch_Wd, true, true);
            MaterialValue.Set(material, "Fc reduction", ch_CompRed, true, true);
            MaterialValue.Set(material, "Rho density", ch_Rho * (100.0 * 1000.0), true, true); //[kN.m^-3]
            MaterialValue.Set(material, "Thermal expansion", ch_Alpha, true, true);
            material.IsModified = true;
            AddMaterial(type, material);
        }
        /// <summary>
        /// Version 0 stops after Alpha, leaving the softening, compression and interaction fields
        /// at their defaults (first enum member, 0.0). Rcu is NaN up to Version 1, and the crack
        /// model is cmFixed up to Version 2.
        /// </summary>
        public override bool Read(FineBinaryReader ar) {
            base.Read(ar);
            Version = ar.ReadUInt32();
            
            ch_E = ar.ReadDouble();
            ch_Mu = ar.ReadDouble();
            ch_Ft = ar.ReadDouble();
            ch_Fc = ar.ReadDouble();
            ch_Gf = ar.ReadDouble();
            ch_Wd = ar.ReadDouble();
            ch_EpsC = ar.ReadDouble();
            ch_ShearType = (TShearType)ar.ReadInt32();
            ch_ShearFixed = ar.ReadDouble();
            ch_Rho = ar.ReadDouble();
            ch_Alpha = ar.ReadDouble();
            if (Version > 0) {
                ch_TenSoftTyp = (TTensionSofteningType)ar.ReadInt32();
                ch_C1 = ar.ReadDouble();
                ch_C2 = ar.ReadDouble();
                ch_C3 = ar.ReadDouble();
                ch_ComSofTyp = (TCompressionSofteningType)ar.ReadInt32();
                ch_CompRed = ar.ReadDouble();
                ch_Cd = ar.ReadDouble();
                ch_CSType = (TTensionCompresionInteraction)ar.ReadInt32();
            }
            if (Version > 1) {
                ch_Rcu = ar.ReadDouble();
            }
            else {
                ch_Rcu = double.NaN;
            }
            if (Version > 2)
                ch_CrackModel = (TCrackModel)ar.ReadInt32();
            else
                ch_CrackModel = TCrackModel.cmFixed;
            return true;
        }
    }

    internal class TATMaterialSmearedReinf2D : TATMaterialFunction {
        public uint Version;

        enum TReinfTyp {
            trLinear,
            trBiLinear,
            trMultilinear,
            trBilinearHardening,
        }
        double ch_E;
        double ch_Ratio;
        TXYPt ch_Direction;
        TReinfTyp ch_reinftyp;
        double ch_SigmaY;
        double ch_Rho;
        double ch_Alpha;
        double ch_SigmaT;
        double ch_EpsLim;
        bool ch_ActiveInCompression;

        /// <summary>
        /// Copies the same three scaled values as the bar reinforcement onto a fresh Reinforcement
        /// material and passes it on with the type string.
        /// </summary>
        public void AddMaterial(string type)
        {
            var material = CreateMaterial(AtenaStudio.Preprocessor.Data.Materials.MaterialType.Reinforcement);  //it executes functions OnChange
            if (material == null) return;

            MaterialValue.Set(material, "Young's modulus E_s", ch_E * 1.0e6, true, true);
            MaterialValue.Set(material, "Rho density", ch_Rho * (100.0 * 1000.0), true, true); //[kN.m^-3]
            MaterialValue.Set(material, "Thermal expansion", ch_Alpha, true, true);
            material.IsModified = true;
            AddMaterial(type, material);
        }
        /// <summary>
        /// The layout matches the bar reinforcement, except that the ratio and a direction point
        /// follow E. A file without the type block gets a yield stress of 550 instead of 500.
        /// </summary>
        public override bool Read(FineBinaryReader ar) {
            base.Read(ar);
            Version = ar.ReadUInt32();
            ch_E = ar.ReadDouble();
            ch_Ratio = ar.ReadDouble();
            ch_Direction = new TXYPt(0, 0, 0);
            ch_Direction.Read(ar);
            if (Version > 0) {
                ch_reinftyp = (TReinfTyp)ar.ReadInt32();
                ch_SigmaY = ar.ReadDouble();
            }
            else {
                ch_reinftyp = TReinfTyp.trLinear;
                ch_SigmaY = 550.0;
            }
            if (Version > 1) {
                ch_Rho = ar.ReadDouble();
                ch_Alpha = ar.ReadDouble();
            }
            else {
                ch_Rho = 7.85e-2; // for compatibility ... [kN.m^-3]
                ch_Alpha = 1.2e-5;
            }
            if (Version > 2) {
                ch_SigmaT = ar.ReadDouble();
                ch_EpsLim = ar.ReadDouble();
            }
            else {
                ch_SigmaT = 578.0; // for compatibility with Atena 5.3.7
                ch_EpsLim = 0.05;
            }
            if (Version < 4)
                ch_ActiveInCompression = true;
            else
                ch_ActiveInCompression = ar.ReadBoolean();
            return true;
        }
    }
    internal class TATMaterialSpring2D : TATMaterialFunction {
        public uint Version;

        enum TSpringTyp {
            tsElastic,
            tsNonLinear,
        }
        double ch_K;
        TSpringTyp ch_typ;
        /// <summary>
        /// Version 0 data holds only the stiffness and is treated as elastic.
        /// </summary>
        public override bool Read(FineBinaryReader ar) {
            base.Read(ar);
            Version = ar.ReadUInt32();
            ch_K = ar.ReadDouble();
            if (Version > 0)
                ch_typ = (TSpringTyp)ar.ReadInt32();
            else
                ch_typ = TSpringTyp.tsElastic;
            return true;
        }
    }
    internal class TATMaterialWithRandomFields2D : TATMaterial2D {
        public uint Version;
        int ch_BaseMaterial;
        string ch_FileName;
        /// <summary>
        /// The base material is stored as an integer reference, followed by a file name read with
        /// the long-string reader.
        /// </summary>
        public override bool Read(FineBinaryReader ar) {
            base.Read(ar);
            Version = ar.ReadUInt32();
            ch_BaseMaterial = ar.ReadInt32();
            ch_FileName = ar.ReadLongString();
            return true;
        }
    }
    internal class TATMaterial2D : TATBase2D {
        /// <summary>
        /// Each subclass declares its own Version, which hides this one, so this field keeps the
        /// version of the shared header, read before the subclass reads its own.
        /// </summary>
        public uint Version;
        /// <summary>
        /// Used as the name of every created material and in the missing-template error.
        /// </summary>
        string ch_nazev;
        TATPouzitiMaterialu ch_pouziti;

        private class TATPouzitiMaterialu {
            enum TATPouzitiMaterialuItem {
                pmMakroprvek = 0,
                pmRozptylenaVyztuz = 1,
                pmPrutovaVyztuz = 2,
                pmPrechodovyPrvek = 3,
                pmPruzinaStycniku = 4,
                pmPruzinaLinie = 5,
                pmSoudrznostVyztuze = 6
            }

            private byte[] set;

            /// <summary>
            /// The version read here also gives the number of bytes that follow, so version 1 reads
            /// exactly one byte.
            /// </summary>
            public uint Read(FineBinaryReader ar) {
                uint ver = ar.ReadUInt32();         // verze    
                uint verMax = 1;     // Max verze    
                // Any version above 1 returns 0 with nothing more read; version 0 reads no bytes
                // and leaves set null.
                if (ver > verMax)
                    return 0;

                if (ver > 0) {
                    set = new byte[ver];
                    for (int i = 0; i < ver; i++)
                        set[i] = ar.ReadByte();
                }
                return ver;
            }
        }

        /// <summary>
        /// Two passes pick a generator: first one whose name equals the last used code, then any
        /// generator for the type and the current analysis type. In both passes, sorting by negated
        /// DisplayPriority puts the highest first, so priorities 1 and 5 yield the 5, and ties keep
        /// list order because OrderBy is stable. The prototype argument affects only the error text
        /// and, when non-empty, the template prototype.
        /// </summary>
        public AtenaStudio.Preprocessor.Data.Materials.Material CreateMaterial(AtenaStudio.Preprocessor.Data.Materials.MaterialType materialType, string prototype = "")
        {
            TemplatesManager.LoadMaterialTemplates();

            TemplateGenerator<AtenaStudio.Preprocessor.Data.Materials.Material> generator =
            TemplatesManager.MaterialGenerators
                .Where(g => g.ParentObject.Type == materialType &&
                        g.ParentObject.AnalysisTypes.Contains(AtenaStudio.Preprocessor.Settings.PreProject.Instance.AnalysisType) &&
                        g.Name == AtenaStudio.Preprocessor.Settings.ActiveState.LastCode)
                .OrderBy(g => -g.DisplayPriority)
                .FirstOrDefault();

            if (generator == null)
            {
                generator = TemplatesManager.MaterialGenerators
                    .Where(g => g.ParentObject.Type == materialType &&
                            g.ParentObject.AnalysisTypes.Contains(AtenaStudio.Preprocessor.Settings.PreProject.Instance.AnalysisType))
                    .OrderBy(g => -g.DisplayPriority)
                    .FirstOrDefault();
            }

            // With no matching template at all, the material is reported and skipped.
            if (generator == null)
            {
                RegularMessages.ErrorNotFoundTemplatePrototype(prototype != "" ? prototype : materialType.ToString(), ch_nazev);
                return null;
            }

            // An empty prototype means the chosen template's own one.
            if (prototype == "")
                prototype = generator.Prototype;

            // The material is named after ch_nazev, so Read must have run first. It is published
            // as ActiveState.TemplatedObject before its OnChange functions execute.
            var material = TemplatesManager.CreateFromTemplate<AtenaStudio.Preprocessor.Data.Materials.Material>(ch_nazev, prototype, generator.Name);
            AtenaStudio.Preprocessor.Settings.ActiveState.TemplatedObject = material;

            material.ExecuteOnChangeFunctions();
            return material;
        }
        /// <summary>
        /// Maps an import type name onto a material type; for example, both
        /// CC3DBiLinearSteelVonMises and CCReinforcement map to Reinforcement. Any other name
        /// returns at once, so a material passed in is then never registered.
        /// </summary>
        public void AddMaterial(string type, AtenaStudio.Preprocessor.Data.Materials.Material material = null)
        {
            AtenaStudio.Preprocessor.Data.Materials.MaterialType materialType;
            switch (type)
            {
                case "Elastic":
                    materialType = AtenaStudio.Preprocessor.Data.Materials.MaterialType.Elastic;
                    break;
                case "CC3DNonLinCementitious2":
                    materialType = AtenaStudio.Preprocessor.Data.Materials.MaterialType.Concrete;
                    break;
                case "Cementitious2_User":
                    materialType = AtenaStudio.Preprocessor.Data.Materials.MaterialType.Concrete;
                    break;
                case "CCReinforcement":
                    materialType = AtenaStudio.Preprocessor.Data.Materials.MaterialType.Reinforcement;
                    break;
                case "Interface":
                    materialType = AtenaStudio.Preprocessor.Data.Materials.MaterialType.Interface;
                    break;
                case "CC3DBiLinearSteelVonMises":
                    materialType = AtenaStudio.Preprocessor.Data.Materials.MaterialType.Reinforcement;
                    break;
                default:
                    return;
            }
            AddMaterial(materialType, material);
        }

        /// <summary>
        /// Creates a material only when none was supplied and registers it in
        /// DataCenter.Instance.Materials; a failed creation leaves the list untouched.
        /// </summary>
        public void AddMaterial(AtenaStudio.Preprocessor.Data.Materials.MaterialType materialType, AtenaStudio.Preprocessor.Data.Materials.Material material = null)
        {
            if (material == null)
                material = CreateMaterial(materialType);  //it executes functions OnChange
            if (material == null)
                return;


            AtenaStudio.Preprocessor.Data.Storage.DataCenter.Instance.Materials.Add(material, true);
        }

        /// <summary>
        /// Subclasses call this first, so every record starts with the base fields, then this
        /// version, the long-string name and the usage block.
        /// </summary>
        public override bool Read(FineBinaryReader ar) {
            base.Read(ar);
            Version = ar.ReadUInt32();

            ch_nazev = ar.ReadLongString();

            ch_pouziti = new TATPouzitiMaterialu();
            ch_pouziti.Read(ar);
            return true;
        }

    }

}
