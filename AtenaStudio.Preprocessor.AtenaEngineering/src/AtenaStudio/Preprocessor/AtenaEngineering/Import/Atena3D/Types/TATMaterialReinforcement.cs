/*
 * Reads reinforcement material records. TATMaterialReinforcement follows the inherited elastic
 * block with its version, a reinforcement type, a stress-strain function adapter and three
 * doubles, plus a compression flag from version 2. Its AddMaterial creates a Reinforcement
 * material that receives only the inherited elastic constants, with Young's modulus stored under
 * "Young's modulus E_s" when the material is a ReinforcementMaterial.
 * TATMaterialCyclingReinforcement reads its own version and three cyclic doubles after the whole
 * reinforcement block.
 */
using AtenaStudio.Preprocessor.Data.Materials;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TATMaterialCyclingReinforcement : TATMaterialReinforcement
    {
        protected uint LVersion = 0;
        private double FBauschingerR = 0;

        private double FMenegottoPintoC1 = 0;
        private double FMenegottoPintoC2 = 0;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            // This version is read, but no field in this class depends on it.
            LVersion = ar.ReadVLI();
            
            FBauschingerR = ar.ReadDouble();
            FMenegottoPintoC1 = ar.ReadDouble();
            FMenegottoPintoC2 = ar.ReadDouble();

            return true;
        }

        public override string ToString()
        {
            return base.ToString() + "TATConstructionState :\n" +
            "LVersion = " + LVersion + "\n";
        }
    }
    
    internal class TATMaterialReinforcement : TATMaterialBasicParam
    {
        protected uint ver_TATMaterialReinforcement = 0;

        enum TCCMaterialReinforcementType
        {
            ccmrt_Linear = 1,
            ccmrt_BiLinear = 2,
            ccmrt_Multilinear = 3,
            ccmrt_BilinearHardening = 4
        }

        private TCCMaterialReinforcementType FMaterialReinforcementType;

        private TATMaterialFunctionAdapter FFunctionEStrain = new TATMaterialFunctionAdapter();

        private double FSigmaY = 0;
        private double FSigmaT = 0;
        private double FEpsLim = 0;

        private bool FActiveInCompression = false;

        /// <summary>
        /// The type string is checked by TATMaterial's switch. Any name known there lets the
        /// created material through, not only "Reinforcement".
        /// </summary>
        public void AddMaterial(int ID, string type)
        {
            Material mat = CreateMaterial(ID, MaterialType.Reinforcement);

            AddMaterial(ID, type, mat);
        }

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            ver_TATMaterialReinforcement = ar.ReadVLI();                  //Prior k 4FV0 zapsano uint
            FMaterialReinforcementType = (TCCMaterialReinforcementType)ar.ReadInt32();
            FFunctionEStrain.Read(ar);
            FSigmaY = ar.ReadDouble();          // + Zmena zapisu 4FV0 zmenen na uint
            FSigmaT = ar.ReadDouble();          // + Zmena zapisu 4FV0 zmenen na uint
            FEpsLim = ar.ReadDouble();          // + Zmena zapisu 4FV0 zmenen na uint
            // Records below version 2 carry no flag, so the reinforcement is treated as active in
            // compression. Newer records read the flag with ReadWordBool.
            if (ver_TATMaterialReinforcement < 2)
                FActiveInCompression = true;
            else
                FActiveInCompression = ar.ReadWordBool();

            return true;
        }

        public override string ToString()
        {
            return base.ToString() + "TATConstructionState :\n" +
            "LVersion = " + ver_TATMaterialReinforcement + "\n";
        }
    }
}
