/*
 * Temporarily limits every model viewport to the RE types of one REMainType, then brings back the
 * earlier drawing state. DoExecute stores the main type, registers the shared instance as
 * ActiveState.TempShowCommand and calls showHideElementTypes(true), which saves and hides all
 * other types. Exit and Escape call it with false to restore them, clear the registration and run
 * the base exit.
 */
using System;
using System.Linq;
using System.Windows;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.Resources;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Commands
{
	public sealed class RETypeMainTypeTempShowCommand : InteractiveCommand
	{
		private static readonly RETypeMainTypeTempShowCommand _instance;

		/// <summary>
		/// Main type of the last show. Exit filters with it again, so a show and its Exit walk the
		/// same types.
		/// </summary>
		REMainType _mainType;

		static RETypeMainTypeTempShowCommand()
		{
			_instance = new RETypeMainTypeTempShowCommand();
		}

		public static RETypeMainTypeTempShowCommand Instance
		{
			get { return _instance; }
		}

		private RETypeMainTypeTempShowCommand() : base(string.Empty)
		{ }

		public event Action<REMainType, bool> ElementTypesShowRaised;


		/// <summary>
		/// Viewport redraws are held off while the base start runs and turned back on after it
		/// returns.
		/// </summary>
		protected override void StartCommand(object parameter)
		{
			ActiveState.CanRedrawViewports = false;

			base.StartCommand(parameter);

			ActiveState.CanRedrawViewports = true;
		}

		/// <summary>
		/// A (mainType, true) tuple or a bare REMainType shows that main type. A (mainType, false)
		/// tuple exits without changing _mainType.
		/// </summary>
		protected override void DoExecute(object parameter)
		{
			if (parameter is Tuple<REMainType, bool>)
			{
				var data = parameter as Tuple<REMainType, bool>;
				if (data.Item2)
				{
					_mainType = data.Item1;
					ActiveState.TempShowCommand = this;
					this.showHideElementTypes(data.Item2);
				}
				else
				{
					this.Exit();
				}
			}
			else if (parameter is REMainType)
			{
				_mainType = (REMainType)parameter;
				ActiveState.TempShowCommand = this;
				this.showHideElementTypes(true);
			}
			else
			{
				throw new NotImplementedException();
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
		/// Example with RE main types A and B, showing A: RE types of B and every non-RE type are
		/// saved and hidden, while A's RE types keep their state. Hiding restores that set, then
		/// listeners get (_mainType, show) and a redraw is forced.
		/// </summary>
		private void showHideElementTypes(bool show)
		{
			foreach (ModelViewViewModel vm in PreWindowManager.Instance.Anchorables.OfType<ModelViewViewModel>())
			{
				vm.PreScene.Settings.ShowTemporarilyREType = show;
			}

			if (show)
			{
				foreach (REType et in DataCenter.Instance.ElementTypes.RETypes.Where(et => et.REMainType != _mainType))
				{
					et.SaveDrawableState();
					et.IsVisible = false;
				}
				foreach (ElementType et in DataCenter.Instance.ElementTypes.Where(et => et.ElementMainType != ElementMainType.REType))
				{
					et.SaveDrawableState();
					et.IsVisible = false;
				}
			}
			else
			{
				foreach (REType et in DataCenter.Instance.ElementTypes.RETypes.Where(et => et.REMainType != _mainType))
				{
					et.RestoreDrawableState();
				}
				foreach (ElementType et in DataCenter.Instance.ElementTypes.Where(et => et.ElementMainType != ElementMainType.REType))
				{
					et.RestoreDrawableState();
				}
			}

			this.ElementTypesShowRaised?.Invoke(_mainType, show);
			base.RaiseForceToRedraw(null);
			return;
		}
	}
}
