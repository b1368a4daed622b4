/*
 * Reads a list header through the inherited list reader, then two more values from the same binary
 * stream: a variable-length version number and a 32-bit reference value. Add and ToString build on
 * the base list's behaviour.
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
    internal class TA3LoadObjectList : TBsFastObjectList
    {
        protected uint LVersion = 0U;
        private int LRef = 0;

        public override bool Add(int LoadCaseId)
        {
            if (!base.Add(LoadCaseId))
                return false;

            return true;
        }

        public bool Read(FineBinaryReader ar, TBsObject.TATDataAttrKind DataKind, bool ReferencesFrom = false, TBsObject.TATDataKind LoadDataKind = TBsObject.TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode FCode = TATLoadCase.TATLoadCaseCode.lcc_None)
        {
            // The base part is read with false for references, whatever ReferencesFrom holds. The
            // version and reference follow it in the stream, so this order must stay.
            base.Read(ar, DataKind, false, LoadDataKind, FCode);
            LVersion = ar.ReadVLI();
            LRef = ar.ReadInt32();
            return true;
        }
        public override string ToString()
        {
            String result = base.ToString();
            result += "TBsFastObjectList :\nVersion = " + Version + "\nCount = " + Count + "\n";

            return result;
        }
    }
}
