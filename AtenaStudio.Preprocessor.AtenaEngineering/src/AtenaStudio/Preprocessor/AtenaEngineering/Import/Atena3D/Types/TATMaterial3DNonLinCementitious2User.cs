/*
 * Reads the user-defined cementitious concrete record, which is made of scalar strengths and
 * sizes, several function adapters and a generation record. Read consumes these in a fixed order
 * after the inherited blocks. Only records of version 2 or above carry the final two adapters.
 * AddMaterial asks CreateMaterial for a Concrete material restricted to the "Cementitious2_User"
 * prototype.
 */
using AtenaStudio.Preprocessor.Data.Materials;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TATMaterial3DNonLinCementitious2User : TATMaterialBasicParam
    {
        protected uint LVersion = 0;

        private double FFt = 0;
        private double FFc = 0;

        private bool FPlaneStrain = false;

        private TATMaterialFunctionAdapter FTensionFunction = new TATMaterialFunctionAdapter();
        private double FTensionCharSize = 0;
        private double FTensionLocalizedStrain = 0;
        private TATMaterialFunctionAdapter FCompressionFunction = new TATMaterialFunctionAdapter();
        private double FCompressionCharSize = 0;
        private double FCompressionLocalizedStrain = 0;

        private TATMaterialFunctionAdapter FShearFunction = new TATMaterialFunctionAdapter();
        private double FShearLocalizedStrain = 0;

        private TATMaterialFunctionAdapter FTensionCompressionFunction = new TATMaterialFunctionAdapter();

        private double FExc = 0.0;
        private double FBeta = 0;
        private double FFixed = 0;
        private TCCGenerMaterialRecord1 GenerateParam = new TCCGenerMaterialRecord1();

        private TATMaterialFunctionAdapter FFcReductionFunction = new TATMaterialFunctionAdapter();
        private TATMaterialFunctionAdapter FShearStrengthFunction = new TATMaterialFunctionAdapter();

        public void AddMaterial(int ID, string type)
        {
            // Passing a prototype restricts both generator searches to it. If no generator
            // matches, the reported error names this prototype instead of the material type.
            Material mat = CreateMaterial(ID, MaterialType.Concrete, "Cementitious2_User");

            AddMaterial(ID, type, null);
        }

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            LVersion = ar.ReadVLI();                //Prior k 4FV0 zapsano uint
            FFt = ar.ReadDouble();                       //+4FV0 uint
            FFc = ar.ReadDouble();                       //+4FV0 uint
            FPlaneStrain = ar.ReadBoolean();        //+4FV0Zmeneno TBsBool

            // Function adapters are interleaved with scalars, and each adapter reads its own
            // block. Moving any of these lines shifts every value read after it.
            FTensionFunction.Read(ar);
            FTensionCharSize = ar.ReadDouble();
            FTensionLocalizedStrain = ar.ReadDouble();
            FCompressionFunction.Read(ar);
            FCompressionCharSize = ar.ReadDouble();
            FCompressionLocalizedStrain = ar.ReadDouble();
            FShearFunction.Read(ar);
            FShearLocalizedStrain = ar.ReadDouble();

            FTensionCompressionFunction.Read(ar);
            FExc = ar.ReadDouble();
            FBeta = ar.ReadDouble();
            FFixed = ar.ReadDouble();
            GenerateParam.Read(ar);

            // Records of version 0 or 1 end after the generation record. The two adapters then
            // stay as they were when constructed.
            if (LVersion > 1)
            {
                FFcReductionFunction.Read(ar);
                FShearStrengthFunction.Read(ar);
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
