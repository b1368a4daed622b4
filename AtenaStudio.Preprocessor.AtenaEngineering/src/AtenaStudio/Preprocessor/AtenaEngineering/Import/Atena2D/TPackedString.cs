/*
 * Reads a length-prefixed byte set after skipping one leading 32-bit integer; it fails when the
 * length is larger than the number of bytes left.
 */
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D
{
	internal class TPackedString
	{
		private byte[] Set;

		public bool Read(FineBinaryReader ar)
		{
			ar.ReadInt32();
			int length = ar.ReadInt32();
			// A zero or negative length leaves Set null, and the read still succeeds.
			if (length > 0)
			{
				if (length > ar.BaseStream.Length - ar.BaseStream.Position)
				{
					return false;
				}
				Set = new byte[length];
				for (int i = 0; i < length; i++)
				{
					Set[i] = ar.ReadByte();
				}
			}
			return true;
		}
	}
}
