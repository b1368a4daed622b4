/*
 * Reads a spring material record and turns it into a Spring material. Read takes this level's
 * version, a spring type, a force-length function adapter and the stiffness FK. AddMaterial stores
 * only FK, multiplied by 1000000, so a read value of 0.2 becomes 200000. It then hands the
 * material to TATMaterial.AddMaterial.
 */
using AtenaStudio.Preprocessor.Data.Materials;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TATMaterialSpring : TATMaterial
    {
        protected uint LVersion = 0;

        enum TCCMaterialSpringType
        {
            ccmst_Elastic = 1,
            ccmst_NonLinear = 2
        }

        private TCCMaterialSpringType FMaterialSpringType;

        private TATMaterialFunctionAdapter FFunctionForceLength = new TATMaterialFunctionAdapter();

        private double FK = 0;

        public void AddMaterial(int ID, string type)
        {
            Material mat = CreateMaterial(ID, MaterialType.Spring);
            if (mat == null)
            {
                return;
            }

            TATMaterial.SetValue(mat,"Initial stiffness K", FK * 1000000);

            AddMaterial(ID, type, mat);
        }

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            LVersion = ar.ReadVLI();                      //Prior k 4FV0 zapsano uint
            // Any Int32 is cast to the enum, and only 1 and 2 name the listed kinds. The value
            // stays in this object and is not copied to the material.
            FMaterialSpringType = (TCCMaterialSpringType)ar.ReadInt32();
            FFunctionForceLength.Read(ar);
            FK = ar.ReadDouble();                                // Zmena zapisu 4FV0 zmenen na uint
            return true;
        }
        
        public override string ToString()
        {
            return base.ToString() + "TATConstructionState :\n" +
            "LVersion = " + LVersion + "\n";
        }


    }
}
