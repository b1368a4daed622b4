#region Using directives
#endregion

namespace AtenaStudio.Preprocessor.Interfaces
{
	/// <summary>
	/// Describes interface wheter contains dialog size parameters.
	/// </summary>
	public interface IHasDialogSize
	{
		/// <summary>
		/// The preferred dialog height, where null means no preference is given.
		/// </summary>
		int? DialogHeight { get; }

		/// <summary>
		/// The preferred dialog width, where null means no preference is given.
		/// </summary>
		int? DialogWidth { get; }
	}

}
