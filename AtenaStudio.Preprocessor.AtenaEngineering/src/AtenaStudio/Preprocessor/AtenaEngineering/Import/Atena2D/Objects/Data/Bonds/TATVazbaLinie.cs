/*
 * Reads one line-bond record from a binary stream and keeps its bond type, transition-element
 * settings, GAP element node lists, node/group/geometry references and reinforcement flags. Read
 * must take fields in exactly the stored order, because each field is read only from where the
 * previous one ended and some fields exist only from certain versions onward. Records older than
 * version 3 have nodes 2 and 3 swapped in each four-node GAP element. Records of version 0 get the
 * nonlinear flag set to true.
 */
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Lists;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bonds
{
    class TATVazbaLinie : TFineObject
    {
        private enum TTypVazbyLinie { tvlVazany, tvlVolny, tvlPrechodovyPrvek }
        private enum TTypPrechPrvku { tppGAP }

        public uint Version;

        private TTypVazbyLinie ch_typvazby;
        private TTypPrechPrvku ch_prech_typ;
        private int ch_prech_material;
        private double ch_prech_tloustka;
        /// <summary>
        /// Node numbers of one GAP element. An entry of so_prvkygapu stays null when its stored
        /// node count is zero or negative.
        /// </summary>
        private class TPrvekGAPu
        {
            public int[] uzel;
        };
        private TPrvekGAPu[] so_prvkygapu;
        private int so_uzly_first;
        private int so_uzly_count;
        private int so_groupnr;
        private int so_geomnr;
        private bool ch_prech_nelinearni;
        private int Count;
        private bool[] ch_vazba_vyztuzi = null;

        /// <summary>
        /// Calls base.Read first so the stream is positioned at this record's Version. The method
        /// always returns true once all fields are consumed.
        /// </summary>
        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);

            Version = ar.ReadUInt32();
            ch_typvazby = (TTypVazbyLinie)ar.ReadInt32();
            ch_prech_typ = (TTypPrechPrvku)ar.ReadInt32();
            ch_prech_material = ar.ReadInt32();
            ch_prech_tloustka = ar.ReadDouble();
            //prvnich 8Bytu je referencni pocet + 0 - ??
            ar.ReadInt32();
            int count = ar.ReadInt32();
            // A count of zero or less leaves so_prvkygapu null rather than an empty array, and no
            // element data is read.
            if (count > 0)
            {
                so_prvkygapu = new TPrvekGAPu[count];
                for (int i = 0; i < count; i++)
                {
                    int pom = ar.ReadInt32();
                    if (pom > 0)
                    {
                        so_prvkygapu[i] = new TPrvekGAPu
                        {
                            uzel = new int[pom]
                        };
                        for (int j = 0; j < pom; j++)
                        {
                            so_prvkygapu[i].uzel[j] = ar.ReadInt32();
                        }
                        //2D a VAZBA_LINIE - verze < 3 => je opacne pro 4uzlovy GAP
                        if ((Version < 3) && (pom == 4))
                        {
                            // Swaps the last two nodes: stored nodes [a, b, c, d] become [a, b, d,
                            // c]. Elements with any other node count are left as stored.
                            int pomUzel = so_prvkygapu[i].uzel[2];
                            so_prvkygapu[i].uzel[2] = so_prvkygapu[i].uzel[3];
                            so_prvkygapu[i].uzel[3] = pomUzel;
                        }
                    }
	            }
            }

            so_uzly_first = ar.ReadInt32();
            so_uzly_count = ar.ReadInt32();
            so_groupnr = ar.ReadInt32();
            so_geomnr = ar.ReadInt32();
            //pokud je verze 0 - reznou vazbu podle puvodniho stanoveni nastavim do TRUE
            if (Version > 0)
            {
                ch_prech_nelinearni = ar.ReadBoolean();
            }
            else
            {
                ch_prech_nelinearni = true;
            }
            // The reinforcement flag list exists only from version 2. In older records, or when
            // Count is zero or less, ch_vazba_vyztuzi stays null.
            if (Version > 1)
            {
                Count = ar.ReadInt32();
                if (Count > 0)
                {
                    ch_vazba_vyztuzi = new bool[Count];
                    for (int i = 0; i < Count; i++)
                    {
                        ch_vazba_vyztuzi[i] = ar.ReadBoolean();
                    }
                }
            }
            return true;
        }
    }
}
