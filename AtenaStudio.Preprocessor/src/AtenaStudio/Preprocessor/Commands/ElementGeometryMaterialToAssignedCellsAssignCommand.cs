/*
 * Puts one material only into the solid material slots of a beam or shell element geometry that
 * already hold a positive id, and records the action as a script line. One shared instance serves
 * all calls. TryParseScript resolves an element type name and a material name into a tuple of the
 * concrete geometry and the material. DoExecute routes that tuple to the processScriptParams
 * overload for its geometry type. That overload may save the element type, replaces the positive
 * ids, and appends a script built by ToScript to the script history.
 */
using System;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class ElementGeometryMaterialToAssignedCellsAssignCommand : BaseCommand, IScriptable
    {
        /// <summary>
        /// The only instance, created by the static constructor. The private constructor forces all
        /// use through Instance.
        /// </summary>
        private static readonly ElementGeometryMaterialToAssignedCellsAssignCommand _instance;

        static ElementGeometryMaterialToAssignedCellsAssignCommand()
        {
            _instance = new ElementGeometryMaterialToAssignedCellsAssignCommand();
        }
        public static ElementGeometryMaterialToAssignedCellsAssignCommand Instance
        {
            get
            {
                return _instance;
            }
        }

        private ElementGeometryMaterialToAssignedCellsAssignCommand() { }

        /// <summary>
        /// Dispatches on the concrete tuple type. Null or any other object reaches the final branch
        /// and throws NotImplementedException.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<GeometryBeam, Material>)
            {
                var tuple = parameter as Tuple<GeometryBeam, Material>;

                processScriptParams(tuple.Item1, tuple.Item2);
            }
            else if (parameter is Tuple<GeometryShell, Material>)
            {
                var tuple = parameter as Tuple<GeometryShell, Material>;

                processScriptParams(tuple.Item1, tuple.Item2);
            }
            else throw new NotImplementedException();
        }

        /// <summary>
        /// A beam or shell tuple is rebuilt as Tuple&lt;ElementGeometry, Material&gt;, because
        /// generic tuples are not covariant and the base-form check below would otherwise reject
        /// it.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<GeometryBeam, Material>)
            {
                var tuple = parameter as Tuple<GeometryBeam, Material>;

                parameter = new Tuple<ElementGeometry, Material>(tuple.Item1, tuple.Item2);
            }
            else if (parameter is Tuple<GeometryShell, Material>)
            {
                var tuple = parameter as Tuple<GeometryShell, Material>;

                parameter = new Tuple<ElementGeometry, Material>(tuple.Item1, tuple.Item2);
            }

            if (parameter is Tuple<ElementGeometry, Material>)
            {
                var value = parameter as Tuple<ElementGeometry, Material>;

                var elementGeometry = value.Item1;
                var material = value.Item2;

                // Writes the element type name, then the material name, labelled name and
                // material, under the class name. TryParseScript expects the same order in args[0]
                // and args[1].
                var args = Helpers.ConvertHelper.ToStringSeparatedByComma(new object[] {
                    elementGeometry.ElementType.Name, material.Name.ToString()
                }, new[] {
                    "name", "material"
                });

                return ScriptManager.CreateScript(GetType().Name, args);
            }
            throw new NotImplementedException();
        }

        /// <summary>
        /// Any argument count other than two returns false at once. Element type lookup comes
        /// first, then the geometry kind check, and only then the material lookup. A failure at any
        /// step leaves result null.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            if (args.Length == 2)
            {
                if (!Helpers.FindHelper.TryFindEntity(args[0].ToString(),
                    DataCenter.Instance.ElementTypes, out ElementType elementType, MessageDisplayType.MLCenter)) return false;

                var elementGeometryB = elementType.Geometry as GeometryBeam;
                var elementGeometryS = elementType.Geometry as GeometryShell;

                if (elementGeometryB == null && elementGeometryS == null)
                {
                    RegularMessages.ErrorNotTypesOf(
                        elementType.Name + "-geometry",
                        new[] { "beam", "shell" },
                        MessageDisplayType.MLCenter);
                    return false;
                }

                if (!Helpers.FindHelper.TryFindEntity(
                    args[1].ToString(), DataCenter.Instance.Materials, out Material material, MessageDisplayType.MLCenter)) return false;

                // If the geometry is a beam, the shell branch is never taken, and the concrete
                // tuple type drives overload choice in DoExecute.
                if (elementGeometryB != null)
                {
                    result = new Tuple<GeometryBeam, Material>(elementGeometryB, material);
                }
                else
                {
                    result = new Tuple<GeometryShell, Material>(elementGeometryS, material);
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Example: ids [0, 3, -1, 5] with material Id 7 become [0, 7, -1, 7]. Only entries greater
        /// than zero change, so zero and negative entries keep their values. Save runs only when a
        /// stamp is set, before the loop.
        /// </summary>
        private void processScriptParams(GeometryBeam geometryBeam, Material material)
        {
            if (Settings.ActiveState.StampOfScriptExecuteCommand != null)
            {
                DataCenter.Instance.ElementTypes.Save(geometryBeam.ElementType, Settings.ActiveState.StampOfScriptExecuteCommand);
            }

            for (int i = 0; i < geometryBeam.SolidMaterialIds.Count; i++)
            {
                if (geometryBeam.SolidMaterialIds[i] > 0)
                {
                    geometryBeam.SolidMaterialIds[i] = material.Id;
                }
            }

            // The script is added only after the ids are updated, and it names the same element
            // type and material.
            string script = ToScript(new Tuple<GeometryBeam, Material>(geometryBeam, material));
            ScriptManager.Instance.ScriptHistory.AddScript(script, true);
        }

        /// <summary>
        /// Mirrors the beam overload for shell geometry, with the same greater-than-zero filter.
        /// </summary>
        private void processScriptParams(GeometryShell geometryShell, Material material)
        {
            if (Settings.ActiveState.StampOfScriptExecuteCommand != null)
            {
                DataCenter.Instance.ElementTypes.Save(geometryShell.ElementType, Settings.ActiveState.StampOfScriptExecuteCommand);
            }

            for (int i = 0; i < geometryShell.SolidMaterialIds.Count; i++)
            {
                if (geometryShell.SolidMaterialIds[i] > 0)
                {
                    geometryShell.SolidMaterialIds[i] = material.Id;
                }
            }

            string script = ToScript(new Tuple<GeometryShell, Material>(geometryShell, material));
            ScriptManager.Instance.ScriptHistory.AddScript(script, true);
        }
    }
}
