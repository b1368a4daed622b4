/*
 * Sets the thickness of one solid layer of a shell geometry, as a command that can also be written
 * to and read from a script. DoExecute unpacks a (shell, index, value) tuple. processScriptParams
 * saves the element type when a script stamp is set, writes SolidThickness at the index, refreshes
 * the layers and appends the matching script line to the history. ToScript writes the name, index
 * and value in that order. TryParseScript reads three arguments back in the same order, requires
 * shell geometry and bounds the index by SolidThickness.Count.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Represents the set geometry shell solid thickness command.
    /// </summary>
    public sealed class ElementGeometryRasterRowSetCommand : BaseCommand, IScriptable
    {
        #region Script Factory

        /// <summary>
        /// Instance.
        /// </summary>
        private static readonly ElementGeometryRasterRowSetCommand _instance;

        /// <summary>
        /// Static constructor.
        /// </summary>
        static ElementGeometryRasterRowSetCommand()
        {
            // Runs once, before the type is first used, so Instance always returns this single
            // object; the private constructor keeps other code from creating more.
            _instance = new ElementGeometryRasterRowSetCommand();
        }

        /// <summary>
        /// Private constructor.
        /// </summary>
        private ElementGeometryRasterRowSetCommand()
        {
            
        }

        /// <summary>
        /// Instance.
        /// </summary>
        public static ElementGeometryRasterRowSetCommand Instance
        {
            get { return _instance; }
        }
        #endregion

        /// <summary>
        /// Execute function handler.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            // Only a three-item tuple with a double last is accepted; the shell check-flag tuple,
            // with a bool last, and null both reach the exception.
            if (parameter is Tuple<GeometryShell, int, double>)
            {
                var p = parameter as Tuple<GeometryShell, int, double>;
                processScriptParams(p.Item1, p.Item2, p.Item3);
            }
            else
            {
                throw new NotImplementedException();
            }        
        }

        /// <summary>
        /// Writes the three arguments in the order TryParseScript reads them; changing one side
        /// without the other breaks replay.
        /// </summary>
        public string ToScript(object parameter)
        {
            string script;


            if (parameter is Tuple<GeometryShell, int, double>)
            {
                var p = parameter as Tuple<GeometryShell, int, double>;
                var geometryShell = p.Item1;
                var index = p.Item2;
                var value = p.Item3;

                object[] parameters;
                string[] names;

                // The thickness goes through ToInvariantString, and TryParseScript sends its
                // argument through the same helper before parsing, so the number is written and
                // read with one formatting.
                parameters = new object[] { geometryShell.ElementType.Name, index.ToString(), value.ToInvariantString() };
                names = new string[] { "name", "index", "value" };

                // Values and names are matched by position, so the two arrays must stay equal in
                // length and order.
                var parameterString = ConvertHelper.ToStringSeparatedByComma(parameters, names);

                script = ScriptManager.CreateScript(GetType().Name, parameterString);



                return script;
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Rebuilds the execution tuple from script arguments, returning false at the first failed
        /// check with result left null. Each check after the count asks its helper to report in a
        /// message box.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // Any count other than three returns false without a message.
            if (args.Length == 3)
            {

                ElementType elementType;
                if(!FindHelper.TryFindEntity<ElementType>(args[0].ToString(), DataCenter.Instance.ElementTypes,
                                                        out elementType, MessageDisplayType.Box))
                    return false;

                // Only shell geometry carries the thickness list, so a non-shell or null geometry
                // is reported and rejected.
                var geometryShell = elementType.Geometry as GeometryShell;
                if (geometryShell == null)
                {
                    RegularMessages.ErrorNotTypeOf(elementType.Name + "-geometry", "shell", MessageDisplayType.Box);
                    return false;
                }

                int index;
                if (!ParserHelper.TryParse(args[1].ToString(), out index, MessageDisplayType.Box))
                    return false;

                // The index must lie in 0 to SolidThickness.Count - 1; with two layers, for
                // example, only 0 and 1 pass, and the value is not parsed for other indexes.
                if (index < 0 || index >= geometryShell.SolidThickness.Count)
                {
                    RegularMessages.ErrorIndexIsOutOfRange(elementType.Name, index, 0, geometryShell.SolidThicknessUserEdited.Count-1, MessageDisplayType.Box);
                    return false;
                }

                double value;
                // Any double the parser accepts passes unchanged; no bound on the thickness is
                // applied here.
                if (!ParserHelper.TryParse(args[2].ToInvariantString(), out value, MessageDisplayType.Box))
                    return false;

                // Matches the tuple type DoExecute tests for, so the parsed result can be executed
                // directly.
                result = new Tuple<GeometryShell, int, double>(geometryShell, index, value);

                return true;

            }


            return false;
        }

        #region Functions

        /// <summary>
        /// Order of work: save, overwrite one thickness, recompute the layers, then record the
        /// script. The index is not checked here, so callers must keep it in range.
        /// </summary>
        private void processScriptParams(GeometryShell geometryShell, int index, double value)
        {

            // The element type is saved only when a stamp is set, and before the change, so the
            // saved copy holds the thickness as it was.
            if (ActiveState.StampOfScriptExecuteCommand != null)
                DataCenter.Instance.ElementTypes.Save(geometryShell.ElementType, ActiveState.StampOfScriptExecuteCommand);

            geometryShell.SolidThickness[index] = value;

            // update geometry solid count accordingly
            geometryShell.UpdateLayers(geometryShell.SolidThicknessNumber);

            // The script is built from the values just applied, so its replay writes the same
            // thickness at the same index.
            var script = ToScript(new Tuple<GeometryShell, int, double>(geometryShell, index, value));

            ScriptManager.Instance.ScriptHistory.AddScript(script);
        }

        #endregion


    }
}
