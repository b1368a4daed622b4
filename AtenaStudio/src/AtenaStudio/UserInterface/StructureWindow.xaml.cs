/*
 * Document window around a StructureView and its PostProcessScene: it forwards redraw requests,
 * focuses the scene control when the window becomes active, copies a screenshot to the clipboard,
 * and closes itself when the scene raises NeedsToClose.
 */
using System.Drawing;
using AtenaStudio.Graphics;
using Swordfish.WPF.Charts;
using System.Windows;

namespace AtenaStudio.UserInterface
{
	/// <summary>
	/// Interaction logic for StructureWindow.xaml
	/// </summary>
	public partial class StructureWindow : AvalonDock.DocumentContent
	{
		public PostProcessScene Scene => this.structureView.SceneControl.Scene;
		public StructureWindow()
		{
			InitializeComponent();
			// Scene is read through structureView.SceneControl, so the constructor relies on
			// InitializeComponent having created that control.
			this.Scene.NeedsToClose += this.Scene_NeedsToClose;
		}

		public void Redraw(bool forceToRedraw, bool dontShowWaitCursor = true)
		{
			this.structureView.SceneControl.Scene.InvokeRedraw(forceToRedraw, dontShowWaitCursor);
		}

		protected override void OnIsActiveContentChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnIsActiveContentChanged(e);
			if (this.IsActiveContent)
			{
				this.structureView.SceneControl.Focus();
			}
		}

		public void CopyToClipboard(int width, int height)
		{
			Bitmap map = this.structureView.SceneControl.TakeScreenshot(width, height);

			DataObject obj = new DataObject();
			obj.SetData(DataFormats.Bitmap, map);

			// Passing true keeps the bitmap on the clipboard after the application exits.
			Clipboard.SetDataObject(obj, true);
			Swordfish.WPF.Charts.ChartUtilities.CloseClipboard();
		}

		protected override void OnClosed()
		{
			base.OnClosed();
			// On close the handler is detached, the post-process object is disposed and cleared,
			// and then the scene control is disposed.
			this.Scene.NeedsToClose -= this.Scene_NeedsToClose;
			if (this.Scene.PostProcessObject != null)
			{
				this.Scene.PostProcessObject.Dispose();
				this.Scene.PostProcessObject = null;
			}

			this.structureView.SceneControl?.Dispose();
		}

		private void Scene_NeedsToClose(object param, System.EventArgs e)
		{
			this.Close();
		}
	}
}
