/*
 * Reads a record derived from TATOblast: the inherited data through Read(ar, false), then a
 * version number, which in this layout comes after the base data.
 */
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases;
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases.Oblast;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases;

internal class TATOtvor : TATOblast
{
    // Fields

    public uint Version;

    // Methods

    public override bool Read(FineBinaryReader ar)
    {
        Read(ar, false);
        Version = ar.ReadUInt32();
        return true;
    }
}
