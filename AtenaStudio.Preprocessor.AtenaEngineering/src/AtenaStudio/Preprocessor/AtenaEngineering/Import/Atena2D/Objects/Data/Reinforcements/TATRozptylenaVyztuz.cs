/*
 * Reads one reinforcement record from the Atena 2D binary stream into fields. The record holds a
 * material index, two integers, the so_trojuhelniky and so_ctyruhelniky arrays of TPrvekMakra, and
 * a node range given as a first index and a count. Every value is taken from the current stream
 * position, so the reads must stay in this exact order.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.AtenaEngineering.Import;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Tools;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Reinforcements
{
    class TATRozptylenaVyztuz : TFineObject
    {
        public uint Version;
        int ch_material;
        int so_grnrtrojuhelniky;
        int so_grnrctyruhelniky;

        TPrvekMakra[] so_trojuhelniky;
        TPrvekMakra[] so_ctyruhelniky;

        int so_uzly_first;
        int so_uzly_count;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            Version = ar.ReadUInt32();
            ch_material = ar.ReadInt32();
            so_grnrtrojuhelniky = ar.ReadInt32();
            so_grnrctyruhelniky = ar.ReadInt32();

            // Read before both arrays and passed to every TPrvekMakra constructed in them.
            int pocetuzlu = ar.ReadInt32();

            int pocet;

            pocet = ar.ReadInt32();
            // A count of zero or less reads no elements and leaves the array null, so users of
            // so_trojuhelniky must handle null rather than an empty array; so_ctyruhelniky below
            // follows the same rule.
            if (pocet > 0)
            {
                so_trojuhelniky = new TPrvekMakra[pocet];
                for (int i = 0; i < pocet; i++)
                {
                    so_trojuhelniky[i] = new TPrvekMakra(pocetuzlu);
                    so_trojuhelniky[i].Read(ar);
                }
            }

            pocet = ar.ReadInt32();
            if (pocet > 0)
            {
                so_ctyruhelniky = new TPrvekMakra[pocet];
                for (int i = 0; i < pocet; i++)
                {
                    so_ctyruhelniky[i] = new TPrvekMakra(pocetuzlu);
                    so_ctyruhelniky[i].Read(ar);
                }
            }

            // These come after both arrays, so they line up only if every TPrvekMakra.Read
            // consumes exactly its own bytes.
            so_uzly_first = ar.ReadInt32();
            so_uzly_count = ar.ReadInt32();

            return true;
        }
    }
}
