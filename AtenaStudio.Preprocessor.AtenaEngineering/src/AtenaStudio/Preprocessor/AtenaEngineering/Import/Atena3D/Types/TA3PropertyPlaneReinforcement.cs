/*
 * Reads a plane reinforcement property. It reads the inherited property data under the plane
 * reinforcement attribute kind, followed only by this class's version number, which ToString
 * appends to the inherited text.
 */
using System;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TA3PropertyPlaneReinforcement : TA3Property
    {
        // varaibles
        protected UInt32 LVersion;

        // methods
        public override Boolean Read(FineBinaryReader ar)
        {
            base.Read(ar, TBsObject.TATDataAttrKind.dk_A3PropertyPlaneReinforcement);

            // No field follows the version for this kind, so the record ends here.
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
