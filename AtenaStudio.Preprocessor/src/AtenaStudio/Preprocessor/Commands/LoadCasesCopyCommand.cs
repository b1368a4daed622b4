/*
 * Copies load cases, either from a list of selected entities or from a replayed script that names
 * a source and a target, and writes every copy into the script history. DoExecute clones each
 * source without links and names the clone. It records the copy through ToScript and adds the
 * clone to the load case collection under a command stamp. Undo and Redo pass a stamp and that
 * same collection to base helpers. TryParseScript turns two script arguments into the name tuple
 * that DoExecute's script branch consumes, after checking that the source exists and the target
 * name is free.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Scripting;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class LoadCasesCopyCommand : UndoableCommand, IScriptable
    {
        /// <summary>
        /// The single instance, built in the static constructor; the private constructor leaves
        /// Instance as the only way in.
        /// </summary>
        private static readonly LoadCasesCopyCommand _instance;

        static LoadCasesCopyCommand()
        {
            _instance = new LoadCasesCopyCommand();
        }

        private LoadCasesCopyCommand()
            : base("Load case(s) copied")
        { }

        public static LoadCasesCopyCommand Instance
        {
            get
            { return _instance; }
        }

        /// <param name="parameter">List of <see cref="IProjectEntity"/>.</param>
        protected override void DoExecute(object parameter)
        {
            // A list comes from the user interface and a Tuple comes from TryParseScript during
            // script replay; any other parameter type throws NotSupportedException.
            if (parameter is List<IProjectEntity>)
            {
                // One copy is one history group, as it is one undo step.
                ScriptManager.Instance.ScriptHistory.BeginBatchScript();
                foreach (IProjectEntity entity in parameter as List<IProjectEntity>)
                {
                    AmLoadCase loadCase = DataCenter.Instance.AmLoadCases[entity.Id];
                    // The free name is computed on every pass after the previous clone was added
                    // at the end of the loop, so the names checked include copies made earlier in
                    // this same batch.
                    string newName = NamesHelper.GetSuitableName(loadCase.LoadType.GetName(), DataCenter.Instance.AmLoadCases.Select(lc => lc.Name));
                    AmLoadCase clone = loadCase.CreateClone(Base.CloneTypes.WithoutLinks);
                    clone.Name = newName;
                    clone.ValidateAllAndUpdateHasProperties();

                    // The script stores the actual new name instead of asking for a generated one,
                    // so replaying it reproduces the same name.
                    string script = ToScript(new Tuple<string, string>(loadCase.Name, clone.Name));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // The clone is added under this command's Stamp; Undo and Redo later take a
                    // CommandStamp and hand it with this collection to UndoAndLink and
                    // RedoAndLink.
                    DataCenter.Instance.AmLoadCases.Add(clone, true, this.Stamp);
                }

                ScriptManager.Instance.ScriptHistory.EndBatchScript();
                // Sent once after the loop, so the whole list counts as one undo entry.
                SendUndoAdded(_instance);
            }
            else if (parameter is Tuple<string, string>)
            {
                Tuple<string, string> t = parameter as Tuple<string, string>;
                string loadCaseName = t.Item1;
                string newLoadCaseName = t.Item2;

                // The first case with a matching name is used; TryParseScript has already reported
                // a missing source, and the clone call below depends on that check.
                var loadCase = DataCenter.Instance.AmLoadCases.FirstOrDefault(m => m.Name == loadCaseName);
                AmLoadCase clone = loadCase.CreateClone(Base.CloneTypes.WithoutLinks);
                clone.Name = newLoadCaseName;

                string script = ToScript(new Tuple<string, string>(loadCase.Name, clone.Name));
                ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                // Undo tracking is requested only while a script-execution stamp is active, and
                // that stamp is the one passed on.
                DataCenter.Instance.AmLoadCases.Add(clone, ActiveState.StampOfScriptExecuteCommand != null, ActiveState.StampOfScriptExecuteCommand);
            }
            else
                throw new NotSupportedException();
        }

        public override void Undo(CommandStamp stamp)
        {
            UndoAndLink(stamp, DataCenter.Instance.AmLoadCases);
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.AmLoadCases);
        }

        /// <summary>
        /// Labels the two names "name" and "newName" and wraps them under the runtime class name,
        /// LoadCasesCopyCommand. For example, source "LC1" and target "LC2" give a script for this
        /// command with name LC1 and newName LC2.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<string, string>)
            {
                Tuple<string, string> t = parameter as Tuple<string, string>;

                string name = ConvertHelper.ToStringSeparatedByComma(
                    new object[] 
                    { 
                        t.Item1,
                        t.Item2
                    },
                    new string[] 
                    { 
                        "name",
                        "newName"
                    });
                return ScriptManager.CreateScript(base.GetType().Name, name);
            }
            else
                throw new NotSupportedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            // Only exactly two arguments are accepted; any other count returns false with result
            // null.
            if (args.Length == 2)
            {
                string name = args[0].ToString();
                if (!FindHelper.TryFindEntity(name, DataCenter.Instance.AmLoadCases, out AmLoadCase sourceLoadCase, MessageDisplayType.Box))
                    return false;

                string newName;
                // A null second argument means no name was given, and one is generated from the
                // source's load type name.
                if (args[1] != null)
                {
                    newName = args[1].ToString();
                    AmLoadCase checkingLoadCase = DataCenter.Instance.AmLoadCases.FirstOrDefault(m => m.Name == newName);
                    if (checkingLoadCase != null)
                    {
                        // The message names the conflicting name and gives the Id of the existing
                        // case, and parsing fails.
                        RegularMessages.ErrorNameAlreadyExists(newName, checkingLoadCase.Id, MessageDisplayType.Box);
                        return false;
                    }
                }
                else
                    newName = NamesHelper.GetSuitableName(sourceLoadCase.LoadType.GetName(), DataCenter.Instance.AmLoadCases.Select(lc => lc.Name));

                // The source name is kept as written in the script, and the script branch of
                // DoExecute looks it up again.
                result = new Tuple<string, string>(name, newName);
                return true;
            }
            return false;
        }
    }
}
