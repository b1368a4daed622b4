/*
 * Reads an Atena 2D point support record and turns it into a point constraint. Read takes the base
 * load header, then Version, the node index, two support types, a direction code and a rotation
 * point. Add activates X and Y only for the tpPevne support type. It finds the point by ImportedId
 * rather than by Id, so points must have been imported with that field set. Unlike the line
 * records, a missing point does not make Add return false; the constraint is still registered.
 */
using System.Linq;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using Settings = AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Loads
{
    class TATStycnikPodpora : TATZatizeni
    {
        public uint Version;
        /// <summary>
        /// Matched directly against GmPoint.ImportedId, with none of the +1 offset used for curve
        /// Ids.
        /// </summary>
        public int prvek;

        public TTypPodepreni ch_podepreni_X;
        public TTypPodepreni ch_podepreni_Y;

        public enum TSmerPodporyStycniku
        {
            spsGlobalni = 0,
            spsGlobalniNatoceny = 1,
            spsRuzne = 2
        }

        TSmerPodporyStycniku ch_smer;

        TXYPt ch_natoceni;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            Version = ar.ReadUInt32();
            prvek = ar.ReadInt32();
            ch_podepreni_X = (TTypPodepreni)ar.ReadInt32();
            ch_podepreni_Y = (TTypPodepreni)ar.ReadInt32();
            ch_smer = (TSmerPodporyStycniku)ar.ReadInt32();
            ch_natoceni = new TXYPt();
            ch_natoceni.Read(ar);
            return true;
        }

        public virtual bool Add(int LoadCaseId)
        {
            Settings.ConditionSubject subject = Settings.ConditionSubject.Point;

            // Last() throws when no load case has this Id.
            AmLoadCase loadcase = DataCenter.Instance.AmLoadCases.Where(p => p.Id == LoadCaseId).Last();
            AmConstraint PodporaBod = new AmConstraint(subject);
            PodporaBod.SetLoadCase(loadcase, false, true);
            PodporaBod.ActivateConstraintX = ch_podepreni_X == TATZatizeni.TTypPodepreni.tpPevne;
            PodporaBod.ActivateConstraintY = ch_podepreni_Y == TATZatizeni.TTypPodepreni.tpPevne;

            // When no point matches, item is null and the support is added without a point.
            var item = DataCenter.Instance.GmPoints.Where(p => p.ImportedId == prvek ).LastOrDefault();

            // The name uses the point's model Id, not the imported index. With no point and
            // LoadCaseId 3, it reads "Point  Support LC3", with two spaces.
            PodporaBod.Name = "Point " + (item != null ? item.Id.ToString() : "") + " Support LC" + LoadCaseId.ToString();
            if (PodporaBod.Name == null) return false;

            if (item != null)
                PodporaBod.AddGeometrySubject(item, true);

            DataCenter.Instance.AmConditions.Add(PodporaBod);

            loadcase.RemoveCondition(PodporaBod, false);
            loadcase.AddCondition(PodporaBod, false);
            return true;
        }
    }
}
