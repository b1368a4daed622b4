/*
 * Drives the selection panel of a post-processing scene. It lists the user-made selections of the
 * parent project and mirrors the current one into the post-process object's highlighted nodes,
 * elements and element integration points. It also switches the scene's picking mode and its
 * add/remove flags. Create or edit sets EditingSelection and turns picking on through
 * prepareToEditCurrentSelection; save then copies the highlighted entities back into the
 * selection, while cancel restores the saved name and highlight or removes a selection that was
 * never saved. Disposal cancels an unfinished edit and turns the scene's shared static picking
 * switch off.
 */
using AtenaStudio.Graphics;
using AtenaStudio.ObjectModel;
using AtenaStudio.UserInterface;
using AtenaStudio.Utils;
using RennoVex;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace AtenaStudio.ViewModel
{
    public class SelectionViewModel : ViewModelBase, ITextBoxController
    {
        #region Fields

        /// <summary>
        /// Scene whose current selection, picking mode and add/remove flags this class drives;
        /// postProcess is read from it once in the constructor and holds the highlight state that
        /// every command reads or rewrites.
        /// </summary>
        PostProcessScene scene;
        PostProcess postProcess;
        #region commands
        RelayCommand removeCurrentSelectionCommand, editCurrentSelectionCommand, showEditSelectionCommand, saveSelectionCommand, createNewSelectionCommand, cancelEditingSelectionCommand, addSelectionCommand, addLayerCommand; 
        #endregion

        /// <summary>
        /// currentSelection holds the EmptySelection placeholder, not null, for "no selection"; the
        /// scene is given null instead. selectionToAdd and layerToAdd feed the two add commands.
        /// </summary>
        Selection currentSelection, selectionToAdd, layerToAdd;
        EntitiesToSelect currentEntitiesToSelect;
        /// <summary>
        /// Snapshot taken in prepareToEditCurrentSelection and written back by cancel, because
        /// SelectionName renames the live selection as the user types.
        /// </summary>
        string savedSelectionName;

        /// <summary>
        /// savedIsCheckedSelectInternalEntities is the hidden-faces state captured when editing
        /// starts; save and cancel both restore it.
        /// </summary>
        bool savedIsCheckedSelectInternalEntities, isCheckedAddToSelection, isCheckedRemoveFromSelection;
        /// <summary>
        /// editingSelection is true from create/edit until save/cancel; definingNewSelection tells
        /// cancel whether the selection was created in this edit and so has to be removed rather
        /// than restored.
        /// </summary>
        bool editingSelection, definingNewSelection;
        Visibility selectionDefinitionBoxVisibility; 
        #endregion

        #region Constructor
        public SelectionViewModel(PostProcessScene scene)
        {
            this.scene = scene;
            postProcess = scene.PostProcessObject;

            // Each command's CanExecute delegate checks the same conditions that its Execute
            // method guards against.
            showEditSelectionCommand = new RelayCommand(showEditSelectionExecute);
            createNewSelectionCommand = new RelayCommand(createNewSelectionExecute, createNewSelectionCanExecute);
            removeCurrentSelectionCommand = new RelayCommand(removeCurrentSelectionExecute, removeCurrentSelectionCanExecute);
            editCurrentSelectionCommand = new RelayCommand(editCurrentSelectionExecute, editCurrentSelectionCanExecute);
            saveSelectionCommand = new RelayCommand(saveSelectionExecute);
            cancelEditingSelectionCommand = new RelayCommand(cancelEditingSelectionExecute);
            addSelectionCommand = new RelayCommand(addSelectionExecute, addSelectionCanExecute);
            addLayerCommand = new RelayCommand(addLayerExecute, addLayerCanExecute);

            SelectionDefinitionBoxVisibility = Visibility.Hidden;

            //Parent project must be present
            var p = Analysis.Current.ParentProject;
            // Only selections whose origin is AtenaStudio are listed as user-editable; selections
            // from other origins still appear in the grouped list and as sources to add.
            var userSelections = p.Selections.Where(s => s.Origin == SelectionOrigins.AtenaStudio);
            AvailableUserSelections = new ObservableCollection<Selection>(userSelections);
            var noSelection = new EmptySelection();
            // The placeholder sits at index 0. Removal never takes it out and new selections are
            // appended, so after a removal FirstOrDefault falls back to it.
            AvailableUserSelections.Insert(0, noSelection);
            // Writes the field rather than the property, so construction neither redraws the
            // highlight nor writes back to scene.CurrentSelection.
            currentSelection = scene.CurrentSelection ?? noSelection;
            AvailableSelectionsDividedIntoGroups = p.GetSelectionsDividedIntoGroups(true, true);
            AvailableLayers = p.GetNonEmptyLayers(true, true);
            SelectionToAdd = p.GetFirstValidSelection(true, true);
            LayerToAdd = p.GetFirstValidLayer(true, true);
            AvailableEntitiesToSelect = HelperFunctions.GetValuesOfEnum<EntitiesToSelect>(EntitiesToSelect.None);
            // Assigned through the property, whose setter also sets scene.SelectionMode and clears
            // both add/remove checkboxes whenever the value changes.
            CurrentEntitiesToSelect = EntitiesToSelect.Nodes;
        } 
        #endregion

        #region Public Properties

        public bool HasModel
        {
            get
            {
                return true;
            }
        }

        #region Selection Elements
        public ObservableCollection<Selection> AvailableUserSelections { get; private set; }
        public ObservableCollection<Selection> AvailableSelectionsDividedIntoGroups { get; private set; }
        public ObservableCollection<Selection> AvailableLayers { get; private set; }
        /// <summary>
        /// SelectionToAdd and LayerToAdd are only read by the add commands; changing them alters no
        /// highlight until a command runs.
        /// </summary>
        public Selection SelectionToAdd
        {
            get { return selectionToAdd; }
            set
            {
                if (selectionToAdd != value)
                {
                    selectionToAdd = value;
                    OnPropertyChanged(nameof(SelectionToAdd));
                }
            }
        }
        public Selection LayerToAdd
        {
            get { return layerToAdd; }
            set
            {
                if (layerToAdd != value)
                {
                    layerToAdd = value;
                    OnPropertyChanged(nameof(LayerToAdd));
                }
            }
        }
        /// <summary>
        /// Any change redraws the highlight from the new selection's stored entities. While
        /// editing, the internal element IP set is kept, so an IP-only view stays as it is. An
        /// EmptySelection is handed to the scene as null.
        /// </summary>
        public Selection CurrentSelection
        {
            get { return currentSelection; }
            set
            {
                if (currentSelection != value)
                {
                    currentSelection = value;
                    //PostProcessScene online current only user selections, if it isn't a selection that object's already changed
                    updateSelectedEntitiesInPostProcessObject(!editingSelection);
                    scene.CurrentSelection = (currentSelection is EmptySelection) ? null : currentSelection;
                    OnPropertyChanged(nameof(CurrentSelection));
                }
            }
        }
        /// <summary>
        /// Switching is refused while editing, because switching would overwrite the highlight that
        /// is being edited with another selection's stored entities.
        /// </summary>
        public bool CanChangeCurrentSelection 
        {
            get { return AvailableUserSelections.Count > 0 && !EditingSelection; }
        } 
        #endregion

        #region TextBox Name
        /// <summary>
        /// Reads and writes Name on the current selection object itself, so typing renames it at
        /// once; cancel undoes this with savedSelectionName.
        /// </summary>
        public string SelectionName
        {
            get { return (CurrentSelection != null) ? CurrentSelection.Name : string.Empty; }
            set
            {
                if (CurrentSelection != null && CurrentSelection.Name != value)
                {
                    CurrentSelection.Name = value;
                    OnPropertyChanged(nameof(SelectionName));
                }
            }
        }
        #endregion

        #region Types of entity to select
        public EntitiesToSelect[] AvailableEntitiesToSelect { get; private set; }
        public EntitiesToSelect CurrentEntitiesToSelect
        {
            get { return currentEntitiesToSelect; }
            set
            {
                // The highlight adjustments below run only on a real change and before the new
                // value is stored, because the first test compares against the mode being left.
                if (currentEntitiesToSelect != value)
                {
                    //From selection of ElementIPs to another one without clear selection mode: save the element ips selections in a dictionary, clear the ips selection and make selected again the element ips saved in the dictionary 
                    //I create a selection within this explorer (in an indipendent way) because, for not lose previous selection, you must work with three different ElementIP modes at the same time
                    if (currentEntitiesToSelect == EntitiesToSelect.ElementIps)
                    {
                        // Leaving ElementIps: the picked IPs are saved, both IP highlight modes
                        // are cleared so that the "select all internal" set is dropped, and the
                        // saved IPs are selected again, so only what the user picked stays
                        // highlighted.
                        var selectedIps = postProcess.GetSelectedElementIPs();
                        postProcess.ClearSelection(SelectionMode.SelectElementIP);
                        postProcess.ClearSelection(SelectionMode.SelectElementIPInternal); 
                        postProcess.SelectElementIPs(selectedIps);
                        scene.InvokeRedraw(); //Make entire scene visible while only ElementIPs are visible
                    }
                    else if (value == EntitiesToSelect.ElementIps)
                    {
                        // Entering ElementIps: every internal IP is selected, which the comment on
                        // the redraw ties to IP-only visibility.
                        postProcess.SelectAll(SelectionMode.SelectElementIPInternal);
                        scene.InvokeRedraw(); //Make ElementIPs visible and the rest of the entities not visible
                    }

                    currentEntitiesToSelect = value;
                    // Nodes, Elements and ElementIps map to their scene picking modes; any other
                    // enum value falls to SelectionMode.None.
                    if (currentEntitiesToSelect == EntitiesToSelect.Nodes)
                        scene.SelectionMode = SelectionMode.SelectNode;
                    else if (currentEntitiesToSelect == EntitiesToSelect.Elements)
                        scene.SelectionMode = SelectionMode.SelectElement;
                    else if (currentEntitiesToSelect == EntitiesToSelect.ElementIps)
                        scene.SelectionMode = SelectionMode.SelectElementIP;
                    else
                        scene.SelectionMode = SelectionMode.None; //Mode not covered
                    // The chained assignment clears Remove and then Add; each change is also
                    // forwarded to the scene flags, so a mode switch never carries an add/remove
                    // modifier over.
                    IsCheckedAddToSelection = IsCheckedRemoveFromSelection = false;
                    OnPropertyChanged(nameof(CurrentEntitiesToSelect));
                }
            }
        }
        #endregion

        public bool EditingSelection 
        { 
            get { return editingSelection; }
            set 
            {
                if (editingSelection != value)
                {
                    editingSelection = value;
                    // The selection definition box is shown exactly while editing, and the
                    // visibility is set before EditingSelection's own notification fires.
                    SelectionDefinitionBoxVisibility = editingSelection ? Visibility.Visible : Visibility.Hidden;
                    OnPropertyChanged(nameof(EditingSelection));
                }
            }
        }
        public Visibility SelectionDefinitionBoxVisibility
        {
            get { return selectionDefinitionBoxVisibility; }
            set 
            {
                if (selectionDefinitionBoxVisibility != value)
                {
                    selectionDefinitionBoxVisibility = value;
                    OnPropertyChanged(nameof(SelectionDefinitionBoxVisibility)); 
                }
            }
        }

        #region Commands
        public ICommand CreateNewSelectionCommand
        {
            get { return createNewSelectionCommand; }
        }
        public ICommand SaveSelectionCommand
        {
            get { return saveSelectionCommand; }
        }
        public ICommand RemoveCurrentSelectionCommand
        {
            get { return removeCurrentSelectionCommand; }
        }
        public ICommand EditCurrentSelectionCommand
        {
            get { return editCurrentSelectionCommand; }
        }
        public ICommand CancelEditingSelectionCommand
        {
            get { return cancelEditingSelectionCommand; }
        }
        public ICommand ShowEditSelectionCommand
        {
            get { return showEditSelectionCommand; }
        }
        public ICommand AddSelectionCommand
        {
            get { return addSelectionCommand; }
        }
        public ICommand AddLayerCommand
        {
            get { return addLayerCommand; }
        } 
        #endregion

        #region Additional checkboxes
        /// <summary>
        /// Mutually exclusive with IsCheckedRemoveFromSelection: checking one unchecks the other
        /// through its setter. Unchecking never touches the other flag, so the two setters cannot
        /// call each other in a loop.
        /// </summary>
        public bool IsCheckedAddToSelection 
        {
            get { return isCheckedAddToSelection; }
            set 
            {
                if (isCheckedAddToSelection != value)
                {
                    isCheckedAddToSelection = value;
                    // Forwarded to the scene at once, before the change notification.
                    scene.AddToSelectionFlag = isCheckedAddToSelection;
                    if (value == true)
                        IsCheckedRemoveFromSelection = false;
                    OnPropertyChanged(nameof(IsCheckedAddToSelection));
                }
            }
        }
        public bool IsCheckedRemoveFromSelection 
        {
            get { return isCheckedRemoveFromSelection; }
            set 
            {
                if (isCheckedRemoveFromSelection != value)
                {
                    isCheckedRemoveFromSelection = value;
                    scene.RemoveFromSelectionFlag = isCheckedRemoveFromSelection;
                    if (value == true)
                        IsCheckedAddToSelection = false;
                    OnPropertyChanged(nameof(IsCheckedRemoveFromSelection));
                }
            }

        }
        /// <summary>
        /// Has no backing field and reads postProcess.ShowHiddenFaces directly. A direct write to
        /// that property, as saveSelectionExecute does in one branch, therefore raises no
        /// notification here.
        /// </summary>
        public bool IsCheckedSelectInternalEntities
        {
            get { return postProcess.ShowHiddenFaces; }
            set
            {
                if (postProcess.ShowHiddenFaces != value)
                {
                    postProcess.ShowHiddenFaces = value;
                    scene.InvokeRedraw();
                    OnPropertyChanged(nameof(IsCheckedSelectInternalEntities));
                }
            }
        }
        #endregion 
        #endregion

        #region Private Methods
        /// <summary>
        /// Opens a modal dialog whose view model works on the same postProcess. Only on OK is the
        /// highlight replaced with the nodes, elements and IPs returned by the dialog; on any other
        /// result the highlight is left untouched.
        /// </summary>
        private void showEditSelectionExecute(object param)
        {
            var wnd = new EditSelectionDialog();
            var model = new EditSelectionViewModel(postProcess);
            wnd.DataContext = model;
            //Highlight selected nodes/eles/elips will execute in the dialog window
            if (wnd.ShowDialog() == true)
            {
                postProcess.ClearSelection(SelectionMode.SelectNode);
                postProcess.ClearSelection(SelectionMode.SelectElement);
                postProcess.ClearSelection(SelectionMode.SelectElementIP);

                //I check the ElementIP selection mode because this mode turn not visible all the ElementIPInternal instances
                if (CurrentEntitiesToSelect != EntitiesToSelect.ElementIps)
                    postProcess.ClearSelection(SelectionMode.SelectElementIPInternal);
                postProcess.SelectNodes(model.GetSelectedNodes());
                postProcess.SelectElements(model.GetSelectedElements());
                postProcess.SelectElementIPs(model.GetSelectedElementIps());
                scene.InvokeRedraw(); 
            }
        }

        /// <summary>
        /// Takes the current selection out of the project (when an analysis exists) and out of the
        /// list, then falls back to the placeholder. It also resets the edit flags and scene
        /// control mode and rebuilds the grouped list.
        /// </summary>
        private void removeCurrentSelectionExecute(object param)
        {
            // The EditingSelection guard means cancel has to clear EditingSelection before calling
            // this method for a new selection, or the removal is skipped.
            if (EditingSelection || CurrentSelection == null || CurrentSelection is EmptySelection)
                return;
            //Could be that a selection wasn't saved in the project
            if (Analysis.Current != null)
               Analysis.Current.ParentProject.Selections.Remove(CurrentSelection);
            //Remove the item anyway from the choosable selections
            AvailableUserSelections.Remove(CurrentSelection);
            // Goes through the CurrentSelection setter, so the highlight is redrawn from the
            // placeholder's contents and the scene receives null.
            CurrentSelection = AvailableUserSelections.FirstOrDefault();
            EditingSelection = false;
            definingNewSelection = false;
            Graphics.Scene.ControlMode = SceneControlMode.None;
            OnPropertyChanged(() => CanChangeCurrentSelection);
            divideSelectionsIntoGroups();
        }

        /// <summary>
        /// Needs a loaded analysis and the same conditions as editing, and also refuses when any
        /// activity of the project lists this selection. For example, a selection used by one
        /// activity stays enabled for edit but disabled for remove.
        /// </summary>
        private bool removeCurrentSelectionCanExecute(object param)
        {
            if (Analysis.Current == null) return false;
            //Check if the selection of the current explorer is referenced in anyone of the activities
            //If yes, not delete it
            return editCurrentSelectionCanExecute(param) && !Analysis.Current.ParentProject.Activities.Any(act => act.Selections.Contains(CurrentSelection));
        }

        private bool editCurrentSelectionCanExecute(object param)
        {
            return (CurrentSelection != null && !(CurrentSelection is EmptySelection) && !EditingSelection);
        }

        /// <summary>
        /// Starts editing an existing selection. In ElementIps mode every internal IP is selected
        /// first, so that IPs stay pickable during the edit.
        /// </summary>
        private void editCurrentSelectionExecute(object param)
        {
            if (EditingSelection || CurrentSelection == null || CurrentSelection is EmptySelection)
                return;
            EditingSelection = true;
            //Elements and ElementIP are mutual exclusive in visibility, Element needed due to possibility that has been ElementIPInternal
            if (CurrentEntitiesToSelect == EntitiesToSelect.ElementIps)
            {
                postProcess.SelectAll(SelectionMode.SelectElementIPInternal);
                scene.InvokeRedraw(); //Only ElementIP will be visible
            }
            prepareToEditCurrentSelection();
        }
        /// <summary>
        /// Creates a selection and enters edit mode on it. The mode is forced to Nodes first, which
        /// also undoes the IP-only state if ElementIps was active.
        /// </summary>
        private void createNewSelectionExecute(object param)
        {
            if (EditingSelection)
                return;
            EditingSelection = true;
            definingNewSelection = true;
            //Entering in edit mode need to be Nodes mode
            CurrentEntitiesToSelect = EntitiesToSelect.Nodes;
            //Assigned selection name (is evaluated only after has executed the add)
            int newID = 1;
            // The new ID is the largest ID among all project selections, of any origin, plus one;
            // for example IDs 1, 2 and 7 give 8. An empty project gives 1.
            if (Analysis.Current.ParentProject.Selections.Count > 0)
                newID = Analysis.Current.ParentProject.Selections.Max(sel => sel.ID) + 1; 
            var newSelection = new Selection(newID, SelectionOrigins.AtenaStudio);
            // The number in the name comes from the helper applied to the names currently listed,
            // placeholder included.
            newSelection.Name = "Selection " + HelperFunctions.GetNextNumberFromListOfNumberedTitles(AvailableUserSelections.Select(s => s.Name)).ToString();
            // EditingSelection is already true here, so the setter redraws without clearing the
            // internal IP set.
            CurrentSelection = newSelection;
            AvailableUserSelections.Add(newSelection);
            //Needed during the current session to highlight the entities of the current explorer
            Analysis.Current.ParentProject.Selections.Add(newSelection);
            prepareToEditCurrentSelection();
        }

        /// <summary>
        /// Shared entry into edit mode for create and edit. It turns on static picking in
        /// PostProcessScene and the SelectPost control mode, refreshes the bound name and switch
        /// state, takes the snapshots that cancel relies on, and asks the bound text box to select
        /// its text.
        /// </summary>
        private void prepareToEditCurrentSelection()
        {
            PostProcessScene.SelectionEnabled = true;
            Graphics.Scene.ControlMode = SceneControlMode.SelectPost;
            OnPropertyChanged(() => SelectionName);
            OnPropertyChanged(() => CanChangeCurrentSelection);
            savedSelectionName = SelectionName;
            savedIsCheckedSelectInternalEntities = IsCheckedSelectInternalEntities;
            // The event is raised only when something is subscribed.
            if (SelectAllTextInTextBox != null)
                SelectAllTextInTextBox(this);
        }

        private bool createNewSelectionCanExecute(object param)
        {
            return !EditingSelection; 
        }

        /// <summary>
        /// Stores whatever the post-process object currently has highlighted as the selection's
        /// contents. The selection is replaced entirely rather than merged, and the project is
        /// marked as needing a save.
        /// </summary>
        private void saveSelectionExecute(object param)
        {
            CurrentSelection.SelectedNodes = postProcess.GetSelectedNodes();
            CurrentSelection.SelectedElements = postProcess.GetSelectedElements();
            CurrentSelection.SelectedElementIps = postProcess.GetSelectedElementIPs();
            // In ElementIps mode the select-all internal set is dropped and only the stored IPs
            // are highlighted again, so the saved picks stay visible.
            if (CurrentEntitiesToSelect == EntitiesToSelect.ElementIps)
            {
                postProcess.ClearSelection(SelectionMode.SelectElementIPInternal);
                postProcess.SelectElementIPs(CurrentSelection.SelectedElementIps);
            }
            EditingSelection = false;
            definingNewSelection = false;
            PostProcessScene.SelectionEnabled = false;
            Graphics.Scene.ControlMode = SceneControlMode.None;
            OnPropertyChanged(() => CanChangeCurrentSelection);
            IsCheckedAddToSelection = IsCheckedRemoveFromSelection = false;
            Analysis.Current.ParentProject.NeedToSave = true;
            //At this point the selection has to turn visible itself, restores the selection visible of the selected activity
            if (scene.CurrentActivity != null && scene.CurrentActivity.Selections.Contains(CurrentSelection))
            {
                //Visible the current activity, so shading and elevation can be shown when enable/disable these property
                postProcess.ShowHiddenFaces = savedIsCheckedSelectInternalEntities;
                ActivityControlViewModel.SetVisibleActivity(scene.CurrentActivity, postProcess, scene);
                scene.InvokeRedraw();
            }
            else
            {
                IsCheckedSelectInternalEntities = savedIsCheckedSelectInternalEntities;
                // In ElementIps mode a redraw is forced here, since the setter above may not have
                // redrawn.
                if (CurrentEntitiesToSelect == EntitiesToSelect.ElementIps)
                    scene.InvokeRedraw();
            }
            divideSelectionsIntoGroups();
        }
        /// <summary>
        /// Builds a new grouped collection from the project and notifies, rather than updating the
        /// existing instance, so bindings pick up the new list.
        /// </summary>
        private void divideSelectionsIntoGroups()
        {
            AvailableSelectionsDividedIntoGroups = Analysis.Current.ParentProject.GetSelectionsDividedIntoGroups(true, true);
            OnPropertyChanged(() => AvailableSelectionsDividedIntoGroups);
        }
        private void cancelEditingSelectionExecute(object param)
        {
            // EditingSelection is cleared first; the new-selection branch depends on this, because
            // removeCurrentSelectionExecute returns early while editing.
            EditingSelection = false;
            IsCheckedSelectInternalEntities = savedIsCheckedSelectInternalEntities;
            // For an existing selection the name is restored and the highlight is redrawn from the
            // stored lists, which discards any picks that were not saved.
            if (!definingNewSelection)
            {
                PostProcessScene.SelectionEnabled = false;
                Graphics.Scene.ControlMode = SceneControlMode.None;
                SelectionName = savedSelectionName;
                //will clear all previous (still not saved) highlights if any
                updateSelectedEntitiesInPostProcessObject(); 
                OnPropertyChanged(() => CanChangeCurrentSelection);
            }
            else
            {
                IsCheckedAddToSelection = IsCheckedRemoveFromSelection = false;
                removeCurrentSelectionExecute(null);
            }
        }

        //Will style current selection and reset previous selection
        private void updateSelectedEntitiesInPostProcessObject(bool hideElementIps = true)
        {
            if (currentSelection != null)
            {
                postProcess.ClearSelection(SelectionMode.SelectNode);
                postProcess.ClearSelection(SelectionMode.SelectElement);
                postProcess.ClearSelection(SelectionMode.SelectElementIP);
                if (hideElementIps)
                    postProcess.ClearSelection(SelectionMode.SelectElementIPInternal);
                postProcess.SelectNodes(currentSelection.SelectedNodes);
                postProcess.SelectElements(currentSelection.SelectedElements);
                postProcess.SelectElementIPs(currentSelection.SelectedElementIps);
                scene.InvokeRedraw();
            }
        }
        /// <summary>
        /// Adds the chosen selection's entities on top of the existing highlight without clearing
        /// it first, so repeated adds build up a union; the selection itself is unchanged until
        /// save.
        /// </summary>
        private void addSelectionExecute(object param)
        {
            postProcess.SelectNodes(SelectionToAdd.SelectedNodes);
            postProcess.SelectElements(SelectionToAdd.SelectedElements);
            postProcess.SelectElementIPs(SelectionToAdd.SelectedElementIps);
            scene.InvokeRedraw();
        }
        /// <summary>
        /// Same merge as addSelectionExecute, taking its entities from the chosen layer.
        /// </summary>
        private void addLayerExecute(object param)
        {
            postProcess.SelectNodes(LayerToAdd.SelectedNodes);
            postProcess.SelectElements(LayerToAdd.SelectedElements);
            postProcess.SelectElementIPs(LayerToAdd.SelectedElementIps);
            scene.InvokeRedraw();
        }
        private bool addSelectionCanExecute(object param)
        {
            //EditingSelection clear the SelectionToAdd
            return !(SelectionToAdd is EmptySelection); 
        }
        private bool addLayerCanExecute(object param)
        {
            //EditingSelection clear the LayerToAdd
            return !(LayerToAdd is EmptySelection);
        }
        #endregion

        #region IDisposable
        /// <summary>
        /// When disposing, an unfinished edit is cancelled first, which restores the name or
        /// removes a new selection. The scene's add/remove flags and the static picking switch are
        /// reset on every call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            //if the user is editing the selection when tab gets delete, restore the status of the objects 
            //before the start of the selection process
            if (disposing && EditingSelection == true)
                cancelEditingSelectionExecute(null);
            scene.AddToSelectionFlag = scene.RemoveFromSelectionFlag = false;
            PostProcessScene.SelectionEnabled = false;
            if (disposing)
            {
                // Setting the placeholder through CurrentSelection redraws the highlight from it
                // and clears scene.CurrentSelection; SelectionToAdd also takes the placeholder
                // from the user list.
                CurrentSelection = AvailableUserSelections.OfType<EmptySelection>().FirstOrDefault();
                SelectionToAdd = AvailableUserSelections.OfType<EmptySelection>().FirstOrDefault();
            }
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Raised by prepareToEditCurrentSelection with this view model as argument, so the name
        /// box can select its text when editing starts.
        /// </summary>
        public event SelectAllEventHandler SelectAllTextInTextBox;
    }
}
