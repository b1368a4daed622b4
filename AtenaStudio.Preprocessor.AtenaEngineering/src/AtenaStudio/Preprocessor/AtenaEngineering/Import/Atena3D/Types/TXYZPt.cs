/*
 * A 3D point read as three doubles in the order X, Y, Z; ToString writes (X,Y,Z) using the current
 * culture's number format.
 */
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
	public class TXYZPt
	{
		public double X;

		public double Y;

		public double Z;

		public TXYZPt(double _X = 0.0, double _Y = 0.0, double _Z = 0.0)
		{
			X = _X;
			Y = _Y;
			Z = _Z;
		}

		public void Read(FineBinaryReader ar)
		{
			X = ar.ReadDouble();
			Y = ar.ReadDouble();
			Z = ar.ReadDouble();
		}

		public override string ToString()
		{
			return "(" + X.ToString() + "," + Y.ToString() + "," + Z.ToString() + ")";
		}
	}
}
