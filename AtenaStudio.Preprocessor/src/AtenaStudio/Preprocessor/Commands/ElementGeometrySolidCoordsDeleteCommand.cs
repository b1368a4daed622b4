/*
 * Removes one solid cell, found by id, from a beam geometry's SolidCell collection and records the
 * removal as a script line. TryParseScript resolves element type name and cell id into a tuple of
 * geometry and cell. DoExecute passes that tuple to processScriptParams, which saves the element
 * type when a stamp is active, removes the cell and writes the script from the cell's id.
 * DeleteSolid does the same lookup and removal by id, but it saves nothing and records no script.
 */
using System;
using System.Linq;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class ElementGeometrySolidCoordsDeleteCommand : BaseCommand, IScriptable
    {
        #region Singleton

        private static readonly ElementGeometrySolidCoordsDeleteCommand _instance = new ElementGeometrySolidCoordsDeleteCommand();
        public static ElementGeometrySolidCoordsDeleteCommand Instance { get { return _instance; } }

        private ElementGeometrySolidCoordsDeleteCommand() { }

        #endregion

        #region Methods

        /// <summary>
        /// Needs the BeamCell object itself, whereas ToScript takes only its int id.
        /// </summary>
        protected override void DoExecute(object parameter) {
            if (parameter is Tuple<GeometryBeam, BeamCell>) {
                var item = parameter as Tuple<GeometryBeam, BeamCell>;
                processScriptParams(item.Item1, item.Item2);
            }
            else throw new NotImplementedException();
        }

        #endregion

        #region Script

        public string ToScript(object parameter) {
            if (parameter is Tuple<GeometryBeam, int>) {
                var item = parameter as Tuple<GeometryBeam, int>;
                GeometryBeam geometryBeam = item.Item1;
                int solidCellId = item.Item2;

                // The two values are written in the order TryParseScript reads them: element type
                // name first, then cell id.
                var args = new[] { geometryBeam.ElementType.Name, solidCellId.ToString() };
                var parameterNames = new[] { "name", "id" };
                string arguments = ConvertHelper.ToStringSeparatedByComma(args, parameterNames);
                return ScriptManager.CreateScript(GetType().Name, arguments, string.Empty);
            }
            else throw new NotImplementedException();
        }


        /// <summary>
        /// Needs exactly two arguments. The element type, a beam geometry, an integer id and an
        /// existing cell must all resolve; otherwise the method returns false with result null.
        /// </summary>
        public bool TryParseScript(object[] args, out object result) {
            result = null;
            if (args.Length == 2) {
                string name = args[0].ToString();
                if (!FindHelper.TryFindEntity(name, DataCenter.Instance.ElementTypes, out ElementType elementType))
                    return false;
                if (!(elementType.Geometry is GeometryBeam geometryBeam)) {
                    RegularMessages.ErrorNotTypeOf(elementType.Name + "-geometry", "beam");
                    return false;
                }

                if (!ParserHelper.TryParse(args[1].ToString(), out int id))
                    return false;

                // If cell ids repeat, the first match by Id is the one removed.
                var solidCell = geometryBeam.SolidCell.FirstOrDefault(b => b.Id == id);
                if (solidCell == null) {
                    RegularMessages.ErrorNotFoundEntity("Fiber solid of \"" + elementType.Name + "\"", id);
                    return false;
                }

                result = new Tuple<GeometryBeam, BeamCell>(geometryBeam, solidCell);
                return true;
            }
            return false;
        }

        private void processScriptParams(GeometryBeam geometryBeam, BeamCell cell) {
            // The element type is saved under the active stamp before the removal, and only when a
            // stamp is set.
            if (Settings.ActiveState.StampOfScriptExecuteCommand != null)
                DataCenter.Instance.ElementTypes.Save(geometryBeam.ElementType, Settings.ActiveState.StampOfScriptExecuteCommand);
            geometryBeam.SolidCell.Remove(cell);

            // The script is recorded every time this runs, and it names the cell by id rather than
            // by object.
            var script = ToScript(new Tuple<GeometryBeam, int>
                (geometryBeam, cell.Id));
            ScriptManager.Instance.ScriptHistory.AddScript(script);
        }

        /// <summary>
        /// Returns false when no cell has the id. Otherwise it removes the first match and returns
        /// true, with no stamp save and no history entry.
        /// </summary>
        public bool DeleteSolid(GeometryBeam geometryBeam, int id) {
            var solidCell = geometryBeam.SolidCell.FirstOrDefault(b => b.Id == id);
            if (solidCell == null)
                return false;
            geometryBeam.SolidCell.Remove(solidCell);
            return true;
        }

        #endregion
    }
}
