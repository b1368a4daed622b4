/*
 * Decodes one tagged object from a FineBinaryReader. Read first takes a long-string tag and then
 * hands the rest of the stream to a new instance of the matching type, storing that instance in
 * the field for that tag. Fields from earlier calls on the same stream object stay as they were.
 * Some material tags and the calculation-parameters tag also register the decoded object through
 * AddMaterial or Add right after reading, whatever that read returned. Add acts only after Read
 * has stored a support, settlement or force tag, because it dispatches on the tag that Read left
 * in Name and uses the field that Read filled.
 */
using AtenaStudio.Preprocessor.AtenaEngineering.Import;
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects;
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data;
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases;
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases.Materials;
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bonds;
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Loads;
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Reinforcements;
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Springs;
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Items;
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Lists;
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.TV;
using AtenaStudio.Preprocessor.Data.Common;
using AtenaStudio.Preprocessor.Data.Materials;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects
{
	/// <summary>
	/// Holds at most one decoded object per tag type. A caller runs Read and then takes the public
	/// field that the tag filled, or calls Add for the load tags.
	/// </summary>
	internal class TFineObjectStream
	{
		#region Promìnné

		/// <summary>
		/// Holds the tag from the most recent Read, after the TExtendedList alias is applied. It is
		/// the only state that Add relies on, and it stays null until Read has run once.
		/// </summary>
		protected string Name;
		/// <summary>
		/// Callers can read the public fields after Read to get the decoded object. The private
		/// fields are filled the same way, but their objects are reached only through their own
		/// Read and registration calls inside this class.
		/// </summary>
		public TATData ATData;
		public TPDCollection PDCollection;
		public TLongintList LongintList;
		public TDoubleList DoubleList;
		public TXYPtList XYPtList;
		public TATStycnik ATStycnik;
		TATPruzinaStycniku ATPruzinaStycniku;
		TATLinie ATLinie;
		TATVazbaLinie ATVazbaLinie;
		TATPruzinaLinie ATPruzinaLinie;
		public TATMakroprvek ATMakroprvek;
		TATOtvor ATOtvor;
		TATRozptylenaVyztuz ATRozptylenaVyztuz;
		TSegmentList SegmentList;
		public TATSegmentPrutoveVyztuze ATSegmentPrutoveVyztuze;
		public TATPrutovaVyztuz ATPrutovaVyztuz;
		TATTrhlina ATTrhlina;
		/// <summary>
		/// The material fields below are paired with the tags in Read. Some of them are registered
		/// right after decoding and others are only decoded.
		/// </summary>
		TATMaterialSBETA2D ATMaterialSBETA;
		TATMaterialElast2D ATMaterialElast;
		TATMaterial3DNonLinCementitious2D ATMaterial3DNonLinCementitious;
		TATMaterial3DNonLinCementitious2User2D ATMaterial3DNonLinCementitious2User;
		TATMaterialMicroplane42D ATMaterialMicroplane4;
		TATMaterial3DBiLinearSteelVonMises2D ATMaterial3DBiLinearSteelVonMises;
		TATMaterialInterface2D ATMaterialInterface;
		TATMaterialReinforcement2D ATMaterialReinforcement;
		TATMaterialCyclingReinf2D ATMaterialCyclingReinf;
		TATMaterialSmearedReinf2D ATMaterialSmearedReinf;
		TATMaterialSpring2D ATMaterialSpring;
		TATMaterialReinforcementBond2D ATMaterialReinforcementBond;
		TATMaterial3DDruckerPragerPlasticity2D ATMaterial3DDruckerPragerPlasticity;
		TATMaterialWithRandomFields2D ATMaterialWithRandomFields;
		TArcLengthLocationItem ArcLengthLocationItem;
		TATParametryVypoctu ATParametryVypoctu;
		/// <summary>
		/// These six load fields are filled by Read and used again by Add. After Read stores one of
		/// them, Add can attach that same object to a load case.
		/// </summary>
		public TATStycnikPodpora ATStycnikPodpora;
		public TATStycnikPokles ATStycnikPokles;
		public TATLiniePodpora ATLiniePodpora;
		public TATLiniePokles ATLiniePokles;
		public TATStycnikSila ATStycnikSila;
		public TATLinieSila ATLinieSila;
		TATMakroprvekTeplota ATMakroprvekTeplota;
		TATVyztuzTeplota ATVyztuzTeplota;
		TATMakroprvekSmrsteni ATMakroprvekSmrsteni;
		TATVyztuzPredpeti ATVyztuzPredpeti;
		TATZatStav ATZatStav;
		TATPolozkaSkalar ATPolozkaSkalar;
		TATVelicinaSkalar ATVelicinaSkalar;
		TATVelicinaVektorTenzor ATVelicinaVektorTenzor;
		TATTextVystupItem ATTextVystupItem;
		TATTextVystupList ATTextVystupList;
		TVyslTrhlinaList VyslTrhlinaList;
		TAT_TV_VyslMNQKrok AT_TV_VyslMNQKrok;
		public TATVypKrok ATVypKrok;
		TATMonitor2D ATMonitor;
		TAT_TV_ObecnaData AT_TV_ObecnaData;
		TAT_TV_Vstupy AT_TV_Vstupy;
		TAT_TV_Materialy AT_TV_Materialy;
		TAT_TV_Stycniky AT_TV_Stycniky;
		TAT_TV_Linie AT_TV_Linie;
		TAT_TV_Makroprvky AT_TV_Makroprvky;
		TAT_TV_RozpVyztuze AT_TV_RozpVyztuze;
		TAT_TV_Otvory AT_TV_Otvory;
		public TAT_TV_PrutVyztuze AT_TV_PrutVyztuze;
		TAT_TV_ZatStavy AT_TV_ZatStavy;
		TAT_TV_VypKroky AT_TV_VypKroky;
		TAT_TV_Monitory AT_TV_Monitory;
		TAT_TV_ParametryVypoctu AT_TV_ParametryVypoctu;
		TAT_TV_Rezy AT_TV_Rezy;
		TAT_TV_MNQ AT_TV_MNQ;
		TAT_TV_OsaRovnovahy AT_TV_OsaRovnovahy;
		TAT_TV_Vystupy AT_TV_Vystupy;
		TAT_TV_VyslMonitoryPoIteraci AT_TV_VyslMonitoryPoIteraci;
		TAT_TV_VyslMonitoryPoKroku AT_TV_VyslMonitoryPoKroku;
		TAT_TV_VyslMNQ AT_TV_VyslMNQ;
		TATRez ATRez;
		TATMNQ ATMNQ;

		#endregion
		#region Metody

		/// <summary>
		/// Dispatches on the Name left by the previous Read and returns the chosen object's own Add
		/// result. Name stays set even when that object's Read returned false, so Add still reaches
		/// the object, which was created before its Read ran. Example: after Read takes
		/// "TATStycnikSila", Add(3) returns ATStycnikSila.Add(3).
		/// </summary>
		public bool Add(int LoadCaseId)
		{
			// Only these six tags can be added to a load case. For any other tag, including one
			// whose Read failed or was never attempted, this returns false and nothing is added.
			if (Name == "TATStycnikPodpora")
				return ATStycnikPodpora.Add(LoadCaseId);
			else if (Name == "TATStycnikPokles")
				return ATStycnikPokles.Add(LoadCaseId);
			else if (Name == "TATLiniePodpora")
				return ATLiniePodpora.Add(LoadCaseId);
			else if (Name == "TATLiniePokles")
				return ATLiniePokles.Add(LoadCaseId);
			else if (Name == "TATStycnikSila")
				return ATStycnikSila.Add(LoadCaseId);
			else if (Name == "TATLinieSila")
				return ATLinieSila.Add(LoadCaseId);
			// Reached for any other Name. That includes null before any Read, "NIL", and tags such
			// as "TATZatStav" whose objects are only decoded here.
			return false;
		}

		/// <summary>
		/// Reads one object from the current reader position and returns the decoded object's own
		/// Read result. The flag active is passed on only to TATStycnik and TATLinie. When the tag
		/// is unknown, the tag string has already been consumed but the body has not, and the
		/// method returns false without changing any field.
		/// </summary>
		public bool Read(FineBinaryReader ar, bool active = true)
		{
			// The tag has to be consumed first, because each branch's Read expects the reader to
			// sit at the start of that object's body.
			Name = ar.ReadLongString();

			// "TExtendedList" is treated as if the tag were "TDoubleList", so both tags take the
			// same branch below.
			if (Name == "TExtendedList") Name = "TDoubleList";

			// Each branch builds a new instance before reading into it. Reading a second object
			// with the same tag therefore replaces the first in its field, so a caller must
			// collect the result after each Read.
			if (Name == "TATData")
			{
				ATData = new TATData();
				return ATData.Read(ar);
			}
			else if (Name == "TPDCollection")
			{
				PDCollection = new TPDCollection();
				return PDCollection.Read(ar);
			}
			else if (Name == "TLongintList")
			{
				LongintList = new TLongintList();
				return LongintList.Read(ar);
			}
			else if (Name == "TDoubleList")
			{
				DoubleList = new TDoubleList();
				return DoubleList.Read(ar);
			}
			else if (Name == "TXYPtList")
			{
				XYPtList = new TXYPtList();
				return XYPtList.Read(ar);
			}
			else if (Name == "TATStycnik")
			{
				ATStycnik = new TATStycnik();
				// The active flag reaches the node object here and the line object in the TATLinie
				// branch. Every other type reads without it.
				return ATStycnik.Read(ar, active);
			}
			else if (Name == "TATLinie")
			{
				ATLinie = new TATLinie();
				return ATLinie.Read(ar, active);
			}
			else if (Name == "TATVazbaLinie")
			{
				ATVazbaLinie = new TATVazbaLinie();
				return ATVazbaLinie.Read(ar);
			}
			else if (Name == "TATPruzinaStycniku")
			{
				ATPruzinaStycniku = new TATPruzinaStycniku();
				return ATPruzinaStycniku.Read(ar);
			}
			else if (Name == "TATPruzinaLinie")
			{
				ATPruzinaLinie = new TATPruzinaLinie();
				return ATPruzinaLinie.Read(ar);
			}
			else if (Name == "TATRozptylenaVyztuz")
			{
				ATRozptylenaVyztuz = new TATRozptylenaVyztuz();
				return ATRozptylenaVyztuz.Read(ar);
			}
			else if (Name == "TATMakroprvek")
			{
				ATMakroprvek = new TATMakroprvek();
				return ATMakroprvek.Read(ar);
			}
			else if (Name == "TATOtvor")
			{
				ATOtvor = new TATOtvor();
				return ATOtvor.Read(ar);
			}
			else if (Name == "TATSegmentPrutoveVyztuze")
			{
				ATSegmentPrutoveVyztuze = new TATSegmentPrutoveVyztuze();
				return ATSegmentPrutoveVyztuze.Read(ar);
			}
			else if (Name == "TATPrutovaVyztuz")
			{
				ATPrutovaVyztuz = new TATPrutovaVyztuz();
				return ATPrutovaVyztuz.Read(ar);
			}
			else if (Name == "TSegmentList")
			{
				SegmentList = new TSegmentList();
				return SegmentList.Read(ar);
			}
			else if (Name == "TATTrhlina")
			{
				ATTrhlina = new TATTrhlina();
				return ATTrhlina.Read(ar);
			}
			else if (Name == "TATMaterialElast")
			{
				ATMaterialElast = new TATMaterialElast2D();
				// The decoded object is registered even if its Read returned false. The returned
				// value is held in ret so that registering it doesn't change the result of this
				// method.
				var ret = ATMaterialElast.Read(ar);
				ATMaterialElast.AddMaterial("Elastic");
				return ret;
			}
			else if (Name == "TATMaterial3DNonLinCementitious")
			{
				ATMaterial3DNonLinCementitious = new TATMaterial3DNonLinCementitious2D();
				var ret = ATMaterial3DNonLinCementitious.Read(ar);
				// This tag, TATMaterial3DNonLinCementitious2User and TATMaterialSBETA all register
				// under the same material name, "CC3DNonLinCementitious2", although each is
				// decoded by its own class.
				ATMaterial3DNonLinCementitious.AddMaterial("CC3DNonLinCementitious2");
				return ret;
			}
			else if (Name == "TATMaterial3DNonLinCementitious2User")
			{
				ATMaterial3DNonLinCementitious2User = new TATMaterial3DNonLinCementitious2User2D();
				var ret = ATMaterial3DNonLinCementitious2User.Read(ar);
				ATMaterial3DNonLinCementitious2User.AddMaterial("CC3DNonLinCementitious2");
				return ret;
			}
			else if (Name == "TATMaterialSBETA")
			{
				ATMaterialSBETA = new TATMaterialSBETA2D();
				var ret = ATMaterialSBETA.Read(ar);
				ATMaterialSBETA.AddMaterial("CC3DNonLinCementitious2");
				return ret;
			}
			else if (Name == "TATMaterialMicroplane4")
			{
				ATMaterialMicroplane4 = new TATMaterialMicroplane42D();
				// Microplane4, Spring, ReinforcementBond, DruckerPragerPlasticity and
				// WithRandomFields are only decoded in this method. None of their branches calls
				// AddMaterial.
				return ATMaterialMicroplane4.Read(ar);
			}
			else if (Name == "TATMaterial3DBiLinearSteelVonMises")
			{
				ATMaterial3DBiLinearSteelVonMises = new TATMaterial3DBiLinearSteelVonMises2D();
				var ret = ATMaterial3DBiLinearSteelVonMises.Read(ar);
				// This is the only AddMaterial call that passes a second argument. The explicit
				// cast of null to Material fixes the argument's type, and so which overload the
				// call binds to.
				ATMaterial3DBiLinearSteelVonMises.AddMaterial("CC3DBiLinearSteelVonMises", (Material)null);
				return ret;
			}
			else if (Name == "TATMaterialInterface")
			{
				ATMaterialInterface = new TATMaterialInterface2D();
				var ret = ATMaterialInterface.Read(ar);
				ATMaterialInterface.AddMaterial("Interface");
				return ret;
			}
			else if (Name == "TATMaterialReinforcement")
			{
				ATMaterialReinforcement = new TATMaterialReinforcement2D();
				// TATMaterialReinforcement, TATMaterialCyclingReinf and TATMaterialSmearedReinf
				// all register under "CCReinforcement".
				var ret = ATMaterialReinforcement.Read(ar);
				ATMaterialReinforcement.AddMaterial("CCReinforcement");
				return ret;
			}
			else if (Name == "TATMaterialCyclingReinf")
			{
				ATMaterialCyclingReinf = new TATMaterialCyclingReinf2D();
				var ret = ATMaterialCyclingReinf.Read(ar);
				ATMaterialCyclingReinf.AddMaterial("CCReinforcement");
				return ret;
			}
			else if (Name == "TATMaterialSmearedReinf")
			{
				ATMaterialSmearedReinf = new TATMaterialSmearedReinf2D();
				var ret = ATMaterialSmearedReinf.Read(ar);
				ATMaterialSmearedReinf.AddMaterial("CCReinforcement");
				return ret;
			}
			else if (Name == "TATMaterialSpring")
			{
				ATMaterialSpring = new TATMaterialSpring2D();
				return ATMaterialSpring.Read(ar);
			}
			else if (Name == "TATMaterialReinforcementBond")
			{
				ATMaterialReinforcementBond = new TATMaterialReinforcementBond2D();
				return ATMaterialReinforcementBond.Read(ar);
			}
			else if (Name == "TATMaterial3DDruckerPragerPlasticity")
			{
				ATMaterial3DDruckerPragerPlasticity = new TATMaterial3DDruckerPragerPlasticity2D();
				return ATMaterial3DDruckerPragerPlasticity.Read(ar);
			}
			else if (Name == "TATMaterialWithRandomFields")
			{
				ATMaterialWithRandomFields = new TATMaterialWithRandomFields2D();
				return ATMaterialWithRandomFields.Read(ar);
			}
			else if (Name == "TArcLengthLocationItem")
			{
				ArcLengthLocationItem = new TArcLengthLocationItem();
				return ArcLengthLocationItem.Read(ar);
			}
			else if (Name == "TATParametryVypoctu")
			{
				ATParametryVypoctu = new TATParametryVypoctu();
				// Like the materials, the calculation parameters are added after reading whatever
				// Read returned, and the read result is still the value returned.
				var ret = ATParametryVypoctu.Read(ar);
				ATParametryVypoctu.Add();
				return ret;
			}
			else if (Name == "TATStycnikPodpora")
			{
				ATStycnikPodpora = new TATStycnikPodpora();
				// No branch calls Add for the load tags during Read. They stay pending in their
				// public fields until the caller invokes Add with a load case id.
				return ATStycnikPodpora.Read(ar);
			}
			else if (Name == "TATStycnikPokles")
			{
				ATStycnikPokles = new TATStycnikPokles();
				return ATStycnikPokles.Read(ar);
			}
			else if (Name == "TATLiniePodpora")
			{
				ATLiniePodpora = new TATLiniePodpora();
				return ATLiniePodpora.Read(ar);
			}
			else if (Name == "TATLiniePokles")
			{
				ATLiniePokles = new TATLiniePokles();
				return ATLiniePokles.Read(ar);
			}
			else if (Name == "TATStycnikSila")
			{
				ATStycnikSila = new TATStycnikSila();
				return ATStycnikSila.Read(ar);
			}
			else if (Name == "TATLinieSila")
			{
				ATLinieSila = new TATLinieSila();
				return ATLinieSila.Read(ar);
			}
			else if (Name == "TATMakroprvekTeplota")
			{
				ATMakroprvekTeplota = new TATMakroprvekTeplota();
				return ATMakroprvekTeplota.Read(ar);
			}
			else if (Name == "TATVyztuzTeplota")
			{
				ATVyztuzTeplota = new TATVyztuzTeplota();
				return ATVyztuzTeplota.Read(ar);
			}
			else if (Name == "TATMakroprvekSmrsteni")
			{
				ATMakroprvekSmrsteni = new TATMakroprvekSmrsteni();
				return ATMakroprvekSmrsteni.Read(ar);
			}
			else if (Name == "TATVyztuzPredpeti")
			{
				ATVyztuzPredpeti = new TATVyztuzPredpeti();
				return ATVyztuzPredpeti.Read(ar);
			}
			else if (Name == "TATZatStav")
			{
				ATZatStav = new TATZatStav();
				return ATZatStav.Read(ar);
			}
			else if (Name == "TATPolozkaSkalar")
			{
				ATPolozkaSkalar = new TATPolozkaSkalar();
				return ATPolozkaSkalar.Read(ar);
			}
			else if (Name == "TATVelicinaSkalar")
			{
				ATVelicinaSkalar = new TATVelicinaSkalar();
				return ATVelicinaSkalar.Read(ar);
			}
			else if (Name == "TATVelicinaVektorTenzor")
			{
				ATVelicinaVektorTenzor = new TATVelicinaVektorTenzor();
				return ATVelicinaVektorTenzor.Read(ar);
			}
			else if (Name == "TATTextVystupItem")
			{
				ATTextVystupItem = new TATTextVystupItem();
				return ATTextVystupItem.Read(ar);
			}
			else if (Name == "TATTextVystupList")
			{
				ATTextVystupList = new TATTextVystupList();
				return ATTextVystupList.Read(ar);
			}
			else if (Name == "TVyslTrhlinaList")
			{
				VyslTrhlinaList = new TVyslTrhlinaList();
				return VyslTrhlinaList.Read(ar);
			}
			else if (Name == "TAT_TV_VyslMNQKrok")
			{
				AT_TV_VyslMNQKrok = new TAT_TV_VyslMNQKrok();
				return AT_TV_VyslMNQKrok.Read(ar);
			}
			else if (Name == "TATVypKrok")
			{
				ATVypKrok = new TATVypKrok();
				// The calculation step is kept in a public field, so a caller can take it after
				// Read.
				return ATVypKrok.Read(ar);
			}
			else if (Name == "TATMonitor")
			{
				// The tag "TATMonitor" is decoded by the 2D monitor class.
				ATMonitor = new TATMonitor2D();
				return ATMonitor.Read(ar);
			}
			else if (Name == "TAT_TV_ObecnaData")
			{
				AT_TV_ObecnaData = new TAT_TV_ObecnaData();
				// From here down to TAT_TV_VyslMNQ, each tag is only decoded into its private
				// field. None of these branches registers anything.
				return AT_TV_ObecnaData.Read(ar);
			}
			else if (Name == "TAT_TV_Vstupy")
			{
				AT_TV_Vstupy = new TAT_TV_Vstupy();
				return AT_TV_Vstupy.Read(ar);
			}
			else if (Name == "TAT_TV_Materialy")
			{
				AT_TV_Materialy = new TAT_TV_Materialy();
				return AT_TV_Materialy.Read(ar);
			}
			else if (Name == "TAT_TV_Stycniky")
			{
				AT_TV_Stycniky = new TAT_TV_Stycniky();
				return AT_TV_Stycniky.Read(ar);
			}
			else if (Name == "TAT_TV_Linie")
			{
				AT_TV_Linie = new TAT_TV_Linie();
				return AT_TV_Linie.Read(ar);
			}
			else if (Name == "TAT_TV_Makroprvky")
			{
				AT_TV_Makroprvky = new TAT_TV_Makroprvky();
				return AT_TV_Makroprvky.Read(ar);
			}
			else if (Name == "TAT_TV_RozpVyztuze")
			{
				AT_TV_RozpVyztuze = new TAT_TV_RozpVyztuze();
				return AT_TV_RozpVyztuze.Read(ar);
			}
			else if (Name == "TAT_TV_Otvory")
			{
				AT_TV_Otvory = new TAT_TV_Otvory();
				return AT_TV_Otvory.Read(ar);
			}
			else if (Name == "TAT_TV_PrutVyztuze")
			{
				AT_TV_PrutVyztuze = new TAT_TV_PrutVyztuze();
				return AT_TV_PrutVyztuze.Read(ar);
			}
			else if (Name == "TAT_TV_ZatStavy")
			{
				AT_TV_ZatStavy = new TAT_TV_ZatStavy();
				return AT_TV_ZatStavy.Read(ar);
			}
			else if (Name == "TAT_TV_VypKroky")
			{
				AT_TV_VypKroky = new TAT_TV_VypKroky();
				return AT_TV_VypKroky.Read(ar);
			}
			else if (Name == "TAT_TV_Monitory")
			{
				AT_TV_Monitory = new TAT_TV_Monitory();
				return AT_TV_Monitory.Read(ar);
			}
			else if (Name == "TAT_TV_ParametryVypoctu")
			{
				AT_TV_ParametryVypoctu = new TAT_TV_ParametryVypoctu();
				return AT_TV_ParametryVypoctu.Read(ar);
			}
			else if (Name == "TAT_TV_Rezy")
			{
				AT_TV_Rezy = new TAT_TV_Rezy();
				return AT_TV_Rezy.Read(ar);
			}
			else if (Name == "TAT_TV_MNQ")
			{
				AT_TV_MNQ = new TAT_TV_MNQ();
				return AT_TV_MNQ.Read(ar);
			}
			else if (Name == "TAT_TV_OsaRovnovahy")
			{
				AT_TV_OsaRovnovahy = new TAT_TV_OsaRovnovahy();
				return AT_TV_OsaRovnovahy.Read(ar);
			}
			else if (Name == "TAT_TV_Vystupy")
			{
				AT_TV_Vystupy = new TAT_TV_Vystupy();
				return AT_TV_Vystupy.Read(ar);
			}
			else if (Name == "TAT_TV_VyslMonitoryPoIteraci")
			{
				AT_TV_VyslMonitoryPoIteraci = new TAT_TV_VyslMonitoryPoIteraci();
				return AT_TV_VyslMonitoryPoIteraci.Read(ar);
			}
			else if (Name == "TAT_TV_VyslMonitoryPoKroku")
			{
				AT_TV_VyslMonitoryPoKroku = new TAT_TV_VyslMonitoryPoKroku();
				return AT_TV_VyslMonitoryPoKroku.Read(ar);
			}
			else if (Name == "TAT_TV_VyslMNQ")
			{
				AT_TV_VyslMNQ = new TAT_TV_VyslMNQ();
				return AT_TV_VyslMNQ.Read(ar);
			}
			else if (Name == "TATRez")
			{
				// TATRez and TATMNQ are only decoded, into private fields.
				ATRez = new TATRez();
				return ATRez.Read(ar);
			}
			else if (Name == "TATMNQ")
			{
				ATMNQ = new TATMNQ();
				return ATMNQ.Read(ar);
			}
			else if (Name == "NIL")
			{
				// "NIL" stands for an empty slot. No body follows the tag, so nothing more is read
				// and no field changes. Name becomes "NIL", which makes a following Add return
				// false.
				return true;
			}
			else
				return false;
		}

		#endregion
	}
}
