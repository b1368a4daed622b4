/*
 * Represents one layer in a tree of layers that groups geometry objects (points, curves, surfaces,
 * solids and 2D/3D interfaces) in per-type dictionaries keyed by object id. Each layer also holds
 * display and editing flags; most of them raise property-changed notifications, and several also
 * raise static events shared by all layers. Membership and tree links are kept twice: as live
 * references, and as id arrays that UpdateLinkIds refreshes after each change. Mutators given a
 * CommandStamp first pass the layer to DataCenter.Instance.Layers.Save with that stamp. Loading
 * runs DeserializeFrom, which reads scalar state and parent/child ids only, then Link once all
 * layers and objects exist, which turns the ids back into references.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using Attribute = AtenaStudio.Preprocessor.Attributes;

namespace AtenaStudio.Preprocessor.Data
{
    /// <summary>
    /// A sealed layer node: the geometry dictionaries and the _parentNode/_childNodes references
    /// are the live state, while the *LinkIds fields are id snapshots used to rebuild those
    /// references through Link.
    /// </summary>
    [Attribute.SerializeName("Layer")]
    [Attribute.ClassDisplayString("Layer")]
    public sealed class Layer : ObservableObject, IProjectEntity, IDrawable, ISerializableObject, ICreateClone<Layer>, ITreeNode<Layer>, ILinked
    {
        /// <summary>
        /// Renk üretim algoritmalarında kullanılacak olan renk kuyruğu.
        /// </summary>
        private static Queue<Color> colorQueue = new Queue<Color>();

        /// <summary>
        /// nameof yields only the member name, so this field holds the key of the localization
        /// entry, not translated display text.
        /// </summary>
        public static string LayerName = nameof(AtenaStudio.Localization.General.Layer);
        /// <summary>
        /// These events are static, so one subscription hears changes from every layer; the sender
        /// is the layer and the args are null. IsSelectedChanged and ColorChanged fire only when
        /// the value really changes; IsActiveChanged, IsFrozenChanged and IsTransparentChanged fire
        /// on every set.
        /// </summary>
        public static event EventHandler IsSelectedChanged;
        public static event EventHandler IsActiveChanged;
        public static event EventHandler IsVisibleChanged;
        public static event EventHandler IsFrozenChanged;
        public static event EventHandler IsTransparentChanged;
        public static event EventHandler ColorChanged;
        /// <summary>
        /// GmObjectAdded is raised by AddGmObject and GmObjectsAdded by AddGmObjects, which passes
        /// the caller's sequence unchanged, even when it is empty.
        /// </summary>
        public static event Action<GmObject> GmObjectAdded;
        public static event Action<IEnumerable<GmObject>> GmObjectsAdded;
        /// <summary>
        /// PreProject.ProjectLoaded event'ine bir event handler ekliyor. Bu handler, proje yüklendiğinde colorQueue'yu temizliyor.
        /// </summary>
        static Layer()
        {
            // The queue is static and shared by all layers, so without this reset a newly loaded
            // project would draw default colors from a queue left over from the previous one.
            PreProject.ProjectLoaded += (s, e) =>
            {
                colorQueue.Clear();
            };
        }

        /// <summary>
        /// New layers start expanded in the tree view.
        /// </summary>
        private bool _isExpanded = true;
        private Color _color;
        private bool _isTransparent;
        private bool _isActive;
        /// <summary>
        /// One dictionary per geometry type, keyed by the object's Id; adding an object whose id is
        /// already present replaces the stored entry instead of failing.
        /// </summary>
        private Dictionary<int, GmPoint> _points = new Dictionary<int, GmPoint>();
        private Dictionary<int, GmCurve> _curves = new Dictionary<int, GmCurve>();
        private Dictionary<int, GmSurface> _surfaces = new Dictionary<int, GmSurface>();
        private Dictionary<int, GmSolid> _solids = new Dictionary<int, GmSolid>();
        private Dictionary<int, GmInterface2d> _interfaces2d = new Dictionary<int, GmInterface2d>();
        private Dictionary<int, GmInterface3d> _interfaces3d = new Dictionary<int, GmInterface3d>();
        private Layer _parentNode;
        /// <summary>
        /// Child order is not kept by this set; each child's OrderIndex records its position, and
        /// RemoveChildNode expects enumeration order to match those indexes.
        /// </summary>
        private HashSet<Layer> _childNodes = new HashSet<Layer>();
        private int _id;
        private string _name;
        private bool _isComplete;
        private bool _isDeleted;
        private bool _isLocked;
        /// <summary>
        /// A layer counts as valid until something marks it otherwise.
        /// </summary>
        private bool _isValid = true;
        private string _toolTip;
        private bool _isSelected;
        private bool _isUsed;
        private bool _isVisible = true;
        private bool _isFrozen;
        private bool _isFocused;
        private bool _isHighlighted;
        private bool _isShownLabel;

        // Deserialization için kullanılan geçici değişkenler.
        private int[] _pointLinkIds;
        /// <summary>
        /// These arrays are filled by UpdateLinkIds, by the WithLinkIds copy constructor and, for
        /// the tree ids only, by DeserializeFrom; Link reads them to rebuild references.
        /// </summary>
        private int[] _curveLinkIds;
        private int[] _surfaceLinkIds;
        private int[] _solidLinkIds;
        private int[] _interfaces2dLinkIds;
        private int[] _interfaces3dLinkIds;
        /// <summary>
        /// Zero stands for "no parent"; both UpdateLinkIds and the WithLinkIds copy write 0 for a
        /// root layer.
        /// </summary>
        private int _parentNodeLinkId;
        private int[] _childNodeLinkIds;

        /// <summary>
        /// With crossLink the parent's AddChildNode adds this layer and sets OrderIndex; without it
        /// the layer is not added to the parent's set, yet OrderIndex is still computed from the
        /// parent's current child count.
        /// </summary>
        public Layer(Layer parentNode = null, bool crossLink = true, CommandStamp stamp = null)
        {
            _parentNode = parentNode;

            if (_parentNode != null)
            {
                if (crossLink)
                {
                    _parentNode.AddChildNode(this, stamp);
                }

                // With crossLink this repeats the value AddChildNode just set. Without it, a
                // parent with 3 children gives 2, the index of the parent's existing last child.
                OrderIndex = _parentNode.ChildNodes.Count - 1;
            }
            else
            {
                OrderIndex = 0;
            }

            // The child set starts empty whatever the parent has.
            _childNodes = new HashSet<Layer>();
            // The flags are copied straight into the fields, so no change events fire and nothing
            // propagates. A root layer starts visible, opaque and unfrozen.
            _isVisible = ParentNode != null ? ParentNode.IsVisible : true;
            _isTransparent = ParentNode != null ? ParentNode.IsTransparent : false;
            _isFrozen = ParentNode != null ? ParentNode.IsFrozen : false;

            // Goes through the Color setter, so ColorChanged is raised for every new layer,
            // including ones that DeserializeFrom later recolors.
            setDefaultColor();
            // Takes the first id snapshot, so _parentNodeLinkId holds the parent's id (or 0)
            // before any geometry is added.
            UpdateLinkIds();
        }
        /// <summary>
        /// Copy constructor used by CreateClone. Shallow shares the same geometry objects and tree
        /// neighbours in new containers; WithLinkIds keeps only the ids, so the clone has empty
        /// collections until Link resolves them; Ghost copies scalar state with no tree links and
        /// no geometry.
        /// </summary>
        public Layer(Layer layer, CloneTypes cloneType)
        {
            // Id is copied into the field directly, bypassing the SetId lock. Selection, deletion,
            // focus, highlight, IsUsed, IdLock and ToolTip are not copied and keep their defaults.
            _id = layer.Id;
            ImportedId = layer.ImportedId;
            _name = layer.Name;
            _isComplete = layer.IsComplete;
            _isLocked = layer.IsLocked;
            _isValid = layer.IsValid;
            _isVisible = layer.IsVisible;
            _isFrozen = layer.IsFrozen;
            _isTransparent = layer.IsTransparent;
            _isExpanded = layer.IsExpanded;
            _isShownLabel = layer.IsShownLabel;
            _color = layer.Color;
            OrderIndex = layer.OrderIndex;
            _isActive = layer.IsActive;

            // Only the three listed clone types change links; for any other value the clone keeps
            // the empty collections set by the field initializers.
            switch (cloneType)
            {
                case CloneTypes.WithLinks:
                    // New dictionaries and a new set, so adding to or removing from the clone does
                    // not change the source's collections, although both refer to the same
                    // geometry objects and layers.
                    _points = new Dictionary<int, GmPoint>(layer._points);
                    _curves = new Dictionary<int, GmCurve>(layer._curves);
                    _surfaces = new Dictionary<int, GmSurface>(layer._surfaces);
                    _solids = new Dictionary<int, GmSolid>(layer._solids);
                    _interfaces2d = new Dictionary<int, GmInterface2d>(layer._interfaces2d);
                    _interfaces3d = new Dictionary<int, GmInterface3d>(layer._interfaces3d);
                    _parentNode = layer.ParentNode;
                    _childNodes = new HashSet<Layer>(layer.ChildNodes);
                    return;

                case CloneTypes.WithLinkIds:
                    // The dictionaries stay empty here; Link later fills them from these ids. A
                    // root source gives parent id 0.
                    _pointLinkIds = layer.Points.Keys.ToArray();
                    _curveLinkIds = layer.Curves.Keys.ToArray();
                    _surfaceLinkIds = layer.Surfaces.Keys.ToArray();
                    _solidLinkIds = layer.Solids.Keys.ToArray();
                    _interfaces2dLinkIds = layer.Interfaces2d.Keys.ToArray();
                    _interfaces3dLinkIds = layer.Interfaces3d.Keys.ToArray();
                    _parentNodeLinkId = layer.ParentNode != null ? layer.ParentNode.Id : 0;
                    _childNodeLinkIds = layer.ChildNodes.Select(c => c.Id).ToArray();
                    return;

                case CloneTypes.WithoutLinks:
                    _parentNode = null;
                    _childNodes = new HashSet<Layer>();
                    return;
            }
        }



        /// <summary>
        /// ColorChanged fires only when SetProperty reports that the value actually changed.
        /// </summary>
        public Color Color
        {
            get => _color;
            set
            {
                if (SetProperty(ref _color, value))
                {
                    ColorChanged?.Invoke(this, null);
                }
            }
        }
        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }
        public IReadOnlyDictionary<int, GmPoint> Points
        {
            get => _points;
        }
        public IReadOnlyDictionary<int, GmCurve> Curves
        {
            get => _curves;
        }
        public IReadOnlyDictionary<int, GmSurface> Surfaces
        {
            get => _surfaces;
        }
        public IReadOnlyDictionary<int, GmSolid> Solids
        {
            get => _solids;
        }
        public IReadOnlyDictionary<int, GmInterface2d> Interfaces2d
        {
            get => _interfaces2d;
        }
        public IReadOnlyDictionary<int, GmInterface3d> Interfaces3d
        {
            get => _interfaces3d;
        }
        /// <summary>
        /// Lazy iterator in a fixed type order: points, curves, surfaces, solids, 2D interfaces,
        /// then 3D interfaces. Adding or removing geometry on this layer while enumerating makes
        /// the dictionary enumerator throw InvalidOperationException.
        /// </summary>
        public IEnumerable<GmObject> AllGeometry
        {
            get
            {
                foreach (var _ in Points)
                {
                    yield return _.Value;
                }

                foreach (var _ in Curves)
                {
                    yield return _.Value;
                }

                foreach (var _ in Surfaces)
                {
                    yield return _.Value;
                }

                foreach (var _ in Solids)
                {
                    yield return _.Value;
                }

                foreach (var _ in Interfaces2d)
                {
                    yield return _.Value;
                }

                foreach (var _ in Interfaces3d)
                {
                    yield return _.Value;
                }
            }
        }
        /// <summary>
        /// Counts geometry only, so a layer that has child layers but no objects is still empty.
        /// </summary>
        public bool IsEmpty
        {
            get => TotalCount == 0;
        }
        public int TotalCount
        {
            get => Points.Count + Curves.Count + Surfaces.Count + Solids.Count + Interfaces2d.Count + Interfaces3d.Count;
        }
        /// <summary>
        /// Each descendant's setter walks its own descendants again, so deep layers are set several
        /// times. For root → A → B, B is set twice and IsTransparentChanged is raised four times
        /// (B, A, B, root), even when nothing changed.
        /// </summary>
        public bool IsTransparent
        {
            get => _isTransparent;
            set
            {
                SetProperty(ref _isTransparent, value);
                foreach (var _ in AllChildNodes)
                {
                    _.IsTransparent = value;
                }
                IsTransparentChanged?.Invoke(this, null);
            }
        }
        /// <summary>
        /// Setting true makes this the only active layer: it is unfrozen, ActiveState.Layer points
        /// to it, and every other layer's flag is cleared. Setting false clears only this flag and
        /// leaves ActiveState.Layer as it is.
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            set
            {
                SetProperty(ref _isActive, value);

                if (value)
                {
                    // Cleared in the field rather than through IsFrozen, so the layer's
                    // descendants stay frozen and only this layer's notifications are raised.
                    if (_isFrozen)
                    {
                        _isFrozen = false;
                        RaisePropertyChanged(() => IsFrozen);
                        IsFrozenChanged?.Invoke(this, null);
                    }

                    // This is set before any later freeze attempt, and the IsFrozen setter will
                    // then leave this layer's own flag alone.
                    ActiveState.Layer = this;

                    foreach (var _ in DataCenter.Instance.Layers.Where(l => l != this))
                    {
                        // The field is written directly so the other layers do not re-enter this
                        // setter, which would activate them and raise IsActiveChanged once more.
                        _._isActive = false;
                        _.RaisePropertyChanged("IsActive", true);
                    }
                }

                IsActiveChanged?.Invoke(this, null);
            }
        }



        /// <summary>
        /// Position among siblings, written by AddChildNode, RemoveChildNode, SetOrderIndex, the
        /// constructors and DeserializeFrom.
        /// </summary>
        public int OrderIndex { get; private set; }
        public IReadOnlyCollection<Layer> ChildNodes
        {
            get => _childNodes;
        }
        /// <summary>
        /// Iterative depth-first walk with an explicit stack. Each call builds a new set of all
        /// descendants, excluding this layer, so the cost grows with the size of the subtree. The
        /// tree must be acyclic for the loop to end.
        /// </summary>
        public IReadOnlyCollection<Layer> AllChildNodes
        {
            get
            {
                HashSet<Layer> allChildNodes = new HashSet<Layer>();
                Stack<Layer> stack = new Stack<Layer>();

                foreach (Layer child in this._childNodes)
                    stack.Push(child);


                while (stack.Count > 0)
                {
                    Layer current = stack.Pop();
                    allChildNodes.Add(current);

                    if (current.ChildNodes.Count > 0)
                        foreach (Layer child in current.ChildNodes)
                            stack.Push(child);
                }

                return allChildNodes;
            }
        }
        public Layer ParentNode
        {
            get => _parentNode;
        }
        /// <summary>
        /// Computed by recursion up the parent chain: root 0, child 1, grandchild 2.
        /// </summary>
        public int TreeLevel
        {
            get
            {
                if (ParentNode == null)
                {
                    return 0;
                }

                return ParentNode.TreeLevel + 1;
            }
        }
        public bool HasChildNodes
        {
            get => ChildNodes.Count > 0;
        }
        /// <summary>
        /// SetId changes the id only when this equals AccessLocks.EntityIdLock.
        /// </summary>
        public int IdLock { get; set; }
        public int Id
        {
            get => _id;
            // Unlike SetId, this setter ignores IdLock and also raises property-changed.
            set
            {
                SetProperty(ref _id, value);
            }
        }
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }
        public int ImportedId { get; set; }
        public bool IsComplete
        {
            get => _isComplete;
            private set => SetProperty(ref _isComplete, value);
        }
        public bool IsDeleted
        {
            get => _isDeleted;
            private set => SetProperty(ref _isDeleted, value);
        }
        public bool IsLocked
        {
            get => _isLocked;
            set => SetProperty(ref _isLocked, value);
        }
        public string ToolTip
        {
            get => _toolTip;
            set => SetProperty(ref _toolTip, value);
        }
        public bool IsSelected
        {
            get => _isSelected;
            private set
            {
                if (SetProperty(ref _isSelected, value))
                {
                    IsSelectedChanged?.Invoke(this, null);
                }
            }
        }
        public bool IsUsed
        {
            get => _isUsed;
            private set => SetProperty(ref _isUsed, value);
        }

        /// <summary>
        /// Eğer nesne; herhangi bir hatalı bilgi taşıyor ise bu nesnenin IsValid değeri false olur. Diğer durumlarda true olur. Default değeri true'dur.
        /// </summary>
        public bool IsValid
        {
            get => _isValid;
            private set => SetProperty(ref _isValid, value);
        }
        public IProjectEntity AsIProjectEntity => this;



        public bool IsFrozen
        {
            get => _isFrozen;
            // The active layer's own flag is never changed here, but the change still reaches
            // every descendant and the event still fires. Freezing an active layer that has one
            // child freezes the child only.
            set
            {
                if (ActiveState.Layer != this)
                {
                    SetProperty(ref _isFrozen, value);
                }

                // As with IsTransparent, each descendant repeats the walk over its own
                // descendants, so deeper layers are set more than once.
                foreach (var _ in AllChildNodes)
                {
                    _.IsFrozen = value;
                }

                IsFrozenChanged?.Invoke(this, null);
            }
        }
        public bool IsVisibleInCollection => true;
        /// <summary>
        /// Propagates only to direct children, and each child's setter recurses, so every
        /// descendant is set exactly once. Children are updated even when this layer's flag did not
        /// change, but IsVisibleChanged fires only when it did.
        /// </summary>
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                var isVisibleUpdated = SetProperty(ref _isVisible, value);

                foreach (var _ in ChildNodes)
                {
                    _.IsVisible = value;
                }

                if (isVisibleUpdated)
                {
                    IsVisibleChanged?.Invoke(this, null);
                }
            }
        }
        public bool IsFocused
        {
            get => _isFocused;
            set => SetProperty(ref _isFocused, value);
        }
        public bool IsHighlighted
        {
            get => _isHighlighted;
            private set => SetProperty(ref _isHighlighted, value);
        }
        public bool IsShownLabel
        {
            get => _isShownLabel;
            set => SetProperty(ref _isShownLabel, value);
        }
        public IDrawable AsIDrawable => this;
        /// <summary>
        /// Simply mirrors IsVisible; it does not look at parent layers.
        /// </summary>
        public bool IsLayerVisible => IsVisible;



        /// <summary>
        /// If a stamp is given, the layer is saved before any change. Each object is stored under
        /// its type by Id, and objects of other types are ignored. Property-changed is raised once
        /// per object. The caller's sequence is enumerated again if a GmObjectsAdded subscriber
        /// iterates it.
        /// </summary>
        public void AddGmObjects(IEnumerable<GmObject> gmObjects, bool crossLink, CommandStamp stamp = null)
        {
            if (stamp != null)
            {
                DataCenter.Instance.Layers.Save(this, stamp);
            }
            foreach (var _ in gmObjects)
            {
                if (crossLink)
                {
                    // The meaning of SetLayer's flags is defined on the geometry class; the same
                    // flags are passed in AddGmObject.
                    _.SetLayer(this, true, false, stamp);
                }

                switch (_.GmObjectType)
                {
                    case GmObjectType.Point:
                        _points[_.Id] = _ as GmPoint;
                        RaisePropertyChanged(() => Points);
                        break;

                    case GmObjectType.Curve:
                        _curves[_.Id] = _ as GmCurve;
                        RaisePropertyChanged(() => Curves);
                        break;

                    case GmObjectType.Surface:
                        _surfaces[_.Id] = _ as GmSurface;
                        RaisePropertyChanged(() => Surfaces);
                        break;

                    case GmObjectType.Solid:
                        _solids[_.Id] = _ as GmSolid;
                        RaisePropertyChanged(() => Solids);
                        break;

                    case GmObjectType.Interface2d:
                        _interfaces2d[_.Id] = _ as GmInterface2d;
                        RaisePropertyChanged(() => Interfaces2d);
                        break;

                    case GmObjectType.Interface3d:
                        _interfaces3d[_.Id] = _ as GmInterface3d;
                        RaisePropertyChanged(() => Interfaces3d);
                        break;
                }
            }

            GmObjectsAdded?.Invoke(gmObjects);

            // During import or deserialization the link-id snapshot is left as it was. Only the
            // live dictionaries change, so the ids no longer match them until UpdateLinkIds runs.
            if (!ActiveState.Importing && !ActiveState.Deserializing)
            {
                UpdateLinkIds(); // CrossLinkRelocate
            }
        }
        /// <summary>
        /// Single-object form of AddGmObjects: stamp save, optional back-link on the object, store
        /// by Id, notify, then refresh the snapshot unless importing or deserializing.
        /// </summary>
        public void AddGmObject(GmObject gmObject, bool crossLink, CommandStamp stamp = null)
        {
            if (stamp != null)
            {
                DataCenter.Instance.Layers.Save(this, stamp);
            }

            if (crossLink)
            {
                gmObject.SetLayer(this, true, false, stamp);
            }

            switch (gmObject.GmObjectType)
            {
                case GmObjectType.Point:
                    _points[gmObject.Id] = gmObject as GmPoint;
                    RaisePropertyChanged(() => Points);
                    break;

                case GmObjectType.Curve:
                    _curves[gmObject.Id] = gmObject as GmCurve;
                    RaisePropertyChanged(() => Curves);
                    break;

                case GmObjectType.Surface:
                    _surfaces[gmObject.Id] = gmObject as GmSurface;
                    RaisePropertyChanged(() => Surfaces);
                    break;

                case GmObjectType.Solid:
                    _solids[gmObject.Id] = gmObject as GmSolid;
                    RaisePropertyChanged(() => Solids);
                    break;

                case GmObjectType.Interface2d:
                    _interfaces2d[gmObject.Id] = gmObject as GmInterface2d;
                    RaisePropertyChanged(() => Interfaces2d);
                    break;

                case GmObjectType.Interface3d:
                    _interfaces3d[gmObject.Id] = gmObject as GmInterface3d;
                    RaisePropertyChanged(() => Interfaces3d);
                    break;
            }

            GmObjectAdded?.Invoke(gmObject);

            if (!ActiveState.Importing && !ActiveState.Deserializing)
            {
                UpdateLinkIds(); // CrossLinkRelocate
            }
        }
        /// <summary>
        /// Mirror of AddGmObject. With crossLink the object's layer is set to null; removing an id
        /// that is not present leaves the dictionary unchanged, but property-changed is still
        /// raised.
        /// </summary>
        public void RemoveGmObject(GmObject gmObject, bool crossLink, CommandStamp stamp = null)
        {
            if (stamp != null)
            {
                DataCenter.Instance.Layers.Save(this, stamp);
            }

            if (crossLink)
            {
                gmObject.SetLayer(null, false, false, stamp);
            }

            switch (gmObject.GmObjectType)
            {
                case GmObjectType.Point:
                    _points.Remove(gmObject.Id);
                    RaisePropertyChanged(() => Points);
                    break;

                case GmObjectType.Curve:
                    _curves.Remove(gmObject.Id);
                    RaisePropertyChanged(() => Curves);
                    break;

                case GmObjectType.Surface:
                    _surfaces.Remove(gmObject.Id);
                    RaisePropertyChanged(() => Surfaces);
                    break;

                case GmObjectType.Solid:
                    _solids.Remove(gmObject.Id);
                    RaisePropertyChanged(() => Solids);
                    break;

                case GmObjectType.Interface2d:
                    _interfaces2d.Remove(gmObject.Id);
                    RaisePropertyChanged(() => Interfaces2d);
                    break;

                case GmObjectType.Interface3d:
                    _interfaces3d.Remove(gmObject.Id);
                    RaisePropertyChanged(() => Interfaces3d);
                    break;
            }

            // Importing ise Create command'ın içinde UpdateLinkIds metodu zaten çağırılıyor. Bunun nedeni Create command'ın undo'da Delete command'ı execute ederken layer'a bu işlemi yansıtabilmek için.
            // Ayrıca Delete command DataCenter.Layers içerisinden layer'ların 'ParentNode'larında ki 'ChildNodes'ları düzenliyor. Yani bu Delete'de 2 kere düzenleniyordu.
            if (!ActiveState.Importing && !ActiveState.Deserializing)
            {
                UpdateLinkIds(); // CrossLinkRelocate
            }
        }

        /// <summary>
        /// Bir layer nesnesini oluştururken bu layerın, eklendiği layer tarafından verilen random bir renkle çağırılan metottur. Nesneyi oluştururken renk belirtmediğimiz için bu metot kullanılır.
        /// </summary>
        private void setDefaultColor()
        {
            // The static queue is passed by ref, so ColorsHelper may change or replace the shared
            // queue that later layers draw from.
            Color = ColorsHelper.GetDefaultColor(ref colorQueue);
        }
        /// <summary>
        /// Only this side of the link changes: neither the old nor the new parent's child set is
        /// touched, and OrderIndex is kept, so callers must pair this with
        /// RemoveChildNode/AddChildNode.
        /// </summary>
        public void SetParentNode(Layer parent, CommandStamp stamp = null)
        {
            if (stamp != null)
            {
                DataCenter.Instance.Layers.Save(this, stamp);
            }

            _parentNode = parent;
            RaisePropertyChanged(() => ParentNode);

            UpdateLinkIds(); // CrossLinkRelocate
        }
        /// <summary>
        /// The child's own ParentNode is not set here. Adding a child that is already present
        /// leaves the set unchanged but still sets its OrderIndex to count−1; with 3 children,
        /// re-adding the first one gives it index 2.
        /// </summary>
        public void AddChildNode(Layer child, CommandStamp stamp = null)
        {
            if (stamp != null)
            {
                DataCenter.Instance.Layers.Save(this, stamp);
            }

            _childNodes.Add(child);
            child.OrderIndex = _childNodes.Count - 1;

            RaisePropertyChanged(() => ChildNodes);

            UpdateLinkIds(); // CrossLinkRelocate
        }
        public void RemoveChildNode(Layer child, CommandStamp stamp = null)
        {
            if (stamp != null)
            {
                DataCenter.Instance.Layers.Save(this, stamp);
            }

            // Children listed after the removed one move up by one. With A(0), B(1), C(2),
            // removing A visits i=1..2, so B becomes 0 and C becomes 1. The child's ParentNode is
            // left unchanged.
            for (int i = _childNodes.IndexOf(child) + 1; i < _childNodes.Count; i++)
            {
                _childNodes.ElementAt(i).OrderIndex -= 1; // rektifiye
            }

            _childNodes.Remove(child);

            RaisePropertyChanged(() => ChildNodes);

            UpdateLinkIds(); // CrossLinkRelocate
        }


        public override string ToString()
        {
            return Name;
        }
        /// <summary>
        /// Changes only this layer's index: siblings are not renumbered and no property-changed is
        /// raised.
        /// </summary>
        public void SetOrderIndex(int index, CommandStamp stamp = null)
        {
            if (stamp != null)
            {
                DataCenter.Instance.Layers.Save(this, stamp);
            }

            OrderIndex = index;
        }
        /// <summary>
        /// Returns false and leaves the id unchanged unless the caller has set IdLock to
        /// AccessLocks.EntityIdLock; on success the field is written without a property-changed
        /// notification.
        /// </summary>
        public bool SetId(int newValue)
        {
            if (IdLock != AccessLocks.EntityIdLock)
            {
                return false; // bazen objelere başkaları erişip idlerini değiştiriyordu. bunu önlemek için kilit olayı ile yapılmıştır.
            }

            _id = newValue;
            return true;
        }
        public bool SetDeleted(bool deletionStatus)
        {
            var oldValue = _isDeleted;
            IsDeleted = deletionStatus;
            return oldValue == _isDeleted ? false : true;
        }
        public bool Delete()
        {
            return SetDeleted(true);
        }
        public bool Undelete()
        {
            return SetDeleted(false);
        }
        public bool SetLocked(bool lockStatus)
        {
            var oldValue = _isLocked;
            IsLocked = lockStatus;
            return oldValue == _isLocked ? false : true;
        }
        public bool Lock()
        {
            return SetLocked(true);
        }
        public bool Unlock()
        {
            return SetLocked(false);
        }
        public bool SetSelected(bool selectionStatus)
        {
            var oldValue = _isSelected;
            IsSelected = selectionStatus;
            return oldValue == _isSelected ? false : true;
        }
        public bool Select()
        {
            return SetSelected(true);
        }
        public bool Unselect()
        {
            return SetSelected(false);
        }
        /// <summary>
        /// For the active layer this returns false even though descendants were frozen, because the
        /// IsFrozen setter leaves the active layer's own flag unchanged.
        /// </summary>
        public bool SetFrozen(bool freezingStatus)
        {
            var oldValue = _isFrozen;
            IsFrozen = freezingStatus;
            return oldValue == _isFrozen ? false : true;
        }
        public bool Freeze()
        {
            return SetFrozen(true);
        }
        public bool Unfreeze()
        {
            return SetFrozen(false);
        }
        /// <summary>
        /// Returns whether this layer's flag changed; children are updated regardless.
        /// </summary>
        public bool SetVisible(bool visibilityStatus)
        {
            var oldValue = _isVisible;
            IsVisible = visibilityStatus;
            return oldValue == _isVisible ? false : true;
        }
        public bool Show()
        {
            return SetVisible(true);
        }
        public bool Hide()
        {
            return SetVisible(false);
        }
        public bool SetFocused(bool focusStatus)
        {
            var oldValue = _isFocused;
            IsFocused = focusStatus;
            return oldValue == _isFocused ? false : true;
        }
        public bool Focus()
        {
            return SetFocused(true);
        }
        public bool Unfocus()
        {
            return SetFocused(false);
        }
        public bool Highlight()
        {
            return SetHighlighted(true);
        }
        public bool Unhighlight()
        {
            return SetHighlighted(false);
        }
        public bool SetHighlighted(bool highlightStatus)
        {
            var oldValue = _isHighlighted;
            IsHighlighted = highlightStatus;
            return oldValue == _isHighlighted ? false : true;
        }
        public bool ShowLabel()
        {
            return SetShownLabel(true);
        }
        public bool HideLabel()
        {
            return SetShownLabel(false);
        }
        public bool SetShownLabel(bool showLabelStatus)
        {
            var oldValue = _isShownLabel;
            IsShownLabel = showLabelStatus;
            return oldValue == _isShownLabel ? false : true;
        }

        /// <summary>
        /// Writes one element whose name comes from the class's SerializeName attribute. Shared
        /// entity attributes are written by the IProjectEntity implementation, followed by the
        /// layer's own state. WPF Color.ToString gives "#AARRGGBB", the form DeserializeFrom parses
        /// back.
        /// </summary>
        public void Serialize(XmlWriter writer)
        {
            var attribute = AttributeHelper.GetAttribute<Attribute.SerializeNameAttribute>(GetType());
            writer.WriteStartElement(attribute.Name);

            AsIProjectEntity.Serialize(writer);
            writer.WriteAttributeString("OrderIndex", OrderIndex.ToString());
            writer.WriteAttributeString("IsExpanded", IsExpanded.ToString());
            writer.WriteAttributeString("IsTransparent", IsTransparent.ToString());
            writer.WriteAttributeString("Color", Color.ToString());

            // IsActive and IsFrozen are written only when true; a missing attribute leaves the
            // field at its default when loaded.
            if (IsActive)
            {
                writer.WriteAttributeString("IsActive", IsActive.ToString());
            }
            if (IsFrozen)
            {
                writer.WriteAttributeString("IsFrozen", IsFrozen.ToString());
            }

            if (ParentNode != null)
            {
                writer.WriteAttributeString("ParentLayer", ParentNode.Id.ToString());
            }

            if (HasChildNodes)
            {
                // Children are stored as their ids joined by commas, for example "4,7,9".
                writer.WriteAttributeString("ChildLayers", ChildNodes.Select(n => n.Id).ToArray().ToStringSeparatedByComma());
            }

            writer.WriteEndElement();
        }
        /// <summary>
        /// Writes fields directly, so no setter propagation or events run. A missing or unparsable
        /// attribute keeps the current value. Parent and child ids are only stored; Link must run
        /// after all layers exist to turn them into references.
        /// </summary>
        public void DeserializeFrom(XElement element)
        {
            AsIProjectEntity.DeserializeFrom(element);

            var attributeOrderIndex = element.Attribute("OrderIndex");
            if (attributeOrderIndex != null && attributeOrderIndex.Value.TryParse<int>(out var orderIndex))
            {
                OrderIndex = orderIndex;
            }

            var attributeColor = element.Attribute("Color");
            if (attributeColor != null && attributeColor.Value.TryParse<Color>(out var color))
            {
                _color = color;
            }

            var attributeIsTransparent = element.Attribute("IsTransparent");
            if (attributeIsTransparent != null && attributeIsTransparent.Value.TryParse<bool>(out var isTransparent))
            {
                _isTransparent = isTransparent;
            }

            var attributeIsExpanded = element.Attribute("IsExpanded");
            if (attributeIsExpanded != null && attributeIsExpanded.Value.TryParse<bool>(out var isExpanded))
            {
                _isExpanded = isExpanded;
            }

            // IsFrozen is read before IsActive, so an active layer below overrides a stored frozen
            // flag.
            var attributeIsFrozen = element.Attribute("IsFrozen");
            if (attributeIsFrozen != null && attributeIsFrozen.Value.TryParse<bool>(out bool isFrozen))
            {
                _isFrozen = isFrozen;
            }

            var attributeIsActive = element.Attribute("IsActive");
            if (attributeIsActive != null && attributeIsActive.Value.TryParse<bool>(out bool isActive))
            {
                _isActive = isActive;

                // An active layer becomes ActiveState.Layer and is forced unfrozen and visible, as
                // the IsActive setter does.
                if (isActive)
                {
                    ActiveState.Layer = this;
                    _isFrozen = false;
                    _isVisible = true;
                }
            }

            var attributeParentNode = element.Attribute("ParentLayer");
            // Without this attribute _parentNodeLinkId keeps its earlier value, which for a layer
            // from DeserializeFromProject is the constructor's 0.
            if (attributeParentNode != null && attributeParentNode.Value.TryParse<int>(out int parentNodeLinkId))
            {
                _parentNodeLinkId = parentNodeLinkId;
            }

            var attributeChildNodes = element.Attribute("ChildLayers");
            if (attributeChildNodes != null && attributeChildNodes.Value.TryParseArraySeparatedByComma<int>(out int[] childNodeLinkIds))
            {
                _childNodeLinkIds = childNodeLinkIds;
            }
        }
        public static Layer DeserializeFromProject(XElement element)
        {
            // The parameterless constructor makes a root layer and takes a default color from the
            // shared queue; DeserializeFrom then overwrites that color when the attribute parses.
            Layer obj = new Layer();
            obj.DeserializeFrom(element);
            return obj;
        }



        /// <summary>
        /// See the copy constructor for what each clone type carries over.
        /// </summary>
        public Layer CreateClone(CloneTypes type)
        {
            return new Layer(this, type);
        }
        /// <summary>
        /// Scans the global object lists and takes every object whose Layer is this layer or an
        /// earlier state of it (the same id: a layer Undo swaps in a saved copy and relinks no
        /// geometry); without clearFirst, objects that have since left the layer stay in the collections.
        /// </summary>
        public void LoadGeometryCollectionsFromDatabase(bool clearFirst)
        {
            if (clearFirst)
            {
                _points.Clear();
                _curves.Clear();
                _surfaces.Clear();
                _solids.Clear();
                _interfaces2d.Clear();
                _interfaces3d.Clear();
            }

            // An object with a null Layer gives null from ?., which never equals Id, so it is
            // skipped. No property-changed notifications are raised while filling.
            foreach (var gmObject in DataCenter.Instance.GmPoints)
            {
                if (gmObject.Layer?.Id == Id)
                {
                    _points[gmObject.Id] = gmObject;
                }
            }
            foreach (var gmObject in DataCenter.Instance.GmCurves)
            {
                if (gmObject.Layer?.Id == Id)
                {
                    _curves[gmObject.Id] = gmObject;
                }
            }
            foreach (var gmObject in DataCenter.Instance.GmSurfaces)
            {
                if (gmObject.Layer?.Id == Id)
                {
                    _surfaces[gmObject.Id] = gmObject;
                }
            }
            foreach (var gmObject in DataCenter.Instance.GmSolids)
            {
                if (gmObject.Layer?.Id == Id)
                {
                    _solids[gmObject.Id] = gmObject;
                }
            }
            foreach (var gmObject in DataCenter.Instance.GmInterfaces2d)
            {
                if (gmObject.Layer?.Id == Id)
                {
                    _interfaces2d[gmObject.Id] = gmObject;
                }
            }
            foreach (var gmObject in DataCenter.Instance.GmInterfaces3d)
            {
                if (gmObject.Layer?.Id == Id)
                {
                    _interfaces3d[gmObject.Id] = gmObject;
                }
            }
        }
        /// <summary>
        /// Rebuilds every geometry dictionary and the tree references from scratch, so it must run
        /// after DataCenter holds all layers and geometry objects.
        /// </summary>
        public void Link()
        {
            _points.Clear();
            _curves.Clear();
            _surfaces.Clear();
            _solids.Clear();
            _interfaces2d.Clear();
            _interfaces3d.Clear();

            // While deserializing, membership is rebuilt by scanning each object's own Layer
            // reference, because the layer element written by Serialize carries no object id
            // lists; the stored link ids are used only outside deserialization, for example after
            // a WithLinkIds clone.
            if (ActiveState.Deserializing)
            {
                LoadGeometryCollectionsFromDatabase(false);
            }
            else
            {
                // Found objects are stored by their own Id; the dictionaries were cleared above,
                // so only objects found now remain.
                if (FindHelper.TryFindEntities(_pointLinkIds, DataCenter.Instance.GmPoints, out var pointItems, MessageDisplayType.MLCenter))
                {
                    foreach (var item in pointItems)
                    {
                        _points[item.Id] = item;
                    }
                }
                if (FindHelper.TryFindEntities(_curveLinkIds, DataCenter.Instance.GmCurves, out var curveItems, MessageDisplayType.MLCenter))
                {
                    foreach (var item in curveItems)
                    {
                        _curves[item.Id] = item;
                    }
                }
                if (FindHelper.TryFindEntities(_surfaceLinkIds, DataCenter.Instance.GmSurfaces, out var surfaceItems, MessageDisplayType.MLCenter))
                {
                    foreach (var item in surfaceItems)
                    {
                        _surfaces[item.Id] = item;
                    }
                }
                if (FindHelper.TryFindEntities(_solidLinkIds, DataCenter.Instance.GmSolids, out var solidItems, MessageDisplayType.MLCenter))
                {
                    foreach (var item in solidItems)
                    {
                        _solids[item.Id] = item;
                    }
                }
                if (FindHelper.TryFindEntities(_interfaces2dLinkIds, DataCenter.Instance.GmInterfaces2d, out var interface2dItems, MessageDisplayType.MLCenter))
                {
                    foreach (var item in interface2dItems)
                    {
                        _interfaces2d[item.Id] = item;
                    }
                }
                if (FindHelper.TryFindEntities(_interfaces3dLinkIds, DataCenter.Instance.GmInterfaces3d, out var interface3dItems, MessageDisplayType.MLCenter))
                {
                    foreach (var item in interface3dItems)
                    {
                        _interfaces3d[item.Id] = item;
                    }
                }
            }

            // The parent reference changes only when the lookup succeeds; otherwise _parentNode
            // keeps whatever it held before.
            if (FindHelper.TryFindEntity(_parentNodeLinkId, DataCenter.Instance.Layers, out var parentNodeItem, MessageDisplayType.MLCenter))
            {
                _parentNode = parentNodeItem;
            }

            // Cleared first so that a failed lookup leaves the layer with no children rather than
            // stale ones; on success the set is replaced by a new one built from the found layers.
            _childNodes.Clear();
            if (FindHelper.TryFindEntities(_childNodeLinkIds, DataCenter.Instance.Layers, out var childNodeItems, MessageDisplayType.MLCenter))
            {
                _childNodes = new HashSet<Layer>(childNodeItems);
            }
        }
        /// <summary>
        /// Takes a fresh snapshot of the current references; call it after changing geometry or
        /// tree links so that a later Link or WithLinkIds clone sees the same state. A root layer
        /// gets parent id 0.
        /// </summary>
        public void UpdateLinkIds()
        {
            _pointLinkIds = Points.Keys.ToArray();
            _curveLinkIds = Curves.Keys.ToArray();
            _surfaceLinkIds = Surfaces.Keys.ToArray();
            _solidLinkIds = Solids.Keys.ToArray();
            _interfaces2dLinkIds = Interfaces2d.Keys.ToArray();
            _interfaces3dLinkIds = Interfaces3d.Keys.ToArray();
            _parentNodeLinkId = ParentNode != null ? ParentNode.Id : 0;
            _childNodeLinkIds = ChildNodes.Select(c => c.Id).ToArray();
        }
    }
}
