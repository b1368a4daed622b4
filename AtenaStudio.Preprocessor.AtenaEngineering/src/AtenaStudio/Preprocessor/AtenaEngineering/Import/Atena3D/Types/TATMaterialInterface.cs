/*
 * Reads the interface material record and turns it into an Interface material. Read takes the
 * inherited signature, version and name, then this level's version and seven stiffness and
 * strength doubles. From version 2 it also reads a softening-hardening flag with two function
 * adapters. AddMaterial creates the material, writes the read values into named template
 * parameters, marks it modified and hands it to TATMaterial.AddMaterial, which stores it only when
 * type maps to a known MaterialType. No elastic constants are set, because the class derives
 * directly from TATMaterial.
 */
using AtenaStudio.Preprocessor.Data.Materials;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TATMaterialInterface : TATMaterial
    {
        protected uint LVersion = 0;

        private double FKnn = 0;
        private double FKtt = 0;

        private double FFt = 0;
        private double FCohesion = 0;
        private double FFriction = 0;

        private bool FUserSoftHardInput = false;
        private TATMaterialFunctionAdapter FFunctionTensionSoftHard = new TATMaterialFunctionAdapter();
        private TATMaterialFunctionAdapter FFunctionCohesionSoftHard = new TATMaterialFunctionAdapter();

        private double FKnn_min = 0.0;
        private double FKtt_min = 0.0;

        public void AddMaterial(int ID, string type)
        {
            Material mat = CreateMaterial(ID, MaterialType.Interface);
            if (mat == null)
            {
                return;
            }

            TATMaterial.SetValue(mat, "Material_Prototype", "CC3DInterface");                 
            // The stiffnesses, cohesion and strength are multiplied by 1000000, so an FKnn of 2.5
            // becomes 2500000. The friction coefficient and the flag are stored unscaled.
            TATMaterial.SetValue(mat, "Normal stiffness K NN", FKnn * 1000000);                 
            TATMaterial.SetValue(mat, "Tangential stiffness K TT", FKtt * 1000000);             
            TATMaterial.SetValue(mat, "Cohesion", FCohesion * 1000000);                         
            TATMaterial.SetValue(mat, "Friction coeficient", FFriction);                    
            TATMaterial.SetValue(mat, "Tension strength Ft", FFt * 1000000);                  
            TATMaterial.SetValue(mat, "User defined softening hardening", FUserSoftHardInput);
            TATMaterial.SetValue(mat, "Min norm stiff K NN MIN", FKnn_min * 1000000);
            TATMaterial.SetValue(mat, "Min tang stiff K TT MIN", FKtt_min * 1000000);
            mat.IsModified = true;

            AddMaterial(ID, type, mat);
        }

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            LVersion = ar.ReadVLI();                //Prior k 4FV0 zapsano uint

            FKnn = ar.ReadDouble();                 //+4FV0 Zmeneno z "f" na "d"
            FKtt = ar.ReadDouble();                 //+4FV0 Zmeneno z "f" na "d"
            FFt = ar.ReadDouble();                  //+4FV0 Zmeneno z "f" na "d"
            FCohesion = ar.ReadDouble();            //+4FV0 Zmeneno z "f" na "d"
            FFriction = ar.ReadDouble();            //+4FV0 Zmeneno z "f" na "d"
            // The minimum stiffnesses follow the five main values in the stream, even though
            // AddMaterial sets them last.
            FKnn_min = ar.ReadDouble();            //+4FV0 Zmeneno z "f" na "d"
            FKtt_min = ar.ReadDouble();            //+4FV0 Zmeneno z "f" na "d"

            // Older records lack the softening-hardening block. Only the flag is reset; the two
            // adapters stay as constructed.
            if (LVersion > 1)
            {
                FUserSoftHardInput = ar.ReadBoolean();
                FFunctionTensionSoftHard.Read(ar);
                FFunctionCohesionSoftHard.Read(ar);
            }
            else
            {
                FUserSoftHardInput = false;
            }

            return true;
        }

        public override string ToString()
        {
            string result = base.ToString();
            result += FName + ":\n";
            result += "LVersion = " + LVersion + "\n";
            return result;
        }
    }
}
