/*
 * Adds a solid cell to a beam geometry's SolidCell list and records it as a replayable script
 * line. DoExecute on the shared instance takes a (GeometryBeam, Material, area, s, t, enabled)
 * tuple and hands it to processScriptParams. That method saves the element type under the running
 * script stamp, appends the cell through AddSolidCoord and writes the line from ToScript.
 * TryParseScript turns six script arguments back into that tuple, resolving the element type and
 * material through FindHelper.
 */
using System;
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
    public sealed class ElementGeometrySolidCoordsAddCommand : BaseCommand, IScriptable
    {
        private static readonly ElementGeometrySolidCoordsAddCommand _instance = new ElementGeometrySolidCoordsAddCommand();

        public static ElementGeometrySolidCoordsAddCommand Instance
        {
            get { return _instance; }
        }

        private ElementGeometrySolidCoordsAddCommand()
        {
        }

        protected override void DoExecute(object parameter)
        {
            // Null and every other parameter shape end in the ArgumentException below.
            if (parameter is Tuple<GeometryBeam, Material, double, double, double, bool>)
            {
                var data = parameter as Tuple<GeometryBeam, Material, double, double, double, bool>;

                processScriptParams(data.Item1, data.Item2, data.Item3, data.Item4, data.Item5, data.Item6);
                return;
            }

            throw new ArgumentException("Unexpected parameter type.", nameof(parameter));
        }

        public string ToScript(object parameter)
        {
            if (parameter is Tuple<GeometryBeam, Material, double, double, double, bool>)
            {
                var data = parameter as Tuple<GeometryBeam, Material, double, double, double, bool>;

                GeometryBeam geometryBeam = data.Item1;
                Material material = data.Item2;
                double area = data.Item3;
                double s = data.Item4;
                double t = data.Item5;
                bool enabled = data.Item6;

                // The order is name, material, area, s, t, enabled, which TryParseScript reads
                // back by position. Doubles are written culture-independently.
                var args = ConvertHelper.ToStringSeparatedByComma(
                    new object[]
                    {
                        geometryBeam.ElementType.Name,
                        material.Name.ToString(),
                        area.ToInvariantString(),
                        s.ToInvariantString(),
                        t.ToInvariantString(),
                        enabled.ToString()
                    },
                    new string[] { "name", "material", "area", "s", "t", "enabled" }
                    );

                return ScriptManager.CreateScript(GetType().Name, args);
            }

            throw new ArgumentException("Unexpected parameter type.", nameof(parameter));
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            // Fails with result null on a wrong argument count, an unknown element type or
            // material, a geometry that is not a beam, or any value that does not parse. Checking
            // stops at the first failure.
            if (args.Length == 6)
            {
                if (!FindHelper.TryFindEntity(args[0].ToString(), DataCenter.Instance.ElementTypes, out ElementType elementType, MessageDisplayType.MLCenter))
                    return false;

                if (!(elementType.Geometry is GeometryBeam geometryBeam))
                {
                    RegularMessages.ErrorNotTypeOf(elementType.Name + "-geometry", "beam");
                    return false;
                }

                Material material;
                if (!FindHelper.TryFindEntity(args[1].ToString(), DataCenter.Instance.Materials, out material, MessageDisplayType.MLCenter))
                    return false;


                double area;
                if (!ParserHelper.TryParse(args[2].ToInvariantString(), out area))
                    return false;
                double s;
                if (!ParserHelper.TryParse(args[3].ToInvariantString(), out s))
                    return false;
                double t;
                if (!ParserHelper.TryParse(args[4].ToInvariantString(), out t))
                    return false;
                bool enabled;
                if (!ParserHelper.TryParse(args[5].ToString(), out enabled))
                    return false;

                result = new Tuple<GeometryBeam, Material, double, double, double, bool>(geometryBeam, material, area, s, t, enabled);
                return true;
            }

            return false;
        }

        private void processScriptParams(GeometryBeam geometryBeam, Material material, double area, double s, double t, bool enabled)
        {
            // The stamp is set only while a script executes, and the save runs before the new cell
            // is appended.
            if (ActiveState.StampOfScriptExecuteCommand != null)
                DataCenter.Instance.ElementTypes.Save(geometryBeam.ElementType, ActiveState.StampOfScriptExecuteCommand);

            AddSolidCoord(geometryBeam, material, area, s, t, enabled);

            // The script holds the values rather than an Id; replaying appends a new cell numbered
            // from the highest Id at that time.
            string script = ToScript(new Tuple<GeometryBeam, Material, double, double, double, bool>(geometryBeam, material, area, s, t, enabled));
            ScriptManager.Instance.ScriptHistory.AddScript(script);
        }

        public void AddSolidCoord(GeometryBeam beam, Material material, double area, double s, double t, bool enabled)
        {
            // The new Id is one above the highest, so no two cells share it after a delete.
            int id = beam.SolidCell.Select(c => c.Id).DefaultIfEmpty().Max();
            // The cell is built with false as the second argument, where the rebar command passes
            // true, and it joins SolidCell rather than ReinforcementBars.
            BeamCell rebarCoords = new BeamCell(beam, false, id + 1, material, area, s, t, enabled);
            beam.SolidCell.Add(rebarCoords);
        }
    }
}
