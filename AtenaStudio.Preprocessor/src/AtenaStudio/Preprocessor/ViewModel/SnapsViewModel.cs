/*
 * Binds snap checkboxes straight to ProjectSettings.Instance.SnapType with no working copy, so
 * each setter changes the live setting at once. Each setter sets or clears only its own bit. Event
 * subscriptions refresh the bindings when a project loads and when the space type changes, which
 * decides whether the solid-centers option is shown.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Settings;
using System;

namespace AtenaStudio.Preprocessor.ViewModel
{
	public class SnapsViewModel : ObservableObject
	{
		public SnapsViewModel()
		{
			// Detached again in Dispose.
			SharedSettingsObject.SpaceTypeChanged += SpaceTypeChanged_Execute;

			// The getters read the live settings, so a newly loaded project needs every binding
			// refreshed.
			PreProject.ProjectLoaded += (s, e) => UpdateAllProperties();
		}

		private void SpaceTypeChanged_Execute(object sender, EventArgs e)
		{
			// Only the visibility depends on the space type, so only it is refreshed.
			RaisePropertyChanged(() => SnapToSolidCentersVisibility);
		}

		public bool SnapToGrid
		{
			get => ProjectSettings.Instance.SnapType.HasFlag(SnapTypes.Grid);
			set
			{
				// Other bits are left alone, e.g. Grid|Points with value false becomes Points.
				if (value)
					ProjectSettings.Instance.SnapType |= SnapTypes.Grid;
				else
					ProjectSettings.Instance.SnapType &= ~SnapTypes.Grid;

				// Raised on every set, even if the bit was already in the requested state.
				RaisePropertyChanged(() => SnapToGrid);
			}
		}

		public bool SnapToPoints
		{
			get => ProjectSettings.Instance.SnapType.HasFlag(SnapTypes.Points);
			set
			{
				if (value)
					ProjectSettings.Instance.SnapType |= SnapTypes.Points;
				else
					ProjectSettings.Instance.SnapType &= ~SnapTypes.Points;

				RaisePropertyChanged(() => SnapToPoints);
			}
		}

		public bool SnapToCurveMidPoints
		{
			get => ProjectSettings.Instance.SnapType.HasFlag(SnapTypes.CurveMidPoints);
			set
			{
				if (value)
					ProjectSettings.Instance.SnapType |= SnapTypes.CurveMidPoints;
				else
					ProjectSettings.Instance.SnapType &= ~SnapTypes.CurveMidPoints;

				RaisePropertyChanged(() => SnapToCurveMidPoints);
			}
		}

		public bool SnapToSurfaceCenters
		{
			get => ProjectSettings.Instance.SnapType.HasFlag(SnapTypes.SurfaceCenters);
			set
			{
				if (value)
					ProjectSettings.Instance.SnapType |= SnapTypes.SurfaceCenters;
				else
					ProjectSettings.Instance.SnapType &= ~SnapTypes.SurfaceCenters;

				RaisePropertyChanged(() => SnapToSurfaceCenters);
			}
		}

		public bool SnapToSolidCenters
		{
			get => ProjectSettings.Instance.SnapType.HasFlag(SnapTypes.SolidCenters);
			set
			{
				if (value)
					ProjectSettings.Instance.SnapType |= SnapTypes.SolidCenters;
				else
					ProjectSettings.Instance.SnapType &= ~SnapTypes.SolidCenters;

				RaisePropertyChanged(() => SnapToSolidCenters);
			}
		}

		public System.Windows.Visibility SnapToSolidCentersVisibility
		{
			get
			{
				// Any space type other than Atena3D hides the option.
				if (ProjectSettings.Instance.SpaceType != SpaceType.Atena3D)
					return System.Windows.Visibility.Collapsed;
				else
					return System.Windows.Visibility.Visible;
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Removes the handler added in the constructor before base disposal.
			SharedSettingsObject.SpaceTypeChanged -= SpaceTypeChanged_Execute;
			base.Dispose(disposing);
		}
	}
}
