/*
 * Temporarily limits every model viewport to the BE types of one BE main type, then puts back the
 * earlier drawing state. DoExecute records the main type, registers the shared instance as
 * ActiveState.TempShowCommand and calls showHideElementTypes(true), which saves and hides every
 * other type. Exit, and so Escape, calls it with false to restore that same set, clears the
 * registration and then runs the base exit.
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
	public sealed class BETypeMainTypeTempShowCommand : InteractiveCommand
	{
		/// <summary>
		/// The only instance, made by the static constructor. Because the constructor is private,
		/// _mainType lives in this one object between a show and its Exit.
		/// </summary>
		private static readonly BETypeMainTypeTempShowCommand _instance;

		/// <summary>
		/// Main type of the last show. Exit filters with it again, so the restore walks the same
		/// types the show saved.
		/// </summary>
		BEMainType _mainType;

		static BETypeMainTypeTempShowCommand()
		{
			_instance = new BETypeMainTypeTempShowCommand();
		}

		public static BETypeMainTypeTempShowCommand Instance
		{
			get { return _instance; }
		}

		private BETypeMainTypeTempShowCommand() : base(string.Empty)
		{ }

		public event Action<BEMainType, bool> ElementTypesShowRaised;


		/// <summary>
		/// Viewport redraws stay off while the base start runs. Nothing resets the flag if the base
		/// start throws.
		/// </summary>
		protected override void StartCommand(object parameter)
		{
			ActiveState.CanRedrawViewports = false;

			base.StartCommand(parameter);

			ActiveState.CanRedrawViewports = true;
		}

		/// <summary>
		/// A (mainType, true) tuple or a bare BEMainType shows that main type. A (mainType, false)
		/// tuple exits without changing _mainType, and any other parameter does nothing.
		/// </summary>
		protected override void DoExecute(object parameter)
		{
			if (parameter is Tuple<BEMainType, bool>)
			{
				var data = parameter as Tuple<BEMainType, bool>;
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
			else if (parameter is BEMainType)
			{
				_mainType = (BEMainType)parameter;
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
		/// Example with BE main types A and B, showing A: BE types of B and all non-BE types are
		/// saved and hidden, while A's BE types keep their state. Hiding restores that same set,
		/// then listeners get (_mainType, show) and a redraw is forced.
		/// </summary>
		private void showHideElementTypes(bool show)
		{
			foreach (ModelViewViewModel vm in PreWindowManager.Instance.Anchorables.OfType<ModelViewViewModel>())
			{
				vm.PreScene.Settings.ShowTemporarilyBETypes = show;
			}

			if (show)
			{
				foreach (BEType et in DataCenter.Instance.ElementTypes.BETypes.Where(et => et.BEMainType != _mainType))
				{
					et.SaveDrawableState();
					et.IsVisible = false;
				}
				foreach (ElementType et in DataCenter.Instance.ElementTypes.Where(et => et.ElementMainType != ElementMainType.BEType))
				{
					et.SaveDrawableState();
					et.IsVisible = false;
				}
			}
			else
			{
				foreach (BEType et in DataCenter.Instance.ElementTypes.BETypes.Where(et => et.BEMainType != _mainType))
				{
					et.RestoreDrawableState();
				}
				foreach (ElementType et in DataCenter.Instance.ElementTypes.Where(et => et.ElementMainType != ElementMainType.BEType))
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
