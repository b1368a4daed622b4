/*
 * Edits a ruled surface between two curves for the singleton RuledSurfacesCreateCommand. The
 * curves are typed as ids, and the setters pass them through parseCurveId, which validates the id
 * and swaps the viewport selection from the old curve to the new one before the command is
 * updated. Static escaped, selection-changed and applied events re-raise Curve1 and Curve2, and
 * also SurfaceName after an apply, so the fields reflect the command. OK applies and then exits,
 * Apply applies, and Cancel exits.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Resources;
using AtenaStudio.Preprocessor.ViewModel;
using System;

namespace AtenaStudio.Preprocessor.ViewModel
{
	public class RuledSurfacesCreateCSViewModel : PreDialogViewModel
	{
		private RuledSurfacesCreateCommand _cadCommand = null;

		public RuledSurfacesCreateCSViewModel() : base()
		{
			_cadCommand = RuledSurfacesCreateCommand.Instance;

			InteractiveCommand.WasEscaped += CADCommand_WasEscaped;
			
			InteractiveCommand.GeometrySelectionWasChanged += CADCommand_GeometrySelectionWasChanged;
			InteractiveCommand.WasApplied                  += CADCommand_WasApplied;
		}

		private void CADCommand_GeometrySelectionWasChanged(object sender, EventArgs e)
		{
			RaisePropertyChanged(() => Curve1);
			RaisePropertyChanged(() => Curve2);
		}

		private void CADCommand_WasApplied(object sender, EventArgs e)
		{
			RaisePropertyChanged(() => SurfaceName);
			RaisePropertyChanged(() => Curve1);
			RaisePropertyChanged(() => Curve2);
		}

		private void CADCommand_WasEscaped(object sender, EventArgs e)
		{
			RaisePropertyChanged(() => Curve1);
			RaisePropertyChanged(() => Curve2);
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

		public string SurfaceName
		{
			get
			{
				return _cadCommand.SurfaceName;
			}
			set
			{
				if (_cadCommand.SurfaceName != value)
				{
					_cadCommand.SurfaceName = value;
					RaisePropertyChanged(() => SurfaceName);
				}
			}
		}

		public string Curve1
		{
			get
			{
				return _cadCommand.Curve1 == null ? null : _cadCommand.Curve1.Id.ToString();
			}
			// The change is raised whether or not the id was accepted, so a rejected entry is
			// replaced by the command's current curve id. For example, typing "99" with no curve
			// 99 reports the failure and shows the previous id again, or an empty field if none
			// was set.
			set
			{
				Data.GeometricModel.GmSimpleCurve curve;
				if (parseCurveId(value, _cadCommand.Curve1, out curve))
				{
					_cadCommand.Curve1 = curve;
				}

				RaisePropertyChanged(() => Curve1);
			}
		}

		public string Curve2
		{
			get
			{
				return _cadCommand.Curve2 == null ? null : _cadCommand.Curve2.Id.ToString();
			}
			set
			{
				Data.GeometricModel.GmSimpleCurve curve;
				if (parseCurveId(value, _cadCommand.Curve2, out curve))
				{
					_cadCommand.Curve2 = curve;
				}

				RaisePropertyChanged(() => Curve2);
			}
		}

		public bool Collapse
		{
			get
			{
				return _cadCommand.Collapse;
			}
			set
			{
				if (_cadCommand.Collapse != value)
				{
					_cadCommand.Collapse = value;
					RaisePropertyChanged(() => Collapse);
				}
			}
		}

		/// <summary>
		/// Looks the parsed id up among all GmCurves and accepts it only when
		/// Curve_RuledSurfaceCreatePredicate passes and it is not already prevCurve. On success the
		/// previous curve is unselected, the new one is selected and stored in newCurve, and the
		/// viewports are redrawn.
		/// </summary>
		private bool parseCurveId(string text, Data.GeometricModel.GmSimpleCurve prevCurve, out Data.GeometricModel.GmSimpleCurve newCurve)
		{
			int                       intId;
			Data.GeometricModel.GmCurve curveToSelect;

			if (Helpers.ParserHelper.TryParse(text, out intId, Messaging.MessageDisplayType.Box, true) &&
				Helpers.FindHelper.TryFindEntity(intId, Data.Storage.DataCenter.Instance.GmCurves,
					out curveToSelect, Messaging.MessageDisplayType.Box))
			{
				if (Data.GeometricModel.GmObjectConstants.Curve_RuledSurfaceCreatePredicate(curveToSelect))
				{
					// Entering the id that is already set returns false, leaving the command and
					// the selection untouched.
					if (prevCurve != curveToSelect)
					{
						if (prevCurve != null)
							prevCurve.Unselect();

						newCurve = curveToSelect as GmSimpleCurve;
						newCurve.Select();

						UserInterface.PreWindowManager.Instance.RedrawAllViewports();

						return true;
					}
				}
			}

			// Reached on a parse failure, an unknown id, a rejected curve or an unchanged id. The
			// callers then keep the command's existing curve.
			newCurve = null; return false;
		}

		/// <summary>
		/// The static InteractiveCommand events would otherwise keep calling into this disposed
		/// dialog.
		/// </summary>
		protected override void Dispose(bool dispose)
		{
			InteractiveCommand.GeometrySelectionWasChanged -= CADCommand_GeometrySelectionWasChanged;
			InteractiveCommand.WasApplied                  -= CADCommand_WasApplied;
			InteractiveCommand.WasEscaped                  -= CADCommand_WasEscaped;

			base.Dispose(dispose);
		}
	}
}
