/*
 * Runs one sub generator of an element type by passing an (element type, sub generator) tuple to
 * the generic TemplateSubGeneratorRunCommand for ElementType. It then appends the matching script
 * line to the script history. TryParseScript reverses ToScript: it reads two arguments, finds the
 * element type by name and finds the sub generator by its prototype-based key. A single instance
 * is created by the static constructor.
 */
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using System;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Command for run sub generator of element type template.
    /// </summary>
    public sealed class ElementTypeSubGeneratorRunCommand : BaseCommand, Interfaces.IScriptable
    {
        static readonly ElementTypeSubGeneratorRunCommand _instance;
        
        static ElementTypeSubGeneratorRunCommand()
        {
            _instance = new ElementTypeSubGeneratorRunCommand();
        }

        /// <summary>
        /// Instance of current class.
        /// </summary>
        public static ElementTypeSubGeneratorRunCommand Instance
        {
            get { return _instance; }
        }

        // Only can be used as singleton
        private ElementTypeSubGeneratorRunCommand() { }

        /// <summary>
        /// The run happens before the script is recorded, so a throwing run leaves no script line.
        /// Any other parameter shape throws NotImplementedException.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<ElementType, TemplateGenerator<ElementType>> ) 
            {
                TemplateSubGeneratorRunCommand<ElementType>.Instance.Execute(parameter);
                //Script
                string sc = ToScript(parameter);
                ScriptManager.Instance.ScriptHistory.AddScript(sc);
            }
            else
                throw new NotImplementedException();
        }

        public string ToScript(object parameter)
        {
            if (parameter is Tuple<ElementType, TemplateGenerator<ElementType>>)
            {
                var item = parameter as Tuple<ElementType, TemplateGenerator<ElementType>>;
                // Arguments are written as elementType then subGenerator, the order TryParseScript
                // reads them back.
                string par = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { item.Item1.Name, item.Item2.Name },
                    new string[] { "elementType", "subGenerator" });
                return ScriptManager.CreateScript(GetType().Name, par);
            }
            else
                throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            // Exactly two arguments are required; otherwise parsing fails with a null result.
            if (args.Length == 2)
            {
                //Parse elType
                string elTypeName = args[0].ToString();
                ElementType elType;
                // No fallback to the active templated object is tried here, so an unknown element
                // type name fails the parse.
                if(!FindHelper.TryFindEntity(elTypeName, DataCenter.Instance.ElementTypes, out elType))
                    return false;

                //Parse subGen
                string subGenName = args[1].ToString();
                TemplateGenerator<ElementType> subGen;
                // The key combines the element type's prototype with the scripted name, the same
                // key form the edit command uses.
                if (!FindHelper.TryFindEntity
                    (TemplatesManager.GetGenOrSubGenKey(elType.Prototype, subGenName), 
                    elType.SubGenerators, out subGen))
                    return false;

                result = Tuple.Create(elType, subGen);
                return result != null;
            }
            return false;
        }
    }
}
