/*
 * Sets one material-valued property of an element type's geometry, with the property chosen by
 * name at run time, and records the change as a script line. DoExecute passes the element type,
 * property name and material to processScriptParams. That method finds the property by reflection,
 * saves the element type under the active script stamp, assigns the material, and records a line
 * only when the property's value changed. TryParseScript turns a script line's three arguments
 * back into that tuple.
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

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class ElementGeometryMaterialSetCommand : BaseCommand, IScriptable
    {
        private static readonly ElementGeometryMaterialSetCommand _instance = new ElementGeometryMaterialSetCommand();

        public static ElementGeometryMaterialSetCommand Instance
        {
            get { return _instance; }
        }

        private ElementGeometryMaterialSetCommand()
        {
        }

        protected override void DoExecute(object parameter)
        {
            // Parameter: Tuple<ElementType, parameter : string, Material>
            if (parameter is Tuple<ElementType, string, Material>)
            {
                Tuple<ElementType, string, Material> values = parameter as Tuple<ElementType, string, Material>;
                processScriptParams(values.Item1, values.Item2, values.Item3);
            }
            else
                throw new NotImplementedException();
        }

        public string ToScript(object parameter)
        {
            if (parameter is Tuple<ElementType, string, Material>)
            {
                Tuple<ElementType, string, Material> values = parameter as Tuple<ElementType, string, Material>;
                ElementType elType = values.Item1;
                string parameterName = values.Item2;
                Material material = values.Item3;

                var script = new object[] { elType.Name, parameterName, material.Name }.ToStringSeparatedByComma(new string[] { "name", "parameter", "material" });

                return ScriptManager.CreateScript(this.GetType().Name, script);
            }
            else
                throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            // Both the element type and the material must be found by name. The property name is
            // passed on unchecked here and is checked only when the command runs.
            if (args.Length == 3)
            {
                var elementName = args[0].ToString();
                var parameterName = args[1].ToString();
                var materialName = args[2].ToString();

                ElementType newElement;
                Material newMaterial;
                if (FindHelper.TryFindEntity(elementName, DataCenter.Instance.ElementTypes, out newElement, MessageDisplayType.MLCenter) && FindHelper.TryFindEntity(materialName, DataCenter.Instance.Materials, out newMaterial, MessageDisplayType.MLCenter))
                {
                    result = Tuple.Create(newElement, parameterName, newMaterial);
                    return true;
                }
            }

            return false;
        }

        private void processScriptParams(ElementType elType, string parameter, Material material)
        {
            // The property is looked up on the geometry's runtime type, so one name works for any
            // geometry subclass that declares it. An unknown name shows an error and returns
            // before anything is saved or changed.
            PropertyInfo propertyInfo = elType.Geometry.GetType().GetProperty(parameter);
            if (propertyInfo == null)
            {
                RegularMessages.ErrorNotFoundProperty(elType.Name, "Geometry", parameter, MessageDisplayType.MLCenter);
                return;
            }

            if (ActiveState.StampOfScriptExecuteCommand != null)
                DataCenter.Instance.ElementTypes.Save(elType, ActiveState.StampOfScriptExecuteCommand);

            var current = propertyInfo.GetValue(elType.Geometry);

            // Sets the needed property value:
            propertyInfo.SetValue(elType.Geometry, material);

            // The old and new values are compared as object references. Setting the same material
            // object again records nothing, while a different material object is recorded.
            if (current != propertyInfo.GetValue(elType.Geometry))
            {
                var script = this.ToScript(Tuple.Create(elType, parameter, material));
                ScriptManager.Instance.ScriptHistory.AddScript(script, true);
            }
        }
    }
}
