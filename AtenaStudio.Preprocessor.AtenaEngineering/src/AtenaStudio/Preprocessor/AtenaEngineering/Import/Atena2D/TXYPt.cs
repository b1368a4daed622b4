/*
 * A 2D point read as two doubles, X then Y. The constructor accepts a Z argument but does not
 * store it. ToString writes (X,Y) using the current culture's number format.
 */
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D
{
	public class TXYPt
	{
		public double X;

		public double Y;

		public TXYPt(double _X = 0.0, double _Y = 0.0, double _Z = 0.0)
		{
			X = _X;
			Y = _Y;
		}

		public void Read(FineBinaryReader ar)
		{
			X = ar.ReadDouble();
			Y = ar.ReadDouble();
		}

		public override string ToString()
		{
			return "(" + X.ToString() + "," + Y.ToString() + ")";
		}
	}
}
