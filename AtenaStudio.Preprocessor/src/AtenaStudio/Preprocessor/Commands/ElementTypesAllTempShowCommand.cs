/*
 * Turns one all-element-types flag on or off in every model viewport as a temporary display mode,
 * with no per-type save or restore. DoExecute registers the shared instance as
 * ActiveState.TempShowCommand before showing. Exit and Escape turn the flag off and clear the
 * registration.
 */
using System;
using System.Linq;
using System.Windows;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.Resources;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Commands
{
	public sealed class ElementTypesAllTempShowCommand : InteractiveCommand
	{
		private static readonly ElementTypesAllTempShowCommand _instance;

		static ElementTypesAllTempShowCommand()
		{
			_instance = new ElementTypesAllTempShowCommand();
		}

		public static ElementTypesAllTempShowCommand Instance
		{
			get { return _instance; }
		}

		private ElementTypesAllTempShowCommand() : base(string.Empty)
		{ }

		public event Action<bool> ElementTypesShowRaised;


		/// <summary>
		/// Viewport redraws are held off while the base start runs, then turned back on.
		/// </summary>
		protected override void StartCommand(object parameter)
		{
			ActiveState.CanRedrawViewports = false;

			base.StartCommand(parameter);

			ActiveState.CanRedrawViewports = true;
		}

		/// <summary>
		/// true shows and false exits. Any non-bool parameter, null included, also shows.
		/// </summary>
		protected override void DoExecute(object parameter)
		{
			if (parameter is bool)
			{
				bool parameterValue = (bool)parameter;
				if (parameterValue)
				{
					ActiveState.TempShowCommand = this;
					this.showHideElementTypes(parameterValue);
				}
				else
				{
					this.Exit();
				}
			}
			else
			{
				ActiveState.TempShowCommand = this;
				this.showHideElementTypes(true);
			}
		}


		public override void Undo(CommandStamp stamp)
		{
			throw new NotImplementedException();
		}

		public override void Redo(CommandStamp stamp)
		{
			throw new NotImplementedException();
		}

		public override void Escape()
		{
			this.Exit();
		}

		public override void Exit()
		{
			this.showHideElementTypes(false);
			ActiveState.TempShowCommand = null;
			base.Exit();
		}

		/// <summary>
		/// Only the viewport flag changes here, and type visibility is left alone. Listeners get
		/// the flag, then a redraw is forced.
		/// </summary>
		private void showHideElementTypes(bool show)
		{
			foreach (ModelViewViewModel vm in PreWindowManager.Instance.Anchorables.OfType<ModelViewViewModel>())
			{
				vm.PreScene.Settings.ShowTemporarilyAllElementTypes = show;
			}

			ElementTypesShowRaised?.Invoke(show);
			base.RaiseForceToRedraw(null);
			return;
		}
	}
}
