/*
 * Base reader for stored objects: Read takes one unsigned 32-bit version from the reader into
 * Version and always reports success.
 */
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects
{
	internal class TFineObject
	{
		public uint Version;

		public virtual bool Read(FineBinaryReader ar)
		{
			Version = ar.ReadUInt32();
			return true;
		}
	}
}
