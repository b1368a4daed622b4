/*
 * Reads a point load record holding a target point number, a magnitude, a direction code and an
 * orientation. In Add it turns the record into an AmLoadForce on the last GmPoint imported under
 * prvek. The force is registered in DataCenter and attached to the load case with the given Id.
 * Read must run before Add, which uses the values it sets.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.AtenaEngineering.Import;
using AtenaStudio.Preprocessor.Settings;
using System.Linq;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Loads
{
    internal class TATStycnikSila : TATZatizeni
    {
        public uint Version;
        private int prvek;
        private double ch_velikost;
        private int ch_smer;
        private TXYPt ch_natoceni;

        public override bool Read(FineBinaryReader ar)
        {

            base.Read(ar);
            Version = ar.ReadUInt32();
            prvek = ar.ReadInt32();
            ch_velikost = ar.ReadDouble();
            ch_smer = ar.ReadInt32();
            ch_natoceni = new TXYPt(0.0, 0.0, 0.0);
            ch_natoceni.Read(ar);
            return true;
        }

        public virtual bool Add(int LoadCaseId)
        {
            ConditionSubject condType = ConditionSubject.Point;
            AmLoadCase lc = DataCenter.Instance.AmLoadCases.Where(p => p.Id == LoadCaseId).Last();

            AmLoadForce ld = new AmLoadForce(condType);
            ld.SetLoadCase(lc, false, true);

            // Codes 0, 2 and 5 activate X, and codes 1, 3, 4, 6 and 7 activate Y. In either case
            // both components get ch_velikost, so the activation flag alone picks the axis. Any
            // other code matches no case and leaves the force fields unset.
            switch (ch_smer)
            {
                case 0:
                case 2:
                case 5:
                    ld.ActivateForceX = true;
                    ld.ForceX = ch_velikost;
                    ld.ActivateForceY = false;
                    ld.ForceY = ch_velikost;
                    break;
                case 1:
                case 3:
                case 4:
                case 6:
                case 7:
                    ld.ActivateForceX = false;
                    ld.ForceX = ch_velikost;
                    ld.ActivateForceY = true;
                    ld.ForceY = ch_velikost;
                    break;
            }

            GmPoint subject = DataCenter.Instance.GmPoints.Where(p => p.ImportedId == prvek).Last();
            // For example, point Id 12 in load case 3 gives "Point 12 Force LC3".
            ld.Name = "Point " + subject.Id + " Force LC" + LoadCaseId.ToString();
            if (ld.Name is null) return false;
            if (!(subject is null)) ld.AddGeometrySubject(subject, true);
            DataCenter.Instance.AmConditions.Add(ld);
            lc.RemoveCondition(ld, false);
            lc.AddCondition(ld, false);
            return true;
        }
    }
}
