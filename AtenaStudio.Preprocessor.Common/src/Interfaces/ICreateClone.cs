#region Using directives

using AtenaStudio.Preprocessor.Base;

#endregion

namespace AtenaStudio.Preprocessor.Interfaces
{
	/// <summary>
	/// Describes entity which can create its own clone.
	/// </summary>
	public interface ICreateClone<T>
	{
		/// <summary>
		/// Creates a copy of this entity, with the depth or kind of the copy chosen by type.
		/// </summary>
		T CreateClone(CloneTypes type);
	}
}
