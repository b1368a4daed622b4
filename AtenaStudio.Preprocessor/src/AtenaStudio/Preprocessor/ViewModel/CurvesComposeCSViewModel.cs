/*
 * Backs the curve-compose dialog: the curve name and the auto-select-longest-path option are read
 * from and written to the shared CurvesComposeCommand instance, and the current curve selection is
 * shown as id text and a count label. The dialog's OK, Apply and Cancel actions forward to the
 * command's Apply and Exit. Selection, apply and escape events from InteractiveCommand only raise
 * property-change notifications, so the bound view re-reads the command and DataCenter. The
 * constructor's subscriptions are removed again in Dispose.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.UserInterface;
using System;
using System.Linq;

namespace AtenaStudio.Preprocessor.ViewModel
{
	public class CurvesComposeCSViewModel : PreDialogViewModel
	{
		#region Private fields

		/// <summary>
		/// Holds all of the dialog's state; no property keeps a copy, so each getter reads through
		/// to the command.
		/// </summary>
		private CurvesComposeCommand _cadCommand;

		#endregion

		#region Constructors

		public CurvesComposeCSViewModel ()
		{
			_cadCommand = CurvesComposeCommand.Instance;

			// Each subscription here has a matching removal in Dispose.
			InteractiveCommand.GeometrySelectionWasChanged += CADCommand_GeometrySelectionWasChanged;
			InteractiveCommand.WasApplied += CADCommand_WasApplied;
			InteractiveCommand.WasEscaped += CADCommand_WasEscaped;
		}

		#endregion

		#region Event handlers

		private void CADCommand_GeometrySelectionWasChanged (object sender, EventArgs e)
		{
			RaisePropertyChanged (() => SelectedCurveIds);
			RaisePropertyChanged (() => SelectedCurvesLabel);
		}

		/// <summary>
		/// Unlike the other two handlers, this one also re-reads CurveName, so the name box shows
		/// whatever name the command holds after Apply.
		/// </summary>
		private void CADCommand_WasApplied (object sender, EventArgs e)
		{
			RaisePropertyChanged (() => SelectedCurveIds);
			RaisePropertyChanged (() => SelectedCurvesLabel);
			RaisePropertyChanged (() => CurveName);
		}

		private void CADCommand_WasEscaped (object sender, EventArgs e)
		{
			RaisePropertyChanged (() => SelectedCurveIds);
			RaisePropertyChanged (() => SelectedCurvesLabel);
		}

		#endregion

		#region Command Implementation

		/// <summary>
		/// Apply runs before Exit so the composed curve is created before the interactive command
		/// ends.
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

		public string CurveName
		{
			get
			{
				return _cadCommand.CurveName;
			}
			set
			{
				// The equality check skips the write and notification when the value does not
				// change.
				if (_cadCommand.CurveName != value)
				{
					_cadCommand.CurveName = value;
					RaisePropertyChanged (() => CurveName);
				}
			}
		}

		public bool AutoSelectLongestPath
		{
			get
			{
				return _cadCommand.AutoSelectLongestPath;
			}
			set
			{
				if (_cadCommand.AutoSelectLongestPath != value)
				{
					_cadCommand.AutoSelectLongestPath = value;

					// Only switching the option on starts a search; switching it off leaves the
					// current selection as it is.
					if (value)
					{
						_cadCommand.FindLongestPath ();
						RaisePropertyChanged (() => SelectedCurvesLabel);
						RaisePropertyChanged (() => SelectedCurveIds);
					}

					RaisePropertyChanged (() => AutoSelectLongestPath);
				}
			}
		}

		public string SelectedCurvesLabel
		{
			get
			{
				// Counts DataCenter's selected curves, e.g. three selected gives "Selected curves
				// (3):".
				int numberOfSelectedEntities = DataCenter.Instance.SelectedGmCurves.Count ();
				return $"Selected curves ({numberOfSelectedEntities}):";
			}
		}

		public string SelectedCurveIds
		{
			get
			{
				return ActiveCommandSettingsViewModel.GetIdsFromSelectedEntitiesAsText (GmObjectType.Curve);
			}
			// The flag is raised around the unselect-and-reselect pass so the command ignores the
			// intermediate selection changes, and it is lowered before the longest-path search or
			// the redraw.
			set
			{
				// Unselect all entities to avoid internal selection mechanism.
				_cadCommand.DontReactOnSelectionChange = true;

				// The selection is copied first so the loop does not enumerate a collection that
				// each Unselect may change.
				foreach (GmCurve curve in DataCenter.Instance.SelectedGmCurves.ToArray ())
				{
					curve.Unselect ();
				}

				// Turns the typed id text into a selection of the matching curves.
				ActiveCommandSettingsViewModel.SelectEntitiesUsingIds (GmObjectType.Curve, value);

				_cadCommand.DontReactOnSelectionChange = false;

				// With the option on, the longest path is searched from the new selection;
				// otherwise the viewports are only redrawn to show it.
				if (AutoSelectLongestPath)
				{
					_cadCommand.FindLongestPath ();
				}
				else
				{
					PreWindowManager.Instance.RedrawAllViewports ();
				}

				RaisePropertyChanged (() => SelectedCurveIds);
				RaisePropertyChanged (() => SelectedCurvesLabel);
			}
		}

		#endregion

		#region IDisposable interface

		protected override void Dispose (bool dispose)
		{
			InteractiveCommand.GeometrySelectionWasChanged -= CADCommand_GeometrySelectionWasChanged;
			InteractiveCommand.WasApplied -= CADCommand_WasApplied;
			InteractiveCommand.WasEscaped -= CADCommand_WasEscaped;

			base.Dispose (dispose);
		}

		#endregion
	}
}
