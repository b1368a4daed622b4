#region Using

using System.Collections.Generic;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Interfaces;
using CALMENO.GeometryLibrary;

#endregion

namespace AtenaStudio.Preprocessor.Interfaces
{
	/// <summary>
	/// Encapsulates entity behavior.
	/// </summary>
	public interface IHasInteractiveParts
	{
		/// <summary>
		/// Parts of the entity that can be focused or selected on their own; the set may be empty.
		/// </summary>
		IEnumerable<IInteractivePart> InteractiveParts { get; }
	}

	/// <summary>
	/// Defines behavior for interactive parts of entities.
	/// </summary>
	public interface IInteractivePart
	{
		/// <summary>
		/// Focus state of a single part, separate from the focus state of the owning entity.
		/// </summary>
		bool IsFocused { get; set; }

		/// <summary>
		/// Indicator of part selection.
		/// </summary>
		bool IsSelected { get; set; }

		/// <summary>
		/// Part Id.
		/// </summary>
		int Id { get; }
	}
}
