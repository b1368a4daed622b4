/*
 * Reads a surface spring property. It reads the shared spring block under the surface spring
 * attribute kind, then only this class's own version. Unlike joint and line springs, it adds no
 * dimension value, and ToString appends just that version.
 */
using System;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TA3PropertySurfaceSpring : TA3PropertySpring
    {
        // varaibles
        protected UInt32 LVersion;


        // methods
        public override Boolean Read(FineBinaryReader ar)
        {
            base.Read(ar, TBsObject.TATDataAttrKind.dk_A3PropertySurfaceSpring);

            this.LVersion = ar.ReadVLI();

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
