/*
 * Reads a node record that adds a displacement vector to the TATStycnikPodpora data. In Add it
 * turns the record into an AmDisplacement on the last GmPoint imported under prvek and attaches it
 * to the given load case. Add uses ch_pokles, which only Read sets, so Read must come first.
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
    internal class TATStycnikPokles : TATStycnikPodpora
    {
        public uint Version;
        private TXYPt ch_pokles;

        public override bool Read(FineBinaryReader ar)
        {

            base.Read(ar);
            Version = ar.ReadUInt32();
            ch_pokles = new TXYPt(0.0, 0.0, 0.0);
            ch_pokles.Read(ar);
            return true;

        }

        public override bool Add(int LoadCaseId)
        {
            ConditionSubject condType = ConditionSubject.Point;
            // Last() throws if no load case has this Id, so the load case must exist before Add is
            // called.
            AmLoadCase lc = DataCenter.Instance.AmLoadCases.Where(p => p.Id == LoadCaseId).Last();
            AmDisplacement disp = new AmDisplacement(condType);
            disp.SetLoadCase(lc, false, true);
            // A direction is active only when its ch_podepreni flag is tpPevne and its
            // displacement is nonzero. For example, ch_pokles (0, -0.002) with both flags tpPevne
            // activates only Y, with -0.002.
            disp.ActivateDisplacementX = (ch_podepreni_X == TTypPodepreni.tpPevne);
            disp.DisplacementX = ch_pokles.X;
            disp.ActivateDisplacementY = (ch_podepreni_Y == TTypPodepreni.tpPevne);
            disp.DisplacementY = ch_pokles.Y;
            if (disp.DisplacementX == 0.0) disp.ActivateDisplacementX = false;
            if (disp.DisplacementY == 0.0) disp.ActivateDisplacementY = false;

            GmPoint subject = DataCenter.Instance.GmPoints.Where(p => p.ImportedId == prvek).Last();
            // The name uses the GmPoint's own Id rather than prvek; point Id 12 in load case 3
            // gives "Point 12 Displacement LC3".
            disp.Name = "Point " + subject.Id.ToString() + " Displacement LC" + LoadCaseId.ToString();
            if (disp.Name is null) return false;
            if (!(subject is null)) disp.AddGeometrySubject(subject, true);
            DataCenter.Instance.AmConditions.Add(disp);
            lc.RemoveCondition(disp, false);
            lc.AddCondition(disp, false);
            return true;
        }
    }
}
