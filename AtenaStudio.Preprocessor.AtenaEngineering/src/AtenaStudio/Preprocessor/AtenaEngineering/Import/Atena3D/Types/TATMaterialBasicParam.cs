using AtenaStudio.Preprocessor.Data.Materials;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    /// <summary>
    /// Holds the elastic constants shared by most material types. The record version is stored in
    /// "ver_TATMaterialBasicParam".
    /// </summary>
    internal class TATMaterialBasicParam : TATMaterial
    {
        protected uint ver_TATMaterialBasicParam = 0;

        public double FE;
        public double FMu;
        public double FRho;
        public double FAlpha;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            ver_TATMaterialBasicParam = ar.ReadVLI();                  //Prior k 4FV0 zapsano uint
            FE = ar.ReadDouble();               //+4F V0 Zmeneno z "f" na "d"
            FMu = ar.ReadDouble();              //+4F V0 Zmeneno z "f" na "d"
            FRho = ar.ReadDouble();             //+4F + Prepsano z. vlastne
            FAlpha = ar.ReadDouble();
            return true;
        }

        /// <summary>
        /// A null material adds nothing, so subclasses that pass null add no material at all.
        /// </summary>
        public void AddMaterial(int ID, string type, Material material = null)
        {
            if (material == null)
            {
                return;
            }

            // Reinforcement templates name the modulus differently, so the name has to be chosen
            // by material kind.
            string youngsModulusName = material is ReinforcementMaterial ? "Young's modulus E_s" : "Young's modulus";
            TATMaterial.SetValue(material, youngsModulusName, FE * 1000000);
            TATMaterial.SetValue(material, "Poisson's ratio", FMu);
            // Density uses a factor of 1e5, not the 1e6 used for E. For example, a stored 2.3
            // becomes 230000.
            TATMaterial.SetValue(material, "Rho density", FRho * 100000);
            TATMaterial.SetValue(material, "Thermal expansion", FAlpha);

            base.AddMaterial(ID, type, material);
        }

        public override string ToString()
        {
            return base.ToString() + "TATConstructionState :\n" +
            "LVersion = " + ver_TATMaterialBasicParam + "\n";
        }
    }
}
