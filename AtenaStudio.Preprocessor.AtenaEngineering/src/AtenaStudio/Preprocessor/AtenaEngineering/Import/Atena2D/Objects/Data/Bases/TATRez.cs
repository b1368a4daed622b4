/*
 * Reads a record derived from TATRezBase: the base data, a version, an element count, one
 * discarded integer, then that many TPrvekRezu items, each reading itself in turn.
 */
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases;
using AtenaStudio.Preprocessor.AtenaEngineering.Import;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases;

internal class TATRez : TATRezBase
{
    // Fields

    public uint Version;

    private TPrvekRezu[] Prvky;

    // Methods

    public override bool Read(FineBinaryReader ar)
    {
        base.Read(ar);
        Version = ar.ReadUInt32();
        var elementCount = ar.ReadInt32();
        ar.ReadInt32();
        // A negative count makes this allocation throw before any element is read; zero gives an
        // empty array.
        Prvky = new TPrvekRezu[elementCount];
        for (var e = 0; e < elementCount; e++)
        {
            Prvky[e] = new TPrvekRezu();
            Prvky[e].Read(ar);
        }

        return true;
    }
}
