/*
 * Abstract base for element types. It holds the assigned geometry objects, the material, the
 * display state and the finite-element settings, and it writes the element's ELEMENT TYPE and
 * ELEMENT GROUP input blocks. Geometry objects are kept twice: as sets of references and as
 * parallel id arrays. UpdateLinkIds turns the references into ids, and Link turns ids (from
 * DeserializeFrom or a WithLinkIds clone) back into references. InpGroupString records each
 * geometry id's base group number in shared static dictionaries, and GetGroupsId and
 * GetElementGroupIdRange read them, so those lookups find nothing until InpGroupString has run.
 * Mutations that take a CommandStamp first save the element type to the data center, and static
 * events report selection, visibility, color and geometry changes to listeners.
 */
using AtenaStudio.Common;
using AtenaStudio;
using AtenaStudio.Graphics.ColorScale;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Common;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Scripting;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;
using Xceed.Wpf.Toolkit;

namespace AtenaStudio.Preprocessor.Data.ElementTypes {
	/// <summary>
	/// Element types.
	/// </summary>
	[ClassDisplayString("Element type")]
	public abstract class ElementType : ValidatedObject, IProjectEntity, IDrawable, ISerializableObject, ITemplated<ElementType>, ILinked, ICreateClone<ElementType>, IHasTemplateSubGenerators<ElementType> {
		
		#region EVENT
		/// <summary>
		/// These events are static, so they are shared by every element type. The IsSelected,
		/// IsVisible and Color setters raise them with the changed instance as sender and null
		/// arguments, and only when the stored value actually changed.
		/// </summary>
		public static event EventHandler IsSelectedChanged;
		public static event EventHandler IsVisibleChanged;
		public static event EventHandler ColorChanged;
		/// <summary>
		/// AddGmObject and RemoveGmObject raise the single-item form outside batch mode. The
		/// collection form below is raised once per batch by AddGmObjects, RemoveGmObjects and
		/// RemoveAllGeometry.
		/// </summary>
		public static event Action<GmObject> GeometryItemAddedOrRemoved;
		public static event Action<IEnumerable<GmObject>> GeometryItemsAddedOrRemoved;
		#endregion

		#region FIELD
		/// <summary>
		/// Each dictionary maps a geometry object's Id to the BaseInpGroupId of the element type
		/// that registered it in InpGroupString. GetGroupsId and GetElementGroupIdRange read them
		/// and add group offsets (+1, +2, ...). Because they are static, all element types in the
		/// process share them.
		/// </summary>
		public static Dictionary<int, int> ElementGroupPointDictionary = new ();
		public static Dictionary<int, int> ElementGroupCurveDictionary = new ();
		public static Dictionary<int, int> ElementGroupSurfaceDictionary = new ();
		public static Dictionary<int, int> ElementGroupSolidDictionary = new ();
		public static Dictionary<int, int> ElementGroupInterface2dDictionary = new ();
		public static Dictionary<int, int> ElementGroupInterface3dDictionary = new ();
		public static Dictionary<int, int> ElementGroupInterface3dSolidDictionary = new ();
		/// <summary>
		/// Holds the same dictionary instances, not copies, so clearing through this list also
		/// empties the named fields above.
		/// </summary>
		public static List<Dictionary<int, int>> AllElementGroupDictionary = new List<Dictionary<int, int>>() { ElementGroupPointDictionary, ElementGroupCurveDictionary, ElementGroupSurfaceDictionary, ElementGroupSolidDictionary, ElementGroupInterface2dDictionary, ElementGroupInterface3dDictionary, ElementGroupInterface3dSolidDictionary };
		/// <summary>
		/// Pool of default colors, passed by reference to ColorsHelper.GetDefaultColor. The static
		/// constructor empties it on every project load.
		/// </summary>
		private static Queue<Color> colorQueue = new ();
		/// <summary>
		/// These multipliers space out the solver ids derived from Id. For Id 3: type ids start at
		/// 30, the geometry id is 3000, and group ids start at 30000.
		/// </summary>
		public static readonly int TypeIdMultiplier = 10;
		public static readonly int GeometryIdMultiplier = 1000;
		public static readonly int GroupIdMultiplier = 10;
		public static readonly int MacroElementIdMultiplierReinf = 10000;
		public static readonly int MacroElementIdMultiplierSpring = 1000;
		#endregion

		#region IProjectEntity/IDrawable PROPERTIES
		/// <summary>
		/// Changed only through SetId or copied by the cloning constructor.
		/// </summary>
		protected int _id;
		public int Id => _id;
		/// <summary>
		/// SetId compares this with AccessLocks.EntityIdLock; any other value blocks id changes.
		/// </summary>
		public int IdLock { get; set; }

		protected string _name;
		public string Name {
			get => _name;
			set => SetProperty(ref _name, value);
		}

		public int ImportedId { get; set; }

		protected bool _isComplete;
		public virtual bool IsComplete {
			get => _isComplete;
			protected set => SetProperty(ref _isComplete, value);
		}

		protected bool _isDeleted;
		public bool IsDeleted {
			get => _isDeleted;
			protected set => SetProperty(ref _isDeleted, value);
		}

		protected bool _isLocked;
		public bool IsLocked {
			get => _isLocked;
			protected set => SetProperty(ref _isLocked, value);
		}

		protected string _toolTip;
		public string ToolTip {
			get => _toolTip;
			set => SetProperty(ref _toolTip, value);
		}

		protected bool _isSelected;
		public bool IsSelected {
			get => _isSelected;
			protected set {
				// The static event fires only when SetProperty reports a real change. Setting the
				// same value again notifies nobody.
				if (SetProperty(ref _isSelected, value))
					IsSelectedChanged?.Invoke(this, null);
			}
		}

		/// <summary>
		/// True when any geometry object is assigned. It is also true when any construction
		/// process, in any interval of any task, names this instance (compared with ==) as its base
		/// or other element type.
		/// </summary>
		public bool IsUsed {
			get {
				if (GeometryEntities.Count() > 0)
					return true;
				// Scans every task in the data center on each read, so the cost grows with the
				// project's construction schedule.
				if (DataCenter.Instance.AmTasks.Any(t => t.Intervals.Any(i => i.ConstructionProcesses.Any(p => p.BaseElementType == this || p.AnotherElementType == this))))
					return true;

				return false;
			}
		}

		/// <summary>
		/// Recomputed on every read by running full validation. That run also sets and clears
		/// ActiveState.ValidatedObject.
		/// </summary>
		public virtual bool IsValid => ValidateAll();

		public IProjectEntity AsIProjectEntity => this;
		#endregion

		#region IDrawable PROPERTIES
		protected bool _isFrozen;
		public bool IsFrozen {
			get => _isFrozen;
			protected set => SetProperty(ref _isFrozen, value);
		}

		/// <summary>
		/// The only display flag with a non-default start value, so new element types begin
		/// visible.
		/// </summary>
		protected bool _isVisible = true;
		public virtual bool IsVisible {
			get => _isVisible;
			set {
				if (SetProperty(ref _isVisible, value))
					IsVisibleChanged?.Invoke(this, null);
			}
		}

		protected bool _isFocused;
		public virtual bool IsFocused {
			get => _isFocused;
			protected set => SetProperty(ref _isFocused, value);
		}

		protected bool _isHighlighted;
		public virtual bool IsHighlighted {
			get => _isHighlighted;
			protected set => SetProperty(ref _isHighlighted, value);
		}

		protected bool _isShownLabel;
		public virtual bool IsShownLabel {
			get => _isShownLabel;
			set => SetProperty(ref _isShownLabel, value);
		}

		public IDrawable AsIDrawable => this;
		public string OnChangeScript => throw new NotImplementedException();
		public bool IsLayerVisible => true;
		public virtual bool IsVisibleInCollection => true;
		#endregion

		#region SAVED STATE FIELD
		/// <summary>
		/// Snapshot filled by SaveDrawableState and written back by RestoreDrawableState.
		/// </summary>
		private bool _savedIsVisible;
		private bool _savedIsFrozen;
		private bool _savedIsFocused;
		private bool _savedIsHighlighted;
		private bool _savedIsShownLabel;
		bool _savedDrawableState = false;
		#endregion

		#region MY PROPERTIES
		/// <summary>
		/// Walks all tasks lazily on each enumeration and yields the processes that reference this
		/// exact instance. It uses ReferenceEquals, where IsUsed uses ==.
		/// </summary>
		public IEnumerable<AmIntervalConstructionProcess> ConstructionProcesses {
			get {
				foreach (AmTask task in DataCenter.Instance.AmTasks) {
					foreach (var interval in task.Intervals) {
						foreach (var cp in interval.ConstructionProcesses) {
							if (ReferenceEquals(cp.BaseElementType, this) || ReferenceEquals(cp.AnotherElementType, this))
								yield return cp;
						}
					}
				}
			}
		}
		/// <summary>
		/// Builds a short summary text. Truss and cable geometry give "A=&lt;area&gt;
		/// &lt;unit&gt;". 2D geometry returns "Thickness=&lt;value&gt; &lt;unit&gt;" at once. An RE
		/// curve type in calculator mode adds diameter and profile count to the area. Values are
		/// converted to user units and formatted with the project's view format. With none of these
		/// geometries the result is "A=0 " (default value "0", empty unit).
		/// </summary>
		public string BaseParameters {
			get {
				var su = "0";
				var sa = "";

				if (this.Geometry is GeometryTruss geoR) {
					// The unit text has its power notation replaced by special characters for
					// display, both in the label and in the conversion call.
					sa = ConvertHelper.ReplacePowerOfBySpecialChar(geoR.CrossSectionAreaUnit);
					su = UnitsConverter.ConvertToUserUnits(geoR.CrossSectionAreaUnit, geoR.CrossSectionArea).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat);
				}
				else if (this.Geometry is GeometryCable geoC) {
					sa = ConvertHelper.ReplacePowerOfBySpecialChar(geoC.CrossSectionAreaUnit);
					su = UnitsConverter.ConvertToUserUnits(geoC.CrossSectionAreaUnit, geoC.CrossSectionArea).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat);
				}
				else if (this.Geometry is Geometry2D geo2D) {
					var st = geo2D.ThicknessUnit;
					var sv = UnitsConverter.ConvertToUserUnits(st, geo2D.Thickness).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat);
					return $"Thickness={sv} {st}";
				}
				// Checked after the area branches, so a calculator RE curve type can reuse the
				// area text computed above. 2D geometry has already returned by this point.
				var reCurveType = this as RECurveType;
				if (reCurveType != null && reCurveType.IsCalculator) {
					var su2 = ConvertHelper.ReplacePowerOfBySpecialChar(reCurveType.ProfileDiameterUnit);
					var sv2 = UnitsConverter.ConvertToUserUnits(su2, reCurveType.ProfileDiameter).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat);
					var sn2 = reCurveType.NumProfiles.ToString();
					return $"Ø={sv2} {su2}, n={sn2}, A={su} {sa}";
				}
				return $"A={su} {sa}";
			}
		}
		#endregion

		#region CONSTRUCTORS
		/// <summary>
		/// The geometry must be created before GetAvailableFETypes, which reads
		/// _geometry.GeometryType. RE types skip the preferred FE type and keep the enum default.
		/// SetDefaultColor draws the next color from the shared queue, so each new instance
		/// advances it.
		/// </summary>
		protected ElementType(ElementMainType mainType, ElementGeometryType geometryType, string name = null) {
			_elementMainType = mainType;
			_name = name;
			_geometry = ElementGeometryHelper.CreateGeometry(geometryType, this);
			SubGenerators = new Dictionary<string, TemplateGenerator<ElementType>>();
			if (mainType != ElementMainType.REType)
				PreferredFeType = GetAvailableFETypes().FirstOrDefault();
			SetDefaultColor();
			SetRules();
			SetLabels();
		}

		/// <summary>
		/// Field initializers run before either constructor body. Every instance therefore starts
		/// with empty geometry sets, even when a clone leaves them untouched.
		/// </summary>
		protected bool _automaticName = true;
		protected HashSet<GmPoint> _points = new HashSet<GmPoint>();
		protected HashSet<GmCurve> _curves = new HashSet<GmCurve>();
		protected HashSet<GmSurface> _surfaces = new HashSet<GmSurface>();
		protected HashSet<GmSolid> _solids = new HashSet<GmSolid>();
		protected HashSet<GmInterface2d> _interfaces2d = new();
		protected HashSet<GmInterface3d> _interfaces3d = new();
		protected GeometricalLinearity _linearity;
		protected IntegrationMethod _integrationMethod;
		protected FeType _preferredFeType;
		protected double _gammaRef;
		protected double _gammaCoef;
		protected bool _prepareCalculation;
		protected InitialState _initialStrain;
		protected InitialState _initialStress;
		protected bool _ignoreNegativeJacobian;
		protected bool _ignoreElementTypeException;
		protected string _userDefinedSubtype;
		protected bool _feMeshQuadratic;
		protected bool _feMeshStructured;
		protected string _description;
		protected ElementMainType _elementMainType;
		protected GmObjectType _targetGmType;
		protected ElementGeometry _geometry;
		protected Material _material;
		protected Color _color;
		/// <summary>
		/// Copies the scalar settings straight into fields, so no change notifications fire. IdLock
		/// and the selected, focused and highlighted flags are not copied, so the clone starts
		/// unselected, unfocused and unhighlighted. The geometry is cloned with the same clone type
		/// and reparented to the clone. Each sub-generator is cloned against the clone, so its
		/// parameters refer to the new instance.
		/// </summary>
		protected ElementType(ElementType elType, CloneTypes cloneType) : base(elType) {
			_id = elType._id;
			ImportedId = elType.ImportedId;
			_name = elType.Name;
			_isVisible = elType.IsVisible;
			_isComplete = elType.IsComplete;
			_isDeleted = elType.IsDeleted;
			_isLocked = elType.IsLocked;
			_isFrozen = elType.IsFrozen;
			_isShownLabel = elType.IsShownLabel;
			_linearity = elType.Linearity;
			_integrationMethod = elType.IntegrationMethod;
			_preferredFeType = elType.PreferredFeType;
			_gammaRef = elType.GammaRef;
			_gammaCoef = elType.GammaCoef;
			_prepareCalculation = elType.PrepareCalculation;
			_initialStrain = elType.InitialStrain;
			_initialStress = elType.InitialStress;
			_ignoreElementTypeException = elType.IgnoreElementTypeException;
			_ignoreNegativeJacobian = elType.IgnoreNegativeJacobian;
			_feMeshQuadratic = elType.FEMeshQuadratic;
			_feMeshStructured = elType.FEMeshStructured;
			_userDefinedSubtype = elType.UserDefinedSubtype;
			_automaticName = elType.AutomaticName;
			_description = elType.Description;
			_targetGmType = elType.TargetGmType;
			_elementMainType = elType.ElementMainType;
			_color = elType.Color;
			_geometry = elType.Geometry.CreateClone(cloneType);
			_geometry.SetNewParent(this);
			SubGenerators = new Dictionary<string, TemplateGenerator<ElementType>>();
			foreach (var sg in elType.SubGenerators) {
				SubGenerators[sg.Key] = sg.Value.Clone(this);
			}

			// cloneType decides how links carry over. WithLinks shares the same material and
			// geometry objects but in new sets, so adding to or removing from the clone leaves the
			// source's sets alone. WithLinkIds stores only ids, leaving the material null and the
			// sets empty until Link resolves them. WithoutLinks keeps the material but no
			// geometry.
			switch (cloneType) {
			case CloneTypes.WithLinks:
				_material = elType.Material;
				_points = new HashSet<GmPoint>(elType.Points);
				_curves = new HashSet<GmCurve>(elType.Curves);
				_surfaces = new HashSet<GmSurface>(elType.Surfaces);
				_solids = new HashSet<GmSolid>(elType.Solids);
				_interfaces2d = new HashSet<GmInterface2d>(elType.Interfaces2d);
				_interfaces3d = new HashSet<GmInterface3d>(elType.Interfaces3d);
				// Rebuilds the id arrays from the copied references so the two views agree.
				UpdateLinkIds();
				break;
			case CloneTypes.WithLinkIds:
				_materialLinkId = elType.Material != null ? elType.Material.Id : 0;
				_pointLinkIds = elType.Points.Select(s => s.Id).ToArray();
				_curveLinkIds = elType.Curves.Select(s => s.Id).ToArray();
				_surfaceLinkIds = elType.Surfaces.Select(s => s.Id).ToArray();
				_solidLinkIds = elType.Solids.Select(s => s.Id).ToArray();
				_interface2dLinkIds = elType.Interfaces2d.Select(s => s.Id).ToArray();
				_interface3dLinkIds = elType.Interfaces3d.Select(s => s.Id).ToArray();
				break;
			case CloneTypes.WithoutLinks:
				_material = elType.Material;
				// The sets are empty here, so this yields empty geometry id arrays plus the
				// material's id.
				UpdateLinkIds();
				break;
			// Any other clone type copies no material and no geometry, and leaves the id arrays
			// null.
			default:
				break;
			}
			SetRules();
			SetLabels();
		}

		/// <summary>
		/// Id mirrors of the references. Link consumes them and UpdateLinkIds refreshes them. A
		/// material id of 0 means no material.
		/// </summary>
		protected int _materialLinkId;
		protected int[] _pointLinkIds;
		protected int[] _curveLinkIds;
		protected int[] _surfaceLinkIds;
		protected int[] _solidLinkIds;
		protected int[] _interface2dLinkIds;
		protected int[] _interface3dLinkIds;
		#endregion

		/// <summary>
		/// Runs once per process before the type is first used. The handler empties the color queue
		/// on every project load, so default colors restart for each project.
		/// </summary>
		static ElementType() {
			PreProject.ProjectLoaded += (s, e) => {
				colorQueue.Clear();
			};
		}

		#region MyPROPERTIES
		/// <summary>
		/// Both flags evaluate the full Warnings or Errors getter, which rebuilds its list on every
		/// read.
		/// </summary>
		public override bool HasWarnings => Warnings.Count() > 0;
		public override bool HasTrueErrors => Errors.Count() > 0;
		public override IEnumerable<string> Warnings {
			get {
				List<string> warnings = new List<string>();
				warnings.AddRange(base.Warnings);
				warnings.AddRange(Geometry.Warnings);
				return warnings;
			}
		}
		/// <summary>
		/// Combines its own and the geometry's errors with those of enabled parts. For beam
		/// geometry these are the enabled solid cells (only when it is not a fiber raster) and the
		/// enabled reinforcement bars. For shell geometry they are the enabled reinforcement
		/// layers. Disabled parts never contribute.
		/// </summary>
		public override IEnumerable<string> Errors {
			get {
				List<string> errors = new List<string>();
				errors.AddRange(base.Errors);
				errors.AddRange(Geometry.Errors);

				if (Geometry is GeometryBeam) {
					var geoBeam = Geometry as GeometryBeam;
					if (!geoBeam.IsFiberRaster) {
						var enabledCells = from c in geoBeam.SolidCell where c.Enabled select c;
						foreach (var item in enabledCells) {
							errors.AddRange(item.Errors);
						}
					}
					var enabledRebarCells = from b in geoBeam.ReinforcementBars where b.Enabled select b;
					foreach (var item in enabledRebarCells) {
						errors.AddRange(item.Errors);
					}
				}
				else if (Geometry is GeometryShell) {
					var enabledLayers = from r in (Geometry as GeometryShell).ReinforcementLayers where r.Enabled select r;
					foreach (var item in enabledLayers) {
						errors.AddRange(item.Errors);
					}
				}
				return errors;
			}
		}

		public abstract bool ValidMaterials { get; }

		public abstract string SubtypeString { get; }

		public abstract int SubtypeInt { get; }

		public virtual string Prototype => null;

		public bool IsModified { get; set; }

		public bool IsMine => false;

		public Dictionary<string, TemplateGenerator<ElementType>> SubGenerators { get; protected set; }

		public GeometricalLinearity Linearity {
			get => _linearity;
			set => SetProperty(ref _linearity, value);
		}
		public IntegrationMethod IntegrationMethod {
			get => _integrationMethod;
			set => SetProperty(ref _integrationMethod, value);
		}
		public FeType PreferredFeType {
			get => _preferredFeType;
			set => SetProperty(ref _preferredFeType, value);
		}
		public double GammaRef {
			get => _gammaRef;
			set => SetProperty(ref _gammaRef, value);
		}
		public double GammaCoef {
			get => _gammaCoef;
			set => SetProperty(ref _gammaCoef, value);
		}
		public bool PrepareCalculation {
			get => _prepareCalculation;
			set => SetProperty(ref _prepareCalculation, value);
		}
		public InitialState InitialStrain {
			get => _initialStrain;
			set => SetProperty(ref _initialStrain, value);
		}
		public InitialState InitialStress {
			get => _initialStress;
			set => SetProperty(ref _initialStress, value);
		}
		public bool IgnoreNegativeJacobian {
			get => _ignoreNegativeJacobian;
			set => SetProperty(ref _ignoreNegativeJacobian, value);
		}
		public bool IgnoreElementTypeException {
			get => _ignoreElementTypeException;
			set => SetProperty(ref _ignoreElementTypeException, value);
		}
		public string UserDefinedSubtype {
			get => _userDefinedSubtype;
			set => SetProperty(ref _userDefinedSubtype, value);
		}
		public bool FEMeshQuadratic {
			get => _feMeshQuadratic;
			set => SetProperty(ref _feMeshQuadratic, value);
		}
		public bool FEMeshStructured {
			get => _feMeshStructured;
			set => SetProperty(ref _feMeshStructured, value);
		}
		public bool AutomaticName {
			get => _automaticName;
			set => SetProperty(ref _automaticName, value);
		}
		public string Description {
			get => _description;
			set => SetProperty(ref _description, value);
		}
		public ElementMainType ElementMainType => _elementMainType;
		public GmObjectType TargetGmType {
			get => _targetGmType;
			set => SetProperty(ref _targetGmType, value);
		}
		public ElementGeometry Geometry {
			get => _geometry;
			set => SetProperty(ref _geometry, value);
		}
		/// <summary>
		/// The setter refreshes only the AllMaterials and DistinctAllMaterials notifications, and
		/// only on a change. Unlike SetMaterial, it does not refresh the material link id.
		/// </summary>
		public Material Material {
			get => _material;
			set {
				if (SetProperty(ref _material, value))
					UpdateAllMaterials();
			}
		}
		/// <summary>
		/// Beam, shell and spring geometries supply their own material lists. Every other geometry
		/// contributes only Material, which may be null. For beam geometry, materials linked
		/// through sub-generator link parameters are appended as well. Duplicates are kept here.
		/// </summary>
		public IEnumerable<Material> AllMaterials {
			get {
				var materials = new List<Material>();
				if (Geometry is GeometryBeam) {
					materials.AddRange((Geometry as GeometryBeam).GetAllMaterials());
				}
				else if (Geometry is GeometryShell) {
					materials.AddRange((Geometry as GeometryShell).GetAllMaterials());
				}
				else if (Geometry is GeometrySpring) {
					materials.AddRange((Geometry as GeometrySpring).GetAllMaterials());
				}
				else {
					materials.Add(Material);
				}

				if (Geometry is GeometryBeam && SubGenerators != null) {
					foreach (var tg in SubGenerators.Values) {
						foreach (var item in tg.Parameters.Values.OfType<LinkTemplateParameter<ElementType>>()) {
							if (item.LinkedItem != null)
								if (item.LinkedItem is Material)
									materials.Add(item.LinkedItem as Material);
						}
					}
				}
				return materials;
			}
		}
		/// <summary>
		/// Removes duplicates, then orders by Id. A null material has a null key and sorts first:
		/// {m5, null, m2, m5} gives null, m2, m5.
		/// </summary>
		public IEnumerable<Material> DistinctAllMaterials => AllMaterials.Distinct().OrderBy(m => m?.Id);
		public IEnumerable<GmPoint> Points => _points;
		public IEnumerable<GmCurve> Curves => _curves;
		public IEnumerable<GmSurface> Surfaces => _surfaces;
		public IEnumerable<GmSolid> Solids => _solids;
		public IEnumerable<GmInterface2d> Interfaces2d => _interfaces2d;
		public IEnumerable<GmInterface3d> Interfaces3d => _interfaces3d;
		/// <summary>
		/// Returns an empty string when there are no solids. Otherwise it gives the solid count in
		/// parentheses followed by the ids joined by ConvertHelper, in set order and unsorted.
		/// </summary>
		public string SolidsText {
			get {
				if (!_solids.Any()) return string.Empty;
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat($"({_solids.Count()}): ");
				sb.Append(ConvertHelper.ToStringSeparatedByComma(_solids.Select(g => g.Id).ToArray()));
				return sb.ToString();
			}
		}

		public string CurvesText {
			get {
				if (!_curves.Any()) return string.Empty;
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat($"({_curves.Count()}): ");
				sb.Append(ConvertHelper.ToStringSeparatedByComma(_curves.Select(g => g.Id).ToArray()));
				return sb.ToString();
			}
		}
		/// <summary>
		/// The count in parentheses covers all assigned geometry objects. Beam 1D, shell 2D and
		/// shell/beam 3D list only simple curves, surfaces or solids, marking each with "!" when
		/// its beam or shell vector is invalid. Curves 4 and 7 with 7 invalid give "(2): 4, 7!".
		/// Other geometries list every object id.
		/// </summary>
		public string GeometryEntitiesText {
			get {
				if (!GeometryEntities.Any()) return string.Empty;
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat($"({GeometryEntities.Count()}): ");
				if (Geometry.GeometryType == ElementGeometryType.GeometryBeam1D) {
					var allCurves = _curves.OfType<GmSimpleCurve>();
					// The last item is found by reference, so no separator is appended after it.
					var curveLast = allCurves.Last();
					foreach (var item in allCurves) {
						sb.Append($"{item.Id}");
						if (item.HasInvalidBeamVector)
							sb.Append("!");
						if (!ReferenceEquals(curveLast, item))
							sb.Append($", ");
					}
				}
				else if (Geometry.GeometryType == ElementGeometryType.GeometryShell2D) {
					var lastSurface = _surfaces.Last();
					foreach (var item in _surfaces) {
						sb.Append($"{item.Id}");
						if (item.HasInvalidShellVector)
							sb.Append("!");
						if (!ReferenceEquals(lastSurface, item))
							sb.Append($", ");
					}
				}
				else if (Geometry.GeometryType == ElementGeometryType.GeometryShell3D || Geometry.GeometryType == ElementGeometryType.GeometryBeam3D) {
					var lastSolid = _solids.Last();
					foreach (var item in _solids) {
						sb.Append($"{item.Id}");
						if (item.HasInvalidShellOrBeamVectors)
							sb.Append("!");
						if (!ReferenceEquals(lastSolid, item))
							sb.Append($", ");
					}
				}
				else {
					sb.Append(ConvertHelper.ToStringSeparatedByComma(GeometryEntities.Select(g => g.Id).ToArray()));
				}
				return sb.ToString();
			}
		}
		/// <summary>
		/// Yields in a fixed order: points, curves, surfaces, solids, then 2D and 3D interfaces. It
		/// is lazy, so it always reflects the current sets.
		/// </summary>
		public IEnumerable<GmObject> GeometryEntities {
			get {
				foreach (var point in _points) {
					yield return point;
				}
				foreach (var curve in _curves) {
					yield return curve;
				}
				foreach (var surface in _surfaces) {
					yield return surface;
				}
				foreach (var solid in _solids) {
					yield return solid;
				}

				foreach (var item in _interfaces2d) {
					yield return item;
				}
				foreach (var item in _interfaces3d) {
					yield return item;
				}
			}
		}
		public bool IsAssignedToGeometry {
			get {
				return _points.Any() || _curves.Any() || _surfaces.Any() || _solids.Any() || _interfaces2d.Any() || _interfaces3d.Any();
			}
		}

		public Color Color {
			get => _color;
			set {
				if (SetProperty(ref _color, value))
					ColorChanged?.Invoke(this, null);
			}
		}
		public ObservableCollection<ColorItem> StandardColors => ColorScale.StandardColors;

		/// <summary>
		/// For Id 3 these give 30, 3000, 30000 and 30000. Id × 1000 × 10 always equals Id × 10000,
		/// so BaseInpGroupId and BaseInpMacroElementId coincide.
		/// </summary>
		public int BaseInpTypeId => Id * TypeIdMultiplier;
		public int GeometryInpId => Id * GeometryIdMultiplier;
		public int BaseInpGroupId => GeometryInpId * GroupIdMultiplier;
		public int BaseInpMacroElementId => Id * MacroElementIdMultiplierReinf;
		#endregion

		#region MyMETHODS
		/// <summary>
		/// Reads only the point, curve, surface and solid dictionaries; interfaces are excluded.
		/// The lower bound is the smallest stored base plus 1. The upper bound is the largest base
		/// plus its kind's group count: +1 for points and curves, +2 for surfaces, +4 for solids. A
		/// curve base 20000 and a solid base 30000 give "GROUP_FROM 20001 GROUP_TO 30004".
		/// </summary>
		public static string GetElementGroupIdRange() {
			int a = int.MaxValue; int b = 0;
			if (ElementGroupPointDictionary.Count > 0) {
				var aminPoint = ElementGroupPointDictionary.Values.Min();
				a = aminPoint + 1 < a ? aminPoint + 1 : a;
				var amaxPoint = ElementGroupPointDictionary.Values.Max();
				b = amaxPoint + 1 > b ? amaxPoint + 1 : b;
			}
			if (ElementGroupCurveDictionary.Count > 0) {
				var aminCurve = ElementGroupCurveDictionary.Values.Min();
				a = aminCurve + 1 < a ? aminCurve + 1 : a;
				var amaxCurve = ElementGroupCurveDictionary.Values.Max();
				b = amaxCurve + 1 > b ? amaxCurve + 1 : b;
			}
			if (ElementGroupSurfaceDictionary.Count > 0) {
				var aminSurface = ElementGroupSurfaceDictionary.Values.Min();
				a = aminSurface + 1 < a ? aminSurface + 1 : a;
				var amaxSurface = ElementGroupSurfaceDictionary.Values.Max();
				b = amaxSurface + 2 > b ? amaxSurface + 2 : b;
			}
			if (ElementGroupSolidDictionary.Count > 0) {
				var amin = ElementGroupSolidDictionary.Values.Min();
				a = amin + 1 < a ? amin + 1 : a;
				var amax = ElementGroupSolidDictionary.Values.Max();
				b = amax + 4 > b ? amax + 4 : b;
			}
			// The lower bound stays at int.MaxValue only when all four dictionaries are empty.
			if (a == int.MaxValue) {
				return "GROUP_FROM 0 GROUP_TO 0"; // there are no geometric elements
			}
			else {
				return $"GROUP_FROM {a} GROUP_TO {b}";
			}
		}
		/// <summary>
		/// Uses only the first assigned object of the kind the geometry type works on. The range
		/// widths match T3dNumGroups: one group for points and curves, two for surfaces, four for
		/// solids. Returns empty when nothing is assigned. Returns "UNKNOWN GROUP ID" when that
		/// object has no registered base or the geometry type is not listed.
		/// </summary>
		public static string GetElementGroupIdRange(ElementType elType) {
			if (!elType.IsAssignedToGeometry)
				return string.Empty;
			int a;
			# region switch geometry
			switch (elType.Geometry.GeometryType) {
			case ElementGeometryType.GeometryPointSpring:
				GmPoint gmPointForGroup = elType.Points.FirstOrDefault();
				// With Id 3 the point was registered at 30000, so this gives "GROUP 30001".
				if (gmPointForGroup != null && ElementGroupPointDictionary.TryGetValue(gmPointForGroup.Id, out a)) {
					return $"GROUP {a + 1}";
				}

				break;
			case ElementGeometryType.GeometryBeam1D:
			case ElementGeometryType.GeometryCable:
			case ElementGeometryType.GeometryCurveSpring:
			case ElementGeometryType.GeometryTruss:
				GmCurve gmCurveForGroup = elType.Curves.FirstOrDefault();
				if (gmCurveForGroup != null && ElementGroupCurveDictionary.TryGetValue(gmCurveForGroup.Id, out a)) {
					return $"GROUP {a + 1}";
				}

				break;
			case ElementGeometryType.Geometry2D:
			case ElementGeometryType.GeometryShell2D:
			case ElementGeometryType.GeometrySurfaceSpring:
				GmSurface gmSurfaceForGroup = elType.Surfaces.FirstOrDefault();
				if (gmSurfaceForGroup != null && ElementGroupSurfaceDictionary.TryGetValue(gmSurfaceForGroup.Id, out a)) {
					return $"GROUP_FROM {a + 1} GROUP_TO {a + 2}";
				}

				break;
			case ElementGeometryType.Geometry3D:
			case ElementGeometryType.GeometryBeam3D:
			case ElementGeometryType.GeometryShell3D:
				GmSolid gmSolidForGroup = elType.Solids.FirstOrDefault();
				if (ElementGroupSolidDictionary.TryGetValue(gmSolidForGroup.Id, out a)) {
					return $"GROUP_FROM {a + 1} GROUP_TO {a + 4}";
				}
				break;
			default:
				break;
			} 
			#endregion
			return "UNKNOWN GROUP ID";
		}

		/// <summary>
		/// Returns every group id the object belongs to: the registered base plus 1..n. n is 1 for
		/// points, curves and 2D interfaces; 2 for surfaces, 3D interfaces and interface solids; 4
		/// for other solids. A solid registered at 30000 yields 30001 to 30004. The list is empty
		/// when the object is not registered.
		/// </summary>
		public List<int> GetGroupsId(GmObject geometry, bool isInterface3d=false) {
			var idList = new List<int>();
			int id;
			switch (geometry.GmObjectType) {
			case GmObjectType.Point:
				if (ElementGroupPointDictionary.TryGetValue(geometry.Id, out id)) {
					idList.Add(id + 1);
				}

				break;
			case GmObjectType.Curve:
				if (ElementGroupCurveDictionary.TryGetValue(geometry.Id, out id)) {
					idList.Add(id + 1);
				}

				break;
			case GmObjectType.Surface:
				if (ElementGroupSurfaceDictionary.TryGetValue(geometry.Id, out id)) {
					idList.Add(id + 1); idList.Add(id + 2);
				}

				break;
			case GmObjectType.Solid:
				// Solids under a 3D interface type are registered in their own dictionary and span
				// two groups, the wedge and quad groups written by InpGroupString.
				if (isInterface3d) {
					if (ElementGroupInterface3dSolidDictionary.TryGetValue(geometry.Id, out id)) {
						idList.Add(id + 1); idList.Add(id + 2);
					}
				}
				else {
					if (ElementGroupSolidDictionary.TryGetValue(geometry.Id, out id)) {
						idList.Add(id + 1); idList.Add(id + 2); idList.Add(id + 3); idList.Add(id + 4);
					}
				}

				break;
			case GmObjectType.Interface2d:
				if (ElementGroupInterface2dDictionary.TryGetValue(geometry.Id, out id)) {
					idList.Add(id + 1);
				}

				break;
			case GmObjectType.Interface3d:
				if (ElementGroupInterface3dDictionary.TryGetValue(geometry.Id, out id)) {
					idList.Add(id + 1); idList.Add(id + 2);
				}

				break;
			}
			return idList;
		}

		/// <summary>
		/// Gathers the group ids of all objects of the target kind into a set, so shared ids appear
		/// once. Point through solid targets compare TargetGmType exactly, while interfaces test
		/// flags. The branches are checked in order and the first match wins.
		/// </summary>
		public HashSet<int> GetGroupsId() {
			var idList = new HashSet<int>();
			if (this.TargetGmType == GmObjectType.Point) {
				foreach (var point in this.Points) {
					foreach (var id in this.GetGroupsId(point)) {
						idList.Add(id);
					}
				}
			}
			else if (this.TargetGmType == GmObjectType.Curve) {
				foreach (var curve in this.Curves) {
					foreach (var id in this.GetGroupsId(curve)) {
						idList.Add(id);
					}
				}
			}
			else if (this.TargetGmType == GmObjectType.Surface) {
				foreach (var surface in this.Surfaces) {
					foreach (var id in this.GetGroupsId(surface)) {
						idList.Add(id);
					}
				}
			}
			else if (this.TargetGmType == GmObjectType.Solid) {
				foreach (var solid in this.Solids) {
					foreach (var id in this.GetGroupsId(solid)) {
						idList.Add(id);
					}
				}
			}
			else if (this.TargetGmType.HasFlag(GmObjectType.Interface2d)) {
				foreach (var item in this.Interfaces2d) {
					foreach (var id in this.GetGroupsId(item)) {
						idList.Add(id);
					}
				}
			}
			else if (this.TargetGmType.HasFlag(GmObjectType.Interface3d)) {
				foreach (var item in this.Interfaces3d) {
					foreach (var id in this.GetGroupsId(item)) {
						idList.Add(id);
					}
				}
				// For 3D interfaces the assigned solids are also looked up, in the interface-solid
				// dictionary, adding their two groups each.
				foreach (var s in this.Solids) {
					foreach (var id in this.GetGroupsId(s, true)) {
						idList.Add(id);
					}
				}
			}
			return idList;
		}
		/// <summary>
		/// Number of element groups, and so element types, per geometry object. The Interface3d
		/// flag is tested first and gives 2. Otherwise: 0 for none, points and mixed targets; 1 for
		/// curves and 2D interfaces; 2 for surfaces; 4 for solids. InpGroupString uses it as the
		/// loop bound.
		/// </summary>
		public int T3dNumGroups {
			get {
				if (TargetGmType.HasFlag(GmObjectType.Interface3d)) {
					return 2;
				}
				switch (TargetGmType) {
				case GmObjectType.None:
				case GmObjectType.Point:
				default:
					return 0;
				case GmObjectType.Curve:
				case GmObjectType.Interface2d:
					return 1;
				case GmObjectType.Surface:
				case GmObjectType.Interface3d:
					return 2;
				case GmObjectType.Solid:
					return 4;
				case GmObjectType.All:
				case GmObjectType.Point | GmObjectType.Curve:
				case GmObjectType.Point | GmObjectType.Surface:
				case GmObjectType.Curve | GmObjectType.Surface:
				case GmObjectType.Point | GmObjectType.Curve | GmObjectType.Surface:
					return 0;
				}
			}
		}
		/// <summary>
		/// Emits the ELEMENT GROUP lines and, except for springs, registers this type's geometry
		/// ids in the static dictionaries under BaseInpGroupId. Dictionary.Add throws on an id that
		/// is already present, so each object can be registered only once until the dictionaries
		/// are emptied. Group i uses type BaseInpTypeId + i, so groups pair with the type ids
		/// written by InpString.
		/// </summary>
		public string InpGroupString(int geometryId) {
			StringBuilder sb = new StringBuilder();
			// Springs get up to three groups, one per activated spring, each with its own
			// material. Material ids use the axisymmetric idealisation in axisymmetric projects
			// and the one-dimensional one otherwise. All spring groups share type id +1, and
			// nothing is registered.
			if (this.Geometry is GeometrySpring) {
				IdealisationType axiIdealisitaion;
				if (PreProject.Instance.SpaceType == SpaceType.Axisymmetric) {
					axiIdealisitaion = IdealisationType.AXISYMMETRIC;
				}
				else {
					axiIdealisitaion = IdealisationType.ONE_D;
				}
				if ((Geometry as GeometrySpring).ActivateSpring1) {
					sb.AppendLine($"ELEMENT GROUP ID {BaseInpGroupId + 1} NAME \"{Name}\" TYPE {BaseInpTypeId + 1} MATERIAL {(Geometry as GeometrySpring).Material1.GetInpId(axiIdealisitaion)} GEOMETRY {(Geometry as GeometrySpring).InpStringId(1)} ;");
				}
				if ((Geometry as GeometrySpring).ActivateSpring2) {
					sb.AppendLine($"ELEMENT GROUP ID {BaseInpGroupId + 2} NAME \"{Name}\" TYPE {BaseInpTypeId + 1} MATERIAL {(Geometry as GeometrySpring).Material2.GetInpId(axiIdealisitaion)} GEOMETRY {(Geometry as GeometrySpring).InpStringId(2)} ;");
				}
				if ((Geometry as GeometrySpring).ActivateSpring3) {
					sb.AppendLine($"ELEMENT GROUP ID {BaseInpGroupId + 3} NAME \"{Name}\" TYPE {BaseInpTypeId + 1} MATERIAL {(Geometry as GeometrySpring).Material3.GetInpId(axiIdealisitaion)} GEOMETRY {(Geometry as GeometrySpring).InpStringId(3)} ;");
				}
				return sb.ToString();
			}
			else if (this.TargetGmType == GmObjectType.Interface2d) {
				foreach (var interface2d in Interfaces2d) {
					ElementGroupInterface2dDictionary.Add(interface2d.Id, BaseInpGroupId);
				}
				sb.AppendLine($"ELEMENT GROUP ID {BaseInpGroupId + 1} NAME \"{Name} 2D\" TYPE {BaseInpTypeId + 1} MATERIAL {this.Material.GetInpId(this.Geometry.Idealisation)} GEOMETRY {geometryId} ;");
				return sb.ToString();
			}
			else if (this is Interface3DType) {
				foreach (var interface3d in Interfaces3d) {
					ElementGroupInterface3dDictionary.Add(interface3d.Id, BaseInpGroupId);
				}
				foreach (var gmSolid in this.Solids) {
					ElementGroupInterface3dSolidDictionary.Add(gmSolid.Id, BaseInpGroupId);
				}
				sb.AppendLine($"ELEMENT GROUP ID {BaseInpGroupId + 1} NAME \"{Name} 3D wedge\" TYPE {BaseInpTypeId + 1} MATERIAL {this.Material.GetInpId(this.Geometry.Idealisation)} GEOMETRY {geometryId} ;");
				sb.AppendLine($"ELEMENT GROUP ID {BaseInpGroupId + 2} NAME \"{Name} 3D quad\" TYPE {BaseInpTypeId + 2} MATERIAL {this.Material.GetInpId(this.Geometry.Idealisation)} GEOMETRY {geometryId} ;");
				return sb.ToString();
			}
			else if (this.Geometry is GeometryBeam1D || this.Geometry is GeometryBeam3D || this.Geometry is GeometryShell2D || this.Geometry is GeometryShell3D) {
				switch (TargetGmType) {
				case GmObjectType.Surface:
					foreach (var s in Surfaces) {
						ElementGroupSurfaceDictionary.Add(s.Id, BaseInpGroupId);
					}
					break;
				case GmObjectType.Solid:
					foreach (var ss in Solids) {
						ElementGroupSolidDictionary.Add(ss.Id, BaseInpGroupId);
					}
					break;
				}
				for (int i = 1; i <= T3dNumGroups; i++) {
					sb.AppendLine($"ELEMENT GROUP ID {BaseInpGroupId + i} NAME \"{Name}\" TYPE {BaseInpTypeId + i} GEOMETRY {geometryId} ;");
				}
				return sb.ToString();
			}
			else {
				switch (TargetGmType) {
				case GmObjectType.Curve:
					foreach (var c in Curves) {
						ElementGroupCurveDictionary.Add(c.Id, BaseInpGroupId);
					}
					break;
				case GmObjectType.Surface:
					foreach (var s in Surfaces) {
						ElementGroupSurfaceDictionary.Add(s.Id, BaseInpGroupId);
					}
					break;
				case GmObjectType.Solid:
					foreach (var ss in Solids) {
						ElementGroupSolidDictionary.Add(ss.Id, BaseInpGroupId);
					}
					break;
				default:
					break;
				}

				if (this.Material != null) {
					for (int i = 1; i <= T3dNumGroups; i++) {
						sb.AppendLine($"ELEMENT GROUP ID {BaseInpGroupId + i} NAME \"{Name}\" TYPE {BaseInpTypeId + i} MATERIAL {this.Material.GetInpId(this.Geometry.Idealisation)} GEOMETRY {geometryId} ;");
					}
				}
				else {
					ActiveState.Log.Error($"Error ELEMENT GROUP.", $"Element type id={this.Id} has no material assigned.");
				}
				return sb.ToString();
			}
		}
		#endregion

		#region METHODS
		/// <summary>
		/// Writes the id only when IdLock holds the entity id lock, and returns whether it did.
		/// </summary>
		public bool SetId(int newValue) {
			if (IdLock != AccessLocks.EntityIdLock)
				return false;
			_id = newValue;
			return true;
		}

		/// <summary>
		/// Each Set* method below returns true only when the flag actually changed; Delete on an
		/// already deleted type returns false. The paired wrappers pass true or false.
		/// </summary>
		public virtual bool SetDeleted(bool deletionStatus) {
			var oldState = _isDeleted;
			IsDeleted = deletionStatus;
			return (oldState != _isDeleted);
		}
		public virtual bool Delete() {
			return SetDeleted(true);
		}
		public virtual bool Undelete() {
			return SetDeleted(false);
		}

		public virtual bool SetLocked(bool lockStatus) {
			var oldState = _isLocked;
			IsLocked = lockStatus;
			return (oldState != _isLocked);
		}
		public virtual bool Lock() {
			return SetLocked(true);
		}
		public virtual bool Unlock() {
			return SetLocked(false);
		}

		public virtual bool SetSelected(bool selectionStatus) {
			var oldState = _isSelected;
			IsSelected = selectionStatus;
			return (oldState != _isSelected);
		}
		public virtual bool Select() {
			return SetSelected(true);
		}
		public virtual bool Unselect() {
			return SetSelected(false);
		}

		public virtual bool SetFrozen(bool freezingStatus) {
			var oldState = _isFrozen;
			IsFrozen = freezingStatus;
			return (oldState != _isFrozen);
		}
		public virtual bool Freeze() {
			return SetFrozen(true);
		}
		public virtual bool Unfreeze() {
			return SetFrozen(false);
		}

		public virtual bool SetVisible(bool visibilityStatus) {
			var oldState = _isVisible;
			IsVisible = visibilityStatus;
			return (oldState != _isVisible);
		}
		public virtual bool Show() {
			return SetVisible(true);
		}
		public virtual bool Hide() {
			return SetVisible(false);
		}

		public bool SetFocused(bool focusStatus) {
			var oldState = _isFocused;
			IsFocused = focusStatus;
			return (oldState != _isFocused);
		}
		public virtual bool Focus() {
			return SetFocused(true);
		}
		public virtual bool Unfocus() {
			return SetFocused(false);
		}

		public virtual bool Highlight() {
			return SetHighlighted(true);
		}
		public virtual bool Unhighlight() {
			return SetHighlighted(false);
		}
		public virtual bool SetHighlighted(bool highlightStatus) {
			var oldState = _isHighlighted;
			IsHighlighted = highlightStatus;
			return (oldState != _isHighlighted);
		}

		public bool ShowLabel() {
			return SetShownLabel(true);
		}

		public bool HideLabel() {
			return SetShownLabel(false);
		}

		public bool SetShownLabel(bool showLabelStatus) {
			var oldState = _isShownLabel;
			IsShownLabel = showLabelStatus;
			return (oldState != _isShownLabel);
		}

		/// <summary>
		/// The name "HasErrors" is accepted without running any rule. Otherwise
		/// ActiveState.ValidatedObject points to this element type during base validation and is
		/// then reset to null, not to its earlier value.
		/// </summary>
		public override bool Validate(string propertyName, object propertyValue = null) {
			if (propertyName == "HasErrors") {
				return true;
			}

			ActiveState.ValidatedObject = this;
			var isValid = base.Validate(propertyName, propertyValue);
			ActiveState.ValidatedObject = null;
			return isValid;
		}

		/// <summary>
		/// The base labels are set first, so the entries written here replace any base entries with
		/// the same names.
		/// </summary>
		protected override void SetLabels() {
			base.SetLabels();
			_propertyLabels[nameof(Name)] = Localization.General.Name;
			_propertyLabels[nameof(TargetGmType)] = Localization.Geometry.TargetGmType;
			_propertyLabels[nameof(UserDefinedSubtype)] = Localization.General.ElementType;
			_propertyLabels[nameof(Description)] = Localization.General.Description;
			_propertyLabels[nameof(Linearity)] = Localization.ElementTypes.Linearity;
			_propertyLabels[nameof(IgnoreNegativeJacobian)] = Localization.ElementTypes.IgnoreNegativeJacobian;
			_propertyLabels[nameof(IgnoreElementTypeException)] = Localization.ElementTypes.IgnoreElementTypeException;
		}

		/// <summary>
		/// Base rules come first, then the project entity rules, then the element type rules,
		/// appended in that order.
		/// </summary>
		protected override void SetRules() {
			base.SetRules();
			_rules.Append(IProjectEntityConstants.Rules);
			_rules.Append(ElementTypeConstants.Rules);
		}

		/// <summary>
		/// Own validation runs first. Geometry validation then runs whatever the result, and both
		/// must pass.
		/// </summary>
		public override bool ValidateAll() {
			ActiveState.ValidatedObject = this;
			var elementTypeIsValid = base.ValidateAll();
			ActiveState.ValidatedObject = null;
			return Geometry.ValidateAll() && elementTypeIsValid;
		}
		#endregion

		#region METHODS
		protected virtual void SetDefault() {
			this.SetDefaultValues(ElementTypeConstants.DefaultValues);
		}

		/// <summary>
		/// When a stamp is given and the id is positive, the current state is saved first. The
		/// field is then written directly, so the Material change is raised even for the same
		/// material, and the material lists and link ids are refreshed.
		/// </summary>
		public void SetMaterial(Material material, CommandStamp stamp = null) {
			if (stamp != null && Id > 0)
				DataCenter.Instance.ElementTypes.Save(this, stamp);
			_material = material;
			this.RaisePropertyChanged(() => Material);
			UpdateAllMaterials();
			UpdateLinkIds();
		}
		/// <summary>
		/// Takes the next color from the shared queue. The Color setter raises ColorChanged only if
		/// the new color differs.
		/// </summary>
		public void SetDefaultColor() {
			Color = ColorsHelper.GetDefaultColor(ref colorQueue);
		}
		public void UpdateAllMaterials() {
			this.RaisePropertyChanged(() => AllMaterials);
			this.RaisePropertyChanged(() => DistinctAllMaterials);
		}
		/// <summary>
		/// Adds the object to the set for its GmObjectType; sets ignore duplicates. batchAdding
		/// suppresses the per-set notification, the link-id refresh and the single-item event,
		/// leaving them to AddGmObjects; the text notifications still fire on every call. With
		/// crossLink, the object is told to point back to this type. Spring types use SetSpringType
		/// on a matching point, simple curve or surface, and every other case uses SetElementType.
		/// </summary>
		public void AddGmObject(GmObject gmObject, bool crossLink, CommandStamp stamp = null, bool batchAdding = false) {
			// The save happens on every call, so a stamped batch saves once per object.
			if (stamp != null && Id > 0)
				DataCenter.Instance.ElementTypes.Save(this, stamp);
			switch (gmObject.GmObjectType) {
			case GmObjectType.None:
				break;
			case GmObjectType.Point:
				_points.Add(gmObject as GmPoint);
				if (!batchAdding) {
					this.RaisePropertyChanged(() => Points);
				}
				break;
			case GmObjectType.Curve:
				_curves.Add(gmObject as GmCurve);
				if (!batchAdding) {
					this.RaisePropertyChanged(() => Curves);
				}
				break;
			case GmObjectType.Surface:
				_surfaces.Add(gmObject as GmSurface);
				if (!batchAdding) {
					this.RaisePropertyChanged(() => Surfaces);
				}
				break;
			case GmObjectType.Solid:
				_solids.Add(gmObject as GmSolid);
				if (!batchAdding) {
					this.RaisePropertyChanged(() => Solids);
				}
				break;
			case GmObjectType.Interface2d:
				_interfaces2d.Add(gmObject as GmInterface2d);
				if (!batchAdding) {
					this.RaisePropertyChanged(() => Interfaces2d);
				}
				break;
			case GmObjectType.Interface3d:
				_interfaces3d.Add(gmObject as GmInterface3d);
				if (!batchAdding) {
					this.RaisePropertyChanged(() => Interfaces3d);
				}
				break;
			default:
				break;
			}
			this.RaisePropertyChanged(() => GeometryEntitiesText);
			this.RaisePropertyChanged(() => CurvesText);
			this.RaisePropertyChanged(() => SolidsText);
			if (crossLink) {
				if (this is SpringPointType && gmObject is GmPoint) {
					(gmObject as GmPoint).SetSpringType(this as SpringPointType, true, false, stamp);
				}
				else if (this is SpringCurveType && gmObject is GmSimpleCurve) {
					(gmObject as GmSimpleCurve).SetSpringType(this as SpringCurveType, true, false, stamp);
				}
				else if (this is SpringSurfaceType && gmObject is GmSurface) {
					(gmObject as GmSurface).SetSpringType(this as SpringSurfaceType, true, false, stamp);
				}
				else {
					gmObject.SetElementType(this, true, false, stamp);
				}
			}
			if (!batchAdding) {
				UpdateLinkIds();
				GeometryItemAddedOrRemoved?.Invoke(gmObject);
			}
		}

		/// <summary>
		/// Adds each object in batch mode, then raises every set and text notification once,
		/// refreshes the link ids, and raises the collection event with the sequence as passed.
		/// </summary>
		public void AddGmObjects(IEnumerable<GmObject> gmObjects, bool crossLink, CommandStamp stamp = null) {
			foreach (GmObject gmObject in gmObjects) {
				AddGmObject(gmObject, crossLink, stamp, true);
			}
			this.RaisePropertyChanged(() => Points);
			this.RaisePropertyChanged(() => Curves);
			this.RaisePropertyChanged(() => Surfaces);
			this.RaisePropertyChanged(() => Solids);
			this.RaisePropertyChanged(() => Interfaces2d);
			this.RaisePropertyChanged(() => Interfaces3d);
			this.RaisePropertyChanged(() => CurvesText);
			this.RaisePropertyChanged(() => SolidsText);
			this.RaisePropertyChanged(() => GeometryEntitiesText);
			UpdateLinkIds();
			GeometryItemsAddedOrRemoved?.Invoke(gmObjects);
		}

		/// <summary>
		/// Mirror of AddGmObject. With crossLink, a macro element solid under a 3D interface type
		/// has its interface type unset. Spring types clear the spring type on points, simple
		/// curves and surfaces, and all others clear the element type. Removing an object that is
		/// absent leaves the set unchanged but still notifies and still unlinks it.
		/// </summary>
		public void RemoveGmObject(GmObject gmObject, bool crossLink, CommandStamp stamp = null, bool batchRemoving = false) {
			if (stamp != null && Id > 0)
				DataCenter.Instance.ElementTypes.Save(this, stamp);
			switch (gmObject.GmObjectType) {
			case GmObjectType.None:
				break;
			case GmObjectType.Point:
				_points.Remove(gmObject as GmPoint);
				if (!batchRemoving) {
					this.RaisePropertyChanged(() => Points);
				}
				break;
			case GmObjectType.Curve:
				_curves.Remove(gmObject as GmCurve);
				if (!batchRemoving) {
					this.RaisePropertyChanged(() => Curves);
				}
				break;
			case GmObjectType.Surface:
				_surfaces.Remove(gmObject as GmSurface);
				if (!batchRemoving) {
					this.RaisePropertyChanged(() => Surfaces);
				}
				break;
			case GmObjectType.Solid:
				_solids.Remove(gmObject as GmSolid);
				if (!batchRemoving) {
					this.RaisePropertyChanged(() => Solids);
				}
				break;
			case GmObjectType.Interface2d:
				_interfaces2d.Remove(gmObject as GmInterface2d);
				if (!batchRemoving) {
					this.RaisePropertyChanged(() => Interfaces2d);
				}
				break;
			case GmObjectType.Interface3d:
				_interfaces3d.Remove(gmObject as GmInterface3d);
				if (!batchRemoving) {
					this.RaisePropertyChanged(() => Interfaces3d);
				}
				break;
			default:
				break;
			}
			this.RaisePropertyChanged(() => GeometryEntitiesText);
			this.RaisePropertyChanged(() => CurvesText);
			this.RaisePropertyChanged(() => SolidsText);
			if (crossLink) {
				var macroElementSolid = gmObject as GmMacroElementSolid;
				if (macroElementSolid != null && this is Interface3DType) {
					macroElementSolid.UnsetInterfaceType(stamp);
				}
				else if (this is SpringType) {
					if (gmObject is GmPoint)
						(gmObject as GmPoint).SetSpringType(null, false, false, stamp);
					else if (gmObject is GmSimpleCurve)
						(gmObject as GmSimpleCurve).SetSpringType(null, false, false, stamp);
					else if (gmObject is GmSurface)
						(gmObject as GmSurface).SetSpringType(null, false, false, stamp);
				}
				else {
					gmObject.SetElementType(null, false, false, stamp);
				}
			}
			if (!batchRemoving) {
				UpdateLinkIds();
				GeometryItemAddedOrRemoved?.Invoke(gmObject);
			}
		}

		/// <summary>
		/// Batch removal works like AddGmObjects: each object is removed in batch mode, then the
		/// notifications, the link-id refresh and the collection event follow once.
		/// </summary>
		public void RemoveGmObjects(IEnumerable<GmObject> gmObjects, bool crossLink, CommandStamp stamp = null, bool batchRemoving = false) {
			foreach (GmObject gmObject in gmObjects) {
				RemoveGmObject(gmObject, crossLink, stamp, true);
			}
			this.RaisePropertyChanged(() => Points);
			this.RaisePropertyChanged(() => Curves);
			this.RaisePropertyChanged(() => Surfaces);
			this.RaisePropertyChanged(() => Solids);
			this.RaisePropertyChanged(() => Interfaces2d);
			this.RaisePropertyChanged(() => Interfaces3d);
			this.RaisePropertyChanged(() => CurvesText);
			this.RaisePropertyChanged(() => SolidsText);
			this.RaisePropertyChanged(() => GeometryEntitiesText);
			UpdateLinkIds();
			GeometryItemsAddedOrRemoved?.Invoke(gmObjects);
		}

		/// <summary>
		/// Saves under the stamp without checking the id. With crossLink, each object has its
		/// element type cleared, and points, simple curves and surfaces also have their spring type
		/// cleared, whatever kind this element type is.
		/// </summary>
		public void RemoveAllGeometry(bool crossLink, CommandStamp stamp = null) {
			if (stamp != null)
				DataCenter.Instance.ElementTypes.Save(this, stamp);
			var geometryEntities = GeometryEntities.ToArray(); // store before clear
			if (crossLink) {
				foreach (var geometry in GeometryEntities) {
					geometry.SetElementType(null, false, false, stamp);
					if (geometry is GmPoint)
						(geometry as GmPoint).SetSpringType(null, false, false, stamp);
					if (geometry is GmSimpleCurve)
						(geometry as GmSimpleCurve).SetSpringType(null, false, false, stamp);
					if (geometry is GmSurface)
						(geometry as GmSurface).SetSpringType(null, false, false, stamp);
				}
			}
			_points.Clear();
			_curves.Clear();
			_surfaces.Clear();
			_solids.Clear();
			_interfaces2d.Clear();
			_interfaces3d.Clear();
			UpdateLinkIds();
			this.RaisePropertyChanged(() => Points);
			this.RaisePropertyChanged(() => Curves);
			this.RaisePropertyChanged(() => Surfaces);
			this.RaisePropertyChanged(() => Solids);
			this.RaisePropertyChanged(() => Interfaces2d);
			this.RaisePropertyChanged(() => Interfaces3d);
			this.RaisePropertyChanged(() => GeometryEntitiesText);
			this.RaisePropertyChanged(() => CurvesText);
			this.RaisePropertyChanged(() => SolidsText);
			// The event receives the snapshot, because the sets are empty by now.
			GeometryItemsAddedOrRemoved?.Invoke(geometryEntities);
		}

		/// <summary>
		/// Pairs with RestoreDrawableState. Restoring goes through the setters, so IsVisibleChanged
		/// fires when the restored visibility differs from the current one.
		/// </summary>
		public void SaveDrawableState() {
			_savedIsVisible = this.IsVisible;
			_savedIsFrozen = this.IsFrozen;
			_savedIsFocused = this.IsFocused;
			_savedIsHighlighted = this.IsHighlighted;
			_savedIsShownLabel = this.IsShownLabel;
			_savedDrawableState = true;
		}

		public void RestoreDrawableState() {
			this.IsVisible = _savedIsVisible;
			this.IsFrozen = _savedIsFrozen;
			this.IsFocused = _savedIsFocused;
			this.IsHighlighted = _savedIsHighlighted;
			this.IsShownLabel = _savedIsShownLabel;
			_savedDrawableState = false;
		}
		#endregion

		#region I(Create)Clone METHODS
		/// <summary>
		/// Each concrete subclass builds its own clone for the requested clone type.
		/// </summary>
		public abstract ElementType CreateClone(CloneTypes cloneType);

		/// <summary>
		/// Copies settings into an existing element type, mostly by field and without
		/// notifications; UserDefinedSubtype goes through its setter. The target's Id, deletion
		/// state, TargetGmType, PreferredFeType and IntegrationMethod are left as they are. The
		/// material is set through SetMaterial and geometry through AddGmObjects with
		/// cross-linking, both under the stamp. The target's existing objects are kept, and the
		/// source's are added and re-pointed to the target.
		/// </summary>
		public virtual void CopyPropertiesTo(ElementType elType, CommandStamp stamp) {
			elType.ImportedId = this.ImportedId;
			elType._name = this.Name;
			elType._isVisible = this.IsVisible;
			elType._isComplete = this.IsComplete;
			elType._isLocked = this.IsLocked;
			elType._isFrozen = this.IsFrozen;
			elType._isShownLabel = this.IsShownLabel;
			elType._linearity = this.Linearity;
			elType._gammaRef = this.GammaRef;
			elType._gammaCoef = this.GammaCoef;
			elType._prepareCalculation = this.PrepareCalculation;
			elType._initialStrain = this.InitialStrain;
			elType._initialStress = this.InitialStress;
			elType._ignoreElementTypeException = this.IgnoreElementTypeException;
			elType._ignoreNegativeJacobian = this.IgnoreNegativeJacobian;
			elType._feMeshQuadratic = this.FEMeshQuadratic;
			elType._feMeshStructured = this.FEMeshStructured;
			elType._automaticName = this.AutomaticName;
			elType._description = this.Description;
			elType._color = this.Color;
			elType.UserDefinedSubtype = this.UserDefinedSubtype;
			this.Geometry.CopyPropertiesTo(elType.Geometry);
			elType.SetMaterial(this.Material, stamp);
			elType.AddGmObjects(this.GeometryEntities.ToArray(), true, stamp);
			elType.SubGenerators.Clear();
			foreach (var sg in this.SubGenerators) {
				// Sub-generators are replaced by clones bound to the target, so their parameters
				// refer to it.
				elType.SubGenerators[sg.Key] = sg.Value.Clone(elType);
			}
		}
		#endregion

		#region IProjectEntity METHODS
		public virtual string CmdString() {
			return $"Element type {Id}";
		}

		/// <summary>
		/// Chooses the ELEMENT TYPE block by exact TargetGmType. Any other target, including flag
		/// combinations, gives the interface block for interface types and an empty string for
		/// everything else.
		/// </summary>
		public virtual string InpString() {
			StringBuilder sb = new StringBuilder();
			switch (TargetGmType) {
			case GmObjectType.Point:
				sb.Append(InpPointString());
				break;
			case GmObjectType.Curve:
				sb.Append(InpCurveString());
				break;
			case GmObjectType.Surface:
				sb.Append(InpSurfaceString());
				break;
			case GmObjectType.Solid:
				sb.Append(InpSolidString());
				break;
			default:
				if (this is Interface3DType || this is Interface2DType)
					sb.Append(InpInterfaceString());
				break;
			}
			return sb.ToString();
		}

		protected string InpPointString() {
			StringBuilder sb = new StringBuilder();
			// Single spring type with id BaseInpTypeId + 1, so 31 for Id 3.
			sb.AppendLine($"ELEMENT TYPE ID {BaseInpTypeId + 1} NAME \"SE #{Id} Point spring\" TYPE \"{FeType.CCSpring.GetInpName()}\"");
			sb.Append(InpCommonString());
			return sb.ToString();
		}

		/// <summary>
		/// Beam 1D, curve spring and truss each write one type with id +1. Any other geometry
		/// yields an empty string.
		/// </summary>
		protected string InpCurveString() {
			StringBuilder sb = new StringBuilder();
			if (this.Geometry is GeometryBeam1D) {
				sb.Append($"ELEMENT TYPE ID {BaseInpTypeId + 1} NAME \"Beam1d elements\" TYPE \"{FeType.CCIsoBeamBar3x.GetInpName()}\" {InpCommonString()}");
			}
			else if (this.Geometry is GeometryCurveSpring) {
				sb.AppendLine($"ELEMENT TYPE ID {BaseInpTypeId + 1} NAME \"SE #{Id} Curve spring\" TYPE \"{FeType.CCLineSpring.GetInpName()}\" {InpCommonString()}");
			}
			else if (this.Geometry is GeometryTruss) {
				sb.Append($"ELEMENT TYPE ID {BaseInpTypeId + 1} NAME \"Truss elements\" TYPE \"{FeType.CCIsoTruss.GetInpName()}\" {InpCommonString()}");
			}
			return sb.ToString();
		}

		protected string InpSurfaceString() {
			StringBuilder sb = new StringBuilder();
			// 2D geometry writes a triangle type (+1) and a quad type (+2), matching the two
			// surface groups. FEMeshQuadratic picks 6- and 8-node elements over 3- and 4-node
			// ones.
			if (this.Geometry is Geometry2D) {
				var quadType = FEMeshQuadratic ? FeType.CCIsoQuad8x : FeType.CCIsoQuad4x;
				var triangleType = FEMeshQuadratic ? FeType.CCIsoTriangle6x : FeType.CCIsoTriangle3x;
				sb.Append($"ELEMENT TYPE ID {BaseInpTypeId + 1} NAME \"Triangle elements for 2D\" TYPE \"{triangleType.GetInpName()}\" {InpCommonString()}");
				sb.Append($"ELEMENT TYPE ID {BaseInpTypeId + 2} NAME \"Quad elements for 2D\" TYPE \"{quadType.GetInpName()}\" {InpCommonString()}");
			}
			else if (this.Geometry is GeometryShell2D) {
				var quadType = FeType.CCIsoShellQuad8x;
				var triangleType = FeType.CCIsoShellTriangle6x;
				sb.Append($"ELEMENT TYPE ID {BaseInpTypeId + 1} NAME \"Triangle elements for Shell2D\" TYPE \"{triangleType.GetInpName()}\" {InpCommonString()}");
				sb.Append($"ELEMENT TYPE ID {BaseInpTypeId + 2} NAME \"Quad elements for Shell2D\" TYPE \"{quadType.GetInpName()}\" {InpCommonString()}");
			}
			else if (this.Geometry is GeometrySurfaceSpring) {
				sb.AppendLine($"ELEMENT TYPE ID {BaseInpTypeId + 1} NAME \"SE #{Id} Surface spring\" TYPE \"{FeType.CCPlaneSpring.GetInpName()}\" {InpCommonString()}");
			}
			return sb.ToString();
		}

		/// <summary>
		/// Writes four type ids, +1 to +4, on lines labelled tetra, pyramid, wedge and hexa,
		/// matching the four solid groups. Geometry3D picks Gauss variants in a transport analysis
		/// with Gaussian integration, and quadratic or linear by FEMeshQuadratic. Beam 3D and shell
		/// 3D use fixed types. Any other geometry keeps FeType.None.
		/// </summary>
		protected string InpSolidString() {
			FeType hexaType = FeType.None;
			FeType tetraType = FeType.None;
			FeType wedgeType = FeType.None;
			if (this.Geometry is GeometryBeam3D) {
				hexaType = FeType.CCIsoBeamBrick12_3D;
				wedgeType = FeType.CCIsoWedge15x;
				tetraType = FeType.CCIsoTetra10x;
			}
			else if (this.Geometry is GeometryShell3D) {
				hexaType = FeType.CCIsoShellBrick16x;
				wedgeType = FeType.CCIsoShellWedge12x;
				tetraType = FeType.CCIsoTetra10x;
			}
			else if (this.Geometry is Geometry3D) {
				bool gauss = PreProject.Instance.AnalysisType == AnalysisType.Transport && this.IntegrationMethod == IntegrationMethod.Gaussian;
				if (FEMeshQuadratic) {
					hexaType = gauss ? FeType.CCIsoBrickGauss20x : FeType.CCIsoBrick20x;
					wedgeType = gauss ? FeType.CCIsoWedgeGauss15x : FeType.CCIsoWedge15x;
					tetraType = gauss ? FeType.CCIsoTetraGauss10x : FeType.CCIsoTetra10x;
				}
				else {
					hexaType = gauss ? FeType.CCIsoBrickGauss8x : FeType.CCIsoBrick8x;
					wedgeType = gauss ? FeType.CCIsoWedgeGauss6x : FeType.CCIsoWedge6x;
					tetraType = gauss ? FeType.CCIsoTetraGauss4x : FeType.CCIsoTetra4x;
				}
			}
			StringBuilder sb = new StringBuilder();
			sb.Append($"ELEMENT TYPE ID {BaseInpTypeId + 1} NAME \"BE #{Id} Tetra {Name}\"  TYPE \"{tetraType.GetInpName()}\"     {InpCommonString()}");
			sb.Append($"ELEMENT TYPE ID {BaseInpTypeId + 2} NAME \"BE #{Id} Pyram. {Name}\" TYPE \"{hexaType.GetInpName()}\" {InpCommonString()}");
			sb.Append($"ELEMENT TYPE ID {BaseInpTypeId + 3} NAME \"BE #{Id} Wedge {Name}\"  TYPE \"{wedgeType.GetInpName()}\"   {InpCommonString()}");
			sb.Append($"ELEMENT TYPE ID {BaseInpTypeId + 4} NAME \"BE #{Id} Hexa {Name}\"   TYPE \"{hexaType.GetInpName()}\" {InpCommonString()}");
			return sb.ToString();
		}

		/// <summary>
		/// 2D geometry gets one gap type. Anything else gets two: a wedge gap (+1) and a quad gap
		/// (+2), matching the groups from InpGroupString.
		/// </summary>
		protected string InpInterfaceString() {
			StringBuilder sb = new StringBuilder();
			if (this.Geometry is Geometry2D) {
				var gapType = FEMeshQuadratic ? FeType.CCIsoGap6x : FeType.CCIsoGap4x;
				sb.Append($"ELEMENT TYPE ID {BaseInpTypeId + 1} NAME \"Interface 2D\" TYPE \"{gapType.GetInpName()}\" {InpCommonString()}");
			}
			else {
				var wedgeGapType = FEMeshQuadratic ? FeType.CCIsoGap12x : FeType.CCIsoGap6x;
				var quadGapType = FEMeshQuadratic ? FeType.CCIsoGap16x : FeType.CCIsoGap8x;
				sb.Append($"ELEMENT TYPE ID {BaseInpTypeId + 1} NAME \"Interface 3D wedge\" TYPE \"{wedgeGapType.GetInpName()}\" {InpCommonString()}");
				sb.Append($"ELEMENT TYPE ID {BaseInpTypeId + 2} NAME \"Interface 3D quad\"  TYPE \"{quadGapType.GetInpName()}\" {InpCommonString()}");
			}
			return sb.ToString();
		}

		/// <summary>
		/// Appends the linearity keyword taken from the enum field's attribute and the optional
		/// ignore flags, then " ;" and a newline. That newline ends the caller's type line, which
		/// is why the callers use Append.
		/// </summary>
		protected string InpCommonString() {
			StringBuilder sb = new StringBuilder();
			sb.Append($" {AttributeHelper.GetFieldInpString(Linearity.GetType(), Linearity.ToString())}");
			if (IgnoreNegativeJacobian)
				sb.Append(" IGNORE_NEGATIVE_JACOBIAN");
			if (IgnoreElementTypeException)
				sb.Append(" IGNORE_ELEMENT_TYPE_EXCEPTION");
			sb.AppendLine(" ;");
			return sb.ToString();
		}
		#endregion

		#region ISerializableObject METHODS
		/// <summary>
		/// Writes the project entity attributes first, then the element type's own. Geometry id
		/// lists are written only when their set matches TargetGmType (solids and 3D interfaces by
		/// flag), in ascending order. IntegrationMethod is written only in transport analyses. Mesh
		/// flags are written for interface and BE types, gamma and initial-state values for BE
		/// types, and subtype values for RE and BE types. Doubles use invariant formatting.
		/// </summary>
		public virtual void Serialize(XmlWriter writer) {
			AsIProjectEntity.Serialize(writer);
			writer.WriteAttributeString("AutomaticName", this.AutomaticName.ToString());
			if (!string.IsNullOrWhiteSpace(Description))
				writer.WriteAttributeString("Description", Description);
			writer.WriteAttributeString("Color", Color.ToString());
			if (_points.Count > 0 && TargetGmType == GmObjectType.Point) {
				writer.WriteAttributeString("Points", ConvertHelper.ToStringSeparatedByComma(Points.Select(p => p.Id).OrderBy(i => i).ToArray()));
			}
			if (_curves.Count > 0 && TargetGmType == GmObjectType.Curve) {
				writer.WriteAttributeString("Curves", ConvertHelper.ToStringSeparatedByComma(Curves.Select(c => c.Id).OrderBy(i => i).ToArray()));
			}
			if (_surfaces.Count > 0 && TargetGmType == GmObjectType.Surface) {
				writer.WriteAttributeString("Surfaces", ConvertHelper.ToStringSeparatedByComma(Surfaces.Select(s => s.Id).OrderBy(i => i).ToArray()));
			}
			if (_solids.Count > 0 && TargetGmType.HasFlag(GmObjectType.Solid)) {
				writer.WriteAttributeString("Solids", ConvertHelper.ToStringSeparatedByComma(Solids.Select(ss => ss.Id).OrderBy(i => i).ToArray()));
			}
			if (_interfaces2d.Count > 0 && TargetGmType == GmObjectType.Interface2d) {
				writer.WriteAttributeString("Interfaces2d", ConvertHelper.ToStringSeparatedByComma(Interfaces2d.Select(s => s.Id).OrderBy(i => i).ToArray()));
			}
			if (_interfaces3d.Count > 0 && TargetGmType.HasFlag(GmObjectType.Interface3d)) {
				writer.WriteAttributeString("Interfaces3d", ConvertHelper.ToStringSeparatedByComma(Interfaces3d.Select(ss => ss.Id).OrderBy(i => i).ToArray()));
			}
			if (this.Material != null)
				writer.WriteAttributeString("Material", Material.Id.ToString());
			writer.WriteAttributeString("Linearity", Linearity.ToString());
			if (PreProject.Instance.AnalysisType == AnalysisType.Transport) {
				writer.WriteAttributeString("IntegrationMethod", this.IntegrationMethod.ToString());
			}
			writer.WriteAttributeString("IgnoreNegativeJacobian", IgnoreNegativeJacobian.ToString());
			writer.WriteAttributeString("IgnoreElementTypeException", IgnoreElementTypeException.ToString());

			if (this is InterfaceType || this is BEType) {
				writer.WriteAttributeString("FEMeshStructured", FEMeshStructured.ToString());
				writer.WriteAttributeString("FEMeshQuadratic", FEMeshQuadratic.ToString());
				if (this is BEType) {
					writer.WriteAttributeString("GammaRef", GammaRef.ToInvariantString());
					writer.WriteAttributeString("GammaCoef", GammaCoef.ToInvariantString());
					writer.WriteAttributeString("PrepareCalculation", PrepareCalculation.ToString());
					writer.WriteAttributeString("InitialStrain", InitialStrain.ToString());
					writer.WriteAttributeString("InitialStress", InitialStress.ToString());
				}
			}
			if (this is REType || this is BEType) {
				writer.WriteAttributeString("SubtypeInt", SubtypeInt.ToString());
				if (!string.IsNullOrWhiteSpace(UserDefinedSubtype))
					writer.WriteAttributeString("UserDefinedSubtype", UserDefinedSubtype);
			}
		}

		/// <summary>
		/// Each attribute is applied only when present and parseable; otherwise the field keeps its
		/// current value. Geometry lists and the material go into the link-id arrays and stay
		/// unresolved until Link runs.
		/// </summary>
		public virtual void DeserializeFrom(XElement element) {
			AsIProjectEntity.DeserializeFrom(element);

			var attr = element.Attribute("AutomaticName");
			if (attr != null && attr.Value.TryParse(out bool asn))
				_automaticName = asn;
			attr = element.Attribute("Description");
			if (attr != null)
				_description = attr.Value;
			attr = element.Attribute("Color");
			if (attr != null && attr.Value.TryParse(out Color c))
				_color = c;
			attr = element.Attribute("Points");
			if (attr != null && attr.Value.TryParseArraySeparatedByComma(out int[] pi))
				_pointLinkIds = pi;
			attr = element.Attribute("Curves");
			if (attr != null && attr.Value.TryParseArraySeparatedByComma(out int[] ci))
				_curveLinkIds = ci;
			attr = element.Attribute("Surfaces");
			if (attr != null && attr.Value.TryParseArraySeparatedByComma(out int[] surfaceIds))
				_surfaceLinkIds = surfaceIds;
			attr = element.Attribute("Solids");
			if (attr != null && attr.Value.TryParseArraySeparatedByComma(out int[] si))
				_solidLinkIds = si;
			attr = element.Attribute("Interfaces2d");
			if (attr != null && attr.Value.TryParseArraySeparatedByComma(out int[] interface2dIds))
				_interface2dLinkIds = interface2dIds;
			attr = element.Attribute("Interfaces3d");
			if (attr != null && attr.Value.TryParseArraySeparatedByComma(out int[] interface3dIds))
				_interface3dLinkIds = interface3dIds;
			attr = element.Attribute("Material");
			if (attr != null && attr.Value.TryParse(out int m))
				_materialLinkId = m;
			attr = element.Attribute("Linearity");
			if (attr != null && attr.Value.TryParse(out GeometricalLinearity l))
				_linearity = l;
			attr = element.Attribute("IntegrationMethod");
			if (attr != null && attr.Value.TryParse(out IntegrationMethod im))
				_integrationMethod = im;
			attr = element.Attribute("GammaRef");
			if (attr != null && attr.Value.TryParse(out double gref))
				_gammaRef = gref;
			attr = element.Attribute("GammaCoef");
			if (attr != null && attr.Value.TryParse(out double gcoef))
				_gammaCoef = gcoef;
			attr = element.Attribute("PrepareCalculation");
			if (attr != null && attr.Value.TryParse(out bool pc))
				_prepareCalculation = pc;
			attr = element.Attribute("InitialStrain");
			if (attr != null && attr.Value.TryParse(out InitialState ainst))
				_initialStrain = ainst;
			attr = element.Attribute("InitialStress");
			if (attr != null && attr.Value.TryParse(out InitialState ainss))
				_initialStress = ainss;
			attr = element.Attribute("IgnoreNegativeJacobian");
			if (attr != null && attr.Value.TryParse(out bool pinj))
				_ignoreNegativeJacobian = pinj;
			attr = element.Attribute("IgnoreElementTypeException");
			if (attr != null && attr.Value.TryParse(out bool iete))
				_ignoreElementTypeException = iete;
			attr = element.Attribute("FEMeshQuadratic");
			if (attr != null && attr.Value.TryParse(out bool q))
				_feMeshQuadratic = q;
			attr = element.Attribute("FEMeshStructured");
			if (attr != null && attr.Value.TryParse(out bool s))
				_feMeshStructured = s;
			attr = element.Attribute("UserDefinedSubtype");
			if (attr != null && attr.Value.TryParse(out string st))
				_userDefinedSubtype = st;

			// The types are checked in this order. The first child element named by a type's
			// SerializeName creates a new geometry through that type's constructor taking this
			// element type, deserializes it and ends the method. If none matches, the geometry
			// created by the constructor stays.
			Type[] geometryTypes = { typeof(Geometry2D), typeof(Geometry3D), typeof(GeometryBeam1D), typeof(GeometryBeam3D), typeof(GeometryShell2D), typeof(GeometryShell3D), typeof(GeometryPointSpring), typeof(GeometryCurveSpring), typeof(GeometrySurfaceSpring), typeof(GeometryCable), typeof(GeometryTruss) };
			foreach (var gt in geometryTypes) {
				var serializeName = AttributeHelper.GetAttribute<SerializeNameAttribute>(gt, true);
				var geoElement = element.Element(serializeName.Name);
				if (geoElement != null) {
					Geometry = Activator.CreateInstance(gt, this) as ElementGeometry;
					Geometry.DeserializeFrom(geoElement);
					return;
				}
			}
		}
		#endregion

		#region ILinked METHODS
		/// <summary>
		/// Resolves the stored ids into references. A material that is not found becomes null
		/// through the setter, which refreshes the material lists. Each geometry set is cleared,
		/// then replaced by the found entities that pass GeometryAssignPredicate; a failed lookup
		/// leaves it empty. ActiveState.TemplatedObject is this element type during that filtering
		/// and is restored afterwards. The geometry and the sub-generator link parameters are then
		/// linked and notifications raised.
		/// </summary>
		public virtual void Link() {
			if (FindHelper.TryFindEntity(_materialLinkId, DataCenter.Instance.Materials, out Material material, MessageDisplayType.MLCenter, false))
				Material = material;
			else
				Material = null;
			var templatedObject = ActiveState.TemplatedObject;
			ActiveState.TemplatedObject = this;
			_points.Clear();
			if (FindHelper.TryFindEntities(_pointLinkIds, DataCenter.Instance.GmPoints, out List<GmPoint> points))
				_points = new HashSet<GmPoint>(points.Where(p => ElementTypeConstants.GeometryAssignPredicate(p)));
			_curves.Clear();
			if (FindHelper.TryFindEntities(_curveLinkIds, DataCenter.Instance.GmCurves, out List<GmCurve> curves))
				_curves = new HashSet<GmCurve>(curves.Where(c => ElementTypeConstants.GeometryAssignPredicate(c)));
			_surfaces.Clear();
			if (FindHelper.TryFindEntities(_surfaceLinkIds, DataCenter.Instance.GmSurfaces, out List<GmSurface> surfaces))
				_surfaces = new HashSet<GmSurface>(surfaces.Where(s => ElementTypeConstants.GeometryAssignPredicate(s)));
			_solids.Clear();
			if (FindHelper.TryFindEntities(_solidLinkIds, DataCenter.Instance.GmSolids, out List<GmSolid> solids))
				_solids = new HashSet<GmSolid>(solids.Where(s => ElementTypeConstants.GeometryAssignPredicate(s)));
			_interfaces2d.Clear();
			if (FindHelper.TryFindEntities(_interface2dLinkIds, DataCenter.Instance.GmInterfaces2d, out List<GmInterface2d> ifaces2d))
				_interfaces2d = new HashSet<GmInterface2d>(ifaces2d.Where(i => ElementTypeConstants.GeometryAssignPredicate(i)));
			_interfaces3d.Clear();
			if (FindHelper.TryFindEntities(_interface3dLinkIds, DataCenter.Instance.GmInterfaces3d, out List<GmInterface3d> ifaces3d))
				_interfaces3d = new HashSet<GmInterface3d>(ifaces3d.Where(i => ElementTypeConstants.GeometryAssignPredicate(i)));
			ActiveState.TemplatedObject = templatedObject;
			Geometry.Link();
			foreach (var sg in SubGenerators.Values) {
				foreach (var p in sg.Parameters.Values.OfType<LinkTemplateParameter<ElementType>>()) {
					p.Link();
				}
			}
			this.RaisePropertyChanged(() => Points);
			this.RaisePropertyChanged(() => Curves);
			this.RaisePropertyChanged(() => Surfaces);
			this.RaisePropertyChanged(() => Solids);
			this.RaisePropertyChanged(() => Interfaces2d);
			this.RaisePropertyChanged(() => Interfaces3d);
			this.RaisePropertyChanged(() => GeometryEntitiesText);
			this.RaisePropertyChanged(() => BaseParameters);
			this.RaisePropertyChanged(() => IsValid);
			this.RaisePropertyChanged(() => HasTrueErrors);
			this.RaisePropertyChanged(() => CurvesText);
			this.RaisePropertyChanged(() => SolidsText);
		}

		/// <summary>
		/// Inverse of Link: rewrites every id array from the current references (0 when there is no
		/// material), then refreshes the geometry's own ids. It runs after each non-batch change,
		/// so later clones and Link calls see the current assignment.
		/// </summary>
		public virtual void UpdateLinkIds() {
			_materialLinkId = Material != null ? Material.Id : 0;
			_pointLinkIds = Points.Select(s => s.Id).ToArray();
			_curveLinkIds = Curves.Select(s => s.Id).ToArray();
			_surfaceLinkIds = Surfaces.Select(s => s.Id).ToArray();
			_solidLinkIds = Solids.Select(s => s.Id).ToArray();
			_interface2dLinkIds = Interfaces2d.Select(s => s.Id).ToArray();
			_interface3dLinkIds = Interfaces3d.Select(s => s.Id).ToArray();
			Geometry.UpdateLinkIds();
		}
		#endregion

		#region METHODS
		/// <summary>
		/// Exposes this element type and the generator through ActiveState while the script runs.
		/// Both are reset to null afterwards, not restored, and the script's output value is
		/// discarded.
		/// </summary>
		public void RunSubGenerator(TemplateGenerator<ElementType> subGenerator) {
			ActiveState.TemplatedObject = this;
			ActiveState.TemplatedSubgenerator = subGenerator;
			ScriptingEngine.Instance.Execute(subGenerator.GenerateScript, false, out _);
			ActiveState.TemplatedObject = null;
			ActiveState.TemplatedSubgenerator = null;
		}

		/// <summary>
		/// Non-RE types pass enum defaults for the RE main type and the bond type.
		/// </summary>
		public FeType[] GetAvailableFETypes() {
			var reMainType = this is REType ? (this as REType).REMainType : default(REMainType);
			var bondType = this is REType ? (this as REType).ReBondType : default(REBondType);
			return GetAvailableFETypes(_geometry.GeometryType, this.FEMeshQuadratic, this.ElementMainType, reMainType, bondType);
		}

		/// <summary>
		/// Table of the FE types allowed for a geometry and an element family. Geometry3D outside
		/// interfaces gives Gauss brick, wedge and tetra types in a transport analysis with
		/// Gaussian integration, and standard ones otherwise. Cable and truss depend on bond type.
		/// Perfect bond gives an iso truss, or a circumferential truss for a circumferential bar in
		/// axisymmetric space. External cable and cyclic bond have their own types, and any other
		/// bond gives a bar with bond. Unlisted geometries, and 2D with an unlisted family, give
		/// null.
		/// </summary>
		public FeType[] GetAvailableFETypes(ElementGeometryType geometry, bool feMeshQuadratic, ElementMainType elementMainType, REMainType reMainType, REBondType bondType) {
			switch (geometry) {
			case ElementGeometryType.Geometry2D:
				if (elementMainType == ElementMainType.BEType) {
					if (feMeshQuadratic)
						return new FeType[] { FeType.CCIsoQuad8x, FeType.CCIsoTriangle6x };
					else
						return new FeType[] { FeType.CCIsoQuad4x, FeType.CCIsoTriangle3x };
				}
				else if (elementMainType == ElementMainType.InterfaceType) {
					if (feMeshQuadratic)
						return new FeType[] { FeType.CCIsoGap6x };
					else
						return new FeType[] { FeType.CCIsoGap4x };
				}
				else if (elementMainType == ElementMainType.REType) {
					if (reMainType == REMainType.CircumferentialMembrane)
						return new FeType[] { FeType.CCCircumferentialTruss2 };
					else
						return new FeType[] { FeType.CCIsoLongitudinalTruss2 };
				}
				else
					return null;
			case ElementGeometryType.Geometry3D:
				if (elementMainType == ElementMainType.InterfaceType) {
					if (feMeshQuadratic)
						return new FeType[] { FeType.CCIsoGap16x };
					else
						return new FeType[] { FeType.CCIsoGap8x };
				}
				else if (PreProject.Instance.AnalysisType == AnalysisType.Transport && this.IntegrationMethod == IntegrationMethod.Gaussian) {
					if (feMeshQuadratic)
						return new FeType[] { FeType.CCIsoBrickGauss20x, FeType.CCIsoWedgeGauss15x, FeType.CCIsoTetraGauss10x };
					else
						return new FeType[] { FeType.CCIsoBrickGauss8x, FeType.CCIsoWedgeGauss6x, FeType.CCIsoTetraGauss4x };
				}
				else {
					if (feMeshQuadratic)
						return new FeType[] { FeType.CCIsoBrick20x, FeType.CCIsoWedge15x, FeType.CCIsoTetra10x };
					else
						return new FeType[] { FeType.CCIsoBrick8x, FeType.CCIsoWedge6x, FeType.CCIsoTetra4x };
				}
			case ElementGeometryType.GeometryPointSpring:
				return new FeType[] { FeType.CCSpring };
			case ElementGeometryType.GeometryCurveSpring:
				return new FeType[] { FeType.CCLineSpring };
			case ElementGeometryType.GeometrySurfaceSpring:
				return new FeType[] { FeType.CCPlaneSpring };
			case ElementGeometryType.GeometryShell2D:
				return new FeType[] { FeType.CCIsoShellQuad8x, FeType.CCIsoShellTriangle6x };
			case ElementGeometryType.GeometryShell3D:
				return new FeType[] { FeType.CCIsoShellBrick16x, FeType.CCIsoShellWedge12x };
			case ElementGeometryType.GeometryBeam1D:
				return new FeType[] { FeType.CCIsoBeamBar3x };
			case ElementGeometryType.GeometryBeam3D:
				return new FeType[] { FeType.CCIsoBeamBrick12_3D };
			case ElementGeometryType.GeometryCable:
			case ElementGeometryType.GeometryTruss:
				if (bondType == REBondType.PerfectBond) {
					if (PreProject.Instance.SpaceType == SpaceType.Axisymmetric) {
						// Axisymmetric
						if (reMainType == REMainType.CircumferentialBar) {
							return new FeType[] { FeType.CCCircumferentialTruss };
						}
						else {
							return new FeType[] { FeType.CCIsoTruss };
						}
					}
					else {
						return new FeType[] { FeType.CCIsoTruss };
					}
				}
				else if (bondType == REBondType.ExternalCable) {
					return new FeType[] { FeType.CCExternalCable };
				}
				else if (bondType == REBondType.CyclicBond) {
					return new FeType[] { FeType.CCBarWithMemoryBond };
				}
				else {
					return new FeType[] { FeType.CCBarWithBond };
				}
			default:
				return null;
			}
		}

		/// <summary>
		/// Builds a grouped list: a new placeholder material for each category, followed by that
		/// category's project materials. A transport analysis lists only transport materials, and
		/// the creep category appears only in creep analyses. The out value is the first entry with
		/// a positive Id, or null.
		/// </summary>
		public static List<Material> GetAvailableBeMaterials(out Material firstAvailableMaterial) {
			List<Material> materials = new List<Material>();
			firstAvailableMaterial = null;
			if (ProjectSettings.Instance.AnalysisType != AnalysisType.Transport) {
				materials.Add(new ConcreteMaterial("__/Concrete/__", false));
				materials.AddRange(DataCenter.Instance.Materials.Concretes);
				materials.Add(new SoilRockMaterial("__/SoilRock/__", false));
				materials.AddRange(DataCenter.Instance.Materials.SoilRocks);
				materials.Add(new SteelMaterial("__/Steel/__", false));
				materials.AddRange(DataCenter.Instance.Materials.Steels);
				materials.Add(new ElasticMaterial("__/Elastic/__", false));
				materials.AddRange(DataCenter.Instance.Materials.Elastics);
				if (ProjectSettings.Instance.AnalysisType == AnalysisType.Creep) {
					materials.Add(new CreepMaterial("__/Creep/__", false));
					materials.AddRange(DataCenter.Instance.Materials.Creeps);
				}
			}
			else {
				materials.Add(new TransportMaterial("__/Transport/__", false));
				materials.AddRange(DataCenter.Instance.Materials.Transports);
			}
			firstAvailableMaterial = materials.FirstOrDefault(m => m.Id > 0);
			return materials;
		}

		/// <summary>
		/// Works like GetAvailableBeMaterials for reinforcement. firstRebars puts bars before
		/// tendons. The two groups are filtered separately by IsReinforcement and IsTendon, so a
		/// material flagged as both appears in both.
		/// </summary>
		public static List<Material> GetAvailableReMaterials(out Material firstAvailableMaterial, bool firstRebars) {
			var reinfs = DataCenter.Instance.Materials.Reinforcements.Where(r => r.IsReinforcement);
			var tendons = DataCenter.Instance.Materials.Reinforcements.Where(r => r.IsTendon);
			var steels = DataCenter.Instance.Materials.Steels;
			var elastics = DataCenter.Instance.Materials.Elastics;

			List<Material> materials = new List<Material>();
			if (firstRebars) {
				materials.Add(new ReinforcementMaterial("__/Bar/__", false));
				materials.AddRange(reinfs);
				materials.Add(new ReinforcementMaterial("__/Tendon/__", false));
				materials.AddRange(tendons);
				materials.Add(new SteelMaterial("__/Steel/__", false));
				materials.AddRange(steels);
				materials.Add(new ElasticMaterial("__/Elastic/__", false));
				materials.AddRange(elastics);
			}
			else {
				materials.Add(new ReinforcementMaterial("__/Tendon/__", false));
				materials.AddRange(tendons);
				materials.Add(new ReinforcementMaterial("__/Bar/__", false));
				materials.AddRange(reinfs);
				materials.Add(new SteelMaterial("__/Steel/__", false));
				materials.AddRange(steels);
				materials.Add(new ElasticMaterial("__/Elastic/__", false));
				materials.AddRange(elastics);
			}
			firstAvailableMaterial = materials.FirstOrDefault(m => m.Id > 0);
			return materials;
		}

		/// <summary>
		/// Returns a mixed list of ElementTypeGroupLabel headings and element types. OfType skips
		/// the labels, so the out value is the first element type with a positive Id, or null.
		/// </summary>
		public static List<object> GetAvailableAllElementTypes(out ElementType firstAvailableElementType) {
			List<object> elTypes = new();
			elTypes.Add(new ElementTypeGroupLabel("__/BETypes/__"));
			elTypes.AddRange(DataCenter.Instance.ElementTypes.BETypes);
			elTypes.Add(new ElementTypeGroupLabel("__/REType/__"));
			elTypes.AddRange(DataCenter.Instance.ElementTypes.RETypes);
			elTypes.Add(new ElementTypeGroupLabel("__/SpringTypes/__"));
			elTypes.AddRange(DataCenter.Instance.ElementTypes.SpringTypes);
			elTypes.Add(new ElementTypeGroupLabel("__/InterfaceTypes/__"));
			elTypes.AddRange(DataCenter.Instance.ElementTypes.InterfaceTypes);
			firstAvailableElementType = elTypes.OfType<ElementType>().FirstOrDefault(e => e.Id > 0);
			return elTypes;
		}
		#endregion
	}
}
