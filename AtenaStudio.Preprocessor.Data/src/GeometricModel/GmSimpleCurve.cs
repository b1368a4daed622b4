/*
 * Wraps one curve from the Cc geometry layer as a model object and keeps its links to parent
 * surfaces, a 2D interface, a compound curve and a spring type in two forms: live references and
 * integer link ids. UpdateLinkIds copies the references into the ids. DeserializeFrom and the
 * WithLinkIds clone fill only the ids, and Link turns them back into references, so Link must run
 * after the referenced objects are in DataCenter. Most mutators save the curve under a
 * CommandStamp, change the model and Cc layers, then refresh ids and raise change notifications.
 * Beam properties on the Cc curve drive LCS data and the per-material render objects that
 * SetupBeamBODataAndRBOs builds.
 */
using CALMENO.GeometryLibrary;
using AtenaStudio.Common;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
    /// <summary>
    /// Base for the concrete single-curve types that Create returns. Each link field has a matching
    /// LinkId field. The reference is authoritative while editing, and the id is authoritative
    /// between serialization or cloning and the next Link call.
    /// </summary>
    [ClassDisplayString("Simple curve")]
    public abstract class GmSimpleCurve : GmCurve, IHasLCSs
    {
        /// <summary>
        /// Also mirrored into CcSimpleCurve.ParentInterface by SetParentInterface, and by Link
        /// during undo/redo, so the model and Cc layers name the same interface.
        /// </summary>
        protected GmInterface2d _parentInterface;

        protected GmCompoundCurve _parentCompoundCurve;
        protected SpringCurveType _springType;

        /// <summary>
        /// Ids used when references are not yet resolved. An id of 0 means "no link", matching what
        /// UpdateLinkIds and the clone constructor write for a null reference.
        /// </summary>
        protected int[] _parentSurfaceLinkIds;
        protected int _parentInterfaceLinkId;
        protected int _springTypeLinkId;
        protected int _parentCompoundCurveLinkId;

        /// <summary>
        /// Beam values read by DeserializeFrom and held until DeserializePostLink applies them to
        /// the Cc curve. _dBeamV3 stays null unless a three-component BeamV3 attribute with a
        /// parsable BeamV3Def was read.
        /// </summary>
        private CcVectorVxDef _dBeamV3Def;
        private CcVector3d? _dBeamV3;

        /// <summary>
        /// Defaults to false, so when the attribute is absent DeserializePostLink still writes
        /// false onto the beam properties.
        /// </summary>
        private bool _dOrientationReversed;

        /// <summary>
        /// Static, so one subscription hears every curve; the sender is the curve. It is raised by
        /// the IsShownLCSs setter on change, and also by SetBeam and SetBeamVectorV1Direction even
        /// when IsShownLCSs itself does not change.
        /// </summary>
        public static event EventHandler IsShownLCSsChanged;

        /// <summary>
        /// Raised by SetParentCompoundCurve only once the curve has a positive Id.
        /// </summary>
        public static event EventHandler IsVisibleInCollectionChanged;

        /// <summary>
        /// Factory that picks the model subclass from CurveType, e.g. CcCurveType.Circle yields a
        /// GmCircleCurve. It returns null for a null or invalid curve and for Unknown or any
        /// unlisted type. Each cast expects the runtime type to match CurveType.
        /// </summary>
        public static GmSimpleCurve Create(CcSimpleCurve curve, string name = null, CommandStamp stamp = null, bool convertBrep = false)
        {
            if (curve == null || !curve.IsValid) return null;

            switch (curve.CurveType)
            {
                case CcCurveType.Line:
                    return new GmLineCurve(curve as CcLineCurve, name, stamp, convertBrep);
                case CcCurveType.Circle:
                    return new GmCircleCurve(curve as CcCircleCurve, name, stamp, convertBrep);
                case CcCurveType.CircularArc:
                    return new GmCircularArcCurve(curve as CcCircularArcCurve, name, stamp, convertBrep);
                case CcCurveType.Ellipse:
                    return new GmEllipseCurve(curve as CcEllipseCurve, name, stamp, convertBrep);
                case CcCurveType.EllipticArc:
                    return new GmEllipticArcCurve(curve as CcEllipticArcCurve, name, stamp, convertBrep);
                case CcCurveType.NurbsCurve:
                    return new GmNurbsCurve(curve as CcNurbsCurve, name, stamp, convertBrep);
                case CcCurveType.Unknown:
                default:
                    return null;
            }
        }

        /// <summary>
        /// A set, so adding the same surface twice keeps one entry. It is replaced wholesale by
        /// Link and by the WithLinks clone, which is why it is not readonly.
        /// </summary>
        [SuppressMessage("Style",
                         "IDE0044:Add readonly modifier",
                         Justification = "<Pending>")]
        private HashSet<GmSurface> _parentSurfaces = new HashSet<GmSurface>();

        /// <summary>
        /// Leaves all links empty and every link id at 0.
        /// </summary>
        protected GmSimpleCurve() : base() { }

        protected GmSimpleCurve(CcSimpleCurve curve, string name = null, CommandStamp stamp = null, bool convertBrep = false) :
            base(curve, name, stamp, convertBrep) { }

        /// <summary>
        /// Clone constructor. Link state is copied according to cloneType; any other clone type
        /// leaves this curve with no parent, interface, compound curve or spring type.
        /// </summary>
        protected GmSimpleCurve(GmSimpleCurve curve, CloneTypes cloneType) :
            base(curve, cloneType)
        {
            // A new dictionary holding the same SurfaceRBO instances as the source, so clearing
            // the values on either object affects both.
            BeamRBOs = curve.BeamRBOs != null ? new Dictionary<Materials.Material, SurfaceRBO>(curve.BeamRBOs) : null;

            // WithLinkIds keeps only the ids, which Link() resolves later. WithLinks shares the
            // same parent objects directly.
            if (cloneType == CloneTypes.WithLinkIds)
            {
                // Same shape as UpdateLinkIds: surface ids, plus 0 for each absent single link.
                _parentSurfaceLinkIds = curve.ParentSurfaces.Select(s => s.Id).ToArray();

                _springTypeLinkId = curve.SpringType != null ? curve.SpringType.Id : 0;
                _parentInterfaceLinkId = curve.ParentInterface != null ? curve.ParentInterface.Id : 0;
                _parentCompoundCurveLinkId = curve.ParentCompoundCurve != null ? curve.ParentCompoundCurve.Id : 0;
            }
            else if (cloneType == CloneTypes.WithLinks)
            {
                // A new set, so later add or remove calls on the clone do not change the source's
                // membership, though the surface objects themselves are shared.
                _parentSurfaces = new HashSet<GmSurface>(curve.ParentSurfaces);

                _springType = curve.SpringType;
                _parentInterface = curve.ParentInterface;
                _parentCompoundCurve = curve.ParentCompoundCurve;
            }
        }

        /// <summary>
        /// False when there is no Cc curve; otherwise the Cc curve's own edge flag decides.
        /// </summary>
        public virtual bool IsEdge => CcSimpleCurve != null && CcSimpleCurve.IsEdge;
        public IEnumerable<GmSurface> ParentSurfaces => _parentSurfaces;
        public GmInterface2d ParentInterface => _parentInterface;
        public GmCompoundCurve ParentCompoundCurve => _parentCompoundCurve;
        public SpringCurveType SpringType => _springType;
        /// <summary>
        /// One render object per material. It is filled by SetupBeamBODataAndRBOs, set to null by
        /// CleanBeamRBOs, and stays null when the curve has no usable beam geometry.
        /// </summary>
        public Dictionary<Materials.Material, SurfaceRBO> BeamRBOs { get; private set; }

        private bool _isShownLCSs = true;
        /// <summary>
        /// The static event fires only when SetProperty reports a change, so assigning the current
        /// value raises nothing.
        /// </summary>
        public bool IsShownLCSs
        {
            get => _isShownLCSs;
            set
            {
                if (SetProperty(ref _isShownLCSs, value))
                    IsShownLCSsChanged?.Invoke(this, null);
            }
        }

        private bool _isSelectedLCSs = false;
        public bool IsSelectedLCSs
        {
            get => _isSelectedLCSs;
            set => SetProperty(ref _isSelectedLCSs, value);
        }

        private bool _isFocusedLCSs = false;
        public bool IsFocusedLCSs
        {
            get => _isFocusedLCSs;
            set => SetProperty(ref _isFocusedLCSs, value);
        }

        public bool HasBeamProperties => CcSimpleCurve != null && CcSimpleCurve.BeamProperties != null;

        /// <summary>
        /// Null, not empty, when the curve has no beam properties.
        /// </summary>
        public List<CcCoordinateSystem> LCSs => HasBeamProperties ? CcSimpleCurve.BeamProperties.LCSs : null;

        public HighlightBOData InvalidBOData => HasBeamProperties ? CcSimpleCurve.BeamProperties.InvalidBOData : null;

        /// <summary>
        /// True only when beam properties exist and their V3 vector is set. A beam whose V3 is
        /// Unset reports false, and Serialize then skips the V3 attributes.
        /// </summary>
        public bool HasBeamVector => HasBeamProperties && CcSimpleCurve.BeamProperties.VectorV3 != CcVector3d.Unset;

        /// <summary>
        /// True for a curve with no beam properties, so non-beams count as valid.
        /// HasInvalidBeamVector is its exact negation.
        /// </summary>
        public bool HasValidBeamVector => !HasBeamProperties || CcSimpleCurve.BeamProperties.IsValid;

        public bool HasInvalidBeamVector => HasBeamProperties && !CcSimpleCurve.BeamProperties.IsValid;

        public override bool HasInvalidShellOrBeamVectors => HasInvalidBeamVector;

        public CcVector3d BeamVectorV3 => HasBeamProperties ? CcSimpleCurve.BeamProperties.VectorV3 : CcVector3d.Unset;

        public CcVectorVxDef BeamVectorV3Def => HasBeamProperties ? CcSimpleCurve.BeamProperties.VectorV3Def : CcVectorVxDef.None;

        /// <summary>
        /// The three components joined by ConvertHelper, or an empty string when V3 is Unset, which
        /// includes the case of no beam properties.
        /// </summary>
        public string BeamVectorV3Text => BeamVectorV3 != CcVector3d.Unset ? ConvertHelper.ToStringSeparatedByComma(new[] { BeamVectorV3[0], BeamVectorV3[1], BeamVectorV3[2] }) : string.Empty;

        /// <summary>
        /// The SurfaceBOData of every generated section solid's faces, grouped by material. It is
        /// rebuilt from scratch on each SetupBeamBODataAndRBOs call.
        /// </summary>
        public Dictionary<Materials.Material, List<SurfaceBOData>> BeamBOData { get; private set; }

        /// <summary>
        /// Highlighted BOData for beam vector plane.
        /// </summary>
        public HighlightedRBO InvalidBeamRBO { get; protected set; }

        /// <summary>
        /// The previous type is read before the base call, so the comparison sees the value held on
        /// entry. When the type or its geometry changes, a GeometryBeam1D geometry seeds a new beam
        /// whose V3 comes from LocalAxisZ with definition ElementType. Any other type, or null,
        /// removes the beam. Assigning the same type again leaves the beam untouched.
        /// </summary>
        public override void SetElementType(ElementType elementType, bool removePreviousCrossLink, bool createNewCrossLink, CommandStamp stamp = null)
        {
            ElementType previousElementType = _elementType;
            base.SetElementType(elementType, removePreviousCrossLink, createNewCrossLink, stamp);

            if (previousElementType != elementType ||
               (previousElementType != null && elementType != null && previousElementType.Geometry != elementType.Geometry))
            {
                if (elementType != null && elementType.Geometry is GeometryBeam1D)
                    SetBeam(CcVectorVxDef.ElementType, (elementType.Geometry as GeometryBeam1D).LocalAxisZ);
                else
                    DeleteBeam();
            }
        }

        /// <summary>
        /// Adds the parent interface, the parent compound curve and the parent surfaces to the
        /// group, then recurses through each surface. A hole surface is not added itself, but its
        /// own parents are still collected through the recursive call.
        /// </summary>
        public override void GetHigherGeometry(ref GeometryGroup group)
        {
            if (ParentInterface != null)
                group.Interfaces2d.Add(ParentInterface);

            if (ParentCompoundCurve != null)
                group.Curves.Add(ParentCompoundCurve);

            foreach (GmSurface parentSurface in ParentSurfaces)
            {
                if (!parentSurface.IsHoleSurface)
                    group.Surfaces.Add(parentSurface);

                parentSurface.GetHigherGeometry(ref group);
            }
        }

        /// <summary>
        /// Rebuilds the model-level links from the Cc curve. The base call passes false so that
        /// link ids are refreshed once, at the end, after every link here is set. The compound
        /// curve and spring type links are not touched.
        /// </summary>
        public override void LoadLinksFromCcGeometry(CommandStamp stamp = null, bool needToUpdateLinkIds = true)
        {
            base.LoadLinksFromCcGeometry(stamp, false);

            _parentInterface = null;
            var ccSimpleCurve = CcCurve as CcSimpleCurve;
            // The lookup runs only for a positive id; an id of zero or less leaves the interface
            // null without stopping the debugger.
            if (ccSimpleCurve != null && ccSimpleCurve.ParentInterface != null && ccSimpleCurve.ParentInterface.Id > 0)
            {
                if (FindHelper.TryFindEntity<GmInterface2d>(ccSimpleCurve.ParentInterface.Id,
                                                DataCenter.Instance.GmInterfaces2d,
                                                out var parentInterface))
                {
                    _parentInterface = parentInterface;
                }
                else
                {
                    // A parent interface id with no matching entity stops in an attached debugger.
                    // _parentInterface stays null.
                    if (Debugger.IsAttached)
                        Debugger.Break();
                }
            }

            // The set is rebuilt from the Cc parents. Parents with negative ids, and ids not found
            // among the GmSurfaces, are skipped without any message.
            _parentSurfaces.Clear();

            if (CcCurve.Parents != null)
            {
                foreach (CcGeometryBase parent in CcCurve.Parents.Where(p => p.Id >= 0))
                {
                    if (FindHelper.TryFindEntity<GmSurface>(parent.Id,
                                                DataCenter.Instance.GmSurfaces,
                                                out var surface))
                    {
                        _parentSurfaces.Add(surface);
                    }
                }
            }

            // A curve whose Cc curve is T3d-virtual is locked, and any other curve is unlocked.
            IsLocked = CcCurve.IsT3dVirtual;

            if (needToUpdateLinkIds)
                UpdateLinkIds();

            RaisePropertyChanged(() => ParentSurfaces);
            RaisePropertyChanged(() => ParentInterface);
        }

        /// <summary>
        /// Returns null, not an empty sequence, when there are no parent surfaces. Otherwise a free
        /// surface counts as its own top parent, and a surface inside solids contributes those
        /// solids. Distinct collapses a solid shared by several surfaces, e.g. two faces of one box
        /// yield that box once.
        /// </summary>
        public override IEnumerable<GmObject> GetHighestGeometryParents()
        {
            if (_parentSurfaces.Count == 0) return null;

            List<GmObject> highestParents = new List<GmObject>();
            foreach (var parent in _parentSurfaces)
            {
                if (parent.ParentSolids.Count() == 0)
                    highestParents.Add(parent);
                else
                    highestParents.AddRange(parent.ParentSolids);
            }

            return highestParents.Distinct();
        }

        /// <summary>
        /// Saves the curve for undo first, then reverses the Cc curve. After reversal the Cc start
        /// and end vertices have swapped, so the endpoints are looked up again by vertex id. If
        /// either lookup fails, false is returned with the Cc curve already reversed and
        /// _startPoint and _endPoint unchanged.
        /// </summary>
        public override bool Reverse(CommandStamp stamp = null)
        {
            if (stamp != null)
                DataCenter.Instance.GmCurves.Save(this, stamp);

            CcSimpleCurve.Reverse();

            if (!FindHelper.TryFindEntity<GmPoint>(CcCurve.VertexAtStart.Id,
                                       DataCenter.Instance.GmPoints,
                                       out var startpt))
            {
                return false;
            }

            if (!FindHelper.TryFindEntity<GmPoint>(CcCurve.VertexAtEnd.Id,
                                       DataCenter.Instance.GmPoints,
                                       out var endpt))
            {
                return false;
            }

            _startPoint = startpt;
            _endPoint = endpt;

            // Each parent surface reloads its links first. The solids are gathered across all
            // surfaces and de-duplicated, so a solid shared by two surfaces reloads only once.
            List<GmSolid> solids = new List<GmSolid>();
            foreach (GmSurface parentSurface in ParentSurfaces)
            {
                parentSurface.LoadLinksFromCcGeometry(stamp);

                solids.AddRange(parentSurface.ParentSolids);
            }

            foreach (GmSolid parentSolid in solids.Distinct())
            {
                parentSolid.LoadLinksFromCcGeometry(stamp);
            }

            // Moving endpoints can change which curves meet, so the interfaces that depend on them
            // are revalidated.
            UpdateIsValidOfDependentInterfaces();

            // Only beam element types have beam data that depends on curve direction. The LCSs,
            // the invalid highlight and the section solids are all rebuilt, and the flags are
            // re-announced.
            if (_elementType != null && _elementType.Geometry is GeometryBeam1D)
            {
                CcSimpleCurve.SetBeam(CcSimpleCurve.BeamProperties); //Update beam vector axis
                UpdateBeamInvalidRBO();
                SetupBeamBODataAndRBOs();
                RaisePropertyChanged(() => HasBeamVector);
                RaisePropertyChanged(() => HasValidBeamVector);
                RaisePropertyChanged(() => HasInvalidBeamVector);
            }

            RaisePropertyChanged(() => StartPoint);
            RaisePropertyChanged(() => EndPoint);

            return true;
        }

        /// <summary>
        /// Vola sa po každej zmene pozicie krajných bodov samostatných krviek, takže sa musia zaktualizovat interfejsy,
        /// v ktorých sa vyskytuju ako prvý, druhý, posledná alebo prva krivka.
        /// </summary>
        public void UpdateIsValidOfDependentInterfaces()
        {
            if (ParentInterface != null)
            {
                ParentInterface.UpdateIsValid();
            }

            foreach (var parentSurface in ParentSurfaces)
            {
                //Interfaces, dependent on boundary curves of surface
                foreach (GmSimpleCurve edge in parentSurface.OuterBoundary.Edges)
                {
                    if (edge.ParentInterface != null)
                    {
                        edge.ParentInterface.UpdateIsValid();
                    }

                    foreach (GmSurface edgeParentSrf in edge.ParentSurfaces)
                    {
                        if (edgeParentSrf.ParentInterface != null)
                        {
                            edgeParentSrf.ParentInterface.UpdateIsValid();
                        }
                    }
                }

                //Interfaces, dependent on start and end points of surface boundary curves, which are not owned by that surface
                foreach (GmPoint vertex in parentSurface.OuterBoundary.Vertices)
                {
                    foreach (var simpleCurve in vertex.ParentCurves.OfType<GmSimpleCurve>())
                    {
                        if (simpleCurve.ParentInterface != null)
                        {
                            simpleCurve.ParentInterface.UpdateIsValid();
                        }

                        foreach (GmSurface srfParent in simpleCurve.ParentSurfaces)
                        {
                            if (srfParent.ParentInterface != null)
                            {
                                srfParent.ParentInterface.UpdateIsValid();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the model set and the Cc parent list in step. The order is: save for undo, change
        /// both layers, notify, then refresh link ids so a later Link call restores the same set. A
        /// surface already present stays as one entry in the set.
        /// </summary>
        public void AddParentSurface(GmSurface surface, CommandStamp stamp = null)
        {
            if (stamp != null)
                DataCenter.Instance.GmCurves.Save(this, stamp);

            _parentSurfaces.Add(surface);
            CcGeometry.AddParent(surface.CcSurface);

            RaisePropertyChanged(() => ParentSurfaces);

            UpdateLinkIds();
        }

        /// <summary>
        /// Batch form of AddParentSurface: one undo save, one notification and one id refresh cover
        /// the whole sequence.
        /// </summary>
        public void AddParentSurfaces(IEnumerable<GmSurface> parentSurfaces, CommandStamp stamp = null)
        {
            if (stamp != null)
                DataCenter.Instance.GmCurves.Save(this, stamp);

            foreach (GmSurface surface in parentSurfaces)
            {
                _parentSurfaces.Add(surface);
                CcGeometry.AddParent(surface.CcSurface);
            }

            RaisePropertyChanged(() => ParentSurfaces);
            UpdateLinkIds();
        }

        /// <summary>
        /// Mirror of AddParentSurface. Removing a surface that is not a parent leaves the set as it
        /// was.
        /// </summary>
        public void RemoveParentSurface(GmSurface surface, CommandStamp stamp = null)
        {
            if (stamp != null)
                DataCenter.Instance.GmCurves.Save(this, stamp);

            _parentSurfaces.Remove(surface);
            CcGeometry.RemoveParent(surface.CcSurface);

            RaisePropertyChanged(() => ParentSurfaces);
            UpdateLinkIds();
        }

        /// <summary>
        /// Batch form of RemoveParentSurface, with one save, one notification and one id refresh.
        /// </summary>
        public void RemoveParentSurfaces(IEnumerable<GmSurface> parentSurfaces, CommandStamp stamp = null)
        {
            if (stamp != null)
                DataCenter.Instance.GmCurves.Save(this, stamp);

            foreach (GmSurface surface in parentSurfaces)
            {
                _parentSurfaces.Remove(surface);
                CcGeometry.RemoveParent(surface.CcSurface);
            }

            RaisePropertyChanged(() => ParentSurfaces);
            UpdateLinkIds();
        }

        /// <summary>
        /// With crossLink, this curve leaves its slot in the old interface and takes the same slot
        /// in the new one. Example: as the second curve of A, switching to B clears A's second
        /// curve and makes this B's second curve. With no old interface the first slot is used.
        /// Without crossLink, only this curve's side of the link changes.
        /// </summary>
        public void SetParentInterface(GmInterface2d parentInterface, bool crossLink, CommandStamp stamp = null)
        {
            if (stamp != null)
                DataCenter.Instance.GmCurves.Save(this, stamp);

            bool isOldFirstCurve = true;
            if (crossLink && _parentInterface != null)
            {
                // Anything other than being the first curve is treated as being the second curve.
                if (_parentInterface.FirstCurve == this)
                {
                    _parentInterface.SetFirstCurve(null, false, stamp);
                }
                else
                {
                    _parentInterface.SetSecondCurve(null, false, stamp);
                    isOldFirstCurve = false;
                }
            }

            _parentInterface = parentInterface;

            // Keeps the Cc curve's interface reference in step with the model link.
            if (ParentInterface != null)
            {
                CcSimpleCurve.ParentInterface = parentInterface.CcInterface2d;
            }
            else if (CcSimpleCurve != null)
            {
                CcSimpleCurve.ParentInterface = null;
            }

            if (crossLink && _parentInterface != null)
            {
                if (isOldFirstCurve)
                {
                    _parentInterface.SetFirstCurve(this, false, stamp);
                }
                else
                {
                    _parentInterface.SetSecondCurve(this, false, stamp);
                }
            }

            RaisePropertyChanged(nameof(ParentInterface));

            UpdateLinkIds();
        }

        /// <summary>
        /// Writes the link id directly rather than calling UpdateLinkIds, and hides the curve from
        /// the collection while it belongs to a compound curve. No reference is added on the
        /// compound curve's side.
        /// </summary>
        public void SetParentCompoundCurve(GmCompoundCurve compoundCurve, CommandStamp stamp = null)
        {
            if (stamp != null)
                DataCenter.Instance.GmCurves.Save(this, stamp);

            _parentCompoundCurve = compoundCurve;
            _parentCompoundCurveLinkId = _parentCompoundCurve != null ? _parentCompoundCurve.Id : 0;
            IsVisibleInCollection = _parentCompoundCurve == null;

            if (Id > 0) //At the start of the project, there is no object in the datacentre
            {
                RaisePropertyChanged(() => ParentCompoundCurve);
                IsVisibleInCollectionChanged?.Invoke(this, null);
            }
        }

        /// <summary>
        /// Besides the base links, drops the spring type and removes this curve from that type's
        /// object list, without attaching anything new.
        /// </summary>
        public override void ClearAllNonGeometryLinks(CommandStamp stamp)
        {
            base.ClearAllNonGeometryLinks(stamp);

            if (SpringType != null)
                SetSpringType(null, true, false, stamp);
        }

        /// <summary>
        /// Moves the spring type from the other curve: this curve attaches first, then the source
        /// detaches. Afterwards only this curve is linked to the type.
        /// </summary>
        public override void TakeAllNonGeometryLinks(GmObject geometry, CommandStamp stamp)
        {
            base.TakeAllNonGeometryLinks(geometry, stamp);

            if (geometry is GmSimpleCurve)
            {
                GmSimpleCurve curve = geometry as GmSimpleCurve;

                if (curve.SpringType != null)
                {
                    SetSpringType(curve.SpringType, true, true, stamp);
                    curve.SetSpringType(null, true, false, stamp);
                }
            }
        }

        /// <summary>
        /// Copies the spring type only when the FEMeshParams flag is set, and only to receivers
        /// that are simple curves. Each receiver drops its previous spring type, and the source
        /// keeps its own.
        /// </summary>
        public override void CopyAllNonGeometryLinks(List<GmObject> geometryToRecieve, CommandStamp stamp, AssignItemsEnum assignItems = AssignItemsEnum.All)
        {
            base.CopyAllNonGeometryLinks(geometryToRecieve, stamp, assignItems);

            if (assignItems.HasFlag(AssignItemsEnum.FEMeshParams))
            {
                if (SpringType != null)
                {
                    foreach (GmSimpleCurve curve in geometryToRecieve.OfType<GmSimpleCurve>())
                        curve.SetSpringType(SpringType, true, true, stamp);
                }
            }
        }

        /// <summary>
        /// The two flags let a caller skip either side of the cross-link. The false passed to the
        /// spring type's methods is the same second argument that other callers use. Order: save,
        /// detach old, assign, attach new, refresh ids, notify.
        /// </summary>
        public void SetSpringType(SpringCurveType springType, bool removePreviousCrossLink, bool createNewCrossLink, CommandStamp stamp = null)
        {
            if (stamp != null)
                DataCenter.Instance.SaveGmObject(this, stamp);

            if (removePreviousCrossLink && _springType != null)
                _springType.RemoveGmObject(this, false, stamp, false);

            _springType = springType;

            if (createNewCrossLink && _springType != null)
                _springType.AddGmObject(this, false, stamp, false);

            UpdateLinkIds();
            RaisePropertyChanged(nameof(SpringType));
        }

        /// <summary>
        /// Decides whether deserialized links may be resolved now. False unless deserializing with
        /// both endpoints set. Then true while segment-curve vertices are being linked, even for
        /// compound members. Outside that phase, false for a curve inside a compound curve.
        /// </summary>
        protected bool CanDeserializeLink()
        {
            if (!ActiveState.Deserializing || _startPoint == null || _endPoint == null) return false;
            if (ActiveState.LinkingSegmentCurvesVertices) return true;
            if (ParentCompoundCurve != null) return false;

            return true;
        }

        /// <summary>
        /// Applies the buffered beam values after linking. When the Cc curve has no beam
        /// properties, a fresh object is made, but it only reaches the curve when both V3 and its
        /// definition were read. Otherwise the existing properties get OrientationReversed written
        /// in place, and SetBeam is not called.
        /// </summary>
        protected void DeserializePostLink()
        {
            if (CcCurve != null)
            {
                LinkAmSelection();

                var cbp = CcSimpleCurve.BeamProperties;
                if (cbp == null)
                {
                    cbp = new CcBeam1dProperties();
                }

                cbp.OrientationReversed = _dOrientationReversed;

                if (_dBeamV3.HasValue && _dBeamV3Def != CcVectorVxDef.None)
                {
                    cbp.VectorV3 = _dBeamV3.Value;
                    cbp.VectorV3Def = _dBeamV3Def;

                    CcSimpleCurve.SetBeam(cbp);
                    reportErrorIfExists();
                }
            }
        }

        /// <summary>
        /// Resolves every buffered link id against DataCenter. A failed lookup clears that link, so
        /// a stale id produces no link rather than an error. A spring-type id that names a
        /// non-spring element type reports an error and keeps whatever _springType already held.
        /// </summary>
        public override void Link()
        {
            base.Link();

            if (FindHelper.TryFindEntities<GmSurface>(_parentSurfaceLinkIds, DataCenter.Instance.GmSurfaces, out var surfaces))
            {
                _parentSurfaces = new HashSet<GmSurface>(surfaces);
            }
            else
            {
                _parentSurfaces.Clear();
            }

            if (FindHelper.TryFindEntity<ElementType>(_springTypeLinkId,
                                       DataCenter.Instance.ElementTypes,
                                       out var springType))
            {
                if (springType is SpringCurveType)
                    _springType = springType as SpringCurveType;
                else
                    RegularMessages.ErrorNotTypeOf(springType.Name, "SpringCurveType");
            }
            else
            {
                _springType = null;
            }

            if (FindHelper.TryFindEntity<GmInterface2d>(_parentInterfaceLinkId,
                                                    DataCenter.Instance.GmInterfaces2d,
                                                    out var parentInterface))
            {
                _parentInterface = parentInterface;
            }
            else
            {
                _parentInterface = null;
            }

            // During undo/redo the resolved links are also written back into the Cc geometry, so
            // its parent list and interface match the model again.
            if (ActiveState.UndoRedoInProcess && CcGeometry != null)
            {
                CcGeometry.SetParents(_parentSurfaces.Select(s => s.CcSurface));
                CcSimpleCurve.ParentInterface = _parentInterface != null ? _parentInterface.CcInterface2d : null;
            }

            // A found curve that is not a compound curve gives null through the as cast.
            if (FindHelper.TryFindEntity<GmCurve>(_parentCompoundCurveLinkId,
                                        DataCenter.Instance.GmCurves,
                                        out var parentCompoundCurve))
            {
                _parentCompoundCurve = parentCompoundCurve as GmCompoundCurve;
            }
            else
            {
                _parentCompoundCurve = null;
            }
            RaisePropertyChanged(() => SpringType);
            RaisePropertyChanged(() => ParentSurfaces);
            RaisePropertyChanged(() => ParentInterface);
            RaisePropertyChanged(() => ParentCompoundCurve);
            RaisePropertyChanged(() => IsVisibleInCollection);
        }

        /// <summary>
        /// Inverse of Link: captures the current references as ids, with 0 for each absent single
        /// link.
        /// </summary>
        public override void UpdateLinkIds()
        {
            base.UpdateLinkIds();

            _parentSurfaceLinkIds = ParentSurfaces.Select(s => s.Id).ToArray();

            _springTypeLinkId = SpringType != null ? SpringType.Id : 0;
            _parentInterfaceLinkId = ParentInterface != null ? ParentInterface.Id : 0;
            _parentCompoundCurveLinkId = ParentCompoundCurve != null ? ParentCompoundCurve.Id : 0;
        }

        /// <summary>
        /// Setup beam RBOs according to beam element.
        /// </summary>
        public void SetupBeamBODataAndRBOs()
        {
            CleanBeamRBOs();
            BeamBOData = null;
            BeamRBOs = null;

            if (!(_elementType is BEType beType)) return;
            if (!(beType.Geometry is GeometryBeam1D geomBeam1D)) return; //We take only Beam1D elements in count.
            if (LCSs == null) return;

            var lcs = LCSs.FirstOrDefault(c => c != null);
            if (lcs == null) return;

            if (CcCurveType != CcCurveType.CircularArc && CcCurveType != CcCurveType.Line && CcCurveType != CcCurveType.Circle) return;

            // Fast mode skips bounding box, self-intersection, plane-deviation and validity work
            // while the many section solids are built. DisableFastMode at the end of the method
            // turns it off again.
            CcGlobals.EnableFastMode(CcFastMode.NoBoundingBox | CcFastMode.NoCheckSelfIntersection | CcFastMode.NoCheckPlaneDeviation | CcFastMode.NoValidity | CcFastMode.NoValidity);

            BeamBOData = new Dictionary<Materials.Material, List<SurfaceBOData>>();

            // Section dimensions are converted from the beam's reference unit to the project base
            // system. Halving them centres the section, e.g. a width of 0.3 gives offsets from
            // −0.15 to +0.15.
            double halfwidth = UnitsConverter.Convert("LENGTH", geomBeam1D.ReferenceUnit, geomBeam1D.ReferenceWidth, ProjectSettings.Instance.UnitsBaseSystem) / 2;
            double halfheight = UnitsConverter.Convert("LENGTH", geomBeam1D.ReferenceUnit, geomBeam1D.ReferenceHeight, ProjectSettings.Instance.UnitsBaseSystem) / 2;
            // The plane's in-plane axes are the LCS Y and Z axes, so section offsets below lie in
            // the LCS Y-Z plane. The plane's ZAxis serves as the sweep direction and as the circle
            // normal.
            CcPlane lcsPlane = new CcPlane(StartPoint.Location, lcs.YAxis, lcs.ZAxis);

            //ExtrusionPath is system vector from starting curve point to ending.
            var extrusionPath = CcSimpleCurve.BeamProperties.OrientationReversed ? -lcsPlane.ZAxis : lcsPlane.ZAxis;

            // The smoothing setting is lowered to its rawest level while solids are built, and the
            // old value is restored before the render objects are made.
            var oldSq = CcSettings.SmoothingQuality;
            CcSettings.SmoothingQuality = SmoothingQuality.Rawest;

            // Raster section: a grid of rectangles. Rows run from the last height upward from
            // −halfheight, and columns run left to right from −halfwidth. ind counts cells in that
            // order and indexes SolidMaterialIds. Example: heights [0.3,0.4] and widths [0.1,0.2]
            // put ids 0 and 1 in the 0.4 row at y=−0.35, and ids 2 and 3 at y=+0.05.
            if (geomBeam1D.IsFiberRaster)
            {
                double curH = 0.0;
                int ind = 0;

                for (int i = geomBeam1D.SolidHeights.Count - 1; i >= 0; i--)
                {
                    double dy = UnitsConverter.Convert("LENGTH", geomBeam1D.ReferenceUnit, geomBeam1D.SolidHeights[i], ProjectSettings.Instance.UnitsBaseSystem);
                    double curW = 0.0;

                    for (int j = 0; j < geomBeam1D.SolidWidths.Count; j++)
                    {
                        double dx = UnitsConverter.Convert("LENGTH", geomBeam1D.ReferenceUnit, geomBeam1D.SolidWidths[j], ProjectSettings.Instance.UnitsBaseSystem);

                        double ofsX = curW - halfwidth;
                        double ofsY = curH - halfheight;
                        CcPoint3d p2 = lcsPlane.Origin + ofsX * lcsPlane.XAxis + ofsY * lcsPlane.YAxis;
                        CcPoint3d p3 = p2 + dx * lcsPlane.XAxis;
                        CcPoint3d p4 = p2 + dx * lcsPlane.XAxis + dy * lcsPlane.YAxis;
                        CcPoint3d p5 = p2 + dy * lcsPlane.YAxis;

                        // A closed loop p2→p3→p4→p5→p2 traced along +X, then +Y, then −X, then −Y
                        // in the section plane.
                        CcPolygonalSurface beamBaseSrf = CcPolygonalSurface.Create(new CcPoint3d[] { p2, p3, p4, p5, p2 });
                        CcSolid beamBaseSld = null;

                        if (beamBaseSrf != null)
                        {
                            // A line is extruded over its full length along the path. An arc is
                            // revolved about its plane normal through the plane origin by the
                            // arc's angle. A circle is revolved with no angle argument.
                            if (CcCurveType == CcCurveType.Line)
                                beamBaseSld = CcExtrudedSolid.Create(beamBaseSrf, Length * extrusionPath);
                            else if (CcCurveType == CcCurveType.CircularArc)
                            {
                                CcCircularArcCurve curve = CcCurve as CcCircularArcCurve;
                                beamBaseSld = CcRevolvedSolid.Create(beamBaseSrf, new CcLine(curve.Plane.Origin, curve.Plane.ZAxis), curve.AngleRadians);
                            }
                            else if (CcCurveType == CcCurveType.Circle)
                            {
                                CcCircleCurve curve = CcCurve as CcCircleCurve;
                                beamBaseSld = CcRevolvedSolid.Create(beamBaseSrf, new CcLine(curve.Plane.Origin, curve.Plane.ZAxis));
                            }
                        }

                        // A cell is skipped when its solid is invalid or its material id is not
                        // found. ind still advances below, so later cells keep matching their
                        // material ids.
                        if (beamBaseSld != null && beamBaseSld.IsValid && beamBaseSld.SolidBOData != null && FindHelper.TryFindEntity<Materials.Material>(geomBeam1D.SolidMaterialIds[ind], DataCenter.Instance.Materials, out var material))
                        {
                            // Faces are grouped per material, so every cell, fibre and rebar of
                            // one material ends up in a single render object.
                            if (!BeamBOData.ContainsKey(material))
                            {
                                BeamBOData[material] = beamBaseSld.SolidBrep.OuterBoundary.Faces.Select(f => f.SurfaceBOData).ToList();
                            }
                            else
                            {
                                BeamBOData[material].AddRange(beamBaseSld.SolidBrep.OuterBoundary.Faces.Select(f => f.SurfaceBOData).ToList());
                            }
                        }
                        curW += dx;
                        ind++;
                    }
                    curH += dy;
                }
            }
            else
            {
                // Non-raster section: each enabled cell becomes a circle of the same area, with
                // radius √(area/π). E.g. an area of 0.01 gives a radius of about 0.0564. CoordS
                // and CoordT are placed along the plane axes without the half-size offsets.
                foreach (var fiberSolidCell_i in geomBeam1D.SolidCell.Where(c => c.Enabled))
                {
                    double area = UnitsConverter.Convert("AREA", geomBeam1D.ReferenceUnit + "^2", fiberSolidCell_i.AreaST, ProjectSettings.Instance.UnitsBaseSystem);
                    double y = UnitsConverter.Convert("LENGTH", geomBeam1D.ReferenceUnit, fiberSolidCell_i.CoordS, ProjectSettings.Instance.UnitsBaseSystem);
                    double z = UnitsConverter.Convert("LENGTH", geomBeam1D.ReferenceUnit, fiberSolidCell_i.CoordT, ProjectSettings.Instance.UnitsBaseSystem);
                    var material = fiberSolidCell_i.Material;

                    // The cell's own material is preferred; otherwise it is looked up by
                    // MaterialLinkId. If both fail, the cell is skipped.
                    if (material != null || FindHelper.TryFindEntity<Materials.Material>(fiberSolidCell_i.MaterialLinkId, DataCenter.Instance.Materials, out material))
                    {
                        CcPoint3d p1 = lcsPlane.Origin + y * lcsPlane.XAxis + z * lcsPlane.YAxis;
                        var circularSurface = CcCircularSurface.Create(new CcCircle(p1, Math.Sqrt(area / Math.PI), lcsPlane.ZAxis));
                        CcSolid circularSolid = null;
                        if (circularSurface != null)
                        {
                            if (CcCurveType == CcCurveType.Line)
                                circularSolid = CcExtrudedSolid.Create(circularSurface, Length * extrusionPath);
                            else if (CcCurveType == CcCurveType.CircularArc)
                            {
                                CcCircularArcCurve curve = CcCurve as CcCircularArcCurve;
                                circularSolid = CcRevolvedSolid.Create(circularSurface, new CcLine(curve.Plane.Origin, curve.Plane.ZAxis), curve.AngleRadians);
                            }
                            else if (CcCurveType == CcCurveType.Circle)
                            {
                                CcCircleCurve curve = CcCurve as CcCircleCurve;
                                circularSolid = CcRevolvedSolid.Create(circularSurface, new CcLine(curve.Plane.Origin, curve.Plane.ZAxis));
                            }
                        }

                        if (circularSolid != null && circularSolid.IsValid && circularSolid.SolidBOData != null)
                        {
                            if (!BeamBOData.ContainsKey(material))
                            {
                                BeamBOData[material] = circularSolid.SolidBrep.OuterBoundary.Faces.Select(f => f.SurfaceBOData).ToList();
                            }
                            else
                            {
                                BeamBOData[material].AddRange(circularSolid.SolidBrep.OuterBoundary.Faces.Select(f => f.SurfaceBOData).ToList());
                            }
                        }
                    }
                }
            }

            // Reinforcement bars are built exactly like the circular cells and merge into the same
            // per-material lists, so concrete and steel of one material share a render object.
            if (geomBeam1D.ReinforcementBars != null && geomBeam1D.ReinforcementBars.Count > 0)
            {
                foreach (var rebarCell_i in geomBeam1D.ReinforcementBars.Where(b => b.Enabled))
                {
                    double area = UnitsConverter.Convert("AREA", geomBeam1D.ReferenceUnit + "^2", rebarCell_i.AreaST, ProjectSettings.Instance.UnitsBaseSystem);
                    double y = UnitsConverter.Convert("LENGTH", geomBeam1D.ReferenceUnit, rebarCell_i.CoordS, ProjectSettings.Instance.UnitsBaseSystem);
                    double z = UnitsConverter.Convert("LENGTH", geomBeam1D.ReferenceUnit, rebarCell_i.CoordT, ProjectSettings.Instance.UnitsBaseSystem);
                    var material = rebarCell_i.Material;

                    if (material != null || FindHelper.TryFindEntity<Materials.Material>(rebarCell_i.MaterialLinkId, DataCenter.Instance.Materials, out material))
                    {
                        CcPoint3d p1 = lcsPlane.Origin + y * lcsPlane.XAxis + z * lcsPlane.YAxis;
                        var circularSurface = CcCircularSurface.Create(new CcCircle(p1, Math.Sqrt(area / Math.PI), lcsPlane.ZAxis));
                        CcSolid circularSolid = null;
                        if (circularSurface != null)
                        {
                            if (CcCurveType == CcCurveType.Line)
                                circularSolid = CcExtrudedSolid.Create(circularSurface, Length * extrusionPath);
                            else if (CcCurveType == CcCurveType.CircularArc)
                            {
                                CcCircularArcCurve curve = CcCurve as CcCircularArcCurve;
                                circularSolid = CcRevolvedSolid.Create(circularSurface, new CcLine(curve.Plane.Origin, curve.Plane.ZAxis), curve.AngleRadians);
                            }
                            else if (CcCurveType == CcCurveType.Circle)
                            {
                                CcCircleCurve curve = CcCurve as CcCircleCurve;
                                circularSolid = CcRevolvedSolid.Create(circularSurface, new CcLine(curve.Plane.Origin, curve.Plane.ZAxis));
                            }
                        }

                        if (circularSolid != null && circularSolid.IsValid && circularSolid.SolidBOData != null)
                        {
                            if (!BeamBOData.ContainsKey(material))
                            {
                                BeamBOData[material] = circularSolid.SolidBrep.OuterBoundary.Faces.Select(f => f.SurfaceBOData).ToList();
                            }
                            else
                            {
                                BeamBOData[material].AddRange(circularSolid.SolidBrep.OuterBoundary.Faces.Select(f => f.SurfaceBOData).ToList());
                            }
                        }
                    }
                }
            }
            CcSettings.SmoothingQuality = oldSq;
            if (BeamRBOs != null)
            {
                foreach (var rbo in BeamRBOs)
                {
                    rbo.Value.Clear();
                }
            }
            // Here BeamBOData is always non-null. It holds one key per material that produced at
            // least one valid solid, and each key gets one SurfaceRBO.
            if (BeamBOData != null)
            {
                BeamRBOs = new Dictionary<Materials.Material, SurfaceRBO>();
                foreach (var beamBOData_i in BeamBOData)
                {
                    var material = beamBOData_i.Key;
                    var BOData = beamBOData_i.Value;
                    BeamRBOs[material] = new SurfaceRBO(BOData);
                }
            }

            CcGlobals.DisableFastMode();
        }

        /// <summary>
        /// Clears the old highlight before replacing it. The new one mirrors the beam's current
        /// InvalidBOData, and is null when that data or the beam is absent.
        /// </summary>
        public void UpdateBeamInvalidRBO()
        {
            if (InvalidBeamRBO != null)
                InvalidBeamRBO.Clear();

            if (InvalidBOData != null)
                InvalidBeamRBO = new HighlightedRBO(InvalidBOData);
            else
                InvalidBeamRBO = null;
        }

        /// <summary>
        /// Clears the highlight and drops it, regardless of the beam's state.
        /// </summary>
        public void CleanBeamInvalidRBO()
        {
            if (InvalidBeamRBO != null)
                InvalidBeamRBO.Clear();

            InvalidBeamRBO = null;
        }

        /// <summary>
        /// Clear beam RBOs.
        /// </summary>
        public void CleanBeamRBOs()
        {
            if (BeamRBOs != null)
            {
                foreach (var rbo in BeamRBOs.Values)
                {
                    if (rbo != null)
                        rbo.Clear();
                }

                BeamRBOs.Clear();
                BeamRBOs = null;
            }
        }

        /// <summary>
        /// Changes the V1 direction on the existing beam properties in place, then lets SetBeam
        /// recompute the LCSs. The curve must already have beam properties. While importing or
        /// deserializing the render objects are not rebuilt. The static event is raised even though
        /// IsShownLCSs does not change.
        /// </summary>
        public void SetBeamVectorV1Direction(CcDirection direction)
        {
            var beamProps = CcSimpleCurve.BeamProperties;
            beamProps.SetReversed(direction);

            CcSimpleCurve.SetBeam(beamProps);
            reportErrorIfExists();

            if (!ActiveState.Importing && !ActiveState.Deserializing)
            {
                UpdateBeamInvalidRBO();
                SetupBeamBODataAndRBOs();
            }

            IsShownLCSsChanged?.Invoke(this, null);

            RaisePropertyChanged(() => BeamVectorV3Text);
            RaisePropertyChanged(() => HasBeamVector);
            RaisePropertyChanged(() => HasValidBeamVector);
            RaisePropertyChanged(() => HasInvalidBeamVector);
        }

        /// <summary>
        /// Replaces the beam properties with a new set. A null v3 becomes Unset, and a null
        /// reversed leaves the orientation at the new object's default, not at the previous value.
        /// Render objects are skipped during import and deserialization, as in
        /// SetBeamVectorV1Direction.
        /// </summary>
        public void SetBeam(CcVectorVxDef beamVectorV3Def, CcVector3d? v3, bool? reversed = null)
        {
            CcBeam1dProperties beamProps = new CcBeam1dProperties();
            beamProps.VectorV3Def = beamVectorV3Def;
            beamProps.VectorV3 = v3.HasValue ? v3.Value : CcVector3d.Unset;
            if (reversed.HasValue)
            {
                beamProps.OrientationReversed = reversed.Value;
            }

            CcSimpleCurve.SetBeam(beamProps);
            reportErrorIfExists();

            if (!ActiveState.Importing && !ActiveState.Deserializing)
            {
                UpdateBeamInvalidRBO();
                SetupBeamBODataAndRBOs(); //Inverts positioning of the beam vector arrows (3D preview).
            }

            IsShownLCSsChanged?.Invoke(this, null);

            RaisePropertyChanged(() => BeamVectorV3Text);
            RaisePropertyChanged(() => HasBeamVector);
            RaisePropertyChanged(() => HasValidBeamVector);
            RaisePropertyChanged(() => HasInvalidBeamVector);
        }

        /// <summary>
        /// Validate if beam calculates valid curve LCSs.
        /// </summary>
        /// <param name="vectorV3Def">V3 definition.</param>
        /// <param name="v3">V3.</param>
        /// <param name="invalidBOData">Invalid BO Data</param>
        /// <param name="curveLCSs">Calculated curve LCSs</param>
        public bool ValidateBeam(CcVectorVxDef vectorV3Def, CcVector3d? v3, out HighlightBOData invalidBOData, out List<CcCoordinateSystem> curveLCSs)
        {
            // Trial computation only: the curve's beam is not changed. The current orientation is
            // kept, and any change CreateBeam makes to v3Val through ref is not passed back. The
            // curve must already have beam properties.
            bool reversed = CcSimpleCurve.BeamProperties.OrientationReversed;
            CcVector3d v3Val = v3.HasValue ? v3.Value : CcVector3d.Unset;
            var beamProperties = CcSimpleCurve.CreateBeam(vectorV3Def, ref v3Val, reversed);

            invalidBOData = beamProperties.InvalidBOData;
            curveLCSs = beamProperties.LCSs;
            return beamProperties.IsValid;
        }

        /// <summary>
        /// V kompletnej sade konstruktorov v CcBeam1dProperties vystupuje ako posledny argument direction bez hodnoty default. Obdobne v tejto metode.
        /// </summary>
        /// <param name="vectorV1Direction"></param>
        /// <param name="invalidBOData"></param>
        public bool ValidateBeam(CcDirection vectorV1Direction, out HighlightBOData invalidBOData, out List<CcCoordinateSystem> curveLCSs)
        {
            // Keeps the curve's current V3 and its definition and tries only the new V1 direction;
            // nothing is written back to the curve.
            var oldProperties = CcSimpleCurve.BeamProperties;
            var v3 = oldProperties.VectorV3;
            var vectorV3Def = oldProperties.VectorV3Def;

            var newProperties = CcSimpleCurve.CreateBeam(vectorV3Def, ref v3, vectorV1Direction);

            invalidBOData = newProperties.InvalidBOData;
            curveLCSs = newProperties.LCSs;
            return newProperties.IsValid;
        }

        /// <summary>
        /// Works when there is no Cc curve: the removal is skipped, but the render objects are
        /// still cleared and the beam flags re-announced.
        /// </summary>
        public void DeleteBeam()
        {
            CcSimpleCurve?.RemoveBeam();
            CleanBeamInvalidRBO();
            CleanBeamRBOs();

            RaisePropertyChanged(() => BeamVectorV3Text);
            RaisePropertyChanged(() => HasBeamVector);
            RaisePropertyChanged(() => HasValidBeamVector);
            RaisePropertyChanged(() => HasInvalidBeamVector);
        }

        /// <summary>
        /// Builds the T3d text: curve, common part, output clause, polygon. Trusses and beams with
        /// computed LCSs write an element group: ElementGeometryId 3 and multiplier 10 give
        /// "elemgroup 31 output yes". Other curves write a clause only when they have no parent
        /// surface: "output node yes" for a master definition, otherwise "output no".
        /// </summary>
        public override string T3dString(bool useParams)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(CcSimpleCurve.T3dCurve());

            T3dStringCommon(sb);

            if (ElementType != null && (ElementType.Geometry is GeometryTruss ||
                                    (CcSimpleCurve.IsBeam && CcSimpleCurve.BeamProperties.LCSs != null)))
            {
                int id = ElementGeometryId * ElementType.GroupIdMultiplier;
                sb.AppendFormat(" elemgroup {0} output yes", id + 1);
            }
            else
            {
                if (ParentSurfaces.Count() == 0)
                {
                    if (FEMeshAdvancedParams?.SlaveMasterDef == FEMeshSlaveMasterDefinition.Master)
                        sb.Append(" output node yes");
                    else
                        sb.Append(" output no");
                }
            }
            sb.Append(CcSimpleCurve.T3dCurvePolygon());
            return sb.ToString();
        }

        /// <summary>
        /// Returns false with a null list when the predicate rejects the curve or the subdivision
        /// fails. On success the links are passed to the sub-curves, the spring type moves to them,
        /// and this curve leaves its endpoints and DataCenter. The curve is saved only when
        /// DataCenter holds it.
        /// </summary>
        public override bool Subdivide(CcSubdivisionParameters_Curves parameters, bool showBox, CommandStamp stamp, out List<GmCurve> subGmSimpleCurves)
        {
            subGmSimpleCurves = null;
            if (GmObjectConstants.Curve_SubdividePredicate(this) == false)
                return false;

            if (stamp != null && DataCenter.Instance.GmCurves.ContainsKey(Id))
                this.SaveToDataCenter(stamp);

            if (CcMessageLog.Active)
                CcMessageLog.Init("Subdivide");

            if (!TopologyModifier.SubdivideCurve(this, parameters, showBox, stamp, out List<GmSimpleCurve> subSimpleCurves))
                return false;

            subGmSimpleCurves = subSimpleCurves.OfType<GmCurve>().ToList();
            TopologyModifier.ResolveLinksAfterSubdivision(this, subGmSimpleCurves, stamp);

            // Erase links to this old curve, so it does not contain any parents
            if (SpringType != null)
            {
                foreach (GmCurve curve in subGmSimpleCurves)
                    SpringType.AddGmObject(curve, true, stamp, false);

                SpringType.RemoveGmObject(this, true, stamp, false);
            }

            if (StartPoint.ParentCurves.Contains(this))
                StartPoint.RemoveParentCurve(this, stamp);

            // For a closed curve the start and end are the same point, and the check keeps it from
            // being detached a second time.
            if (StartPoint != EndPoint && EndPoint.ParentCurves.Contains(this))
                EndPoint.RemoveParentCurve(this, stamp);

            DataCenter.Instance.GmCurves.Remove(Id, true, stamp);
            return true;
        }

        /// <summary>
        /// Each link is written only when present, so a missing attribute reads back as link id 0.
        /// V3 is written only when set, while OrientationReversed is written whenever beam
        /// properties exist. SuffixSerialization runs last, after all attributes here.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            base.Serialize(writer);

            if (_parentSurfaces.Count > 0)
            {
                writer.WriteAttributeString("Surfaces", ConvertHelper.ToStringSeparatedByComma(ParentSurfaces.Select(s => s.Id).ToArray()));
            }

            if (_parentInterface != null)
            {
                writer.WriteAttributeString("Interface", _parentInterface.Id.ToString());
            }

            if (_springType != null)
            {
                writer.WriteAttributeString("SpringType", _springType.Id.ToString());
            }

            if (HasBeamVector)
            {
                writer.WriteAttributeString("BeamV3Def", CcSimpleCurve.BeamProperties.VectorV3Def.ToString());
                writer.WriteAttributeString("BeamV3", ConvertHelper.ToStringSeparatedByComma(new[] { BeamVectorV3[0], BeamVectorV3[1], BeamVectorV3[2] }));
            }

            if (HasBeamProperties)
                writer.WriteAttributeString("OrientationReversed", CcSimpleCurve.BeamProperties.OrientationReversed.ToString());

            if (_feMeshSizeParams != null)
            {
                writer.WriteAttributeString("MeshSize", _feMeshSizeParams.Id.ToString());
            }

            if (_feMeshTypeParams != null)
            {
                writer.WriteAttributeString("MeshType", _feMeshTypeParams.Id.ToString());
            }

            if (_feMeshAdvancedParams != null)
            {
                writer.WriteAttributeString("MeshAdvanced", _feMeshAdvancedParams.Id.ToString());
            }

            if (_feMeshExtrusionParams != null)
            {
                writer.WriteAttributeString("MeshExtrusion", _feMeshExtrusionParams.Id.ToString());
            }

            SuffixSerialization(writer);
        }

        /// <summary>
        /// Fills only the link-id fields and the buffered beam values; Link and DeserializePostLink
        /// apply them later. Interface and spring-type ids of zero or less are ignored.
        /// </summary>
        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);

            XAttribute a = element.Attribute("Surfaces");
            int[] surfaceIds;
            if (a != null && ParserHelper.TryParseArraySeparatedByComma(a.Value, out surfaceIds))
            {
                _parentSurfaceLinkIds = surfaceIds;
            }

            a = element.Attribute("Interface");
            int parentInterfaceId;
            if (a != null && ParserHelper.TryParse(a.Value, out parentInterfaceId) && parentInterfaceId > 0)
            {
                _parentInterfaceLinkId = parentInterfaceId;
            }

            a = element.Attribute("SpringType");
            int springTypeId;
            if (a != null && ParserHelper.TryParse(a.Value, out springTypeId) && springTypeId > 0)
            {
                _springTypeLinkId = springTypeId;
            }

            a = element.Attribute("BeamV3");
            double[] v;
            if (a != null && ParserHelper.TryParseArraySeparatedByComma(a.Value, out v))
            {
                // A vector with the wrong number of components is reported and discarded. Both V3
                // and its definition must parse for either to be stored.
                if (v.Length != 3)
                {
                    RegularMessages.ErrorWrongNumberOfParameters("BeamV3", v.Length, 3);
                }
                else
                {
                    a = element.Attribute("BeamV3Def");
                    CcVectorVxDef beamV3Def;
                    if (a != null && ParserHelper.TryParse(a.Value, out beamV3Def))
                    {
                        _dBeamV3 = new CcVector3d(v[0], v[1], v[2]);
                        _dBeamV3Def = beamV3Def;
                    }
                }
            }

            a = element.Attribute("OrientationReversed");
            if (a != null && ParserHelper.TryParse(a.Value, out bool orientationReversed))
            {
                _dOrientationReversed = orientationReversed;
            }
        }

        /// <summary>
        /// Lazy: the base RBOs come first, then one per beam material. The invalid-beam highlight
        /// is not part of this sequence.
        /// </summary>
        public override IEnumerable<RBO> GetAllRBOs()
        {
            foreach (RBO rbo in base.GetAllRBOs())
            {
                yield return rbo;
            }

            if (BeamRBOs != null)
            {
                foreach (var kvp in BeamRBOs)
                {
                    yield return kvp.Value;
                }
            }
        }
    }
}
