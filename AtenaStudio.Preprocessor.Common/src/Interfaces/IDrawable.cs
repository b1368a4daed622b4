#region Using directives

using AtenaStudio.Preprocessor.Collections;

#endregion

namespace AtenaStudio.Preprocessor.Interfaces
{
	/// <summary>
	/// Describes visualization aspects of the entity.
	/// </summary>
	public interface IDrawable
	{
		/// <summary>
		/// Indicates whether the layer containing the entity is visible, independently of the
		/// entity's own IsVisible.
		/// </summary>
		bool IsLayerVisible { get; }

		/// <summary>
		/// Determines if the entity is visible.
		/// </summary>
		bool IsVisible { get; }

		/// <summary>
		/// Determines if the entity is in Focused state.
		/// </summary>
		bool IsFocused { get; }

		/// <summary>
		/// Determines if the entity is in Highlighted state.
		/// </summary>
		bool IsHighlighted { get; }

		/// <summary>
		/// Determines if entity label is shown. Is overridden if IsLabelShown property of label container is set to False.
		/// </summary>
		bool IsShownLabel { get; }

		/// <summary>
		/// Cast entity as IDrawable.
		/// </summary>
		IDrawable AsIDrawable { get; }

		/// <summary>
		/// Sets new visibility status of entity.
		/// </summary>
		/// <param name="visibilityStatus">new visibility status</param>
		/// <returns>Is new state set successfully?</returns>
		bool SetVisible(bool visibilityStatus);

		/// <summary>
		/// Shows entity.
		/// </summary>
		/// <returns>Is new state set successfully?</returns>
		bool Show();

		/// <summary>
		/// Hides entity.
		/// </summary>
		/// <returns>Is new state set successfully?</returns>
		bool Hide();
		
		/// <summary>
		/// Focuses entity.
		/// </summary>
		/// <returns>Is new state set successfully?</returns>
		bool Focus();
		
		/// <summary>
		/// Unfocuses entity.
		/// </summary>
		/// <returns>Is new state set successfully?</returns>
		bool Unfocus();

		/// <summary>
		/// Sets new focus status of entity.
		/// </summary>
		/// <param name="focusStatus">new focus status</param>
		/// <returns>Is new state set successfully?</returns>
		bool SetFocused(bool focusStatus);
		
		/// <summary>
		/// Highlights entity.
		/// </summary>
		/// <returns>Is new state set successfully?</returns>
		bool Highlight();
		
		/// <summary>
		/// Unhighlights entity.
		/// </summary>
		/// <returns>Is new state set successfully?</returns>
		bool Unhighlight();

		/// <summary>
		/// Sets new highlight status of entity.
		/// </summary>
		/// <param name="highlightStatus">new highlight status</param>
		/// <returns>Is new state set successfully?</returns>
		bool SetHighlighted(bool highlightStatus);

		/// <summary>
		/// Shows label informations.
		/// </summary>
		/// <returns>Is new state set successfully?</returns>
		bool ShowLabel();

		/// <summary>
		/// Hides label informations.
		/// </summary>
		/// <returns>Is new state set successfully?</returns>
		bool HideLabel();

		/// <summary>
		/// Sets new label informations status of entity.
		/// </summary>
		/// <param name="showLabelStatus">new label informations status</param>
		/// <returns>Is new state set successfully?</returns>
		bool SetShownLabel(bool showLabelStatus);
	}
}
