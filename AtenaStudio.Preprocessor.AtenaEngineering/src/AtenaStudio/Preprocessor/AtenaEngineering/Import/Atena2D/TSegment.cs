/*
 * Reads a path segment record in fixed order: version, segment type, point, centre, radius and a
 * direction flag.
 */
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D
{
	internal class TSegment
	{
		private enum TTypSegmentu
		{
			tsgPocatek = 0,
			tsgUsecka = 1,
			tsgOblouk = 2,
			tsgKruznice = 3
		}

		public uint Version;

		private TTypSegmentu Typ;

		public TXYPt Bod;

		private TXYPt Stred;

		private double Polomer;

		private bool KladnySmer;

		/// <summary>
		/// Both points are created here because Read fills the existing objects instead of creating
		/// new ones.
		/// </summary>
		public TSegment()
		{
			Bod = new TXYPt();
			Stred = new TXYPt();
		}

		public bool Read(FineBinaryReader ar)
		{
			Version = ar.ReadUInt32();
			// The integer is cast without a check, so values outside 0 to 3 are stored as unnamed
			// enum values.
			Typ = (TTypSegmentu)ar.ReadInt32();
			Bod.Read(ar);
			Stred.Read(ar);
			Polomer = ar.ReadDouble();
			KladnySmer = ar.ReadBoolean();
			return true;
		}
	}
}
