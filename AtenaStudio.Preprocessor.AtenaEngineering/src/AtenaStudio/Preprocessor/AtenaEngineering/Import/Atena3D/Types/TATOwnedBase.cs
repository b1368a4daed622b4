/*
 * Adds an owned-object layer over TATBase. Read lets the base consume its fields first, then reads
 * one variable-length version number into OwnedVersion, which subclasses such as TA3ReinfOwnedBase
 * read past before their own fields. ToString appends that version after the base text.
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
    internal class TATOwnedBase : TATBase
    {
        protected uint OwnedVersion = 0U;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            OwnedVersion = ar.ReadVLI();
            return true;
        }
        public override string ToString()
        {
            String result = base.ToString();
            result += "TATConstructionState :\nLVersion = " + OwnedVersion + "\n";

            return result;
        }
    }
}
