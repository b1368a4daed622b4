/*
 * Sets the number of solid layers of a shell geometry and keeps its per-layer material id list in
 * step, then records the step as a script line. TryParseScript reads element type name, count and
 * material name into a tuple of shell geometry, count and material. DoExecute passes that same
 * tuple shape to processScriptParams, which saves the element type when a stamp is active, calls
 * SetSolidSize and appends the script. SetSolidSize reads SolidThicknessNumber before UpdateLayers
 * runs, so that UpdateMaterialsInFiberRaster can act on the difference between the old and new
 * counts.
 */
using System;
using System.Linq;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class ElementGeometryRowsCountSetCommand : BaseCommand, IScriptable {
        #region Singleton

        private static readonly ElementGeometryRowsCountSetCommand _instance = new ElementGeometryRowsCountSetCommand();
        public static ElementGeometryRowsCountSetCommand Instance { get { return _instance; } }

        private ElementGeometryRowsCountSetCommand() { }

        #endregion

        #region Methods

        /// <summary>
        /// Takes the same tuple shape that TryParseScript produces and that ToScript consumes.
        /// </summary>
        protected override void DoExecute(object parameter) {
            if (parameter is Tuple<GeometryShell, int, Material>) {
                var item = parameter as Tuple<GeometryShell, int, Material>;
                processScriptParams(item.Item1, item.Item2, item.Item3);
            }
            else throw new NotImplementedException();
        }

        #endregion

        #region Script

        /// <summary>
        /// Writes element type name, count and material name, the three arguments TryParseScript
        /// expects back in that order.
        /// </summary>
        public string ToScript(object parameter) {
            if(parameter is Tuple<GeometryShell, int, Material>) {
                var item = parameter as Tuple<GeometryShell, int, Material>;
                GeometryShell geometryShell = item.Item1;
                int value = item.Item2;
                Material material = item.Item3;
                var args = new[] { geometryShell.ElementType.Name, value.ToString(), material.Name };
                var parameterNames = new[] { "name", "value", "material" };
                string arguments = ConvertHelper.ToStringSeparatedByComma(args, parameterNames);
                return ScriptManager.CreateScript(GetType().Name, arguments, string.Empty);
            }
            else throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result) {
            result = null;
            // Any other argument count returns false. The count is parsed before either name is
            // looked up.
            if(args.Length == 3) {
                string name = args[0].ToString();
                if(!ParserHelper.TryParse(args[1].ToString(), out int value))
                    return false;
                string materialName = args[2].ToString();

                // The element type and the material must both be found before the geometry is
                // checked; the && skips the material lookup once the element type lookup has
                // failed.
                if(FindHelper.TryFindEntity(name, DataCenter.Instance.ElementTypes, out ElementType elementType) &&
                    FindHelper.TryFindEntity(materialName, DataCenter.Instance.Materials, out Material material)) {
                    if(!(elementType.Geometry is GeometryShell geometryShell)) {
                        RegularMessages.ErrorNotTypeOf(elementType.Name + "-geometry", "shell");
                        return false;
                    }
                    result = new Tuple<GeometryShell, int, Material>(geometryShell, value, material);
                    return true;
                }
            }
            return false;
        }

        private void processScriptParams(GeometryShell geometryShell, int value, Material material) {

            // The element type is saved under the active stamp before the layers change, and only
            // when a stamp is set.
            if (Settings.ActiveState.StampOfScriptExecuteCommand != null)
                DataCenter.Instance.ElementTypes.Save(geometryShell.ElementType, 
                    ActiveState.StampOfScriptExecuteCommand);

            SetSolidSize(geometryShell, value, material);

            // Unlike the edit commands, this appends the script without comparing the old and new
            // counts, so setting the current count still adds a history entry.
            var script = ToScript(new Tuple<GeometryShell, int, Material>(geometryShell, value, material));
            ScriptManager.Instance.ScriptHistory.AddScript(script);

        }

        /// <summary>
        /// The old count has to be read before UpdateLayers replaces it; passing both counts lets
        /// the material list grow or shrink by the same amount.
        /// </summary>
        public void SetSolidSize(GeometryShell geometryShell, int  value, Material material) {

            int oldValue = geometryShell.SolidThicknessNumber;
            geometryShell.UpdateLayers(value);

            UpdateMaterialsInFiberRaster(geometryShell, oldValue, value, material);
        }

        public void UpdateMaterialsInFiberRaster(GeometryShell geometry, int oldValue,
        int newValue, Material material) {

            // Example: going from 3 to 5 layers appends two copies of the material's id, and going
            // from 5 to 3 removes the last two ids. Equal counts reach the else branch with a
            // zero-length removal, which changes nothing. Removal needs the list to hold at least
            // that many ids, otherwise RemoveRange throws. The material is used only when the
            // count grows.
            int sizeChange = newValue - oldValue;
            if(sizeChange > 0) {
                var newMaterials = Enumerable.Repeat(material.Id, sizeChange).ToArray();
                geometry.SolidMaterialIds.AddRange(newMaterials);
            }
            else {
                geometry.SolidMaterialIds.RemoveRange(geometry.SolidMaterialIds.Count - Math.Abs(sizeChange),
                    Math.Abs(sizeChange));
            }
        }

        #endregion
  }
}
