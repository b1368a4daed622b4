/*
 * Abstract base for geometric objects. It holds a CcGeometry, display flags, and links to an
 * element type, conditions, monitors, a selection, a construction process, four FE mesh parameter
 * sets, a layer, a group and a geometry it is fixed to. Every link-changing method follows the
 * same steps: record this object with the CommandStamp, optionally detach from the old target and
 * attach to the new one, raise a property change, then refresh a parallel set of integer link ids.
 * Deserialization and WithLinkIds cloning fill only those ids, so Link must run once the
 * DataCenter collections hold the targets. Link turns the ids into references and filters each one
 * through the matching assign predicate.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using OpenTK.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
	public abstract class GmObject : ObservableObject, IProjectEntity, IDrawable, ISerializableObject, ILinked, ITransformable
	{
		#region Private Members

		/// <summary>
		/// True only while a constructor runs, so the Name setter does not raise NameWasChanged for
		/// the initial name.
		/// </summary>
		private bool _initializing;
		/// <summary>
		/// Read and written through IsVisibleInCollection, whose setter also keeps the DataCenter
		/// point and curve visibility counts in step.
		/// </summary>
		protected bool _isVisibleInCollection = true;
		protected bool _isVisible = true;
		protected int _id;
		protected string _name;
		protected bool _isSelected;
		protected bool _isLocked;
		protected bool _isFrozen;
		protected string _toolTip;
		protected bool _isFocused;
		protected bool _isHighlighted;
		protected bool _isShownLabel;

		/// <summary>
		/// Snapshot filled by SaveState and consumed by RestoreState; the values mean nothing
		/// unless _savedDrawableState is true.
		/// </summary>
		private bool _savedIsLocked;
		private bool _savedIsSelected;
		private bool _savedIsVisible;
		private bool _savedIsFocused;
		private bool _savedIsHighlighted;
		private bool _savedIsShownLabel;
		/// <summary>
		/// Guard flag set by SaveState and cleared by RestoreState, so a restore applies a snapshot
		/// at most once and does nothing if no snapshot was taken.
		/// </summary>
		private bool _savedDrawableState;

		/// <summary>
		/// Geometric model.
		/// </summary>
		private CcGeometryBase _ccGeometryBase;

		/// <summary>
		/// Kept in insertion order; AddCondition and AddMonitor append without checking for an
		/// existing entry, and HasCondition/HasMonitor use List.Contains.
		/// </summary>
		protected List<AmMonitor> _amMonitors = new List<AmMonitor>();
		protected List<AmCondition> _amConditions = new List<AmCondition>();
		private AmConstructionProcess _constructionProcess;
		/// <summary>
		/// Nullable; the Color setter compares with the current value, so assigning null over null
		/// or the same color twice raises no event.
		/// </summary>
		private Color4? _color;
		private Layer _layer;
		protected FEMeshSizeParams _feMeshSizeParams;
		protected FEMeshTypeParams _feMeshTypeParams;
		protected FEMeshAdvancedParams _feMeshAdvancedParams;
		protected FEMeshExtrusionParams _feMeshExtrusionParams;
		protected ElementType _elementType;
		protected GmGroup _gmGroup;

		// These fields are temporary and are used only to be passed from
		// deserialization to serialization (after deserialization, these
		// fields are typically initialized with identical values).
		private int[] _conditionLinkIds;
		/// <summary>
		/// Like the other link-id fields, this holds ids rather than references and is read by
		/// Link; 0 (or null for arrays and the tuple) stands for no link.
		/// </summary>
		private int[] _monitorLinkIds;
		private int _selectionLinkId;
		private int _gmGroupLinkId;
		private int _elementTypeLinkId;
		private int _feMeshSizeParamsLinkId;
		private int _feMeshTypeParamsLinkId;
		private int _feMeshAdvancedParamsLinkId;
		private int _feMeshExtrusionParamsLinkId;
		private int _layerLinkId;
		private int _constructionProcessLinkId;
		/// <summary>
		/// Pairs the fixed geometry's id with its type, because Link needs the type to know which
		/// DataCenter collection to search for the id.
		/// </summary>
		private Tuple<int, GmObjectType> _fixedToGeometryMeshLinkId;

		public int ElementGeometryId;

		#endregion

		#region Public Properties

		public abstract bool IsSelected { get; protected set; }
		/// <summary>
		/// Object type of the geometric entity.
		/// </summary>
		public abstract GmObjectType GmObjectType { get; }

		#endregion

		#region Public Methods

		public abstract string T3dSelectionName(bool isNode = true, bool isReinf = false);

		#endregion

		#region Public Events

		public static event Action<GmObject> NameWasChanged;

		#endregion

		#region Constructors

		/// <summary>
		/// The name argument goes through the Name property while _initializing is true, so
		/// SetProperty runs but NameWasChanged is suppressed.
		/// </summary>
		protected GmObject(string name = null)
		{
			// Set initializing state to true.
			_initializing = true;

			// Set name.
			Name = name;

			// Autoset label shown based on other objects of the same type.
			if (!ActiveState.Deserializing && !ActiveState.Importing && !ActiveState.Scripting && ActiveState.ExecutingCommand == null)
			{
				// Auto-label applies only to interactive creation, not while deserializing,
				// importing, scripting or inside a command. Example: if the last surface in
				// DataCenter shows its label, a new surface starts with _isShownLabel true. Types
				// outside the six cases leave lastObject null and keep the default false.
				GmObject lastObject = null;
				switch (GmObjectType)
				{
					case GmObjectType.Point:        lastObject = DataCenter.Instance.GmPoints.LastOrDefault(); break;
					case GmObjectType.Curve:        lastObject = DataCenter.Instance.GmCurves.LastOrDefault(); break;
					case GmObjectType.Surface:      lastObject = DataCenter.Instance.GmSurfaces.LastOrDefault(); break;
					case GmObjectType.Solid:        lastObject = DataCenter.Instance.GmSolids.LastOrDefault(); break;
					case GmObjectType.Interface2d:  lastObject = DataCenter.Instance.GmInterfaces2d.LastOrDefault(); break;
					case GmObjectType.Interface3d:  lastObject = DataCenter.Instance.GmInterfaces3d.LastOrDefault(); break;
				}

				if (lastObject != null && lastObject.IsShownLabel)
				{
					// Assigned to the field rather than to IsShownLabel, so no property-change
					// notification is raised during construction.
					_isShownLabel = true;
				}
			}

			// Set initializing state back to false.
			_initializing = false;
		}

		/// <summary>
		/// WithLinkIds copies only link ids, to be resolved later by Link; WithLinks shares
		/// the same linked objects without registering cross links; any other clone type keeps only
		/// the layer.
		/// </summary>
		protected GmObject(GmObject gmObject, CloneTypes cloneType)
		{
			// Set initializing state to true.
			_initializing = true;

			// The clone takes the source's Id and ImportedId directly through the fields, without
			// going through SetId and its IdLock check, so source and clone share the same Id.
			_id = gmObject.Id;
			ImportedId = gmObject.ImportedId;
			_name = gmObject.Name;
			_isVisible = gmObject.IsVisible;
			_isShownLabel = gmObject.IsShownLabel;
			_isLocked = gmObject.IsLocked;
			_isFrozen = gmObject.IsFrozen;
			_isVisibleInCollection = gmObject.IsVisibleInCollection;

			switch (cloneType)
			{
				// Only integer ids are stored here, so the clone holds no references until Link
				// resolves them against DataCenter. A missing target becomes 0, or a null tuple
				// for the fixed mesh.
				case CloneTypes.WithLinkIds:
					_elementTypeLinkId = gmObject.ElementType != null ? gmObject.ElementType.Id : 0;
					_conditionLinkIds = gmObject.AmConditions.Select(c => c.Id).ToArray();
					_monitorLinkIds = gmObject.AmMonitors.Select(m => m.Id).ToArray();
					_selectionLinkId = gmObject.AmSelection != null ? gmObject.AmSelection.Id : 0;
					_feMeshSizeParamsLinkId = gmObject.FEMeshSizeParams != null ? gmObject.FEMeshSizeParams.Id : 0;
					_feMeshTypeParamsLinkId = gmObject.FEMeshTypeParams != null ? gmObject.FEMeshTypeParams.Id : 0;
					_feMeshAdvancedParamsLinkId = gmObject.FEMeshAdvancedParams != null ? gmObject.FEMeshAdvancedParams.Id : 0;
					_feMeshExtrusionParamsLinkId = gmObject.FEMeshExtrusionParams != null ? gmObject.FEMeshExtrusionParams.Id : 0;
					_layerLinkId = gmObject.Layer != null ? gmObject.Layer.Id : 0;
					_fixedToGeometryMeshLinkId = gmObject.FixedToGeometryMesh != null ? new Tuple<int, GmObjectType>(gmObject.FixedToGeometryMesh.Id, gmObject.FixedToGeometryMesh.GmObjectType) : null;
					_gmGroupLinkId = gmObject.GmGroup != null ? gmObject.GmGroup.Id : 0;
					_constructionProcessLinkId = gmObject.ConstructionProcess != null ? gmObject.ConstructionProcess.Id : 0;
					break;
				// Condition and monitor lists are copied into new lists, so later adds or removes
				// on the clone do not change the source's lists; the linked objects themselves are
				// the same instances. No Add/Set method is called, so those objects do not list
				// the clone.
				case CloneTypes.WithLinks:
					_elementType = gmObject.ElementType;
					_amConditions = new List<AmCondition>(gmObject.AmConditions);
					_amMonitors = new List<AmMonitor>(gmObject.AmMonitors);
					_feMeshSizeParams = gmObject.FEMeshSizeParams;
					_feMeshTypeParams = gmObject.FEMeshTypeParams;
					_feMeshAdvancedParams = gmObject.FEMeshAdvancedParams;
					_feMeshExtrusionParams = gmObject.FEMeshExtrusionParams;
					_layer = gmObject.Layer;
					// Only the reference is copied; the CcGeometry-level FixedGeometry and
					// FixedGeometryChildren links are not set by this constructor.
					FixedToGeometryMesh = gmObject.FixedToGeometryMesh;
					_gmGroup = gmObject.GmGroup;
					_constructionProcess = gmObject.ConstructionProcess;
					break;
				// Any other clone type keeps only the layer, and every other link and link id
				// stays at its default of null, empty or 0.
				default:
					_layer = gmObject.Layer;
					break;
			}

			// Set initializing state back to false.
			_initializing = false;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Compared against AccessLocks.EntityIdLock in SetId; any other value makes SetId refuse
		/// to change the id.
		/// </summary>
		public int IdLock { get; set; }
		public int Id => _id;
		public string Name
		{
			get => _name;
			set
			{
				// NameWasChanged is static, so one subscriber hears renames of every GmObject. It
				// fires only when SetProperty reports a change and no constructor, import,
				// deserialization or script is running.
				if (SetProperty(ref _name, value) && !_initializing && !ActiveState.Importing && !ActiveState.Deserializing && !ActiveState.Scripting)
				{
					NameWasChanged?.Invoke(this);
				}
			}
		}
		public int ImportedId { get; set; }
		/// <summary>
		/// Returns the geometry's SavedCcId, or 0 when there is no geometry yet.
		/// </summary>
		public int CcId => CcGeometry == null ? 0 : CcGeometry.SavedCcId;
		public virtual bool IsValid => CcGeometry != null && CcGeometry.IsValid;

		#region ISpaceEntity Properties

		public IProjectEntity AsIProjectEntity => this;
		public virtual bool IsLocked
		{
			get => _isLocked;
			set { SetProperty(ref _isLocked, value); }
		}
		public bool IsFrozen
		{
			// Frozen if either this object's own flag or its layer is frozen. Setting IsFrozen to
			// false clears only the own flag, so the getter still returns true while the layer
			// stays frozen.
			get => _isFrozen || (_layer != null && _layer.IsFrozen);
			set { SetProperty(ref _isFrozen, value); }
		}
		public string ToolTip
		{
			get => _toolTip;
			set { SetProperty(ref _toolTip, value); }
		}
		public bool IsVisibleInCollection
		{
			get => _isVisibleInCollection;
			set
			{
				// The point and curve counters change only on a real change, for objects with a
				// positive Id, and not during deserialization. Other geometry types change the
				// flag without touching any counter.
				if (SetProperty(ref _isVisibleInCollection, value) && Id > 0 && !ActiveState.Deserializing)
				{
					if (value)
					{
						// Increment count.
						if (this is GmPoint) { DataCenter.Instance.GmPoints.IncrementIsVisibleInCollectionCount(); }
						else if (this is GmCurve) { DataCenter.Instance.GmCurves.IncrementIsVisibleInCollectionCount(); }
					}
					else
					{
						// Decrement count.
						if (this is GmPoint) { DataCenter.Instance.GmPoints.DecrementIsVisibleInCollectionCount(); }
						else if (this is GmCurve) { DataCenter.Instance.GmCurves.DecrementIsVisibleInCollectionCount(); }
					}
				}
			}
		}

		#endregion

		#region IDrawable Properties

		public virtual bool IsVisible
		{
			get => _isVisible;
			set { SetProperty(ref _isVisible, value); }
		}
		public virtual bool IsFocused
		{
			get => _isFocused;
			protected set => _isFocused = value;
		}
		public virtual bool IsHighlighted
		{
			get => _isHighlighted;
			protected set => _isHighlighted = value;
		}
		public bool IsLayerVisible
		{
			// Returns false when no layer is assigned, not true.
			get => _layer != null ? _layer.IsVisible : false;
		}
		public virtual bool IsShownLabel
		{
			get => _isShownLabel;
			set { SetProperty(ref _isShownLabel, value); }
		}
		public IDrawable AsIDrawable => this;

		#endregion

		public CcGeometryBase CcGeometry
		{
			get => _ccGeometryBase;
			// Every assignment pushes the current layer id into the new geometry, so layer and
			// geometry agree whichever of the two is set first.
			protected set
			{
				_ccGeometryBase = value;
				SetLayerToCcGeometry();
			}
		}
		public CcBrep CcBrep => CcGeometry == null ? null : CcGeometry.Brep;
		/// <summary>
		/// Falls back to CcBoundingBox.Empty when either the geometry or its Brep is missing.
		/// </summary>
		public CcBoundingBox BoundingBox => CcGeometry == null || CcGeometry.Brep == null ? CcBoundingBox.Empty : CcGeometry.Brep.BoundingBox;
		/// <summary>
		/// Falls back to the origin when there is no geometry.
		/// </summary>
		public CcPoint3d CenterPoint => CcGeometry == null ? CcPoint3d.Origin : CcGeometry.Centroid;
		public IEnumerable<AmMonitor> AmMonitors => _amMonitors;
		public IEnumerable<AmCondition> AmConditions => _amConditions;
		/// <summary>
		/// Has a private setter, so outside code changes it only through SetSelection or Link.
		/// </summary>
		public AmSelection AmSelection { get; private set; }
		public AmConstructionProcess ConstructionProcess => _constructionProcess;
		public Color4? Color
		{
			get => _color;
			// The static ColorChanged event is raised with this object as sender and null event
			// args, only when the value actually differs.
			set
			{
				if (_color != value)
				{
					_color = value;
					ColorChanged?.Invoke(this, null);
				}
			}
		}
		public Layer Layer => _layer;
		public FEMeshSizeParams FEMeshSizeParams => _feMeshSizeParams;
		public FEMeshTypeParams FEMeshTypeParams => _feMeshTypeParams;
		public FEMeshAdvancedParams FEMeshAdvancedParams => _feMeshAdvancedParams;
		public FEMeshExtrusionParams FEMeshExtrusionParams => _feMeshExtrusionParams;
		public ElementType ElementType => _elementType;
		public GmGroup GmGroup => _gmGroup;
		public virtual string T3dPrefixWithId
		{
			get
			{
				// Builds a one-letter prefix plus the Id. Example: a curve with Id 12 gives "C12"
				// and a solid with Id 3 gives "R3". Interfaces and other types give an empty
				// string.
				switch (GmObjectType)
				{
					case GmObjectType.Point: return "V" + Id.ToString();
					case GmObjectType.Curve: return "C" + Id.ToString();
					case GmObjectType.Surface: return "S" + Id.ToString();
					case GmObjectType.Solid: return "R" + Id.ToString();
					default: return string.Empty;
				}
			}
		}
		public IEnumerable<GmObject> FixedGmObjects
		{
			// Lazily scans all points, curves, surfaces and solids in DataCenter on each
			// enumeration, yielding those whose FixedToGeometryMesh is this object; interfaces are
			// not scanned. The cost grows with the total number of geometries.
			get
			{
				foreach (GmPoint gmPoint in DataCenter.Instance.GmPoints)
				{
					if (gmPoint.FixedToGeometryMesh == this)
					{
						yield return gmPoint;
					}
				}

				foreach (GmCurve gmCurve in DataCenter.Instance.GmCurves)
				{
					if (gmCurve.FixedToGeometryMesh == this)
					{
						yield return gmCurve;
					}
				}

				foreach (GmSurface gmSurface in DataCenter.Instance.GmSurfaces)
				{
					if (gmSurface.FixedToGeometryMesh == this)
					{
						yield return gmSurface;
					}
				}

				foreach (GmSolid gmSolid in DataCenter.Instance.GmSolids)
				{
					if (gmSolid.FixedToGeometryMesh == this)
					{
						yield return gmSolid;
					}
				}
			}
		}
		public GmObject FixedToGeometryMesh { get; protected set; }
		public string FixedToGeometryMeshText
		{
			get
			{
				// Example: fixed to a curve with Id 4 gives "Curve 4". Returns null when nothing
				// is fixed or the target is an interface.
				if (FixedToGeometryMesh != null)
				{
					switch (FixedToGeometryMesh.GmObjectType)
					{
						case GmObjectType.Point: return string.Format("Point {0}", FixedToGeometryMesh.Id);
						case GmObjectType.Curve: return string.Format("Curve {0}", FixedToGeometryMesh.Id);
						case GmObjectType.Surface: return string.Format("Surface {0}", FixedToGeometryMesh.Id);
						case GmObjectType.Solid: return string.Format("Solid {0}", FixedToGeometryMesh.Id);
					}
				}

				return null;
			}
		}
		public string EmptyFallbackValue => string.Empty;
		public bool IsEmptyFallbackValue => false;
		public bool HasTrueErrors => false;
		public bool HasWarnings => false;
		public virtual bool HasInvalidShellOrBeamVectors => false;

		#endregion

		#region Protected Methods

		protected void SetLayerToCcGeometry()
		{
			// Does nothing when either the geometry or the layer is missing, so a later assignment
			// of the missing one must call it again, as the CcGeometry setter and Link do.
			if (CcGeometry != null && Layer != null)
			{
				CcGeometry.LayerId = Layer.Id;
			}
		}

		#endregion

		#region Public Methods

		public abstract void SaveToDataCenter(CommandStamp stamp);

		public void SetConstructionProcess(AmConstructionProcess process, bool removePreviousLink, bool createNewLink, CommandStamp stamp = null)
		{
			// With a stamp, this object is recorded in DataCenter before any field changes;
			// without one, nothing is recorded. The other link setters follow the same rule.
			if (stamp != null)
			{
				DataCenter.Instance.SaveGmObject(this, stamp);
			}

			// Remove old link.
			if (removePreviousLink && _constructionProcess != null)
			{
				// A process that can be assigned to a macro element holds one element, which is
				// cleared to null. Other processes have this geometry removed from their geometry
				// list. The false argument mirrors this method's own flags so the process does not
				// call back here.
				if (_constructionProcess.AssignableToMacroElement)
				{
					_constructionProcess.SetMacroElement(null, false, false, stamp);
				}
				else
				{
					_constructionProcess.RemoveGeometry(this, false, stamp);
				}
			}

			// Set new link.
			_constructionProcess = process;

			// Add to new cross link.
			if (createNewLink && _constructionProcess != null)
			{
				// For a macro-element process, only a GmMacroElementSolid is registered with it.
				// Any other geometry still stores the process in _constructionProcess but is not
				// added on the process side.
				if (_constructionProcess.AssignableToMacroElement)
				{
					if (this is GmMacroElementSolid element)
					{
						_constructionProcess.SetMacroElement(element, false, false, stamp);
					}
				}
				else
				{
					_constructionProcess.AddGeometry(this, false, stamp);
				}
			}

			RaisePropertyChanged(() => ConstructionProcess);

			// Refreshes every link id, not only the construction process id, so the ids always
			// reflect the current references after the change.
			UpdateLinkIds();
		}

		protected abstract void UpdateProperties(bool createRBO = true);

		/// <summary>
		/// IsValid is computed from the geometry, so this only raises the notification for bindings
		/// to re-read it.
		/// </summary>
		public void UpdateIsValid() => RaisePropertyChanged(() => IsValid);

		public bool IsSelectionGoingToBeLinked()
		{
			// True only while deserializing or importing, and only if the stored selection id is
			// already a key in DataCenter.AmSelections; Link skips LinkAmSelection while
			// deserializing.
			return (ActiveState.Deserializing || ActiveState.Importing) && DataCenter.Instance.AmSelections.ContainsKey(_selectionLinkId);
		}

		public string GetAmSelectionName(bool isNode = true)
		{
			// Empty string when no selection is linked.
			return AmSelection == null ? string.Empty : AmSelection.GetSelectionName(this, isNode);
		}

		public string SelectionName(bool canAssignOnlyToSelection, bool isNode = true, bool isReinf = false)
		{
			// The selection name is used only when a selection exists and the caller allows it.
			// Otherwise T3dSelectionName builds the name; that branch is the only one where isNode
			// and isReinf both reach a call here.
			return AmSelection != null && canAssignOnlyToSelection ? GetAmSelectionName() : T3dSelectionName(isNode, isReinf);
		}

		public string SelectionNameE(bool canAssignOnlyToSelection, bool isNode = true, bool isReinf = false)
		{
			return AmSelection != null && canAssignOnlyToSelection ? GetAmSelectionName(isNode) : T3dSelectionName(isNode, isReinf);
		}

		public string SelectionNameG(bool canAssignOnlyToSelection, bool isNode = true, bool isReinf = false)
		{
			// Both branches get the "_&G" suffix. In SelectionNameT below, only the
			// T3dSelectionName branch gets "_&T".
			return AmSelection != null && canAssignOnlyToSelection ? GetAmSelectionName(isNode) + "_&G" : T3dSelectionName(isNode, isReinf) + "_&G";
		}

		public string SelectionNameT(bool canAssignOnlyToSelection, bool isNode = true, bool isReinf = false)
		{
			return AmSelection != null && canAssignOnlyToSelection ? GetAmSelectionName() : T3dSelectionName(isNode, isReinf) + "_&T";
		}

		public abstract IEnumerable<GmObject> GetHighestGeometryParents();

		/// <summary>
		/// Removes each non-geometry link from both sides. Layer, group and fixed-mesh links are
		/// left in place.
		/// </summary>
		public virtual void ClearAllNonGeometryLinks(CommandStamp stamp)
		{
			// Remove link to currently assigned element type.
			if (ElementType != null)
			{
				SetElementType(null, true, false, stamp);
			}

			// Remove links to conditions.
			foreach (var condition in AmConditions.ToArray())
			{
				RemoveCondition(condition, true, stamp);
			}

			// Remove links to monitors.
			foreach (var monitor in AmMonitors.ToArray())
			{
				RemoveMonitor(monitor, true, stamp);
			}

			// Remove link to selection.
			if (AmSelection != null)
			{
				SetSelection(null, true, false, stamp);
			}

			// Remove link to construction process.
			if (ConstructionProcess != null)
			{
				SetConstructionProcess(null, true, false, stamp);
			}

			// Remove link to FE mesh size parameters.
			if (FEMeshSizeParams != null)
			{
				SetFEMeshSizeParams(null, true, false, stamp);
			}

			// Remove link to FE mesh type parameters.
			if (FEMeshTypeParams != null)
			{
				SetFEMeshTypeParams(null, true, false, stamp);
			}

			// Remove link to FE mesh advanced parameters.
			if (FEMeshAdvancedParams != null)
			{
				SetFEMeshAdvancedParams(null, true, false, stamp);
			}

			// Remove link to FE mesh extrusion parameters.
			if (FEMeshExtrusionParams != null)
			{
				SetFEMeshExtrusionParams(null, true, false, stamp);
			}
		}

		/// <summary>
		/// For each target geometry, this object's links are copied according to the assignItems
		/// flags. Each Set* call removes the target's previous link first. Conditions and monitors
		/// are added on top of whatever the target already has. This object's own links are
		/// unchanged.
		/// </summary>
		public virtual void CopyAllNonGeometryLinks(List<GmObject> geometryToRecieve, CommandStamp stamp, AssignItemsEnum assignItems = AssignItemsEnum.ElementTypes | AssignItemsEnum.FEMeshParams | AssignItemsEnum.Analysis)
		{
			// Set links.
			foreach (GmObject geometry in geometryToRecieve)
			{
				// Set element types.
				if (assignItems.HasFlag(AssignItemsEnum.ElementTypes))
				{
					// Set element type.
					if (ElementType != null)
					{
						geometry.SetElementType(ElementType, true, true, stamp);
					}
				}

				// Set analytical model.
				if (assignItems.HasFlag(AssignItemsEnum.Analysis))
				{
					// Set boundary conditions.
					foreach (AmCondition condition in AmConditions)
					{
						geometry.AddCondition(condition, true, stamp);
					}

					// Set monitors.
					foreach (AmMonitor monitor in AmMonitors)
					{
						geometry.AddMonitor(monitor, true, stamp);
					}

					// Set selection.
					if (AmSelection != null)
					{
						geometry.SetSelection(AmSelection, true, true, stamp);
					}

					// Set construction process.
					if (ConstructionProcess != null)
					{
						geometry.SetConstructionProcess(ConstructionProcess, true, true, stamp);
					}
				}

				// Set FE mesh.
				if (assignItems.HasFlag(AssignItemsEnum.FEMeshParams))
				{
					// Set FE size parameters.
					if (FEMeshSizeParams != null)
					{
						geometry.SetFEMeshSizeParams(FEMeshSizeParams, true, true, stamp);
					}

					// Set FE type parameters.
					if (FEMeshTypeParams != null)
					{
						geometry.SetFEMeshTypeParams(FEMeshTypeParams, true, true, stamp);
					}

					// Set FE element advanced parameters.
					if (FEMeshAdvancedParams != null)
					{
						geometry.SetFEMeshAdvancedParams(FEMeshAdvancedParams, true, true, stamp);
					}

					// Set FE element's extrusion parameters.
					if (FEMeshExtrusionParams != null)
					{
						geometry.SetFEMeshExtrusionParams(FEMeshExtrusionParams, true, true, stamp);
					}
				}
			}
		}

		/// <summary>
		/// Each link except the construction process is added here before being removed from the
		/// source, so the shared object never ends up with neither geometry attached.
		/// </summary>
		public virtual void TakeAllNonGeometryLinks(GmObject geometry, CommandStamp stamp)
		{
			// Take all non-geometry links from other geometry.

			// Catch element type.
			if (geometry.ElementType != null)
			{
				SetElementType(geometry.ElementType, true, true, stamp);
				geometry.SetElementType(null, true, false, stamp);
			}

			// Catch conditions.
			foreach (var condition in geometry.AmConditions.ToArray())
			{
				AddCondition(condition, true, stamp);
				geometry.RemoveCondition(condition, true, stamp);
			}

			// Catch monitors.
			foreach (var monitor in geometry.AmMonitors.ToArray())
			{
				AddMonitor(monitor, true, stamp);
				geometry.RemoveMonitor(monitor, true, stamp);
			}

			// Catch AM selection.
			if (geometry.AmSelection != null)
			{
				SetSelection(geometry.AmSelection, true, true, stamp);
				geometry.SetSelection(null, true, false, stamp);
			}

			// Catch construction process.
			if (geometry.ConstructionProcess != null)
			{
				// The construction process is taken in reverse order: it is detached from the
				// source first and attached here second. Detaching a macro-element process calls
				// SetMacroElement(null), which would wipe this object's registration if it had
				// already been made.
				var process = geometry.ConstructionProcess;
				geometry.SetConstructionProcess(null, true, false, stamp);
				SetConstructionProcess(process, true, true, stamp);
			}

			// Catch FE size parameters.
			if (geometry.FEMeshSizeParams != null)
			{
				SetFEMeshSizeParams(geometry.FEMeshSizeParams, true, true, stamp);
				geometry.SetFEMeshSizeParams(null, true, false, stamp);
			}

			// Catch FE type parameters.
			if (geometry.FEMeshTypeParams != null)
			{
				SetFEMeshTypeParams(geometry.FEMeshTypeParams, true, true, stamp);
				geometry.SetFEMeshTypeParams(null, true, false, stamp);
			}

			// Catch FE element advanced parameters.
			if (geometry.FEMeshAdvancedParams != null)
			{
				SetFEMeshAdvancedParams(geometry.FEMeshAdvancedParams, true, true, stamp);
				geometry.SetFEMeshAdvancedParams(null, true, false, stamp);
			}

			// Catch FE element's extrusion parameters.
			if (geometry.FEMeshExtrusionParams != null)
			{
				SetFEMeshExtrusionParams(geometry.FEMeshExtrusionParams, true, true, stamp);
				geometry.SetFEMeshExtrusionParams(null, true, false, stamp);
			}
		}

		protected void reportErrorIfExists()
		{
			// Forwards errors already gathered in the static CcMessageLog to the message center.
			// Nothing is cleared here, so a later call with the log still holding errors reports
			// them again.
			if (CcMessageLog.HasErrors)
			{
				MessageLoggingCenter.Instance.ErrorMessage(CcMessageLog.ErrorDetails());
			}
		}

		/// <summary>
		/// Returns true if this and provided geometry are exactly same.
		/// </summary>
		public bool IsGeometricallySameAs(GmObject geometry)
		{
			// Returns false rather than comparing when either object has no geometry yet.
			if (CcGeometry == null || geometry.CcGeometry == null)
			{
				return false;
			}
			else
			{
				// The true argument is passed unchanged to CcGeometryBase.IsGeometricallySameAs.
				return CcGeometry.IsGeometricallySameAs(geometry.CcGeometry, true);
			}
		}

		public void SetResolved()
		{
			// Skipped for missing or invalid geometry, so the Brep is only touched when IsValid
			// would report true.
			if (CcGeometry != null && CcGeometry.IsValid)
			{
				CcGeometry.Brep.SetResolved();
			}
		}

		#region Analytic Model

		public void AddCondition(AmCondition condition, bool crossLink, CommandStamp stamp = null)
		{
			if (stamp != null)
			{
				DataCenter.Instance.SaveGmObject(this, stamp);
			}

			// Set the AM boundary condition.
			_amConditions.Add(condition);

			// Link the geometry to the element in boundary condition.
			if (crossLink)
			{
				// With crossLink false, only this side changes; the condition's own method is then
				// expected to handle its side. The false passed here stops the condition from
				// calling back into this method.
				condition.AddGeometrySubject(this, false, stamp);
			}

			RaisePropertyChanged(() => AmConditions);

			UpdateLinkIds();
		}

		public void RemoveCondition(AmCondition condition, bool crossLink, CommandStamp stamp = null)
		{
			if (stamp != null)
			{
				DataCenter.Instance.SaveGmObject(this, stamp);
			}

			// Remove the AM boundary condition.
			_amConditions.Remove(condition);

			// Unlink the geometry from the element in boundary condition.
			if (crossLink)
			{
				condition.RemoveGeometrySubject(this, false, stamp);
			}

			RaisePropertyChanged(() => AmConditions);

			UpdateLinkIds();
		}

		public bool HasCondition(AmCondition condition)
		{
			return _amConditions.Contains(condition);
		}

		public void AddMonitor(AmMonitor monitor, bool crossLink, CommandStamp stamp = null)
		{
			if (stamp != null)
			{
				DataCenter.Instance.SaveGmObject(this, stamp);
			}

			// Set the AM monitor.
			_amMonitors.Add(monitor);

			// Link the geometry to the element in monitor.
			if (crossLink)
			{
				monitor.AddGeometrySubject(this, false, stamp);
			}

			// Raised by string name rather than by expression. The name must match the AmMonitors
			// property exactly or bindings will not update.
			RaisePropertyChanged("AmMonitors");

			UpdateLinkIds();
		}

		public void RemoveMonitor(AmMonitor monitor, bool crossLink, CommandStamp stamp = null)
		{
			if (stamp != null)
			{
				DataCenter.Instance.SaveGmObject(this, stamp);
			}

			// Remove the AM monitor.
			_amMonitors.Remove(monitor);

			// Unlink the geometry from the element in monitor.
			if (crossLink)
			{
				monitor.RemoveGeometrySubject(this, false, stamp);
			}

			RaisePropertyChanged("AmMonitors");

			UpdateLinkIds();
		}

		public void SetGmGroup(GmGroup group, bool removeOldLink, bool addNewLink, CommandStamp stamp = null)
		{
			if (stamp != null)
			{
				DataCenter.Instance.SaveGmObject(this, stamp);
			}

			// Remove old link.
			if (removeOldLink && _gmGroup != null)
			{
				// The trailing false is passed through to GmGroup.RemoveGmObject unchanged, as in
				// AddGmObject below.
				_gmGroup.RemoveGmObject(this, false, stamp, false);
			}

			// Set new group.
			_gmGroup = group;

			// Add to new cross link.
			if (addNewLink && _gmGroup != null)
			{
				_gmGroup.AddGmObject(this, false, stamp, false);
			}

			// Unlike the other links, the group is not written by SuffixSerialization and not
			// resolved by Link. UpdateLinkIds still records its id.
			RaisePropertyChanged(() => GmGroup);

			UpdateLinkIds();
		}

		public void SetSelection(AmSelection selection, bool removeOldLink, bool addNewLink, CommandStamp stamp = null)
		{
			if (stamp != null)
			{
				DataCenter.Instance.SaveGmObject(this, stamp);
			}

			// Remove old link.
			if (AmSelection != null && removeOldLink)
			{
				AmSelection.RemoveGeometrySubject(this, false, stamp);
			}

			// Set select.
			AmSelection = selection;

			// Add to new cross link.
			if (AmSelection != null && addNewLink)
			{
				AmSelection.AddGeometrySubject(this, false, stamp);
			}

			RaisePropertyChanged("AmSelection");

			UpdateLinkIds();
		}

		#endregion

		#region Element Type

		public virtual void SetElementType(ElementType elementType, bool removePreviousCrossLink, bool createNewCrossLink, CommandStamp stamp = null)
		{
			// A SpringType is refused with an ArgumentException before anything is recorded or
			// changed. A null elementType passes, because null is not a SpringType, and clears the
			// link.
			if (elementType is SpringType)
			{
				throw new ArgumentException("Invalid argument", elementType.ElementMainType.ToString());
			}

			if (stamp != null)
			{
				DataCenter.Instance.SaveGmObject(this, stamp);
			}

			if (removePreviousCrossLink && _elementType != null)
			{
				_elementType.RemoveGmObject(this, false, stamp, false);
			}

			// Set new link.
			_elementType = elementType;

			// Add to new cross link.
			if (createNewCrossLink && _elementType != null)
			{
				_elementType.AddGmObject(this, false, stamp, false);
			}

			RaisePropertyChanged("ElementType");

			UpdateLinkIds();
		}

		#endregion

		#region FE Mesh

		public void SetFEMeshParams(FEMeshParams feMeshParams, bool removePreviousCrossLink, bool createNewCrossLink, CommandStamp stamp = null)
		{
			// Set parameters based on the provided data.
			switch (feMeshParams.FEMeshParamsType)
			{
				case FEMeshParamsType.Size:
					SetFEMeshSizeParams(feMeshParams as FEMeshSizeParams, removePreviousCrossLink, createNewCrossLink, stamp);
					break;

				case FEMeshParamsType.Type:
					SetFEMeshTypeParams(feMeshParams as FEMeshTypeParams, removePreviousCrossLink, createNewCrossLink, stamp);
					break;

				case FEMeshParamsType.Advanced:
					SetFEMeshAdvancedParams(feMeshParams as FEMeshAdvancedParams, removePreviousCrossLink, createNewCrossLink, stamp);
					break;

				case FEMeshParamsType.Extrusion:
					SetFEMeshExtrusionParams(feMeshParams as FEMeshExtrusionParams, removePreviousCrossLink, createNewCrossLink, stamp);
					break;
			}
		}

		public void SetFEMeshSizeParams(FEMeshSizeParams feMeshSizeParams, bool removePreviousCrossLink, bool createNewCrossLink, CommandStamp stamp = null)
		{
			if (stamp != null)
			{
				DataCenter.Instance.SaveGmObject(this, stamp);
			}

			// Remove old link.
			if (removePreviousCrossLink && _feMeshSizeParams != null)
			{
				// Detaches from the old parameter set before replacing it; the three other FE
				// setters below follow the same detach, assign, attach, notify, refresh-ids order.
				_feMeshSizeParams.RemoveGmObject(this, false, stamp, false);
			}

			// Set new link.
			_feMeshSizeParams = feMeshSizeParams;

			// Add to new cross link.
			if (createNewCrossLink && _feMeshSizeParams != null)
			{
				_feMeshSizeParams.AddGmObject(this, false, stamp, false);
			}

			RaisePropertyChanged("FEMeshSizeParams");

			UpdateLinkIds();
		}

		public void SetFEMeshTypeParams(FEMeshTypeParams feMeshTypeParams, bool removePreviousCrossLink, bool createNewCrossLink, CommandStamp stamp = null)
		{
			if (stamp != null)
			{
				DataCenter.Instance.SaveGmObject(this, stamp);
			}

			// Remove old link.
			if (removePreviousCrossLink && _feMeshTypeParams != null)
			{
				_feMeshTypeParams.RemoveGmObject(this, false, stamp, false);
			}

			// Set new link.
			_feMeshTypeParams = feMeshTypeParams;

			// Add to new cross link.
			if (createNewCrossLink && _feMeshTypeParams != null)
			{
				_feMeshTypeParams.AddGmObject(this, false, stamp, false);
			}

			RaisePropertyChanged("FEMeshTypeParams");

			UpdateLinkIds();
		}

		public void SetFEMeshAdvancedParams(FEMeshAdvancedParams feMeshAdvancedParams, bool removePreviousCrossLink, bool createNewCrossLink, CommandStamp stamp = null)
		{
			if (stamp != null)
			{
				DataCenter.Instance.SaveGmObject(this, stamp);
			}

			// Remove old link.
			if (removePreviousCrossLink && _feMeshAdvancedParams != null)
			{
				_feMeshAdvancedParams.RemoveGmObject(this, false, stamp, false);
			}

			// Set new link.
			_feMeshAdvancedParams = feMeshAdvancedParams;

			// Add to new cross link.
			if (createNewCrossLink && _feMeshAdvancedParams != null)
			{
				_feMeshAdvancedParams.AddGmObject(this, false, stamp, false);
			}

			RaisePropertyChanged("FEMeshAdvancedParams");

			UpdateLinkIds();
		}

		public void SetFEMeshExtrusionParams(FEMeshExtrusionParams feMeshExtrusionParams, bool removePreviousCrossLink, bool createNewCrossLink, CommandStamp stamp = null)
		{
			if (stamp != null)
			{
				DataCenter.Instance.SaveGmObject(this, stamp);
			}

			// Remove old link.
			if (removePreviousCrossLink && _feMeshExtrusionParams != null)
			{
				_feMeshExtrusionParams.RemoveGmObject(this, false, stamp, false);
			}

			// Set new link.
			_feMeshExtrusionParams = feMeshExtrusionParams;

			// Add to new cross link.
			if (createNewCrossLink && _feMeshExtrusionParams != null)
			{
				_feMeshExtrusionParams.AddGmObject(this, false, stamp, false);
			}

			RaisePropertyChanged("FEMeshExtrusionParams");

			UpdateLinkIds();
		}

		#endregion

		public bool HasMonitor(AmMonitor monitor)
		{
			return _amMonitors.Contains(monitor);
		}

		public void SetLayer(Layer layer, bool removeOldcrossLink, bool createNewCrossLink, CommandStamp stamp = null)
		{
			// Reassigning the current layer returns at once, with no stamp record, no cross-link
			// change and no notification.
			if (_layer == layer)
			{
				return;
			}

			// Unlike the other setters, the stamp record is also skipped for objects without a
			// positive Id.
			if (stamp != null && Id > 0)
			{
				DataCenter.Instance.SaveGmObject(this, stamp);
			}

			// Remove old link.
			if (removeOldcrossLink && _layer != null)
			{
				_layer.RemoveGmObject(this, false, stamp);
			}

			// Set new link.
			_layer = layer;
			// The geometry's LayerId is updated only when a layer is given; clearing the layer
			// leaves LayerId as it was.
			if (layer != null)
			{
				CcGeometry.LayerId = layer.Id;
			}

			// Add to new cross link.
			if (createNewCrossLink && _layer != null)
			{
				_layer.AddGmObject(this, false, stamp);
			}

			RaisePropertyChanged("Layer");

			// Update layer link ID.
			_layerLinkId = this.Layer != null ? this.Layer.Id : 0;
		}

		public void FixOnGeometryMesh(GmObject mesh, bool removeOldLink, bool createNewLink, CommandStamp stamp)
		{
			if (stamp != null)
			{
				DataCenter.Instance.SaveGmObject(this, stamp);
			}

			// Remove old link.
			if (removeOldLink && FixedToGeometryMesh != null)
			{
				// The link is kept on both sides at geometry level: this geometry's FixedGeometry
				// points at the mesh's geometry, and the mesh geometry lists this one in
				// FixedGeometryChildren. Old and new are handled separately so either side can be
				// skipped.
				FixedToGeometryMesh.CcGeometry.FixedGeometryChildren.Remove(CcGeometry);
			}

			// Set new link.
			FixedToGeometryMesh = mesh;
			// Always overwritten, even when createNewLink is false, so a null mesh clears
			// FixedGeometry.
			CcGeometry.FixedGeometry = mesh != null ? mesh.CcGeometry : null;

			// Add to new cross link.
			if (createNewLink && mesh != null)
			{
				mesh.CcGeometry.FixedGeometryChildren.Add(CcGeometry);
			}

			RaisePropertyChanged(() => FixedToGeometryMesh);
			RaisePropertyChanged(() => FixedToGeometryMeshText);

			UpdateLinkIds();
		}

		/// <summary>
		/// Records the six display flags through their properties. Derived overrides of IsSelected
		/// and the other properties decide what is captured.
		/// </summary>
		public override void SaveState()
		{
			_savedIsLocked = IsLocked;
			_savedIsSelected = IsSelected;
			_savedIsVisible = IsVisible;
			_savedIsFocused = IsFocused;
			_savedIsHighlighted = IsHighlighted;
			_savedIsShownLabel = IsShownLabel;
			_savedDrawableState = true;
		}

		public override void RestoreState()
		{
			// Restores through the property setters, so SetProperty notifications fire where the
			// setters use it, then clears the flag so the same snapshot is not applied again.
			if (_savedDrawableState)
			{
				IsLocked = _savedIsLocked;
				IsSelected = _savedIsSelected;
				IsVisible = _savedIsVisible;
				IsFocused = _savedIsFocused;
				IsHighlighted = _savedIsHighlighted;
				IsShownLabel = _savedIsShownLabel;
				_savedDrawableState = false;
			}
		}

		/// <summary>
		/// Works in the opposite direction from FixOnGeometryMesh: starting from
		/// CcGeometry.FixedGeometry, it finds the owning point, curve or surface in DataCenter by
		/// id and type. Solids and interfaces are not matched here.
		/// </summary>
		public void LoadFixedLinksFromCcGeometry(CommandStamp stamp = null)
		{
			if (Id > 0 && stamp != null)
			{
				DataCenter.Instance.SaveGmObject(this, stamp);
			}

			// When the geometry has no fixed target, FixedToGeometryMesh keeps its previous value.
			// It is also not cleared when no owner is found.
			if (CcGeometry.FixedGeometry != null)
			{
				if (CcGeometry.FixedGeometry is CcPoint && FindHelper.TryFindEntity(CcGeometry.FixedGeometry.Id, DataCenter.Instance.GmPoints, out GmPoint geometryPoint))
				{
					FixedToGeometryMesh = geometryPoint;
				}

				if (CcGeometry.FixedGeometry is CcCurve && FindHelper.TryFindEntity(CcGeometry.FixedGeometry.Id, DataCenter.Instance.GmCurves, out GmCurve geometryCurve))
				{
					FixedToGeometryMesh = geometryCurve;
				}

				if (CcGeometry.FixedGeometry is CcSurface && FindHelper.TryFindEntity(CcGeometry.FixedGeometry.Id, DataCenter.Instance.GmSurfaces, out GmSurface geometrySurface))
				{
					FixedToGeometryMesh = geometrySurface;
				}

				if (FixedToGeometryMesh != null)
				{
					// Registers this geometry as a child of the owner's geometry, but does not
					// call UpdateLinkIds, so _fixedToGeometryMeshLinkId is not refreshed here.
					FixedToGeometryMesh.CcGeometry.FixedGeometryChildren.Add(CcGeometry);
				}
			}
		}

		public virtual void LoadLinksFromCcGeometry(CommandStamp stamp = null, bool updateLinkIds = true)
		{
			// Beziers, LCSs etc have complementary links implement in those objects.
			// This way GmObject base is simplified.
		}

		public virtual void LoadChildrenLinksFromCcGeometry(CommandStamp stamp = null)
		{
		}

		public virtual bool SetId(int newValue)
		{
			// Refused unless IdLock holds AccessLocks.EntityIdLock; a refusal returns false and
			// changes nothing.
			if (IdLock != AccessLocks.EntityIdLock) { return false; }

			_id = newValue;
			// Keeps the geometry's Id equal to this object's Id when a geometry exists.
			if (CcGeometry != null) { CcGeometry.Id = newValue; }

			return true;
		}

		public virtual bool SetSelected(bool selectionStatus)
		{
			// The result is true when either this object's own flag or any of its LCSs changed.
			// Example: an already selected object whose LCS becomes selected returns true.
			bool originalState = _isSelected;
			IsSelected = selectionStatus;
			bool hasStateChanged = originalState != _isSelected;

			if (this is IHasLCSs)
			{
				// The |= operator evaluates SetSelectedLCSs even when the object's own state
				// already changed, so the LCSs are always updated.
				hasStateChanged |= (this as IHasLCSs).SetSelectedLCSs(selectionStatus);
			}

			return hasStateChanged;
		}

		public virtual bool Select() => SetSelected(true);

		public virtual bool Unselect() => SetSelected(false);

		public virtual bool SetVisible(bool visibilityStatus)
		{
			bool originalState = _isVisible;
			IsVisible = visibilityStatus;

			// Compares the field before and after, so a derived IsVisible setter that refuses a
			// change makes this return false.
			return originalState != _isVisible;
		}

		public virtual bool Show() => SetVisible(true);

		public virtual bool Hide() => SetVisible(false);

		public bool SetFocused(bool focusStatus)
		{
			bool originalState = _isFocused;
			// Unlike SetSelected, this method is not virtual, but it calls the virtual IsFocused
			// setter and also updates LCS focus through IHasLCSs.
			IsFocused = focusStatus;
			bool hasStateChanged = originalState != _isFocused;

			if (this is IHasLCSs)
			{
				hasStateChanged |= (this as IHasLCSs).SetFocusedLCSs(focusStatus);
			}

			return hasStateChanged;
		}

		public virtual bool Focus() => SetFocused(true);

		public virtual bool Unfocus() => SetFocused(false);

		public virtual bool Highlight() => SetHighlighted(true);

		public virtual bool Unhighlight() => SetHighlighted(false);

		public virtual bool SetHighlighted(bool highlightStatus)
		{
			bool originalState = _isHighlighted;
			IsHighlighted = highlightStatus;

			return originalState != _isHighlighted;
		}

		public bool ShowLabel() => SetShownLabel(true);

		public bool HideLabel() => SetShownLabel(false);

		public bool SetShownLabel(bool showLabelStatus)
		{
			bool originalState = _isShownLabel;
			// Goes through the virtual IsShownLabel setter, and the return value compares the
			// field before and after that call.
			IsShownLabel = showLabelStatus;

			return originalState != _isShownLabel;
		}

		public virtual void Serialize(XmlWriter writer)
		{
			// Serialize Project entity.
			AsIProjectEntity.Serialize(writer);

			// Layer
			if (_layer != null)
			{
				writer.WriteAttributeString("Layer", _layer.Id.ToString());
			}
		}

		/// <summary>
		/// Protected so derived writers can add these link attributes. The mesh-parameter
		/// attributes read in DeserializeFrom (MeshSize, MeshType, MeshAdvanced, MeshExtrusion) are
		/// not written by this method or by Serialize.
		/// </summary>
		protected void SuffixSerialization(XmlWriter writer)
		{
			if (_amConditions.Count > 0)
			{
				// Ids are joined with commas. Example: conditions with ids 3 and 5 give
				// Conditions="3,5", which DeserializeFrom parses back with
				// TryParseArraySeparatedByComma.
				writer.WriteAttributeString("Conditions", (_amConditions.Select(c => c.Id)).ToArray().ToStringSeparatedByComma());
			}

			if (_amMonitors.Count > 0)
			{
				writer.WriteAttributeString("Monitors", (_amMonitors.Select(m => m.Id)).ToArray().ToStringSeparatedByComma());
			}

			// Selection
			if (AmSelection != null)
			{
				writer.WriteAttributeString("Selection", AmSelection.Id.ToString());
			}

			// Element type
			if (_elementType != null)
			{
				writer.WriteAttributeString("ElementType", _elementType.Id.ToString());
			}

			// Construction Process
			if (ConstructionProcess != null)
			{
				writer.WriteAttributeString("ConstructionProcess", ConstructionProcess.Id.ToString());
			}

			if (FixedToGeometryMesh != null)
			{
				// Written as short type name, a hyphen, then the id. Example: a curve with Id 7
				// gives its short name followed by "-7". DeserializeFrom splits on the hyphen to
				// rebuild the id and type.
				string typeString = AttributeHelper.GetSerializeShortName(FixedToGeometryMesh.GmObjectType);
				writer.WriteAttributeString("FixedToMesh", string.Format("{0}-{1}", typeString, FixedToGeometryMesh.Id));
			}
		}

		/// <summary>
		/// Fills only link-id fields; no references are resolved until Link runs. A missing or
		/// unparsable attribute leaves the matching id unchanged, so it keeps whatever value it had
		/// before.
		/// </summary>
		public virtual void DeserializeFrom(XElement element)
		{
			// Deserialize Project entity.
			AsIProjectEntity.DeserializeFrom(element);

			// Layer
			var layerId = element.Attribute("Layer");
			if (layerId != null && ParserHelper.TryParse(layerId.Value, out int layerId2))
			{
				_layerLinkId = layerId2;
			}

			// Condition
			var conditionIds = element.Attribute("Conditions");
			if (conditionIds != null && ParserHelper.TryParseArraySeparatedByComma(conditionIds.Value, out int[] conditionIds2))
			{
				_conditionLinkIds = conditionIds2;
			}

			// Monitor
			var monitorIds = element.Attribute("Monitors");
			if (monitorIds != null && ParserHelper.TryParseArraySeparatedByComma(monitorIds.Value, out int[] monitorIds2))
			{
				_monitorLinkIds = monitorIds2;
			}

			// Selection
			var selectionId = element.Attribute("Selection");
			if (selectionId != null && ParserHelper.TryParse(selectionId.Value, out int selectionLinkId))
			{
				_selectionLinkId = selectionLinkId;
			}

			// Element type
			var elementTypeId = element.Attribute("ElementType");
			if (elementTypeId != null && ParserHelper.TryParse(elementTypeId.Value, out int elementTypeId2))
			{
				_elementTypeLinkId = elementTypeId2;
			}

			// Construction Process
			var constructionProcess = element.Attribute("ConstructionProcess");
			if (constructionProcess != null && ParserHelper.TryParse(constructionProcess.Value, out int constructionProcessId))
			{
				_constructionProcessLinkId = constructionProcessId;
			}

			// FE mesh
			var feMeshSizeParamsId = element.Attribute("MeshSize");
			if (feMeshSizeParamsId != null && ParserHelper.TryParse(feMeshSizeParamsId.Value, out int feMeshSizeParamsId2))
			{
				_feMeshSizeParamsLinkId = feMeshSizeParamsId2;
			}

			var feMeshTypeParamsId = element.Attribute("MeshType");
			if (feMeshTypeParamsId != null && ParserHelper.TryParse(feMeshTypeParamsId.Value, out int feMeshTypeParamsId2))
			{
				_feMeshTypeParamsLinkId = feMeshTypeParamsId2;
			}

			var feMeshAdvancedParamsId = element.Attribute("MeshAdvanced");
			if (feMeshAdvancedParamsId != null && ParserHelper.TryParse(feMeshAdvancedParamsId.Value, out int feMeshAdvancedParamsId2))
			{
				_feMeshAdvancedParamsLinkId = feMeshAdvancedParamsId2;
			}

			var feMeshExtrusionParamsId = element.Attribute("MeshExtrusion");
			if (feMeshExtrusionParamsId != null && ParserHelper.TryParse(feMeshExtrusionParamsId.Value, out int feMeshExtrusionParamsId2))
			{
				_feMeshExtrusionParamsLinkId = feMeshExtrusionParamsId2;
			}

			var fixedToMesh = element.Attribute("FixedToMesh");
			if (fixedToMesh != null)
			{
				string[] strings = fixedToMesh.Value.Split('-');
				// A value that does not split into exactly two parts is reported through
				// RegularMessages and the fixed-mesh id is left unchanged.
				if (strings.Length != 2)
				{
					RegularMessages.ErrorWrongNumberOfValues(strings.Length, 2);
				}
				else if (ParserHelper.TryParse(strings[1], out int id))
				{
					// Scans every GmObjectType value and keeps the first whose serialize short
					// name equals the text before the hyphen. With no match, nothing is set.
					foreach (var item in Enum.GetValues(typeof(GmObjectType)))
					{
						if (AttributeHelper.GetSerializeShortName(item) == strings[0])
						{
							_fixedToGeometryMeshLinkId = new Tuple<int, GmObjectType>(id, (GmObjectType)item);
							break;
						}
					}
				}
			}
		}

		protected void LinkAmSelection()
		{
			if (FindHelper.TryFindEntity(_selectionLinkId, DataCenter.Instance.AmSelections, out AmSelection amSelection))
			{
				// The candidate is made the active selection only while GeometryAssignPredicate
				// checks this geometry, and the previous active selection is put back afterwards.
				// A rejected candidate leaves AmSelection null, as does an id not found.
				var activeSelection = ActiveState.Selection;
				ActiveState.Selection = amSelection;
				AmSelection = AmSelectionConstants.GeometryAssignPredicate(this) ? amSelection : null;
				ActiveState.Selection = activeSelection;
			}
			else
			{
				AmSelection = null;
			}
		}

		/// <summary>
		/// Turns the stored link ids into references from DataCenter. Each candidate is kept only
		/// if its type's GeometryAssignPredicate accepts this geometry while the candidate is the
		/// active item, and the previous active item is put back. Links are set on this side only;
		/// no Add/Set counterpart is called, except for the fixed-mesh child list.
		/// </summary>
		public virtual void Link()
		{
			// Try to find element type entity.
			if (FindHelper.TryFindEntity(_elementTypeLinkId, DataCenter.Instance.ElementTypes, out ElementType linkedElementType))
			{
				var activeElementType = ActiveState.TemplatedObject;
				ActiveState.TemplatedObject = linkedElementType;
				_elementType = ElementTypeConstants.GeometryAssignPredicate(this) ? linkedElementType : null;
				ActiveState.TemplatedObject = activeElementType;
			}
			else
			{
				_elementType = null;
			}

			// Try to find AM condition entities.
			_amConditions.Clear();
			if (FindHelper.TryFindEntities(_conditionLinkIds, DataCenter.Instance.AmConditions, out List<AmCondition> linkedConditions))
			{
				// Store active condition.
				var activeAmCondition = ActiveState.BoundaryCondition;
				foreach (var item in linkedConditions)
				{
					ActiveState.BoundaryCondition = item;
					if (AmConditionConstants.GeometryAssignPredicate(this))
					{
						_amConditions.Add(item);
					}
				}

				// Restore active condition.
				ActiveState.BoundaryCondition = activeAmCondition;
			}

			_amMonitors.Clear();
			if (FindHelper.TryFindEntities(_monitorLinkIds, DataCenter.Instance.AmMonitors, out List<AmMonitor> linkedMonitors))
			{
				// Store active monitor.
				var activeAmMonitor = ActiveState.Monitor;
				foreach (var item in linkedMonitors)
				{
					ActiveState.Monitor = item;
					if (AmMonitorConstants.GeometryAssignPredicate(this))
					{
						_amMonitors.Add(item);
					}
				}

				// Restore active monitor.
				ActiveState.Monitor = activeAmMonitor;
			}

			// Link Am selection.
			if (!ActiveState.Deserializing)
			{
				// Skipped during deserialization, leaving AmSelection as it is;
				// IsSelectionGoingToBeLinked checks whether the stored selection id can be
				// resolved later.
				LinkAmSelection();
			}

			// Try to find FEMeshSizeParams entity.
			if (FindHelper.TryFindEntity(_feMeshSizeParamsLinkId, DataCenter.Instance.FEMeshSizeParams, out FEMeshSizeParams linkedFEMeshSizeParams))
			{
				// Store FE parameters.
				var activeFEMeshParams = ActiveState.FEMeshParams;
				ActiveState.FEMeshParams = linkedFEMeshSizeParams;
				_feMeshSizeParams = FEMeshParamsConstants.GeometryAssignPredicate(this) ? linkedFEMeshSizeParams : null;
				ActiveState.FEMeshParams = activeFEMeshParams;
			}
			else
			{
				_feMeshSizeParams = null;
			}

			// Try to find FEMeshTypeParams entity.
			if (FindHelper.TryFindEntity(_feMeshTypeParamsLinkId, DataCenter.Instance.FEMeshTypeParams, out FEMeshTypeParams linkedFEMeshTypeParams))
			{
				// Store FE parameters.
				var activeFEMeshParams = ActiveState.FEMeshParams;
				ActiveState.FEMeshParams = linkedFEMeshTypeParams;
				_feMeshTypeParams = FEMeshParamsConstants.GeometryAssignPredicate(this) ? linkedFEMeshTypeParams : null;
				ActiveState.FEMeshParams = activeFEMeshParams;
			}
			else
			{
				_feMeshTypeParams = null;
			}

			// Try to find FEMeshAdvancedParams entity.
			if (FindHelper.TryFindEntity(_feMeshAdvancedParamsLinkId, DataCenter.Instance.FEMeshAdvancedParams, out FEMeshAdvancedParams linkedFEMeshAdvancedParams))
			{
				// Store FE parameters.
				var activeFEMeshParams = ActiveState.FEMeshParams;
				ActiveState.FEMeshParams = linkedFEMeshAdvancedParams;
				_feMeshAdvancedParams = FEMeshParamsConstants.GeometryAssignPredicate(this) ? linkedFEMeshAdvancedParams : null;
				ActiveState.FEMeshParams = activeFEMeshParams;
			}
			else
			{
				_feMeshAdvancedParams = null;
			}

			// Try to find FEMeshExtrusionParams entity.
			if (FindHelper.TryFindEntity(_feMeshExtrusionParamsLinkId, DataCenter.Instance.FEMeshExtrusionParams, out FEMeshExtrusionParams linkedFEMeshExtrusionParams))
			{
				// Store FE parameters.
				var activeFEMeshParams = ActiveState.FEMeshParams;
				ActiveState.FEMeshParams = linkedFEMeshExtrusionParams;
				_feMeshExtrusionParams = FEMeshParamsConstants.GeometryAssignPredicate(this) ? linkedFEMeshExtrusionParams : null;
				ActiveState.FEMeshParams = activeFEMeshParams;
			}
			else
			{
				_feMeshExtrusionParams = null;
			}

			// Link layer.
			if (FindHelper.TryFindEntity(_layerLinkId, DataCenter.Instance.Layers, out Layer linkedLayer))
			{
				_layer = linkedLayer;
			}
			else
			{
				_layer = null;
			}

			// Called after the layer is resolved so the geometry carries the linked layer's id; if
			// either is missing it does nothing.
			SetLayerToCcGeometry();

			// Link Construction Process
			_constructionProcess = null;
			// A zero id is skipped explicitly, and the process is null unless one is found. No
			// macro-element or geometry registration is made on the process side.
			if (_constructionProcessLinkId != 0 && FindHelper.TryFindEntity(_constructionProcessLinkId, DataCenter.Instance.AmConstructionProcesses, out AmConstructionProcess process))
			{
				_constructionProcess = process;
			}

			// Link the geometry point to the mesh geometry.
			FixedToGeometryMesh = null;
			if (_fixedToGeometryMeshLinkId != null)
			{
				// The stored type picks which DataCenter collection to search; an id not found
				// there leaves FixedToGeometryMesh null.
				switch (_fixedToGeometryMeshLinkId.Item2)
				{
					case GmObjectType.Point:        if (FindHelper.TryFindEntity(_fixedToGeometryMeshLinkId.Item1, DataCenter.Instance.GmPoints, out GmPoint point))          { FixedToGeometryMesh = point; } break;
					case GmObjectType.Curve:        if (FindHelper.TryFindEntity(_fixedToGeometryMeshLinkId.Item1, DataCenter.Instance.GmCurves, out GmCurve curve))          { FixedToGeometryMesh = curve; } break;
					case GmObjectType.Surface:      if (FindHelper.TryFindEntity(_fixedToGeometryMeshLinkId.Item1, DataCenter.Instance.GmSurfaces, out GmSurface surface))    { FixedToGeometryMesh = surface; } break;
					case GmObjectType.Solid:        if (FindHelper.TryFindEntity(_fixedToGeometryMeshLinkId.Item1, DataCenter.Instance.GmSolids, out GmSolid solid))          { FixedToGeometryMesh = solid; } break;
					case GmObjectType.Interface2d:  if (FindHelper.TryFindEntity(_fixedToGeometryMeshLinkId.Item1, DataCenter.Instance.GmInterfaces2d, out GmInterface2d inter2d)) { FixedToGeometryMesh = inter2d; } break;
					case GmObjectType.Interface3d:  if (FindHelper.TryFindEntity(_fixedToGeometryMeshLinkId.Item1, DataCenter.Instance.GmInterfaces3d, out GmInterface3d inter3d)) { FixedToGeometryMesh = inter3d; } break;
				}

				// The geometry-level link is re-created only when both this object and the target
				// have a geometry. FixedToGeometryMesh can be set while CcGeometry.FixedGeometry
				// is not.
				if (FixedToGeometryMesh != null && FixedToGeometryMesh.CcGeometry != null && CcGeometry != null)
				{
					CcGeometry.FixedGeometry = FixedToGeometryMesh.CcGeometry;
					FixedToGeometryMesh.CcGeometry.FixedGeometryChildren.Add(CcGeometry);
				}
			}

			// Property changed.
			RaisePropertyChanged(() => AmConditions);
			RaisePropertyChanged(() => AmMonitors);
			RaisePropertyChanged(() => AmSelection);
			RaisePropertyChanged(() => ElementType);
			RaisePropertyChanged(() => ConstructionProcess);
			RaisePropertyChanged(() => FEMeshSizeParams);
			RaisePropertyChanged(() => FEMeshTypeParams);
			RaisePropertyChanged(() => FEMeshAdvancedParams);
			RaisePropertyChanged(() => FEMeshExtrusionParams);
			RaisePropertyChanged(() => Layer);
			RaisePropertyChanged(() => FixedToGeometryMesh);
			RaisePropertyChanged(() => FixedToGeometryMeshText);
		}

		/// <summary>
		/// Rebuilds all link ids from the current references, using 0 or null where a link is
		/// absent. Every Set/Add/Remove link method except SetLayer calls it at the end. Link does
		/// not, so ids read from a file stay as read even when their target was dropped.
		/// </summary>
		public virtual void UpdateLinkIds()
		{
			// Update link ID-s in case this was linked or becomes mocked while data unlinking.
			_conditionLinkIds = AmConditions.Select(c => c.Id).ToArray();
			_monitorLinkIds = AmMonitors.Select(m => m.Id).ToArray();
			_selectionLinkId = AmSelection != null ? AmSelection.Id : 0;
			_elementTypeLinkId = ElementType != null ? ElementType.Id : 0;
			_feMeshSizeParamsLinkId = FEMeshSizeParams != null ? FEMeshSizeParams.Id : 0;
			_feMeshTypeParamsLinkId = FEMeshTypeParams != null ? FEMeshTypeParams.Id : 0;
			_feMeshAdvancedParamsLinkId = FEMeshAdvancedParams != null ? FEMeshAdvancedParams.Id : 0;
			_feMeshExtrusionParamsLinkId = FEMeshExtrusionParams != null ? FEMeshExtrusionParams.Id : 0;
			_layerLinkId = Layer != null ? Layer.Id : 0;
			_fixedToGeometryMeshLinkId = FixedToGeometryMesh != null ? new Tuple<int, GmObjectType>(FixedToGeometryMesh.Id, FixedToGeometryMesh.GmObjectType) : null;
			_gmGroupLinkId = GmGroup != null ? GmGroup.Id : 0;
			_constructionProcessLinkId = ConstructionProcess != null ? ConstructionProcess.Id : 0;
		}

		public abstract void CreateRBO(bool updateBOData = false);
		public abstract IEnumerable<RBO> GetAllRBOs();
		public abstract void GetLowerGeometry(ref GeometryGroup group);
		public abstract void GetHigherGeometry(ref GeometryGroup group);
		public bool CanTranslate(TranslationParameters parameters)
		{
			// In Atena3D space every translation is accepted. Otherwise a duplicate of the mesh is
			// moved and checked with IsMeshInSpace, leaving the real geometry untouched.
			if (PreProject.Instance.SpaceType == SpaceType.Atena3D)
			{
				return true;
			}

			CcMesh mesh = CcGeometry.Mesh.Duplicate(CcGeometry);
			mesh.Translate(parameters.PositionDelta, parameters.TranslationDelta);
			return GmObjectConstants.IsMeshInSpace(mesh);
		}

		public abstract void Translate(TranslationParameters parameters);
		public bool CanScale(ScalingParameters parameters)
		{
			if (PreProject.Instance.SpaceType == SpaceType.Atena3D)
			{
				return true;
			}

			// Scales a duplicate of the mesh, not the mesh itself, so a refused scale leaves the
			// object unchanged.
			CcMesh mesh = CcGeometry.Mesh.Duplicate(CcGeometry);
			mesh.Scale(parameters.ScaleCenter, parameters.ScaleFactor);
			return GmObjectConstants.IsMeshInSpace(mesh);
		}

		public abstract void Scale(ScalingParameters parameters);
		public bool CanRotate(RotationParameters parameters)
		{
			if (PreProject.Instance.SpaceType == SpaceType.Atena3D)
			{
				return true;
			}

			CcMesh mesh = CcGeometry.Mesh.Duplicate(CcGeometry);
			// Rotates a duplicate by the arc's angle around its axis direction through its center,
			// then checks the result with IsMeshInSpace.
			mesh.Rotate(parameters.Arc.Angle, parameters.Arc.Axis.Direction, parameters.Arc.Center);
			return GmObjectConstants.IsMeshInSpace(mesh);
		}

		public abstract void Rotate(RotationParameters parameters);
		/// <summary>
		/// Returns null by default.
		/// </summary>
		public virtual string T3dString(bool useParams)
		{
			return null;
		}

		protected void T3dStringCommon(System.Text.StringBuilder sb)
		{
			// Appends parameter text in a fixed order: size, advanced, extrusion, type. The order
			// matters because the type filter inspects the text already in the builder.
			if (_feMeshSizeParams != null)
			{
				FeMeshFilter filter = FeMeshFilter.None;
				if (this is GmSimpleCurve curve)
				{
					// The size text gets CountOverwrite only for a simple curve with at least one
					// BeamShell3dShortEdge entry; otherwise no filter is used.
					if (curve != null && curve.CcCurve.BeamShell3dShortEdge != null && curve.CcCurve.BeamShell3dShortEdge.Count > 0)
					{
						filter = FeMeshFilter.CountOverwrite;
					}
				}

				sb.Append(_feMeshSizeParams.T3dString(filter));
			}

			if (_feMeshAdvancedParams != null)
			{
				sb.Append(_feMeshAdvancedParams.T3dString(FeMeshFilter.None));
			}

			if (_feMeshExtrusionParams != null)
			{
				sb.Append(_feMeshExtrusionParams.T3dString(FeMeshFilter.None));
			}

			if (_feMeshTypeParams != null)
			{
				// Looks for "quad" anywhere in the builder, including text the caller appended
				// before this method, and switches to QuadOverwrite if found.
				FeMeshFilter filter = sb.ToString().Contains("quad") ? FeMeshFilter.QuadOverwrite : FeMeshFilter.None;
				sb.Append(_feMeshTypeParams.T3dString(filter));
			}
		}

		#endregion

		#region Public Static Methods

		/// <summary>
		/// Static event, so handlers receive color changes from every GmObject and must use the
		/// sender to tell them apart.
		/// </summary>
		public static event EventHandler ColorChanged;

		#endregion

		#region Overrides

		/// <summary>
		/// Returns null when no geometry is assigned; otherwise it delegates to the geometry's
		/// ToString.
		/// </summary>
		public override string ToString() => CcGeometry == null ? null : CcGeometry.ToString();

		#endregion
	}
}
