/*
 * Removes one reinforcement bar from a beam geometry and records the removal as a script line
 * naming the element type and the bar's Id. DoExecute takes the bar object itself, but the script
 * form carries only its Id. ToScript expects (GeometryBeam, int), and TryParseScript looks that Id
 * up in ReinforcementBars to rebuild the (GeometryBeam, BeamCell) tuple DoExecute needs.
 * DeleteRebar is a separate removal by Id that neither saves the element type nor writes history.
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
    public sealed class ElementGeometryRebarCoordsDeleteCommand : BaseCommand, IScriptable
    {
        private static readonly ElementGeometryRebarCoordsDeleteCommand _instance = new ElementGeometryRebarCoordsDeleteCommand();

        public static ElementGeometryRebarCoordsDeleteCommand Instance
        {
            get { return _instance; }
        }

        private ElementGeometryRebarCoordsDeleteCommand()
        {
        }

        protected override void DoExecute(object parameter)
        {
            // Only the (GeometryBeam, BeamCell) form is accepted; passing the (GeometryBeam, int)
            // script form here throws.
            if (parameter is Tuple<GeometryBeam, BeamCell>)
            {
                var data = parameter as Tuple<GeometryBeam, BeamCell>;

                processScriptParams(data.Item1, data.Item2);
                return;
            }

            throw new ArgumentException("Unexpected parameter type.", nameof(parameter));
        }

        public string ToScript(object parameter)
        {
            // This takes the Id, not the bar, so passing the tuple that DoExecute accepts throws
            // here.
            if (parameter is Tuple<GeometryBeam, int>)
            {
                var data = (parameter as Tuple<GeometryBeam, int>);

                GeometryBeam geometryBeam = data.Item1;
                int id = data.Item2;

                var args = ConvertHelper.ToStringSeparatedByComma(
                    new object[]
                    {
                        geometryBeam.ElementType.Name,
                        id.ToString()
                    },
                    new string[] { "name", "id" }
                    );

                return ScriptManager.CreateScript(GetType().Name, args);
            }

            throw new ArgumentException("Unexpected parameter type.", nameof(parameter));
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            // Result stays null and the method returns false for a count other than two, an
            // unknown element type, a non-beam geometry, an unparsable Id, or an Id that matches
            // no bar.
            if (args.Length == 2)
            {
                if (!FindHelper.TryFindEntity(args[0].ToString(), DataCenter.Instance.ElementTypes, out ElementType elementType, MessageDisplayType.MLCenter))
                    return false;

                if (!(elementType.Geometry is GeometryBeam geometryBeam))
                {
                    RegularMessages.ErrorNotTypeOf(elementType.Name + "-geometry", "beam");
                    return false;
                }

                int id;
                if (!ParserHelper.TryParse<int>(args[1].ToString(), out id))
                    return false;

                // The Id is matched against the bars present at parse time, and the first bar with
                // that Id is taken.
                BeamCell rebarCoords = geometryBeam.ReinforcementBars.FirstOrDefault(b => b.Id == id);
                if (rebarCoords == null)
                {
                    RegularMessages.ErrorNotFoundEntity($"Reinforcement bar of \"" + elementType.Name + "\"", id);
                    return false;
                }

                result = new Tuple<GeometryBeam, BeamCell>(geometryBeam, rebarCoords);
                return true;
            }

            return false;
        }

        private void processScriptParams(GeometryBeam geometryBeam, BeamCell bar)
        {
            // The save runs before the removal, while the bar is still in the list.
            if (ActiveState.StampOfScriptExecuteCommand != null)
                DataCenter.Instance.ElementTypes.Save(geometryBeam.ElementType, ActiveState.StampOfScriptExecuteCommand);
            geometryBeam.ReinforcementBars.Remove(bar);

            // The Id is read from the bar object the method still holds, so it can be recorded
            // after the bar has left the list.
            string script = ToScript(new Tuple<GeometryBeam, int>(geometryBeam, bar.Id));
            ScriptManager.Instance.ScriptHistory.AddScript(script);
        }

        public bool DeleteRebar(GeometryBeam beam, int id)
        {
            // Returns false and changes nothing when no bar has this Id; otherwise it removes the
            // first bar found with it.
            BeamCell rebarCoords = beam.ReinforcementBars.FirstOrDefault(b => b.Id == id);
            if (rebarCoords == null)
                return false;

            beam.ReinforcementBars.Remove(rebarCoords);
            return true;
        }
    }
}
