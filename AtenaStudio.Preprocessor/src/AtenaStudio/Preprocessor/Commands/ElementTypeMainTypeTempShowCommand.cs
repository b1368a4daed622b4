/*
 * Temporarily shows only the types of one ElementMainType in every model viewport, and the shown
 * main type can change while the command stays active. DoExecute works out whether this is the
 * first show of the session by comparing ActiveState.TempShowCommand with itself before
 * registering, then calls showHideElementTypes. Only the first show saves every type's drawing
 * state, and later shows reuse it. Exit clears all four viewport flags, restores every type and
 * clears the registration.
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
	public sealed class ElementTypeMainTypeTempShowCommand : InteractiveCommand
	{
		private static readonly ElementTypeMainTypeTempShowCommand _instance;

		ElementMainType _mainType;
		/// <summary>
		/// True when this command was not yet the active temp show. It decides whether a show saves
		/// every type or only reloads the new main type's types.
		/// </summary>
		bool _isFirstShow;

		static ElementTypeMainTypeTempShowCommand()
		{
			_instance = new ElementTypeMainTypeTempShowCommand();
		}

		public static ElementTypeMainTypeTempShowCommand Instance
		{
			get { return _instance; }
		}

		private ElementTypeMainTypeTempShowCommand() : base(string.Empty)
		{ }

		public event Action<ElementMainType, bool> ElementTypesShowRaised;


		/// <summary>
		/// Viewport redraws are held off for the span of the base start.
		/// </summary>
		protected override void StartCommand(object parameter)
		{
			ActiveState.CanRedrawViewports = false;

			base.StartCommand(parameter);

			ActiveState.CanRedrawViewports = true;
		}

		/// <summary>
		/// Both forms set _mainType before acting, so a (type, false) tuple also changes it before
		/// Exit. Example: show BEType, then pass REType. The second call finds itself already
		/// registered, so _isFirstShow is false and the states saved by the first show are kept.
		/// </summary>
		protected override void DoExecute(object parameter)
		{
			if (parameter is Tuple<ElementMainType, bool>)
			{
				var data = parameter as Tuple<ElementMainType, bool>;
				_isFirstShow = ActiveState.TempShowCommand != this;
				_mainType = data.Item1;
				if (data.Item2)
				{
					ActiveState.TempShowCommand = this;
					this.showHideElementTypes(data.Item2);
				}
				else
				{
					this.Exit();
				}
			}
			else if (parameter is ElementMainType)
			{
				_isFirstShow = ActiveState.TempShowCommand != this;
				_mainType = (ElementMainType)parameter;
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
			// A session may have shown several main types; each one's viewport flag is cleared.
			foreach (ModelViewViewModel vm in PreWindowManager.Instance.Anchorables.OfType<ModelViewViewModel>())
			{
				vm.PreScene.Settings.ShowTemporarilyBETypes = false;
				vm.PreScene.Settings.ShowTemporarilyREType = false;
				vm.PreScene.Settings.ShowTemporarilySpringTypes = false;
				vm.PreScene.Settings.ShowTemporarilyInterfaceTypes = false;
			}
			this.showHideElementTypes(false);
			ActiveState.TempShowCommand = null;
			base.Exit();
		}

		private void showHideElementTypes(bool show)
		{
			foreach (ModelViewViewModel vm in PreWindowManager.Instance.Anchorables.OfType<ModelViewViewModel>())
			{
				// Only the flag of the current main type is set. A main type outside the four
				// cases sets no flag, but its types are still handled below.
				switch (_mainType)
				{
					case ElementMainType.BEType:
						vm.PreScene.Settings.ShowTemporarilyBETypes = show;
						break;
					case ElementMainType.REType:
						vm.PreScene.Settings.ShowTemporarilyREType = show;
						break;
					case ElementMainType.SpringType:
						vm.PreScene.Settings.ShowTemporarilySpringTypes = show;
						break;
					case ElementMainType.InterfaceType:
						vm.PreScene.Settings.ShowTemporarilyInterfaceTypes = show;
						break;
					default:
						break;
				}
			}

			if (show)
			{
				// The first show of a session saves every type's drawing state; a later show
				// brings its own main type's types back to it and hides the others.
				foreach (ElementType et in DataCenter.Instance.ElementTypes)
				{
					// Example: after a BEType show has hidden the RE types, an REType show
					// restores each RE type to its first-show state and saves it again. It then
					// hides every other type, the BE types included.
					if (_isFirstShow) et.SaveDrawableState();
					else if (et.ElementMainType == _mainType) { et.RestoreDrawableState(); et.SaveDrawableState(); }
					if (et.ElementMainType != _mainType) et.IsVisible = false;
				}
			}
			else
			{
				// Every type is restored, which matches the first show saving every type.
				foreach (ElementType et in DataCenter.Instance.ElementTypes)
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
