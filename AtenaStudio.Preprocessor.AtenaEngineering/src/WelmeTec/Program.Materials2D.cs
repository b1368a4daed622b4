/*
 * Reads 2D material records from a FineBinaryReader into nested private classes of Program and,
 * for some of them, turns the values read into Material objects. Each Read calls base.Read first,
 * then reads its own version word and then its fields in a fixed order. Fields that later versions
 * added are read only when that version word is high enough; otherwise they get fallback values.
 * AddMaterial uses the fields that Read filled, so Read must run first. It creates a Material of a
 * given MaterialType, sets named values through Program.SetValue (some scaled by 1e6 or 1e5),
 * marks it modified and passes it to a two-argument AddMaterial further up the hierarchy.
 */
using System;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Elements;
using AtenaStudio.Preprocessor.Data.ElementsModelBased;
using AtenaStudio.Preprocessor.Data.Geometry;
using AtenaStudio.Preprocessor.Data.Materials;
using WelmeTec;
using GeometryLibrary;
using Interface = AtenaStudio.Preprocessor.Data.Elements.Interface;
using Node = AtenaStudio.Preprocessor.Data.Geometry.Node;

namespace WelmeTec
{
    internal partial class Program
    {

        #region Materials


        #region TATMaterial2D

        private partial class TATMaterial2D : TATBase2D
        //end private TATMaterial2D
        {
            /// <summary>
            /// Reads the record part shared by all 2D materials: the base record, then a version
            /// word, a long string and the usage set. Each Read in this file reaches this method
            /// through base.Read, so these values come before a subclass's own fields in the
            /// stream. It returns true no matter what, and it discards the count that
            /// ch_pouziti.Read returns.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                // The TATBase2D part comes first in the stream, so it must be read before anything
                // at this level.
                base.Read(ar);
                Version = ar.ReadUInt32();
                ch_nazev = ar.ReadLongString();
                // A new usage object is created on every call, so reading again replaces the
                // previous set instead of adding to it.
                ch_pouziti = new TATPouzitiMaterialu();
                ch_pouziti.Read(ar);
                return true;
            }

            /// <summary>
            /// The numeric values matter: TATPouzitiMaterialu.Read compares the stored count with
            /// the value of pmRozptylenaVyztuz.
            /// </summary>
            private enum TATPouzitiMaterialuItem
            {
                pmMakroprvek = 0,
                pmRozptylenaVyztuz = 1,
                pmPrutovaVyztuz = 2,
                pmPrechodovyPrvek = 3,
                pmPruzinaStycniku = 4,
                pmPruzinaLinie = 5,
                pmSoudrznostVyztuze = 6
            }//TATPouzitiMaterialuItem

            /// <summary>
            /// Holds the raw usage bytes of a material as read from the stream, without
            /// interpreting them.
            /// </summary>
            private class TATPouzitiMaterialu
            {
                /// <summary>
                /// Stays null when the stored count is zero, because the array is only allocated
                /// for a positive count.
                /// </summary>
                private byte[] set;
                #region methods
                /// <summary>
                /// Reads a 32-bit count and then that many single bytes into set, and returns the
                /// count.
                /// </summary>
                public uint Read(FineBinaryReader ar)
                //end Read
                {
                    uint readed = ar.ReadUInt32();
                    // kReject evaluates to 1, so only counts of 0 and 1 get past the check below.
                    const uint kReject = (uint)TATPouzitiMaterialuItem.pmRozptylenaVyztuz;
                    if (readed > kReject)
                        return 0;
                    if (readed > 0)
                    {
                        // With a count of 1 this allocates a one-byte array and the loop reads
                        // exactly one byte.
                        set = new byte[readed];
                        for (int i = 0; i < readed; i++)
                            set[i] = ar.ReadByte();
                    }
                    return readed;
                }//end Read
                #endregion
            }//TATPouzitiMaterialu

            public TATMaterial2D()
            {
            }//TATMaterial2D
        }//TATMaterial2D

        #endregion

        #region TATMaterialElast2D (elasticity isotropic)

        /// <summary>
        /// Linear elastic material: its Read adds an elasticity type and four doubles after the
        /// shared block, and its AddMaterial writes them into an Elastic material.
        /// </summary>
        private class TATMaterialElast2D : TATMaterial2D
        {
            /// <summary>
            /// Declared again at each level of the hierarchy, so it hides the base Version and each
            /// level keeps its own version word.
            /// </summary>
            public uint Version;
            /// <summary>
            /// Filled by casting a raw Int32, so a stored value outside 0 to 4 is kept as an enum
            /// value that has no name.
            /// </summary>
            private TElastTyp ch_elasttyp;
            private double ch_E, ch_Mu, ch_Rho, ch_Alpha;
            #region methods

            /// <summary>
            /// Writes onto the caller's material when one is passed, and creates a fresh Elastic
            /// one only when the argument is null. Afterwards it hands the material to the
            /// inherited two-argument AddMaterial.
            /// </summary>
            public void AddMaterial(string type, Material material = null)
            {
                if (material == null)
                    material = CreateMaterial(MaterialType.Elastic, "");
                // The stored modulus is multiplied by 1e6 before it is set; for example, 30000
                // becomes 3.0e10.
                Program.SetValue(material, "Young's modulus", ch_E * 1e6, true, true);
                Program.SetValue(material, "Poisson's ratio", ch_Mu, true, true);
                // Density is multiplied by 1e5, so the reinforcement fallback of 0.0785 would
                // become 7850. Thermal expansion below is passed through unscaled.
                Program.SetValue(material, "Rho density", ch_Rho * 1e5, true, true);
                Program.SetValue(material, "Thermal expansion", ch_Alpha, true, true);
                // Set after all values are written and before the material is passed upward.
                material.IsModified = true;
                base.AddMaterial(type, material);
            }//AddMaterial2d
            #endregion
            /// <summary>
            /// The field order here must match the stream exactly, because each read advances the
            /// reader by a fixed width.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                Version = ar.ReadUInt32();
                ch_elasttyp = (TElastTyp) ar.ReadInt32();
                ch_E = ar.ReadDouble();
                ch_Mu = ar.ReadDouble();
                ch_Rho = ar.ReadDouble();
                ch_Alpha = ar.ReadDouble();
                return true;
            }
            private enum TElastTyp
            {
                etPlaneStressElastIsotropic = 0,
                etPlaneStrainElastIsotropic = 1,
                etAsymElastIsotropic = 2,
                et3DElastIsotropic = 3,
                et1DElastIsotropic = 4
            }//TElastTyp
        }//TATMaterialElast2D

        #endregion

        #region TATMaterial3DCementitious2D

        /// <summary>
        /// Cementitious material record. It is also the base of the nonlinear variant, whose fields
        /// follow this block in the stream.
        /// </summary>
        private class TATMaterial3DCementitious2D : TATMaterial2D
        //end private TATMaterial3DCementitious2D
        {
            public uint Version;
            private double ch_E;
            private double ch_Mu;
            private double ch_Ft;
            private double ch_Fc;
            private double ch_Gf;
            private double ch_Wd;
            private double ch_Exc;
            private double ch_Beta;
            private double ch_Rho;
            private double ch_Alpha;
            private double ch_Fixed;
            private bool ch_PlaneStrain;
            private double ch_Rcu;
            /// <summary>
            /// Used only through Read; it falls back to 3 when the stream predates version 4.
            /// </summary>
            private int ch_numradialcracks;

            #region methods

            /// <summary>
            /// Sets eleven named values on the material. The nonlinear subclass also reaches this
            /// method, passing in a material it has already partly filled, so in that case these
            /// values are added to the same object instead of to a new one.
            /// </summary>
            public void AddMaterial(string type, Material material = null)
            {
                if (material == null)
                    material = CreateMaterial(MaterialType.CC3DNonLinCementitious, "");
                Program.SetValue(material, "Young's modulus", ch_E * 1e6, true, true);
                Program.SetValue(material, "Poisson's ratio", ch_Mu, true, true);
                Program.SetValue(material, "Rho density", ch_Rho * 1e5, true, true);
                Program.SetValue(material, "Thermal expansion", ch_Alpha, true, true);
                // Both strengths and the fracture energy are scaled by 1e6. Wd, EXC, BETA and the
                // fixed-crack value are passed through as read.
                Program.SetValue(material, "Tension strength Ft", ch_Ft * 1e6, true, true);
                Program.SetValue(material, "Compression strength Fc", ch_Fc * 1e6, true, true);
                Program.SetValue(material, "Fracture energy Gf", ch_Gf * 1e6, true, true);
                Program.SetValue(material, "Critical comp disp Wd", ch_Wd, true, true);
                Program.SetValue(material, "Excentricity EXC", ch_Exc, true, true);
                Program.SetValue(material, "Dir of pl flow BETA", ch_Beta, true, true);
                Program.SetValue(material, "Fixed crack", ch_Fixed, true, true);
                material.IsModified = true;
                base.AddMaterial(type, material);
            }//AddMaterialc3d2d
            #endregion

            /// <summary>
            /// Ten doubles are always read. Each version threshold after them adds one more field.
            /// For example, with Version 2 the reader takes ch_Fixed and ch_PlaneStrain, while
            /// ch_Rcu becomes NaN and ch_numradialcracks becomes 3.
            /// </summary>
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
                // For Version 0 the fixed-crack value is 1 rather than the 0 a double field would
                // otherwise default to.
                if (Version > 0)
                    ch_Fixed = ar.ReadDouble();
                else
                    ch_Fixed = 1;

                if (Version > 1)
                    ch_PlaneStrain = ar.ReadBoolean();
                else
                    ch_PlaneStrain = false;

                // NaN marks a value the stream did not hold. Any comparison with NaN is false, so
                // code that reads ch_Rcu must test it with double.IsNaN.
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
            public TATMaterial3DCementitious2D()
            {
            }//TATMaterial3DCementitious2D
        }
        #endregion

        #region TATMaterial3DNonLinCementitious2D

        /// <summary>
        /// Extends the cementitious record with its own versioned block. Its Read first runs the
        /// cementitious and shared reads, then reads this level's version and fields. Its
        /// AddMaterial sets these values first and then lets the cementitious AddMaterial add the
        /// basic ones.
        /// </summary>
        private class TATMaterial3DNonLinCementitious2D : TATMaterial3DCementitious2D
        {
            /// <summary>
            /// Separate from the Version inherited from TATMaterial3DCementitious2D. The two words
            /// are read from different places in the stream.
            /// </summary>
            public uint Version;
            private double ch_Eps_CP;
            /// <summary>
            /// The initializer matches the fallback that Read assigns for Version below 3, so the
            /// value is 0.8 before and after reading an old record.
            /// </summary>
            private double ch_RcLim = 0.8;
            private double ch_Fc0;
            private double ch_S_F; /// shear factor
            private bool ch_AggMCF; // activate aggregate interlock
            private double ch_AggSize;
            private TATMaterialNonLinCementitiousType ch_Typ;
            /// <summary>
            /// The five function streams are created by Read at any version, but they are filled
            /// from the stream only when Version is above 1.
            /// </summary>
            private TFineObjectStream ch_function_E;
            private TFineObjectStream ch_function_Ft;
            private TFineObjectStream ch_function_Fc;
            private TFineObjectStream ch_function_Gf;
            private TFineObjectStream ch_function_Fc0;
            /// <summary>
            /// The ids are set to -1 rather than left at 0 when the stream has no function block.
            /// </summary>
            private int ch_id_E;
            private int ch_id_Ft;
            private int ch_id_Fc;
            private int ch_id_Gf;
            private int ch_id_Fc0;

            /// <summary>
            /// Each bool from here down is written next to the value it pairs with, and AddMaterial
            /// passes it as the fourth argument when it sets that value.
            /// </summary>
            private bool ch_Crack_Spacing_Smax;

            private double ch_Smax;

            private bool ch_Tension_Stiffening_Cts;

            private double ch_Cts;

            private bool ch_UnloadingChange;

            private double ch_Unloading;

            #region methods

            /// <summary>
            /// Creates a new CC3DNonLinCementitious material, sets this level's values on it, and
            /// passes it on so the cementitious level can add E, strengths and the other basic
            /// values.
            /// </summary>
            public void AddMaterial(string type)
            {
                Material material = CreateMaterial(MaterialType.CC3DNonLinCementitious, "");
                Program.SetValue(material, "Activate crack spacing", ch_Crack_Spacing_Smax, true, true);
                // The fourth argument is the matching activation flag rather than true, so the
                // crack spacing is stored with whatever state ch_Crack_Spacing_Smax holds. The
                // same pattern is used for tension stiffening, aggregate size and the unloading
                // factor.
                Program.SetValue(material, "Crack spacing", ch_Smax, ch_Crack_Spacing_Smax, true);
                Program.SetValue(material, "Activate tension stiffening", ch_Tension_Stiffening_Cts, true, true);
                Program.SetValue(material, "Tension stiffening", ch_Cts, ch_Tension_Stiffening_Cts, true);
                Program.SetValue(material, "Activate aggregate interlock", ch_AggMCF, true, true);
                Program.SetValue(material, "Agg size", ch_AggSize, ch_AggMCF, true);
                // The shear-factor activation is set to true at any version, unlike the other
                // activation flags, which come from the stream.
                Program.SetValue(material, "Activate shear factor", true, true, true);
                Program.SetValue(material, "Shear factor", ch_S_F, true, true);
                Program.SetValue(material, "Activate unloading factor", ch_UnloadingChange, true, true);
                Program.SetValue(material, "Unloading factor", ch_Unloading,ch_UnloadingChange, true);
                Program.SetValue(material, "Plastic strain EPS CP", ch_Eps_CP, true, true);
                Program.SetValue(material, "Onset of crushing Fc0", ch_Fc0, true, true);
                Program.SetValue(material, "Fc reduction", ch_RcLim, true, true);
                material.IsModified = true;
                // The one-argument overload does not apply to two arguments, so this call resolves
                // to the inherited TATMaterial3DCementitious2D.AddMaterial(string, Material). That
                // method fills the basic values into this same material, sets IsModified again and
                // calls further up.
                AddMaterial(type, material);
            }//AddMaterialnonlin3d2d

            #endregion

            /// <summary>
            /// Example for Version 4: the reader takes EPS_CP, RcLim, Fc0, the shear and aggregate
            /// values, the type, then five functions and five ids. The crack-spacing,
            /// tension-stiffening and unloading values get their fallbacks.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                Version = ar.ReadUInt32();
                ch_Eps_CP = ar.ReadDouble();
                // RcLim sits between EPS_CP and Fc0 in the stream, so it has to be read in that
                // spot when Version is 3 or more.
                if (Version < 3)
                    ch_RcLim = 0.8;
                else
                    ch_RcLim = ar.ReadDouble();
                ch_Fc0 = ar.ReadDouble();
                // For records older than version 4, a shear factor of 20, active aggregate
                // interlock and an aggregate size of 0.02 are used.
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
                // The type is read as an Int32 and cast without a range check. Version 0 falls
                // back to mct_Basic.
                if (Version > 0)
                    ch_Typ = (TATMaterialNonLinCementitiousType) ar.ReadInt32();
                else
                    ch_Typ = TATMaterialNonLinCementitiousType.mct_Basic;
                // Creating the streams before the version check means these fields are never null
                // after Read, even for old records whose streams stay empty.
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
                    // All five ids follow all five function streams; the stream does not alternate
                    // function and id.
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

                // Crack spacing and tension stiffening are added together at Version 5. Older
                // records get them inactive, with values 0.05 and 0.4.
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

                // Version 6 adds the unloading pair; older records leave it inactive with a factor
                // of 0.
                if (Version > 5)
                {
                    ch_UnloadingChange = ar.ReadBoolean();
                    ch_Unloading = ar.ReadDouble();
                }
                else
                {
                    ch_UnloadingChange = false;
                    ch_Unloading = 0;
                }

                return true;
            }//end Read


            /// <summary>
            /// Only the Read method uses this type; mct_Basic is the fallback when the stream has
            /// no type field.
            /// </summary>
            private enum TATMaterialNonLinCementitiousType
            {
                mct_Basic = 0,
                mct_Basic2 = 1,
                mct_Variable = 2
            };
            //end private enumeration


            public TATMaterial3DNonLinCementitious2D()
            {
            }
        }//TATMaterial3DNonLinCementitious2D

        #endregion

        #region TATMaterial3DNonLinCementitious2User2D

        /// <summary>
        /// User-function variant. It derives straight from TATMaterial2D rather than from the
        /// cementitious class, so its own block carries E, Mu and strengths again, each followed by
        /// a function stream and id.
        /// </summary>
        private class TATMaterial3DNonLinCementitious2User2D : TATMaterial2D
        {
            public uint Version;
            private double ch_E;
            private double ch_Mu;
            private double ch_Ft;
            private double ch_Fc;
            private bool ch_PlaneStrain;
            private TFineObjectStream ch_tens_function;
            private int ch_tens_id;
            private double ch_tens_charsize;
            private double ch_tens_x_loc;
            private TFineObjectStream ch_comp_function;
            private int ch_comp_id;
            private double ch_comp_charsize;
            private double ch_comp_x_loc;
            private TFineObjectStream ch_comp_red_function;
            private int ch_comp_red_id;
            private TFineObjectStream ch_shear_function;
            private int ch_shear_id;
            private double ch_shear_x_loc;
            private TFineObjectStream ch_shear_red_function;
            private int ch_shear_red_id;
            private TFineObjectStream ch_tenscomp_function;
            private int ch_tenscomp_id;
            private double ch_Exc;
            private double ch_Beta;
            private double ch_Rho;
            private double ch_Alpha;
            private double ch_Fixed;
            private int ch_numradialcracks;
            private double ch_Rcu;
            #region methods

            /// <summary>
            /// Sets eight basic values. The two-argument call resolves to the AddMaterial inherited
            /// from the TATMaterial2D chain, because this class declares no two-argument overload.
            /// </summary>
            public void AddMaterial(string type)
            {
                Material material = CreateMaterial(MaterialType.CC3DNonLinCementitious, "");
                Program.SetValue(material, "Young's modulus", ch_E * 1e6, true, true);
                Program.SetValue(material, "Poisson's ratio", ch_Mu, true, true);
                Program.SetValue(material, "Tension strength Ft", ch_Ft * 1e6, true, true);
                Program.SetValue(material, "Compression strength Fc", ch_Fc * 1e6, true, true);
                Program.SetValue(material, "Excentricity EXC", ch_Exc, true, true);
                Program.SetValue(material, "Dir of pl flow BETA", ch_Beta, true, true);
                Program.SetValue(material, "Rho density", ch_Rho * 1e5, true, true);
                Program.SetValue(material, "Thermal expansion", ch_Alpha, true, true);
                material.IsModified = true;
                AddMaterial(type, material);
            }//AddMaterialnonlin3d2d2user
            #endregion

            /// <summary>
            /// Only the two reduction blocks depend on the version. Every other field, including
            /// ch_Rcu and ch_numradialcracks at the end, is read at every version.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                Version = ar.ReadUInt32();
                ch_E = ar.ReadDouble();
                ch_Mu = ar.ReadDouble();
                ch_Ft = ar.ReadDouble();
                ch_Fc = ar.ReadDouble();
                ch_PlaneStrain = ar.ReadBoolean();
                ch_tens_function = new TFineObjectStream();
                ch_tens_function.Read(ar, true);
                ch_tens_id = ar.ReadInt32();
                ch_tens_charsize = ar.ReadDouble();
                ch_tens_x_loc = ar.ReadDouble();
                ch_comp_function = new TFineObjectStream();
                ch_comp_function.Read(ar, true);
                ch_comp_id = ar.ReadInt32();
                ch_comp_charsize = ar.ReadDouble();
                ch_comp_x_loc = ar.ReadDouble();
                // For Version 0 the compression reduction function stays null and its id stays 0,
                // since neither is assigned on that path.
                if (Version >= 1)
                {
                    ch_comp_red_function = new TFineObjectStream();
                    ch_comp_red_function.Read(ar, true);
                    ch_comp_red_id = ar.ReadInt32();
                }
                // The shear block sits between the two version-dependent reduction blocks, so
                // skipping either one changes where the shear data is read from.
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
                // The six trailing values come after the tension–compression function and its id.
                ch_Exc = ar.ReadDouble();
                ch_Beta = ar.ReadDouble();
                ch_Rho = ar.ReadDouble();
                ch_Alpha = ar.ReadDouble();
                ch_Fixed = ar.ReadDouble();
                ch_numradialcracks = ar.ReadInt32();
                ch_Rcu = ar.ReadDouble();
                return true;
            }//end Read        

            public TATMaterial3DNonLinCementitious2User2D()
            {
            }
        }//TATMaterial3DNonLinCementitious2User2D


        #endregion //TATMaterial3DNonLinCementitious2User2D

        #region TATMaterialSBETA2D

        /// <summary>
        /// SBETA record. Its Read extends the basic block in three version steps, and its
        /// AddMaterial maps part of the values onto a CC3DNonLinCementitious material.
        /// </summary>
        private class TATMaterialSBETA2D : TATMaterial2D
        {
            public uint Version;
            private double ch_E;
            private double ch_Mu;
            private double ch_Ft;
            private double ch_Fc;
            private double ch_Gf;
            private double ch_Wd;
            private double ch_EpsC;
            private TShearType ch_ShearType;
            private double ch_ShearFixed;
            private double ch_Rho;
            private double ch_Alpha;
            //new items for version 1
            private TTensionSofteningType ch_TenSoftTyp;
            /// <summary>
            /// All five values come from the version 1 block. C1 to C3 are read together, while
            /// CompRed and Cd come after the compression softening type.
            /// </summary>
            private double ch_C1, ch_C2, ch_C3, ch_CompRed, ch_Cd;
            private TTensionCompresionInteraction ch_CSType;
            //new item for version 2
            private double ch_Rcu;
            //new item for version 3
            private TCrackModel ch_CrackModel;
            #region methods

            /// <summary>
            /// Sets ten values on a new material and passes it to the inherited two-argument
            /// AddMaterial.
            /// </summary>
            public void AddMaterial(string type)
            {
                Material material = CreateMaterial(MaterialType.CC3DNonLinCementitious, "");
                Program.SetValue(material, "Young's modulus", ch_E * 1e6, true, true);
                Program.SetValue(material, "Poisson's ratio", ch_Mu, true, true);
                Program.SetValue(material, "Tension strength Ft", ch_Ft * 1e6, true, true);
                Program.SetValue(material, "Compression strength Fc", ch_Fc * 1e6, true, true);
                Program.SetValue(material, "Fracture energy Gf", ch_Gf * 1e6, true, true);
                Program.SetValue(material, "Plastic strain EPS CP", ch_EpsC, true, true);
                Program.SetValue(material, "Critical comp disp Wd", ch_Wd, true, true);
                // For Version 0 records ch_CompRed is never read and is stored as 0.0.
                Program.SetValue(material, "Fc reduction", ch_CompRed, true, true);
                Program.SetValue(material, "Rho density", ch_Rho * 1e5, true, true);
                Program.SetValue(material, "Thermal expansion", ch_Alpha, true, true);
                material.IsModified = true;
                AddMaterial(type, material);
            }//AddMaterialsbeta2d
            #endregion

            #region declarations

            private enum TCompressionSofteningType
            {
                cstCrushBand = 0,
                cstSofteningModulus = 1
            }

            private enum TCrackModel
            {
                cmFixed = 0,
                cmRotated = 1
            }

            private enum TShearType
            {
                stFixed = 0,
                stVariable = 1
            }

            private enum TTensionCompresionInteraction
            {
                tciLinear = 0,
                tciHyperbolaA = 1,
                tciHyperbolaB = 2
            }

            private enum TTensionSofteningType
            {
                tstExponential = 0,
                tstLinear = 1,
                tstLocalStrain = 2,
                tstSFRC = 3,
                tstSFRCLocalStrain = 4
            }
            #endregion

            /// <summary>
            /// Eleven basic values are read at every version. For example, Version 2 adds the
            /// version 1 block and ch_Rcu, and leaves ch_CrackModel at cmFixed.
            /// </summary>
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
                ch_EpsC = ar.ReadDouble();
                ch_ShearType = (TShearType)ar.ReadInt32();
                ch_ShearFixed = ar.ReadDouble();
                ch_Rho = ar.ReadDouble();
                ch_Alpha = ar.ReadDouble();
                // When Version is 0, the enums in this block keep their zero members
                // (tstExponential, cstCrushBand, tciLinear) and the doubles keep 0, because
                // nothing assigns them.
                if (Version > 0)
                {
                    ch_TenSoftTyp = (TTensionSofteningType)ar.ReadInt32();
                    ch_C1 = ar.ReadDouble();
                    ch_C2 = ar.ReadDouble();
                    ch_C3 = ar.ReadDouble();
                    // The compression softening type sits between C3 and CompRed in the stream.
                    ch_ComSofTyp = (TCompressionSofteningType)ar.ReadInt32();
                    ch_CompRed = ar.ReadDouble();
                    ch_Cd = ar.ReadDouble();
                    ch_CSType = (TTensionCompresionInteraction)ar.ReadInt32();
                }
                if (Version > 1)
                    ch_Rcu = ar.ReadDouble();
                else
                    ch_Rcu = Double.NaN;
                if (Version > 2)
                    ch_CrackModel = (TCrackModel)ar.ReadInt32();
                else
                    ch_CrackModel = TCrackModel.cmFixed;
                return true;
            }//end Read

            /// <summary>
            /// The field is declared after Read, but in C# member order does not matter, so Read
            /// can assign it.
            /// </summary>
            private TCompressionSofteningType ch_ComSofTyp;

            public TATMaterialSBETA2D()
            {
            }//TATMaterialSBETA2D
        }//TATMaterialSBETA2D

        #endregion

        #region TATMaterialMicrocplane

        /// <summary>
        /// Microplane record that only reads its values; this class has no AddMaterial.
        /// </summary>
        private class TATMaterialMicroplane42D : TATMaterial2D
        {
			public uint Version;
			private double ch_E;
			private double ch_Mu;
			private bool ch_PlaneStrain;
			private double ch_k1;
			private double ch_k2;
			private double ch_k3;
			private double ch_k4;
			private double ch_k5;
			private TNumOfPlanes ch_np;
			private double ch_band;
			private int ch_TypeNumber;
			private double ch_Rho;
			private double ch_Alpha;
			private int ch_numradialcracks;
			private double ch_Rcu;
			private bool ch_Advanced;
			/// <summary>
			/// Holds 21 coefficients when Version is above 0 and stays null otherwise.
			/// </summary>
			private Double[] chM4_C;
			/// <summary>
			/// Holds 20 coefficients only when Version is above 4, and stays null for older
			/// records.
			/// </summary>
			private Double[] chM7_C;

            /// <summary>
            /// Version checks are spread through the read order. For Version 3 the reader takes
            /// PlaneStrain, TypeNumber, the radial crack count and the 21-value block, while k5
            /// falls back and the 20-value block is not read.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                Version = ar.ReadUInt32();
                ch_E = ar.ReadDouble();
                ch_Mu = ar.ReadDouble();
                if (Version > 1) 
					ch_PlaneStrain = ar.ReadBoolean();
				else 
					ch_PlaneStrain = false;
                ch_k1 = ar.ReadDouble();
                ch_k2 = ar.ReadDouble();
                ch_k3 = ar.ReadDouble();
                ch_k4 = ar.ReadDouble();
				if (Version > 3)
					ch_k5 = ar.ReadDouble();
				else
					ch_k5 = 0.0001;//parameter introduced with Version 4 of JALBERA; worst-case fallback value taken
                // Read as a raw Int32 and cast without checking that it is one of the four named
                // values.
                ch_np = (TNumOfPlanes)ar.ReadInt32();
                ch_band = ar.ReadDouble();
				if (Version > 2)
					ch_TypeNumber = ar.ReadInt32();
				else
					ch_TypeNumber = 4;
                ch_Rho = ar.ReadDouble();
                ch_Alpha = ar.ReadDouble();
				if (Version > 1)
					ch_numradialcracks = ar.ReadInt32();
				else
					ch_numradialcracks = 3;
                // Unlike in the cementitious class, Rcu is read at every version here, right after
                // the radial crack count.
                ch_Rcu = ar.ReadDouble();
                if (Version > 0)
                {
                    ch_Advanced = ar.ReadBoolean();

                    // The array length is fixed, so exactly 21 doubles are taken from the stream
                    // whatever the flag just read says.
                    chM4_C = new Double[21];
                    for (int i = 0; i < 21; i++)
                        chM4_C[i] = ar.ReadDouble();
                }
                else
                    ch_Advanced = false;
				if (Version > 4)
				{
					chM7_C = new Double[20];
					for (int i = 0; i < 20; i++)
						chM7_C[i] = ar.ReadDouble();
				}
                return true;
            }//end Read

            public TATMaterialMicroplane42D()
            {
            }//TATMaterialMicroplane42D

            #region Nested Types

            private enum TNumOfPlanes 
			{
				np_21 = 0,
				np_28 = 1,
				np_37 = 2,
				np_61 = 3
			}
            #endregion
        }//TATMaterialMicroplane42D

        #endregion

        #region TATMaterial3DBiLinearSteelVonMises2D

        /// <summary>
        /// Bilinear von Mises steel record that only reads its values; it has no AddMaterial.
        /// </summary>
        private class TATMaterial3DBiLinearSteelVonMises2D : TATMaterial2D
        {
			public uint Version;
			private double ch_E;
			private double ch_Mu;
			private double ch_Yield;
			private double ch_Hardening; //version 0..2
			private double ch_Rho;
			private double ch_Alpha;
			private Boolean ch_PlaneStrain; //version 1..2
			private Boolean ch_Bauschinger; //version 2
			private double ch_Bauschinger_R , ch_Bauschinger_K1, ch_Bauschinger_K2;

            /// <summary>
            /// Six doubles are read at every version. PlaneStrain comes from Version 1, and the
            /// flag and three coefficients come from Version 2.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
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
				// The flag and its three coefficients are read as one group, so a Version 1 record
				// gets the three fallback numbers and a false flag.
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
					ch_Bauschinger_R = 0.7;		//coef. according to New european code; not taken to consideration
					ch_Bauschinger_K1 = 74000.0; //coef. according to New european code; not taken to consideration
					ch_Bauschinger_K2 = 1000.0; //coef. according to New european code; not taken to consideration
				}
				return true;
            }//end Read
            public TATMaterial3DBiLinearSteelVonMises2D()
            {
            }//TATMaterial3DBiLinearSteelVonMises2D
        }//TATMaterial3DBiLinearSteelVonMises2D

        #endregion

        #region TATMaterialInterface2D

        /// <summary>
        /// Interface record between parts. Its AddMaterial writes stiffnesses, cohesion, friction
        /// and strength into a CC2DInterface material.
        /// </summary>
        private class TATMaterialInterface2D : TATMaterial2D
        {
            public uint Version;
            private TInterfTyp ch_interftyp;
            private double ch_Knn, ch_Ktt, ch_C, ch_Friction;
            private double ch_Ft;
            private double ch_KnnMin, ch_KttMin;
            private bool ch_UserSoftHardInput;
            private TFineObjectStream ch_Function_TensionSoftHard;
            private TFineObjectStream ch_Function_CohesionSoftHard;
            private int ch_Id_TensionSoftHard, ch_Id_CohesionSoftHard;
            #region methods

            /// <summary>
            /// Most values are scaled by 1e6 before they are set; the friction coefficient and the
            /// user-input flag are set as read.
            /// </summary>
            public void AddMaterial(string type)
            {
                Material material = CreateMaterial(MaterialType.CC2DInterface, "");
                // Sets a string value under the same name that the cycling reinforcement uses for
                // its own prototype string.
                Program.SetValue(material, "Material_Prototype", "CC2DInterface", true, true);
                Program.SetValue(material, "Normal stiffness K NN", ch_Knn*1e6, true, true);
                Program.SetValue(material, "Tangential stiffness K TT", ch_Ktt * 1e6, true, true);
                Program.SetValue(material, "Cohesion", ch_C * 1e6, true, true);
                Program.SetValue(material, "Friction coeficient", ch_Friction, true, true);
                Program.SetValue(material, "Tension strength Ft", ch_Ft * 1e6, true, true);
                Program.SetValue(material, "User defined softening hardening", ch_UserSoftHardInput, true, true);
                Program.SetValue(material, "Min norm stiff K NN MIN", ch_KnnMin * 1e6, true, true);
                Program.SetValue(material, "Min tang stiff K TT MIN", ch_KttMin * 1e6, true, true) ;
                material.IsModified = true;
                AddMaterial(type, material);
            }//AddMaterial
            #endregion

            #region Nested Types

            private enum TInterfTyp
            {
                it2DInterface = 0,
                it3DInterface = 1
            }
            #endregion
            /// <summary>
            /// Version 1 inserts Ft between the friction value and the minimum stiffnesses. Version
            /// 2 appends the user flag, two function streams and their ids.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                Version = ar.ReadUInt32();
                ch_interftyp = (TInterfTyp)ar.ReadInt32();
                ch_Knn = ar.ReadDouble();
                ch_Ktt = ar.ReadDouble();
                ch_C = ar.ReadDouble();
                ch_Friction = ar.ReadDouble();
                if (Version > 0)
                    ch_Ft = ar.ReadDouble();
                else
                    ch_Ft = 0.0;
                ch_KnnMin = ar.ReadDouble();
                ch_KttMin = ar.ReadDouble();
                // For Version 0 and 1 the two streams stay null and the flag and ids stay at their
                // defaults, since none of them are assigned on that path.
                if (Version > 1)
                {
                    ch_UserSoftHardInput = ar.ReadBoolean();

                    ch_Function_TensionSoftHard = new TFineObjectStream();
                    ch_Function_TensionSoftHard.Read(ar, true);
                    ch_Function_CohesionSoftHard = new TFineObjectStream();
                    ch_Function_CohesionSoftHard.Read(ar, true);
                    // Both ids come after both function streams.
                    ch_Id_TensionSoftHard = ar.ReadInt32();
                    ch_Id_CohesionSoftHard = ar.ReadInt32();
                }
                return true;
            }
            public TATMaterialInterface2D()
            {
            }//TATMaterialInterface2D
        }//TATMaterialInterface2D

        #endregion

        #region TATMaterialFunctionAndReinforcement2D

        /// <summary>
        /// Function record: after the shared block it reads a version word, a function stream and,
        /// from Version 1, an id. It is the base of the reinforcement classes.
        /// </summary>
        private class TATMaterialFunction : TATMaterial2D
        //end private TATMaterialFunction
        {
            public uint Version;
            private int ch_id;
            private TFineObjectStream ch_function;

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                Version = ar.ReadUInt32();
                ch_function = new TFineObjectStream();
                ch_function.Read(ar, true);
                // Version 0 records carry no id, so -1 is used, matching the nonlinear class's
                // choice for missing ids.
                if (Version > 0)
                    ch_id = ar.ReadInt32();
                else
                    ch_id = -1;
                return true;
            }//end Read
            public TATMaterialFunction()
            {
            }//TATMaterialFunction
        }//TATMaterialFunction
        /// <summary>
        /// Reinforcement record. In the stream it follows the shared block and the function block
        /// (its own version, stream and id) and then adds its own version and values.
        /// </summary>
        private class TATMaterialReinforcement2D : TATMaterialFunction
        {
            /// <summary>
            /// This word hides TATMaterialFunction.Version; both are read, each at its own place in
            /// the stream.
            /// </summary>
            public uint Version;
            private double ch_E;
            private TReinfTyp ch_reinftyp;
            private double ch_SigmaY;
            private double ch_Rho;//version 1..2
            private double ch_Alpha; //version 1..2
            private double ch_SigmaT; //version 2..3
            private double ch_EpsLim; //version 2..3
            private Boolean ch_ActiveInCompression;//version 3..4
            #region methods

            /// <summary>
            /// Writes E, density and thermal expansion onto the caller's material, or onto a new
            /// Reinforcement material. TATMaterialFunction declares no AddMaterial, so
            /// base.AddMaterial reaches the two-argument overload above it.
            /// </summary>
            public void AddMaterial(string type, Material material = null)
            {
                if (material == null)
                    material = CreateMaterial(MaterialType.Reinforcement, "");
                Program.SetValue(material, "Young's modulus", ch_E*1e6, true, true);
                Program.SetValue(material, "Rho density", ch_Rho * 1e5, true, true);
                Program.SetValue(material, "Thermal expansion", ch_Alpha, true, true);
                material.IsModified = true;
                base.AddMaterial(type, material);
            }//AddMaterialReinf22d
            #endregion

            #region Nested Types

            private enum TReinfTyp
            {
                trLinear = 0,
                trBiLinear = 1,
                trMultilinear = 2,
                trBilinearHardening = 3
            }
            #endregion
            /// <summary>
            /// Example for Version 2: the reader takes E, type, SigmaY, Rho and Alpha, while SigmaT
            /// falls back to 578.0, EpsLim to 0.05 and ch_ActiveInCompression to true.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                Version = ar.ReadUInt32();
                ch_E = ar.ReadDouble();
				if (Version > 0)
				{
					// The type is read as a UInt32 rather than Int32; both are four bytes wide, so
					// the stream position is the same.
					ch_reinftyp = (TReinfTyp)ar.ReadUInt32();
					ch_SigmaY = ar.ReadDouble();
				}
				else
				{
					ch_reinftyp = TReinfTyp.trLinear;
					ch_SigmaY = 500.0; //ten by mel byt relevantni pro toto chovani, ale priorutne musime importovat i starsi soubory
				}
				if (Version > 1)
				{
					ch_Rho = ar.ReadDouble();
					ch_Alpha = ar.ReadDouble();
				}
				else
				{
					// Through AddMaterial this fallback density becomes 0.0785 × 1e5 = 7850.
					ch_Rho = 0.0785;
					ch_Alpha = 0.000012; //stejne, kazdopadne nelze hodnoty importovat, v materialech se jedna o elast. konstanty!!
				}
				if (Version > 2)
				{
					ch_SigmaT = ar.ReadDouble(); 
					ch_EpsLim = ar.ReadDouble();
				}
				else
				{
					ch_SigmaT = 578.0; //uz tady to zacina byt velmi nejisty
					ch_EpsLim = 0.05; //hodnoty jsou rizene podle C30
				}
				//ch_ActiveInCompression since Version 4; default value for backward compatibility (no broken checkings)
				if (Version < 4)
					ch_ActiveInCompression = true;
				else
					ch_ActiveInCompression = ar.ReadBoolean();
				return true;
            }
            public TATMaterialReinforcement2D()
            {
            }//TATMaterialReinforcement2D
        }//TATMaterialReinforcement2D

        #endregion

        #region TATMaterialCyclingReinf2D

        /// <summary>
        /// Cyclic reinforcement record. It adds three doubles after the full reinforcement chain
        /// and maps them onto a Reinforcement material.
        /// </summary>
        private class TATMaterialCyclingReinf2D : TATMaterialReinforcement2D
        {
            public uint Version;
            private double ch_R;
            private double ch_C1;
            private double ch_C2;
            #region methods

            /// <summary>
            /// Sets the prototype and cyclic values on a new material. The two-argument call then
            /// resolves to TATMaterialReinforcement2D.AddMaterial, which adds E, density and
            /// expansion to this same material before passing it upward.
            /// </summary>
            public void AddMaterial(string type)
            {
                Material material = CreateMaterial(MaterialType.Reinforcement, "");
                Program.SetValue(material, "Material_Prototype", "CCCyclingReinforcement", true, true);
                Program.SetValue(material, "Bauschinger exp R", ch_R, true, true);
                // Only C1 is scaled by 1e6; R and C2 are set as read.
                Program.SetValue(material, "Menegotto Pinto C1", ch_C1*1e6, true, true);
                Program.SetValue(material, "Menegotto Pinto C2", ch_C2, true, true);
                material.IsModified = true;
                AddMaterial(type, material);
            }//AddMaterialCyclReinf22d
            #endregion
            /// <summary>
            /// Four reads run in order, down to this one: the shared block, the function block, the
            /// reinforcement block, and finally R, C1 and C2. Each is preceded by its own version
            /// word.
            /// </summary>
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                Version = ar.ReadUInt32();
                ch_R =  ar.ReadDouble();
                ch_C1 = ar.ReadDouble();
                ch_C2 = ar.ReadDouble();
                return true;
            }
            public TATMaterialCyclingReinf2D()
            {
            }//TATMaterialCyclingReinf22d
        }//TATMaterialCyclingReinf22d

        #endregion

        #endregion //Materials
    }
}
