/*
 * Static helpers that carry data between IronPython script arguments and the preprocessor model,
 * in both directions. In the reading direction, Python lists and strings become points or typed
 * geometry lists, and ids and layer names are resolved against the collections and layers held by
 * DataCenter.Instance. In the writing direction, points, values and entity groups become argument
 * text, with a set of entities shortened to a layer name or the all-items keyword where the counts
 * allow it. The text written for a group uses the same layer names and keyword that
 * TryConvertParameterToGeometryCollection reads back. Both directions read
 * PreProject.Instance.SpaceType to decide how many coordinates and which entity kinds apply, and
 * they report errors through message displays and bool results rather than exceptions.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Data.Tools;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.GlobalParameters;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using IronPython.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AtenaStudio.Preprocessor.Data.Scripting
{
    /// <summary>
    /// Stateless; every method reads the shared DataCenter and PreProject singletons at call time,
    /// so results depend on the model as it is when the call is made.
    /// </summary>
    public static class ScriptHelper
    {
        #region Public Static Methods

        /// <summary>
        /// Converts multiline string (e.g. python script) to single line string.
        /// </summary>
        /// <param name="script">Multiline script.</param>
        /// <returns>Singleline (converted) script</returns>
        public static string StringToSafeStringConvert(string script)
        {
            // Each carriage return becomes the two characters backslash and r, and each line feed
            // becomes backslash and n, so "a\r\nb" turns into a single line of six characters with
            // no real line breaks left.
            return script.Replace("\r", @"\r")
                    .Replace("\n", @"\n");
        }

        /// <summary>
        /// Tries to Create or Find GmPoint according to given IronPythonList.
        /// </summary>
        /// <param name="list">IronPython.Runtime.List with 1-3 coordinates</param>
        /// <param name="crossLink">If true, link is created between Point and element that used this point.</param>
        /// <param name="point">GmPoint (new created or founded)</param>
        /// <param name="errorDisplay">Message display type for errors that can occurs.</param>
        /// <returns></returns>
        public static bool TryCreateOrFindPointFromIronPythonList(object list, bool crossLink, out GmPoint point, MessageDisplayType errorDisplay = (MessageDisplayType.MLCenter | MessageDisplayType.Box))
        {
            // Cleared first so that every false return leaves the caller with null.
            point = null;

            object[] coords;
            // Conversion failures are reported by ConvertHelper with the given display type, so
            // this method only has to stop.
            if (!ConvertHelper.TryIronPythonListToStandardArray(list, out coords, errorDisplay))
            {
                return false;
            }

            // More than three entries is rejected, and the error names the allowed range of 1 to
            // 3.
            if (coords.Length < 0 || coords.Length > 3)
            {
                RegularMessages.ErrorWrongNumberOfParameters("coordinates", coords.Length, 1, 3, errorDisplay);
                return false;
            }

            // A single entry is read as the id of an existing point rather than a coordinate, so
            // [7] finds point 7 and creates nothing.
            if (coords.Length == 1)
            {
                double value;
                ExpressionObject expressionObject;
                string parsingError;
                // The id may be written as an expression; when parsing fails nothing is looked up
                // and the method falls through to the final false.
                if (EntityParserHelper.TryParseValueOrExpression(coords[0].ToInvariantString(), out value, out expressionObject, out parsingError, (MessageDisplayType.MLCenter | MessageDisplayType.Box)))
                {
                    int pointId;
                    if (expressionObject != null)
                    {
                        // Adding the zero tolerance before the int cast, which truncates, keeps a
                        // result that falls just short of a whole number from dropping to the id
                        // below. For example, 6.9999999 becomes 7 when the shortfall is smaller
                        // than CcSettings.ZeroTolerance.
                        pointId = (int)(expressionObject.Result + CcSettings.ZeroTolerance);
                    }
                    else
                    {
                        pointId = (int)(value + CcSettings.ZeroTolerance);
                    }
                    // The lookup reports a missing id itself, and its result becomes this method's
                    // result.
                    return FindHelper.TryFindEntity(pointId, DataCenter.Instance.GmPoints, out point, (MessageDisplayType.MLCenter | MessageDisplayType.Box));
                }
            }
            else
            {
                // Two or three entries are read as coordinates. Each one is turned into invariant
                // text so that numbers and expression strings go through the same parser.
                string xCoordinate = coords[0].ToInvariantString();
                string yCoordinate = coords[1].ToInvariantString();

                // Starts from Unset and fills each axis with either a plain value or a parsed
                // expression. The expression object, when present, is kept alongside the value.
                LocationValuesOrExpressions locationValues = LocationValuesOrExpressions.Unset;
                double valueX;
                ExpressionObject expressionObjectX;
                string parsingErrorX;
                // Parsing stops at the first axis that fails, and no point is created.
                if (!EntityParserHelper.TryParseValueOrExpression(xCoordinate, out valueX, out expressionObjectX, out parsingErrorX, errorDisplay))
                {
                    return false;
                }
                locationValues.ValueOrExpressionX.Value = valueX;
                locationValues.ValueOrExpressionX.ExpressionObject = expressionObjectX;

                double valueY;
                ExpressionObject expressionObjectY;
                string parsingErrory;
                if (!EntityParserHelper.TryParseValueOrExpression(yCoordinate, out valueY, out expressionObjectY, out parsingErrory, errorDisplay))
                {
                    return false;
                }
                locationValues.ValueOrExpressionY.Value = valueY;
                locationValues.ValueOrExpressionY.ExpressionObject = expressionObjectY;

                //2D space - zCoordinate doesn't exists
                if (coords.Length == 3)
                {
                    string zCoordinate;
                    // In 2D and axisymmetric spaces a given third entry is replaced by "0", so [1,
                    // 2, 5] there yields a point at z = 0.
                    if (PreProject.Instance.SpaceType == SpaceType.Atena2D || PreProject.Instance.SpaceType == SpaceType.Axisymmetric)
                    {
                        zCoordinate = "0";
                    }
                    else
                    {
                        zCoordinate = coords[2].ToInvariantString();
                    }

                    double valueZ;
                    ExpressionObject expressionObjectZ;
                    string parsingErrorZ;
                    if (!EntityParserHelper.TryParseValueOrExpression(zCoordinate, out valueZ, out expressionObjectZ, out parsingErrorZ, errorDisplay))
                    {
                        return false;
                    }
                    locationValues.ValueOrExpressionZ.Value = valueZ;
                    locationValues.ValueOrExpressionZ.ExpressionObject = expressionObjectZ;
                }
                else
                {
                    // With only x and y given, z is a plain 0 and carries no expression.
                    locationValues.ValueOrExpressionZ.Value = 0;
                    locationValues.ValueOrExpressionZ.ExpressionObject = null;
                }

                // A new GmPoint is always built from the coordinates; this path never searches for
                // an existing point at the same location. crossLink is passed on to the
                // constructor.
                point = new GmPoint(locationValues, crossLink);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tries to create or find GmPoints according to given IronPythonList.
        /// </summary>
        /// <param name="list">IronPython list of points-lists or one list that contains 1-3 coordinates</param>
        /// <param name="crossLink">If true, link is created between Point and element that used this point.</param>
        /// <param name="points">List if GmPoints</param>
        /// <param name="errorDisplay">Message display type for errors that can occurs</param>
        /// <returns></returns>
        public static bool TryCreateOrFindPointsFromIronPythonList(object list, bool crossLink, out List<GmPoint> points, MessageDisplayType errorDisplay = (MessageDisplayType.MLCenter | MessageDisplayType.Box))
        {
            // Null unless one of the two accepted forms succeeds.
            points = null;
            // When the argument's text equals the all-items keyword, it stands for every point in
            // the model; nothing is parsed and nothing is created.
            if (list.ToString() == ScriptManager.AllItemsKeyword)
            {
                points = DataCenter.Instance.GmPoints.Values.ToList();
                return true;
            }

            List<PythonList> pythonLists;
            // A list of lists, or one flat coordinate list, is split into simple lists that each
            // describe one point.
            if (ConvertHelper.TryCompositeIronPythonListToSimpleLists(list, out pythonLists, errorDisplay))
            {
                points = new List<GmPoint>();
                foreach (PythonList pList in pythonLists)
                {
                    GmPoint point;
                    // Each simple list may find or create its own point. An entry that fails is
                    // reported through errorDisplay and left out, and the method still returns
                    // true with the points that did resolve.
                    if(TryCreateOrFindPointFromIronPythonList(pList, crossLink, out point, errorDisplay))
                    {
                        points.Add(point);
                    }
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Creates script (to create given value or expression) from given parameter.
        /// </summary>
        /// <param name="valueOrExpression">Value or expression.</param>
        /// <param name="isCoordinate">Flag to determine that parameter is coordinate.</param>
        /// <returns></returns>
        public static string CreateScriptFromValueOrExpression(ValueOrExpression valueOrExpression, bool isCoordinate)
        {
            // An expression is written out as its source text so it stays live in the script.
            // Otherwise the evaluated result is written in invariant culture, so a decimal point
            // is never a comma.
            if (valueOrExpression.ExpressionObject != null)
            {
                return valueOrExpression.ExpressionObject.Expression;
            }
            return valueOrExpression.Result.ToInvariantString();
        }

        /// <summary>
        /// Creates script (to create given point) from GmPoint
        /// </summary>
        /// <param name="point"></param>
        /// <param name="useId"></param>
        /// <returns></returns>
        public static string CreateScriptFromGmPoint(GmPoint point, bool useId)
        {
            StringBuilder sb = new StringBuilder();
            // An Id of zero or less falls back to writing coordinates.
            if (useId && point.Id > 0)
            {
                sb.Append(point.Id);
            }
            else
            {
                ValueOrExpression[] coordinates;
                // The axis count follows the space type: three values in Atena3D and two in every
                // other space. This matches TryCreateOrFindPointFromIronPythonList, which forces z
                // to zero outside 3D.
                if (PreProject.Instance.SpaceType == SpaceType.Atena3D)
                {
                    coordinates = new ValueOrExpression[] { point.ValueOrExpressionX, point.ValueOrExpressionY, point.ValueOrExpressionZ };
                }
                else
                {
                    coordinates = new ValueOrExpression[] { point.ValueOrExpressionX, point.ValueOrExpressionY };
                }

                for (int i = 0; i < coordinates.Length; i++)
                {
                    // Expressions are quoted so the script passes them as strings to be parsed.
                    // Plain numbers stay bare; in 2D, X = 1.5 with Y given by the expression a*2
                    // gives 1.5,"a*2".
                    if (coordinates[i].ExpressionObject != null)
                    {
                        sb.Append(string.Format("\"{0}\"", CreateScriptFromValueOrExpression(coordinates[i], true)));
                    }
                    else
                    {
                        sb.Append(CreateScriptFromValueOrExpression(coordinates[i], true));
                    }

                    // A comma goes between entries only, with none after the last one.
                    if(i != coordinates.Length - 1)
                    {
                        sb.Append(",");
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Removes starting white spaces from each line of given script.
        /// </summary>
        /// <param name="script"></param>
        /// <returns></returns>
        public static string RemoveUselessWhiteSpacesAtLineStarts(string script)
        {
            if (script == null)
            {
                return null;
            }
            // Splits only on line feeds and drops empty entries, so any carriage returns stay at
            // the ends of lines.
            string[] splited = script.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
            // Holds the smallest indent, in spaces, found among the lines that have content;
            // MaxValue means no such line has been seen yet.
            int number = Int32.MaxValue;
            foreach (string line in splited)
            {
                if (!string.IsNullOrWhiteSpace(line))
                {
                    // Only spaces count as indentation, so a line that begins with a tab counts as
                    // having zero indent.
                    string newLine = line.TrimStart(' ');
                    int spacesWhichCanbeDeletedFromBeginning = line.Length - newLine.Length;
                    if (number > spacesWhichCanbeDeletedFromBeginning)
                    {
                        number = spacesWhichCanbeDeletedFromBeginning;
                    }
                }
            }

            //can't remove any
            if(number == Int32.MaxValue || number == 0)
            {
                return script;
            }

            StringBuilder sb = new StringBuilder();
            foreach (string line in splited)
            {
                // Whitespace-only lines are left out of the rebuilt text. For example, "    a\n\n
                // b" has a smallest indent of 4 and becomes "a\n  b\n".
                if (!string.IsNullOrWhiteSpace(line))
                {
                    string newLine = line.Substring(number, line.Length - number);
                    // Each kept line ends with a line feed, so the result always ends with one.
                    sb.FormatAppend("{0}\n", newLine);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Creates script from EntitiesGroup (where its geometries are selected).
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        public static string CreateScriptBodyFromSelectedGeometryGroup(EntitiesGroup group)
        {
            string body = string.Empty;

            // Only selected members are passed on. A null collection passes null through the ?.
            // operator and adds nothing to the body.
            body += CreateScriptBodyFromGeometryList(group.Points?.Where(g => g.IsSelected), "points", true);
            // Each call that has entities adds a fragment that starts with ", ", so the body can
            // be appended straight after earlier arguments.
            body += CreateScriptBodyFromGeometryList(group.Curves?.Where(g => g.IsSelected), "curves", true);
            body += CreateScriptBodyFromGeometryList(group.Surfaces?.Where(g => g.IsSelected), "surfaces", true);
            body += CreateScriptBodyFromGeometryList(group.Solids?.Where(g => g.IsSelected), "solids", true);
            body += CreateScriptBodyFromGeometryList(group.Interfaces2d?.Where(g => g.IsSelected), "interfaces2d", true);
            body += CreateScriptBodyFromGeometryList(group.Interfaces3d?.Where(g => g.IsSelected), "interfaces3d", true);

            return body;
        }

        /// <summary>
        /// Creates script from EntitiesGroup.
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        public static string CreateScriptBodyFromGeometryGroup(EntitiesGroup group)
        {
            string body = string.Empty;
            
            // Same as the selected-only version, but the whole group is written, in the fixed
            // order points, curves, surfaces, solids, interfaces2d, interfaces3d.
            body += CreateScriptBodyFromGeometryList(group.Points, "points", true);
            body += CreateScriptBodyFromGeometryList(group.Curves, "curves", true);
            body += CreateScriptBodyFromGeometryList(group.Surfaces, "surfaces", true);
            body += CreateScriptBodyFromGeometryList(group.Solids, "solids", true);
            body += CreateScriptBodyFromGeometryList(group.Interfaces2d, "interfaces2d", true);
            body += CreateScriptBodyFromGeometryList(group.Interfaces3d, "interfaces3d", true);
            
            return body;
        }

        /// <summary>
        /// Creates script from list of GmObjects
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="geometry"></param>
        /// <param name="scriptParameter"></param>
        /// <returns></returns>
        public static string CreateScriptBodyFromGeometryList<T>(IEnumerable<T> geometry, string scriptParameter, bool addCommaAtStart = true) where T : GmObject
        {
            // A null or empty sequence gives an empty string, so that argument is left out of the
            // script entirely.
            if (geometry != null && geometry.Count() > 0)
            {
                string prev = addCommaAtStart ? ", " : string.Empty;
                string layerName;

                // A layer name is tried before the all-items keyword. A set that matches a whole
                // layer is therefore written by that layer's name even when it also covers every
                // entity of its kind.
                if (isRepresentCompleteLayer(geometry, out layerName))
                {
                    return prev + string.Format("{0} = \"{1}\"", scriptParameter, layerName);
                }

                if (isCompleteAllGeometry(geometry))
                {
                    // The keyword is written in quotes, and
                    // TryConvertParameterToGeometryCollection turns any string that names no layer
                    // back into the whole collection.
                    return prev + string.Format("{0} = \"{1}\"", scriptParameter, ScriptManager.AllItemsKeyword);
                }

                // Otherwise the argument falls back to an explicit list of ids. The ids are joined
                // by the ToStringSeparatedByComma extension, which is given the parameter name and
                // a true flag.
                int[] ids = geometry.Select(g => g.Id).ToArray();

                return prev + new object[] { ids.ToStringSeparatedByComma() }.ToStringSeparatedByComma(new[] { scriptParameter }, new[] { true });
            }
            return string.Empty;
        }

        private static bool isCompleteAllGeometry<T>(IEnumerable<T> geometry) where T : GmObject
        {
            // The kind is taken from the first element, so the whole sequence is treated as that
            // kind. The caller makes sure the sequence has at least one element.
            var type = geometry.First().GmObjectType;
            switch (type)
            {
                case GmObjectType.None:
                    break;
                case GmObjectType.Point:
                    // The match is by count only: the given sequence must be the same size as the
                    // model's unlocked entities of this kind. Points and curves must also be
                    // visible in their collection, while the other kinds only need to be unlocked.
                    return DataCenter.Instance.GmPoints.Count(p => !p.IsLocked && p.IsVisibleInCollection) == geometry.Count();
                case GmObjectType.Curve:
                    return DataCenter.Instance.GmCurves.Count(p => !p.IsLocked && p.IsVisibleInCollection) == geometry.Count();
                case GmObjectType.Surface:
                    return DataCenter.Instance.GmSurfaces.Count(p => !p.IsLocked) == geometry.Count();
                case GmObjectType.Solid:
                    return DataCenter.Instance.GmSolids.Count(p => !p.IsLocked) == geometry.Count();
                case GmObjectType.Interface2d:
                    return DataCenter.Instance.GmInterfaces2d.Count(p => !p.IsLocked) == geometry.Count();
                case GmObjectType.Interface3d:
                    return DataCenter.Instance.GmInterfaces3d.Count(p => !p.IsLocked) == geometry.Count();
                case GmObjectType.All:
                default:
                    break;
            }
            // None, All and any other value never count as complete.
            return false;
        }

        private static bool isRepresentCompleteLayer<T>(IEnumerable<T> geometry, out string layerName) where T : GmObject
        {
            // On every false return the name is null.
            layerName = null;
            if(geometry.Count() == 0)
            {
                return false;
            }

            // Layers are tried in collection order, and the first one that matches is returned.
            foreach (Layer layer in DataCenter.Instance.Layers)
            {
                bool canBeResultedInLayer = true;
                foreach (T g in geometry)
                {
                    // Each element is checked against the layer dictionary that matches its own
                    // kind. One element missing from the layer rules out that layer.
                    if (g.GmObjectType == GmObjectType.Point && !layer.Points.ContainsKey(g.Id))
                    {
                        canBeResultedInLayer = false;
                        break;
                    }
                    else if (g.GmObjectType == GmObjectType.Curve && !layer.Curves.ContainsKey(g.Id))
                    {
                        canBeResultedInLayer = false;
                        break;
                    }
                    else if (g.GmObjectType == GmObjectType.Surface && !layer.Surfaces.ContainsKey(g.Id))
                    {
                        canBeResultedInLayer = false;
                        break;
                    }
                    else if (g.GmObjectType == GmObjectType.Solid && !layer.Solids.ContainsKey(g.Id))
                    {
                        canBeResultedInLayer = false;
                        break;
                    }
                    else if (g.GmObjectType == GmObjectType.Interface2d && !layer.Interfaces2d.ContainsKey(g.Id))
                    {
                        canBeResultedInLayer = false;
                        break;
                    }
                    else if (g.GmObjectType == GmObjectType.Interface3d && !layer.Interfaces3d.ContainsKey(g.Id))
                    {
                        canBeResultedInLayer = false;
                        break;
                    }
                }
                if (canBeResultedInLayer)
                {
                    int count = 0;
                    // Once every element is inside the layer, the layer's own count is taken using
                    // the same filters as isCompleteAllGeometry. For example, curves 3 and 5 match
                    // a layer that holds curves 3, 5 and a locked 7, because only two of its
                    // curves count.
                    switch (geometry.First().GmObjectType)
                    {
                        case GmObjectType.None:
                            break;
                        case GmObjectType.Point:
                            count = layer.Points.Values.Where((v) => !v.IsLocked && v.IsVisibleInCollection).Count();
                            break;
                        case GmObjectType.Curve:
                            count = layer.Curves.Values.Where((v) => !v.IsLocked && v.IsVisibleInCollection).Count();
                            break;
                        case GmObjectType.Surface:
                            count = layer.Surfaces.Values.Where((v) => !v.IsLocked).Count();
                            break;
                        case GmObjectType.Solid:
                            count = layer.Solids.Values.Where((v) => !v.IsLocked).Count();
                            break;
                        case GmObjectType.Interface2d:
                            count = layer.Interfaces2d.Values.Where((v) => !v.IsLocked).Count();
                            break;
                        case GmObjectType.Interface3d:
                            count = layer.Interfaces3d.Values.Where((v) => !v.IsLocked).Count();
                            break;
                    }

                    // Equal counts with every element inside the layer mean the set is exactly the
                    // layer's countable members.
                    if (count == geometry.Count())
                    {
                        layerName = layer.Name;
                        return true;
                    }
                }
            }
            layerName = null;
            return false;
        }

        /// <summary>
        /// Fills EntityGroup according to basic arguments.
        /// </summary>
        /// <param name="group"></param>
        /// <param name="args"></param>
        /// <param name="startIndex"></param>
        /// <returns></returns>
        public static bool FillGeometryGroupAccordingToScriptArguments(EntitiesGroup group, object[] args, ref int startIndex)
        {
            // The arguments are read in a fixed order starting at startIndex: points, curves,
            // surfaces, solids, interfaces2d, interfaces3d. An argument that is null leaves its
            // field null.
            TryConvertParameterToGeometryCollection(args[startIndex++], out group.Points);

            TryConvertParameterToGeometryCollection(args[startIndex++], out group.Curves);

            TryConvertParameterToGeometryCollection(args[startIndex++], out group.Surfaces);

            // Solids are read only if the current space type supports them. If it does not, an
            // error is reported and group.Solids is left untouched.
            if (args[startIndex] != null)
            {
                if(!GmObjectConstants.GetAvailableGmObjectTypes(PreProject.Instance.SpaceType).Contains(GmObjectType.Solid))
                {
                    RegularMessages.ErrorNotSupportedTypeInSpace(GmObjectType.Solid);
                }
                else
                {
                    TryConvertParameterToGeometryCollection(args[startIndex], out group.Solids);
                }
            }
            // The index moves past the solids slot whether or not that slot was read.
            startIndex++;

            TryConvertParameterToGeometryCollection(args[startIndex++], out group.Interfaces2d);

            // The interfaces3d slot gets the same space-type check as solids.
            if (args[startIndex] != null)
            {
                if (!GmObjectConstants.GetAvailableGmObjectTypes(PreProject.Instance.SpaceType).Contains(GmObjectType.Interface3d))
                {
                    RegularMessages.ErrorNotSupportedTypeInSpace(GmObjectType.Interface3d);
                }
                else
                {
                    TryConvertParameterToGeometryCollection(args[startIndex], out group.Interfaces3d);
                }
            }

            // Conversion results and unsupported-type errors do not change the outcome; the method
            // returns true whenever it finishes.
            return true;
        }

        /// <summary>
        /// According to given scriptParameters it returns Dictionary of parameters for Plugin.
        /// </summary>
        /// <param name="inputParameters"></param>
        /// <param name="groupParameterName"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static bool TryGetPluginParameters(Dictionary<string, TemplateParameter<Plugin>> inputParameters, string groupParameterName, out Dictionary<string, TemplateParameter<Plugin>> parameters)
        {
            // A null group name means the top-level dictionary itself is the parameter set. A
            // non-null name selects a nested group inside it.
            if (groupParameterName != null)
            {
                parameters = null;
                TemplateParameter<Plugin> parameter;
                // A missing name is reported by FindHelper, and parameters stays null.
                if (!FindHelper.TryFindEntity(groupParameterName, inputParameters, out parameter, (MessageDisplayType.MLCenter | MessageDisplayType.Box)))
                {
                    return false;
                }

                // The named entry must be a group parameter. If it is any other template
                // parameter, a type error is reported and the method returns false.
                GroupTemplateParameter<Plugin> temp = parameter as GroupTemplateParameter<Plugin>;
                if (temp != null)
                {
                    parameters = temp.Parameters;
                    return true;
                }
                else
                {
                    RegularMessages.ErrorNotTypeOf(groupParameterName, typeof(GroupTemplateParameter<Plugin>).ToString(), (MessageDisplayType.MLCenter | MessageDisplayType.Box));
                    return false;
                }
            }
            else
            {
                // The input dictionary is returned itself, so changes made through parameters also
                // change the caller's dictionary.
                parameters = inputParameters;
                return true;
            }
        }

        /// <summary>
        /// Overload of <code>TryGetPluginParameters(Dictionary<string, TemplateParameter<Plugin>> inputParameters, string groupParameterName, out Dictionary<string, TemplateParameter<Plugin>> parameters)</code>
        /// </summary>
        /// <param name="plugin"></param>
        /// <param name="groupParameterName"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static bool TryGetPluginParameters(Plugin plugin, string groupParameterName, out Dictionary<string, TemplateParameter<Plugin>> parameters)
        {
            // Works on the plugin's own parameter dictionary.
            return TryGetPluginParameters(plugin.Parameters, groupParameterName, out parameters);
        }

        /// <summary>
        /// Converts a script argument into entities of type T. The argument is either a layer name
        /// or an IronPython list of ids. The result is filtered to members visible in their
        /// collection, and the method returns true when a list was produced.
        /// </summary>
        public static bool TryConvertParameterToGeometryCollection<T>(object value, out List<T> geometry) where T : GmObject
        {
            geometry = null;

            // A null argument means the argument was not given, so geometry stays null and the
            // method returns false.
            if (value == null)
            {
                return false;
            }

            //string type can mean Layer name
            if (value is string)
            {
                string layerName = value.ToString();
                // Names are compared exactly. A name that matches no layer, such as the all-items
                // keyword, leaves layer null, and the entire model collection of that kind is used
                // instead.
                Layer layer = DataCenter.Instance.Layers.FirstOrDefault(l => l.Name == layerName);
                //injection of consistence in data list part with given layer
                if (typeof(GmPoint).IsAssignableFrom(typeof(T)))
                {
                    if (layer != null)
                    {
                        geometry = layer.Points.Values.OfType<T>().ToList();
                    }
                    else
                    {
                        geometry = DataCenter.Instance.GmPoints.OfType<T>().ToList();
                    }
                }
                else if (typeof(GmCurve).IsAssignableFrom(typeof(T)))
                {
                    if (layer != null)
                    {
                        geometry = layer.Curves.Values.OfType<T>().ToList();
                    }
                    else
                    {
                        geometry = DataCenter.Instance.GmCurves.OfType<T>().ToList();
                    }
                }
                else if (typeof(GmSurface).IsAssignableFrom(typeof(T)))
                {
                    if (layer != null)
                    {
                        geometry = layer.Surfaces.Values.OfType<T>().ToList();
                    }
                    else
                    {
                        geometry = DataCenter.Instance.GmSurfaces.OfType<T>().ToList();
                    }
                }
                else if (typeof(GmSolid).IsAssignableFrom(typeof(T)))
                {
                    if (layer != null)
                    {
                        geometry = layer.Solids.Values.OfType<T>().ToList();
                    }
                    else
                    {
                        geometry = DataCenter.Instance.GmSolids.OfType<T>().ToList();
                    }
                }
                else if (typeof(GmInterface2d).IsAssignableFrom(typeof(T)))
                {
                    if (layer != null)
                    {
                        geometry = layer.Interfaces2d.Values.OfType<T>().ToList();
                    }
                    else
                    {
                        geometry = DataCenter.Instance.GmInterfaces2d.OfType<T>().ToList();
                    }
                }
                else if (typeof(GmInterface3d).IsAssignableFrom(typeof(T)))
                {
                    if (layer != null)
                    {
                        geometry = layer.Interfaces3d.Values.OfType<T>().ToList();
                    }
                    else
                    {
                        geometry = DataCenter.Instance.GmInterfaces3d.OfType<T>().ToList();
                    }
                }
            }
            else
            {
                int[] ids;
                // A non-string value must be an IronPython list of ints. If the conversion fails,
                // geometry stays null and the method returns false.
                if (ConvertHelper.TryIronPythonListToStandardArray(value, out ids, (MessageDisplayType.MLCenter | MessageDisplayType.Box)))
                {
                    if (typeof(GmPoint).IsAssignableFrom(typeof(T)))
                    {
                        List<GmPoint> points;
                        // Every id must resolve for a result. If a lookup fails, FindHelper
                        // reports it, geometry stays null, and the method returns false.
                        if (FindHelper.TryFindEntities(ids, DataCenter.Instance.GmPoints, out points, (MessageDisplayType.MLCenter | MessageDisplayType.Box)))
                        {
                            geometry = points.OfType<T>().ToList();
                        }
                    }
                    else if (typeof(GmCurve).IsAssignableFrom(typeof(T)))
                    {
                        List<GmCurve> curves;
                        if (FindHelper.TryFindEntities(ids, DataCenter.Instance.GmCurves, out curves, (MessageDisplayType.MLCenter | MessageDisplayType.Box)))
                        {
                            geometry = curves.OfType<T>().ToList();
                        }
                    }
                    else if (typeof(GmSurface).IsAssignableFrom(typeof(T)))
                    {
                        List<GmSurface> surfaces;
                        if (FindHelper.TryFindEntities(ids, DataCenter.Instance.GmSurfaces, out surfaces, (MessageDisplayType.MLCenter | MessageDisplayType.Box)))
                        {
                            geometry = surfaces.OfType<T>().ToList();
                        }
                    }
                    else if (typeof(GmSolid).IsAssignableFrom(typeof(T)))
                    {
                        List<GmSolid> solids;
                        if (FindHelper.TryFindEntities(ids, DataCenter.Instance.GmSolids, out solids, (MessageDisplayType.MLCenter | MessageDisplayType.Box)))
                        {
                            geometry = solids.OfType<T>().ToList();
                        }
                    }
                    else if (typeof(GmInterface2d).IsAssignableFrom(typeof(T)))
                    {
                        List<GmInterface2d> interfaces;
                        if (FindHelper.TryFindEntities(ids, DataCenter.Instance.GmInterfaces2d, out interfaces, (MessageDisplayType.MLCenter | MessageDisplayType.Box)))
                        {
                            geometry = interfaces.OfType<T>().ToList();
                        }
                    }
                    else if (typeof(GmInterface3d).IsAssignableFrom(typeof(T)))
                    {
                        List<GmInterface3d> interfaces3d;
                        if (FindHelper.TryFindEntities(ids, DataCenter.Instance.GmInterfaces3d, out interfaces3d, (MessageDisplayType.MLCenter | MessageDisplayType.Box)))
                        {
                            geometry = interfaces3d.OfType<T>().ToList();
                        }
                    }
                }
            }

            if (geometry != null)
            {
                // Entities hidden from their collection are dropped last, whichever path was
                // taken. The list can therefore end up empty, and the method still returns true.
                geometry = geometry.Where((g) => g.IsVisibleInCollection).ToList();
            }

            return geometry != null;
        }
        #endregion
    }

}
