/*
 * Sets one coordinate of a vector-valued property on a reinforcement layer of a shell element
 * type, and records the change as a script line. TryParseScript does most of the checking: it
 * resolves the element type, requires shell geometry, finds the layer by id, requires the named
 * property to hold a CcVector3d and the coordinate to be x, y or z, and parses the value.
 * processScriptParams saves the element type under the active script stamp, writes the coordinate
 * back by reflection, and records a line only when the stored vector changed.
 */
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using System;
using System.Linq;
using System.Reflection;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class ElementGeometryReinfLayerVectorSetCommand : BaseCommand, IScriptable
    {
        private static readonly ElementGeometryReinfLayerVectorSetCommand _instance = new ElementGeometryReinfLayerVectorSetCommand();

        public static ElementGeometryReinfLayerVectorSetCommand Instance
        {
            get { return _instance; }
        }

        private ElementGeometryReinfLayerVectorSetCommand()
        {
        }

        protected override void DoExecute(object parameter)
        {
            // Parameter: Tuple<ElementType, ShellReinfLayer, string, string, double>
            if (parameter is Tuple<ElementType, ShellReinfLayer, string, string, double>)
            {
                Tuple<ElementType, ShellReinfLayer, string, string, double> values = parameter as Tuple<ElementType, ShellReinfLayer, string, string, double>;
                processScriptParams(values.Item1, values.Item2, values.Item3, values.Item4, values.Item5);
            }
            else
                throw new NotImplementedException();
        }

        public string ToScript(object parameter)
        {
            // ToScript takes the layer as an integer id, not the ShellReinfLayer object that
            // DoExecute receives. processScriptParams passes layer.Id in that position.
            if (parameter is Tuple<ElementType, int, string, string, double>)
            {
                Tuple<ElementType, int, string, string, double> values = parameter as Tuple<ElementType, int, string, string, double>;
                ElementType elType = values.Item1;
                int layerId = values.Item2;
                string propertyName = values.Item3;
                string coord = values.Item4;
                double coordValue = values.Item5;

                var script = new object[] { elType.Name, layerId.ToString(), propertyName, coord, coordValue }.ToStringSeparatedByComma(new string[] { "name", "id", "parameter", "coord", "value" });

                return ScriptManager.CreateScript(this.GetType().Name, script);
            }
            else
                throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // Checks run in argument order and stop at the first failure. Each failure is reported
            // to MLCenter, and false is returned with result still null.
            if (args.Length == 5)
            {
                ElementType elType;
                if (FindHelper.TryFindEntity(args[0].ToString(), DataCenter.Instance.ElementTypes, out elType, MessageDisplayType.MLCenter) == false)
                    return false;

                int layerId;
                GeometryShell geometryShell = elType.Geometry as GeometryShell;
                if (geometryShell == null)
                {
                    RegularMessages.ErrorNotTypeOf(elType.Name + "-geometry", "shell", MessageDisplayType.MLCenter);
                    return false;
                }

                if (ParserHelper.TryParse<int>(args[1].ToString(), out layerId, MessageDisplayType.MLCenter) == false)
                    return false;

                // The layer is picked by its Id value, not by its position in ReinforcementLayers;
                // if ids repeat, the first match wins.
                ShellReinfLayer layer = geometryShell.ReinforcementLayers.FirstOrDefault(l => l.Id == layerId);
                if (layer == null)
                {
                    RegularMessages.ErrorNotFoundEntity("Reinforcement layer of \"" + elType.Name + "\"", layerId, MessageDisplayType.MLCenter);
                    return false;
                }

                string propertyName = args[2].ToString();
                PropertyInfo propertyInfo = layer.GetType().GetProperty(propertyName);
                if (propertyInfo == null)
                {
                    RegularMessages.ErrorNotFoundProperty("reinforcement layer", propertyName, MessageDisplayType.MLCenter);
                    return false;
                }
                else if (!(propertyInfo.GetValue(layer) is CcVector3d))
                {
                    RegularMessages.ErrorNotTypeOf(propertyName, "vector3d", MessageDisplayType.MLCenter);
                    return false;
                }

                // The coordinate is lowercased, so X, Y and Z are accepted too, and the lowercased
                // form goes into the result tuple.
                string coord = args[3].ToString().ToLower();
                if (!(coord == "x" || coord == "y" || coord == "z"))
                {
                    RegularMessages.ErrorNotValues(elType.Name, propertyName, new string[] { "x", "y", "z" }, MessageDisplayType.MLCenter);
                    return false;
                }

                double value;
                if (ParserHelper.TryParse<double>(args[4].ToInvariantString(), out value, MessageDisplayType.MLCenter) == false)
                    return false;

                result = Tuple.Create(elType, layer, propertyName, coord, value);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Inputs are not checked again here, so parameter must name a CcVector3d property on the
        /// layer. Any coordinate other than x, y or z, in any case, throws ArgumentException after
        /// the element type has been saved.
        /// </summary>
        private void processScriptParams(ElementType elType, ShellReinfLayer layer, string parameter, string coord, double value)
        {
            if (ActiveState.StampOfScriptExecuteCommand != null)
                DataCenter.Instance.ElementTypes.Save(elType, ActiveState.StampOfScriptExecuteCommand);

            PropertyInfo propertyInfo = layer.GetType().GetProperty(parameter);
            object current = propertyInfo.GetValue(layer);
            CcVector3d newVector = (CcVector3d)current;
            // The old coordinates are copied into doubles before the edit, so the comparison below
            // still sees the earlier values even if newVector is the very object the property
            // holds.
            double oldX = newVector.X, oldY = newVector.Y, oldZ = newVector.Z;

            string lowerCoord = coord.ToLower();
            switch (lowerCoord)
            {
                case "x":
                    newVector.X = value;
                    break;
                case "y":
                    newVector.Y = value;
                    break;
                case "z":
                    newVector.Z = value;
                    break;
                default:
                    throw new ArgumentException();
            }

            propertyInfo.SetValue(layer, newVector);

            // Compares coordinates: the script line is recorded only when the property now holds a
            // vector that differs from the one read.
            CcVector3d stored = (CcVector3d)propertyInfo.GetValue(layer);
            // For example, setting y to 2.5 on (1, 0, 0) stores (1, 2.5, 0) and records a line
            // with coord y, while setting y to 0 on the same vector records nothing.
            if (stored.X != oldX || stored.Y != oldY || stored.Z != oldZ)
            {
                var script = this.ToScript(Tuple.Create(elType, layer.Id, parameter, lowerCoord, value));
                ScriptManager.Instance.ScriptHistory.AddScript(script, true);
            }
        }
    }
}
