/*
 * Groups geometry objects of six kinds (points, curves, surfaces, solids, 2D and 3D interfaces)
 * under one named, coloured entity, keeping each kind in a typed list with a matching array of
 * ids. The id arrays are what survive XML round-trips and id-only clones; Link turns them back
 * into objects by looking them up in the DataCenter collections, so a loaded group is empty until
 * Link runs after those collections are filled. The add and remove methods keep the lists, the id
 * arrays, property-change notifications, an optional backup through a command stamp and the
 * member's own group reference in step. Selecting the group highlights its members, while the
 * Select and Unselect overloads that take types select the members themselves. Default colours
 * come from one static queue shared by every group and emptied whenever a project loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
    /// <summary>
    /// Project entity that owns membership lists for geometry; its members are referenced here, not
    /// created, so removing them from the group leaves the objects themselves in the DataCenter
    /// collections.
    /// </summary>
    [SerializeName("Group")]
    [ClassDisplayString("Geometry group")]
    public sealed class GmGroup : ValidatedObject, IProjectEntity, ISerializableObject, ILinked, ICreateClone<GmGroup>
    {
        #region Static
        /// <summary>
        /// Shared by every instance; SetDefaultColor passes it by ref to the colour helper, so the
        /// helper may change or replace it.
        /// </summary>
        private static Queue<Color> colorQueue;
        static GmGroup()
        {
            colorQueue = new Queue<Color>();
            // Emptying the queue on each project load means colour assignment for new groups
            // starts from the same point in every project.
            PreProject.ProjectLoaded += (s, e) => { colorQueue.Clear(); };
        }

        /// <summary>
        /// Both events are static, so one handler hears every group; the sender argument tells
        /// which group changed.
        /// </summary>
        public static event EventHandler IsSelectedChanged;
        public static event EventHandler ColorChanged;
        #endregion
        #region Variables
        private Color _color;
        /// <summary>
        /// These id arrays hold membership between deserialization or id-only cloning and Link.
        /// They stay null on a new group until UpdateLinkIds or DeserializeFrom fills them.
        /// </summary>
        private int[] _pointsLinkIds;
        private int[] _curvesLinkIds;
        private int[] _surfacesLinkIds;
        private int[] _solidsLinkIds;
        private int[] _interfaces2dLinkIds;
        private int[] _interfaces3dLinkIds;
        private int _id;
        private string _name;
        private bool _isSelected;
        private bool _isLocked;
        private bool _isFrozen;
        private string _toolTip;
        /// <summary>
        /// Starts true, unlike the other flags, so a new group is shown in collections until
        /// something hides it.
        /// </summary>
        private bool _isVisibleInCollection = true;
        #endregion
        #region Constructors
        /// <summary>
        /// Creates all six lists empty and picks the next default colour; id arrays stay null, and
        /// unlike the copy constructor it does not call SetRules or SetLabels.
        /// </summary>
        public GmGroup()
        {
            Points = new List<GmPoint>();
            Curves = new List<GmCurve>();
            Surfaces = new List<GmSurface>();
            Solids = new List<GmSolid>();
            Interfaces2d = new List<GmInterface2d>();
            Interfaces3d = new List<GmInterface3d>();
            SetDefaultColor();
        }

        /// <summary>
        /// Copies identity, name and lock state. Members are handled by cloneType: Reference keeps
        /// only member ids, and Link must run before the lists are usable. WithLinks
        /// copies the lists, but the members themselves stay shared with the source group.
        /// </summary>
        public GmGroup(GmGroup gmGroup, CloneTypes cloneType)
            : base(gmGroup)
        {
            // The id is copied directly, bypassing the IdLock check in SetId, so the clone carries
            // the same id as its source.
            _id = gmGroup._id;
            ImportedId = gmGroup.ImportedId;
            _name = gmGroup.Name;
            _isLocked = gmGroup.IsLocked;
            _isFrozen = gmGroup.IsFrozen;
            Points = new List<GmPoint>();
            Curves = new List<GmCurve>();
            Surfaces = new List<GmSurface>();
            Solids = new List<GmSolid>();
            Interfaces2d = new List<GmInterface2d>();
            Interfaces3d = new List<GmInterface3d>();
            switch (cloneType)
            {
                case CloneTypes.WithLinkIds:
                    // Only ids are captured here. The member lists start empty, so this clone
                    // holds no objects until Link resolves the ids against the DataCenter
                    // collections.
                    _pointsLinkIds = gmGroup.Points.Select(s => s.Id).ToArray();
                    _curvesLinkIds = gmGroup.Curves.Select(s => s.Id).ToArray();
                    _surfacesLinkIds = gmGroup.Surfaces.Select(s => s.Id).ToArray();
                    _solidsLinkIds = gmGroup.Solids.Select(s => s.Id).ToArray();
                    _interfaces2dLinkIds = gmGroup.Interfaces2d.Select(s => s.Id).ToArray();
                    _interfaces3dLinkIds = gmGroup.Interfaces3d.Select(s => s.Id).ToArray();
                    break;
                // UpdateLinkIds afterwards makes the id arrays match the copied lists, so a later
                // Link restores this same membership.
                case CloneTypes.WithLinks:
                    Points = gmGroup.Points.ToList();
                    Curves = gmGroup.Curves.ToList();
                    Surfaces = gmGroup.Surfaces.ToList();
                    Solids = gmGroup.Solids.ToList();
                    Interfaces2d = gmGroup.Interfaces2d.ToList();
                    Interfaces3d = gmGroup.Interfaces3d.ToList();
                    UpdateLinkIds();
                    break;
                // The lists are still empty here, so UpdateLinkIds yields six zero-length arrays;
                // a later Link leaves this clone with no members at all.
                case CloneTypes.WithoutLinks:
                    UpdateLinkIds();
                    break;
            }
            // Rules and labels are set only after the switch, once the lists and id arrays are in
            // their final state.
            SetRules();
            this.SetLabels();
        }
        #endregion
        #region Properties
        public List<GmPoint> Points { get; private set; }
        public List<GmCurve> Curves { get; private set; }
        public List<GmSurface> Surfaces { get; private set; }
        public List<GmSolid> Solids { get; private set; }
        public List<GmInterface2d> Interfaces2d { get; private set; }
        public List<GmInterface3d> Interfaces3d { get; private set; }

        /// <summary>
        /// Lazy and unbuffered: each enumeration walks the live lists in the order points, curves,
        /// surfaces, solids, 2D, 3D interfaces.
        /// </summary>
        public IEnumerable<GmObject> AllGeometry
        {
            get
            {
                foreach (var point in Points)
                    yield return point;
                foreach (var curve in Curves)
                    yield return curve;
                foreach (var surface in Surfaces)
                    yield return surface;
                foreach (var solid in Solids)
                    yield return solid;
                foreach (var interface2d in Interfaces2d)
                    yield return interface2d;
                foreach (var interface3d in Interfaces3d)
                    yield return interface3d;
            }
        }

        public Color Color
        {
            get => _color;
            set
            {
                // ColorChanged fires only when SetProperty reports a change, so assigning the
                // current colour again raises nothing.
                if (SetProperty(ref _color, value))
                    ColorChanged?.Invoke(this, new EventArgs());
            }
        }
        #endregion
        #region IProjectEntity
        /// <summary>
        /// Compared with AccessLocks.EntityIdLock in SetId; any other value makes SetId refuse to
        /// change the id.
        /// </summary>
        public int IdLock { get; set; }
        public int Id => _id;
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }
        public int ImportedId { get; set; }
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // On a real change the static event fires first, then every member gets the same
                // highlight state; setting the same value again skips both.
                if (SetProperty(ref _isSelected, value))
                {
                    IsSelectedChanged?.Invoke(this, new EventArgs());
                    foreach (var geom in AllGeometry)
                        geom.SetHighlighted(value);
                }
            }
        }
        public IProjectEntity AsIProjectEntity => this;
        public bool IsLocked
        {
            get => _isLocked;
            set => SetProperty(ref _isLocked, value);
        }
        public bool IsFrozen
        {
            get => _isFrozen;
            set => SetProperty(ref _isFrozen, value);
        }
        public string ToolTip
        {
            get => _toolTip;
            set => SetProperty(ref _toolTip, value);
        }
        public bool IsVisibleInCollection
        {
            get => _isVisibleInCollection;
            set => SetProperty(ref _isVisibleInCollection, value);
        }
        /// <summary>
        /// Always true, so a group never fails validation through this member.
        /// </summary>
        public bool IsValid => true;
        #endregion
        #region Methods
        /// <summary>
        /// Adds one member to the list matching its type. List.Add does no duplicate check, so an
        /// object already in the group is listed twice. A type value outside the six cases adds
        /// nothing, but the cross-link and id refresh below still run.
        /// </summary>
        public void AddGmObject(GmObject gmObject, bool crossLink, CommandStamp stamp = null, bool batchAdding = false)
        {
            // Backup
            if (stamp != null && Id > 0)
                DataCenter.Instance.GmGroups.Save(this, stamp);

            switch (gmObject.GmObjectType)
            {
                case GmObjectType.Point:
                    Points.Add(gmObject as GmPoint);
                    if (!batchAdding) this.RaisePropertyChanged(() => Points);
                    break;
                case GmObjectType.Curve:
                    Curves.Add(gmObject as GmCurve);
                    if (!batchAdding) this.RaisePropertyChanged(() => Curves);
                    break;
                case GmObjectType.Surface:
                    Surfaces.Add(gmObject as GmSurface);
                    if (!batchAdding) this.RaisePropertyChanged(() => Surfaces);
                    break;
                case GmObjectType.Solid:
                    Solids.Add(gmObject as GmSolid);
                    if (!batchAdding) this.RaisePropertyChanged(() => Solids);
                    break;
                case GmObjectType.Interface2d:
                    Interfaces2d.Add(gmObject as GmInterface2d);
                    if (!batchAdding) this.RaisePropertyChanged(() => Interfaces2d);
                    break;
                case GmObjectType.Interface3d:
                    Interfaces3d.Add(gmObject as GmInterface3d);
                    if (!batchAdding) this.RaisePropertyChanged(() => Interfaces3d);
                    break;
            }

            // With crossLink the member is also told its group is this one, keeping both sides
            // consistent; callers that already set the member side pass false.
            if (crossLink)
                gmObject.SetGmGroup(this, true, false, stamp);
            // In batch mode the notifications and the id refresh are left to the caller, which
            // AddGmObjects does once after its loop.
            if (!batchAdding)
                UpdateLinkIds();
        }

        /// <summary>
        /// Each object goes through AddGmObject in batch mode, so a non-null stamp triggers one
        /// Save per object before the six notifications and one id refresh at the end.
        /// </summary>
        public void AddGmObjects(IEnumerable<GmObject> gmObjects, bool crossLink, CommandStamp stamp = null)
        {
            foreach (var gmObject in gmObjects)
                AddGmObject(gmObject, crossLink, stamp, true);

            this.RaisePropertyChanged(() => Points);
            this.RaisePropertyChanged(() => Curves);
            this.RaisePropertyChanged(() => Surfaces);
            this.RaisePropertyChanged(() => Solids);
            this.RaisePropertyChanged(() => Interfaces2d);
            this.RaisePropertyChanged(() => Interfaces3d);
            UpdateLinkIds();
        }

        /// <summary>
        /// List.Remove drops only the first matching entry and does nothing if the object is
        /// absent, so for a duplicated member one copy stays.
        /// </summary>
        public void RemoveGmObject(GmObject gmObject, bool crossLink, CommandStamp stamp = null, bool batchRemoving = false)
        {
            // Backup
            if (stamp != null && Id > 0)
                DataCenter.Instance.GmGroups.Save(this, stamp);

            switch (gmObject.GmObjectType)
            {
                case GmObjectType.Point:
                    Points.Remove(gmObject as GmPoint);
                    if (!batchRemoving) this.RaisePropertyChanged(() => Points);
                    break;
                case GmObjectType.Curve:
                    Curves.Remove(gmObject as GmCurve);
                    if (!batchRemoving) this.RaisePropertyChanged(() => Curves);
                    break;
                case GmObjectType.Surface:
                    Surfaces.Remove(gmObject as GmSurface);
                    if (!batchRemoving) this.RaisePropertyChanged(() => Surfaces);
                    break;
                case GmObjectType.Solid:
                    Solids.Remove(gmObject as GmSolid);
                    if (!batchRemoving) this.RaisePropertyChanged(() => Solids);
                    break;
                case GmObjectType.Interface2d:
                    Interfaces2d.Remove(gmObject as GmInterface2d);
                    if (!batchRemoving) this.RaisePropertyChanged(() => Interfaces2d);
                    break;
                case GmObjectType.Interface3d:
                    Interfaces3d.Remove(gmObject as GmInterface3d);
                    if (!batchRemoving) this.RaisePropertyChanged(() => Interfaces3d);
                    break;
            }

            // Passing null clears the member's own group reference, mirroring the cross-link made
            // when adding.
            if (crossLink)
                gmObject.SetGmGroup(null, false, false, stamp);
            if (!batchRemoving)
                UpdateLinkIds();
        }

        /// <summary>
        /// Same batching as AddGmObjects: per-object removal without notifications, then all six
        /// lists notified and the ids refreshed once.
        /// </summary>
        public void RemoveGmObjects(IEnumerable<GmObject> gmObjects, bool crossLink, CommandStamp stamp = null, bool batchRemoving = false)
        {
            foreach (var gmObject in gmObjects)
                RemoveGmObject(gmObject, crossLink, stamp, true);

            this.RaisePropertyChanged(() => Points);
            this.RaisePropertyChanged(() => Curves);
            this.RaisePropertyChanged(() => Surfaces);
            this.RaisePropertyChanged(() => Solids);
            this.RaisePropertyChanged(() => Interfaces2d);
            this.RaisePropertyChanged(() => Interfaces3d);
            UpdateLinkIds();
        }

        /// <summary>
        /// Unlike the single add and remove methods, the backup here runs whenever a stamp is
        /// given, even when Id is not above zero.
        /// </summary>
        public void RemoveAllGeometry(bool crossLink, CommandStamp stamp = null)
        {
            // Backup
            if (stamp != null)
                DataCenter.Instance.GmGroups.Save(this, stamp);

            // Materialises the lazy AllGeometry so the cross-link loop walks a fixed array even if
            // the SetGmGroup calls alter the lists.
            var geoms = AllGeometry.ToArray();
            if (crossLink)
                foreach (var geom in geoms)
                    geom.SetGmGroup(null, false, false, stamp);

            Points.Clear();
            Curves.Clear();
            Surfaces.Clear();
            Solids.Clear();
            Interfaces2d.Clear();
            Interfaces3d.Clear();

            // Refreshing the ids after clearing gives six zero-length arrays, so a later Link
            // cannot bring the old members back.
            UpdateLinkIds();
            this.RaisePropertyChanged(() => Points);
            this.RaisePropertyChanged(() => Curves);
            this.RaisePropertyChanged(() => Surfaces);
            this.RaisePropertyChanged(() => Solids);
            this.RaisePropertyChanged(() => Interfaces2d);
            this.RaisePropertyChanged(() => Interfaces3d);
        }

        public void SelectAll(Predicate<IProjectEntity> predicate = null)
        {
            SetSelected(true, predicate, GmObjectType.All);
        }

        public void UnselectAll(Predicate<IProjectEntity> predicate = null)
        {
            SetSelected(false, predicate, GmObjectType.All);
        }

        /// <summary>
        /// Each listed type is visited in turn; All covers every list, so passing All together with
        /// Point visits the points twice. With no types given nothing is selected.
        /// </summary>
        public void SetSelected(bool selectedStatus, Predicate<IProjectEntity> predicate = null, params GmObjectType[] gmObjectTypes)
        {
            foreach (var gmObjectType in gmObjectTypes)
            {
                switch (gmObjectType)
                {
                    case GmObjectType.All:
                        foreach (var geom in AllGeometry)
                            setSelected(selectedStatus, geom, predicate);
                        break;
                    case GmObjectType.Point:
                        Points.ForEach(i => setSelected(selectedStatus, i, predicate));
                        break;
                    case GmObjectType.Curve:
                        Curves.ForEach(i => setSelected(selectedStatus, i, predicate));
                        break;
                    case GmObjectType.Surface:
                        Surfaces.ForEach(i => setSelected(selectedStatus, i, predicate));
                        break;
                    case GmObjectType.Solid:
                        Solids.ForEach(i => setSelected(selectedStatus, i, predicate));
                        break;
                    case GmObjectType.Interface2d:
                        Interfaces2d.ForEach(i => setSelected(selectedStatus, i, predicate));
                        break;
                    case GmObjectType.Interface3d:
                        Interfaces3d.ForEach(i => setSelected(selectedStatus, i, predicate));
                        break;
                }
            }
        }

        /// <summary>
        /// A null predicate accepts every member; otherwise only members the predicate approves
        /// change state.
        /// </summary>
        private void setSelected(bool selectedStatus, GmObject geometry, Predicate<IProjectEntity> predicate)
        {
            if (predicate == null || predicate(geometry))
                geometry.SetSelected(selectedStatus);
        }

        public void Unselect(Predicate<IProjectEntity> predicate = null, params GmObjectType[] gmObjectTypes)
        {
            SetSelected(false, predicate, gmObjectTypes);
        }

        /// <summary>
        /// Select() with no arguments binds to the parameterless Select below, which selects the
        /// group itself rather than its members.
        /// </summary>
        public void Select(Predicate<IProjectEntity> predicate = null, params GmObjectType[] gmObjectTypes)
        {
            SetSelected(true, predicate, gmObjectTypes);
        }

        public void SetDefaultColor()
        {
            // Each call consumes or advances the shared queue, so two new groups normally receive
            // the colours in queue order.
            Color = ColorsHelper.GetDefaultColor(ref colorQueue);
        }

        /// <summary>
        /// Returns false and keeps the old id unless IdLock was first set to the entity-id lock
        /// value.
        /// </summary>
        public bool SetId(int value)
        {
            if (IdLock != AccessLocks.EntityIdLock)
                return false;
            _id = value;
            return true;
        }

        /// <summary>
        /// Reports whether the state changed: calling SetSelected(true) on an already selected
        /// group returns false and raises no event.
        /// </summary>
        public bool SetSelected(bool selectionStatus)
        {
            var wasSelected = _isSelected;
            IsSelected = selectionStatus;
            return wasSelected != _isSelected;
        }

        public bool Select() => SetSelected(true);
        public bool Unselect() => SetSelected(false);

        public void Serialize(XmlWriter writer)
        {
            // LinkIds should be already actual

            var attribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType());
            // The element name comes from the SerializeName attribute on the class.
            writer.WriteStartElement(attribute.Name);
            AsIProjectEntity.Serialize(writer); // ID and Name

            // The ids written come from the live lists, not from the cached id arrays.
            serializeGeometryCollection(writer, Points, "Points");
            serializeGeometryCollection(writer, Curves, "Curves");
            serializeGeometryCollection(writer, Surfaces, "Surfaces");
            serializeGeometryCollection(writer, Solids, "Solids");
            serializeGeometryCollection(writer, Interfaces2d, "Interfaces2d");
            serializeGeometryCollection(writer, Interfaces3d, "Interfaces3d");

            writer.WriteEndElement();
        }

        /// <summary>
        /// An empty collection writes no element at all; on load its id array is then left as it
        /// was, null for a fresh group.
        /// </summary>
        private void serializeGeometryCollection<T>(XmlWriter writer, IEnumerable<T> geometry, string elementName) where T : GmObject
        {
            if (geometry.Count() > 0)
            {
                writer.WriteStartElement(elementName);
                // All ids of one kind go into a single comma-separated Ids attribute, for example
                // the ids of two points in one Points element.
                writer.WriteAttributeString("Ids", geometry.Select(i => i.Id).ToArray().ToStringSeparatedByComma());
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Fills only the id arrays; the member lists are not touched, so Link must follow to
        /// resolve the ids into objects.
        /// </summary>
        public void DeserializeFrom(XElement element)
        {
            AsIProjectEntity.DeserializeFrom(element); // ID and Name

            var attribute = element.Element("Points")?.Attribute("Ids");
            // A missing element or an Ids value that fails to parse leaves that kind's id array
            // unchanged.
            if (attribute != null && ParserHelper.TryParseArraySeparatedByComma(attribute.Value, out int[] pointsLinkIds))
                _pointsLinkIds = pointsLinkIds;

            attribute = element.Element("Curves")?.Attribute("Ids");
            if (attribute != null && ParserHelper.TryParseArraySeparatedByComma(attribute.Value, out int[] curvesLinkIds))
                _curvesLinkIds = curvesLinkIds;

            attribute = element.Element("Surfaces")?.Attribute("Ids");
            if (attribute != null && ParserHelper.TryParseArraySeparatedByComma(attribute.Value, out int[] surfacesLinkIds))
                _surfacesLinkIds = surfacesLinkIds;

            attribute = element.Element("Solids")?.Attribute("Ids");
            if (attribute != null && ParserHelper.TryParseArraySeparatedByComma(attribute.Value, out int[] solidsLinkIds))
                _solidsLinkIds = solidsLinkIds;

            attribute = element.Element("Interfaces2d")?.Attribute("Ids");
            if (attribute != null && ParserHelper.TryParseArraySeparatedByComma(attribute.Value, out int[] interfaces2dLinkIds))
                _interfaces2dLinkIds = interfaces2dLinkIds;

            attribute = element.Element("Interfaces3d")?.Attribute("Ids");
            if (attribute != null && ParserHelper.TryParseArraySeparatedByComma(attribute.Value, out int[] interfaces3dLinkIds))
                _interfaces3dLinkIds = interfaces3dLinkIds;
        }

        /// <summary>
        /// The new group takes the next default colour from the shared queue before its saved data
        /// is read.
        /// </summary>
        public static GmGroup DeserializeFromProject(XElement element)
        {
            var gmGroup = new GmGroup();
            gmGroup.DeserializeFrom(element);
            return gmGroup;
        }

        /// <summary>
        /// Each list is cleared and then replaced by a new list of the found entities only when
        /// TryFindEntities succeeds; on failure that kind stays empty. The cleared old list objects
        /// are discarded, so references held elsewhere see an empty list.
        /// </summary>
        public void Link()
        {
            Points.Clear();
            if (FindHelper.TryFindEntities<GmPoint>(_pointsLinkIds, DataCenter.Instance.GmPoints, out var points))
                Points = points;

            Curves.Clear();
            if (FindHelper.TryFindEntities<GmCurve>(_curvesLinkIds, DataCenter.Instance.GmCurves, out var curves))
                Curves = curves;

            Surfaces.Clear();
            if (FindHelper.TryFindEntities<GmSurface>(_surfacesLinkIds, DataCenter.Instance.GmSurfaces, out var surfaces))
                Surfaces = surfaces;

            Solids.Clear();
            if (FindHelper.TryFindEntities<GmSolid>(_solidsLinkIds, DataCenter.Instance.GmSolids, out var solids))
                Solids = solids;

            Interfaces2d.Clear();
            if (FindHelper.TryFindEntities<GmInterface2d>(_interfaces2dLinkIds, DataCenter.Instance.GmInterfaces2d, out var interfaces2d))
                Interfaces2d = interfaces2d;

            Interfaces3d.Clear();
            if (FindHelper.TryFindEntities<GmInterface3d>(_interfaces3dLinkIds, DataCenter.Instance.GmInterfaces3d, out var interfaces3d))
                Interfaces3d = interfaces3d;

            // Notifications are raised for all six lists because each may now be a different list
            // instance.
            this.RaisePropertyChanged(() => Points);
            this.RaisePropertyChanged(() => Curves);
            this.RaisePropertyChanged(() => Surfaces);
            this.RaisePropertyChanged(() => Solids);
            this.RaisePropertyChanged(() => Interfaces2d);
            this.RaisePropertyChanged(() => Interfaces3d);
        }

        /// <summary>
        /// Rebuilds every id array from the current lists; skipping it after a list change would
        /// let a later Link or id-only clone restore stale membership.
        /// </summary>
        public void UpdateLinkIds()
        {
            _pointsLinkIds = Points.Select(s => s.Id).ToArray();
            _curvesLinkIds = Curves.Select(s => s.Id).ToArray();
            _surfacesLinkIds = Surfaces.Select(s => s.Id).ToArray();
            _solidsLinkIds = Solids.Select(s => s.Id).ToArray();
            _interfaces2dLinkIds = Interfaces2d.Select(s => s.Id).ToArray();
            _interfaces3dLinkIds = Interfaces3d.Select(s => s.Id).ToArray();
        }

        /// <summary>
        /// Same as calling the copy constructor with the given clone type; see the constructor for
        /// how each type treats the members.
        /// </summary>
        public GmGroup CreateClone(CloneTypes type)
        {
            return new GmGroup(this, type);
        }
        #endregion
    }
}
