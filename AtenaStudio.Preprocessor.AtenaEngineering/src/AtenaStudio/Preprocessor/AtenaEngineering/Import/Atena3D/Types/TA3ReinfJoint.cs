/*
 * Reads one reinforcement joint coordinate from the stream and, on Add, turns it into a named
 * geometric point in the data center, keyed by the joint number and the caller's Id.
 */
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.AtenaEngineering.Import;
using AtenaStudio.Preprocessor.Data.Storage;


namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TA3ReinfJoint: TA3ReinfOwnedBase
    {
        protected uint LVersion;
        private TXYZPt FXYZPt = new TXYZPt(0, 0, 0);

        public override bool Add(int Id)
        {
            var o = new GmPoint( FXYZPt.X, FXYZPt.Y, FXYZPt.Z );
            // Addition binds before the shift, so Id 2 and FNumber 5 give (3 << 16) ^ 5 = 196613.
            o.ImportedId = (Id + 1 << 16) ^ FNumber;
            o.Name = "ReinfJoint " + FNumber + " - " + Id;
            DataCenter.Instance.GmPoints.Add( o );
            return true;
        }

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            LVersion = ar.ReadVLI();
            FXYZPt.Read(ar);
            return true;
        }

        public override string ToString()
        {
            return base.ToString() + "TATConstructionState :\n" + "LVersion = " + LVersion.ToString() + "\n";
        }
    }
}
