/*
 * Reads a binary stream into private nested classes of Program. Each class's Read consumes its
 * fields in a fixed positional order, and newer fields are read only when a version number taken
 * earlier from the same stream allows them. The region reader can also resolve the line ids it
 * read against DataCenter curves and register a polygonal surface and a solid, both tagged with
 * the record's ch_cislo. TATMakroprvek.Add later finds that surface by ImportedId and attaches a
 * new BEProxyType carrying thickness and material. TATMaterial2D builds materials from template
 * generators and registers them in DataCenter.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Engineering;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WelmeTec
{
    partial class Program
    {
        private partial class TATOblast : TATBase2D
        {
            /// <summary>
            /// The active flag decides whether geometry is built. When it is false, the method only
            /// advances the reader past the region's data. TATOtvor uses this to skip geometry
            /// creation.
            /// </summary>
            public bool Read(FineBinaryReader ar, bool active)
            {
                // The base record is consumed first, so the five object streams below start at the
                // right offset. Their read order must match the stored layout exactly, because
                // each Read continues where the previous one stopped.
                base.Read(ar);
                this.Version = ar.ReadUInt32();
                this.tp_obvodovelinie = new TFineObjectStream();
                this.tp_obvodovelinie.Read(ar, true);
                this.tr_obvodovestycniky = new TFineObjectStream();
                this.tr_obvodovestycniky.Read(ar, true);
                this.tr_vnitrnistycniky = new TFineObjectStream();
                this.tr_vnitrnistycniky.Read(ar, true);
                this.tr_vnitrnilinie = new TFineObjectStream();
                this.tr_vnitrnilinie.Read(ar, true);
                this.tr_vnitrnioblasti = new TFineObjectStream();
                this.tr_vnitrnioblasti.Read(ar, true);
                
                // Geometry is built only when the caller asks for it and at least one curve is
                // already loaded. Otherwise the streams have been consumed and nothing is added.
                if (active && !DataCenter.Instance.GmCurves.IsEmpty)
                {
                    // A null id list means nothing was stored for the first stream. In that case
                    // no surface or solid is created, and the method still returns true.
                    if (this.tp_obvodovelinie.LongintList.FItems != null)
                    {
                        List<GmPolygonalSurface> parents = new List<GmPolygonalSurface>();
                        List<GmLineCurve> children = new List<GmLineCurve>();
                        
                        foreach (int lineId in this.tp_obvodovelinie.LongintList.FItems)
                        {
                            // Stored ids are matched to curves whose Id is one greater. For
                            // example, a stored 0 finds the curve with Id 1, and a stored 4 finds
                            // Id 5.
                            var q = DataCenter.Instance.GmCurves.Where(c => c.Id == lineId + 1);
                            if (q.Count() > 0)
                            {
                                // If several curves share that Id, the last one in the collection
                                // wins. The cast requires the match to be a GmLineCurve.
                                GmLineCurve parent = (GmLineCurve)q.Last();
                                children.Add(parent);
                            }
                            else
                            {
                                // The first id with no matching curve aborts the whole region with
                                // false. Because surface creation comes after the loop, nothing
                                // has been added to DataCenter at that point.
                                return false;
                            }
                        }
                        if (children.Count() > 0)
                        {
                            // The surface is named after ch_cislo. It is registered only if Create
                            // returns a GmPolygonalSurface, so parents holds either that one
                            // surface or nothing.
                            GmSurface surface = GmSurface.Create(children, ch_cislo.ToString());
                            if (surface != null && surface is GmPolygonalSurface)
                            {
                                // ImportedId carries ch_cislo so that TATMakroprvek.Add can later
                                // find this surface by the same number.
                                surface.ImportedId = this.ch_cislo;
                                DataCenter.Instance.GmSurfaces.Add(surface);
                                parents.Add(surface as GmPolygonalSurface);
                            }
                            // The solid is built from the parents list and receives the same
                            // ImportedId. It is added only when Create returns non-null.
                            GmSolid solid = GmSolid.Create(parents, "Macroelement " + ch_cislo.ToString());
                            if(solid!=null)
                            {
                                solid.ImportedId = this.ch_cislo;
                                DataCenter.Instance.GmSolids.Add(solid);
                            }
                        }
                    }
                }
        
                return true;
            }
        };

        private class TATMakroprvek : TATOblast
        {
            public uint Version;

            private TTypSite si_typsite;
            private double si_delka;
            private TSchemaSite si_schema;
            private TTypCtyruhPrvku si_typctyruhprvku;
            private bool si_vyhlazovat;
            private TSchemaSite so_schema;
            private int ver;
            private TPrvekMakra[] so_trojuhelniky;
            private TPrvekMakra[] so_ctyruhelniky;
            private int ch_material;
            private double ch_tloustka;
            private TFineObjectStream ch_rozptylenevyztuze;
            private bool ch_nelinearni;
            private int so_grnrtrojuhelniky;
            private int so_grnrctyruhelniky;
            private int so_geomnr;
            private int so_uzly_first;
            private int so_uzly_count;
            /// <summary>
            /// Reads the inherited region data and then the macroelement's own fields. The enum
            /// values are cast from raw integers, so they depend on the declaration order of the
            /// enums below.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                this.Version = ar.ReadUInt32();
                this.si_typsite = (TTypSite)ar.ReadInt32();
                this.si_delka = ar.ReadDouble();
                this.si_schema = (TSchemaSite)ar.ReadInt32();
                this.si_typctyruhprvku = (TTypCtyruhPrvku)ar.ReadInt32();
                this.si_vyhlazovat = ar.ReadBoolean();
                this.so_schema = (TSchemaSite)ar.ReadInt32();
                // ver must be read before the element arrays, because every TPrvekMakra receives
                // it and uses it to decide whether a trailing rectangle follows.
                this.ver = ar.ReadInt32();
                // A count of zero or less leaves the triangle array null. The same rule applies to
                // the quadrilateral array read next.
                int count = ar.ReadInt32();
                if (count > 0)
                {
                    this.so_trojuhelniky = new TPrvekMakra[count];
                    for (int i = 0; i < count; i++)
                    {
                        this.so_trojuhelniky[i] = new TPrvekMakra(this.ver);
                        this.so_trojuhelniky[i].Read(ar);
                    }
                }
                count = ar.ReadInt32();
                if (count > 0)
                {
                    this.so_ctyruhelniky = new TPrvekMakra[count];
                    for (int i = 0; i < count; i++)
                    {
                        this.so_ctyruhelniky[i] = new TPrvekMakra(this.ver);
                        this.so_ctyruhelniky[i].Read(ar);
                    }
                }
                // ch_material is an index that Add later shifts by one to find a material.
                // ch_tloustka becomes the element type's thickness.
                this.ch_material = ar.ReadInt32();
                this.ch_tloustka = ar.ReadDouble();
                this.ch_rozptylenevyztuze = new TFineObjectStream();
                this.ch_rozptylenevyztuze.Read(ar, true);
                this.ch_nelinearni = ar.ReadBoolean();
                this.so_grnrtrojuhelniky = ar.ReadInt32();
                this.so_grnrctyruhelniky = ar.ReadInt32();
                this.so_geomnr = ar.ReadInt32();
                this.so_uzly_first = ar.ReadInt32();
                this.so_uzly_count = ar.ReadInt32();
                return true;
            }

            /// <summary>
            /// Returns false and adds nothing unless ch_cislo is at least 1 and GmSurfaces already
            /// holds a surface with that ImportedId. Otherwise it registers a new element type and
            /// binds it to the surface.
            /// </summary>
            public bool Add()
            {
                int MacroelementId = ch_cislo;
                if (MacroelementId < 1) { return false; }
                var type = new BEProxyType();
                type.ImportedId = MacroelementId;
                // The surface is expected to be registered beforehand, for example by the active
                // region read, which tags the surface with the same ch_cislo.
                if ((DataCenter.Instance.GmSurfaces.Where(p => p.ImportedId == MacroelementId).Count()) == 0)
                {
                    return false;
                }
                // If several surfaces carry this ImportedId, the last one is used, which mirrors
                // the curve lookup in the region read.
                var surface = DataCenter.Instance.GmSurfaces.Where(p => p.ImportedId == MacroelementId).Last();
                type.Name = surface.Name;
                type.TargetGmType = GmObjectType.Surface;
                (type.Geometry as Geometry2D).Thickness = ch_tloustka;
                // The type is added to ElementTypes before it is assigned to the surface. Its name
                // and thickness are already set at that point.
                DataCenter.Instance.ElementTypes.Add(type);
                surface.SetElementType(type);
                int FStandardBasicMaterial = ch_material;

                // A negative index leaves the type without a material. Otherwise, material Id =
                // index + 1, so ch_material 0 selects the material with Id 1. If no such material
                // exists, the type also stays without one.
                if (FStandardBasicMaterial >= 0)
                {
                    var mat = DataCenter.Instance.Materials.Where(m => m.Id == FStandardBasicMaterial + 1).LastOrDefault();
                    if (mat != null) type.SetMaterial(mat);
                }
                return true;
            }

            /// <summary>
            /// These enums are filled by casting stored integers, so the member order fixes the
            /// mapping. For example, a stored 1 for TSchemaSite becomes ssQuad.
            /// </summary>
            private enum TSchemaSite  {ssGen, ssQuad};
            private enum TTypCtyruhPrvku {tcIsoQuad,tcQ10, tcQ10SBeta };
            private enum TTypSite {tsTrojuhelnikova, tsCtyruhelnikova, tsSmisena};
        };

        private class TPrvekMakra
        {

            private class TKodyPrvku
            {
                private byte[] set;
                /// <summary>
                /// Reads a byte count and then that many bytes. A count above 4 returns 0 and reads
                /// nothing after the count. A count of 0 leaves set null. TPrvekMakra.Read ignores
                /// the returned value.
                /// </summary>
                public uint Read(FineBinaryReader ar)
                {
                    uint d = ar.ReadUInt32();
                    uint c = 4;
                    if (d > c)
                    {
                        return 0;
                    }
                    if (d > 0)
                    {

                        set = new byte[d];
                        for (int i = 0; i < d; i++)
                        {
                           set[i] = ar.ReadByte();
                        }

                    }
                    return d;
                }

                private enum TKodPrvku
                {
                    kpKreslitHranu,
                    kpHranaNaLinii,
                    kpUzelPodUhlem,
                    kpUzelDoBodu
                };
            };
            private int[] uzel;
            private int Version;
            private TKodyPrvku[] kod;
            private float[] uhel;
            private TXYPt[] polygon;
            private TXYPt teziste;
            private TXYPt[] integbody;
            private TXYRect rect;
            public TPrvekMakra(int _Version)
            {
                Version = _Version;
            }
            /// <summary>
            /// A single leading count c sizes four parallel arrays, read one after another: c ints,
            /// c code sets, c floats and c points. For example, c = 3 reads three ints, then three
            /// code sets, and so on. When c is zero or less, all four arrays stay null and reading
            /// continues with teziste.
            /// </summary>
            public bool Read(FineBinaryReader ar)
            {
                int c = ar.ReadInt32();
                if (c > 0)
                {
                    uzel = new int[c];
                    for (int i = 0; i < c; i++)
                    {
                        uzel[i] = ar.ReadInt32();
                    }

                    kod = new TKodyPrvku[c];
                    for (int i = 0; i < c; i++)
                    {
                        kod[i] = new TKodyPrvku();
                        kod[i].Read(ar);
                    }

                    uhel = new float[c];
                    for (int i = 0; i < c; i++)
                    {
                        uhel[i] = ar.ReadSingle();
                    }

                    polygon = new TXYPt[c];
                    for (int i = 0; i < c; i++)
                    {
                        polygon[i] = new TXYPt(0, 0, 0);
                        polygon[i].Read(ar);
                    }

                }
                teziste = new TXYPt(0,0,0);
                teziste.Read(ar);
                // A second, independent count sizes integbody. A count of 0 gives an empty array
                // rather than null.
                c = ar.ReadInt32();
                integbody = new TXYPt[c];
                for (int i = 0; i < c; i++)
                {
                    integbody[i] = new TXYPt(0,0,0);
                    integbody[i].Read(ar);
                }

                // The rectangle is present only when the version passed in by the owning
                // macroelement is 1 or higher, so older data ends right after the integbody
                // points.
                if (Version >= 1)
                {
                    rect = new TXYRect();
                    rect.Read(ar);
                }

                return true;
            }
        };

        private class TATOtvor : TATOblast
        {
            public uint Version;

            /// <summary>
            /// Delegates to the region reader with active false, so no curves are looked up and no
            /// surface or solid is created. The Version assigned here belongs to this class and is
            /// read after all of the region's data. It is a different field from the one that the
            /// region reader's own this.Version refers to.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                this.Read(ar, false);
                this.Version = ar.ReadUInt32();
                return true;
            }
        };


        private class TATSegmentPrutoveVyztuze : TFineObject
        {
            public uint Version;
           
            private TTypSegmentu Typ;
            public TXYPt Bod;
            private TXYPt Stred;
            private double Polomer;
            private Boolean KladnySmer;
            /// <summary>
            /// Field for field, this has the same layout as TSegment, except that the base object
            /// record is consumed first and the points are allocated during the read.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                this.Version = ar.ReadUInt32();
                this.Typ  = (TTypSegmentu)ar.ReadInt32();
                this.Bod = new TXYPt(0,0,0);
                this.Bod.Read(ar);
                this.Stred = new TXYPt(0, 0, 0);
                this.Stred.Read(ar);
                this.Polomer = ar.ReadDouble();
                this.KladnySmer = ar.ReadBoolean();
                return true;
            }

            private enum TTypSegmentu { tsgPocatek, tsgUsecka, tsgOblouk, tsgKruznice };

        };

        /// <summary>
        /// A segment record without a base object header. Its points are allocated in the
        /// constructor, so Read can fill them directly. TATPrutovaVyztuz reads these inline when
        /// its version is above 3.
        /// </summary>
        private class TSegment
        {

            public uint Version;
            
            private enum TTypSegmentu { tsgPocatek, tsgUsecka, tsgOblouk, tsgKruznice };
            private TTypSegmentu Typ;
            public TXYPt Bod;
            private TXYPt Stred;
            private double Polomer;
            private Boolean KladnySmer;
            public TSegment()
            {
                Bod = new TXYPt(0,0,0);
                Stred = new TXYPt(0,0,0);
            }

            public bool Read(FineBinaryReader ar)
            {
                Version = ar.ReadUInt32();
                this.Typ = (TTypSegmentu)ar.ReadInt32();
                this.Bod.Read(ar);
                this.Stred.Read(ar);
                this.Polomer = ar.ReadDouble();
                this.KladnySmer = ar.ReadBoolean();
                return true;
            }
        };
        /// <summary>
        /// Holds a long, version-dependent record. Fields absent from older versions are given
        /// fixed defaults, so later code sees the same set of values whatever version was stored.
        /// </summary>
        private class TATPrutovaVyztuz : TATBase2D
        {
            public uint Version;

            private enum TTypPrutoveVyztuze { tpvObycejna, tpvExterniKabel, tpvObvodova };
            private enum TUmisteniAktivniKotvy { uakZacatek, uakKonec };
            private enum TTypSoudrznosti { tsPevneSpojeni, tsParametry };
            private int count1;

            /// <summary>
            /// A node index paired with a double coefficient, read as one int followed by one
            /// double.
            /// </summary>
            private class TVazbaUzlu
            {
                private int uzel;
                private double koef;
                public bool Read(FineBinaryReader ar)
                {
                    this.uzel = ar.ReadInt32();
                    this.koef = ar.ReadDouble();
                    return true;
                }
            };
            private class TPrvekVyztuze            
            {

                private int uzelCount;
                private int[] uzel;
                private int prvek;
                private int integbodyCount;
                private TXYPt[] integbody;
                /// <summary>
                /// Node ids and integration points each have their own leading count. A count of
                /// zero or less leaves the matching array null, while prvek is always read between
                /// them.
                /// </summary>
                public bool Read(FineBinaryReader ar)
                {
                    this.uzelCount = ar.ReadInt32();
                    if (this.uzelCount > 0)
                    {
                        this.uzel = new int[this.uzelCount];
                        for (int i = 0; i < this.uzelCount; i++)
                        {
                            this.uzel[i] = ar.ReadInt32();
                        }
                    }
                    this.prvek = ar.ReadInt32();
                    this.integbodyCount = ar.ReadInt32();
                    if (this.integbodyCount > 0)
                    {
                        this.integbody = new TXYPt[this.integbodyCount];
                        for (int i = 0; i < this.integbodyCount; i++)
                        {
                            this.integbody[i] = new TXYPt(0,0,0);
                            this.integbody[i].Read(ar);
                        }
                    }
                    return true;
                }
            };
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
            private int count2;
            private TVazbaUzlu[][] so_vazbyuzlu;
            private TPrvekVyztuze[] so_prvky;
            private int so_groupnr;
            private int so_geomnr;
            private int ch_pocet;
            private double ch_prumer;
            private bool ch_nelinearni;
            private bool Active;
            private TTypSoudrznosti ch_soudrznost;
            private double ch_obvod;
            private int ch_soudrznostmaterial;
            private bool ch_branitpokluzuzacatek;
            private bool ch_branitpokluzukonec;
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                this.Version = ar.ReadUInt32();
                // Versions above 3 store the segments inline as TSegment records. Older versions
                // store them as an object stream in pomuseky, and only one of the two is ever
                // filled.
                if (Version > 3)
                {
                    this.count1 = ar.ReadInt32();
                    if (this.count1 > 0)
                    {
                        this.Useky = new TSegment[this.count1];
                        for (int i = 0; i < this.count1; i++)
                        {
                            this.Useky[i] = new TSegment();
                            this.Useky[i].Read(ar);
                        }
                    }
                }
                else
                {
                    this.pomuseky = new TFineObjectStream();
                    this.pomuseky.Read(ar, true);
                }
                this.ch_typ = (TTypPrutoveVyztuze)ar.ReadInt32();
                this.ch_aktkotva = (TUmisteniAktivniKotvy)ar.ReadInt32();
                this.ch_material = ar.ReadInt32();
                this.ch_plocha = ar.ReadDouble();
                this.ch_coefficient = ar.ReadDouble();
                this.ch_constant = ar.ReadDouble();
                this.ch_radius = ar.ReadDouble();
                this.so_uzly_first = ar.ReadInt32();
                this.so_uzly_count = ar.ReadInt32();
                // An int is read and discarded before the count. The stored layout needs this
                // value to be consumed, otherwise every later field would be misaligned.
                ar.ReadInt32();
                // count1 is reused for three unrelated counts. After Read it holds only the
                // element count read further below.
                this.count1 = ar.ReadInt32();
                if (this.count1 > 0)
                {
                    this.so_vazbyuzlu = new TVazbaUzlu[this.count1][];
                    for (int i = 0; i < this.count1; i++)
                    {
                        // Each row of the jagged array has its own count. A row whose count is
                        // zero or less stays null rather than empty.
                        this.count2 = ar.ReadInt32();
                        if (this.count2 > 0)
                        {
                            this.so_vazbyuzlu[i] = new TVazbaUzlu[this.count2];
                            for (int j = 0; j < this.count2; j++)
                            {
                                this.so_vazbyuzlu[i][j] = new TVazbaUzlu();
                                this.so_vazbyuzlu[i][j].Read(ar);
                            }
                        }
                    }
                }
                // Another discarded int that precedes the element count. Like the one above, it
                // keeps the stream position correct.
                ar.ReadInt32();
                this.count1 = ar.ReadInt32();
                if (this.count1 > 0)
                {
                    this.so_prvky = new TPrvekVyztuze[this.count1];
                    for (int i = 0; i < this.count1; i++)
                    {
                        this.so_prvky[i] = new TPrvekVyztuze();
                        this.so_prvky[i].Read(ar);
                    }
                }
                this.so_groupnr = ar.ReadInt32();
                this.so_geomnr = ar.ReadInt32();
                // Each version step adds fields at the end of the record. For example, Version 2
                // reads ch_pocet, ch_prumer and ch_nelinearni, but defaults Active to true, the
                // bond settings to tsPevneSpojeni, 0.0 and -1, and both trailing flags to false.
                if (this.Version > 0)
                {
                    this.ch_pocet = ar.ReadInt32();
                    this.ch_prumer = ar.ReadDouble();
                }
                else
                {
                    this.ch_pocet = 0;
                    this.ch_prumer = 0;
                }
                if (this.Version > 1)
                {
                    this.ch_nelinearni = ar.ReadBoolean();
                }
                else
                {
                    // Records too old to store this flag are treated as true rather than false.
                    this.ch_nelinearni = true;
                }
                if (this.Version > 2)
                {
                    this.Active = ar.ReadBoolean();
                }
                else
                {
                    this.Active = true;
                }
                if (this.Version > 4)
                {
                    this.ch_soudrznost = (TTypSoudrznosti)ar.ReadInt32();
                    this.ch_obvod = ar.ReadDouble();
                    this.ch_soudrznostmaterial = ar.ReadInt32();
                }
                else
                {
                    this.ch_soudrznost = TTypSoudrznosti.tsPevneSpojeni;
                    this.ch_obvod = 0.0;
                    // -1 marks that no bond material is selected for versions that predate these
                    // fields.
                    this.ch_soudrznostmaterial = -1;
                }
                if (this.Version > 5)
                {
                    this.ch_branitpokluzuzacatek = ar.ReadBoolean();
                }
                else
                {
                    this.ch_branitpokluzuzacatek = false;
                }
                if (this.Version > 6)
                {
                    this.ch_branitpokluzukonec = ar.ReadBoolean();
                }
                else
                {
                    this.ch_branitpokluzukonec = false;
                }
                return true;
            }
        };

        private class TSegmentList : TCustomDataVector
        {
            public uint Version;

            /// <summary>
            /// Consumes the base vector data and then a version number appended after it.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                this.Version = ar.ReadUInt32();
                return true;
            }
        };
        private class TATTrhlina : TATBase2D
        {
            public uint Version;
            private TFineObjectStream tp_segmenty;

            /// <summary>
            /// Reads the base record, then a version number, then a single object stream.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                this.Version = ar.ReadUInt32();
                this.tp_segmenty = new TFineObjectStream();
                this.tp_segmenty.Read(ar, true);
                return true;
            }
        };


        private partial class TATMaterial2D : TATBase2D
        {
            public uint Version;
            private string ch_nazev;
            private TATPouzitiMaterialu ch_pouziti;
         
            /// <summary>
            /// Generators are filtered by material type and the project's analysis type, with the
            /// highest DisplayPriority chosen first, because ordering by its negation sorts in
            /// descending order. A generator whose name equals ActiveState.LastCode is preferred.
            /// If none matches, the name condition is dropped.
            /// </summary>
            public Material CreateMaterial(MaterialType materialType, string prototype = "")
            {
                TemplatesManager.LoadMaterialTemplates();
                var generator = TemplatesManager.MaterialGenerators
                    .Where(g => g.ParentObject.Type == materialType && g.ParentObject.AnalysisTypes.Contains(PreProject.Instance.AnalysisType) && g.Name == ActiveState.LastCode)
                    .OrderBy(g => -g.DisplayPriority).FirstOrDefault();

                if (generator == null) generator = TemplatesManager.MaterialGenerators
                    .Where(g => g.ParentObject.Type == materialType && g.ParentObject.AnalysisTypes.Contains(PreProject.Instance.AnalysisType))
                    .OrderBy(g => -g.DisplayPriority).FirstOrDefault();

                // An empty prototype argument falls back to the chosen generator's prototype. A
                // non-empty one overrides it while the generator name is still used.
                if (prototype == "") prototype = generator.Prototype;

                // The material is created with ch_nazev as its first argument. It becomes
                // ActiveState.TemplatedObject before its change functions run.
                var mat = TemplatesManager.CreateFromTemplate<Material>(ch_nazev, prototype, generator.Name);
                ActiveState.TemplatedObject = mat;
                mat.ExecuteOnChangeFunctions();
                return mat;
            }
            /// <summary>
            /// Maps a stored type string to a MaterialType. Both Cementitious strings map to
            /// AtenaNCM3D, and both the reinforcement and the von Mises steel strings map to
            /// Reinforcement. Any other string adds nothing.
            /// </summary>
            public void AddMaterial(string type, Material material = null)
            {
                switch (type)
                {
                    case "Elastic":
                        AddMaterial(MaterialType.StandardBasic, material); break;
                    case "CC3DNonLinCementitious2":
                        AddMaterial(MaterialType.AtenaNCM3D, material); break;
                    case "Cementitious2_User":
                        AddMaterial(MaterialType.AtenaNCM3D, material); break;
                    case "CCReinforcement":
                        AddMaterial(MaterialType.Reinforcement, material); break;
                    case "Interface":
                        AddMaterial(MaterialType.Interface, material); break;
                    case "CC3DBiLinearSteelVonMises":
                        AddMaterial(MaterialType.Reinforcement, material); break;
                    default:
                        break;
                }
            }
            public void AddMaterial(MaterialType materialType, Material material = null)
            {
                // With no material supplied, a new one is built from a template. Either way, the
                // material is then appended to DataCenter.Instance.Materials, where
                // TATMakroprvek.Add looks materials up by Id.
                if (material == null) material = CreateMaterial(materialType);
                DataCenter.Instance.Materials.Add(material);
            }
        };
    }
}
