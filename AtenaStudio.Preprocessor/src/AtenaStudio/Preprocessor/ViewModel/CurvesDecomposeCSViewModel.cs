/*
 * Backs the curve-decompose dialog: the current curve selection is shown as id text and a count
 * label, and typed ids replace that selection. OK, Apply and Cancel forward to the shared
 * CurvesDecomposeCommand instance's Apply and Exit. Selection-change and apply events from
 * InteractiveCommand raise notifications so the view re-reads DataCenter. Both subscriptions are
 * removed again in Dispose.
 */
using System;
using System.Linq;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.UserInterface;

namespace AtenaStudio.Preprocessor.ViewModel
{
	public class CurvesDecomposeCSViewModel : PreDialogViewModel
	{
		#region Private fields

		/// <summary>
		/// The command that the dialog's buttons drive and whose selection reaction is paused while
		/// ids are typed.
		/// </summary>
		private CurvesDecomposeCommand _cadCommand;

		#endregion

		#region Constructors

		public CurvesDecomposeCSViewModel ()
		{
			_cadCommand = CurvesDecomposeCommand.Instance;

			InteractiveCommand.GeometrySelectionWasChanged += CADCommand_GeometrySelectionWasChanged;
			InteractiveCommand.WasApplied += CADCommand_WasApplied;
		}

		#endregion


		#region Event handlers

		private void CADCommand_GeometrySelectionWasChanged (object sender, EventArgs e)
		{
			RaisePropertyChanged (() => SelectedCurveIds);
			RaisePropertyChanged (() => SelectedCurvesLabel);
		}

		/// <summary>
		/// Re-reads the selection after Apply, since applying can change which curves are selected.
		/// </summary>
		private void CADCommand_WasApplied (object sender, EventArgs e)
		{
			RaisePropertyChanged (() => SelectedCurveIds);
			RaisePropertyChanged (() => SelectedCurvesLabel);
		}

		#endregion

		#region Command Implementation

		/// <summary>
		/// Apply runs before Exit so the decomposition happens before the interactive command ends.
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

		#region Public properties

		public string SelectedCurvesLabel
		{
			get
			{
				// E.g. two selected curves give "Selected curves (2):".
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
			// While the flag is raised, the command ignores the selection changes made by the
			// unselect-and-reselect pass below.
			set
			{
				// Unselect all entities to avoid internal selection mechanism.
				_cadCommand.DontReactOnSelectionChange = true;

				// Copying the selection first keeps the loop from enumerating a collection that
				// each Unselect may change.
				foreach (GmCurve curve in DataCenter.Instance.SelectedGmCurves.ToArray ())
				{
					curve.Unselect ();
				}

				ActiveCommandSettingsViewModel.SelectEntitiesUsingIds (GmObjectType.Curve, value);

				_cadCommand.DontReactOnSelectionChange = false;

				// The viewports are redrawn so the new selection is visible.
				PreWindowManager.Instance.RedrawAllViewports ();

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

			base.Dispose (dispose);
		}

		#endregion
	}
}
