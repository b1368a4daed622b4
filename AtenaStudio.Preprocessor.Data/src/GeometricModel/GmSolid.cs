/*
 * Wraps a native CcSolid from the geometry library as an editable model solid. It builds the
 * Gm-side outer boundary and hole-solid list from the native brep, reports flag changes through
 * shared static events, and keeps render objects in step with the native mesh. Shell and beam
 * settings live only in the native solid's properties: the Set*, Validate* and Delete* methods
 * rewrite them, swap one kind for the other, attach or detach the Gm faces that define them, and
 * then refresh the invalid-vector highlight and the ordered face list. DeserializeFrom only
 * records ids and shell/beam values in fields that Link and DeserializePostLink then resolve
 * against DataCenter. Hole solids are written and read nested inside their parent, gated by
 * ActiveState flags.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
    /// <summary>
    /// Base for the solid kinds that Create dispatches to. Each concrete subclass supplies
    /// CreateClone, and the shared work of cloning, linking, transforming and T3d output is done
    /// here.
    /// </summary>
    [ClassDisplayString("Solid")]
    public abstract class GmSolid : GmObject, ISerializableObject, ILinked, ICreateClone<GmSolid>, IHasLCSs
    {
        #region Events
        /// <summary>
        /// These events are static, so one handler list serves every solid. The sender is the solid
        /// whose flag changed, and the event args are always null.
        /// </summary>
        public static event EventHandler IsSelectedChanged;

        public static event EventHandler IsVisibleChanged;

        public static event EventHandler IsHighlightedChanged;

        public static event EventHandler IsShownLabelChanged;

        public static event EventHandler IsFocusedChanged;

        public static event EventHandler IsShownLCSsChanged;

        /// <summary>
        /// Raised from the IsLocked setter. AddHoleSolid and RemoveHoleSolid set IsLocked on the
        /// hole, so attaching or detaching a hole also fires this.
        /// </summary>
        public static event EventHandler IsLockedUpdated;
        #endregion

        #region Protected members
        /// <summary>
        /// Gm mirrors of the native hole solids. The list is null until the first hole is added, so
        /// readers go through HasHoleSolids. Each entry's _parentHoleSolid points back to this
        /// solid.
        /// </summary>
        protected List<GmSolid> _holeSolids;
        /// <summary>
        /// Back-reference set on the child by AddHoleSolid, SetParentHoleSolidIfInconsistency and
        /// Link. Being non-null is what makes IsHoleSolid true, which in turn drives serialization
        /// gating and T3d output.
        /// </summary>
        private GmSolid _parentHoleSolid;

        /// <summary>
        /// LCS display starts switched on for a new solid.
        /// </summary>
        private bool _isShownLCSs = true;
        private bool _isSelectedLCSs;
        private bool _isFocusedLCSs;

        /// <summary>
        /// Snapshot of the outer-face ids. UpdateLinkIds refreshes it, and it is filled from the
        /// OuterSurfaces attribute on load. During undo/redo, Link uses it to rebind the native
        /// faces.
        /// </summary>
        protected int[] _outerSurfacesLinkIds;

        /// <summary>
        /// Ids of the hole solids, or null when there are none. Outside deserialization and import,
        /// Link resolves these back into _holeSolids.
        /// </summary>
        protected int[] _holeSolidsLinkIds;

        /// <summary>
        /// Id of the parent solid when this one is a hole; the clone constructor stores 0 when
        /// there is no parent.
        /// </summary>
        protected int _parentHoleSolidLinkId;

        /// <summary>
        /// Ids of the shell top face and the beam front and top faces. A value of 0 means none, and
        /// Link and DeserializePostLink skip the lookup for it.
        /// </summary>
        private int _shellTopSurfaceLinkId;
        private int _beamFrontSurfaceLinkId;
        private int _beamTopSurfaceLinkId;
        #endregion

        #region Private members
        /// <summary>
        /// The _d fields hold the shell/beam values read by DeserializeFrom until
        /// DeserializePostLink can rebuild the native properties, which needs both the native solid
        /// and the linked faces. _dAtenaType selects which kind gets rebuilt. If neither HasBeam
        /// nor HasShell was read, it keeps the field's default value.
        /// </summary>
        private CcAtenaType _dAtenaType;
        private CcVectorVxDef _dShellBeamV1Def;
        /// <summary>
        /// Nullable, so a missing or malformed BeamShellV1 attribute stays distinct from a vector
        /// that was read. DeserializePostLink turns null into CcVector3d.Unset.
        /// </summary>
        private Nullable<CcVector3d> _dShellBeamV1;
        private CcVectorVxDef _dShellBeamV3Def;
        private Nullable<CcVector3d> _dShellBeamV3;
        private CcSolidTopologyStatus _dTopologyStatus;
        #endregion

        #region Constructors
        /// <summary>
        /// Passes a null name and leaves CcGeometry unset, so CcSolid is null. RBOData, Mesh and
        /// CcSolidType then fall back to null or Unknown.
        /// </summary>
        protected GmSolid() : base(null)
        {
        }

        /// <summary>
        /// Order matters here. The optional brep conversion runs on the native solid first, then
        /// CcGeometry is assigned, and LoadLinksFromCcGeometry runs last because it reads CcSolid
        /// to build OuterBoundary and the hole list. Create always passes false for convertBrep.
        /// </summary>
        protected GmSolid(CcSolid solid, string name = null, CommandStamp stamp = null, bool convertBrep = false) : base(name)
        {
            if (convertBrep) BrepConverter.Convert(solid.SolidBrep, stamp);
            CcGeometry = solid;
            LoadLinksFromCcGeometry(stamp);
        }

        /// <summary>
        /// Copies the native solid with DuplicateSolid(false). The clone gets its own SolidRBO
        /// built from the source's, or no RBO if the source had none.
        /// </summary>
        protected GmSolid(GmSolid solid, CloneTypes cloneType) : base(solid, cloneType)
        {
            CcGeometry = solid.CcSolid.DuplicateSolid(false);
            RBO = (solid.RBO != null) ? new SolidRBO(solid.RBO) : null;
            // Link ids are captured only for WithLinkIds, so that Link can rebuild
            // references for the new object.
            if (cloneType == CloneTypes.WithLinkIds)
            {
                // Ids are taken from the source's Gm references. A missing shell, beam or parent
                // reference becomes 0 and no holes becomes null, matching the "none" values that
                // Link checks.
                _outerSurfacesLinkIds = solid.OuterBoundary.Faces.Select(s => s.Id).ToArray();
                _holeSolidsLinkIds = solid.HasHoleSolids ? solid.HoleSolids.Select(h => h.Id).ToArray() : null;
                _shellTopSurfaceLinkId = (solid.ShellTopSurface != null) ? solid.ShellTopSurface.Id : 0;
                _beamFrontSurfaceLinkId = (solid.BeamFrontSurface != null) ? solid.BeamFrontSurface.Id : 0;
                _beamTopSurfaceLinkId = (solid.BeamTopSurface != null) ? solid.BeamTopSurface.Id : 0;
                _parentHoleSolidLinkId = (solid.ParentHoleSolid != null) ? solid.ParentHoleSolid.Id : 0;
            }
        }
        #endregion

        #region Factory
        /// <summary>
        /// Implemented by each concrete subclass, typically on top of the protected copy
        /// constructor.
        /// </summary>
        public abstract GmSolid CreateClone(CloneTypes cloneType);

        /// <summary>
        /// Builds a native solid from the surfaces' native geometry and passes it to the type
        /// dispatch below. The Gm surfaces themselves are not stored; OuterBoundary is rebuilt from
        /// the native brep by LoadLinksFromCcGeometry.
        /// </summary>
        public static GmSolid Create(IEnumerable<GmSurface> outerSurfaces, string name = null, CommandStamp stamp = null)
        {
            return Create(CcSolidCreator.CreateSolid(outerSurfaces.Select(s => s.CcSurface)), name, stamp);
        }

        /// <summary>
        /// Picks the concrete Gm class from the native SolidType. A null solid, or any type not
        /// listed (such as Unknown), returns null instead of throwing, so callers must check the
        /// result. Each branch casts with as, so a mismatch between SolidType and the runtime type
        /// passes null on to the subclass constructor.
        /// </summary>
        public static GmSolid Create(CcSolid solid, string name = null, CommandStamp stamp = null)
        {
            if (solid == null) return null;
            switch (solid.SolidType)
            {
                case CcSolidType.GeneralBrep:
                    return new GmGeneralBrepSolid(solid as CcGeneralBrepSolid, name, stamp, false);
                case CcSolidType.Extruded:
                    return new GmExtrudedSolid(solid as CcExtrudedSolid, name, stamp, false);
                case CcSolidType.Ruled:
                    return new GmRuledSolid(solid as CcRuledSolid, name, stamp, false);
                case CcSolidType.FacetedBrep:
                    return new GmFacetedBrepSolid(solid as CcFacetedBrepSolid, name, stamp, false);
                case CcSolidType.Revolved:
                    return new GmRevolvedSolid(solid as CcRevolvedSolid, name, stamp, false);
                case CcSolidType.MacroElement:
                    return new GmMacroElementSolid(solid as CcMacroElementSolid, name, stamp, false);
                default:
                    return null;
            }
        }
        #endregion

        #region Public interface
        /// <summary>
        /// Goes through SetProperty and fires the shared static event only when SetProperty returns
        /// true.
        /// </summary>
        public override bool IsSelected
        {
            get { return _isSelected; }
            protected set
            {
                if (SetProperty(ref _isSelected, value))
                {
                    IsSelectedChanged?.Invoke(this, null);
                }
            }
        }

        public override GmObjectType GmObjectType => GmObjectType.Solid;

        public GmSolidBoundary OuterBoundary { get; protected set; }

        public IEnumerable<GmSolid> HoleSolids => _holeSolids;

        /// <summary>
        /// Count() walks the sequence. A list that exists but is empty counts as having no holes.
        /// </summary>
        public bool HasHoleSolids => HoleSolids != null && HoleSolids.Count() > 0;

        /// <summary>
        /// Comma-separated hole ids for display, or an empty string when there are no holes. For
        /// example, holes 7 and 12 give those two ids joined by ConvertHelper.
        /// </summary>
        public string HolesText
        {
            get
            {
                if (!HasHoleSolids) return string.Empty;
                return ConvertHelper.ToStringSeparatedByComma(HoleSolids.Select(h => h.Id).ToArray());
            }
        }

        /// <summary>
        /// Yields the outer boundary first, then each hole's outer boundary. GetAllBoundaries
        /// returns the same set with the holes first.
        /// </summary>
        public IEnumerable<GmSolidBoundary> AllBoundaries
        {
            get
            {
                yield return OuterBoundary;
                if (HasHoleSolids) foreach (var b in HoleSolids) yield return b.OuterBoundary;
            }
        }

        //Native
        public CcSolid CcSolid => CcGeometry as CcSolid;

        /// <summary>
        /// Reports Unknown instead of failing when there is no native solid.
        /// </summary>
        public CcSolidType CcSolidType => (CcSolid != null) ? CcSolid.SolidType : CcSolidType.Unknown;

        public GmSolid ParentHoleSolid => _parentHoleSolid;

        public bool IsHoleSolid => ParentHoleSolid != null;

        /// <summary>
        /// Display text that depends only on whether a parent hole solid is set.
        /// </summary>
        public string BoundType { get { return IsHoleSolid ? "Hole" : "Outer"; } }

        public override bool IsLocked
        {
            get { return _isLocked; }
            set
            {
                if (SetProperty(ref _isLocked, value))
                {
                    IsLockedUpdated?.Invoke(this, null);
                }
            }
        }

        public Int32 ExtrusionBaseSurfaceId { get; set; }

        //shell & beam params
        public GmSurface ShellTopSurface { get; private set; }

        /// <summary>
        /// Shell state is held only in the native solid. These flags are recomputed from
        /// CcSolid.ShellProperties on every read.
        /// </summary>
        public bool HasShellProperties => CcSolid != null && CcSolid.ShellProperties != null;

        /// <summary>
        /// Always the negation of HasInvalidShellVectors. A solid with no shell properties counts
        /// as valid and not invalid.
        /// </summary>
        public bool HasValidShellVectors => !HasShellProperties || CcSolid.ShellProperties.IsValid;

        public bool HasInvalidShellVectors => HasShellProperties && !CcSolid.ShellProperties.IsValid;

        public GmSurface BeamFrontSurface { get; private set; }

        public GmSurface BeamTopSurface { get; private set; }

        public bool HasBeamProperties => CcSolid != null && CcSolid.BeamProperties != null;

        /// <summary>
        /// Same rule as the shell pair: no beam properties counts as valid, and the two beam flags
        /// are always opposites.
        /// </summary>
        public bool HasValidBeamVectors => !HasBeamProperties || CcSolid.BeamProperties.IsValid;

        public bool HasInvalidBeamVectors => HasBeamProperties && !CcSolid.BeamProperties.IsValid;

        /// <summary>
        /// True when either kind is present. The setters in this class remove the other kind before
        /// setting one.
        /// </summary>
        public bool HasShellBeamProperties => HasBeamProperties || HasShellProperties;

        /// <summary>
        /// An empty string when VectorV1 is null, which happens when there are no shell/beam
        /// properties or the vector is Unset.
        /// </summary>
        public string VectorV1Text =>
            VectorV1.HasValue ?
            ConvertHelper.ToStringSeparatedByComma(new double[] { VectorV1.Value[0], VectorV1.Value[1], VectorV1.Value[2] }) :
            string.Empty;

        public string VectorV3Text =>
            VectorV3.HasValue ?
            ConvertHelper.ToStringSeparatedByComma(new double[] { VectorV3.Value[0], VectorV3.Value[1], VectorV3.Value[2] }) :
            string.Empty;

        /// <summary>
        /// Reads the vector from CcSolid.ShellBeamProperties and maps CcVector3d.Unset to null, so
        /// callers can test HasValue. CcSolid is dereferenced directly, so it must be non-null.
        /// </summary>
        public Nullable<CcVector3d> VectorV1
        {
            get
            {
                var props = CcSolid.ShellBeamProperties;
                return (props != null && props.VectorV1 != CcVector3d.Unset) ?
                    new Nullable<CcVector3d>(props.VectorV1) :
                    null;
            }
        }

        public Nullable<CcVector3d> VectorV3
        {
            get
            {
                var props = CcSolid.ShellBeamProperties;
                return (props != null && props.VectorV3 != CcVector3d.Unset) ?
                    new Nullable<CcVector3d>(props.VectorV3) :
                    null;
            }
        }

        /// <summary>
        /// None when there are no shell/beam properties. Serialize relies on this to skip writing
        /// the vector.
        /// </summary>
        public CcVectorVxDef VectorV1Def =>
            CcSolid.ShellBeamProperties != null ? CcSolid.ShellBeamProperties.VectorV1Def : CcVectorVxDef.None;

        public CcVectorVxDef VectorV3Def =>
            CcSolid.ShellBeamProperties != null ? CcSolid.ShellBeamProperties.VectorV3Def : CcVectorVxDef.None;

        /// <summary>
        /// Highlight render object built from InvalidBOData. UpdateInvalidRBO replaces it and
        /// CleanLCSs drops it.
        /// </summary>
        public HighlightedRBO InvalidRBO { get; protected set; }

        public override bool HasInvalidShellOrBeamVectors => HasInvalidBeamVectors || HasInvalidShellVectors;

        /// <summary>
        /// Faces in the order found by beam or shell topology exploration. It is null after
        /// DeleteBeam or DeleteShell, or when the vectors are invalid. When exploration does not
        /// succeed, it keeps its previous value.
        /// </summary>
        public GmSurface[] OrderedSurfacesOfShellOrBeam { get; private set; }

        public string OrderedSurfacesOfShellOrBeamText
        {
            get
            {
                if (OrderedSurfacesOfShellOrBeam != null)
                {
                    // Six faces on a 3D beam geometry are printed as three pairs of ids labelled
                    // T-B, F-B and L-R, taken from entries 0-1, 2-3 and 4-5 in that order.
                    if (OrderedSurfacesOfShellOrBeam.Length == 6 && ElementType.Geometry.GeometryType == ElementGeometryType.GeometryBeam3D) return $"T-B: {OrderedSurfacesOfShellOrBeam[0].Id}-{OrderedSurfacesOfShellOrBeam[1].Id}, F-B: {OrderedSurfacesOfShellOrBeam[2].Id}-{OrderedSurfacesOfShellOrBeam[3].Id}, L-R: {OrderedSurfacesOfShellOrBeam[4].Id}-{OrderedSurfacesOfShellOrBeam[5].Id}";
                    // Otherwise, a two-face list, or any list on a 3D shell geometry, prints only
                    // entries 0 and 1 under T-B.
                    if (OrderedSurfacesOfShellOrBeam.Length == 2 || ElementType.Geometry.GeometryType == ElementGeometryType.GeometryShell3D) return $"T-B: {OrderedSurfacesOfShellOrBeam[0].Id}-{OrderedSurfacesOfShellOrBeam[1].Id}";
                }

                // Null when there is no ordered list or when neither branch matches.
                return null;
            }
        }

        /// <summary>
        /// Only the display toggle fires a static event; the selected and focused LCS flags only go
        /// through SetProperty.
        /// </summary>
        public bool IsShownLCSs
        {
            get { return _isShownLCSs; }
            set
            {
                if (SetProperty(ref _isShownLCSs, value))
                {
                    IsShownLCSsChanged?.Invoke(this, null);
                }
            }
        }

        public bool IsSelectedLCSs
        {
            get { return _isSelectedLCSs; }
            set { SetProperty(ref _isSelectedLCSs, value); }
        }

        public bool IsFocusedLCSs
        {
            get { return _isFocusedLCSs; }
            set { SetProperty(ref _isFocusedLCSs, value); }
        }

        /// <summary>
        /// Null when there is no native solid or no shell/beam properties; otherwise it is the list
        /// held by those properties.
        /// </summary>
        public List<CcCoordinateSystem> LCSs => (CcSolid == null || CcSolid.ShellBeamProperties == null) ? null : CcSolid.ShellBeamProperties.LCSs;

        /// <summary>
        /// Null unless shell or beam properties exist. UpdateInvalidRBO uses the null case to drop
        /// the highlight.
        /// </summary>
        public HighlightBOData InvalidBOData => HasShellBeamProperties ? CcSolid.ShellBeamProperties.InvalidBOData : null;

        public override bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (SetProperty(ref _isVisible, value))
                {
                    IsVisibleChanged?.Invoke(this, null);
                }
            }
        }

        /// <summary>
        /// Compares and assigns the field directly instead of calling SetProperty. The static event
        /// fires only on an actual change; IsHighlighted below works the same way.
        /// </summary>
        public override bool IsFocused
        {
            get { return _isFocused; }
            protected set
            {
                if (_isFocused != value)
                {
                    _isFocused = value;
                    IsFocusedChanged?.Invoke(this, null);
                }
            }
        }

        public override bool IsHighlighted
        {
            get { return _isHighlighted; }
            protected set
            {
                if (_isHighlighted != value)
                {
                    _isHighlighted = value;
                    IsHighlightedChanged?.Invoke(this, null);
                }
            }
        }

        public override bool IsShownLabel
        {
            get { return _isShownLabel; }
            set
            {
                if (SetProperty(ref _isShownLabel, value))
                {
                    IsShownLabelChanged?.Invoke(this, null);
                }
            }
        }

        // GeometricRBO
        public SolidRBO RBO { get; protected set; }

        /// <summary>
        /// RBOData is the native solid's current buffer data. DBOData holds the data for a dynamic
        /// preview built by Translate, Scale or Rotate.
        /// </summary>
        public SolidBOData RBOData => (CcSolid == null) ? null : CcSolid.SolidBOData;
        public SolidBOData DBOData { get; protected set; }

        /// <summary>
        /// Transformed copy of the native mesh used during a dynamic transform. The native solid is
        /// not touched until a non-dynamic call.
        /// </summary>
        public CcSolidMesh DynamicMesh { get; private set; }

        //Native
        public CcSolidMesh Mesh => (CcSolid == null) ? null : CcSolid.SolidMesh;

        /// <param name="createRBO">If True, RBO will be created (or updated, if exists).</param>
        protected override void UpdateProperties(bool createRBO = true)
        {
            // In this class, passing false does nothing; the non-dynamic transforms call it that
            // way.
            if (createRBO) CreateRBO();
        }

        /// <summary>
        /// Saves the layer, the solid, each outer face and, recursively, each hole solid together
        /// with its own faces, all under the same stamp.
        /// </summary>
        public override void SaveToDataCenter(CommandStamp stamp)
        {
            DataCenter.Instance.Layers.Save(Layer, stamp);
            DataCenter.Instance.GmSolids.Save(this, stamp);
            foreach (var surface in OuterBoundary.Faces) surface.SaveToDataCenter(stamp);
            if (HasHoleSolids) foreach (var solid in HoleSolids) solid.SaveToDataCenter(stamp);
        }

        /// <summary>
        /// A solid reports no higher parents here and returns null rather than an empty sequence.
        /// </summary>
        public override IEnumerable<GmObject> GetHighestGeometryParents()
        {
            return null;
        }

        /// <summary>
        /// Collects the outer faces, the interfaces they belong to, and everything below each face.
        /// Hole solids add their own outer faces the same way, so the holes' lower geometry is
        /// included too.
        /// </summary>
        public override void GetLowerGeometry(ref GeometryGroup group)
        {
            foreach (var surface in OuterBoundary.Faces)
            {
                group.Surfaces.Add(surface);
                if (surface.ParentInterface != null) group.Interfaces3d.Add(surface.ParentInterface);
                surface.GetLowerGeometry(ref group);
            }
            if (HasHoleSolids)
            {
                foreach (var solid in HoleSolids)
                {
                    foreach (var surface in solid.OuterBoundary.Faces)
                    {
                        group.Surfaces.Add(surface);
                        if (surface.ParentInterface != null) group.Interfaces3d.Add(surface.ParentInterface);
                        surface.GetLowerGeometry(ref group);
                    }
                }
            }
        }

        /// <summary>
        /// Only a parent hole solid counts as higher geometry.
        /// </summary>
        public override void GetHigherGeometry(ref GeometryGroup group)
        {
            if (ParentHoleSolid != null) group.Solids.Add(ParentHoleSolid);
        }

        /// <summary>
        /// Looks for the face in the outer boundary, then in each hole's boundary, and returns the
        /// stored orientation at the same index. For example, a face at index 2 of a hole's
        /// boundary returns that hole's FacesOrientations[2]. A face found nowhere returns true.
        /// </summary>
        public bool GetFaceOrientation(GmSurface surface)
        {
            int index = OuterBoundary.Faces.IndexOf(surface);
            if (index >= 0) return OuterBoundary.FacesOrientations[index];

            if (HasHoleSolids)
            {
                foreach (var solid in HoleSolids)
                {
                    index = solid.OuterBoundary.Faces.IndexOf(surface);
                    if (index >= 0) return solid.OuterBoundary.FacesOrientations[index];
                }
            }

            return true;
        }

        /// <summary>
        /// Re-parents this solid only when the candidate already lists it as a hole, updating both
        /// the Gm back-reference and the native ParentHoleSolid. Otherwise nothing changes.
        /// </summary>
        public void SetParentHoleSolidIfInconsistency(GmSolid newParentHoleSolid)
        {
            if (newParentHoleSolid.HasHoleSolids && newParentHoleSolid.HoleSolids.Contains(this))
            {
                _parentHoleSolid = newParentHoleSolid;
                CcSolid.ParentHoleSolid = newParentHoleSolid.CcSolid;
            }
        }

        /// <summary>
        /// Keeps both sides in step: the list entry, the child's back-reference and, when
        /// addToCcSolid is true and a native solid exists, the native hole. LoadLinksFromCcGeometry
        /// passes false because the native solid already holds the hole. Locking the hole fires
        /// IsLockedUpdated.
        /// </summary>
        public void AddHoleSolid(GmSolid solid, bool addToCcSolid)
        {
            if (_holeSolids == null) _holeSolids = new List<GmSolid>();
            _holeSolids.Add(solid);
            solid._parentHoleSolid = this;
            if (addToCcSolid && CcSolid != null) CcSolid.AddHoleSolid(solid.CcSolid);
            solid.IsLocked = true;
            RaisePropertyChanged(() => HolesText);
        }

        /// <summary>
        /// Reverse of AddHoleSolid: drops the list entry and back-reference, optionally removes the
        /// native hole, and unlocks the child. _holeSolids must already exist.
        /// </summary>
        public void RemoveHoleSolid(GmSolid solid, bool removeFromCcSolid)
        {
            _holeSolids.Remove(solid);
            solid._parentHoleSolid = null;
            if (removeFromCcSolid && CcSolid != null) CcSolid.RemoveHoleSolid(solid.CcSolid);
            solid.IsLocked = false;
            RaisePropertyChanged(() => HolesText);
        }

        /// <summary>
        /// Saves this solid's state under the stamp before the native attempt, then returns the
        /// native result. Only the native solid changes here; _holeSolids and the holes' parent
        /// links are left as they were.
        /// </summary>
        public bool TryCreateHole(IEnumerable<GmSolid> holeSolids, CommandStamp stamp)
        {
            if (stamp != null) DataCenter.Instance.GmSolids.Save(this, stamp);
            if (!CcSolid.TryCreateHole(holeSolids.Select(s => s.CcSolid))) return false;
            return true;
        }

        /// <summary>
        /// Holes come first and the outer boundary last. A new list is built on each call.
        /// </summary>
        public List<GmSolidBoundary> GetAllBoundaries()
        {
            List<GmSolidBoundary> boundaries = new List<GmSolidBoundary>();
            if (HasHoleSolids) boundaries.AddRange(HoleSolids.Select(h => h.OuterBoundary));
            boundaries.Add(OuterBoundary);
            return boundaries;
        }

        /// <summary>
        /// The old element type is captured before the base call so the comparison sees the
        /// previous value. When the type differs, the shell/beam state is rebuilt. A 3D shell
        /// geometry replaces any beam and sets user-defined V1/V3 from the geometry's LocalAxisX
        /// and LocalAxisZ. A 3D beam geometry does the same with the roles swapped. Any other type
        /// only removes whatever shell or beam the old geometry implied.
        /// </summary>
        public override void SetElementType(ElementTypes.ElementType elementType, bool removePreviousCrossLink, bool createNewCrossLink, CommandStamp stamp = null)
        {
            ElementTypes.ElementType elementTypeOrg = _elementType;
            base.SetElementType(elementType, removePreviousCrossLink, createNewCrossLink, stamp);

            if (elementTypeOrg != elementType || elementTypeOrg != null && elementType != null && elementTypeOrg.Geometry != elementType.Geometry)
            {
                if (elementType != null && elementType.Geometry is GeometryShell3D)
                {
                    if (elementTypeOrg != null && elementTypeOrg.Geometry is GeometryBeam) DeleteBeam(stamp);
                    var geometry = elementType.Geometry as GeometryShell3D;
                    // SetShellVectors removes the native beam and detaches the shell top face. The
                    // earlier DeleteBeam also detaches the Gm beam faces and clears the LCSs.
                    SetShellVectors(CcVectorVxDef.UserDefined, geometry.LocalAxisX, CcVectorVxDef.UserDefined, geometry.LocalAxisZ, stamp);
                    return;
                }
                else if (elementType != null && elementType.Geometry is GeometryBeam3D)
                {
                    if (elementTypeOrg != null && elementTypeOrg.Geometry is GeometryShell) DeleteShell(stamp);
                    // Mirrors the shell branch, with the beam vectors taken from the beam
                    // geometry's axes.
                    var geometry = elementType.Geometry as GeometryBeam3D;
                    SetBeamVectors(CcVectorVxDef.UserDefined, geometry.LocalAxisX, CcVectorVxDef.UserDefined, geometry.LocalAxisZ, stamp);
                    return;
                }
                else
                {
                    // Neither a 3D shell nor a 3D beam: the old shell or beam state is removed and
                    // nothing new is set.
                    if (elementTypeOrg != null && elementTypeOrg.Geometry is GeometryShell) DeleteShell(stamp);
                    if (elementTypeOrg != null && elementTypeOrg.Geometry is GeometryBeam) DeleteBeam(stamp);
                }
            }
        }

        /// <summary>
        /// Rebuilds the Gm view of the native brep. It creates a fresh OuterBoundary, then
        /// re-attaches hole solids found in DataCenter by the native holes' ids, skipping any that
        /// are missing. If the native solid has no holes, _holeSolids is left as it was. State is
        /// saved under the stamp only for a solid with a positive Id. Fixed links are loaded before
        /// link ids are snapshotted.
        /// </summary>
        public override void LoadLinksFromCcGeometry(CommandStamp stamp = null, bool updateLinkIds = true)
        {
            if (stamp != null && Id > 0) DataCenter.Instance.GmSolids.Save(this, stamp);
            OuterBoundary = new GmSolidBoundary(CcSolid.SolidBrep.OuterBoundary, this);
            if (CcSolid.HasHoleSolids)
            {
                _holeSolids = new List<GmSolid>();
                foreach (CcSolid solid in CcSolid.HoleSolids)
                {
                    if (solid.Id.TryFindEntity(DataCenter.Instance.GmSolids, out GmSolid gmSolid))
                        AddHoleSolid(gmSolid, false);
                }
            }
            LoadFixedLinksFromCcGeometry(stamp);
            if (updateLinkIds) UpdateLinkIds();
            RaisePropertyChanged(() => HoleSolids);
            RaisePropertyChanged(() => OuterBoundary);
        }

        /// <summary>
        /// Refreshes only the outer faces' own links, without a stamp; hole solids are not visited.
        /// </summary>
        public override void LoadChildrenLinksFromCcGeometry(CommandStamp stamp = null)
        {
            if (OuterBoundary == null || OuterBoundary.Faces == null) return;
            foreach (GmSurface surface in OuterBoundary.Faces)
            {
                surface.LoadLinksFromCcGeometry(null);
            }
        }

        /// <summary>
        /// The location is copied into a local because the native call takes it by ref.
        /// </summary>
        public PointRelation GetPointRelation(GmPoint point, double tolerance)
        {
            CcPoint3d pnt = point.Location;
            return CcSolid.GetPointRelation(ref pnt, tolerance);
        }

        /// <summary>
        /// None returns null, not an empty set. Outer faces are queried with the requested type,
        /// but hole faces always use All, so any request that includes Holes returns every point of
        /// the hole solids. The HashSet removes points shared by adjacent faces.
        /// </summary>
        public HashSet<GmPoint> GetAllPoints(CcBoundaryType type)
        {
            if (type == CcBoundaryType.None) return null;
            HashSet<GmPoint> pnts = new HashSet<GmPoint>();

            if (type.HasFlag(CcBoundaryType.OuterBoundary))
            {
                foreach (var face in OuterBoundary.Faces)
                {
                    foreach (GmPoint pnt in face.GetAllPoints(type))
                    {
                        pnts.Add(pnt);
                    }
                }
            }
            if (type.HasFlag(CcBoundaryType.Holes) && HasHoleSolids)
            {
                foreach (GmSolid solid in HoleSolids)
                {
                    foreach (GmSurface face in solid.OuterBoundary.Faces)
                    {
                        foreach (GmPoint pnt in face.GetAllPoints(CcBoundaryType.All))
                        {
                            pnts.Add(pnt);
                        }
                    }
                }
            }
            return pnts;
        }

        /// <summary>
        /// Same rules as GetAllPoints, applied to curves.
        /// </summary>
        public HashSet<GmSimpleCurve> GetAllCurves(CcBoundaryType type)
        {
            if (type == CcBoundaryType.None) return null;
            HashSet<GmSimpleCurve> crvs = new HashSet<GmSimpleCurve>();

            if (type.HasFlag(CcBoundaryType.OuterBoundary))
            {
                foreach (var face in OuterBoundary.Faces)
                {
                    foreach (GmSimpleCurve crv in face.GetAllCurves(type))
                    {
                        crvs.Add(crv);
                    }
                }
            }
            if (type.HasFlag(CcBoundaryType.Holes) && HasHoleSolids)
            {
                foreach (GmSolid solid in HoleSolids)
                {
                    foreach (GmSurface face in solid.OuterBoundary.Faces)
                    {
                        foreach (GmSimpleCurve crv in face.GetAllCurves(CcBoundaryType.All))
                        {
                            crvs.Add(crv);
                        }
                    }
                }
            }
            return crvs;
        }

        /// <summary>
        /// Switches the solid to a beam defined by two faces. It saves state, moves the parent-beam
        /// links from the old faces to the new ones, removes any shell, and builds native beam
        /// properties from the two native surfaces. Both arguments are read for CreateBeam, so both
        /// must be non-null.
        /// </summary>
        public void SetBeamFrontTopSurfaces(GmSurface frontSurface, GmSurface topSurface, bool crossLink, CommandStamp stamp)
        {
            if (stamp != null) DataCenter.Instance.GmSolids.Save(this, stamp);
            if (BeamFrontSurface != null) BeamFrontSurface.SetParentBeamSolid(null, stamp);
            if (BeamTopSurface != null) BeamTopSurface.SetParentBeamSolid(null, stamp);
            BeamFrontSurface = frontSurface;
            BeamTopSurface = topSurface;
            if (BeamFrontSurface != null) BeamFrontSurface.SetParentBeamSolid(this, stamp);
            if (BeamTopSurface != null) BeamTopSurface.SetParentBeamSolid(this, stamp);

            if (HasShellProperties) CcSolid.RemoveShell();
            CcBeam3dProperties beamprops = CcSolid.CreateBeam(frontSurface.CcSurface, topSurface.CcSurface);
            CcSolid.SetBeam(beamprops);

            // Error reporting and the highlight refresh run after SetBeam, so they read the new
            // native properties.
            reportErrorIfExists();
            UpdateInvalidRBO();

            if (BeamFrontSurface != null && BeamTopSurface != null) exploreBeam3d();

            // Link ids are read back from the native beam properties, which is why this runs after
            // SetBeam.
            UpdateLinkIds();
            RaisePropertyChanged(() => VectorV1Text);
            RaisePropertyChanged(() => VectorV3Text);
            RaisePropertyChanged(() => BeamFrontSurface);
            RaisePropertyChanged(() => BeamTopSurface);
            RaisePropertyChanged(() => HasBeamProperties);
            RaisePropertyChanged(() => HasValidBeamVectors);
            RaisePropertyChanged(() => HasInvalidBeamVectors);
            RaisePropertyChanged(() => HasInvalidShellOrBeamVectors);
            RaisePropertyChanged(() => HasShellBeamProperties);
        }

        /// <summary>
        /// Sets V1 and drops any face-based definition. A shell is converted first: its top face is
        /// detached, and a beam is created that carries over the shell's V3 setting, so only V1
        /// changes. BeamProperties is then modified without a null check, so a beam must exist
        /// after that block.
        /// </summary>
        public void SetBeamVectorV1(CcVectorVxDef mode, Nullable<CcVector3d> v1, CommandStamp stamp)
        {
            if (CcSolid.HasShellProperties)
            {
                if (ShellTopSurface != null)
                {
                    ShellTopSurface.SetParentShellSolid(null, true, stamp);
                    ShellTopSurface = null;
                }
                CcBeam3dProperties del = new CcBeam3dProperties();
                del.VectorV3Def = CcSolid.ShellProperties.VectorV3Def;
                del.VectorV3 = CcSolid.ShellProperties.VectorV3;
                CcSolid.SetBeam(del);
                CcSolid.RemoveShell();
            }

            CcBeam3dProperties beamprops = CcSolid.BeamProperties;
            // Clearing FrontSurface and TopSurface makes the beam vector-defined. The Gm faces are
            // detached below to match.
            beamprops.FrontSurface = null;
            beamprops.TopSurface = null;

            if (BeamFrontSurface != null)
            {
                BeamFrontSurface.SetParentBeamSolid(null, stamp);
                BeamFrontSurface = null;
            }
            if (BeamTopSurface != null)
            {
                BeamTopSurface.SetParentBeamSolid(null, stamp);
                BeamTopSurface = null;
            }

            beamprops.VectorV1Def = mode;
            beamprops.VectorV1 = v1.HasValue ? v1.Value : CcVector3d.Unset;
            CcSolid.SetBeam(beamprops);
            reportErrorIfExists();
            // The highlight is not rebuilt while importing or deserializing. DeserializePostLink
            // calls UpdateInvalidRBO itself after setting the beam.
            if (!ActiveState.Importing && !ActiveState.Deserializing) UpdateInvalidRBO();
            exploreBeam3d();
            UpdateLinkIds();
            RaisePropertyChanged(() => VectorV1Text);
            RaisePropertyChanged(() => VectorV3Text);
            RaisePropertyChanged(() => BeamFrontSurface);
            RaisePropertyChanged(() => BeamTopSurface);
            RaisePropertyChanged(() => HasBeamProperties);
            RaisePropertyChanged(() => HasValidBeamVectors);
            RaisePropertyChanged(() => HasInvalidBeamVectors);
            RaisePropertyChanged(() => HasInvalidShellOrBeamVectors);
            RaisePropertyChanged(() => HasShellBeamProperties);
        }

        /// <summary>
        /// Same steps as SetBeamVectorV1, applied to V3. When converting from a shell, it carries
        /// over the shell's V1.
        /// </summary>
        public void SetBeamVectorV3(CcVectorVxDef mode, Nullable<CcVector3d> v3, CommandStamp stamp)
        {
            if (CcSolid.HasShellProperties)
            {
                if (ShellTopSurface != null)
                {
                    ShellTopSurface.SetParentShellSolid(null, true, stamp);
                    ShellTopSurface = null;
                }
                CcBeam3dProperties del = new CcBeam3dProperties();
                del.VectorV1Def = CcSolid.ShellProperties.VectorV1Def;
                del.VectorV1 = CcSolid.ShellProperties.VectorV1;
                CcSolid.SetBeam(del);
                CcSolid.RemoveShell();
            }

            CcBeam3dProperties beamprops = CcSolid.BeamProperties;
            beamprops.FrontSurface = null;
            beamprops.TopSurface = null;

            if (BeamFrontSurface != null)
            {
                BeamFrontSurface.SetParentBeamSolid(null, stamp);
                BeamFrontSurface = null;
            }
            if (BeamTopSurface != null)
            {
                BeamTopSurface.SetParentBeamSolid(null, stamp);
                BeamTopSurface = null;
            }

            beamprops.VectorV3Def = mode;
            beamprops.VectorV3 = v3.HasValue ? v3.Value : CcVector3d.Unset;
            CcSolid.SetBeam(beamprops);
            reportErrorIfExists();
            if (!ActiveState.Importing && !ActiveState.Deserializing) UpdateInvalidRBO();
            exploreBeam3d();
            RaisePropertyChanged(() => VectorV1Text);
            RaisePropertyChanged(() => VectorV3Text);
            RaisePropertyChanged(() => BeamFrontSurface);
            RaisePropertyChanged(() => BeamTopSurface);
            RaisePropertyChanged(() => HasBeamProperties);
            RaisePropertyChanged(() => HasValidBeamVectors);
            RaisePropertyChanged(() => HasInvalidBeamVectors);
            RaisePropertyChanged(() => HasInvalidShellOrBeamVectors);
            RaisePropertyChanged(() => HasShellBeamProperties);
        }
        /// <summary>
        /// Replaces the beam definition with fresh properties built from both vectors, so any
        /// front/top faces in the old native properties are dropped. The Gm faces are detached to
        /// match. Null vectors become Unset.
        /// </summary>
        public void SetBeamVectors(CcVectorVxDef modeV1, Nullable<CcVector3d> v1, CcVectorVxDef modeV3, Nullable<CcVector3d> v3, CommandStamp stamp)
        {
            CcBeam3dProperties beamprops = new CcBeam3dProperties();
            beamprops.VectorV1Def = modeV1;
            beamprops.VectorV1 = v1.HasValue ? v1.Value : CcVector3d.Unset;
            beamprops.VectorV3Def = modeV3;
            beamprops.VectorV3 = v3.HasValue ? v3.Value : CcVector3d.Unset;

            if (HasShellProperties)
            {
                CcSolid.RemoveShell();
            }

            CcSolid.SetBeam(beamprops);
            reportErrorIfExists();

            if (BeamFrontSurface != null)
            {
                BeamFrontSurface.SetParentBeamSolid(null, stamp);
                BeamFrontSurface = null;
            }
            if (BeamTopSurface != null)
            {
                BeamTopSurface.SetParentBeamSolid(null, stamp);
                BeamTopSurface = null;
            }
            if (!ActiveState.Importing && !ActiveState.Deserializing) UpdateInvalidRBO();
            exploreBeam3d();
            UpdateLinkIds();
            RaisePropertyChanged(() => VectorV1Text);
            RaisePropertyChanged(() => VectorV3Text);
            RaisePropertyChanged(() => BeamFrontSurface);
            RaisePropertyChanged(() => BeamTopSurface);
            RaisePropertyChanged(() => HasBeamProperties);
            RaisePropertyChanged(() => HasValidBeamVectors);
            RaisePropertyChanged(() => HasInvalidBeamVectors);
            RaisePropertyChanged(() => HasInvalidShellOrBeamVectors);
            RaisePropertyChanged(() => HasShellBeamProperties);
        }

        /// <summary>
        /// Finds the ordered faces of a beam. Invalid vectors clear the list. Otherwise, a complete
        /// pair of vectors takes priority over the front/top faces, and the explorer's native faces
        /// are mapped to Gm surfaces by id, skipping any not in DataCenter. If neither input is
        /// complete, or exploration fails, the previous list is kept. The text notification is
        /// raised in every case except when there is no beam.
        /// </summary>
        private void exploreBeam3d()
        {
            if (!CcSolid.HasBeamProperties) return;

            if (HasInvalidBeamVectors)
            {
                OrderedSurfacesOfShellOrBeam = null;
                RaisePropertyChanged(() => OrderedSurfacesOfShellOrBeamText);
                return;
            }

            CcSurface[] orderedSurfaces = null;
            List<CcLineCurve> orderedShortEdges = null;
            bool? topologyResult = null;
            if (VectorV3.HasValue && VectorV1.HasValue)
            {
                topologyResult = CcHexaTopologyExplorer.ExploreBeam3d(CcSolid, VectorV1.Value, VectorV3.Value, out orderedSurfaces, out orderedShortEdges, out var oCurves, out var oEdgeCurvesShort);
            }
            else if (BeamFrontSurface != null && BeamTopSurface != null)
            {
                topologyResult = CcHexaTopologyExplorer.ExploreBeam3d(CcSolid, BeamFrontSurface.CcSurface, BeamTopSurface.CcSurface, out orderedSurfaces, out orderedShortEdges, out var oCurves, out var oEdgeCurvesShort);
            }
            if (topologyResult == true)
            {
                List<GmSurface> orderSurfaces = new List<GmSurface>();
                foreach (var orderSurface in orderedSurfaces)
                {
                    GmSurface orderGmSurface = DataCenter.Instance.GmSurfaces[orderSurface.Id];
                    if (orderGmSurface != null)
                    {
                        orderSurfaces.Add(orderGmSurface);
                    }
                }
                OrderedSurfacesOfShellOrBeam = orderSurfaces.ToArray();
            }

            RaisePropertyChanged(() => OrderedSurfacesOfShellOrBeamText);
        }

        /// <summary>
        /// Tests a candidate V1 against the current beam's V3 without calling SetBeam. With no beam
        /// yet, V3 comes from empty properties. Local copies go in by ref, so the caller's values
        /// are untouched. The candidate's highlight data and LCSs are returned for preview.
        /// </summary>
        public bool ValidateBeamV1(CcVectorVxDef modeV1, Nullable<CcVector3d> v1, out HighlightBOData invalidBOData, out List<CcCoordinateSystem> lcss)
        {
            CcBeam3dProperties beamprops = CcSolid.BeamProperties;
            if (beamprops == null) beamprops = new CcBeam3dProperties();
            CcVector3d cpyV1 = v1.HasValue ? v1.Value : CcVector3d.Unset;
            CcVector3d cpyV3 = beamprops.VectorV3;

            var tmpbeamprops = CcSolid.CreateBeam(modeV1, ref cpyV1, beamprops.VectorV3Def, ref cpyV3);
            invalidBOData = tmpbeamprops.InvalidBOData;
            lcss = tmpbeamprops.LCSs;
            return tmpbeamprops.IsValid;
        }

        /// <summary>
        /// Mirror of ValidateBeamV1: the candidate V3 is tested against the current V1.
        /// </summary>
        public bool ValidateBeamV3(CcVectorVxDef modeV3, Nullable<CcVector3d> v3, out HighlightBOData invalidBOData, out List<CcCoordinateSystem> lcss)
        {
            CcBeam3dProperties beamprops = CcSolid.BeamProperties;
            if (beamprops == null) beamprops = new CcBeam3dProperties();
            CcVector3d cpyV3 = v3.HasValue ? v3.Value : CcVector3d.Unset;
            CcVector3d cpyV1 = beamprops.VectorV1;

            var tmpbeamprops = CcSolid.CreateBeam(beamprops.VectorV1Def, ref cpyV1, modeV3, ref cpyV3);
            invalidBOData = tmpbeamprops.InvalidBOData;
            lcss = tmpbeamprops.LCSs;
            return tmpbeamprops.IsValid;
        }

        /// <summary>
        /// Tests both vectors together, independent of any current beam.
        /// </summary>
        public bool ValidateBeamVectors(CcVectorVxDef modeV1, Nullable<CcVector3d> v1, CcVectorVxDef modeV3, Nullable<CcVector3d> v3, out HighlightBOData invalidBOData, out List<CcCoordinateSystem> lcss)
        {
            CcVector3d d_v1 = v1.HasValue ? v1.Value : CcVector3d.Unset;
            CcVector3d d_v3 = v3.HasValue ? v3.Value : CcVector3d.Unset;
            CcBeam3dProperties beamprops = CcSolid.CreateBeam(modeV1, ref d_v1, modeV3, ref d_v3);
            invalidBOData = beamprops.InvalidBOData;
            lcss = beamprops.LCSs;
            return beamprops.IsValid;
        }

        /// <summary>
        /// Null faces fail immediately with null outputs. Otherwise the candidate is built from the
        /// two native faces.
        /// </summary>
        public bool ValidateBeamFrontTopSurfaces(GmSurface frontSurface, GmSurface topSurface, out HighlightBOData invalidBOData, out List<CcCoordinateSystem> lcss)
        {
            if (frontSurface == null || topSurface == null)
            {
                invalidBOData = null;
                lcss = null;
                return false;
            }

            CcBeam3dProperties beamprops = CcSolid.CreateBeam(frontSurface.CcSurface, topSurface.CcSurface);
            invalidBOData = beamprops.InvalidBOData;
            lcss = beamprops.LCSs;
            return beamprops.IsValid;
        }

        /// <summary>
        /// Faces take precedence: when both are given, the vectors are ignored.
        /// </summary>
        public bool ValidateBeam(CcVectorVxDef modeV1, Nullable<CcVector3d> v1, CcVectorVxDef modeV3, Nullable<CcVector3d> v3, GmSurface frontSurface, GmSurface topSurface, out HighlightBOData invalidBOData, out List<CcCoordinateSystem> lcss)
        {
            if (frontSurface != null && topSurface != null) return ValidateBeamFrontTopSurfaces(frontSurface, topSurface, out invalidBOData, out lcss);
            else return ValidateBeamVectors(modeV1, v1, modeV3, v3, out invalidBOData, out lcss);
        }

        /// <summary>
        /// Removes the native beam if a native solid exists, detaches both beam faces, clears the
        /// highlight and LCS list, refreshes link ids and empties the ordered face list.
        /// </summary>
        public void DeleteBeam(CommandStamp stamp)
        {
            CcSolid?.RemoveBeam();

            if (BeamFrontSurface != null)
            {
                BeamFrontSurface.SetParentBeamSolid(null, stamp);
                BeamFrontSurface = null;
            }
            if (BeamTopSurface != null)
            {
                BeamTopSurface.SetParentBeamSolid(null, stamp);
                BeamTopSurface = null;
            }

            CleanLCSs();
            UpdateLinkIds();
            OrderedSurfacesOfShellOrBeam = null;
            RaisePropertyChanged(() => VectorV1Text);
            RaisePropertyChanged(() => VectorV3Text);
            RaisePropertyChanged(() => BeamFrontSurface);
            RaisePropertyChanged(() => BeamTopSurface);
            RaisePropertyChanged(() => HasBeamProperties);
            RaisePropertyChanged(() => HasValidBeamVectors);
            RaisePropertyChanged(() => HasInvalidBeamVectors);
            RaisePropertyChanged(() => HasInvalidShellOrBeamVectors);
            RaisePropertyChanged(() => HasShellBeamProperties);
            RaisePropertyChanged(() => OrderedSurfacesOfShellOrBeamText);
        }

        /// <summary>
        /// For a 3D beam element type, re-applies the current beam properties (or new empty ones)
        /// through SetBeam. For any other type the beam is removed. The highlight and flags are
        /// refreshed afterwards.
        /// </summary>
        public void UpdateBeamLCSs()
        {
            if (_elementType != null && _elementType.Geometry is GeometryBeam3D)
            {
                CcBeam3dProperties beamprops = CcSolid.BeamProperties;
                if (beamprops == null) beamprops = new CcBeam3dProperties();
                CcSolid.SetBeam(beamprops);
            }
            else
            {
                CcSolid.RemoveBeam();
            }
            UpdateInvalidRBO();
            RaisePropertyChanged(() => VectorV1Text);
            RaisePropertyChanged(() => VectorV3Text);
            RaisePropertyChanged(() => BeamFrontSurface);
            RaisePropertyChanged(() => BeamTopSurface);
            RaisePropertyChanged(() => HasBeamProperties);
            RaisePropertyChanged(() => HasValidBeamVectors);
            RaisePropertyChanged(() => HasInvalidBeamVectors);
            RaisePropertyChanged(() => HasInvalidShellOrBeamVectors);
            RaisePropertyChanged(() => HasShellBeamProperties);
        }

        /// <summary>
        /// Sets the Gm top face and, when crossLink is true, moves the parent link from the old
        /// face to the new one. If the native solid has shell properties, V3 is cleared because the
        /// top face takes its place; without them, only the Gm reference changes. A null surface
        /// also clears the native top face.
        /// </summary>
        public void SetShellTopSurface(GmSurface surface, bool crossLink, CommandStamp stamp)
        {
            if (stamp != null) DataCenter.Instance.GmSolids.Save(this, stamp);
            if (crossLink && (ShellTopSurface != null)) ShellTopSurface.SetParentShellSolid(null, false, stamp);
            ShellTopSurface = surface;
            if (crossLink && (ShellTopSurface != null)) ShellTopSurface.SetParentShellSolid(this, false, stamp);
            if (CcSolid.HasShellProperties)
            {
                CcShell3dProperties shell = CcSolid.ShellProperties;
                shell.VectorV3Def = CcVectorVxDef.None;
                shell.VectorV3 = CcVector3d.Unset;
                shell.TopSurface = surface?.CcSurface;
                CcSolid.SetShell(shell);
            }
            reportErrorIfExists();
            UpdateInvalidRBO();
            UpdateLinkIds();
            RaisePropertyChanged(() => OrderedSurfacesOfShellOrBeamText);
            RaisePropertyChanged(() => ShellTopSurface);
        }

        /// <summary>
        /// Picks the outer face with the largest area. The strict comparison keeps the first of
        /// equal areas; for example, areas 4, 9, 9 pick the second face. With no faces it returns
        /// null.
        /// </summary>
        public GmSurface GetRecommendedShellTopSurface()
        {
            GmSurface recommended = null;

            foreach (var surface in OuterBoundary.Faces)
            {
                if (recommended == null || recommended.Area < surface.Area) recommended = surface;
            }

            return recommended;
        }

        /// <summary>
        /// Does not run an explorer. It maps the ordered faces already held by the native shell
        /// properties to Gm surfaces by id, skipping missing ones. A null native list leaves the
        /// previous value in place.
        /// </summary>
        private void exploreShell3d()
        {
            if (!HasShellProperties) return;
            if (HasInvalidShellVectors)
            {
                OrderedSurfacesOfShellOrBeam = null;
                RaisePropertyChanged(() => OrderedSurfacesOfShellOrBeamText);
                return;
            }

            if (CcSolid.ShellProperties.OrderedSurfaces != null)
            {
                List<GmSurface> orderSurfaces = new List<GmSurface>();
                foreach (var orderSurface in CcSolid.ShellProperties.OrderedSurfaces)
                {
                    GmSurface orderGmSurface = DataCenter.Instance.GmSurfaces[orderSurface.Id];
                    if (orderGmSurface != null)
                    {
                        orderSurfaces.Add(orderGmSurface);
                    }
                }
                OrderedSurfacesOfShellOrBeam = orderSurfaces.ToArray();
            }

            RaisePropertyChanged(() => OrderedSurfacesOfShellOrBeamText);
        }

        /// <summary>
        /// Converts a beam to a shell first, detaching the beam faces and carrying over the beam's
        /// V3, then sets V1. Any existing top face is kept. ShellProperties must exist after the
        /// conversion block.
        /// </summary>
        public void SetShellVectorV1(CcVectorVxDef mode, Nullable<CcVector3d> v1, CommandStamp stamp)
        {
            if (CcSolid.HasBeamProperties)
            {
                if (BeamTopSurface != null)
                {
                    BeamTopSurface.SetParentBeamSolid(null, stamp);
                    BeamTopSurface = null;
                }
                if (BeamFrontSurface != null)
                {
                    BeamFrontSurface.SetParentBeamSolid(null, stamp);
                    BeamFrontSurface = null;
                }
                CcShell3dProperties del = new CcShell3dProperties();
                del.VectorV3Def = CcSolid.BeamProperties.VectorV3Def;
                del.VectorV3 = CcSolid.BeamProperties.VectorV3;
                CcSolid.SetShell(del);
                CcSolid.RemoveBeam();
            }

            CcShell3dProperties shellprops = CcSolid.ShellProperties;
            shellprops.VectorV1Def = mode;
            shellprops.VectorV1 = v1.HasValue ? v1.Value : CcVector3d.Unset;
            CcSolid.SetShell(shellprops);
            reportErrorIfExists();
            UpdateInvalidRBO();
            exploreShell3d();
            RaisePropertyChanged(() => VectorV1Text);
            RaisePropertyChanged(() => VectorV3Text);
            RaisePropertyChanged(() => ShellTopSurface);
            RaisePropertyChanged(() => HasShellProperties);
            RaisePropertyChanged(() => HasValidShellVectors);
            RaisePropertyChanged(() => HasInvalidShellVectors);
            RaisePropertyChanged(() => HasInvalidShellOrBeamVectors);
            RaisePropertyChanged(() => HasShellBeamProperties);
        }

        /// <summary>
        /// Setting V3 drops the top-face definition, both natively and on the Gm side;
        /// SetShellTopSurface clears V3 in turn, so this class keeps the two exclusive. Converting
        /// from a beam carries over the beam's V1.
        /// </summary>
        public void SetShellVectorV3(CcVectorVxDef mode, Nullable<CcVector3d> v3, CommandStamp stamp)
        {
            if (CcSolid.HasBeamProperties)
            {
                if (BeamTopSurface != null)
                {
                    BeamTopSurface.SetParentBeamSolid(null, stamp);
                    BeamTopSurface = null;
                }
                if (BeamFrontSurface != null)
                {
                    BeamFrontSurface.SetParentBeamSolid(null, stamp);
                    BeamFrontSurface = null;
                }
                CcShell3dProperties del = new CcShell3dProperties();
                del.VectorV1Def = CcSolid.BeamProperties.VectorV1Def;
                del.VectorV1 = CcSolid.BeamProperties.VectorV1;
                CcSolid.SetShell(del);
                CcSolid.RemoveBeam();
            }

            CcShell3dProperties shellprops = CcSolid.ShellProperties;
            shellprops.VectorV3Def = mode;
            shellprops.VectorV3 = v3.HasValue ? v3.Value : CcVector3d.Unset;
            shellprops.TopSurface = null;
            CcSolid.SetShell(shellprops);
            reportErrorIfExists();
            UpdateInvalidRBO();
            if (ShellTopSurface != null)
            {
                ShellTopSurface.SetParentShellSolid(null, false, stamp);
                ShellTopSurface = null;
                UpdateLinkIds();
            }
            exploreShell3d();
            RaisePropertyChanged(() => VectorV1Text);
            RaisePropertyChanged(() => VectorV3Text);
            RaisePropertyChanged(() => ShellTopSurface);
            RaisePropertyChanged(() => HasShellProperties);
            RaisePropertyChanged(() => HasValidShellVectors);
            RaisePropertyChanged(() => HasInvalidShellVectors);
            RaisePropertyChanged(() => HasInvalidShellOrBeamVectors);
            RaisePropertyChanged(() => HasShellBeamProperties);
        }

        /// <summary>
        /// Builds fresh shell properties from both vectors with no top face. The old top face is
        /// detached and link ids are refreshed before the beam is removed and the shell is set.
        /// </summary>
        public void SetShellVectors(CcVectorVxDef modeV1, Nullable<CcVector3d> v1, CcVectorVxDef modeV3, Nullable<CcVector3d> v3, CommandStamp stamp)
        {
            if (stamp != null) DataCenter.Instance.GmSolids.Save(this, stamp);
            CcShell3dProperties shellprops = new CcShell3dProperties();
            shellprops.VectorV1Def = modeV1;
            shellprops.VectorV1 = v1.HasValue ? v1.Value : CcVector3d.Unset;
            shellprops.VectorV3Def = modeV3;
            shellprops.VectorV3 = v3.HasValue ? v3.Value : CcVector3d.Unset;

            if (ShellTopSurface != null)
            {
                ShellTopSurface.SetParentShellSolid(null, false, stamp);
                ShellTopSurface = null;
                UpdateLinkIds();
            }

            if (HasBeamProperties)
            {
                CcSolid.RemoveBeam();
            }

            CcSolid.SetShell(shellprops);
            reportErrorIfExists();
            UpdateInvalidRBO();
            exploreShell3d();
            RaisePropertyChanged(() => VectorV1Text);
            RaisePropertyChanged(() => VectorV3Text);
            RaisePropertyChanged(() => ShellTopSurface);
            RaisePropertyChanged(() => HasShellProperties);
            RaisePropertyChanged(() => HasValidShellVectors);
            RaisePropertyChanged(() => HasInvalidShellVectors);
            RaisePropertyChanged(() => HasInvalidShellOrBeamVectors);
            RaisePropertyChanged(() => HasShellBeamProperties);
        }

        /// <summary>
        /// Defines the shell by V1 and a top face instead of V3. The native shell is set before the
        /// Gm top face is swapped, and the new face gets this solid as its parent. A null
        /// topSurface leaves the shell with V1 only.
        /// </summary>
        public void SetShellVectorV1AndTopSurface(CcVectorVxDef modeV1, Nullable<CcVector3d> v1, GmSurface topSurface, CommandStamp stamp)
        {
            if (stamp != null) DataCenter.Instance.GmSolids.Save(this, stamp);
            CcShell3dProperties shellprops = new CcShell3dProperties();
            shellprops.VectorV1Def = modeV1;
            shellprops.VectorV1 = v1.HasValue ? v1.Value : CcVector3d.Unset;
            shellprops.TopSurface = (topSurface != null) ? topSurface.CcSurface : null;

            if (HasBeamProperties)
            {
                CcSolid.RemoveBeam();
            }

            CcSolid.SetShell(shellprops);
            reportErrorIfExists();
            UpdateInvalidRBO();

            if (ShellTopSurface != null) ShellTopSurface.SetParentShellSolid(null, false, stamp);
            ShellTopSurface = topSurface;
            if (ShellTopSurface != null) ShellTopSurface.SetParentShellSolid(this, false, stamp);
            exploreShell3d();
            UpdateLinkIds();
            RaisePropertyChanged(() => VectorV1Text);
            RaisePropertyChanged(() => VectorV3Text);
            RaisePropertyChanged(() => ShellTopSurface);
            RaisePropertyChanged(() => HasShellProperties);
            RaisePropertyChanged(() => HasValidShellVectors);
            RaisePropertyChanged(() => HasInvalidShellVectors);
            RaisePropertyChanged(() => HasInvalidShellOrBeamVectors);
            RaisePropertyChanged(() => HasShellBeamProperties);
            RaisePropertyChanged(() => OrderedSurfacesOfShellOrBeamText);
        }

        /// <summary>
        /// Tests a candidate V1 against the current shell's V3 setting. ShellProperties must exist.
        /// </summary>
        public bool ValidateShellV1(CcVectorVxDef modeV1, Nullable<CcVector3d> v1, out HighlightBOData invalidBOData, out List<CcCoordinateSystem> lcss)
        {
            CcShell3dProperties shellprops = CcSolid.ShellProperties;
            CcVector3d cpyV1 = v1.HasValue ? v1.Value : CcVector3d.Unset;
            CcVector3d cpyV3 = shellprops.VectorV3;

            var tmpshellprops = CcSolid.CreateShell(modeV1, ref cpyV1, shellprops.VectorV3Def, ref cpyV3);
            invalidBOData = tmpshellprops.InvalidBOData;
            lcss = tmpshellprops.LCSs;
            return tmpshellprops.IsValid;
        }

        /// <summary>
        /// Tests a candidate V3 against the current shell's V1 setting. ShellProperties must exist.
        /// </summary>
        public bool ValidateShellV3(CcVectorVxDef modeV3, Nullable<CcVector3d> v3, out HighlightBOData invalidBOData, out List<CcCoordinateSystem> lcss)
        {
            CcShell3dProperties shellprops = CcSolid.ShellProperties;
            CcVector3d cpyV3 = v3.HasValue ? v3.Value : CcVector3d.Unset;
            CcVector3d cpyV1 = shellprops.VectorV1;

            var tmpshellprops = CcSolid.CreateShell(shellprops.VectorV1Def, ref cpyV1, modeV3, ref cpyV3);
            invalidBOData = tmpshellprops.InvalidBOData;
            lcss = tmpshellprops.LCSs;
            return tmpshellprops.IsValid;
        }

        public bool ValidateShellVectors(CcVectorVxDef modeV1, Nullable<CcVector3d> v1, CcVectorVxDef modeV3, Nullable<CcVector3d> v3, out HighlightBOData invalidBOData, out List<CcCoordinateSystem> lcss)
        {
            CcVector3d cpyV1 = v1.HasValue ? v1.Value : CcVector3d.Unset;
            CcVector3d cpyV3 = v3.HasValue ? v3.Value : CcVector3d.Unset;

            var tmpshellprops = CcSolid.CreateShell(modeV1, ref cpyV1, modeV3, ref cpyV3);
            invalidBOData = tmpshellprops.InvalidBOData;
            lcss = tmpshellprops.LCSs;
            return tmpshellprops.IsValid;
        }

        /// <summary>
        /// topSurface must be non-null, since its native surface is read directly.
        /// </summary>
        public bool ValidateShellV1AndTopSurface(CcVectorVxDef modeV1, Nullable<CcVector3d> v1, GmSurface topSurface, out HighlightBOData invalidBOData, out List<CcCoordinateSystem> lcss)
        {
            CcVector3d cpyV1 = v1.HasValue ? v1.Value : CcVector3d.Unset;

            var tmpshellprops = CcSolid.CreateShell(modeV1, ref cpyV1, topSurface.CcSurface);
            invalidBOData = tmpshellprops.InvalidBOData;
            lcss = tmpshellprops.LCSs;
            return tmpshellprops.IsValid;
        }

        /// <summary>
        /// Keeps the current V1 and tests the given top face. A null face is passed on as a null
        /// native surface.
        /// </summary>
        public bool ValidateShellTopSurface(GmSurface topSurface, out HighlightBOData invalidBOData, out List<CcCoordinateSystem> lcss)
        {
            CcShell3dProperties shellprops = CcSolid.ShellProperties;
            CcVector3d cpyV1 = shellprops.VectorV1;

            var tmpshellprops = CcSolid.CreateShell(shellprops.VectorV1Def, ref cpyV1, topSurface?.CcSurface);
            invalidBOData = tmpshellprops.InvalidBOData;
            lcss = tmpshellprops.LCSs;
            return tmpshellprops.IsValid;
        }

        /// <summary>
        /// Shell counterpart of DeleteBeam: removes the native shell, clears the highlight and
        /// LCSs, detaches the top face and empties the ordered list.
        /// </summary>
        public void DeleteShell(CommandStamp stamp)
        {
            CcSolid?.RemoveShell();
            CleanLCSs();
            if (ShellTopSurface != null)
            {
                ShellTopSurface.SetParentShellSolid(null, true, stamp);
                ShellTopSurface = null;
                UpdateLinkIds();
            }
            OrderedSurfacesOfShellOrBeam = null;
            RaisePropertyChanged(() => VectorV1Text);
            RaisePropertyChanged(() => VectorV3Text);
            RaisePropertyChanged(() => ShellTopSurface);
            RaisePropertyChanged(() => HasShellProperties);
            RaisePropertyChanged(() => HasValidShellVectors);
            RaisePropertyChanged(() => HasInvalidShellVectors);
            RaisePropertyChanged(() => HasInvalidShellOrBeamVectors);
            RaisePropertyChanged(() => HasShellBeamProperties);
            RaisePropertyChanged(() => OrderedSurfacesOfShellOrBeamText);
        }

        /// <summary>
        /// Re-applies the current shell properties only for a 3D shell element type. There is no
        /// removal branch, so other types keep their shell.
        /// </summary>
        public void UpdateShellLCSs()
        {
            if (_elementType != null && _elementType.Geometry is GeometryShell3D)
            {
                CcShell3dProperties shellprops = CcSolid.ShellProperties;
                CcSolid.SetShell(shellprops);
            }
            UpdateInvalidRBO();
            RaisePropertyChanged(() => HasShellProperties);
            RaisePropertyChanged(() => HasValidShellVectors);
            RaisePropertyChanged(() => HasInvalidShellVectors);
            RaisePropertyChanged(() => HasInvalidShellOrBeamVectors);
            RaisePropertyChanged(() => HasShellBeamProperties);
        }

        /// <summary>
        /// Clears the highlight object's buffers before dropping it, and empties the LCS list in
        /// place.
        /// </summary>
        public void CleanLCSs()
        {
            InvalidRBO?.Clear();
            InvalidRBO = null;
            LCSs?.Clear();
        }

        /// <summary>
        /// With updateBOData set, the native mesh and buffer data are regenerated first. During
        /// import or deserialization, or when there is no buffer data, RBO is set to null.
        /// Otherwise an existing RBO reuses its buffers and a missing one is created.
        /// </summary>
        public override void CreateRBO(bool updateBOData = false)
        {
            if (updateBOData && CcSolid != null) CcSolid.CreateMeshAndBOData();
            if (RBOData != null && !ActiveState.Importing && !ActiveState.Deserializing)
            {
                if (RBO != null)
                    RBO.CreateBuffersFromBOData(RBOData);
                else
                    RBO = new SolidRBO(RBOData);
            }
            else
            {
                RBO = null;
            }
        }

        /// <summary>
        /// The old highlight is cleared before it is replaced, and it is removed entirely when
        /// there is no invalid data.
        /// </summary>
        public void UpdateInvalidRBO()
        {
            InvalidRBO?.Clear();
            if (InvalidBOData != null)
                InvalidRBO = new HighlightedRBO(InvalidBOData);
            else
                InvalidRBO = null;
        }

        /// <summary>
        /// Either value may be null, so consumers must skip null entries.
        /// </summary>
        public override IEnumerable<RBO> GetAllRBOs()
        {
            yield return RBO;
            yield return InvalidRBO;
        }

        /// <summary>
        /// A dynamic call only previews: the native mesh is duplicated and moved, and the copy is
        /// kept in DynamicMesh and DBOData while the solid stays as it is. A committed call saves
        /// under the stamp first, so the saved state is from before the move. It then translates by
        /// PositionDelta plus TranslationDelta and refreshes the Gm points of outer faces whose
        /// native vertex is not flagged IsModified.
        /// </summary>
        public override void Translate(TranslationParameters parameters)
        {
            if (parameters.IsDynamic)
            {
                CcMesh dynamicMesh = CcSolid.SolidMesh.Duplicate(CcSolid);
                dynamicMesh.Translate(parameters.PositionDelta, parameters.TranslationDelta);
                DynamicMesh = dynamicMesh as CcSolidMesh;
                DBOData = DynamicMesh?.CreateBOData() as SolidBOData;
            }
            else
            {
                if (CanTranslate(parameters))
                {
                    SaveToDataCenter(parameters.Stamp);
                    CcSolid.Translate(parameters.PositionDelta + parameters.TranslationDelta);
                    foreach (var surface in OuterBoundary.Faces)
                    {
                        foreach (var point in surface.OuterBoundary.Vertices.Where(v => !v.CcBrep.IsModified))
                        {
                            point.RefreshLocationFromCcPoint(parameters.Stamp);
                        }
                    }
                    UpdateProperties(false);
                    // Flags the shared bounding box for recomputation after the committed
                    // transform.
                    DataCenter.Instance.NeedToUpdateBoundingBox = true;
                }
            }
        }

        /// <summary>
        /// Same preview/commit split as Translate. The committed call scales about ScaleCenter by
        /// ScaleFactor after saving under the stamp.
        /// </summary>
        public override void Scale(ScalingParameters parameters)
        {
            if (parameters.IsDynamic)
            {
                CcMesh dynamicMesh = CcSolid.SolidMesh.Duplicate(CcSolid);
                dynamicMesh.Scale(parameters.ScaleCenter, parameters.ScaleFactor);
                DynamicMesh = dynamicMesh as CcSolidMesh;
                DBOData = DynamicMesh?.CreateBOData() as SolidBOData;
            }
            else
            {
                if (CanScale(parameters))
                {
                    SaveToDataCenter(parameters.Stamp);
                    CcSolid.Scale(parameters.ScaleCenter, parameters.ScaleFactor);
                    foreach (var surface in OuterBoundary.Faces)
                    {
                        foreach (var point in surface.OuterBoundary.Vertices.Where(v => !v.CcBrep.IsModified))
                        {
                            point.RefreshLocationFromCcPoint(parameters.Stamp);
                        }
                    }
                    UpdateProperties(false);
                    DataCenter.Instance.NeedToUpdateBoundingBox = true;
                }
            }
        }

        /// <summary>
        /// The mesh preview takes the plane, center and angle, while the native solid rotates by
        /// the angle about the plane normal through the center.
        /// </summary>
        public override void Rotate(RotationParameters parameters)
        {
            if (parameters.IsDynamic)
            {
                CcMesh dynamicMesh = CcSolid.SolidMesh.Duplicate(CcSolid);
                dynamicMesh.Rotate(parameters.Arc.Plane, parameters.Arc.Center, parameters.Arc.Angle);
                DynamicMesh = dynamicMesh as CcSolidMesh;
                DBOData = (DynamicMesh != null) ? DynamicMesh.CreateBOData() as SolidBOData : null;
            }
            else
            {
                if (CanRotate(parameters))
                {
                    SaveToDataCenter(parameters.Stamp);
                    CcSolid.Rotate(parameters.Arc.Angle, parameters.Arc.Plane.Normal, parameters.Arc.Center);
                    foreach (var surface in OuterBoundary.Faces)
                    {
                        foreach (var point in surface.OuterBoundary.Vertices.Where(v => !v.CcBrep.IsModified))
                        {
                            point.RefreshLocationFromCcPoint(parameters.Stamp);
                        }
                    }
                    UpdateProperties(false);
                    DataCenter.Instance.NeedToUpdateBoundingBox = true;
                }
            }
        }

        /// <summary>
        /// False outside deserialization. Hole solids are skipped unless their parent is linking
        /// them under ActiveState.LinkingHoleSolids, as DeserializePostLink does.
        /// </summary>
        protected bool CanDeserializeLink()
        {
            if (!ActiveState.Deserializing) return false;
            if (ActiveState.LinkingHoleSolids) return true;
            if (IsHoleSolid) return false;
            return true;
        }

        /// <summary>
        /// Resolves stored ids into references. ShellTopSurface is reset first, so an id that no
        /// longer resolves clears it. The beam faces are assigned only when found and otherwise
        /// keep their previous value.
        /// </summary>
        public override void Link()
        {
            base.Link();

            ShellTopSurface = null;
            if (_shellTopSurfaceLinkId != 0 && _shellTopSurfaceLinkId.TryFindEntity(DataCenter.Instance.GmSurfaces, out GmSurface shellTopSurface))
            {
                ShellTopSurface = shellTopSurface;
            }
            if (_beamFrontSurfaceLinkId != 0 && _beamFrontSurfaceLinkId.TryFindEntity(DataCenter.Instance.GmSurfaces, out GmSurface beamFrontSurface))
            {
                BeamFrontSurface = beamFrontSurface;
            }
            if (_beamTopSurfaceLinkId != 0 && _beamTopSurfaceLinkId.TryFindEntity(DataCenter.Instance.GmSurfaces, out GmSurface beamTopSurface))
            {
                BeamTopSurface = beamTopSurface;
            }

            // Hole and parent links are resolved here only outside deserialization and import.
            // While deserializing, DeserializeHoleSolids and AddHoleSolid set them directly.
            if (!ActiveState.Deserializing && !ActiveState.Importing)
            {
                if (_holeSolidsLinkIds.TryFindEntities(DataCenter.Instance.GmSolids, out List<GmSolid> holeSolids))
                {
                    _holeSolids = holeSolids;
                }
                else
                {
                    _holeSolids = null;
                }
                if (_parentHoleSolidLinkId.TryFindEntity(DataCenter.Instance.GmSolids, out GmSolid parentHoleSolid))
                {
                    _parentHoleSolid = parentHoleSolid;
                }
                else
                {
                    _parentHoleSolid = null;
                }
            }
            // During undo/redo, the native solid is rebound to this object's Id and layer. Its
            // outer faces are replaced with the native surfaces of the Gm faces recorded in
            // _outerSurfacesLinkIds, keeping each index's orientation. The replacement happens
            // only when the counts match, but OuterBoundary is rebuilt whenever the ids resolve.
            if (ActiveState.UndoRedoInProcess && CcGeometry != null)
            {
                CcGeometry.Id = Id;
                SetLayerToCcGeometry();
                if (_outerSurfacesLinkIds.TryFindEntities(DataCenter.Instance.GmSurfaces, out List<GmSurface> surfaces))
                {
                    var outer = CcSolid.SolidBrep.OuterBoundary;
                    if (surfaces.Count == outer.Faces.Count)
                        for (int i = 0; i < outer.Faces.Count; i++)
                            CcSolid.ReplaceOuterBoundaryFace(surfaces[i].CcSurface, i, CcSolid.SolidBrep.OuterBoundary.FacesOrientations[i]);
                    OuterBoundary = new GmSolidBoundary(outer, this);
                }
            }

            RaisePropertyChanged(() => ShellTopSurface);
            RaisePropertyChanged(() => BeamFrontSurface);
            RaisePropertyChanged(() => BeamTopSurface);
            RaisePropertyChanged(() => HoleSolids);
            RaisePropertyChanged(() => ConstructionProcess);
        }

        /// <summary>
        /// Snapshots current references as ids for later Link calls, recursing into outer faces and
        /// hole solids. Shell and beam face ids are read from the native properties and are left as
        /// they were when the matching properties are absent.
        /// </summary>
        public override void UpdateLinkIds()
        {
            if (OuterBoundary != null && OuterBoundary.Faces != null)
            {
                _outerSurfacesLinkIds = OuterBoundary.Faces.Select(s => s.Id).ToArray();
                foreach (GmSurface surface in OuterBoundary.Faces)
                {
                    surface.UpdateLinkIds();
                }
            }

            if (HasHoleSolids)
            {
                _holeSolidsLinkIds = HoleSolids.Select(h => h.Id).ToArray();
                foreach (GmSolid holeSolid in HoleSolids)
                {
                    holeSolid.UpdateLinkIds();
                }
            }
            else
            {
                _holeSolidsLinkIds = null;
            }
            if (HasShellProperties)
            {
                if (CcSolid.ShellProperties != null && CcSolid.ShellProperties.TopSurface != null)
                {
                    _shellTopSurfaceLinkId = CcSolid.ShellProperties.TopSurface.Id;
                }
                else
                {
                    _shellTopSurfaceLinkId = 0;
                }
            }
            if (HasBeamProperties)
            {
                if (CcSolid.BeamProperties.TopSurface != null)
                {
                    _beamTopSurfaceLinkId = CcSolid.BeamProperties.TopSurface.Id;
                }
                else
                {
                    _beamTopSurfaceLinkId = 0;
                }
                if (CcSolid.BeamProperties.FrontSurface != null)
                {
                    _beamFrontSurfaceLinkId = CcSolid.BeamProperties.FrontSurface.Id;
                }
                else
                {
                    _beamFrontSurfaceLinkId = 0;
                }
            }

            base.UpdateLinkIds();
        }

        /// <summary>
        /// Hole solids are written only while a parent's SerializeHoleSolids has raised the flag,
        /// so they appear nested under that parent.
        /// </summary>
        protected bool CanSerialize()
        {
            if (ActiveState.SerializingHoleSolids) return true;
            if (IsHoleSolid) return false;
            return true;
        }

        /// <summary>
        /// Faces are written as ids, not as nested geometry. Shell/beam state is written as HasBeam
        /// or HasShell plus TopologyStatus, the face ids, and the shared BeamShellV1/V3 attributes,
        /// which are read back for whichever kind the flag names. Each vector is written only when
        /// its definition is not None and a value is set.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            base.Serialize(writer);
            if (OuterBoundary != null)
            {
                writer.WriteAttributeString("OuterSurfaces", ConvertHelper.ToStringSeparatedByComma(OuterBoundary.Faces.Select(s => s.Id).ToArray()));
            }
            //write shell beam properties...
            if (HasBeamProperties) writer.WriteAttributeString("HasBeam", true.ToString());
            if (HasBeamProperties) writer.WriteAttributeString("TopologyStatus", CcSolid.BeamProperties.SolidTopologyStatus.ToString());

            if (BeamFrontSurface != null)
            {
                writer.WriteAttributeString("BeamFrontSurface", BeamFrontSurface.Id.ToString());
            }
            if (BeamTopSurface != null)
            {
                writer.WriteAttributeString("BeamTopSurface", BeamTopSurface.Id.ToString());
            }
            if (HasShellProperties) writer.WriteAttributeString("HasShell", true.ToString());
            if (HasShellProperties) writer.WriteAttributeString("TopologyStatus", CcSolid.ShellProperties.SolidTopologyStatus.ToString());

            if (ShellTopSurface != null)
            {
                writer.WriteAttributeString("ShellTopSurface", ShellTopSurface.Id.ToString());
            }
            // Mesh parameter objects are stored by their ids.
            if (_feMeshSizeParams != null)
                writer.WriteAttributeString("MeshSize", _feMeshSizeParams.Id.ToString());
            if (_feMeshTypeParams != null)
                writer.WriteAttributeString("MeshType", _feMeshTypeParams.Id.ToString());
            if (_feMeshAdvancedParams != null)
                writer.WriteAttributeString("MeshAdvanced", _feMeshAdvancedParams.Id.ToString());
            if (_feMeshExtrusionParams != null)
                writer.WriteAttributeString("MeshExtrusion", _feMeshExtrusionParams.Id.ToString());

            SuffixSerialization(writer);

            if (VectorV1Def != CcVectorVxDef.None && VectorV1.HasValue)
            {
                writer.WriteAttributeString("BeamShellV1", ConvertHelper.ToStringSeparatedByComma(new double[] { VectorV1.Value[0], VectorV1.Value[1], VectorV1.Value[2] }));
                writer.WriteAttributeString("BeamShellV1Def", VectorV1Def.ToString());
            }
            if (VectorV3Def != CcVectorVxDef.None && VectorV3.HasValue)
            {
                writer.WriteAttributeString("BeamShellV3", ConvertHelper.ToStringSeparatedByComma(new double[] { VectorV3.Value[0], VectorV3.Value[1], VectorV3.Value[2] }));
                writer.WriteAttributeString("BeamShellV3Def", VectorV3Def.ToString());
            }
        }

        /// <summary>
        /// The flag is raised around the loop so each hole's CanSerialize check passes, then
        /// lowered again.
        /// </summary>
        protected void SerializeHoleSolids(XmlWriter writer)
        {
            if (HasHoleSolids)
            {
                ActiveState.SerializingHoleSolids = true;
                writer.WriteStartElement("HoleSolids");
                foreach (var hSolid in HoleSolids)
                {
                    hSolid.Serialize(writer);
                }
                writer.WriteEndElement();
                ActiveState.SerializingHoleSolids = false;
            }
        }

        /// <summary>
        /// Each child element's name selects a registered solid type; unknown names are reported
        /// and skipped. The static DeserializeFromProject method is found by reflection, with
        /// FlattenHierarchy so an inherited public static also matches. A returned solid is
        /// attached as a hole on both the Gm and native sides, then registered in DataCenter under
        /// its id.
        /// </summary>
        protected void DeserializeHoleSolids(XElement element)
        {
            XElement element2 = element.Element("HoleSolids");
            if (element2 != null)
            {
                foreach (XElement element3 in element2.Elements())
                {
                    // ActiveXElement points to the element being read while each child is
                    // deserialized.
                    ActiveState.ActiveXElement = element3;
                    string name = element3.Name.LocalName;
                    if (!DataCenter.Instance.GmSolids.SerializableItemTypes.TryGetValue(name, out Type serializableObjectType))
                    {
                        RegularMessages.ErrorNotSupportedSerializeElementName(name);
                        continue;
                    }
                    var deserializeMethodInfo = serializableObjectType.GetMethod("DeserializeFromProject", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.FlattenHierarchy);
                    var parameters = new object[] { element3 };
                    GmSolid solid = (GmSolid)deserializeMethodInfo.Invoke(null, parameters);

                    if (solid != null)
                    {
                        AddHoleSolid(solid, true);
                        DataCenter.Instance.GmSolids.Add(solid.Id, solid, true);
                    }
                    ActiveState.ActiveXElement = null;
                }
            }
        }

        /// <summary>
        /// Only records values; nothing is resolved here. Without an OuterSurfaces attribute the
        /// method returns early, so the shell/beam data and hole solids are not read.
        /// </summary>
        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);

            if (!SerializeHelper.TryLoadArrayAttribProperty(element, "OuterSurfaces", out int[] outerSurfIds))
                return;
            _outerSurfacesLinkIds = outerSurfIds;
            // Shell or Beam
            if (SerializeHelper.TryLoadAttribProperty(element, "HasBeam", out bool hasBeam))
            {
                _dAtenaType = CcAtenaType.Beam;
            }
            // If both HasBeam and HasShell are present, the later check leaves Shell.
            if (SerializeHelper.TryLoadAttribProperty(element, "HasShell", out bool hasShell))
            {
                _dAtenaType = CcAtenaType.Shell;
            }
            if (SerializeHelper.TryLoadAttribProperty(element, "TopologyStatus", out CcSolidTopologyStatus topologyStatus))
            {
                _dTopologyStatus = topologyStatus;
            }

            if (SerializeHelper.TryLoadAttribProperty(element, "ShellTopSurface", out int linkId))
            {
                _shellTopSurfaceLinkId = linkId;
            }
            if (SerializeHelper.TryLoadAttribProperty(element, "BeamFrontSurface", out linkId))
            {
                _beamFrontSurfaceLinkId = linkId;
            }
            if (SerializeHelper.TryLoadAttribProperty(element, "BeamTopSurface", out linkId))
            {
                _beamTopSurfaceLinkId = linkId;
            }

            XAttribute attrib;

            attrib = element.Attribute("BeamShellV1");
            // A vector is kept only when it has exactly three components and its definition
            // attribute parses. A wrong count is reported; a missing or unparsable definition
            // drops the vector without a message.
            if (attrib != null && ParserHelper.TryParseArraySeparatedByComma(attrib.Value, out double[] beamshell_v1))
            {
                if (beamshell_v1.Length != 3)
                {
                    RegularMessages.ErrorWrongNumberOfParameters("BeamShellV1", beamshell_v1.Length, 3);
                }
                else
                {
                    attrib = element.Attribute("BeamShellV1Def");
                    if (attrib != null && ParserHelper.TryParse(attrib.Value, out CcVectorVxDef ccVectorVxDef))
                    {
                        _dShellBeamV1 = new CcVector3d(beamshell_v1[0], beamshell_v1[1], beamshell_v1[2]);
                        _dShellBeamV1Def = ccVectorVxDef;
                    }
                }
            }

            attrib = element.Attribute("BeamShellV3");
            if (attrib != null && ParserHelper.TryParseArraySeparatedByComma(attrib.Value, out double[] beamshell_v3))
            {
                if (beamshell_v3.Length != 3)
                {
                    RegularMessages.ErrorWrongNumberOfParameters("BeamShellV3", beamshell_v3.Length, 3);
                }
                else
                {
                    attrib = element.Attribute("BeamShellV3Def");
                    if (attrib != null && ParserHelper.TryParse(attrib.Value, out CcVectorVxDef ccVectorVxDef))
                    {
                        _dShellBeamV3 = new CcVector3d(beamshell_v3[0], beamshell_v3[1], beamshell_v3[2]);
                        _dShellBeamV3Def = ccVectorVxDef;
                    }
                }
            }
            DeserializeHoleSolids(element);
        }

        /// <summary>
        /// Completes loading once the native solid exists. It binds the native Id, rebuilds
        /// OuterBoundary, links the hole solids and cuts them, then rebuilds the shell or beam
        /// properties from the deserialized fields. Nothing happens when CcSolid is null.
        /// </summary>
        protected void DeserializePostLink()
        {
            if (CcSolid != null)
            {
                CcGeometry.Id = Id;
                OuterBoundary = new GmSolidBoundary(CcSolid.SolidBrep.OuterBoundary, this);
                if(HasHoleSolids)
                {
                    // The flag lets each hole's CanDeserializeLink pass during its Link. The
                    // native holes are created only after all of them are linked.
                    ActiveState.LinkingHoleSolids = true;
                    foreach(var holeSolid in HoleSolids)
                    {
                        holeSolid.Link();
                    }
                    ActiveState.LinkingHoleSolids = false;
                    CcSolid.TryCreateHole(HoleSolids.Select(s => s.CcSolid));
                }

                LinkAmSelection();

                // Shell or Beam
                if (_dAtenaType == CcAtenaType.Shell)
                {
                    // The top face is attached only when its id is positive and found. Then the
                    // shell is set, errors are reported, faces are explored and the highlight is
                    // built, in that order.
                    CcShell3dProperties shellProps = new CcShell3dProperties();
                    shellProps.SolidTopologyStatus = _dTopologyStatus;

                    shellProps.VectorV1Def = _dShellBeamV1Def;
                    shellProps.VectorV1 = _dShellBeamV1.HasValue ? _dShellBeamV1.Value : CcVector3d.Unset;
                    shellProps.VectorV3Def = _dShellBeamV3Def;
                    shellProps.VectorV3 = _dShellBeamV3.HasValue ? _dShellBeamV3.Value : CcVector3d.Unset;

                    if (_shellTopSurfaceLinkId > 0 && _shellTopSurfaceLinkId.TryFindEntity(DataCenter.Instance.GmSurfaces, out GmSurface surface))
                    {
                        shellProps.TopSurface = surface.CcSurface;
                        surface.SetParentShellSolid(this, false, null);
                    }
                    CcSolid.SetShell(shellProps);
                    reportErrorIfExists();
                    exploreShell3d();
                    UpdateInvalidRBO();
                }
                else if (_dAtenaType == CcAtenaType.Beam)
                {
                    // Mirrors the shell branch, attaching the beam's top and front faces found by
                    // id.
                    CcBeam3dProperties beamprops = new CcBeam3dProperties();
                    beamprops.SolidTopologyStatus = _dTopologyStatus;

                    beamprops.VectorV1Def = _dShellBeamV1Def;
                    beamprops.VectorV1 = _dShellBeamV1.HasValue ? _dShellBeamV1.Value : CcVector3d.Unset;
                    beamprops.VectorV3Def = _dShellBeamV3Def;
                    beamprops.VectorV3 = _dShellBeamV3.HasValue ? _dShellBeamV3.Value : CcVector3d.Unset;

                    GmSurface gmSurf;
                    if (_beamTopSurfaceLinkId > 0 && _beamTopSurfaceLinkId.TryFindEntity(DataCenter.Instance.GmSurfaces, out gmSurf))
                    {
                        beamprops.TopSurface = gmSurf.CcSurface;
                        gmSurf.SetParentBeamSolid(this, null);
                    }
                    if (_beamFrontSurfaceLinkId > 0 && _beamFrontSurfaceLinkId.TryFindEntity(DataCenter.Instance.GmSurfaces, out gmSurf))
                    {
                        beamprops.FrontSurface = gmSurf.CcSurface;
                        gmSurf.SetParentBeamSolid(this, null);
                    }
                    CcSolid.SetBeam(beamprops);
                    reportErrorIfExists();
                    exploreBeam3d();
                    UpdateInvalidRBO();
                }
            }
        }

        /// <summary>
        /// Maps the face's T3d type to an extrude keyword followed by its id, with a leading space
        /// for appending. Any other type gives an empty string.
        /// </summary>
        protected string T3dFaceString(CcSurface surface)
        {
            switch (surface.T3dFaceType)
            {
                case T3dFaceType.Surface:
                    return " extrude surface " + surface.Id.ToString();
                case T3dFaceType.Patch:
                    return " extrude patch " + surface.Id.ToString();
                case T3dFaceType.Shell:
                    return " extrude shell " + surface.Id.ToString();
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Only solids with a BEType element type, or holes whose parent has one, produce output;
        /// the first guard lets a hole without its own element type through to the parent check.
        /// The text runs: region, extrusion keywords, extrusion parameters, four element groups,
        /// the beam or shell LCS, mesh type, then mesh size.
        /// </summary>
        public override string T3dString(bool useParams)
        {
            //only solid in block element can be extruded
            if (ElementType == null && !IsHoleSolid) return string.Empty;
            if (ElementType is BEType || (IsHoleSolid && ParentHoleSolid.ElementType is BEType))
            {
                StringBuilder sb = new StringBuilder();

                sb.Append(CcSolid.T3dRegion());

                //Shell or beam - extrusion can not be defined
                if (!CcSolid.IsBeam && !CcSolid.IsShell && _feMeshExtrusionParams != null)
                {
                    // Extrusion keywords are written only for solids that are neither beam nor
                    // shell. Automatic writes a bare extrude, SurfaceId looks the face up in
                    // DataCenter, and SurfaceNumber picks an outer face by its 1-based position.
                    FEMeshExtrusionSolidParams eParams = _feMeshExtrusionParams as FEMeshExtrusionSolidParams;
                    if (eParams.ExtrusionDefinition == FEMeshExtrusionDefinition.Automatic)
                    {
                        sb.Append(" extrude");
                    }
                    else if (eParams.ExtrusionDefinition == FEMeshExtrusionDefinition.SurfaceId)
                    {
                        GmSurface esurf = DataCenter.Instance.GmSurfaces.Where(s => s.Id == eParams.ExtrudeSurfaceId).FirstOrDefault();
                        if (esurf == null)
                        {
                            RegularMessages.ErrorNotFoundEntity(typeof(GmSurface).GetClassDisplayString(), eParams.ExtrudeSurfaceId);
                        }
                        else
                        {
                            sb.Append(T3dFaceString(esurf.CcSurface));
                        }
                    }
                    else if (eParams.ExtrusionDefinition == FEMeshExtrusionDefinition.SurfaceNumber)
                    {
                        // Valid numbers run from 1 to the face count. For example, 3 on a six-face
                        // solid picks index 2, while 0 or 7 is reported and nothing is appended.
                        if (eParams.ExtrudeSurfaceNumber < 1 || eParams.ExtrudeSurfaceNumber > OuterBoundary.Faces.Count)
                        {
                            RegularMessages.ErrorIndexIsOutOfRange("Extrude surface number", eParams.ExtrudeSurfaceNumber, 1, OuterBoundary.Faces.Count);
                        }
                        else
                        {
                            int i = eParams.ExtrudeSurfaceNumber - 1;
                            GmSurface surface = OuterBoundary.Faces[i];
                            sb.Append(T3dFaceString(surface.CcSurface));
                        }
                    }
                }
                if (_feMeshExtrusionParams != null)
                {
                    sb.Append(_feMeshExtrusionParams.T3dString(FeMeshFilter.None));
                }

                // Four consecutive group ids follow a base of ElementGeometryId times the type's
                // multiplier. For example, geometry id 2 with multiplier 10 gives 21 22 23 24.
                int solidElemGroupId = ElementGeometryId * ElementType.GroupIdMultiplier;
                sb.AppendFormat(" elemgroup {0} {1} {2} {3}", solidElemGroupId + 1, solidElemGroupId + 2, solidElemGroupId + 3, solidElemGroupId + 4);

                //Shell or Beam
                if (CcSolid.IsBeam && CcSolid.BeamProperties.T3dLCS != null)
                {
                    // The beam LCS is used when the solid is a beam; the shell LCS is used only
                    // otherwise.
                    sb.Append(CcSolid.BeamProperties.T3dLCS.T3dLCSString());
                }
                //Shell or Beam
                else if (CcSolid.IsShell && CcSolid.ShellProperties.T3dLCS != null)
                {
                    sb.Append(CcSolid.ShellProperties.T3dLCS.T3dLCSString());
                }

                if (_feMeshTypeParams != null)
                {
                    sb.Append(_feMeshTypeParams.T3dString(FeMeshFilter.None));
                }

                if (_feMeshSizeParams != null)
                {
                    sb.Append(_feMeshSizeParams.T3dString(FeMeshFilter.None));
                }

                return sb.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// The prefix depends on whether a node or an element selection is asked for, followed by
        /// this solid's id.
        /// </summary>
        public override string T3dSelectionName(bool isNode, bool isReinf)
        {
            if (isNode)
            {
                return "$N$R" + _id.ToString();
            }
            else
            {
                return "$E$R" + _id.ToString();
            }
        }
        #endregion
    }
}
