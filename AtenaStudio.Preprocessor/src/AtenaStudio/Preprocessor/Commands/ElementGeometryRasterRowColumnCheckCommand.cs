/*
 * Sets or clears the user-edit flag of one solid row or one solid column of a beam geometry, as a
 * command that can also be written to and read from a script. A (beam, isRow, index, flag) tuple
 * picks the target. When isRow is true, the height lists and the row update are used; when it is
 * false, the width lists and the column update are used. Execution saves the element type when a
 * script stamp is set, writes the flag, recomputes the affected side and appends the matching
 * script line to the history. ToScript writes four arguments, and TryParseScript reads and
 * validates them in the same order.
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
    /// Represents the set geometry beam command if its solid row or column is checked.
    /// </summary>
    public sealed class ElementGeometryRasterRowColumnCheckCommand : BaseCommand, IScriptable
    {
        #region Script Factory

        /// <summary>
        /// Instance.
        /// </summary>
        private static readonly ElementGeometryRasterRowColumnCheckCommand _instance;

        /// <summary>
        /// Static constructor.
        /// </summary>
        static ElementGeometryRasterRowColumnCheckCommand()
        {
            // Runs once, before the type is first used, so Instance always hands out this single
            // object; the private constructor keeps other code from creating more.
            _instance = new ElementGeometryRasterRowColumnCheckCommand();
        }

        /// <summary>
        /// Private constructor.
        /// </summary>
        private ElementGeometryRasterRowColumnCheckCommand()
        {
            
        }

        /// <summary>
        /// Instance.
        /// </summary>
        public static ElementGeometryRasterRowColumnCheckCommand Instance
        {
            get { return _instance; }
        }
        #endregion

        /// <summary>
        /// Execute function handler.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            // Only the four-item tuple that TryParseScript produces is accepted; a null or
            // differently shaped parameter goes to the exception.
            if (parameter is Tuple<GeometryBeam, bool, int, bool>)
            {
                var p = parameter as Tuple<GeometryBeam, bool, int, bool>;
                processScriptParams(p.Item1, p.Item2, p.Item3, p.Item4);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Writes name, isRow, index and flag in the positions TryParseScript reads them from.
        /// Reordering either side breaks replay of recorded lines.
        /// </summary>
        public string ToScript(object parameter)
        {
            string script;


            if (parameter is Tuple<GeometryBeam, bool, int, bool>)
            {
                var p = parameter as Tuple<GeometryBeam, bool, int, bool>;
                var geometryBeam = p.Item1;
                var isRow = p.Item2; 
                var index = p.Item3;
                var isChecked = p.Item4;

                object[] parameters;
                string[] names;

                // The beam is identified by its element type's name, and isRow is written so that
                // the replayed edit targets the same side, rows or columns.
                parameters = new object[] { geometryBeam.ElementType.Name, isRow.ToString(), index.ToString(), isChecked.ToString() };
                names = new string[] { "name", "isRow", "index", "isChecked" };

                // Values and names are paired by position, so both arrays must keep equal length
                // and the same order.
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
        /// Converts four script arguments back into the execution tuple. It returns false at the
        /// first failing check and leaves result null, and each check after the count asks its
        /// helper to report in a message box.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // Any count other than the four ToScript writes returns false without a message.
            if (args.Length == 4)
            {

                ElementType elementType;
                if (!FindHelper.TryFindEntity<ElementType>(args[0].ToString(), DataCenter.Instance.ElementTypes,
                        out elementType, MessageDisplayType.Box))
                    return false;

                // The named element type must carry GeometryBeam geometry; a shell or a null
                // geometry is reported as not being a beam.
                var geometryBeam = elementType.Geometry as GeometryBeam;
                if (geometryBeam == null)
                {
                    RegularMessages.ErrorNotTypeOf(elementType.Name + "-geometry", "beam", MessageDisplayType.Box);
                    return false;
                }

                bool isRow;
                // isRow is parsed before the index, because it decides which list bounds the
                // index.
                if (!ParserHelper.TryParse(args[1].ToString(), out isRow, MessageDisplayType.Box))
                    return false;

                int index;
                if (!ParserHelper.TryParse(args[2].ToString(), out index, MessageDisplayType.Box))
                    return false;

                // For rows the bound is SolidHeights.Count. With three heights, for example,
                // indexes 0 to 2 pass, and 3 is reported with the range 0 to 2.
                if(isRow)
                    if (index < 0 || index >= geometryBeam.SolidHeights.Count)
                    {
                        RegularMessages.ErrorIndexIsOutOfRange(elementType.Name, index, 0,
                            geometryBeam.SolidHeights.Count - 1, MessageDisplayType.Box);
                        return false;
                    }
                // This check tests the negation of the previous one, so exactly one of the two
                // runs; for columns the bound is SolidWidths.Count.
                if (!isRow)
                    if (index < 0 || index >= geometryBeam.SolidWidths.Count)
                    {
                        RegularMessages.ErrorIndexIsOutOfRange(elementType.Name, index, 0,
                            geometryBeam.SolidWidths.Count - 1, MessageDisplayType.Box);
                        return false;
                    }

                bool isChecked;
                if (!ParserHelper.TryParse(args[3].ToString(), out isChecked, MessageDisplayType.Box))
                    return false;

                // Matches the tuple type DoExecute checks, so the parsed result can be executed
                // directly.
                result = new Tuple<GeometryBeam, bool, int, bool>(geometryBeam, isRow, index, isChecked);

                return true;

            }


            return false;
        }

        #region Functions

        /// <summary>
        /// Saves, applies one flag change and recomputes the side it belongs to, then records a
        /// script line. The index is not checked here, so callers must pass a valid one.
        /// </summary>
        private void processScriptParams(GeometryBeam geometryBeam, bool isRow, int index, bool isChecked)
        {

            // The save happens only when a stamp is set and always comes before the change, so the
            // saved element type holds the state before this edit.
            if (ActiveState.StampOfScriptExecuteCommand != null)
                DataCenter.Instance.ElementTypes.Save(geometryBeam.ElementType, ActiveState.StampOfScriptExecuteCommand);

            if (isRow)
            {
                // Rows are refreshed from the beam's ReferenceHeight after the flag is written;
                // only UpdateRows runs on this path.
                geometryBeam.SolidHeightsUserEdited[index] = isChecked;
                geometryBeam.UpdateRows(geometryBeam.ReferenceHeight);
            }
            else
            {
                // Columns are refreshed from ReferenceWidth; the row data is not recomputed on
                // this path.
                geometryBeam.SolidWidthsUserEdited[index] = isChecked;
                geometryBeam.UpdateColumns(geometryBeam.ReferenceWidth);
            }
            // The history entry is built from the values just applied, so replaying it repeats the
            // same side, index and flag.
            var script = ToScript(new Tuple<GeometryBeam, bool, int, bool>(geometryBeam, isRow, index, isChecked));

            ScriptManager.Instance.ScriptHistory.AddScript(script);
        }

        #endregion


    }
}
