/*
 * Reads an object list through the shared typed-list reader, passing the caller's references flag
 * through and no mesh sub-kind. It then reads one more variable-length version number that follows
 * the list trailer, and ToString appends that version.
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
    internal class TATOwnedBaseObjectList : TATBaseObjectList
    {
        protected uint LVersion = 0U;

        private TXYZPt FXYZPt = new TXYZPt(0, 0, 0);

        public bool Read(FineBinaryReader ar, TBsObject.TATDataKind DataKind, bool ReferencesFrom = false)
        {
            // The base call must come first: it consumes every item and the list trailer, and the
            // extra version sits after them.
            base.Read(ar, DataKind, ReferencesFrom, TBsObject.TATDataKind.dk_None);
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
