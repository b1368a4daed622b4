/*
 * Reads a section element: two 2D points of 16 bytes each, followed by a 32-bit index; Read always
 * returns true.
 */
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D
{
	internal class TPrvekRezu
	{
		private TXYPt Bod1;

		private TXYPt Bod2;

		private int PrvekMakra;

		public bool Read(FineBinaryReader ar)
		{
			Bod1 = new TXYPt(0.0, 0.0, 0.0);
			Bod1.Read(ar);
			Bod2 = new TXYPt(0.0, 0.0, 0.0);
			Bod2.Read(ar);
			PrvekMakra = ar.ReadInt32();
			return true;
		}
	}
}
