/*
 * Lets the user choose which kind of post-model item to select and show, run an area selection in
 * the scene, and step through node, element and macro node IDs to signal them in the post model.
 * The constructor builds every command, then loads the item types, element groups, element IDs,
 * node IDs and macro node IDs. While it runs, the `initializing` flag keeps selectionDoneExecute
 * from touching the scene, even though property setters call it. Each ID list is paired with an
 * index field that the ID setters keep in step, so the up/down commands walk the list and their
 * can-execute predicates stop at its ends. Selection state goes to the scene, and both
 * selectionDoneExecute and Dispose reset it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using AtenaStudio.ViewModel;
using RennoVex;
using AtenaStudio.UserInterface;
using AtenaStudio.Graphics;


namespace AtenaStudio.ViewModel
{
    /// <summary>
    /// A view model to manage post model labels for signaling
    /// </summary>
    public class LabelsSignalViewModel : ViewModelBase
    {
        /// <summary>
        /// Supplies the post model through PostProcessObject and receives the selection mode, the
        /// add/remove flags and redraw requests. It is assigned once, in the constructor.
        /// </summary>
        PostProcessScene scene;
        SelectionMode selectedItemToShow;
        RelayCommand selectAreaCommand, clearAllCommand;
        RichCommand showAllSelectedCommand, clearAllSelectedCommand;
        RelayCommand signalNodeCommand, signalElementCommand, signalMacroNodeCommand, clearSignalCommand;
        /// <summary>
        /// IDs currently chosen for signalling. Each is 0 when its list is empty.
        /// </summary>
        int signalNodeID, signalElementID, signalMacroNodeID;
        ElementGroup selectedElementGroupToSignal;
        RelayCommand signalNodeIDUpCommand, signalNodeIDDownCommand;
        RelayCommand signalElementIDUpCommand, signalElementIDDownCommand;
        RelayCommand signalMacroNodeIDUpCommand, signalMacroNodeIDDownCommand;
        /// <summary>
        /// Positions of the chosen IDs in AvailableNodeIDs, AvailableElementIDs and
        /// AvailableMacroNodeIDs, with -1 for an empty list or an ID not in it. From -1 the up
        /// command moves to index 0 if the list has items, and the down command stays disabled.
        /// </summary>
        int currentNodeSignalIDIndex, currentElementSignalIDIndex, currentMacroNodeSignalIDIndex;
        List<int> availableElementIDs;
        Visibility selectAreaBoxVisibility;
        RelayCommand selectionDoneCommand;
        bool isCheckedAddToSelection, isCheckedRemoveFromSelection;
        /// <summary>
        /// True only while the constructor runs. selectionDoneExecute returns at once while it is
        /// set.
        /// </summary>
        bool initializing;

        /// <summary>
        /// The constructor of <see cref="LabelsSignalViewModel"/>
        /// </summary>
        /// <param name="scene">The post process model in a post process scene</param>
        public LabelsSignalViewModel(PostProcessScene scene)
        {
            // Set before any property setter runs, so the selectionDoneExecute call inside the
            // SelectedItemToShow setter does nothing during construction.
            initializing = true;
            this.scene = scene;
            // The area selection predicate also rejects 2D views. Clear all and the
            // show/clear-selected commands use showItemCanExecute.
            selectAreaCommand = new RelayCommand(new Action<object>(selectAreaExecute), new Predicate<object>(selectAreaCanExecute));
            clearAllCommand = new RelayCommand(new Action<object>(clearAllExecute), new Predicate<object>(showItemCanExecute));
            showAllSelectedCommand = new RichCommand(new Action<object>(showAllSelectedExecute), new Predicate<object>(showItemCanExecute));
            clearAllSelectedCommand = new RichCommand(new Action<object>(clearAllSelectedExecute), new Predicate<object>(showItemCanExecute));

            // The signal, clear-signal and selection-done commands are built without a can-execute
            // predicate.
            signalNodeCommand = new RelayCommand(new Action<object>(signalNodeExecute));
            signalElementCommand = new RelayCommand(new Action<object>(signalElementExecute));
            signalMacroNodeCommand = new RelayCommand(new Action<object>(signalMacroNodeExecute));
            clearSignalCommand = new RelayCommand(new Action<object>(clearSignalExecute));

            selectionDoneCommand = new RelayCommand(new Action<object>(selectionDoneExecute));

            // Each up/down pair gets predicates that compare the current index with its list
            // bounds, so Execute only moves to a valid index when the predicate is honoured.
            signalNodeIDUpCommand = new RelayCommand(new Action<object>(signalNodeIDUpExecute), signalNodeIDUpCanExecute);
            signalNodeIDDownCommand = new RelayCommand(new Action<object>(signalNodeIDDownExecute), signalNodeIDDownCanExecute);

            signalElementIDUpCommand = new RelayCommand(new Action<object>(signalElementIDUpExecute), signalElementIDUpCanExecute);
            signalElementIDDownCommand = new RelayCommand(new Action<object>(signalElementIDDownExecute), signalElementIDDownCanExecute);

            signalMacroNodeIDUpCommand = new RelayCommand(new Action<object>(signalMacroNodeIDUpExecute), signalMacroNodeIDUpCanExecute);
            signalMacroNodeIDDownCommand = new RelayCommand(new Action<object>(signalMacroNodeIDDownExecute), signalMacroNodeIDDownCanExecute);

            // Solids is offered only when vector results are shown, stored on elements and have a
            // non-empty data type. That gives 11 types; otherwise the same 10 are offered without
            // Solids.
            if (scene.SavedShowData[ResultType.Vector] == true && scene.SavedDataLocation[ResultType.Vector] == DataLocation.Elements && !String.IsNullOrEmpty(scene.SavedDataType[ResultType.Vector]))
                AvailableItemsToShow = new SelectionMode[] { SelectionMode.Shells, SelectionMode.Solids, SelectionMode.Elements, SelectionMode.Posts, SelectionMode.BeamCrossSections, SelectionMode.ZeroLengthElements, SelectionMode.RigidLinks,
                                                            SelectionMode.ShellCrossSections, SelectionMode.SolidCrossSections, SelectionMode.ConstraintLines, SelectionMode.Brackets };
            else AvailableItemsToShow = new SelectionMode[] { SelectionMode.Shells, SelectionMode.Elements, SelectionMode.Posts, SelectionMode.BeamCrossSections, SelectionMode.ZeroLengthElements, SelectionMode.RigidLinks,
                                                             SelectionMode.ShellCrossSections, SelectionMode.SolidCrossSections, SelectionMode.ConstraintLines, SelectionMode.Brackets };
            // Goes through the setter, which pushes the mode to the scene and titles the
            // show/clear buttons when the value changes. Its selectionDoneExecute call is skipped
            // because initializing is still true.
            SelectedItemToShow = SelectionMode.Shells;
            AvailableElementGroups = scene.PostProcessObject.GetAllElementGroups().ToArray();
            // FirstOrDefault gives null when the model has no groups. In that case the setter sees
            // no change from the null field and skips setAvailableElementIDs, so the next line
            // fills the empty list itself.
            SelectedElementGroupToSignal = AvailableElementGroups.FirstOrDefault();
            if (SelectedElementGroupToSignal == null)
                setAvailableElementIDs();
            // Both lists are loaded with their first ID selected, or 0 and index -1 when empty.
            setupNodeIDs();
            setupMacroNodeIDs();
            // The selection box starts hidden until selectAreaExecute opens it.
            SelectAreaBoxVisibility = Visibility.Collapsed;
            initializing = false;
        }


        #region Properties

        /// <summary>
        /// Whether the view model has post model or not.
        /// </summary>
        public bool HasModel
        {
            // Always true.
            get { return true; }
        }


        /// <summary>
        /// The command of selecting item to be shown.
        /// </summary>
        public ICommand SelectAreaCommand
        {
            get { return selectAreaCommand; }
        }


        /// <summary>
        /// The command of clear all selected items with this type.
        /// </summary>
        public ICommand ClearAllCommand
        {
            get { return clearAllCommand; }
        }


        /// <summary>
        /// The command of instantly show all items.
        /// </summary>
        public ICommand ShowAllSelectedCommand
        {
            get { return showAllSelectedCommand; }
        }

        /// <summary>
        /// The command of instantly clear all selected items.
        /// </summary>
        public ICommand ClearAllSelectedCommand
        {
            get { return clearAllSelectedCommand; }
        }


        /// <summary>
        /// The command of signaling the node in the post model.
        /// </summary>
        public ICommand SignalNodeCommand
        {
            get { return signalNodeCommand; }
        }


        /// <summary>
        /// The command of signaling the element in the post model.
        /// </summary>
        public ICommand SignalElementCommand
        {
            get { return signalElementCommand; }
        }

        /// <summary>
        /// The command of signaling the macro nodes in the post model.
        /// </summary>
        public ICommand SignalMacroNodeCommand
        {
            get { return signalMacroNodeCommand; }
        }


        /// <summary>
        /// The command of clear all signaled labels in the post model.
        /// </summary>
        public ICommand ClearSignalCommand
        {
            get { return clearSignalCommand; }
        }


        /// <summary>
        /// The command of signalling nodeID up in the post model.
        /// </summary>
        public ICommand SignalNodeIDUpCommand
        {
            get { return signalNodeIDUpCommand; }
        }


        /// <summary>
        /// The command of signalling nodeID down in the post model.
        /// </summary>
        public ICommand SignalNodeIDDownCommand
        {
            get { return signalNodeIDDownCommand; }
        }


        /// <summary>
        /// The command of signalling ElementID up in the post model.
        /// </summary>
        public ICommand SignalElementIDUpCommand
        {
            get { return signalElementIDUpCommand; }
        }


        /// <summary>
        /// The command of signalling ElementID down in the post model.
        /// </summary>
        public ICommand SignalElementIDDownCommand
        {
            get { return signalElementIDDownCommand; }
        }

        /// <summary>
        /// The command of signalling macro nodeID up in the post model.
        /// </summary>
        public ICommand SignalMacroNodeIDUpCommand
        {
            get { return signalMacroNodeIDUpCommand; }
        }


        /// <summary>
        /// The command of signalling macro NodeID down in the post model.
        /// </summary>
        public ICommand SignalMacroNodeIDDownCommand
        {
            get { return signalMacroNodeIDDownCommand; }
        }


        /// <summary>
        /// The command of signalling selection done
        /// </summary>
        public ICommand SelectionDoneCommand
        {
            get { return selectionDoneCommand; }
        }

        /// <summary>
        /// All item types that can be shown.
        /// </summary>
        public SelectionMode[] AvailableItemsToShow
        {
            // Fixed in the constructor from the scene's saved vector settings.
            get; private set;
        }

        /// <summary>
        /// Currently selected item type to be shown.
        /// </summary>
        public SelectionMode SelectedItemToShow
        {
            get { return selectedItemToShow; }
            set
            {
                if (selectedItemToShow != value)
                {
                    selectedItemToShow = value;
                    // The new mode reaches the scene and the button titles before any running
                    // selection is ended.
                    scene.SelectionMode = selectedItemToShow;
                    updateButtonLabels();
                    selectionDoneExecute(null); //if any active selection, end it
                    OnPropertyChanged("SelectedItemToShow");
                }
            }
        }


        /// <summary>
        /// Available node IDs
        /// </summary>
        public List<int> AvailableNodeIDs
        {
            get; private set;
        }

        /// <summary>
        /// The selected nodeID to signal in the model
        /// </summary>
        public int SignalNodeID
        {
            get { return signalNodeID; }
            set
            {
                if (signalNodeID != value)
                {
                    signalNodeID = value;
                    // IndexOf gives -1 for an ID missing from the list, which re-enables stepping
                    // up from the first entry.
                    currentNodeSignalIDIndex = AvailableNodeIDs.IndexOf(signalNodeID);
                    OnPropertyChanged("SignalNodeID");
                }
            }
        }


        /// <summary>
        /// The selected ElementID to signal in the model
        /// </summary>
        public int SignalElementID
        {
            get { return signalElementID; }
            set
            {
                if (signalElementID != value)
                {
                    signalElementID = value;
                    // setAvailableElementIDs assigns the list before this setter runs, so IndexOf
                    // searches the new group's IDs.
                    currentElementSignalIDIndex = AvailableElementIDs.IndexOf(signalElementID);
                    OnPropertyChanged("SignalElementID");
                }
            }
        }

        /// <summary>
        /// Available Macro node IDs
        /// </summary>
        public List<int> AvailableMacroNodeIDs
        {
            get; private set;
        }

        /// <summary>
        /// The selected MacroNodeID to signal in the model
        /// </summary>
        public int SignalMacroNodeID
        {
            get { return signalMacroNodeID; }
            set
            {
                if (signalMacroNodeID != value)
                {
                    signalMacroNodeID = value;
                    // Same index sync as SignalNodeID, against AvailableMacroNodeIDs.
                    currentMacroNodeSignalIDIndex = AvailableMacroNodeIDs.IndexOf(signalMacroNodeID);
                    OnPropertyChanged("SignalMacroNodeID");
                }
            }
        }


        /// <summary>
        /// Available element group names
        /// </summary>
        public ElementGroup[] AvailableElementGroups
        {
            get; private set;
        }


        /// <summary>
        /// Selected Element group to signal
        /// </summary>
        public ElementGroup SelectedElementGroupToSignal
        {
            get { return selectedElementGroupToSignal; }
            set
            {
                if (selectedElementGroupToSignal != value)
                {
                    selectedElementGroupToSignal = value;
                    // Switching groups reloads the element ID list and selects its first ID.
                    setAvailableElementIDs();
                    OnPropertyChanged("SelectedElementGroupToSignal");
                }
            }
        }


        /// <summary>
        /// Available element IDs for the selected element group
        /// </summary>
        public List<int> AvailableElementIDs
        {
            get { return availableElementIDs; }
            set
            {
                // This is a reference comparison. setAvailableElementIDs always builds a new list,
                // so the change is always raised.
                if (availableElementIDs != value)
                {
                    availableElementIDs = value;
                    OnPropertyChanged("AvailableElementIDs");
                }
            }
        }


        /// <summary>
        /// Visibility of selecting area box
        /// </summary>
        public Visibility SelectAreaBoxVisibility
        {
            get { return selectAreaBoxVisibility; }
            set
            {
                if (selectAreaBoxVisibility != value)
                {
                    selectAreaBoxVisibility = value;
                    OnPropertyChanged("SelectAreaBoxVisibility");
                }
            }
        }


        /// <summary>
        /// Whether to selet or not
        /// </summary>
        public bool IsCheckedAddToSelection
        {
            get { return isCheckedAddToSelection; }
            set
            {
                if (isCheckedAddToSelection != value)
                {
                    isCheckedAddToSelection = value;
                    // Add and remove are exclusive: turning one on clears the other. Clearing does
                    // not bounce back, because each setter acts only on a real change. For
                    // example, setting add true while remove is true sets remove false, and the
                    // remove setter leaves add alone because its value is false.
                    scene.AddToSelectionFlag = isCheckedAddToSelection;
                    if (value)
                        IsCheckedRemoveFromSelection = false;
                    OnPropertyChanged("IsCheckedAddToSelection");
                }
            }
        }

        /// <summary>
        /// Whether to selet or not
        /// </summary>
        public bool IsCheckedRemoveFromSelection
        {
            get { return isCheckedRemoveFromSelection; }
            set
            {
                if (isCheckedRemoveFromSelection != value)
                {
                    isCheckedRemoveFromSelection = value;
                    // Mirror of IsCheckedAddToSelection, pushed to the scene's remove flag.
                    scene.RemoveFromSelectionFlag = isCheckedRemoveFromSelection;
                    if (value)
                        IsCheckedAddToSelection = false;
                    OnPropertyChanged("IsCheckedRemoveFromSelection");
                }
            }
        }

        #endregion


        void updateButtonLabels()
        {
            // The enum value is turned into a display name with the current UI culture and
            // appended to fixed button prefixes.
            var selectedItemName = EnumToStringConverter.Instance.Convert(SelectedItemToShow, typeof(string), null, System.Threading.Thread.CurrentThread.CurrentUICulture);
            showAllSelectedCommand.Title = "Show all " + selectedItemName;
            clearAllSelectedCommand.Title = "Clear all " + selectedItemName;
        }

        void selectAreaExecute(object param)
        {
            // A visible box means a selection is in progress, so pressing the command again ends
            // it instead.
            if (SelectAreaBoxVisibility == Visibility.Visible)
            {
                selectionDoneExecute(null); //finish selecting
            }
            else
            {
                // Starting a selection syncs the mode, enables selection on the static
                // PostProcessScene flag, puts the scene into SelectPost control mode, shows the
                // box, and starts with neither add nor remove checked.
                scene.SelectionMode = SelectedItemToShow;
                PostProcessScene.SelectionEnabled = true;
                Scene.ControlMode = SceneControlMode.SelectPost;
                SelectAreaBoxVisibility = Visibility.Visible;
                IsCheckedAddToSelection = false;
                IsCheckedRemoveFromSelection = false;
            }
        }


        void clearAllExecute(object param)
        {
            // Clears the selection of every offered type, not only the current one. It then
            // redraws once and ends any running selection.
            foreach (var type in AvailableItemsToShow)
                scene.PostProcessObject.ClearSelection(type);
            scene.InvokeRedraw(true);
            selectionDoneExecute(null);
        }


        bool selectAreaCanExecute(object param)
        {
            // Without a post model the 2D view check is skipped.
            if (scene.PostProcessObject == null)
                return showItemCanExecute(param);
            else
                return showItemCanExecute(param) && scene.PostProcessObject.GetModelViewStyle() != ModelViewStyle.TwoD;
        }


        bool showItemCanExecute(object param)
        {
            // Always true, so commands using it stay enabled.
            return true;
        }


        void showAllSelectedExecute(object param)
        {
            // Selects every item of the current type only, then redraws and ends the selection
            // mode.
            scene.PostProcessObject.SelectAll(SelectedItemToShow);
            scene.InvokeRedraw(true);
            selectionDoneExecute(null);
        }

        void clearAllSelectedExecute(object param)
        {
            scene.PostProcessObject.ClearSelection(SelectedItemToShow);
            scene.InvokeRedraw(true);
            selectionDoneExecute(null);
        }

        void signalNodeExecute(object param)
        {
            // Signals the chosen node ID, asks for it to be recorded in the signal data, then
            // redraws.
            scene.PostProcessObject.SignalNode(signalNodeID, insertToSignalData: true);
            scene.InvokeRedraw(true);
        }

        void signalMacroNodeExecute(object param)
        {
            scene.PostProcessObject.SignalMacroNode(signalMacroNodeID, insertToSignalData: true);
            scene.InvokeRedraw(true);
        }


        void signalElementExecute(object param)
        {
            // An element is signalled by its ID together with its group ID, so nothing happens
            // without a group.
            if (SelectedElementGroupToSignal == null) return;
            var elementGroupID = SelectedElementGroupToSignal.ID;
            scene.PostProcessObject.SignalElement(signalElementID, elementGroupID, insertToSignalData: true);
            scene.InvokeRedraw(true);
        }


        void clearSignalExecute(object param)
        {
            // Redraws only when ClearSignal reports true, and passes false, unlike the other
            // redraw calls here.
            if (scene.PostProcessObject != null)
                if (scene.PostProcessObject.ClearSignal())
                    scene.InvokeRedraw(false);
        }


        /// <summary>
        /// Keeps AvailableElementIDs, SignalElementID and currentElementSignalIDIndex consistent
        /// after a group change. The list is assigned before the ID so the setter's IndexOf
        /// searches the new list.
        /// </summary>
        void setAvailableElementIDs()
        {
            if (SelectedElementGroupToSignal == null)
            {
                AvailableElementIDs = new List<int>();
                SignalElementID = 0;
                // Set explicitly because the setter skips its IndexOf when SignalElementID is
                // already 0, which would leave a stale index.
                currentElementSignalIDIndex = -1;
            }
            else
            {
                AvailableElementIDs = scene.PostProcessObject.GetAllElementsInGroup(SelectedElementGroupToSignal.ID).ToList();
                if (AvailableElementIDs.Count > 0)
                {
                    // Set before the ID for the same reason. If the first ID equals the previous
                    // one, the setter does not run and this index stands.
                    currentElementSignalIDIndex = 0;
                    SignalElementID = AvailableElementIDs[currentElementSignalIDIndex];
                }
                else
                {
                    SignalElementID = 0;
                    currentElementSignalIDIndex = -1;
                }
            }
        }


        void signalNodeIDUpExecute(object param)
        {
            // Moves forward one entry. The setter then recomputes the index with IndexOf.
            currentNodeSignalIDIndex++;
            SignalNodeID = AvailableNodeIDs[currentNodeSignalIDIndex];
        }


        bool signalNodeIDUpCanExecute(object param)
        {
            // With 3 IDs, index 2 gives 2 < 2, which is false, so stepping stops at the last
            // entry. An empty list gives -1 < -1, which is also false.
            return currentNodeSignalIDIndex < AvailableNodeIDs.Count - 1;
        }


        void signalNodeIDDownExecute(object param)
        {
            // Moves back one entry. The predicate below keeps the index from going below 0.
            currentNodeSignalIDIndex--;
            SignalNodeID = AvailableNodeIDs[currentNodeSignalIDIndex];
        }


        bool signalNodeIDDownCanExecute(object param)
        {
            // Disabled at the first entry and at -1.
            return currentNodeSignalIDIndex > 0;
        }


        void signalElementIDUpExecute(object param)
        {
            // Same stepping as nodes, over the current group's element IDs.
            currentElementSignalIDIndex++;
            SignalElementID = AvailableElementIDs[currentElementSignalIDIndex];
        }


        bool signalElementIDUpCanExecute(object param)
        {
            // A null list disables stepping instead of throwing.
            if (AvailableElementIDs == null) return false;
            return currentElementSignalIDIndex < AvailableElementIDs.Count - 1;
        }


        void signalElementIDDownExecute(object param)
        {
            // The predicate below stops this at index 0.
            currentElementSignalIDIndex--;
            SignalElementID = AvailableElementIDs[currentElementSignalIDIndex];
        }


        bool signalElementIDDownCanExecute(object param)
        {
            // Disabled at the first entry and at -1, the value used for an empty group.
            return currentElementSignalIDIndex > 0;
        }


        void signalMacroNodeIDUpExecute(object param)
        {
            // Same stepping as nodes, over the macro node IDs.
            currentMacroNodeSignalIDIndex++;
            SignalMacroNodeID = AvailableMacroNodeIDs[currentMacroNodeSignalIDIndex];
        }

        bool signalMacroNodeIDUpCanExecute(object param)
        {
            // A null list disables stepping instead of throwing.
            if (AvailableMacroNodeIDs == null) return false;
            return currentMacroNodeSignalIDIndex < AvailableMacroNodeIDs.Count - 1;
        }


        void signalMacroNodeIDDownExecute(object param)
        {
            // The predicate below stops this at index 0.
            currentMacroNodeSignalIDIndex--;
            SignalMacroNodeID = AvailableMacroNodeIDs[currentMacroNodeSignalIDIndex];
        }


        bool signalMacroNodeIDDownCanExecute(object param)
        {
            // Disabled at the first entry and at -1.
            return currentMacroNodeSignalIDIndex > 0;
        }


        void selectionDoneExecute(object param)
        {
            // Called from the SelectedItemToShow setter, so it must not change the scene or the
            // box during construction.
            if (initializing) return;
            // Ends any area selection: clears both flags in the scene, hides the box, returns the
            // scene to no control mode and turns off the static selection flag.
            IsCheckedAddToSelection = false;
            IsCheckedRemoveFromSelection = false;
            SelectAreaBoxVisibility = Visibility.Collapsed;
            Scene.ControlMode = SceneControlMode.None;
            PostProcessScene.SelectionEnabled = false;
        }


        void setupNodeIDs()
        {
            // Same pattern as setAvailableElementIDs: the list is loaded first, then the first ID
            // is chosen with its index, or 0 and -1 when empty.
            AvailableNodeIDs = scene.PostProcessObject.GetAllNodeIDs().ToList();
            if (AvailableNodeIDs.Count > 0)
            {
                currentNodeSignalIDIndex = 0;
                SignalNodeID = AvailableNodeIDs[currentNodeSignalIDIndex];
            }
            else
            {
                // Index is set after the ID here, because the setter's IndexOf on an empty list
                // also yields -1.
                SignalNodeID = 0;
                currentNodeSignalIDIndex = -1;
            }
        }

        void setupMacroNodeIDs()
        {
            // Same loading and first-ID choice as setupNodeIDs, for macro nodes.
            AvailableMacroNodeIDs = scene.PostProcessObject.GetAllMacroNodeIDs().ToList();
            if (AvailableMacroNodeIDs.Count > 0)
            {
                currentMacroNodeSignalIDIndex = 0;
                SignalMacroNodeID = AvailableMacroNodeIDs[currentMacroNodeSignalIDIndex];
            }
            else
            {
                SignalMacroNodeID = 0;
                currentMacroNodeSignalIDIndex = -1;
            }
        }


        /// <summary>
        /// Dispose the resources.
        /// </summary>
        /// <param name="disposing">If true, means release all managed and unmanaged resources.
        /// Other, only release unmanaged resources</param>
        protected override void Dispose(bool disposing)
        {
            // Clearing both flags through their setters also resets the scene's add/remove flags.
            // The static selection flag is always turned off, but the control mode is reset only
            // when disposing is true. Signals are cleared in either case before the base disposal
            // runs.
            IsCheckedAddToSelection = false;
            IsCheckedRemoveFromSelection = false;
            PostProcessScene.SelectionEnabled = false;
            if (disposing)
                Scene.ControlMode = SceneControlMode.None;
            clearSignalExecute(null);
            base.Dispose(disposing);
        }

    }
}
