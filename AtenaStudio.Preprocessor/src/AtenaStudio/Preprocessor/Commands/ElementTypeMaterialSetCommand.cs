/*
 * Assigns a material to an element type and records the change as a script line. TryParseScript
 * turns an element type name and a material name into a tuple. DoExecute passes the tuple to
 * processScriptParams, which sets the material under the script stamp and appends the line
 * produced by ToScript. The command is a single shared instance reached through Instance.
 */
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class ElementTypeMaterialSetCommand : BaseCommand, IScriptable
    {
        private static readonly ElementTypeMaterialSetCommand _instance;
        static ElementTypeMaterialSetCommand()
        {
            _instance = new ElementTypeMaterialSetCommand();
        }

        public static ElementTypeMaterialSetCommand Instance
        {
            get { return _instance; }
        }

        private ElementTypeMaterialSetCommand()
        {
        }

        /// <summary>
        /// Accepts only a Tuple of element type and material; any other parameter throws
        /// NotImplementedException.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<ElementType, Material>)
            {
                var param = parameter as Tuple<ElementType, Material>;

                processScriptParams(param.Item1, param.Item2);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Unlike TryParseScript and DoExecute, this takes the element type itself and reads the
        /// material name from its current Material, so the material has to be set before it is
        /// called.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is ElementType)
            {
                var et = parameter as ElementType;

                // Writes the values as "name" then "material", the same order TryParseScript reads
                // them.
                var thrdParamStr = ConvertHelper.ToStringSeparatedByComma(
                    new object[]
                    {
                        et.Name,
                        et.Material.Name
                    },
                    new[]
                    {
                        "name",
                        "material"
                    });

                return ScriptManager.CreateScript(GetType().Name, thrdParamStr);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Expects exactly two arguments; any other count returns false.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length == 2)
            {
                var elementTypeName = args[0].ToString();
                var materialName = args[1].ToString();

                // Because && short-circuits, the material is looked up only after the element type
                // is found, so a missing element type produces one message and no material lookup.
                if (FindHelper.TryFindEntity<ElementType>(elementTypeName, DataCenter.Instance.ElementTypes, out var elementType, (MessageDisplayType.MLCenter | MessageDisplayType.Box)) &&
                    FindHelper.TryFindEntity<Material>(materialName , DataCenter.Instance.Materials, out var material, (MessageDisplayType.MLCenter | MessageDisplayType.Box)))
                {
                    result = new Tuple<ElementType, Material>(elementType, material);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// SetMaterial runs before ToScript because ToScript reads the element type's Material
        /// property.
        /// </summary>
        private void processScriptParams(ElementType elType, Material material)
        {
            elType.SetMaterial(material, ActiveState.StampOfScriptExecuteCommand);

            var script = ToScript(elType);

            ScriptManager.Instance.ScriptHistory.AddScript(script);
        }
    }
}
