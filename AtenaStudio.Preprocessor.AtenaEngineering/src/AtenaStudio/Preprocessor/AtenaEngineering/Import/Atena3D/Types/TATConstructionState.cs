/*
 * Reads a construction state record, which adds only a version and a name after the base data; Add
 * passes straight to the base class and ToString appends both values to the base text.
 */
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.AtenaEngineering.Import;
using AtenaStudio.Preprocessor.Data.Storage;


namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TATConstructionState: TATBase
    {
        protected uint LVersion;
        public string FName;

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
            // The name follows the version in the stream, so the two reads must stay in this
            // order.
            FName = ar.ReadString();
            return true;
        }

        public override string ToString()
        {
            var s = base.ToString();
            s += "TATConstructionState :\n" +
                "LVersion = " + LVersion.ToString() + "\n" +
                "FName = " + FName + "\n";
            return s;
        }
    }
}
