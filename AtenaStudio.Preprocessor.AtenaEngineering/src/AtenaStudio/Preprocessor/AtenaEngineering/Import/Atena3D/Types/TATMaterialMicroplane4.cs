/*
 * Reads the microplane concrete record and turns it into a Concrete material that carries only the
 * inherited elastic constants. Read takes four K values, the plane count, a crack band size and a
 * generation record. It then reads version-gated blocks: the type number (version 4+), an
 * advanced-input flag with 21 M4 parameters (2+), 20 M7 parameters (4+) and K5 (3+). AddMaterial
 * copies none of these fields to the material.
 */
using AtenaStudio.Preprocessor.Data.Materials;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TATMaterialMicroplane4 : TATMaterialBasicParam
    {
        protected uint LVersion = 0;

        private double FK1 = 0;
        private double FK2 = 0;
        private double FK3 = 0;
        private double FK4 = 0;

        enum TCCMaterialMicroplane4NumOfPlanes
        {
            ccmm4np_21 = 1,
            ccmm4np_28 = 2,
            ccmm4np_37 = 3,
            ccmm4np_61 = 4
        }

        private TCCMaterialMicroplane4NumOfPlanes FNumOfPlanes = TCCMaterialMicroplane4NumOfPlanes.ccmm4np_28;

        private double FCrackBandSize = 0;

        private TCCGenerMaterialRecord1 GenerateParam = new TCCGenerMaterialRecord1();

        /// <summary>
        /// These counts set how many doubles each advanced loop reads. They must agree with the
        /// array sizes 21 and 20 below.
        /// </summary>
        private int CI_MicroplaneM4_AdvancedParam_Max = 21;
        private int CI_MicroplaneM7_AdvancedParam_Max = 20;

        private double[] FAdvancedParamM4 = new double[21];
        private double[] FAdvancedParamM7 = new double[20];

        private int FTypeNumber = 0;

        private bool FAdvancedInput = false;
        private double FK5 = 0;

        public void AddMaterial(int ID, string type)
        {
            Material mat = CreateMaterial(ID, MaterialType.Concrete);

            AddMaterial(ID, type, mat);
        }

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            LVersion = ar.ReadVLI();				//Prior k 4FV0 zapsano uint

            FK1 = ar.ReadDouble();                  //+4FV0 Zmeneno z "f" na "d"
            FK2 = ar.ReadDouble();                  //+4FV0 Zmeneno z "f" na "d"
            FK3 = ar.ReadDouble();                 //+4FV0 Zmeneno z "f" na "d"
            FK4 = ar.ReadDouble();                  //+4FV0 Zmeneno z "f" na "d"

            // Any Int32 is accepted here; only 1 to 4 name the listed plane counts.
            FNumOfPlanes = (TCCMaterialMicroplane4NumOfPlanes)ar.ReadInt32();
            FCrackBandSize = ar.ReadDouble();
            GenerateParam.Read(ar);

            // Blocks are read in stream order, not version order. Example: a version 3 record
            // reads the flag, the 21 M4 values and K5, while FTypeNumber defaults to 4 and the M7
            // values stay zero.
            if (LVersion > 3)
            {
                FTypeNumber = ar.ReadInt32();
            }
            else
            {
                FTypeNumber = 4;        // M4
            }

            if (LVersion > 1)
            {
                FAdvancedInput = ar.ReadBoolean();
                for (int i = 0; i < CI_MicroplaneM4_AdvancedParam_Max; i++)
                    FAdvancedParamM4[i] = ar.ReadDouble();
            }
            else
            {
                FAdvancedInput = false;
            }

            if (LVersion > 3)
            {
                for (int i = 0; i < CI_MicroplaneM7_AdvancedParam_Max; i++)
                    FAdvancedParamM7[i] = ar.ReadDouble();
            }

            if (LVersion > 2)
            {
                FK5 = ar.ReadDouble();
            }
            else
            {
                FK5 = 0.0001;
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
