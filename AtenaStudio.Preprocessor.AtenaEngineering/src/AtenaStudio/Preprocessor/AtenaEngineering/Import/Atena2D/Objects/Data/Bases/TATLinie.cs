/*
 * Reads a line record and, when asked, turns it into a straight GmLineCurve between two already
 * imported GmPoints, which it registers in DataCenter. The record follows the TATBase2D fields.
 * Its two end point numbers come first, then the curve is optionally built, and then the remaining
 * geometry, refinement and neighbour values and four nested object streams are read.
 */
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.AtenaEngineering.Import;
using CALMENO.GeometryLibrary;
using System.Linq;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases
{
    internal class TATLinie : TATBase2D
    {
        /// <summary>
        /// Hides the base class's Version, so each class level keeps the version number it read
        /// itself.
        /// </summary>
        public uint Version;
        private TATLinie.TTypLinie tp_typ;
        private int tp_stycnik1;
        private int tp_stycnik2;
        private TXYPt tp_stred;
        private double tp_polomer;
        private bool tp_kladnysmysl;
        private double tp_pocatek;
        private TATLinie.TTypZahusteniLinie si_typzahusteni;
        private int si_pocet;
        private double si_radius;
        private double si_delka;
        private int tr_okolnioblast1;
        private int tr_okolnioblast2;
        private TFineObjectStream ch_vazba;
        private TFineObjectStream so_uzlyokolnioblasti1;
        private TFineObjectStream so_uzlyokolnioblasti2;
        private TFineObjectStream ch_pruziny;

        public override bool Read(FineBinaryReader ar)
        {
            return Read(ar, true);
        }

        /// <summary>
        /// With active false the whole record is still read, so the reader stays positioned at the
        /// next object; only the model update is skipped.
        /// </summary>
        public bool Read(FineBinaryReader ar, bool active)
        {
            base.Read(ar);
            Version = ar.ReadUInt32();
            tp_typ = (TATLinie.TTypLinie)ar.ReadInt32();
            tp_stycnik1 = ar.ReadInt32();
            tp_stycnik2 = ar.ReadInt32();
            if (active)
            {
                // Last() takes the most recently added point with that ImportedId and throws if
                // there is none, so end points must be imported before their lines.
                GmPoint pt1 = DataCenter.Instance.GmPoints.Where(p => p.ImportedId == tp_stycnik1).Last();
                GmPoint pt2 = DataCenter.Instance.GmPoints.Where(p => p.ImportedId == tp_stycnik2).Last();
                // Each geometry point gets the Id of its GmPoint before the curve is built on
                // them.
                pt1.CcPoint.Id = pt1.Id;
                pt2.CcPoint.Id = pt2.Id;
                GmLineCurve lc = new GmLineCurve(new CcLineCurve(pt1.CcPoint, pt2.CcPoint));
                pt1.AddParentCurve(lc);
                pt2.AddParentCurve(lc);
                // ch_cislo becomes both the curve's ImportedId and its display name; for example,
                // 7 gives the name "7".
                lc.ImportedId = ch_cislo;
                lc.Name = ch_cislo.ToString();
                DataCenter.Instance.GmCurves.Add(lc);
                lc.CcCurve.Id = lc.Id;
            }
            tp_stred = new TXYPt(0.0, 0.0, 0.0);
            tp_stred.Read(ar);
            tp_polomer = ar.ReadDouble();
            tp_kladnysmysl = ar.ReadBoolean();
            tp_pocatek = ar.ReadDouble();
            si_typzahusteni = (TATLinie.TTypZahusteniLinie)ar.ReadInt32();
            si_pocet = ar.ReadInt32();
            si_radius = ar.ReadDouble();
            si_delka = ar.ReadDouble();
            tr_okolnioblast1 = ar.ReadInt32();
            tr_okolnioblast2 = ar.ReadInt32();
            ch_vazba = new TFineObjectStream();
            ch_vazba.Read(ar, true);
            so_uzlyokolnioblasti1 = new TFineObjectStream();
            so_uzlyokolnioblasti1.Read(ar, true);
            so_uzlyokolnioblasti2 = new TFineObjectStream();
            so_uzlyokolnioblasti2.Read(ar, true);
            ch_pruziny = new TFineObjectStream();
            ch_pruziny.Read(ar, true);
            return true;
        }

        private enum TTypLinie
        {
            tlUsecka,
            tlOblouk,
            tlKruznice
        }

        private enum TTypZahusteniLinie
        {
            tzlNeni,
            tzlDelkou,
            tzlPoctem
        }
    }
}
