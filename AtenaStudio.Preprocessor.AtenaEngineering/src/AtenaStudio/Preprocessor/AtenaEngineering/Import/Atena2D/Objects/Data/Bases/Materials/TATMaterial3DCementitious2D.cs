/*
 * Reads a cementitious concrete material record from a binary stream and copies its values into a
 * preprocessor concrete material. Read must run before AddMaterial, because AddMaterial only
 * transfers the fields that Read filled. The nonlinear cementitious reader derives from this class
 * and calls this Read before reading its own fields.
 */
using AtenaStudio.Preprocessor.Data.Materials;
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases.Materials
{
	internal class TATMaterial3DCementitious2D : TATMaterial2D
	{
		#region Variables
		public uint Version;
		double ch_E;
		double ch_Mu;
		double ch_Ft;
		double ch_Fc;
		double ch_Gf;
		double ch_Wd;
		double ch_Exc;
		double ch_Beta;
		double ch_Rho;
		double ch_Alpha;
		double ch_Fixed;
		bool ch_PlaneStrain;
		double ch_Rcu;

		int ch_numradialcracks;
		#endregion

		/// <summary>
		/// Uses the given material, or creates a new concrete one if none is given; if creation
		/// yields null, nothing is added. Several values are scaled on transfer: for example, ch_E
		/// 30000 becomes 3.0e10 and ch_Rho 0.023 becomes 2300. Every parameter is set visible.
		/// </summary>
		public void AddMaterial(string type, Material material = null)
		{
			if (material == null)
			{
				material = CreateMaterial(MaterialType.Concrete, "");
			}
			if (material == null) return;

			MaterialValue.Set(material, "Young's modulus", ch_E * 1000000.0, true);
			MaterialValue.Set(material, "Poisson's ratio", ch_Mu, true);
			MaterialValue.Set(material, "Rho density", ch_Rho * 100000.0, true);
			MaterialValue.Set(material, "Thermal expansion", ch_Alpha, true);
			MaterialValue.Set(material, "Tension strength Ft", ch_Ft * 1000000.0, true);
			MaterialValue.Set(material, "Compression strength Fc", ch_Fc * 1000000.0, true);
			MaterialValue.Set(material, "Fracture energy Gf", ch_Gf * 1000000.0, true);
			MaterialValue.Set(material, "Critical comp disp Wd", ch_Wd, true);
			MaterialValue.Set(material, "Excentricity EXC", ch_Exc, true);
			MaterialValue.Set(material, "Dir of pl flow BETA", ch_Beta, true);
			MaterialValue.Set(material, "Fixed crack", ch_Fixed, true);
			material.IsModified = true;

			base.AddMaterial(type, material);
		}

		public override bool Read(FineBinaryReader ar)
		{
			base.Read(ar);

			Version = ar.ReadUInt32();
			ch_E = ar.ReadDouble();
			ch_Mu = ar.ReadDouble();
			ch_Ft = ar.ReadDouble();
			ch_Fc = ar.ReadDouble();
			ch_Gf = ar.ReadDouble();
			ch_Wd = ar.ReadDouble();
			ch_Exc = ar.ReadDouble();
			ch_Beta = ar.ReadDouble();
			ch_Rho = ar.ReadDouble();
			ch_Alpha = ar.ReadDouble();
			
			// Each newer version appends one field: 1 adds the fixed-crack value, 2 the
			// plane-strain flag, 3 ch_Rcu and 4 the radial crack count. Fields a record lacks get
			// defaults, and ch_Rcu is left as NaN.
			if (Version > 0)
				ch_Fixed = ar.ReadDouble();
			else
				ch_Fixed = 1.0;
			
			if (Version > 1)
				ch_PlaneStrain = ar.ReadBoolean();
			else
				ch_PlaneStrain = false;

			if (Version > 2)
				ch_Rcu = ar.ReadDouble();
			else
				ch_Rcu = Double.NaN;

			if (Version > 3)
				ch_numradialcracks = ar.ReadInt32();
			else
				ch_numradialcracks = 3;

			return true;
		}
	}
}
