/*
 * Singleton command that changes one parameter of a boundary condition's sub-generator and records
 * the change as a script line. DoExecute takes a tuple of sub-generator, parameter, value text and
 * unit. It hands that tuple to the generic TemplateSubGeneratorEditCommand for AmCondition, then
 * encodes the same tuple with ToScript and appends it to the script history. TryParseScript goes
 * the other way, turning five script arguments back into that tuple by resolving the condition,
 * then the sub-generator, then the parameter, so a recorded line can be replayed. ToScript and
 * TryParseScript share one argument order: condition, subGenerator, parameter, value, unit.
 */
using System;
using System.Linq;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Edit condition subgenerator parameter
    /// </summary>
    public sealed class BoundaryConditionSubGeneratorEditCommand : BaseCommand, IScriptable
    {
        /// <summary>
        /// The single instance
        /// </summary>
        private static readonly BoundaryConditionSubGeneratorEditCommand _instance;

        /// <summary>
        /// Initializes static members of the <see cref="BoundaryConditionSubGeneratorEditCommand" /> class.
        /// </summary>
        static BoundaryConditionSubGeneratorEditCommand()
        {
            // Runs once, before the type is first used; with the private constructor this keeps
            // Instance the only object of the class.
            _instance = new BoundaryConditionSubGeneratorEditCommand();
        }

        /// <summary>
        /// Gets the single instance of the <see cref="BoundaryConditionSubGeneratorEditCommand"/>.
        /// </summary>
        public static BoundaryConditionSubGeneratorEditCommand Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="BoundaryConditionSubGeneratorEditCommand"/> class from being created.
        /// </summary>
        private BoundaryConditionSubGeneratorEditCommand()
        { }

        /// <summary>
        /// Executes command
        /// </summary>
        /// <param name="parameter">command parameters</param>
        protected override void DoExecute(object parameter)
        {
            // Only this exact four-item tuple is accepted; any other parameter, including a tuple
            // with different type arguments, throws NotImplementedException.
            if (parameter is Tuple<TemplateGenerator<AmCondition>, TemplateParameter<AmCondition>, string, string>)
            {
                // The edit is applied before the script is built, so if Execute throws, nothing is
                // added to the history.
                TemplateSubGeneratorEditCommand<AmCondition>.Instance.Execute(parameter);

                string script = this.ToScript(parameter);
                ScriptManager.Instance.ScriptHistory.AddScript(script);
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
            if (parameter is Tuple<TemplateGenerator<AmCondition>, TemplateParameter<AmCondition>, string, string>)
            {
                Tuple<TemplateGenerator<AmCondition>, TemplateParameter<AmCondition>, string, string> param = parameter as Tuple<TemplateGenerator<AmCondition>, TemplateParameter<AmCondition>, string, string>;

                // Values and labels are paired by position, so both arrays must keep the same
                // length and order, which is also the order TryParseScript reads args[0] to
                // args[4]; the "condition" value is the sub-generator's parent object name.
                string arguments = ConvertHelper.ToStringSeparatedByComma(
                   new object[]
                    {
                        param.Item1.ParentObject.Name,
                        param.Item1.Name,
                        param.Item2.Name,
                        param.Item3,
                        param.Item4
                    },
                    new string[]
                    {
                        "condition",
                        "subGenerator",
                        "parameter",
                        "value",
                        "unit"
                    });

                // The command name written into the script is the runtime class name, so renaming
                // the class changes what recorded scripts contain.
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

            // Any other argument count returns false with result left null.
            if (args.Length == 5)
            {
                string amCondition = args[0].ToString();
                // First: try find for current BC
                AmCondition condition = DataCenter.Instance.AmConditions.FirstOrDefault(am => am.Name == amCondition);

                // Second: try find for current editing BC
                if (condition == null)
                {
                    // The as cast gives null when the templated object is not an AmCondition, and
                    // that case falls through to the failure branch below.
                    condition = ActiveState.TemplatedObject as AmCondition;
                }

                // If neither the first nor the second is found - exit with error
                if (condition == null)
                {
                    // Whatever this lookup yields, the method returns false here.
                    FindHelper.TryFindEntity(amCondition, DataCenter.Instance.AmConditions, out condition);
                    return false;
                }

                string subGenerator = args[1].ToString();
                TemplateGenerator<AmCondition> subGen;
                // The sub-generator is matched by a key built from the condition's prototype and
                // the script name, not by the raw name.
                if (!FindHelper.TryFindEntity(TemplatesManager.GetGenOrSubGenKey(condition.Prototype, subGenerator), condition.SubGenerators, out subGen))
                {
                    return false;
                }

                string parameter = args[2].ToString();
                TemplateParameter<AmCondition> param = null;

                // Grid columns are searched before the sub-generator's own parameters, so a
                // matching column wins over a top-level parameter of the same name.
                foreach (var tempGrid in subGen.Parameters.Values.OfType<GridTemplateParameter<AmCondition>>())
                {
                    foreach (var column in tempGrid.Columns)
                    {
                        if (column.Name == parameter)
                        {
                            param = column;
                            break;
                        }
                    }

                    // The break above leaves only the column loop; this check stops the outer loop
                    // at the first grid that holds a match.
                    if (param != null)
                        break;
                }

                // Only when no column matched is the name looked up among the sub-generator's
                // top-level parameters.
                if (param == null && !FindHelper.TryFindEntity(parameter, subGen.Parameters, out param))
                {
                    return false;
                }

                string value = args[3].ToInvariantString();

                // A null fifth argument gives a null unit instead of an exception, while a null in
                // the earlier arguments would throw at ToString.
                string unit = args[4] != null ? args[4].ToString() : null;

                // The tuple has the exact type DoExecute checks for, so a parsed result can be
                // passed straight to Execute.
                result = new Tuple<TemplateGenerator<AmCondition>, TemplateParameter<AmCondition>, string, string>
                         (subGen, param, value, unit);

                return true;
            }

            return false;
        }
    }
}
