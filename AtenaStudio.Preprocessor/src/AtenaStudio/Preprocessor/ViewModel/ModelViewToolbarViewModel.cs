/*
 * Exposes one viewport's display settings and view actions to a toolbar. Nearly every property
 * reads and writes the ViewportSettings object taken from the parent view model's scene; a setter
 * that changes a flag asks the scene for a fast redraw, then raises change notifications so bound
 * controls re-read their values. Commands turn toolbar input into a projection change, a
 * fit-to-view call, or a shift of the working grid plane along its normal. The constructor
 * subscribes to the shared SpaceTypeChanged event, which switches 2D/3D visibility and resets the
 * projection, and Dispose removes that subscription.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;
using Microsoft.Xaml.Behaviors;
using System;
using System.Windows;
using System.Windows.Input;

namespace AtenaStudio.Preprocessor.ViewModel
{
	/// <summary>
	/// Toolbar view model bound to a single ModelViewViewModel. Its state is the parent scene's
	/// settings object, so any other view model holding the same object sees its changes.
	/// </summary>
	public class ModelViewToolbarViewModel : ObservableObject
	{
		#region Private fields
		/// <summary>
		/// Captured once in the constructor from ParentVM.PreScene.Settings. Every settings-backed
		/// property goes through this reference.
		/// </summary>
		private ViewportSettings _settings;
		/// <summary>
		/// Command fields are created once in the constructor and exposed only through the ICommand
		/// getters below.
		/// </summary>
		private RelayCommand _setPredefinedProjectionCommand;
		private RelayCommand _viewFitSelectedCommand;
		private RelayCommand _viewFitAllCommand;
		#endregion
		#region Constructors
		public ModelViewToolbarViewModel(ModelViewViewModel parentVM)
		{
			ParentVM = parentVM;
			// Requires parentVM, its PreScene and its Settings to be non-null, or construction
			// throws a NullReferenceException.
			_settings = parentVM.PreScene.Settings;
			_setPredefinedProjectionCommand = new RelayCommand(setPredefinedProjectionExecute);
			_viewFitAllCommand = new RelayCommand(viewFitAllExecute);
			_viewFitSelectedCommand = new RelayCommand(viewFitSelectedExecute);
			ShowGridUpCommand = new RelayCommand(showGridUpExecute);
			ShowGridDownCommand = new RelayCommand(showGridDownExecute);
			// A static event holds a reference to this instance until Dispose unsubscribes, so the
			// view model stays reachable while subscribed.
			SharedSettingsObject.SpaceTypeChanged += SpaceTypeChanged_Execute;
		}
		#endregion
		#region Public properties
		public ModelViewViewModel ParentVM { get; private set; }
		public int Id
		{
			// Read live from the scene on every call, so it is never cached here.
			get { return ParentVM.PreScene.Id; }
		}
		/// <summary>
		/// Typical settings-backed toggle: the inequality check makes writing the current value a
		/// no-op, with no redraw and no notification.
		/// </summary>
		public bool TestMode
		{
			get { return _settings.TestMode; }
			set
			{
				if (_settings.TestMode != value)
				{
					_settings.TestMode = value;
					FastRedraw();
					RaisePropertyChanged(() => TestMode);
				}
			}
		}
		public ViewportDisplayStyle DisplayStyle
		{
			get { return _settings.DisplayStyle; }
			set
			{
				if (_settings.DisplayStyle != value)
				{
					_settings.DisplayStyle = value;
					FastRedraw();
					RaisePropertyChanged(() => DisplayStyle);
				}
			}
		}
		/// <summary>
		/// Unlike the other setters, this one records a camera undo step before writing, even when
		/// the value is unchanged. It skips both the undo step and the redraw while importing or
		/// deserializing. Only the notification depends on an actual change. Example: setting Top
		/// when Top is already active, outside import, still sends undo and redraws, but raises no
		/// PropertyChanged.
		/// </summary>
		public CcPredefinedProjection Projection
		{
			get { return _settings.Projection; }
			set
			{
				if (!ActiveState.Importing && !ActiveState.Deserializing)
				{
					ParentVM.PreScene.Camera.SendUndo();
				}
				bool projectionChanged = _settings.Projection != value;
				_settings.Projection = value;
				if (!ActiveState.Importing && !ActiveState.Deserializing)
				{
					FastRedraw();
				}
				if (projectionChanged)
				{
					RaisePropertyChanged(() => Projection);
				}
			}
		}
		public ICommand SetPredefinedProjectionCommand
		{
			get { return _setPredefinedProjectionCommand; }
		}
		public ICommand ViewFitSelectedCommand
		{
			get { return _viewFitSelectedCommand; }
		}
		public ICommand ViewFitAllCommand
		{
			get { return _viewFitAllCommand; }
		}

		/// <summary>
		/// These are exposed as RelayCommand rather than ICommand, unlike the three commands above.
		/// </summary>
		public RelayCommand ShowGridUpCommand { get; private set; }
		public RelayCommand ShowGridDownCommand { get; private set; }

		public bool ShowAxisCross
		{
			get { return _settings.ShowAxisCross; }
			set
			{
				if (_settings.ShowAxisCross != value)
				{
					_settings.ShowAxisCross = value;
					FastRedraw();
					RaisePropertyChanged(() => ShowAxisCross);
				}
			}
		}
		public bool ShowAxisymmetricPreview
		{
			get { return _settings.ShowAxisymmetricPreview; }
			set
			{
				if (_settings.ShowAxisymmetricPreview != value)
				{
					_settings.ShowAxisymmetricPreview = value;
					FastRedraw();
					RaisePropertyChanged(() => ShowAxisymmetricPreview);
				}
			}
		}
		/// <summary>
		/// Visible only when the project space type is Axisymmetric. SpaceTypeChanged_Execute
		/// raises its change notification.
		/// </summary>
		public Visibility ShowAxisymmetricPreviewVisibility
		{
			get
			{
				if (PreProject.Instance.SpaceType != SpaceType.Axisymmetric)
				{
					return Visibility.Collapsed;
				}
				return Visibility.Visible;
			}
		}
		public bool ShowAxes
		{
			get { return _settings.ShowAxes; }
			set
			{
				if (_settings.ShowAxes != value)
				{
					_settings.ShowAxes = value;
					FastRedraw();
					RaisePropertyChanged(() => ShowAxes);
				}
			}
		}
		public bool ShowLegend
		{
			get { return _settings.ShowLegend; }
			set
			{
				if (_settings.ShowLegend != value)
				{
					_settings.ShowLegend = value;
					FastRedraw();
					RaisePropertyChanged(() => ShowLegend);
				}
			}
		}
		public bool ShowGrid
		{
			get { return _settings.ShowGrid; }
			set
			{
				if (_settings.ShowGrid != value)
				{
					_settings.ShowGrid = value;
					FastRedraw();
					RaisePropertyChanged(() => ShowGrid);
				}
			}
		}
		public bool ShowGridAxes
		{
			get { return _settings.ShowGridAxes; }
			set
			{
				if (_settings.ShowGridAxes != value)
				{
					_settings.ShowGridAxes = value;
					FastRedraw();
					RaisePropertyChanged(() => ShowGridAxes);
				}
			}
		}
		public bool ShowPoints
		{
			get { return _settings.ShowPoints; }
			set
			{
				if (_settings.ShowPoints != value)
				{
					_settings.ShowPoints = value;
					FastRedraw();
					RaisePropertyChanged(() => ShowPoints);
				}
			}
		}
		public bool ShowCurves
		{
			get { return _settings.ShowCurves; }
			set
			{
				if (_settings.ShowCurves != value)
				{
					_settings.ShowCurves = value;
					FastRedraw();
					RaisePropertyChanged(() => ShowCurves);
				}
			}
		}
		public bool ShowSurfaces
		{
			get { return _settings.ShowSurfaces; }
			set
			{
				if (_settings.ShowSurfaces != value)
				{
					_settings.ShowSurfaces = value;
					FastRedraw();
					RaisePropertyChanged(() => ShowSurfaces);
				}
			}
		}
		public bool ShowSolids
		{
			get { return _settings.ShowSolids; }
			set
			{
				if (_settings.ShowSolids != value)
				{
					_settings.ShowSolids = value;
					FastRedraw();
					RaisePropertyChanged(() => ShowSolids);
				}
			}
		}
		public bool ShowInterfaces2d
		{
			get { return _settings.ShowInterfaces2d; }
			set
			{
				if (_settings.ShowInterfaces2d != value)
				{
					_settings.ShowInterfaces2d = value;
					FastRedraw();
					RaisePropertyChanged(() => ShowInterfaces2d);
				}
			}
		}
		public bool ShowInterfaces3d
		{
			get { return _settings.ShowInterfaces3d; }
			set
			{
				if (_settings.ShowInterfaces3d != value)
				{
					_settings.ShowInterfaces3d = value;
					FastRedraw();
					RaisePropertyChanged(() => ShowInterfaces3d);
				}
			}
		}

		/// <summary>
		/// Besides itself, this setter notifies ShowMaterials, ShowFEMeshParams and ShowLayers.
		/// Controls bound to those siblings then re-read them from _settings after this write. The
		/// setters for ShowBETypes, ShowRETypes, ShowInterfaceTypes, ShowSpringTypes, ShowMaterials
		/// and ShowLayers follow the same pattern.
		/// </summary>
		public bool ShowElementTypes
		{
			get { return _settings.ShowElementTypes; }
			set
			{
				if (_settings.ShowElementTypes != value)
				{
					_settings.ShowElementTypes = value;
					FastRedraw();
					RaisePropertyChanged(() => ShowMaterials);
					RaisePropertyChanged(() => ShowFEMeshParams);
					RaisePropertyChanged(() => ShowElementTypes);
					RaisePropertyChanged(() => ShowLayers);
				}
			}
		}
		public bool ShowBETypes
		{
			get { return _settings.ShowBETypes; }
			set
			{
				if (_settings.ShowBETypes != value)
				{
					_settings.ShowBETypes = value;
					FastRedraw();
					RaisePropertyChanged(() => ShowMaterials);
					RaisePropertyChanged(() => ShowFEMeshParams);
					RaisePropertyChanged(() => ShowElementTypes);
					RaisePropertyChanged(() => ShowLayers);
				}
			}
		}
		public bool ShowRETypes
		{
			get { return _settings.ShowRETypes; }
			set
			{
				if (_settings.ShowRETypes != value)
				{
					_settings.ShowRETypes = value;
					FastRedraw();
					RaisePropertyChanged(() => ShowMaterials);
					RaisePropertyChanged(() => ShowFEMeshParams);
					RaisePropertyChanged(() => ShowElementTypes);
					RaisePropertyChanged(() => ShowLayers);
				}
			}
		}
		public bool ShowInterfaceTypes
		{
			get { return _settings.ShowInterfaceTypes; }
			set
			{
				if (_settings.ShowInterfaceTypes != value)
				{
					_settings.ShowInterfaceTypes = value;
					FastRedraw();
					RaisePropertyChanged(() => ShowMaterials);
					RaisePropertyChanged(() => ShowFEMeshParams);
					RaisePropertyChanged(() => ShowElementTypes);
					RaisePropertyChanged(() => ShowLayers);
				}
			}
		}
		public bool ShowSpringTypes
		{
			get { return _settings.ShowSpringTypes; }
			set
			{
				if (_settings.ShowSpringTypes != value)
				{
					_settings.ShowSpringTypes = value;
					FastRedraw();
					RaisePropertyChanged(() => ShowMaterials);
					RaisePropertyChanged(() => ShowFEMeshParams);
					RaisePropertyChanged(() => ShowElementTypes);
					RaisePropertyChanged(() => ShowLayers);
				}
			}
		}
		public bool ShowMaterials
		{
			get { return _settings.ShowMaterials; }
			set
			{
				if (_settings.ShowMaterials != value)
				{
					_settings.ShowMaterials = value;
					FastRedraw();
					RaisePropertyChanged(() => ShowElementTypes);
					RaisePropertyChanged(() => ShowFEMeshParams);
					RaisePropertyChanged(() => ShowMaterials);
					RaisePropertyChanged(() => ShowLayers);
				}
			}
		}
		public bool ShowLayers
		{
			get { return _settings.ShowLayers; }
			set
			{
				if (_settings.ShowLayers != value)
				{
					_settings.ShowLayers = value;
					FastRedraw();
					RaisePropertyChanged(() => ShowElementTypes);
					RaisePropertyChanged(() => ShowFEMeshParams);
					RaisePropertyChanged(() => ShowMaterials);
					RaisePropertyChanged(() => ShowLayers);
				}
			}
		}
		public bool ShowMonitors
		{
			get { return _settings.ShowMonitors; }
			set
			{
				if (_settings.ShowMonitors != value)
				{
					_settings.ShowMonitors = value;
					FastRedraw();
					RaisePropertyChanged(() => ShowMonitors);
				}
			}
		}
		public bool ShowSelections
		{
			get { return _settings.ShowSelections; }
			set
			{
				if (_settings.ShowSelections != value)
				{
					_settings.ShowSelections = value;
					FastRedraw();
					RaisePropertyChanged(() => ShowSelections);
				}
			}
		}
		public bool ShowConditions
		{
			get { return _settings.ShowConditions; }
			set
			{
				if (_settings.ShowConditions != value)
				{
					_settings.ShowConditions = value;
					FastRedraw();
					RaisePropertyChanged(() => ShowConditions);
				}
			}
		}
		/// <summary>
		/// ShowNoConditions, ShowAllConditions and ShowIntervalConditions behave like a radio group
		/// derived from two flags. ShowConditions false gives No; ShowConditions true with
		/// ShowAllConditions true gives All; ShowConditions true with ShowAllConditions false gives
		/// Interval. Each setter acts only on true, and a false write is ignored. It has no
		/// equality check, so selecting the active option repeats the update and the redraw.
		/// </summary>
		public bool ShowNoConditions
		{
			get { return !_settings.ShowConditions; }
			set
			{
				if (value == true)
				{
					// ShowAllConditions is left as it was. Turning ShowConditions back on
					// therefore restores the previous All or Interval choice.
					_settings.ShowConditions = false;
					// Update amcondition properties
					ParentVM.PreScene.RenderingObject.UpdateAmConditionProperties();
					// Set FastRedraw
					FastRedraw();
					// Raise property changed
					RaisePropertyChanged(() => ShowIntervalConditions);
					// All four related properties are raised because each getter depends on one or
					// both flags just written.
					RaisePropertyChanged(() => ShowAllConditions);
					RaisePropertyChanged(() => ShowNoConditions);
					RaisePropertyChanged(() => ShowConditions);
				}
			}
		}
		public bool ShowAllConditions
		{
			// True only when conditions are shown at all. A stored ShowAllConditions of true is
			// hidden while ShowConditions is false.
			get { return _settings.ShowAllConditions && _settings.ShowConditions; }
			set
			{
				if (value == true)
				{
					// Both flags are written because choosing All from the None state also has to
					// turn conditions on.
					_settings.ShowAllConditions = true;
					_settings.ShowConditions = true;
					// Update amcondition properties
					ParentVM.PreScene.RenderingObject.UpdateAmConditionProperties();
					// Set FastRedraw
					FastRedraw();
					// Raise property changed
					RaisePropertyChanged(() => ShowNoConditions);
					RaisePropertyChanged(() => ShowIntervalConditions);
					RaisePropertyChanged(() => ShowAllConditions);
					RaisePropertyChanged(() => ShowConditions);
				}
			}
		}
		public bool ShowIntervalConditions
		{
			// Example: ShowConditions true and ShowAllConditions false make this getter true and
			// ShowAllConditions false.
			get { return !_settings.ShowAllConditions && _settings.ShowConditions; }
			set
			{
				if (value == true)
				{
					// The condition properties on the rendering object are refreshed after both
					// flags are written and before the redraw, so the redraw uses the new state.
					_settings.ShowAllConditions = false;
					_settings.ShowConditions = true;
					// Update amcondition properties
					ParentVM.PreScene.RenderingObject.UpdateAmConditionProperties();
					// Set FastRedraw
					FastRedraw();
					// Raise property changed
					RaisePropertyChanged(() => ShowNoConditions);
					RaisePropertyChanged(() => ShowAllConditions);
					RaisePropertyChanged(() => ShowIntervalConditions);
					RaisePropertyChanged(() => ShowConditions);
				}
			}
		}
		/// <summary>
		/// Enabled only when at least one AmTasks entry exists. This class never raises a change
		/// notification for it.
		/// </summary>
		public bool IsEnabledShowIntervalConditions
		{
			get { return DataCenter.Instance.AmTasks.Count > 0; }
		}

		public bool ShowFEMeshParams
		{
			get
			{
				return _settings.ShowFEMeshParams;
			}
			set
			{
				if (_settings.ShowFEMeshParams != value)
				{
					_settings.ShowFEMeshParams = value;
					FastRedraw();
					RaisePropertyChanged(() => ShowFEMeshParams);
				}
			}
		}
		/// <summary>
		/// The getter is the negation of ShowFEMeshParams, so the check fires when the new value
		/// differs from what the getter returns, and also when false is written while
		/// ShowFEMeshParams is already false. In both cases it clears the four FE-mesh detail
		/// flags, whatever value is passed. It does not write ShowFEMeshParams itself.
		/// </summary>
		public bool ShowNoFEMeshParams
		{
			get
			{
				return !_settings.ShowFEMeshParams;
			}
			set
			{
				if (_settings.ShowFEMeshParams == value)
				{
					// Each of the four detail flags is cleared here, and each has its own
					// notification below.
					_settings.ShowFEMeshSizeParams = false;
					_settings.ShowFEMeshTypeParams = false;
					_settings.ShowFEMeshAdvancedParams = false;
					_settings.ShowFEMeshExtrusionParams = false;
					FastRedraw();
					RaisePropertyChanged(() => ShowFEMeshParams);
					RaisePropertyChanged(() => ShowNoFEMeshParams);
					RaisePropertyChanged(() => ShowFEMeshTypeParams);
					RaisePropertyChanged(() => ShowFEMeshSizeParams);
					RaisePropertyChanged(() => ShowFEMeshAdvancedParams);
					RaisePropertyChanged(() => ShowFEMeshExtrusionParams);
				}

			}
		}
		/// <summary>
		/// Each FE-mesh detail setter (Advanced, Extrusion, Size, Type) notifies the whole FE-mesh
		/// group, every element-type flag, ShowMaterials and ShowLayers. Controls bound to any of
		/// them then re-read _settings after one detail flag changes.
		/// </summary>
		public bool ShowFEMeshAdvancedParams
		{
			get
			{
				return _settings.ShowFEMeshAdvancedParams;
			}
			set
			{
				if (_settings.ShowFEMeshAdvancedParams != value)
				{
					_settings.ShowFEMeshAdvancedParams = value;
					FastRedraw();
					// ShowNoFEMeshParams is raised first because its getter depends on
					// ShowFEMeshParams, which is raised later in this list.
					RaisePropertyChanged(() => ShowNoFEMeshParams);
					RaisePropertyChanged(() => ShowFEMeshTypeParams);
					RaisePropertyChanged(() => ShowFEMeshSizeParams);
					RaisePropertyChanged(() => ShowFEMeshAdvancedParams);
					RaisePropertyChanged(() => ShowFEMeshExtrusionParams);
					RaisePropertyChanged(() => ShowSpringTypes);
					RaisePropertyChanged(() => ShowInterfaceTypes);
					RaisePropertyChanged(() => ShowBETypes);
					RaisePropertyChanged(() => ShowRETypes);
					RaisePropertyChanged(() => ShowMaterials);
					RaisePropertyChanged(() => ShowFEMeshParams);
					RaisePropertyChanged(() => ShowLayers);
				}
			}
		}
		/// <summary>
		/// Same pattern as ShowFEMeshAdvancedParams, applied to the extrusion flag.
		/// </summary>
		public bool ShowFEMeshExtrusionParams
		{
			get
			{
				return _settings.ShowFEMeshExtrusionParams;
			}
			set
			{
				if (_settings.ShowFEMeshExtrusionParams != value)
				{
					_settings.ShowFEMeshExtrusionParams = value;
					FastRedraw();
					RaisePropertyChanged(() => ShowNoFEMeshParams);
					RaisePropertyChanged(() => ShowFEMeshTypeParams);
					RaisePropertyChanged(() => ShowFEMeshSizeParams);
					RaisePropertyChanged(() => ShowFEMeshAdvancedParams);
					RaisePropertyChanged(() => ShowFEMeshExtrusionParams);
					RaisePropertyChanged(() => ShowSpringTypes);
					RaisePropertyChanged(() => ShowInterfaceTypes);
					RaisePropertyChanged(() => ShowBETypes);
					RaisePropertyChanged(() => ShowRETypes);
					RaisePropertyChanged(() => ShowMaterials);
					RaisePropertyChanged(() => ShowFEMeshParams);
					RaisePropertyChanged(() => ShowLayers);
				}
			}
		}
		/// <summary>
		/// Same pattern as ShowFEMeshAdvancedParams, applied to the size flag.
		/// </summary>
		public bool ShowFEMeshSizeParams
		{
			get
			{
				return _settings.ShowFEMeshSizeParams;
			}
			set
			{
				if (_settings.ShowFEMeshSizeParams != value)
				{
					_settings.ShowFEMeshSizeParams = value;
					FastRedraw();
					RaisePropertyChanged(() => ShowNoFEMeshParams);
					RaisePropertyChanged(() => ShowFEMeshTypeParams);
					RaisePropertyChanged(() => ShowFEMeshSizeParams);
					RaisePropertyChanged(() => ShowFEMeshAdvancedParams);
					RaisePropertyChanged(() => ShowFEMeshExtrusionParams);
					RaisePropertyChanged(() => ShowSpringTypes);
					RaisePropertyChanged(() => ShowInterfaceTypes);
					RaisePropertyChanged(() => ShowBETypes);
					RaisePropertyChanged(() => ShowRETypes);
					RaisePropertyChanged(() => ShowMaterials);
					RaisePropertyChanged(() => ShowFEMeshParams);
					RaisePropertyChanged(() => ShowLayers);
				}
			}
		}
		/// <summary>
		/// Same pattern as ShowFEMeshAdvancedParams, applied to the type flag.
		/// </summary>
		public bool ShowFEMeshTypeParams
		{
			get
			{
				return _settings.ShowFEMeshTypeParams;
			}
			set
			{
				if (_settings.ShowFEMeshTypeParams != value)
				{
					_settings.ShowFEMeshTypeParams = value;
					FastRedraw();
					RaisePropertyChanged(() => ShowNoFEMeshParams);
					RaisePropertyChanged(() => ShowFEMeshTypeParams);
					RaisePropertyChanged(() => ShowFEMeshSizeParams);
					RaisePropertyChanged(() => ShowFEMeshAdvancedParams);
					RaisePropertyChanged(() => ShowFEMeshExtrusionParams);
					RaisePropertyChanged(() => ShowSpringTypes);
					RaisePropertyChanged(() => ShowInterfaceTypes);
					RaisePropertyChanged(() => ShowBETypes);
					RaisePropertyChanged(() => ShowRETypes);
					RaisePropertyChanged(() => ShowMaterials);
					RaisePropertyChanged(() => ShowFEMeshParams);
					RaisePropertyChanged(() => ShowLayers);
				}
			}
		}

		public bool ShowShellBeamLCSs
		{
			get
			{
				return _settings.ShowShellBeamLCSs;
			}
			set
			{
				if (_settings.ShowShellBeamLCSs != value)
				{
					_settings.ShowShellBeamLCSs = value;
					FastRedraw();
					RaisePropertyChanged(() => ShowShellBeamLCSs);
				}
			}
		}

		public bool ShowNormals
		{
			get { return _settings.ShowNormals; }
			set
			{
				if (_settings.ShowNormals != value)
				{
					_settings.ShowNormals = value;
					FastRedraw();
					RaisePropertyChanged(() => ShowNormals);
				}
			}
		}
		public bool ShowSolidOrientations
		{
			get { return _settings.ShowSolidOrientations; }
			set
			{
				if (_settings.ShowSolidOrientations != value)
				{
					_settings.ShowSolidOrientations = value;
					FastRedraw();
					RaisePropertyChanged(() => ShowSolidOrientations);
				}
			}
		}
		public bool ShowCurveDirections
		{
			get { return _settings.ShowCurveDirections; }
			set
			{
				if (_settings.ShowCurveDirections != value)
				{
					_settings.ShowCurveDirections = value;
					FastRedraw();
					RaisePropertyChanged(() => ShowCurveDirections);
				}
			}
		}
		public bool ShowControlPolygons
		{
			get { return _settings.ShowControlPolygons; }
			set
			{
				if (_settings.ShowControlPolygons != value)
				{
					_settings.ShowControlPolygons = value;
					FastRedraw();
					RaisePropertyChanged(() => ShowControlPolygons);
				}
			}
		}
		/// <summary>
		/// Backed by the ShowFEOrT3dModel setting. The FE mesh settings view model is refreshed
		/// only if the window manager currently holds one, because the null-conditional call skips
		/// it otherwise.
		/// </summary>
		public bool ShowFEModel
		{
			get { return _settings.ShowFEOrT3dModel; }
			set
			{
				if (_settings.ShowFEOrT3dModel != value)
				{
					_settings.ShowFEOrT3dModel = value;
					// This refresh happens before the redraw, so that view model re-reads the new
					// flag first.
					PreWindowManager.Instance.FEMeshSettingsVM?.UpdateAllProperties();
					FastRedraw();
					RaisePropertyChanged(() => ShowFEModel);
				}
			}
		}
		/// <summary>
		/// Read-only, taken from the settings, with no change notification raised here.
		/// </summary>
		public bool CanShowFEModel
		{
			get { return _settings.CanShowFEOrT3dModel; }
		}
		public bool ShowBoundingBoxes
		{
			get { return _settings.ShowBoundingBoxes; }
			set
			{
				if (_settings.ShowBoundingBoxes != value)
				{
					_settings.ShowBoundingBoxes = value;
					FastRedraw();
					RaisePropertyChanged(() => ShowBoundingBoxes);
				}
			}
		}
		public bool LightsOn
		{
			get { return _settings.LightsOn; }
			set
			{
				if (_settings.LightsOn != value)
				{
					_settings.LightsOn = value;
					FastRedraw();
					RaisePropertyChanged(() => LightsOn);
				}
			}
		}

		/// <summary>
		/// Visible for both Atena2D and Axisymmetric space types, and collapsed for anything else,
		/// including Atena3D.
		/// </summary>
		public Visibility Space2dVisibility
		{
			get
			{
				if (PreProject.Instance.SpaceType != SpaceType.Atena2D && PreProject.Instance.SpaceType != SpaceType.Axisymmetric)
				{
					return Visibility.Collapsed;
				}
				return Visibility.Visible;
			}
		}
		/// <summary>
		/// Visible only for Atena3D. For any space type, exactly one of Space2dVisibility and
		/// Space3dVisibility is Visible unless the type is none of the three.
		/// </summary>
		public Visibility Space3dVisibility
		{
			get
			{
				if (PreProject.Instance.SpaceType != SpaceType.Atena3D)
				{
					return Visibility.Collapsed;
				}
				return Visibility.Visible;
			}
		}
		#endregion
		#region Private methods
		/// <summary>
		/// Every settings setter in this class goes through this method. The arguments are passed
		/// unchanged to the scene's InvokeRedraw.
		/// </summary>
		private void FastRedraw()
		{
			ParentVM.PreScene.InvokeRedraw(false, true);
		}
		/// <summary>
		/// The parameter's text must name a CcPredefinedProjection member; Enum.TryParse also
		/// accepts numeric strings. Text that fails to parse returns before any undo step or
		/// redraw. A null parameter throws at ToString, so the binding must always supply one.
		/// </summary>
		private void setPredefinedProjectionExecute(object param)
		{
			if (!Enum.TryParse(param.ToString(), out CcPredefinedProjection projection))
			{
				return;
			}
			// Going through the property, not the field, means the undo step, the redraw and the
			// notification all happen. For example, the text "Top" becomes
			// CcPredefinedProjection.Top.
			Projection = projection;
		}
		private void viewFitSelectedExecute(object param)
		{
			// The command's own parameter is ignored. The shared singleton command receives this
			// viewport and a fixed true flag.
			AtenaStudio.Preprocessor.Commands.ViewFitSelectedCommand.Instance.Execute(new Tuple<ModelViewViewModel, bool>(ParentVM, true));
		}
		private void viewFitAllExecute(object param)
		{
			// Mirrors viewFitSelectedExecute: the parameter is ignored and the same tuple shape
			// goes to the fit-all singleton.
			AtenaStudio.Preprocessor.Commands.ViewFitAllCommand.Instance.Execute(new Tuple<ModelViewViewModel, bool>(ParentVM, true));
		}
		/// <summary>
		/// Up passes reversed=false, so the plane moves along its normal. Down passes true and
		/// moves it against the normal.
		/// </summary>
		private void showGridUpExecute(object param)
		{
			showGridUpDown(false);
		}
		private void showGridDownExecute(object param)
		{
			showGridUpDown(true);
		}
		/// <summary>
		/// Moves the working plane's origin by OriginOffset along the plane normal and keeps its
		/// axes. Example: origin (0,0,100), normal (0,0,1) and offset 50 give (0,0,150) when moving
		/// up and (0,0,50) when moving down. The cursor point and the coordinate display then
		/// follow the new origin. This method reads the working plane through
		/// ParentVM.PreScene.Settings rather than _settings.
		/// </summary>
		private void showGridUpDown(bool reversed)
		{
			// If the offset length is 50 , and it will show grid along up direction, this function is to move grid
			// along the up direction by 50 length
			var gridPlane = ParentVM.PreScene.Settings.WorkingPlane;
			// Negating the offset, rather than the normal, keeps the same formula for both
			// directions.
			var offset = reversed ? -gridPlane.OriginOffset : gridPlane.OriginOffset;
			var oldOriginX = gridPlane.Plane.OriginX;
			var oldOriginY = gridPlane.Plane.OriginY;
			var oldOriginZ = gridPlane.Plane.OriginZ;
			var newOriginX = oldOriginX + offset * gridPlane.Plane.Normal.X;
			var newOriginY = oldOriginY + offset * gridPlane.Plane.Normal.Y;
			var newOriginZ = oldOriginZ + offset * gridPlane.Plane.Normal.Z;
			// Each coordinate that CcMath.IsZero accepts is snapped to exactly 0. A tiny residue
			// left after adding and subtracting the offset, such as 1e-15, then shows as 0 and
			// does not persist.
			if (CcMath.IsZero(newOriginX))
			{
				newOriginX = 0;
			}
			if (CcMath.IsZero(newOriginY))
			{
				newOriginY = 0;
			}
			if (CcMath.IsZero(newOriginZ))
			{
				newOriginZ = 0;
			}
			// The existing X and Y axes are passed back, so the plane is only translated and never
			// rotated.
			gridPlane.SetPlane(new CcPoint3d(newOriginX, newOriginY, newOriginZ), gridPlane.Plane.XAxis, gridPlane.Plane.YAxis);
			// The same snapped coordinates are written to the cursor point, so the displayed
			// coordinates match the new plane origin.
			ActiveState.PointUnderCursor = new CcPoint3d(newOriginX, newOriginY, newOriginZ);
			PreWindowManager.Instance.CursorCoordinatesVM.UpdateCoordinates();
			// This calls the scene's own FastRedraw, not this class's helper.
			ParentVM.PreScene.FastRedraw();
		}
		/// <summary>
		/// Raises the visibility notifications first, then resets the projection through the
		/// Projection setter. That setter records a camera undo step and redraws unless an import
		/// or deserialization is in progress. Example: switching to Atena3D selects IsoSW, and any
		/// other space type selects Top.
		/// </summary>
		private void SpaceTypeChanged_Execute(object sender, EventArgs e)
		{
			RaisePropertyChanged(() => Space2dVisibility);
			RaisePropertyChanged(() => Space3dVisibility);
			RaisePropertyChanged(() => ShowAxisymmetricPreviewVisibility);
			if (PreProject.Instance.SpaceType == SpaceType.Atena3D)
			{
				Projection = CcPredefinedProjection.IsoSW;
			}
			else
			{
				Projection = CcPredefinedProjection.Top;
			}
		}
		/// <summary>
		/// Removing the handler from the static event is what lets this view model be released.
		/// Dispose must run before the instance is discarded, or it keeps receiving space-type
		/// changes.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			SharedSettingsObject.SpaceTypeChanged -= SpaceTypeChanged_Execute;
			base.Dispose(disposing);
		}
		#endregion
	}
}
