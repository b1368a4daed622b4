/*
 * Switches a beam geometry's fiber raster flag and records the change as a replayable script line.
 * DoExecute unpacks a four-item tuple and hands it to processScriptParams. That method saves the
 * element type under the active script stamp when one is set, sets the flag, seeds any missing
 * raster, rebar and solid cell data from the given materials, and then records the line built by
 * ToScript. TryParseScript resolves a script line's names back into the same tuple, so its result
 * can be fed to DoExecute.
 */
using System;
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
    public sealed class ElementGeometryIsFiberRasterSetCommand : BaseCommand, IScriptable
    {
        /// <summary>
        /// A single shared instance; the private constructor prevents any other, so callers reach
        /// the command only through Instance.
        /// </summary>
        private static readonly ElementGeometryIsFiberRasterSetCommand _instance = new ElementGeometryIsFiberRasterSetCommand();

        public static ElementGeometryIsFiberRasterSetCommand Instance
        {
            get { return _instance; }
        }

        private ElementGeometryIsFiberRasterSetCommand()
        {
        }

        /// <summary>
        /// Any parameter other than this exact tuple type throws. The rebar material inside it may
        /// be null, which processScriptParams handles by skipping rebar seeding.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            // Parameter: Tuple<GeometryBeam, value : bool, solidMaterial : Material, rebarMaterial : Material>
            if (parameter is Tuple<GeometryBeam, bool, Material, Material>)
            {
                Tuple<GeometryBeam, bool, Material, Material> values = parameter as Tuple<GeometryBeam, bool, Material, Material>;
                processScriptParams(values.Item1, values.Item2, values.Item3, values.Item4);
            }
            else
                throw new NotImplementedException();
        }

        public string ToScript(object parameter)
        {
            if (parameter is Tuple<GeometryBeam, bool, Material, Material>)
            {
                Tuple<GeometryBeam, bool, Material, Material> values = parameter as Tuple<GeometryBeam, bool, Material, Material>;
                GeometryBeam geometry = values.Item1;
                bool value = values.Item2;
                Material solidMatID = values.Item3;
                Material reinfMatID = values.Item4;

                string script = null;
                if (reinfMatID != null)
                {
                    script = new object[] { geometry.ElementType.Name, value.ToString(), solidMatID.Name, reinfMatID.Name }.ToStringSeparatedByComma(new string[] { "name", "value", "solidMaterial", "rebarMaterial" });
                }
                else
                {
                    // Replaying this line still gives TryParseScript four arguments: the script
                    // function passes the missing rebarMaterial as None.
                    script = new object[] { geometry.ElementType.Name, value.ToString(), solidMatID.Name }.ToStringSeparatedByComma(new string[] { "name", "value", "solidMaterial" });
                }


                return ScriptManager.CreateScript(this.GetType().Name, script);
            }
            else
                throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            if (args.Length == 4)
            {
                ElementType elType;
                if (FindHelper.TryFindEntity(args[0].ToString(), DataCenter.Instance.ElementTypes, out elType, MessageDisplayType.MLCenter) == false)
                    return false;

                GeometryBeam beamGeometry = elType.Geometry as GeometryBeam;
                if (beamGeometry == null)
                    return false;

                bool value;
                if (ParserHelper.TryParse<bool>(args[1].ToString(), out value, MessageDisplayType.MLCenter) == false)
                    return false;

                Material solidMaterial;
                if (FindHelper.TryFindEntity(args[2].ToString(), DataCenter.Instance.Materials, out solidMaterial, MessageDisplayType.MLCenter) == false)
                    return false;

                Material reinfMaterial = null;
                // A null fourth argument means no rebar material and leaves reinfMaterial null. A
                // non-null name that cannot be found fails the whole parse.
                if (args[3] != null && FindHelper.TryFindEntity(args[3].ToString(), DataCenter.Instance.Materials, out reinfMaterial, MessageDisplayType.MLCenter) == false)
                    return false;

                result = Tuple.Create(beamGeometry, value, solidMaterial, reinfMaterial);
                return true;
            }

            return false;
        }

        private void processScriptParams(GeometryBeam geometryBeam, bool value, Material solidMaterial, Material rebarMaterial)
        {
            // The element type is saved under the stamp before any field changes, so what is saved
            // is its state from before this command.
            if (ActiveState.StampOfScriptExecuteCommand != null)
                DataCenter.Instance.ElementTypes.Save(geometryBeam.ElementType, ActiveState.StampOfScriptExecuteCommand);

            geometryBeam.IsFiberRaster = value;

            // Existing raster material ids are kept as they are; only a beam with none gets its
            // raster filled from the solid material.
            if (geometryBeam.SolidMaterialIds == null)
            {
                geometryBeam.FillRasterByMaterial(solidMaterial);
            }

            // Rebar is seeded only when the beam has no bar collection and a rebar material was
            // given. An existing collection, even an empty one, is kept.
            if (geometryBeam.ReinforcementBars == null && rebarMaterial != null)
                AddFirstRebarCoords(geometryBeam, rebarMaterial);

            if (geometryBeam.SolidCell == null)
                AddFirstSolidCoords(geometryBeam, solidMaterial);

            // The line is recorded on every call, even when the flag already held value and
            // nothing was seeded.
            var script = this.ToScript(Tuple.Create(geometryBeam, value, solidMaterial, rebarMaterial));
            ScriptManager.Instance.ScriptHistory.AddScript(script, true);
        }
        /// <summary>
        /// Replaces any bar collection with a new one holding a single bar cell built from the
        /// material and the fixed numbers shown. processScriptParams calls it only when the
        /// collection is null.
        /// </summary>
        public void AddFirstRebarCoords(GeometryBeam geometryBeam, Material material)
        {
            geometryBeam.ReinforcementBars = new System.Collections.ObjectModel.ObservableCollection<BeamCell>();
            geometryBeam.ReinforcementBars.Add(new BeamCell(geometryBeam, true, 1, material, 0.00038, 0.0, 0.0, true));
        }
        /// <summary>
        /// Like AddFirstRebarCoords, but builds a single non-bar solid cell and replaces SolidCell.
        /// </summary>
        public void AddFirstSolidCoords(GeometryBeam geometryBeam, Material material)
        {
            geometryBeam.SolidCell = new System.Collections.ObjectModel.ObservableCollection<BeamCell>();
            geometryBeam.SolidCell.Add(new BeamCell(geometryBeam, false, 1, material, 0.01, 0.0, 0.0, true));
        }
    }
}
