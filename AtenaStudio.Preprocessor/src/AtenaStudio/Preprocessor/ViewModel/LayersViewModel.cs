/*
 * Backs the layers panel. It shows the shared DataCenter layer collection as a tree of LayerNode
 * objects rooted at RootNode and tracks which nodes the user has selected. Each toolbar action
 * becomes a call on a singleton command, such as SubLayersAddCommand or LayersDeleteCommand, which
 * receives the selected layers. Three tri-state flags record whether all, some or none of the
 * layers are shown, frozen or transparent; they are recomputed when a node flag, the layer
 * collection, the active layer or the loaded model changes, and writing true or false applies that
 * value to every layer. The constructor subscribes to static and singleton events, so Dispose must
 * run to detach them.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Collections;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.UserInterface;

using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Linq;
using System.Collections.Specialized;
using System.Collections;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Data.GeometricModel;

namespace AtenaStudio.Preprocessor.ViewModel {

    /// <summary>
    /// Layers view model.
    /// </summary>
    public class LayersViewModel : AnchorableViewModel {

        /// <summary>
        /// The constructor subscribes to this instance's CollectionChanged, and there is no setter,
        /// so the selection must be changed in place for commands to refresh.
        /// </summary>
        private ObservableCollection<LayerNode> _selectedNodes = new ObservableCollection<LayerNode>();
        /// <summary>
        /// Tri-state summaries: true when every layer has the flag, false when none has it, null
        /// when the layers are mixed; each is recomputed by its Update method.
        /// </summary>
        private bool? _isShownAll;
        private bool? _isFrozenAll;
        private bool? _isTransparentAll;
        private LayerNode _rootNode;
        private RelayCommand _addNewSubLayerCommand;
        private RelayCommand _addSelectedEntitiesToLayerCommand;
        private RelayCommand _selectLayersGeometryCommand;
        private RelayCommand _deleteLayerCommand;
        private RelayCommand _showLayerInformationCommand;
        private RelayCommand _joinSelectedLayersCommand;
        private RelayCommand _moveUpLayersCommand;
        private RelayCommand _sortLayersCommand;

        /// <summary>
        /// Direction passed to the next sort; it flips after every sort, so the first call passes
        /// false and later calls alternate.
        /// </summary>
        private bool _sortedLayersAscending = false;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="title">ViewWindow title</param>
        public LayersViewModel(string title)
            : base(title, AnchorableWindows.Layers) {

            // These LayerNode events are static, so this instance hears changes on any node, and
            // the handlers keep it referenced until Dispose removes them.
            LayerNode.IsFrozenChanged += LayerNode_IsFrozenChanged;
            LayerNode.IsShownChanged += LayerNode_IsShownChanged;
            LayerNode.IsTransparentChanged += LayerNode_IsTransparentChanged;
            LayerNode.IsActiveChanged += LayerNode_IsActiveChanged;
            LayerNode.ColorChanged += LayerNode_ColorChanged;
            // Adding or removing layers recomputes the three summaries, except during
            // deserialization or import.
            DataCenter.Instance.Layers.CollectionChanged += Layers_CollectionChanged;

            // Undo/redo and model loading can replace the layer set, so their handlers may ask the
            // view to reload the tree.
            UndoRedo.Instance.UndoRedoWasDone += UndoRedo_UndoRedoWasDone;
            DataCenter.Instance.ModelWasLoaded += DataCenter_ModelWasLoaded;

            _addNewSubLayerCommand = new RelayCommand(addNewSubLayerExecute, addNewSubLayerCanExecute);
            _addSelectedEntitiesToLayerCommand = new RelayCommand(addSelectedEntitiesToLayerExecute, addSelectedEntitiesToLayerCanExecute);
            _deleteLayerCommand = new RelayCommand(deleteLayerExecute, deleteLayerCanExecute);
            _showLayerInformationCommand = new RelayCommand(showLayerInformationExecute, showLayerInformationCanExecute);
            _joinSelectedLayersCommand = new RelayCommand(joinSelectedLayersExecute, joinSelectedLayersCanExecute);
            _moveUpLayersCommand = new RelayCommand(moveUpLayersExecute, moveUpLayersCanExecute);
            // Sorting is created without a CanExecute predicate and is not re-queried when the
            // selection changes.
            _sortLayersCommand = new RelayCommand(sortLayersExecute);
            _selectLayersGeometryCommand = new RelayCommand(selectLayersGeometryExecute, selectLayersGeometryCanExecute);

            // Selection changes re-query every selection-dependent command; the three Update calls
            // then set the initial summaries from the current layers.
            SelectedNodes.CollectionChanged += SelectedNodes_CollectionChanged;
            UpdateIsFrozenAll();
            UpdateIsTransparentAll();
            UpdateIsShownAll();

        }

        public LayersCollection Layers {
            get {
                return DataCenter.Instance.Layers;
            }
        }


        public ObservableCollection<LayerNode> SelectedNodes {
            get {
                return _selectedNodes;
            }
        }

        /// <summary>
        /// Builds a new list on every read by walking the tree depth-first with an explicit stack;
        /// it returns null, not an empty list, when RootNode is unset. Children are pushed in order
        /// and popped in reverse, so a root with children A then B yields root, B's subtree, then
        /// A's subtree. Children that are not LayerNode are skipped.
        /// </summary>
        public IEnumerable<LayerNode> AllNodes {
            get {
                if (RootNode == null)
                    return null;

                Stack<LayerNode> st = new Stack<LayerNode>();
                st.Push(RootNode);

                List<LayerNode> result = new List<LayerNode>();

                while (st.Count > 0) {
                    var node = st.Pop();
                    result.Add(node);
                    foreach (var child in node.Children.OfType<LayerNode>()) {
                        st.Push(child);
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Stored in user preferences rather than in this object; a real change marks the
        /// preferences for saving and notifies bindings. The value goes to
        /// GeometryToLayerAddCommand together with IncludeHigherGeometry.
        /// </summary>
        public bool IncludeLowerGeometry {
            get {
                return UserPreferences.Instance.IncludeLowerGeometryToLayer;
            }
            set {
                if (UserPreferences.Instance.IncludeLowerGeometryToLayer != value) {
                    UserPreferences.Instance.IncludeLowerGeometryToLayer = value;
                    UserPreferences.Instance.NeedToBeSaved = true;
                    RaisePropertyChanged(() => IncludeLowerGeometry);
                }
            }
        }

        /// <summary>
        /// Works the same way as IncludeLowerGeometry, backed by its own preference.
        /// </summary>
        public bool IncludeHigherGeometry {
            get {
                return UserPreferences.Instance.IncludeHigherGeometryToLayer;
            }
            set {
                if (UserPreferences.Instance.IncludeHigherGeometryToLayer != value) {
                    UserPreferences.Instance.IncludeHigherGeometryToLayer = value;
                    UserPreferences.Instance.NeedToBeSaved = true;
                    RaisePropertyChanged(() => IncludeHigherGeometry);
                }
            }
        }

        /// <summary>
        /// Reuses the add-entities predicate, so it is true only when exactly one node is selected;
        /// SelectedNodes_CollectionChanged raises its change notification.
        /// </summary>
        public bool IsEnabledOnlySelectedGeometry {
            get {
                return addSelectedEntitiesToLayerCanExecute(null);
            }
        }

        /// <summary>
        /// Raised when the view must rebuild its tree: after a model load, or after an undo/redo
        /// that set ActiveState.NeedToUpdateLayersTree.
        /// </summary>
        public event Action NeedToReloadTree;

        /// <summary>
        /// Setting true or false applies IsVisible to all layers through LayersAllEditCommand,
        /// while setting null only records the mixed state. UpdateIsShownAll writes the field
        /// directly, so recomputing the summary never runs the command.
        /// </summary>
        public bool? IsShownAll {
            get {
                return _isShownAll;
            }
            set {
                if (_isShownAll != value) {
                    _isShownAll = value;
                    if (_isShownAll != null) {
                        LayersAllEditCommand.Instance.Execute(new Tuple<string, object>("IsVisible", (bool)_isShownAll));
                    }
                    RaisePropertyChanged("IsShownAll");
                }
            }
        }

        /// <summary>
        /// Same pattern as IsShownAll, applied to the IsFrozen property of every layer.
        /// </summary>
        public bool? IsFrozenAll {
            get {
                return _isFrozenAll;
            }
            set {
                if (_isFrozenAll != value) {
                    _isFrozenAll = value;
                    if (value != null) {
                        LayersAllEditCommand.Instance.Execute(new Tuple<string, object>("IsFrozen", (bool)value));
                    }
                    RaisePropertyChanged("IsFrozenAll");
                }
            }
        }

        /// <summary>
        /// Same pattern as IsShownAll, applied to the IsTransparent property of every layer.
        /// </summary>
        public bool? IsTransparentAll {
            get {
                return _isTransparentAll;
            }
            set {
                if (_isTransparentAll != value) {
                    _isTransparentAll = value;
                    if (value != null) {
                        LayersAllEditCommand.Instance.Execute(new Tuple<string, object>("IsTransparent", (bool)value));
                    }
                    RaisePropertyChanged("IsTransparentAll");
                }
            }
        }

        /// <summary>
        /// Assigned from outside and raises no change notification; while it is null, AllNodes is
        /// null and every node-wide refresh does nothing.
        /// </summary>
        public LayerNode RootNode {
            get {
                return _rootNode;
            }
            set {
                _rootNode = value;
            }
        }

        public RelayCommand AddNewSubLayerCommand {
            get {
                return _addNewSubLayerCommand;
            }
        }

        public RelayCommand AddSelectedEntitiesToLayerCommand {
            get {
                return _addSelectedEntitiesToLayerCommand;
            }
        }

        public RelayCommand SelectLayersGeometryCommand {
            get {
                return _selectLayersGeometryCommand;
            }
        }

        public RelayCommand DeleteLayerCommand {
            get {
                return _deleteLayerCommand;
            }
        }

        public RelayCommand ShowLayerInformationCommand {
            get {
                return _showLayerInformationCommand;
            }
        }

        public RelayCommand JoinSelectedLayersCommand {
            get {
                return _joinSelectedLayersCommand;
            }
        }

        public RelayCommand MoveUpLayersCommand {
            get {
                return _moveUpLayersCommand;
            }
        }

        public RelayCommand SortLayersCommand {
            get {
                return _sortLayersCommand;
            }
        }

        /// <summary>
        /// Passes null because a new top-level layer needs no selected parent.
        /// </summary>
        private void addNewRootLayerExecute(object param) {
            RootLayerAddCommand.Instance.Execute(null);
        }

        /// <summary>
        /// The selected layers are passed as a deferred LINQ query, so they are read from
        /// SelectedNodes only when the command enumerates them.
        /// </summary>
        private void addNewSubLayerExecute(object param) {
            SubLayersAddCommand.Instance.Execute(from n in SelectedNodes select n.Layer);
        }

        private bool addNewSubLayerCanExecute(object param) {
            return SelectedNodes.Count > 0;
        }

        /// <summary>
        /// CanExecute guarantees exactly one selected node, so First() is that node's layer. After
        /// adding the geometry, the selection is cleared and all viewports are redrawn.
        /// </summary>
        private void addSelectedEntitiesToLayerExecute(object param) {
            GeometryToLayerAddCommand.Instance.Execute(new Tuple<Layer, bool, bool>(SelectedNodes.First().Layer, IncludeLowerGeometry, IncludeHigherGeometry));
            DataCenter.Instance.UnselectAll();
            PreWindowManager.Instance.RedrawAllViewports(false, true);
        }

        private void joinSelectedLayersExecute(object param) {
            LayersJoinCommand.Instance.Execute((from n in SelectedNodes select n.Layer));
        }

        /// <summary>
        /// Joining needs at least two selected layers.
        /// </summary>
        private bool joinSelectedLayersCanExecute(object param) {
            return SelectedNodes.Count > 1;
        }

        private void moveUpLayersExecute(object param) {
            LayersLevelMoveUpCommand.Instance.Execute((from n in SelectedNodes select n.Layer));
        }

        /// <summary>
        /// Enabled when at least one selected layer sits below the top level (TreeLevel above
        /// zero); selecting a root layer together with one sublayer enables it, selecting only root
        /// layers does not.
        /// </summary>
        private bool moveUpLayersCanExecute(object param) {
            if (SelectedNodes.Count > 0)
                return SelectedNodes.Any(n => n.Layer.TreeLevel > 0);
            else
                return false;
        }

        /// <summary>
        /// Passes the current direction and then flips it, so the first call sorts with false and
        /// the next with true.
        /// </summary>
        private void sortLayersExecute(object param) {
            LayersSortCommand.Instance.Execute(_sortedLayersAscending);
            _sortedLayersAscending = !_sortedLayersAscending;
        }

        /// <summary>
        /// Clears the selection first so the result is exactly the geometry of the selected layers,
        /// then redraws every viewport once at the end.
        /// </summary>
        private void selectLayersGeometryExecute(object param) {
            DataCenter.Instance.UnselectAll();
            foreach (LayerNode node in SelectedNodes) {
                foreach (GmObject obj in node.Layer.AllGeometry) {
                    obj.Select();
                }
            }
            PreWindowManager.Instance.RedrawAllViewports(false, true);
        }

        private bool selectLayersGeometryCanExecute(object param) {
            return SelectedNodes.Count > 0;
        }

        /// <summary>
        /// Exactly one target layer is required, which is what lets the execute method take
        /// First().
        /// </summary>
        private bool addSelectedEntitiesToLayerCanExecute(object param) {
            return SelectedNodes.Count == 1; 
        }

        private void deleteLayerExecute(object param) {
            LayersDeleteCommand.Instance.Execute((from n in SelectedNodes select n.Layer));
        }

        private bool deleteLayerCanExecute(object param) {
            return SelectedNodes.Count > 0;
        }

        /// <summary>
        /// Opens a modal information dialog for the single selected node; ShowDialog blocks until
        /// the dialog closes.
        /// </summary>
        private void showLayerInformationExecute(object param) {
            LayerInformationViewModel viewModel = new LayerInformationViewModel(SelectedNodes.First());
            new LayerInformationDialog() {
                DataContext = viewModel
            }.ShowDialog();
        }

        private bool showLayerInformationCanExecute(object param) {
            return SelectedNodes.Count == 1;
        }

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        public void RaiseNeedToReloadTree() {
            if (NeedToReloadTree != null) {
                NeedToReloadTree();
            }
        }

        /// <summary>
        /// Full refresh: re-notifies IsActive and ToolTip on every node, then recomputes the
        /// transparent, shown and frozen summaries.
        /// </summary>
        public void UpdateAll() {
            UpdateAllIsActive();
            UpdateAllToolTips();
            UpdateIsTransparentAll();
            UpdateIsShownAll();
            UpdateIsFrozenAll();
        }


        /// <summary>
        /// Makes the bindings re-read IsActive on every node; does nothing while there is no tree.
        /// </summary>
        public void UpdateAllIsActive() {
            if (AllNodes != null) {
                foreach (LayerNode node in AllNodes) {
                    node.RaisePropertyChanged("IsActive");
                }
            }
        }

        public void UpdateAllToolTips() {
            if (AllNodes != null) {
                foreach (LayerNode node in AllNodes) {
                    node.RaisePropertyChanged("ToolTip");
                }
            }
        }

        /// <summary>
        /// Classifies the layers as all, some or no transparent; Any is evaluated only when not all
        /// match. For example, layers [transparent, opaque] give null. All() on an empty collection
        /// is true, so no layers gives true. The field is written rather than the property, so no
        /// edit command runs, and then each node is notified so its own checkbox re-reads.
        /// </summary>
        public void UpdateIsTransparentAll() {
            bool allTransparent = Layers.All(l => l.IsTransparent);
            bool someTransparent = false;
            if (!allTransparent)
                someTransparent = Layers.Any(l => l.IsTransparent);

            if (allTransparent) {
                _isTransparentAll = true;
            }
            else if (someTransparent) {
                _isTransparentAll = null;
            }
            else {
                _isTransparentAll = false;
            }
            RaisePropertyChanged(() => IsTransparentAll);
            if (AllNodes != null) {
                foreach (LayerNode node in AllNodes) {
                    node.RaisePropertyChanged("IsTransparent");
                }
            }
        }

        /// <summary>
        /// Same classification for IsVisible: three layers with one hidden give null, all hidden
        /// gives false.
        /// </summary>
        public void UpdateIsShownAll() {
            bool allShown = Layers.All(l => l.IsVisible);
            bool someShown = false;
            if (!allShown)
                someShown = Layers.Any(l => l.IsVisible);

            if (allShown) {
                _isShownAll = true;
            }
            else if (someShown) {
                _isShownAll = null;
            }
            else {
                _isShownAll = false;
            }
            RaisePropertyChanged(() => IsShownAll);
            if (AllNodes != null) {
                foreach (LayerNode node in AllNodes) {
                    node.RaisePropertyChanged("IsShown");
                }
            }
        }

        /// <summary>
        /// Same classification for IsFrozen, followed by a per-node IsFrozen notification.
        /// </summary>
        public void UpdateIsFrozenAll() {
            bool allFrozen = Layers.All(l => l.IsFrozen);
            bool someFrozen = false;
            if (!allFrozen)
                someFrozen = Layers.Any(l => l.IsFrozen);

            if (allFrozen) {
                _isFrozenAll = true;
            }
            else if (someFrozen) {
                _isFrozenAll = null;
            }
            else {
                _isFrozenAll = false;
            }
            RaisePropertyChanged(() => IsFrozenAll);
            if (AllNodes != null) {
                foreach (LayerNode node in AllNodes) {
                    node.RaisePropertyChanged("IsFrozen");
                }
            }
        }

        /// <summary>
        /// Collapses every node except the root, so only the root's direct children stay visible.
        /// </summary>
        public void CollapseAll() {
            if (AllNodes != null) {
                foreach (LayerNode node in AllNodes) {
                    if (node != RootNode)
                        node.IsExpanded = false;
                }
            }
        }

        /// <summary>
        /// Skipped while deserializing or importing; DataCenter_ModelWasLoaded recomputes the
        /// summaries when a model load completes.
        /// </summary>
        private void Layers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            if (!ActiveState.Deserializing && !ActiveState.Importing) {
                UpdateIsFrozenAll();
                UpdateIsTransparentAll();
                UpdateIsShownAll();
            }
        }

        /// <summary>
        /// Each per-node flag event recomputes only its matching summary.
        /// </summary>
        private void LayerNode_IsTransparentChanged(object sender, EventArgs e) {
            UpdateIsTransparentAll();
        }

        private void LayerNode_IsShownChanged(object sender, EventArgs e) {
            UpdateIsShownAll();
        }

        private void LayerNode_IsFrozenChanged(object sender, EventArgs e) {
            UpdateIsFrozenAll();
        }

        private void LayerNode_ColorChanged(object sender, EventArgs e) {
        }

        /// <summary>
        /// Reloads only when ActiveState.NeedToUpdateLayersTree is set, then clears the flag so
        /// later undo/redo steps do not reload again.
        /// </summary>
        private void UndoRedo_UndoRedoWasDone() {
            if (ActiveState.NeedToUpdateLayersTree) {
                RaiseNeedToReloadTree();
                ActiveState.NeedToUpdateLayersTree = false;
            }
        }

        /// <summary>
        /// Re-queries every command whose predicate depends on SelectedNodes; SortLayersCommand is
        /// not included, since it has no predicate.
        /// </summary>
        private void SelectedNodes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            AddNewSubLayerCommand.RaiseCanExecuteChanged();
            AddSelectedEntitiesToLayerCommand.RaiseCanExecuteChanged();
            DeleteLayerCommand.RaiseCanExecuteChanged();
            JoinSelectedLayersCommand.RaiseCanExecuteChanged();
            MoveUpLayersCommand.RaiseCanExecuteChanged();
            ShowLayerInformationCommand.RaiseCanExecuteChanged();
            SelectLayersGeometryCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged(() => IsEnabledOnlySelectedGeometry);
        }

        /// <summary>
        /// Returns early with no tree, which also skips the summaries. Otherwise it re-notifies
        /// IsActive on every node and recomputes the shown and frozen summaries, but not the
        /// transparent one.
        /// </summary>
        private void LayerNode_IsActiveChanged() {
            if (AllNodes == null)
                return;
            foreach (LayerNode node in AllNodes) {
                node.RaisePropertyChanged("IsActive");
            }
            UpdateIsShownAll();
            UpdateIsFrozenAll();
        }

        /// <summary>
        /// Drops the previous selection and asks the view to rebuild, then recomputes the summaries
        /// and per-node bindings and collapses the tree. The node-wide steps act on whatever
        /// RootNode holds when they run.
        /// </summary>
        private void DataCenter_ModelWasLoaded() {
            SelectedNodes.Clear();
            RaiseNeedToReloadTree();
            UpdateIsShownAll();
            UpdateIsFrozenAll();
            UpdateIsTransparentAll();
            UpdateAllToolTips();
            CollapseAll();
            UpdateAllIsActive();
        }

        /// <summary>
        /// Detaches every handler the constructor attached to static or singleton sources; the
        /// SelectedNodes handler is on a collection this object owns.
        /// </summary>
        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
            LayerNode.IsFrozenChanged -= LayerNode_IsFrozenChanged;
            LayerNode.IsShownChanged -= LayerNode_IsShownChanged;
            LayerNode.IsTransparentChanged -= LayerNode_IsTransparentChanged;
            LayerNode.IsActiveChanged -= LayerNode_IsActiveChanged;
            LayerNode.ColorChanged -= LayerNode_ColorChanged;
            UndoRedo.Instance.UndoRedoWasDone -= UndoRedo_UndoRedoWasDone;
            DataCenter.Instance.Layers.CollectionChanged -= Layers_CollectionChanged;
            DataCenter.Instance.ModelWasLoaded -= DataCenter_ModelWasLoaded;
        }

    }
}
