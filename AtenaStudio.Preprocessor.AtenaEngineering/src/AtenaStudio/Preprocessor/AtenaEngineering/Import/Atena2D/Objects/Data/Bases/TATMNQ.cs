/*
 * Reads a record derived from TATRezBase from a binary stream, field by field in file order. It
 * reads the base data, a version, a division value and a list of TATMNQRez items. For versions
 * above 0 it then reads extremes and result rows in two placement blocks. For version 3 and above
 * it also reads selection modes and object streams for the macro-elements and the reinforcement.
 * Read only fills private fields and always returns true. Every value is taken in sequence, so a
 * missing or extra read shifts everything after it.
 */
using System;
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.MNQ;
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases;

internal class TATMNQ : TATRezBase
{
    // Fields

    public uint Version;

    private double Deleni;

    private TATMNQRez[] Rezy;

    private TATMNQExtrem[][] FMax;

    private TATMNQVysledek[][][] FVysledky;

    private TATMNQTypVyberu FMakroTypVyberu;

    private TFineObjectStream FMakroprvky;

    private TATMNQTypVyberu FVyztuzTypVyberu;

    private TFineObjectStream FVyztuze;

    // Nested Types

    private enum TATMNQTypVyberu
    {
        mnqtv_Vsechny,

        mnqtv_Vybrane
    }

    private enum TATMNQUmisteni
    {
        mumUzly,

        mumUzlyPrvku
    }

    // Methods

    public override bool Read(FineBinaryReader ar)
    {
        base.Read(ar);
        Version = ar.ReadUInt32();
        Deleni = ar.ReadDouble();
        // This value is passed to each TATMNQRez.Read so the items follow their own section
        // layout, separate from Version.
        var sectionVersion = ar.ReadInt32();
        // Read and discarded; it still has to be consumed to keep the stream position aligned.
        ar.ReadInt32();
        var count = ar.ReadInt32();
        // A negative count makes the array allocation throw; zero gives an empty array and no item
        // reads.
        Rezy = new TATMNQRez[count];
        for (var g = 0; g < count; g++)
        {
            Rezy[g] = new TATMNQRez();
            Rezy[g].Read(ar, sectionVersion);
        }

        if (Version > 0u)
        {
            ar.ReadInt32();
            // Evaluates to 2, one slot per TATMNQUmisteni member; slot 0 below holds the first
            // block and slot 1 the second, in enum order.
            var placementCount = Enum.GetNames(typeof(TATMNQUmisteni)).Length;
            FMax = new TATMNQExtrem[placementCount][];
            FVysledky = new TATMNQVysledek[placementCount][][];
            count = ar.ReadInt32();
            // When the count is zero or negative, slot 0 of both arrays stays null and the loop
            // below does not run.
            if (count > 0)
            {
                FMax[0] = new TATMNQExtrem[count];
                FVysledky[0] = new TATMNQVysledek[count][];
            }

            var nodeEntry = 0;
            while (nodeEntry < count)
            {
                var nodeResultCount = ar.ReadInt32();
                // An entry whose result count is zero or less reads nothing more, so its extreme
                // and result row stay null. Example: counts 2, 0, 3 give rows of 2 and 3 results
                // with a null between.
                if (nodeResultCount > 0)
                {
                    FMax[0][nodeEntry] = new TATMNQExtrem();
                    FMax[0][nodeEntry].Read(ar);
                    FVysledky[0][nodeEntry] = new TATMNQVysledek[nodeResultCount];
                    for (var nodeResult = 0; nodeResult < nodeResultCount; nodeResult++)
                    {
                        FVysledky[0][nodeEntry][nodeResult] = new TATMNQVysledek();
                        FVysledky[0][nodeEntry][nodeResult].Read(ar);
                    }
                }

                checked
                {
                    ++nodeEntry;
                }
            }

            // Second block, same layout as the first, stored in slot 1.
            count = ar.ReadInt32();
            if (count > 0)
            {
                FMax[1] = new TATMNQExtrem[count];
                FVysledky[1] = new TATMNQVysledek[count][];
            }

            var elementNodeEntry = 0;
            while (elementNodeEntry < count)
            {
                var elementNodeResultCount = ar.ReadInt32();
                if (elementNodeResultCount > 0)
                {
                    FMax[1][elementNodeEntry] = new TATMNQExtrem();
                    FMax[1][elementNodeEntry].Read(ar);
                    FVysledky[1][elementNodeEntry] = new TATMNQVysledek[elementNodeResultCount];
                    for (var elementNodeResult = 0; elementNodeResult < elementNodeResultCount; elementNodeResult++)
                    {
                        FVysledky[1][elementNodeEntry][elementNodeResult] = new TATMNQVysledek();
                        FVysledky[1][elementNodeEntry][elementNodeResult].Read(ar);
                    }
                }

                checked
                {
                    ++elementNodeEntry;
                }
            }
        }

        // Files before version 3 carry no selection data, so both modes default to mnqtv_Vsechny
        // and the two streams stay null.
        if (Version < 3u)
        {
            FMakroTypVyberu = TATMNQTypVyberu.mnqtv_Vsechny;
            FVyztuzTypVyberu = TATMNQTypVyberu.mnqtv_Vsechny;
        }
        else
        {
            FMakroTypVyberu = (TATMNQTypVyberu)ar.ReadInt32();
            FMakroprvky = new TFineObjectStream();
            FMakroprvky.Read(ar, true);
            FVyztuzTypVyberu = (TATMNQTypVyberu)ar.ReadInt32();
            FVyztuze = new TFineObjectStream();
            FVyztuze.Read(ar, true);
        }

        return true;
    }
}
