/*
 * Creates boundary conditions from five kinds of command parameter: a condition subject, a load
 * case chosen by id, a parsed script tuple, a ready condition, or a fixed contact paired with its
 * load case. The interactive paths open a script batch, show the boundary conditions dialog
 * through an AmConditionsViewModel, and on OK store the condition, its load case link and its
 * activated functions under the command's Stamp and then close the batch. On Cancel they roll back
 * that stamp and drop the batch. The script and ready-condition paths add the condition directly
 * and record a single script line. The viewModel field, cleared at every DoExecute and set only by
 * the dialog paths, lets EndCommand hand an accepted condition to the geometry assignment command.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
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
using System.Runtime;
using System.Reflection;
using System.Drawing.Design;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class BoundaryConditionCreateCommand : UndoableCommand, IScriptable
    {
        #region Private Fields

        /// <summary>
        /// Single shared instance built by the static constructor; the constructor is private, so
        /// Instance is the only way to reach the command.
        /// </summary>
        private static readonly BoundaryConditionCreateCommand _instance;

        /// <summary>
        /// View model of the dialog opened by the current DoExecute; it stays null on the script
        /// and direct paths, so EndCommand then starts no geometry assignment.
        /// </summary>
        private AmConditionsViewModel viewModel;

        /// <summary>
        /// Checks three optional slots by reflection, pairing ActivateFunctionN with FunctionN for
        /// N = 1..3, and adds to AmFunctions under the given stamp each function whose slot is
        /// active and whose Id is 0. A condition type without an ActivateFunctionN property skips
        /// that slot. For example, if only ActivateFunction2 is true, only Function2 is read and
        /// possibly added.
        /// </summary>
        public static void AddActivatedFunctionsToDatabase(AmCondition condition, CommandStamp stamp)
        {
            var property = condition.GetType().GetProperty("ActivateFunction1");
            if (property != null)
            {
                if ((bool)property.GetValue(condition))
                {
                    AmFunction function = (condition.GetType().GetProperty("Function1")?.GetValue(condition) as AmFunction);
                    if (function != null && function.Id == 0)
                        DataCenter.Instance.AmFunctions.Add(function, true, stamp);
                }
            }

            property = condition.GetType().GetProperty("ActivateFunction2");
            if (property != null)
            {
                if ((bool)property.GetValue(condition))
                {
                    AmFunction function = (condition.GetType().GetProperty("Function2")?.GetValue(condition) as AmFunction);
                    if (function != null && function.Id == 0)
                        DataCenter.Instance.AmFunctions.Add(function, true, stamp);
                }
            }

            property = condition.GetType().GetProperty("ActivateFunction3");
            if (property != null)
            {
                if ((bool)property.GetValue(condition))
                {
                    AmFunction function = (condition.GetType().GetProperty("Function3")?.GetValue(condition) as AmFunction);
                    if (function != null && function.Id == 0)
                        DataCenter.Instance.AmFunctions.Add(function, true, stamp);
                }
            }
        }


        #endregion

        static BoundaryConditionCreateCommand()
        {
            _instance = new BoundaryConditionCreateCommand();
        }

        #region Constructors

        [SuppressMessage("Microsoft.Design", "CA1100:DoNotNestGenericTypesInMemberSignatures")]
        public static BoundaryConditionCreateCommand Instance
        {
            get { return _instance; }
        }

        private BoundaryConditionCreateCommand() :
            base("Create boundary condition")
        {
        }

        #endregion

        #region UndoableCommand

        protected override void DoExecute(object parameter)
        {
            // Reset so that EndCommand never acts on a dialog left over from an earlier execution.
            viewModel = null;

            // Dispatches on the runtime type of the parameter; the four-item tuple is the form
            // produced by TryParseScript.
            if (parameter is BcCommandParameter)
            {
                createNewCondition((BcCommandParameter)parameter);
            }
            else if (parameter is ConditionSubject)
            {
                createNewCondition((ConditionSubject)parameter);
            }
            else if (parameter is Tuple<string, ConditionSubject, ConditionType, AmLoadCase>)
            {
                processScript(parameter as Tuple<string, ConditionSubject, ConditionType, AmLoadCase>);
            }
            else if (parameter is AmCondition)
            {
                AmCondition condition = parameter as AmCondition;

                // A ready condition is added without a stamp, and a script line is recorded using
                // the condition's own load case.
                DataCenter.Instance.AmConditions.Add(condition);
                string script = ToScript(new Tuple<AmCondition, AmLoadCase>(condition, condition.LoadCase));
                ScriptManager.Instance.ScriptHistory.AddScript(script, true);
            }
            else if (parameter is Tuple<AmCondition, AmLoadCase>)
            {
                Tuple<AmCondition, AmLoadCase> parSet = parameter as Tuple<AmCondition, AmLoadCase>;
                // A condition and load case pair is treated as a master fixed contact, which is
                // recorded and then edited in the dialog.
                createMasterFixedContact(parSet.Item1 as AmFixedContact, parSet.Item2);
            }
            else
            {
                // Any other parameter type is rejected.
                throw new NotSupportedException();
            }
        }

        public override bool CanExecute(object parameter)
        {
            // Disabled while geometry assignment is the active interactive command, so that a new
            // condition cannot start in the middle of an assignment.
            return ActiveState.ActiveInteractiveCommand != BoundaryConditionToGeometryAssignCommand.Instance && base.CanExecute(parameter);
        }

        /// <summary>
        /// Called this override just to enable boundary condition assignment.
        /// </summary>
        protected override void EndCommand()
        {
            base.EndCommand();

            // After an accepted dialog, the new condition goes straight to geometry assignment;
            // imported temperature conditions skip that step.
            if (viewModel != null)
            {
                if (viewModel.DialogResult == true &&
                    !(viewModel.Condition is AmImportTemperature))
                {
                    BoundaryConditionToGeometryAssignCommand.Instance.Execute(viewModel.Condition);
                }
            }
        }

        public override void Undo(CommandStamp stamp)
        {
            // Undo and redo act on conditions, load cases, functions and materials together, and
            // relink the tasks and element types that hold them, so the links stay consistent.
            base.UndoAndLink(stamp, DataCenter.Instance.AmConditions, DataCenter.Instance.AmLoadCases, DataCenter.Instance.AmFunctions, DataCenter.Instance.Materials, DataCenter.Instance.AmTasks, DataCenter.Instance.ElementTypes);
        }

        public override void Redo(CommandStamp stamp)
        {
            // Mirrors Undo over the same repositories so that the links are restored consistently.
            base.RedoAndLink(stamp, DataCenter.Instance.AmConditions, DataCenter.Instance.AmLoadCases, DataCenter.Instance.AmFunctions, DataCenter.Instance.Materials, DataCenter.Instance.AmTasks, DataCenter.Instance.ElementTypes);
        }
        #endregion

        #region IScriptable
        /// <summary>
        /// Converts the specified object into the command's script. Object must be of type <see cref="Tuple{AmCondition,AmLoadCase}"/>.
        /// </summary>
        /// <param name="parameter">Object that represents the command's parameter.</param>
        /// <returns>Created script.</returns>
        [SuppressMessage("Microsoft.Globalization", "CA1305")]
        public string ToScript(object parameter)
        {
            // Writes name, subjectType, conditionType and loadCase in that order, which is the
            // order TryParseScript reads back. A null load case writes a null loadCase value.
            if (parameter is Tuple<AmCondition, AmLoadCase>)
            {
                Tuple<AmCondition, AmLoadCase> parSet = parameter as Tuple<AmCondition, AmLoadCase>;

                string pars = ConvertHelper.ToStringSeparatedByComma(
                    new object[]
                    {
                        parSet.Item1.Name,
                        parSet.Item1.SubjectType.ToString(),
                        parSet.Item1.ConditionType.ToString(),
                        parSet.Item2?.Name
                    },
                    new string[] { "name", "subjectType", "conditionType", "loadCase" });

                // The class name is the script command name, so the script line maps back to this
                // command.
                return ScriptManager.CreateScript(this.GetType().Name, pars);
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Tries to parse a boundary condition definition from specified script attributes.
        /// </summary>
        /// <param name="args">A set of parameters.</param>
        /// <param name="result">Parsed set of condition name, subject, type and load case.</param>
        /// <returns>True if all necessary attributes are specified and parsed successfully; otherwise, false.</returns>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // Exactly four arguments are accepted, in the order written by ToScript; any other
            // count fails.
            if (args.Length == 4)
            {
                string name = args[0].ToString();

                ConditionSubject subject;
                if (!ParserHelper.TryParse(args[1].ToString(), out subject))
                    return false;

                ConditionType type;
                if (!ParserHelper.TryParse(args[2].ToString(), out type))
                    return false;

                AmLoadCase ltc = null;
                // A null fourth argument means no load case, but a load case name that is not
                // found fails the whole parse.
                if (args[3] != null && !FindHelper.TryFindEntity(args[3].ToString(), DataCenter.Instance.AmLoadCases, out ltc))
                    return false;

                // This tuple type is the one DoExecute routes to processScript.
                result = new Tuple<string, ConditionSubject, ConditionType, AmLoadCase>(name, subject, type, ltc);
                return true;
            }

            return false;
        }

        #endregion

        #region Private methods

        [SuppressMessage("Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Exception is rethrown.")]
        private void createNewCondition(ConditionSubject subject)
        {
            // Opens the batch that showDialogAndProcessResult later ends or cancels, so the load
            // case save and the creation script are grouped.
            ScriptManager.Instance.ScriptHistory.BeginBatchScript();

            viewModel = new AmConditionsViewModel(subject);
            // The load case is saved under Stamp before the dialog opens, so Cancel can undo the
            // save.
            if (viewModel.LoadCase != null)
                DataCenter.Instance.AmLoadCases.Save(viewModel.LoadCase, Stamp);

            // Displays the dialog and adds the condition into the repository.
            showDialogAndProcessResult(viewModel);
        }

        [SuppressMessage("Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Exception is rethrown.")]
        private void createNewCondition(BcCommandParameter parameter)
        {
            AmLoadCase lc;
            // If the load case is not found, no batch is opened and viewModel stays null, so
            // EndCommand does nothing.
            if (FindHelper.TryFindEntity<AmLoadCase>(parameter.LoadCaseId, DataCenter.Instance.AmLoadCases, out lc, MessageDisplayType.MLCenter))
            {
                ScriptManager.Instance.ScriptHistory.BeginBatchScript();

                DataCenter.Instance.AmLoadCases.Save(lc, Stamp);
                viewModel = new AmConditionsViewModel(parameter.Subject, lc);

                // Displays the dialog and adds the condition into the repository.
                showDialogAndProcessResult(viewModel);
            }
        }

        private void createMasterFixedContact(AmFixedContact condition, AmLoadCase loadCase)
        {
            // Three script lines are recorded before the dialog opens: the creation line, then
            // edit lines for TypeOfCondition and ContactName. Cancel drops them together with the
            // batch.
            ScriptManager.Instance.ScriptHistory.BeginBatchScript();


            string script = ToScript(new Tuple<AmCondition, AmLoadCase>(condition, loadCase));
            ScriptManager.Instance.ScriptHistory.AddScript(script, true);

            script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(condition, "TypeOfCondition", condition.TypeOfCondition));
            ScriptManager.Instance.ScriptHistory.AddScript(script, true);

            script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(condition, "ContactName", condition.ContactName));
            ScriptManager.Instance.ScriptHistory.AddScript(script, true);

            // The condition is attached to the load case under Stamp, so rolling back after Cancel
            // detaches it again.
            loadCase.AddCondition(condition, true, Stamp);

            viewModel = new AmConditionsViewModel(condition, false);

            // Displays the dialog and adds the condition into the repository.
            showDialogAndProcessResult(viewModel);
        }

        private void showDialogAndProcessResult(AmConditionsViewModel viewModel)
        {
            // EditedEntity marks the model being edited while the modal dialog is open and is
            // cleared at the end in both outcomes.
            ActiveState.EditedEntity = viewModel.Model;
            PreWindowManager.Instance.ShowDialog(DialogTypes.BoundaryConditions, true, viewModel, null, null);

            // Finishes editing, creates script and updates UI.
            if (viewModel.DialogResult == true)
            {
                // Order matters: link the load case, add the condition to the repository, refresh
                // the load case link ids, then add the activated functions and validate, all under
                // the same Stamp.
                viewModel.Condition.SetLoadCase(viewModel.LoadCase, true, true, Stamp);
                DataCenter.Instance.AmConditions.Add(viewModel.Condition, true, Stamp);
                viewModel.LoadCase.UpdateLinkIds();

                AddActivatedFunctionsToDatabase(viewModel.Condition, Stamp);

                viewModel.Condition.ValidateAllAndUpdateHasProperties();

                // An undo entry is raised only on OK; the redo list is cleared because a new
                // action makes it stale.
                SendUndoAdded(this);
                UndoRedo.Instance.ClearRedo();
                ScriptManager.Instance.ScriptHistory.EndBatchScript();
            }
            else
            {
                // The load case and a stored function confirmed inside the dialog were saved under this stamp; Cancel puts them back.
                UndoAfterCancel(Stamp);
                ScriptManager.Instance.ScriptHistory.CancelBatchScript();
            }

            ActiveState.EditedEntity = null;
        }

        /// <summary>
        /// Creates a condition from script arguments; a duplicate name reports an error and adds
        /// nothing.
        /// </summary>
        private void processScript(Tuple<string, ConditionSubject, ConditionType, AmLoadCase> parSet)
        {
            IProjectEntity sameNameEntity;
            if (DataCenter.Instance.AmConditions.ExistsSameNameAs(parSet.Item1, out sameNameEntity))
            {
                RegularMessages.ErrorNameAlreadyExists(parSet.Item1, sameNameEntity.Id);
                return;
            }

            // The condition is built by the helper from its type and subject, and the script
            // execution stamp makes the additions undoable with the rest of the script.
            AmCondition condition = AmConditionHelper.CreateCondition(parSet.Item3, parSet.Item2);
            condition.SetLoadCase(parSet.Item4, true, true, ActiveState.StampOfScriptExecuteCommand);
            if (condition != null)
            {
                condition.Name = parSet.Item1;
                // The add is recorded for undo only when a script stamp exists.
                DataCenter.Instance.AmConditions.Add(condition, ActiveState.StampOfScriptExecuteCommand != null,
                    ActiveState.StampOfScriptExecuteCommand);
            }

            AddActivatedFunctionsToDatabase(condition, ActiveState.StampOfScriptExecuteCommand);

            parSet.Item4?.UpdateLinkIds();

            // Records a script line equivalent to the one just executed, using the tuple's load
            // case.
            string script = ToScript(new Tuple<AmCondition, AmLoadCase>(condition, parSet.Item4));
            ScriptManager.Instance.ScriptHistory.AddScript(script, true);
        }
        #endregion
    }
}
