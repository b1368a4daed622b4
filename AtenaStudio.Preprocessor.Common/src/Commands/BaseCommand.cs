/*
 * Base for every command exposed through WPF's ICommand. Execute always runs StartCommand, the
 * derived DoExecute and EndCommand in that order. StartCommand exits any other active view or
 * interactive command, remembers the command and parameter that were executing in ActiveState, and
 * installs itself there; EndCommand puts the remembered pair back, so a command run from inside
 * another hands control back to it. The constructor ties each instance to a number looked up by
 * its runtime type name, and re-raises CanExecuteChanged when the data center lock flips, because
 * CanExecute reads that lock. Static events let commands broadcast requests such as unselecting or
 * redrawing to whoever listens.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Helpers;
using System.Windows;
using System.Security.Cryptography;
using AtenaStudio.Preprocessor.Interfaces;

namespace AtenaStudio.Preprocessor.Commands
{
    public abstract class BaseCommand : ICommand
    {
        protected bool _isBreakable;
        protected string _name;
        protected int _number;
        /// <summary>
        /// Text prefixes for shortcut modifiers, shared by all commands; combinations not listed,
        /// such as Shift alone, have no entry.
        /// </summary>
        protected static Dictionary<ModifierKeys, string> _modifierText = new Dictionary<ModifierKeys, string>()
        {
            {ModifierKeys.None, ""},
            {ModifierKeys.Control, "Ctrl+"},
            {ModifierKeys.Alt, "Alt+"},
            {ModifierKeys.Control | ModifierKeys.Shift, "Ctrl+Shift+"},
            {ModifierKeys.Alt | ModifierKeys.Control, "Ctrl+Alt+"},
            {ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift, "Ctrl+Shift+Alt+"},
            {ModifierKeys.Windows, "Win+"},
        };

        /// <summary>
        /// Saved from ActiveState by StartCommand and restored by EndCommand, held per instance.
        /// </summary>
        protected BaseCommand _lastCommand;
        protected object _lastCommandParameter;

        protected BaseCommand()
        {
            // The key is the concrete derived type's name, not BaseCommand.
            _name = this.GetType().Name;
            try
            {
                // A type name missing from CommandNumbers.Dictionary makes the indexer throw. The
                // catch then reports it through ExceptionsHelper, _number keeps 0, and the
                // lock-change subscription on the next line is skipped.
                _number = CommandNumbers.Dictionary[_name];
                ActiveState.DataCenterLockedChanged += ActiveState_DataCenterLockedChanged;
            }
            catch
            {
                ExceptionsHelper.CommandNumberNotSet(_name);
            }
        }

        #region Static Methods and Properties

        #region Command events
        public static event EventHandler ForceToRedraw;
        protected void RaiseForceToRedraw(EventArgs e = null)
        {
            if (ForceToRedraw != null)
            {
                ForceToRedraw(this, e);
            }
        }

        public static event Action<IPreprocessorCollection[]> UnmarkedAll;
        /// <summary>
        /// Handlers receive the collections passed as except; called with no arguments, they get an
        /// empty array.
        /// </summary>
        protected void RaiseUnmarkedAll(params IPreprocessorCollection[] except)
        {
            if (UnmarkedAll != null)
            {
                UnmarkedAll(except);
            }
        }

        //Unfocuses every collection
        public static event EventHandler UnfocusAll;
        protected void RaiseUnfocusAll(EventArgs e = null)
        {
            if (UnfocusAll != null)
            {
                UnfocusAll(this, e);
            }
        }

        public static event Action<IPreprocessorCollection[]> UnselectAll;
        protected void RaiseUnselectAll(params IPreprocessorCollection[] except)
        {
            if (UnselectAll != null)
            {
                UnselectAll(except);
            }
        }

        public static event EventHandler UnhighlightAll;
        protected void RaiseUnhighlightAll(EventArgs e = null)
        {
            if (UnhighlightAll != null)
            {
                UnhighlightAll(this, e);
            }
        }
        #endregion        
        #endregion

        #region Properties
        public bool IsBreakable
        {
            get { return _isBreakable; }
        }

        public string Name
        {
            get { return _name; }
        }

        public int Number
        {
            get { return _number; }
        }

        /// <summary>
        /// Calls CanExecute with a null parameter, so a derived CanExecute override also decides
        /// this value.
        /// </summary>
        protected virtual bool DirectlyExecutable
        {
            get { return CanExecute(null); }
        }

        /// <summary>
        /// Reset to null by each StartCommand; derived commands set it through the protected
        /// setter.
        /// </summary>
        public Boolean? ExecuteSuccess
        {
            get;
            protected set;
        }
        #endregion

        public virtual void Execute(object parameter)
        {            
            // StartCommand must run first, because it records the previous executing command that
            // EndCommand restores.
            StartCommand(parameter);
            DoExecute(parameter);
            EndCommand();
        }

        protected virtual void StartCommand(object parameter)
        {
            if (ActiveState.ActiveViewCommand != null)
            {
                ViewCommand viewCommand = this as ViewCommand;
                // Only the same active view command survives a restart; any other command, view or
                // not, exits the active one first.
                if (viewCommand == null || viewCommand != ActiveState.ActiveViewCommand)
                {
                    ActiveState.ActiveViewCommand.Exit();
                }
            }

            if (ActiveState.ActiveInteractiveCommand != null)
            {
                InteractiveCommand interactiveCommand = this as InteractiveCommand;
                if (interactiveCommand == null || interactiveCommand != ActiveState.ActiveInteractiveCommand)
                {
                    ActiveState.ActiveInteractiveCommand.Exit();
                }
            }

            // Read before overwriting, so nested Execute calls unwind like a stack.
            _lastCommand = ActiveState.ExecutingCommand;
            _lastCommandParameter = ActiveState.ExecutingCommandParameter;

            ActiveState.ExecutingCommand = this;
            ActiveState.ExecutingCommandParameter = parameter;
            ActiveState.CommandBreak = false;
            ActiveState.DrawHighlightedRBO = false;
            ExecuteSuccess = null;

            // Maintenance features are loaded only outside scripting and never for view commands.
            if (!ActiveState.Scripting && !(this is ViewCommand))
            {
                HaspHelper.LoadMaintenanceFeatures();
            }
        }

        protected virtual void EndCommand()
        {
            ActiveState.ExecutingCommand = _lastCommand;
            ActiveState.ExecutingCommandParameter = _lastCommandParameter;
            ActiveState.CommandBreak = false;
        }

        protected abstract void DoExecute(object parameter);

        #region ICommand Members
        public virtual bool CanExecute(object parameter)
        {
            // Every command is disabled while the data center is locked, unless a derived class
            // overrides this.
            return !ActiveState.DataCenterLocked;
        }

        public event EventHandler CanExecuteChanged;
        public void RaiseCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, new EventArgs());
            }
        }
        #endregion

        protected virtual void processScript<T>(T parameter)
        {
            
        }

        public static event Action<string> PromptWasChanged;
        protected void ShowPrompt(string prompt)
        {
            if(PromptWasChanged != null)
            {
                PromptWasChanged(prompt);
            }
        }

        /// <summary>
        /// Subscribed in the constructor only when the command number was found.
        /// </summary>
        void ActiveState_DataCenterLockedChanged()
        {
            RaiseCanExecuteChanged();
        }
    }
}
