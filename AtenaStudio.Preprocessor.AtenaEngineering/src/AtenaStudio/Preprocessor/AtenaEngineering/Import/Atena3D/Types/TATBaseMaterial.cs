/*
 * Reads one material record from the binary preprocessing data and registers the material it
 * describes. The order is fixed: the TATBase fields, this block's version, the material GUID, a
 * byte size, and then a parameter block. The material type comes from the GUID, so it picks which
 * of the parameter objects held in this class reads the block. Most types that read their
 * parameters then register a material under the record's FNumber with a fixed name. Types without
 * a reader skip the block by seeking past it.
 */
using System.IO;
using AtenaStudio.Preprocessor.Data.Materials;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    /// <summary>
    /// Basic material 
    /// </summary>
    class TATBaseMaterial : TATBase
    {
        protected uint LVersion;
        /// <summary>
        /// Read replaces this placeholder GUID, and the material type is then derived from it.
        /// </summary>
        private TGUID MaterialID = new TGUID("");
        //3dElastIsotropic
        private TATMaterialBasicParam FElastIsotropic = new TATMaterialBasicParam();

        /// <summary>
        /// Each record creates every parameter object up front, but a single Read fills at most one
        /// of them, chosen by the material type.
        /// </summary>
        private TATMaterial3DCementitiousBasic F3DNonLinCementitious2 = new TATMaterial3DCementitiousBasic();

        private TATMaterial3DCementitiousBasic F3DVariableNonLinCementitious = new TATMaterial3DCementitiousBasic();

        private TATMaterial3DNonLinCementitious2User F3DNonLinCementitious2User = new TATMaterial3DNonLinCementitious2User();

        private TATMaterialMicroplane4 FMicroplane4 = new TATMaterialMicroplane4();

        private TATMaterial3DDruckerPragerPlasticity F3DDruckerPragerPlasticity = new TATMaterial3DDruckerPragerPlasticity();

        private TATMaterialInterface FInterface = new TATMaterialInterface();

        private TATMaterialReinforcement FReinforcement = new TATMaterialReinforcement();

        private TATMaterialCyclingReinforcement FCyclingReinforcement = new TATMaterialCyclingReinforcement();

        private TATMaterialReinforcementBond FReinforcementBond = new TATMaterialReinforcementBond();


        private TATMaterial3DBilinearSteelVonMises F3DBilinearSteelVonMises = new TATMaterial3DBilinearSteelVonMises();

        private TATMaterialSpring FMaterialSpring = new TATMaterialSpring();

        //variables for reading material types
        private TATMaterialType Type;
        /// <summary>
        /// Offset of the size field, measured from the start of the preprocessing data block.
        /// </summary>
        private long pos;
        /// <summary>
        /// Byte length of the parameter block that follows the size field. Only the skip cases use
        /// it, so a reader that consumes too few or too many bytes leaves the stream at the wrong
        /// place.
        /// </summary>
        private long Size;

        /// <summary>
        /// TATBaseMaterial from binary file
        /// </summary>
        /// <param name="ar"></param>
        /// <returns></returns>
        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            LVersion = ar.ReadVLI();
            // The GUID must be read before the type is derived and the switch runs, because it
            // alone sets Type.
            MaterialID.Read(ar);
            Type = MaterialID.GetMaterialType();
            // The position is taken relative to the preprocessing data block start, and it is
            // captured before the size field is read.
            pos = ar.BaseStream.Position - jalbera.fineDataFileHeaderOld.Blocks.GetBlockPosition(TFineFileInfoBlocks.TBlockID.dbt_PreprocessingData);
            // An Int64 size field is read. For example, a value of 48 makes a skip case move 48
            // bytes past this field.
            Size = ar.ReadInt64();

            // Only the matching parameter set is read. Types with no case, and the three plane and
            // axisymmetric types, read no parameters; their data is skipped by its size.
            switch (Type)
            {
                case TATMaterialType.atmt_3DElastIsotropic:
                    {
                        FElastIsotropic.Read(ar);
                        // The elastic material is built first and then registered under the
                        // record's FNumber.
                        AtenaStudio.Preprocessor.Data.Materials.Material tmpMaterial = FElastIsotropic.CreateMaterial(FNumber, MaterialType.Elastic, "");
                        FElastIsotropic.AddMaterial(FNumber, "Elastic", tmpMaterial);
                        break;
                    }
                case TATMaterialType.atmt_3DNonLinCementitious2:
                    {
                        F3DNonLinCementitious2.Read(ar);
                        // The constant and the variable cementitious types register under the same
                        // name, "CC3DNonLinCementitious2", and differ only in which parameter
                        // object holds them.
                        F3DNonLinCementitious2.AddMaterial(FNumber, "CC3DNonLinCementitious2");
                        break;
                    }
                case TATMaterialType.atmt_3DVariableNonLinCementitious:
                    {
                        F3DVariableNonLinCementitious.Read(ar);
                        F3DVariableNonLinCementitious.AddMaterial(FNumber, "CC3DNonLinCementitious2");
                        break;
                    }
                case TATMaterialType.atmt_3DNonLinCementitious2User:
                    {
                        F3DNonLinCementitious2User.Read(ar);
                        // The user-defined cementitious variant registers under its own name.
                        F3DNonLinCementitious2User.AddMaterial(FNumber, "Cementitious2_User");
                        break;
                    }
                case TATMaterialType.atmt_Microplane4:
                    {
                        // Microplane4, Drucker-Prager, cycling reinforcement and bond parameters
                        // are read but not registered as materials.
                        FMicroplane4.Read(ar);
                        break;
                    }
                case TATMaterialType.atmt_3DDruckerPragerPlasticity:
                    {
                        F3DDruckerPragerPlasticity.Read(ar);
                        break;
                    }
                case TATMaterialType.atmt_3DInterface:
                    {
                        FInterface.Read(ar);
                        // The interface, reinforcement, steel and spring types each read their
                        // parameters and register under FNumber with their own fixed names.
                        FInterface.AddMaterial(FNumber, "Interface");
                        break;
                    }
                case TATMaterialType.atmt_Reinforcement:
                    {
                        FReinforcement.Read(ar);
                        FReinforcement.AddMaterial(FNumber, "Reinforcement");
                        break;
                    }
                case TATMaterialType.atmt_CyclingReinforcement:
                    {
                        FCyclingReinforcement.Read(ar);
                        break;
                    }
                case TATMaterialType.atmt_ReinforcementBond:
                    {
                        FReinforcementBond.Read(ar);
                        break;
                    }
                case TATMaterialType.atmt_3DBilinearSteelVonMises:
                    {
                        F3DBilinearSteelVonMises.Read(ar);
                        F3DBilinearSteelVonMises.AddMaterial(FNumber, "Steel");
                        break;
                    }
                case TATMaterialType.atmt_Spring:
                    {
                        FMaterialSpring.Read(ar);
                        FMaterialSpring.AddMaterial(FNumber, "Spring");
                        break;
                    }

                case TATMaterialType.atmt_PlaneStressElastIsotropic:
                    {
                        // The seek is relative to the current position, which sits just after the
                        // size field, so exactly Size bytes are skipped.
                        ar.BaseStream.Seek(Size, SeekOrigin.Current);
                        break;
                    }
                case TATMaterialType.atmt_PlaneStrainElastIsotropic:
                    {
                        ar.BaseStream.Seek(Size, SeekOrigin.Current);
                        break;
                    }
                case TATMaterialType.atmt_AsymElastIsotropic:
                    {
                        ar.BaseStream.Seek(Size, SeekOrigin.Current);
                        break;
                    }
                default:
                    {
                        // Any type with no case of its own is skipped by its size, so unknown
                        // material kinds still leave the stream at the next record.
                        ar.BaseStream.Seek(Size, SeekOrigin.Current);
                        break;
                    }
            }

            // The method always returns true. Neither an unknown type nor a skipped block is
            // reported to the caller.
            return true;
        }


        public override string ToString()
        {
            // The text adds a header and this record's version to the TATBase text.
            return base.ToString() +
                $"TATConstructionState :\n" +
                $"LVersion = {LVersion}\n";
        }


    }
}
