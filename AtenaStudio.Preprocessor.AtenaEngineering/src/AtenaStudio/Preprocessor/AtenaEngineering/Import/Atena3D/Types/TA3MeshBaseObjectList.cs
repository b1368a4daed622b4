/*
 * Reads a mesh-base object list through the shared typed-list reader, which builds one TA3MeshBase
 * per item and hands each the mesh sub-kind. It then consumes one more variable-length version
 * number that follows the list.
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


namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TA3MeshBaseObjectList : TATBaseObjectList
    {
        protected uint LVersion = 0U;

        public bool Read(FineBinaryReader ar, TBsObject.TATDataKind DataKind, TBsObject.TATDataKind MeshBaseDataKind = TBsObject.TATDataKind.dk_None)
        {
            // Items are read with references-from false, so each one is preceded by a marker byte
            // that the base reader skips.
            base.Read(ar, DataKind, false, MeshBaseDataKind);
            LVersion = ar.ReadVLI();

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
