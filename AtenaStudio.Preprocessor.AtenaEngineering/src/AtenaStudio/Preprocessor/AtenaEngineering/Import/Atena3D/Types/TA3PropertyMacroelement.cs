/*
 * Reads a macroelement property and fills in defaults for fields that older stream versions lack.
 * After the inherited property data, a version number decides whether a macroelement type is
 * present, and whether a plate thickness with its error code is present. Missing fields get the
 * standard type, a thickness of zero and the pteOK error code. ToString lists the version and all
 * three of these values.
 */
using System;
using AtenaStudio.Preprocessor.AtenaEngineering.Import;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TA3PropertyMacroelement : TA3Property
    {
        // varaibles
        protected UInt32 LVersion;

        private TA3MacroelementType FMacroelementType;
        private double FPlateThickness;
        private T3DPlateThicknessError FPlateThicknessError;

        // methods
        public override Boolean Add(Int32 Id)
        {
            if (!base.Add(Id))
                return false;

            return true;
        }

        public override Boolean Read(FineBinaryReader ar)
        {
            // The attribute kind handed to the base identifies this record as a macroelement
            // property before any of its own fields are read.
            base.Read(ar, TBsObject.TATDataAttrKind.dk_A3PropertyAttrMacroelement);

            this.LVersion = ar.ReadVLI();

            // The type is stored from version 2 on. For example, a version 1 record reads nothing
            // here and becomes a3mt_Standard.
            if (this.LVersion < 2)
            {
                this.FMacroelementType = TA3MacroelementType.a3mt_Standard;
            }
            else
            {
                this.FMacroelementType = (TA3PropertyMacroelement.TA3MacroelementType)ar.ReadInt32();
            }

            // Thickness and its error code are stored from version 3 on, thickness first. A
            // version 2 record reads the type but neither of these.
            if (this.LVersion < 3)
            {
                this.FPlateThickness = 0;
                this.FPlateThicknessError = T3DPlateThicknessError.pteOK;
            }
            else
            {
                this.FPlateThickness = ar.ReadDouble();
                this.FPlateThicknessError = (T3DPlateThicknessError)ar.ReadInt32();
            }

            return true;
        }


        public override String ToString()
        {
            String Res = base.ToString();

            Res += "TATConstructionState :\n" +
                   "LVersion = " + this.LVersion.ToString() + "\n" +
                   "FMacroelementType = " + this.FMacroelementType.ToString() + "\n" +
                   "FPlateThickness = " + this.FPlateThickness.ToString() + "\n" +
                   "FPlateThicknessError = " + this.FPlateThicknessError.ToString() + "\n";
            return Res;
        }

        /// <summary>
        /// Values match the Int32 stored right after the plate thickness.
        /// </summary>
        private enum T3DPlateThicknessError
        {
            pteOK = 0,
            pteBadElementType = 1,
            pteNonParallelPlateSides = 2,
            pteNonOrthogonalNormalVector = 3,
            pteMultipleElementLayers = 4,
            pteVariableThickness = 5,
        }

        /// <summary>
        /// Values match the Int32 type code read for version 2 and later.
        /// </summary>
        private enum TA3MacroelementType
        {
            a3mt_Standard = 0,
            a3mt_Plate = 1,
            a3mt_Ahmad = 2,
            a3mt_IsoShell = 3,            
        }


    }
}
