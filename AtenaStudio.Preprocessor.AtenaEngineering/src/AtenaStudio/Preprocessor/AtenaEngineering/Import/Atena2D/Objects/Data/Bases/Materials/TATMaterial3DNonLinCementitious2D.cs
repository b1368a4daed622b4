/*
 * Extends the cementitious concrete reader with the nonlinear model's extra fields and turns both
 * sets into one preprocessor concrete material. Read first runs the cementitious Read, so the
 * stream holds the base fields before these ones. This class's Version hides the base one and
 * holds only the second version number. AddMaterial sets the nonlinear parameters on a new
 * material, then passes it to the inherited AddMaterial, which adds the cementitious values and
 * hands it on.
 */
using AtenaStudio.Preprocessor.Data.Materials;
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases.Materials
{
	internal class TATMaterial3DNonLinCementitious2D : TATMaterial3DCementitious2D
	{
		#region Variables
		public uint Version;
		double ch_Eps_CP;
		double ch_Fc0;

		double ch_S_F;

		bool ch_AggMCF;
		double ch_AggSize;

		TATMaterialNonLinCementitiousType ch_Typ;

		TFineObjectStream ch_function_E;
		TFineObjectStream ch_function_Ft;
		TFineObjectStream ch_function_Fc;
		TFineObjectStream ch_function_Gf;
		TFineObjectStream ch_function_Fc0;

		int ch_id_E;
		int ch_id_Ft;
		int ch_id_Fc;
		int ch_id_Gf;
		int ch_id_Fc0;

		bool ch_Crack_Spacing_Smax;
		double ch_Smax;
		bool ch_Tension_Stiffening_Cts;
		double ch_Cts;

		bool ch_UnloadingChange;
		double ch_Unloading;
		double ch_RcLim = 0.8;
		#endregion

		/// <summary>
		/// Each optional value's visibility follows its activation flag. For example, when
		/// ch_Crack_Spacing_Smax is false, the crack spacing parameter is written with visibility
		/// "hide". The shear factor is always activated.
		/// </summary>
		public void AddMaterial(string type)
		{
			Material material = CreateMaterial(MaterialType.Concrete, "");
			if (material == null) return;
			MaterialValue.Set(material, "Activate crack spacing", ch_Crack_Spacing_Smax, true);
			MaterialValue.Set(material, "Crack spacing", ch_Smax, ch_Crack_Spacing_Smax);
			MaterialValue.Set(material, "Activate tension stiffening", ch_Tension_Stiffening_Cts, true);
			MaterialValue.Set(material, "Tension stiffening", ch_Cts, ch_Tension_Stiffening_Cts);
			MaterialValue.Set(material, "Activate aggregate interlock", ch_AggMCF, true);
			MaterialValue.Set(material, "Agg size", ch_AggSize, ch_AggMCF);
			MaterialValue.Set(material, "Activate shear factor", true, true);
			MaterialValue.Set(material, "Shear factor", ch_S_F, true);
			MaterialValue.Set(material, "Activate unloading factor", ch_UnloadingChange, true);
			MaterialValue.Set(material, "Unloading factor", ch_Unloading, ch_UnloadingChange);
			MaterialValue.Set(material, "Plastic strain EPS CP", ch_Eps_CP, true);
			MaterialValue.Set(material, "Onset of crushing Fc0", ch_Fc0, true);
			MaterialValue.Set(material, "Fc reduction", ch_RcLim, true);
			material.IsModified = true;

			// Calls the inherited overload with the prepared material, so the cementitious values
			// go onto this same material rather than a new one.
			AddMaterial(type, material);
		}

		public override bool Read(FineBinaryReader ar)
		{
			base.Read(ar);

			Version = ar.ReadUInt32();
			ch_Eps_CP = ar.ReadDouble();
			// The stored field order is fixed and mixes versions. For a version 3 record, the
			// reader takes ch_Eps_CP, ch_RcLim and ch_Fc0, then uses the defaults 20, true and
			// 0.02 for the shear factor and aggregate fields.
			if (Version < 3)
				ch_RcLim = 0.8;
			else
				ch_RcLim = ar.ReadDouble();

			ch_Fc0 = ar.ReadDouble();

			if (Version < 4)
			{
				ch_S_F = 20;
				ch_AggMCF = true;
				ch_AggSize = 0.02;
			}
			else
			{
				ch_S_F = ar.ReadDouble();
				ch_AggMCF = ar.ReadBoolean();
				ch_AggSize = ar.ReadDouble();
			}

			if (Version > 0)
				ch_Typ = (TATMaterialNonLinCementitiousType)ar.ReadInt32();
			else
				ch_Typ = TATMaterialNonLinCementitiousType.mct_Basic;

			// All five function streams are created even when the record has none, so they are
			// never null after Read. Their ids are -1 below version 2.
			ch_function_E = new TFineObjectStream();
			ch_function_Ft = new TFineObjectStream();
			ch_function_Fc = new TFineObjectStream();
			ch_function_Gf = new TFineObjectStream();
			ch_function_Fc0 = new TFineObjectStream();

			if (Version > 1)
			{
				ch_function_E.Read(ar, true);
				ch_function_Ft.Read(ar, true);
				ch_function_Fc.Read(ar, true);
				ch_function_Gf.Read(ar, true);
				ch_function_Fc0.Read(ar, true);

				ch_id_E = ar.ReadInt32();
				ch_id_Ft = ar.ReadInt32();
				ch_id_Fc = ar.ReadInt32();
				ch_id_Gf = ar.ReadInt32();
				ch_id_Fc0 = ar.ReadInt32();
			}
			else
			{
				ch_id_E = -1;
				ch_id_Ft = -1;
				ch_id_Fc = -1;
				ch_id_Gf = -1;
				ch_id_Fc0 = -1;
			}

			if (Version > 4)
			{
				ch_Crack_Spacing_Smax = ar.ReadBoolean();
				ch_Smax = ar.ReadDouble();
				ch_Tension_Stiffening_Cts = ar.ReadBoolean();
				ch_Cts = ar.ReadDouble();
			}
			else
			{
				ch_Crack_Spacing_Smax = false;
				ch_Smax = 0.05;
				ch_Tension_Stiffening_Cts = false;
				ch_Cts = 0.4;
			}

			if (Version > 5)
			{
				ch_UnloadingChange = ar.ReadBoolean();
				ch_Unloading = ar.ReadDouble();
			}
			else
			{
				ch_UnloadingChange = false;
				ch_Unloading = 0.0;
			}

			return true;
		}

		enum TATMaterialNonLinCementitiousType
		{
			mct_Basic,
			mct_Basic2,
			mct_Variable
		}
	}
}
