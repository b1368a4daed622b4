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
        // The base record is read first; every field below follows it in the stream, so the read
        // order here must match the file layout exactly.
        base.Read(ar);
        Version = ar.ReadUInt32();
        Deleni = ar.ReadDouble();
        var c = ar.ReadInt32();
        // This value is read only to keep the stream aligned; it is not stored.
        ar.ReadInt32();
        var e = ar.ReadInt32();
        // A zero count gives an empty array; a negative count throws before any section is read.
        Rezy = new TATMNQRez[e];
        for (var g = 0; g < e; g++)
        {
            Rezy[g] = new TATMNQRez();
            Rezy[g].Read(ar, c);
        }

        // Version 0 files carry no extreme or result blocks, so FMax and FVysledky stay null.
        if (Version > 0u)
        {
            ar.ReadInt32();
            // One slot per placement kind, so slot 0 holds node results and slot 1 holds element
            // node results.
            var i = Enum.GetNames(typeof(TATMNQUmisteni)).Length;
            FMax = new TATMNQExtrem[i][];
            FVysledky = new TATMNQVysledek[i][][];
            e = ar.ReadInt32();
            // With zero entries the slot's arrays stay null even though the loop below then does
            // not run.
            if (e > 0)
            {
                FMax[0] = new TATMNQExtrem[e];
                FVysledky[0] = new TATMNQVysledek[e][];
            }

            var m = 0;
            while (m < e)
            {
                var p = ar.ReadInt32();
                // An entry with a zero result count has no extreme record either, leaving both of
                // its slots null.
                if (p > 0)
                {
                    FMax[0][m] = new TATMNQExtrem();
                    FMax[0][m].Read(ar);
                    FVysledky[0][m] = new TATMNQVysledek[p];
                    for (var @as = 0; @as < p; @as++)
                    {
                        FVysledky[0][m][@as] = new TATMNQVysledek();
                        FVysledky[0][m][@as].Read(ar);
                    }
                }

                // The increment is checked so an overflowing counter throws instead of wrapping.
                checked
                {
                    ++m;
                }
            }

            e = ar.ReadInt32();
            if (e > 0)
            {
                FMax[1] = new TATMNQExtrem[e];
                FVysledky[1] = new TATMNQVysledek[e][];
            }

            var by = 0;
            while (by < e)
            {
                var @do = ar.ReadInt32();
                if (@do > 0)
                {
                    FMax[1][by] = new TATMNQExtrem();
                    FMax[1][by].Read(ar);
                    FVysledky[1][by] = new TATMNQVysledek[@do];
                    for (var ew = 0; ew < @do; ew++)
                    {
                        FVysledky[1][by][ew] = new TATMNQVysledek();
                        FVysledky[1][by][ew].Read(ar);
                    }
                }

                checked
                {
                    ++by;
                }
            }
        }

        // Before version 3 no selection data is stored, so everything counts as selected and both
        // streams stay null.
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
