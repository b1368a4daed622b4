/*
 * Adds a reinforcement-owned layer to the owned-object record. Read lets the base chain consume
 * its fields first and then reads one variable-length version number, so derived readers such as
 * the reinforcement line find their own fields right after it. ToString appends that version to
 * the base text.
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
    internal class TA3ReinfOwnedBase : TATOwnedBase
    {
        protected uint ReinfOwnedVersion = 0U;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            ReinfOwnedVersion = ar.ReadVLI();
            return true;
        }
        public override string ToString()
        {
            String result = base.ToString();
            result += "TATConstructionState :\nLVersion = " + ReinfOwnedVersion + "\n";

            return result;
        }
    }
}
