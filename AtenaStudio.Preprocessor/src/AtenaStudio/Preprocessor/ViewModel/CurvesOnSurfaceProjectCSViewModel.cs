/*
 * Binds a dialog to the shared curves-on-surface projection command, exposing its projecting
 * method, phase, selected surface and curves, project points and direction as bindable properties.
 * Most getters read straight from the command or from DataCenter selections, and setters forward
 * to the command, so no selection state is copied into the view model. The command's static events
 * drive refreshes: each phase start or selection change re-raises the matching property
 * notifications. The preview commands track whether a preview is shown, and the dialog buttons
 * apply and/or exit the command before the base dialog logic runs. Dispose removes every handler
 * the constructor added.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Utils;
using AtenaStudio.ViewModel;
using CALMENO.GeometryLibrary;
using System;
using System.Linq;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
	public class CurvesOnSurfaceProjectCSViewModel : PreDialogViewModel
	{
		/// <summary>
		/// Coordinate inputs for the project start point, each wrapping one ValueOrExpression of
		/// the command's ProjectStartPoint so edits go straight into the command.
		/// </summary>
		private ParametricInputViewModel _startPointXViewModel;
		private ParametricInputViewModel _startPointYViewModel;
		private ParametricInputViewModel _startPointZViewModel;

		private ParametricInputViewModel _endPointXViewModel;
		private ParametricInputViewModel _endPointYViewModel;
		private ParametricInputViewModel _endPointZViewModel;

		/// <summary>
		/// Singleton command instance; all phase, method, point and direction values live there,
		/// and this view model only reads and forwards them.
		/// </summary>
		private CurvesOnSurfaceProjectCommand _cadCommand;

		/// <summary>
		/// Holds the result of the last ShowPreview call and is reset on hide; it alone decides
		/// whether HidePreviewCommand can run.
		/// </summary>
		private bool _isShownPreview;

		public CurvesOnSurfaceProjectCSViewModel()
		{
			_cadCommand = CurvesOnSurfaceProjectCommand.Instance;

			// Every value of the enum is offered, so a new projecting method appears in the list
			// without changes here but also needs a case in SelectCurvesLabel.
			AvailableMethods = HelperFunctions.GetValuesOfEnum<CcProjectingMethods>();

			_isShownPreview = false;

			_startPointXViewModel = new ParametricInputViewModel(_cadCommand.ProjectStartPoint.ValueOrExpressionX, false);
			_startPointYViewModel = new ParametricInputViewModel(_cadCommand.ProjectStartPoint.ValueOrExpressionY, false);
			_startPointZViewModel = new ParametricInputViewModel(_cadCommand.ProjectStartPoint.ValueOrExpressionZ, false);

			_endPointXViewModel = new ParametricInputViewModel(_cadCommand.ProjectEndPoint.ValueOrExpressionX, false);
			_endPointYViewModel = new ParametricInputViewModel(_cadCommand.ProjectEndPoint.ValueOrExpressionY, false);
			_endPointZViewModel = new ParametricInputViewModel(_cadCommand.ProjectEndPoint.ValueOrExpressionZ, false);

			// Typed edits on any of the three start coordinates go to one shared handler, because
			// any coordinate change moves the whole point.
			_startPointXViewModel.ValueOrExpressionWasChanged += startPointViewModel_ValueOrExpressionWasChanged;
			_startPointYViewModel.ValueOrExpressionWasChanged += startPointViewModel_ValueOrExpressionWasChanged;
			_startPointZViewModel.ValueOrExpressionWasChanged += startPointViewModel_ValueOrExpressionWasChanged;

			_endPointXViewModel.ValueOrExpressionWasChanged += endPointViewModel_ValueOrExpressionWasChanged;
			_endPointYViewModel.ValueOrExpressionWasChanged += endPointViewModel_ValueOrExpressionWasChanged;
			_endPointZViewModel.ValueOrExpressionWasChanged += endPointViewModel_ValueOrExpressionWasChanged;

			ShowPreviewCommand = new RelayCommand(showPreviewExecute, showPreviewCanExecute);
			HidePreviewCommand = new RelayCommand(hidePreviewExecute, hidePreviewCanExecute);

			// These events are static, so the subscriptions keep this view model reachable until
			// Dispose removes them.
			CurvesOnSurfaceProjectCommand.DirectionSelectingWasStarted += CurvesOnSurfaceProjectCommand_DirectionSelectingWasStarted;
			CurvesOnSurfaceProjectCommand.GeometrySelectionWasChanged += CurvesOnSurfaceProjectCommand_GeometrySelectionWasChanged;
			CurvesOnSurfaceProjectCommand.SurfaceSelectingWasStarted += CurvesOnSurfaceProjectCommand_SurfaceSelectingWasStarted;
			CurvesOnSurfaceProjectCommand.CurvesSelectingWasStarted += CurvesOnSurfaceProjectCommand_CurvesSelectingWasStarted;
			CurvesOnSurfaceProjectCommand.WasApplied += CurvesOnSurfaceProjectCommand_WasApplied;
			CurvesOnSurfaceProjectCommand.StartPointLocatingWasStarted += CurvesOnSurfaceProjectCommand_StartPointLocatingWasStarted;
			CurvesOnSurfaceProjectCommand.StartPointWasSet += CurvesOnSurfaceProjectCommand_StartPointLocationWasSet;
			CurvesOnSurfaceProjectCommand.EndPointLocatingWasStarted += CurvesOnSurfaceProjectCommand_EndPointLocatingWasStarted;
			CurvesOnSurfaceProjectCommand.EndPointWasSet += CurvesOnSurfaceProjectCommand_EndPointLocationWasSet;
		}

		private void CurvesOnSurfaceProjectCommand_DirectionSelectingWasStarted()
		{
			updatePhases();
		}

		private void CurvesOnSurfaceProjectCommand_StartPointLocatingWasStarted(object sender, EventArgs e)
		{
			updatePhases();
			// The phase flags are raised before the coordinate inputs reload, so the start-point
			// section is marked active when its values refresh.
			updateStartPoint();
		}
		private void CurvesOnSurfaceProjectCommand_StartPointLocationWasSet()
		{
			updateStartPoint();
		}

		private void CurvesOnSurfaceProjectCommand_EndPointLocatingWasStarted(object sender, EventArgs e)
		{
			updatePhases();
			updateEndPoint();
		}
		private void CurvesOnSurfaceProjectCommand_EndPointLocationWasSet()
		{
			updateEndPoint();
		}

		private void startPointViewModel_ValueOrExpressionWasChanged()
		{
			// A typed coordinate moves the cursor marker to the point's new location, and setting
			// StartPointId to null passes a null id through ProcessPointId in the setter.
			ActiveState.PointUnderCursor = _cadCommand.ProjectStartPoint.Location;
			StartPointId = null;
		}

		private void endPointViewModel_ValueOrExpressionWasChanged()
		{
			ActiveState.PointUnderCursor = _cadCommand.ProjectEndPoint.Location;
			EndPointId = null;
		}

		/// <summary>
		/// After an apply, the phase, both points, and all curve and surface texts are refreshed,
		/// because the command may have reset any of them.
		/// </summary>
		private void CurvesOnSurfaceProjectCommand_WasApplied(object sender, EventArgs e)
		{
			updatePhases();
			updateStartPoint();
			updateEndPoint();
			RaisePropertyChanged(() => ComplementedCurvesLabel);
			RaisePropertyChanged(() => ComplementedCurveIds);
			RaisePropertyChanged(() => SelectedSurface);
			RaisePropertyChanged(() => SelectedCurveIds);
			RaisePropertyChanged(() => SelectedCurvesLabel);

			// The old preview is dropped after an apply; the can-execute refreshes then re-check
			// both buttons against the new selection and the cleared flag.
			hidePreviewExecute(null);
			ShowPreviewCommand.RaiseCanExecuteChanged();
			HidePreviewCommand.RaiseCanExecuteChanged();
		}

		private void CurvesOnSurfaceProjectCommand_GeometrySelectionWasChanged(object sender, EventArgs e)
		{
			// In the surface phase only the surface text can change; in every other phase the
			// change is treated as a curve selection and the four curve texts are refreshed.
			if (IsSelectingSurface)
				RaisePropertyChanged(() => SelectedSurface);
			else
			{
				RaisePropertyChanged(() => SelectedCurveIds);
				RaisePropertyChanged(() => SelectedCurvesLabel);
				RaisePropertyChanged(() => ComplementedCurvesLabel);
				RaisePropertyChanged(() => ComplementedCurveIds);
			}

			// Show depends on the selection and hide on the preview flag, so both buttons are
			// re-checked after any selection change.
			ShowPreviewCommand.RaiseCanExecuteChanged();
			HidePreviewCommand.RaiseCanExecuteChanged();
		}

		private void CurvesOnSurfaceProjectCommand_CurvesSelectingWasStarted()
		{
			updatePhases();
			// Entering curve selection refreshes the surface text, which may have changed while
			// the surface phase was active.
			RaisePropertyChanged(() => SelectedSurface);
		}

		private void CurvesOnSurfaceProjectCommand_SurfaceSelectingWasStarted()
		{
			updatePhases();
			RaisePropertyChanged(() => SelectedCurveIds);
		}

		#region Command and dialog button methods
		protected override void OKExecute()
		{
			// OK applies the projection and then leaves the command before the base class closes
			// the dialog.
			_cadCommand.Apply();
			_cadCommand.Exit();
			base.OKExecute();
		}

		protected override void ApplyExecute()
		{
			// Apply keeps the command running, so the user can keep projecting with the same
			// dialog.
			_cadCommand.Apply();
			base.ApplyExecute();
		}

		protected override void CancelExecute()
		{
			// Cancel exits the command without applying it.
			_cadCommand.Exit();
			base.CancelExecute();
		}

		private void showPreviewExecute(object param)
		{
			// ShowPreview reports whether a preview was produced, so a failed preview leaves the
			// hide button disabled.
			_isShownPreview = _cadCommand.ShowPreview();

			HidePreviewCommand.RaiseCanExecuteChanged();
		}

		private void hidePreviewExecute(object param)
		{
			// The flag is cleared whether or not a preview was showing, so calling this twice is
			// harmless.
			_cadCommand.HidePreview();
			_isShownPreview = false;
			HidePreviewCommand.RaiseCanExecuteChanged();
		}

		private bool showPreviewCanExecute(object param)
		{
			// A preview needs a selected surface and at least one selected curve; for example, one
			// surface and zero curves keeps the button disabled.
			return SelectedSurface != null &&
				   DataCenter.Instance.SelectedGmCurves.Count() > 0;
		}
		private bool hidePreviewCanExecute(object param)
		{
			return _isShownPreview;
		}
		#endregion

		#region Auxiliary methods
		/// <summary>
		/// A phase change flips two flags at once (old off, new on), so all five are raised instead
		/// of tracking which one changed.
		/// </summary>
		private void updatePhases()
		{
			RaisePropertyChanged(() => IsSelectingSurface);
			RaisePropertyChanged(() => IsSelectingCurves);
			RaisePropertyChanged(() => IsSelectingStartPoint);
			RaisePropertyChanged(() => IsSelectingEndPoint);
			RaisePropertyChanged(() => IsSelectingProjectDirection);
		}
		private void updateStartPoint()
		{
			// Each coordinate input reloads its text from the command's point before the id is
			// re-raised, so the boxes and the id field describe the same point.
			StartPointXViewModel.UpdateProperties();
			StartPointYViewModel.UpdateProperties();
			StartPointZViewModel.UpdateProperties();
			RaisePropertyChanged(() => StartPointId);
		}
		private void updateEndPoint()
		{
			EndPointXViewModel.UpdateProperties();
			EndPointYViewModel.UpdateProperties();
			EndPointZViewModel.UpdateProperties();
			RaisePropertyChanged(() => EndPointId);
		}
		#endregion

		#region Public properties
		public RelayCommand ShowPreviewCommand
		{
			get;
			private set;
		}

		public RelayCommand HidePreviewCommand
		{
			get;
			private set;
		}

		public CcProjectingMethods[] AvailableMethods
		{
			get;
			private set;
		}

		/// <summary>
		/// Writing the same method again does nothing; a new method is stored in the command before
		/// any dependent label or visibility is raised.
		/// </summary>
		public CcProjectingMethods Method
		{
			get { return _cadCommand.Method; }
			set
			{
				if (_cadCommand.Method != value)
				{
					_cadCommand.Method = value;

					// ClosestPoints shows no start/end point inputs, so if the command is in one
					// of the point-locating phases it is moved to curve selection; other phases
					// are left as they are.
					if (_cadCommand.Method == CcProjectingMethods.ClosestPoints)
					{
						if (IsSelectingEndPoint ||
							IsSelectingStartPoint)
							_cadCommand.StartSelectingCurves();
					}

					updatePhases();
					RaisePropertyChanged(() => SelectCurvesLabel);
					RaisePropertyChanged(() => SelectProjectPointsVisibility);
					RaisePropertyChanged(() => SelectProjectDirectionVisibility);
					RaisePropertyChanged(() => Method);
				}
			}
		}

		/// <summary>
		/// The step number in the label matches how many inputs come before the curves for each
		/// method: 2 for ClosestPoints and ByVector_SurfaceNormal (surface, curves), 3 for
		/// ByVector_Direction (surface, direction, curves) and 4 for ByVector_StartEnd (surface,
		/// start, end, curves).
		/// </summary>
		public string SelectCurvesLabel
		{
			get
			{
				if (Method == CcProjectingMethods.ClosestPoints ||
					Method == CcProjectingMethods.ByVector_SurfaceNormal)
					return "2. Curves to project on base surface";
				if (Method == CcProjectingMethods.ByVector_StartEnd)
					return "4. Curves to project on base surface";
				if (Method == CcProjectingMethods.ByVector_Direction)
					return "3. Curves to project on base surface";

				// Reached only by a method value not listed above; the label is then null.
				System.Diagnostics.Debugger.Break();
				return null;
			}
		}

		public Visibility SelectProjectPointsVisibility
		{
			get
			{
				// Start and end point inputs are shown only for ByVector_StartEnd; every other
				// method collapses them.
				if (Method != CcProjectingMethods.ByVector_StartEnd)
					return Visibility.Collapsed;

				return Visibility.Visible;
			}
		}

		public Visibility SelectProjectDirectionVisibility
		{
			get
			{
				// The direction inputs are shown only for ByVector_Direction.
				if (Method != CcProjectingMethods.ByVector_Direction)
					return Visibility.Collapsed;

				return Visibility.Visible;
			}
		}

		public bool IsSelectingSurface
		{
			get { return _cadCommand.Phase == CurvesOnSurfaceProjectPhases.SelectingSurface; }
			set
			{
				// Only a true write acts; a false write is ignored because leaving one phase
				// happens when another phase is set to true.
				if (value == true)
				{
					_cadCommand.StartSelectingSurface();
					updatePhases();
				}
			}
		}

		public bool IsSelectingCurves
		{
			get { return _cadCommand.Phase == CurvesOnSurfaceProjectPhases.SelectingCurves; }
			set
			{
				if (value == true)
				{
					_cadCommand.StartSelectingCurves();
					updatePhases();
				}
			}
		}

		public bool IsSelectingStartPoint
		{
			get { return _cadCommand.Phase == CurvesOnSurfaceProjectPhases.LocatingProjectStartPoint; }
			set
			{
				if (value == true)
				{
					_cadCommand.StartLocatingProjectStartPoint();
					updatePhases();
				}
			}
		}

		public bool IsSelectingEndPoint
		{
			get { return _cadCommand.Phase == CurvesOnSurfaceProjectPhases.LocatingProjectEndPoint; }
			set
			{
				if (value == true)
				{
					_cadCommand.StartLocatingProjectEndPoint();
					updatePhases();
				}
			}
		}

		public bool IsSelectingProjectDirection
		{
			get { return _cadCommand.Phase == CurvesOnSurfaceProjectPhases.SelectingProjectDirection; }
			set
			{
				if (value == true)
				{
					_cadCommand.StartSelectingProjectDirection();
					updatePhases();
				}
			}
		}

		public string SelectedSurface
		{
			get
			{
				// Shows the id of the first selected surface, or null when none is selected.
				var surface = DataCenter.Instance.SelectedGmSurfaces.FirstOrDefault();
				if (surface == null)
					return null;

				return surface.Id.ToString();
			}
			set
			{
				int surfaceId;
				// Input that does not parse, or an id with no matching surface, is ignored without
				// a message; for example "abc" or an unknown id leaves the current selection
				// unchanged.
				if (!ParserHelper.TryParse(value, out surfaceId))
					return;

				GmSurface surface;
				if (!FindHelper.TryFindEntity(surfaceId, DataCenter.Instance.GmSurfaces,
											  out surface, errorDisplay: MessageDisplayType.None))
					return;

				// Every surface is unselected before the chosen one is selected, so after this
				// setter exactly one surface is selected.
				foreach (var entityToUnselect in DataCenter.Instance.GmSurfaces)
					entityToUnselect.Unselect();

				surface.Select();
				RaisePropertyChanged(() => SelectedSurface);
			}
		}

		public string SelectedCurvesLabel
		{
			// The count is taken from the live DataCenter selection each time it is read, e.g.
			// "Selected curves (3):" for three selected curves.
			get { return string.Format("Selected curves ({0}):",
									   DataCenter.Instance.SelectedGmCurves.Count()); }
		}

		public string SelectedCurveIds
		{
			get
			{
				return ActiveCommandSettingsViewModel.GetIdsFromSelectedEntitiesAsText(GmObjectType.Curve);
			}
			set
			{
				// Set so the command does not react to each single unselect or select while the
				// whole curve selection is rebuilt; it is cleared again before the viewports
				// redraw.
				_cadCommand.DontReactOnSelectionChange = true;

				// The selected curves are copied into an array first, so the loop does not
				// enumerate a selection that Unselect changes.
				var gmCurvesToUnselect = DataCenter.Instance.SelectedGmCurves.ToArray();
				foreach (var gmCurve in gmCurvesToUnselect)
					gmCurve.Unselect();

				// The typed id text picks the new curve selection, so an empty text leaves no
				// curves selected.
				ActiveCommandSettingsViewModel.SelectEntitiesUsingIds(GmObjectType.Curve, value);

				_cadCommand.DontReactOnSelectionChange = false;

				PreWindowManager.Instance.RedrawAllViewports(false, true);

				RaisePropertyChanged(() => SelectedCurveIds);
				RaisePropertyChanged(() => SelectedCurvesLabel);
			}
		}

		public ParametricInputViewModel StartPointXViewModel
		{
			get { return _startPointXViewModel; }
		}

		public ParametricInputViewModel StartPointYViewModel
		{
			get { return _startPointYViewModel; }
		}

		public ParametricInputViewModel StartPointZViewModel
		{
			get { return _startPointZViewModel; }
		}

		public ParametricInputViewModel EndPointXViewModel
		{
			get { return _endPointXViewModel; }
		}

		public ParametricInputViewModel EndPointYViewModel
		{
			get { return _endPointYViewModel; }
		}

		public ParametricInputViewModel EndPointZViewModel
		{
			get { return _endPointZViewModel; }
		}

		public string StartPointId
		{
			get
			{
				// Null when the start point is given only by coordinates and is not tied to a
				// geometric point.
				if (_cadCommand.ProjectStartPoint.GmPoint == null)
					return null;

				return _cadCommand.ProjectStartPoint.GmPoint.Id.ToString();
			}
			set
			{
				// ProcessPointId gets the command and the three coordinate inputs, so a point id
				// entered here can update both the command's point and the coordinate boxes.
				CmdHelperFunctions.ProcessPointId(_cadCommand.ProjectStartPoint, value, _cadCommand, 
					                              StartPointXViewModel,
												  StartPointYViewModel,
												  StartPointZViewModel);

				RaisePropertyChanged(() => StartPointId);
			}
		}

		public string EndPointId
		{
			get
			{
				if (_cadCommand.ProjectEndPoint.GmPoint == null)
					return null;

				return _cadCommand.ProjectEndPoint.GmPoint.Id.ToString();
			}
			set
			{
				// Same processing as the start point, applied to the end point and its own
				// coordinate inputs.
				CmdHelperFunctions.ProcessPointId(_cadCommand.ProjectEndPoint, value, _cadCommand,
												  EndPointXViewModel, EndPointYViewModel, EndPointZViewModel);
				RaisePropertyChanged(() => EndPointId);
			}
		}

		public string ComplementedCurvesLabel
		{
			get
			{
				// Complemented curves are those the command highlights, counted over all curves
				// and not only the selected ones.
				return string.Format("Complemented curves ({0}):",
									 DataCenter.Instance.GmCurves.Where(s => s.IsHighlighted).Count());
			}
		}

		public string ComplementedCurveIds
		{
			get
			{
				// Ids come from highlighted curves, matching the count in ComplementedCurvesLabel.
				return ActiveCommandSettingsViewModel.GetIdsFromHighlightedEntitiesAsText(GmObjectType.Curve);
			}
		}

		public double ProjectDirectionX
		{
			get { return _cadCommand.ProjectDirection.X; }
			set
			{
				// The direction component is written and announced only when it changes, so
				// setting the same value raises no notification.
				if (_cadCommand.ProjectDirection.X != value)
				{
					_cadCommand.ProjectDirection.X = value;
					RaisePropertyChanged(() => ProjectDirectionX);
				}
			}
		}

		public double ProjectDirectionY
		{
			get { return _cadCommand.ProjectDirection.Y; }
			set
			{
				if (_cadCommand.ProjectDirection.Y != value)
				{
					_cadCommand.ProjectDirection.Y = value;
					RaisePropertyChanged(() => ProjectDirectionY);
				}
			}
		}

		public double ProjectDirectionZ
		{
			get { return _cadCommand.ProjectDirection.Z; }
			set
			{
				if (_cadCommand.ProjectDirection.Z != value)
				{
					_cadCommand.ProjectDirection.Z = value;
					RaisePropertyChanged(() => ProjectDirectionZ);
				}
			}
		}
		#endregion

		/// <summary>
		/// Removes every handler added in the constructor; without this the static command events
		/// would keep calling into a closed dialog.
		/// </summary>
		protected override void Dispose(bool dispose)
		{
			_startPointXViewModel.ValueOrExpressionWasChanged -= startPointViewModel_ValueOrExpressionWasChanged;
			_startPointYViewModel.ValueOrExpressionWasChanged -= startPointViewModel_ValueOrExpressionWasChanged;
			_startPointZViewModel.ValueOrExpressionWasChanged -= startPointViewModel_ValueOrExpressionWasChanged;

			_endPointXViewModel.ValueOrExpressionWasChanged -= endPointViewModel_ValueOrExpressionWasChanged;
			_endPointYViewModel.ValueOrExpressionWasChanged -= endPointViewModel_ValueOrExpressionWasChanged;
			_endPointZViewModel.ValueOrExpressionWasChanged -= endPointViewModel_ValueOrExpressionWasChanged;
			CurvesOnSurfaceProjectCommand.DirectionSelectingWasStarted -= CurvesOnSurfaceProjectCommand_DirectionSelectingWasStarted;
			CurvesOnSurfaceProjectCommand.GeometrySelectionWasChanged -= CurvesOnSurfaceProjectCommand_GeometrySelectionWasChanged;
			CurvesOnSurfaceProjectCommand.SurfaceSelectingWasStarted -= CurvesOnSurfaceProjectCommand_SurfaceSelectingWasStarted;
			CurvesOnSurfaceProjectCommand.CurvesSelectingWasStarted -= CurvesOnSurfaceProjectCommand_CurvesSelectingWasStarted;
			CurvesOnSurfaceProjectCommand.WasApplied -= CurvesOnSurfaceProjectCommand_WasApplied;
			CurvesOnSurfaceProjectCommand.StartPointLocatingWasStarted -= CurvesOnSurfaceProjectCommand_StartPointLocatingWasStarted;
			CurvesOnSurfaceProjectCommand.StartPointWasSet -= CurvesOnSurfaceProjectCommand_StartPointLocationWasSet;
			CurvesOnSurfaceProjectCommand.EndPointLocatingWasStarted -= CurvesOnSurfaceProjectCommand_EndPointLocatingWasStarted;
			CurvesOnSurfaceProjectCommand.EndPointWasSet -= CurvesOnSurfaceProjectCommand_EndPointLocationWasSet;

			base.Dispose(dispose);
		}
	}
}
