/*
 * Reads a rectangle as four doubles in the order left, top, right, bottom, without reordering or
 * checking them.
 */
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D
{
	public class TXYRect
	{
		private double Left;

		private double Top;

		private double Right;

		private double Bottom;

		public void Read(FineBinaryReader ar)
		{
			Left = ar.ReadDouble();
			Top = ar.ReadDouble();
			Right = ar.ReadDouble();
			Bottom = ar.ReadDouble();
		}
	}
}
