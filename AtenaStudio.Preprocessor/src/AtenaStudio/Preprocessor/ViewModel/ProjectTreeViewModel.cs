using AtenaStudio.Graphics;
using AtenaStudio.ObjectModel;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.UserInterface;
using RennoVex;
using AtenaStudio;
using AtenaStudio.UserInterface;

namespace AtenaStudio.Preprocessor.ViewModel
{
	/// <summary>
	/// Docked window that holds the project tree. It only passes its title and window id to the
	/// base class.
	/// </summary>
	public class ProjectTreeViewModel : AnchorableViewModel
	{
		public ProjectTreeViewModel(string title) : base(title, AnchorableWindows.ProjectTree)
		{

		}

		/// <summary>
		/// Counts of the model's geometry shown in the project tree.
		/// </summary>
		public GeometryTreeViewModel GeometryTreeVM { get; } = new GeometryTreeViewModel();

		
	}
}
