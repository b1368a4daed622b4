/*
 * Reads the Drucker-Prager plasticity record. After the inherited material and elastic blocks come
 * this level's version, FAlpha_DP, FK_DP, a plane-strain flag, FWd, FBeta and a generation record.
 */
using AtenaStudio.Preprocessor.Data.Materials;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TATMaterial3DDruckerPragerPlasticity : TATMaterialBasicParam
    {
        protected uint LVersion = 0;

        private double FAlpha_DP = 0.0;
        private double FK_DP = 0.0;

        private bool FPlaneStrain = false;

        private double FWd = 0.0;

        private double FBeta = 0.0;

        private TCCGenerMaterialRecord2 GenerateParam = new TCCGenerMaterialRecord2();

        public void AddMaterial(int ID, string type)
        {
            Material mat = CreateMaterial(ID, MaterialType.Concrete);

            AddMaterial(ID, type, null);
        }

        /// <summary>
        /// LVersion is stored and printed by ToString, but it gates no field here: every field is
        /// read for every version.
        /// </summary>
        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            LVersion = ar.ReadVLI();                //Prior k 4FV0 zapsano uint
            FAlpha_DP = ar.ReadDouble();
            FK_DP = ar.ReadDouble();
            FPlaneStrain = ar.ReadBoolean();
            FWd = ar.ReadDouble();
            FBeta = ar.ReadDouble();
            GenerateParam.Read(ar);

            return true;
        }

        /// <summary>
        /// This ToString prints the material name FName before the version, where some sibling
        /// classes print a fixed label instead.
        /// </summary>
        public override string ToString()
        {
            string result = base.ToString();
            result += FName + ":\n";
            result += "LVersion = " + LVersion + "\n";
            return result;
        }
    }
}
