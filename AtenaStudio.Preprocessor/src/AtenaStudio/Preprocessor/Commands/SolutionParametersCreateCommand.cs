/*
 * Creates a named set of solution parameters and records the action as a script line. DoExecute
 * picks a path by parameter type: null opens the parameters dialog, a string (the name
 * TryParseScript passes on when a script is replayed) creates a set with that name, and an
 * AmParameters object is added as it is. Each path adds the set to
 * DataCenter.Instance.AmParameters and writes a script line through ToScript, so the history can
 * recreate the set by name. Undo and Redo hand that same collection to the base class.
 */
using System;
using System.Collections.Generic;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Helpers;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class SolutionParametersCreateCommand:UndoableCommand, AtenaStudio.Preprocessor.Interfaces.IScriptable 
    {
        /// <summary>
        /// The one shared instance, built in the static constructor; the private constructor keeps
        /// callers on Instance.
        /// </summary>
        private static readonly SolutionParametersCreateCommand _instance;

        static SolutionParametersCreateCommand() 
        {
            _instance = new SolutionParametersCreateCommand();
        }

        public static SolutionParametersCreateCommand Instance 
        {
            get { return _instance; }
        }

        private SolutionParametersCreateCommand()
            : base("Create solution parameters") 
        { }

        /// <summary>
        /// The type checks run in order, and any other parameter type ends in
        /// NotImplementedException, so callers must pass null, a name string or an AmParameters.
        /// </summary>
        protected override void DoExecute(object parameter) 
        {
            if (parameter == null)
            {
                createNewParameters();
                return;
            }
            else if (parameter is string)
            {
                addParameters(parameter as string);
                return;
            }
            else if (parameter is AmParameters)
            {
                addParameters(parameter as AmParameters);
                return;
            }

            throw new NotImplementedException();
        }

        public override void Undo(CommandStamp stamp)
        {
            UndoAndLink(stamp, DataCenter.Instance.AmParameters);
        }
        
        public override void Redo(CommandStamp stamp) 
        {
            RedoAndLink(stamp, DataCenter.Instance.AmParameters);
        }
        
        /// <summary>
        /// Only Name goes into the script, under the label "name", so replaying the line rebuilds a
        /// set from its name alone and carries no other property values.
        /// </summary>
        public string ToScript(object parameter) 
        {
            if (parameter is AmParameters)
            {
                AmParameters parameters = parameter as AmParameters;
                string args = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { parameters.Name },
                    new string[] { "name" });

                return ScriptManager.CreateScript(
                    GetType().Name,
                    args);
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Takes exactly one argument and hands it on as the name; with any other count the script
        /// line is rejected.
        /// </summary>
        public bool TryParseScript(object[] args, out object result) 
        {
            result = null;
            
            if (args.Length == 1) 
            {
                result = args[0] as string;
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Runs when a script is replayed: undo is recorded only while a script-execute command is
        /// active, and that command's stamp groups this addition with it.
        /// </summary>
        private void addParameters(string parametersName)
        {
            AmParameters parameters = new AmParameters()
            {
                Name = parametersName
            };
            
            DataCenter.Instance.AmParameters.Add(
                parameters,
                ActiveState.StampOfScriptExecuteCommand != null,
                ActiveState.StampOfScriptExecuteCommand);

            string script = ToScript(parameters);
            ScriptManager.Instance.ScriptHistory.AddScript(script);
        }

        /// <summary>
        /// Adds with undo enabled but no stamp passed, then logs the same name-only script as the
        /// other paths.
        /// </summary>
        private void addParameters(AmParameters parameters)
        {
            DataCenter.Instance.AmParameters.Add(parameters, true);

            string script = ToScript(parameters);
            ScriptManager.Instance.ScriptHistory.AddScript(script);
        }

        /// <summary>
        /// The batch opens before the dialog so the script line can be kept or dropped as one unit:
        /// EndBatchScript commits it when DialogResult is true, and CancelBatchScript drops it on
        /// false or null.
        /// </summary>
        private void createNewParameters() 
        {
            AmParametersViewModel vm = new AmParametersViewModel();

            ScriptManager.Instance.ScriptHistory.BeginBatchScript();
            // The script is built from vm.Model before the dialog opens, so it carries the name
            // held at that moment, not one typed in the dialog.
            string script = ToScript(vm.Model);
            ScriptManager.Instance.ScriptHistory.AddScript(script);
            
            PreWindowManager.Instance.ShowDialog(DialogTypes.SolutionParameters, true, vm);

            if (vm.DialogResult.GetValueOrDefault())
            {
                // The set is added under this command's Stamp, and SendUndoAdded then registers
                // the step so that Undo and Redo can act on it.
                DataCenter.Instance.AmParameters.Add(vm.Parameters, true, Stamp);
                vm.Parameters.ValidateAllAndUpdateHasProperties();

                SendUndoAdded(this);

                ScriptManager.Instance.ScriptHistory.EndBatchScript();
            }
            else
            {
                ScriptManager.Instance.ScriptHistory.CancelBatchScript();
            }
        }
    }
}
