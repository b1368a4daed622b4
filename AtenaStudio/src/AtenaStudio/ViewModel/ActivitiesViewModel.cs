/*
 * Lets the user edit the project's activities in a dialog: add, copy or remove them, and choose
 * which element groups, selections and layers each one includes. Groups, selections and layers are
 * wrapped in GroupView and SelectionView rows. When the user ticks a row, a handler attached as
 * the row was created rewrites the matching list on the selected activity. Changing
 * SelectedActivity rebuilds all three row sets and loads their tick states from the new activity,
 * with the handlers muted meanwhile. SaveState snapshots every project activity and clears the add
 * and remove logs; RestoreState uses them to put the project back. Per-list text filters narrow
 * what is displayed by a case-insensitive substring match.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using AtenaStudio.Utils;
using AtenaStudio.ObjectModel;
using AtenaStudio.UserInterface;
using RennoVex;
using AtenaStudio.Graphics;

namespace AtenaStudio.ViewModel
{
    public class ActivitiesViewModel : DialogViewModel, ITextBoxController
    {
        /// <summary>
        /// Raised after the project's activity collection gains or loses an entry, and by
        /// RestoreState after it rebuilds the list.
        /// </summary>
        public event Action OnUpdateActivitiesList;
        /// <summary>
        /// Raised with true when the selected activity changes, and with false after Apply or OK
        /// has run.
        /// </summary>
        public event Action<bool> OnUpdateCurrentActivity;

        /// <summary>
        /// Its CurrentActivity is written every time SelectedActivity changes, so the scene follows
        /// the dialog's choice.
        /// </summary>
        private PostProcessScene scene;
        private PostProcess postProcess;

        private ObservableCollection<Activity> availableActivities;
        private Activity selectedActivity;

        /// <summary>
        /// The rows currently displayed after the group filter; a subset of AvailableGroups in the
        /// same order.
        /// </summary>
        private GroupView[] filteredGroups;
        /// <summary>
        /// Rows highlighted in the group list; after each filter change, only rows still in
        /// FilteredGroups are kept.
        /// </summary>
        private ObservableCollection<GroupView> selectedGroups;
        private List<GroupView> checkedGroups;

        private List<SelectionView> checkedSelections;
        private List<SelectionView> checkedLayers;

        /// <summary>
        /// True while tick states are loaded from the selected activity, so the row handlers do not
        /// write back into it mid-load.
        /// </summary>
        private bool updatingCheckStates = false;

        // Commands
        private RelayCommand addNewActivityCommand;
        private RelayCommand removeSelectedActivityCommand;
        private RelayCommand copySelectedActivityCommand;
        private RelayCommand selectAllCommand;
        private RelayCommand selectNoneCommand;
        private RelayCommand select1DCommand;
        private RelayCommand select2DCommand;
        private RelayCommand select3DCommand;
        private RelayCommand selectInversionCommand;
        private RelayCommand unselect1DCommand;
        private RelayCommand unselect2DCommand;
        private RelayCommand unselect3DCommand;
        private RelayCommand invertSelectedGroupsCommand;
        private RelayCommand invertSelectedSelectionsCommand;
        private RelayCommand invertSelectedLayersCommand;

        // Selection list
        private SelectionView[] filteredSelections;
        private ObservableCollection<SelectionView> selectedSelections;

        // Layer list
        private SelectionView[] filteredLayers;
        private ObservableCollection<SelectionView> selectedLayers;

        // Filter
        private string groupFilter;
        private string selectionFilter;
        private string layerFilter;
        /// <summary>
        /// Filled from every FilterableGroupColumns value, for choosing which column the group
        /// filter searches.
        /// </summary>
        private FilterableGroupColumns[] availableGroupColumns;
        private FilterableGroupColumns selectedGroupColumn;

        // Filter Commands
        private RelayCommand removeGroupFilterCommand;
        private RelayCommand removeSelectionFilterCommand;
        private RelayCommand removeLayerFilterCommand;

        /// <summary>
        /// Snapshot per activity ID taken by SaveState; revertActivity copies title and lists back
        /// from it.
        /// </summary>
        private Dictionary<int, Activity> backupActivities;
        private Activity backupCurrentActivity;
        /// <summary>
        /// Activities created since the last SaveState; RestoreState takes them out of the project
        /// again.
        /// </summary>
        private List<Activity> addedActivities;
        /// <summary>
        /// Activities deleted since the last SaveState; RestoreState puts them back into the
        /// project.
        /// </summary>
        private List<Activity> removedActivities;

        /// <summary>
        /// Set for the length of a bulk tick change on groups and readable through
        /// CheckedGroupsInternalUpdating; the two flags below do the same for selections and
        /// layers.
        /// </summary>
        private bool checkedGroupsInternalUpdating = false;
        private bool checkedSelectionsInternalUpdating = false; 
        private bool checkedLayersInternalUpdating = false;

        /// <summary>
        /// Columns the group filter can search; each maps to one GroupView text property in
        /// updateFilteredGroups.
        /// </summary>
        public enum FilterableGroupColumns
        {
            ID,
            Material,
            Dimension,
            Type,
            ClassName,
            GroupName
        }

        /// <summary>
        /// One row of the group list: it wraps an ElementGroup and holds the activity it was
        /// created for. ShowOnlyLines edits write both to the element group and to that activity's
        /// entry for the group.
        /// </summary>
        public class GroupView : INotifyPropertyChanged
        {
            private Activity activity;

            private bool isChecked;

            private ElementGroup elementGroup;

            public GroupView(ElementGroup elementGroup, Activity activity)
            {
                this.elementGroup = elementGroup;
                this.activity = activity;
            }

            public int ID => elementGroup.ID;
            public ElementGroup ElementGroup => elementGroup;

            public string Type => elementGroup.Type;
            public string ClassName => elementGroup.ClassName;

            public int Dimension => elementGroup.Dimension;
            /// <summary>
            /// Formats the dimension as text, e.g. Dimension 2 gives "2D", which is the text the
            /// Dimension filter searches.
            /// </summary>
            public string DimensionTitle => string.Format("{0}D", elementGroup.Dimension);

            public string MaterialName => elementGroup.MaterialName;

            public string GroupName => elementGroup.GroupName;

            public bool IsChecked
            {
                get => isChecked;
                set
                {
                    if (isChecked != value)
                    {
                        isChecked = value;
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChecked)));
                        // ShowOnlyLines is also announced, so anything bound to it re-reads it
                        // each time the tick changes.
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowOnlyLines)));
                    }
                }
            }

            public bool ShowOnlyLines
            {
                get => elementGroup.ShowOnlyLines;
                set
                {
                    if (elementGroup.ShowOnlyLines != value)
                    {
                        elementGroup.ShowOnlyLines = value;
                        // The activity may be null; a group the activity does not contain only has
                        // its element group flag changed.
                        ActivityGroup actGrp = activity?.Groups.FirstOrDefault(g => g.Id == elementGroup.ID);
                        if (actGrp != null)
                        {
                            // Assigns a fresh list in which the entry just found (compared by
                            // reference) is replaced by a new ActivityGroup carrying the new flag.
                            // The order and other entries are unchanged.
                            activity.Groups = activity.Groups.Select(g => g == actGrp ? new ActivityGroup(g.Id, value) : g).ToList();
                        }
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ShowOnlyLines)));
                    }
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }

        /// <summary>
        /// One row of the selection list or the layer list; the same type serves both and holds
        /// only a tick state over a Selection.
        /// </summary>
        public class SelectionView : INotifyPropertyChanged
        {
            private bool isChecked;
            private Selection selection;

            public SelectionView(Selection selection)
            {
                this.selection = selection;
            }

            public Selection Selection => selection;
            public string Name => selection.Name;
            public int ID => selection.ID;
            public SelectionOrigins Origin => selection.Origin;

            public bool IsChecked
            {
                get => isChecked;
                set
                {
                    if (isChecked != value)
                    {
                        isChecked = value;
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsChecked)));
                    }
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }

        /// <summary>
        /// Builds commands and empty collections, loads the activity list and column choices,
        /// selects the scene's current activity, then snapshots the state. SaveState runs last so
        /// the snapshot reflects the project as the dialog opens.
        /// </summary>
        public ActivitiesViewModel(PostProcessScene scene)
        {
            this.scene = scene;
            postProcess = scene.PostProcessObject;

            addNewActivityCommand = new RelayCommand(addNewActivityExecute);
            copySelectedActivityCommand = new RelayCommand(copySelectedActivityExecute);
            // Every editing command shares selectedActivityCanChange as its CanExecute, so they
            // are disabled when no activity is selected or it is not changeable.
            removeSelectedActivityCommand = new RelayCommand(removeSelectedActivityExecute, selectedActivityCanChange);
            selectAllCommand = new RelayCommand(selectAllExecute, selectedActivityCanChange);
            selectNoneCommand = new RelayCommand(selectNoneExecute, selectedActivityCanChange);
            select1DCommand = new RelayCommand(select1DExecute, selectedActivityCanChange);
            select2DCommand = new RelayCommand(select2DExecute, selectedActivityCanChange);
            select3DCommand = new RelayCommand(select3DExecute, selectedActivityCanChange);
            unselect1DCommand = new RelayCommand(unselect1DExecute, selectedActivityCanChange);
            unselect2DCommand = new RelayCommand(unselect2DExecute, selectedActivityCanChange);
            unselect3DCommand = new RelayCommand(unselect3DExecute, selectedActivityCanChange);
            selectInversionCommand = new RelayCommand(selectInversionExecute, selectedActivityCanChange);
            invertSelectedGroupsCommand = new RelayCommand(invertSelectedGroupsExecute, selectedActivityCanChange);
            invertSelectedSelectionsCommand = new RelayCommand(invertSelectedSelectionsExecute, selectedActivityCanChange);
            invertSelectedLayersCommand = new RelayCommand(invertSelectedLayersExecute, selectedActivityCanChange);

            removeGroupFilterCommand = new RelayCommand(removeGroupFilterExecute, removeGroupFilterCanExecute);
            removeSelectionFilterCommand = new RelayCommand(removeSelectionFilterExecute, removeSelectionFilterCanExecute);
            removeLayerFilterCommand = new RelayCommand(removeLayerFilterExecute, removeLayerFilterCanExecute);

            checkedGroups = new List<GroupView>();
            checkedSelections = new List<SelectionView>();
            checkedLayers = new List<SelectionView>();

            selectedGroups = new ObservableCollection<GroupView>();
            selectedSelections = new ObservableCollection<SelectionView>();
            selectedLayers = new ObservableCollection<SelectionView>();

            setupAvailableActivities();
            setupAvailableGroupColumns();
            // selectedActivity is still null here, so the setter's revertActivity(null) returns
            // early; this matters because backupActivities does not exist until SaveState.
            SelectedActivity = scene.CurrentActivity;
            // Material differs from the default ID value, so this assignment runs the setter and
            // applies the column choice.
            SelectedGroupColumn = FilterableGroupColumns.Material;

            SaveState();
        }

        public ObservableCollection<GroupView> SelectedGroups
        {
            get => selectedGroups;
        }

        public bool CheckedGroupsInternalUpdating => checkedGroupsInternalUpdating;

        public bool CheckedSelectionsInternalUpdating => checkedSelectionsInternalUpdating;

        public bool CheckedLayersInternalUpdating => checkedLayersInternalUpdating;

        public ObservableCollection<SelectionView> SelectedSelections
        {
            get => selectedSelections;
        }

        public ObservableCollection<SelectionView> SelectedLayers
        {
            get => selectedLayers;
        }

        public ObservableCollection<Activity> AvailableActivities
        {
            get => availableActivities;
            set
            {
                if (availableActivities != value)
                {
                    availableActivities = value;
                    OnPropertyChanged(nameof(AvailableActivities));
                }
            }
        }

        /// <summary>
        /// A real change of activity first reverts the outgoing one to its snapshot, dropping its
        /// unapplied edits. It then rebuilds the rows for the new activity, reapplies the filters,
        /// loads the tick states and tells the scene.
        /// </summary>
        public Activity SelectedActivity
        {
            get => selectedActivity;
            set
            {
                if (selectedActivity != value)
                {
                    revertActivity(selectedActivity);
                    selectedActivity = value;
                    // The setup calls must come first: they create new row objects whose handlers
                    // and GroupView.activity refer to the new activity, and the filter and check
                    // steps read those rows.
                    setupAvailableGroups();
                    setupAvailableSelections();
                    setupAvailableLayers();
                    updateFilteredGroups();
                    updateFilteredSelections();
                    updateFilteredLayers();
                    // Ticks are loaded last, after filtering, with write-back muted inside these
                    // methods.
                    checkGroupsInSelectedActivity();
                    checkSelectionsInSelectedActivity();
                    checkLayersInSelectedActivity();
                    scene.CurrentActivity = selectedActivity;

                    OnUpdateCurrentActivity?.Invoke(true);
                    OnPropertyChanged(nameof(SelectedActivity));
                }
            }
        }

        // All available groups
        public GroupView[] AvailableGroups { get; private set; }

        // Displayed groups
        public GroupView[] FilteredGroups
        {
            get => filteredGroups;
            set
            {
                if (filteredGroups != value)
                {
                    filteredGroups = value;
                    OnPropertyChanged(nameof(FilteredGroups));
                }
            }
        }

        // All available selections
        public SelectionView[] AvailableSelections { get; private set; }

        // Displayed selections
        public SelectionView[] FilteredSelections
        {
            get => filteredSelections;
            set
            {
                if (filteredSelections != value)
                {
                    filteredSelections = value;
                    OnPropertyChanged(nameof(FilteredSelections));
                }
            }
        }

        // All available layers
        public SelectionView[] AvailableLayers { get; private set; }

        // Displayed layers
        public SelectionView[] FilteredLayers
        {
            get => filteredLayers;
            set
            {
                if (filteredLayers != value)
                {
                    filteredLayers = value;
                    OnPropertyChanged(nameof(FilteredLayers));
                }
            }
        }

        public FilterableGroupColumns[] AvailableGroupColumns
        {
            get => availableGroupColumns;
            set
            {
                if (availableGroupColumns != value)
                {
                    availableGroupColumns = value;
                    OnPropertyChanged(nameof(AvailableGroupColumns));
                }
            }
        }

        public FilterableGroupColumns SelectedGroupColumn
        {
            get => selectedGroupColumn;
            set
            {
                if (selectedGroupColumn != value)
                {
                    selectedGroupColumn = value;
                    updateFilteredGroups();
                    OnPropertyChanged(nameof(SelectedGroupColumn));
                }
            }
        }

        public string GroupFilter
        {
            get => groupFilter;
            set
            {
                if (groupFilter != value)
                {
                    groupFilter = value;
                    updateFilteredGroups();
                    OnPropertyChanged(nameof(GroupFilter));
                }
            }
        }

        public string SelectionFilter
        {
            get => selectionFilter;
            set
            {
                if (selectionFilter != value)
                {
                    selectionFilter = value;
                    updateFilteredSelections();
                    OnPropertyChanged(nameof(SelectionFilter));
                }
            }
        }

        public string LayerFilter
        {
            get => layerFilter;
            set
            {
                if (layerFilter != value)
                {
                    layerFilter = value;
                    updateFilteredLayers();
                    OnPropertyChanged(nameof(LayerFilter));
                }
            }
        }

        /// <summary>
        /// Computed on each read: the selection list is collapsed when the project has no
        /// selections at all, regardless of the filter.
        /// </summary>
        public Visibility SelectionListVisibility
        {
            get
            {
                if (AvailableSelections.Length == 0)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        public Visibility LayerListVisibility
        {
            get
            {
                if (AvailableLayers.Length == 0)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        public List<GroupView> CheckedGroups
        {
            get => checkedGroups;
        }

        public List<SelectionView> CheckedSelections
        {
            get => checkedSelections;
        }

        public List<SelectionView> CheckedLayers
        {
            get => checkedLayers;
        }

        public ICommand AddNewActivityCommand => addNewActivityCommand;
        public ICommand CopySelectedActivityCommand => copySelectedActivityCommand;
        public ICommand RemoveSelectedActivityCommand => removeSelectedActivityCommand;
        public ICommand SelectAllCommand => selectAllCommand;
        public ICommand SelectNoneCommand => selectNoneCommand;
        public ICommand Select1DCommand => select1DCommand;
        public ICommand Select2DCommand => select2DCommand;
        public ICommand Select3DCommand => select3DCommand;
        public ICommand SelectInversionCommand => selectInversionCommand;
        public ICommand Unselect1DCommand => unselect1DCommand;
        public ICommand Unselect2DCommand => unselect2DCommand;
        public ICommand Unselect3DCommand => unselect3DCommand;
        public ICommand InvertSelectedGroupsCommand => invertSelectedGroupsCommand;
        public ICommand InvertSelectedSelectionsCommand => invertSelectedSelectionsCommand;
        public ICommand InvertSelectedLayersCommand => invertSelectedLayersCommand;

        public event SelectAllEventHandler SelectAllTextInTextBox;

        public ICommand RemoveGroupFilterCommand => removeGroupFilterCommand;
        public ICommand RemoveSelectionFilterCommand => removeSelectionFilterCommand;
        public ICommand RemoveLayerFilterCommand => removeLayerFilterCommand;


        /// <summary>
        /// Copies each project activity's title and the contents of its group, selection and layer
        /// lists into a new Activity keyed by ID. It also starts empty add and remove logs and
        /// remembers which activity is selected.
        /// </summary>
        protected override void SaveState()
        {
            backupActivities = new Dictionary<int, Activity>();
            foreach (Activity activity in Analysis.Current.ParentProject.Activities)
            {
                backupActivities[activity.ID] = new Activity(activity.CanChange)
                {
                    Title = activity.Title,
                    Groups = activity.Groups.ToList(),
                    Selections = activity.Selections.ToList(),
                    Layers = activity.Layers.ToList()
                };
            }

            addedActivities = new List<Activity>();
            removedActivities = new List<Activity>();
            backupCurrentActivity = SelectedActivity;
        }

        /// <summary>
        /// Reverts every listed activity, removes activities added since the snapshot, re-adds
        /// removed ones, rebuilds the activity list and reselects the remembered activity. The list
        /// is rebuilt before reselecting so that an activity which had been removed is available
        /// again.
        /// </summary>
        protected override void RestoreState()
        {
            foreach (Activity activity in AvailableActivities)
            {
                revertActivity(activity);
            }
            foreach (Activity activity in addedActivities)
            {
                Analysis.Current.ParentProject.Activities.Remove(activity);
            }
            addedActivities.Clear();
            foreach (Activity activity in removedActivities)
            {
                Analysis.Current.ParentProject.Activities.Add(activity);
            }
            removedActivities.Clear();

            setupAvailableActivities();
            SelectedActivity = backupCurrentActivity;
            OnUpdateActivitiesList?.Invoke();
        }

        /// <summary>
        /// Reports a change unconditionally, whatever has or has not been edited.
        /// </summary>
        protected override bool StateHasChanged()
        {
            return true;
        }

        protected override void ApplyExecute()
        {
            base.ApplyExecute();
            OnUpdateCurrentActivity?.Invoke(false);
        }

        protected override void OKExecute()
        {
            base.OKExecute();
            OnUpdateCurrentActivity?.Invoke(false);
        }

        /// <summary>
        /// Copies the snapshot's title and lists back onto the activity. An activity with no
        /// snapshot, such as one created after SaveState, is recorded under its ID as it currently
        /// is, so later lookups find it.
        /// </summary>
        private void revertActivity(Activity activity)
        {
            if (activity == null)
            {
                return;
            }

            if (backupActivities.TryGetValue(activity.ID, out Activity backupActivity))
            {
                activity.Title = backupActivity.Title;
                activity.Groups = backupActivity.Groups;
                activity.Selections = backupActivity.Selections;
                activity.Layers = backupActivity.Layers;
            }
            else
            {
                backupActivities[activity.ID] = activity;
            }
        }

        private void setupAvailableActivities()
        {
            AvailableActivities = new ObservableCollection<Activity>(Analysis.Current.ParentProject.Activities);
        }

        /// <summary>
        /// Creates a new row for every element group, bound to the activity selected at that
        /// moment; earlier rows and their highlights are dropped.
        /// </summary>
        private void setupAvailableGroups()
        {
            AvailableGroups = postProcess.GetAllElementGroups().Select(g => createGroupViewFor(g)).ToArray();
        }

        /// <summary>
        /// Does nothing until groups exist. An empty filter shows every group. Otherwise only
        /// groups whose chosen column text, lower-cased, contains the lower-cased filter are shown.
        /// E.g. ID filter "1" matches IDs 1, 10 and 21, and Dimension filter "2d" matches "2D".
        /// </summary>
        private void updateFilteredGroups()
        {
            if (AvailableGroups == null)
            {
                return;
            }
            // Unlike the selection and layer filters, whitespace-only text is applied here as a
            // real filter.
            if (string.IsNullOrEmpty(GroupFilter))
            {
                FilteredGroups = AvailableGroups.ToArray();
            }
            else
            {
                string filterToLower = GroupFilter.ToLower();
                switch (SelectedGroupColumn)
                {
                    case FilterableGroupColumns.ID:
                        FilteredGroups = AvailableGroups.Where(g => g.ID.ToString().ToLower().Contains(filterToLower)).ToArray();
                        break;
                    case FilterableGroupColumns.Material:
                        FilteredGroups = AvailableGroups.Where(g => g.MaterialName.ToLower().Contains(filterToLower)).ToArray();
                        break;
                    case FilterableGroupColumns.Dimension:
                        FilteredGroups = AvailableGroups.Where(g => g.DimensionTitle.ToLower().Contains(filterToLower)).ToArray();
                        break;
                    case FilterableGroupColumns.Type:
                        FilteredGroups = AvailableGroups.Where(g => g.Type.ToLower().Contains(filterToLower)).ToArray();
                        break;
                    case FilterableGroupColumns.GroupName:
                        FilteredGroups = AvailableGroups.Where(g => g.GroupName.ToLower().Contains(filterToLower)).ToArray();
                        break;
                    case FilterableGroupColumns.ClassName:
                        FilteredGroups = AvailableGroups.Where(g => g.ClassName.ToLower().Contains(filterToLower)).ToArray();
                        break;
                }
            }
            // Builds a new collection keeping only highlighted rows still displayed, compared by
            // reference, and announces it so bindings pick up the replacement.
            selectedGroups = new ObservableCollection<GroupView>(selectedGroups.Where(g => FilteredGroups.Contains(g)));
            OnPropertyChanged(nameof(SelectedGroups));
        }

        private void setupAvailableSelections()
        {
            // Selections are listed grouped by their Origin.
            AvailableSelections = Analysis.Current.ParentProject.Selections.OrderBy(s => s.Origin)
                                                                           .Select(s => createSelectionViewForSelection(s)).ToArray();
        }

        /// <summary>
        /// Empty or whitespace-only filter shows all selections; otherwise a case-insensitive
        /// substring match on Name decides.
        /// </summary>
        private void updateFilteredSelections()
        {
            if (AvailableSelections == null)
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(SelectionFilter))
            {
                FilteredSelections = AvailableSelections.ToArray();
            }
            else
            {
                string filterToLower = SelectionFilter.ToLower();
                FilteredSelections = AvailableSelections.Where(s => s.Name.ToLower().Contains(filterToLower)).ToArray();
            }
            selectedSelections = new ObservableCollection<SelectionView>(selectedSelections.Where(g => FilteredSelections.Contains(g)));
            OnPropertyChanged(nameof(SelectedSelections));
        }

        private void setupAvailableLayers()
        {
            AvailableLayers = Analysis.Current.ParentProject.Layers.Select(l => createSelectionViewForLayer(l)).ToArray();
        }

        /// <summary>
        /// Same rule as the selection filter, applied to layer names, and then the layer highlights
        /// are trimmed to the displayed rows.
        /// </summary>
        private void updateFilteredLayers()
        {
            if (AvailableLayers == null)
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(LayerFilter))
            {
                FilteredLayers = AvailableLayers.ToArray();
            }
            else
            {
                string filterToLower = LayerFilter.ToLower();
                FilteredLayers = AvailableLayers.Where(l => l.Name.ToLower().Contains(filterToLower)).ToArray();
            }
            selectedLayers = new ObservableCollection<SelectionView>(selectedLayers.Where(g => FilteredLayers.Contains(g)));
            OnPropertyChanged(nameof(SelectedLayers));
        }

        private void setupAvailableGroupColumns()
        {
            AvailableGroupColumns = HelperFunctions.GetValuesOfEnum<FilterableGroupColumns>().ToArray();
        }

        /// <summary>
        /// With no activity, or one without a group list, every row is unticked and its line flag
        /// cleared. Otherwise a row is ticked exactly when the activity has an entry with the same
        /// ID, and it takes that entry's ShowOnlyLines.
        /// </summary>
        private void checkGroupsInSelectedActivity()
        {
            if (AvailableGroups == null)
            {
                return;
            }

            // Needed because each IsChecked change fires the row handler. Without it, loading an
            // activity with groups 3 and 7 would tick row 3 and write Groups = [3] first, so row 7
            // would no longer be found and would end unticked.
            updatingCheckStates = true;
            if (selectedActivity == null || selectedActivity.Groups == null)
            {
                foreach (GroupView gv in AvailableGroups)
                {
                    gv.IsChecked = false;
                    gv.ShowOnlyLines = false;
                }
            }
            else
            {
                foreach (GroupView gv in AvailableGroups)
                {
                    ActivityGroup actGrp = selectedActivity.Groups.FirstOrDefault(g => g.Id == gv.ID);

                    if (actGrp != null)
                    {
                        gv.IsChecked = true;
                        // Copies the per-activity flag onto the shared element group; the
                        // ShowOnlyLines setter also rewrites the activity's entry with the same
                        // value.
                        gv.ShowOnlyLines = actGrp.ShowOnlyLines;
                    }
                    else
                    {
                        gv.IsChecked = false;
                        gv.ShowOnlyLines = false;
                    }
                }
            }
            updatingCheckStates = false;
        }

        /// <summary>
        /// A selection row is ticked exactly when the activity's Selections list contains its
        /// Selection; with no activity or no list, every row is unticked.
        /// </summary>
        private void checkSelectionsInSelectedActivity()
        {
            if (AvailableSelections == null)
            {
                return;
            }

            updatingCheckStates = true;
            if (selectedActivity == null || selectedActivity.Selections == null)
            {
                foreach (SelectionView sv in AvailableSelections)
                {
                    sv.IsChecked = false;
                }
            }
            else
            {
                foreach (SelectionView sv in AvailableSelections)
                {
                    sv.IsChecked = selectedActivity.Selections.Contains(sv.Selection);
                }
            }
            updatingCheckStates = false;
        }

        /// <summary>
        /// Same as checkSelectionsInSelectedActivity, using the activity's Layers list and the
        /// layer rows.
        /// </summary>
        private void checkLayersInSelectedActivity()
        {
            if (AvailableLayers == null)
            {
                return;
            }

            updatingCheckStates = true;
            if (selectedActivity == null || selectedActivity.Layers == null)
            {
                foreach (SelectionView sv in AvailableLayers)
                {
                    sv.IsChecked = false;
                }
            }
            else
            {
                foreach (SelectionView sv in AvailableLayers)
                {
                    sv.IsChecked = selectedActivity.Layers.Contains(sv.Selection);
                }
            }
            updatingCheckStates = false;
        }

        /// <summary>
        /// The handler reacts only to IsChecked and only outside a load. It rebuilds the whole
        /// Groups list from every ticked row in AvailableGroups, filtered out or not, each with its
        /// current ShowOnlyLines.
        /// </summary>
        private GroupView createGroupViewFor(ElementGroup group)
        {
            GroupView newGroupView = new GroupView(group, SelectedActivity);
            newGroupView.PropertyChanged += (s, e) =>
            {
                if (!updatingCheckStates && e.PropertyName == nameof(GroupView.IsChecked) && selectedActivity != null)
                {
                    selectedActivity.Groups = AvailableGroups.Where(g => g.IsChecked)
                                                             .Select(g => new ActivityGroup(g.ID, g.ShowOnlyLines))
                                                             .ToList();
                }
            };
            return newGroupView;
        }

        /// <summary>
        /// On a tick change the selected activity's Selections becomes the Selection of every
        /// ticked selection row, in list order.
        /// </summary>
        private SelectionView createSelectionViewForSelection(Selection selection)
        {
            SelectionView newSelectionView = new SelectionView(selection);
            newSelectionView.PropertyChanged += (s, e) =>
            {
                if (!updatingCheckStates && e.PropertyName == nameof(SelectionView.IsChecked) && selectedActivity != null)
                {
                    selectedActivity.Selections = AvailableSelections.Where(g => g.IsChecked)
                                                                     .Select(g => g.Selection)
                                                                     .ToList();
                }
            };
            return newSelectionView;
        }

        /// <summary>
        /// On a tick change the selected activity's Layers becomes the Selection of every ticked
        /// layer row, in list order.
        /// </summary>
        private SelectionView createSelectionViewForLayer(Selection layer)
        {
            SelectionView newSelectionView = new SelectionView(layer);
            newSelectionView.PropertyChanged += (s, e) =>
            {
                if (!updatingCheckStates && e.PropertyName == nameof(SelectionView.IsChecked) && selectedActivity != null)
                {
                    selectedActivity.Layers = AvailableLayers.Where(g => g.IsChecked)
                                                             .Select(g => g.Selection)
                                                             .ToList();
                }
            };
            return newSelectionView;
        }

        /// <summary>
        /// Adds the activity to the project, announces it, lists it and selects it (which reverts
        /// the previous one), then logs it for RestoreState. Its title is "Activity " followed by
        /// the number the helper returns for the existing titles.
        /// </summary>
        private void addNewActivityExecute(object param)
        {
            Activity newActivity = new Activity(true);
            newActivity.Title = "Activity " + HelperFunctions.GetNextNumberFromListOfNumberedTitles(AvailableActivities.Select(act => act.Title)).ToString();
            Analysis.Current.ParentProject.Activities.Add(newActivity);
            OnUpdateActivitiesList?.Invoke();
            AvailableActivities.Add(newActivity);
            SelectedActivity = newActivity;
            addedActivities.Add(newActivity);
            // Raised after the new activity is selected, so the title box can have all its text
            // selected for immediate renaming.
            SelectAllTextInTextBox?.Invoke(this);
        }

        private void copySelectedActivityExecute(object param)
        {
            // The copy is titled, added, selected and logged exactly like a new activity.
            Activity copiedActivity = new Activity(SelectedActivity, true);
            copiedActivity.Title = "Activity " + HelperFunctions.GetNextNumberFromListOfNumberedTitles(AvailableActivities.Select(act => act.Title)).ToString();
            Analysis.Current.ParentProject.Activities.Add(copiedActivity);
            OnUpdateActivitiesList?.Invoke();
            AvailableActivities.Add(copiedActivity);
            SelectedActivity = copiedActivity;
            addedActivities.Add(copiedActivity);
            SelectAllTextInTextBox?.Invoke(this);
        }

        private void removeSelectedActivityExecute(object param)
        {
            // Rechecked here so a direct call also does nothing for a missing or unchangeable
            // activity.
            if (selectedActivityCanChange(param))
            {
                Activity removedActivity = SelectedActivity;
                Analysis.Current.ParentProject.Activities.Remove(removedActivity);
                OnUpdateActivitiesList?.Invoke();
                AvailableActivities.Remove(removedActivity);
                removedActivities.Add(removedActivity);
                // The first remaining activity becomes selected; with none left, null is selected,
                // and every row is then loaded unticked.
                if (AvailableActivities.Count > 0)
                {
                    SelectedActivity = AvailableActivities[0];
                }
                else
                {
                    SelectedActivity = null;
                }
            }
        }

        /// <summary>
        /// The parameter is optional so the method serves both as a RelayCommand CanExecute and as
        /// a plain guard call.
        /// </summary>
        private bool selectedActivityCanChange(object param = null)
        {
            return SelectedActivity != null && SelectedActivity.CanChange;
        }

        /// <summary>
        /// Sets each displayed row's tick to the predicate's result; rows hidden by the filter keep
        /// their state. Each actual change fires the row handler, which rebuilds the activity's
        /// Groups list.
        /// </summary>
        private void selectAllGroupsWhere(Predicate<GroupView> predicate)
        {
            checkedGroupsInternalUpdating = true;

            foreach (GroupView groupView in FilteredGroups)
            {
                groupView.IsChecked = predicate(groupView);
            }

            checkedGroupsInternalUpdating = false;
        }

        private void selectAllExecute(object param)
        {
            if (selectedActivityCanChange())
            {
                selectAllGroupsWhere(g => true);
            }
        }

        private void selectNoneExecute(object param)
        {
            if (selectedActivityCanChange())
            {
                selectAllGroupsWhere(g => false);
            }
        }

        private void select1DExecute(object param)
        {
            if (selectedActivityCanChange())
            {
                // Adds 1D rows to the current ticks. E.g. a ticked 3D row stays ticked, an
                // unticked 1D row becomes ticked and an unticked 2D row stays unticked; 2D and 3D
                // below work the same way.
                selectAllGroupsWhere(g => g.IsChecked || g.Dimension == 1);
            }
        }

        private void select2DExecute(object param)
        {
            if (selectedActivityCanChange())
            {
                selectAllGroupsWhere(g => g.IsChecked || g.Dimension == 2);
            }
        }

        private void select3DExecute(object param)
        {
            if (selectedActivityCanChange())
            {
                selectAllGroupsWhere(g => g.IsChecked || g.Dimension == 3);
            }
        }

        private void unselect1DExecute(object param)
        {
            if (selectedActivityCanChange())
            {
                // Removes 1D rows from the ticks and leaves others as they are: a ticked 1D row is
                // unticked, a ticked 2D row stays ticked and unticked rows stay unticked.
                selectAllGroupsWhere((g) => g.IsChecked && g.Dimension != 1);
            }
        }

        private void unselect2DExecute(object param)
        {
            if (selectedActivityCanChange())
            {
                selectAllGroupsWhere((g) => g.IsChecked && g.Dimension != 2);
            }
        }

        private void unselect3DExecute(object param)
        {
            if (selectedActivityCanChange())
            {
                selectAllGroupsWhere((g) => g.IsChecked && g.Dimension != 3);
            }
        }

        private void selectInversionExecute(object param)
        {
            if (selectedActivityCanChange())
            {
                // Flips every displayed row; rows hidden by the filter are not touched.
                selectAllGroupsWhere((g) => !g.IsChecked);
            }
        }

        /// <summary>
        /// Flips only the highlighted rows, which updateFilteredGroups keeps limited to displayed
        /// ones.
        /// </summary>
        private void invertSelectedGroupsExecute(object param)
        {
            if (selectedActivityCanChange())
            {
                checkedGroupsInternalUpdating = true;

                foreach (GroupView groupView in SelectedGroups)
                {
                    groupView.IsChecked = !groupView.IsChecked;
                }

                checkedGroupsInternalUpdating = false;
            }
        }

        /// <summary>
        /// Flips the highlighted selection rows; each change rewrites the activity's Selections
        /// through the row handler.
        /// </summary>
        private void invertSelectedSelectionsExecute(object param)
        {
            if (selectedActivityCanChange())
            {
                checkedSelectionsInternalUpdating = true;

                foreach (SelectionView selection in SelectedSelections)
                {
                    selection.IsChecked = !selection.IsChecked;
                }

                checkedSelectionsInternalUpdating = false;
            }
        }

        /// <summary>
        /// Flips the highlighted layer rows; each change rewrites the activity's Layers through the
        /// row handler.
        /// </summary>
        private void invertSelectedLayersExecute(object param)
        {
            if (selectedActivityCanChange())
            {
                checkedLayersInternalUpdating = true;

                foreach (SelectionView selection in SelectedLayers)
                {
                    selection.IsChecked = !selection.IsChecked;
                }

                checkedLayersInternalUpdating = false;
            }
        }

        /// <summary>
        /// The setter refreshes only when the value changes; the explicit call also refreshes when
        /// it does not.
        /// </summary>
        private void removeGroupFilterExecute(object param)
        {
            GroupFilter = string.Empty;
            updateFilteredGroups();
        }

        /// <summary>
        /// Enabled only while there is filter text to clear and the selected activity can be
        /// changed.
        /// </summary>
        private bool removeGroupFilterCanExecute(object param)
        {
            return GroupFilter != null && GroupFilter.Length > 0 && selectedActivityCanChange();
        }

        private void removeSelectionFilterExecute(object param)
        {
            SelectionFilter = string.Empty;
            updateFilteredSelections();
        }

        /// <summary>
        /// Same rule as the group filter: filter text present and a changeable activity selected.
        /// </summary>
        private bool removeSelectionFilterCanExecute(object param)
        {
            return SelectionFilter != null && SelectionFilter.Length > 0 && selectedActivityCanChange();
        }

        private void removeLayerFilterExecute(object param)
        {
            LayerFilter = string.Empty;
            updateFilteredSelections();
        }

        /// <summary>
        /// Same rule for the layer filter.
        /// </summary>
        private bool removeLayerFilterCanExecute(object param)
        {
            return LayerFilter != null && LayerFilter.Length > 0 && selectedActivityCanChange();
        }
    }
}
