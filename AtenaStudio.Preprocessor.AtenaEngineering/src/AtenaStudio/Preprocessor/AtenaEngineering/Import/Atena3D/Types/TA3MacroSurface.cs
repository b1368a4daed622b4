/*
 * Extends a mesh face record with a selection flag, border line orientations, a number and a local
 * coordinate angle in degrees.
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
    internal class TA3MacroSurface : T3DMeshFace
    {
        protected uint LVersion;
        private bool FSelected;
        private int[] FBorderLinesOrientation;
        public int FNumber;
        private double FLocalCSAngleDeg;
        /// <summary>
        /// The mesh face must be read first; these fields follow it in the stream.
        /// </summary>
        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            LVersion = ar.ReadVLI();
            FSelected = ar.ReadBoolean();
            FBorderLinesOrientation = ar.ReadLongintDynArray();
            // Version 1 uses an unsigned 16-bit number and later versions a 32-bit int, so values
            // above 65535 need version 2.
            FNumber = ((LVersion >= 2u) ? ar.ReadInt32() : ar.ReadUInt16());
            // No angle is stored below version 3, so it is set to 0.
            FLocalCSAngleDeg = ((LVersion >= 3u) ? ar.ReadDouble() : 0.0);
            return true;
        }

        public override string ToString()
        {
            return base.ToString() + "TATBase :\n" + "Version = " + LVersion + "\n";
        }
    }
}
