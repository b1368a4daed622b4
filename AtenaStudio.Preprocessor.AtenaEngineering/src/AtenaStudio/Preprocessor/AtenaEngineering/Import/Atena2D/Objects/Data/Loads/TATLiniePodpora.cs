/*
 * Reads one line support record from the Atena 2D binary import stream and turns it into a curve
 * constraint in the model held by DataCenter. Read takes the common load header through the base
 * class and then this record's fields in a fixed stream order. Add must run after Read and after
 * the referenced curves and load cases exist. Add builds an AmConstraint, attaches it to the curve
 * whose Id is one more than the stored element index, and registers it both in AmConditions and in
 * the load case. The protected fields are shared with the settlement subclass.
 */
using System.Linq;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using Settings = AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Loads
{
    class TATLiniePodpora : TATZatizeni
    {
        public uint Version;
        protected int prvek;

        protected TTypPodepreni ch_podepreni_X;
        protected TTypPodepreni ch_podepreni_Y;

        enum TSmerPodporyLinie
        {
            splGlobalni = 0,
            splGlobalniNatoceny = 1,
            splLokalni = 2,
            splLokalniNatoceny = 3,
            splRuzne = 4
        }

        TSmerPodporyLinie ch_smer;

        TXYPt ch_natoceni;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            Version = ar.ReadUInt32();
            prvek = ar.ReadInt32();
            ch_podepreni_X = (TTypPodepreni)ar.ReadInt32();
            ch_podepreni_Y = (TTypPodepreni)ar.ReadInt32();
            ch_smer = (TSmerPodporyLinie)ar.ReadInt32();
            ch_natoceni = new TXYPt();
            ch_natoceni.Read(ar);
            return true;
        }

        /// <summary>
        /// Returns false when no curve has Id prvek + 1. At that point the constraint has been
        /// created and configured but has not been added to AmConditions or to the load case.
        /// </summary>
        public virtual bool Add(int LoadCaseId)
        {
            Settings.ConditionSubject subject = Settings.ConditionSubject.Curve;

            // Last() takes the final match when several load cases share the Id, and it throws
            // when none matches, so the load case must already exist.
            AmLoadCase loadcase = DataCenter.Instance.AmLoadCases.Where(p => p.Id == LoadCaseId).Last();
            AmConstraint PodporaLinie = new AmConstraint(subject);
            PodporaLinie.SetLoadCase(loadcase, false, true);
            // Only tpPevne activates a direction; any other support type leaves that direction
            // inactive.
            PodporaLinie.ActivateConstraintX = ch_podepreni_X == TATZatizeni.TTypPodepreni.tpPevne;
            PodporaLinie.ActivateConstraintY = ch_podepreni_Y == TATZatizeni.TTypPodepreni.tpPevne;
            // Curve Ids are one above the stored element index, so prvek 0 looks up the curve with
            // Id 1.
            if (DataCenter.Instance.GmCurves.Where(p => p.Id == prvek + 1).Count()==0) return false;

            GmCurve item = DataCenter.Instance.GmCurves.Where(p => p.Id == prvek + 1).Last();

            PodporaLinie.Name = "Line " + item.Id.ToString() + " Support LC" + LoadCaseId.ToString();
            if (PodporaLinie.Name == null) return false;

            if (item != null)
                PodporaLinie.AddGeometrySubject(item, true);

            DataCenter.Instance.AmConditions.Add(PodporaLinie);

            loadcase.RemoveCondition(PodporaLinie, false);
            loadcase.AddCondition(PodporaLinie, false);

            return true;
        }
    }
}
