/*
 * Assigns a sub generator, by name, to a generator parameter of an element type template. The work
 * is delegated to the generic TemplateSubGeneratorSetCommand for ElementType, and a script line is
 * then recorded. When parsed from script, the only accepted parameter is the bond-law generator
 * parameter of an RECurveType, so scripts naming any other element type or parameter are rejected
 * with an error message. ToScript and TryParseScript share the three-argument order: element type,
 * parameter, sub generator.
 */
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using System;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Command for set sub generator to element type template.
    /// </summary>
    public sealed class ElementTypeSubGeneratorSetCommand : BaseCommand, Interfaces.IScriptable
    {
        static readonly ElementTypeSubGeneratorSetCommand _instance;

        static ElementTypeSubGeneratorSetCommand()
        {
            _instance = new ElementTypeSubGeneratorSetCommand();
        }

        /// <summary>
        /// Instance of current class.
        /// </summary>
        public static ElementTypeSubGeneratorSetCommand Instance
        {
            get { return _instance; }
        }

        // Only can be used as singleton
        private ElementTypeSubGeneratorSetCommand() { }


        /// <summary>
        /// Runs the set before adding the script line, so a throwing set records nothing. Other
        /// parameter shapes throw NotImplementedException.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            // Tuple - item1 is parameter, item2 is subgenerator name
            if (parameter is Tuple<GeneratorTemplateParameter<ElementType>, string>)
            {
                TemplateSubGeneratorSetCommand<ElementType>.Instance.Execute(parameter);
                //Script
                string sc = ToScript(parameter);
                ScriptManager.Instance.ScriptHistory.AddScript(sc);
            }
            else
                throw new NotImplementedException();
        }

        public string ToScript(object parameter)
        {
            // Tuple - item1 is parameter, item2 is subgenerator name
            if (parameter is Tuple<GeneratorTemplateParameter<ElementType>, string>)
            {
                var item = parameter as Tuple<GeneratorTemplateParameter<ElementType>, string>;
                // The element type name comes from the parameter's parent object rather than being
                // stored in the tuple.
                string par = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { item.Item1.ParentObject.Name, item.Item1.Name, item.Item2 },
                    new string[] { "elementType", "parameter", "subGenerator" });
                return ScriptManager.CreateScript(GetType().Name, par);
            }
            else
                throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length == 3)
            {
                //Parse elType
                string elTypeName = args[0].ToString();
                ElementType et;
                // The element type must exist under the exact name; there is no active-object
                // fallback here.
                if (!FindHelper.TryFindEntity(elTypeName, DataCenter.Instance.ElementTypes, out et))
                     return false;
               
                //Parse param
                if (!(et is RECurveType rct))
                {
                    // The checks below read GenerateBondLawParameter from the RECurveType, so any
                    // other element type is reported by name and parsing fails.
                    RegularMessages.ErrorNotTypeOf(et.Name, "Reinforcing element curve type");
                    return false;
                }
                    
                string par = args[1].ToString();
                // The scripted parameter name must equal the bond-law parameter's name, and the
                // error lists that name as the expected one.
                if (par != rct.GenerateBondLawParameter.Name)
                {
                    RegularMessages.ErrorUnexpectedParameter(
                        et.Name, par, new string[] { rct.GenerateBondLawParameter.Name });
                    return false;
                }

                //Parse subGen
                string subGen = args[2].ToString();
                // The sub generator name is passed on as text and is not checked here against
                // existing sub generators.
                result = Tuple.Create(rct.GenerateBondLawParameter, subGen);
                return true;
            }
            return false;
        }
    }
}
