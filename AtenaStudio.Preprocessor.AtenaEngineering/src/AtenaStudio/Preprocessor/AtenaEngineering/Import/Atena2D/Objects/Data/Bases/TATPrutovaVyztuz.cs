/*
 * Reads a TATPrutovaVyztuz record field by field, using the nested readers TPrvekVyztuze and
 * TVazbaUzlu for its per-element and per-node lists. Fields that an older Version lacks get fixed
 * defaults. The segment list is read as a typed array for versions above 3 and as an object stream
 * otherwise. Read only stores private fields and always returns true, and Add returns true without
 * using them. Reads must follow the file layout exactly, since each value is taken in sequence.
 */
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases;

internal class TATPrutovaVyztuz : TATBase2D
{
    // Nested Types

    private class TPrvekVyztuze
    {
        // FIELD
        /// <summary>
        /// Number of nodes
        /// Optional value
        /// </summary>

        private int uzelCount;

        /// <summary>
        /// External cable nodes (controlling the path of traction element) [ExportSpecNode], [UserDefined]
        /// Optional value
        /// </summary>

        private int[] uzel;

        /// <summary>
        /// Number of connected 2D finite element (index of the finite element) [ExportSpecElement]
        /// </summary>

        private int prvek;

        /// <summary>
        /// External cable integration points
        /// </summary>

        private int integbodyCount;

        /// <summary>
        /// Item of external cable integration points
        /// </summary>

        private TXYPt[] integbody;

        // Methods

        public bool Read(FineBinaryReader ar)
        {
            uzelCount = ar.ReadInt32();
            // When a count is zero or negative its array stays null and no items are read, so uzel
            // and integbody may be null after Read.
            if (uzelCount > 0)
            {
                uzel = new int[uzelCount];
                for (var c = 0; c < uzelCount; c++)
                {
                    uzel[c] = ar.ReadInt32();
                }
            }

            prvek = ar.ReadInt32();
            integbodyCount = ar.ReadInt32();
            if (integbodyCount > 0)
            {
                integbody = new TXYPt[integbodyCount];
                for (var e = 0; e < integbodyCount; e++)
                {
                    integbody[e] = new TXYPt(0.0, 0.0, 0.0);
                    integbody[e].Read(ar);
                }
            }

            return true;
        }
    }

    private class TVazbaUzlu
    {
        // Fields

        private int uzel;

        private double koef;

        // Methods

        public bool Read(FineBinaryReader ar)
        {
            uzel = ar.ReadInt32();
            koef = ar.ReadDouble();
            return true;
        }
    }

    private enum TTypPrutoveVyztuze
    {
        tpvObycejna,

        tpvExterniKabel,

        tpvObvodova
    }

    private enum TTypSoudrznosti
    {
        tsPevneSpojeni,

        tsParametry
    }

    private enum TUmisteniAktivniKotvy
    {
        uakZacatek,

        uakKonec
    }

    // Fields

    public uint Version;

    /// <summary>
    /// Reused as the length of three lists in turn: segments, node-link groups, then elements.
    /// After Read it holds the element count.
    /// </summary>
    private int count1;

    private TSegment[] Useky;

    private TFineObjectStream pomuseky;

    private TTypPrutoveVyztuze ch_typ;

    private TUmisteniAktivniKotvy ch_aktkotva;

    private int ch_material;

    private double ch_plocha;

    private double ch_coefficient;

    private double ch_constant;

    private double ch_radius;

    private int so_uzly_first;

    private int so_uzly_count;

    /// <summary>
    /// Holds only the length of the last node-link group read.
    /// </summary>
    private int count2;

    private TVazbaUzlu[][] so_vazbyuzlu;

    /// <summary>
    /// Finite element connected with reinforcement on actual load step
    /// </summary>

    private TPrvekVyztuze[] so_prvky;

    private int so_groupnr;

    private int so_geomnr;

    private int ch_pocet;

    private double ch_prumer;

    private bool ch_nelinearni;

    /// <summary>
    /// Jestli je objekt coby aktivni
    /// </summary>

    private bool Active;

    /// <summary>
    /// Type of bond property according to Model Code
    /// </summary>

    private TTypSoudrznosti ch_soudrznost;

    /// <summary>
    /// Perimeter of property Bond sheath (see Model Code)
    /// </summary>

    private double ch_obvod;

    /// <summary>
    /// Type of material according to Model Code
    /// </summary>

    private int ch_soudrznostmaterial;

    private bool ch_branitpokluzuzacatek;

    private bool ch_branitpokluzukonec;

    // Methods

    /// <summary>
    /// Bar reinforcement is read but not yet carried into the model, as for the ATENA 3D bars
    /// (TA3AttrBarReinforcement.Add); the caller goes on with the task.
    /// </summary>
    public bool Add()
    {
        return true;
    }

    public override bool Read(FineBinaryReader ar)
    {
        base.Read(ar);
        Version = ar.ReadUInt32();
        // Useky is filled only for versions above 3 with a positive count; pomuseky is filled only
        // for versions up to 3.
        if (Version > 3u)
        {
            count1 = ar.ReadInt32();
            if (count1 > 0)
            {
                Useky = new TSegment[count1];
                for (var c = 0; c < count1; c++)
                {
                    Useky[c] = new TSegment();
                    Useky[c].Read(ar);
                }
            }
        }
        else
        {
            pomuseky = new TFineObjectStream();
            pomuseky.Read(ar, true);
        }

        ch_typ = (TTypPrutoveVyztuze)ar.ReadInt32();
        ch_aktkotva = (TUmisteniAktivniKotvy)ar.ReadInt32();
        ch_material = ar.ReadInt32();
        ch_plocha = ar.ReadDouble();
        ch_coefficient = ar.ReadDouble();
        ch_constant = ar.ReadDouble();
        ch_radius = ar.ReadDouble();
        so_uzly_first = ar.ReadInt32();
        so_uzly_count = ar.ReadInt32();
        // Read and discarded but needed to keep the stream aligned; the same holds for the integer
        // before the element list.
        ar.ReadInt32();
        count1 = ar.ReadInt32();
        if (count1 > 0)
        {
            // Jagged array with one group per entry, each read with its own count; a group whose
            // count is zero or less stays null.
            so_vazbyuzlu = new TVazbaUzlu[count1][];
            for (var j = 0; j < count1; j++)
            {
                count2 = ar.ReadInt32();
                if (count2 > 0)
                {
                    so_vazbyuzlu[j] = new TVazbaUzlu[count2];
                    for (var k = 0; k < count2; k++)
                    {
                        so_vazbyuzlu[j][k] = new TVazbaUzlu();
                        so_vazbyuzlu[j][k].Read(ar);
                    }
                }
            }
        }

        ar.ReadInt32();
        count1 = ar.ReadInt32();
        if (count1 > 0)
        {
            so_prvky = new TPrvekVyztuze[count1];
            for (var k = 0; k < count1; k++)
            {
                so_prvky[k] = new TPrvekVyztuze();
                so_prvky[k].Read(ar);
            }
        }

        so_groupnr = ar.ReadInt32();
        so_geomnr = ar.ReadInt32();
        // Each later field is read only when Version is above its threshold and otherwise gets a
        // fixed default. Example: a version 5 file reads the count and diameter, the nonlinear
        // flag, the active flag and the three bond values, while both slip flags fall back to
        // false.
        if (Version > 0u)
        {
            ch_pocet = ar.ReadInt32();
            ch_prumer = ar.ReadDouble();
        }
        else
        {
            ch_pocet = 0;
            ch_prumer = 0.0;
        }

        if (Version > 1u)
        {
            ch_nelinearni = ar.ReadBoolean();
        }
        else
        {
            ch_nelinearni = true;
        }

        if (Version > 2u)
        {
            Active = ar.ReadBoolean();
        }
        else
        {
            Active = true;
        }

        // Before version 5 the bond is tsPevneSpojeni with perimeter 0.0 and bond material -1.
        if (Version <= 4u)
        {
            ch_soudrznost = TTypSoudrznosti.tsPevneSpojeni;
            ch_obvod = 0.0;
            ch_soudrznostmaterial = -1;
        }
        else
        {
            ch_soudrznost = (TTypSoudrznosti)ar.ReadInt32();
            ch_obvod = ar.ReadDouble();
            ch_soudrznostmaterial = ar.ReadInt32();
        }

        if (Version <= 5u)
        {
            ch_branitpokluzuzacatek = false;
        }
        else
        {
            ch_branitpokluzuzacatek = ar.ReadBoolean();
        }

        if (Version <= 6u)
        {
            ch_branitpokluzukonec = false;
        }
        else
        {
            ch_branitpokluzukonec = ar.ReadBoolean();
        }

        return true;
    }
}
