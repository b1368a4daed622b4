/*
 * Reads a TATTrhlina record in stream order: the base data, a version, and the segment list as one
 * TFineObjectStream. Read always returns true.
 */
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases;

/// <summary>
/// Crack
/// </summary>

internal class TATTrhlina : TATBase2D
{
    // Fields

    public uint Version;

    /// <summary>
    /// Segmenty
    /// </summary>

    private TFineObjectStream tp_segmenty;

    // Methods

    public override bool Read(FineBinaryReader ar)
    {
        base.Read(ar);
        Version = ar.ReadUInt32();
        tp_segmenty = new TFineObjectStream();
        tp_segmenty.Read(ar, true);
        return true;
    }
}
