/*
 * Sets the size of one solid row (a height) or one solid column (a width) of a beam geometry, as a
 * command that can also be written to and read from a script. A (beam, isRow, index, value) tuple
 * selects the list. isRow true writes SolidHeights and refreshes the rows from ReferenceHeight;
 * false writes SolidWidths and refreshes the columns from ReferenceWidth. Execution saves the
 * element type when a script stamp is set, applies the value, recomputes and appends the matching
 * script line to the history. ToScript and TryParseScript share the argument order name, isRow,
 * index, value, and both pass the number through ToInvariantString.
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
    /// Represents the set geometry beam solid row height or column width command.
    /// </summary>
    public sealed class ElementGeometryRasterRowColumnSetCommand : BaseCommand, IScriptable
    {
        #region Script Factory

        /// <summary>
        /// Instance.
        /// </summary>
        private static readonly ElementGeometryRasterRowColumnSetCommand _instance;

        /// <summary>
        /// Static constructor.
        /// </summary>
        static ElementGeometryRasterRowColumnSetCommand()
        {
            // Runs once, before the type is first used, so Instance always refers to this one
            // object; the private constructor keeps other code from creating more.
            _instance = new ElementGeometryRasterRowColumnSetCommand();
        }

        /// <summary>
        /// Private constructor.
        /// </summary>
        private ElementGeometryRasterRowColumnSetCommand()
        {
            
        }

        /// <summary>
        /// Instance.
        /// </summary>
        public static ElementGeometryRasterRowColumnSetCommand Instance
        {
            get { return _instance; }
        }
        #endregion

        /// <summary>
        /// Execute function handler.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            // Accepts only the four-item tuple with a double last; a null parameter, or a tuple
            // with a bool last as used for the check flags, goes to the exception.
            if (parameter is Tuple<GeometryBeam, bool, int, double>)
            {
                var p = parameter as Tuple<GeometryBeam, bool, int, double>;
                processScriptParams(p.Item1, p.Item2, p.Item3, p.Item4);
            }
            else
            {
                throw new NotImplementedException();
            }        
        }

        /// <summary>
        /// Produces the script text for one size change. Positions must match what TryParseScript
        /// reads: 0 name, 1 isRow, 2 index, 3 value.
        /// </summary>
        public string ToScript(object parameter)
        {
            string script;


            if (parameter is Tuple<GeometryBeam, bool, int, double>)
            {
                var p = parameter as Tuple<GeometryBeam, bool, int, double>;
                var geometryBeam = p.Item1;
                var isRow = p.Item2; 
                var index = p.Item3;
                var value = p.Item4;

                object[] parameters;
                string[] names;

                // The double is written with ToInvariantString, and TryParseScript passes its
                // argument through the same helper before parsing, so writer and reader share one
                // formatting for the number.
                parameters = new object[] { geometryBeam.ElementType.Name, isRow.ToString(), index.ToString(), value.ToInvariantString() };
                names = new string[] { "name", "isRow", "index", "value" };

                // Values and names are paired by position, so both arrays must stay the same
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
        /// Turns four script arguments into the execution tuple. It returns false at the first
        /// failure and leaves result null; every check after the count asks its helper to show a
        /// message box.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // Any count other than four returns false with no message.
            if (args.Length == 4)
            {

                ElementType elementType;
                if(!FindHelper.TryFindEntity<ElementType>(args[0].ToString(), DataCenter.Instance.ElementTypes,
                                                        out elementType, MessageDisplayType.Box))
                    return false;

                // The geometry of the named element type must be a GeometryBeam; a non-beam or
                // null geometry is reported and rejected.
                var geometryBeam = elementType.Geometry as GeometryBeam;
                if (geometryBeam == null)
                {
                    RegularMessages.ErrorNotTypeOf(elementType.Name + "-geometry", "beam", MessageDisplayType.Box);
                    return false;
                }

                bool isRow;
                // isRow is read before the index, since it decides whether SolidHeights or
                // SolidWidths bounds the index.
                if (!ParserHelper.TryParse(args[1].ToString(), out isRow, MessageDisplayType.Box))
                    return false;

                int index;
                if (!ParserHelper.TryParse(args[2].ToString(), out index, MessageDisplayType.Box))
                    return false;

                // With five heights, for example, row indexes 0 to 4 pass, and 5 or -1 is reported
                // with the range 0 to 4.
                if(isRow)
                    if (index < 0 || index >= geometryBeam.SolidHeights.Count)
                    {
                        RegularMessages.ErrorIndexIsOutOfRange(elementType.Name, index, 0, geometryBeam.SolidHeights.Count-1, MessageDisplayType.Box);
                        return false;
                    }
                // This is the negated test, so exactly one bound applies; columns are limited by
                // SolidWidths.Count.
                if(!isRow)
                    if (index < 0 || index >= geometryBeam.SolidWidths.Count)
                    {
                        RegularMessages.ErrorIndexIsOutOfRange(elementType.Name, index, 0, geometryBeam.SolidWidths.Count-1, MessageDisplayType.Box);
                        return false;
                    }

                double value;
                // The value gets no bound of its own here; any double ParserHelper accepts is
                // passed on unchanged.
                if (!ParserHelper.TryParse(args[3].ToInvariantString(), out value, MessageDisplayType.Box))
                    return false;

                // Same tuple type that DoExecute checks for, so a parsed result can be executed as
                // is.
                result = new Tuple<GeometryBeam, bool, int, double>(geometryBeam, isRow, index, value);

                return true;

            }


            return false;
        }

        #region Functions

        /// <summary>
        /// Saves first, then overwrites one height or width and recomputes that side, then logs the
        /// script. The index is not validated here, so callers must keep it in range.
        /// </summary>
        private void processScriptParams(GeometryBeam geometryBeam, bool isRow, int index, double value)
        {

            // Only with a stamp set is the element type saved, and always before the value
            // changes, so the saved copy reflects the state before this edit.
            if (ActiveState.StampOfScriptExecuteCommand != null)
                DataCenter.Instance.ElementTypes.Save(geometryBeam.ElementType, ActiveState.StampOfScriptExecuteCommand);

            if (isRow)
            {
                // After the height is stored, the rows are rebuilt from ReferenceHeight; the
                // columns are left untouched on this path.
                geometryBeam.SolidHeights[index] = value;
                geometryBeam.UpdateRows(geometryBeam.ReferenceHeight);
            }
            else
            {
                // After the width is stored, the columns are rebuilt from ReferenceWidth; the rows
                // are not recomputed here.
                geometryBeam.SolidWidths[index] = value;
                geometryBeam.UpdateColumns(geometryBeam.ReferenceWidth);
            }
            // The history line is generated from the values just applied, so replaying it sets the
            // same entry to the same number.
            var script = ToScript(new Tuple<GeometryBeam, bool, int, double>(geometryBeam, isRow, index, value));

            ScriptManager.Instance.ScriptHistory.AddScript(script);
        }

        #endregion


    }
}
