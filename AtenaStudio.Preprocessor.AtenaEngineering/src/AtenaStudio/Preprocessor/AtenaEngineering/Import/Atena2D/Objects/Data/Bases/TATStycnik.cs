/*
 * Reads a TATStycnik record and can turn it into a geometry point. Read(ar) forwards to Read(ar,
 * true), which takes the base data, a version, the point, radius, length, a type value and four
 * object streams, in that order. Add builds a GmPoint at the stored X and Y with Z = 0, tags it
 * with the caller's index and ch_cislo as name, and adds it to DataCenter. Read does not call Add,
 * so callers must call Read first and then Add.
 */
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases;

/// <summary>
/// Node speed augmentation point
/// </summary>

internal class TATStycnik : TATBase2D
{
    /// <summary>
    /// Type of node speed augmentation point
    /// </summary>

    private enum TTypZahusteniStycniku
    {
        tzsNeni,

        tzsDelkou
    }

    // Fields

    public uint Version;

    private TXYPt tp_bod;

    private double si_radius;

    private double si_delka;

    private TTypZahusteniStycniku si_typzahusteni;

    private TFineObjectStream tr_okolnilinie;

    private TFineObjectStream tr_okolnioblasti;

    private TFineObjectStream so_uzlyokolnichoblasti;

    /// <summary>
    /// Spring
    /// </summary>

    private TFineObjectStream ch_pruziny;

    // Methods

    public override bool Read(FineBinaryReader ar)
    {
        return Read(ar, true);
    }

    public bool Add(int i)
    {
        // Depends on tp_bod, so calling Add before Read fails with a null reference.
        var geometrySubject = new GmPoint(tp_bod.X, tp_bod.Y, 0.0);
        geometrySubject.ImportedId = i;
        geometrySubject.Name = ch_cislo.ToString();
        DataCenter.Instance.GmPoints.Add(geometrySubject, true);
        return true;
    }

    public bool Read(FineBinaryReader ar, bool active)
    {
        base.Read(ar);
        Version = ar.ReadUInt32();
        tp_bod = new TXYPt(0.0, 0.0, 0.0);
        tp_bod.Read(ar);
        si_radius = ar.ReadDouble();
        si_delka = ar.ReadDouble();
        // Read as an unsigned integer and cast to the enum, while the other enum fields in these
        // readers are read as signed integers.
        si_typzahusteni = (TTypZahusteniStycniku)ar.ReadUInt32();
        tr_okolnilinie = new TFineObjectStream();
        tr_okolnilinie.Read(ar, true);
        tr_okolnioblasti = new TFineObjectStream();
        tr_okolnioblasti.Read(ar, true);
        so_uzlyokolnichoblasti = new TFineObjectStream();
        so_uzlyokolnichoblasti.Read(ar, true);
        ch_pruziny = new TFineObjectStream();
        ch_pruziny.Read(ar, true);
        return true;
    }
}
