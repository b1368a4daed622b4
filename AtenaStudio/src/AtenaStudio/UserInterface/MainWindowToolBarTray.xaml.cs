/*
 * Enables or disables toolbar buttons to match the active document, and passes button clicks on as
 * plain events for the host window to handle. ResetLayout disables the items of every toolbar
 * except the main and analysis-control toolbars. SetLayoutForActiveDocument calls it first and
 * then enables the structure or text toolbar, so switching documents leaves no buttons enabled
 * from the previous document. The Properties button is enabled by document content type.
 */
using System;
using System.Windows.Controls;

namespace AtenaStudio.UserInterface
{
	/// <summary>
	/// Interaction logic for MainWindowToolBarTray.xaml
	/// </summary>
	public partial class MainWindowToolBarTray : UserControl
	{
		#region Contstructor
		public MainWindowToolBarTray()
		{
			this.InitializeComponent();
			this.ResetLayout();
		}
		#endregion

		#region Public methods

		public void SetLayoutForActiveDocument(DocumentWindows activeDocument, AvalonDock.ManagedContent content)
		{
			// Resetting first disables the previous document's toolbar; without it two document
			// toolbars could stay enabled after a switch.
			this.ResetLayout();

			switch (activeDocument)
			{
				case DocumentWindows.Structure:
					this.setVisibilityOfToolbarButtons(this.structureToolbar, true);
					break;
				case DocumentWindows.Input:
					this.setVisibilityOfToolbarButtons(this.textToolbar, true);
					break;
				// Diagram documents enable no extra toolbar, so only the permanent toolbars stay
				// active.
				case DocumentWindows.GeneralDiagram:
					break;
				case DocumentWindows.IterationConvergenceDiagram:
					break;
				case DocumentWindows.StepConvergenceDiagram:
					break;
				case DocumentWindows.ConvergenceSummaryDiagram:
					break;
				case DocumentWindows.LDDiagram:
					break;
				default:
					break;
			}

			// content is dereferenced here, so a null content throws.
			this.buttonProperties.IsEnabled = PropertiesDialog.SupportsDocumentType(content.GetType());
		}

		public void ResetLayout()
		{
			// Inactivate all toolbar buttons if they are not permanent
			foreach (ToolBar tb in this.toolBarTray.ToolBars)
			{
				// The main and analysis-control toolbars are skipped, so their buttons keep their
				// current state.
				if (tb != this.mainToolbar && tb != analysisControlToolbar)
				{
					this.setVisibilityOfToolbarButtons(tb, false);
				}
			}
		}
		#endregion

		#region Helpers

		private void setVisibilityOfToolbarButtons(ToolBar toolbar, bool isEnabled)
		{
			foreach (object tbChild in toolbar.Items)
			{
				// Only UIElement items can be disabled; any other item is skipped.
				if (tbChild is System.Windows.UIElement uE)
				{
					uE.IsEnabled = isEnabled;
				}
			}
		}

		#endregion

		#region Button actions

		public event EventHandler NewStructureCommand;
		private void newStructureWindow_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// Each click handler raises its event with the tray as sender; with no subscriber the
			// click does nothing.
			this.NewStructureCommand?.Invoke(this, EventArgs.Empty);
		}

		public event EventHandler NewDiagramCommand;
		private void newDiagram_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			this.NewDiagramCommand?.Invoke(this, EventArgs.Empty);
		}

		public event EventHandler PropertiesCommand;
		private void properties_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			this.PropertiesCommand?.Invoke(this, EventArgs.Empty);
		}

		public event EventHandler FindCommand;
		private void find_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			this.FindCommand?.Invoke(this, EventArgs.Empty);
		}

		#endregion
	}
}
