/*
 * Copies construction processes, either for a selection of project entities or for a replayed
 * script line that names the source and the name of the copy. Each copy clones the source without
 * links, renames it, appends a script line pairing source and copy names to the script history,
 * and adds the clone to the construction process collection under a command stamp, which Undo and
 * Redo then use. ToScript and TryParseScript form a round trip: ToScript writes a "name"/"newName"
 * pair, and TryParseScript turns two script arguments back into the tuple that DoExecute's script
 * branch expects.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class ConstructionProcessCopyCommand : UndoableCommand, IScriptable
    {
        /// <summary>
        /// Sole instance, created once by the static constructor; the private constructor keeps
        /// others from being made.
        /// </summary>
        private static readonly ConstructionProcessCopyCommand _instance;

        static ConstructionProcessCopyCommand()
        {
            _instance = new ConstructionProcessCopyCommand();
        }

        public static ConstructionProcessCopyCommand Instance
        {
            get { return _instance; }
        }

        private ConstructionProcessCopyCommand()
            : base("Construction process copy")
        {
        }

        protected override void DoExecute(object parameter)
        {
            // Selection branch: each entity's Id is used as the key into the construction process
            // collection.
            if (parameter is List<IProjectEntity>)
            {
                // One copy is one history group, as it is one undo step.
                ScriptManager.Instance.ScriptHistory.BeginBatchScript();
                foreach (var item in parameter as List<IProjectEntity>)
                {
                    AmConstructionProcess constructionProcess = DataCenter.Instance.AmConstructionProcesses[item.Id];
                    // The clone added at the end of the previous iteration is already in the
                    // collection, so its name is among the names passed here.
                    string cpName = NamesHelper.GetSuitableName(AtenaStudio.Localization.Analysis.ConstructionProcess, DataCenter.Instance.AmConstructionProcesses.Select(lc => lc.Name));
                    AmConstructionProcess constructionProcessClone = constructionProcess.CreateClone(CloneTypes.WithoutLinks);
                    constructionProcessClone.Name = cpName;
                    constructionProcessClone.ValidateAllAndUpdateHasProperties();

                    // The script stores the generated name, so a replay recreates the copy under
                    // the same name rather than deriving a new one.
                    string script = ToScript(new Tuple<string, string>(constructionProcess.Name, constructionProcessClone.Name));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // Recorded under this command's Stamp, which Undo and Redo later use to remove
                    // or restore the clone.
                    DataCenter.Instance.AmConstructionProcesses.Add(constructionProcessClone, true, Stamp);
                }
                ScriptManager.Instance.ScriptHistory.EndBatchScript();
                // Called once, after the loop and after the history batch is closed.
                SendUndoAdded(_instance);
            }
            else if (parameter is Tuple<string, string>)
            {
                // Item1 is the source name and Item2 the name the copy takes, as built by
                // TryParseScript.
                Tuple<string, string> tuple = parameter as Tuple<string, string>;
                string cpName = tuple.Item1;
                string newName = tuple.Item2;

                // Relies on TryParseScript having already found a process with this name.
                AmConstructionProcess constructionProcess = DataCenter.Instance.AmConstructionProcesses.FirstOrDefault(m => m.Name == cpName);
                AmConstructionProcess constructionProcessClone = constructionProcess.CreateClone(CloneTypes.WithoutLinks);
                constructionProcessClone.Name = newName;

                string script = ToScript(new Tuple<string, string>(constructionProcess.Name, constructionProcessClone.Name));
                ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                // The flag is true exactly when a script execution stamp is set, and that stamp is
                // the one recorded with the addition.
                DataCenter.Instance.AmConstructionProcesses.Add(constructionProcessClone, Settings.ActiveState.StampOfScriptExecuteCommand != null, Settings.ActiveState.StampOfScriptExecuteCommand);
            }
            else
            {
                // Any other parameter type is rejected.
                throw new NotImplementedException();
            }
        }

        public override void Undo(CommandStamp stamp)
        {
            // Only the construction process collection is reverted, as it is the only collection
            // this command changes.
            UndoAndLink(stamp,
                DataCenter.Instance.AmConstructionProcesses);
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp,
                DataCenter.Instance.AmConstructionProcesses);
        }

        public string ToScript(object parameter)
        {
            if (parameter is Tuple<string, string>)
            {
                var tuple = parameter as Tuple<string, string>;
                // Values and keys are paired by position: the source name goes with "name" and the
                // copy's name with "newName".
                string resultCp = ConvertHelper.ToStringSeparatedByComma(new object[] { tuple.Item1, tuple.Item2 }, new string[] { "name", "newName" });
                resultCp = ScriptManager.CreateScript(GetType().Name, resultCp);
                return resultCp;
            }

            throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // Expects the source name and the new name; the new name may be null.
            if (args.Length == 2)
            {
                string name = args[0].ToString();
                AmConstructionProcess constructionProcess;

                // Fails, with a message, when no construction process has the given name.
                if (!FindHelper.TryFindEntity(name, DataCenter.Instance.AmConstructionProcesses, out constructionProcess, Messaging.MessageDisplayType.MLCenter))
                {
                    return false;
                }

                string newName;

                // An explicit new name must not match any existing process; a duplicate reports an
                // error and rejects the whole line.
                if (args[1] != null)
                {
                    newName = args[1].ToString();
                    var constructionProcessExists = DataCenter.Instance.AmConstructionProcesses.FirstOrDefault(m => m.Name == newName);

                    if (constructionProcessExists != null)
                    {
                        Messaging.RegularMessages.ErrorNameAlreadyExists(newName, constructionProcessExists.Id, Messaging.MessageDisplayType.MLCenter);
                        return false;
                    }
                }
                else
                {
                    // With a null new name, one is generated the same way as in the selection
                    // branch of DoExecute.
                    newName = NamesHelper.GetSuitableName(AtenaStudio.Localization.Analysis.ConstructionProcess, DataCenter.Instance.AmConstructionProcesses.Select(lc => lc.Name));
                }

                result = new Tuple<string, string>(name, newName);
                return true;
            }

            // Any other argument count is rejected, leaving result null.
            return false;
        }
    }
}
