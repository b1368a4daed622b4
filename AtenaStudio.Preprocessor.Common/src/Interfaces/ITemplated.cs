#region Using

using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Collections;

#endregion

namespace AtenaStudio.Preprocessor.Interfaces
{
	/// <summary>
	/// Encapsules template behavior.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public interface ITemplated<T>
		where T : IProjectEntity
	{
		/// <summary>
		/// Prototype of template.
		/// </summary>
		string Prototype { get; }

		/// <summary>
		/// Modified status of template.
		/// </summary>
		bool IsModified { get; set; }
		/// <summary>
		/// Indicates whether the template belongs to the current user.
		/// </summary>
		bool IsMine { get; }

	}
}
