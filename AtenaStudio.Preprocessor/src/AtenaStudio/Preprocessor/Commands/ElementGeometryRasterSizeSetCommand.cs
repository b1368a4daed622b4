/*
 * Changes how many solid columns or rows a beam geometry's fiber raster has, and keeps the
 * raster's flat list of material ids in step with the new size. A caller passes a (GeometryBeam,
 * bool, int, Material) tuple to the single shared instance. DoExecute hands it to
 * processScriptParams, which saves the element type under the running script stamp, resizes the
 * raster through SetSolidSize and records the change as a script line. ToScript and TryParseScript
 * turn that same tuple into a script line and back, so a recorded line can be replayed through
 * DoExecute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class ElementGeometryRasterSizeSetCommand : BaseCommand, IScriptable
    {
        /// <summary>
        /// This is the only instance; the private constructor keeps other code from creating more.
        /// </summary>
        private static readonly ElementGeometryRasterSizeSetCommand _instance = new ElementGeometryRasterSizeSetCommand();

        public static ElementGeometryRasterSizeSetCommand Instance
        {
            get { return _instance; }
        }

        private ElementGeometryRasterSizeSetCommand()
        {
        }

        protected override void DoExecute(object parameter)
        {
            // Null and every other parameter type fail this test and end in the ArgumentException
            // below.
            if (parameter is Tuple<GeometryBeam, bool, int, Material>)
            {
                var data = parameter as Tuple<GeometryBeam, bool, int, Material>;

                processScriptParams(data.Item1, data.Item2, data.Item3, data.Item4);
                return;
            }

            throw new ArgumentException("Unexpected parameter type.", nameof(parameter));
        }

        public string ToScript(object parameter)
        {
            if (parameter is Tuple<GeometryBeam, bool, int, Material>)
            {
                var data = (parameter as Tuple<GeometryBeam, bool, int, Material>);
                GeometryBeam geometryBeam = data.Item1;
                bool areColumns = data.Item2;
                int value = data.Item3;
                Material material = data.Item4;

                // The element type and material are written by name, not by Id. TryParseScript
                // reads the four values back by position, in this same order.
                var args = ConvertHelper.ToStringSeparatedByComma(
                    new object[]
                    {
                        geometryBeam.ElementType.Name,
                        areColumns.ToString(),
                        value.ToString(),
                        material.Name
                    },
                    new string[] { "name", "isColumn", "value", "material" }
                    );

                return ScriptManager.CreateScript(GetType().Name, args);
            }

            throw new ArgumentException("Unexpected parameter type.", nameof(parameter));
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            // Result stays null and the method returns false for a count other than four, an
            // unparsable flag or number, an unknown element type or material, or a geometry that
            // is not a beam.
            if (args.Length == 4)
            {
                string elementTypeNameOrId = args[0].ToString();
                bool areColumns;
                if (!ParserHelper.TryParse(args[1].ToString(), out areColumns))
                    return false;
                int value;
                if (!ParserHelper.TryParse(args[2].ToString(), out value))
                    return false;
                string materialNameOrId = args[3].ToString();

                // The element type is looked up first, and the material lookup runs only when that
                // succeeds.
                if (FindHelper.TryFindEntity(elementTypeNameOrId, DataCenter.Instance.ElementTypes, out ElementType elementType, MessageDisplayType.MLCenter)
                    && FindHelper.TryFindEntity(materialNameOrId, DataCenter.Instance.Materials, out Material material, MessageDisplayType.MLCenter))
                {
                    if (!(elementType.Geometry is GeometryBeam geometryBeam))
                    {
                        RegularMessages.ErrorNotTypeOf(elementType.Name + "-geometry", "beam");
                        return false;
                    }

                    result = new Tuple<GeometryBeam, bool, int, Material>(geometryBeam, areColumns, value, material);
                    return true;
                }
            }

            return false;
        }

        private void processScriptParams(GeometryBeam geometryBeam, bool areColumns, int value, Material material)
        {
            // The save comes before the resize, so it runs while the element type still has its
            // old raster size.
            if (ActiveState.StampOfScriptExecuteCommand != null)
                DataCenter.Instance.ElementTypes.Save(geometryBeam.ElementType, ActiveState.StampOfScriptExecuteCommand);

            SetSolidSize(geometryBeam, areColumns, value, material);

            // The history line is added only after the resize returns, so an exception from
            // SetSolidSize leaves no entry.
            string script = ToScript(new Tuple<GeometryBeam, bool, int, Material>(geometryBeam, areColumns, value, material));
            ScriptManager.Instance.ScriptHistory.AddScript(script);
        }

        public void SetSolidSize(GeometryBeam geometryBeam, bool areColumns, int value, Material material)
        {
            // The new count is stored and the old one kept, because the update below works from
            // the difference between them.
            int oldValue;
            if (areColumns)
            {
                oldValue = geometryBeam.SolidWidthsNumber;
                geometryBeam.SolidWidthsNumber = value;
            }
            else
            {
                oldValue = geometryBeam.SolidHeightsNumber;
                geometryBeam.SolidHeightsNumber = value;
            }
            UpdateMaterialsInFiberRaster(geometryBeam, oldValue, value, areColumns, material);
        }

        /// <summary>
        /// The index arithmetic treats SolidMaterialIds as SolidHeightsNumber rows laid end to end,
        /// each SolidWidthsNumber entries long. Growing fills every new cell with material.Id,
        /// while shrinking drops trailing cells and never reads material. A delta of zero takes the
        /// removal branches with a count of zero and leaves the list unchanged.
        /// </summary>
        public void UpdateMaterialsInFiberRaster(GeometryBeam geometry, int oldValue, int newValue, bool areColumns, Material material)
        {
            int index = 0;
            int delta = newValue - oldValue;
            if (areColumns)
            {
                for (int i = 0; i < geometry.SolidHeightsNumber; i++)
                {
                    // Rows are handled front to back, and every row before i already holds
                    // newValue entries, so row i starts at i * newValue and its old cells end
                    // oldValue further on. Example: with 2 rows, width 2 to 3 and list [a,b,c,d],
                    // row 0 inserts at 2 giving [a,b,m,c,d], then row 1 inserts at 5 giving
                    // [a,b,m,c,d,m].
                    if (delta > 0)
                    {
                        index = oldValue + i * newValue;

                        int[] arr = Enumerable.Repeat(material.Id, delta).ToArray();
                        geometry.SolidMaterialIds.InsertRange(index, arr);
                    }
                    else
                    {
                        // Each row keeps its first newValue cells and loses the rest. Example:
                        // width 3 to 2 on [a,b,m,c,d,m]; row 0 removes index 2 giving [a,b,c,d,m],
                        // then row 1 removes index 4 giving [a,b,c,d].
                        index = newValue + i * newValue;

                        geometry.SolidMaterialIds.RemoveRange(index, Math.Abs(delta));
                    }
                }
            }
            else
            {
                if (delta > 0)
                {
                    // New rows are whole blocks appended after the oldValue * width existing
                    // cells. For example, height 2 to 3 with width 4 inserts 4 ids at index 8.
                    index = oldValue * geometry.SolidWidthsNumber;

                    int[] arr = Enumerable.Repeat(material.Id, delta * geometry.SolidWidthsNumber).ToArray();
                    geometry.SolidMaterialIds.InsertRange(index, arr);
                }
                else
                {
                    // Only the trailing rows are cut. For example, height 3 to 2 with width 4
                    // removes 4 ids starting at index 8.
                    index = newValue * geometry.SolidWidthsNumber;

                    geometry.SolidMaterialIds.RemoveRange(index, Math.Abs(delta) * geometry.SolidWidthsNumber);
                }
            }
        }
    }
}
