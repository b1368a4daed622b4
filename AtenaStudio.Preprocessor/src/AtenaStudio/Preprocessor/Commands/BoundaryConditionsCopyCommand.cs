/*
 * Copies analytic model conditions: each copy is a clone without links that gets a new unique
 * name, is added to its load case and to the global condition collection, and is recorded as a
 * script line so that replaying the script gives the same name. A list of project entities is the
 * interactive path; it runs under the command's own Stamp and forms one batch and one undo step. A
 * (name, newName) tuple is the script path; it uses the script execution stamp, and TryParseScript
 * builds that tuple. Undo and Redo revert conditions, load cases and tasks together.
 */
using System;
using System.Collections.Generic;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using System.Linq;
using AtenaStudio.Preprocessor.ViewModel;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class BoundaryConditionsCopyCommand : UndoableCommand, IScriptable
    {
        /// <summary>
        /// Single shared instance, created in the static constructor; the private constructor keeps
        /// other code from making more.
        /// </summary>
        private static readonly BoundaryConditionsCopyCommand _instance;

        static BoundaryConditionsCopyCommand()
        {
            _instance = new BoundaryConditionsCopyCommand();
        }

        /// <summary>
        /// Gets and only instance of class <see cref="BoundaryConditionsCopyCommand"/>. 
        /// </summary>
        public static BoundaryConditionsCopyCommand Instance => _instance;

        /// <summary>
        /// The text passed to the base is the description of the undo step.
        /// </summary>
        private BoundaryConditionsCopyCommand()
            : base("Boundary condition(s) copied")
        {
            
        }

        protected override void DoExecute(object parameter)
        {
            if (parameter is List<IProjectEntity>)
            {
                // One copy is one history group, as it is one undo step.
                ScriptManager.Instance.ScriptHistory.BeginBatchScript();
                foreach (var item in parameter as List<IProjectEntity>)
                {
                    // The interactive path looks conditions up by Id through the collection
                    // indexer.
                    var originalCondition = DataCenter.Instance.AmConditions[item.Id];

                    // The name is computed inside the loop against every current name, so two
                    // copies of conditions of the same type get different names: the first copy is
                    // added to the collection further down before the second name is chosen.
                    string copyOfName = NamesHelper.GetSuitableName(originalCondition.ConditionType.GetName(), DataCenter.Instance.AmConditions.Select(c => c.Name));

                    var newCondition = originalCondition.CreateClone(CloneTypes.WithoutLinks);
                    newCondition.Name = copyOfName;
                    // The condition is registered in its load case before it joins the global
                    // collection, and both share Stamp so that one undo step covers them.
                    newCondition.LoadCase.AddCondition(newCondition, false, Stamp);

                    // The script keeps the generated name, so a replay reproduces it instead of
                    // generating a different one.
                    string script = ToScript(new System.Tuple<string, string>(originalCondition.Name, newCondition.Name));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    // Added with undo enabled under Stamp, so Undo can take the copy out again.
                    DataCenter.Instance.AmConditions.Add(newCondition, true, Stamp);
                    // Link ids are refreshed only after the load case and the global collection
                    // both hold the new condition.
                    newCondition.LoadCase.UpdateLinkIds();
                }

                // The batch is closed after the loop, and only then is the single undo entry
                // announced for all copies.
                ScriptManager.Instance.ScriptHistory.EndBatchScript();
                SendUndoAdded(_instance);
            }
            else if (parameter is Tuple<string, string>)
            {
                var parameters = parameter as Tuple<string, string>;
                var selectedConditionName = parameters.Item1;
                var newConditionName = parameters.Item2;

                // Scripts carry names rather than ids, so the original is found by its name.
                var originalCondition = DataCenter.Instance.AmConditions.FirstOrDefault(m => m.Name == selectedConditionName);
                var newCondition = originalCondition.CreateClone(CloneTypes.WithoutLinks);
                newCondition.Name = newConditionName;
                newCondition.LoadCase.AddCondition(newCondition, false, ActiveState.StampOfScriptExecuteCommand);

                string script = ToScript(new System.Tuple<string, string>(originalCondition.Name, newCondition.Name));
                ScriptManager.Instance.ScriptHistory.AddScript(script);

                // Undo is recorded for a replayed copy only when a script execution stamp exists.
                DataCenter.Instance.AmConditions.Add(newCondition, enableUndo: ActiveState.StampOfScriptExecuteCommand is not null, ActiveState.StampOfScriptExecuteCommand);
                newCondition.LoadCase.UpdateLinkIds();
            }
            else
            {
                throw new System.NotImplementedException();
            }
        }

        public override void Undo(CommandStamp stamp)
        {
            // Conditions and load cases are reverted together, and tasks relinked to the restored
            // load cases, so the links between them stay consistent.
            UndoAndLink(stamp, DataCenter.Instance.AmConditions, DataCenter.Instance.AmLoadCases, DataCenter.Instance.AmTasks);
        }

        /// <summary>
        /// Mirrors Undo over the same three collections, so links between conditions, load cases
        /// and tasks stay consistent.
        /// </summary>
        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.AmConditions, DataCenter.Instance.AmLoadCases, DataCenter.Instance.AmTasks);
        }

        /// <summary>
        /// Builds a script line headed by this command's type name, with the named arguments name
        /// and newName.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is System.Tuple<string, string>)
            {
                var param = parameter as System.Tuple<string, string>;
                var line = ConvertHelper.ToStringSeparatedByComma(new object[] { param.Item1, param.Item2 },
                    new string[] { "name", "newName" });

                return ScriptManager.CreateScript(GetType().Name, line);
            }
            else
            {
                throw new System.NotImplementedException();
            }
        }

        /// <summary>
        /// Expects exactly two arguments, and the first must name an existing condition. A non-null
        /// second argument is used as the new name and is rejected with a message if any condition
        /// already has it. A null second argument gets a generated name, so args ("X", null) yield
        /// ("X", a unique name derived from X's condition type).
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            if (args.Length == 2)
            {
                if (!FindHelper.TryFindEntity(args[0].ToString(), DataCenter.Instance.AmConditions, out AmCondition condition))
                {
                    return false;
                }

                string newConditionName;
                if (args[1] is not null)
                {
                    newConditionName = args[1].ToString();
                    var newCondition = DataCenter.Instance.AmConditions.FirstOrDefault(m => m.Name == newConditionName);
                    if (newCondition is not null)
                    {
                        RegularMessages.ErrorNameAlreadyExists(newConditionName, newCondition.Id);
                        return false;
                    }
                }
                else
                {
                    newConditionName = NamesHelper.GetSuitableName(condition.ConditionType.GetName(),
                        DataCenter.Instance.AmConditions.Select(b => b.Name));
                }

                // The first element is the script's own name text, which the execute path looks up
                // again by name.
                result = new Tuple<string, string>(args[0].ToString(), newConditionName);

                return true;
            }

            return false;
        }
    }
}
