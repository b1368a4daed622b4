using System;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Boundary condition sub generator: run command
    /// </summary>
    public sealed class BoundaryConditionSubGeneratorRunCommand : BaseCommand, IScriptable
    {
        /// <summary>
        /// The single instance
        /// </summary>
        private static readonly BoundaryConditionSubGeneratorRunCommand _instance;

        /// <summary>
        /// Initializes static members of the <see cref="BoundaryConditionSubGeneratorRunCommand" /> class.
        /// </summary>
        static BoundaryConditionSubGeneratorRunCommand()
        {
            _instance = new BoundaryConditionSubGeneratorRunCommand();
        }

        /// <summary>
        /// Gets the single instance of the <see cref="BoundaryConditionSubGeneratorRunCommand"/>.
        /// </summary>
        public static BoundaryConditionSubGeneratorRunCommand Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="BoundaryConditionSubGeneratorRunCommand"/> class from being created.
        /// </summary>
        private BoundaryConditionSubGeneratorRunCommand()
        { }

        /// <summary>
        /// Executes command
        /// </summary>
        /// <param name="parameter">command parameters</param>
        protected override void DoExecute(object parameter)
        {
            // The generic run command does the work before the script is recorded; if it throws,
            // nothing is added to history.
            if (parameter is Tuple<AmCondition, TemplateGenerator<AmCondition>>)
            {
                TemplateSubGeneratorRunCommand<AmCondition>.Instance.Execute(parameter);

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
            if (parameter is Tuple<AmCondition, TemplateGenerator<AmCondition>>)
            {
                Tuple<AmCondition, TemplateGenerator<AmCondition>> condSubGen = parameter as Tuple<AmCondition, TemplateGenerator<AmCondition>>;

                // The condition name and then the sub-generator name, in the order TryParseScript
                // reads them back.
                string arguments = ConvertHelper.ToStringSeparatedByComma(
                    new object[]
                    {
                        condSubGen.Item1.Name,
                        condSubGen.Item2.Name
                    },
                    new string[]
                    {
                        "condition",
                        "subGenerator"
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

            // Two arguments: the condition name and the sub-generator name.
            if (args.Length == 2)
            {
                string amConditionName = args[0].ToString();
                string subGeneratorName = args[1].ToString();

                AmCondition amCondition;

                if (!FindHelper.TryFindEntity(amConditionName, DataCenter.Instance.AmConditions, out amCondition))
                {
                    return false;
                }

                TemplateGenerator<AmCondition> subGenerator;
                // The sub-generator name from the script is turned into a key with the condition's
                // prototype before the lookup, so the same short name finds a different
                // sub-generator for each prototype.
                if (!FindHelper.TryFindEntity(
                    TemplatesManager.GetGenOrSubGenKey(amCondition.Prototype, subGeneratorName),
                    amCondition.SubGenerators,
                    out subGenerator))
                {
                    return false;
                }

                result = new Tuple<AmCondition, TemplateGenerator<AmCondition>>(amCondition, subGenerator);
            }

            // The result stays null on a wrong argument count or a failed lookup, so it decides
            // the return value.
            return result != null;
        }
    }
}
