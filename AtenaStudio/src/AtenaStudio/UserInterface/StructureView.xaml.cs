/*
 * Hosts a Windows Forms SceneControl inside WPF. When the WindowsFormsHost initializes, the
 * control is created, made current, set as the host's child and wired for clicks; SceneControl
 * stays null until then.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace AtenaStudio.UserInterface
{
	/// <summary>
	/// Interaction logic for StructureView.xaml
	/// </summary>
	public partial class StructureView : System.Windows.Controls.UserControl
	{
		public AtenaStudio.Graphics.SceneControl SceneControl { get; private set; }
		public StructureView()
		{
			this.InitializeComponent();
		}

		private void sceneControl_MouseClick(object sender, MouseEventArgs e)
		{
			// HasFlag matches any button combination that includes Right; holding Shift stops the
			// menu from opening.
			if (e.Button.HasFlag(System.Windows.Forms.MouseButtons.Right) && !MainWindow.ShiftDown)
			{
				this.structureViewContextMenu.IsOpen = true;
			}
		}

		private void WindowsFormsHost_Initialized(object sender, System.EventArgs e)
		{
			this.SceneControl = new AtenaStudio.Graphics.SceneControl();
			this.SceneControl.MakeCurrent();
			(sender as WindowsFormsHost).Child = this.SceneControl;
			this.SceneControl.MouseClick += this.sceneControl_MouseClick;
		}

		private void WindowsFormsHost_Loaded(object sender, RoutedEventArgs e)
		{
		}
	}
}
