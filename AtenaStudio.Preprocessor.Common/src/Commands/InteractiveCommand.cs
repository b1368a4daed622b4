/*
 * Base for undoable commands that stay active while the user interacts. StartCommand first lets
 * BaseCommand exit any other active interactive command, then registers this one as
 * ActiveState.ActiveInteractiveCommand. Exit clears the selection predicate, cursor interaction
 * and templated object, unregisters and, outside scripting, raises WasExited. Static events report
 * selection, apply, escape and update steps to listeners, and the empty virtual hooks let each
 * derived command handle only the keys, clicks, selection changes or command-line text it needs.
 */
using System;
using System.Linq;
using System.Windows.Input;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands
{
    public abstract class InteractiveCommand : UndoableCommand
    {
        public bool DontReactOnSelectionChange = false;
        public bool IsSelectingCoordinates = false;

        /// <summary>
        /// Backing fields for StartInformation and EndInformation; they stay null unless a derived
        /// command assigns them.
        /// </summary>
        protected String _startInformation;
        protected String _endInformation;

        public InteractiveCommand(String undoRedoText)
            : base(undoRedoText)
        {
        }

        #region Static Methods and Properties
        #region Command events
        public static event EventHandler GeometrySelectingWasStarted;
        protected void RaiseGeometrySelectingWasStarted(EventArgs e = null)
        {
            if (GeometrySelectingWasStarted != null)
            {
                GeometrySelectingWasStarted(this, e);
            }
        }

        public static event EventHandler GeometrySelectionWasChanged;
        /// <summary>
        /// Public, unlike the other raisers, so code outside the command can report a selection
        /// change with this command as sender.
        /// </summary>
        public void RaiseGeometrySelectionWasChanged(EventArgs e = null)
        {
            if (GeometrySelectionWasChanged != null)
            {
                GeometrySelectionWasChanged(this, e);
            }
        }

        public static event EventHandler WasExited;
        protected void RaiseWasExited(EventArgs e = null)
        {
            if (WasExited != null)
            {
                WasExited(this, e);
            }
        }

        public static event EventHandler WasApplied;
        protected void RaiseWasApplied(EventArgs e = null)
        {
            if (WasApplied != null)
            {
                WasApplied(this, e);
            }
        }

        public static event EventHandler WasEscaped;
        protected void RaiseWasEscaped(EventArgs e = null)
        {
            if (WasEscaped != null)
            {
                WasEscaped(this, e);
            }
        }

        public static event EventHandler WasUpdated;
        protected void RaiseWasUpdated(EventArgs e = null)
        {
            if (WasUpdated != null)
            {
                WasUpdated(this, e);
            }
        }
        #endregion

        #endregion

        #region Registration methods
        protected virtual void RegisterCommand()
        {
            ActiveState.ActiveInteractiveCommand = this;
        }

        /// <summary>
        /// Clears the slot whatever command currently holds it.
        /// </summary>
        protected virtual void UnregisterComand()
        {
            ActiveState.ActiveInteractiveCommand = null;
        }
        #endregion

        #region Properties
        //Set by command if command should be able to display custom text or something
        public string StartInformation
        {
            get { return _startInformation; }
        }

        public string EndInformation
        {
            get { return _endInformation; }
        }
        #endregion

        #region Overrides
        protected override void StartCommand(object parameter)
        {
            base.StartCommand(parameter);
            // Registration follows base.StartCommand so the previous interactive command is exited
            // before this one takes its place. In the reverse order this command would already be
            // the active one, the base check would match it, and the previous command would never
            // be exited.
            RegisterCommand();
        }
        #endregion

        #region Virtual Methods

        public virtual void Apply()
        {
        }

        public virtual void Escape()
        {
        }

        //Exists the command. You should call it e.g. from Apply and Escape method 
        public virtual void Exit()
        {
            // Resets every interaction setting a derived command may have put into ActiveState, so
            // the next command does not inherit them.
            ActiveState.SelectPredicate = null;
            ActiveState.CursorInteracting = false;
            ActiveState.TemplatedObject = null;
            // A point pick still on at exit ends with the command, so its next start follows the
            // cursor again.
            IsSelectingCoordinates = false;
            UnregisterComand();

            // Scripted runs exit silently, so listeners hear of exits only during interactive use.
            if (!ActiveState.Scripting)
            {
                RaiseWasExited(null);
            }
        }

        //Virtual method replaces abstract one for better portability
        public virtual void OnKeyDown(Key key)
        {
        }

        //Virtual method replaces abstract one for better portability
        public virtual void OnKeyUp(Key key)
        {
        }

        //Virtual method replaces abstract one for better portability
        public virtual void ReactOnSelectionChange()
        {
        }

        protected virtual void processCommandLine(String text)
        {
        }

        protected virtual void processMouseClick()
        {
        }

        protected virtual void startInteraction()
        {
            // Exit sets this back to false.
            ActiveState.CursorInteracting = true;
        }
        #endregion
    }
}
