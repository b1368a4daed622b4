/*
 * Reads a material function record: the base object's fields, then a variable-length version
 * number, then a vector of XY points kept in FXYPtVector. ToString adds the version to the base
 * text but not the points.
 */
using AtenaStudio.Preprocessor.Commands;

using AtenaStudio.Preprocessor.Data.GeometricModel;

using AtenaStudio.Preprocessor.AtenaEngineering.Import;

using AtenaStudio.Preprocessor.Data.Storage;

using AtenaStudio.Preprocessor.Data.AnalyticModel;



using AtenaStudio.Preprocessor.Settings;




using AtenaStudio.Preprocessor.Collections;

using CALMENO.GeometryLibrary;



using System;





using System.Linq.Expressions;

using System.Windows;



using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TATMaterialFunctionAdapter : TBsObject
    {
        protected uint LVersion = 0U;

        /// <summary>
        /// Created together with the object, so Read can fill it in place without allocating.
        /// </summary>
        private TBsFastXYPtVector FXYPtVector = new TBsFastXYPtVector();

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            LVersion = ar.ReadVLI();
            FXYPtVector.Read(ar);

            return true;
        }
        public override string ToString()
        {
            String result = base.ToString();
            result += "TATConstructionState :\nLVersion = " + LVersion + "\n";

            return result;
        }
    }
}
