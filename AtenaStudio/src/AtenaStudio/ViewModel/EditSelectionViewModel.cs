/*
 * Backs a dialog that edits three selection lists taken from a PostProcess: node IDs, elements
 * keyed by group, and element IPs keyed by group and element. The constructor copies the current
 * selections into observable collections, and their change events re-raise the matching count
 * properties. The Get methods rebuild the same list, dictionary and nested-dictionary shapes for
 * the caller. Add and remove commands work on one entry, a whole element, group or activity, or
 * the rows the user ticked, and adds skip entries already present. Step commands walk the
 * available node, element and IP IDs by index, and choosing a group or element reloads the
 * dependent ID lists.
 */
using RennoVex;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using AtenaStudio.ObjectModel;
using AtenaStudio.UserInterface;

namespace AtenaStudio.ViewModel
{
    public class EditSelectionViewModel : DialogViewModel
    {
        /// <summary>
        /// Node commands are built in the constructor and exposed as read-only ICommand properties
        /// further down.
        /// </summary>
        private RelayCommand addSingleNodeCommand;
        private RelayCommand addAllNodesCommand;
        private RelayCommand removeSingleNodeCommand;
        private RelayCommand removeAllNodesCommand;
        private RelayCommand removeSelectedNodesCommand;

        /// <summary>
        /// Loaded by setupNodeIDs. The NodeID setter and the node step commands index into it, so
        /// it has to exist before NodeID first changes value.
        /// </summary>
        public List<int> AvailableNodeIDs { get; private set; }

        private int nodeID;
        public int NodeID
        {
            get { return nodeID; }
            set
            {
                if (nodeID != value)
                {
                    nodeID = value;
                    // IndexOf keeps the step index in line when NodeID is set from outside the
                    // step commands. A value not in the list gives -1, and the up command then
                    // moves to the first ID.
                    currentNodeIDIndex = AvailableNodeIDs.IndexOf(nodeID);
                    OnPropertyChanged(nameof(NodeID));
                }
            }
        }

        /// <summary>
        /// Returns 0 before the collection exists. The collection's change handler raises this
        /// property on each add, remove or clear.
        /// </summary>
        public int SelectedNodesCount
        {
            get
            {
                if (SelectedNodesCollection == null)
                {
                    return 0;
                }

                return SelectedNodesCollection.Count;
            }
        }

        /// <summary>
        /// Replaced only by fillSelectedNodesCollection, which attaches the count handler to the
        /// new instance.
        /// </summary>
        public ObservableCollection<SelectedNodePresentation> SelectedNodesCollection { get; private set; }

        public ObservableCollection<SelectedElementPresentation> SelectedElementsCollection { get; private set; }

        public ObservableCollection<SelectedElementIpPresentation> SelectedElementIpsCollection { get; private set; }

        /// <summary>
        /// Supplies the initial selections and every list of available node, element and IP IDs.
        /// </summary>
        private PostProcess postProcess;

        private RelayCommand addSingleElementCommand;
        private RelayCommand addAllElementsInActivityCommand;
        private RelayCommand removeSingleElementCommand;
        private RelayCommand removeAllElementsInActivityCommand;
        private RelayCommand removeSelectedElementsCommand;

        public EditSelectionViewModel(PostProcess postProcess)
        {
            this.postProcess = postProcess;

            addSingleNodeCommand = new RelayCommand(addSingleNodeExecute);
            addAllNodesCommand = new RelayCommand(addAllNodesExecute);
            removeSingleNodeCommand = new RelayCommand(removeSingleNodeExecute);
            removeAllNodesCommand = new RelayCommand(removeAllNodesExecute);
            removeSelectedNodesCommand = new RelayCommand(removeSelectedNodesExecute);
            // The node collection is built before the ID lists are loaded. The selected lists and
            // the available-ID lists do not depend on each other.
            fillSelectedNodesCollection(postProcess.GetSelectedNodes());

            addSingleElementCommand = new RelayCommand(addElementsExecute);
            addAllElementsInActivityCommand = new RelayCommand(addAllElementsInActivityExecute);
            removeSingleElementCommand = new RelayCommand(removeElementsExecute);
            removeAllElementsInActivityCommand = new RelayCommand(removeAllElementsInActivityExecute);
            removeSelectedElementsCommand = new RelayCommand(removeSelectedElementsExecute);

            addSingleElementIpCommand = new RelayCommand(addElementIpsExecute);
            addAllElementIpsInActivityCommand = new RelayCommand(addAllElementIpsInActivityExecute);
            removeSingleElementIpCommand = new RelayCommand(removeElementIpsExecute);
            removeAllElementIpsInActivityCommand = new RelayCommand(removeAllElementIpsInActivityExecute);
            removeSelectedElementIpsCommand = new RelayCommand(removeSelectedElementIpsExecute);

            nodeIDDownCommand = new RelayCommand(nodeIDDownExecute, nodeIDDownCanExecute);
            nodeIDUpCommand = new RelayCommand(nodeIDUpExecute, nodeIDUpCanExecute);
            elementIDUpCommand = new RelayCommand(elementIDUpExecute, elementIDUpCanExecute);
            elementIDDownCommand = new RelayCommand(elementIDDownExecute, elementIDDownCanExecute);
            elementIpIDUpCommand = new RelayCommand(elementIpIDUpExecute, elementIpIDUpCanExecute);
            elementIpIDDownCommand = new RelayCommand(elementIpIDDownExecute, elementIpIDDownCanExecute);

            // When Analysis.Current is null, AvailableActivities and SelectedActivity stay null,
            // and the activity-wide commands then do nothing.
            AvailableActivities = Analysis.Current?.ParentProject.Activities.ToArray();
            SelectedActivity = AvailableActivities?.FirstOrDefault();
            AvailableGroups = postProcess.GetAllElementGroups().ToArray();
            // Assigning a group runs the SelectedGroup setter, which already loads that group's
            // element IDs and the first element's IP IDs.
            SelectedGroup = AvailableGroups.FirstOrDefault();
            fillSelectedElementsCollection(postProcess.GetSelectedElements());
            fillSelectedElementIpsCollection(postProcess.GetSelectedElementIPs());

            // Opens on the most detailed tab that already has entries. For example, 0 IPs and 4
            // elements gives tab 1, and no entries at all gives tab 0.
            if (SelectedElementIpsCount > 0)
            {
                SelectedTabIndex = 2;
            }
            else if (SelectedElementsCount > 0)
            {
                SelectedTabIndex = 1;
            }
            else
            {
                SelectedTabIndex = 0;
            }

            // These calls are still needed. With no groups, SelectedGroup is assigned null while
            // already null, its setter does nothing, and AvailableElementIDs and
            // AvailableElementIpIDs would stay null. Node IDs are not loaded anywhere else.
            setupNodeIDs();
            setupElementIDs();
            setAvailableElementIpIDs();

            // Whole-group and whole-element modes start checked. The add and remove handlers test
            // the single flags first, so a single flag wins if both are true, and nothing happens
            // if neither is.
            IsCheckedAllElementsInGroup = true;
            IsCheckedAllElementIpsInElement = true;
        }

        private void removeSelectedNodesExecute(object param)
        {
            // ToArray takes a snapshot of the ticked rows first. Removing from the collection
            // while enumerating it live would throw InvalidOperationException.
            foreach (SelectedNodePresentation node in SelectedNodesCollection.Where(n => n.IsSelected).ToArray())
            {
                SelectedNodesCollection.Remove(node);
            }
        }

        private void removeSelectedElementsExecute(object param)
        {
            // Snapshot before removing, for the same reason as the node version.
            foreach (SelectedElementPresentation ele in SelectedElementsCollection.Where(e => e.IsSelected).ToArray())
            {
                SelectedElementsCollection.Remove(ele);
            }
        }

        private void removeSelectedElementIpsExecute(object param)
        {
            // Snapshot before removing, for the same reason as the node version.
            foreach (SelectedElementIpPresentation elIp in SelectedElementIpsCollection.Where(ip => ip.IsSelected).ToArray())
            {
                SelectedElementIpsCollection.Remove(elIp);
            }
        }

        /// <summary>
        /// A null list gives an empty collection. The handler is attached only after the items are
        /// passed in, so building the collection raises no count change, but later changes do.
        /// </summary>
        private void fillSelectedNodesCollection(List<int> selectedNodes)
        {
            if (selectedNodes == null)
            {
                SelectedNodesCollection = new ObservableCollection<SelectedNodePresentation>();
            }
            else
            {
                SelectedNodesCollection = new ObservableCollection<SelectedNodePresentation>(selectedNodes.Select(nodeID =>
                {
                    return new SelectedNodePresentation(nodeID);
                }));
            }

            SelectedNodesCollection.CollectionChanged += (s, e) =>
              {
                  OnPropertyChanged(() => SelectedNodesCount);
              };
        }

        /// <summary>
        /// Returns a new list in the collection's current order, so the caller's list and the
        /// dialog's collection can change independently.
        /// </summary>
        public List<int> GetSelectedNodes()
        {
            return new List<int>(SelectedNodesCollection.Select(p => p.ID));
        }

        #region fill and refresh of control variables

        /// <summary>
        /// Null when there is no current analysis; otherwise the activities of the current
        /// analysis's project.
        /// </summary>
        public Activity[] AvailableActivities { get; private set; }

        private Activity selectedActivity;
        public Activity SelectedActivity
        {
            get { return selectedActivity; }
            set
            {
                // The value is only stored. The activity-wide commands read it at the moment they
                // run.
                if (selectedActivity != value)
                {
                    selectedActivity = value;
                    OnPropertyChanged(nameof(SelectedActivity));
                }
            }
        }

        /// <summary>
        /// Every element group from postProcess, fixed for the dialog's lifetime. An empty array
        /// leaves SelectedGroup null.
        /// </summary>
        public ElementGroup[] AvailableGroups { get; private set; }

        private ElementGroup selectedGroup;
        public ElementGroup SelectedGroup
        {
            get { return selectedGroup; }
            set
            {
                if (selectedGroup != value)
                {
                    selectedGroup = value;
                    // The new group's first element may equal the old ElementID, in which case the
                    // ElementID setter does not run. The IP list is therefore reloaded explicitly
                    // on the next line.
                    setupElementIDs();
                    setAvailableElementIpIDs();
                    OnPropertyChanged(nameof(SelectedGroup));
                }
            }
        }

        private List<int> availableElementIDs;
        public List<int> AvailableElementIDs
        {
            get { return availableElementIDs; }
            set
            {
                // Reference comparison: assigning a new list always raises the change, even when
                // its contents match.
                if (availableElementIDs != value)
                {
                    availableElementIDs = value;
                    OnPropertyChanged(nameof(AvailableElementIDs));
                }
            }
        }

        private int elementID;
        public int ElementID
        {
            get { return elementID; }
            set
            {
                if (elementID != value)
                {
                    elementID = value;
                    // Gives -1 when the value is not in the list, and the up command then moves to
                    // the first element ID.
                    currentElementIDIndex = AvailableElementIDs.IndexOf(elementID);
                    // The IP list depends on the element, so each change of ElementID reloads
                    // AvailableElementIpIDs and selects its first IP.
                    setAvailableElementIpIDs();
                    OnPropertyChanged(nameof(ElementID));
                }
            }
        }

        /// <summary>
        /// Returns 0 until fillSelectedElementsCollection has created the collection.
        /// </summary>
        public int SelectedElementsCount
        {
            get
            {
                if (SelectedElementsCollection == null)
                {
                    return 0;
                }

                return SelectedElementsCollection.Count;
            }
        }

        /// <summary>
        /// This flag and IsCheckedSingleElement are separate booleans. Nothing here keeps exactly
        /// one of them true; the view has to do that.
        /// </summary>
        private bool isCheckedAllElementsInGroup;
        public bool IsCheckedAllElementsInGroup
        {
            get { return isCheckedAllElementsInGroup; }
            set
            {
                if (isCheckedAllElementsInGroup != value)
                {
                    isCheckedAllElementsInGroup = value;
                    OnPropertyChanged(nameof(IsCheckedAllElementsInGroup));
                }
            }
        }

        /// <summary>
        /// When true, the element add and remove handlers use only the current ElementID.
        /// </summary>
        private bool isCheckedSingleElement;
        public bool IsCheckedSingleElement
        {
            get { return isCheckedSingleElement; }
            set
            {
                if (isCheckedSingleElement != value)
                {
                    isCheckedSingleElement = value;
                    OnPropertyChanged(nameof(IsCheckedSingleElement));
                }
            }
        }

        /// <summary>
        /// Replaced by setAvailableElementIpIDs whenever the group or element changes. The IP step
        /// commands index into it.
        /// </summary>
        private List<int> availableElementIpIDs;
        public List<int> AvailableElementIpIDs
        {
            get { return availableElementIpIDs; }
            set
            {
                if (availableElementIpIDs != value)
                {
                    availableElementIpIDs = value;
                    OnPropertyChanged(nameof(AvailableElementIpIDs));
                }
            }
        }

        private int elementIpID;
        public int ElementIpID
        {
            get { return elementIpID; }
            set
            {
                if (elementIpID != value)
                {
                    elementIpID = value;
                    // Gives -1 for a value not in the list, which re-enables stepping up from the
                    // first IP.
                    currentElementIpIDIndex = AvailableElementIpIDs.IndexOf(elementIpID);
                    OnPropertyChanged(nameof(ElementIpID));
                }
            }
        }

        /// <summary>
        /// Returns 0 until fillSelectedElementIpsCollection has created the collection.
        /// </summary>
        public int SelectedElementIpsCount
        {
            get
            {
                if (SelectedElementIpsCollection == null)
                {
                    return 0;
                }

                return SelectedElementIpsCollection.Count;
            }
        }

        /// <summary>
        /// Chosen by default. The IP add and remove handlers fall back to it when the single-IP
        /// flag is false.
        /// </summary>
        private bool isCheckedAllElementIpsInElement;
        public bool IsCheckedAllElementIpsInElement
        {
            get { return isCheckedAllElementIpsInElement; }
            set
            {
                if (isCheckedAllElementIpsInElement != value)
                {
                    isCheckedAllElementIpsInElement = value;
                    OnPropertyChanged(nameof(IsCheckedAllElementIpsInElement));
                }
            }
        }

        /// <summary>
        /// When true, the IP handlers act only on the current group, element and IP ID.
        /// </summary>
        private bool isCheckedSingleElementIp;
        public bool IsCheckedSingleElementIp
        {
            get { return isCheckedSingleElementIp; }
            set
            {
                if (isCheckedSingleElementIp != value)
                {
                    isCheckedSingleElementIp = value;
                    OnPropertyChanged(nameof(IsCheckedSingleElementIp));
                }
            }
        }

        #endregion

        #region commands

        /// <summary>
        /// Each step command's CanExecute keeps its index inside the list, so the Execute methods
        /// move the index without checking bounds themselves.
        /// </summary>
        private RelayCommand nodeIDUpCommand;
        public ICommand NodeIDUpCommand
        {
            get { return nodeIDUpCommand; }
        }
        private RelayCommand nodeIDDownCommand;
        public ICommand NodeIDDownCommand
        {
            get { return nodeIDDownCommand; }
        }
        private RelayCommand elementIDDownCommand;
        public ICommand ElementIDDownCommand
        {
            get { return elementIDDownCommand; }
        }
        private RelayCommand elementIDUpCommand;
        public ICommand ElementIDUpCommand
        {
            get { return elementIDUpCommand; }
        }
        private RelayCommand elementIpIDDownCommand;
        public ICommand ElementIpIDDownCommand
        {
            get { return elementIpIDDownCommand; }
        }
        private RelayCommand elementIpIDUpCommand;
        public ICommand ElementIpIDUpCommand
        {
            get { return elementIpIDUpCommand; }
        }

        /// <summary>
        /// Adds the node currently shown in NodeID unless it is already listed.
        /// </summary>
        public ICommand AddSingleNodeCommand
        {
            get
            {
                return addSingleNodeCommand;
            }
        }

        /// <summary>
        /// Replaces the node selection with every node ID from postProcess.
        /// </summary>
        public ICommand AddAllNodesCommand
        {
            get
            {
                return addAllNodesCommand;
            }
        }

        /// <summary>
        /// Removes the node currently shown in NodeID, if listed.
        /// </summary>
        public ICommand RemoveSingleNodeCommand
        {
            get
            {
                return removeSingleNodeCommand;
            }
        }

        /// <summary>
        /// Empties the node selection.
        /// </summary>
        public ICommand RemoveAllNodesCommand
        {
            get
            {
                return removeAllNodesCommand;
            }
        }

        /// <summary>
        /// Adds the current element or all elements of SelectedGroup, depending on the check flags.
        /// </summary>
        public ICommand AddSingleElementCommand
        {
            get
            {
                return addSingleElementCommand;
            }
        }

        /// <summary>
        /// Adds the current IP or all IPs of the current element, depending on the check flags.
        /// </summary>
        RelayCommand addSingleElementIpCommand;
        public ICommand AddSingleElementIpCommand
        {
            get
            {
                return addSingleElementIpCommand;
            }
        }

        /// <summary>
        /// Adds every element of every group in SelectedActivity.
        /// </summary>
        public ICommand AddAllElementsInActivityCommand
        {
            get
            {
                return addAllElementsInActivityCommand;
            }
        }

        /// <summary>
        /// Removes the current element or all elements of SelectedGroup, depending on the check
        /// flags.
        /// </summary>
        public ICommand RemoveSingleElementCommand
        {
            get
            {
                return removeSingleElementCommand;
            }
        }

        /// <summary>
        /// Removes every element of every group in SelectedActivity.
        /// </summary>
        public ICommand RemoveAllElementsInActivityCommand
        {
            get
            {
                return removeAllElementsInActivityCommand;
            }
        }

        public ICommand RemoveSelectedNodesCommand
        {
            get
            {
                return removeSelectedNodesCommand;
            }
        }

        public ICommand RemoveSelectedElementsCommand
        {
            get
            {
                return removeSelectedElementsCommand;
            }
        }

        /// <summary>
        /// Built in the constructor with the IP add-all, remove-single, remove-all and
        /// remove-ticked handlers.
        /// </summary>
        RelayCommand addAllElementIpsInActivityCommand;
        RelayCommand removeSingleElementIpCommand;
        RelayCommand removeAllElementIpsInActivityCommand;
        RelayCommand removeSelectedElementIpsCommand;

        public ICommand RemoveSelectedElementIpsCommand
        {
            get
            {
                return removeSelectedElementIpsCommand;
            }
        }

        #endregion

        #region additor and remover

        /// <summary>
        /// The handler is attached before items are added, so each initial Add raises
        /// SelectedElementsCount. A null dictionary leaves the collection empty. For example, {3:
        /// [10, 11]} gives rows (3,10) and (3,11).
        /// </summary>
        private void fillSelectedElementsCollection(Dictionary<int, List<int>> selectedElements)
        {
            SelectedElementsCollection = new ObservableCollection<SelectedElementPresentation>();

            SelectedElementsCollection.CollectionChanged += (s, e) =>
            {
                OnPropertyChanged(() => SelectedElementsCount);
            };

            if (selectedElements == null)
            {
                return;
            }

            foreach (int group in selectedElements.Keys)
            {
                foreach (int id in selectedElements[group])
                {
                    SelectedElementsCollection.Add(new SelectedElementPresentation(group, id));
                }
            }
        }

        /// <summary>
        /// Groups the rows by group, keeping row order within each list. Rows (3,10), (5,2), (3,11)
        /// give {3: [10, 11], 5: [2]}. An empty collection gives an empty dictionary.
        /// </summary>
        public Dictionary<int, List<int>> GetSelectedElements()
        {
            Dictionary<int, List<int>> result = new Dictionary<int, List<int>>();

            foreach (SelectedElementPresentation ele in SelectedElementsCollection)
            {
                if (!result.ContainsKey(ele.Group))
                {
                    result[ele.Group] = new List<int>();
                }

                result[ele.Group].Add(ele.ID);
            }

            return result;
        }

        /// <summary>
        /// Does nothing without a group. Otherwise it adds either the single (group, element, IP)
        /// triple shown in the dialog or every IP of the current element.
        /// </summary>
        public void addElementIpsExecute(object param)
        {
            if (SelectedGroup != null)
            {
                if (IsCheckedSingleElementIp)
                {
                    addSingleElementIp(SelectedGroup.ID, ElementID, ElementIpID);
                }
                else if (IsCheckedAllElementIpsInElement)
                {
                    addAllElementIpsInElement(SelectedGroup.ID, ElementID);
                }
            }
        }

        /// <summary>
        /// Walks each group of the activity and each element postProcess reports for that group.
        /// addSingleElementIp skips duplicates, so running this twice adds nothing new.
        /// </summary>
        public void addAllElementIpsInActivityExecute(object param)
        {
            if (SelectedActivity != null)
            {
                foreach (int groupID in SelectedActivity.Groups.Select(g => g.Id))
                {
                    foreach (int elementID in postProcess.GetAllElementsInGroup(groupID))
                    {
                        addAllElementIpsInElement(groupID, elementID);
                    }
                }
            }
        }

        /// <summary>
        /// Adds each IP postProcess lists for this group and element, one triple at a time.
        /// </summary>
        private void addAllElementIpsInElement(int groupID, int elementID)
        {
            foreach (int elementIpID in postProcess.GetAllElementIpsInElement(groupID, elementID))
            {
                addSingleElementIp(groupID, elementID, elementIpID);
            }
        }

        /// <summary>
        /// Mirrors addElementIpsExecute, but removes instead of adding.
        /// </summary>
        public void removeElementIpsExecute(object param)
        {
            if (SelectedGroup != null)
            {
                if (IsCheckedSingleElementIp)
                {
                    removeSingleElementIp(SelectedGroup.ID, ElementID, ElementIpID);
                }
                else if (IsCheckedAllElementIpsInElement)
                {
                    removeAllElementIpsInElement(SelectedGroup.ID, ElementID);
                }
            }
        }

        /// <summary>
        /// Visits the same groups and elements as the add-all handler. Triples that are not listed
        /// are skipped.
        /// </summary>
        public void removeAllElementIpsInActivityExecute(object param)
        {
            if (SelectedActivity != null)
            {
                foreach (int groupID in SelectedActivity.Groups.Select(g => g.Id))
                {
                    foreach (int elementID in postProcess.GetAllElementsInGroup(groupID))
                    {
                        removeAllElementIpsInElement(groupID, elementID);
                    }
                }
            }
        }

        /// <summary>
        /// Removes each IP postProcess lists for this group and element, if present.
        /// </summary>
        private void removeAllElementIpsInElement(int groupID, int elementID)
        {
            foreach (int elementIpID in postProcess.GetAllElementIpsInElement(groupID, elementID))
            {
                removeSingleElementIp(groupID, elementID, elementIpID);
            }
        }

        /// <summary>
        /// A row counts as a duplicate only when group, element and IP ID all match. The check
        /// scans the whole collection on each add.
        /// </summary>
        private void addSingleElementIp(int groupID, int elementID, int elementIpID)
        {
            if (!SelectedElementIpsCollection.Any(el => el.Group == groupID && el.Element == elementID && el.Id == elementIpID))
            {
                SelectedElementIpPresentation newElementIp = new SelectedElementIpPresentation(groupID, elementID, elementIpID);
                SelectedElementIpsCollection.Add(newElementIp);
            }
        }

        /// <summary>
        /// Removes only the first match. The add path never creates a second one.
        /// </summary>
        private void removeSingleElementIp(int group, int element, int id)
        {
            SelectedElementIpPresentation elementIp = SelectedElementIpsCollection.Where(ip => ip.Group == group && ip.Element == element && ip.Id == id).FirstOrDefault();

            if (elementIp != null)
            {
                SelectedElementIpsCollection.Remove(elementIp);
            }
        }

        /// <summary>
        /// Attaches the count handler before adding, as the element fill does. For example, {3:
        /// {10: [1, 2]}} gives rows (3,10,1) and (3,10,2).
        /// </summary>
        private void fillSelectedElementIpsCollection(Dictionary<int, Dictionary<int, List<int>>> selectedElementIps)
        {
            SelectedElementIpsCollection = new ObservableCollection<SelectedElementIpPresentation>();

            SelectedElementIpsCollection.CollectionChanged += (s, e) =>
            {
                OnPropertyChanged(() => SelectedElementIpsCount);
            };

            if (selectedElementIps == null)
            {
                return;
            }

            foreach (int group in selectedElementIps.Keys)
            {
                foreach (int element in selectedElementIps[group].Keys)
                {
                    foreach (int id in selectedElementIps[group][element])
                    {
                        SelectedElementIpsCollection.Add(new SelectedElementIpPresentation(group, element, id));
                    }
                }
            }
        }

        /// <summary>
        /// Builds the nested shape group → element → IP list, keeping row order. Rows (3,10,1),
        /// (3,11,4), (3,10,2) give {3: {10: [1, 2], 11: [4]}}.
        /// </summary>
        public Dictionary<int, Dictionary<int, List<int>>> GetSelectedElementIps()
        {
            Dictionary<int, Dictionary<int, List<int>>> result = new Dictionary<int, Dictionary<int, List<int>>>();

            foreach (SelectedElementIpPresentation elIp in SelectedElementIpsCollection)
            {
                if (!result.ContainsKey(elIp.Group))
                {
                    result[elIp.Group] = new Dictionary<int, List<int>>();
                }

                if (!result[elIp.Group].ContainsKey(elIp.Element))
                {
                    result[elIp.Group][elIp.Element] = new List<int>();
                }

                result[elIp.Group][elIp.Element].Add(elIp.Id);
            }

            return result;
        }

        #region increase and decrease IDs

        /// <summary>
        /// Position of NodeID in AvailableNodeIDs, or -1 when there are no IDs or NodeID is not in
        /// the list.
        /// </summary>
        private int currentNodeIDIndex;
        private void nodeIDUpExecute(object param)
        {
            currentNodeIDIndex++;
            // NodeID's setter recomputes the index with IndexOf after this assignment.
            NodeID = AvailableNodeIDs[currentNodeIDIndex];
        }

        /// <summary>
        /// With 3 IDs and index 2, 2 &lt; 2 is false, so up is disabled at the last ID. With no
        /// IDs, -1 &lt; -1 is also false.
        /// </summary>
        private bool nodeIDUpCanExecute(object param)
        {
            return currentNodeIDIndex < AvailableNodeIDs.Count - 1;
        }

        private void nodeIDDownExecute(object param)
        {
            currentNodeIDIndex--;
            NodeID = AvailableNodeIDs[currentNodeIDIndex];
        }

        private bool nodeIDDownCanExecute(object param)
        {
            // False at index 0 and at -1, so down never indexes below the start of the list.
            return currentNodeIDIndex > 0;
        }

        /// <summary>
        /// The index is set before NodeID because the setter does nothing when the first ID equals
        /// the current NodeID. In the empty branch it is set after, so it ends at -1 either way.
        /// </summary>
        private void setupNodeIDs()
        {
            AvailableNodeIDs = postProcess.GetAllNodeIDs().ToList();

            if (AvailableNodeIDs.Count > 0)
            {
                currentNodeIDIndex = 0;
                NodeID = AvailableNodeIDs[currentNodeIDIndex];
            }
            else
            {
                NodeID = 0;
                currentNodeIDIndex = -1;
            }
        }

        /// <summary>
        /// A group with no elements falls through to the reset at the end. A null group also gets a
        /// fresh empty list. The ElementID setter then reloads the IP list.
        /// </summary>
        private void setupElementIDs()
        {
            if (SelectedGroup != null)
            {
                AvailableElementIDs = postProcess.GetAllElementsInGroup(SelectedGroup.ID);

                if (AvailableElementIDs.Count > 0)
                {
                    currentElementIDIndex = 0;
                    ElementID = AvailableElementIDs[currentElementIDIndex];
                    return;
                }
            }
            else
            {
                AvailableElementIDs = new List<int>();
            }

            ElementID = 0;
            currentElementIDIndex = -1;
        }

        private void addSingleNodeExecute(object param)
        {
            // Uses the backing field, so the node added is the one NodeID currently shows.
            if (!SelectedNodesCollection.Any(n => n.ID == nodeID))
            {
                SelectedNodePresentation newNode = new SelectedNodePresentation(nodeID);
                SelectedNodesCollection.Add(newNode);
            }
        }

        private void addAllNodesExecute(object param)
        {
            // Clearing first means the result is exactly postProcess's node list, in its order.
            // All earlier rows, and their ticks, are replaced by new presentation objects.
            SelectedNodesCollection.Clear();

            foreach (int numNode in postProcess.GetAllNodeIDs())
            {
                SelectedNodesCollection.Add(new SelectedNodePresentation(numNode));
            }
        }

        private void removeSingleNodeExecute(object param)
        {
            // At most one row matches, because adds skip IDs already present.
            SelectedNodePresentation node = SelectedNodesCollection.Where(n => n.ID == nodeID).FirstOrDefault();

            if (node != null)
            {
                SelectedNodesCollection.Remove(node);
            }
        }

        private void removeAllNodesExecute(object param)
        {
            // Clear raises a single reset event, which updates SelectedNodesCount once.
            SelectedNodesCollection.Clear();
        }

        /// <summary>
        /// Position of ElementID in AvailableElementIDs, or -1 when there is none. Same rules as
        /// the node index.
        /// </summary>
        private int currentElementIDIndex;
        private void elementIDUpExecute(object param)
        {
            currentElementIDIndex++;
            ElementID = AvailableElementIDs[currentElementIDIndex];
        }

        private bool elementIDUpCanExecute(object param)
        {
            // Example: 4 element IDs, index 3 gives 3 < 3, false, so up is disabled.
            return currentElementIDIndex < AvailableElementIDs.Count - 1;
        }

        private void elementIDDownExecute(object param)
        {
            currentElementIDIndex--;
            ElementID = AvailableElementIDs[currentElementIDIndex];
        }

        private bool elementIDDownCanExecute(object param)
        {
            // False at 0 and at -1, keeping the decrement within the list.
            return currentElementIDIndex > 0;
        }

        /// <summary>
        /// Same reset rules as setupElementIDs, but it copies the returned list with ToList. The IP
        /// list is refreshed only through the ElementID setter.
        /// </summary>
        private void setAvailableElementIDs()
        {
            if (SelectedGroup == null)
            {
                AvailableElementIDs = new List<int>();
                ElementID = 0;
                currentElementIDIndex = -1;
                return;
            }

            AvailableElementIDs = postProcess.GetAllElementsInGroup(SelectedGroup.ID).ToList();

            if (AvailableElementIDs.Count > 0)
            {
                currentElementIDIndex = 0;
                ElementID = AvailableElementIDs[currentElementIDIndex];
            }
            else
            {
                ElementID = 0;
                currentElementIDIndex = -1;
            }
        }

        /// <summary>
        /// Position of ElementIpID in AvailableElementIpIDs, or -1 when there is none.
        /// </summary>
        private int currentElementIpIDIndex;
        private void elementIpIDUpExecute(object param)
        {
            currentElementIpIDIndex++;
            ElementIpID = AvailableElementIpIDs[currentElementIpIDIndex];
        }

        private bool elementIpIDUpCanExecute(object param)
        {
            // Example: 2 IP IDs, index 1 gives 1 < 1, false, so up is disabled.
            return currentElementIpIDIndex < AvailableElementIpIDs.Count - 1;
        }

        private void elementIpIDDownExecute(object param)
        {
            currentElementIpIDIndex--;
            ElementIpID = AvailableElementIpIDs[currentElementIpIDIndex];
        }

        private bool elementIpIDDownCanExecute(object param)
        {
            // False at 0 and at -1, keeping the decrement within the list.
            return currentElementIpIDIndex > 0;
        }

        /// <summary>
        /// An ElementID of 0 is the "no element" value the element setup sets, so it gives an empty
        /// list. AvailableElementIpIDs is assigned before ElementIpID because that setter calls
        /// IndexOf on it. A negative ElementID matches neither branch and leaves the list as it
        /// was.
        /// </summary>
        private void setAvailableElementIpIDs()
        {
            if (SelectedGroup == null || ElementID == 0)
            {
                AvailableElementIpIDs = new List<int>();
                ElementIpID = 0;
                currentElementIpIDIndex = -1;
                return;
            }

            if (SelectedGroup != null && ElementID > 0)
            {
                AvailableElementIpIDs = postProcess.GetAllElementIpsInElement(SelectedGroup.ID, ElementID).ToList();

                if (AvailableElementIpIDs.Count > 0)
                {
                    currentElementIpIDIndex = 0;
                    ElementIpID = AvailableElementIpIDs[currentElementIpIDIndex];
                }
                else
                {
                    ElementIpID = 0;
                    currentElementIpIDIndex = -1;
                }
            }
        }

        #endregion

        #region helpers

        /// <summary>
        /// Does nothing without a group. In single mode it adds the current ElementID, otherwise
        /// every element of SelectedGroup.
        /// </summary>
        public void addElementsExecute(object param)
        {
            if (SelectedGroup != null)
            {
                if (IsCheckedSingleElement)
                {
                    addSingleElement(SelectedGroup.ID, ElementID);
                }
                else if (IsCheckedAllElementsInGroup)
                {
                    addAllElementsInGroup(SelectedGroup.ID);
                }
            }
        }

        /// <summary>
        /// Adds all elements group by group. Rows already present are skipped, so overlapping
        /// groups add no duplicates.
        /// </summary>
        public void addAllElementsInActivityExecute(object param)
        {
            if (SelectedActivity != null)
            {
                foreach (int groupID in SelectedActivity.Groups.Select(g => g.Id))
                {
                    addAllElementsInGroup(groupID);
                }
            }
        }

        /// <summary>
        /// Uses postProcess's element list for the group, not AvailableElementIDs, so it works for
        /// groups other than the selected one.
        /// </summary>
        private void addAllElementsInGroup(int groupID)
        {
            foreach (int elementID in postProcess.GetAllElementsInGroup(groupID))
            {
                addSingleElement(groupID, elementID);
            }
        }

        /// <summary>
        /// Mirrors addElementsExecute, but removes instead of adding.
        /// </summary>
        public void removeElementsExecute(object param)
        {
            if (SelectedGroup != null)
            {
                if (IsCheckedSingleElement)
                {
                    removeSingleElement(SelectedGroup.ID, ElementID);
                }
                else if (IsCheckedAllElementsInGroup)
                {
                    removeAllElementsInGroup(SelectedGroup.ID);
                }
            }
        }

        /// <summary>
        /// Removes every element of each group in the activity. Pairs that are not listed are
        /// ignored.
        /// </summary>
        public void removeAllElementsInActivityExecute(object param)
        {
            if (SelectedActivity != null)
            {
                foreach (int groupID in SelectedActivity.Groups.Select(g => g.Id))
                {
                    removeAllElementsInGroup(groupID);
                }
            }
        }

        /// <summary>
        /// Asks postProcess for the group's elements and removes each matching row.
        /// </summary>
        private void removeAllElementsInGroup(int groupID)
        {
            foreach (int elementID in postProcess.GetAllElementsInGroup(groupID))
            {
                removeSingleElement(groupID, elementID);
            }
        }

        /// <summary>
        /// A row is a duplicate only when both group and element ID match, so the same element ID
        /// may appear under several groups.
        /// </summary>
        private void addSingleElement(int groupID, int elementID)
        {
            if (!SelectedElementsCollection.Any(el => el.Group == groupID && el.ID == elementID))
            {
                SelectedElementPresentation newElement = new SelectedElementPresentation(groupID, elementID);
                SelectedElementsCollection.Add(newElement);
            }
        }

        /// <summary>
        /// Removes the first row with this group and ID. Adds never create a second one.
        /// </summary>
        private void removeSingleElement(int group, int id)
        {
            SelectedElementPresentation elementToRemove = SelectedElementsCollection.Where(el => el.Group == group && el.ID == id).FirstOrDefault();

            if (elementToRemove != null)
            {
                SelectedElementsCollection.Remove(elementToRemove);
            }
        }

        #endregion

        #endregion
    }

}
