/*
 * Deserializes cross-section result records from a binary stream. These are extreme and single Mz,
 * Nx, Qy triples, and a section made of three points, two flags and element collections. Each Read
 * consumes fields strictly in file order and reports true. The section reader's layout depends on
 * a data version that the caller supplies rather than one read from the stream.
 */
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.MNQ {
    internal class TATMNQExtrem {
        double MinMz;
        double MinNx;
        double MinQy;
        double MaxMz;
        double MaxNx;
        double MaxQy;
        /// <summary>
        /// Minimums come first, then maximums, each in Mz, Nx, Qy order. All six are doubles, so
        /// swapping two reads would silently mislabel values rather than fail.
        /// </summary>
        public bool Read(FineBinaryReader ar) {
            MinMz = ar.ReadDouble();
            MinNx = ar.ReadDouble();
            MinQy = ar.ReadDouble();
            MaxMz = ar.ReadDouble();
            MaxNx = ar.ReadDouble();
            MaxQy = ar.ReadDouble();
            return true;
        }
    }
    internal class TATMNQVysledek {
        double Mz;
        double Nx;
        double Qy;
        public bool Read(FineBinaryReader ar) {
            Mz = ar.ReadDouble();
            Nx = ar.ReadDouble();
            Qy = ar.ReadDouble();
            return true;
        }
    }
    internal class TATMNQRez {
        TXYPt A;
        TXYPt B;
        TXYPt S;
        bool LimA;
        bool LimB;
        TPrvekRezu[]              Prvky;
        TPrvekRezuVyztuzi[]       PrvkyVyztuzi;
        int                       PrvekMakroS;
        /// <summary>
        /// Verze comes from the caller, not the stream, so a value that does not match the data
        /// shifts every later read.
        /// </summary>
        public bool Read(FineBinaryReader ar, int Verze) {
            // První model hlásí verzi 0     
            // VerzeDat = 1: přidána drátová výztuž     
            // VerzeDat = 2: PrvekMakroS     


            A = new TXYPt(0, 0, 0);
            A.Read(ar);

            B = new TXYPt(0, 0, 0);
            B.Read(ar);

            S = new TXYPt(0, 0, 0);
            S.Read(ar);

            LimA = ar.ReadBoolean();
            LimB = ar.ReadBoolean();

            // The count precedes a collection header integer that is read and discarded; a
            // negative count makes the array allocation throw OverflowException.
            int Count = ar.ReadInt32();

            ar.ReadInt32();          // TOBJCOLLECTIONHEADER     

            Prvky = new TPrvekRezu[Count];

            for (int i = 0; i < Count; i++) {
                Prvky[i] = new TPrvekRezu();
                Prvky[i].Read(ar);
            }

            if (Verze > 0) {
                Count = ar.ReadInt32();
                ar.ReadInt32();        // TOBJCOLLECTIONHEADER     

                PrvkyVyztuzi = new TPrvekRezuVyztuzi[Count];

                for (int i = 0; i < Count; i++) {
                    PrvkyVyztuzi[i] = new TPrvekRezuVyztuzi();
                    PrvkyVyztuzi[i].Read(ar);
                }
            }

            // With Verze 1 or lower, PrvekMakroS gets -1; with Verze 0, PrvkyVyztuzi also stays
            // null rather than becoming an empty array.
            if (Verze > 1)
                PrvekMakroS = ar.ReadInt32();
            else
                PrvekMakroS = -1;
            return true;
        }
    }
}
