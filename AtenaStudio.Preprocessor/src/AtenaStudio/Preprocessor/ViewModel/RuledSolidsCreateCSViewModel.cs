/*
 * Edits a ruled solid between two surfaces for the singleton RuledSolidsCreateCommand. The
 * surfaces are entered as id text, and the setters pass it through parseSurfaceId, which validates
 * it and moves the viewport selection from the old surface to the new one before the command is
 * updated. Static selection-changed, applied and escaped events re-raise the surface properties,
 * and the name after an apply, so the fields show the command's state. OK applies and exits, Apply
 * only applies, and Cancel only exits.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Resources;
using AtenaStudio.Preprocessor.ViewModel;
using System;

namespace AtenaStudio.Preprocessor.ViewModel
{
	public class RuledSolidsCreateCSViewModel : PreDialogViewModel
	{
		private RuledSolidsCreateCommand _cadCommand = null;

		public RuledSolidsCreateCSViewModel() : base()
		{
			_cadCommand = RuledSolidsCreateCommand.Instance;

			InteractiveCommand.GeometrySelectionWasChanged += CADCommand_GeometrySelectionWasChanged;
			InteractiveCommand.WasApplied                  += CADCommand_WasApplied;
			InteractiveCommand.WasEscaped                  += CADCommand_WasEscaped;
		}

		private void CADCommand_WasEscaped(object sender, EventArgs e)
		{
			RaisePropertyChanged(() => Surface1);
			RaisePropertyChanged(() => Surface2);
		}

		private void CADCommand_GeometrySelectionWasChanged(object sender, EventArgs e)
		{
			RaisePropertyChanged(() => Surface1);
			RaisePropertyChanged(() => Surface2);
		}

		private void CADCommand_WasApplied(object sender, EventArgs e)
		{
			RaisePropertyChanged(() => SolidName);
			RaisePropertyChanged(() => Surface1);
			RaisePropertyChanged(() => Surface2);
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

		public string SolidName
		{
			get
			{
				return _cadCommand.SolidName;
			}
			set
			{
				if (_cadCommand.SolidName != value)
				{
					_cadCommand.SolidName = value;
					RaisePropertyChanged(() => SolidName);
				}
			}
		}

		public string Surface1
		{
			get
			{
				return _cadCommand.Surface1 == null ? null : _cadCommand.Surface1.Id.ToString();
			}
			// The change is raised even when parsing fails, so the bound field re-reads the
			// command's current surface. For example, typing "abc" while Surface1 is 12 shows 12
			// again.
			set
			{
				Data.GeometricModel.GmSurface surface;

				if (parseSurfaceId(value, _cadCommand.Surface1, out surface))
				{
					_cadCommand.Surface1 = surface;
				}

				RaisePropertyChanged(() => Surface1);
			}
		}

		public string Surface2
		{
			get
			{
				return _cadCommand.Surface2 == null ? null : _cadCommand.Surface2.Id.ToString();
			}
			set
			{
				Data.GeometricModel.GmSurface surface;

				if (parseSurfaceId(value, _cadCommand.Surface2, out surface))
				{
					_cadCommand.Surface2 = surface;
				}

				RaisePropertyChanged(() => Surface2);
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
		/// Returns true only when the text parses to an int, a surface with that id exists in
		/// GmSurfaces, Surface_RuledSolidCreatePredicate accepts it, and it differs from
		/// prevSurface. In that case the previous surface is unselected, the new one is selected,
		/// and the viewports are redrawn. Parse and lookup failures are reported through
		/// MessageDisplayType.Box.
		/// </summary>
		private bool parseSurfaceId(string text, Data.GeometricModel.GmSurface prevSurface, out Data.GeometricModel.GmSurface newSurface)
		{
			int intId;
			Data.GeometricModel.GmSurface surfaceToSelect;

			if (Helpers.ParserHelper.TryParse(text, out intId, Messaging.MessageDisplayType.Box, true) &&
				Helpers.FindHelper.TryFindEntity(intId, Data.Storage.DataCenter.Instance.GmSurfaces,
					out surfaceToSelect, Messaging.MessageDisplayType.Box))
			{
				if (Data.GeometricModel.GmObjectConstants.Surface_RuledSolidCreatePredicate(surfaceToSelect))
				{
					// Re-entering the id of the current surface falls through to return false, so
					// the selection and the command stay as they are.
					if (prevSurface != surfaceToSelect)
					{
						if (prevSurface != null)
							prevSurface.Unselect();

						newSurface = surfaceToSelect;
						newSurface.Select();

						UserInterface.PreWindowManager.Instance.RedrawAllViewports();

						return true;
					}
				}
			}

			// On any rejection the out value is null, and the callers leave the command's surface
			// unchanged.
			newSurface = null; return false;
		}

		/// <summary>
		/// The events are static, so unsubscribing here is what stops this disposed dialog from
		/// receiving them.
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
