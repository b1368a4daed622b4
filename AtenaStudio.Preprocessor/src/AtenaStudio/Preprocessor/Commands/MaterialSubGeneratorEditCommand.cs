/*
 * Edits one parameter of a material's sub-generator and records the edit as a script line.
 * DoExecute takes a tuple of generator, parameter, value text and unit text. It hands that tuple
 * unchanged to TemplateSubGeneratorEditCommand<Material>.Instance, which makes the change, then
 * turns the same tuple into a script through ToScript and appends it to the ScriptManager history.
 * TryParseScript works the other way: from the five script arguments it looks up the material, the
 * sub-generator and the parameter, and rebuilds the tuple. It returns false when any lookup fails.
 * DoExecute and ToScript throw NotImplementedException for any other parameter type.
 */
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class MaterialSubGeneratorEditCommand : BaseCommand, IScriptable
    {
        #region Singleton

        /// <summary>
        /// Single shared instance, created once by the static constructor and exposed through
        /// Instance; the private constructor prevents other instances.
        /// </summary>
        private static readonly MaterialSubGeneratorEditCommand _instance;

        static MaterialSubGeneratorEditCommand()
        {
            _instance = new MaterialSubGeneratorEditCommand();
        }

        #endregion Singleton

        #region Properties

        public static MaterialSubGeneratorEditCommand Instance { get { return _instance; } }

        #endregion Properties

        #region Ctors

        private MaterialSubGeneratorEditCommand()
        {
        }

        #endregion Ctors

        #region Command Methods

        /// <summary>
        /// The edit runs before the script is recorded, so an exception from the delegated command
        /// leaves the script history untouched.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<TemplateGenerator<Material>, TemplateParameter<Material>, string, string>)
            {
                TemplateSubGeneratorEditCommand<Material>.Instance.Execute(parameter);

                #region Process Script
                var script = ToScript(parameter);
                ScriptManager.Instance.ScriptHistory.AddScript(script);
                #endregion
            }
            else
                throw new NotImplementedException();
        }

        #endregion Command Methods

        #region IScriptable

        public string ToScript(object parameter)
        {
            if (parameter is Tuple<TemplateGenerator<Material>, TemplateParameter<Material>, string, string>)
            {
                var value = parameter as Tuple<TemplateGenerator<Material>, TemplateParameter<Material>, string, string>;
                // The argument order must match TryParseScript: args[0] material name (the
                // generator's ParentObject), args[1] sub-generator name, args[2] parameter name,
                // args[3] value, args[4] unit. The label array names the five items in the same
                // order.
                var parameters = ConvertHelper.ToStringSeparatedByComma(new object[] { value.Item1.ParentObject.Name, value.Item1.Name, value.Item2.Name,
                                                                        value.Item3, value.Item4 },
                                                                        new[] { "material", "subGenerator", "parameter", "value", "unit" });

                return ScriptManager.CreateScript(GetType().Name, parameters);
            }
            else
                throw new NotImplementedException();
        }

        /// <summary>
        /// Rebuilds the DoExecute tuple from parsed script arguments. Any argument count other than
        /// five fails, and result stays null on every failure path.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length == 5)
            {
                //get the material
                var materialName = args[0].ToString();
                // The material is matched by exact name. When no name matches, the templated
                // object currently held in ActiveState is used instead, if it is a Material.
                var material = DataCenter.Instance.Materials.FirstOrDefault(m => m.Name == materialName);
                if (material == null)
                    material = ActiveState.TemplatedObject as Material;

                // With neither a named material nor an active one, parsing fails.
                if (material == null)
                {
                    FindHelper.TryFindEntity(materialName, DataCenter.Instance.Materials, out material);
                    return false;
                }
                //get the sub generator
                var generatorName = args[1].ToString();
                TemplateGenerator<Material> generator;
                // The sub-generator is not looked up by its raw name but by a key built from the
                // material's prototype and that name.
                if (!FindHelper.TryFindEntity(TemplatesManager.GetGenOrSubGenKey(material.Prototype, generatorName), material.SubGenerators, out generator))
                    return false;

                //get the templated parameter
                var paramName = args[2].ToString();
                TemplateParameter<Material> param = null;
                // Grid columns are searched before top-level parameters, so a column whose name
                // matches wins over a parameter of the same name. Grids are scanned in Values
                // order and the first matching column is taken; the inner break only leaves the
                // column loop, and the check below leaves the grid loop.
                foreach (var gridParam in generator.Parameters.Values.OfType<GridTemplateParameter<Material>>())
                {
                    foreach (var col in gridParam.Columns)
                        if (col.Name == paramName)
                        {
                            param = col;
                            break;
                        }
                    if (param != null)
                        break;
                }
                // Only when no grid column matched is the name looked up among the generator's own
                // parameters.
                if (param == null &&
                    !FindHelper.TryFindEntity(paramName, generator.Parameters, out param))
                    return false;
         
                //apply
                var value = args[3].ToInvariantString();
                // A null unit argument stays null in the tuple instead of causing a ToString call
                // on null.
                var unit = args[4] != null ? args[4].ToString() : null;
                result = new Tuple<TemplateGenerator<Material>, TemplateParameter<Material>, string, string>(generator,
                                                                                                               param,
                                                                                                               value,
                                                                                                               unit);
                return true;
            }

            return false;
        }

        #endregion IScriptable
    }
}
