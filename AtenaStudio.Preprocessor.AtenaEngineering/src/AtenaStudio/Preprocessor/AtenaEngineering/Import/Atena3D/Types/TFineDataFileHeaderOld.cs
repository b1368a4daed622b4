/*
 * Reads the header of a 3D data file and, from the constructor, loads the block table it points
 * to. The fields come in fixed order: a 64-bit CRC, 28 description characters, three 32-bit words
 * and a 64-bit table offset. When the header version is nonzero, a length-prefixed program data
 * block follows. Blocks.Read then seeks to the offset, reads the table and seeks back, so the
 * caller continues right after the header.
 */
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
	internal class TFineDataFileHeaderOld
	{
		protected ulong CRC;

		protected string Description;

		protected uint HeaderVersion;

		protected uint ProgramIdent;

		protected uint FileVersion;

		protected ulong OffsetInfo;

		protected byte[] FineDataFileProgramDataInfo;

		public TFineFileInfoBlocks Blocks;

		public TFineDataFileHeaderOld(FineBinaryReader ar)
		{
			// Blocks must exist before Read runs, because Read fills it in place.
			Blocks = new TFineFileInfoBlocks();
			Read(ar);
		}

		public bool Read(FineBinaryReader ar)
		{
			CRC = ar.ReadUInt64();
			Description = new string(ar.ReadChars(28));
			HeaderVersion = ar.ReadUInt32();
			ProgramIdent = ar.ReadUInt32();
			FileVersion = ar.ReadUInt32();
			OffsetInfo = ar.ReadUInt64();
			if (HeaderVersion > 0)
			{
				uint programDataLength = ar.ReadUInt32();
				// A zero length, or one larger than the bytes left, fails before the block table
				// is read; Blocks then stays unread and its lookups return -1.
				if (programDataLength < 1 || programDataLength > ar.BaseStream.Length - ar.BaseStream.Position)
				{
					return false;
				}
				FineDataFileProgramDataInfo = ar.ReadBytes((int)programDataLength);
			}
			Blocks.Read(ar, (long)OffsetInfo);
			return true;
		}

		public override string ToString()
		{
			return "TFineDataFileHeaderOld :\nCRC = " + CRC.ToString() + "  // Crc soucet souboru\nDescription = " + Description + "  // identifikacni text o pevne delce\nHeaderVersion = " + HeaderVersion.ToString() + "  // verze hlavicky\nProgramIdent = " + ProgramIdent.ToString() + "  // identifikator dat - vztah k programu\nFileVersion = " + FileVersion.ToString() + "  // globalni verze souboru\nOffsetInfo = " + OffsetInfo.ToString() + "  // pozice, kde jsou zapsana obsluzna data\n";
		}
	}
}
