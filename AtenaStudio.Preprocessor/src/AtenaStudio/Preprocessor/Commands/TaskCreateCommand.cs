/*
 * Creates analysis tasks, either interactively or from a script line, as an undoable, scriptable
 * command with one shared instance. A null parameter starts createNewTask, which needs load cases
 * and parameter sets. It opens a batch in the script history, records the task's name, may show
 * the template generator window and then the task dialog. Only on confirmation does it store the
 * task, the new interval functions and the parameter sets under the command's Stamp and close the
 * batch; otherwise it cancels the batch. An AmTask, which TryParseScript builds from a name, goes
 * to addTask, which stores the same objects under the script stamp and logs the script.
 */
using AtenaStudio.Common;
using AtenaStudio.Localization;
using AtenaStudio.ObjectModel;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using System;
using System.Linq;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class TaskCreateCommand : UndoableCommand, IScriptable
    {
        private static readonly TaskCreateCommand _instance;

        static TaskCreateCommand()
        {
            _instance = new TaskCreateCommand();
        }

        public static TaskCreateCommand Instance
        {
            get { return _instance; }
        }

        private TaskCreateCommand()
            : base("Create task")
        {
        }

        protected override void DoExecute(object parameter)
        {
            // A null parameter selects the interactive path and an AmTask the scripted one;
            // anything else throws.
            if (parameter == null)
            {
                createNewTask();
                return;
            }

            if (parameter is AmTask)
            {
                addTask(parameter as AmTask);
            }
            else throw new NotImplementedException();
        }

        /// <summary>
        /// Undo and redo cover tasks and functions, and relink the conditions, materials and
        /// element types to a function edited in the dialog, although interval parameters are
        /// added to AmParameters with the same stamp.
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {
            UndoAndLink(stamp, new IPreprocessorCollection[] {
                DataCenter.Instance.AmTasks,
                DataCenter.Instance.AmFunctions,
                DataCenter.Instance.AmConditions, DataCenter.Instance.Materials, DataCenter.Instance.ElementTypes
            }
            );
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, new IPreprocessorCollection[] {
                DataCenter.Instance.AmTasks,
                DataCenter.Instance.AmFunctions,
                DataCenter.Instance.AmConditions, DataCenter.Instance.Materials, DataCenter.Instance.ElementTypes
            }
            );
        }

        public string ToScript(object parameter)
        {
            if (parameter is AmTask)
            {
                var task = parameter as AmTask;

                // Only the name is written. TryParseScript rebuilds the task with
                // AmTaskHelper.CreateTask for the current analysis type, so the other settings
                // come from that creation, not from the script.
                string strParams = new object[] { task.Name }.ToStringSeparatedByComma(new string[] { "name" });
                return ScriptManager.CreateScript(GetType().Name, strParams);
            }

            throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            if (args.Length == 1)
            {
                var name = args[0].ToString();
                IProjectEntity sameNameAs;
                // A duplicate name is rejected with an error message carrying the clashing
                // entity's id, and the parse fails.
                if (DataCenter.Instance.AmTasks.ExistsSameNameAs(name, out sameNameAs))
                {
                    RegularMessages.ErrorNameAlreadyExists(name, sameNameAs.Id);
                    return false;
                }

                var task = AmTaskHelper.CreateTask(PreProject.Instance.AnalysisType);
                task.Name = name;

                result = task;
                return true;
            }
            return false;
        }

        private void createNewTask()
        {
            // If either collection is empty, an error box blocks creation before any script batch
            // is opened.
            if (DataCenter.Instance.AmLoadCases.Count == 0 || DataCenter.Instance.AmParameters.Count == 0)
            {
                MessageBoxExt.Error(AtenaStudio.Localization.Analysis.CannotCreateNewTaskMsg, AtenaStudio.Localization.Analysis.CannotCreateNewTaskMsgExt);
                return;
            }


            // From here every exit path closes the batch: EndBatchScript on confirmation,
            // CancelBatchScript on either cancel.
            ScriptManager.Instance.ScriptHistory.BeginBatchScript();



            var task = AmTaskHelper.CreateTask(PreProject.Instance.AnalysisType);

            string script = ToScript(task);
            ScriptManager.Instance.ScriptHistory.AddScript(script);

            bool? dialogResult = false;

            if (task.Generator != null)
            {
                ActiveState.TemplatedObject = task;
                var vm = new TemplateGenerateViewModel<AmTask>(task.Generator);

                // A generator with no parameters and exactly one prototype and one generator to
                // choose from needs no window and counts as confirmed. Example: parameters 0,
                // prototypes 1, generators 1 skips the window, while two prototypes would show it.
                if (vm.ParentObject.Generator.Parameters.Count == 0 && vm.AvailablePrototypes.Count() == 1 && vm.AvailableGenerators.Count() == 1)
                {
                    dialogResult = true;
                }
                else 
                {
                    using (TemplateGenerateWindow<AmTask> win = new TemplateGenerateWindow<AmTask>(vm))
                    {
                        // The generator's on-change functions run once while the window exists but
                        // before it is shown.
                        vm.ParentObjectWithGenerator.Generator.ExecuteOnChangeFunctions();
                        // ShowDialog returns bool?; the == true test below treats both null and
                        // false as cancel.
                        dialogResult = win.ShowDialog();
                    }
                }
            }
            else
            {
                // A task without a generator goes straight to the task dialog.
                dialogResult = true;
            }


            if (dialogResult == true)
            {
                var taskVm = new AmTaskViewModel(task, false);
                // The settings control depends on the analysis type and is null for Static.
                PreWindowManager.Instance.ShowDialog(DialogTypes.Task, true, taskVm, getTaskSettingsControl(PreProject.Instance.AnalysisType), null);

                if (taskVm.DialogResult == true)
                {
                    taskVm.Task.UpdateStepsAndTime();                    
                    // The task is stored before its interval objects, under the command's Stamp.
                    // The interval functions below and any function stored through
                    // AddFunctionToDataCenter or SaveFunctionInDataCenter share that Stamp.
                    DataCenter.Instance.AmTasks.Add(task, true, Stamp);
                    task.ValidateAllAndUpdateHasProperties();

                    foreach (var idInterval in task.Intervals)
                    {
                        // An Id of 0 marks an object not yet in its collection, and only those are
                        // added. Example: a new time function with Id 0 is added, while a
                        // multiplier function already stored with Id 5 is left as is and only
                        // linked by UpdateLinkIds.
                        if (idInterval.TimeDefinitionByFunction && idInterval.FunctionForTime.Id == 0)
                        {
                            DataCenter.Instance.AmFunctions.Add(idInterval.FunctionForTime, true, Stamp);
                        }

                        if (idInterval.MultiplierDefinitionByFunction && idInterval.FunctionForMultiplier.Id == 0)
                        {
                            DataCenter.Instance.AmFunctions.Add(idInterval.FunctionForMultiplier, true, Stamp);
                        }

                        if (idInterval.FatigueInterval == FatigueInterval.Automatic && idInterval.FunctionForCycles.Id == 0)
                        {
                            DataCenter.Instance.AmFunctions.Add(idInterval.FunctionForCycles, true, Stamp);
                        }

                        if (idInterval.Parameters != null && idInterval.Parameters.Id == 0)
                        {
                            DataCenter.Instance.AmParameters.Add(idInterval.Parameters, true, Stamp);
                        }
                    }
                    // The intervals link to the functions and parameter sets by the ids just given, so
                    // a relink (a Cancel, an Undo) keeps them.
                    task.UpdateLinkIds();


                    // The undo step is announced only after everything is stored, and then the
                    // script batch is closed.
                    SendUndoAdded(this);
                    ScriptManager.Instance.ScriptHistory.EndBatchScript();
                }
                else
                {
                    // A stored function confirmed inside the dialog was saved under this stamp; Cancel puts it back
                    // and relinks the conditions, materials and element types that use it (the undo list).
                    UndoAfterCancel(Stamp);
                    ScriptManager.Instance.ScriptHistory.CancelBatchScript();
                }
            }
            else
            {
                ScriptManager.Instance.ScriptHistory.CancelBatchScript();
            }
        }

        private void addTask(AmTask task)
        {
            // On the scripted path, objects go under the script stamp, which may be null, instead
            // of this command's Stamp.
            DataCenter.Instance.AmTasks.Add(task, ActiveState.StampOfScriptExecuteCommand != null, ActiveState.StampOfScriptExecuteCommand);

            foreach (var idInterval in task.Intervals)
            {
                if (idInterval.TimeDefinitionByFunction && idInterval.FunctionForTime.Id == 0)
                {
                    DataCenter.Instance.AmFunctions.Add(idInterval.FunctionForTime, ActiveState.StampOfScriptExecuteCommand != null, ActiveState.StampOfScriptExecuteCommand);
                }

                if (idInterval.MultiplierDefinitionByFunction && idInterval.FunctionForMultiplier.Id == 0)
                {
                    DataCenter.Instance.AmFunctions.Add(idInterval.FunctionForMultiplier, ActiveState.StampOfScriptExecuteCommand != null, ActiveState.StampOfScriptExecuteCommand);
                }

                if (idInterval.FatigueInterval == FatigueInterval.Automatic && idInterval.FunctionForCycles.Id == 0)
                {
                    DataCenter.Instance.AmFunctions.Add(idInterval.FunctionForCycles, ActiveState.StampOfScriptExecuteCommand != null, ActiveState.StampOfScriptExecuteCommand);
                }

                if (idInterval.Parameters != null && idInterval.Parameters.Id == 0)
                {
                    DataCenter.Instance.AmParameters.Add(idInterval.Parameters, true, ActiveState.StampOfScriptExecuteCommand);
                }
            }
            // As in createNewTask, the link ids are refreshed only after the interval objects have
            // their ids.
            task.UpdateLinkIds();

            // Here the script is logged after storing and outside any batch, unlike the
            // interactive path.
            string script = ToScript(task);
            ScriptManager.Instance.ScriptHistory.AddScript(script);
        }

        private UserControl getTaskSettingsControl(AnalysisType analysisType)
        {
            UserControl control = null;

            // Static and any analysis type not listed give null.
            switch (analysisType)
            {
                case AnalysisType.Static:
                    control = null;
                    break;
                case AnalysisType.Creep:
                    control = new TaskCreepUserControl();
                    break;
                case AnalysisType.Dynamic:
                    control = new TaskDynamicUserControl();
                    break;
                case AnalysisType.Transport:
                    control = new TaskTransportUserControl();
                    break;
            }

            return control;
        }

        public void AddFunctionToDataCenter(AmFunction function)
        {
            // Stores a function under this command's Stamp, the one createNewTask uses for the
            // task, so the Undo list covering AmFunctions includes it.
            DataCenter.Instance.AmFunctions.Add(function, true, Stamp);
        }

        public CommandStamp SaveFunctionInDataCenter(AmFunction function)
        {
            // Saves the function under Stamp and hands that stamp back to the caller.
            DataCenter.Instance.AmFunctions.Save(function, Stamp, true);
            return Stamp;
        }
    }
}
