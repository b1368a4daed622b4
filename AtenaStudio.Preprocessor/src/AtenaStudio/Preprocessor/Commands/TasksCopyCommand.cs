/*
 * Copies tasks under new names and logs each copy as a script line holding the source and target
 * names. A list of project entities is the interactive path: each task is cloned without links,
 * given a generated name, validated and added under this command's Stamp, and then one undo step
 * is sent for the whole list. A pair of names is the replay path built by TryParseScript, which
 * checks that the source exists and that the target name is free, or else generates one. Undo and
 * Redo act on the tasks collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;

namespace AtenaStudio.Preprocessor.Commands 
{
    public sealed class TasksCopyCommand : UndoableCommand, AtenaStudio.Preprocessor.Interfaces.IScriptable
    {
        private static readonly TasksCopyCommand _instance;

        static TasksCopyCommand()
        {
            _instance = new TasksCopyCommand();
        }

        public static TasksCopyCommand Instance
        {
            get { return _instance; }
        }

        private TasksCopyCommand()
            : base("Task(s) copied")
        { }

        protected override void DoExecute(object parameter)
        {
            if (parameter is List<IProjectEntity>)
            {
                // One copy is one history group, as it is one undo step.
                ScriptManager.Instance.ScriptHistory.BeginBatchScript();
                foreach (IProjectEntity entity in parameter as List<IProjectEntity>)
                {
                    // Each list entry is used only for its Id, which picks the task to copy.
                    AmTask task = DataCenter.Instance.AmTasks[entity.Id];
                    // The name list is read again on every pass, and Add runs at the end of each
                    // pass, so each call also sees the clones added earlier in the same loop.
                    string newName = NamesHelper.GetSuitableName(AtenaStudio.Localization.Analysis.Task, DataCenter.Instance.AmTasks.Select(t => t.Name));


                    AmTask clone = task.CreateClone(AtenaStudio.Preprocessor.Base.CloneTypes.WithoutLinks);
                    clone.Name = newName;

                    clone.ValidateAllAndUpdateHasProperties();

                    // The script stores the generated name itself, so a replay recreates the same
                    // name instead of generating a new one.
                    string script = ToScript(new Tuple<string, string>(task.Name, clone.Name));
                    ScriptManager.Instance.ScriptHistory.AddScript(
                        script);
                    
                    DataCenter.Instance.AmTasks.Add(
                        clone,
                        true,
                        Stamp);
                }

                ScriptManager.Instance.ScriptHistory.EndBatchScript();
                // Sent once after the loop, so every clone from this call is undone together.
                SendUndoAdded(_instance);
            }
            else if (parameter is Tuple<string, string>)
            {
                Tuple<string, string> nameCouple = parameter as Tuple<string, string>;
                string copyFromTaskName = nameCouple.Item1;
                string copyToTaskName = nameCouple.Item2;

                // On replay the source is the first task whose name matches.
                AmTask sample = DataCenter.Instance.AmTasks.FirstOrDefault(m => m.Name == copyFromTaskName);
                AmTask clone = sample.CreateClone(AtenaStudio.Preprocessor.Base.CloneTypes.WithoutLinks);
                clone.Name = copyToTaskName;

                string script = ToScript(new Tuple<string, string>(sample.Name, clone.Name));
                ScriptManager.Instance.ScriptHistory.AddScript(
                    script);
                    
                // Undo is recorded only while a script-execute command is active, and the clone is
                // grouped under that command's stamp.
                DataCenter.Instance.AmTasks.Add(
                    clone, 
                    enableUndo: ActiveState.StampOfScriptExecuteCommand != null, 
                    commandStamp: ActiveState.StampOfScriptExecuteCommand);
            }
            else
            {
                throw new NotImplementedException();
            }
        }
        
        public override void Undo(CommandStamp stamp) 
        {
            UndoAndLink(stamp, DataCenter.Instance.AmTasks);
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.AmTasks);
        }
        
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<string, string>)
            {
                Tuple<string, string> nameCouple = parameter as Tuple<string, string>;
                string args = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { nameCouple.Item1, nameCouple.Item2 },
                    new string[] { "name", "newName" });

                return ScriptManager.CreateScript(
                    GetType().Name,
                    args);
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Needs exactly two arguments: source name, then target name. The source must exist. A
        /// target that matches an existing task's name reports an error with that task's Id and
        /// rejects the line. A null target gets a generated name, so ("Task 1", null) becomes
        /// ("Task 1", a new unused name).
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            
            if (args.Length == 2)
            {
                string copyToName;

                int i = 0;
                string copyFromName = args[i].ToString();

                AmTask sample;
                if (!FindHelper.TryFindEntity(copyFromName, DataCenter.Instance.AmTasks, out sample))
                {
                    return false;
                }
                i++;

                if (args[i] != null)
                {
                    copyToName = args[i].ToString();
                    AmTask dublicate = DataCenter.Instance.AmTasks.FirstOrDefault(m => m.Name == copyToName);

                    if (dublicate != null)
                    {
                        AtenaStudio.Preprocessor.Messaging.RegularMessages.ErrorNameAlreadyExists(copyToName, dublicate.Id);
                        return false;
                    }
                }
                else
                {
                    copyToName = NamesHelper.GetSuitableName(AtenaStudio.Localization.Analysis.Task, DataCenter.Instance.AmTasks.Select(m=>m.Name));
                }

                result = new Tuple<string, string>(copyFromName, copyToName);

                return true;
            }

            return false;
        }
    }
}
