/*
 * Binds a post-processing scene's current activity to the UI. Choosing an activity stores it on
 * the scene, turns the activity's selections, layers and groups into the visible groups, elements
 * and nodes of the scene's post-process, and asks for a redraw. Each instance sends its own
 * property changes through one static event, and every other live instance re-raises them, so
 * bindings on all instances refresh together. The edit command opens a modal dialog whose
 * callbacks reapply the current activity and mark the project as needing to be saved. Dispose
 * detaches the instance from the static event.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows.Input;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using AtenaStudio.UserInterface;
using AtenaStudio.ObjectModel;
using RennoVex;
using AtenaStudio.Graphics;
using Xceed.Wpf.Toolkit.Core.Converters;

namespace AtenaStudio.ViewModel
{
	public class ActivityControlViewModel : ViewModelBase
	{
		// Static, so that there is exactly one instance shared by all view models.
		private static event PropertyChangedEventHandler propertyChanged;// Controls how data binding clients receive event notifications.

		private PostProcessScene scene;
		private PostProcess postProcess;

		private RelayCommand editActivitiesCommand;

		/// <summary>
		/// True only while this instance is broadcasting its own change through the static event.
		/// It makes the instance ignore events that arrive during that broadcast, including changes
		/// that receivers re-raise and send back, which stops the exchange from looping.
		/// </summary>
		private bool updatingOtherViewModels = false;
		
		public ActivityControlViewModel(PostProcessScene scene)
		{
			this.scene = scene;
			// The post-process is read once here and may be null, so every member that uses it
			// checks for null first.
			this.postProcess = this.scene.PostProcessObject;

			// Forward own changes to the other view models.
			PropertyChanged += (s, e) =>
			{
				if (propertyChanged != null)
				{
					updatingOtherViewModels = true;
					propertyChanged.Invoke(s, e);
					updatingOtherViewModels = false;
				}
			};

			// Receive changes from the other view models.
			propertyChanged += activityControlViewModel_propertyChanged;

			editActivitiesCommand = new RelayCommand(editActivitiesExecute, editActivitiesCanExecute);
		}

		/// <summary>
		/// Runs for every instance on each broadcast. Other instances turn the notification into
		/// their own PropertyChanged, which they broadcast in turn, relying on each sender's flag
		/// to stop the echo.
		/// </summary>
		private void activityControlViewModel_propertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Don't update other created viewmodels.
			if (sender != this && !updatingOtherViewModels)
			{
				OnPropertyChanged(e.PropertyName);
			}
		}

		#region Properties
		/// <summary>
		/// Always true, so editActivitiesCanExecute always enables the command.
		/// </summary>
		public bool HasModel { get { return true; } }
		public ObservableCollection<Activity> AvailableActivities { get { return Analysis.Current.ParentProject.Activities; } }
		public Activity CurrentActivity
		{
			get { return scene.CurrentActivity; }
			set
			{
				if (scene.CurrentActivity != value)
				{
					// No redraw when the activity is cleared.
					bool dontForceToRedraw = value == null;
					// Clearing the activity to null still updates visibility but skips the redraw.
					setCurrentActivity(value, dontForceToRedraw);
					OnPropertyChanged("CurrentActivity");
				}
			}
		}
		public ICommand EditActivitiesCommand { get { return editActivitiesCommand; } }
		public bool DrawFullModelOutline
		{
			get
			{
				// Without a post-process there is no outline to report or set, so the setter then
				// does nothing and raises no notification.
				if (postProcess == null)
				{
					return false;
				}
				return postProcess.DrawFullModelOutline;
			}
			set
			{
				if (postProcess != null && postProcess.DrawFullModelOutline != value)
				{
					postProcess.DrawFullModelOutline = value;
					scene.InvokeRedraw(true, false);
					OnPropertyChanged("DrawFullModelOutline");
				}
			}
		}
		/// <summary>
		/// Static, so it can run without a view model instance. postProcess is used in both
		/// branches without a null check, so it must not be null.
		/// </summary>
		public static void SetVisibleActivity(Activity activity, PostProcess postProcess, PostProcessScene scene)
		{
			if (activity != null)
			{
				// Selections and layers are merged into one list and handled the same way.
				var selections = new List<ObjectModel.Selection>();
				selections.AddRange(activity.Selections);
				selections.AddRange(activity.Layers);
				List<int> nodes;
				Dictionary<int, List<int>> elements;
				if (selections.Count == 0)
				{
					nodes = new List<int>();
					elements = new Dictionary<int, List<int>>();
				}
				else if (selections.Count == 1)
				{
					// With one selection, its own node list is passed on rather than a copy. The
					// element lists are copied so integration-point ids can be appended without
					// changing the selection.
					nodes = selections[0].SelectedNodes;
					elements = selections[0].SelectedElements.ToDictionary(kv => kv.Key, kv => new List<int>(kv.Value));
					if (selections[0].SelectedElementIps.Count > 0)
					{
						var elemnentIps = selections[0].SelectedElementIps;
						foreach (int elementID in elemnentIps.Keys)
						{
							foreach (int ipID in elemnentIps[elementID].Keys)
							{
								if (!elements.ContainsKey(elementID))
								{
									elements[elementID] = new List<int>();
								}
								elements[elementID].Add(ipID);
							}
						}
						// Appending can repeat an id already listed for the element, so each list
						// is de-duplicated. For example, [1,2] plus integration points 2 and 3
						// becomes [1,2,3].
						foreach (int elementID in elements.Keys.ToArray())
						{
							elements[elementID] = elements[elementID].Distinct().ToList();
						}
					}
				}
				else
				{
					// With several selections, the nodes are united without duplicates. Each
					// element collects the union of ids from SelectedElements and from the keys of
					// SelectedElementIps across all selections.
					nodes = selections.SelectMany(sel => sel.SelectedNodes).Distinct().ToList();
					var elems = new Dictionary<int, HashSet<int>>();
					foreach (var selection in selections)
					{
						foreach (int elementID in selection.SelectedElements.Keys)
						{
							HashSet<int> ips;
							if (!elems.TryGetValue(elementID, out ips))
							{
								elems[elementID] = ips = new HashSet<int>();
							}
							foreach (int ip in selection.SelectedElements[elementID])
							{
								ips.Add(ip);
							}
						}
						foreach (int elementID in selection.SelectedElementIps.Keys)
						{
							HashSet<int> ips;
							if (!elems.TryGetValue(elementID, out ips))
							{
								elems[elementID] = ips = new HashSet<int>();
							}
							foreach (int ip in selection.SelectedElementIps[elementID].Keys)
							{
								ips.Add(ip);
							}
						}
					}
					elements = new Dictionary<int, List<int>>();
					foreach (var key in elems.Keys)
					{
						elements[key] = elems[key].Distinct().ToList();
					}
				}

				if (activity.Groups.Count > 0)
				{
					// Each group is passed as its id paired with its ShowOnlyLines flag.
					var groups = activity.Groups
						.Select(g => new Tuple<int, bool>(g.Id, g.ShowOnlyLines))
						.ToList();
					postProcess.SetVisibleDomainGroups(groups);
				}
				else
				{
					postProcess.SetVisibleDomainGroups(null);
				}

				// Empty results become null, the same value that is sent for a cleared activity.
				postProcess.SetVisibleDomainElements(elements.Count > 0 ? elements : null);
				postProcess.SetVisibleDomainNodes(nodes.Count > 0 ? nodes : null);
			}
			else
			{
				postProcess.SetVisibleDomainGroups(null);
				postProcess.SetVisibleDomainElements(null);
				postProcess.SetVisibleDomainNodes(null);
			}
			// Plane annotations are marked for recalculation on every call, whatever changed.
			postProcess.NeedToRecalculatePlaneAnnotations = true;
		}
		/// <summary>
		/// Visibility is applied from CurrentActivity, which reads back the value just stored on
		/// the scene. With no post-process, only the redraw happens.
		/// </summary>
		private void setCurrentActivity(Activity activity, bool dontForceToRedraw)
		{
			scene.CurrentActivity = activity;
			if (postProcess != null)
				SetVisibleActivity(CurrentActivity, postProcess, scene);
			if (!dontForceToRedraw)
			{
				scene.InvokeRedraw(true, false);
			}
		}
		#endregion

		#region EditActivitiesCommand
		private void editActivitiesExecute(object param)
		{
			ActivitiesDialog dlg = new ActivitiesDialog();
			var vm = new ActivitiesViewModel(scene);
			vm.OnUpdateActivitiesList += () =>
			{
				// Current model has been changed: need to save.
				Analysis.Current.ParentProject.NeedToSave = true;
			};
			// By this point the dialog has already changed scene.CurrentActivity, so this
			// reapplies visibility from it and notifies bindings, which also broadcasts the change
			// to the other instances.
			vm.OnUpdateCurrentActivity += (bool dontForceToRedraw) =>
			{
				setCurrentActivity(scene.CurrentActivity, dontForceToRedraw);
				OnPropertyChanged(() => CurrentActivity);
				// Current model has been changed: need to save.
				Analysis.Current.ParentProject.NeedToSave = true;
			};
			dlg.DataContext = vm;
			// Blocks until the dialog closes.
			dlg.ShowDialog();
		}
		private bool editActivitiesCanExecute(object param)
		{
			return HasModel;
		}
		#endregion
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			// The static event holds a reference to every subscribed instance. Without this
			// removal, a disposed view model would stay alive and keep re-raising broadcasts.
			propertyChanged -= activityControlViewModel_propertyChanged;
		}
	}
}
