/*
 * Creates a global parameter from one of three input shapes: a plain string, a scripted
 * Tuple<bool, string>, or a name and expression pair. Each shape is rejected if the name already
 * exists; otherwise it is added to DataCenter's global parameter collection under a command stamp
 * and recorded in the script history. Undo and Redo pass that same collection, with a stamp, to
 * the base class helpers. ToScript writes the equation text as the single script argument, and
 * TryParseScript turns a single argument into the Tuple<bool, string> form that DoExecute accepts.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Tools;
using AtenaStudio.Preprocessor.GlobalParameters;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class GlobalParameterCreateCommand : UndoableCommand, IScriptable
    {
        /// <summary>
        /// The one shared instance, built by the static constructor; the private constructor stops
        /// other code from creating more.
        /// </summary>
        private static readonly GlobalParameterCreateCommand _instance;
        static GlobalParameterCreateCommand()
        {
            _instance = new GlobalParameterCreateCommand();
        }

        public static GlobalParameterCreateCommand Instance { get { return _instance; } }

        private GlobalParameterCreateCommand() : base("Global parameter created")
        {
        }

        protected override void StartCommand(object parameter)
        {
            // Each start builds a new stamp from the base class's _number. The string and
            // expression branches pass this stamp to the parser and to Add.
            Stamp = new CommandStamp(_number);
        }

        protected override void EndCommand() { }
        
        protected override void DoExecute(object parameter)
        {
            if (parameter is string)
            {
                string parameterString = parameter.ToString();

                // Parse errors are shown through MLCenter, and nothing is added when parsing
                // fails.
                if (EntityParserHelper.TryParseGlobalParameter(parameterString, true, Stamp, out GlobalParameter parameterResult, MessageDisplayType.MLCenter))
                {
                    if (DataCenter.Instance.GlobalParameters.ExistsParameterName(parameterResult.Name))
                    {
                        MessageCenter.Instance.ErrorMessage(string.Format("Global parameter \"{0}\" already exists.", parameterResult.Name));
                    }
                    else
                    {
                        // Add returns a count, and only a positive result leads to the script
                        // entry, the undo notification and the success message.
                        if (DataCenter.Instance.GlobalParameters.Add(parameterResult, true, Stamp) > 0)
                        {
                            string script = ToScript(parameterResult);
                            Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(script, true);
                            SendUndoAdded(this);
                            RegularMessages.SuccEntityWasAdded(parameterResult.CmdString());
                        }
                    }
                }
            }
            else if (parameter is Tuple<bool, string>)
            {
                // The scripted path ignores Item1 and tags the parameter with ActiveState's script
                // stamp instead of this command's own Stamp. Unlike the other branches, it sends
                // no undo notification and no success message.
                if (EntityParserHelper.TryParseGlobalParameter((parameter as Tuple<bool, string>).Item2.ToString(), true, ActiveState.StampOfScriptExecuteCommand, out GlobalParameter parameterResult, MessageDisplayType.MLCenter))
                {
                    // FirstOrDefault is used instead of ExistsParameterName so the error can
                    // report the Id of the existing parameter.
                    var parameterExists = DataCenter.Instance.GlobalParameters.FirstOrDefault(g => g.Name == parameterResult.Name);

                    if (parameterExists != null)
                    {
                        RegularMessages.ErrorNameAlreadyExists(parameterResult.Name, parameterExists.Id, MessageDisplayType.MLCenter);
                    }
                    else
                    {
                        // The second argument is true only when a script stamp is present.
                        if (DataCenter.Instance.GlobalParameters.Add(parameterResult, ActiveState.StampOfScriptExecuteCommand != null, ActiveState.StampOfScriptExecuteCommand) > 0)
                        {
                            string script = ToScript(parameterResult);
                            Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(script, true);
                        }
                    }
                }
            }
            else if (parameter is Tuple<string, ExpressionObject>)
            {
                Tuple<string, ExpressionObject> tuple = parameter as Tuple<string, ExpressionObject>;
                // The name and expression become a GlobalParameter directly, with no text parsing.
                GlobalParameter parameterResult = new GlobalParameter(tuple.Item1, tuple.Item2, null, true, Stamp);

                // An invalid parameter is dropped without any message.
                if (parameterResult.IsValid)
                {
                    if (DataCenter.Instance.GlobalParameters.ExistsParameterName(parameterResult.Name))
                    {
                        MessageCenter.Instance.ErrorMessage(string.Format("Global parameter \"{0}\" already exists.", parameterResult.Name));
                    }
                    else
                    {
                        if (DataCenter.Instance.GlobalParameters.Add(parameterResult, true, Stamp) > 0)
                        {
                            string script = ToScript(parameterResult);
                            Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(script, true);
                            SendUndoAdded(this);
                            RegularMessages.SuccEntityWasAdded(parameterResult.CmdString());
                            // This is the only branch that flags the project as needing to be
                            // saved.
                            PreProject.Instance.NeedToSave = true;
                        }
                    }
                }
            }
            else
            {
                // Any other parameter type, including null, ends up here.
                throw new NotImplementedException();
            }
            
        }

        public override void Undo(CommandStamp stamp)
        {
            UndoAndLink(stamp, DataCenter.Instance.GlobalParameters);
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.GlobalParameters);
        }

        public string ToScript(object parameter)
        {
            if (parameter is GlobalParameter)
            {
                GlobalParameter gp = parameter as GlobalParameter;

                // For example, an equation text E produces one argument named "equation" whose
                // value is E.
                string args = ConvertHelper.ToStringSeparatedByComma(new object[] { gp.EquationText }, new string[] { "equation" });

                // The class name is used as the script command name, with an empty third argument.
                return Data.Scripting.ScriptManager.CreateScript(GetType().Name, args, "");
            }

            throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // A script with exactly one argument is accepted; its value is converted to text and
            // paired with true. Any other count gives false and leaves result null.
            if (args.Length == 1)
            {
                result = new Tuple<bool, string>(true, args[0].ToString());
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
