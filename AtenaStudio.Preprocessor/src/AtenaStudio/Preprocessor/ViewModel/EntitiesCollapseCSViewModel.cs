/*
 * Drives the singleton EntitiesCollapseCommand from a dialog. OK applies and then exits the
 * command, Apply only applies, and Cancel exits without applying; each then defers to the base
 * dialog handling. A GeometrySelectTemplateViewModel is built around the same command, and this
 * view model owns it and disposes it.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Resources;
using AtenaStudio.Preprocessor.ViewModel;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
	public class EntitiesCollapseCSViewModel : PreDialogViewModel
	{
		private EntitiesCollapseCommand    _cadCommand                      = null;
		private GeometrySelectTemplateViewModel _geometrySelectTemplateViewModel = null;

		public EntitiesCollapseCSViewModel() : base()
		{
			_cadCommand = EntitiesCollapseCommand.Instance;
			_geometrySelectTemplateViewModel = new GeometrySelectTemplateViewModel(_cadCommand);

			// pokud je workingSpace nejake pretvarny, skryji se odpovidajici volby
			if ((Settings.PreProject.Instance.SpaceType == Settings.SpaceType.Atena2D) ||
				(Settings.PreProject.Instance.SpaceType == Settings.SpaceType.Axisymmetric))
			{
				_geometrySelectTemplateViewModel.SelectSolidsVisibility      = Visibility.Collapsed;
				_geometrySelectTemplateViewModel.SelectInterfaces3dVisibility = Visibility.Collapsed;
			}
		}

		protected override void OKExecute()
		{
			_cadCommand.Apply();
			_cadCommand.Exit();

			base.OKExecute();
		}

		protected override void ApplyExecute()
		{
			_cadCommand.Apply();

			base.ApplyExecute();
		}

		protected override void CancelExecute()
		{
			_cadCommand.Exit();

			base.CancelExecute();
		}

		/// <summary>
		/// The flag is stored on the shared command rather than here. The inequality check stops a
		/// change notification from being raised when the value is unchanged.
		/// </summary>
		public bool SelectOnlyDuplicities
		{
			get
			{
				return _cadCommand.SelectOnlyDuplicities;
			}
			set
			{
				if (_cadCommand.SelectOnlyDuplicities != value)
				{
					_cadCommand.SelectOnlyDuplicities = value;
					RaisePropertyChanged(() => SelectOnlyDuplicities);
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
		/// The template view model is created per instance in the constructor, so it is released
		/// here before the base disposal.
		/// </summary>
		protected override void Dispose(bool dispose)
		{
			_geometrySelectTemplateViewModel.Dispose();

			base.Dispose(dispose);
		}
	}
}
