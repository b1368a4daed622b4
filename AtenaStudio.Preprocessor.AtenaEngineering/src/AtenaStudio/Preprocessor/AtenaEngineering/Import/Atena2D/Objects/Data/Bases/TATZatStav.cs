/*
 * Reads a load case record from a binary stream, creates a matching preprocessor load case in
 * DataCenter, and tags the node and line load streams with its id. The stored code picks both the
 * load type and the load category through the two switch helpers. The load case is added during
 * Read, so reading the same record twice adds two load cases.
 */
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases
{
	#region TATZatStav
	internal class TATZatStav : TATBase2D
	{
		public uint Version;
		TKodZatStavu FKod;
		TFineObjectStream zat_stycniku;
		TFineObjectStream zat_linii;
		TFineObjectStream zat_makroprvku;
		TFineObjectStream zat_vyztuzi;
		TXYPt zat_vlastnitiha_smer;
		string ch_nazev;
		double ch_koeficientzs;
		double maxzat;
		TATZatStavKoefType ch_koeftype;
		TFineObjectStream ch_koeffunction;

		/// <summary>
		/// Maps the stored load case code to the preprocessor load type; any code outside the known
		/// set becomes General.
		/// </summary>
		private LoadType GetLoadType()
		{
			switch (FKod)
			{
				case TKodZatStavu.kzsVlastniTiha:			return LoadType.BodyForce;
				case TKodZatStavu.kzsSilovy:					return LoadType.Forces;
				case TKodZatStavu.kzsPodpory:					return LoadType.Supports;
				case TKodZatStavu.kzsPoklesy:					return LoadType.PrescribedDeformation;
				case TKodZatStavu.kzsTeplotni:					return LoadType.Temperature;
				case TKodZatStavu.kzsSmrsteni:					return LoadType.Shrinkage;
				case TKodZatStavu.kzsPredpinani:				return LoadType.Prestressing;
				default:																return LoadType.General;
			}
		}

		/// <summary>
		/// Maps the same code to a load category. Supports, prescribed deformations, shrinkage and
		/// any unknown code all give Undefined.
		/// </summary>
		private LoadCategory GetLoadCategory()
		{
			switch (FKod)
			{
				case TKodZatStavu.kzsVlastniTiha:			return LoadCategory.DeadLoad;
				case TKodZatStavu.kzsSilovy:					return LoadCategory.LiveLoad;
				case TKodZatStavu.kzsPodpory:					return LoadCategory.Undefined;
				case TKodZatStavu.kzsPoklesy:					return LoadCategory.Undefined;
				case TKodZatStavu.kzsTeplotni:				return LoadCategory.Temperature;
				case TKodZatStavu.kzsSmrsteni:				return LoadCategory.Undefined;
				case TKodZatStavu.kzsPredpinani:			return LoadCategory.Prestressing;
				default:															return LoadCategory.Undefined;
			}
		}

		public override bool Read(FineBinaryReader ar)
		{
			base.Read(ar);

			Version = ar.ReadUInt32();
			// The integer is cast to TKodZatStavu by position, so 4 becomes kzsTeplotni and yields
			// the Temperature type and category. The member order of the enum must match the
			// stored codes.
			FKod = (TKodZatStavu)ar.ReadInt32();

			zat_stycniku = new TFineObjectStream();
			zat_stycniku.Read(ar, true);

			zat_linii = new TFineObjectStream();
			zat_linii.Read(ar, true);

			zat_makroprvku = new TFineObjectStream();
			zat_makroprvku.Read(ar, true);

			zat_vyztuzi = new TFineObjectStream();
			zat_vyztuzi.Read(ar, true);

			zat_vlastnitiha_smer = new TXYPt(0, 0, 0);
			zat_vlastnitiha_smer.Read(ar);

			ch_nazev = ar.ReadLongString();
			ch_koeficientzs = ar.ReadDouble();
			maxzat = ar.ReadDouble();
			// Version 0 records have no coefficient type or function. The type defaults to
			// constant, and ch_koeffunction stays null.
			if (Version > 0)
			{
				ch_koeftype = (TATZatStavKoefType)ar.ReadInt32();
				ch_koeffunction = new TFineObjectStream();
				ch_koeffunction.Read(ar, true);
			}
			else
			{
				ch_koeftype = TATZatStavKoefType.zskt_Konstantni;
			}

			AmLoadCase atenaLoadCase = new AmLoadCase(true)
			{
				LoadType = GetLoadType(),
				LoadCategory = GetLoadCategory()
			};
			atenaLoadCase.Name = ch_nazev + " Imported";
			atenaLoadCase.Multiplier = ch_koeficientzs;
			atenaLoadCase.ImportedId = ch_cislo;
			DataCenter.Instance.AmLoadCases.Add(atenaLoadCase, true, null);

			// Each nested stream in the node and line collections receives the new case's Id.
			// Collections that are null or have no item array are skipped. Macro-element and
			// reinforcement load streams are only read here and are not tagged.
			if (zat_stycniku.PDCollection != null && zat_stycniku.PDCollection.FItems != null)
			{
				foreach (TFineObjectStream p in zat_stycniku.PDCollection.FItems)
				{
					p.Add(atenaLoadCase.Id);
				}
			}

			if (zat_linii.PDCollection != null && zat_linii.PDCollection.FItems != null)
			{
				foreach (TFineObjectStream p in zat_linii.PDCollection.FItems)
				{
					p.Add(atenaLoadCase.Id);
				}
			}



			return true;
		}

		/// <summary>
		/// The declaration order sets the numeric codes 0 to 6 that are read from the file.
		/// </summary>
		enum TKodZatStavu
		{
			kzsVlastniTiha,
			kzsSilovy,
			kzsPodpory,
			kzsPoklesy,
			kzsTeplotni,
			kzsSmrsteni,
			kzsPredpinani,
		}

		enum TATZatStavKoefType
		{
			zskt_Konstantni = 0,
			zskt_Funkce = 1,
		}
	}
	#endregion
}
