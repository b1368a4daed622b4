/*
 * Reads joint support records from a binary stream and turns them into constraints in the analytic
 * model. Every Read calls its base Read first, so a record holds the TATZatizeni header, then the
 * TATStycnikPodpora fields, and for TATStycnikPokles one extra point. Add must run after Read: it
 * builds an AmConstraint for one load case and attaches it to the point whose ImportedId equals
 * prvek.
 */
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace WelmeTec
{
    partial class Program
    {
        #region TTypPodepreni
        private class TATZatizeni : TFineObject
        {
            public uint Version;
            private int Odkaz;

            public enum TTypPodepreni
            {
                tpVolne, tpPevne, tpRuzne
            }

            public override Boolean Read(FineBinaryReader ar)
            {
                base.Read(ar);
                Version = ar.ReadUInt32();
                Odkaz = ar.ReadInt32();
                return true;
            }
        }
        #endregion

        #region TATStycnikPodpora
        private class TATStycnikPodpora : TATZatizeni
        {
            public enum TSmerPodporyStycniku
            {
                spsGlobalni
                , spsGlobalniNatoceny
                , spsRuzne
            };

            public uint Version;
            public int prvek;
            public TATZatizeni.TTypPodepreni ch_podepreni_X;
            public TATZatizeni.TTypPodepreni ch_podepreni_Y;
            private TSmerPodporyStycniku ch_smer;
            private TXYPt ch_natoceni;

            /// <summary>
            /// The stream holds the inherited header, this class's version, the element id, the X
            /// and Y support kinds and the direction as int32 values, then the rotation point,
            /// which its own Read fills in.
            /// </summary>
            public override Boolean Read(FineBinaryReader ar)
            {
                base.Read(ar);
                Version = ar.ReadUInt32();
                prvek = ar.ReadInt32();
                ch_podepreni_X = (TATZatizeni.TTypPodepreni)ar.ReadInt32();
                ch_podepreni_Y = (TATZatizeni.TTypPodepreni)ar.ReadInt32();
                ch_smer = (TSmerPodporyStycniku)ar.ReadInt32();
                ch_natoceni = new TXYPt(0, 0, 0);
                ch_natoceni.Read(ar);
                return true;
            }

            /// <summary>
            /// A load case with LoadCaseId must already exist, since Last throws
            /// InvalidOperationException when nothing matches. If several match, the last one is
            /// used.
            /// </summary>
            public virtual Boolean Add(Int32 LoadCaseId)
            {
                ConditionSubject tt = ConditionSubject.ConstraintJoint;

                var lc = DataCenter.Instance.AmLoadCases.Where(p => p.Id == LoadCaseId).Last();
                AmConstraint item = new AmConstraint(tt);

                item.SetLoadCase(lc);  //poradi musi zustat
                // Only tpPevne activates a direction; tpVolne and tpRuzne both leave it inactive.
                item.ActivateConstraintX = (ch_podepreni_X == TTypPodepreni.tpPevne); //poradi musi zustat
                item.ActivateConstraintY = (ch_podepreni_Y == TTypPodepreni.tpPevne); //poradi musi zustat

                // When several points share the imported id, the last one wins. With none, the
                // constraint is still registered, just without a geometry subject.
                GmPoint node = DataCenter.Instance.GmPoints.Where(p => p.ImportedId == prvek).LastOrDefault();
                // For example, point Id 12 and load case 3 give "Point 12 Support LC3"; without a
                // point the id part is empty, giving "Point  Support LC3".
                item.Name = "Point " + (node != null ? node.Id.ToString() : "") + " Support LC" + LoadCaseId.ToString();

                if (item.Name == null) return false;

                if (node != null)
                {
                    item.AddGeometrySubject(node);
                }
                DataCenter.Instance.AmConditions.Add(item);

                //after creating joint constraint we need to update LC in order to regenerate necessary data
                lc.RemoveCondition(item);
                lc.AddCondition(item);

                return true;
            }

        }

        #endregion

        #region TATStycnikPokles
        private partial class TATStycnikPokles : TATStycnikPodpora
        {
            public uint Version;
            private TXYPt ch_pokles;

            /// <summary>
            /// Reads the whole TATStycnikPodpora record first, then this class's own version and
            /// point. Add is inherited unchanged.
            /// </summary>
            public override Boolean Read(FineBinaryReader ar)
            {
                base.Read(ar);
                Version = ar.ReadUInt32();
                ch_pokles = new TXYPt(0, 0, 0);
                ch_pokles.Read(ar);
                return true;
            }

        }
        #endregion

    }
}
