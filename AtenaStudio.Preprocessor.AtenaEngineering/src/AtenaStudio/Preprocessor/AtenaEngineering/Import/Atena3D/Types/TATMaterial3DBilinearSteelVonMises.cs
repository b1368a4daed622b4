/*
 * Reads the bilinear von Mises steel record and turns it into a Steel material. Read follows the
 * inherited elastic block with this level's version, the yield and hardening values and, from
 * version 2, four cyclic parameters. AddMaterial creates the material and sets those values. It
 * then passes the material to the inherited AddMaterial, which adds the elastic constants and
 * stores it.
 */
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Templating;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TATMaterial3DBilinearSteelVonMises : TATMaterialBasicParam
    {
        protected uint LVersion = 0;

        private double FYield = 0;
        private double FHardening = 0;

        private bool FBauschingerInput = false;
        private double FBauschingerR = 0;
        private double FBauschingerK1 = 0;
        private double FBauschingerK2 = 0;

        public void AddMaterial(int ID, string type)
        {
            Material steel = CreateMaterial(ID, MaterialType.Steel);
            if (steel == null)
            {
                return;
            }

            // Yield, hardening and K1 are multiplied by 1000000 before storing, so an FYield of
            // 0.5 becomes 500000. R and K2 are stored as read.
            TATMaterial.SetValue(steel, "Yield strength Ys", FYield * 1000000);
            TATMaterial.SetValue(steel, "Hardening modulus Hm", FHardening * 1000000);

            TATMaterial.SetValue(steel, "Activate cyclic params", FBauschingerInput);
            TATMaterial.SetValue(steel, "R", FBauschingerR);
            TATMaterial.SetValue(steel, "K1", FBauschingerK1 * 1000000);
            TATMaterial.SetValue(steel, "K2", FBauschingerK2);


            // The type string must be one that TATMaterial's switch knows, such as "Steel", or the
            // material is dropped without being stored.
            AddMaterial(ID, type, steel);
        }

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            LVersion = ar.ReadVLI();                //Prior k 4FV0 zapsano uint
            FYield = ar.ReadDouble();               //+4FV0 101()
            FHardening = ar.ReadDouble();           //+4FV0 101()

            // Records of version 0 or 1 stop after the hardening value, so the cyclic fields get
            // fixed defaults instead of being read.
            if (LVersion > 1)
            {
                FBauschingerInput = ar.ReadBoolean();
                FBauschingerR = ar.ReadDouble();
                FBauschingerK1 = ar.ReadDouble();
                FBauschingerK2 = ar.ReadDouble();
            }
            else
            {
                FBauschingerInput = false;
                FBauschingerR = 0.7;
                FBauschingerK1 = 7.4E4;
                FBauschingerK2 = 1000;
            }

            return true;

        }

        public override string ToString()
        {
            return base.ToString() + "TATConstructionState :\n" +
            "LVersion = " + LVersion + "\n";
        }
    }
}
