/*
 * Temporarily shows materials in every model view and hides them again when the command ends.
 * DoExecute with true, or with any non-bool argument, registers the command as
 * ActiveState.TempShowCommand and switches the display on; false exits instead. Exit, also reached
 * through Escape, switches it off, clears TempShowCommand and then runs the base exit. Each switch
 * sets ShowTemporarilyMaterials on the scene of every ModelViewViewModel anchorable, raises
 * MaterialsShowRaised with the new state and requests a redraw.
 */
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.Settings;

using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
	public sealed class MaterialsAllTempShowCommand : InteractiveCommand
	{
		#region Constructors

		#region Singleton

		static readonly MaterialsAllTempShowCommand _instance;
		MaterialsAllTempShowCommand()
			: base(string.Empty)
		{
		}

		static MaterialsAllTempShowCommand()
		{
			_instance = new MaterialsAllTempShowCommand();
		}

		public static MaterialsAllTempShowCommand Instance
		{
			get
			{
				return _instance;
			}
		}

		#endregion

		#endregion

		#region Events

		public event System.Action<bool> MaterialsShowRaised;

		#endregion

		#region Methods

		protected override void StartCommand(object parameter)
		{
			// Viewport redraws are blocked while the base start runs and are allowed again after
			// it returns.
			ActiveState.CanRedrawViewports = false;

			base.StartCommand(parameter);

			ActiveState.CanRedrawViewports = true;
		}

		protected override void DoExecute(object parameter)
		{
			if (parameter is bool)
			{
				var show = (bool)parameter;

				if (show)
				{
					ActiveState.TempShowCommand = this;

					showHideMaterials(show);
				}
				else
				{
					Exit();
				}
			}
			else
			{
				// A non-bool argument, including null, is treated as a request to show.
				ActiveState.TempShowCommand = this;

				showHideMaterials(true);
			}
		}

		public override void Undo(CommandStamp stamp)
		{
			throw new System.NotImplementedException();
		}

		public override void Redo(CommandStamp stamp)
		{
			throw new System.NotImplementedException();
		}

		#region Commanding

		public override void Escape()
		{
			Exit();
		}

		public override void Exit()
		{
			showHideMaterials(false);
			ActiveState.TempShowCommand = null;
			base.Exit();
		}

		void showHideMaterials(bool show)
		{
			// Only anchorables that are ModelViewViewModel instances are updated; other windows
			// are skipped by OfType.
			foreach (var anch in PreWindowManager.Instance.Anchorables.OfType<ViewModel.ModelViewViewModel>())
				anch.PreScene.Settings.ShowTemporarilyMaterials = show;
			// The null check avoids invoking the event when nothing is subscribed.
			if (MaterialsShowRaised != null)
				MaterialsShowRaised(show);

			// The redraw is requested after the settings change and the event, so views repaint
			// with the new flag.
			RaiseForceToRedraw(System.EventArgs.Empty);
		}

		#endregion

		#endregion
	}
}
