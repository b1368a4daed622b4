/*
 * Reads a user-defined concrete record from the binary stream and turns part of it into a new
 * concrete material. Read must run first: after the base record, it fills every field in stream
 * order, including five function streams with their ids and the trailing concrete values.
 * AddMaterial then copies modulus, Poisson's ratio, strengths, EXC, BETA, density and thermal
 * expansion onto a fresh material. The function data, plane strain flag, Fixed, the radial crack
 * count and Rcu are read but not transferred.
 */
using AtenaStudio.Preprocessor.Data.Materials;
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases.Materials
{
    /// <summary>
    /// User defined concrete; the function and reduction streams are only read, and only basic
    /// properties are transferred.
    /// </summary>
    internal class TATMaterial3DNonLinCementitious2User2D : TATMaterial2D
    {
        #region Variables
        public uint Version;
        double ch_E;
        double ch_Mu;
        double ch_Ft;
        double ch_Fc;
        bool ch_PlaneStrain;
        TFineObjectStream ch_tens_function;
        int ch_tens_id;
        double ch_tens_charsize;
        double ch_tens_x_loc;
        TFineObjectStream ch_comp_function;
        int ch_comp_id;
        double ch_comp_charsize;
        double ch_comp_x_loc;
        /// <summary>
        /// Stays null, with its id left at 0, when Version is 0, because this stream is read only
        /// from version 1 on; the same holds for the shear reduction pair.
        /// </summary>
        TFineObjectStream ch_comp_red_function;
        int ch_comp_red_id;
        TFineObjectStream ch_shear_function;
        int ch_shear_id;
        double ch_shear_x_loc;
        TFineObjectStream ch_shear_red_function;
        int ch_shear_red_id;
        TFineObjectStream ch_tenscomp_function;
        int ch_tenscomp_id;

        double ch_Exc;
        double ch_Beta;
        double ch_Rho;
        double ch_Alpha;
        double ch_Fixed;

        int ch_numradialcracks;
        double ch_Rcu;
        #endregion

        public void AddMaterial(string type)
        {
            // If no material can be created, the method returns without registering anything.
            Material material = CreateMaterial(MaterialType.Concrete, "");
            if (material == null) return;
            // Stresses and modulus are scaled by 1e6 and density by 1e5, as in the base concrete
            // import.
            MaterialValue.Set(material, "Young's modulus", ch_E * 1000000.0, true);
            MaterialValue.Set(material, "Poisson's ratio", ch_Mu, true);
            // For example, a stored Ft of 3 becomes 3000000, and a stored density of 0.024 becomes
            // 2400.
            MaterialValue.Set(material, "Tension strength Ft", ch_Ft * 1000000.0, true);
            MaterialValue.Set(material, "Compression strength Fc", ch_Fc * 1000000.0, true);
            MaterialValue.Set(material, "Excentricity EXC", ch_Exc, true);
            MaterialValue.Set(material, "Dir of pl flow BETA", ch_Beta, true);
            MaterialValue.Set(material, "Rho density", ch_Rho * 100000.0, true);
            MaterialValue.Set(material, "Thermal expansion", ch_Alpha, true);
            material.IsModified = true;

            // Hands the filled material and the caller's type to the inherited two-argument
            // overload.
            AddMaterial(type, material);
        }

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);

            Version = ar.ReadUInt32();
            ch_E = ar.ReadDouble();
            ch_Mu = ar.ReadDouble();
            ch_Ft = ar.ReadDouble();
            ch_Fc = ar.ReadDouble();
            // The plane strain flag is present in every version of this record.
            ch_PlaneStrain = ar.ReadBoolean();

            ch_tens_function = new TFineObjectStream();
            // Each function stream is followed by its id and extra doubles, and these must be read
            // in exactly this order to keep the later fields aligned.
            ch_tens_function.Read(ar, true);
            ch_tens_id = ar.ReadInt32();
            ch_tens_charsize = ar.ReadDouble();
            ch_tens_x_loc = ar.ReadDouble();

            ch_comp_function = new TFineObjectStream();
            ch_comp_function.Read(ar, true);
            ch_comp_id = ar.ReadInt32();
            ch_comp_charsize = ar.ReadDouble();
            ch_comp_x_loc = ar.ReadDouble();

            // Reduction functions exist only from version 1 on and are interleaved with the
            // others, so the read order is fixed.
            if (Version >= 1)
            {
                ch_comp_red_function = new TFineObjectStream();
                ch_comp_red_function.Read(ar, true);
                ch_comp_red_id = ar.ReadInt32();
            }

            ch_shear_function = new TFineObjectStream();
            ch_shear_function.Read(ar, true);
            ch_shear_id = ar.ReadInt32();
            ch_shear_x_loc = ar.ReadDouble();

            if (Version >= 1)
            {
                ch_shear_red_function = new TFineObjectStream();
                ch_shear_red_function.Read(ar, true);
                ch_shear_red_id = ar.ReadInt32();
            }

            ch_tenscomp_function = new TFineObjectStream();
            ch_tenscomp_function.Read(ar, true);
            ch_tenscomp_id = ar.ReadInt32();

            // These trailing values are read for every version; only the two reduction blocks
            // above depend on Version.
            ch_Exc = ar.ReadDouble();
            ch_Beta = ar.ReadDouble();
            ch_Rho = ar.ReadDouble();
            ch_Alpha = ar.ReadDouble();
            ch_Fixed = ar.ReadDouble();

            ch_numradialcracks = ar.ReadInt32();
            ch_Rcu = ar.ReadDouble();

            // Always returns true, since no field is checked against a valid range.
            return true;
        }
    }
}
