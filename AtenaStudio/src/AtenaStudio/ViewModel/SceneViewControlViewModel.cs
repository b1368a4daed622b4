/*
 * Backs a WPF panel that lists the saved scene views of a post-processing scene and lets the user
 * create, edit, rename, remove, apply, overwrite and import them, and choose which SceneViewGroups
 * flags each view carries. The view list and the current selection live in the static
 * SceneViewManager, so AvailableViews and SelectedView read and write its state rather than fields
 * of this class. Create, edit and import are modal flows: each is entered by one command, which
 * sets a flag and shows a panel, and left by its save/OK or cancel command, which clears that
 * flag. While any flow is open, NothingInProgress is false and the other commands are disabled.
 * Tri-state checkboxes map onto the selected view's group flags, and every change of those flags
 * recomputes all checkboxes through updateGroupCheckboxes.
 */
using AtenaStudio.Graphics;
using AtenaStudio.ObjectModel;
using AtenaStudio.UserInterface;
using AtenaStudio.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Controls;
using RennoVex;
using System;



namespace AtenaStudio.ViewModel
{
    /// <summary>
    /// Container for Saved Scans
    /// </summary>
    public class SceneViewControlViewModel : ViewModelBase, ITextBoxController
    {
        /// <summary>
        /// Base text for generated view names. It is passed with all existing titles to
        /// HelperFunctions.GetSuitableName when a new view is created.
        /// </summary>
        private const string VIEW_NAME = "View ";
        private RelayCommand applyViewCommand;
        private RelayCommand editViewCommand;
        private RelayCommand saveViewCommand;
        private RelayCommand createNewViewCommand;
        private RelayCommand cancelEditingViewCommand;
        private RelayCommand removeViewCommand;
        private RelayCommand importViewCommand;
        private RelayCommand replaceByCurrentCommand;
        private RelayCommand browseViewFileCommand;
        private RelayCommand oKImportCommand;
        private RelayCommand cancelImportCommand;
        private bool canImportView;
        private bool canImportActivities;
        private bool canImportSelections;
        private string viewFileFullPath;
        private Visibility importViewPanelVisiblity;
        private Visibility viewDefinitionPanelVisibility;
        private Visibility viewFileErrorVisibility;
        /// <summary>
        /// Three-state values for the group checkboxes: true when every flag of the group is set,
        /// null when only some are, false when none are (see getIsCheckedValue).
        /// </summary>
        private bool? isCheckedViewSettings;
        private bool? isCheckedVisibleDomain;
        private bool? isCheckedGeneral;
        private bool? isCheckedAll;
        /// <summary>
        /// Live scene given to the constructor. It is the target of Apply and the source for Save
        /// (on create) and Replace by Current.
        /// </summary>
        private PostProcessScene referencedScene;
        /// <summary>
        /// Meaning depends on the flow. While creating, it is the previously selected view,
        /// reselected on cancel. While editing, it is a new SceneView built from the selected one,
        /// and cancel reads its title and groups to restore them.
        /// </summary>
        private SceneView backupCurrentView;
        /// <summary>
        /// These three flags drive NothingInProgress. Each flow sets one of them and its closing
        /// command clears it.
        /// </summary>
        private bool isCreatingView;
        private bool isEditingView;
        private bool isImportingView;

        /// <summary>
        /// Event to select all text in TextBox
        /// </summary>
        public event SelectAllEventHandler SelectAllTextInTextBox;


        /// <summary>
        /// Constructor
        /// </summary>
        public SceneViewControlViewModel(PostProcessScene referencedScene)
        {
            this.referencedScene = referencedScene;

            // Default views and project views are imported only when the manager reports they are
            // needed. Project views also require a current analysis with a parent project, because
            // its project filename is the source.
            if (SceneViewManager.NeedToImportDefaultViews)
                SceneViewManager.ImportDefaultViews();
            if (SceneViewManager.NeedToImportProjectViews && Analysis.Current != null && Analysis.Current.ParentProject != null)
                SceneViewManager.ImportProjectViews(Analysis.Current.ParentProject.ProjectFilename);

            // Views are pruned once per construction, before AvailableViews and SelectedView are
            // read, so the bound list starts from the pruned set.
            SceneViewManager.RemoveEmptyViews();

            // Command objects
            applyViewCommand = new RelayCommand(applyExecute, applyCanExecute);
            // Each command pairs an execute method with a CanExecute predicate. Cancel import and
            // browse have no predicate.
            createNewViewCommand = new RelayCommand(createNewViewExecute, creatingNewViewCanExecute);
            editViewCommand = new RelayCommand(editViewExecute, editViewCanExecute);
            saveViewCommand = new RelayCommand(saveViewExecute, saveViewCanExecute);
            cancelEditingViewCommand = new RelayCommand(cancelEditingViewExecute, cancelEditingViewCanExecute);
            replaceByCurrentCommand = new RelayCommand(replaceByCurrentExecute, replaceByCurrentCanExecute);
            removeViewCommand = new RelayCommand(removeViewExecute, removeViewCanExecute);
            importViewCommand = new RelayCommand(importViewExecute, importViewCanExecute);
            oKImportCommand = new RelayCommand(okImportExecute, okImportCanExecute);
            cancelImportCommand = new RelayCommand(cancelImportExecute);
            browseViewFileCommand = new RelayCommand(browseViewFileExecute);

            // Import tab
            ViewFileFullPath = string.Empty;
            // All three import options start enabled, so OK import needs only a file path to
            // become available.
            CanImportView = true;
            CanImportActivities = true;
            CanImportSelections = true;

            // No flow is open at start, which makes NothingInProgress true.
            isCreatingView = false;
            isEditingView = false;
            isImportingView = false;

            // Both side panels and the import error message start hidden.
            ViewDefinitionPanelVisibility = Visibility.Collapsed;
            ImportViewPanelVisiblity = Visibility.Collapsed;
            ViewFileErrorVisibility = Visibility.Collapsed;

            // Bind Views
            AvailableViews = SceneViewManager.SceneViews;
            // Both assignments write back the value the manager already holds, so their setters
            // change nothing and raise no notifications. This is why the checkboxes are filled by
            // the explicit call below.
            SelectedView = SceneViewManager.SelectedSceneView;

            // Without this call, the IsChecked* properties would stay null (indeterminate) until
            // the selection changed.
            updateGroupCheckboxes();

            // NothingInProgress is computed and raises no notification by itself, so every change
            // to the three flow flags, here included, is followed by an explicit notification.
            OnPropertyChanged("NothingInProgress");
        }

        /// <summary>
        /// Create new view execute
        /// </summary>
        /// <param name="obj"></param>
        private void createNewViewExecute(object param)
        {
            // Sets the flag before the selection changes, so NothingInProgress already reads false
            // when bindings react to the new SelectedView.
            isCreatingView = true;

            // A reference to the current selection, kept so that cancel can return to it after the
            // new view is removed.
            backupCurrentView = SelectedView;

            // The new view gets a name derived from VIEW_NAME and the titles already in the list.
            // It is added and selected at once, so the definition panel edits it in place. Its
            // Scene is set only on save.
            SceneView view = new SceneView(HelperFunctions.GetSuitableName(VIEW_NAME, AvailableViews.Select(v => v.Title)), false);
            AvailableViews.Add(view);
            SelectedView = view;
            ViewDefinitionPanelVisibility = Visibility.Visible;

            // Lets the view select the title text, so typing replaces the generated name.
            onSelectAllTextInTextBox();

            OnPropertyChanged("NothingInProgress");
            // Title is read from SelectedView, and the SelectedView setter does not notify Title,
            // so it is raised here.
            OnPropertyChanged("Title");
        }
        /// <summary>
        /// Can execute create new view
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private bool creatingNewViewCanExecute(object param)
        {
            return NothingInProgress;
        }

        /// <summary>
        /// Edit view execute
        /// </summary>
        /// <param name="obj"></param>
        private void editViewExecute(object param)
        {
            // Snapshot taken before any change, so cancel can put back the groups and title the
            // user started with.
            backupCurrentView = new SceneView(SelectedView, false);

            isEditingView = true;

            ViewDefinitionPanelVisibility = Visibility.Visible;

            // Same text-box selection as on create.
            onSelectAllTextInTextBox();

            OnPropertyChanged("NothingInProgress");
        }
        /// <summary>
        /// Can execute edit view
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private bool editViewCanExecute(object param)
        {
            // Editing needs a selection and no other open flow.
            return SelectedView != null && NothingInProgress;
        }

        /// <summary>
        /// Save view execute
        /// </summary>
        /// <param name="obj"></param>
        private void saveViewExecute(object param)
        {
            // Only a new view gets a scene, built from the live scene and the groups checked in
            // the panel. An edited view keeps its existing Scene, and only its title and groups
            // change.
            if (isCreatingView)
                SelectedView.Scene = new PostProcessScene(referencedScene, SelectedView.CheckedGroups);

            ViewDefinitionPanelVisibility = Visibility.Collapsed;

            // Both flags are cleared whichever flow was open, so save closes create and edit
            // alike.
            isCreatingView = false;
            isEditingView = false;

            OnPropertyChanged("NothingInProgress");
        }
        /// <summary>
        /// Can execute save view
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private bool saveViewCanExecute(object param)
        {
            // Default views cannot be saved. Unlike most predicates, this one does not check
            // NothingInProgress.
            return SelectedView != null && !SelectedView.IsDefault;
        }

        /// <summary>
        /// Cancel editing view execute
        /// </summary>
        /// <param name="obj"></param>
        private void cancelEditingViewExecute(object param)
        {
            // Creating: the unsaved new view is dropped from the list and the earlier selection
            // returns. The SelectedView setter then refreshes the checkboxes.
            if (isCreatingView)
            {
                AvailableViews.Remove(SelectedView);
                SelectedView = backupCurrentView;

                isCreatingView = false;
            }

            // Editing: a non-default view gets its pre-edit groups and title back. The groups go
            // through SelectedViewGroups so the checkboxes are recomputed, while the title is
            // written straight to the view and skips the uniqueness check in Title.
            if (isEditingView)
            {
                if (!SelectedView.IsDefault)
                {
                    SelectedViewGroups = backupCurrentView.CheckedGroups;
                    SelectedView.Title = backupCurrentView.Title;
                }

                isEditingView = false;
            }

            ViewDefinitionPanelVisibility = Visibility.Collapsed;

            OnPropertyChanged("NothingInProgress");
        }
        /// <summary>
        /// Can execute cancem editing view
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private bool cancelEditingViewCanExecute(object param)
        {
            // Cancel is allowed whenever a view is selected, whichever flow is open.
            return SelectedView != null;
        }

        /// <summary>
        /// Execute apply command
        /// </summary>
        /// <param name="param"></param>
        private void applyExecute(object param)
        {
            // Pushes the selected view's stored scene onto the live scene, limited to the view's
            // checked groups.
            referencedScene.ApplySceneView(SelectedView.Scene, true, SelectedView.CheckedGroups);

            // Applying a view changes the live scene, so the project is marked unsaved. The main
            // window's menus and toolbar are then refreshed to match.
            WindowManager.CurrentInstance.CurrentProject.NeedToSave = true;

            (Application.Current.MainWindow.DataContext as MainWindowViewModel).UpdateMenuAndToolbarAccordingToActiveDocument();
        }
        /// <summary>
        /// Can execute apply command
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private bool applyCanExecute(object param)
        {
            // Applying is blocked while any flow is open.
            return SelectedView != null && NothingInProgress;
        }

        /// <summary>
        /// Execute Replace by Current command
        /// </summary>
        /// <param name="param"></param>
        private void replaceByCurrentExecute(object param)
        {
            // Confirmation defaults to No. Any answer other than Yes leaves the view untouched.
            var result = WindowManager.ReportMessage("Are you sure you want to replace selected view by active structure view?",
                                                     "Replace structure view",
                                                     MessageBoxButton.YesNo,
                                                     MessageBoxImage.Question,
                                                     MessageBoxResult.No);

            if (result != MessageBoxResult.Yes)
                return;

            // Direction is the reverse of Apply: the live scene is copied into the selected view's
            // scene. All twelve groups are passed, Selections included, regardless of the view's
            // checked groups.
            SelectedView.Scene.ApplySceneView(referencedScene, false, SceneViewGroups.General | SceneViewGroups.Camera
                                                                      | SceneViewGroups.ViewStyle | SceneViewGroups.Deformations | SceneViewGroups.Cracks
                                                                      | SceneViewGroups.Results | SceneViewGroups.ColorScales | SceneViewGroups.Activities
                                                                      | SceneViewGroups.Cuts | SceneViewGroups.ValueLimit | SceneViewGroups.Clipping
                                                                      | SceneViewGroups.Selections);

            WindowManager.CurrentInstance.CurrentProject.NeedToSave = true;
        }
        /// <summary>
        /// Can execute Replace by Current command
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private bool replaceByCurrentCanExecute(object param)
        {
            // Needs a non-default view that already has a Scene, since that scene is the object
            // being overwritten.
            return SelectedView != null && !SelectedView.IsDefault && SelectedView.Scene != null && NothingInProgress;
        }

        /// <summary>
        /// Import view execute
        /// </summary>
        /// <param name="obj"></param>
        private void importViewExecute(object param)
        {
            // Only opens the import panel. Nothing is read from disk until OK import runs.
            isImportingView = true;
            ImportViewPanelVisiblity = Visibility.Visible;

            OnPropertyChanged("NothingInProgress");
        }
        /// <summary>
        /// Can execute
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private bool importViewCanExecute(object param)
        {
            // Starting an import is blocked while any flow is open.
            return NothingInProgress;
        }

        /// <summary>
        /// Execute OK import command
        /// </summary>
        /// <param name="param"></param>
        private void okImportExecute(object param)
        {
            // Builds the group mask from the three import options. CanImportView adds ten groups
            // (everything except Selections and Activities), and the other two options each add
            // one. Example: only Activities checked gives a mask of just Activities.
            SceneViewGroups sceneViewGroup = 0;
            if (CanImportView)
                sceneViewGroup |= SceneViewGroups.General | SceneViewGroups.Camera | SceneViewGroups.ViewStyle | SceneViewGroups.Deformations | SceneViewGroups.Cracks
                                  | SceneViewGroups.Results | SceneViewGroups.ColorScales | SceneViewGroups.Cuts | SceneViewGroups.ValueLimit | SceneViewGroups.Clipping;
            if (CanImportSelections)
                sceneViewGroup |= SceneViewGroups.Selections;
            if (CanImportActivities)
                sceneViewGroup |= SceneViewGroups.Activities;

            // The panel closes and the flow ends only when the manager reports success. On failure
            // the error text is shown, the panel stays open, and the user can pick another file or
            // options.
            if (SceneViewManager.ImportView(ViewFileFullPath, sceneViewGroup))
            {
                ImportViewPanelVisiblity = Visibility.Collapsed;
                isImportingView = false;

                OnPropertyChanged("NothingInProgress");
            }
            else
            {
                ViewFileErrorVisibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Can execute OK import command
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private bool okImportCanExecute(object param)
        {
            // Requires a non-blank path and at least one import option, so OK can never run with
            // an empty mask through this command.
            return !string.IsNullOrWhiteSpace(ViewFileFullPath) &&
                   (CanImportView || CanImportActivities || CanImportSelections);
        }

        /// <summary>
        /// Execute cancel import command
        /// </summary>
        /// <param name="param"></param>
        private void cancelImportExecute(object param)
        {
            // Leaves the chosen path and options as they are, so reopening the import panel shows
            // them again.
            isImportingView = false;
            ImportViewPanelVisiblity = Visibility.Collapsed;

            OnPropertyChanged("NothingInProgress");
        }

        /// <summary>
        /// Execute browse view file command
        /// </summary>
        /// <param name="param"></param>
        private void browseViewFileExecute(object param)
        {
            // Configure open file dialog box
            var dlg = new OpenFileDialog();
            // Offers project files first and an all-files fallback. The filter string pairs each
            // label with its pattern, separated by bars.
            dlg.Filter = "Atena project file (*" + Project.ProjectFileExtension + ")|" +
                         "*" + Project.ProjectFileExtension + "|" +
                         "All files (*.*)|*.*";

            // Show open file dialog box
            bool? result = dlg.ShowDialog();

            // Process open file dialog box results
            if (result == true)
            {
                // The file name and its directory are checked separately, so the message names the
                // part that failed the WindowManager check. Each message shows a converted form
                // produced by PostProcess.ModifyToCStringA.
                string filename = Path.GetFileName(dlg.FileName);
                if (!WindowManager.IsEqualToCStringA(filename))
                {
                    // Skip the filename with non ASCII characters
                    var filenameASCII = PostProcess.ModifyToCStringA(filename);
                    WindowManager.ReportMessage("Project filename: \"" + filenameASCII + "\" was not recognized, because the filename contains unsupported (non ASCII)" +
                        " characters.", "Can not open project", MessageBoxButton.OKCancel, MessageBoxImage.Error, MessageBoxResult.OK);
                    // On rejection, ViewFileFullPath keeps its previous value.
                    return;
                }

                string path = Path.GetDirectoryName(dlg.FileName);
                if (!WindowManager.IsEqualToCStringA(path))
                {
                    // Skip the path with non ASCII characters
                    var pathASCII = PostProcess.ModifyToCStringA(path);
                    WindowManager.ReportMessage("Project path: \"" + pathASCII + "\" was not recognized, because the path contains unsupported (non ASCII)" +
                        " characters.", "Can not open project", MessageBoxButton.OKCancel, MessageBoxImage.Error, MessageBoxResult.OK);
                    return;
                }

                // Only a path that passed both checks is stored, which in turn can enable OK
                // import. Closing the dialog without a file changes nothing.
                ViewFileFullPath = dlg.FileName;
            }
        }

        /// <summary>
        /// Remove view execute
        /// </summary>
        /// <param name="obj"></param>
        private void removeViewExecute(object param)
        {
            // After removal, the view just above the removed one is selected, or the new first
            // view when the first was removed. Example: with [A, B, C], removing B (i = 1) selects
            // A, and removing A (i = 0) selects B. Removing the last remaining view selects null.
            int i = AvailableViews.IndexOf(SelectedView);
            AvailableViews.RemoveAt(i);

            if (i >= 1)
                SelectedView = AvailableViews[i - 1];
            else
                SelectedView = AvailableViews.FirstOrDefault();
        }
        /// <summary>
        /// Can execute removing view
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        private bool removeViewCanExecute(object param)
        {
            // Default views cannot be removed, and removal is blocked while a flow is open.
            return SelectedView != null && !SelectedView.IsDefault && NothingInProgress;
        }

        #region Control Checkboxes
        /// <summary>
        /// Update groups ti control checkboxes
        /// </summary>
        private void updateGroupCheckboxes()
        {
            // With no selection, the checkboxes keep their last values.
            if (SelectedView == null)
                return;

            var selectedViewGroupChecks = SelectedView.CheckedGroups;

            // Each checkbox covers a fixed set of flags. General covers General and Camera, and
            // All covers the union of the other three sets, eleven flags without Selections.
            IsCheckedGeneral = getIsCheckedValue(selectedViewGroupChecks, SceneViewGroups.General | SceneViewGroups.Camera);
            IsCheckedViewSettings = getIsCheckedValue(selectedViewGroupChecks, SceneViewGroups.ViewStyle | SceneViewGroups.Deformations | SceneViewGroups.Cracks
                                                                               | SceneViewGroups.Results | SceneViewGroups.ColorScales);
            IsCheckedVisibleDomain = getIsCheckedValue(selectedViewGroupChecks, SceneViewGroups.Activities | SceneViewGroups.Cuts
                                                                                | SceneViewGroups.ValueLimit | SceneViewGroups.Clipping);
            IsCheckedAll = getIsCheckedValue(selectedViewGroupChecks, SceneViewGroups.General | SceneViewGroups.Camera
                                                                      | SceneViewGroups.ViewStyle | SceneViewGroups.Deformations | SceneViewGroups.Cracks
                                                                      | SceneViewGroups.Results | SceneViewGroups.ColorScales | SceneViewGroups.Activities
                                                                      | SceneViewGroups.Cuts | SceneViewGroups.ValueLimit | SceneViewGroups.Clipping);
        }
        /// <summary>
        /// Get is checked value
        /// </summary>
        /// <param name="groupType"></param>
        /// <param name="flags"></param>
        /// <returns></returns>
        private bool? getIsCheckedValue(SceneViewGroups groupType, SceneViewGroups flags)
        {
            // The groupType parameter holds the view's checked flags, and flags holds the checkbox
            // mask. Example: mask General|Camera with only General checked gives General, which is
            // nonzero but not equal to the mask, so the result is null.
            if ((flags & groupType) == flags) // All checked
                return true;
            else if ((flags & groupType) != 0x0) // Only partialy checked
                return null;
            else // Nothing checked
                return false;
        }
        #endregion Control Checkboxes


        #region Events
        /// <summary>
        /// Event
        /// </summary>
        private void onSelectAllTextInTextBox()
        {
            // Raising the event with no subscribers does nothing.
            if (SelectAllTextInTextBox != null)
                SelectAllTextInTextBox(this);
        }
        #endregion Events

        #region Command Variables
        /// <summary>
        /// Apply view command
        /// </summary>
        public ICommand ApplyViewCommand
        {
            // These getters expose the RelayCommand instances created in the constructor as
            // ICommand for binding.
            get { return applyViewCommand; }
        }
        /// <summary>
        /// Create new view command
        /// </summary>
        public ICommand CreateNewViewCommand
        {
            get { return createNewViewCommand; }
        }
        /// <summary>
        /// Edit view command
        /// </summary>
        public ICommand EditViewCommand
        {
            get { return editViewCommand; }
        }
        /// <summary>
        /// Save view command
        /// </summary>
        public ICommand SaveViewCommand
        {
            get { return saveViewCommand; }
        }
        /// <summary>
        /// Cancel editing view command
        /// </summary>
        public ICommand CancelEditingViewCommand
        {
            get { return cancelEditingViewCommand; }
        }
        /// <summary>
        /// Remove view command
        /// </summary>
        public ICommand RemoveViewCommand
        {
            get { return removeViewCommand; }
        }
        /// <summary>
        /// Import view command
        /// </summary>
        public ICommand ImportViewCommand
        {
            get { return importViewCommand; }
        }
        /// <summary>
        /// Replace by Current command
        /// </summary>
        public ICommand ReplaceByCurrentCommand
        {
            get { return replaceByCurrentCommand; }
        }
        /// <summary>
        /// Browse view file command
        /// </summary>
        public ICommand BrowseViewFileCommand
        {
            get { return browseViewFileCommand; }
        }
        /// <summary>
        /// OK import command
        /// </summary>
        public ICommand OKImportCommand
        {
            get { return oKImportCommand; }
        }
        /// <summary>
        /// Cancel import command
        /// </summary>
        public ICommand CancelImportCommand
        {
            get { return cancelImportCommand; }
        }
        #endregion Command Variables

        #region Other Variables
        /// <summary>
        /// Selected view can be edited
        /// </summary>
        public bool CanEditSelectedView
        {
            // Notified only from the SelectedView setter.
            get { return SelectedView != null && !SelectedView.IsDefault; }
        }
        /// <summary>
        /// All available scan views
        /// </summary>
        public ObservableCollection<SceneView> AvailableViews
        {
            // Backed by SceneViewManager.SceneViews, so every instance of this view model shares
            // one list. The setter notifies only when a different collection is assigned.
            get { return SceneViewManager.SceneViews; }
            set
            {
                if (SceneViewManager.SceneViews != value)
                {
                    SceneViewManager.SceneViews = value;
                    OnPropertyChanged("AvailableViews");
                }
            }
        }
        /// <summary>
        /// Name of the scan view
        /// </summary>
        public string Title
        {
            // An empty string is shown when nothing is selected.
            get { return SelectedView == null ? string.Empty : SelectedView.Title; }
            set
            {
                // Titles must be unique within AvailableViews, compared with string equality
                // (case-sensitive).
                if (SelectedView.Title != value)
                {
                    SceneView checkIfExist = AvailableViews.FirstOrDefault(a => a.Title == value);
                    if (checkIfExist != null)
                    {
                        WindowManager.ReportMessage(string.Format("Name \"{0}\" already exists.\nPlease write a different name.", value), "Unique name", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
                        // Raising Title with the unchanged value makes the bound box read back the
                        // old title and drop the rejected text.
                        OnPropertyChanged("Title");
                        return;
                    }

                    SelectedView.Title = value;

                    OnPropertyChanged("Title");
                }
            }
        }
        /// <summary>
        /// Selected scan view
        /// </summary>
        public SceneView SelectedView
        {
            // Reads and writes go through the manager, so a selection change made here is seen by
            // anything else using SceneViewManager.SelectedSceneView.
            get { return SceneViewManager.SelectedSceneView; }
            set
            {
                if (SceneViewManager.SelectedSceneView != value)
                {
                    // The checkboxes are recomputed only for a non-null view. With null, they keep
                    // their previous state.
                    SceneViewManager.SelectedSceneView = value;

                    // Can be null
                    if (SceneViewManager.SelectedSceneView != null)
                        updateGroupCheckboxes();

                    // CanEditSelectedView and SelectedViewGroups derive from the selection, so
                    // they are notified along with it.
                    OnPropertyChanged("CanEditSelectedView");
                    OnPropertyChanged("SelectedViewGroups");
                    OnPropertyChanged("SelectedView");
                }
            }
        }
        /// <summary>
        /// Get/set selected scan view properties, which can be changed in the GUI
        /// </summary>
        public SceneViewGroups SelectedViewGroups
        {
            // None when nothing is selected.
            get { return (SelectedView == null) ? SceneViewGroups.None : SelectedView.CheckedGroups; }
            set
            {
                // Writes are ignored when nothing is selected or the flags do not change. The
                // equality check also ends the loop with the checkbox setters, which write back
                // here.
                if (SelectedView != null && SelectedView.CheckedGroups != value)
                {
                    SelectedView.CheckedGroups = value;
                    // Every flag change recomputes all four checkboxes. Their setters see equal
                    // values for unchanged boxes and do nothing, while the changed ones adjust
                    // flags that are already set, which the equality check above ignores.
                    updateGroupCheckboxes();
                    OnPropertyChanged("SelectedViewGroups");
                }
            }
        }

        /// <summary>
        /// Import option for the ten view-setting groups (all except Selections and Activities). OK
        /// import is enabled only if at least one of the three options is true.
        /// </summary>
        public bool CanImportView
        {
            get { return canImportView; }
            set
            {
                if (canImportView != value)
                {
                    canImportView = value;
                    OnPropertyChanged("CanImportView");
                }
            }
        }
        /// <summary>
        /// Import option for the Activities group.
        /// </summary>
        public bool CanImportActivities
        {
            get { return canImportActivities; }
            set
            {
                if (canImportActivities != value)
                {
                    canImportActivities = value;
                    OnPropertyChanged("CanImportActivities");
                }
            }
        }
        /// <summary>
        /// Import option for the Selections group.
        /// </summary>
        public bool CanImportSelections
        {
            get { return canImportSelections; }
            set
            {
                if (canImportSelections != value)
                {
                    canImportSelections = value;
                    OnPropertyChanged("CanImportSelections");
                }
            }
        }

        /// <summary>
        /// Shown by the import command and hidden on cancel or on a successful import.
        /// </summary>
        public Visibility ImportViewPanelVisiblity
        {
            get { return importViewPanelVisiblity; }
            set
            {
                if (importViewPanelVisiblity != value)
                {
                    importViewPanelVisiblity = value;
                    OnPropertyChanged("ImportViewPanelVisiblity");
                }
            }
        }
        /// <summary>
        /// Set only through browse after the ASCII checks, or reset to empty in the constructor. It
        /// gates OK import.
        /// </summary>
        public string ViewFileFullPath
        {
            get { return viewFileFullPath; }
            set
            {
                if (viewFileFullPath != value)
                {
                    viewFileFullPath = value;
                    OnPropertyChanged("ViewFileFullPath");
                }
            }
        }

        /// <summary>
        /// Becomes visible when the manager rejects an import.
        /// </summary>
        public Visibility ViewFileErrorVisibility
        {
            get { return viewFileErrorVisibility; }
            set
            {
                if (viewFileErrorVisibility != value)
                {
                    viewFileErrorVisibility = value;
                    OnPropertyChanged("ViewFileErrorVisibility");
                }
            }
        }

        /// <summary>
        /// The field is stored before the flags change, so the recomputation triggered through
        /// SelectedViewGroups sees an equal value and does not recurse.
        /// </summary>
        public bool? IsCheckedGeneral
        {
            get { return isCheckedGeneral; }
            set
            {
                if (isCheckedGeneral != value)
                {
                    isCheckedGeneral = value;

                    // true sets and false clears General and Camera. null, the indeterminate
                    // state, leaves the flags untouched.
                    if (isCheckedGeneral == true)
                        SelectedViewGroups |= SceneViewGroups.General | SceneViewGroups.Camera;
                    if (isCheckedGeneral == false)
                        SelectedViewGroups &= ~(SceneViewGroups.General | SceneViewGroups.Camera);

                    OnPropertyChanged("IsCheckedGeneral");
                }
            }
        }
        /// <summary>
        /// Controls ViewStyle, Deformations, Cracks, Results and ColorScales, with the same
        /// true/false/null handling as IsCheckedGeneral.
        /// </summary>
        public bool? IsCheckedViewSettings
        {
            get { return isCheckedViewSettings; }
            set
            {
                if (isCheckedViewSettings != value)
                {
                    isCheckedViewSettings = value;

                    if (isCheckedViewSettings == true)
                        SelectedViewGroups |= SceneViewGroups.ViewStyle | SceneViewGroups.Deformations | SceneViewGroups.Cracks
                                               | SceneViewGroups.Results | SceneViewGroups.ColorScales;
                    if (isCheckedViewSettings == false)
                        SelectedViewGroups &= ~(SceneViewGroups.ViewStyle | SceneViewGroups.Deformations | SceneViewGroups.Cracks
                                                 | SceneViewGroups.Results | SceneViewGroups.ColorScales);

                    OnPropertyChanged("IsCheckedViewSettings");
                }
            }
        }
        /// <summary>
        /// Controls Activities, Cuts, ValueLimit and Clipping, with the same true/false/null
        /// handling.
        /// </summary>
        public bool? IsCheckedVisibleDomain
        {
            get { return isCheckedVisibleDomain; }
            set
            {
                if (isCheckedVisibleDomain != value)
                {
                    isCheckedVisibleDomain = value;

                    if (isCheckedVisibleDomain == true)
                        SelectedViewGroups |= SceneViewGroups.Activities | SceneViewGroups.Cuts
                                               | SceneViewGroups.ValueLimit | SceneViewGroups.Clipping;
                    if (isCheckedVisibleDomain == false)
                        SelectedViewGroups &= ~(SceneViewGroups.Activities | SceneViewGroups.Cuts
                                                 | SceneViewGroups.ValueLimit | SceneViewGroups.Clipping);

                    OnPropertyChanged("IsCheckedVisibleDomain");
                }
            }
        }
        /// <summary>
        /// true sets the eleven flags of the other three checkboxes and leaves Selections as it
        /// was.
        /// </summary>
        public bool? IsCheckedAll
        {
            get { return isCheckedAll; }
            set
            {
                if (isCheckedAll != value)
                {
                    isCheckedAll = value;

                    if (isCheckedAll == true)
                        SelectedViewGroups |= SceneViewGroups.General | SceneViewGroups.Camera
                                              | SceneViewGroups.ViewStyle | SceneViewGroups.Deformations | SceneViewGroups.Cracks
                                              | SceneViewGroups.Results | SceneViewGroups.ColorScales | SceneViewGroups.Activities
                                              | SceneViewGroups.Cuts | SceneViewGroups.ValueLimit | SceneViewGroups.Clipping;
                    // false assigns None, which also clears Selections when the view had it set.
                    if (isCheckedAll == false)
                        SelectedViewGroups = SceneViewGroups.None;

                    OnPropertyChanged("IsCheckedAll");
                }
            }
        }

        /// <summary>
        /// View Definitions panel visibility
        /// </summary>
        public Visibility ViewDefinitionPanelVisibility
        {
            // Visible while a create or edit flow is open. It is hidden again by save or cancel.
            get { return viewDefinitionPanelVisibility; }
            set
            {
                if (viewDefinitionPanelVisibility != value)
                {
                    viewDefinitionPanelVisibility = value;
                    OnPropertyChanged("ViewDefinitionPanelVisibility");
                }
            }
        }

        /// <summary>
        /// Nothing is in progress = no editing views, or import views
        /// </summary>
        public bool NothingInProgress
        {
            // False while any of the create, edit or import flows is open. Most CanExecute
            // predicates require it.
            get { return !isCreatingView && !isEditingView && !isImportingView; }
        }

        /// <summary>
        /// Scene view group - General properties
        /// </summary>
        public SceneViewGroups GeneralPropertiesGroup
        {
            // These getters expose single SceneViewGroups values, so bindings can refer to
            // individual flags through this view model.
            get { return SceneViewGroups.General; }
        }
        /// <summary>
        /// Scene view group - Camera
        /// </summary>
        public SceneViewGroups CameraGroup
        {
            get { return SceneViewGroups.Camera; }
        }
        /// <summary>
        /// Scene view group - View Style
        /// </summary>
        public SceneViewGroups ViewStyleGroup
        {
            get { return SceneViewGroups.ViewStyle; }
        }
        /// <summary>
        /// Scene view group - Deformations
        /// </summary>
        public SceneViewGroups DeformationsGroup
        {
            get { return SceneViewGroups.Deformations; }
        }
        /// <summary>
        /// Scene view group - Cracks
        /// </summary>
        public SceneViewGroups CracksGroup
        {
            get { return SceneViewGroups.Cracks; }
        }
        /// <summary>
        /// Scene view group - Results
        /// </summary>
        public SceneViewGroups ResultsGroup
        {
            get { return SceneViewGroups.Results; }
        }
        /// <summary>
        /// Scene view group - Color scale
        /// </summary>
        public SceneViewGroups ColorScaleGroup
        {
            get { return SceneViewGroups.ColorScales; }
        }
        /// <summary>
        /// Scene view group - Activities
        /// </summary>
        public SceneViewGroups ActivitiesGroup
        {
            get { return SceneViewGroups.Activities; }
        }
        /// <summary>
        /// Scene view group - Cuts
        /// </summary>
        public SceneViewGroups CutsGroup
        {
            get { return SceneViewGroups.Cuts; }
        }
        /// <summary>
        /// Scene view group - Clipping
        /// </summary>
        public SceneViewGroups ClippingGroup
        {
            get { return SceneViewGroups.Clipping; }
        }
        /// <summary>
        /// Scene view group - Value Limit
        /// </summary>
        public SceneViewGroups ValueLimitGroup
        {
            get { return SceneViewGroups.ValueLimit; }
        }
        #endregion Other Variables
    }
}
