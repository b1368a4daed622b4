/*
 * Singleton command that changes one coordinate (x, y or z) of a CcVector3d property of a boundary
 * condition, where the property is picked by name through reflection. DoExecute does the work
 * itself in processScriptParams rather than delegating to another command. processScriptParams
 * saves the condition under the script-execution stamp when one is set, reads the vector, replaces
 * one coordinate and writes it back. It records a script line only when the stored value differs
 * from the old one. TryParseScript checks four arguments in order (condition name, property name,
 * axis, value), reporting each failure through RegularMessages, and ToScript writes them in that
 * same order.
 */
using System;
using System.Reflection;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Command sets one coordinate of a vector property of a boundary condition
    /// </summary>
    public sealed class BoundaryConditionVectorSetCommand : BaseCommand, IScriptable
    {
        /// <summary>The single instance</summary>
        private static readonly BoundaryConditionVectorSetCommand _instance;

        /// <summary>
        /// Runs once, before the type is first used; with the private constructor this keeps
        /// Instance the only object of the class.
        /// </summary>
        static BoundaryConditionVectorSetCommand()
        {
            _instance = new BoundaryConditionVectorSetCommand();
        }

        /// <summary>
        /// Gets the single instance of the <see cref="BoundaryConditionVectorSetCommand"/>.
        /// </summary>
        public static BoundaryConditionVectorSetCommand Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="BoundaryConditionVectorSetCommand"/> class from being created.
        /// </summary>
        private BoundaryConditionVectorSetCommand()
        {
        }

        /// <summary>
        /// Executes command
        /// </summary>
        /// <param name="parameter">command parameters</param>
        protected override void DoExecute(object parameter)
        {
            // Only a tuple of condition, property name, axis and value is accepted; any other
            // parameter throws NotImplementedException.
            if (parameter is Tuple<AmCondition, string, string ,double>)
            {
                Tuple<AmCondition, string, string, double> scriptParams = parameter as Tuple<AmCondition, string, string, double>;

                // No checks are made here, so a property name that is unknown or not a vector
                // throws inside processScriptParams. Callers should pass values that
                // TryParseScript would accept.
                this.processScriptParams(scriptParams.Item1, scriptParams.Item2, scriptParams.Item3, scriptParams.Item4);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Encodes command
        /// </summary>
        /// <param name="parameter">command parameters</param>
        /// <returns>
        /// command encoded to string
        /// </returns>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<AmCondition, string, string, double>)
            {
                Tuple<AmCondition, string, string, double> scriptParams = parameter as Tuple<AmCondition, string, string, double>;

                AmCondition con = scriptParams.Item1;
                string parameterName = scriptParams.Item2;
                string axis = scriptParams.Item3;
                double value = scriptParams.Item4;

                // The labels name, parameter, coord and value line up with args[0] to args[3] as
                // TryParseScript reads them.
                string arguments = ConvertHelper.ToStringSeparatedByComma(
                    new object[]
                    {
                        con.Name,
                        parameterName,
                        axis,
                        value
                    }, new string[]
                    {
                        "name",
                        "parameter",
                        "coord",
                        "value"
                    });

                return ScriptManager.CreateScript(this.GetType().Name, arguments, string.Empty);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Decodes command from script
        /// </summary>
        /// <param name="args">script parameters</param>
        /// <param name="result">decoded command</param>
        /// <returns>
        ///   <c>true</c> if decoding was successful otherwise <c>false</c>
        /// </returns>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            if (args.Length == 4)
            {
                AmCondition condition;
                if (!FindHelper.TryFindEntity(args[0].ToString(), DataCenter.Instance.AmConditions, out condition))
                {
                    return false;
                }

                string parameterName = args[1].ToString();

                // The lookup matches a public property by its exact, case-sensitive name, so
                // "position" would not find a property called Position.
                PropertyInfo property = condition.GetType().GetProperty(parameterName);
                if (property == null)
                {
                    RegularMessages.ErrorNotFoundProperty(condition.Name, parameterName);
                    return false;
                }

                // A null property value also fails this is-check and is reported as not being a
                // vector.
                if (!(property.GetValue(condition) is CcVector3d))
                {
                    RegularMessages.ErrorNotTypeOf(parameterName, "vector3d");
                    return false;
                }

                // The axis is lower-cased first, so "X" is accepted and stored as "x"; anything
                // other than x, y or z is rejected.
                string axis = args[2].ToString().ToLower();
                if (axis != "x" && axis != "y" && axis != "z")
                {
                    RegularMessages.ErrorNotValues(
                        condition.Name + "-geometry", parameterName, new string[] { "x", "y", "z" });
                    return false;
                }

                double newValue;
                // The value is turned into invariant text and parsed as a double; a failed parse
                // returns false with result null.
                if (!ParserHelper.TryParse(args[3].ToInvariantString(), out newValue, MessageDisplayType.MLCenter, true))
                {
                    return false;
                }

                result = new Tuple<AmCondition, string, string, double>(condition, parameterName, axis, newValue);
                return true;
            }

            return false;
        }

        private void processScriptParams(AmCondition condition, string parameter, string coord, double value)
        {
            #region script history
            // The save happens before any change to the property, so whatever Save stores reflects
            // the condition as it was.
            if (ActiveState.StampOfScriptExecuteCommand != null)
            {
                DataCenter.Instance.AmConditions.Save(condition, ActiveState.StampOfScriptExecuteCommand);
            }
            #endregion

            // There is no null check here; the property name must exist, as TryParseScript
            // verifies on the script path.
            PropertyInfo property = condition.GetType().GetProperty(parameter);

            var oldValue = property.GetValue(condition);

            // The cast throws InvalidCastException if the property does not hold a CcVector3d.
            CcVector3d vec = (CcVector3d)oldValue;
            // The coordinate is lower-cased again for callers that bypass TryParseScript; for
            // example, "Y" sets vec.Y and is recorded as "y".
            string lowerCoord = coord.ToLower();
            switch (lowerCoord)
            {
                case @"x":
                    vec.X = value;
                    break;
                case @"y":
                    vec.Y = value;
                    break;
                case @"z":
                    vec.Z = value;
                    break;
                default:
                    // Reached for any axis other than x, y or z; by this point the save above has
                    // already run.
                    throw new ArgumentException();
            }

            // The changed vector is written back through the property setter.
            property.SetValue(condition, vec);

            // The old and new values are compared by their coordinates.
            if (!Equals(oldValue, property.GetValue(condition)))
            {
                #region Script history
                // The script carries the new value and the lower-cased axis; for example, setting
                // "X" to 2.5 records coord "x" and value 2.5.
                string script = this.ToScript(new Tuple<AmCondition, string, string, double>(condition, parameter, lowerCoord, value));
                ScriptManager.Instance.ScriptHistory.AddScript(script);
                #endregion
            }
        }
    }
}
