/*
 * Reads a macroelement joint and, as a side effect, registers it as a point in
 * DataCenter.Instance.GmPoints with the joint number as ImportedId. T3DObject later uses that id
 * to find points for edges. Each Read adds a new point, so reading the same joint twice adds two.
 */
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using CALMENO.GeometryLibrary;
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TA3MacroJoint : T3DMeshVertex
    {
        protected UInt32 LVersion;
        private bool FSelected;
        public int FNumber;
        private double FLocalCSZenithDeg;
        private double FLocalCSAzimuthDeg;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            LVersion = ar.ReadVLI();
            FCSXYZPt.Read(ar);
            FSelected = ar.ReadBoolean();

            if (LVersion < 2)
            {
                // Before version 2 the number is stored in 16 bits, so it is at most 65535.
                FNumber = ar.ReadUInt16();
            }
            else
            {
                FNumber = ar.ReadInt32();
            }
            // FXYZPt comes from T3DVertex.Read, which base.Read ran first.
            DataCenter.Instance.GmPoints.Add(new GmPoint(new CcPoint3d(FXYZPt.X, FXYZPt.Y, FXYZPt.Z)) { ImportedId = FNumber });
            if (LVersion < 3)
            {
                FLocalCSZenithDeg = 0;
                FLocalCSAzimuthDeg = 0;
            }
            else
            {
                FLocalCSZenithDeg = ar.ReadDouble();
                FLocalCSAzimuthDeg = ar.ReadDouble();
            }
            return (true);
        }

        public override string ToString()
        {
            string res = base.ToString();
            res += "TATBase :\n" +
                "Version = " + LVersion.ToString() + "\n";
            return (res);
        }

        TXYZPt FCSXYZPt = new TXYZPt(0, 0, 0);

    }

}
