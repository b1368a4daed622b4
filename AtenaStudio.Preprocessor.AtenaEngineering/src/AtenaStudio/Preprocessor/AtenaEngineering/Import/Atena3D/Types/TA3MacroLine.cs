/*
 * Extends a mesh edge record with a selection flag, a number and a local coordinate angle in
 * degrees, whose widths and presence depend on the record version.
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
    internal class TA3MacroLine : T3DMeshEdge
    {
        protected uint LVersion;
        private bool FSelected;
        public int FNumber;
        private double FLocalCSAngleDeg;
        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            LVersion = ar.ReadVLI();
            FSelected = ar.ReadBoolean();
            // Version 1 stores the number as an unsigned 16-bit value, which is widened to int;
            // later versions store a full 32-bit int.
            FNumber = ((LVersion >= 2u) ? ar.ReadInt32() : ar.ReadUInt16());
            // Versions below 3 store no angle, so it is set to 0.
            FLocalCSAngleDeg = ((LVersion >= 3u) ? ar.ReadDouble() : 0.0);
            return true;
        }

        public override string ToString()
        {
            return base.ToString() + "TATBase :\n" + "Version = " + LVersion + "\n";
        }
    }
}
