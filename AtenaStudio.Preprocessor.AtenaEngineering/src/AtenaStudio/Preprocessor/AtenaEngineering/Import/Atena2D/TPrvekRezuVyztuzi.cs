/*
 * Reads one 2D point and then two 32-bit integers, the group first and the element second.
 */
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D
{
	internal class TPrvekRezuVyztuzi
	{
		private TXYPt Bod;

		private int Group;

		private int Prvek;

		public bool Read(FineBinaryReader ar)
		{
			Bod = new TXYPt(0.0, 0.0, 0.0);
			Bod.Read(ar);
			Group = ar.ReadInt32();
			Prvek = ar.ReadInt32();
			return true;
		}
	}
}
