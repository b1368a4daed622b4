/*
 * Edits a 2D interface for the singleton Interfaces2dCreateCommand, keeping the command's curve
 * ids and the viewport curve selection in step. Typed ids are written to the command, and then the
 * curve selection is rebuilt from them. Viewport selection changes and applies arrive through
 * static InteractiveCommand events that re-raise the id properties. The interface uses either one
 * shared curve or two curves, and switching mode carries the first id across and caps how many
 * entities may be selected.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Resources;
using AtenaStudio.Preprocessor.ViewModel;
using System;
using System.Linq;

namespace AtenaStudio.Preprocessor.ViewModel
{
	public class Interfaces2dCreateCSViewModel : PreDialogViewModel
	{
		private Interfaces2dCreateCommand _cadCommand = null;

		public Interfaces2dCreateCSViewModel() : base()
		{
			_cadCommand = Interfaces2dCreateCommand.Instance;

			// These are static events, so they must be removed in Dispose or this instance stays
			// reachable from them.
			InteractiveCommand.GeometrySelectionWasChanged += CADCommand_GeometrySelectionWasChanged;
			InteractiveCommand.WasApplied                  += CADCommand_WasApplied;
		}

		private void CADCommand_GeometrySelectionWasChanged(object sender, EventArgs e)
		{
			RaisePropertyChanged(() => SharedCurveId);
			RaisePropertyChanged(() => Curve1Id);
			RaisePropertyChanged(() => Curve2Id);
		}

		private void CADCommand_WasApplied(object sender, EventArgs e)
		{
			RaisePropertyChanged(() => Interface2dName);
			RaisePropertyChanged(() => SharedCurveId);
			RaisePropertyChanged(() => Curve1Id);
			RaisePropertyChanged(() => Curve2Id);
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

		public string Interface2dName
		{
			get
			{
				return _cadCommand.Interface2dName;
			}
			set
			{
				if (_cadCommand.Interface2dName != value)
				{
					_cadCommand.Interface2dName = value;
					RaisePropertyChanged(() => Interface2dName);
				}
			}
		}

		public bool IsOneSharedCurve
		{
			get
			{
				return _cadCommand.IsOneSharedCurve;
			}
			set
			{
				if (_cadCommand.IsOneSharedCurve != value)
				{
					_cadCommand.IsOneSharedCurve = value;

					// IsOneSharedCurve is already stored on the command, so getCurveIdsToSelect
					// below follows the new mode. For example, with Curve1Id "5" and Curve2Id "7",
					// switching on sets SharedCurveId to "5" and selects only curve 5. Switching
					// back sets Curve1Id to the shared id and clears Curve2Id.
					if (value == true)
					{
						_cadCommand.SharedCurveId = _cadCommand.Curve1Id;
						SelectionManager.Instance.MaxNumberOfSelectedEntities = 1;
					}
					else
					{
						_cadCommand.Curve1Id  = _cadCommand.SharedCurveId;
						_cadCommand.Curve2Id  = null;
						SelectionManager.Instance.MaxNumberOfSelectedEntities = 2;
					}

					safetySelectCurves(getCurveIdsToSelect());

					RaisePropertyChanged(() => Curve1Id);
					RaisePropertyChanged(() => Curve2Id);
					RaisePropertyChanged(() => SharedCurveId);
					RaisePropertyChanged(() => IsOneSharedCurve);
				}
			}
		}

		public string SharedCurveId
		{
			get
			{
				return _cadCommand.SharedCurveId;
			}
			set
			{
				if (_cadCommand.SharedCurveId != value)
				{
					_cadCommand.SharedCurveId = value;
					// Selects just the given id without consulting the mode, since this field is
					// used only in shared-curve mode.
					safetySelectCurves(new[] { value });

					RaisePropertyChanged(() => SharedCurveId);
				}
			}
		}

		public string Curve1Id
		{
			get
			{
				return _cadCommand.Curve1Id;
			}
			set
			{
				if (_cadCommand.Curve1Id != value)
				{
					_cadCommand.Curve1Id = value;
					safetySelectCurves(getCurveIdsToSelect());

					RaisePropertyChanged(() => Curve1Id);
				}
			}
		}

		public string Curve2Id
		{
			get
			{
				return _cadCommand.Curve2Id;
			}
			set
			{
				if (_cadCommand.Curve2Id != value)
				{
					_cadCommand.Curve2Id = value;
					safetySelectCurves(getCurveIdsToSelect());

					RaisePropertyChanged(() => Curve2Id);
				}
			}
		}

		/// <summary>
		/// Replaces the whole curve selection with the curves named in curveIds, then redraws every
		/// viewport.
		/// </summary>
		private void safetySelectCurves(System.Collections.Generic.IEnumerable<string> curveIds)
		{
			// The command is told to ignore selection changes while the curves are unselected and
			// reselected here, so it does not react to this code's own selection changes. The flag
			// is cleared before the redraw.
			_cadCommand.DontReactOnSelectionChange = true;

			// Looping over a ToArray snapshot keeps the loop valid if Unselect removes the curve
			// from SelectedGmCurves.
			foreach (Data.GeometricModel.GmCurve gmCurve in Data.Storage.DataCenter.Instance.SelectedGmCurves.ToArray())
			{
				gmCurve.Unselect();
			}

			ActiveCommandSettingsViewModel.SelectEntitiesUsingIds(Data.GeometricModel.GmObjectType.Curve, curveIds);

			_cadCommand.DontReactOnSelectionChange = false;

			UserInterface.PreWindowManager.Instance.RedrawAllViewports();
		}

		/// <summary>
		/// Null ids are skipped, so the list is empty when no id is set. In two-curve mode the
		/// order is Curve1Id and then Curve2Id.
		/// </summary>
		private System.Collections.Generic.List<string> getCurveIdsToSelect()
		{
			System.Collections.Generic.List<string> idsToSelect = new System.Collections.Generic.List<string>();

			if (IsOneSharedCurve)
			{
				if (SharedCurveId != null)
				{
					idsToSelect.Add(SharedCurveId);
				}
			}
			else
			{
				if (Curve1Id != null)
				{
					idsToSelect.Add(Curve1Id);
				}
				if (Curve2Id != null)
				{
					idsToSelect.Add(Curve2Id);
				}
			}

			return idsToSelect;
		}

		protected override void Dispose(bool dispose)
		{
			InteractiveCommand.GeometrySelectionWasChanged -= CADCommand_GeometrySelectionWasChanged;
			InteractiveCommand.WasApplied                  -= CADCommand_WasApplied;

			base.Dispose(dispose);
		}
	}
}
