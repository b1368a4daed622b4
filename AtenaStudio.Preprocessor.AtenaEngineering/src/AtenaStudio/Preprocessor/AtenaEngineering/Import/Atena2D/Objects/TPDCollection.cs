/*
 * Reads a counted collection of object streams in fixed order: the base version, its own version,
 * a count, a capacity, each item in turn, and finally a base index.
 */
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects
{
	internal class TPDCollection : TFineObject
	{
		/// <summary>
		/// This field hides the base Version, so the base field holds the first word read and this
		/// one holds the second.
		/// </summary>
		public uint Version;

		public uint FCount;

		protected int FCapacity;

		public TFineObjectStream[] FItems;

		protected int FBaseIndex;

		public override bool Read(FineBinaryReader ar)
		{
			base.Read(ar);
			Version = ar.ReadUInt32();
			uint count = ar.ReadUInt32();
			FCapacity = ar.ReadInt32();
			// The count is compared with the bytes left, taking each item as at least one byte; on
			// failure FCount and FItems keep their earlier values.
			if (count > ar.BaseStream.Length - ar.BaseStream.Position)
			{
				return false;
			}
			FCount = count;
			if (FCount > 0)
			{
				FItems = new TFineObjectStream[FCount];
				// A failing item stops the read at once, so FBaseIndex is only read after every
				// item has succeeded.
				for (int i = 0; i < FCount; i++)
				{
					FItems[i] = new TFineObjectStream();
					if (!FItems[i].Read(ar, true))
					{
						return false;
					}
				}
			}
			FBaseIndex = ar.ReadInt32();
			return true;
		}
	}
}
