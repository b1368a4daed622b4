/*
 * Creates load cases through one shared undoable command instance, from three sources: a dialog
 * (null parameter), a parsed script (a name, type and category tuple) or a ready AmLoadCase. Each
 * path adds to DataCenter's load case collection and records a script line built by ToScript,
 * which TryParseScript reads back into the tuple form. On the dialog and script paths, a
 * Temperature case is followed by a TemperatureGradient case built from it. Passing an AmLoadCase
 * directly adds no gradient case. Undo and Redo hand the stamp and the same collection to the base
 * helpers.
 */
using System;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class LoadCaseCreateCommand : UndoableCommand, IScriptable
    {
        private static readonly LoadCaseCreateCommand _instance;
        public static LoadCaseCreateCommand Instance => _instance;

        static LoadCaseCreateCommand()
        {
            _instance = new LoadCaseCreateCommand();
        }
        private LoadCaseCreateCommand() : base("Create load case")
        {
        }

        /// <summary>
        /// Dispatches on the parameter's runtime type; any type other than these three throws
        /// NotImplementedException.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if (parameter is null)
            {
                createNewLoadCase();
            }
            else if (parameter is Tuple<string, LoadType, LoadCategory>)
            {
                processScript(parameter as Tuple<string, LoadType, LoadCategory>);
            }
            else if (parameter is AmLoadCase)
            {
                addLoadCase(parameter as AmLoadCase);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        public override void Undo(CommandStamp stamp)
        {
            UndoAndLink(stamp, DataCenter.Instance.AmLoadCases);
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.AmLoadCases);
        }


        #region IScriptable members

        public string ToScript(object parameter)
        {
            // Only an AmLoadCase is accepted, so the script path builds its load case first and
            // then calls this.
            if (parameter is AmLoadCase)
            {
                var loadCase = parameter as AmLoadCase;
                // Type and category are written with ToString, so an enum value appears as its
                // name, which TryParseScript parses back from the same position.
                string argStr = (new object[]
                {
                    loadCase.Name,
                    loadCase.LoadType.ToString(),
                    loadCase.LoadCategory.ToString(),
                }).ToStringSeparatedByComma(new string[] { "name", "loadType", "loadCategory"});
                return ScriptManager.CreateScript(GetType().Name, argStr);
            }
            else throw (new NotImplementedException());
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            // Exactly three arguments, name, load type and load category in that order; a count
            // mismatch returns false silently, and a failed parse returns false at that argument.
            if (args.Length == 3)
            {
                int iArg = 0;
                //Name:
                if (!ParserHelper.TryParse(args[iArg].ToString(), out string name, (MessageDisplayType.MLCenter | MessageDisplayType.Box)))
                {
                    return false;
                }
                iArg++;
                //LoadType:
                if (!ParserHelper.TryParse(args[iArg].ToString(), out LoadType loadType, (MessageDisplayType.MLCenter | MessageDisplayType.Box)))
                {
                    return false;
                }
                iArg++;
                //LoadCategory:
                if (!ParserHelper.TryParse(args[iArg].ToString(), out LoadCategory loadCategory, (MessageDisplayType.MLCenter | MessageDisplayType.Box)))
                {
                    return false;
                }
                iArg++;
                // return:
                result = new Tuple<string, LoadType, LoadCategory>(name, loadType, loadCategory);
                return true;
            }
            return false;
        }

        #endregion

        #region Helpers

        private void createNewLoadCase()
        {
            // The batch opened here is ended only when the dialog returns true; a false or null
            // DialogResult cancels it and adds nothing.
            ScriptManager.Instance.ScriptHistory.BeginBatchScript();
            var viewModel = new AmLoadCaseViewModel();
            PreWindowManager.Instance.ShowDialog(DialogTypes.LoadCase, true, viewModel);
            if (viewModel.DialogResult == true)
            {
                // Both additions pass this command's Stamp with undo enabled, before SendUndoAdded
                // announces the step.
                DataCenter.Instance.AmLoadCases.Add(viewModel.LoadCase, true, Stamp);
                if (viewModel.LoadCase.LoadType == LoadType.Temperature)
                {
                    // The gradient case is built from the temperature case just added, and is
                    // added right after it.
                    var loadCaseGradient = new AmLoadCase(LoadType.TemperatureGradient, viewModel.LoadCase);
                    DataCenter.Instance.AmLoadCases.Add(loadCaseGradient, true, Stamp);
                }
                // Validation runs after both cases are in the collection.
                viewModel.LoadCase.ValidateAllAndUpdateHasProperties();

                SendUndoAdded(this);
                ScriptManager.Instance.ScriptHistory.EndBatchScript();
            }
            else
            {
                ScriptManager.Instance.ScriptHistory.CancelBatchScript();
            }
        }

        private void addLoadCase(AmLoadCase loadCase)
        {
            // A null stamp makes this addition not undoable; Instance is this same object, so the
            // script comes from the same ToScript.
            DataCenter.Instance.AmLoadCases.Add(loadCase, true, null); // not undoable
            string script = Instance.ToScript(loadCase);
            ScriptManager.Instance.ScriptHistory.AddScript(script, true);
        }

        private void processScript(Tuple<string, LoadType, LoadCategory> paramSet)
        {
            //Validation - LoadCase name must be unique
            string name = paramSet.Item1;
            // A duplicate name shows an error that includes the existing entity's Id; nothing is
            // added and no script is recorded.
            if (DataCenter.Instance.AmLoadCases.ExistsSameNameAs(name, out IProjectEntity nameWitness))
            {
                RegularMessages.ErrorNameAlreadyExists(name, nameWitness.Id);
                return;
            }
            // Parameters
            var loadCase = new AmLoadCase(true)
            {
                Name = name,
                LoadType = paramSet.Item2,
                LoadCategory = paramSet.Item3
            };
            // Without an active script stamp both additions pass false and null, so they are not
            // undoable; with one, they pass true and that stamp.
            CommandStamp stamp = ActiveState.StampOfScriptExecuteCommand;
            DataCenter.Instance.AmLoadCases.Add(loadCase, stamp != null, stamp);
            if (loadCase.LoadType == LoadType.Temperature)
            {
                var loadCaseGradient = new AmLoadCase(LoadType.TemperatureGradient, loadCase);
                // The gradient case uses the same stamp settings as its temperature case.
                DataCenter.Instance.AmLoadCases.Add(loadCaseGradient, stamp != null, stamp);
            }

            // The script is built from the new case, so it repeats the name, type and category
            // given in the tuple.
            string script = ToScript(loadCase);
            ScriptManager.Instance.ScriptHistory.AddScript(script, true);
        }

        #endregion
    }
}
