/*
 * Reads a macroelement record, which extends TATOblast with meshing settings, two element lists, a
 * material index, a thickness and further numbers, and can then push it into the model. Add runs
 * after Read, once the matching GmSurface exists. It creates a BEProxyType carrying the thickness
 * and material for that surface. It also registers a size parameter and a quad or non-quad mesh
 * type parameter for the same surface in DataCenter.
 */
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases.Oblast;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.AtenaEngineering.Import;
using System.Linq;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases
{
    internal class TATMakroprvek : TATOblast
    {
        public uint Version;
        private TATMakroprvek.TTypSite si_typsite;
        private double si_delka;
        private TATMakroprvek.TSchemaSite si_schema;
        private TATMakroprvek.TTypCtyruhPrvku si_typctyruhprvku;
        private bool si_vyhlazovat;
        private TATMakroprvek.TSchemaSite so_schema;
        /// <summary>
        /// Read from the stream just before the element lists and passed to every TPrvekMakra
        /// constructor, so all elements of this record are built with the same value.
        /// </summary>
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
        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            Version = ar.ReadUInt32();
            si_typsite = (TATMakroprvek.TTypSite)ar.ReadInt32();
            si_delka = ar.ReadDouble();
            si_schema = (TATMakroprvek.TSchemaSite)ar.ReadInt32();
            si_typctyruhprvku = (TATMakroprvek.TTypCtyruhPrvku)ar.ReadInt32();
            si_vyhlazovat = ar.ReadBoolean();
            so_schema = (TATMakroprvek.TSchemaSite)ar.ReadInt32();
            ver = ar.ReadInt32();
            // One count variable serves both lists. A count of zero or less reads no elements and
            // leaves that array null rather than empty.
            int count = 0;
            count = ar.ReadInt32();
            if (count > 0)
            {
                so_trojuhelniky = new TPrvekMakra[count];
                for (int i = 0; i < count; i++)
                {
                    so_trojuhelniky[i] = new TPrvekMakra(ver);
                    so_trojuhelniky[i].Read(ar);
                }
            }
            count = ar.ReadInt32();
            if (count > 0)
            {
                so_ctyruhelniky = new TPrvekMakra[count];
                for (int i = 0; i < count; i++)
                {
                    so_ctyruhelniky[i] = new TPrvekMakra(ver);
                    so_ctyruhelniky[i].Read(ar);
                }
            }
            ch_material = ar.ReadInt32();
            ch_tloustka = ar.ReadDouble();
            ch_rozptylenevyztuze = new TFineObjectStream();
            ch_rozptylenevyztuze.Read(ar, true);
            ch_nelinearni = ar.ReadBoolean();
            so_grnrtrojuhelniky = ar.ReadInt32();
            so_grnrctyruhelniky = ar.ReadInt32();
            so_geomnr = ar.ReadInt32();
            so_uzly_first = ar.ReadInt32();
            so_uzly_count = ar.ReadInt32();
            return true;
        }

        /// <summary>
        /// Returns false without changing DataCenter when ch_cislo is below 1 or no GmSurface has
        /// it as ImportedId. Otherwise it adds one element type and two mesh parameter objects and
        /// returns true.
        /// </summary>
        public bool Add()
        {
            int MacroelementId = this.ch_cislo;
            if (MacroelementId < 1) return false;
            BEProxyType bet = new BEProxyType();
            bet.ImportedId = MacroelementId;
            // This check comes first because the Last() call below throws when nothing matches.
            if (DataCenter.Instance.GmSurfaces.Where(p => p.ImportedId == MacroelementId).Count() == 0) return false;
            GmSurface gmp = DataCenter.Instance.GmSurfaces.Where(p => p.ImportedId == MacroelementId).Last();
            bet.Name = "BE of surface " + gmp.Name;
            bet.TargetGmType = GmObjectType.Surface;
            (bet.Geometry as Geometry2D).Thickness = this.ch_tloustka;
            DataCenter.Instance.ElementTypes.Add(bet);
            gmp.SetElementType(bet, false, true);
            int FStandardBasicMaterial = this.ch_material;
            // A negative ch_material skips the material. Otherwise the stored index is shifted by
            // one to match material Ids: 0 selects the Material whose Id is 1. If no Material
            // matches, the element type is left without one.
            if (FStandardBasicMaterial >= 0)
            {
                Material mat = DataCenter.Instance.Materials.Where(m => m.Id == (this.ch_material + 1)).LastOrDefault();
                if (mat != null) bet.SetMaterial(mat);
            }
            // The parameter objects are named after the surface; a surface named S1 gives
            // "MeshSizeSurfaceParams S1".
            FEMeshSizeSurfaceParams msp = new FEMeshSizeSurfaceParams("MeshSizeSurfaceParams " + gmp.Name);
            // si_delka, a length, is the user-defined element size.
            msp.SizeDefinition = FEMeshSizeDefinition.UserDefined;
            msp.Size = this.si_delka;
            msp.AddGmObject(gmp, true);
            DataCenter.Instance.FEMeshSizeParams.Add(msp);
            FEMeshTypeSurfaceParams mp = new FEMeshTypeSurfaceParams("MeshTypeSurfaceParams " + gmp.Name);
            // Only tsCtyruhelnikova turns quads on; tsTrojuhelnikova and tsSmisena both give Quad
            // = false.
            if (this.si_typsite == TTypSite.tsCtyruhelnikova) mp.Quad = true; else mp.Quad = false;
            mp.AddGmObject(gmp, true);
            DataCenter.Instance.FEMeshTypeParams.Add(mp);
            return true;
        }

        private enum TSchemaSite
        {
            ssGen,
            ssQuad
        }

        private enum TTypCtyruhPrvku
        {
            tcIsoQuad,
            tcQ10,
            tcQ10SBeta
        }

        private enum TTypSite
        {
            tsTrojuhelnikova,
            tsCtyruhelnikova,
            tsSmisena
        }
    }
}
