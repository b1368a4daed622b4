/*
 * Backs the geometric-surfaces list view by driving its delete and edit buttons from the grid
 * selection and two toggle buttons from the background-surface and hole-surface temporary-show
 * commands. The constructor sets the initial states and subscribes to the commands' ShowRaised
 * events and to GmSurface visibility, label and LCS events, and Dispose unsubscribes all of them.
 * Each toggle button carries true as its CommandParameter to request showing, and it switches to a
 * restore button with false once the command reports shown.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Tools;
using System.Windows.Controls;
using AtenaStudio.ObjectModel;
using System.Windows;

namespace AtenaStudio.Preprocessor.UserInterface
{
	public partial class GmSurfacesView : CollectionUserControl
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public GmSurfacesView()
			: base(EntityDataTypes.GmSurface)
		{
			InitializeComponent();

			deleteButton.IsEnabled = false;
			editButton.IsEnabled = false;

			// The convert-to-NURBS controls are hidden but keep their layout space, because
			// Hidden, unlike Collapsed, still reserves room.
			convertToNurbsName.Visibility = Visibility.Hidden;
			convertToNurbsSeparator.Visibility = Visibility.Hidden;

			showBackgroundSurfacesButton.Content = showBackgroundSurfacesContent;
			showBackgroundSurfacesButton.CommandParameter = true;

			showHoleSurfacesButton.Content = showHoleSurfacesContent;
			showHoleSurfacesButton.CommandParameter = true;

			BackgroundSurfacesTempShowCommand.Instance.ShowRaised += BackgroundSurfacesTempShowCommand_ShowRaised;
			HoleSurfacesTempShowCommand.Instance.ShowRaised += HoleSurfacesTempShowCommand_ShowRaised;

			GmSurface.IsVisibleChanged += Item_IsVisibleChanged;
			GmSurface.IsShownLabelChanged += Item_IsShownLabelChanged;
			GmSurface.IsShownLCSsChanged += Item_IsShownLCSsChanged;
		}

		public override void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (IsDisposing)
				return;

			var dataGrid = sender as DataGrid;

			WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(dataGrid, null, null, deleteButton, null);

			// Edit is reset first so it stays disabled unless the single-selection check below
			// passes.
			editButton.IsEnabled = false;
			// Only one selected GmNurbsSurface enables editing, with the surface itself as the
			// command parameter; selecting two surfaces or a non-NURBS surface leaves the button
			// disabled.
			if (dataGrid.SelectedItems.Count == 1)
			{
				var item = dataGrid.SelectedItems[0];

				if (item is GmNurbsSurface)
				{
					editButton.IsEnabled = true;
					editButton.CommandParameter = item;
				}
			}

			// This syncs the grid selection into DataCenter's surfaces collection, and listeners
			// are raised only when it reports a change.
			var changed = WpfHelper.SelectIfRowsSelectionWasChanged(DataCenter.Instance.GmSurfaces, e);

			if (changed)
				RaiseSelectedRowsChanged(e.AddedItems);
		}

		private void HoleSurfacesTempShowCommand_ShowRaised(bool shown)
		{
			if (shown)
			{
				showHoleSurfacesButton.Content = RestoreViewContent;
				showHoleSurfacesButton.CommandParameter = false;
			}
			else
			{
				showHoleSurfacesButton.Content = showHoleSurfacesContent;
				showHoleSurfacesButton.CommandParameter = true;
			}
		}

		private void BackgroundSurfacesTempShowCommand_ShowRaised(bool shown)
		{
			if (shown)
			{
				showBackgroundSurfacesButton.Content = RestoreViewContent;
				showBackgroundSurfacesButton.CommandParameter = false;
			}
			else
			{
				showBackgroundSurfacesButton.Content = showBackgroundSurfacesContent;
				showBackgroundSurfacesButton.CommandParameter = true;
			}
		}

		/// <summary>
		/// Dispose
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();

			// Removing these handlers from the singleton commands and the GmSurface events stops
			// them calling into a disposed view.
			BackgroundSurfacesTempShowCommand.Instance.ShowRaised -= BackgroundSurfacesTempShowCommand_ShowRaised;
			HoleSurfacesTempShowCommand.Instance.ShowRaised -= HoleSurfacesTempShowCommand_ShowRaised;

			GmSurface.IsVisibleChanged -= Item_IsVisibleChanged;
			GmSurface.IsShownLabelChanged -= Item_IsShownLabelChanged;
			GmSurface.IsShownLCSsChanged -= Item_IsShownLCSsChanged;
		}
		
		/// <summary>
		/// Background surfaces content
		/// </summary>
		private readonly string showBackgroundSurfacesContent = "Show background s.";
		/// <summary>
		/// This label is restored to the hole-surfaces button when the command reports the hole
		/// surfaces are no longer shown.
		/// </summary>
		private readonly string showHoleSurfacesContent = "Show hole surfaces";
	}
}
