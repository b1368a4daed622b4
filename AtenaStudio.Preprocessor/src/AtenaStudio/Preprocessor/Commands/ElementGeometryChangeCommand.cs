/*
 * Switches an element type to another geometry kind as an undoable, scriptable command reached
 * through one shared instance. DoExecute takes an (element type, geometry kind) pair, whether it
 * comes from the UI or from TryParseScript. changeGeometryType then saves the type under the
 * script stamp, replaces its geometry and brings the type's solids in line through
 * UpdateSolidsOfType. For beam and shell geometry it also fills the raster from an available
 * material before logging the script line. Undo and Redo restore element types and solids
 * together, because both change, and then force a redraw.
 */
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using System;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class ElementGeometryChangeCommand : UndoableCommand, IScriptable
    {
        private static readonly ElementGeometryChangeCommand _instance;

        static ElementGeometryChangeCommand()
        {
            _instance = new ElementGeometryChangeCommand();
        }

        public static ElementGeometryChangeCommand Instance
        {
            get
            {
                return _instance;
            }
        }

        private ElementGeometryChangeCommand() : base(string.Empty) { }

        protected override void DoExecute(object parameter)
        {
            // Any other parameter type, null included, fails the `is` test and throws
            // NotImplementedException.
            if (parameter is Tuple<ElementType, ElementGeometryType>)
            {
                var paramSet = parameter as Tuple<ElementType, ElementGeometryType>;
                changeGeometryType(paramSet.Item1, paramSet.Item2);
            }
            else throw new NotImplementedException();
        }

        public override bool CanExecute(object parameter)
        {
            // Returns false while ElementTypeToGeometryAssignCommand is the active interactive
            // command, whatever the base check would say.
            return (ActiveState.ActiveInteractiveCommand != ElementTypeToGeometryAssignCommand.Instance) && base.CanExecute(parameter);
        }

        public override void Undo(CommandStamp stamp)
        {
            // Both collections are listed because changeGeometryType saves the element type, and
            // UpdateSolidsOfType saves each solid it changes, under the stamp.
            UndoAndLink(stamp, new IPreprocessorCollection[] {
                DataCenter.Instance.ElementTypes, DataCenter.Instance.GmSolids
            }
            );
            RaiseForceToRedraw(null);
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, new IPreprocessorCollection[] {
                DataCenter.Instance.ElementTypes, DataCenter.Instance.GmSolids
            }
            );
            RaiseForceToRedraw(null);
        }

        public string ToScript(object parameter)
        {
            if (parameter is Tuple<ElementType, ElementGeometryType>)
            {
                var paramSet = parameter as Tuple<ElementType, ElementGeometryType>;
                // Writes the named arguments name and geometryType; the enum goes out as its
                // ToString name, which TryParseScript reads back through ParserHelper.TryParse.
                string strParams = new object[] { paramSet.Item1.Name, paramSet.Item2.ToString() }.ToStringSeparatedByComma(new string[] { "name", "geometryType" });
                return ScriptManager.CreateScript(GetType().Name, strParams);
            }

            throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // Takes exactly two arguments in ToScript's order; any other count, an unknown type
            // name or an unparsable kind gives false with result left null.
            if (args.Length == 2)
            {
                int index = 0;
                ElementType type;
                if (!FindHelper.TryFindEntity(args[index].ToString(), DataCenter.Instance.ElementTypes, out type)) return false;
                index++;
                
                ElementGeometryType geometryType;
                if (!ParserHelper.TryParse(args[index].ToString(), out geometryType)) return false;
                
                result = new Tuple<ElementType, ElementGeometryType>(type, geometryType);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The solids of a type take its geometry kind: a 3D shell or 3D beam set-up following
        /// the type's axes where they have none, and no shell or beam set-up for other kinds.
        /// </summary>
        internal static void UpdateSolidsOfType(ElementType elType, CommandStamp stamp)
        {
            foreach (GmSolid solid in elType.Solids)
            {
                // Example: for a GeometryBeam3D type, a solid with shell properties fails the
                // check, is saved, loses its shell set-up and gets beam vectors from the type's
                // LocalAxisX and LocalAxisZ. A solid that already has beam properties is skipped
                // and keeps its own vectors.
                bool shell = elType.Geometry is GeometryShell3D, beam = elType.Geometry is GeometryBeam3D;
                if (shell ? solid.HasShellProperties : beam ? solid.HasBeamProperties : !solid.HasShellBeamProperties)
                    continue;
                // The save comes before the deletes so that it records the solid's prior state for
                // undo; with a null stamp nothing is saved.
                if (stamp != null) DataCenter.Instance.GmSolids.Save(solid, stamp);
                if (solid.HasShellProperties) solid.DeleteShell(stamp);
                if (solid.HasBeamProperties) solid.DeleteBeam(stamp);
                if (elType.Geometry is GeometryShell3D gs3d)
                    solid.SetShellVectors(CcVectorVxDef.ElementType, gs3d.LocalAxisX, CcVectorVxDef.ElementType, gs3d.LocalAxisZ, stamp);
                else if (elType.Geometry is GeometryBeam3D gb3d)
                    solid.SetBeamVectors(CcVectorVxDef.ElementType, gb3d.LocalAxisX, CcVectorVxDef.ElementType, gb3d.LocalAxisZ, stamp);
            }
        }

        private void changeGeometryType(ElementType elType, ElementGeometryType geomType)
        {            
            if (ActiveState.StampOfScriptExecuteCommand != null)
            {
                DataCenter.Instance.ElementTypes.Save(elType, ActiveState.StampOfScriptExecuteCommand, true);
            }

            // The old geometry is replaced outright; the save above, made first, is what keeps it
            // for undo.
            elType.Geometry = ElementGeometryHelper.CreateGeometry(geomType, elType);
            UpdateSolidsOfType(elType, ActiveState.StampOfScriptExecuteCommand);

            if (elType.Geometry is GeometryBeam)
            {
                GeometryBeam geom = elType.Geometry as GeometryBeam;
                Material mat;
                // The material comes back through the out argument and is the one the raster is
                // filled from.
                ElementType.GetAvailableBeMaterials(out mat);
                // With no material the method ends here, leaving the raster unfilled.
                if (mat == null)
                    return;

                geom.FillRasterByMaterial(mat);

                // Only beam geometry also gets the first solid's coordinates, through the
                // fiber-raster command's helper.
                ElementGeometryIsFiberRasterSetCommand.Instance.AddFirstSolidCoords(geom, mat);
            }
            else if (elType.Geometry is GeometryShell)
            {
                GeometryShell geom = elType.Geometry as GeometryShell;
                Material mat;
                ElementType.GetAvailableBeMaterials(out mat);
                if (mat == null)
                    return;

                geom.FillRasterByMaterial(mat);
            }

            // The script is built from the type and kind passed in and is logged as the last step.
            var script = ToScript(new Tuple<ElementType, ElementGeometryType>(elType, geomType));
            ScriptManager.Instance.ScriptHistory.AddScript(script);
        }
    }
}
