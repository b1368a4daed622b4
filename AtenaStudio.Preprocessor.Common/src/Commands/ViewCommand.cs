/*
 * A base for view commands. Starting one registers it as ActiveState.ActiveViewCommand, and Exit
 * clears that slot; EndCommand does nothing. ShowPrompt sends the subclass-set _prompt to the
 * message center. ViewCommandEventArgs carries a viewport number for view-command events.
 */
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;

namespace AtenaStudio.Preprocessor.Commands
{
    public abstract class ViewCommand : BaseCommand
    {
        /// <summary>
        /// Set by subclasses; ShowPrompt passes it unchanged as the command message.
        /// </summary>
        protected string _prompt;

        protected ViewCommand() { }

        protected override void StartCommand(object param)
        {
            RegisterCommand();
        }

        protected override void EndCommand()
        {
        }

        protected virtual void RegisterCommand()
        {
            // ActiveState holds one view command, so registering replaces any earlier one.
            ActiveState.ActiveViewCommand = this;
        }

        protected virtual void UnregisterCommand()
        {
            // Sets the slot to null without checking which command holds it.
            ActiveState.ActiveViewCommand = null;
        }

        public virtual void Exit()
        {
            UnregisterCommand();
        }

        protected void ShowPrompt()
        {
            MessageCenter.Instance.CommandMessage(_prompt, null, false, null);
        }
    }

    public sealed class ViewCommandEventArgs : EventArgs
    {
        public int ViewportNumber { get; private set; }

        public ViewCommandEventArgs(int viewportNumber)
        {
            ViewportNumber = viewportNumber;
        }
    }
}
