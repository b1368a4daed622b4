/*
 * Reads an axis-aligned box from a binary stream as two corner points stored as six doubles. It
 * then derives the per-axis minimum and maximum, so Min and Max are correct whichever corner came
 * first.
 */
using System;
using System.Linq;
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import
{
    public class TXYZBox
    {
        public double X1;
        public double Y1;
        public double Z1;
        public double X2;
        public double Y2;
        public double Z2;
        public double MinX;
        public double MinY;
        public double MinZ;
        public double MaxX;
        public double MaxY;
        public double MaxZ;
        TXYZPt A;
        TXYZPt B;
        TXYZPt Min;
        TXYZPt Max;

        public void Read(FineBinaryReader ar)
        {
            X1 = ar.ReadDouble();
            Y1 = ar.ReadDouble();
            Z1 = ar.ReadDouble();
            X2 = ar.ReadDouble();
            Y2 = ar.ReadDouble();
            Z2 = ar.ReadDouble();
            // Corners may arrive in any order; for X1 = 5 and X2 = 2 this gives MinX = 2 and MaxX
            // = 5.
            MinX = Math.Min(X1, X2);
            MinY = Math.Min(Y1, Y2);
            MinZ = Math.Min(Z1, Z2);
            MaxX = Math.Max(X1, X2);
            MaxY = Math.Max(Y1, Y2);
            MaxZ = Math.Max(Z1, Z2);
            A = new TXYZPt(X1, Y1, Z1);
            B = new TXYZPt(X2, Y2, Z2);
            Min = new TXYZPt(MinX, MinY, MinZ);
            Max = new TXYZPt(MaxX, MaxY, MaxZ);
        }
    }
}
