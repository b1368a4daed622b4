/*
 * Switches a dockable toolbox between five views: view settings, selections, labels and signal,
 * visible domain, and view manager. It keeps the shared static Scene.ToolboxPanel, the toggle
 * buttons and the visible view in step. A user's Checked click records the new panel and raises
 * UpdatePanelNeeded; the view only changes when SetPanel is called. A user's Unchecked click
 * re-checks the button if its panel is still current. The updatingPanelInProcess flag silences
 * these handlers while SetPanel and RefreshCurrentPanel change buttons in code, so those changes
 * are not handled as user clicks.
 */
using System;
using AtenaStudio.Graphics;

namespace AtenaStudio.UserInterface
{
	/// <summary>
	/// Interaction logic for StructureToolboxWindow.xaml
	/// </summary>
	public partial class StructureToolboxWindow : AvalonDock.DockableContent, IToolWindow
	{
		public event EventHandler UpdatePanelNeeded;
		public static readonly bool KeepReferencedLastActiveStructureWindow = true;

		/// <summary>
		/// True only while SetPanel or RefreshCurrentPanel runs; while it is true, the toggle
		/// handlers do nothing.
		/// </summary>
		private bool updatingPanelInProcess = false;

		public StructureToolboxWindow()
		{
			this.InitializeComponent();

			// With a null view model this shows the info text and checks the button of whatever
			// panel Scene already holds; the next statement then sets Scene.ToolboxPanel to
			// ViewSettings without touching the buttons.
			this.SetPanel(AtenaStudio.Graphics.Scene.ToolboxPanel, null);

			// Here is a default value set
			AtenaStudio.Graphics.Scene.ToolboxPanel = StructureToolboxPanel.ViewSettings;


			// A user check only records the panel in Scene and raises UpdatePanelNeeded; the views
			// are switched only by a later SetPanel call.
			this.toggleButtonStructureToolbox.Checked += (s, e) =>
			{
				if (!this.updatingPanelInProcess)
				{
					AtenaStudio.Graphics.Scene.ToolboxPanel = StructureToolboxPanel.ViewSettings;
					this.UpdatePanelNeeded?.Invoke(this, EventArgs.Empty);
				}
			};

			this.toggleButtonSelectionManager.Checked += (s, e) =>
			{
				if (!this.updatingPanelInProcess)
				{
					AtenaStudio.Graphics.Scene.ToolboxPanel = StructureToolboxPanel.Selections;
					this.UpdatePanelNeeded?.Invoke(this, EventArgs.Empty);
				}
			};

			this.toggleButtonLabelsSignal.Checked += (s, e) =>
			{
				if (!this.updatingPanelInProcess)
				{
					AtenaStudio.Graphics.Scene.ToolboxPanel = StructureToolboxPanel.LabelsSignal;
					this.UpdatePanelNeeded?.Invoke(this, EventArgs.Empty);
				}
			};

			this.toggleButtonViewDomain.Checked += (s, e) =>
			{
				if (!this.updatingPanelInProcess)
				{
					AtenaStudio.Graphics.Scene.ToolboxPanel = StructureToolboxPanel.VisibleDomain;
					this.UpdatePanelNeeded?.Invoke(this, EventArgs.Empty);
				}
			};

			this.toggleButtonViewManager.Checked += (s, e) =>
			{
				if (!this.updatingPanelInProcess)
				{
					AtenaStudio.Graphics.Scene.ToolboxPanel = StructureToolboxPanel.ViewManager;
					this.UpdatePanelNeeded?.Invoke(this, EventArgs.Empty);
				}
			};

			// Unchecking the button of the current panel from the UI re-checks it at once, so
			// clicking the active button again cannot turn it off.
			this.toggleButtonStructureToolbox.Unchecked += (s, e) =>
			{
				if (!this.updatingPanelInProcess && AtenaStudio.Graphics.Scene.ToolboxPanel == StructureToolboxPanel.ViewSettings)
					this.toggleButtonStructureToolbox.IsChecked = true;
			};

			this.toggleButtonSelectionManager.Unchecked += (s, e) =>
			{
				if (!this.updatingPanelInProcess && AtenaStudio.Graphics.Scene.ToolboxPanel == StructureToolboxPanel.Selections)
					this.toggleButtonSelectionManager.IsChecked = true;
			};

			this.toggleButtonLabelsSignal.Unchecked += (s, e) =>
			{
				if (!this.updatingPanelInProcess && AtenaStudio.Graphics.Scene.ToolboxPanel == StructureToolboxPanel.LabelsSignal)
					this.toggleButtonLabelsSignal.IsChecked = true;
			};

			this.toggleButtonViewDomain.Unchecked += (s, e) =>
			{
				if (!this.updatingPanelInProcess && AtenaStudio.Graphics.Scene.ToolboxPanel == StructureToolboxPanel.VisibleDomain)
					this.toggleButtonViewDomain.IsChecked = true;
			};

			this.toggleButtonViewManager.Unchecked += (s, e) =>
			{
				if (!this.updatingPanelInProcess && AtenaStudio.Graphics.Scene.ToolboxPanel == StructureToolboxPanel.ViewManager)
					this.toggleButtonViewManager.IsChecked = true;
			};
		}

		public void SetPanel(StructureToolboxPanel panel, AtenaStudio.ViewModel.ViewModelBase viewModel)
		{
			// The flag stays set for the whole method; the finally block clears it even if a
			// DataContext or Title setter throws.
			this.updatingPanelInProcess = true;
			try
			{
				AtenaStudio.Graphics.Scene.ToolboxPanel = panel;

				// Every view is collapsed and every button unchecked before the switch turns one
				// back on; with a null viewModel every view stays collapsed and txtInfoText is
				// shown instead.
				this.structureToolboxView.Visibility = this.selectionView.Visibility = this.labelsSignalView.Visibility = this.visibleDomainView.Visibility = this.viewManagerView.Visibility = System.Windows.Visibility.Collapsed;
				this.toggleButtonStructureToolbox.IsChecked = this.toggleButtonSelectionManager.IsChecked = this.toggleButtonLabelsSignal.IsChecked = this.toggleButtonViewDomain.IsChecked = this.toggleButtonViewManager.IsChecked = false;
				this.txtInfoText.Visibility = viewModel == null ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

				switch (panel)
				{
					case StructureToolboxPanel.ViewSettings:
						if (viewModel != null)
							this.structureToolboxView.Visibility = System.Windows.Visibility.Visible;
						this.toggleButtonStructureToolbox.IsChecked = true;
						// ClearContent disposes the previous models of all five views before the
						// new model is assigned, so the incoming model is never disposed here.
						this.ClearContent();
						this.structureToolboxView.DataContext = viewModel;
						this.Title = "View settings toolbox";
						break;

					case StructureToolboxPanel.Selections:
						if (viewModel != null)
							this.selectionView.Visibility = System.Windows.Visibility.Visible;
						this.toggleButtonSelectionManager.IsChecked = true;
						this.ClearContent();
						this.selectionView.DataContext = viewModel;
						this.Title = "Selection manager";
						break;

					case StructureToolboxPanel.LabelsSignal:
						if (viewModel != null)
							this.labelsSignalView.Visibility = System.Windows.Visibility.Visible;
						this.toggleButtonLabelsSignal.IsChecked = true;
						this.ClearContent();
						this.labelsSignalView.DataContext = viewModel;
						this.Title = "Labels & Signal toolbox";
						break;

					case StructureToolboxPanel.VisibleDomain:
						if (viewModel != null)
							this.visibleDomainView.Visibility = System.Windows.Visibility.Visible;
						this.toggleButtonViewDomain.IsChecked = true;
						this.ClearContent();
						this.visibleDomainView.DataContext = viewModel;
						this.Title = "Visible domain toolbox";
						break;

					case StructureToolboxPanel.ViewManager:
						if (viewModel != null)
							this.viewManagerView.Visibility = System.Windows.Visibility.Visible;
						this.toggleButtonViewManager.IsChecked = true;
						this.ClearContent();
						this.viewManagerView.DataContext = viewModel;
						this.Title = "View manager";
						break;

					// An unknown panel value leaves every view collapsed and every button
					// unchecked, and the views keep their DataContexts.
					default:
						this.Title = "Structure toolbox";
						break;
				}
			}
			finally
			{
				this.updatingPanelInProcess = false;
			}
		}

		/// <summary>
		/// Reads the model back from the DataContext of the view that belongs to the current
		/// Scene.ToolboxPanel and calls UpdateAllProperties on it; an unknown panel, or a
		/// DataContext that is not a ViewModelBase, makes this a no-op.
		/// </summary>
		public void RefreshCurrentPanel()
		{
			this.updatingPanelInProcess = true;
			try
			{
				AtenaStudio.ViewModel.ViewModelBase vm = null;
				switch (AtenaStudio.Graphics.Scene.ToolboxPanel)
				{
					case StructureToolboxPanel.ViewSettings:
						vm = this.structureToolboxView.DataContext as AtenaStudio.ViewModel.ViewModelBase;
						break;
					case StructureToolboxPanel.Selections:
						vm = this.selectionView.DataContext as AtenaStudio.ViewModel.ViewModelBase;
						break;
					case StructureToolboxPanel.LabelsSignal:
						vm = this.labelsSignalView.DataContext as AtenaStudio.ViewModel.ViewModelBase;
						break;
					case StructureToolboxPanel.VisibleDomain:
						vm = this.visibleDomainView.DataContext as AtenaStudio.ViewModel.ViewModelBase;
						break;
					case StructureToolboxPanel.ViewManager:
						vm = this.viewManagerView.DataContext as AtenaStudio.ViewModel.ViewModelBase;
						break;
				}
				vm?.UpdateAllProperties();
			}
			finally
			{
				this.updatingPanelInProcess = false;
			}
		}

		public void ClearContent()
		{
			IDisposable d = null;

			// Each DataContext is detached before it is disposed, so the view lets go of the model
			// first; a DataContext that is not disposable is only set to null.
			d = this.structureToolboxView.DataContext as IDisposable;
			this.structureToolboxView.DataContext = null;
			d?.Dispose();

			d = this.selectionView.DataContext as IDisposable;
			this.selectionView.DataContext = null;
			d?.Dispose();

			d = this.labelsSignalView.DataContext as IDisposable;
			this.labelsSignalView.DataContext = null;
			d?.Dispose();

			d = this.visibleDomainView.DataContext as IDisposable;
			this.visibleDomainView.DataContext = null;
			d?.Dispose();

			d = this.viewManagerView.DataContext as IDisposable;
			this.viewManagerView.DataContext = null;
			d?.Dispose();
		}
	}
}
