/*
 * Reads a line spring property. It reads the shared spring block tagged with the line spring
 * attribute kind, then this class's own version and a width stored as a double.
 */
using System;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TA3PropertyLineSpring : TA3PropertySpring
    {
        // varaibles
        protected UInt32 LVersion;

        protected double FWidth;

        // methods
        public override Boolean Read(FineBinaryReader ar)
        {
            // The spring fields must be consumed here first, because the version and width follow
            // directly after them in the stream.
            base.Read(ar, TBsObject.TATDataAttrKind.dk_A3PropertyLineSpring);

            this.LVersion = ar.ReadVLI();
            this.FWidth = ar.ReadDouble();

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
