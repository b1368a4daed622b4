/*
 * Reads a material function record: the base record, a version number, an embedded object stream
 * holding the function, and, from version 1 on, an id; version 0 records get the id -1.
 */
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases.Materials
{
	#region TATMaterialFunction
	internal class TATMaterialFunction : TATMaterial2D
	{
		#region Variables
		public uint Version;

		private int ch_id;
		private TFineObjectStream ch_function;
		#endregion

		#region Methods
		public override bool Read(FineBinaryReader ar)
		{
			base.Read(ar);
			Version = ar.ReadUInt32();

			ch_function = new TFineObjectStream();
			ch_function.Read(ar, true);

			if (Version > 0)
				ch_id = ar.ReadInt32();
			else
				ch_id = -1;

			return true;
		}
		#endregion
	}
	#endregion
}
