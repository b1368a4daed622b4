/*
 * Backs the geometric-solids list view by keeping its edit, delete and temporary-show buttons in
 * step with the grid selection, the solids collection and three temporary-show commands. The
 * constructor sets the starting button states and subscribes handlers to singleton command events,
 * GmSolid events and DataCenter's solids collection. Dispose removes every one of those
 * subscriptions. Each show button toggles: a CommandParameter of true asks the command to show,
 * and when the command reports shown the button becomes a restore button with parameter false
 * until the command reports the view restored.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Tools;
using System.Windows.Controls;
using System.Windows;
using AtenaStudio.ObjectModel;


namespace AtenaStudio.Preprocessor.UserInterface
{
	public partial class GmSolidsView : CollectionUserControl
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public GmSolidsView()
			: base(EntityDataTypes.GmSolid)
		{
			InitializeComponent();

			// Nothing is selected yet, so actions that need a selection start disabled;
			// DataGrid_SelectionChanged enables edit later.
			deleteButton.IsEnabled = false;
			editButton.IsEnabled = false;
			// This runs once here because the solids collection may already hold macro-element
			// solids before any CollectionChanged fires.
			updateEditButtonVisibility();

			showHoleSolidsButton.Content = showHoleSolidsContent;
			showHoleSolidsButton.CommandParameter = true;

			changeShellVectorsButton.IsEnabled = true;
			changeBeamVectorsButton.IsEnabled = true;

			showShellTopSurfacesButton.IsEnabled = true;
			showShellTopSurfacesButton.Content = ShowAllShellTopSurfacesContent;
			showShellTopSurfacesButton.CommandParameter = true;

			showBeamFrontTopSurfacesButton.IsEnabled = true;
			showBeamFrontTopSurfacesButton.Content = ShowAllBeamFrontTopSurfacesContent;
			showBeamFrontTopSurfacesButton.CommandParameter = true;

			// These subscriptions go to long-lived singleton instances, so Dispose must remove
			// them or the commands keep this view reachable and keep calling into it.
			ShellTopSurfacesTempShowCommand.Instance.ShellTopSurfacesShowRaised += Instance_ShellTopSurfacesShowRaised;
			BeamFrontTopSurfacesTempShowCommand.Instance.BeamFrontTopSurfacesShowRaised += Instance_BeamFrontTopSurfacesShowRaised;
			HoleSolidsTempShowCommand.Instance.ShowRaised += HoleSolidsTempShowCommand_ShowRaised;

			GmSolid.IsVisibleChanged += Item_IsVisibleChanged;
			GmSolid.IsShownLabelChanged += Item_IsShownLabelChanged;
			DataCenter.Instance.GmSolids.CollectionChanged += GmSolids_CollectionChanged;
		}

		private void GmSolids_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			updateEditButtonVisibility();
		}

		private void updateEditButtonVisibility()
		{
			// The edit button only acts on GmMacroElementSolid items, so it is hidden entirely
			// while none exist; for example, removing the last one collapses it.
			if (DataCenter.Instance.GmSolids.Any(s => s is GmMacroElementSolid))
			{
				editButton.Visibility = Visibility.Visible;
			}
			else
			{
				editButton.Visibility = Visibility.Collapsed;
			}
		}

		private void HoleSolidsTempShowCommand_ShowRaised(bool shown)
		{
			if (shown)
			{
				showHoleSolidsButton.Content = RestoreViewContent;
				showHoleSolidsButton.CommandParameter = false;
			}
			else
			{
				showHoleSolidsButton.Content = showHoleSolidsContent;
				showHoleSolidsButton.CommandParameter = true;
			}
		}

		private void Instance_BeamFrontTopSurfacesShowRaised(bool obj)
		{
			 ShowAllBeamFrontTopSurfaces_Raised(obj, showBeamFrontTopSurfacesButton);
		}

		private void Instance_ShellTopSurfacesShowRaised(bool obj)
		{
			ShowAllShellTopSurfaces_Raised(obj, showShellTopSurfacesButton);
		}

		public override void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Selection events can still arrive while the control is being torn down, and they are
			// ignored then.
			if (IsDisposing)
				return;

			var dataGrid = sender as DataGrid;

			WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(dataGrid, editButton, null, deleteButton, null);

			// This pushes the grid's row selection into DataCenter and reports whether it changed.
			// It runs before the count check below, which reads the selection from DataCenter
			// rather than from the grid.
			var changed = WpfHelper.SelectIfRowsSelectionWasChanged(DataCenter.Instance.GmSolids, e);

			// Editing needs exactly one selected solid of the macro-element type. One such solid
			// enables the button with its Printer3dSettings as the command parameter, while two
			// selected solids, or one solid of another kind, disable it and clear its parameter
			// and tag.
			if (DataCenter.Instance.SelectedGmSolids.Count() == 1)
			{
				var item = DataCenter.Instance.SelectedGmSolids.First() as GmMacroElementSolid;

				if (item != null)
				{
					editButton.IsEnabled = true;
					editButton.CommandParameter = item.Printer3dSettings;
				}
				else
				{
					editButton.IsEnabled = false;
					editButton.CommandParameter = null;
					editButton.Tag = string.Empty;
				}
			}
			else
			{
				editButton.IsEnabled = false;
				editButton.CommandParameter = null;
				editButton.Tag = string.Empty;
			}

			// Listeners are notified only when the selection actually differs.
			if (changed)
				RaiseSelectedRowsChanged(e.AddedItems);
		}

		/// <summary>
		/// Updates the shell top surfaces button after showing or restoring
		/// </summary>
		protected void ShowAllShellTopSurfaces_Raised(bool shown, Button button)
		{
			if (shown)
			{
				button.Content = RestoreViewContent;
				button.CommandParameter = false;
			}
			else
			{
				button.Content = ShowAllShellTopSurfacesContent;
				button.CommandParameter = true;
			}
		}
		/// <summary>
		/// Updates the beam front and top surfaces button after showing or restoring
		/// </summary>
		protected void ShowAllBeamFrontTopSurfaces_Raised(bool shown, Button button)
		{
			if (shown)
			{
				button.Content = RestoreViewContent;
				button.CommandParameter = false;
			}
			else
			{
				button.Content = ShowAllBeamFrontTopSurfacesContent;
				button.CommandParameter = true;
			}
		}
		/// <summary>
		/// Dispose
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();

			// This mirrors every subscription made in the constructor, so no handler outlives the
			// view.
			HoleSolidsTempShowCommand.Instance.ShowRaised -= HoleSolidsTempShowCommand_ShowRaised;
			ShellTopSurfacesTempShowCommand.Instance.ShellTopSurfacesShowRaised -= Instance_ShellTopSurfacesShowRaised;
			BeamFrontTopSurfacesTempShowCommand.Instance.BeamFrontTopSurfacesShowRaised -= Instance_BeamFrontTopSurfacesShowRaised;
			DataCenter.Instance.GmSolids.CollectionChanged -= GmSolids_CollectionChanged;

			GmSolid.IsVisibleChanged -= Item_IsVisibleChanged;
			GmSolid.IsShownLabelChanged -= Item_IsShownLabelChanged;
		}

		/// <summary>
		/// Content of the "show shell top surfaces" button.
		/// </summary>
		protected readonly string ShowAllShellTopSurfacesContent = "Show shell top surfaces";
		/// <summary>
		/// This is the label of the beam button in its show state, and it returns whenever the
		/// command reports the beam surfaces restored.
		/// </summary>
		protected readonly string ShowAllBeamFrontTopSurfacesContent = "Show beam front & top s.";
		private readonly string showHoleSolidsContent = "Show hole solids";
	}
}
