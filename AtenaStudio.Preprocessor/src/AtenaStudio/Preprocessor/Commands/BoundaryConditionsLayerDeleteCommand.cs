/*
 * Removes an insulating layer, chosen by id, from a moisture temperature boundary condition.
 * TryParseScript turns a condition name and a layer id into a (condition, layer) pair. DoExecute
 * passes the pair to processScriptParams, which saves the condition under the script execution
 * stamp when one exists and calls DeleteLayer. A script line holding the condition and the layer
 * id is recorded only when a layer was actually removed.
 */
using System;
using System.Linq;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class BoundaryConditionsLayerDeleteCommand : BaseCommand, IScriptable
    {
        private static readonly BoundaryConditionsLayerDeleteCommand _instance;

        static BoundaryConditionsLayerDeleteCommand()
        {
            _instance = new BoundaryConditionsLayerDeleteCommand();
        }

        /// <summary>
        /// Gets and only instance of class <see cref="BoundaryConditionsLayerDeleteCommand"/>. 
        /// </summary>
        public static BoundaryConditionsLayerDeleteCommand Instance => _instance;

        private BoundaryConditionsLayerDeleteCommand()
        {
            
        }

        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<AmCondition, InsulatingLayer>)
            {
                var param = parameter as Tuple<AmCondition, InsulatingLayer>;
                processScriptParams(param.Item1, param.Item2);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// ToScript takes a (condition, int) tuple rather than the layer, so the script line stores
        /// the layer's id, the same form TryParseScript reads back.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<AmCondition, int>)
            {
                var param = parameter as Tuple<AmCondition, int>;
                AmCondition condition = param.Item1;
                int id = param.Item2;

                var line = ConvertHelper.ToStringSeparatedByComma(new object[] { condition.Name, id.ToString() },
                    new string[] { "name", "id" });

                return ScriptManager.CreateScript(GetType().Name, line);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// For args ("B1", "3"), the condition named B1 is found, checked to be a moisture
        /// temperature boundary, and "3" is parsed to id 3. The result is B1 paired with its
        /// insulating layer whose Id is 3, or false with a not-found message if no layer has that
        /// id.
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

                if (condition is AmMoistureTemperatureBoundary toft)
                {
                    // A second argument that does not parse as an integer makes the parse fail
                    // without a message here.
                    if (!ParserHelper.TryParse(args[1].ToString(), out int id))
                    {
                        return false;
                    }

                    var il = toft.InsulatingLayers.FirstOrDefault(l => l.Id == id);

                    if (il is null)
                    {
                        RegularMessages.ErrorNotFoundEntity("Insulating layer of \"" + condition.Name + "\"", id);
                        return false;
                    }

                    result = new Tuple<AmCondition, InsulatingLayer>(toft, il);

                    return true;
                }
                else
                {
                    RegularMessages.ErrorNotTypeOf(condition.Name ?? "", "condition");
                    return false;
                }
            }

            return false;
        }

        private void processScriptParams(AmCondition condition, InsulatingLayer layer)
        {
            // Saving first lets the script stamp bring the removed layer back; nothing is saved
            // outside script execution.
            if (ActiveState.StampOfScriptExecuteCommand is not null)
            {
                DataCenter.Instance.AmConditions.Save(condition, ActiveState.StampOfScriptExecuteCommand);
            }

            // A script line is written only when a layer was removed, so a missing id leaves the
            // history unchanged.
            if (DeleteLayer(condition, layer.Id))
            {
                string script = ToScript(new Tuple<AmCondition, int>(condition, layer.Id));
                ScriptManager.Instance.ScriptHistory.AddScript(script);
            }
        }

        /// <summary>
        /// Requires a moisture temperature boundary, since the condition is cast to that type to
        /// reach its layers. Removes the first layer with the given id and returns whether one was
        /// found.
        /// </summary>
        public bool DeleteLayer(AmCondition condition, int id)
        {
            var item = (condition as AmMoistureTemperatureBoundary).InsulatingLayers.FirstOrDefault(b => b.Id == id);

            if (item is null)
            {
                return false;
            }

            (condition as AmMoistureTemperatureBoundary).InsulatingLayers.Remove(item);

            return true;
        }
    }
}
