/*
 * Stores a free-text comment as a line in the script history, prefixing it with "#" through
 * ToScript before AddScript records it. A single shared instance is created once in the static
 * constructor, and the private constructor stops any other copy. Script parsing returns the single
 * argument unchanged as text, so a replayed line yields the same string that DoExecute expects.
 */
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Data.Scripting;
using System;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class CommentToScriptHistoryAddCommand : BaseCommand, IScriptable
    {
        #region Singleton implementation
        /// <summary>
        /// The one shared instance; every caller reaches the command through Instance.
        /// </summary>
        private static readonly CommentToScriptHistoryAddCommand _instance;
        static CommentToScriptHistoryAddCommand()
        {
            _instance = new CommentToScriptHistoryAddCommand();
        }
        public static CommentToScriptHistoryAddCommand Instance
        {
            get
            {
                return _instance;
            }
        }

        private CommentToScriptHistoryAddCommand() { }
        #endregion
        protected override void DoExecute(object parameter)
        {
            // Any parameter that is not a string is ignored without error, unlike ToScript, which
            // throws.
            if (parameter is string)
            {
                string resultScript;
                
                resultScript = ToScript(parameter.ToString());
                ScriptManager.Instance.ScriptHistory.AddScript(resultScript, true, true);
            }
        }

        #region IScriptable

        public string ToScript(object parameter)
        {
            if (parameter is string)
            {
                // The comment text becomes a script line by prefixing "#", e.g. "check mesh"
                // becomes "#check mesh".
                return string.Format("#{0}", parameter.ToString());
            }
            else
                throw new ArgumentException("Unsupported parameter type.", nameof(parameter));
        }

        public bool TryParseScript(object[] args, out object result)
        {
            // Only a call with exactly one argument parses; any other count sets result to null
            // and fails.
            if (args.Length == 1)
            {
                result = args[0].ToString();
                return true;
            }
            else
            {
                result = null;
                return false;
            }
        }
        #endregion
    }
}
