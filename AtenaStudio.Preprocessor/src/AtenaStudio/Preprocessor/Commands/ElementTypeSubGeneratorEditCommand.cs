/*
 * Edits the value and unit of one parameter of an element type's sub generator. The change is
 * delegated to the generic TemplateSubGeneratorEditCommand for ElementType, and a script line is
 * then added to the script history. ToScript turns the four-item tuple into a named-argument
 * script call. TryParseScript rebuilds that tuple from five script arguments by resolving the
 * element type, the sub generator and the parameter in turn. The single instance is created in the
 * static constructor and reached through Instance.
 */
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Command for edit sub generator of element type template.
    /// </summary>
    public sealed class ElementTypeSubGeneratorEditCommand : BaseCommand, IScriptable
    {
        static readonly ElementTypeSubGeneratorEditCommand _instance;

        static ElementTypeSubGeneratorEditCommand()
        {
            _instance = new ElementTypeSubGeneratorEditCommand();
        }

        /// <summary>
        /// Instance of current class.
        /// </summary>
        public static ElementTypeSubGeneratorEditCommand Instance
        {
            get { return _instance; }
        }

        // Only can be used as singleton
        private ElementTypeSubGeneratorEditCommand() {}


        /// <summary>
        /// Accepts only the tuple of sub generator, parameter, new value and new unit. The edit
        /// runs first, so the script line is recorded only when the delegated command returns
        /// without throwing.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            // Tuple - item1 is sub generator, item2 is parameter, item is new value and item4 is new unit
            if (parameter is Tuple<TemplateGenerator<ElementType>, TemplateParameter<ElementType>, string, string>)
            {
                TemplateSubGeneratorEditCommand<ElementType>.Instance.Execute(parameter);
                //Script
                string sc = ToScript(parameter);
                ScriptManager.Instance.ScriptHistory.AddScript(sc);
            }
            else
                throw new NotImplementedException();
        }

        public string ToScript(object parameter)
        {
            // Tuple - item1 is sub generator, item2 is parameter, item is new value and item4 is new unit
            if (parameter is Tuple<TemplateGenerator<ElementType>, TemplateParameter<ElementType>, string, string>)
            {
                var item = parameter as Tuple<TemplateGenerator<ElementType>, TemplateParameter<ElementType>, string, string>;
                // The element type name is taken from the sub generator's parent object, so the
                // five arguments come out in the order TryParseScript reads them: element type,
                // sub generator, parameter, value, unit.
                string par = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { item.Item1.ParentObject.Name, item.Item1.Name, item.Item2.Name, item.Item3, item.Item4 },
                    new string[] { "elementType", "subGenerator", "parameter", "value", "unit" });
                return ScriptManager.CreateScript(GetType().Name, par);
            }
            else
                throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length == 5)
            {
                //Find element type
                string elTypeName = args[0].ToString();
                // Lookup is by exact name first. When no element type has that name, the currently
                // templated object is used if it is an element type.
                ElementType et = DataCenter.Instance.ElementTypes
                    .FirstOrDefault(re => re.Name == elTypeName);
                if (et == null)
                    et = ActiveState.TemplatedObject as ElementType;
                // With neither a named nor an active element type, parsing fails.
                if (et == null)
                {
                    FindHelper.TryFindEntity(elTypeName, DataCenter.Instance.ElementTypes.RETypes, out et);
                    return false;
                }

                //Find sub generator
                string subGenName = args[1].ToString();
                TemplateGenerator<ElementType> subGen;
                // Sub generators are looked up by a key built from the element type's prototype
                // and the scripted name, not by the bare name.
                if (!FindHelper.TryFindEntity(
                    TemplatesManager.GetGenOrSubGenKey(et.Prototype, subGenName), 
                    et.SubGenerators, out subGen))
                    return false;

                //Find parameter
                string parName = args[2].ToString();
                TemplateParameter<ElementType> par = null;
                // Columns of grid parameters are searched first, so a column name wins over a
                // top-level parameter of the same name. The first matching column ends both loops.
                foreach (var item in subGen.Parameters.Values.OfType<GridTemplateParameter<ElementType>>())
                {                 
                    foreach (var col in item.Columns)
                    {
                        if (col.Name == parName)
                        {
                            par = col;
                            break;
                        }
                    }
                    if (par != null)
                        break;
                }

                // Only when no grid column matches is the name looked up among the sub generator's
                // own parameters.
                if (par == null)
                {
                    if (!FindHelper.TryFindEntity(parName, subGen.Parameters, out par))
                        return false;
                }

                //Parse value
                string v = args[3].ToInvariantString();

                //Parse unit
                string u = args[4]?.ToString();

                // The value stays a string in invariant form, and the unit is null when its
                // argument is null. The tuple has the shape DoExecute expects.
                result = Tuple.Create(subGen, par, v, u);
                return true;
            }
            return false;
        }
    }
}
