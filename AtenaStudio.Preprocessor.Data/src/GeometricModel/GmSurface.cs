/*
 * Wraps a geometry-library surface as an editable model object that keeps links to the objects
 * around it: parent solids, a 3D interface, a spring type, hole and trim surfaces, and shell and
 * beam solids. Every link is held twice, as an object reference and as an Int32 Id, and
 * UpdateLinkIds copies references into Ids so that undo, cloning and XML storage can rebuild them.
 * Loading runs in stages: DeserializeFrom reads the Ids, Link resolves them, and
 * DeserializePostLink rebuilds the boundary wrapper, trims, holes and shell from the Cc geometry.
 * LoadLinksFromCcGeometry goes the other way and rebuilds the links from the Cc surface after it
 * changes, for example after Trim, Hole or RotateBoundary. Translate, Scale and Rotate each have a
 * dynamic branch that only builds preview meshes and a committed branch that saves undo state
 * before changing the geometry. Changes to the display flags are announced through static events
 * shared by all surfaces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;

using CALMENO.GeometryLibrary;

using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
    [ClassDisplayString("Surface")]
    public abstract class GmSurface : GmObject, ICreateClone<GmSurface>, IHasLCSs
    {
        #region Fields

        /// <summary>
        /// The 3D interface this surface belongs to. It is set through SetParentInterface,
        /// LoadLinksFromCcGeometry or Link, and its Id is mirrored in _parentInterfaceLinkId.
        /// </summary>
        GmInterface3d _parentInterface;

        /// <summary>
        /// Written only by SetSpringType and Link. SetSpringType can also add this surface to, or
        /// remove it from, the spring type's own object list.
        /// </summary>
        SpringSurfaceType _springType;

        /// <summary>
        /// Stays null until the first trim is added or loaded. HasTrimSurfaces treats null and
        /// empty the same way, so callers should test that property rather than the field.
        /// </summary>
        List<GmTrimSurface> _trimSurfaces;

        /// <summary>
        /// Lazily created, like the trim list. A surface listed here has its _parentHoleSurface
        /// pointing back at this surface and is locked while it is listed.
        /// </summary>
        List<GmSurface> _holeSurfaces;

        /// <summary>
        /// The surface that lists this one as a hole. A non-null value makes IsHoleSurface true,
        /// which keeps this surface out of top-level serialization and top-level linking.
        /// </summary>
        GmSurface _parentHoleSurface;

        /// <summary>
        /// When non-null, T3dSelectionName returns it unchanged instead of a generated name, and
        /// Serialize writes it as an attribute.
        /// </summary>
        public String MacroElementSelectionName;

        /// <summary>
        /// The Id mirrors below are filled by UpdateLinkIds, by the cloning constructor and by
        /// DeserializeFrom. Link reads them back into object references, and a value of 0 means no
        /// link.
        /// </summary>
        protected Int32[] _outerBoundaryEdgeLinkIds;

        /// <summary>
        /// Ids of the parent solids, in the enumeration order of _parentSolids at the time they
        /// were taken.
        /// </summary>
        protected Int32[] _parentSolidLinkIds;

        protected Int32 _springTypeLinkId;

        protected Int32 _parentInterfaceLinkId;

        Int32 _parentShellSolidLinkId;

        /// <summary>
        /// The three shell fields below hold values read by DeserializeFrom. DeserializePostLink
        /// applies them to the Cc shell properties once the geometry has been linked.
        /// </summary>
        CcVectorVxDef _dShellV1Def;

        /// <summary>
        /// Has a value only when ShellV1 had exactly three components and ShellV1Def also parsed.
        /// </summary>
        CcVector3d? _dShellV1;

        /// <summary>
        /// Written into the shell properties in every call to DeserializePostLink, even when no V1
        /// was read.
        /// </summary>
        Boolean _dNormalsReversed;

        Int32 _parentBeamSolidLinkId;

        Int32[] _trimSurfacesLinkIds;

        Int32[] _holeSurfacesLinkIds;

        Int32 _parentHoleSurfaceLinkId;

        #endregion Fields

        #region Events

        /// <summary>
        /// These events are static, so one subscription receives changes from every surface. The
        /// sender is the surface and the event arguments are null.
        /// </summary>
        public static event EventHandler IsSelectedChanged;

        /// <summary>
        /// Raised by both the top-surface and the front-surface beam selection setters, so a
        /// handler has to read both flags to tell which one changed.
        /// </summary>
        public static event EventHandler IsSelectedBeamSurfaceChanged;

        public static event EventHandler IsVisibleChanged;

        public static event EventHandler IsFocusedChanged;

        public static event EventHandler IsHighlightedChanged;

        public static event EventHandler IsShownLabelChanged;

        public static event EventHandler IsShownLCSsChanged;

        public static event EventHandler IsLockedUpdated;

        #endregion Events

        #region Constructors

        /// <summary>
        /// Creates a surface with no name and no Cc geometry. Until CcGeometry is assigned,
        /// CcSurface is null, and the members that check for null return their defaults: Area 0,
        /// IsPlanar false and CcSurfaceType Unknown.
        /// </summary>
        protected GmSurface() : base(null)
        {
            
        }

        /// <summary>
        /// When convertBrep is set, the surface's brep is converted first under the same stamp. The
        /// Cc geometry has to be assigned before LoadLinksFromCcGeometry, because that method
        /// builds OuterBoundary and the hole and trim lists from CcSurface.SurfaceBrep.
        /// </summary>
        protected GmSurface(CcSurface surface, String name = null, CommandStamp stamp = null, Boolean convertBrep = false) : base(name)
        {
            if (convertBrep)
            {
                BrepConverter.Convert(surface.SurfaceBrep, stamp);
            }
            CcGeometry = surface;
            LoadLinksFromCcGeometry(stamp);
        }

        protected GmSurface(GmSurface surface, CloneTypes cloneType) : base(surface, cloneType)
        {
            // The clone gets its own copy of the Cc geometry and copies of the render objects.
            // Only full clones are supported; they copy every link as Ids, with 0 or null meaning
            // none.
            CcGeometry = surface.CcSurface.DuplicateSurface(false);

            // Each render object is copied only when the source has one. The axisymmetric buffer
            // is copied as a SolidRBO because it holds the revolved preview, not the flat surface.
            RBO = surface.RBO != null ? new SurfaceRBO(surface.RBO) : null;
            AxiRBO = surface.AxiRBO != null ? new SolidRBO(surface.AxiRBO) : null;
            
            if (cloneType == CloneTypes.WithLinkIds)
            {
                // Links are copied as Ids only, so the clone shares no object references with its
                // source until Link resolves those Ids.
                _parentSolidLinkIds = surface.ParentSolids.Select(ss => ss.Id).ToArray();
                _parentInterfaceLinkId = surface.ParentInterface != null ? surface.ParentInterface.Id : 0;
                _springTypeLinkId = surface.SpringType != null ? surface.SpringType.Id : 0;
                _outerBoundaryEdgeLinkIds = surface.OuterBoundary.Edges.Select(e => e.Id).ToArray();                
                _parentShellSolidLinkId = surface.ParentShellSolid != null ? surface.ParentShellSolid.Id : 0;
                _parentBeamSolidLinkId = surface.ParentBeamSolid != null ? surface.ParentBeamSolid.Id : 0;
                _parentHoleSurfaceLinkId = surface.ParentHoleSurface != null ? surface.ParentHoleSurface.Id : 0;
                // Hole and trim Ids are left null rather than empty when the source has none.
                _holeSurfacesLinkIds = surface.HasHoleSurfaces ? surface.HoleSurfaces.Select(s => s.Id).ToArray() : null;
                _trimSurfacesLinkIds = surface.HasTrimSurfaces ? surface.TrimSurfaces.Select(s => s.Id).ToArray() : null;                
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        #endregion Constructors

        #region Destructors

        /// <summary>
        /// Each concrete surface type builds its own clone. The protected cloning constructor above
        /// does the shared part.
        /// </summary>
        public abstract GmSurface CreateClone(CloneTypes cloneType);

        #endregion Destructors

        #region Factories

        /// <summary>
        /// Each curve contributes its Cc curve cast to CcSimpleCurve. The result goes through the
        /// CcSimpleCurve overload and then through the CcSurface factory.
        /// </summary>
        public static GmSurface Create(IEnumerable<GmCurve> curves, string name = null, CommandStamp stamp = null, Boolean convertBrep = false)
        {
            return Create(curves.Select(c => c.CcCurve as CcSimpleCurve), name, stamp, convertBrep);
        }

        public static GmSurface Create(IEnumerable<CcSimpleCurve> curves, String name = null, CommandStamp stamp = null, Boolean convertBrep = false)
        {
            // CcSurfaceCreator builds the Cc surface from the curves. If it returns null, the
            // CcSurface overload returns null as well.
            return Create(CcSurfaceCreator.Create(curves), name, stamp, convertBrep);
        }

        /// <summary>
        /// A null surface gives null. Each surface type maps to its Gm class; Punctual throws, and
        /// unknown types give null.
        /// </summary>
        public static GmSurface Create(CcSurface surface, String name = null, CommandStamp stamp = null, Boolean convertBrep = false)
        {
            if (surface == null)
            {
                return null;
            }
            switch (surface.SurfaceType)
            {
                case CcSurfaceType.Circular:
                    return new GmCircularSurface(surface as CcCircularSurface, name, stamp, convertBrep);
                case CcSurfaceType.Elliptic:
                    return new GmEllipticSurface(surface as CcEllipticSurface, name, stamp, convertBrep);
                case CcSurfaceType.Extruded:
                    return new GmExtrudedSurface(surface as CcExtrudedSurface, name, stamp, convertBrep);
                case CcSurfaceType.Nurbs:
                    // The NURBS surface is the only type built with an extra trailing true
                    // argument.
                    return new GmNurbsSurface(surface as CcNurbsSurface, name, stamp, convertBrep, true);
                case CcSurfaceType.Planar:
                    return new GmPlanarSurface(surface as CcPlanarSurface, name, stamp, convertBrep);
                case CcSurfaceType.Polygonal:
                    return new GmPolygonalSurface(surface as CcPolygonalSurface, name, stamp, convertBrep);
                case CcSurfaceType.Profile:
                    throw new NotImplementedException();
                case CcSurfaceType.Rectangular:
                    return new GmRectangularSurface(surface as CcRectangularSurface, name, stamp, convertBrep);
                case CcSurfaceType.RegularPolygonal:
                    return new GmRegularPolygonalSurface(surface as CcRegularPolygonalSurface, name, stamp, convertBrep);
                case CcSurfaceType.Revolved:
                    return new GmRevolvedSurface(surface as CcRevolvedSurface, name, stamp, convertBrep);
                case CcSurfaceType.Ruled:
                    return new GmRuledSurface(surface as CcRuledSurface, name, stamp, convertBrep);
                case CcSurfaceType.Trim:
                    return new GmTrimSurface(surface as CcTrimSurface, name, stamp, convertBrep);
                case CcSurfaceType.Hole:
                    return new GmHoleSurface(surface as CcHoleSurface, name, stamp, convertBrep);
                default:
                    return null;
            }
        }
        #endregion Factories

        #region Properties

        /// <summary>
        /// The setter is protected, so selection changes come from this class hierarchy. The static
        /// event fires only when SetProperty returns true, meaning the value actually changed.
        /// </summary>
        public override Boolean IsSelected
        {
            get
            {
                return _isSelected;
            }
            protected set
            {
                if (SetProperty(ref _isSelected, value))
                {
                    IsSelectedChanged?.Invoke(this, null);
                }
            }
        }

        /// <summary>
        /// Locking is driven from outside as well as by AddHoleSurface, RemoveHoleSurface,
        /// AddTrimSurface, RemoveTrimSurface and trim deserialization.
        /// </summary>
        public override Boolean IsLocked
        {
            get
            {
                return _isLocked;
            }
            set
            {
                if (SetProperty(ref _isLocked, value))
                {
                    IsLockedUpdated?.Invoke(this, null);
                }
            }
        }

        public override Boolean IsValid
        {
            get
            {
                if (base.IsValid)
                {
                    // A surface is valid only with an outer boundary and with every hole surface
                    // valid.
                    return OuterBoundary != null && (HasHoleSurfaces ? HoleSurfaces.All(h => h.IsValid) : true);
                }
                return false;
            }
        }

        public override Boolean IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                if (SetProperty(ref _isVisible, value))
                {
                    IsVisibleChanged?.Invoke(this, null);
                }
            }
        }

        /// <summary>
        /// Unlike the SetProperty-based flags, focus and highlight compare and assign the field
        /// directly and raise only the static event.
        /// </summary>
        public override Boolean IsFocused
        {
            get
            {
                return _isFocused;
            }
            protected set
            {
                if (_isFocused != value)
                {
                    _isFocused = value;
                    IsFocusedChanged?.Invoke(this, null);
                }
            }
        }

        public override Boolean IsHighlighted
        {
            get
            {
                return _isHighlighted;
            }
            protected set
            {
                if (_isHighlighted != value)
                {
                    _isHighlighted = value;
                    IsHighlightedChanged?.Invoke(this, null);
                }
            }
        }

        public override Boolean IsShownLabel
        {
            get
            {
                return _isShownLabel;
            }
            set
            {
                if (SetProperty(ref _isShownLabel, value))
                {
                    IsShownLabelChanged?.Invoke(this, null);
                }
            }
        }

        /// <summary>
        /// Every subclass reports Surface here, whatever its concrete shape.
        /// </summary>
        public override GmObjectType GmObjectType
        {
            get { return GmObjectType.Surface; }
        }

        /// <summary>
        /// Null when no geometry is assigned or when the geometry is not a CcSurface. Many members
        /// below depend on it.
        /// </summary>
        public CcSurface CcSurface
        {
            get
            {
                return CcGeometry as CcSurface;
            }
        }

        public CcSurfaceType CcSurfaceType
        {
            get
            {
                // Reports Unknown when there is no Cc surface, instead of failing.
                return CcSurface == null ? CcSurfaceType.Unknown : CcSurface.SurfaceType;
            }
        }

        public String BoundType
        {
            get
            {
                // Hole takes precedence over Background, which takes precedence over Trim.
                if (this.IsHoleSurface)
                {
                    return "Hole";
                }
                else if(TrimSurfaces != null && TrimSurfaces.Count() > 0)
                {
                    return "Background";
                }
                else if(this is GmTrimSurface)
                {
                    return "Trim";
                }
                
                // Any surface with no parent hole, no trims and not a trim itself reports "Outer".
                return "Outer";
            }
        }

        public Double Area
        {
            get
            {
                // With no Cc surface the area is 0.0. Otherwise it comes from the surface brep.
                if (CcSurface == null)
                {
                    return 0.0;
                }
                return CcSurface.SurfaceBrep.Area;
            }
        }

        public Boolean IsPlanar
        {
            get
            {
                // A surface without Cc geometry counts as non-planar. Otherwise the planarity test
                // is left to the Cc brep.
                if (CcSurface == null)
                {
                    return false;
                }
                return CcSurface.Brep.IsPlanar;
            }
        }

        /// <summary>
        /// Rebuilt as a new wrapper by LoadLinksFromCcGeometry, by DeserializePostLink and by Link
        /// during undo or redo. IsValid treats null as invalid, while SaveToDataCenter,
        /// GetLowerGeometry, UpdateIsValidOfDependentInterfaces and the transforms read its edges
        /// or vertices directly, so those calls need it set.
        /// </summary>
        public GmSurfaceBoundary OuterBoundary { get; set; }

        public String HolesText
        {
            get
            {
                if (!HasHoleSurfaces)
                {
                    return String.Empty;
                }

                // The count comes first in brackets, followed by the hole Ids joined by
                // ToStringSeparatedByComma. For example, holes 5 and 7 give "(2): " followed by
                // those two Ids. With no holes the text is empty.
                return $"({_holeSurfaces.Count}): {HoleSurfaces.Select(h => h.Id).ToArray().ToStringSeparatedByComma()}";
            }
        }

        public String TrimsText
        {
            get
            {
                if (!HasTrimSurfaces)
                {
                    return String.Empty;
                }

                // Same layout as HolesText, built from the trim surfaces.
                return $"({_trimSurfaces.Count()}): {TrimSurfaces.Select(s => s.Id).ToArray().ToStringSeparatedByComma()}";
            }
        }

        /// <summary>
        /// A lazy sequence. GetAllBoundaries returns the same boundaries in the same order as a
        /// materialised list.
        /// </summary>
        public IEnumerable<GmSurfaceBoundary> AllBoundaries
        {
            get
            {
                // The outer boundary always comes first, followed by the hole boundaries in list
                // order.
                yield return OuterBoundary;
                if (HasHoleSurfaces)
                {
                    foreach (var item in HoleSurfaces)
                    {
                        yield return item.OuterBoundary;
                    }
                }
            }
        }

        /// <summary>
        /// A set, so adding the same solid twice keeps a single entry. Link can replace the whole
        /// set instance, so callers should not hold on to the object returned by ParentSolids
        /// across a Link.
        /// </summary>
        HashSet<GmSolid> _parentSolids = new HashSet<GmSolid>();
        public IEnumerable<GmSolid> ParentSolids
        {
            get
            {
                return _parentSolids;
            }
        }

        public GmInterface3d ParentInterface
        {
            get
            {
                return _parentInterface;
            }
        }

        public SpringSurfaceType SpringType
        {
            get
            {
                return _springType;
            }
        }

        /// <summary>
        /// May be null. Test HasTrimSurfaces before enumerating.
        /// </summary>
        public IEnumerable<GmTrimSurface> TrimSurfaces
        {
            get
            {
                return _trimSurfaces;
            }
        }

        public Boolean HasTrimSurfaces
        {
            get
            {
                return TrimSurfaces != null && TrimSurfaces.Count() > 0;
            }
        }

        public IEnumerable<GmSurface> HoleSurfaces
        {
            get
            {
                return _holeSurfaces;
            }
        }

        /// <summary>
        /// True only when the list exists and holds at least one surface.
        /// </summary>
        public Boolean HasHoleSurfaces
        {
            get
            {
                return HoleSurfaces != null && _holeSurfaces.Count > 0;
            }
        }

        public GmSurface ParentHoleSurface
        {
            get
            {
                return _parentHoleSurface;
            }
        }

        public Boolean IsHoleSurface
        {
            get
            {
                return ParentHoleSurface != null;
            }
        }

        /// <summary>
        /// Set through SetParentShellSolid, which keeps the solid's shell top surface in step, or
        /// by Link from _parentShellSolidLinkId.
        /// </summary>
        public GmSolid ParentShellSolid { get; private set; }

        /// <summary>
        /// Set only through SetParentBeamSolid and Link. Neither updates anything on the solid
        /// side.
        /// </summary>
        public GmSolid ParentBeamSolid { get; private set; }

        Boolean _isSelectedBeamTopSurface;

        /// <summary>
        /// The top and front flags raise the same static event. The setter compares directly, so
        /// assigning the current value raises nothing.
        /// </summary>
        public Boolean IsSelectedBeamTopSurface
        {
            get
            {
                return _isSelectedBeamTopSurface;
            }
            set
            {
                if (_isSelectedBeamTopSurface != value)
                {
                    _isSelectedBeamTopSurface = value;
                    IsSelectedBeamSurfaceChanged?.Invoke(this, null);
                }
            }
        }

        Boolean _isSelectedBeamFrontSurface;

        public Boolean IsSelectedBeamFrontSurface
        {
            get
            {
                return _isSelectedBeamFrontSurface;
            }
            set
            {
                if (_isSelectedBeamFrontSurface != value)
                {
                    _isSelectedBeamFrontSurface = value;
                    IsSelectedBeamSurfaceChanged?.Invoke(this, null);
                }
            }
        }

        /// <summary>
        /// Created by CreateRBO from RBOData and then reused by refilling its buffers. It becomes
        /// null when RBOData is null.
        /// </summary>
        public SurfaceRBO RBO { get; protected set; }

        /// <summary>
        /// The render buffer data produced by the Cc surface. Null when no Cc surface is assigned.
        /// </summary>
        public SurfaceBOData RBOData
        {
            get
            {
                if (CcSurface == null)
                {
                    return null;
                }
                return CcSurface.SurfaceBOData;
            }
        }

        /// <summary>
        /// The surface mesh owned by the Cc surface, not a copy. The dynamic previews duplicate it
        /// before transforming.
        /// </summary>
        public CcSurfaceMesh Mesh
        {
            get
            {
                if (CcSurface == null)
                {
                    return null;
                }
                return CcSurface.SurfaceMesh;
            }
        }

        /// <summary>
        /// Preview output of the dynamic branches of Translate, Scale and Rotate. The committed
        /// branches never reset it.
        /// </summary>
        public CcSurfaceMesh DynamicMesh { get; private set; }

        public SurfaceBOData DBOData { get; protected set; }

        /// <summary>
        /// Set only by the extrude and revolve previews when solids will be created, so the preview
        /// can draw a filled solid.
        /// </summary>
        public SolidBOData SolidDBOData { get; protected set; }

        public CcSolidMesh SolidDynamicMesh{ get; private set; }        

        /// <summary>
        /// Cleared buffer by buffer and set to null by CleanShellRBOs. SetupShellBODataAndRBOs
        /// resets it to null at its start.
        /// </summary>
        public Dictionary<Material, SurfaceRBO> ShellRBOs { get; private set; }

        /// <summary>
        /// Built by UpdateInvalidRBO from InvalidBOData. It highlights the parts of the surface
        /// where the shell definition is invalid.
        /// </summary>
        public HighlightedRBO InvalidRBO { get; protected set; }

        /// <summary>
        /// Written only by UpdateAxiBOData, and only when both revolved halves come out valid.
        /// </summary>
        public SolidBOData AxiBOData { get; private set; }

        public SolidRBO AxiRBO { get; private set; }

        /// <summary>
        /// Starts true, so local coordinate systems are shown until something hides them.
        /// </summary>
        Boolean _isShownLCSs = true;

        public Boolean IsShownLCSs
        {
            get
            {
                return _isShownLCSs;
            }
            set
            {
                if (SetProperty(ref _isShownLCSs, value))
                {
                    IsShownLCSsChanged?.Invoke(this, null);
                }
            }
        }

        Boolean _isSelectedLCSs;

        /// <summary>
        /// Selection and focus of the LCSs raise no static event; only SetProperty runs.
        /// </summary>
        public Boolean IsSelectedLCSs
        {
            get
            {
                return _isSelectedLCSs;
            }
            set
            {
                SetProperty(ref _isSelectedLCSs, value);
            }
        }

        Boolean _isFocusedLCSs;

        public Boolean IsFocusedLCSs
        {
            get
            {
                return _isFocusedLCSs;
            }
            set
            {
                SetProperty(ref _isFocusedLCSs, value);
            }
        }

        /// <summary>
        /// Guard for every shell accessor below. Each one returns a neutral value when there is no
        /// Cc surface or no shell properties.
        /// </summary>
        public Boolean HasShellProperties
        {
            get
            {
                return CcSurface != null && CcSurface.ShellProperties != null;
            }
        }

        /// <summary>
        /// Returns the list object owned by the shell properties itself, so CleanLCSs empties the
        /// shell's own list.
        /// </summary>
        public List<CcCoordinateSystem> LCSs
        {
            get
            {
                if (!HasShellProperties)
                {
                    return null;
                }
                return CcSurface.ShellProperties.LCSs;
            }
        }

        public HighlightBOData InvalidBOData
        {
            get
            {
                if (!HasShellProperties)
                {
                    return null;
                }
                return CcSurface.ShellProperties.InvalidBOData;
            }
        }

        public Boolean HasShellVector
        {
            get
            {
                if (!HasShellProperties)
                {
                    return false;
                }
                // Unset is the marker for a shell with no V1 vector.
                return CcSurface.ShellProperties.VectorV1 != CcVector3d.Unset;
            }
        }

        public Boolean HasValidShellVector
        {
            get
            {
                // Both this and HasInvalidShellVector are false when there are no shell
                // properties, so they are not simple opposites.
                if(!HasShellProperties)
                {
                    return false;
                }
                return CcSurface.ShellProperties.IsValid;
            }
        }

        public Boolean HasInvalidShellVector
        {
            get
            {
                if (!HasShellProperties)
                {
                    return false;
                }
                return !CcSurface.ShellProperties.IsValid;
            }
        }

        /// <summary>
        /// Surfaces have no beam vectors, so only the shell check counts here.
        /// </summary>
        public override Boolean HasInvalidShellOrBeamVectors
        {
            get
            {
                return HasInvalidShellVector;
            }
        }

        public CcVector3d ShellVectorV1
        {
            get
            {
                if (!HasShellProperties)
                {
                    return CcVector3d.Unset;
                }
                return CcSurface.ShellProperties.VectorV1;
            }
        }

        public Boolean ShellOrientationReversed
        {
            get
            {
                if (!HasShellProperties)
                {
                    return false;
                }
                return CcSurface.ShellProperties.OrientationReversed;
            }
        }

        public String ShellVectorV1Text
        {
            get
            {
                if (!ShellVectorV1.IsUnset)
                {
                    // Formats the three components with ToStringSeparatedByComma, the same layout
                    // Serialize writes for ShellV1. An Unset vector gives an empty string.
                    return new Double[] { ShellVectorV1[0], ShellVectorV1[1], ShellVectorV1[2] }.ToStringSeparatedByComma();
                }
                return String.Empty;
            }
        }

        public CcVectorVxDef ShellVectorV1Def
        {
            get
            {
                if (!HasShellProperties)
                {
                    // None when no shell exists.
                    return CcVectorVxDef.None;
                }
                return CcSurface.ShellProperties.VectorV1Def;
            }
        }

        public Dictionary<Material, List<SurfaceBOData>> ShellBOData { get; private set; }
        #endregion Properties

        #region Methods

        /// <summary>
        /// Transforms pass createRBO false, so only the derived values are announced and the render
        /// object is left for a later CreateRBO.
        /// </summary>
        protected override void UpdateProperties(Boolean createRBO = true)
        {
            this.RaisePropertyChanged(() => IsPlanar);
            this.RaisePropertyChanged(() => Area);
            this.RaisePropertyChanged(() => CcSurfaceType);
            
            if (createRBO)
            {
                CreateRBO();
            }
        }

        public override void SaveToDataCenter(CommandStamp stamp)
        {
            // The layer and the surface are saved first, then the outer edges and holes. Holes
            // with Id ≤ 0 are not saved.
            DataCenter.Instance.Layers.Save(Layer, stamp);
            DataCenter.Instance.GmSurfaces.Save(this, stamp);
            
            // Each outer edge saves its own state, so an undo restores the edges together with the
            // surface.
            foreach (var edge in OuterBoundary.Edges)
            {
                edge.SaveToDataCenter(stamp);
            }
            
            if (HasHoleSurfaces)
            {
                foreach (var item in HoleSurfaces.Where(h => h.Id > 0))
                {
                    item.SaveToDataCenter(stamp);
                }
            }
        }        

        /// <summary>
        /// Only parent solids count as the top of the hierarchy. The parent interface is reported
        /// by GetHigherGeometry instead.
        /// </summary>
        public override IEnumerable<GmObject> GetHighestGeometryParents()
        {
            return ParentSolids;
        }

        /// <summary>
        /// Gathers every edge of the outer, hole and trim boundaries together with any 2D interface
        /// on each edge, and recurses into each edge for its own lower geometry.
        /// </summary>
        public override void GetLowerGeometry(ref GeometryGroup group)
        {
            foreach (var item in OuterBoundary.Edges)
            {
                group.Curves.Add(item);
                if(item.ParentInterface != null)
                {
                    group.Interfaces2d.Add(item.ParentInterface);
                }
                item.GetLowerGeometry(ref group);
            }
            if (HasHoleSurfaces)
            {
                foreach (var surface in HoleSurfaces)
                {
                    foreach (var item in surface.OuterBoundary.Edges)
                    {
                        group.Curves.Add(item);
                        if (item.ParentInterface != null)
                        {
                            group.Interfaces2d.Add(item.ParentInterface);
                        }
                        item.GetLowerGeometry(ref group);
                    }
                }
            }
            if (HasTrimSurfaces)
            {
                foreach (var surface in TrimSurfaces)
                {
                    foreach (var item in surface.OuterBoundary.Edges)
                    {
                        group.Curves.Add(item);
                        if (item.ParentInterface != null)
                        {
                            group.Interfaces2d.Add(item.ParentInterface);
                        }
                        item.GetLowerGeometry(ref group);
                    }
                }
            }           
        }

        /// <summary>
        /// Walks upward: the parent interface, the surface that owns this one as a hole, a trim's
        /// background surface, and each parent solid, recursing through each solid's own parents.
        /// </summary>
        public override void GetHigherGeometry(ref GeometryGroup group)
        {
            if(ParentInterface != null)
            {
                group.Interfaces3d.Add(ParentInterface);
            }
            if(ParentHoleSurface != null)
            {
                group.Surfaces.Add(ParentHoleSurface);
            }
            if(this is GmTrimSurface)
            {
                group.Surfaces.Add((this as GmTrimSurface).BackgroundSurface);
            }
            foreach (var item in ParentSolids)
            {
                group.Solids.Add(item);
                item.GetHigherGeometry(ref group);
            }
        }

        

        /// <summary>
        /// CcBoundaryType is a flag set. OuterBoundary | Holes collects both, and None returns null
        /// rather than an empty set. Because the result is a HashSet, a vertex shared by two
        /// boundaries appears once.
        /// </summary>
        public HashSet<GmPoint> GetAllPoints(CcBoundaryType type)
        {
            if (type == CcBoundaryType.None)
            {
                return null;
            }
            var points = new HashSet<GmPoint>();
            if (type.HasFlag(CcBoundaryType.OuterBoundary))
            {
                foreach (var item in OuterBoundary.Vertices)
                {
                    points.Add(item);
                }
            }
            if (type.HasFlag(CcBoundaryType.Holes) && HasHoleSurfaces)
            {
                foreach (var surface in HoleSurfaces)
                {
                    foreach (var item in surface.OuterBoundary.Vertices)
                    {
                        points.Add(item);
                    }
                }
            }
            return points;
        }

        /// <summary>
        /// Same flag handling as GetAllPoints, applied to edges. Trim boundaries are not included.
        /// </summary>
        public HashSet<GmSimpleCurve> GetAllCurves(CcBoundaryType type)
        {
            if (type == CcBoundaryType.None)
            {
                return null;
            }
            var curves = new HashSet<GmSimpleCurve>();
            if (type.HasFlag(CcBoundaryType.OuterBoundary))
            {
                foreach (var item in OuterBoundary.Edges)
                {
                    curves.Add(item);
                }
            }
            if (type.HasFlag(CcBoundaryType.Holes) && HasHoleSurfaces)
            {
                foreach (var surface in HoleSurfaces)
                {
                    foreach (var item in surface.OuterBoundary.Edges)
                    {
                        curves.Add(item);
                    }
                }
            }
            return curves;
        }
        
        /// <summary>
        /// Links both ways. The hole is listed here and points back to this surface by reference
        /// and by Id, so its IsHoleSurface becomes true. Pass addToCcSurface false when the Cc
        /// surface already holds the hole, as LoadLinksFromCcGeometry does.
        /// </summary>
        public void AddHoleSurface(GmSurface surface, Boolean addToCcSurface)
        {
            if (_holeSurfaces == null)
            {
                _holeSurfaces = new List<GmSurface>();
            }

            _holeSurfaces.Add(surface);
            surface._parentHoleSurface = this;
            surface._parentHoleSurfaceLinkId = Id;

            if (addToCcSurface && CcSurface != null)
            {
                // The Cc surface rebuilds its mesh but not BOData; render data is refreshed
                // separately.
                CcSurface.AddHoleSurfaceAndUpdateMesh(surface.CcSurface, CcSurfaceMeshLevel.All ^ CcSurfaceMeshLevel.ControlLines);
            }

            // A hole surface stays locked while a parent owns it. RemoveHoleSurface unlocks it
            // again.
            surface.IsLocked = true;
            
            this.RaisePropertyChanged(() => HolesText);
        }

        /// <summary>
        /// Needs the hole list to exist, which means an earlier AddHoleSurface or load. It reverses
        /// AddHoleSurface: the back link is cleared and the former hole is unlocked.
        /// </summary>
        public void RemoveHoleSurface(GmSurface surface, Boolean removeFromCcSurface)
        {
            _holeSurfaces.Remove(surface);
            surface._parentHoleSurface = null;
            surface._parentHoleSurfaceLinkId = 0;

            if (removeFromCcSurface && CcSurface != null)
            {
                CcSurface.RemoveHoleSurfaceAndUpdateMesh(surface.CcSurface, CcSurfaceMeshLevel.All ^ CcSurfaceMeshLevel.ControlLines);
            }

            surface.IsLocked = false;
            
            this.RaisePropertyChanged(() => HolesText);
        }

        /// <summary>
        /// The trim points back through BackgroundSurface. Unlike holes, the lock lands on this
        /// background surface, not on the trim.
        /// </summary>
        public void AddTrimSurface(GmTrimSurface surface, Boolean addToCcSurface)
        {
            if (_trimSurfaces == null)
            {
                _trimSurfaces = new List<GmTrimSurface>();
            }

            _trimSurfaces.Add(surface);
            surface.BackgroundSurface = this;

            if (addToCcSurface && CcSurface != null)
            {
                CcSurface.AddTrimSurface(surface.CcTrimSurface);
            }

            // Adding a trim locks this background surface.
            IsLocked = true;

            this.RaisePropertyChanged(() => TrimsText);
        }

        /// <summary>
        /// Clears the trim's back link and unlocks the trim. This surface's own lock is not changed
        /// here.
        /// </summary>
        public void RemoveTrimSurface(GmTrimSurface surface, Boolean removeFromCcSurface)
        {
            _trimSurfaces.Remove(surface);
            surface.BackgroundSurface = null;

            if (removeFromCcSurface && CcSurface != null)
            {
                CcSurface.RemoveTrimSurfaceAndUpdateMesh(surface.CcSurface as CcTrimSurface, CcSurfaceMeshLevel.All ^ CcSurfaceMeshLevel.ControlLines);
            }

            surface.IsLocked = false;
            
            this.RaisePropertyChanged(() => TrimsText);            
        }

        /// <summary>
        /// The save happens before the Cc boundary order shifts by rotationShift. The links are
        /// then reloaded, because OuterBoundary wraps the Cc boundary and its edge order has
        /// changed.
        /// </summary>
        public void RotateBoundary(Int32 rotationShift, CommandStamp stamp)
        {
            if (stamp != null)
            {
                DataCenter.Instance.GmSurfaces.Save(this, stamp);
            }
            CcSurface.RotateBoundary(rotationShift);
            LoadLinksFromCcGeometry(stamp);
            UpdateIsValidOfDependentInterfaces();
        }

        /// <summary>
        /// Revalidates the parent interface and, through each outer edge, the interfaces that
        /// depend on that edge. Hole boundaries are not visited.
        /// </summary>
        public void UpdateIsValidOfDependentInterfaces()
        {
            if (ParentInterface != null)
            {
                ParentInterface.UpdateIsValid();
            }
            foreach (var edge in OuterBoundary.Edges)
            {
                edge.UpdateIsValidOfDependentInterfaces();
            }
        }

        public List<GmSurfaceBoundary> GetAllBoundaries()
        {
            var list = new List<GmSurfaceBoundary>();
            list.Add(OuterBoundary);
            if (HasHoleSurfaces)
            {
                list.AddRange(HoleSurfaces.Select(h => h.OuterBoundary));
            }
            return list;
        }

        /// <summary>
        /// Each boundary's orientation text is wrapped in brackets and separated by ", ", for
        /// example "(a), (b)" for an outer boundary and one hole. An empty or null list gives an
        /// empty string.
        /// </summary>
        private String setupBoundaryOrientationsText(List<GmSurfaceBoundary> boundaries)
        {
            if (boundaries == null || boundaries.Count == 0)
            {
                return String.Empty;
            }

            var text = new StringBuilder();

            foreach (var boundary in boundaries)
            {
                text.AppendFormat("({0})", boundary.EdgesOrientationsText);

                if (boundary != boundaries.Last())
                {
                    text.Append(", ");
                }
            }

            return text.ToString();
        }

        /// <summary>
        /// Same layout with edge Ids. An outer boundary with edges 1, 2 and 3 and a hole with edge
        /// 4 give "(1,2,3), (4)", with the Ids inside each bracket joined by
        /// ToStringSeparatedByComma.
        /// </summary>
        private String setupBoundariesText(List<GmSurfaceBoundary> boundaries)
        {
            if (boundaries == null || boundaries.Count == 0)
            {
                return String.Empty;
            }

            var text = new StringBuilder();

            foreach (var boundary in boundaries)
            {
                text.AppendFormat("({0})", boundary.Edges.Select(e => e.Id).ToArray().ToStringSeparatedByComma());

                if (boundary != boundaries.Last())
                {
                    text.Append(", ");
                }
            }

            return text.ToString();
        }

        public void SetParentHoleSurfaceIfInconsistency(GmSurface newParentHoleSurface)
        {
            // This surface adopts the new parent only when that parent already lists it as a hole.
            if (newParentHoleSurface.HasHoleSurfaces && newParentHoleSurface.HoleSurfaces.Contains(this))
            {
                _parentHoleSurface = newParentHoleSurface;
                _parentHoleSurfaceLinkId = newParentHoleSurface != null ? newParentHoleSurface.Id : 0;
                CcSurface.ParentHoleSurface = newParentHoleSurface.CcSurface;
            }
        }

        #region Links

        /// <summary>
        /// After the base links are cleared, the spring type is detached from this surface and no
        /// new cross link is made.
        /// </summary>
        public override void ClearAllNonGeometryLinks(CommandStamp stamp)
        {
            base.ClearAllNonGeometryLinks(stamp);

            if (SpringType != null)
            {
                SetSpringType(null, true, false, stamp);
            }
        }

        public override void TakeAllNonGeometryLinks(GmObject geometry, CommandStamp stamp)
        {
            base.TakeAllNonGeometryLinks(geometry, stamp);

            if (geometry is GmSurface)
            {
                var surface = geometry as GmSurface;
                if (surface.SpringType != null)
                {
                    // The spring type moves from the other surface to this one.
                    SetSpringType(surface.SpringType, true, true, stamp);
                    surface.SetSpringType(null, true, false, stamp);
                }
            }
        }

        /// <summary>
        /// Runs only when assignItems includes ElementTypes. Each receiving surface gets this
        /// surface's spring type, receivers that are not surfaces are skipped, and this surface
        /// keeps its own.
        /// </summary>
        public override void CopyAllNonGeometryLinks(List<GmObject> geometryToRecieve, CommandStamp stamp, AssignItemsEnum assignItems = AssignItemsEnum.All)
        {
            base.CopyAllNonGeometryLinks(geometryToRecieve, stamp, assignItems);

            if (assignItems.HasFlag(AssignItemsEnum.ElementTypes) && SpringType != null)
            {
                foreach (var item in geometryToRecieve.OfType<GmSurface>())
                {
                    item.SetSpringType(SpringType, true, true, stamp);
                }
            }
        }

        #region Element Type

        public override void SetElementType(ElementType elementType, Boolean removePreviousCrossLink, Boolean createNewCrossLink, CommandStamp stamp = null)
        {
            var prevEt = _elementType;

            // The previous element type is captured before the base call replaces _elementType.
            base.SetElementType(elementType, removePreviousCrossLink, createNewCrossLink, stamp);

            // The shell is rebuilt only when the element type or its geometry actually changes. A
            // 2D shell geometry seeds V1 from its LocalAxisX; any other type, or null, removes the
            // shell.
            if (prevEt != elementType || (prevEt != null && elementType != null && prevEt.Geometry != elementType.Geometry))
            {
                if (elementType != null && elementType.Geometry is GeometryShell2D)
                {
                    SetShellVectorV1(CcVectorVxDef.ElementType, (elementType.Geometry as GeometryShell2D).LocalAxisX);
                }
                else
                {
                    DeleteShell();
                }
            }
        }

        /// <summary>
        /// removePreviousCrossLink takes this surface out of the old spring type's list, and
        /// createNewCrossLink adds it to the new one. Passing null with (true, false) simply clears
        /// the link.
        /// </summary>
        public void SetSpringType(SpringSurfaceType springType, Boolean removePreviousCrossLink, Boolean createNewCrossLink, CommandStamp stamp = null)
        {
            if (stamp != null)
            {
                // The state is saved before the links change, so undo can restore them.
                DataCenter.Instance.SaveGmObject(this, stamp);
            }

            if (removePreviousCrossLink)
            {
                if (_springType != null)
                {
                    _springType.RemoveGmObject(this, false, stamp: stamp);
                }
            }

            _springType = springType;

            if (createNewCrossLink)
            {
                if (_springType != null)
                {
                    _springType.AddGmObject(this, false, stamp: stamp);
                }
            }

            // Refreshes _springTypeLinkId, which becomes 0 when springType is null, together with
            // all other Ids.
            UpdateLinkIds();

            this.RaisePropertyChanged(() => SpringType);
        }
        #endregion Element Type

        #region Parents

        public void AddParentSolid(GmSolid solid, CommandStamp stamp = null)
        {
            // Objects with Id ≤ 0 are not yet in the data center and are not saved for undo.
            if (stamp != null && Id > 0)
            {
                DataCenter.Instance.GmSurfaces.Save(this, stamp);
            }
            _parentSolids.Add(solid);
            // The Gm parent set and the Cc parents are kept in step.
            CcSurface.AddParent(solid.CcSolid);

            this.RaisePropertyChanged(() => ParentSolids);

            UpdateLinkIds();
        }

        /// <summary>
        /// Unlike AddParentSolid, the save runs whenever a stamp is given, without an Id check.
        /// </summary>
        public void RemoveParentSolid(GmSolid solid, CommandStamp stamp = null)
        {
            if (stamp != null)
            {
                DataCenter.Instance.GmSurfaces.Save(this, stamp);
            }

            _parentSolids.Remove(solid);

            CcSurface.RemoveParent(solid.CcSolid);

            // Parent link Ids are recomputed directly from the remaining solids.
            _parentSolidLinkIds = _parentSolids.Select(s => s.Id).ToArray();
            this.RaisePropertyChanged(() => ParentSolids);
        }

        /// <summary>
        /// One save covers the whole batch, so a single undo step restores every removed parent.
        /// </summary>
        public void RemoveParentSolids(IEnumerable<GmSolid> solids, CommandStamp stamp = null)
        {
            if (stamp != null)
            {
                DataCenter.Instance.GmSurfaces.Save(this, stamp);
            }

            foreach(var solid in solids)
            {
                _parentSolids.Remove(solid);
                CcSurface.RemoveParent(solid.CcSolid);
            }
            
            _parentSolidLinkIds = _parentSolids.Select(s => s.Id).ToArray();
            this.RaisePropertyChanged(() => ParentSolids);
        }

        public void SetParentInterface(GmInterface3d interface3d, Boolean crossLink, CommandStamp stamp = null)
        {
            if (stamp != null)
            {
                DataCenter.Instance.GmSurfaces.Save(this, stamp);
            }

            // The surface keeps the same slot, first or second, in the new interface that it held
            // in the old one. With no previous interface it goes into the first slot.
            Boolean isFirst = true;

            if (crossLink && _parentInterface != null)
            {
                if (_parentInterface.FirstSurface == this)
                {
                    _parentInterface.SetFirstSurface(null, false, stamp);
                }
                else
                {
                    _parentInterface.SetSecondSurface(null, false, stamp);
                    isFirst = false;
                }
            }

            _parentInterface = interface3d;
            
            // The Cc surface's interface link mirrors the Gm link, including null, so both layers
            // agree after the change.
            if (CcSurface != null)
            {
                if (interface3d != null)
                {
                    CcSurface.ParentInterface = interface3d.CcInterface3d;
                }
                else
                {
                    CcSurface.ParentInterface = null;
                }
            }

            // With crossLink false only this side changes, and the interface's surface slots are
            // left as they were.
            if (crossLink && _parentInterface != null)
            {
                if (isFirst)
                {
                    _parentInterface.SetFirstSurface(this, false, stamp);
                }
                else
                {
                    _parentInterface.SetSecondSurface(this, false, stamp);
                }
            }

            UpdateLinkIds();

            this.RaisePropertyChanged(() => ParentInterface);
        }
        #endregion

        #region LCSs
        /// <summary>
        /// The LCS list belongs to the shell properties and is cleared in place, not replaced.
        /// </summary>
        public void CleanLCSs()
        {
            if (InvalidRBO != null)
            {
                InvalidRBO.Clear();
            }
            // Reset to null whether or not it held buffers, so UpdateInvalidRBO later starts from
            // an empty state.
            InvalidRBO = null;

            if (LCSs != null)
            {
                LCSs.Clear();
            }
        }

        /// <summary>
        /// Each buffer is cleared before the dictionary is emptied and dropped, so the graphics
        /// buffers are released, not just forgotten.
        /// </summary>
        public void CleanShellRBOs()
        {
            if (ShellRBOs != null)
            {
                foreach (var rbo in ShellRBOs.Values)
                {
                    if (rbo != null)
                    {
                        rbo.Clear();
                    }
                }
                ShellRBOs.Clear();
                ShellRBOs = null;
            }
        }

        public void SetShellNormalsDirection(CcDirection direction)
        {
            // Reads the existing shell properties without creating them, so this needs a shell
            // already set. The updated properties go back through SetShell, and the Cc surface
            // rebuilds its shell data from them.
            var shellProps = CcSurface.ShellProperties;
            shellProps.SetReversed(direction);
            CcSurface.SetShell(shellProps);
            reportErrorIfExists();

            // Render objects are not rebuilt during import or loading; DeserializePostLink builds
            // them after linking.
            if (!ActiveState.Importing && !ActiveState.Deserializing)
            {
                UpdateInvalidRBO();
                SetupShellBODataAndRBOs();
            }

            this.RaisePropertyChanged(() => ShellVectorV1Text);
            this.RaisePropertyChanged(() => HasShellVector);
            this.RaisePropertyChanged(() => HasValidShellVector);
            this.RaisePropertyChanged(() => HasInvalidShellVector);
        }

        /// <summary>
        /// A null v1 is stored as Unset. A missing shell-properties object is created first.
        /// </summary>
        public void SetShellVectorV1(CcVectorVxDef mode, CcVector3d? v1)
        {
            var shellProps = CcSurface.ShellProperties;
            if (shellProps == null)
            {
                shellProps = new CcShell2dProperties();
            }
            shellProps.VectorV1Def = mode;
            // A null v1 together with any mode stores Unset, which makes HasShellVector false
            // afterwards.
            shellProps.VectorV1 = v1 != null ? v1.Value : CcVector3d.Unset;

            // SetShell applies the definition, and the invalid-area data and LCSs read by
            // UpdateInvalidRBO come from the resulting shell properties.
            CcSurface.SetShell(shellProps);
            reportErrorIfExists();

            if (!ActiveState.Importing && !ActiveState.Deserializing)
            {
                UpdateInvalidRBO();
                SetupShellBODataAndRBOs();
            }

            this.RaisePropertyChanged(() => ShellVectorV1Text);
            this.RaisePropertyChanged(() => HasShellVector);
            this.RaisePropertyChanged(() => HasValidShellVector);
            this.RaisePropertyChanged(() => HasInvalidShellVector);
        }

        /// <summary>
        /// Each ValidateShell overload builds shell properties through CreateShell. Only its
        /// IsValid, invalid-area data and LCSs are passed back; SetShell is not called.
        /// </summary>
        public Boolean ValidateShell(CcVectorVxDef mode, CcVector3d? v1,
            out HighlightBOData invalidBOData, out List<CcCoordinateSystem> surfaceLCSs)
        {
            var shellProps = CcSurface.ShellProperties;
            if (shellProps == null)
            {
                shellProps = new CcShell2dProperties();
            }

            // CreateShell takes V1 by ref, so a local copy is passed and whatever it writes back
            // is discarded.
            var v1If = v1 != null ? v1.Value : CcVector3d.Unset;

            // Keeps the surface's current normal orientation and tests only the new V1 definition.
            var simulatedShellProps = CcSurface.CreateShell(mode, ref v1If, shellProps.OrientationReversed);
            invalidBOData = simulatedShellProps.InvalidBOData;
            surfaceLCSs = simulatedShellProps.LCSs;
            return simulatedShellProps.IsValid;
        }

        public Boolean ValidateShell(CcDirection direction,
            out HighlightBOData invalidBOData, out List<CcCoordinateSystem> surfaceLCSs)
        {
            var shellProps = CcSurface.ShellProperties;
            if (shellProps == null)
            {
                shellProps = new CcShell2dProperties();
            }

            // Keeps the current V1 vector and definition and tests only a new normal direction.
            var v1 = shellProps.VectorV1;

            var simulatedShellProps = CcSurface.CreateShell(shellProps.VectorV1Def, ref v1, direction);
            invalidBOData = simulatedShellProps.InvalidBOData;
            surfaceLCSs = simulatedShellProps.LCSs;
            return simulatedShellProps.IsValid;
        }

        public Boolean ValidateShell(CcVectorVxDef mode, CcVector3d? v1,
            CcDirection reverseNormalDirection, out HighlightBOData invalidBOData, out List<CcCoordinateSystem> surfaceLCSs)
        {            
            // Tests both a V1 and a direction, so the current shell properties are not read at
            // all.
            var v1If = v1 != null ? v1.Value : CcVector3d.Unset;

            var simulatedShellProps = CcSurface.CreateShell(mode, ref v1If, reverseNormalDirection);
            invalidBOData = simulatedShellProps.InvalidBOData;
            surfaceLCSs = simulatedShellProps.LCSs;
            return simulatedShellProps.IsValid;
        }

        /// <summary>
        /// After removing the shell, its LCSs and render objects are discarded.
        /// </summary>
        public void DeleteShell()
        {
            if(CcSurface != null)
            {
                CcSurface.RemoveShell();
            }
            CleanLCSs();
            CleanShellRBOs();

            this.RaisePropertyChanged(() => HasInvalidShellVector);
            this.RaisePropertyChanged(() => HasShellVector);
        }
        #endregion
               

        public void SetParentShellSolid(GmSolid solid, Boolean crossLink, CommandStamp stamp)
        {
            // The save comes first, so an undo restores the previous solid link before the cross
            // link is changed.
            if (stamp != null)
            {
                DataCenter.Instance.GmSurfaces.Save(this, stamp);
            }

            // The old shell solid drops this surface as its top surface, and the new one takes it.
            if (crossLink && ParentShellSolid != null)
            {
                ParentShellSolid.SetShellTopSurface(null, false, stamp);
            }

            ParentShellSolid = solid;

            if (crossLink && ParentShellSolid != null)
            {
                ParentShellSolid.SetShellTopSurface(this, false, stamp);
            }

            // Refreshes _parentShellSolidLinkId, which is 0 when solid is null.
            UpdateLinkIds();

            this.RaisePropertyChanged(() => ParentShellSolid);
        }

        /// <summary>
        /// One-sided: the beam solid is not told about this surface.
        /// </summary>
        public void SetParentBeamSolid(GmSolid solid, CommandStamp stamp)
        {
            if (stamp != null)
            {
                DataCenter.Instance.GmSurfaces.Save(this, stamp);
            }

            ParentBeamSolid = solid;

            UpdateLinkIds();

            this.RaisePropertyChanged(() => ParentBeamSolid);
        }
        #endregion Links

        #region Serialize / Deserialize          

		/// <summary>
		/// Only outer-boundary edges reload their links. Holes and trims are handled by
		/// LoadLinksFromCcGeometry on this surface.
		/// </summary>
		public override void LoadChildrenLinksFromCcGeometry(CommandStamp stamp = null)
		{
            if (OuterBoundary != null && OuterBoundary.Edges != null)
            {
                foreach (var edge in OuterBoundary.Edges)
                {
                    edge.LoadLinksFromCcGeometry(stamp, true);
                }
            }
        }

		public override void LoadLinksFromCcGeometry(CommandStamp stamp = null, Boolean needToUpdateLinkIds = true)
        {
            // New objects with Id ≤ 0 are not yet stored and are not saved.
            if (stamp != null && Id > 0)
            {
                DataCenter.Instance.GmSurfaces.Save(this, stamp);
            }

            // A fresh boundary wrapper on every call, so earlier OuterBoundary references go
            // stale.
            OuterBoundary = new GmSurfaceBoundary(CcSurface.SurfaceBrep.OuterBoundary, this);


            if (CcSurface.HasTrimSurfaces)
            {
                // The trim list is replaced with an empty list before being refilled through
                // AddTrimSurface, which also locks this surface. If the Cc surface has no trims,
                // _trimSurfaces is left as it was.
                _trimSurfaces = new List<GmTrimSurface>();

                foreach (var trimSurface in CcSurface.TrimSurfaces)
                {
                    // A negative Id marks a Cc trim or hole with no Gm counterpart yet. One is
                    // created and registered, and only when a stamp is given is the step recorded.
                    if(trimSurface.Id < 0)
                    {
                        var trimSurface2 = Create(trimSurface, null, stamp, false) as GmTrimSurface;
                        if (trimSurface2 != null)
                        {
                            trimSurface2.BackgroundSurface = this;

                            DataCenter.Instance.GmSurfaces.Add(trimSurface2, stamp != null, stamp);
                            this.AddTrimSurface(trimSurface2, false);

                            this.RaisePropertyChanged(() => TrimsText);

                            // The virtual edges and vertices of the outer boundary are locked once
                            // a trim exists.
                            foreach (var item in OuterBoundary.Edges.Where(e => e.CcSimpleCurve.IsT3dVirtual))
                            {
                                item.IsLocked = true;
                            }
                            foreach (var item in OuterBoundary.Vertices.Where(v => v.CcPoint.IsT3dVirtual))
                            {
                                item.IsLocked = true;
                            }
                        }
                    }
                    else
                    {
                        // Trims that already have an Id are looked up and reattached without
                        // changing the Cc surface.
                        if (FindHelper.TryFindEntity<GmSurface>(trimSurface.Id, DataCenter.Instance.GmSurfaces, out GmSurface surface, MessageDisplayType.None))
                        {
                            this.AddTrimSurface(surface as GmTrimSurface, false);

                            this.RaisePropertyChanged(() => TrimsText);
                        }
                    }                    
                }
            }
            
            if (CcSurface.HasHoleSurfaces)
            {
                // Same rebuild for holes. Each hole added through AddHoleSurface gets its back
                // link and is locked.
                _holeSurfaces = new List<GmSurface>();

                foreach (var holeSurface in CcSurface.HoleSurfaces)
                {
                    if (holeSurface.Id < 0)
                    {
                        var holeSurface2 = Create(holeSurface, null, stamp, false);
                        if(holeSurface2 != null)
                        {
                            DataCenter.Instance.GmSurfaces.Add(holeSurface2, stamp != null, stamp);
                            this.AddHoleSurface(holeSurface2, false);

                            this.RaisePropertyChanged(() => HolesText);
                        }                        
                    }
                    else
                    {
                        if (FindHelper.TryFindEntity<GmSurface>(holeSurface.Id, DataCenter.Instance.GmSurfaces, out GmSurface surface, MessageDisplayType.None))
                        {
                            this.AddHoleSurface(surface, false);

                            this.RaisePropertyChanged(() => HolesText);
                        }
                    }
                }
            }
                     
            // Parent solids are rebuilt from the Cc parents. Only Ids ≥ 0 are resolved, and
            // unresolved ones are dropped.
            _parentSolids.Clear();
            if(CcSurface.Parents != null)
            {
                foreach (var item in CcSurface.Parents.Where(p => p.Id >= 0))
                {
                    if (FindHelper.TryFindEntity<GmSolid>(item.Id, DataCenter.Instance.GmSolids, out GmSolid solid, MessageDisplayType.None))
                    {
                        _parentSolids.Add(solid);
                    }
                }
            }
            
            LoadFixedLinksFromCcGeometry(stamp);

            // Cleared first, so a missing or non-positive Cc interface Id leaves the surface with
            // no interface.
            _parentInterface = null;
            // A parent interface is looked up only when its Id is positive; otherwise the surface
            // has none.
            if (CcSurface.ParentInterface != null && CcSurface.ParentInterface.Id > 0)
            {
                if (FindHelper.TryFindEntity<GmInterface3d>(CcSurface.ParentInterface.Id, DataCenter.Instance.GmInterfaces3d, out GmInterface3d interface3d, MessageDisplayType.None))
                {
                    _parentInterface = interface3d;
                }
                else
                {
                    // The debugger stops only when one is attached. Otherwise the interface link
                    // stays null.
                    if (System.Diagnostics.Debugger.IsAttached)
                        System.Diagnostics.Debugger.Break();
                }
            }

            // Callers can defer UpdateLinkIds when they run it themselves afterwards.
            if (needToUpdateLinkIds)
            {
                UpdateLinkIds();
            }

            this.RaisePropertyChanged(() => ParentInterface);
            this.RaisePropertyChanged(() => ParentSolids);
            this.RaisePropertyChanged(() => OuterBoundary);
            this.RaisePropertyChanged(() => HolesText);                        
        }

        public PointRelation GetPointRelation(GmPoint point, Double tolerance)
        {
            // The location is copied into a local variable because the Cc call takes it by ref.
            var location = point.Location;
            return CcSurface.GetPointRelation(ref location, tolerance);
        }

        public CurveRelation GetCurveRelation(GmCurve curve, Double tolerance)
        {
            return CcSurface.GetCurveRelation(curve.CcCurve as CcSimpleCurve, tolerance);
        }

        public Boolean Trim(Boolean updateRBO, out CcTrimSurface newTrimSurface, CommandStamp stamp = null)
        {
            // A null trim from the Cc surface means nothing was trimmed. The method then returns
            // false without reloading links.
            newTrimSurface = CcSurface.Trim();

            if (newTrimSurface == null)
            {
                return false;
            }
            
            TrimHoleCommon(updateRBO, stamp);
            return true;
        }

        public Boolean Trim(List<CcSimpleCurve> trimCurves, Boolean updateRBO, CcSurfaceMeshLevel level, out CcTrimSurface newTrimSurface, CommandStamp stamp = null)
        {
            newTrimSurface = CcSurface.Trim(trimCurves, level);

            if (newTrimSurface == null)
            {
                return false;
            }

            // After a trim, NURBS trim curves refresh their control points from their changed Cc
            // curves.
            if(trimCurves != null)
            {
                // Only NURBS curves are looked up. Curves that have no Gm counterpart in the data
                // center are skipped.
                foreach (var item in trimCurves.OfType<CcNurbsCurve>())
                {
                    GmCurve curve;
                    if (FindHelper.TryFindEntity<GmCurve>(item.Id, DataCenter.Instance.GmCurves, out curve, MessageDisplayType.None))
                    {
                        (curve as GmNurbsCurve).UpdateControlPoints();
                    }
                } 
            }            

            TrimHoleCommon(updateRBO, stamp);
            return true;
        }

        public Boolean Hole(List<List<CcSimpleCurve>> holeCurves, Boolean updateRBO, CcSurfaceMeshLevel level, out CcTrimSurface newTrimSurface, CommandStamp stamp = null)
        {
            // A false result from the Cc surface leaves the Gm links and render object unchanged.
            if (!CcSurface.Hole(holeCurves, level, out newTrimSurface))
            {
                return false;
            }

            // Each NURBS hole curve refreshes its control points, as in Trim.
            foreach (var tc in holeCurves)
            {
                foreach (var item in tc.OfType<CcNurbsCurve>())
                {
                    GmCurve curve;
                    if (FindHelper.TryFindEntity<GmCurve>(item.Id, DataCenter.Instance.GmCurves, out curve, MessageDisplayType.None))
                    {
                        (curve as GmNurbsCurve).UpdateControlPoints();
                    }
                }
            }
            
            TrimHoleCommon(updateRBO, stamp);
            return true;
        }

        public Boolean Hole(List<CcSurface> holeSurfaces, Boolean updateRBO, CcSurfaceMeshLevel level, out CcTrimSurface newTrimSurface, out Dictionary<CcSurface, CcHoleSurface> newHoleSurfaces, CommandStamp stamp = null)
        {
            if (!CcSurface.Hole(holeSurfaces, level, out newTrimSurface, out newHoleSurfaces))
            {
                return false;
            }

            // For surface holes, the NURBS edges of each hole surface's outer boundary are
            // refreshed.
            foreach (var hs in holeSurfaces)
            {
                foreach (var item in hs.SurfaceBrep.OuterBoundary.Edges.OfType<CcNurbsCurve>())
                {
                    GmCurve curve;
                    if (FindHelper.TryFindEntity<GmCurve>(item.Id, DataCenter.Instance.GmCurves, out curve, MessageDisplayType.None))
                    {
                        (curve as GmNurbsCurve).UpdateControlPoints();
                    }
                }
            }
            
            TrimHoleCommon(updateRBO, stamp);
            return true;
        }

        private void TrimHoleCommon(Boolean updateRBO, CommandStamp stamp = null)
        {
            // After a trim or hole, every link is reloaded from the changed Cc surface before the
            // Ids and the render object are refreshed.
            LoadLinksFromCcGeometry(stamp);

            UpdateLinkIds();

            if (updateRBO)
            {
                CreateRBO();
            }

            this.RaisePropertyChanged(() => BoundType);
            this.RaisePropertyChanged(() => HolesText);
            this.RaisePropertyChanged(() => TrimsText);
        }

        /// <summary>
        /// Returns lists, so a vertex or edge shared by two boundaries appears twice, unlike
        /// GetAllPoints. A type of None gives empty lists rather than null.
        /// </summary>
        public void GetAllVerticesAndEdges(CcBoundaryType type,
            out List<GmPoint> vertices, out List<GmCurve> edges)
        {
            vertices = new List<GmPoint>();
            edges = new List<GmCurve>();

            if (type.HasFlag(CcBoundaryType.OuterBoundary))
            {
                vertices.AddRange(OuterBoundary.Vertices);
                edges.AddRange(OuterBoundary.Edges);
            }
            if (type.HasFlag(CcBoundaryType.Holes) && HasHoleSurfaces)
            {
                foreach (var item in HoleSurfaces)
                {
                    vertices.AddRange(item.OuterBoundary.Vertices);
                    edges.AddRange(item.OuterBoundary.Edges);
                }
            }
        }

        public Boolean GetEdgeOrientation(GmSimpleCurve edge)
        {
            // Hole boundaries are searched after the outer one. An edge found in neither returns
            // true.
            var index = OuterBoundary.Edges.IndexOf(edge);
            if(index >= 0)
            {
                // EdgesOrientations is indexed in step with Edges, so the edge's position gives
                // its orientation flag.
                return OuterBoundary.EdgesOrientations[index];
            }
            else if (HasHoleSurfaces)
            {
                foreach (var hs in HoleSurfaces)
                {
                    index = hs.OuterBoundary.Edges.IndexOf(edge);
                    if (index >= 0)
                    {
                        return hs.OuterBoundary.EdgesOrientations[index];
                    }
                }                
            }
            return true;
        }

        public List<CcSimpleCurve> GetSubdivisionCurves(GmSimpleCurve firstCurve, GmSimpleCurve secondCurve, Int32 divisions)
        {
            // Both curves are passed through as their Cc curves, and the splitting curves come
            // back from the Cc surface.
            return CcSurface.GetSubdivisionCurves(firstCurve.CcSimpleCurve, secondCurve.CcSimpleCurve, divisions);
        }

        /// <summary>
        /// Subdivision is refused for NURBS surfaces, surfaces with holes, trimmed surfaces and
        /// interface members, and error gives the reason.
        /// </summary>
        public Boolean CanSubdivide(out String error)
        {
            // Returns true if the surface can be subdivided.

            // Nurbs surface skip subdividing
            if (this is GmNurbsSurface)
            {
                error = $"Nurbs surface id={Id} cannot be subdivided.";
                return false;
            }

            if (HasHoleSurfaces)
            {
                error = $"Surface id={Id} with hole(s) cannot be subdivided.";
                return false;
            }

            if (this is GmTrimSurface)
            {
                error = $"Trimmed surface id={Id} cannot be subdivided.";
                return false;
            }

            // Checks run in this order and the first failure sets error. For example, a NURBS
            // surface with holes reports only the NURBS message.
            if (ParentInterface != null)
            {
                error = $"Surface id={Id} is part of interface id={ParentInterface.Id} and thus it cannot be subdivided.";
                return false;
            }

            error = null;

            return true;
        }

        public Boolean CanBeBaseCurveForSubdivision(GmSimpleCurve baseCurve)
        {
            // A null curve is rejected here instead of being passed to the Cc check.
            if (baseCurve == null)
            {
                return false;
            }
            return CcSurface.CanBeBaseCurveForSubdivision(baseCurve.CcSimpleCurve);
        }

        public Boolean CanSubdivide(GmSimpleCurve firstCurve, GmSimpleCurve secondCurve, Int32 divisions)
        {
            // Either curve missing gives false.
            if (firstCurve == null || secondCurve == null)
            {
                return false;
            }
            return CcSurface.CanSubdivide(firstCurve.CcSimpleCurve, secondCurve.CcSimpleCurve, divisions);
        }

        public Boolean Subdivide(GmSimpleCurve firstCurve, GmSimpleCurve secondCurve, Int32 divisions, Boolean showBox, CommandStamp stamp)
        {
            String error;
            if (!CanSubdivide(out error))
            {
                MessageLoggingCenter.Instance.ErrorMessage(error, null, showBox);
                return false;
            }

            // The message log is initialised only when it is active.
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init("Subdivide");
            }

            // This second check fails quietly, without an error message.
            if (!CanSubdivide(firstCurve, secondCurve, divisions))
            {
                return false;
            }

            // The surface is saved before subdividing, so undo can bring it back after it is
            // removed below.
            SaveToDataCenter(stamp);

            List<GmSurface> newSurfaces;
            // On failure the method returns false after the save. The Cc and Gm state of this
            // surface are not touched further here.
            if (!TopologyModifier.SubdivideSurface(this, firstCurve, secondCurve, divisions, showBox, stamp, out newSurfaces))
            {
                return false;
            }
            // Links of this surface are carried over to the new pieces before this surface is
            // removed.
            TopologyModifier.ResolveLinksAfterSubdivision(this, newSurfaces, stamp);

            // Spring type
            if (SpringType != null)
            {
                // The spring type moves to every new piece before it is unlinked from this
                // surface.
                foreach (var item in newSurfaces)
                {
                    // Each piece is added to the spring type with its cross link on, before this
                    // surface is taken out of it.
                    SpringType.AddGmObject(item, true, stamp);
                }

                SpringType.RemoveGmObject(this, true, stamp: stamp);
            }

            // The original surface is removed last, after the links have been moved to the pieces.
            DataCenter.Instance.GmSurfaces.Remove(this.Id, true, stamp);

            return true;
        }

        public override void CreateRBO(Boolean updateBOData = false)
        {
            // updateBOData regenerates the Cc mesh and buffer data before the render objects read
            // them.
            if (updateBOData && CcSurface != null)
            {
                CcSurface.CreateMeshAndBOData();
            }

            // Render objects are not built during import or loading. Existing buffers are reused
            // when possible.
            if (!ActiveState.Importing && !ActiveState.Deserializing)
            {
                // The axisymmetric preview is rebuilt first, with fresh buffer data.
                CreateAxiRBO(true);

                if (RBOData != null)
                {
                    if (RBO != null)
                    {
                        RBO.CreateBuffersFromBOData(RBOData);
                    }
                    else
                    {
                        RBO = new SurfaceRBO(RBOData);
                    }
                }
                else
                {
                    // No buffer data means nothing to draw, so the render object is dropped.
                    RBO = null;
                }
            }
        }

        public void UpdateInvalidRBO()
        {
            // The old buffers are cleared before being replaced, so no graphics memory is held by
            // the discarded object.
            if (InvalidRBO != null)
            {
                InvalidRBO.Clear();
            }
            // A new InvalidRBO is built only when invalid-shell data exists; otherwise it is null.
            if (InvalidBOData != null)
            {
                InvalidRBO = new HighlightedRBO(InvalidBOData);
            }
            else
            {
                InvalidRBO = null;
            }
        }
        
        public void CreateAxiRBO(Boolean updateBOData)
        {
            // The old buffers are cleared before the space-type check. Outside axisymmetric space
            // AxiRBO is therefore left cleared but not null.
            if (AxiRBO != null)
            {
                AxiRBO.Clear();
            }

            if (ProjectSettings.Instance.SpaceType != SpaceType.Axisymmetric)
            {
                return;
            }

            if (updateBOData)
            {
                UpdateAxiBOData();
            }

            if (AxiBOData != null)
            {
                if (AxiRBO != null)
                {
                    AxiRBO.CreateBuffersFromBOData(AxiBOData);
                }
                else
                {
                    AxiRBO = new SolidRBO(AxiBOData);
                }
            }
            else
            {
                AxiRBO = null;
            }
        }

        /// <summary>
        /// Yields all three render objects, any of which may be null.
        /// </summary>
        public override IEnumerable<RBO> GetAllRBOs()
        {
            yield return RBO;
            yield return InvalidRBO;
            yield return AxiRBO;
        }

        public void UpdateAxiBOData()
        {
            // The axis runs from the origin along +Y.
            var axis = new CcLine(CcPoint3d.Zero, CcVector3d.YAxis);
            // A copy of the surface is revolved, so the real surface is not changed.
            var dirSurface = CcSurface.DuplicateSurface(false);

            // The axisymmetric preview revolves a copy of the surface about the global Y axis
            // through the origin, in two half turns. The two BOData sets are joined into one. If
            // either half is null or invalid, AxiBOData keeps its previous value.
            var half1 = CcRevolvedSolid.Create(dirSurface, axis, -Math.PI);
            var half2 = CcRevolvedSolid.Create(dirSurface, axis, Math.PI);
            if (half1 == null || !half1.IsValid || half2 == null || !half2.IsValid)
            {
                return;
            }

            var mesh1 = half1.Mesh as CcSolidMesh;
            var mesh2 = half2.Mesh as CcSolidMesh;
            var bo1 = mesh1.CreateBOData() as SolidBOData;
            var bo2 = mesh2.CreateBOData() as SolidBOData;

            // The second half's data is joined into the first, so bo1 ends up holding the full
            // turn.
            bo1.Join(bo2);

            AxiBOData = bo1;
        }

        public void SetupShellBODataAndRBOs()
        {
            // Both are reset before the checks below, so an early return leaves no shell render
            // data.
            ShellBOData = null;
            ShellRBOs = null;

            // Shell render data is considered only for a BEType element type with 2D shell
            // geometry and an LCS list.
            var elementType = _elementType as BEType;
            if (elementType == null)
            {
                return;
            }
            if (!(elementType.Geometry is GeometryShell2D))
            {
                return;
            }

            if (LCSs == null)
            {
                return;
            }
            var firstLcs = LCSs.FirstOrDefault(lcs => (lcs != null));
        }

        protected void DeserializePostLink(CcSimpleCurve secondOuterCurve)
        {
            if (CcSurface != null)
            {
                // The stored second outer edge fixes the loop direction. If the rebuilt boundary
                // has a different edge in slot 1, its edge orientations are inverted and the brep
                // is updated, so the saved direction is restored. A boundary with a single edge
                // has no slot 1 and is never inverted.
                if (CcSurface.SurfaceBrep.OuterBoundary.Edges.Count > 1 &&
                    secondOuterCurve != null &&
                    CcSurface.SurfaceBrep.OuterBoundary.Edges[1] != secondOuterCurve)
                {
                    CcSurface.SurfaceBrep.OuterBoundary.InvertEdgesOrientations();
                    CcSurface.UpdateBrep(CcSurface.SurfaceBrep);
                }

                // The Cc geometry must carry this object's Id before the boundary wrapper is
                // built, because later lookups match Cc items to Gm objects by Id.
                CcGeometry.Id = Id;
                OuterBoundary = new GmSurfaceBoundary(CcSurface.SurfaceBrep.OuterBoundary, this);

                if (HasTrimSurfaces)
                {
                    // While this flag is set, CanDeserializeLink returns true for trim and hole
                    // surfaces, so their Link calls can run here. The flag is cleared right after,
                    // so they are skipped when the top-level link pass reaches them.
                    ActiveState.LinkingHoleOrTrimSurfaces = true;
                    foreach (var item in TrimSurfaces)
                    {
                        item.Link();
                    }
                    ActiveState.LinkingHoleOrTrimSurfaces = false;

                    // A surface with trims has its outer edges and vertices locked, so they cannot
                    // be edited apart from the trims that depend on them.
                    foreach (var item in OuterBoundary.Edges)
                    {
                        item.IsLocked = true;
                    }
                    foreach (var item in OuterBoundary.Vertices)
                    {
                        item.IsLocked = true;
                    }
                }

                if (HasHoleSurfaces)
                {
                    ActiveState.LinkingHoleOrTrimSurfaces = true;
                    foreach (var item in HoleSurfaces)
                    {
                        item.Link();
                    }
                    ActiveState.LinkingHoleOrTrimSurfaces = false;

                    // For a plain surface the holes are cut again in the Cc geometry. A surface
                    // that is already a trim surface carries its hole cut from the stored geometry
                    // and is left alone. The mesh level excludes BOData, so render data is not
                    // rebuilt at this point.
                    if (!(CcSurface is CcTrimSurface))
                    {
                        CcTrimSurface trimSurface;
                        Dictionary<CcSurface, CcHoleSurface> holeSurfaces;
                        CcSurface.Hole(HoleSurfaces.Select(s => s.CcSurface).ToList(), CcSurfaceMeshLevel.All ^ CcSurfaceMeshLevel.ControlLines, out trimSurface, out holeSurfaces);
                    }
                }

                // Runs after trims and holes are linked, so the selection link sees the complete
                // surface.
                LinkAmSelection();

                // A missing shell-properties object is created here, so the reversed flag has
                // somewhere to go.
                var shellProps = CcSurface.ShellProperties;
                if (shellProps == null)
                {
                    shellProps = new CcShell2dProperties();
                }
                // The reversed-normals flag is always copied into the shell properties. SetShell
                // is called only when both a V1 definition and a V1 value were read, so the flag
                // alone never creates a shell.
                shellProps.OrientationReversed = _dNormalsReversed;

                if (_dShellV1Def != CcVectorVxDef.None && _dShellV1.HasValue)
                {
                    shellProps.VectorV1 = _dShellV1.Value;
                    shellProps.VectorV1Def = _dShellV1Def;

                    CcSurface.SetShell(shellProps);
                    reportErrorIfExists();

                    // Shell render data is rebuilt right away during loading, unlike
                    // SetShellVectorV1, which skips it while deserializing.
                    UpdateInvalidRBO();
                    SetupShellBODataAndRBOs();
                }
            }
        }

        public override void Translate(TranslationParameters parameters)
        {
            // Dynamic mode only builds preview meshes and BOData; model geometry and the data
            // center are not touched. All four preview fields are reset first, so a branch that
            // produces nothing leaves no stale preview.
            if (parameters.IsDynamic)
            {
                DBOData = null;
                SolidDBOData = null;
                DynamicMesh = null;
                SolidDynamicMesh = null;

                if (parameters.CanExtrude)
                {
                    // Message logging is off during previews and back on for the committed
                    // operation, so repeated drag updates do not flood the log.
                    CcMessageLog.Active = false;

                    // The solid mesh is built from TranslationDelta as the extrusion vector.
                    var solidMesh = CcFastSolidMeshCreator.CreateExtrudedSolidMesh(CcSurface, parameters.TranslationDelta);
                    if (solidMesh != null)
                    {
                        var positionDelta = parameters.PositionDelta;
                        // The preview solid is then shifted by PositionDelta, so it starts where
                        // the surface will be placed.
                        solidMesh.Translate(ref positionDelta);                        
                        SolidDynamicMesh = solidMesh;

                        // With solid creation the preview shows a filled solid. Without it, only
                        // the contour lines of the extruded mesh are shown as a surface mesh.
                        if (parameters.CanCreateSolidsAfterExtrusion)
                        {
                            SolidDBOData = solidMesh.CreateBOData() as SolidBOData;
                        }
                        else
                        {
                            DynamicMesh = new CcSurfaceMesh();
                            DynamicMesh.LinesContourVertices = solidMesh.LinesContourVertices;
                            DynamicMesh.LinesContourIndices = solidMesh.LinesContourIndices;

                            DBOData = DynamicMesh.CreateBOData() as SurfaceBOData;
                        }
                    }
                }
                else
                {
                    // A plain move applies PositionDelta and TranslationDelta together. The
                    // committed branch below uses their sum, so the preview and the result end at
                    // the same place.
                    var newMesh = CcSurface.SurfaceMesh.Duplicate();
                    // The mesh is duplicated before moving, so the surface's own mesh stays in
                    // place during the drag.
                    newMesh.Translate(parameters.PositionDelta, parameters.TranslationDelta);
                    DynamicMesh = newMesh as CcSurfaceMesh;

                    DBOData = DynamicMesh?.CreateBOData() as SurfaceBOData;
                }
            }
            else
            {
                // If CanTranslate rejects the parameters, nothing is saved and nothing changes.
                if (!CanTranslate(parameters))
                {
                    return;
                }

                // The state is saved before the geometry changes, so undo can restore it.
                SaveToDataCenter(parameters.Stamp);

                if (parameters.CanExtrude)
                {
                    CcMessageLog.Active = true;

                    // The committed extrusion builds a real Cc solid from TranslationDelta and
                    // then moves it by PositionDelta, matching the preview.
                    var extrudedSolid = CcExtrudedSolid.Create(CcSurface, parameters.TranslationDelta);
                    if (extrudedSolid != null && extrudedSolid.IsValid)
                    {
                        extrudedSolid.Translate(parameters.PositionDelta);
                        // BrepConverter turns the extruded brep's pieces into Gm objects under the
                        // same stamp as the save.
                        BrepConverter.Convert(extrudedSolid.SolidBrep, parameters.Stamp);

                        // For circular surfaces the inner points and curves of the extruded brep
                        // are marked non-collapsible, so they survive later merging.
                        if (CcSurface is CcCircularSurface)
                        {
                            foreach (var item in extrudedSolid.SolidBrep.GetAllPoints(CcBoundaryType.Holes))
                            {
                                item.Brep.IsCollapsible = false;
                            }
                            foreach (var item in extrudedSolid.SolidBrep.GetAllCurves(CcBoundaryType.Holes))
                            {
                                item.Brep.IsCollapsible = false;
                            }
                        }
                    
                        // Extruded faces are detached from the temporary solid when no parametric
                        // solid will own them.
                        if (parameters.CanCreateSolidsAfterExtrusion == false || parameters.KeepParametric == false)
                        {
                            foreach (var item in extrudedSolid.SolidBrep.OuterBoundary.Faces)
                            {
                                item.RemoveParent(extrudedSolid);
                            }
                        }

                        if (parameters.CanCreateSolidsAfterExtrusion)
                        {
                            GmSolid newSolid = null;
                            if (parameters.KeepParametric)
                            {
                                // KeepParametric keeps the extrusion itself as an extruded Gm
                                // solid.
                                newSolid = new GmExtrudedSolid(extrudedSolid, stamp: parameters.Stamp, convertBrep: true);
                            }
                            else
                            {                            
                                // Otherwise a plain solid is assembled from the extruded outer
                                // faces.
                                var ccSolid = CcSolidCreator.CreateSolid(extrudedSolid.SolidBrep.OuterBoundary.Faces);
                                if (ccSolid != null)
                                {
                                    newSolid = GmSolid.Create(ccSolid, stamp: parameters.Stamp);
                                }
                            }

                            if (newSolid != null)
                            {
                                // The new solid is always added with its undo flag on. Its hole
                                // solids are recorded only when a stamp exists.
                                DataCenter.Instance.GmSolids.Add(newSolid, true, parameters.Stamp);

                                // Hole solids produced by the extrusion are registered as separate
                                // solids.
                                if (newSolid.HasHoleSolids)
                                {
                                    foreach (var item in newSolid.HoleSolids)
                                    {
                                        DataCenter.Instance.GmSolids.Add(item, parameters.Stamp != null, parameters.Stamp);
                                    }
                                }
                            }
                        }                        
                    }
                }
                else
                {                    
                    // The two deltas are summed into one move, the same end point the preview
                    // shows.
                    CcSurface.Translate(parameters.PositionDelta + parameters.TranslationDelta);

                    // Vertex wrappers cache positions, so they are refreshed from their Cc points
                    // after the Cc surface moves.
                    foreach(var item in OuterBoundary.Vertices)
                    {
                        item.RefreshLocationFromCcPoint(parameters.Stamp);
                    }

                    // Only the derived properties are raised here; the render object is not
                    // rebuilt.
                    UpdateProperties(createRBO: false);
                }

                // Any committed move can change the model extents, so the bounding box is flagged
                // for recalculation.
                DataCenter.Instance.NeedToUpdateBoundingBox = true;
            }
        }

        public override void Scale(ScalingParameters parameters)
        {
            if (parameters.IsDynamic)
            {                                
                // Preview only: a duplicated mesh is scaled about ScaleCenter and the surface's
                // own mesh is untouched. The solid preview fields are not reset here.
                var newMesh = CcSurface.SurfaceMesh.Duplicate();
                newMesh.Scale(parameters.ScaleCenter, parameters.ScaleFactor);
                DynamicMesh = newMesh as CcSurfaceMesh;

                DBOData = DynamicMesh?.CreateBOData() as SurfaceBOData;
            }
            else
            {
                // A rejected scale returns before anything is saved.
                if (!CanScale(parameters))
                {
                    return;
                }

                SaveToDataCenter(parameters.Stamp);
                
                // Scaling acts on the Cc surface about ScaleCenter, and the vertex wrappers are
                // then refreshed in the same way as for a move.
                CcSurface.Scale(parameters.ScaleCenter, parameters.ScaleFactor);

                foreach (var item in OuterBoundary.Vertices)
                {
                    item.RefreshLocationFromCcPoint(parameters.Stamp);
                }

                UpdateProperties(createRBO: false);

                DataCenter.Instance.NeedToUpdateBoundingBox = true;
            }
        }

        public override void Rotate(RotationParameters parameters)
        {
            if (parameters.IsDynamic)
            {
                DBOData = null;
                SolidDBOData = null;
                DynamicMesh = null;
                SolidDynamicMesh = null;

                // Revolve previews mirror the extrude preview: the solid mesh comes from the arc's
                // axis, angle and plane, and the fill or contour choice depends on
                // CanCreateSolidsAfterRevolve.
                if (parameters.CanRevolve)
                {
                    CcMessageLog.Active = false;
                    
                    var solidMesh = CcFastSolidMeshCreator.CreateRevolvedSolidMesh(CcSurface, parameters.Arc.Axis, parameters.Arc.Angle, parameters.Arc.Plane);
                    if (solidMesh != null)
                    {
                        SolidDynamicMesh = solidMesh;

                        if (parameters.CanCreateSolidsAfterRevolve)
                        {
                            SolidDBOData = solidMesh.CreateBOData() as SolidBOData;
                        }
                        else
                        {
                            DynamicMesh = new CcSurfaceMesh();
                            DynamicMesh.LinesContourVertices = solidMesh.LinesContourVertices;
                            DynamicMesh.LinesContourIndices = solidMesh.LinesContourIndices;

                            DBOData = DynamicMesh.CreateBOData() as SurfaceBOData;
                        }
                    }
                }
                else
                {
                    var newMesh = CcSurface.SurfaceMesh.Duplicate();
                    // The preview turns a duplicated mesh in the arc plane about the arc centre by
                    // the arc angle.
                    newMesh.Rotate(parameters.Arc.Plane, parameters.Arc.Center, parameters.Arc.Angle);
                    DynamicMesh = newMesh as CcSurfaceMesh;
                    DBOData = ((DynamicMesh?.CreateBOData()) as SurfaceBOData);
                }
            }
            else
            {
                // If CanRotate rejects the parameters, the method returns without saving or
                // changing anything.
                if (CanRotate(parameters))
                {                
                    SaveToDataCenter(parameters.Stamp);

                    if (parameters.CanRevolve)
                    {
                        CcMessageLog.Active = true;

                        // A full turn is built as two half solids, from -π and from +π. Collapse
                        // then merges the geometry the two halves share. The inner points, curves,
                        // faces and the first solid are then marked non-collapsible, so later
                        // merging keeps the split between the halves.
                        if (CcMath.EpsilonEquals(parameters.Arc.Angle, Math.PI * 2.0, CcSettings.AngleTolerance))
                        {
                            var axis = parameters.Arc.Axis;
                            var firstRevolvedSolid = CcRevolvedSolid.Create(CcSurface, axis, -Math.PI);
                            var secondRevolvedSolid = CcRevolvedSolid.Create(CcSurface, axis, Math.PI);
                            // If either half fails to build, the debugger break is hit and the
                            // method returns after the save, with no solids created.
                            if (firstRevolvedSolid == null || secondRevolvedSolid == null)
                            {
                                System.Diagnostics.Debugger.Break();
                                return;
                            }

                            Dictionary<CcGeometryBase, List<CcGeometryBase>> collapsedGeometriesFromFirstIds;
                            HashSet<CcGeometryBase> collapsedGeometriesFromSecondIds;

                            // Collapse takes the second solid's geometry that coincides with the
                            // first solid's geometry and merges it. The two out maps record which
                            // geometry was merged.
                            CcGeometryOrganizer.Collapse(new CcSolid[] { firstRevolvedSolid }, new CcSolid[] { secondRevolvedSolid }, out collapsedGeometriesFromFirstIds, out collapsedGeometriesFromSecondIds);
                                                       
                            foreach (var item in firstRevolvedSolid.SolidBrep.GetAllPoints(CcBoundaryType.Holes))
                            {
                                item.Brep.IsCollapsible = false;
                            }
                            foreach (var item in firstRevolvedSolid.SolidBrep.GetAllCurves(CcBoundaryType.Holes))
                            {
                                item.Brep.IsCollapsible = false;
                            }
                            foreach (var item in firstRevolvedSolid.SolidBrep.GetAllSurfaces(CcBoundaryType.Holes))
                            {
                                item.Brep.IsCollapsible = false;
                            }
                            firstRevolvedSolid.SolidBrep.IsCollapsible = false;

                            // Both halves are converted to Gm objects with the same stamp, so one
                            // undo step removes the whole revolution.
                            BrepConverter.Convert(firstRevolvedSolid.SolidBrep, parameters.Stamp);
                            BrepConverter.Convert(secondRevolvedSolid.SolidBrep, parameters.Stamp);

                            // The faces are detached from the temporary Cc solid unless a
                            // parametric solid is kept. This stops non-parametric or surface-only
                            // results from pointing at a solid that never becomes a model object.
                            if (parameters.CanCreateSolidsAfterRevolve == false || parameters.KeepParametric == false)
                            {
                                foreach (var item in firstRevolvedSolid.SolidBrep.OuterBoundary.Faces)
                                {
                                    item.RemoveParent(firstRevolvedSolid);
                                }
                                foreach (var item in secondRevolvedSolid.SolidBrep.OuterBoundary.Faces)
                                {
                                    item.RemoveParent(secondRevolvedSolid);
                                }
                            }

                            if (parameters.CanCreateSolidsAfterRevolve)
                            {
                                if (parameters.KeepParametric)
                                {
                                    // KeepParametric stores each half as a revolved Gm solid,
                                    // registered with its undo flag on.
                                    DataCenter.Instance.GmSolids.Add(new GmRevolvedSolid(firstRevolvedSolid, stamp: parameters.Stamp), true, parameters.Stamp);
                                    DataCenter.Instance.GmSolids.Add(new GmRevolvedSolid(secondRevolvedSolid, stamp: parameters.Stamp), true, parameters.Stamp);
                                }
                                else
                                {
                                    // Without KeepParametric, each half is rebuilt from its outer
                                    // faces. A half whose solid cannot be built is skipped.
                                    var firstCcSolid = CcSolidCreator.CreateSolid(firstRevolvedSolid.SolidBrep.OuterBoundary.Faces);
                                    if (firstCcSolid != null)
                                    {
                                        var firstSolid = GmSolid.Create(firstCcSolid, stamp: parameters.Stamp);
                                        if (firstSolid != null)
                                        {
                                            DataCenter.Instance.GmSolids.Add(firstSolid, parameters.Stamp != null, parameters.Stamp);
                                        }
                                    }

                                    var secondCcSolid = CcSolidCreator.CreateSolid(secondRevolvedSolid.SolidBrep.OuterBoundary.Faces);
                                    if (secondCcSolid != null)
                                    {
                                        var secondSolid = GmSolid.Create(secondCcSolid, stamp: parameters.Stamp);
                                        if (secondSolid != null)
                                        {
                                            DataCenter.Instance.GmSolids.Add(secondSolid, parameters.Stamp != null, parameters.Stamp);
                                        }
                                    }
                                }

                                // Hole solids of each half are registered as separate solids
                                // whenever solids are created, whichever parametric choice was
                                // made.
                                if (firstRevolvedSolid.HasHoleSolids)
                                {
                                    foreach (var item in firstRevolvedSolid.HoleSolids)
                                    {
                                        var holeSolid = GmSolid.Create(item, stamp: parameters.Stamp);
                                        if (holeSolid != null)
                                        {
                                            DataCenter.Instance.GmSolids.Add(holeSolid, parameters.Stamp != null, parameters.Stamp);
                                        }
                                    }
                                }

                                if (secondRevolvedSolid.HasHoleSolids)
                                {
                                    foreach (var item in secondRevolvedSolid.HoleSolids)
                                    {
                                        var holeSolid = GmSolid.Create(item, stamp: parameters.Stamp);
                                        if (holeSolid != null)
                                        {
                                            DataCenter.Instance.GmSolids.Add(holeSolid, parameters.Stamp != null, parameters.Stamp);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A partial revolution produces a single solid, using the same
                            // collapse, detach and register steps as the full-turn case.
                            var revolvedSolid = CcRevolvedSolid.Create(CcSurface, parameters.Arc.Axis, parameters.Arc.Angle);
                            // A partial turn that fails validation creates nothing, but the save
                            // and the bounding-box flag still apply.
                            if (revolvedSolid != null && revolvedSolid.IsValid)
                            {
                                BrepConverter.Convert(revolvedSolid.SolidBrep, parameters.Stamp);

                                // As with extrusion, only circular surfaces get their inner
                                // geometry marked non-collapsible.
                                if (CcSurface is CcCircularSurface)
                                {
                                    foreach (var item in revolvedSolid.SolidBrep.GetAllPoints(CcBoundaryType.Holes))
                                    {
                                        item.Brep.IsCollapsible = false;
                                    }
                                    foreach (var item in revolvedSolid.SolidBrep.GetAllCurves(CcBoundaryType.Holes))
                                    {
                                        item.Brep.IsCollapsible = false;
                                    }
                                    foreach (var item in revolvedSolid.SolidBrep.GetAllSurfaces(CcBoundaryType.Holes))
                                    {
                                        item.Brep.IsCollapsible = false;
                                    }
                                }

                                if (parameters.CanCreateSolidsAfterRevolve == false || parameters.KeepParametric == false)
                                {
                                    foreach (var item in revolvedSolid.SolidBrep.OuterBoundary.Faces)
                                    {
                                        item.RemoveParent(revolvedSolid);
                                    }
                                }

                                if (parameters.CanCreateSolidsAfterRevolve)
                                {
                                    if (parameters.KeepParametric)
                                    {
                                        DataCenter.Instance.GmSolids.Add(new GmRevolvedSolid(revolvedSolid, stamp: parameters.Stamp), true, parameters.Stamp);
                                    }
                                    else
                                    {
                                        var ccSolid = CcSolidCreator.CreateSolid(revolvedSolid.SolidBrep.OuterBoundary.Faces);
                                        if (ccSolid != null)
                                        {
                                            var newSolid = GmSolid.Create(ccSolid, stamp: parameters.Stamp);
                                            if(newSolid != null)
                                            {
                                                DataCenter.Instance.GmSolids.Add(newSolid, parameters.Stamp != null, parameters.Stamp);
                                            }
                                        }
                                    }

                                    if (revolvedSolid.HasHoleSolids)
                                    {
                                        foreach (var item in revolvedSolid.HoleSolids)
                                        {
                                            var holeSolid = GmSolid.Create(item, stamp: parameters.Stamp);
                                            if (holeSolid != null)
                                            {
                                                DataCenter.Instance.GmSolids.Add(holeSolid, parameters.Stamp != null, parameters.Stamp);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // A plain rotation turns the surface by the arc angle about the arc
                        // plane's normal through the arc centre.
                        CcSurface.Rotate(parameters.Arc.Angle, parameters.Arc.Plane.Normal, parameters.Arc.Center);

                        foreach (var item in OuterBoundary.Vertices)
                        {
                            item.RefreshLocationFromCcPoint(parameters.Stamp);
                        }

                        UpdateProperties(createRBO: false);
                    }

                    DataCenter.Instance.NeedToUpdateBoundingBox = true;
                }
            }
        }

        /// <summary>
        /// Hole and trim surfaces are written only nested inside their parent, while
        /// SerializingHoleOrTrimSurfaces is set. At top level they return false, so they are not
        /// written twice.
        /// </summary>
        protected Boolean CanSerialize()
        {
            if (ActiveState.SerializingHoleOrTrimSurfaces)
            {
                return true;
            }
            if (IsHoleSurface || this is GmTrimSurface)
            {
                  return false;
            }
            return true;
        }

		public override void Serialize(XmlWriter writer)
        {            
            // The base attributes are written first, then the surface links. Each link attribute
            // is written only when the link exists.
            base.Serialize(writer);           
            
            if (OuterBoundary != null && OuterBoundary.Edges != null)
            {
                writer.WriteAttributeString("OuterBoundaryEdges", OuterBoundary.Edges.Select(e => e.Id).ToArray().ToStringSeparatedByComma());
            }
            // For example, parent solids 3 and 7 are written as their Ids joined by
            // ToStringSeparatedByComma.
            if (ParentSolids.Count() > 0)
            {
                writer.WriteAttributeString("Solids", ParentSolids.Select(ss => ss.Id).ToArray().ToStringSeparatedByComma());
            }
            if (_springType != null)
            {
                writer.WriteAttributeString("SpringType", _springType.Id.ToString());
            }
            if (_parentInterface != null)
            {
                writer.WriteAttributeString("Interface3d", _parentInterface.Id.ToString());
            }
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

            SuffixSerialization(writer);

            if (this.HasShellVector)
            {
                // V1 is written as "x,y,z" and read back by DeserializeFrom.
                writer.WriteAttributeString("ShellV1", new Double[] { ShellVectorV1[0], ShellVectorV1[1], ShellVectorV1[2] }.ToStringSeparatedByComma());
                writer.WriteAttributeString("ShellV1Def", ShellVectorV1Def.ToString());
            }

            if(this.HasShellProperties)
            {
                // NormalsReversed is written whenever shell properties exist, even without V1.
                writer.WriteAttributeString("NormalsReversed", CcSurface.ShellProperties.OrientationReversed.ToString());
            }
            if (ParentShellSolid != null)
            {
                writer.WriteAttributeString("ParentShellSolid", ParentShellSolid.Id.ToString());
            }
            if (ParentBeamSolid != null)
            {
                writer.WriteAttributeString("ParentBeamSolid", ParentBeamSolid.Id.ToString());
            }
            if (MacroElementSelectionName != null)
            {
                writer.WriteAttributeString("MacroElementSelectionName", MacroElementSelectionName);
            }
        }

        /// <summary>
        /// The flag is set only around the nested writes, so hole surfaces pass CanSerialize here
        /// and nowhere else.
        /// </summary>
        protected void SerializeHoleSurfaces(XmlWriter writer)
        {
            if (HasHoleSurfaces)
            {
                // The flag lets the nested surfaces pass CanSerialize.
                ActiveState.SerializingHoleOrTrimSurfaces = true;

                writer.WriteStartElement("HoleSurfaces");
                foreach (var item in HoleSurfaces)
                {
                    item.Serialize(writer);
                }
                writer.WriteEndElement();

                ActiveState.SerializingHoleOrTrimSurfaces = false;
            }
        }

        protected void SerializeShellOrHoleSurfaces(XmlWriter writer)
        {
            // When trims exist, only the trims are written here and the holes are not.
            if (HasTrimSurfaces)
            {
                SerializeTrimSurfaces(writer);
            }
            else
            {
                SerializeHoleSurfaces(writer);
            }            
        }

        protected void SerializeTrimSurfaces(XmlWriter writer)
        {
            if (HasTrimSurfaces)
            {
                // Same nesting as for holes, under a TrimSurfaces element.
                ActiveState.SerializingHoleOrTrimSurfaces = true;

                writer.WriteStartElement("TrimSurfaces");
                foreach (var item in TrimSurfaces)
                {
                    item.Serialize(writer);
                }
                writer.WriteEndElement();

                ActiveState.SerializingHoleOrTrimSurfaces = false;
            }
        }

        protected void DeserializeHoleSurfaces(XElement element)
        {
            var holesElement = element.Element("HoleSurfaces");
            if (holesElement != null)
            {
                foreach (var holeElement in holesElement.Elements())
                {
                    // The element being read is published through ActiveState while its
                    // deserializer runs.
                    ActiveState.ActiveXElement = holeElement;

                    var elementName = holeElement.Name.LocalName;
                    Type t;
                    if (!DataCenter.Instance.GmSurfaces.SerializableItemTypes.TryGetValue(elementName, out t))
                    {
                        // An element name with no registered surface type is reported and skipped.
                        RegularMessages.ErrorNotSupportedSerializeElementName(elementName, MessageDisplayType.None);
                    }
                    else
                    {
                        // The concrete type is looked up by element name, and its public static
                        // DeserializeFromProject is called. FlattenHierarchy also finds the method
                        // when it is declared on a base class.
                        var method = t.GetMethod("DeserializeFromProject", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
                        var parameters = new object[] { holeElement };
                        var surface = (GmSurface)method.Invoke(null, parameters);
                        if (surface != null)
                        {
                            // The hole is attached to the Cc surface as well (true), then
                            // registered under the Id it was saved with.
                            this.AddHoleSurface(surface, true);                            
                            DataCenter.Instance.GmSurfaces.Add(surface.Id, surface, true);
                        }
                        ActiveState.ActiveXElement = null;
                    }
                }
            }
        }

        protected void DeserializeTrimSurfaces(XElement element)
        {
            // The older element name "ShellSurfaces" is still accepted when "TrimSurfaces" is
            // absent.
            var trimsElement = element.Element("TrimSurfaces") ?? element.Element("ShellSurfaces");
            if (trimsElement != null)
            {
                foreach (var trimElement in trimsElement.Elements())
                {
                    ActiveState.ActiveXElement = trimElement;

                    var elementName = trimElement.Name.LocalName;
                    Type t;
                    if (!DataCenter.Instance.GmSurfaces.SerializableItemTypes.TryGetValue(elementName, out t))
                    {
                        RegularMessages.ErrorNotSupportedSerializeElementName(elementName, MessageDisplayType.None);
                    }
                    else
                    {
                        var method = t.GetMethod("DeserializeFromProject", BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy);
                        var parameters = new object[] { trimElement };
                        // The result is cast to GmTrimSurface, so only trim types belong under
                        // this element.
                        var surface = (GmTrimSurface)method.Invoke(null, parameters);                        
                        if (surface != null)
                        {
                            surface.BackgroundSurface = this;
                            // A background surface with trims is locked. Trims are added to the
                            // list directly, without changing the Cc surface, whose trims come
                            // from its own stored geometry.
                            IsLocked = true;

                            if (_trimSurfaces == null)
                            {
                                _trimSurfaces = new List<GmTrimSurface>();
                            }
                            _trimSurfaces.Add(surface);

                            // Registered under its saved Id, matching the hole path.
                            DataCenter.Instance.GmSurfaces.Add(surface.Id, surface, true);
                        }
                        ActiveState.ActiveXElement = null;
                    }
                }
            }
        }

        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);
            
            Int32[] outerBoundaryEdgeLinkIds;
            // Without OuterBoundaryEdges the rest of the element is not read, including trims and
            // holes.
            if (!element.TryLoadArrayAttribProperty("OuterBoundaryEdges", out outerBoundaryEdgeLinkIds))
            {
                return;
            }
            // The edge Ids are kept for Link and for undo.
            _outerBoundaryEdgeLinkIds = outerBoundaryEdgeLinkIds;

            var attrib = element.Attribute("Solids");
            Int32[] ids;
            // Parent solid Ids are taken only when the attribute parses as an Int32 list.
            // Otherwise the Id array keeps its previous value.
            if (attrib != null && ParserHelper.TryParseArraySeparatedByComma(attrib.Value, out ids, MessageDisplayType.None))
            {
                _parentSolidLinkIds = ids;
            }

            attrib = element.Attribute("SpringType");
            Int32 springTypeId;
            // Each single-Id link below stays at its current value when its attribute is missing
            // or does not parse.
            if (attrib != null && ParserHelper.TryParse(attrib.Value, out springTypeId, MessageDisplayType.None, true))
            {
                _springTypeLinkId = springTypeId;
            }

            attrib = element.Attribute("Interface3d");
            Int32 interfaceId;
            if (attrib != null && ParserHelper.TryParse(attrib.Value, out interfaceId, MessageDisplayType.None, true))
            {
                _parentInterfaceLinkId = interfaceId;
            }            

            attrib = element.Attribute("ShellV1");
            double[] v1if;
            if (attrib != null && attrib.Value.TryParseArraySeparatedByComma(out v1if, MessageDisplayType.None))
            {
                // ShellV1 must have exactly three components, and it is kept only when ShellV1Def
                // also parses. Otherwise no V1 is restored and DeserializePostLink sets no shell.
                if (v1if.Length != 3)
                {
                    RegularMessages.ErrorWrongNumberOfParameters("ShellV1", v1if.Length, 3, MessageDisplayType.None);
                }
                else
                {
                    attrib = element.Attribute("ShellV1Def");
                    CcVectorVxDef v1Def;
                    if (attrib != null && ParserHelper.TryParse(attrib.Value, out v1Def, MessageDisplayType.None, true))
                    {
                        _dShellV1 = new CcVector3d(v1if[0], v1if[1], v1if[2]);
                        _dShellV1Def = v1Def;
                    }
                }
            }

            // A value that does not parse leaves _dNormalsReversed false, its default.
            attrib = element.Attribute("NormalsReversed");
            Boolean reversed;
            if (attrib != null && ParserHelper.TryParse(attrib.Value, out reversed, MessageDisplayType.None, true))
            {
                _dNormalsReversed = reversed;
            }

            attrib = element.Attribute("ParentShellSolid");
            Int32 parentShellSolidLinkId;
            if (attrib != null && ParserHelper.TryParse(attrib.Value, out parentShellSolidLinkId, MessageDisplayType.None, true))
            {
                _parentShellSolidLinkId = parentShellSolidLinkId;
            }

            attrib = element.Attribute("ParentBeamSolid");
            Int32 parentBeamSolidLinkId;
            if (attrib != null && ParserHelper.TryParse(attrib.Value, out parentBeamSolidLinkId, MessageDisplayType.None, true))
            {
                _parentBeamSolidLinkId = parentBeamSolidLinkId;
            }

            attrib = element.Attribute("MacroElementSelectionName");
            if(attrib != null)
            {
                MacroElementSelectionName = attrib.Value;
            }

            // Trims are read before holes. Both registrations happen while the element is being
            // read, before any Link call.
            DeserializeTrimSurfaces(element);
            DeserializeHoleSurfaces(element);
        }

        /// <summary>
        /// Linking runs only during deserialization. Hole and trim surfaces are linked by their
        /// parent, inside DeserializePostLink, and not on their own.
        /// </summary>
        protected Boolean CanDeserializeLink()
        {
            if (!ActiveState.Deserializing)
            {
                return false;
            }
            if (ActiveState.LinkingHoleOrTrimSurfaces)
            {
                return true;
            }
            if (IsHoleSurface || this is GmTrimSurface)
            {
                return false;
            }
            return true;
        }

        public override void Link()
        {
            base.Link();
            List<GmSolid> solids;
            // A failed lookup empties the parent set instead of keeping stale solids.
            if (FindHelper.TryFindEntities(_parentSolidLinkIds, DataCenter.Instance.GmSolids, out solids, MessageDisplayType.None))
            {
                _parentSolids = new HashSet<GmSolid>(solids);
            }
            else
            {
                _parentSolids.Clear();
            }

            GmInterface3d interface3d;
            // Any Id that is not found, including 0, clears the interface link.
            if (FindHelper.TryFindEntity<GmInterface3d>(_parentInterfaceLinkId, DataCenter.Instance.GmInterfaces3d, out interface3d, MessageDisplayType.None))
            {
                _parentInterface = interface3d;
            }
            else
            {
                _parentInterface = null;
            }

            ElementType elementType;
            if (FindHelper.TryFindEntity<ElementType>(_springTypeLinkId, DataCenter.Instance.ElementTypes, out elementType, MessageDisplayType.None))
            {
                var springType = elementType as SpringSurfaceType;
                if (springType == null)
                {
                    // An element type that is not a spring surface type is reported, and
                    // _springType keeps its previous value.
                    RegularMessages.ErrorNotTypeOf(elementType.Name, nameof(SpringSurfaceType), MessageDisplayType.None);
                }
                else
                {
                    _springType = springType;
                }                
            }
            else
            {
                _springType = null;
            }

            GmSolid solid;
            // The shell and beam solid links follow the same pattern: a missing Id gives null.
            if (FindHelper.TryFindEntity<GmSolid>(_parentShellSolidLinkId, DataCenter.Instance.GmSolids, out solid, MessageDisplayType.None))
            {
                ParentShellSolid = solid;
            }
            else
            {
                ParentShellSolid = null;
            }

            GmSolid solid2;
            if (FindHelper.TryFindEntity<GmSolid>(_parentBeamSolidLinkId, DataCenter.Instance.GmSolids, out solid2, MessageDisplayType.None))
            {
                ParentBeamSolid = solid2;
            }
            else
            {
                ParentBeamSolid = null;
            }

            // Hole, trim and parent-hole links are resolved from Ids only outside loading and
            // import. During loading they are attached by DeserializeTrimSurfaces and
            // DeserializeHoleSurfaces.
            if (!ActiveState.Deserializing && !ActiveState.Importing)
            {
                List<GmSurface> surfaces;
                if (FindHelper.TryFindEntities(_holeSurfacesLinkIds, DataCenter.Instance.GmSurfaces, out surfaces, MessageDisplayType.None))
                {
                    _holeSurfaces = surfaces;
                }                
                else
                {                    
                    _holeSurfaces = null;
                }
                
                if (FindHelper.TryFindEntities(_trimSurfacesLinkIds, DataCenter.Instance.GmSurfaces, out surfaces, MessageDisplayType.None))
                {
                    // Only GmTrimSurface instances are kept from the lookup.
                    _trimSurfaces = surfaces.OfType<GmTrimSurface>().ToList();
                }
                else
                {
                    _trimSurfaces = null;
                }

                GmSurface surface;
                if (FindHelper.TryFindEntity<GmSurface>(_parentHoleSurfaceLinkId, DataCenter.Instance.GmSurfaces, out surface, MessageDisplayType.None))
                {
                    _parentHoleSurface = surface;
                }
                else
                {                    
                    _parentHoleSurface = null;
                }
            }

            // On undo or redo the Gm links are the source of truth and are pushed back into the Cc
            // geometry: Id, layer, parents, interface, parent hole, trims, holes and outer edges.
            if (ActiveState.UndoRedoInProcess && CcGeometry != null)
            {
                CcGeometry.Id = Id;
                SetLayerToCcGeometry();
                // The Cc parents are replaced with the Cc solids of the resolved Gm parents.
                CcGeometry.SetParents(_parentSolids.Select(s => s.CcSolid));

                CcSurface.ParentInterface = _parentInterface != null ? _parentInterface.CcInterface3d : null;
                CcSurface.ParentHoleSurface = _parentHoleSurface != null ? _parentHoleSurface.CcSurface : null;

                // Trim and hole lists on the Cc surface are cleared first and rebuilt only when
                // the Gm lists exist.
                CcSurface.TrimSurfaces = null;
                if (_trimSurfaces != null)
                {
                    CcSurface.TrimSurfaces = _trimSurfaces.Select(s => s.CcTrimSurface).ToList();
                }

                CcSurface.HoleSurfaces = null;
                if (_holeSurfaces != null)
                {
                    CcSurface.HoleSurfaces = _holeSurfaces.Select(s => s.CcSurface).ToList();
                }

                List<GmCurve> outerEdges;
                if (FindHelper.TryFindEntities(_outerBoundaryEdgeLinkIds, DataCenter.Instance.GmCurves, out outerEdges, MessageDisplayType.None))
                {                    
                    var outerBoundary = CcSurface.SurfaceBrep.OuterBoundary;
                    // The outer edges are swapped only when the restored edge count matches the
                    // current boundary, so the existing orientation array still lines up index by
                    // index.
                    if (outerEdges.Count == outerBoundary.Edges.Count)
                    {
                        CcSurface.ReplaceAllOuterBoundaryEdges(outerEdges.OfType<GmSimpleCurve>().Select(c => c.CcSimpleCurve).ToList(), outerBoundary.EdgesOrientations);
                    }

                    // The boundary wrapper is rebuilt even when the edge counts differ, so it
                    // reflects whatever edges the Cc boundary holds.
                    OuterBoundary = new GmSurfaceBoundary(outerBoundary, this);
                }
            }

            this.RaisePropertyChanged(() => SpringType);
            this.RaisePropertyChanged(() => ParentInterface);
            this.RaisePropertyChanged(() => OuterBoundary);
            this.RaisePropertyChanged(() => ParentSolids);
            this.RaisePropertyChanged(() => ParentShellSolid);
            this.RaisePropertyChanged(() => ParentBeamSolid);
        }

        /// <summary>
        /// Link Ids are refreshed recursively for edges, holes and trims. Absent single links
        /// become 0.
        /// </summary>
        public override void UpdateLinkIds()
        {
            base.UpdateLinkIds();

            // Edge Ids are refreshed along with each edge's own link Ids.
            if (OuterBoundary != null && OuterBoundary.Edges != null)
            {
                _outerBoundaryEdgeLinkIds = OuterBoundary.Edges.Select(e => e.Id).ToArray();
                foreach (var item in OuterBoundary.Edges)
                {
                    item.UpdateLinkIds();
                }
            }
            
            // When no holes or trims remain, the previous hole and trim Id arrays are left
            // unchanged.
            if (HasHoleSurfaces)
            {
                _holeSurfacesLinkIds = HoleSurfaces.Select(h => h.Id).ToArray();
                foreach (var item in HoleSurfaces)
                {
                    item.UpdateLinkIds();
                }
            }
            if (HasTrimSurfaces)
            {
                _trimSurfacesLinkIds = TrimSurfaces.Select(s => s.Id).ToArray();
                foreach (var item in TrimSurfaces)
                {
                    item.UpdateLinkIds();
                }
            }

            // Single links missing at this point are stored as 0, which Link then fails to
            // resolve, leaving them null.
            _parentSolidLinkIds = ParentSolids.Select(ss => ss.Id).ToArray();
            _springTypeLinkId = SpringType != null ? SpringType.Id : 0;            
            _parentInterfaceLinkId = ParentInterface != null ? ParentInterface.Id : 0;
            _parentShellSolidLinkId = ParentShellSolid != null ? ParentShellSolid.Id : 0;
            _parentBeamSolidLinkId = ParentBeamSolid != null ? ParentBeamSolid.Id : 0;
            _parentHoleSurfaceLinkId = ParentHoleSurface != null ? ParentHoleSurface.Id : 0;
        }

        public override String T3dString(Boolean useParams)
        {
            var sb = new StringBuilder();
            CcNurbsSurface nurbsSurface;
            // The face text comes first. The NURBS surface it reports is passed on to
            // T3dFacePolygon further down.
            sb.Append(CcSurface.T3dFace(out nurbsSurface));

            T3dStringCommon(sb);

            // Advanced mesh parameters add patch text only when they are the surface variant and
            // the face is a patch.
            if (CcSurface.T3dFaceType == T3dFaceType.Patch && _feMeshAdvancedParams is Data.T3d.FEMeshAdvancedSurfaceParams advancedSurfaceParams)
            {
                sb.Append(advancedSurfaceParams.T3dPatchString());
            }

            if (CcSurface.T3dFaceType == T3dFaceType.Patch || CcSurface.T3dFaceType == T3dFaceType.Surface)
            {
                // Fixed curves and vertices are written only for planar and hole faces.
                var fixedCurves = DataCenter.Instance.GmCurves.Where(c => c.FixedToGeometryMesh == this).ToArray();
                if (fixedCurves.Length > 0)
                {
                    sb.FormatAppend($" fixed curve {fixedCurves.Select(g => g.Id).ToArray().ToStringSeparatedByComma()}");
                }
            }

            if (ElementType != null &&
                (ElementType.Geometry is Geometry2D ||
                    (CcSurface.IsShell && CcSurface.ShellProperties.LCSs != null)))
            {
                // The two element groups come from ElementGeometryId scaled by GroupIdMultiplier.
                // For example, Id 3 with multiplier 10 gives "elemgroup 31 32".
                Int32 id = ElementGeometryId * ElementType.GroupIdMultiplier;
                // The interpolated string is already formatted, so AppendFormat adds it as is.
                sb.AppendFormat($" elemgroup {id + 1} {id + 2}");
                sb.Append(" output yes");
                if (CcSurface.IsShell &&
                    CcSurface.ShellProperties.T3dLCS != null)
                {
                    sb.Append(CcSurface.ShellProperties.T3dLCS.T3dLCSString());
                }
            }
            else
            {
                // A face with no usable element type is written as "output no" only when no parent
                // solid has an element type either.
                if (ParentSolids.Count(s => s.ElementType != null) == 0)
                {
                    sb.Append(" output no");
                }
            }

            var polyString = CcSurface.T3dFacePolygon(nurbsSurface);
            // Polygon text, when present, goes on its own line after the face attributes.
            if (!String.IsNullOrEmpty(polyString))
            {
                sb.AppendLine();
                sb.Append(polyString);
            }

            if (CcSurface.T3dFaceType == T3dFaceType.Patch || CcSurface.T3dFaceType == T3dFaceType.Surface)
            {
                // A vertex counts only when it is fixed to a surface-type geometry whose Id
                // matches this one.
                var fixedPoints = DataCenter.Instance.GmPoints.Where(p => p.FixedToGeometryMesh != null && p.FixedToGeometryMesh.CcGeometry.ObjectType == CcObjectType.Surface && p.FixedToGeometryMesh.Id == this.Id);
                if (fixedPoints.Count() > 0)
                {
                    // Each fixed vertex is written as its own " fixed vertex" entry.
                    foreach (var item in fixedPoints)
                    {
                        sb.AppendFormat($" fixed vertex {item.Id}");
                    }
                }
            }

            return sb.ToString();
        }

        public override String T3dPrefixWithId
        {
            get
            {
                // The prefix follows the face type: "P" for planar and "S" for shell. Id 12 gives
                // "P12"; other face types get an empty prefix.
                if (this.CcSurface.T3dFaceType == T3dFaceType.Patch)
                {
                    return "P" + Id.ToString();
                }
                else if (CcSurface.T3dFaceType == T3dFaceType.Shell)
                {
                    return "S" + Id.ToString();
                }
                return String.Empty;
            }
        }

        public override String T3dSelectionName(Boolean isNode = true, Boolean isReinf= false)
        {
            // An explicit macro-element selection name overrides the generated name.
            if (MacroElementSelectionName != null)
            {
                return MacroElementSelectionName;
            }

            if (CcSurface.T3dFaceType == T3dFaceType.Patch)
            {
                // Generated names combine a node or element marker with the face letter, for
                // example "$N$P12" or "$E$S12". Unknown face types give an empty string.
                if (isNode)
                {
                    return "$N$P" + _id.ToString();
                }
                return "$E$P" + _id.ToString();
            }
            else if (CcSurface.T3dFaceType == T3dFaceType.Shell)
            {
                if (isNode)
                {
                    return "$N$S" + _id.ToString();
                }
                return "$E$S" + _id.ToString();
            }
            else if (CcSurface.T3dFaceType == T3dFaceType.Surface)
            {
                if (isNode)
                {
                    return "$N$H" + _id.ToString();
                }
                return "$E$H" + _id.ToString();
            }

            return String.Empty;
        }
        #endregion Serialize / Deserialize        

        #endregion Methods
    }
}
