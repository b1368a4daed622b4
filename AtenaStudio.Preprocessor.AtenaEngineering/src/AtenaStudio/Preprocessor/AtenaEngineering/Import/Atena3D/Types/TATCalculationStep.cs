/*
 * Reads a calculation step record: the base data, a version, the list of load cases it uses, a
 * construction state number, a calculation parameter number and a coefficient. Add only passes
 * through to the base class.
 */
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.AtenaEngineering.Import;
using AtenaStudio.Preprocessor.Data.Storage;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TATCalculationStep: TATBase
    {
        public TBsFastObjectList FLoadCases = new TBsFastObjectList();
        protected uint LVersion;
        public int FConstructionState;
        public int FCalculationParameter;
        public double FCoefficient;

        public override bool Add()
        {
            if (!base.Add())
            {
                return false;
            }
            return true;
        }

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            LVersion = ar.ReadVLI();
            // The fields after the list are read in stream order, so moving any read misaligns all
            // later values.
            FLoadCases.Read(ar, TBsObject.TATDataAttrKind.dk_A3PropertyLoad, true, TBsObject.TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode.lcc_None);
            FConstructionState = ar.ReadInt32();
            FCalculationParameter = ar.ReadInt32();
            FCoefficient = ar.ReadDouble();
            return true;
        }

        public override string ToString()
        {
            return base.ToString() + "TATConstructionState :\n" + "LVersion = " + LVersion.ToString() + "\n";
        }
    }
}
