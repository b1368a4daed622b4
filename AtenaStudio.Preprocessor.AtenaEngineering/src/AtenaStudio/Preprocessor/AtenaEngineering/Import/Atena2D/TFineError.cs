/*
 * Reads an error record made of an integer kind, a wide-string description and a GUID; Read
 * returns true whatever the GUID turns out to be.
 */
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D
{
	internal class TFineError
	{
		private int Kind;

		private string Description;

		/// <summary>
		/// Reads a GUID and compares it with a fixed GUID; Read ignores the result, so the call
		/// only moves the reader past the GUID.
		/// </summary>
		private bool ILoad(FineBinaryReader ar)
		{
			TGUID tGUID = new TGUID("");
			tGUID.Read(ar);
			TGUID emptyGuid = new TGUID("00000000-0000-0000-0000-000000000000");
			if (tGUID == emptyGuid)
			{
				return true;
			}
			return false;
		}

		public bool Read(FineBinaryReader ar)
		{
			Kind = ar.ReadInt32();
			Description = ar.ReadWideString();
			ILoad(ar);
			return true;
		}
	}
}
