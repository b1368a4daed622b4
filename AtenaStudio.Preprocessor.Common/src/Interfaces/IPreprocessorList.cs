#region Using


#endregion

namespace AtenaStudio.Preprocessor.Interfaces
{
	/// <summary>
	/// Descriptor of entity list.
	/// </summary>
	public interface IPreprocessorList
	{
		/// <summary>
		/// Removes all entries from the list.
		/// </summary>
		void Clear();
	}
}
