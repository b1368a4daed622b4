/*
 * Sets or clears the user-edit flag for one solid-thickness entry of a shell geometry, as a
 * command that can also be written to and read from a script. DoExecute unpacks a (shell, index,
 * flag) tuple and hands it to processScriptParams. processScriptParams saves the element type when
 * a script stamp is set, writes the flag, refreshes the layers and appends the matching script
 * line to the history. ToScript writes the name, index and flag in that order. TryParseScript
 * reads three arguments back in the same order and resolves the name to an element type whose
 * geometry must be a shell.
 */
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Represents the set geometry shell command if its solid is checked.
    /// </summary>
    public sealed class ElementGeometryRasterRowCheckCommand : BaseCommand, IScriptable
    {
        #region Script Factory

        /// <summary>
        /// Instance.
        /// </summary>
        private static readonly ElementGeometryRasterRowCheckCommand _instance;

        /// <summary>
        /// Static constructor.
        /// </summary>
        static ElementGeometryRasterRowCheckCommand()
        {
            // Runs once, before the type is first used, so Instance always returns this one
            // object; the private constructor keeps other code from creating more.
            _instance = new ElementGeometryRasterRowCheckCommand();
        }

        /// <summary>
        /// Private constructor.
        /// </summary>
        private ElementGeometryRasterRowCheckCommand()
        {
            
        }

        /// <summary>
        /// Instance.
        /// </summary>
        public static ElementGeometryRasterRowCheckCommand Instance
        {
            get { return _instance; }
        }
        #endregion

        /// <summary>
        /// Execute function handler.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            // Only the exact tuple shape that TryParseScript builds is accepted; any other
            // parameter, null included, falls through to the exception below.
            if (parameter is Tuple<GeometryShell, int, bool>)
            {
                var p = parameter as Tuple<GeometryShell, int, bool>;
                processScriptParams(p.Item1, p.Item2, p.Item3);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Builds the script text for one edit. The argument positions here must match the indexes
        /// TryParseScript reads, or a line written here would not parse back into the same edit.
        /// </summary>
        public string ToScript(object parameter)
        {
            string script;


            if (parameter is Tuple<GeometryShell, int, bool>)
            {
                var p = parameter as Tuple<GeometryShell, int, bool>;
                var geometryShell = p.Item1;
                var index = p.Item2;
                var isChecked = p.Item3;

                object[] parameters;
                string[] names;

                // The shell is recorded through its element type's name rather than by reference,
                // so the name is what TryParseScript later looks up to find the shell again.
                parameters = new object[] { geometryShell.ElementType.Name, index.ToString(), isChecked.ToString() };
                names = new string[] { "name", "index", "isChecked" };

                // Each value is paired with the name at the same position, so both arrays must
                // keep equal length and matching order.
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
        /// Rebuilds the DoExecute tuple from script arguments and stops at the first failed check
        /// with result still null. Every check after the argument count passes
        /// MessageDisplayType.Box to the helper that reports it.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // Any count other than three, the number ToScript writes, returns false without a
            // message.
            if (args.Length == 3)
            {

                ElementType elementType;
                if (!FindHelper.TryFindEntity<ElementType>(args[0].ToString(), DataCenter.Instance.ElementTypes,
                        out elementType, MessageDisplayType.Box))
                    return false;

                // An element type whose geometry is not a GeometryShell, or is null, is rejected,
                // because the flag list being edited exists only on shells.
                var geometryShell = elementType.Geometry as GeometryShell;
                if (geometryShell == null)
                {
                    RegularMessages.ErrorNotTypeOf(elementType.Name + "-geometry", "shell", MessageDisplayType.Box);
                    return false;
                }

                int index;
                if (!ParserHelper.TryParse(args[1].ToString(), out index, MessageDisplayType.Box))
                    return false;

                // Valid indexes run from 0 to Count - 1 of the flag list. With four entries, for
                // example, -1 or 4 is reported with the range 0 to 3, and the flag is never read.
                if (index < 0 || index >= geometryShell.SolidThicknessUserEdited.Count)
                {
                    RegularMessages.ErrorIndexIsOutOfRange(elementType.Name, index, 0,
                        geometryShell.SolidThicknessUserEdited.Count - 1, MessageDisplayType.Box);
                    return false;
                }

                bool isChecked;
                if (!ParserHelper.TryParse(args[2].ToString(), out isChecked, MessageDisplayType.Box))
                    return false;

                // This is the same tuple shape DoExecute tests for, so a parsed result can be
                // passed straight to execution.
                result = new Tuple<GeometryShell, int, bool>(geometryShell, index, isChecked);

                return true;

            }


            return false;
        }

        #region Functions

        /// <summary>
        /// The order of steps matters: save before the flag changes, recompute the layers after it,
        /// then record the script from the values just applied.
        /// </summary>
        private void processScriptParams(GeometryShell geometryShell, int index, bool isChecked)
        {

            // When a stamp is set, the element type is saved under it before anything is modified,
            // so the saved state predates this edit; with no stamp, nothing is saved.
            if (ActiveState.StampOfScriptExecuteCommand != null)
                DataCenter.Instance.ElementTypes.Save(geometryShell.ElementType, ActiveState.StampOfScriptExecuteCommand);

            // The index is not checked here, so a caller that bypasses TryParseScript must supply
            // one within the list's range.
            geometryShell.SolidThicknessUserEdited[index] = isChecked;

            // update geometry solid count accordingly
            geometryShell.UpdateLayers(geometryShell.SolidThicknessNumber);

            // The script is regenerated from the applied values rather than copied from any input,
            // so the history holds the form ToScript produces.
            var script = ToScript(new Tuple<GeometryShell, int, bool>(geometryShell, index, isChecked));

            ScriptManager.Instance.ScriptHistory.AddScript(script);
        }

        #endregion


    }
}
