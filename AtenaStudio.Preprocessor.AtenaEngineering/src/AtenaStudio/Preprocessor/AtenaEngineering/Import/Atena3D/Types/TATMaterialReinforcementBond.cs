/*
 * Reads a reinforcement bond record: the inherited material header, this level's version, a
 * slip-stress function adapter and a generation record. From version 2 it also reads a memory-bond
 * flag and a friction unloading coefficient.
 */
using AtenaStudio.Preprocessor.Data.Materials;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TATMaterialReinforcementBond : TATMaterial
    {
        protected uint LVersion = 0;

        private TATMaterialFunctionAdapter FFunctionSlipStress = new TATMaterialFunctionAdapter();

        private TCCGenerMaterialRecord3 GenerateParam = new TCCGenerMaterialRecord3();

        private bool FMemoryBondInput = false;
        private double FFrictionUnloadCoeffValue = 0;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);

            LVersion = ar.ReadVLI();            //Prior k 4FV0 zapsano uint
            FFunctionSlipStress.Read(ar);
            GenerateParam.Read(ar);

            // Records of version 0 or 1 end after the generation record, so both optional fields
            // are reset to off and 0.
            if (LVersion > 1) {
                FMemoryBondInput = ar.ReadBoolean();
                FFrictionUnloadCoeffValue = ar.ReadDouble();
            }
            else
            {
                FMemoryBondInput = false;
                FFrictionUnloadCoeffValue = 0;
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
