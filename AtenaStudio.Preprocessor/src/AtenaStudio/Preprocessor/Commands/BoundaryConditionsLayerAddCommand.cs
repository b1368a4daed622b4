/*
 * Adds a layer to a moisture temperature boundary condition. TryParseScript resolves the script's
 * condition name, rejects conditions of any other type and pairs the condition with the raw second
 * argument. DoExecute passes that pair to processScriptParams. That method saves the condition
 * under the script execution stamp when one exists, calls AddLayer and then records the script
 * line.
 */
using System;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class BoundaryConditionsLayerAddCommand : BaseCommand, IScriptable
    {
        private static readonly BoundaryConditionsLayerAddCommand _instance;

        static BoundaryConditionsLayerAddCommand()
        {
            _instance = new BoundaryConditionsLayerAddCommand();
        }

        /// <summary>
        /// Gets and only instance of class <see cref="BoundaryConditionsLayerAddCommand"/>. 
        /// </summary>
        public static BoundaryConditionsLayerAddCommand Instance => _instance;

        private BoundaryConditionsLayerAddCommand()
        {
            
        }

        protected override void DoExecute(object parameter)
        {
            // Only a (condition, parameter text) tuple is accepted; any other parameter throws.
            if (parameter is Tuple<AmCondition, string>)
            {
                var param = parameter as Tuple<AmCondition, string>;
                processScriptParams(param.Item1, param.Item2);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// The script line holds the condition name and the parameter text under the names name and
        /// parameter.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<AmCondition, string>)
            {
                var param = parameter as Tuple<AmCondition, string>;
                AmCondition condition = param.Item1;
                string paramString = param.Item2;

                var line = ConvertHelper.ToStringSeparatedByComma(new object[] { condition.Name, paramString.ToString() },
                    new string[] { "name", "parameter" });

                return ScriptManager.CreateScript(GetType().Name, line);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            if (args.Length == 2)
            {
                if (!FindHelper.TryFindEntity(args[0].ToString(), DataCenter.Instance.AmConditions, out AmCondition condition))
                {
                    return false;
                }

                // The layer is added only to moisture temperature boundaries; any other condition
                // type gets an error message and the parse fails.
                if (condition is not AmMoistureTemperatureBoundary tof)
                {
                    RegularMessages.ErrorNotTypeOf(condition.Name ?? "", "moisture temperature boundary");
                    return false;
                }

                // The second argument is not parsed here; its text goes to AddLayer unchanged.
                var paramString = args[1].ToString();
                result = new Tuple<AmCondition, string>(tof, paramString);

                return true;
            }

            return false;
        }

        private void processScriptParams(AmCondition condition, string param)
        {
            // Saving before the change lets the script stamp bring the condition back to its state
            // before the layer was added; nothing is saved outside script execution.
            if (ActiveState.StampOfScriptExecuteCommand is not null)
            {
                DataCenter.Instance.AmConditions.Save(condition, ActiveState.StampOfScriptExecuteCommand);
            }

            condition.AddLayer(param);

            // The script line is recorded only after AddLayer has returned.
            string script = ToScript(new System.Tuple<AmCondition, string>(condition, param));
            ScriptManager.Instance.ScriptHistory.AddScript(script);
        }
    }
}
