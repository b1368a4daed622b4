using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Settings;
using System;

namespace AtenaStudio.Preprocessor.ViewModel
{
	public class SnapsViewModel : ObservableObject
	{
		public SnapsViewModel()
		{
			// Static event, so the handler keeps this instance alive until Dispose removes it.
			SharedSettingsObject.SpaceTypeChanged += SpaceTypeChanged_Execute;

			// This lambda is never unsubscribed, so the project-load event keeps the instance
			// alive after Dispose.
			PreProject.ProjectLoaded += (s, e) => UpdateAllProperties();
		}

		private void SpaceTypeChanged_Execute(object sender, EventArgs e)
		{
			RaisePropertyChanged(() => SnapToSolidCentersVisibility);
		}

		public bool SnapToGrid
		{
			// Writes straight to the project settings with no apply step, so every toggle takes
			// effect at once.
			get => ProjectSettings.Instance.SnapType.HasFlag(SnapTypes.SnapToGrid);
			set
			{
				// Sets or clears only this flag and leaves the other snap modes as they are.
				if (value)
					ProjectSettings.Instance.SnapType |= SnapTypes.SnapToGrid;
				else
					ProjectSettings.Instance.SnapType &= ~SnapTypes.SnapToGrid;

				RaisePropertyChanged(() => SnapToGrid);
			}
		}

		public bool SnapToPoints
		{
			get => ProjectSettings.Instance.SnapType.HasFlag(SnapTypes.SnapToPoints);
			set
			{
				if (value)
					ProjectSettings.Instance.SnapType |= SnapTypes.SnapToPoints;
				else
					ProjectSettings.Instance.SnapType &= ~SnapTypes.SnapToPoints;

				RaisePropertyChanged(() => SnapToPoints);
			}
		}

		public bool SnapToCurveMidPoints
		{
			get => ProjectSettings.Instance.SnapType.HasFlag(SnapTypes.SnapToCurveMidPoints);
			set
			{
				if (value)
					ProjectSettings.Instance.SnapType |= SnapTypes.SnapToCurveMidPoints;
				else
					ProjectSettings.Instance.SnapType &= ~SnapTypes.SnapToCurveMidPoints;

				RaisePropertyChanged(() => SnapToCurveMidPoints);
			}
		}

		public bool SnapToSurfaceCenters
		{
			get => ProjectSettings.Instance.SnapType.HasFlag(SnapTypes.SnapToSurfaceCenters);
			set
			{
				if (value)
					ProjectSettings.Instance.SnapType |= SnapTypes.SnapToSurfaceCenters;
				else
					ProjectSettings.Instance.SnapType &= ~SnapTypes.SnapToSurfaceCenters;

				RaisePropertyChanged(() => SnapToSurfaceCenters);
			}
		}

		public bool SnapToSolidCenters
		{
			get => ProjectSettings.Instance.SnapType.HasFlag(SnapTypes.SnapToSolidCenters);
			set
			{
				if (value)
					ProjectSettings.Instance.SnapType |= SnapTypes.SnapToSolidCenters;
				else
					ProjectSettings.Instance.SnapType &= ~SnapTypes.SnapToSolidCenters;

				RaisePropertyChanged(() => SnapToSolidCenters);
			}
		}

		public System.Windows.Visibility SnapToSolidCentersVisibility
		{
			get
			{
				// Solid centres only make sense in 3D, so the option is collapsed for every other
				// space type.
				if (ProjectSettings.Instance.SpaceType != SpaceType.Atena3D)
					return System.Windows.Visibility.Collapsed;
				else
					return System.Windows.Visibility.Visible;
			}
		}

		protected override void Dispose(bool disposing)
		{
			SharedSettingsObject.SpaceTypeChanged -= SpaceTypeChanged_Execute;
			base.Dispose(disposing);
		}
	}
}
