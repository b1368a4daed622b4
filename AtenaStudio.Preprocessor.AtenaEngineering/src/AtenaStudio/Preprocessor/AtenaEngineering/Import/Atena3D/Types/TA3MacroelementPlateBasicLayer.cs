/*
 * Reads one basic plate layer: a version, a material index and its part.
 */
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    class TA3MacroelementPlateBasicLayer
    {
        protected uint LVersion;
        public int Material;
        private double Part;

        public bool Read(FineBinaryReader ar, TBsObject.TATDataKind _DataKind=TBsObject.TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode FCode=TATLoadCase.TATLoadCaseCode.lcc_None)
        {
            LVersion = ar.ReadVLI();
            Material = ar.ReadInt32();
            Part = ar.ReadDouble();
            // For versions below 2 the part is multiplied by 100, so 0.25 read from such a record
            // is stored as 25; later versions are kept as read.
            if (LVersion < 2)
                Part = Part * 100;
            return true;
        }

        public override string ToString() { return base.ToString() + "TATBase :\nVersion = " + LVersion.ToString() + "\n"; }

    }
}
