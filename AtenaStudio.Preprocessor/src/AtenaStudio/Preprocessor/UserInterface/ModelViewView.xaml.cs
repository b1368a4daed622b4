/*
 * A WPF user control that hosts a WinForms GL viewport and wires the toolbar and popups around it.
 * The viewport control is created only when its host is initialized, so anything that reads
 * ModelViewControl depends on that having run. The projection buttons take their command
 * parameters and icons from the inverted Z-axis setting: once at construction, and again on each
 * change event until Dispose unsubscribes. The conditions popup builds checkboxes for tasks and
 * intervals, and their commands edit the viewport settings' map from task id to visible interval
 * ids. After each edit the panel is rebuilt, condition properties are updated and every viewport
 * is redrawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Base;
using CALMENO.GeometryLibrary;
using System.Windows.Input;
using AtenaStudio.Preprocessor.ViewModel;
using Swordfish.WPF.Charts;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.AnalyticModel;

namespace AtenaStudio.Preprocessor.UserInterface
{
	public partial class ModelViewView: System.Windows.Controls.UserControl, IDisposable
	{
		/// <summary>
		/// Null until WindowsFormsHost_Initialized assigns it.
		/// </summary>
		public ModelViewControl ModelViewControl { get; private set; }

		/// <summary>
		/// Created in the constructor and shared by every task checkbox that
		/// refreshShowConditionsPanel builds; its parameter is the task id as an int.
		/// </summary>
		private RelayCommand _showConditionsInTaskCommand;
		/// <summary>
		/// Shared by every interval checkbox; its parameter is a Tuple of task id and interval id.
		/// </summary>
		private RelayCommand _showConditionsInIntervalCommand;

		public ModelViewView()
		{
			InitializeComponent();
			_showConditionsInIntervalCommand = new RelayCommand(showConditionsInIntervalExecute);
			_showConditionsInTaskCommand = new RelayCommand(showConditionsInTaskExecute);
			SharedSettingsObject.IsInvetedZAxisChanged += ProjectSettings_IsInvetedZAxisChanged;
			// Sets the initial button state from the current setting, since the change event only
			// fires on later changes.
			updateProjectionButtons();
		}

		private void updateProjectionButtons()
		{
			// With the axis inverted, the first four buttons are reordered, e.g. the first shows
			// Top instead of Front. Buttons 5 and 6 and images 5 and 6 are the same in both
			// branches. A missing key or a non-ImageSource resource leaves that image's Source
			// null through the "as" cast.
			if (AtenaStudio.Preprocessor.Settings.ProjectSettings.Instance.IsInvertedZAxis)
			{
				projection1.CommandParameter = CcPredefinedProjection.Top;
				projection2.CommandParameter = CcPredefinedProjection.Back;
				projection3.CommandParameter = CcPredefinedProjection.Front;
				projection4.CommandParameter = CcPredefinedProjection.Right;
				projection5.CommandParameter = CcPredefinedProjection.Left;
				projection6.CommandParameter = CcPredefinedProjection.Bottom;

				projectionImage1.Source = Application.Current.Resources["__Projection_1_InversedDrawingImage"] as ImageSource;
				projectionImage2.Source = Application.Current.Resources["__Projection_2_InversedDrawingImage"] as ImageSource;
				projectionImage3.Source = Application.Current.Resources["__Projection_3_InversedDrawingImage"] as ImageSource;
				projectionImage4.Source = Application.Current.Resources["__Projection_4_InversedDrawingImage"] as ImageSource;
				projectionImage5.Source = Application.Current.Resources["__Projection_5DrawingImage"] as ImageSource;
				projectionImage6.Source = Application.Current.Resources["__Projection_6DrawingImage"] as ImageSource;
				projectionImage7.Source = Application.Current.Resources["__Projection_7_InversedDrawingImage"] as ImageSource;
			}
			else
			{
				projection1.CommandParameter = CcPredefinedProjection.Front;
				projection2.CommandParameter = CcPredefinedProjection.Right;
				projection3.CommandParameter = CcPredefinedProjection.Top;
				projection4.CommandParameter = CcPredefinedProjection.Back;
				projection5.CommandParameter = CcPredefinedProjection.Left;
				projection6.CommandParameter = CcPredefinedProjection.Bottom;

				projectionImage1.Source = Application.Current.Resources["__Projection_1DrawingImage"] as ImageSource;
				projectionImage2.Source = Application.Current.Resources["__Projection_2DrawingImage"] as ImageSource;
				projectionImage3.Source = Application.Current.Resources["__Projection_3DrawingImage"] as ImageSource;
				projectionImage4.Source = Application.Current.Resources["__Projection_4DrawingImage"] as ImageSource;
				projectionImage5.Source = Application.Current.Resources["__Projection_5DrawingImage"] as ImageSource;
				projectionImage6.Source = Application.Current.Resources["__Projection_6DrawingImage"] as ImageSource;
				projectionImage7.Source = Application.Current.Resources["__Projection_7DrawingImage"] as ImageSource;
			}
		}

		private void ProjectSettings_IsInvetedZAxisChanged(object sender, EventArgs e)
		{
			// Open reads the settings on its worker thread: the buttons are set on their own.
			Dispatcher.Invoke(updateProjectionButtons);
		}

		/// <summary>
		/// Written by the right-button MouseDown handler and compared with the release point in
		/// modelViewControl_MouseClick.
		/// </summary>
		private System.Drawing.Point rightMouseDownLocation;

		/// <summary>
		/// The GL control takes the right button, so its release without a drag opens the context
		/// menu of the host; not while selecting, where a right click focuses the next entity under
		/// the cursor.
		/// </summary>
		private void modelViewControl_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Equality is exact, so any movement counts as a drag: down at (100,50) and up at
			// (100,50) opens the menu, but up at (101,50) does not.
			if (e.Button == System.Windows.Forms.MouseButtons.Right && e.Location == rightMouseDownLocation
				&& !(AtenaStudio.Graphics.Scene.ControlMode == AtenaStudio.Graphics.SceneControlMode.SelectPre && SelectionManager.Instance.CanFocusNextEntity()))
			{
				modelViewContextMenu.PlacementTarget = modelViewHost;
				// Copies this control's DataContext so the menu's bindings resolve against the
				// same view model.
				modelViewContextMenu.DataContext = DataContext;
				modelViewContextMenu.IsOpen = true;
			}
		}

		private void WindowsFormsHost_Initialized(object sender, EventArgs e)
		{
			// The control exists only from here on; the constructor does not create it.
			ModelViewControl = new ModelViewControl();
			ModelViewControl.MakeCurrent();
			(sender as System.Windows.Forms.Integration.WindowsFormsHost).Child = ModelViewControl;
			ModelViewControl.MouseClick += new System.Windows.Forms.MouseEventHandler(this.modelViewControl_MouseClick);
			// Records only right-button presses, so a left press cannot overwrite the point used
			// for the right-click test.
			ModelViewControl.MouseDown += (s, e) => { if (e.Button == System.Windows.Forms.MouseButtons.Right) rightMouseDownLocation = e.Location; };
			EnhancedFocusScope.SetIsEnhancedFocusScope(this, true);
		}

		private void WindowsFormsHost_Loaded(object sender, RoutedEventArgs e)
		{
		}

		public void CopyToClipboard(int width, int height)
		{
			// The frame is drawn at the GL control's size; it keeps the viewport's proportions,
			// scaled to the largest size within the one asked.
			var size = ModelViewControl.ClientSize;
			// Takes the smaller of the two ratios so both sides fit. Example: a client of 800x600
			// asked for 1000x1000 gives ratios 1.25 and 1.667, so scale 1.25 and a 1000x750 image.
			double scale = Math.Min((double)width / size.Width, (double)height / size.Height);
			var clone = ModelViewControl.TakeScreenshot((int)Math.Round(size.Width * scale), (int)Math.Round(size.Height * scale));

			var clipdata = new DataObject();
			clipdata.SetData(DataFormats.Bitmap, clone);
			// Passing true asks the clipboard to keep the data after the application exits.
			Clipboard.SetDataObject(clipdata, true);

			ChartUtilities.CloseClipboard();
		}

		private void ShowConditionsButton_Click(object sender, RoutedEventArgs e)
		{
			var toolbarViewModel = (DataContext as ModelViewViewModel).ToolbarViewModel;

			// When the popup has closed on its own but the flag is still on, a click only clears
			// the flag and does not reopen the popup. Otherwise the flag and the popup toggle
			// together.
			if(!showConditionsPopup.IsOpen && toolbarViewModel.ShowConditions)
			{
				toolbarViewModel.ShowConditions = false;
				return;
			}

			toolbarViewModel.ShowConditions = !toolbarViewModel.ShowConditions;
			showConditionsPopup.IsOpen = !showConditionsPopup.IsOpen;
			showConditionsPopup.Placement = PlacementMode.Mouse;
			// The interval list is offered only when at least one task exists.
			showIntervalConditionsButton.IsEnabled = DataCenter.Instance.AmTasks.Count > 0;
			showConditionsPopup.Focus();
			if (showConditionsPopup.IsOpen)
			{
				refreshShowConditionsPanel();
			}
			toolbarViewModel.RaisePropertyChanged(nameof(toolbarViewModel.ShowConditions), true);
		}

		/// <summary>
		/// Gives the tri-state value for a task's checkbox. It returns true when the task's entry
		/// has as many ids as the task has intervals, false when there is no entry or it is empty,
		/// and null (indeterminate) otherwise. Example: with 3 intervals, [1, 2] gives null. Only
		/// counts are compared, not the ids themselves.
		/// </summary>
		private bool? isCheckedTask(AmTask task)
		{
			ViewportSettings settings = ModelViewControl.PreScene.Settings;
			if (!settings.ShownConditionsInIntervals.ContainsKey(task.Id))
			{
				return false;
			}
			var visibleIntervals = settings.ShownConditionsInIntervals[task.Id];
			if (visibleIntervals.Count == task.Intervals.Count)
			{
				return true;
			}
			if (visibleIntervals.Count == 0)
			{
				return false;
			}
			return null;
		}

		/// <summary>
		/// True only when the task has an entry and that entry contains the interval's id.
		/// </summary>
		private bool isCheckedInterval(AmInterval interval)
		{
			ViewportSettings settings = ModelViewControl.PreScene.Settings;
			if (!settings.ShownConditionsInIntervals.ContainsKey(interval.Task.Id))
			{
				return false;
			}
			return settings.ShownConditionsInIntervals[interval.Task.Id].Contains(interval.Id);
		}

		private void refreshShowConditionsPanel()
		{
			// Rebuilt from scratch on every call, so each checkbox reflects the settings as they
			// are now.
			showIntervalConditionsPanel.Children.Clear();
			if (DataCenter.Instance.AmTasks.Count == 0)
			{
				return;
			}
			foreach (var task in DataCenter.Instance.AmTasks)
			{
				CheckBox taskCheckBox = new CheckBox
				{
					Content = task.Name,
					Command = _showConditionsInTaskCommand,
					CommandParameter = task.Id,
					Margin = new Thickness(4),
					IsChecked = isCheckedTask(task)
				};
				showIntervalConditionsPanel.Children.Add(taskCheckBox);
				// Only intervals with at least one load case get a checkbox, but every interval
				// still counts toward the "all shown" test in isCheckedTask.
				var intervalsWithConditions = task.Intervals.Where(i => i.IntervalLoadCases.Count > 0);
				foreach (var interval in intervalsWithConditions)
				{
					CheckBox intervalCheckBox = new CheckBox
					{
						Content = interval.Name,
						Command = _showConditionsInIntervalCommand,
						CommandParameter = new Tuple<int, int>(task.Id, interval.Id),
						Margin = new Thickness(12, 2, 2, 2),
						IsChecked = isCheckedInterval(interval)
					};
					showIntervalConditionsPanel.Children.Add(intervalCheckBox);
				}
			}
		}

		/// <summary>
		/// Cycles the task's state: no entry or a partial list becomes all interval ids, and a full
		/// list removes the entry. Example: with 3 intervals, [2] becomes [1, 2, 3], and a second
		/// click removes the entry.
		/// </summary>
		private void showConditionsInTaskExecute(object param)
		{
			int taskId = (int)param;
			AmTask task = DataCenter.Instance.AmTasks[taskId];
			ViewportSettings settings = ModelViewControl.PreScene.Settings;
			if (!settings.ShownConditionsInIntervals.ContainsKey(taskId))
			{
				// Selects every interval, including those without load cases, so the count matches
				// task.Intervals in isCheckedTask.
				settings.ShownConditionsInIntervals[taskId] = task.Intervals.Select(i => i.Id).ToList();
			}
			else if (settings.ShownConditionsInIntervals[taskId].Count == task.Intervals.Count)
			{
				settings.ShownConditionsInIntervals.Remove(taskId);
			}
			else
			{
				settings.ShownConditionsInIntervals[taskId] = task.Intervals.Select(i => i.Id).ToList();
			}
			// Rebuilding is needed because toggling a task changes the state its interval
			// checkboxes should show, and toggling an interval changes its task's checkbox.
			refreshShowConditionsPanel();
			(DataContext as ModelViewViewModel).PreScene.RenderingObject.UpdateAmConditionProperties();
			PreWindowManager.Instance.RedrawAllViewports(false, true);
		}

		/// <summary>
		/// Toggles one interval's id in the task's list, creating the list with just that id when
		/// the task has no entry.
		/// </summary>
		private void showConditionsInIntervalExecute(object param)
		{
			var taskIntervalId = param as Tuple<int, int>;
			AmTask task = DataCenter.Instance.AmTasks[taskIntervalId.Item1];
			AmInterval interval = task.Intervals.First(i => i.Id == taskIntervalId.Item2);
			ViewportSettings settings = ModelViewControl.PreScene.Settings;
			if (!settings.ShownConditionsInIntervals.ContainsKey(task.Id))
			{
				settings.ShownConditionsInIntervals[task.Id] = new List<int>() { interval.Id };
			}
			else if (settings.ShownConditionsInIntervals[task.Id].Contains(interval.Id))
			{
				// Removing the last id leaves an empty list instead of removing the key;
				// isCheckedTask treats both as unchecked.
				settings.ShownConditionsInIntervals[task.Id].Remove(interval.Id);
			}
			else
			{
				settings.ShownConditionsInIntervals[task.Id].Add(interval.Id);
			}
			refreshShowConditionsPanel();
			(DataContext as ModelViewViewModel).PreScene.RenderingObject.UpdateAmConditionProperties();
			PreWindowManager.Instance.RedrawAllViewports(false, true);
		}

		/// <summary>
		/// Uses the same toggle rule as the conditions button. It then notifies all four related
		/// flags so bindings that depend on any of them re-read their values.
		/// </summary>
		private void ShowFEMeshParamsButton_Click(object sender, RoutedEventArgs e)
		{
			var toolbarViewModel = (DataContext as ModelViewViewModel).ToolbarViewModel;

			if (!showFEMeshParamsPopup.IsOpen && toolbarViewModel.ShowFEMeshParams)
			{
				toolbarViewModel.ShowFEMeshParams = false;
				return;
			}

			showFEMeshParamsPopup.Focus();
			toolbarViewModel.ShowFEMeshParams = !toolbarViewModel.ShowFEMeshParams;
			showFEMeshParamsPopup.IsOpen = !showFEMeshParamsPopup.IsOpen;
			showFEMeshParamsPopup.Placement = PlacementMode.Mouse;
			toolbarViewModel.RaisePropertyChanged(nameof(toolbarViewModel.ShowFEMeshParams), true);
			toolbarViewModel.RaisePropertyChanged(nameof(toolbarViewModel.ShowElementTypes), true);
			toolbarViewModel.RaisePropertyChanged(nameof(toolbarViewModel.ShowLayers), true);
			toolbarViewModel.RaisePropertyChanged(nameof(toolbarViewModel.ShowMaterials), true);
		}

		private void ToolBar_Loaded(object sender, RoutedEventArgs e)
		{
			this.FixToolbarOverflow(this.toolBar);
		}

		/// <summary>
		/// Same pattern for the element-types popup, with the same four notifications.
		/// </summary>
		private void showElementTypesButton_Click(object sender, RoutedEventArgs e)
		{
			var toolbarViewModel = (DataContext as ModelViewViewModel).ToolbarViewModel;

			if (!showElementTypesPopup.IsOpen && toolbarViewModel.ShowElementTypes)
			{
				toolbarViewModel.ShowElementTypes = false;
				return;
			}

			toolbarViewModel.ShowElementTypes = !toolbarViewModel.ShowElementTypes;
			showElementTypesPopup.IsOpen = !showElementTypesPopup.IsOpen;
			showElementTypesPopup.Placement = PlacementMode.Mouse;
			showElementTypesPopup.Focus();
			toolbarViewModel.RaisePropertyChanged(nameof(toolbarViewModel.ShowFEMeshParams), true);
			toolbarViewModel.RaisePropertyChanged(nameof(toolbarViewModel.ShowElementTypes), true);
			toolbarViewModel.RaisePropertyChanged(nameof(toolbarViewModel.ShowLayers), true);
			toolbarViewModel.RaisePropertyChanged(nameof(toolbarViewModel.ShowMaterials), true);
		}

		public void Dispose()
		{
			// Removes the subscription made in the constructor; without this, the event source
			// keeps a reference to this control.
			SharedSettingsObject.IsInvetedZAxisChanged -= ProjectSettings_IsInvetedZAxisChanged;
		}
	}
}
