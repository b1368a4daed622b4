/*
 * Reads an axis-aligned box as two corners of three doubles each, then works out the minimum and
 * maximum on each axis, so Min and Max are ordered even when the stored corners are not. For
 * example, corners (5,0,2) and (1,3,2) give minimum (1,0,2) and maximum (5,3,2). Point objects for
 * both corners and both extremes are built from the same values.
 */
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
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

		private TXYZPt A;

		private TXYZPt B;

		private TXYZPt Min;

		private TXYZPt Max;

		public void Read(FineBinaryReader ar)
		{
			X1 = ar.ReadDouble();
			Y1 = ar.ReadDouble();
			Z1 = ar.ReadDouble();
			X2 = ar.ReadDouble();
			Y2 = ar.ReadDouble();
			Z2 = ar.ReadDouble();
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
