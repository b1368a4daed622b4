/*
 * Reads a Drucker-Prager plasticity material record from a binary stream after the base record,
 * and supplies defaults for fields that lower record versions do not contain.
 */
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases.Materials
{
	internal class TATMaterial3DDruckerPragerPlasticity2D : TATMaterial2D
	{
		#region Variables
		public uint Version;
		double ch_E;
		double ch_Mu;
		double ch_AlphaDP;
		double ch_K;
		double ch_Wd;
		double ch_Beta;
		double ch_Rho;
		double ch_Alpha;
		bool ch_PlaneStrain;
		double ch_Rt;
		double ch_Rc;
		#endregion

		public override bool Read(FineBinaryReader ar)
		{
			base.Read(ar);

			Version = ar.ReadUInt32();
			ch_E = ar.ReadDouble();
			ch_Mu = ar.ReadDouble();
			ch_AlphaDP = ar.ReadDouble();
			ch_K = ar.ReadDouble();
			ch_Wd = ar.ReadDouble();
			ch_Beta = ar.ReadDouble();
			ch_Rho = ar.ReadDouble();
			ch_Alpha = ar.ReadDouble();

			// Version 1 adds the plane-strain flag and version 2 adds ch_Rt and ch_Rc. Below
			// version 2 both of those are set to NaN instead of a number.
			if (Version > 0)
				ch_PlaneStrain = ar.ReadBoolean();
			else
				ch_PlaneStrain = false;

			if (Version > 1)
			{
				ch_Rt = ar.ReadDouble();
				ch_Rc = ar.ReadDouble();
			}
			else
			{
				ch_Rt = Double.NaN;
				ch_Rc = Double.NaN;
			}

			return true;
		}
	}
}
