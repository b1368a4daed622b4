/*
 * Reads one calculation step record from a binary stream: the base record, a version, file offset
 * and size, a load case stream with its coefficient, three flags, a deformation array and a chain
 * of object streams and packed strings. Which blocks appear, and so where every later block sits
 * in the stream, depends on the version, and absent blocks stay null. CompareA2Load compares the
 * load case list held in ch_zatstavy with another list. It relies on Read having filled
 * ch_zatstavy, so Read must run first.
 */
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases;
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Lists;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases;

internal class TATVypKrok : TATBase2D
{
    // Fields

    public uint Version;

    private int fi_offset;

    private int fi_size;

    public TFineObjectStream ch_zatstavy;

    public double ch_koeficient;

    public int vy_parametry;

    private bool vy_spocitat;

    private bool vy_ulozit;

    private bool vy_spocteno;

    private TFineObjectStream FGapy;

    private TXYPt[] FDeformace;

    private TXYPt FMaxDef;

    private TFineObjectStream FSkalaryBase;

    private TFineObjectStream FSkalaryVyzt;

    private TFineObjectStream FVektoryBase;

    private TFineObjectStream FVektoryVyzt;

    private TFineObjectStream FVektoryPrut;

    private TFineObjectStream FVektoryVsude;

    private TFineObjectStream FTenzory;

    private TFineObjectStream FTrhlinyPrvky;

    private TFineObjectStream FTrhlinyInteg;

    private TPackedString fi_inp;

    private TPackedString fi_msg;

    private TPackedString fi_err;

    private TPackedString fi_out;

    private TFineObjectStream FPruziny;

    private TFineObjectStream FVyztuze;

    private TFineObjectStream F_res_textvystup;

    private bool FChecked;

    private int res_pocetiteraci;

    private TFineObjectStream FVyslMNQ_Uzly;

    private TFineObjectStream FVyslMNQ_UzlyPrvku;

    // Methods

    public bool CompareA2Load(TLongintList B)
    {
        // ch_zatstavy is assigned in Read; before that it is null and this line throws.
        var longintList = ch_zatstavy.LongintList;
        // Lists of different length differ without any item check, e.g. counts 2 and 3 give false;
        // two empty lists compare equal.
        if (longintList.FCount != B.FCount)
        {
            return false;
        }

        for (var i = 0; i < longintList.FCount; i++)
        {
            // Items are compared by position, so the same load cases in a different order count as
            // different.
            if (longintList.FItems[i] != B.FItems[i])
            {
                return false;
            }
        }

        return true;
    }

    public override bool Read(FineBinaryReader ar)
    {
        base.Read(ar);
        Version = ar.ReadUInt32();
        // The offset is read in every version, while its size partner only exists from version 3.
        fi_offset = ar.ReadInt32();
        // Version 3 added the size field; older files read 0.
        if (Version > 2u)
        {
            fi_size = ar.ReadInt32();
        }
        else
        {
            fi_size = 0;
        }

        ch_zatstavy = new TFineObjectStream();
        ch_zatstavy.Read(ar, true);
        ch_koeficient = ar.ReadDouble();
        vy_parametry = ar.ReadInt32();
        vy_spocitat = ar.ReadBoolean();
        vy_ulozit = ar.ReadBoolean();
        vy_spocteno = ar.ReadBoolean();
        // A zero count gives an empty deformation array; a negative one throws.
        var deformationCount = ar.ReadInt32();
        FDeformace = new TXYPt[deformationCount];
        for (var e = 0; e < deformationCount; e++)
        {
            FDeformace[e] = new TXYPt(0.0, 0.0, 0.0);
            FDeformace[e].Read(ar);
        }

        // The maximum deformation always follows the deformation array, even when that array is
        // empty.
        FMaxDef = new TXYPt(0.0, 0.0, 0.0);
        FMaxDef.Read(ar);
        FSkalaryBase = new TFineObjectStream();
        FSkalaryBase.Read(ar, true);
        FSkalaryVyzt = new TFineObjectStream();
        FSkalaryVyzt.Read(ar, true);
        FVektoryBase = new TFineObjectStream();
        FVektoryBase.Read(ar, true);
        // Optional blocks are read only from the version that introduced them and stay null
        // otherwise, so their position in the stream depends on the version.
        if (Version > 3u)
        {
            FVektoryVyzt = new TFineObjectStream();
            FVektoryVyzt.Read(ar, true);
            FVektoryPrut = new TFineObjectStream();
            FVektoryPrut.Read(ar, true);
        }

        if (Version > 4u)
        {
            FVektoryVsude = new TFineObjectStream();
            FVektoryVsude.Read(ar, true);
        }

        FTenzory = new TFineObjectStream();
        FTenzory.Read(ar, true);
        // FVyztuze is read here, after the tensors, although it is declared later; the stream
        // order, not the field order, decides.
        FVyztuze = new TFineObjectStream();
        FVyztuze.Read(ar, true);
        FTrhlinyPrvky = new TFineObjectStream();
        FTrhlinyPrvky.Read(ar, true);
        FTrhlinyInteg = new TFineObjectStream();
        FTrhlinyInteg.Read(ar, true);
        res_pocetiteraci = ar.ReadInt32();
        F_res_textvystup = new TFineObjectStream();
        F_res_textvystup.Read(ar, true);
        // The checked flag ends the part common to all versions; everything after it is version
        // dependent.
        FChecked = ar.ReadBoolean();
        // From version 1 four packed strings follow; older files leave fi_inp, fi_msg, fi_err and
        // fi_out null.
        if (Version > 0u)
        {
            fi_inp = new TPackedString();
            fi_inp.Read(ar);
            fi_msg = new TPackedString();
            fi_msg.Read(ar);
            fi_err = new TPackedString();
            fi_err.Read(ar);
            fi_out = new TPackedString();
            fi_out.Read(ar);
        }

        // From version 2 the gap and spring streams follow; older files leave FGapy and FPruziny
        // null.
        if (Version > 1u)
        {
            FGapy = new TFineObjectStream();
            FGapy.Read(ar, true);
            FPruziny = new TFineObjectStream();
            FPruziny.Read(ar, true);
        }

        // Node and element node force results exist only from version 6.
        if (Version >= 6u)
        {
            FVyslMNQ_Uzly = new TFineObjectStream();
            FVyslMNQ_Uzly.Read(ar, true);
            FVyslMNQ_UzlyPrvku = new TFineObjectStream();
            FVyslMNQ_UzlyPrvku.Read(ar, true);
        }

        // Always returns true; nothing above checks the values read.
        return true;
    }
}
