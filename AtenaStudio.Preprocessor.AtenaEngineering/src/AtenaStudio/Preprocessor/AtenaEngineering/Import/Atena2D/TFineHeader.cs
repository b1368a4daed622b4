/*
 * Reads a file header: 28 description characters, four unsigned words in a fixed order, and a
 * wide-string version id only when the header version is nonzero.
 */
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D
{
	internal class TFineHeader
	{
		protected string Description;

		protected uint HeaderVersion;

		protected uint ProgramIdent;

		protected uint FileVersion;

		protected uint CRC;

		protected string VersionID;

		public bool Read(FineBinaryReader ar)
		{
			Description = new string(ar.ReadChars(28));
			HeaderVersion = ar.ReadUInt32();
			ProgramIdent = ar.ReadUInt32();
			FileVersion = ar.ReadUInt32();
			CRC = ar.ReadUInt32();
			// With header version 0 no version id is stored, so VersionID stays null.
			if (HeaderVersion > 0)
			{
				VersionID = ar.ReadWideString();
			}
			return true;
		}
	}
}
