/*
 * Reads an Atena 3D load case: the base load case data, then its load objects, then a self-weight
 * direction. Add registers the objects under the case number and needs Read to run first, since
 * Read creates the object list.
 */
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.AtenaEngineering.Import;
using AtenaStudio.Preprocessor.Data.Storage;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TA3LoadCase: TATLoadCase
    {
        protected uint LVersion;
        protected TA3LoadObjectList LoadObjectList;
        private TXYZPt FSelfWeightDirection;

        public override bool Add()
        {
            if (!base.Add())
            {
                return false;
            }
            if ( !LoadObjectList.Add( FNumber ) )
            {
                return false;
            }
            return true;
        }

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            LVersion = ar.ReadVLI();

            LoadObjectList = new TA3LoadObjectList();
            // Each object is preceded by an Int32 data kind tag, and a dk_None tag ends the list,
            // so an empty list is a single dk_None.
            for (TBsObject.TATDataKind i = (TBsObject.TATDataKind)ar.ReadInt32(); i != TBsObject.TATDataKind.dk_None; i = (TBsObject.TATDataKind)ar.ReadInt32())
            {
                LoadObjectList.Read(ar, TBsObject.TATDataAttrKind.dk_A3PropertyLoad, true, i, FCode);
            }
            FSelfWeightDirection = new TXYZPt(0.0, 0.0, 0.0);
            FSelfWeightDirection.Read(ar);
            return true;
        }

        public override string ToString()
        {
            return base.ToString() + "TA3LoadCase :\n" + "LVersion = " + LVersion.ToString() + "\n";
        }
    }
}
