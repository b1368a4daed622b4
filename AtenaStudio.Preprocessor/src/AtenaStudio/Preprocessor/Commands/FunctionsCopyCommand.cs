/*
 * Copies functions, either from a selection of project entities or from a replayed script line.
 * Each clone is added to the function collection and a script line is recorded for every copy. The
 * list path generates names, groups its script lines in one batch and registers the whole copy as
 * one undo step under the command's Stamp. The name-pair path recreates a recorded copy under its
 * recorded name. Undo and Redo pass the stamp back to the function collection.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using System;
using System.Linq;
using System.Collections.Generic;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class FunctionsCopyCommand : UndoableCommand, IScriptable
    {
        private static readonly FunctionsCopyCommand _instance;
        static FunctionsCopyCommand()
        {
            _instance = new FunctionsCopyCommand();
        }
        public static FunctionsCopyCommand Instance => _instance;

        private FunctionsCopyCommand()
            : base("Function(s) copied")
        {
        }

        protected override void DoExecute(object parameter)
        {
            if (parameter is List<IProjectEntity>)
            {
                // One copy is one history group, as it is one undo step.
                ScriptManager.Instance.ScriptHistory.BeginBatchScript();
                foreach (var entity in parameter as List<IProjectEntity>)
                {
                    // Clones are made without links and named from AmFunction.RootName. The name
                    // list is read again on each pass, after the previous copy's Add, so copies
                    // made in one run avoid each other's names.
                    var function = DataCenter.Instance.AmFunctions[entity.Id].CreateClone(CloneTypes.WithoutLinks);
                    var oldName = function.Name;
                    function.Name = NamesHelper.GetSuitableName(AmFunction.RootName, DataCenter.Instance.AmFunctions.Select(f => f.Name));
                    function.ValidateAllAndUpdateHasProperties();
                    DataCenter.Instance.AmFunctions.Add(function, true, Stamp);

                    string script = ToScript(new Tuple<string, string>(oldName, function.Name));
                    // Each line records the source name and the generated name, so replay
                    // recreates the same name instead of generating a new one.
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                }

                ScriptManager.Instance.ScriptHistory.EndBatchScript();
                // Sent once after the batch, matching the single undo step for all copies.
                SendUndoAdded(_instance);
            }
            else if (parameter is Tuple<string, string>)
            {
                Tuple<string, string> arguments = parameter as Tuple<string, string>;
                string oldName = arguments.Item1;
                string newName = arguments.Item2;

                AmFunction function = DataCenter.Instance.AmFunctions.FirstOrDefault(m => m.Name == oldName).CreateClone(CloneTypes.WithoutLinks);
                function.Name = newName;
                // The second argument is true only when a script execution stamp exists, and that
                // stamp is passed along for the add.
                DataCenter.Instance.AmFunctions.Add(function, ActiveState.StampOfScriptExecuteCommand != null, ActiveState.StampOfScriptExecuteCommand);

                string script = ToScript(new Tuple<string, string>(oldName, newName));
                ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Undo and Redo act by stamp alone, so one call covers every function added under that
        /// stamp.
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {
            DataCenter.Instance.AmFunctions.UndoCommand(stamp);
        }

        public override void Redo(CommandStamp stamp)
        {
            DataCenter.Instance.AmFunctions.RedoCommand(stamp);
        }

        public string ToScript(object parameter)
        {
            if(parameter is Tuple<string, string>)
            {
                Tuple<string, string> arguments = parameter as Tuple<string, string>;
                string args = ConvertHelper.ToStringSeparatedByComma(new object[] { arguments.Item1, arguments.Item2 }, new string[] { "name", "newName" });

                return ScriptManager.CreateScript(GetType().Name, args);
            }

            throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // The source must be found by name. An explicit new name is rejected with a message if
            // any function already has it, and a null new name is replaced by a generated one. The
            // tuple carries args[0] as given, not the found function's name.
            if (args.Length == 2)
            {
                AmFunction function;
                if (!FindHelper.TryFindEntity<AmFunction>(args[0].ToString(), DataCenter.Instance.AmFunctions, out function))
                {
                    return false;
                }

                string newName;
                if (args[1] != null)
                {
                    newName = args[1].ToString();

                    AmFunction existingFunction = DataCenter.Instance.AmFunctions.FirstOrDefault(m => m.Name == newName);
                    if (existingFunction != null)
                    {
                        Messaging.RegularMessages.ErrorNameAlreadyExists(newName, existingFunction.Id);
                        return false;
                    }
                }
                else
                {
                    newName = NamesHelper.GetSuitableName(AmFunction.RootName, DataCenter.Instance.AmFunctions.Select(b => b.Name));
                }

                result = new Tuple<string, string>(args[0].ToString(), newName);
                return true;
            }

            result = null;
            return false;
        }
    }
}
