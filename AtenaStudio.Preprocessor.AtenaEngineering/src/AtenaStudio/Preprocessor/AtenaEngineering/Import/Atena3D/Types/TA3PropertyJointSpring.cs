/*
 * Reads a joint spring property. It reads the shared spring block tagged with the joint spring
 * attribute kind, then this class's own version and an area stored as a double.
 */
using System;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TA3PropertyJointSpring : TA3PropertySpring
    {

        // varaibles
        protected UInt32 LVersion;

        protected double FArea;

        // methods
        public override Boolean Read(FineBinaryReader ar)
        {
            // The kind passed here tells the shared property reader which attribute this record
            // is; all spring fields are consumed before the area.
            base.Read(ar, TBsObject.TATDataAttrKind.dk_A3PropertyJointSpring);

            this.LVersion = ar.ReadVLI();
            this.FArea = ar.ReadDouble();

            return true;
        }

        public override String ToString()
        {
            String Res = base.ToString();

            Res += "TATConstructionState :\n" +
                   "LVersion = " + this.LVersion.ToString() + "\n";

            return Res;
        }


    }
}
