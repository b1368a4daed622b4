/*
 * Backs the dialog that forces a mesh onto entities in two steps: first the geometry to fix
 * (points, or curves in curve-to-surface mode) is picked, then a base curve, surface or solid. The
 * chosen ForceMeshMode, the current step, the base entity and the recommended one all live in the
 * shared EntitiesToMeshForceCommand instance, which the properties read and write. A
 * GeometrySelectTemplateViewModel shows the ids of the fix geometry; it is rebuilt only when the
 * mode switches between point and curve input. Events from InteractiveCommand and the command's
 * mesh-selection event raise notifications, the step labels follow from the mode, and Dispose
 * removes every subscription and disposes the template.
 */
using System;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Enums;
using System.Windows;
using RennoVex;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using System.Linq;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.ViewModel
{
	public class EntitiesToMeshForceCSViewModel : PreDialogViewModel
	{
		private EntitiesToMeshForceCommand _cadCommand;
		/// <summary>
		/// Id panel for the geometry to fix; only setupGeometrySelectTemplate replaces it.
		/// </summary>
		private GeometrySelectTemplateViewModel _geometrySelectTemplateViewModel;

		public EntitiesToMeshForceCSViewModel ()
		{
			_cadCommand = EntitiesToMeshForceCommand.Instance;

			InteractiveCommand.GeometrySelectingWasStarted += InteractiveCommand_GeometrySelectingWasStarted;
			InteractiveCommand.GeometrySelectionWasChanged += InteractiveCommand_GeometrySelectionWasChanged;
			InteractiveCommand.WasEscaped += InteractiveCommand_WasEscaped;
			InteractiveCommand.WasApplied += InteractiveCommand_WasApplied;
			EntitiesToMeshForceCommand.GeometryMeshSelectingWasStarted += EntitiesToMeshForceCommand_GeometryMeshSelectingWasStarted;

			// Must run after _cadCommand is set, because the template kind is chosen from the
			// command's current mode.
			setupGeometrySelectTemplate ();
		}

		#region Event Handlers
		/// <summary>
		/// Ids typed in the template become the geometry to fix, as picking them does; the
		/// command's reaction raises the selection change that refreshes this panel.
		/// </summary>
		private void GeometrySelectTemplate_GeometrySelectionWasChanged (object sender, EventArgs e)
		{
			// Outside the fix step, a change typed in the template is only passed on to this
			// panel's notifications.
			if (_cadCommand.IsSelectingGeometryToFix)
				_cadCommand.ReactOnSelectionChange ();
			else
				InteractiveCommand_GeometrySelectionWasChanged (sender, e);
		}

		/// <summary>
		/// A selection change may set the base entity or the recommendation, so both are re-read
		/// along with the mode.
		/// </summary>
		private void InteractiveCommand_GeometrySelectionWasChanged (object sender, EventArgs e)
		{
			RaisePropertyChanged (() => SelectedForceMode);
			RaisePropertyChanged (() => GeometryMeshId);
			RaisePropertyChanged (() => RecommendedGeometryMeshText);
			RaisePropertyChanged (() => UseRecommendedMeshes);
		}

		/// <summary>
		/// Entering the base-entity step flips the step flag and can produce a new recommendation.
		/// </summary>
		private void EntitiesToMeshForceCommand_GeometryMeshSelectingWasStarted (object sender, EventArgs e)
		{
			RaisePropertyChanged (() => IsSelectingGeometryToFix);
			RaisePropertyChanged (() => RecommendedGeometryMeshText);
			RaisePropertyChanged(() => UseRecommendedMeshes);
		}

		private void InteractiveCommand_WasApplied (object sender, EventArgs e)
		{
			RaisePropertyChanged (() => SelectedForceMode);
			RaisePropertyChanged (() => IsSelectingGeometryToFix);
			RaisePropertyChanged (() => GeometrySelectTemplateViewModel);
			RaisePropertyChanged (() => GeometryMeshId);
			RaisePropertyChanged (() => RecommendedGeometryMeshText);
			RaisePropertyChanged (() => UseRecommendedMeshes);

			// After Apply the template's id lists are re-read as well, since the selection they
			// show may change.
			GeometrySelectTemplateViewModel.RaisePropertyChanged (() => GeometrySelectTemplateViewModel.SelectedPointIds);
			GeometrySelectTemplateViewModel.RaisePropertyChanged (() => GeometrySelectTemplateViewModel.SelectedCurveIds);
		}

		private void InteractiveCommand_WasEscaped (object sender, EventArgs e)
		{
			RaisePropertyChanged (() => SelectedForceMode);
			RaisePropertyChanged (() => IsSelectingGeometryToFix);
			// After escape the template's count labels are refreshed instead of its id lists.
			GeometrySelectTemplateViewModel.RaisePropertyChanged (() => GeometrySelectTemplateViewModel.SelectedPointsLabel);
			GeometrySelectTemplateViewModel.RaisePropertyChanged (() => GeometrySelectTemplateViewModel.SelectedCurvesLabel);
			RaisePropertyChanged (() => GeometrySelectTemplateViewModel);
			RaisePropertyChanged (() => GeometryMeshId);
			RaisePropertyChanged (() => RecommendedGeometryMeshText);
			RaisePropertyChanged (() => UseRecommendedMeshes);
		}

		private void InteractiveCommand_GeometrySelectingWasStarted (object sender, EventArgs e)
		{
			RaisePropertyChanged (() => SelectedForceMode);
			RaisePropertyChanged (() => IsSelectingGeometryToFix);
			GeometrySelectTemplateViewModel.RaisePropertyChanged (() => GeometrySelectTemplateViewModel.SelectedPointIds);
			GeometrySelectTemplateViewModel.RaisePropertyChanged (() => GeometrySelectTemplateViewModel.SelectedCurveIds);
		}
		#endregion

		#region Command Implementation

		/// <summary>
		/// Apply runs before Exit so the mesh is forced before the interactive command ends.
		/// </summary>
		protected override void OKExecute ()
		{
			_cadCommand.Apply ();
			_cadCommand.Exit ();

			base.OKExecute ();
		}

		protected override void ApplyExecute ()
		{
			_cadCommand.Apply ();

			base.ApplyExecute ();
		}

		/// <summary>
		/// Cancel only exits; nothing is applied.
		/// </summary>
		protected override void CancelExecute ()
		{
			_cadCommand.Exit ();

			base.CancelExecute ();
		}

		#endregion

		#region Public Properties

		public bool UseRecommendedMeshes
		{
			get
			{
				return _cadCommand.UseRecommendedMesh;
			}
			set
			{
				if (_cadCommand.UseRecommendedMesh != value)
				{
					_cadCommand.UseRecommendedMesh = value;

					// Switching on shows the recommendation at once; switching off does not hide
					// one already shown.
					if (value)
					{
						_cadCommand.ShowRecommendedGeometryMesh ();
					}

					RaisePropertyChanged (() => UseRecommendedMeshes);
				}
			}
		}
		public GeometrySelectTemplateViewModel GeometrySelectTemplateViewModel
		{
			get
			{
				return _geometrySelectTemplateViewModel;
			}
		}

		/// <summary>
		/// Changing the mode resets the whole two-step pick, because the kind of the fix geometry
		/// and of the base entity both depend on it.
		/// </summary>
		public ForceMeshMode SelectedForceMode
		{
			get
			{
				return _cadCommand.ForceMode;
			}
			set
			{
				if (_cadCommand.ForceMode != value)
				{
					// The old mode is kept to tell whether the change crosses into or out of
					// CurvesToSurfaceMesh, the only mode whose fix geometry is curves.
					ForceMeshMode oldMode = _cadCommand.ForceMode;
					_cadCommand.ForceMode = value;

					// Crossing that boundary rebuilds the template for the other kind, clears
					// every selection and restarts at the fix step, e.g. PointsToSurfaceMesh to
					// CurvesToSurfaceMesh; a change between two point modes keeps the template and
					// restarts the step already in progress.
					if (value == ForceMeshMode.CurvesToSurfaceMesh
					    || oldMode == ForceMeshMode.CurvesToSurfaceMesh)
					{
						// Setting the property, not the field, starts the fix step through its
						// setter if the dialog was on the base step.
						IsSelectingGeometryToFix = true;

						setupGeometrySelectTemplate ();

						DataCenter.Instance.UnselectAll ();
						_cadCommand.StartSelectingGeometryToFix ();

					}
					else if (_cadCommand.IsSelectingGeometryToFix)
					{
						_cadCommand.StartSelectingGeometryToFix ();
					}
					else
					{
						_cadCommand.StartSelectingGeometryMesh ();
					}

					// A base entity chosen for the old mode is unselected and dropped, since its
					// kind (curve, surface or solid) may not fit the new one.
					if (_cadCommand.GeometryMesh != null)
					{
						_cadCommand.GeometryMesh.Unselect ();

						_cadCommand.GeometryMesh = null;
					}

					// The old recommendation is unhighlighted and cleared before a new one may be
					// shown for the new mode.
					if (_cadCommand.RecommendedGeometryMesh != null)
					{
						_cadCommand.RecommendedGeometryMesh.Unhighlight ();

						_cadCommand.RecommendedGeometryMesh = null;
					}

					if (_cadCommand.UseRecommendedMesh)
					{
						_cadCommand.ShowRecommendedGeometryMesh ();
					}

					PreWindowManager.Instance.RedrawAllViewports ();

					// The step and base labels are derived from the mode, so they are re-read
					// together with it.
					RaisePropertyChanged (() => SelectedForceMode);
					RaisePropertyChanged (() => IsSelectingGeometryToFixLabel);
					RaisePropertyChanged (() => IsSelectingGeometryMeshLabel);
					RaisePropertyChanged (() => GeometryMeshLabel);
					RaisePropertyChanged (() => RecommendedGeometryMeshLabel);
				}
			}
		}

		/// <summary>
		/// True means the fix-geometry step is active, false the base-entity step; every change
		/// restarts the matching step in the command.
		/// </summary>
		public bool IsSelectingGeometryToFix
		{
			get
			{
				return _cadCommand.IsSelectingGeometryToFix;
			}
			set
			{
				if (_cadCommand.IsSelectingGeometryToFix != value)
				{
					_cadCommand.IsSelectingGeometryToFix = value;

					if (value)
					{
						_cadCommand.StartSelectingGeometryToFix ();
					}
					else
					{
						_cadCommand.StartSelectingGeometryMesh ();
					}

					RaisePropertyChanged (() => IsSelectingGeometryToFix);
					}
				}
		}

		public string IsSelectingGeometryToFixLabel
		{
			get
			{
				// Any mode not listed here gives null.
				switch (SelectedForceMode)
				{
					case ForceMeshMode.PointsToCurveMesh:
					case ForceMeshMode.PointsToSurfaceMesh:
					case ForceMeshMode.PointsToSolidMesh:
					{
						return "1. Points to fix";
					}
					case ForceMeshMode.CurvesToSurfaceMesh:
					{
						return "1. Curves to fix";
					}
				}
				return null;
			}
		}

		public string IsSelectingGeometryMeshLabel
		{
			get
			{
				// Any mode not listed gives null; the same holds for the two label properties
				// below.
				switch (SelectedForceMode)
				{
					case ForceMeshMode.PointsToCurveMesh:
					{
						return "2. Base curve";
					}
					case ForceMeshMode.PointsToSurfaceMesh:
					case ForceMeshMode.CurvesToSurfaceMesh:
					{
						return "2. Base surface";
					}
					case ForceMeshMode.PointsToSolidMesh:
					{
						return "2. Base solid";
					}
				}
				return null;
			}
		}

		public string GeometryMeshLabel
		{
			get
			{
				switch (SelectedForceMode)
				{
					case ForceMeshMode.PointsToCurveMesh:
					{
						return "Curve entity";
					}
					case ForceMeshMode.PointsToSurfaceMesh:
					case ForceMeshMode.CurvesToSurfaceMesh:
					{
						return "Surface entity";
					}
					case ForceMeshMode.PointsToSolidMesh:
					{
						return "Solid entity";
					}
				}
				return null;
			}
		}

		public string GeometryMeshId
		{
			get
			{
				// Null while no base entity is chosen.
				return _cadCommand.GeometryMesh?.Id.ToString ();
			}
			set
			{
				// Text that does not parse is ignored without a notification, so the box keeps
				// what was typed.
				if (!ParserHelper.TryParse (value, out int outputId))
				{
					return;
				}

				// The id is looked up only among entities of the mode's base kind, e.g. in
				// PointsToSolidMesh "12" is looked up in DataCenter's solids only.
				GmObject gmObjectToSelect = null;
				switch (SelectedForceMode)
				{
					case ForceMeshMode.PointsToCurveMesh:
					{
						if (FindHelper.TryFindEntity (outputId, DataCenter.Instance.GmCurves, out GmCurve curve))
						{
							gmObjectToSelect = curve;
						}
					}
					break;

					case ForceMeshMode.PointsToSurfaceMesh:
					case ForceMeshMode.CurvesToSurfaceMesh:
					{
						if (FindHelper.TryFindEntity (outputId, DataCenter.Instance.GmSurfaces, out GmSurface surface))
						{
							gmObjectToSelect = surface;
						}
					}
					break;

					case ForceMeshMode.PointsToSolidMesh:
					{
						if (FindHelper.TryFindEntity (outputId, DataCenter.Instance.GmSolids, out GmSolid solid))
						{
							gmObjectToSelect = solid;
						}
					}
					break;
				}

				// An id with no matching entity leaves the base entity unchanged.
				if (gmObjectToSelect != null)
				{
					 _cadCommand.GeometryMesh = gmObjectToSelect;
				}

				// Raised even when nothing was found, so the view re-reads the current id and the
				// typed text is replaced by it.
				RaisePropertyChanged (() => GeometryMeshId);
			}
		}

		public string RecommendedGeometryMeshLabel
		{
			get
			{
				switch (SelectedForceMode)
				{
					case ForceMeshMode.PointsToCurveMesh:
					{
						return "Recommended curves";
					}
					case ForceMeshMode.PointsToSurfaceMesh:
					case ForceMeshMode.CurvesToSurfaceMesh:
					{
						return "Recommended surfaces";
					}
					case ForceMeshMode.PointsToSolidMesh:
					{
						return "Recommended solids";
					}
				}
				return null;
			}
		}

		public string RecommendedGeometryMeshText
		{
			get
			{
				// Null while there is no recommendation.
				return _cadCommand.RecommendedGeometryMesh?.Id.ToString ();
			}
		}

		public Visibility PointsToSolidVisibility
		{
			get
			{
				// The points-to-solid option is hidden when the project's space type offers no
				// solid entities.
				if (!GmObjectConstants.GetAvailableGmObjectTypes(PreProject.Instance.SpaceType).Contains (GmObjectType.Solid))
				{
					return Visibility.Collapsed;
				}

				return Visibility.Visible;
			}
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Keeps the current template when it already shows the kind the mode needs; otherwise
		/// builds a new one bound to the command with only points, or only curves, visible.
		/// </summary>
		private void setupGeometrySelectTemplate ()
		{
			switch (SelectedForceMode)
			{
				case ForceMeshMode.PointsToCurveMesh:
				case ForceMeshMode.PointsToSurfaceMesh:
				case ForceMeshMode.PointsToSolidMesh:
				{
					// This early return leaves the existing template with its one subscription, so
					// the handler below is never added twice to the same template.
					if ((_geometrySelectTemplateViewModel) != null
					    && ((_geometrySelectTemplateViewModel.SelectPointsVisibility) == Visibility.Visible))
					{
						return;
					}

					_geometrySelectTemplateViewModel
						= new GeometrySelectTemplateViewModel
							(_cadCommand)
						{
							SelectPointsVisibility = Visibility.Visible,
							SelectCurvesVisibility = Visibility.Collapsed,
							SelectSurfacesVisibility = Visibility.Collapsed,
							SelectSolidsVisibility = Visibility.Collapsed,
							SelectInterfaces2dVisibility = Visibility.Collapsed,
							SelectInterfaces3dVisibility = Visibility.Collapsed
						};
				}
				break;

				case ForceMeshMode.CurvesToSurfaceMesh:
				{
					if ((_geometrySelectTemplateViewModel != null)
						&& ((_geometrySelectTemplateViewModel.SelectCurvesVisibility) == Visibility.Visible))
					{
						return;
					}

					_geometrySelectTemplateViewModel
						= new GeometrySelectTemplateViewModel
							(_cadCommand)
					{
						SelectPointsVisibility = Visibility.Collapsed,
						SelectCurvesVisibility = Visibility.Visible,
						SelectSurfacesVisibility = Visibility.Collapsed,
						SelectSolidsVisibility = Visibility.Collapsed,
						SelectInterfaces2dVisibility = Visibility.Collapsed,
						SelectInterfaces3dVisibility = Visibility.Collapsed
					};
				}
				break;
			}

			// Each new template is subscribed so that ids typed in it reach this view model.
			_geometrySelectTemplateViewModel.GeometrySelectionWasChanged += GeometrySelectTemplate_GeometrySelectionWasChanged;
			RaisePropertyChanged (() => GeometrySelectTemplateViewModel);
		}

		#endregion
		#region Dispose
		/// <summary>
		/// Only the current template is unsubscribed and disposed, together with the constructor's
		/// event subscriptions.
		/// </summary>
		protected override void Dispose (bool dispose)
		{
			_geometrySelectTemplateViewModel.GeometrySelectionWasChanged -= GeometrySelectTemplate_GeometrySelectionWasChanged;
			_geometrySelectTemplateViewModel.Dispose ();

			InteractiveCommand.GeometrySelectingWasStarted -= InteractiveCommand_GeometrySelectingWasStarted;
			InteractiveCommand.GeometrySelectionWasChanged -= InteractiveCommand_GeometrySelectionWasChanged;
			InteractiveCommand.WasApplied -= InteractiveCommand_WasApplied;
			InteractiveCommand.WasEscaped -= InteractiveCommand_WasEscaped;
			EntitiesToMeshForceCommand.GeometryMeshSelectingWasStarted -= EntitiesToMeshForceCommand_GeometryMeshSelectingWasStarted;
			base.Dispose (dispose);
		}
		#endregion
	}
}
