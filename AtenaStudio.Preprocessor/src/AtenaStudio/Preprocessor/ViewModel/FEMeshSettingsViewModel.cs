/*
 * Backs a dockable panel that reads and writes display options of the viewport's finite-element
 * and geometry scene. Every value reaches the scene through one chain,
 * _modelViewVM.PreScene.PostScene.PostProcessObject. When that last link is null there is no
 * model: getters return fixed defaults, and the guarded setters leave the scene alone. A setter
 * writes the new value, asks the pre-process scene to redraw, and raises PropertyChanged so
 * bindings refresh. The three child view models are built by UpdateViewModels from the model
 * present at that call, so it has to be called again whenever the post-process object appears or
 * is replaced.
 */
using AtenaStudio.Graphics;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.UserInterface;
using RennoVex;
using AtenaStudio.ViewModel;
using System.Windows;
using Settings = AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.ViewModel
{
	/// <summary>
	/// Holds no display state of its own apart from the viewport reference and the choice lists.
	/// Each property reads or writes the post-process object, or the pre-process scene's settings,
	/// at the moment it is accessed.
	/// </summary>
	public class FEMeshSettingsViewModel : AnchorableViewModel
	{
		/// <summary>
		/// Viewport that every property reads through. It must not be null, because HasModel,
		/// PreScene and PostScene dereference it without checks.
		/// </summary>
		private ModelViewViewModel _modelViewVM;


		#region constructor

		/// <summary>
		/// The choice lists are fixed; the child view models follow the model of the given viewport.
		/// </summary>
		public FEMeshSettingsViewModel(string title, ModelViewViewModel modelViewVM)
			: base(title, AnchorableWindows.FEMeshSettings)
		{
			// Assigned before UpdateViewModels runs, because HasModel reads through this
			// reference.
			_modelViewVM = modelViewVM;
			// These are choice lists for the view only. The setters below pass any value to the
			// scene without checking that it is in these lists.
			AvailableFontSizes = new int[] { 10, 11, 12, 13, 14, 15, 16, 18, 20, 22, 24, 26, 28, 30, 32, 34, 36, 38 };
			AvailableLineWidthValues = new float[] { 1, 2, 3, 4, 6, 8, 10 };
			AvailableQuadraticsSizes = new int[] { 1, 2, 4, 6, 8, 10, 12, 14, 16, 18, 20, 25, 30 };
			// Enum.GetValues yields every member of the enum, ordered by underlying value, so the
			// style lists offer all styles.
			AvailableMeshModelViewStyles = (ModelViewStyle[])System.Enum.GetValues(typeof(ModelViewStyle));
			AvailableGeometryModelViewStyles = (T3dModelViewStyle[])System.Enum.GetValues(typeof(T3dModelViewStyle));
			// Builds the child view models for whatever model the viewport has at construction
			// time.
			UpdateViewModels();
		}

		#endregion

		#region public methods

		/// <summary>
		/// Replaces the three child view models with ones over the current post scene, or with
		/// empty placeholders when there is no post-process object. The choice is fixed at the time
		/// of the call, so it must run again after a model is loaded or removed.
		/// </summary>
		public void UpdateViewModels()
		{
			if (HasModel)
			{
				this.VisibleDomainVM = new ActivityControlViewModel(this._modelViewVM.PostScene);
				this.LabelsSignalVM = new LabelsSignalViewModel(this._modelViewVM.PostScene);
				this.SelectionVM = new SelectionViewModel(this._modelViewVM.PostScene);
			}
			else
			{
				this.VisibleDomainVM = new EmptyViewModel<ActivityControlViewModel>();
				this.LabelsSignalVM = new EmptyViewModel<LabelsSignalViewModel>();
				this.SelectionVM = new EmptyViewModel<SelectionViewModel>();
			}

			// The three properties have private auto-setters that raise nothing, so these
			// notifications are what make bindings pick up the new instances.
			this.RaisePropertyChanged(() => VisibleDomainVM);
			this.RaisePropertyChanged(() => LabelsSignalVM);
			this.RaisePropertyChanged(() => SelectionVM);
		}

		#endregion


		#region Visualization Settings

		/// <summary>
		/// Without a model this reads false, and writes are dropped.
		/// </summary>
		public bool? FaceTransparencyEnabled
		{
			get
			{
				if (!HasModel)
				{
					return false;
				}
				return PostProcessObject.IsEnabledFaceTransparency;
			}

			set
			{
				if (HasModel)
				{
					// Comparing first avoids a redraw and a change notification when the incoming
					// value equals the current one.
					if (PostProcessObject.IsEnabledFaceTransparency != value)
					{
						PostProcessObject.IsEnabledFaceTransparency = value;
						this.PreScene.InvokeRedraw();
						this.RaisePropertyChanged(() => FaceTransparencyEnabled);
					}
				}
			}
		}

		/// <summary>
		/// Reads 1.0 without a model. No range is enforced here, so the value reaches the
		/// post-process object as given.
		/// </summary>
		public float FaceTransparencyLevel
		{
			get
			{
				if (!HasModel)
				{
					return 1.0f;
				}
				return PostProcessObject.FaceTransparencyLevel;
			}

			set
			{
				if (HasModel)
				{
					if (PostProcessObject.FaceTransparencyLevel != value)
					{
						PostProcessObject.FaceTransparencyLevel = value;
						PreScene.InvokeRedraw();
						this.RaisePropertyChanged(() => FaceTransparencyLevel);
					}
				}
			}
		}

		public bool ShowHiddenSymbols
		{
			get
			{
				if (!HasModel)
				{
					return false;
				}
				return PostProcessObject.ShowHiddenSymbols;
			}

			set
			{
				if (HasModel)
				{
					if (PostProcessObject.ShowHiddenSymbols != value)
					{
						PostProcessObject.ShowHiddenSymbols = value;
						PreScene.InvokeRedraw();
						this.RaisePropertyChanged(() => ShowHiddenSymbols);
					}
				}
			}
		}

		/// <summary>
		/// Shares its flag with IsShownGCodePath. A change through one raises a notification only
		/// for itself.
		/// </summary>
		public bool ShowGCodePath
		{
			get
			{
				if (!HasModel)
				{
					return false;
				}
				return PostProcessObject.ShowGCodePath;
			}

			set
			{
				if (HasModel)
				{
					if (PostProcessObject.ShowGCodePath != value)
					{
						PostProcessObject.ShowGCodePath = value;
						PreScene.InvokeRedraw();
						this.RaisePropertyChanged(() => ShowGCodePath);
					}
				}
			}
		}


		public int[] AvailableFontSizes { get; private set; }

		/// <summary>
		/// Reads 16 without a model. A size missing from AvailableFontSizes is still written
		/// through.
		/// </summary>
		public int FontSize
		{
			get
			{
				if (!HasModel)
				{
					return 16;
				}
				return this.PostProcessObject.FontSize;
			}

			set
			{
				if (HasModel)
				{
					if (this.PostProcessObject.FontSize != value)
					{
						this.PostProcessObject.FontSize = value;
						this.PreScene.InvokeRedraw();
						this.RaisePropertyChanged(() => this.FontSize);
					}
				}
			}
		}


		public float[] AvailableLineWidthValues { get; private set; }

		/// <summary>
		/// Reads 1.0 without a model. It is separate from LineWidth1DElements, which reads 3.0
		/// without a model; each is written to its own member of the post-process object.
		/// </summary>
		public float LineWidth
		{
			get
			{
				if (!HasModel)
				{
					return 1.0f;
				}
				return this.PostProcessObject.LineWidth;
			}

			set
			{
				if (HasModel)
				{
					if (this.PostProcessObject.LineWidth != value)
					{
						this.PostProcessObject.LineWidth = value;
						this.PreScene.InvokeRedraw();
						this.RaisePropertyChanged(() => this.LineWidth);
					}
				}
			}
		}


		public float LineWidth1DElements
		{
			get
			{
				if (!HasModel)
				{
					return 3.0f;
				}
				return this.PostProcessObject.LineWidth1DElements;
			}

			set
			{
				if (HasModel)
				{
					if (this.PostProcessObject.LineWidth1DElements != value)
					{
						this.PostProcessObject.LineWidth1DElements = value;
						this.PreScene.InvokeRedraw();
						this.RaisePropertyChanged(() => this.LineWidth1DElements);
					}
				}
			}
		}


		public int[] AvailableQuadraticsSizes { get; private set; }

		/// <summary>
		/// Reads 12 without a model, which is one of the entries in AvailableQuadraticsSizes.
		/// </summary>
		public int QuadraticsSize
		{
			get
			{
				if (!HasModel)
				{
					return 12;
				}
				return this.PostProcessObject.QuadraticsSize;
			}

			set
			{
				if (HasModel)
				{
					if (this.PostProcessObject.QuadraticsSize != value)
					{
						this.PostProcessObject.QuadraticsSize = value;
						this.PreScene.InvokeRedraw();
						this.RaisePropertyChanged(() => this.QuadraticsSize);
					}
				}
			}
		}



		#endregion



		#region Visibility

		/// <summary>
		/// Swaps the viewport that every property reads through. Raising PropertyChanged with an
		/// empty name tells WPF bindings that all properties may have changed. The child view
		/// models stay bound to the old scene until UpdateViewModels is called.
		/// </summary>
		public ModelViewViewModel ModelViewVM
		{
			get
			{
				return _modelViewVM;
			}
			set
			{
				_modelViewVM = value;
				RaisePropertyChanged(string.Empty);
			}
		}

		/// <summary>
		/// Holds either a real child view model or an EmptyViewModel placeholder, which is why it
		/// is typed as the common base.
		/// </summary>
		public ViewModelBase VisibleDomainVM { get; private set; }

		public ViewModelBase LabelsSignalVM { get; private set; }

		public ViewModelBase SelectionVM { get; private set; }

		public ModelViewStyle[] AvailableMeshModelViewStyles { get; private set; }

		/// <summary>
		/// Reads Opaque without a model. The style is read and written through GetModelViewStyle
		/// and SetModelViewStyle.
		/// </summary>
		public ModelViewStyle MeshModelViewStyle
		{
			get
			{
				if (!HasModel)
				{
					return ModelViewStyle.Opaque;
				}
				return PostProcessObject.GetModelViewStyle();
			}

			set
			{
				if (HasModel)
				{
					if (PostProcessObject.GetModelViewStyle() != value)
					{
						PostProcessObject.SetModelViewStyle(value);
						PreScene.InvokeRedraw();
						this.RaisePropertyChanged(() => MeshModelViewStyle);
					}
				}
			}
		}

		/// <summary>
		/// Kept in the pre-process scene's settings rather than the post-process object, so it is
		/// read and written with no HasModel check.
		/// </summary>
		public bool ShowFEOrT3dModel
		{
			get
			{
				return PreScene.Settings.ShowFEOrT3dModel;
			}

			set
			{
				if (PreScene.Settings.ShowFEOrT3dModel != value)
				{
					PreScene.Settings.ShowFEOrT3dModel = value;
					PreScene.InvokeRedraw();
					// model views
					this.RaisePropertyChanged(() => ShowFEOrT3dModel);
					// CanShowFEModel and CanShowFEOrT3dModel are computed from this flag, so their
					// bindings must be told too.
					this.RaisePropertyChanged(() => CanShowFEModel);
					this.RaisePropertyChanged(() => CanShowFEOrT3dModel);
				}
			}
		}

		/// <summary>
		/// The settings flag changes with or without a model. The DRAW_FE entity type on the
		/// post-process object follows it only when a model exists at the time of the write.
		/// </summary>
		public bool ShowFEModel
		{
			get
			{
				return PreScene.Settings.ShowFEModel;
			}

			set
			{
				if (PreScene.Settings.ShowFEModel != value)
				{
					PreScene.Settings.ShowFEModel = value;
					// The entity type is changed only while a model exists.
					if (value && HasModel)
					{
						PostProcessObject.AddDrawEntityType(DrawEntityTypes.DRAW_FE);
					}
					else if (HasModel)
					{
						PostProcessObject.RemoveDrawEntityType(DrawEntityTypes.DRAW_FE);
					}

					PreScene.InvokeRedraw();
					// model views
					this.RaisePropertyChanged(() => ShowFEModel);
				}
			}
		}

		/// <summary>
		/// Each depends on both a scene setting and ShowFEOrT3dModel. For example, with the
		/// CanShowFEOrT3dModel setting true and ShowFEOrT3dModel false, both are false whatever
		/// CanShowFEModel says.
		/// </summary>
		public bool CanShowFEModel => PreScene.Settings.CanShowFEOrT3dModel && ShowFEOrT3dModel && PreScene.Settings.CanShowFEModel;
		public bool CanShowFEOrT3dModel => PreScene.Settings.CanShowFEOrT3dModel && ShowFEOrT3dModel;

		public T3dModelViewStyle[] AvailableGeometryModelViewStyles { get; private set; }

		/// <summary>
		/// Maps two independent flags, wire and solid, onto one style value.
		/// </summary>
		public T3dModelViewStyle GeometryModelViewStyle
		{
			get
			{
				if (!HasModel)
				{
					return T3dModelViewStyle.Wireframe;
				}
				// Wire plus solid gives WireFrameSurfaces, and solid alone gives Surfaces. Every
				// other combination, including neither flag set, reads back as Wireframe.
				if (PostProcessObject.IsDrawT3DWire() && PostProcessObject.IsDrawT3DSolid())
				{
					return T3dModelViewStyle.WireFrameSurfaces;
				}
				else if (!PostProcessObject.IsDrawT3DWire() && PostProcessObject.IsDrawT3DSolid())
				{
					return T3dModelViewStyle.Surfaces;
				}
				else if (PostProcessObject.IsDrawT3DWire())
				{
					PostProcessObject.IsDrawT3DSolid();
					return T3dModelViewStyle.Wireframe;
				}
				return T3dModelViewStyle.Wireframe;
			}

			set
			{
				if (HasModel)
				{
					// Each style is split back into the two flags. Wireframe sets wire on and
					// solid off, Surfaces does the reverse, and WireFrameSurfaces sets both on;
					// any other enum member turns both off.
					if (value == T3dModelViewStyle.Wireframe || value == T3dModelViewStyle.WireFrameSurfaces)
					{
						PostProcessObject.SetDrawT3dWire(true);
					}
					else
					{
						PostProcessObject.SetDrawT3dWire(false);
					}
					if (value == T3dModelViewStyle.Surfaces || value == T3dModelViewStyle.WireFrameSurfaces)
					{
						PostProcessObject.SetDrawT3DSolid(true);
					}
					else
					{
						PostProcessObject.SetDrawT3DSolid(false);
					}
				}

				// This redraw and notification run even without a model, and also when the style
				// did not change.
				PreScene.InvokeRedraw();
				this.RaisePropertyChanged(() => GeometryModelViewStyle);
			}
		}

		/// <summary>
		/// Writes the same ShowGCodePath flag as ShowGCodePath, but without the equality check, so
		/// every write made with a model present redraws and notifies.
		/// </summary>
		public bool IsShownGCodePath
		{
			get
			{
				if (!HasModel)
				{
					return false;
				}
				return PostProcessObject.ShowGCodePath;
			}

			set
			{
				if (HasModel)
				{
					PostProcessObject.ShowGCodePath = value;
					PreScene.InvokeRedraw();
					this.RaisePropertyChanged(() => IsShownGCodePath);
				}
			}
		}

		/// <summary>
		/// Depends only on the project type in Settings.ActiveState, not on the model. No change
		/// notification is raised for it in this class.
		/// </summary>
		public Visibility IsShownGCodePathVisibility
		{
			get
			{
				if (!Settings.ActiveState.IsPrinter3dProject)
				{
					return Visibility.Collapsed;
				}
				return Visibility.Visible;
			}
		}

		/// <summary>
		/// Evaluated on every access rather than cached, so it follows the post-process object as
		/// it is created or cleared.
		/// </summary>
		public bool HasModel
		{
			get
			{
				var postProcess = PostScene.PostProcessObject;
				return (postProcess != null);
			}
		}

		public PreProcessScene PreScene
		{
			get
			{
				return _modelViewVM.PreScene;
			}
		}

		public PostProcessScene PostScene
		{
			get
			{
				return PreScene.PostScene;
			}
		}

		public PostProcess PostProcessObject
		{
			get
			{
				return PostScene.PostProcessObject;
			}
		}

		/// <summary>
		/// Needs both a model and the ShowFEOrT3dModel setting. For example, with a model loaded
		/// but the setting off, it is false.
		/// </summary>
		public bool CanShowPostScene
		{
			get
			{
				return (HasModel && (ShowFEOrT3dModel));
			}
		}

		#endregion


		#region T3dModel

		/// <summary>
		/// Each IsDrawn property toggles one DrawEntityTypes flag. Their setters call the
		/// post-process object without a HasModel check, so they expect a model to exist.
		/// </summary>
		public bool IsDrawnT3DVertices
		{
			get
			{
				if (!HasModel)
				{
					return false;
				}
				return PostProcessObject.HasDrawEntityType(DrawEntityTypes.DRAW_T3D_VERTEX);
			}

			set
			{
				if (value)
				{
					PostProcessObject.AddDrawEntityType(DrawEntityTypes.DRAW_T3D_VERTEX);
				}
				else
				{
					PostProcessObject.RemoveDrawEntityType(DrawEntityTypes.DRAW_T3D_VERTEX);
				}
				PreScene.InvokeRedraw();
				this.RaisePropertyChanged(() => IsDrawnT3DVertices);
			}
		}

		public bool IsDrawnT3DCurves
		{
			get
			{
				if (!HasModel)
				{
					return false;
				}
				return PostProcessObject.HasDrawEntityType(DrawEntityTypes.DRAW_T3D_CURVE);
			}

			set
			{
				if (value)
				{
					PostProcessObject.AddDrawEntityType(DrawEntityTypes.DRAW_T3D_CURVE);
				}
				else
				{
					PostProcessObject.RemoveDrawEntityType(DrawEntityTypes.DRAW_T3D_CURVE);
				}
				PreScene.InvokeRedraw();
				this.RaisePropertyChanged(() => IsDrawnT3DCurves);
			}
		}

		public bool IsDrawnT3DPatches
		{
			get
			{
				if (!HasModel)
				{
					return false;
				}
				return PostProcessObject.HasDrawEntityType(DrawEntityTypes.DRAW_T3D_PATCH);
			}

			set
			{
				if (value)
				{
					PostProcessObject.AddDrawEntityType(DrawEntityTypes.DRAW_T3D_PATCH);
				}
				else
				{
					PostProcessObject.RemoveDrawEntityType(DrawEntityTypes.DRAW_T3D_PATCH);
				}
				PreScene.InvokeRedraw();
				this.RaisePropertyChanged(() => IsDrawnT3DPatches);
			}
		}

		public bool IsDrawnT3DSurfaces
		{
			get
			{
				if (!HasModel)
				{
					return false;
				}
				return PostProcessObject.HasDrawEntityType(DrawEntityTypes.DRAW_T3D_SURFACE);
			}

			set
			{
				if (value)
				{
					PostProcessObject.AddDrawEntityType(DrawEntityTypes.DRAW_T3D_SURFACE);
				}
				else
				{
					PostProcessObject.RemoveDrawEntityType(DrawEntityTypes.DRAW_T3D_SURFACE);
				}
				PreScene.InvokeRedraw();
				this.RaisePropertyChanged(() => IsDrawnT3DSurfaces);
			}
		}

		public bool IsDrawnT3DRegions
		{
			get
			{
				if (!HasModel)
				{
					return false;
				}
				return PostProcessObject.HasDrawEntityType(DrawEntityTypes.DRAW_T3D_REGION);
			}

			set
			{
				if (value)
				{
					PostProcessObject.AddDrawEntityType(DrawEntityTypes.DRAW_T3D_REGION);
				}
				else
				{
					PostProcessObject.RemoveDrawEntityType(DrawEntityTypes.DRAW_T3D_REGION);
				}
				PreScene.InvokeRedraw();
				this.RaisePropertyChanged(() => IsDrawnT3DRegions);
			}
		}

		public bool IsDrawnT3DShells
		{
			get
			{
				if (!HasModel)
				{
					return false;
				}
				return PostProcessObject.HasDrawEntityType(DrawEntityTypes.DRAW_T3D_SHELL);
			}

			set
			{
				if (value)
				{
					PostProcessObject.AddDrawEntityType(DrawEntityTypes.DRAW_T3D_SHELL);
				}
				else
				{
					PostProcessObject.RemoveDrawEntityType(DrawEntityTypes.DRAW_T3D_SHELL);
				}
				PreScene.InvokeRedraw();
				this.RaisePropertyChanged(() => IsDrawnT3DShells);
			}
		}

		public bool IsDrawnFEModel
		{
			get
			{
				if (!HasModel)
				{
					return false;
				}
				return PostProcessObject.HasDrawEntityType(DrawEntityTypes.DRAW_FE);
			}

			set
			{
				if (value)
				{
					PostProcessObject.AddDrawEntityType(DrawEntityTypes.DRAW_FE);
				}
				else
				{
					PostProcessObject.RemoveDrawEntityType(DrawEntityTypes.DRAW_FE);
				}
				PreScene.InvokeRedraw();
				this.RaisePropertyChanged(() => IsDrawnFEModel);
			}
		}

		public bool IsDrawnMacroNodes
		{
			get
			{
				if (!HasModel)
				{
					return false;
				}
				return PostProcessObject.HasDrawEntityType(DrawEntityTypes.DRAW_MACRO_NODES);
			}

			set
			{
				if (value)
				{
					PostProcessObject.AddDrawEntityType(DrawEntityTypes.DRAW_MACRO_NODES);
				}
				else
				{
					PostProcessObject.RemoveDrawEntityType(DrawEntityTypes.DRAW_MACRO_NODES);
				}
				PreScene.InvokeRedraw();
				this.RaisePropertyChanged(() => IsDrawnMacroNodes);
			}
		}

		public bool IsDrawnMacroElements
		{
			get
			{
				if (!HasModel)
				{
					return false;
				}
				return PostProcessObject.HasDrawEntityType(DrawEntityTypes.DRAW_MACRO_ELEMENTS);
			}

			set
			{
				if (value)
				{
					PostProcessObject.AddDrawEntityType(DrawEntityTypes.DRAW_MACRO_ELEMENTS);
				}
				else
				{
					PostProcessObject.RemoveDrawEntityType(DrawEntityTypes.DRAW_MACRO_ELEMENTS);
				}
				PreScene.InvokeRedraw();
				this.RaisePropertyChanged(() => IsDrawnMacroElements);
			}
		}

		/// <summary>
		/// Holes and virtual entities use dedicated getter and setter calls instead of a
		/// DrawEntityTypes flag.
		/// </summary>
		public bool IsDrawnHoles
		{
			get
			{
				if (!HasModel)
				{
					return false;
				}
				return PostProcessObject.IsDrawT3DHoles();
			}

			set
			{
				PostProcessObject.SetDrawT3DHoles(value);
				PreScene.InvokeRedraw();
				this.RaisePropertyChanged(() => IsDrawnHoles);
			}
		}

		public bool IsDrawnVirtual
		{
			get
			{
				if (!HasModel)
				{
					return false;
				}
				return PostProcessObject.IsDrawT3DVirtual();
			}

			set
			{
				PostProcessObject.SetDrawT3DVirtual(value);
				PreScene.InvokeRedraw();
				this.RaisePropertyChanged(() => IsDrawnVirtual);
			}
		}

		/// <summary>
		/// Id display is switched per entity type, using the same DrawEntityTypes values as
		/// visibility. The setter passes the flag straight to ShowHideT3dIds.
		/// </summary>
		public bool IsShownT3DVertexIds
		{
			get
			{
				if (!HasModel)
				{
					return false;
				}
				return PostProcessObject.IsShownT3dIds(DrawEntityTypes.DRAW_T3D_VERTEX);
			}

			set
			{
				PostProcessObject.ShowHideT3dIds(DrawEntityTypes.DRAW_T3D_VERTEX, value);
				PreScene.InvokeRedraw();
				this.RaisePropertyChanged(() => IsShownT3DVertexIds);
			}
		}

		public bool IsShownT3DCurveIds
		{
			get
			{
				if (!HasModel)
				{
					return false;
				}
				return PostProcessObject.IsShownT3dIds(DrawEntityTypes.DRAW_T3D_CURVE);
			}

			set
			{
				PostProcessObject.ShowHideT3dIds(DrawEntityTypes.DRAW_T3D_CURVE, value);
				PreScene.InvokeRedraw();
				this.RaisePropertyChanged(() => IsShownT3DCurveIds);
			}
		}

		public bool IsShownT3DPatchIds
		{
			get
			{
				if (!HasModel)
				{
					return false;
				}
				return PostProcessObject.IsShownT3dIds(DrawEntityTypes.DRAW_T3D_PATCH);
			}

			set
			{
				PostProcessObject.ShowHideT3dIds(DrawEntityTypes.DRAW_T3D_PATCH, value);
				PreScene.InvokeRedraw();
				this.RaisePropertyChanged(() => IsShownT3DPatchIds);
			}
		}

		public bool IsShownT3DSurfaceIds
		{
			get
			{
				if (!HasModel)
				{
					return false;
				}
				return PostProcessObject.IsShownT3dIds(DrawEntityTypes.DRAW_T3D_SURFACE);
			}

			set
			{
				PostProcessObject.ShowHideT3dIds(DrawEntityTypes.DRAW_T3D_SURFACE, value);
				PreScene.InvokeRedraw();
				this.RaisePropertyChanged(() => IsShownT3DSurfaceIds);
			}
		}

		public bool IsShownT3DRegionIds
		{
			get
			{
				if (!HasModel)
				{
					return false;
				}
				return PostProcessObject.IsShownT3dIds(DrawEntityTypes.DRAW_T3D_REGION);
			}

			set
			{
				PostProcessObject.ShowHideT3dIds(DrawEntityTypes.DRAW_T3D_REGION, value);
				PreScene.InvokeRedraw();
				this.RaisePropertyChanged(() => IsShownT3DRegionIds);
			}
		}

		public bool IsShownT3DShellIds
		{
			get
			{
				if (!HasModel)
				{
					return false;
				}
				return PostProcessObject.IsShownT3dIds(DrawEntityTypes.DRAW_T3D_SHELL);
			}

			set
			{
				PostProcessObject.ShowHideT3dIds(DrawEntityTypes.DRAW_T3D_SHELL, value);
				PreScene.InvokeRedraw();
				this.RaisePropertyChanged(() => IsShownT3DShellIds);
			}
		}

		/// <summary>
		/// Quadric drawing is set or unset per entity type. Only curves, patches, surfaces, regions
		/// and shells have such a property here; vertices do not.
		/// </summary>
		public bool IsShownT3DCurvesQuadric
		{
			get
			{
				if (!HasModel)
				{
					return false;
				}
				return PostProcessObject.IsSetT3dQuadric(DrawEntityTypes.DRAW_T3D_CURVE);
			}

			set
			{
				if (value)
				{
					PostProcessObject.SetT3dQuadric(DrawEntityTypes.DRAW_T3D_CURVE);
				}
				else
				{
					PostProcessObject.UnsetT3dQuadric(DrawEntityTypes.DRAW_T3D_CURVE);
				}
				PreScene.InvokeRedraw();
				this.RaisePropertyChanged(() => IsShownT3DCurvesQuadric);
			}
		}

		public bool IsShownT3DPatchesQuadric
		{
			get
			{
				if (!HasModel)
				{
					return false;
				}
				return PostProcessObject.IsSetT3dQuadric(DrawEntityTypes.DRAW_T3D_PATCH);
			}

			set
			{
				if (value)
				{
					PostProcessObject.SetT3dQuadric(DrawEntityTypes.DRAW_T3D_PATCH);
				}
				else
				{
					PostProcessObject.UnsetT3dQuadric(DrawEntityTypes.DRAW_T3D_PATCH);
				}
				PreScene.InvokeRedraw();
				this.RaisePropertyChanged(() => IsShownT3DPatchesQuadric);
			}
		}

		public bool IsShownT3DSurfacesQuadric
		{
			get
			{
				if (!HasModel)
				{
					return false;
				}
				return PostProcessObject.IsSetT3dQuadric(DrawEntityTypes.DRAW_T3D_SURFACE);
			}

			set
			{
				if (value)
				{
					PostProcessObject.SetT3dQuadric(DrawEntityTypes.DRAW_T3D_SURFACE);
				}
				else
				{
					PostProcessObject.UnsetT3dQuadric(DrawEntityTypes.DRAW_T3D_SURFACE);
				}
				PreScene.InvokeRedraw();
				this.RaisePropertyChanged(() => IsShownT3DSurfacesQuadric);
			}
		}

		public bool IsShownT3DRegionsQuadric
		{
			get
			{
				if (!HasModel)
				{
					return false;
				}
				return PostProcessObject.IsSetT3dQuadric(DrawEntityTypes.DRAW_T3D_REGION);
			}

			set
			{
				if (value)
				{
					PostProcessObject.SetT3dQuadric(DrawEntityTypes.DRAW_T3D_REGION);
				}
				else
				{
					PostProcessObject.UnsetT3dQuadric(DrawEntityTypes.DRAW_T3D_REGION);
				}
				PreScene.InvokeRedraw();
				this.RaisePropertyChanged(() => IsShownT3DRegionsQuadric);
			}
		}

		public bool IsShownT3DShellsQuadric
		{
			get
			{
				if (!HasModel)
				{
					return false;
				}
				return PostProcessObject.IsSetT3dQuadric(DrawEntityTypes.DRAW_T3D_SHELL);
			}

			set
			{
				if (value)
				{
					PostProcessObject.SetT3dQuadric(DrawEntityTypes.DRAW_T3D_SHELL);
				}
				else
				{
					PostProcessObject.UnsetT3dQuadric(DrawEntityTypes.DRAW_T3D_SHELL);
				}
				PreScene.InvokeRedraw();
				this.RaisePropertyChanged(() => IsShownT3DShellsQuadric);
			}
		}

		/// <summary>
		/// The -1 returned without a model lies outside the 0 to 50 range the setter accepts.
		/// </summary>
		public int CurveSegments
		{
			get
			{
				if (PostProcessObject == null) return -1;
				return PostProcessObject.GetT3DCurveSegments();
			}
			set
			{
				// Values outside 0 to 50 inclusive are dropped without notice. For example, 51 or
				// -1 changes nothing, while 50 is applied if it differs from the current count.
				if (value >= 0 && value <= 50)
				{
					if (PostProcessObject != null && PostProcessObject.GetT3DCurveSegments() != value)
					{
						PostProcessObject.SetT3DCurveSegments(value);
						// This property redraws through the post scene rather than the pre scene,
						// and it names itself as a string.
						PostScene.InvokeRedraw();
						RaisePropertyChanged("CurveSegments");
					}
				}
			}
		}
		#endregion
	}
}
