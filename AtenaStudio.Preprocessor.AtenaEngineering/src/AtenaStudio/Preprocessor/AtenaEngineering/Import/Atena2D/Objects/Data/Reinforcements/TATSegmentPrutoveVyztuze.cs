/*
 * Reads one segment record after the base fields: a type code, a point, a centre point, a radius
 * and a direction flag, always in that fixed order. Only the point is public; the other fields
 * stay private.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Tools;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Reinforcements
{
    class TATSegmentPrutoveVyztuze : TFineObject
    {
        public uint Version;

        /// <summary>
        /// The numeric values match the integer codes stored in the file.
        /// </summary>
        enum TTypSegmentu
        {
            tsgPocatek = 0,
            tsgUsecka = 1,
            tsgOblouk = 2,
            tsgKruznice = 3
        }
        TTypSegmentu Typ;

        public TXYPt Bod;
        TXYPt Stred;
        double Polomer;
        bool KladnySmer;

        /// <summary>
        /// The centre, radius and direction are always read, whatever the segment type, because the
        /// record layout is fixed.
        /// </summary>
        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            Version = ar.ReadUInt32();
            // A code outside 0 to 3 still casts and is kept as an unnamed value.
            Typ = (TTypSegmentu)ar.ReadInt32();
            Bod = new TXYPt();
            Bod.Read(ar);
            Stred = new TXYPt();
            Stred.Read(ar);
            Polomer = ar.ReadDouble();
            KladnySmer = ar.ReadBoolean();
            return true;
        }
    }
}
