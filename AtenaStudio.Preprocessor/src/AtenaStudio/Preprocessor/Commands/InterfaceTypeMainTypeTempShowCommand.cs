/*
 * Temporarily limits every model viewport to the interface types of one InterfaceMainType, then
 * restores what was hidden. DoExecute stores the main type, registers this shared instance as
 * ActiveState.TempShowCommand and calls showHideElementTypes(true). That call saves and hides the
 * interface types of other main types and all non-interface types. Exit and Escape call it with
 * false, clear the registration and run the base exit.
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
	public sealed class InterfaceTypeMainTypeTempShowCommand : InteractiveCommand
	{
		private static readonly InterfaceTypeMainTypeTempShowCommand _instance;

		/// <summary>
		/// Main type of the last show. Exit filters with it again, so it must stay unchanged
		/// between a show and its Exit for the restore to match the save.
		/// </summary>
		InterfaceMainType _mainType;

		static InterfaceTypeMainTypeTempShowCommand()
		{
			_instance = new InterfaceTypeMainTypeTempShowCommand();
		}

		public static InterfaceTypeMainTypeTempShowCommand Instance
		{
			get { return _instance; }
		}

		private InterfaceTypeMainTypeTempShowCommand() : base(string.Empty)
		{ }

		public event Action<InterfaceMainType, bool> ElementTypesShowRaised;


		/// <summary>
		/// Viewport redraws are off while the base start runs. They stay off if that start throws.
		/// </summary>
		protected override void StartCommand(object parameter)
		{
			ActiveState.CanRedrawViewports = false;

			base.StartCommand(parameter);

			ActiveState.CanRedrawViewports = true;
		}

		/// <summary>
		/// A (mainType, true) tuple or a bare InterfaceMainType shows that main type. A (mainType,
		/// false) tuple exits and keeps the stored _mainType, so the restore covers what was
		/// hidden.
		/// </summary>
		protected override void DoExecute(object parameter)
		{
			if (parameter is Tuple<InterfaceMainType, bool>)
			{
				Tuple<InterfaceMainType, bool> data = parameter as Tuple<InterfaceMainType, bool>;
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
			else if (parameter is InterfaceMainType)
			{
				_mainType = (InterfaceMainType)parameter;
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
		/// Example with interface main types A and B, showing A: interface types of B and every
		/// non-interface type are saved and hidden, while A's types are left as they were. Hiding
		/// restores exactly that set, then listeners get (_mainType, show) and a redraw is forced.
		/// </summary>
		private void showHideElementTypes(bool show)
		{
			foreach (ModelViewViewModel vm in PreWindowManager.Instance.Anchorables.OfType<ModelViewViewModel>())
			{
				vm.PreScene.Settings.ShowTemporarilyInterfaceTypes = show;
			}

			if (show)
			{
				foreach (InterfaceType et in DataCenter.Instance.ElementTypes.InterfaceTypes.Where(et => et.InterfaceMainType != _mainType))
				{
					et.SaveDrawableState();
					et.IsVisible = false;
				}
				foreach (ElementType et in DataCenter.Instance.ElementTypes.Where(et => et.ElementMainType != ElementMainType.InterfaceType))
				{
					et.SaveDrawableState();
					et.IsVisible = false;
				}
			}
			else
			{
				foreach (InterfaceType et in DataCenter.Instance.ElementTypes.InterfaceTypes.Where(et => et.InterfaceMainType != _mainType))
				{
					et.RestoreDrawableState();
				}
				foreach (ElementType et in DataCenter.Instance.ElementTypes.Where(et => et.ElementMainType != ElementMainType.InterfaceType))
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
