#region Using

using System.Linq;
using AtenaStudio.Preprocessor.Attributes;

#endregion

namespace AtenaStudio.Preprocessor.Interfaces
{
	/// <summary>
	/// Describes behavior of basic preprocessor entity.
	/// </summary>
	public interface IProjectEntity
	{
		/// <summary>
		/// Entity id load state.
		/// </summary>
		int IdLock { get; set; }

		/// <summary>
		/// Entity id.
		/// </summary>
		int Id { get; }

		/// <summary>
		/// Entity name.
		/// </summary>
		string Name { get; set; }

		/// <summary>
		/// Entity identificator number from import.
		/// </summary>
		int ImportedId { get; }

		/// <summary>
		/// Entity selection status.
		/// </summary>
		bool IsSelected { get; }
		/// <summary>
		/// Gets value indicating whether entity is valid according to GeomInterfaceCollection.
		/// </summary>
		bool IsValid { get; }
		/// <summary>
		/// IsLocked and IsFrozen are read-only here, so they are set by the implementing class.
		/// </summary>
		bool IsLocked { get; }
		bool IsFrozen { get; }
		/// <summary>
		/// Text shown when hovering over the entity.
		/// </summary>
		string ToolTip { get; }
		/// <summary>
		/// Indicates whether the entity is listed in its collection's view.
		/// </summary>
		bool IsVisibleInCollection { get; }

		/// <summary>
		/// Cast entity as IProjectEntity.
		/// </summary>
		IProjectEntity AsIProjectEntity { get; }

		/// <summary>
		/// Sets new id of entity.
		/// </summary>
		/// <param name="value">new id value</param>
		/// <returns>Is new id set successfully?</returns>
		bool SetId(int value);

		/// <summary>
		/// Sets new selection status of entity.
		/// </summary>
		/// <param name="selectionStatus">new selection status</param>
		/// <returns>Is new status set successfully?</returns>
		bool SetSelected(bool selectionStatus);

		/// <summary>
		/// Selects entity if has not been selected before.
		/// </summary>
		/// <returns>Is entity selected?</returns>
		bool Select();

		/// <summary>
		/// Unselects entity if has not been unselected before.
		/// </summary>
		/// <returns>Is entity unselected?</returns>
		bool Unselect();
	}
}
