/*
 * Temporarily shows only the spring element types of one spring main type by hiding every other
 * element type, then puts them back. DoExecute starts the display from a SpringMainType, or from a
 * (type, true) tuple; a (type, false) tuple exits instead. While the display is active the command
 * is registered as ActiveState.TempShowCommand. Exit and Escape both undo the display through the
 * same helper that set it up. Each change sets a flag on every open model view, raises
 * ElementTypesShowRaised and requests a redraw.
 */
namespace AtenaStudio.Preprocessor.Commands
{
    using AtenaStudio.Preprocessor.Collections;
    using AtenaStudio.Preprocessor.Data.ElementTypes;
    using AtenaStudio.Preprocessor.Data.Storage;
    using AtenaStudio.Preprocessor.Messaging;
    using AtenaStudio.Preprocessor.Settings;
    using AtenaStudio.Preprocessor.UserInterface;
    using AtenaStudio.Preprocessor.ViewModel;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public sealed class SpringTypeMainTypeTempShowCommand : InteractiveCommand
    {
        private static readonly SpringTypeMainTypeTempShowCommand _instance;
        /// <summary>
        /// The main type whose springs stay visible. The restore pass filters on it again, so it
        /// must still hold the value used when showing.
        /// </summary>
        private SpringMainType _mainType;

        static SpringTypeMainTypeTempShowCommand()
        {
            _instance = new SpringTypeMainTypeTempShowCommand();
        }

        private SpringTypeMainTypeTempShowCommand()
            : base(string.Empty)
        {
        }

        public event Action<SpringMainType, bool> ElementTypesShowRaised;

        public static SpringTypeMainTypeTempShowCommand Instance
        {
            get
            {
                return _instance;
            }
        }

        protected override void StartCommand(object parameter)
        {
            // Viewport redraws are turned off while the base start runs, then turned back on.
            ActiveState.CanRedrawViewports = false;
            base.StartCommand(parameter);
            ActiveState.CanRedrawViewports = true;
        }

        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<SpringMainType, bool>)
            {
                Tuple<SpringMainType, bool> param = parameter as Tuple<SpringMainType, bool>;

                if (param.Item2)
                {
                    _mainType = param.Item1;
                    // Registering as TempShowCommand marks this command as the active temporary
                    // display. Exit clears it again.
                    ActiveState.TempShowCommand = this;
                    showHideElementTypes(param.Item2);
                }
                else
                {
                    Exit();
                }
            }
            else if (parameter is SpringMainType)
            {
                _mainType = (SpringMainType)parameter;
                ActiveState.TempShowCommand = this;
                showHideElementTypes(true);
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
            Exit();
        }

        public override void Exit()
        {
            // State is restored before the command is unregistered and before the base exit runs.
            showHideElementTypes(false);
            ActiveState.TempShowCommand = null;
            base.Exit();
        }

        private void showHideElementTypes(bool show)
        {
            // Only anchorable panes that are model views get the ShowTemporarilySpringTypes flag.
            IEnumerable<ModelViewViewModel> models = PreWindowManager.Instance.Anchorables.OfType<ModelViewViewModel>();
            foreach (ModelViewViewModel model in models)
            {
                model.PreScene.Settings.ShowTemporarilySpringTypes = show;
            }

            if (show)
            {
                foreach (SpringType springType in DataCenter.Instance.ElementTypes.SpringTypes.Where(et => et.SpringMainType != _mainType))
                {
                    // The current drawable state is saved before IsVisible is cleared, so
                    // RestoreDrawableState in the else branch can bring it back. Restoring without
                    // a save first would have nothing from this command to return to.
                    springType.SaveDrawableState();
                    springType.IsVisible = false;
                }

                // Spring element types are left to the loop above both when hiding and when
                // restoring.
                foreach (ElementType elementType in DataCenter.Instance.ElementTypes.Where(et => et.ElementMainType != ElementMainType.SpringType))
                {
                    elementType.SaveDrawableState();
                    elementType.IsVisible = false;
                }
            }
            else
            {
                foreach (SpringType springType in DataCenter.Instance.ElementTypes.SpringTypes.Where(et => et.SpringMainType != _mainType))
                {
                    // The restore uses the same filters as the show pass, so it touches exactly
                    // the types that were hidden.
                    springType.RestoreDrawableState();
                }

                foreach (ElementType elementType in DataCenter.Instance.ElementTypes.Where(et => et.ElementMainType != ElementMainType.SpringType))
                {
                    elementType.RestoreDrawableState();
                }
            }

            // Listeners get the main type and the new state before the redraw is requested.
            ElementTypesShowRaised?.Invoke(_mainType, show);
            RaiseForceToRedraw(System.EventArgs.Empty);
        }
    }
}
