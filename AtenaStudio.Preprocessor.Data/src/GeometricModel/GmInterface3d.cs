/*
 * Represents a three-dimensional interface between two surface geometry objects. It wraps a
 * CcInterface3d geometry kernel object and keeps references to the two GmSurface entities that
 * object joins. Both surfaces are looked up by id in DataCenter.Instance.GmSurfaces.
 * LoadLinksFromCcGeometry uses the kernel geometry's ids, while Link uses the stored link ids
 * written by UpdateLinkIds, DeserializeFrom or cloning. CreateRBO builds render buffers from the
 * kernel object's BO data. Transforms either produce a temporary preview mesh or change the kernel
 * geometry and refresh the surfaces' boundary points. The class also writes and reads its XML form
 * and emits its T3d interface command.
 */
namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
    using AtenaStudio.Preprocessor.Attributes;
    using AtenaStudio.Preprocessor.Base;
    using AtenaStudio.Preprocessor.Collections;
    using AtenaStudio.Preprocessor.Commands;
    using AtenaStudio.Preprocessor.Data.Storage;
    using AtenaStudio.Preprocessor.Helpers;
    using AtenaStudio.Preprocessor.Interfaces;
    using AtenaStudio.Preprocessor;
    using AtenaStudio.Preprocessor.Messaging;
    using AtenaStudio.Preprocessor.Settings;
    using CALMENO.GeometryLibrary;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using System.Xml.Linq;

    /// <summary>
    /// Interface3d GM description.
    /// </summary>
    [SerializeName("Interface3d")]
    [ClassDisplayString("Interface 3d")]
    public sealed class GmInterface3d : GmObject, ISerializableObject, ILinked, ICreateClone<GmInterface3d>
    {
        #region Fields

        /// <summary>
        /// Linked id of the first surface.
        /// </summary>
        private int _firstSurfaceLinkId;

        /// <summary>
        /// Linked id of the second surface.
        /// </summary>
        private int _secondSurfaceLinkId;

        #endregion Fields

        #region Events

        /// <summary>
        /// Occurs when IsSelected property has changed.
        /// </summary>
        public static event EventHandler IsSelectedChanged;

        /// <summary>
        /// Occurs when IsVisible property has changed.
        /// </summary>
        public static event EventHandler IsVisibleChanged;

        /// <summary>
        /// Occurs when IsHighlighted property has changed.
        /// </summary>
        public static event EventHandler IsHighlightedChanged;

        /// <summary>
        /// Occurs when IsShowLabel property has changed.
        /// </summary>
        public static event EventHandler IsShownLabelChanged;

        /// <summary>
        /// Occurs when IsFocused property has changed.
        /// </summary>
        public static event EventHandler IsFocusedChanged;

        #endregion Events

        #region Properties

        /// <summary>
        /// Gets a value indicating whether first surface outer boundary is same-oriented.
        /// </summary>
        public bool FirstSurfaceOrientation
        {
            // Defaults to true and is changed only by DeserializeFrom, from the second part of the
            // first Surfaces entry; Serialize writes it back as 1 or 0.
            get;
            private set;
        } = true;

        /// <summary>
        /// Gets a value indicating whether second surface outer boundary is same-oriented.
        /// </summary>
        public bool SecondSurfaceOrientation
        {
            // Defaults to true and is changed only by DeserializeFrom, from the second part of the
            // second Surfaces entry.
            get;
            private set;
        } = true;

        #endregion Properties

        /// <summary>
        /// Initializes a new instance of the <see cref="GmInterface3d"/> class.
        /// </summary>
        private GmInterface3d()
            : base(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GmInterface3d"/> class.
        /// </summary>
        /// <param name="interface3d">Base interface 3d geometry object.</param>
        /// <param name="name">Name for the interface 3d instance.</param>
        /// <param name="linkSurfacesToInterface">A value indicating whether to link first and second surfaces to the interface (foSourface interface data).</param>
        /// <param name="stamp">Command stamp to get last command id.</param>
        /// <param name="convertBrep">A value indicating whether to convert base options geometry shape to foSource surface.</param>
        public GmInterface3d(CcInterface3d interface3d, string name = null, bool linkSurfacesToInterface = true, CommandStamp stamp = null, bool convertBrep = false)
            : base(name)
        {
            // Assigned first because the CcInterface3d property used by later code is just
            // CcGeometry cast to CcInterface3d.
            CcGeometry = interface3d;

            // Runs only when conversion is requested and the second geometry's id is negative. Its
            // brep is converted and a new GmSurface wrapping it is added to GmSurfaces under the
            // same stamp, which is the collection the second-surface lookup below searches.
            if (convertBrep && interface3d.SecondGeometry.Id < 0)
            {
                BrepConverter.Convert(interface3d.SecondGeometry.Brep as CcSurfaceBrep, stamp);
                DataCenter.Instance.GmSurfaces.Add(GmSurface.Create(interface3d.SecondGeometry as CcSurface, stamp: stamp), true, stamp);
            }

            // A surface is assigned only when an entity with the kernel geometry's id is found;
            // otherwise the property stays null.
            if (FindHelper.TryFindEntity(interface3d.FirstGeometry.Id, DataCenter.Instance.GmSurfaces, out GmSurface firstSurface))
            {
                FirstSurface = firstSurface;
            }

            if (FindHelper.TryFindEntity(interface3d.SecondGeometry.Id, DataCenter.Instance.GmSurfaces, out GmSurface secondSurface))
            {
                SecondSurface = secondSurface;
            }

            // Linking calls into both surfaces, so both lookups above must have succeeded when
            // this flag is true; a null surface here throws a NullReferenceException.
            if (linkSurfacesToInterface)
            {
                FirstSurface.SetParentInterface(this, false, stamp);
                SecondSurface.SetParentInterface(this, false, stamp);
            }

            // Builds render buffers right away, unless importing or deserializing, in which case
            // CreateRBO returns without doing anything.
            CreateRBO();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GmInterface3d"/> class.
        /// </summary>
        /// <param name="interface3d">Interface3d instance to clone.</param>
        /// <param name="cloneType">A value indicating type of the cloning.</param>
        public GmInterface3d(GmInterface3d interface3d, CloneTypes cloneType)
            : base(interface3d, cloneType)
        {
            // The kernel geometry is duplicated rather than shared, so transforming the clone
            // leaves the source's kernel object alone.
            CcGeometry = interface3d.CcInterface3d.DuplicateInterface();

            // Render objects are copied through their copy constructors only when the source has
            // them; otherwise the clone starts with null.
            RBO = interface3d.RBO != null ? new SolidRBO(interface3d.RBO) : null;
            SurfaceRBO = interface3d.SurfaceRBO != null ? new SurfaceRBO(interface3d.SurfaceRBO) : null;

            // The clone type decides how surface links carry over; a value not handled here leaves
            // both surfaces null and both link ids 0.
            switch (cloneType)
            {
                // Only ids are stored, 0 for a missing surface, so Link must run later to turn
                // them into surface references.
                case CloneTypes.WithLinkIds:
                    {
                        _firstSurfaceLinkId = interface3d.FirstSurface != null ? interface3d.FirstSurface.Id : 0;
                        _secondSurfaceLinkId = interface3d.SecondSurface != null ? interface3d.SecondSurface.Id : 0;
                        break;
                    }

                // The clone references the very same surface objects as the source and records
                // their ids.
                case CloneTypes.WithLinks:
                    {
                        FirstSurface = interface3d.FirstSurface;
                        SecondSurface = interface3d.SecondSurface;
                        UpdateLinkIds();

                        break;
                    }

                // Each surface is itself cloned without links, so the source must have both
                // surfaces; the recorded ids are those of the clones.
                case CloneTypes.WithoutLinks:
                    {
                        FirstSurface = interface3d.FirstSurface.CreateClone(CloneTypes.WithoutLinks);
                        SecondSurface = interface3d.SecondSurface.CreateClone(CloneTypes.WithoutLinks);
                        UpdateLinkIds();

                        break;
                    }
            }
        }

        /// <inheritdoc/>
        public override GmObjectType GmObjectType => GmObjectType.Interface3d;

        /// <inheritdoc/>
        public override bool IsValid => base.IsValid && FirstSurface != null && SecondSurface != null && (CcExtrudabilityHelper.GetExtrudability(FirstSurface.CcSurface, SecondSurface.CcSurface, out string _) == CcExtrudability.Direct);

        /// <summary>
        /// Gets the first surface.
        /// </summary>
        public GmSurface FirstSurface
        {
            // Set by the constructors, LoadLinksFromCcGeometry and Link; SwapSurfaces and the
            // Set*Surface methods change it indirectly by editing the kernel object and reloading
            // links.
            get;
            private set;
        }

        /// <summary>
        /// Gets the second suface.
        /// </summary>
        public GmSurface SecondSurface
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the base Interface 3d geometry object.
        /// </summary>
        public CcInterface3d CcInterface3d => CcGeometry as CcInterface3d;

        /// <summary>
        /// Gets the interface 3d mesh object.
        /// </summary>
        public CcSolidMesh Mesh
        {
            // Null when CcGeometry is absent or is not a CcInterface3d.
            get
            {
                if (CcInterface3d == null)
                {
                    return null;
                }

                return CcInterface3d.SolidMesh;
            }
        }

        /// <inheritdoc/>
        public override bool IsSelected
        {
            get
            {
                return _isSelected;
            }

            protected set
            {
                // The event is raised only when SetProperty reports a change. Because it is
                // static, each handler hears about every interface 3d and gets the instance as
                // sender with null event args.
                if (SetProperty(ref _isSelected, value))
                {
                    IsSelectedChanged?.Invoke(this, null);
                }
            }
        }

        /// <inheritdoc/>
        public override bool IsVisible
        {
            get
            {
                return _isVisible;
            }

            set
            {
                // Follows the same pattern: the shared static IsVisibleChanged fires only on an
                // actual change.
                if (SetProperty(ref _isVisible, value))
                {
                    IsVisibleChanged?.Invoke(this, null);
                }
            }
        }

        /// <inheritdoc/>
        public override bool IsFocused
        {
            get
            {
                return _isFocused;
            }

            protected set
            {
                // The shared static IsFocusedChanged fires only when the focus value actually
                // changes.
                if (SetProperty(ref _isFocused, value))
                {
                    IsFocusedChanged?.Invoke(this, null);
                }
            }
        }

        /// <inheritdoc/>
        public override bool IsHighlighted
        {
            get
            {
                return _isHighlighted;
            }

            protected set
            {
                // The shared static IsHighlightedChanged fires only when the highlight value
                // actually changes.
                if (SetProperty(ref _isHighlighted, value))
                {
                    IsHighlightedChanged?.Invoke(this, null);
                }
            }
        }

        /// <inheritdoc/>
        public override bool IsShownLabel
        {
            get
            {
                return _isShownLabel;
            }

            set
            {
                // The shared static IsShownLabelChanged fires only when the label flag actually
                // changes.
                if (SetProperty(ref _isShownLabel, value))
                {
                    IsShownLabelChanged?.Invoke(this, null);
                }
            }
        }

        /// <summary>
        /// Gets the geometry renering object.
        /// </summary>
        public SolidRBO RBO
        {
            // Null when the kernel object has no solid BO data. CreateRBO refills it in place when
            // it already exists instead of replacing it.
            get;
            private set;
        }

        /// <summary>
        /// Gets the boundary rendering object.
        /// </summary>
        public SurfaceRBO SurfaceRBO
        {
            // Built and refilled by CreateRBO from SurfaceRBOData the same way as RBO; null when
            // there is no boundary data.
            get;
            private set;
        }

        /// <summary>
        /// Gets RBO data of the interface mesh object.
        /// </summary>
        public SolidBOData RBOData
        {
            // Read from the kernel object on every access, so it always reflects the current
            // geometry.
            get
            {
                if (CcInterface3d == null)
                {
                    return null;
                }

                return CcInterface3d.SolidBOData;
            }
        }

        /// <summary>
        /// Gets SurfaceRBO data of the interface boundary object.
        /// </summary>
        public SurfaceBOData SurfaceRBOData
        {
            get
            {
                if (CcInterface3d == null)
                {
                    return null;
                }

                return CcInterface3d.SurfaceBOData;
            }
        }

        /// <summary>
        /// Gets data for the RBO buffers.
        /// </summary>
        public SolidBOData DBOData
        {
            // Filled only by dynamic Translate, Scale or Rotate; it is null when the last preview
            // mesh could not be created.
            get;
            private set;
        }

        /// <summary>
        /// Gets the modified mesh of the solid.
        /// </summary>
        public CcSolidMesh DynamicMesh
        {
            // A transformed copy of the full solid mesh, used for preview; dynamic transforms
            // never modify the kernel geometry itself.
            get;
            private set;
        }

        /// <inheritdoc/>
        protected override void UpdateProperties(bool createRBO = true)
        {
            // Notifies bindings of both surface properties. Buffers are rebuilt only when
            // createRBO is true; Link passes true only when no RBO exists, and the transforms
            // always pass false.
            this.RaisePropertyChanged(() => FirstSurface);
            this.RaisePropertyChanged(() => SecondSurface);

            if (createRBO)
            {
                CreateRBO(false);
            }
        }

        /// <inheritdoc/>
        public override void SaveToDataCenter(CommandStamp stamp)
        {
            // Records the layer, this interface and both surfaces under one stamp, so both
            // surfaces must be set. The transforms call this before changing geometry.
            DataCenter.Instance.Layers.Save(Layer, stamp);
            DataCenter.Instance.GmInterfaces3d.Save(this, stamp);

            FirstSurface.SaveToDataCenter(stamp);
            SecondSurface.SaveToDataCenter(stamp);
        }

        /// <inheritdoc/>
        public override IEnumerable<GmObject> GetHighestGeometryParents()
        {
            // Returns null rather than an empty sequence, so callers must check for null.
            return null;
        }

        /// <inheritdoc/>
        public override IEnumerable<RBO> GetAllRBOs()
        {
            // Only the solid RBO is yielded, and it may be null.
            yield return RBO;
        }

        /// <inheritdoc/>
        public override void GetLowerGeometry(ref GeometryGroup group)
        {
            // Each surface is added before its own lower geometry is collected recursively into
            // the same group.
            group.Surfaces.Add(FirstSurface);
            FirstSurface.GetLowerGeometry(ref group);

            group.Surfaces.Add(SecondSurface);
            SecondSurface.GetLowerGeometry(ref group);
        }

        /// <inheritdoc/>
        public override void GetHigherGeometry(ref GeometryGroup group)
        {
            // no higher geometry
        }

        /// <summary>
        /// Swaps surfaces.
        /// </summary>
        /// <param name="stamp">Command stamp to get last command id.</param>
        public void SwapSurfaces(CommandStamp stamp = null)
        {
            // The interface's state is recorded only when a stamp is given.
            if (stamp != null)
            {
                DataCenter.Instance.GmInterfaces3d.Save(this, stamp);
            }

            // Both kernel surfaces are read from the current links before either replacement.
            // After they are swapped in the kernel object, LoadLinksFromCcGeometry re-resolves
            // FirstSurface and SecondSurface from the swapped kernel ids, so the Gm-level links
            // follow the kernel object.
            CcSurface firstSurface = FirstSurface.CcSurface;
            CcSurface secondSurface = SecondSurface.CcSurface;
            CcInterface3d.ReplaceFirstGeometry(secondSurface);
            CcInterface3d.ReplaceSecondGeometry(firstSurface);

            LoadLinksFromCcGeometry();
        }

        /// <inheritdoc/>
        public override void CreateRBO(bool updateBOData = false)
        {
            // No buffers are created during import or deserialization. Link later calls
            // UpdateProperties, which creates them while RBO is still null.
            if (ActiveState.Importing || ActiveState.Deserializing)
            {
                return;
            }

            // Existing buffers are refilled from fresh data; when the kernel object has no data,
            // the render object is set to null.
            if (RBOData != null)
            {
                if (RBO != null)
                {
                    RBO.CreateBuffersFromBOData(RBOData);
                }
                else
                {
                    RBO = new SolidRBO(RBOData);
                }
            }
            else
            {
                RBO = null;
            }

            if (SurfaceRBOData != null)
            {
                if (SurfaceRBO != null)
                {
                    SurfaceRBO.CreateBuffersFromBOData(SurfaceRBOData);
                }
                else
                {
                    SurfaceRBO = new SurfaceRBO(SurfaceRBOData);
                }
            }
            else
            {
                SurfaceRBO = null;
            }
        }

        /// <summary>
        /// Sets the first surface.
        /// </summary>
        /// <param name="surface">Surface geometry object to set as first surface.</param>
        /// <param name="crossLink">A value indicating whether to also reference the given interface in the given surface.</param>
        /// <param name="stamp">Command stamp to get last command id.</param>
        public void SetFirstSurface(GmSurface surface, bool crossLink, CommandStamp stamp = null)
        {
            // A snapshot is saved only for a stamped call on an interface whose id is positive.
            if (stamp != null && Id > 0)
            {
                DataCenter.Instance.GmInterfaces3d.Save(this, stamp);
            }

            // The replacement runs only when crossLink is true and a first surface already exists;
            // otherwise the call does nothing beyond the optional save. The new surface goes into
            // the kernel object, is told it belongs to this interface, and the links are reloaded
            // from the kernel ids.
            if (crossLink && FirstSurface != null)
            {
                CcInterface3d.ReplaceFirstGeometry(surface.CcSurface);
                surface.SetParentInterface(this, false, stamp);

                LoadLinksFromCcGeometry();
            }
        }

        /// <summary>
        /// Sets the second surface.
        /// </summary>
        /// <param name="surface">Surface geometry object to set as second surface.</param>
        /// <param name="crossLink">A value indicating whether to also reference the given interface in the given surface.</param>
        /// <param name="stamp">Command stamp to get last command id.</param>
        public void SetSecondSurface(GmSurface surface, bool crossLink, CommandStamp stamp = null)
        {
            if (stamp != null && Id > 0)
            {
                DataCenter.Instance.GmInterfaces3d.Save(this, stamp);
            }

            // Mirrors SetFirstSurface for the second slot: with crossLink false or no current
            // second surface, only the optional save happens.
            if (crossLink && SecondSurface != null)
            {
                CcInterface3d.ReplaceSecondGeometry(surface.CcSurface);
                surface.SetParentInterface(this, false, stamp);

                LoadLinksFromCcGeometry();
            }
        }

        /// <inheritdoc/>
        public override void LoadLinksFromCcGeometry(CommandStamp stamp = null, bool needToUpdateLinkIds = true)
        {
            // The current state is saved under the stamp before any link changes.
            if (stamp != null)
            {
                DataCenter.Instance.GmInterfaces3d.Save(this, stamp);
            }

            // Surfaces are looked up by the kernel geometry ids. A missing one calls
            // Debugger.Break and keeps the previous surface, unlike Link, which sets it to null.
            if (FindHelper.TryFindEntity(CcInterface3d.FirstGeometry.Id, DataCenter.Instance.GmSurfaces, out GmSurface firstSurface))
            {
                FirstSurface = firstSurface;
            }
            else
            {
                Debugger.Break();
            }

            if (FindHelper.TryFindEntity(CcInterface3d.SecondGeometry.Id, DataCenter.Instance.GmSurfaces, out GmSurface secondSurface))
            {
                SecondSurface = secondSurface;
            }
            else
            {
                Debugger.Break();
            }

            // Link ids follow the new surfaces unless the caller opts out.
            if (needToUpdateLinkIds)
            {
                UpdateLinkIds();
            }

            this.RaisePropertyChanged(() => FirstSurface);
            this.RaisePropertyChanged(() => SecondSurface);
        }

        /// <inheritdoc/>
        public override void LoadChildrenLinksFromCcGeometry(CommandStamp stamp = null)
        {
            // Delegates to both surfaces without passing the stamp on; both surfaces must be set.
            FirstSurface.LoadLinksFromCcGeometry();
            SecondSurface.LoadLinksFromCcGeometry();
        }

        /// <inheritdoc/>
        public override bool SetSelected(bool selectionStatus)
        {
            // Returns false without touching the property when the status is unchanged, and true
            // after setting it.
            if (_isSelected == selectionStatus)
            {
                return false;
            }

            IsSelected = selectionStatus;
            return true;
        }

        /// <inheritdoc/>
        public override void Translate(TranslationParameters parameters)
        {
            // Dynamic mode is a preview: a fresh mesh of the full solid is moved and kept as
            // DynamicMesh and DBOData. Both are cleared first, so a failed mesh creation leaves
            // them null.
            if (parameters.IsDynamic)
            {
                DBOData = null;
                DynamicMesh = null;

                CcSolidMesh tmpMesh = CcInterface3d.CreateSolidMesh(CcSolidMeshLevel.All);
                if (tmpMesh != null)
                {
                    // The position and translation deltas are passed separately to the mesh here,
                    // while the committed translation below applies their sum to the kernel
                    // object.
                    tmpMesh.Translate(parameters.PositionDelta, parameters.TranslationDelta);
                    DynamicMesh = tmpMesh;
                    DBOData = DynamicMesh.CreateBOData() as SolidBOData;
                }
            }
            else
            {
                // Runs only when CanTranslate allows it. State is saved before the kernel geometry
                // moves, properties are refreshed without rebuilding buffers, and each
                // outer-boundary vertex of both surfaces reloads its location from its kernel
                // point.
                if (CanTranslate(parameters))
                {
                    SaveToDataCenter(parameters.Stamp);

                    CcInterface3d.Translate(parameters.PositionDelta + parameters.TranslationDelta);
                    UpdateProperties(false);

                    foreach (GmPoint point in FirstSurface.OuterBoundary.Vertices)
                    {
                        point.RefreshLocationFromCcPoint(parameters.Stamp);
                    }

                    foreach (GmPoint point in SecondSurface.OuterBoundary.Vertices)
                    {
                        point.RefreshLocationFromCcPoint(parameters.Stamp);
                    }

                    // Flags the shared bounding box for recomputation, since the model's extent
                    // may have changed.
                    DataCenter.Instance.NeedToUpdateBoundingBox = true;
                }
            }
        }

        /// <inheritdoc/>
        public override void Scale(ScalingParameters parameters)
        {
            // Preview path: the full solid mesh is scaled about ScaleCenter by ScaleFactor without
            // changing the kernel geometry.
            if (parameters.IsDynamic)
            {
                DBOData = null;
                DynamicMesh = null;

                CcSolidMesh tmpMesh = CcInterface3d.CreateSolidMesh(CcSolidMeshLevel.All);
                if (tmpMesh != null)
                {
                    tmpMesh.Scale(parameters.ScaleCenter, parameters.ScaleFactor);
                    DynamicMesh = tmpMesh;
                    DBOData = tmpMesh.CreateBOData() as SolidBOData;
                }
            }
            else
            {
                // Committed scaling follows the same steps as Translate, except that boundary
                // points are refreshed before UpdateProperties runs.
                if (CanScale(parameters))
                {
                    SaveToDataCenter(parameters.Stamp);

                    CcInterface3d.Scale(parameters.ScaleCenter, parameters.ScaleFactor);

                    foreach (GmPoint point in FirstSurface.OuterBoundary.Vertices)
                    {
                        point.RefreshLocationFromCcPoint(parameters.Stamp);
                    }

                    foreach (GmPoint point in SecondSurface.OuterBoundary.Vertices)
                    {
                        point.RefreshLocationFromCcPoint(parameters.Stamp);
                    }

                    UpdateProperties(false);

                    DataCenter.Instance.NeedToUpdateBoundingBox = true;
                }
            }
        }

        /// <inheritdoc/>
        public override void Rotate(RotationParameters parameters)
        {
            // The preview rotates by the arc's angle about its axis direction through its center,
            // and the result is kept only in DynamicMesh and DBOData.
            if (parameters.IsDynamic)
            {
                DBOData = null;
                DynamicMesh = null;

                CcSolidMesh tmpMesh = CcInterface3d.CreateSolidMesh(CcSolidMeshLevel.All);
                if (tmpMesh != null)
                {
                    tmpMesh.Rotate(parameters.Arc.Angle, parameters.Arc.Axis.Direction, parameters.Arc.Center);
                    DynamicMesh = tmpMesh;
                    DBOData = tmpMesh.CreateBOData() as SolidBOData;
                }
            }
            else
            {
                // Committed rotation saves state, rotates the kernel object, refreshes the
                // boundary points of both surfaces, then updates properties without rebuilding
                // buffers.
                if (CanRotate(parameters))
                {
                    SaveToDataCenter(parameters.Stamp);

                    CcInterface3d.Rotate(parameters.Arc.Angle, parameters.Arc.Axis.Direction, parameters.Arc.Center);

                    foreach (GmPoint point in FirstSurface.OuterBoundary.Vertices)
                    {
                        point.RefreshLocationFromCcPoint(parameters.Stamp);
                    }

                    foreach (GmPoint point in SecondSurface.OuterBoundary.Vertices)
                    {
                        point.RefreshLocationFromCcPoint(parameters.Stamp);
                    }

                    UpdateProperties(false);

                    DataCenter.Instance.NeedToUpdateBoundingBox = true;
                }
            }
        }

        /// <inheritdoc/>
        public override void Link()
        {
            base.Link();

            // Resolves the stored link ids; an id that is not found in GmSurfaces leaves that
            // surface null.
            if (FindHelper.TryFindEntity(_firstSurfaceLinkId, DataCenter.Instance.GmSurfaces, out GmSurface firstSurface))
            {
                FirstSurface = firstSurface;
            }
            else
            {
                FirstSurface = null;
            }

            if (FindHelper.TryFindEntity(_secondSurfaceLinkId, DataCenter.Instance.GmSurfaces, out GmSurface secondSurface))
            {
                SecondSurface = secondSurface;
            }
            else
            {
                SecondSurface = null;
            }

            // During deserialization the kernel object is built here from the two kernel surfaces,
            // because this class's DeserializeFrom stores only ids and orientations. The new
            // object gets this interface's id, and both surfaces get this interface as their
            // parent.
            if (ActiveState.Deserializing)
            {
                if (FirstSurface != null && SecondSurface != null)
                {
                    // The kernel message log is initialized for this id first, so errors raised by
                    // CcInterface3d.Create can be reported below with their details.
                    CcMessageLog.Init(Id, CcInterfaceType.Interface3d, "Link");

                    CcGeometry = CcInterface3d.Create(FirstSurface.CcSurface, SecondSurface.CcSurface);
                    // When Create returns null, no id or parent is set, but any logged errors are
                    // still reported.
                    if (CcGeometry != null)
                    {
                        CcGeometry.Id = Id;
                        FirstSurface?.SetParentInterface(this, false);
                        SecondSurface?.SetParentInterface(this, false);
                    }

                    if (CcMessageLog.HasErrors)
                    {
                        MessageLoggingCenter.Instance.ErrorMessage($"Failed creating geometry of the interface 3D {Id}.", CcMessageLog.ErrorDetails());
                    }
                }
            }

            // After undo or redo, the existing kernel object gets its id and layer again and is
            // pointed back at the kernel surfaces of the freshly resolved links. Both of those
            // surfaces must be non-null here.
            if (ActiveState.UndoRedoInProcess && CcGeometry != null)
            {
                CcGeometry.Id = Id;
                SetLayerToCcGeometry();

                // Cross Linking
                CcInterface3d.ReplaceFirstGeometry(FirstSurface.CcSurface);
                CcInterface3d.ReplaceSecondGeometry(SecondSurface.CcSurface);
            }

            // Render buffers are built here only when none exist yet; otherwise only property
            // notifications are raised.
            UpdateProperties(RBO == null);
        }

        /// <inheritdoc/>
        public override void UpdateLinkIds()
        {
            // 0 is stored for a missing surface; these ids are what Serialize and Link rely on
            // after cloning or reloading.
            _firstSurfaceLinkId = FirstSurface != null ? FirstSurface.Id : 0;
            _secondSurfaceLinkId = SecondSurface != null ? SecondSurface.Id : 0;

            base.UpdateLinkIds();
        }

        /// <inheritdoc/>
        public override void Serialize(XmlWriter writer)
        {
            // The element name comes from the SerializeName attribute on this class.
            var serializeNameAttribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType());
            writer.WriteStartElement(serializeNameAttribute.Name);

            base.Serialize(writer);

            var surfacesArr = new List<string>();
            // Each entry is the surface id, a dash, and 1 or 0 for the orientation. For example,
            // surface 12 same-oriented and surface 15 not give 12-1 and 15-0. Both surfaces must
            // be set.
            surfacesArr.Add($"{FirstSurface.Id}-{(FirstSurfaceOrientation ? "1" : "0")}");
            surfacesArr.Add($"{SecondSurface.Id}-{(SecondSurfaceOrientation ? "1" : "0")}");
            writer.WriteAttributeString("Surfaces", surfacesArr.ToArray().ToStringSeparatedByComma());

            SuffixSerialization(writer);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Deserializes from XML file to create an instance.
        /// </summary>
        /// <param name="element">XML element to deserialize from.</param>
        /// <returns>An Interface3d instance.</returns>
        public static GmInterface3d DeserializeFromProject(XElement element)
        {
            // Uses the private constructor, which passes a null name to the base; the surfaces
            // stay unresolved until Link runs.
            var interface3d = new GmInterface3d();
            interface3d.DeserializeFrom(element);
            return interface3d;
        }

        /// <inheritdoc/>
        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);

            // A missing or unparsable attribute leaves both link ids 0 and both orientations true.
            var attribute = element.Attribute("Surfaces");
            if (attribute == null || !ParserHelper.TryParseArraySeparatedByComma(attribute.Value, out string[] surfaces))
            {
                return;
            }

            if (surfaces.Count() != 2)
            {
                // Interface 3d should always have exactly two surfaces.
                return;
            }

            for (int i = 0; i < 2; i++)
            {
                // The entry 12-1 splits into 12 and 1, giving link id 12 and a same-oriented
                // surface; any nonzero orientation counts as true. An entry that does not yield
                // two integers is skipped, and that slot keeps its previous values.
                string[] keyValue = surfaces[i].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                if (keyValue.Length == 2 &&
                    ParserHelper.TryParse(keyValue[0], out int id) &&
                    ParserHelper.TryParse(keyValue[1], out int orientation))
                {
                    bool isSameOriented = orientation != 0;
                    if (i == 0)
                    {
                        _firstSurfaceLinkId = id;
                        FirstSurfaceOrientation = isSameOriented;
                    }
                    else
                    {
                        _secondSurfaceLinkId = id;
                        SecondSurfaceOrientation = isSameOriented;
                    }
                }
            }
        }

        /// <inheritdoc/>
        public GmInterface3d CreateClone(CloneTypes cloneType)
        {
            // Delegates to the cloning constructor, so the clone type has the same effect on
            // surface links.
            return new GmInterface3d(this, cloneType);
        }

        /// <summary>
        /// Generates T3d interface command.
        /// </summary>
        /// <param name="useParams">A value indicating whether to CcInterface3D custom serialization.</param>
        /// <returns>A T3D command.</returns>
        public override string T3dString(bool useParams)
        {
            var sb = new StringBuilder();

            // Interface type
            string interfaceType = "";
            // Both surfaces must share one T3d face type, which becomes the interface type. Mixed
            // types log an error and leave the type empty, but the command is still built.
            if (FirstSurface.CcSurface.T3dFaceType == T3dFaceType.Patch && SecondSurface.CcSurface.T3dFaceType == T3dFaceType.Patch)
            {
                interfaceType = "patch";
            }
            else if (FirstSurface.CcSurface.T3dFaceType == T3dFaceType.Shell && SecondSurface.CcSurface.T3dFaceType == T3dFaceType.Shell)
            {
                interfaceType = "shell";
            }
            else if (FirstSurface.CcSurface.T3dFaceType == T3dFaceType.Surface && SecondSurface.CcSurface.T3dFaceType == T3dFaceType.Surface)
            {
                interfaceType = "surface";
            }
            else
            {
                MessageLoggingCenter.Instance.ErrorMessage($"Interface 3d {Id} cannot be defined between different T3d surface types ({FirstSurface.CcSurface.T3dFaceType.ToString().ToLower()} and {SecondSurface.CcSurface.T3dFaceType.ToString().ToLower()})");
            }

            // Main definition
            sb.AppendFormat("interface {0} type {1} {2} {3}", Id, interfaceType, FirstSurface.Id, SecondSurface.Id);
            // For example, Id 7 between patch surfaces 12 and 15 gives interface 7 type patch 12
            // 15, followed by elemgroup with the two group numbers right after
            // ElementType.BaseInpGroupId.
            sb.AppendFormat(" elemgroup {0} {1}", ElementType.BaseInpGroupId + 1, ElementType.BaseInpGroupId + 2);

            return sb.ToString();
        }

        /// <inheritdoc/>
        public override string T3dSelectionName(bool isNode, bool isReinf)
        {
            if (!isNode)
            {
                return "$E$I" + _id.ToString();
            }

            return string.Empty;
        }
    }
}
