/*
 * Defines the abstract base for finite-element mesh parameter entities that are assigned to
 * geometry points, curves, surfaces and solids. Each instance holds its assignment twice: as
 * object sets used at run time, and as id arrays that are cloned, read from XML, and resolved back
 * into sets by Link. AddGmObject and RemoveGmObject change the sets. They can record the entity
 * under a CommandStamp and cross-link the geometry object, then resync the id arrays and raise
 * static notification events. Entity state flags follow a shared pattern in which each Set method
 * reports whether the value actually changed, and default colors come from a static queue that is
 * cleared on every project load.
 */
using AtenaStudio;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using ConvertHelper = AtenaStudio.Preprocessor.Helpers.ConvertHelper;
using ParserHelper = AtenaStudio.Preprocessor.Helpers.ParserHelper;

using Newtonsoft.Json;
using System;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.Data.T3d
{
    /// <summary>
    /// Shared base of the four concrete parameter kinds that saveFEMeshParams and
    /// setFEMeshParamsToGmObject dispatch on; it carries entity state, drawing state and geometry
    /// assignment.
    /// </summary>
    [SerializeName("FEMeshParams")]
    [ClassDisplayString("FE mesh parameters")]
    public abstract class FEMeshParams : ValidatedObject, IProjectEntity, IDrawable, ISerializableObject, ILinked
    {
        /// <summary>
        /// Excluded from JSON output; each subclass reports its own kind through this property.
        /// </summary>
        [JsonIgnore]
        public abstract FEMeshParamsType FEMeshParamsType { get; }
        [DisplayBoolean]
        public abstract bool IsSelected { get; protected set; }

        /// <summary>
        /// Subclasses supply their own defaults and their command and T3d text; the T3d text
        /// depends on the FeMeshFilter argument.
        /// </summary>
        protected abstract void SetDefault();
        public abstract string CmdString();
        public abstract string T3dString(FeMeshFilter filter);

        /// <summary>
        /// These events are static, so one subscription receives changes from every instance; the
        /// sender is the changed instance and the event args are null.
        /// </summary>
        public static event EventHandler IsVisibleChanged;
        public static event EventHandler ColorChanged;

        /// <summary>
        /// Raised once per single add or remove outside a batch; batch methods raise
        /// GeometryItemsAddedOrRemoved once instead.
        /// </summary>
        public static event Action<AtenaStudio.Preprocessor.Data.GeometricModel.GmObject> GeometryItemAddedOrRemoved;
        public static event Action<IEnumerable<AtenaStudio.Preprocessor.Data.GeometricModel.GmObject>> GeometryItemsAddedOrRemoved;

        /// <summary>
        /// Clearing the shared color queue on each project load discards color state left over from
        /// the previous project.
        /// </summary>
        static FEMeshParams()
        {
            // Subscribe on project load
            PreProject.ProjectLoaded += (s, e) => { colorQueue.Clear(); };
        }

        /// <summary>
        /// New instances only register labels here, while the clone constructor also calls
        /// SetRules.
        /// </summary>
        protected FEMeshParams()
        {
            SetLabels();
        }

        /// <summary>
        /// Clone constructor. The cloneType decides how geometry links are carried over. Linked
        /// copies only the source's ids and leaves the geometry sets empty until Link runs.
        /// WithLinks copies the four sets and rebuilds the ids from them. Copy starts with empty
        /// sets, so UpdateLinkIds leaves all four id arrays empty.
        /// </summary>
        protected FEMeshParams(FEMeshParams feMeshParams, CloneTypes cloneType) : base(feMeshParams)
        {
            // Identity is copied too, so the clone starts with the same Id as its source;
            // selection and focus are not copied and keep their defaults.
            _targetGmType = feMeshParams.TargetGmType;
            _color = feMeshParams.Color;
            _id = feMeshParams.Id;
            _name = feMeshParams.Name;

            _automaticName = feMeshParams.AutomaticName;
            ImportedId = feMeshParams.ImportedId;
            _isComplete = feMeshParams.IsComplete;
            _isDeleted = feMeshParams.IsDeleted;
            _isLocked = feMeshParams.IsLocked;
            _isUsed = feMeshParams.IsUsed;
            _isFrozen = feMeshParams.IsFrozen;
            _isVisible = feMeshParams.IsVisible;
            _isHighlighted = feMeshParams.IsHighlighted;
            _isShownLabel = feMeshParams.IsShownLabel;

            // Any cloneType value outside the three cases leaves all four id arrays null.
            switch (cloneType)
            {
                case CloneTypes.WithLinkIds:
                    // Ids are read from the source's live sets, not from its id arrays, so a
                    // source whose sets were never linked yields empty arrays here.
                    _pointLinkIds = feMeshParams.Points.Select(s => s.Id).ToArray();
                    _curveLinkIds = feMeshParams.Curves.Select(s => s.Id).ToArray();
                    _surfaceLinkIds = feMeshParams.Surfaces.Select(s => s.Id).ToArray();
                    _solidLinkIds = feMeshParams.Solids.Select(s => s.Id).ToArray();

                    break;
                case CloneTypes.WithLinks:
                    // New HashSet instances keep later adds and removes on the clone from changing
                    // the source's membership; the geometry objects themselves are shared.
                    _points = new HashSet<AtenaStudio.Preprocessor.Data.GeometricModel.GmPoint>(feMeshParams.Points);
                    _curves = new HashSet<AtenaStudio.Preprocessor.Data.GeometricModel.GmCurve>(feMeshParams.Curves);
                    _surfaces = new HashSet<AtenaStudio.Preprocessor.Data.GeometricModel.GmSurface>(feMeshParams.Surfaces);
                    _solids = new HashSet<AtenaStudio.Preprocessor.Data.GeometricModel.GmSolid>(feMeshParams.Solids);

                    UpdateLinkIds();
                    break;
                case CloneTypes.WithoutLinks:
                    UpdateLinkIds();
                    break;
            }

            SetLabels();
            SetRules();
        }



        #region SPECIFIC PROPS

        /// <summary>
        /// One queue is shared by all instances; SetDefaultColor passes it by ref to
        /// ColorsHelper.GetDefaultColor, and the static constructor empties it on project load.
        /// </summary>
        private static Queue<Color> colorQueue = new Queue<Color>();

        /// <summary>
        /// Persisted form of the four sets, filled by DeserializeFrom and the clone constructor,
        /// consumed by Link and rebuilt by UpdateLinkIds; Serialize writes from the sets, not from
        /// these arrays.
        /// </summary>
        protected int[] _pointLinkIds;
        protected int[] _curveLinkIds;
        protected int[] _surfaceLinkIds;
        protected int[] _solidLinkIds;

        /// <summary>
        /// That parameter describes type of geometric model object, which should be assigned to this FEMeshParams
        /// </summary>
        protected GmObjectType _targetGmType;

        /// <summary>
        /// SetProperty raises a change notification only when the new value differs.
        /// </summary>
        public GmObjectType TargetGmType
        {
            get => _targetGmType;
            set => SetProperty(ref _targetGmType, value);
        }

        /// <summary>
        /// HashSet storage makes a repeated add of the same object a no-op for membership; Link
        /// replaces these instances instead of filling them.
        /// </summary>
        protected HashSet<AtenaStudio.Preprocessor.Data.GeometricModel.GmPoint> _points =
            new HashSet<AtenaStudio.Preprocessor.Data.GeometricModel.GmPoint>();

        protected HashSet<AtenaStudio.Preprocessor.Data.GeometricModel.GmCurve> _curves =
            new HashSet<AtenaStudio.Preprocessor.Data.GeometricModel.GmCurve>();

        protected HashSet<AtenaStudio.Preprocessor.Data.GeometricModel.GmSurface> _surfaces =
            new HashSet<AtenaStudio.Preprocessor.Data.GeometricModel.GmSurface>();

        protected HashSet<AtenaStudio.Preprocessor.Data.GeometricModel.GmSolid> _solids =
            new HashSet<AtenaStudio.Preprocessor.Data.GeometricModel.GmSolid>();

        /// <summary>
        /// The sets are exposed read-only, so membership changes go through AddGmObject or
        /// RemoveGmObject, which keep the id arrays and events in step.
        /// </summary>
        public IEnumerable<AtenaStudio.Preprocessor.Data.GeometricModel.GmPoint> Points => _points;
        public IEnumerable<AtenaStudio.Preprocessor.Data.GeometricModel.GmCurve> Curves => _curves;
        public IEnumerable<AtenaStudio.Preprocessor.Data.GeometricModel.GmSurface> Surfaces => _surfaces;
        public IEnumerable<AtenaStudio.Preprocessor.Data.GeometricModel.GmSolid> Solids => _solids;

        /// <summary>
        /// The label text counts all four sets together, e.g. two points and one curve give "(3):
        /// ", and no geometry gives an empty string.
        /// </summary>
        public string GeometryEntitiesCountText
        {
            get
            {
                if (GeometryEntities.Count() > 0)
                {
                    return string.Format("({0}): ", GeometryEntities.Count());
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Lazily yields points, then curves, surfaces and solids from the current sets, so
        /// changing a set while a caller is still enumerating makes the HashSet enumerator throw
        /// InvalidOperationException.
        /// </summary>
        public IEnumerable<AtenaStudio.Preprocessor.Data.GeometricModel.GmObject> GeometryEntities
        {
            get
            {
                foreach (var point in _points)
                {
                    yield return point;
                }
                foreach (var curve in _curves)
                {
                    yield return curve;
                }
                foreach (var surface in _surfaces)
                {
                    yield return surface;
                }
                foreach (var solid in _solids)
                {
                    yield return solid;
                }
            }
        }

        /// <summary>
        /// True as soon as any one of the four sets has a member.
        /// </summary>
        public bool IsAssignedToGeometry => _points.Count > 0
            || _curves.Count > 0
            || _surfaces.Count > 0
            || _solids.Count > 0;

        protected Color _color;

        public Color Color
        {
            get => _color;
            set
            {
                // ColorChanged fires only when SetProperty reports an actual change, so assigning
                // the same color twice notifies once.
                if (SetProperty(ref _color, value))
                {
                    ColorChanged?.Invoke(this, null);
                }
            }
        }

        /// <summary>
        /// Returns the shared standard palette from ColorScale rather than a per-instance list.
        /// </summary>
        public ObservableCollection<Xceed.Wpf.Toolkit.ColorItem> StandardColors => AtenaStudio.Graphics.ColorScale.ColorScale.StandardColors;

        /// <summary>
        /// Assigning through the Color property, not the field, makes a default color raise
        /// ColorChanged.
        /// </summary>
        protected void SetDefaultColor()
        {
            Color = ColorsHelper.GetDefaultColor(ref colorQueue);
        }

        /// <summary>
        /// SetId compares this value with AccessLocks.EntityIdLock, so a caller must set it to that
        /// value before an id change is accepted.
        /// </summary>
        public int IdLock { get; set; }

        protected int _id;
        /// <summary>
        /// Read-only outside SetId, the clone constructor and any base deserialization.
        /// </summary>
        public int Id => _id;

        protected string _name;
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        /// <summary>
        /// New instances start with automatic naming on; DeserializeFrom can overwrite it from the
        /// AutomaticName attribute.
        /// </summary>
        protected bool _automaticName = true;
        public bool AutomaticName
        {
            get => _automaticName;
            set => SetProperty(ref _automaticName, value);
        }


        public int ImportedId { get; set; }

        protected bool _isComplete;
        /// <summary>
        /// State setters are protected, so outside code changes these flags through SetDeleted,
        /// SetLocked and the related methods, which also report whether anything changed.
        /// </summary>
        public virtual bool IsComplete
        {
            get => _isComplete;
            protected set => SetProperty(ref _isComplete, value);
        }

        protected bool _isDeleted;
        public bool IsDeleted
        {
            get => _isDeleted;
            protected set => SetProperty(ref _isDeleted, value);
        }

        protected bool _isLocked;
        public bool IsLocked
        {
            get => _isLocked;
            protected set => SetProperty(ref _isLocked, value);
        }

        /// <summary>
        /// Backing field read by SetSelected before and after it assigns the abstract IsSelected,
        /// so that change check only works when the subclass stores into this field.
        /// </summary>
        protected bool _isSelected;

        protected bool _isUsed;
        public virtual bool IsUsed
        {
            get => _isUsed;
            protected set => SetProperty(ref _isUsed, value);
        }

        /// <summary>
        /// Always true at this level; subclasses can override it.
        /// </summary>
        public virtual bool IsValid => true;

        public IProjectEntity AsIProjectEntity => this;

        protected bool _isFrozen;
        public bool IsFrozen
        {
            get => _isFrozen;
            set => SetProperty(ref _isFrozen, value);
        }


        protected string _toolTip;
        public string ToolTip
        {
            get => _toolTip;
            set => SetProperty(ref _toolTip, value);
        }

        public virtual bool IsVisibleInCollection => true;

        protected bool _isVisible = true;
        public virtual bool IsVisible
        {
            get => _isVisible;
            set
            {
                // IsVisibleChanged fires only on an actual change, including when
                // RestoreDrawableState writes a saved value back.
                if (SetProperty(ref _isVisible, value))
                {
                    IsVisibleChanged?.Invoke(this, null);
                }
            }
        }

        protected bool _isFocused;
        public virtual bool IsFocused
        {
            get => _isFocused;
            protected set => SetProperty(ref _isFocused, value);
        }

        protected bool _isHighlighted;
        public virtual bool IsHighlighted
        {
            get => _isHighlighted;
            protected set => SetProperty(ref _isHighlighted, value);
        }

        protected bool _isShownLabel;
        public virtual bool IsShownLabel
        {
            get => _isShownLabel;
            set => SetProperty(ref _isShownLabel, value);
        }

        public IDrawable AsIDrawable => this;

        public bool IsLayerVisible => true;

        /// <summary>
        /// Reading this property always throws NotSupportedException.
        /// </summary>
        public string OnChangeScript => throw new NotSupportedException();

        /// <summary>
        /// Both constructors call this, adding the Name and AutomaticName labels on top of whatever
        /// the base registers.
        /// </summary>
        protected override void SetLabels()
        {
            base.SetLabels();
            _propertyLabels[nameof(Name)] = General.Name;
            _propertyLabels[nameof(AutomaticName)] = General.AutomaticName;
        }

        /// <summary>
        /// Adds no rules beyond those of the base class.
        /// </summary>
        protected override void SetRules()
        {
            base.SetRules();
        }

        #region GmObject-FEMeshParams CrossLinking

        /// <summary>
        /// With a non-null stamp, records this entity in the DataCenter collection matching its
        /// runtime type; a null stamp, or a type outside the four checked, records nothing.
        /// </summary>
        private void saveFEMeshParams(CommandStamp stamp)
        {
            if (stamp != null)
            {
                if (this is FEMeshAdvancedParams)
                {
                    DataCenter.Instance.FEMeshAdvancedParams.Save(this as FEMeshAdvancedParams, stamp);
                }
                else if (this is FEMeshExtrusionParams)
                {
                    DataCenter.Instance.FEMeshExtrusionParams.Save(this as FEMeshExtrusionParams, stamp);
                }
                else if (this is FEMeshTypeParams)
                {
                    DataCenter.Instance.FEMeshTypeParams.Save(this as FEMeshTypeParams, stamp);
                }
                else if (this is FEMeshSizeParams)
                {
                    DataCenter.Instance.FEMeshSizeParams.Save(this as FEMeshSizeParams, stamp);
                }
            }
        }

        /// <summary>
        /// The setter is chosen from this instance's type, not from paramsToSet, so a null
        /// paramsToSet still reaches the right setter; RemoveGmObject relies on this to clear the
        /// link.
        /// </summary>
        private void setFEMeshParamsToGmObject(AtenaStudio.Preprocessor.Data.GeometricModel.GmObject gmObject,
            FEMeshParams paramsToSet,
            CommandStamp stamp)
        {
            if (this is FEMeshAdvancedParams)
            {
                gmObject.SetFEMeshAdvancedParams(paramsToSet as FEMeshAdvancedParams, true, false, stamp);
            }
            else if (this is FEMeshExtrusionParams)
            {
                gmObject.SetFEMeshExtrusionParams(paramsToSet as FEMeshExtrusionParams, true, false, stamp);
            }
            else if (this is FEMeshTypeParams)
            {
                gmObject.SetFEMeshTypeParams(paramsToSet as FEMeshTypeParams, true, false, stamp);
            }
            else if (this is FEMeshSizeParams)
            {
                gmObject.SetFEMeshSizeParams(paramsToSet as FEMeshSizeParams, true, false, stamp);
            }
        }

        #endregion GmObject-FEMeshParams CrossLinking

        /// <summary>
        /// Adds one geometry object to the set matching its GmObjectType; batchAdding defers the
        /// per-set notifications, the id resync and the single-item event to the batch caller.
        /// </summary>
        public void AddGmObject(AtenaStudio.Preprocessor.Data.GeometricModel.GmObject gmObject,
            bool crossLink,
            CommandStamp stamp = null,
            bool batchAdding = false)
        {
            // The entity is recorded under the stamp before its sets change.
            saveFEMeshParams(stamp);
            // A GmObjectType outside the four cases adds nothing to any set, yet the cross-link,
            // events and count notification below still run.
            switch (gmObject.GmObjectType)
            {
                case GmObjectType.Point:
                    _points.Add(gmObject as Data.GeometricModel.GmPoint);
                    if (!batchAdding)
                    {
                        RaisePropertyChanged(() => Points);
                    }
                    break;
                case GmObjectType.Curve:
                    _curves.Add(gmObject as Data.GeometricModel.GmCurve);
                    if (!batchAdding)
                    {
                        RaisePropertyChanged(() => Curves);
                    }
                    break;
                case GmObjectType.Surface:
                    _surfaces.Add(gmObject as Data.GeometricModel.GmSurface);
                    if (!batchAdding)
                    {
                        RaisePropertyChanged(() => Surfaces);
                    }
                    break;
                case GmObjectType.Solid:
                    _solids.Add(gmObject as Data.GeometricModel.GmSolid);
                    if (!batchAdding)
                    {
                        RaisePropertyChanged(() => Solids);
                    }
                    break;
            }

            // With crossLink, the geometry object is also pointed at this instance, so each side
            // references the other.
            if (crossLink)
            {
                setFEMeshParamsToGmObject(gmObject, this, stamp);
            }

            // Outside a batch the id arrays are resynced at once, so a later Serialize or clone
            // sees the new member.
            if (!batchAdding)
            {
                UpdateLinkIds();
                GeometryItemAddedOrRemoved?.Invoke(gmObject);
            }

            // Raised in batch mode too, so a batch of n items raises it n times, plus once more
            // from the batch method.
            RaisePropertyChanged(() => GeometryEntitiesCountText);
        }

        /// <summary>
        /// Mirrors AddGmObject; removing an object that is not a member leaves the sets unchanged,
        /// but with crossLink the object's parameters are still set to null.
        /// </summary>
        public void RemoveGmObject(AtenaStudio.Preprocessor.Data.GeometricModel.GmObject gmObject,
            bool crossLink,
            CommandStamp stamp = null,
            bool batchAdding = false)
        {
            saveFEMeshParams(stamp);
            switch (gmObject.GmObjectType)
            {
                case GmObjectType.Point:
                    _points.Remove(gmObject as Data.GeometricModel.GmPoint);
                    if (!batchAdding)
                    {
                        RaisePropertyChanged(() => Points);
                    }
                    break;
                case GmObjectType.Curve:
                    _curves.Remove(gmObject as Data.GeometricModel.GmCurve);
                    if (!batchAdding)
                    {
                        RaisePropertyChanged(() => Curves);
                    }
                    break;
                case GmObjectType.Surface:
                    _surfaces.Remove(gmObject as Data.GeometricModel.GmSurface);
                    if (!batchAdding)
                    {
                        RaisePropertyChanged(() => Surfaces);
                    }
                    break;
                case GmObjectType.Solid:
                    _solids.Remove(gmObject as Data.GeometricModel.GmSolid);
                    if (!batchAdding)
                    {
                        RaisePropertyChanged(() => Solids);
                    }
                    break;
            }

            if (crossLink)
            {
                // Passing null through the type-based dispatch clears this parameter kind on the
                // geometry object.
                setFEMeshParamsToGmObject(gmObject, null, stamp);
            }

            if (!batchAdding)
            {
                UpdateLinkIds();
                GeometryItemAddedOrRemoved?.Invoke(gmObject);
            }

            RaisePropertyChanged(() => GeometryEntitiesCountText);
        }

        /// <summary>
        /// Adds every object in batch mode, then raises each set notification once, resyncs the ids
        /// once and raises the batch event once with the caller's sequence.
        /// </summary>
        public void AddGmObjects(IEnumerable<AtenaStudio.Preprocessor.Data.GeometricModel.GmObject> gmObjects,
            bool crossLink,
            CommandStamp stamp = null)
        {
            foreach (var gmObject in gmObjects)
            {
                AddGmObject(gmObject, crossLink, stamp, true);
            }
            RaisePropertyChanged(() => Points);
            RaisePropertyChanged(() => Curves);
            RaisePropertyChanged(() => Surfaces);
            RaisePropertyChanged(() => Solids);
            RaisePropertyChanged(() => GeometryEntitiesCountText);

            UpdateLinkIds();

            // The original sequence is handed to handlers, so a lazy sequence is evaluated again
            // by each handler that enumerates it.
            GeometryItemsAddedOrRemoved?.Invoke(gmObjects);
        }

        public void RemoveGmObjects(IEnumerable<AtenaStudio.Preprocessor.Data.GeometricModel.GmObject> gmObjects,
            bool crossLink,
            CommandStamp stamp = null,
            bool batchRemoving = false)
        {
            // Taking a snapshot first lets callers pass one of this entity's own collections, such
            // as Points, without the loop changing the set it is enumerating; handlers receive the
            // same items that were removed.
            var removedGmObjects = gmObjects.ToArray();
            foreach (var gmObject in removedGmObjects)
            {
                RemoveGmObject(gmObject, crossLink, stamp, true);
            }
            RaisePropertyChanged(() => Points);
            RaisePropertyChanged(() => Curves);
            RaisePropertyChanged(() => Surfaces);
            RaisePropertyChanged(() => Solids);
            RaisePropertyChanged(() => GeometryEntitiesCountText);

            UpdateLinkIds();

            GeometryItemsAddedOrRemoved?.Invoke(removedGmObjects);
        }
        #endregion


        #region IDrawable

        /// <summary>
        /// Snapshot of the drawing flags taken by SaveDrawableState and written back by
        /// RestoreDrawableState.
        /// </summary>
        protected bool _savedIsVisible;
        protected bool _savedIsFrozen;
        protected bool _savedIsFocused;
        protected bool _savedIsHighlighted;
        protected bool _savedIsShownLabel;
        protected bool _savedDrawableState;

        #region New logic

        /// <summary>
        /// Captures the current drawing flags; _savedDrawableState marks that a snapshot is pending
        /// until the next restore.
        /// </summary>
        public void SaveDrawableState()
        {
            _savedIsVisible = IsVisible;
            _savedIsFrozen = IsFrozen;
            _savedIsFocused = IsFocused;
            _savedIsHighlighted = IsHighlighted;
            _savedIsShownLabel = IsShownLabel;
            _savedDrawableState = true;
        }

        /// <summary>
        /// Writes the snapshot back through the property setters, so visibility and other change
        /// notifications fire for each flag that differs.
        /// </summary>
        public void RestoreDrawableState()
        {
            IsVisible = _savedIsVisible;
            IsFrozen = _savedIsFrozen;
            IsFocused = _savedIsFocused;
            IsHighlighted = _savedIsHighlighted;
            IsShownLabel = _savedIsShownLabel;
            _savedDrawableState = false;
        }

        #endregion New logic

        #endregion IDrawable

        #region IProjectEntity

        /// <summary>
        /// Returns false and keeps the old id unless IdLock equals AccessLocks.EntityIdLock; e.g.
        /// with IdLock left at 0 and a different lock constant, SetId(5) changes nothing.
        /// </summary>
        public bool SetId(int newValue)
        {
            if (IdLock != AccessLocks.EntityIdLock)
            {
                // Could not change id
                return false;
            }
            _id = newValue;
            return true;
        }

        /// <summary>
        /// Returns true only when the flag actually changed; e.g. Delete on an entity already
        /// deleted returns false. The other Set methods below follow the same pattern.
        /// </summary>
        public virtual bool SetDeleted(bool deletionStatus)
        {
            bool initialValue = IsDeleted;
            IsDeleted = deletionStatus;
            return initialValue != IsDeleted;
        }

        public virtual bool Delete()
        {
            return SetDeleted(true);
        }

        public virtual bool Undelete()
        {
            return SetDeleted(false);
        }

        public virtual bool SetLocked(bool lockStatus)
        {
            bool initialValue = IsLocked;
            IsLocked = lockStatus;
            return initialValue != IsLocked;
        }

        public virtual bool Lock()
        {
            return SetLocked(true);
        }

        public virtual bool Unlock()
        {
            return SetLocked(false);
        }

        public virtual bool SetSelected(bool selectionStatus)
        {
            bool initialValue = _isSelected;
            IsSelected = selectionStatus;
            return initialValue != _isSelected;
        }

        public virtual bool Select()
        {
            return SetSelected(true);
        }

        public virtual bool Unselect()
        {
            return SetSelected(false);
        }

        public virtual bool SetFrozen(bool freezingStatus)
        {
            bool initialValue = IsFrozen;
            IsFrozen = freezingStatus;
            return initialValue != IsFrozen;
        }

        public virtual bool Freeze()
        {
            return SetFrozen(true);
        }

        public virtual bool Unfreeze()
        {
            return SetFrozen(false);
        }

        public virtual bool SetVisible(bool visibilityStatus)
        {
            bool initialValue = _isVisible;
            IsVisible = visibilityStatus;
            return initialValue != _isVisible;
        }

        public virtual bool Show()
        {
            return SetVisible(true);
        }

        public virtual bool Hide()
        {
            return SetVisible(false);
        }

        public bool SetFocused(bool focusStatus)
        {
            bool initialValue = _isFocused;
            IsFocused = focusStatus;
            return initialValue != _isFocused;
        }

        public virtual bool Focus()
        {
            return SetFocused(true);
        }

        public virtual bool Unfocus()
        {
            return SetFocused(false);
        }

        public virtual bool Highlight()
        {
            return SetHighlighted(true);
        }

        public virtual bool Unhighlight()
        {
            return SetHighlighted(false);
        }

        public virtual bool SetHighlighted(bool highlightStatus)
        {
            bool initialValue = _isHighlighted;
            IsHighlighted = highlightStatus;
            return initialValue != _isHighlighted;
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
            bool initialValue = _isShownLabel;
            IsShownLabel = showLabelStatus;
            return initialValue != _isShownLabel;
        }

        #endregion IProjectEntity

        /// <summary>
        /// Matches substrings of the element name in the order Point, Curve, Surface, Solid, so the
        /// first match wins; a name containing none of them throws NotSupportedException.
        /// </summary>
        public static GmObjectType GetTargetGmType(XElement element)
        {
            var elementName = element.Name.ToString();
            if (elementName.Contains("Point"))
            {
                return GmObjectType.Point;
            }
            else if (elementName.Contains("Curve"))
            {
                return GmObjectType.Curve;
            }
            else if (elementName.Contains("Surface"))
            {
                return GmObjectType.Surface;
            }
            else if (elementName.Contains("Solid"))
            {
                return GmObjectType.Solid;
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        #region Deserialize/Serialize

        /// <summary>
        /// Writes the base entity attributes first, then AutomaticName as True or False and Color
        /// in the #AARRGGBB form produced by Color.ToString.
        /// </summary>
        public virtual void Serialize(XmlWriter writer)
        {
            AsIProjectEntity.Serialize(writer);
            writer.WriteAttributeString("AutomaticName", AutomaticName.ToString());

            // Color
            writer.WriteAttributeString("Color", Color.ToString());

            // Ids come from the live sets sorted ascending, e.g. points with ids 7, 2 and 5 are
            // written in the order 2, 5, 7; an empty set omits its attribute entirely.
            if (_points.Count > 0)
            {
                writer.WriteAttributeString("Points", _points.Select(p => p.Id).OrderBy(id => id).ToArray().ToStringSeparatedByComma());
            }

            if (_curves.Count > 0)
            {
                writer.WriteAttributeString("Curves", _curves.Select(c => c.Id).OrderBy(id => id).ToArray().ToStringSeparatedByComma());
            }

            if (_surfaces.Count > 0)
            {
                writer.WriteAttributeString("Surfaces", _surfaces.Select(s => s.Id).OrderBy(id => id).ToArray().ToStringSeparatedByComma());
            }

            if (_solids.Count > 0)
            {
                writer.WriteAttributeString("Solids", _solids.Select(ss => ss.Id).OrderBy(id => id).ToArray().ToStringSeparatedByComma());
            }
        }

        /// <summary>
        /// Each attribute is optional, and a missing or unparsable one leaves its field as it was;
        /// MessageDisplayType.Box is passed to the parser for reporting failures.
        /// </summary>
        public virtual void DeserializeFrom(XElement element)
        {
            AsIProjectEntity.DeserializeFrom(element);

            // Automatic name
            var attribute = element.Attribute("AutomaticName");
            if (attribute != null
                && ParserHelper.TryParse(attribute.Value, out bool automaticName, MessageDisplayType.Box))
            {
                _automaticName = automaticName;
            }

            // Color
            attribute = element.Attribute("Color");
            if (attribute != null
                && ParserHelper.TryParse(attribute.Value, out Color color, MessageDisplayType.Box))
            {
                // The field is written directly, bypassing the Color setter, so loading raises no
                // ColorChanged.
                _color = color;
            }

            attribute = element.Attribute("Points");
            if (attribute != null
                && ParserHelper.TryParseArraySeparatedByComma(attribute.Value, out int[] pointIds, MessageDisplayType.Box))
            {
                // Only the id arrays are filled here; the geometry sets stay as they are until
                // Link resolves these ids.
                _pointLinkIds = pointIds;
            }

            attribute = element.Attribute("Curves");
            if (attribute != null
                && ParserHelper.TryParseArraySeparatedByComma(attribute.Value, out int[] curveIds, MessageDisplayType.Box))
            {
                _curveLinkIds = curveIds;
            }

            attribute = element.Attribute("Surfaces");
            if (attribute != null
                && ParserHelper.TryParseArraySeparatedByComma(attribute.Value, out int[] surfaceIds, MessageDisplayType.Box))
            {
                _surfaceLinkIds = surfaceIds;
            }

            attribute = element.Attribute("Solids");
            if (attribute != null
                && ParserHelper.TryParseArraySeparatedByComma(attribute.Value, out int[] solidIds, MessageDisplayType.Box))
            {
                _solidLinkIds = solidIds;
            }
        }

        #endregion Deserialize/Serialize

        #region Linking

        /// <summary>
        /// Rebuilds the four sets from the id arrays using the DataCenter geometry collections,
        /// keeping only objects that pass GeometryAssignPredicate; a failed lookup empties that
        /// set.
        /// </summary>
        public virtual void Link()
        {
            // Set before the lookups, so anything reading ActiveState while they run sees this
            // instance.
            ActiveState.FEMeshParams = this;

            if (FindHelper.TryFindEntities(_pointLinkIds, Data.Storage.DataCenter.Instance.GmPoints, out var pointList, MessageDisplayType.Box))
            {
                // A new set replaces the old one, and ids dropped by the predicate stay in
                // _pointLinkIds until UpdateLinkIds runs.
                _points = new HashSet<AtenaStudio.Preprocessor.Data.GeometricModel.GmPoint>(pointList.Where(p => FEMeshParamsConstants.GeometryAssignPredicate(p)));
            }
            else
            {
                _points.Clear();
            }

            if (FindHelper.TryFindEntities(_curveLinkIds, Data.Storage.DataCenter.Instance.GmCurves, out var curveList, MessageDisplayType.Box))
            {
                _curves = new HashSet<AtenaStudio.Preprocessor.Data.GeometricModel.GmCurve>(curveList.Where(c => FEMeshParamsConstants.GeometryAssignPredicate(c)));
            }
            else
            {
                _curves.Clear();
            }

            if (FindHelper.TryFindEntities(_surfaceLinkIds, Data.Storage.DataCenter.Instance.GmSurfaces, out var surfaceList, MessageDisplayType.Box))
            {
                _surfaces = new HashSet<AtenaStudio.Preprocessor.Data.GeometricModel.GmSurface>(surfaceList.Where(s => FEMeshParamsConstants.GeometryAssignPredicate(s)));
            }
            else
            {
                _surfaces.Clear();
            }

            if (FindHelper.TryFindEntities(_solidLinkIds, Data.Storage.DataCenter.Instance.GmSolids, out var solidList, MessageDisplayType.Box))
            {
                _solids = new HashSet<AtenaStudio.Preprocessor.Data.GeometricModel.GmSolid>(solidList.Where(s => FEMeshParamsConstants.GeometryAssignPredicate(s)));
            }
            else
            {
                _solids.Clear();
            }

            // Only the four set notifications are raised here, not GeometryEntitiesCountText or
            // the static geometry events.
            RaisePropertyChanged(() => Points);
            RaisePropertyChanged(() => Curves);
            RaisePropertyChanged(() => Surfaces);
            RaisePropertyChanged(() => Solids);
        }

        /// <summary>
        /// Rebuilds every id array from the current sets in HashSet enumeration order, which is
        /// unsorted, unlike the ascending order Serialize writes.
        /// </summary>
        public virtual void UpdateLinkIds()
        {
            _pointLinkIds = Points.Select(s => s.Id).ToArray();
            _curveLinkIds = Curves.Select(s => s.Id).ToArray();
            _surfaceLinkIds = Surfaces.Select(s => s.Id).ToArray();
            _solidLinkIds = Solids.Select(s => s.Id).ToArray();
        }

        #endregion Linking
    }
}
