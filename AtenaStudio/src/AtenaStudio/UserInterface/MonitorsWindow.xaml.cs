/*
 * Dockable tool window bound to a MonitorsViewModel in ProgramMode.None; ClearContent disposes the
 * current model when it is disposable and puts in a fresh one.
 */
namespace AtenaStudio.UserInterface
{
	/// <summary>
	/// Interaction logic for MonitorsWindow.xaml
	/// </summary>
	public partial class MonitorsWindow : AvalonDock.DockableContent, IToolWindow
	{
		public MonitorsWindow()
		{
			this.InitializeComponent();
			this.DataContext = new ViewModel.MonitorsViewModel(ObjectModel.ProgramMode.None);
		}

		public void ClearContent()
		{
			if (this.DataContext is System.IDisposable d)
				d.Dispose();
			this.DataContext = new ViewModel.MonitorsViewModel(ObjectModel.ProgramMode.None);
		}
	}
}
