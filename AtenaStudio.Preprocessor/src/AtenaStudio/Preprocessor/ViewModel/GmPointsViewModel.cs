/*
 * Shows the Z coordinate input only when the project space type is Atena3D. The static
 * SpaceTypeChanged event re-raises ZCoordVisibility. Dispose unsubscribes so the static event
 * stops holding this instance.
 */
using System;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.ViewModel;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
	public class GmPointsViewModel : Base.ObservableObject
	{
		public GmPointsViewModel() : base()
		{
			SharedSettingsObject.SpaceTypeChanged += SpaceTypeChanged_Execute;
		}

		public Visibility ZCoordVisibility
		{
			get
			{
				return PreProject.Instance.SpaceType == SpaceType.Atena3D ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		private void SpaceTypeChanged_Execute(object sender, EventArgs e)
		{
			RaisePropertyChanged(() => ZCoordVisibility);
		}

		protected override void Dispose(bool disposing)
		{
			SharedSettingsObject.SpaceTypeChanged -= SpaceTypeChanged_Execute;

			base.Dispose(disposing);
		}
	}
}
