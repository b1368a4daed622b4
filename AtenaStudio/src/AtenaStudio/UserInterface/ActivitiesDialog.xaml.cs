/*
 * Code-behind for a dialog with three lists (groups, selections and layers) that keeps them in
 * step with the ActivitiesViewModel set as its DataContext. When the highlighted rows of a list
 * box change, the added and removed rows are copied into the matching Selected* collection.
 * Checking or unchecking a row's check box does two things. First, if that row is highlighted and
 * the view model's *InternalUpdating flag is off, the same state is set on every highlighted row.
 * Second, the row is added to or removed from the matching Checked* collection, matched by ID.
 * Every handler does nothing while the DataContext is not an ActivitiesViewModel.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using AtenaStudio.ViewModel;

namespace AtenaStudio.UserInterface
{
	/// <summary>
	/// Interaction logic for ActivitiesDialog.xaml
	/// </summary>
	public partial class ActivitiesDialog : Window
	{
		public ActivitiesDialog()
		{
			InitializeComponent();

			MainWindow.SetOwnerAndIconOf(this);
		}


		private void checkBoxGroups_Checked(object sender, RoutedEventArgs e)
		{
			checkOrUncheckSelectedGroups(sender, true);
		}

		private void checkBoxGroups_Unchecked(object sender, RoutedEventArgs e)
		{
			checkOrUncheckSelectedGroups(sender, false);
		}

		private void checkBoxSelections_Checked(object sender, RoutedEventArgs e)
		{
			checkOrUncheckSelectedSelections(sender, true);
		}

		private void checkBoxSelections_Unchecked(object sender, RoutedEventArgs e)
		{
			checkOrUncheckSelectedSelections(sender, false);
		}

		private void checkBoxLayers_Checked(object sender, RoutedEventArgs e)
		{
			checkOrUncheckSelectedLayers(sender, true);
		}

		private void checkBoxLayers_Unchecked(object sender, RoutedEventArgs e)
		{
			checkOrUncheckSelectedLayers(sender, false);
		}

		// The highlighted rows of each list are the view model's Selected* rows, which the
		// check handlers and the "Invert highlighted" commands act on.
		private void listBoxGroups_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (this.DataContext is ActivitiesViewModel vm)
				syncHighlighted(vm.SelectedGroups, e);
		}

		private void listBoxSelections_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (this.DataContext is ActivitiesViewModel vm)
				syncHighlighted(vm.SelectedSelections, e);
		}

		private void listBoxLayers_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (this.DataContext is ActivitiesViewModel vm)
				syncHighlighted(vm.SelectedLayers, e);
		}

		/// <summary>
		/// Removes before it adds, and skips rows already present, so no row appears twice. For
		/// example, moving the highlight from row A to row B removes A and then adds B.
		/// </summary>
		private static void syncHighlighted<T>(System.Collections.ObjectModel.ObservableCollection<T> highlighted, SelectionChangedEventArgs e)
		{
			foreach (T item in e.RemovedItems)
				highlighted.Remove(item);
			foreach (T item in e.AddedItems)
				if (!highlighted.Contains(item))
					highlighted.Add(item);
		}

		private void checkOrUncheckSelectedGroups(object sender, bool check)
		{
			var cb = sender as CheckBox;
			var vm = this.DataContext as ActivitiesViewModel;

			if (cb != null && vm != null)
			{
				var edv = cb.DataContext as ActivitiesViewModel.GroupView;

				if (edv != null)
				{
					// The state spreads only when the clicked row is itself highlighted, so an
					// unhighlighted row changes alone. The InternalUpdating flag lets the view
					// model change check states without that spread.
					if (!vm.CheckedGroupsInternalUpdating && vm.SelectedGroups.Contains(edv))
						foreach (var sg in vm.SelectedGroups)
							sg.IsChecked = check;

					if (check)
					{
						// Duplicates are tested by ID rather than by reference, so checking a row
						// whose ID is already listed adds nothing.
						if (!vm.CheckedGroups.Select(g => g.ID).Contains(edv.ID))
							vm.CheckedGroups.Add(edv);
					}
					else if (!check)
					{
						// The match is by ID, so the entry with the same ID is removed even when it
						// is a different instance.
						var existing = vm.CheckedGroups.FirstOrDefault(g => Equals(g.ID, edv.ID));
						if (existing != null)
							vm.CheckedGroups.Remove(existing);
					}
				}
			}
		}

		private void checkOrUncheckSelectedSelections(object sender, bool check)
		{
			var cb = sender as CheckBox;
			var vm = this.DataContext as ActivitiesViewModel;

			if (cb != null && vm != null)
			{
				var edv = cb.DataContext as ActivitiesViewModel.SelectionView;

				if (edv != null)
				{
					// Same spread rule as for groups, guarded by the selections' own
					// InternalUpdating flag.
					if (!vm.CheckedSelectionsInternalUpdating && vm.SelectedSelections.Contains(edv))
						foreach (var ss in vm.SelectedSelections)
							ss.IsChecked = check;

					if (check)
					{
						if (!vm.CheckedSelections.Select(s => s.ID).Contains(edv.ID))
							vm.CheckedSelections.Add(edv);
					}
					else if (!check)
					{
						var existing = vm.CheckedSelections.FirstOrDefault(s => Equals(s.ID, edv.ID));
						if (existing != null)
							vm.CheckedSelections.Remove(existing);
					}
				}
			}
		}

		private void checkOrUncheckSelectedLayers(object sender, bool check)
		{
			var cb = sender as CheckBox;
			var vm = this.DataContext as ActivitiesViewModel;

			if (cb != null && vm != null)
			{
				var edv = cb.DataContext as ActivitiesViewModel.SelectionView;

				if (edv != null)
				{
					// Same spread rule as for groups, guarded by the layers' own InternalUpdating
					// flag.
					if (!vm.CheckedLayersInternalUpdating && vm.SelectedLayers.Contains(edv))
						foreach (var sl in vm.SelectedLayers)
							sl.IsChecked = check;

					if (check)
					{
						if (!vm.CheckedLayers.Select(l => l.ID).Contains(edv.ID))
							vm.CheckedLayers.Add(edv);
					}
					else if (!check)
					{
						// Removal is matched by ID, as for groups.
						var existing = vm.CheckedLayers.FirstOrDefault(l => Equals(l.ID, edv.ID));
						if (existing != null)
							vm.CheckedLayers.Remove(existing);
					}
				}
			}
		}
	}
}
