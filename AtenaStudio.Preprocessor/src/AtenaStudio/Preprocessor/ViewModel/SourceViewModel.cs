/*
 * Holds text for the Source anchorable window under a given title; Source is a plain auto-property
 * that raises no change notification.
 */
using AtenaStudio.Preprocessor.UserInterface;

namespace AtenaStudio.Preprocessor.ViewModel
{
	public class SourceViewModel : AnchorableViewModel
	{
		public SourceViewModel(string title) : 
			base(title, AnchorableWindows.Source)
		{			
		}

		public string Source { get; set; }
	}
}
