/*
 * Singleton command that chooses which sub-generator a generator parameter of a boundary condition
 * uses, and logs that choice as a script line. DoExecute passes a tuple of the generator parameter
 * and the sub-generator name to the generic TemplateSubGeneratorSetCommand for AmCondition. It
 * then appends the ToScript encoding of the same tuple to the script history. TryParseScript
 * rebuilds the tuple from three arguments (condition name, parameter name, sub-generator name),
 * the same order ToScript writes them in.
 */
using System;
using System.Linq;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Set sub generator of a boundary condition generator parameter
    /// </summary>
    public sealed class BoundaryConditionSubGeneratorSetCommand : BaseCommand, IScriptable
    {
        /// <summary>The single instance</summary>
        private static readonly BoundaryConditionSubGeneratorSetCommand _instance;

        /// <summary>
        /// Runs once, before the type is first used; with the private constructor this keeps
        /// Instance the only object of the class.
        /// </summary>
        static BoundaryConditionSubGeneratorSetCommand()
        {
            _instance = new BoundaryConditionSubGeneratorSetCommand();
        }

        /// <summary>
        /// Gets the single instance of the <see cref="BoundaryConditionSubGeneratorSetCommand"/>.
        /// </summary>
        public static BoundaryConditionSubGeneratorSetCommand Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="BoundaryConditionSubGeneratorSetCommand"/> class from being created.
        /// </summary>
        private BoundaryConditionSubGeneratorSetCommand()
        {
        }

        /// <summary>
        /// Executes command
        /// </summary>
        /// <param name="parameter">command parameters</param>
        protected override void DoExecute(object parameter)
        {
            // Only a tuple of generator parameter and string is accepted; anything else throws
            // NotImplementedException.
            if (parameter is Tuple<GeneratorTemplateParameter<AmCondition>, string>)
            {
                // The script is built from the same tuple only after the set command returns, so
                // an exception there leaves the history unchanged.
                TemplateSubGeneratorSetCommand<AmCondition>.Instance.Execute(parameter);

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
            if (parameter is Tuple<GeneratorTemplateParameter<AmCondition>, string>)
            {
                Tuple<GeneratorTemplateParameter<AmCondition>, string> newParameter = parameter as Tuple<GeneratorTemplateParameter<AmCondition>, string>;

                // The "condition" value is the parameter's parent object name, which
                // TryParseScript later looks up in DataCenter.Instance.AmConditions; the three
                // labels must stay in the order the parser reads args[0] to args[2].
                string arguments = ConvertHelper.ToStringSeparatedByComma(
                    new object[]
                    {
                        newParameter.Item1.ParentObject.Name,
                        newParameter.Item1.Name,
                        newParameter.Item2
                    },
                    new string[]
                    {
                        "condition",
                        "parameter",
                        "subGenerator"
                    });

                // The command name in the script is the runtime class name, so renaming the class
                // changes recorded scripts.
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

            // A wrong argument count returns false with result null.
            if (args.Length == 3)
            {
                string amConditionName = args[0].ToString();
                string parameterName = args[1].ToString();
                string subGeneratorName = args[2].ToString();

                AmCondition amCondition;
                // An unknown condition name returns false without building a result.
                if (!FindHelper.TryFindEntity(amConditionName, DataCenter.Instance.AmConditions, out amCondition))
                {
                    return false;
                }

                // A null parameter collection and a missing name both end in the same not-found
                // message and false, instead of an exception.
                if (amCondition.GeneratorParameters == null || amCondition.GeneratorParameters.FirstOrDefault(g => g.Name == parameterName) == null)
                {
                    RegularMessages.ErrorNotFoundEntity(
                        "GeneratorTemplateParameter<AmCondition>",
                        parameterName);
                    return false;
                }

                // The check above guarantees a match here; if several parameters share the name,
                // the first one is taken.
                GeneratorTemplateParameter<AmCondition> parameter = amCondition.GeneratorParameters.FirstOrDefault(g => g.Name == parameterName);

                // The sub-generator name is not resolved against the condition here; it stays a
                // plain string in the result.
                result = new Tuple<GeneratorTemplateParameter<AmCondition>, string>(parameter, subGeneratorName);

                return true;
            }

            return false;
        }
    }
}
