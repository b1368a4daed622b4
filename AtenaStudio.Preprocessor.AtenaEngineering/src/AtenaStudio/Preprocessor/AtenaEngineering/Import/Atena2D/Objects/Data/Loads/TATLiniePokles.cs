/*
 * Reads a line settlement record and turns it into a displacement condition on a curve. Read first
 * lets the support base class read its own fields, so the support types and element index come
 * before this class's Version and settlement vector in the stream. Add replaces the base Add and
 * never calls it, so a settlement record produces only an AmDisplacement and no constraint.
 */
using System.Linq;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using Settings = AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Loads
{
    class TATLiniePokles : TATLiniePodpora
    {
        /// <summary>
        /// Hides the base Version field, so the support part's version stays in
        /// TATLiniePodpora.Version.
        /// </summary>
        public uint Version;

        TXYPt ch_pokles;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            Version = ar.ReadUInt32();
            ch_pokles = new TXYPt();
            ch_pokles.Read(ar);
            return true;
        }

        /// <summary>
        /// Builds a displacement condition with the stored settlement on the curve, as a node
        /// settlement does on its point.
        /// </summary>
        public override bool Add(int LoadCaseId)
        {
            // Here the curve is checked before the load case lookup, so a missing curve returns
            // false before Last() can throw on a missing load case.
            if (DataCenter.Instance.GmCurves.Where(p => p.Id == prvek + 1).Count() == 0) return false;
            GmCurve item = DataCenter.Instance.GmCurves.Where(p => p.Id == prvek + 1).Last();
            AmLoadCase loadcase = DataCenter.Instance.AmLoadCases.Where(p => p.Id == LoadCaseId).Last();
            AmDisplacement PoklesLinie = new AmDisplacement(Settings.ConditionSubject.Curve);
            PoklesLinie.SetLoadCase(loadcase, false, true);
            // As for a node, only a fixed direction with a nonzero settlement is prescribed.
            PoklesLinie.ActivateDisplacementX = ch_podepreni_X == TTypPodepreni.tpPevne && ch_pokles.X != 0.0;
            // The value is stored even when the direction is inactive: a free X with a settlement
            // of 0.005 keeps DisplacementX = 0.005 but does not activate it.
            PoklesLinie.DisplacementX = ch_pokles.X;
            PoklesLinie.ActivateDisplacementY = ch_podepreni_Y == TTypPodepreni.tpPevne && ch_pokles.Y != 0.0;
            PoklesLinie.DisplacementY = ch_pokles.Y;
            PoklesLinie.Name = "Line " + item.Id.ToString() + " Displacement LC" + LoadCaseId.ToString();
            PoklesLinie.AddGeometrySubject(item, true);
            DataCenter.Instance.AmConditions.Add(PoklesLinie);
            loadcase.RemoveCondition(PoklesLinie, false);
            loadcase.AddCondition(PoklesLinie, false);
            return true;
        }
    }
}
