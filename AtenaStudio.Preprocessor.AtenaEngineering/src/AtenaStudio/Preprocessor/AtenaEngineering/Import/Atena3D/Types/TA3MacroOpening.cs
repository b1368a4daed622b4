/*
 * Extends a hole record with a selection flag, border line orientations and a number, whose width
 * depends on the version.
 */
using System;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.AtenaEngineering.Import;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TA3MacroOpening : T3DHole
    {
        protected uint LVersion;

        private bool FSelected;

        /// <summary>
        /// One int per border line, read as a plain array.
        /// </summary>
        private int[] FBorderLinesOrientation;

        private int FNumber;
        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            LVersion = ar.ReadVLI();
            FSelected = ar.ReadBoolean();
            FBorderLinesOrientation = ar.ReadLongintDynArray();
            // Version 1 stores an unsigned 16-bit number, which is widened; version 2 and later
            // store a 32-bit int.
            FNumber = ((LVersion >= 2u) ? ar.ReadInt32() : ar.ReadUInt16());
            return true;
        }

        public override string ToString()
        {
            return base.ToString() + "TATBase :\n" + "Version = " + LVersion + "\n";
        }
    }
}
