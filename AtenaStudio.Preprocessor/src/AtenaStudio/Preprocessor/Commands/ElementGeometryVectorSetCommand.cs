/*
 * Sets one coordinate of a vector-valued geometry property chosen by name, and records the change
 * as a script line. TryParseScript turns four script arguments into a tuple after checking the
 * element type, the property, its vector type, the coordinate and the number. DoExecute passes
 * that tuple to processScriptParams. processScriptParams saves a snapshot when a script stamp is
 * active, writes the coordinate through reflection, and adds a script line when the value read
 * back differs. ToScript writes the same four arguments in the order TryParseScript reads them, so
 * a recorded line can be parsed again.
 */
using System;
using System.Reflection;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Sets one coordinate (x, y or z) of a CcVector3d property on an element type's geometry,
    /// found by name through reflection.
    /// </summary>
    public sealed class ElementGeometryVectorSetCommand : BaseCommand, IScriptable
    {
        /// <summary>
        /// The only instance; the private constructor keeps callers on Instance.
        /// </summary>
        private static readonly ElementGeometryVectorSetCommand _instance = new ElementGeometryVectorSetCommand();

        public static ElementGeometryVectorSetCommand Instance
        {
            get { return _instance; }
        }

        private ElementGeometryVectorSetCommand()
        {
        }

        /// <summary>
        /// Accepts only the tuple shape that TryParseScript produces; any other parameter throws
        /// NotImplementedException.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            // Parameter: Tuple<ElementType, string, string, double>
            if (parameter is Tuple<ElementType, string, string, double>)
            {
                Tuple<ElementType, string, string, double> values = parameter as Tuple<ElementType, string, string, double>;
                processScriptParams(values.Item1, values.Item2, values.Item3, values.Item4);
            }
            else
                throw new NotImplementedException();
        }

        public string ToScript(object parameter)
        {
            if (parameter is Tuple<ElementType, string, string, double>)
            {
                Tuple<ElementType, string, string, double> values = parameter as Tuple<ElementType, string, string, double>;
                ElementType elType = values.Item1;
                string propertyName = values.Item2;
                string coord = values.Item3;
                double coordValue = values.Item4;

                // The order name, parameter, coord, value matches args[0] to args[3] in
                // TryParseScript. For example, type "E1", property "P", coord "y" and value 2.5
                // give four named arguments in that order.
                var script = new object[] { elType.Name, propertyName, coord, coordValue }.ToStringSeparatedByComma(new string[] { "name", "parameter", "coord", "value" });

                return ScriptManager.CreateScript(this.GetType().Name, script);
            }
            else
                throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // A wrong argument count returns false with no message, unlike the failed lookups
            // below, which report through MLCenter.
            if (args.Length == 4)
            {
                ElementType elType;
                // TryFindEntity shows its own message on failure, so this method adds none.
                if (FindHelper.TryFindEntity(args[0].ToString(), DataCenter.Instance.ElementTypes, out elType, MessageDisplayType.MLCenter) == false)
                    return false;

                string propertyName = args[1].ToString();
                // The name is looked up on the geometry's runtime type, so only properties of that
                // concrete geometry class are found.
                PropertyInfo propertyInfo = elType.Geometry.GetType().GetProperty(propertyName);
                if (propertyInfo == null)
                {
                    RegularMessages.ErrorNotFoundProperty(elType.Name, propertyName, MessageDisplayType.MLCenter);
                    return false;
                }
                else if (!(propertyInfo.GetValue(elType.Geometry) is CcVector3d))
                {
                    RegularMessages.ErrorNotTypeOf(propertyName, "vector3d", MessageDisplayType.MLCenter);
                    return false;
                }

                // Accepted without regard to case and normalized to lowercase for both execution
                // and recording.
                string coord = args[2].ToString().ToLower();
                if (!(coord == "x" || coord == "y" || coord == "z"))
                {
                    RegularMessages.ErrorNotValues(elType.Name + "-geometry", propertyName, new string[] { "x", "y", "z" }, MessageDisplayType.MLCenter);
                    return false;
                }

                double value;
                // Invariant text keeps decimal points stable across cultures.
                if (ParserHelper.TryParse<double>(args[3].ToInvariantString(), out value, MessageDisplayType.MLCenter) == false)
                    return false;

                // The tuple has the shape DoExecute expects, so a parsed line can be executed
                // directly.
                result = Tuple.Create(elType, propertyName, coord, value);
                return true;
            }

            return false;
        }

        private void processScriptParams(ElementType elType, string parameter, string coord, double value)
        {
            // The snapshot is taken before any change and only when a script stamp is active, so
            // the saved state is the one from before this command.
            if (ActiveState.StampOfScriptExecuteCommand != null)
                DataCenter.Instance.ElementTypes.Save(elType, ActiveState.StampOfScriptExecuteCommand);

            // The property name and vector type are checked only in TryParseScript; this method
            // relies on its callers having passed those checks.
            PropertyInfo propertyInfo = elType.Geometry.GetType().GetProperty(parameter);
            object current = propertyInfo.GetValue(elType.Geometry);
            // The read value is changed in place and then reassigned, so the geometry's setter
            // sees the new coordinates.
            CcVector3d newVector = (CcVector3d)current;

            // The coordinate is lowered again because DoExecute callers may pass any case, so "Y"
            // sets Y. Any other letter, such as "w", reaches the default branch and throws
            // ArgumentException.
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

            propertyInfo.SetValue(elType.Geometry, newVector);

            // The coordinates are compared; the script is recorded only when the getter now returns
            // a different vector than before.
            if (!Equals(current, propertyInfo.GetValue(elType.Geometry)))
            {
                // The lowercased coordinate is recorded, so a call made with "X" is written as
                // "x".
                var script = this.ToScript(Tuple.Create(elType, parameter, lowerCoord, value));
                ScriptManager.Instance.ScriptHistory.AddScript(script, true);
            }
        }
    }
}
