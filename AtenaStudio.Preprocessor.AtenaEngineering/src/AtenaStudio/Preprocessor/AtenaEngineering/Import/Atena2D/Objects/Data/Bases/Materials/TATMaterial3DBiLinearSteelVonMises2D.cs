/*
 * Reads a bilinear von Mises steel material record from a binary stream, right after the base
 * record, and fills in defaults for fields that lower record versions lack.
 */
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases.Materials
{
	internal class TATMaterial3DBiLinearSteelVonMises2D : TATMaterial2D
	{
		#region Variables
		public uint Version;
		double ch_E;
		double ch_Mu;
		double ch_Yield;
		double ch_Hardening;
		double ch_Rho;
		double ch_Alpha;
		bool ch_PlaneStrain;

		bool ch_Bauschinger;
		double ch_Bauschinger_R;
		double ch_Bauschinger_K1;
		double ch_Bauschinger_K2;
		#endregion

		public override bool Read(FineBinaryReader ar)
		{
			base.Read(ar);

			// The fields come after the version number in a fixed order. Version 0 stops after the
			// thermal value, version 1 adds the plane-strain flag, and version 2 or later adds the
			// four Bauschinger values.
			Version = ar.ReadUInt32();
			ch_E = ar.ReadDouble();
			ch_Mu = ar.ReadDouble();
			ch_Yield = ar.ReadDouble();
			ch_Hardening = ar.ReadDouble();
			ch_Rho = ar.ReadDouble();
			ch_Alpha = ar.ReadDouble();

			if (Version > 0)
				ch_PlaneStrain = ar.ReadBoolean();
			else
                ch_PlaneStrain = false;

			if (Version > 1)
			{
                ch_Bauschinger = ar.ReadBoolean();
                ch_Bauschinger_R = ar.ReadDouble();
                ch_Bauschinger_K1 = ar.ReadDouble();
                ch_Bauschinger_K2 = ar.ReadDouble();
			}
			else
			{
				ch_Bauschinger = false;
				ch_Bauschinger_R = 0.7;
				ch_Bauschinger_K1 = 74000.0;
				ch_Bauschinger_K2 = 1000.0;
			}

			return true;
		}


	}
}
