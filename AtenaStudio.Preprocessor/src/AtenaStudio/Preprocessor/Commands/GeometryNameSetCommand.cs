using System;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Scriptable command that renames one geometry object and logs the rename to the script
    /// history so it can be replayed.
    /// </summary>
    public sealed class GeometryNameSetCommand: BaseCommand, IScriptable
    {
        #region Singleton

        private static readonly GeometryNameSetCommand _instance;

        // explicit static constructor to tell C# compiler not to mark type as beforefieldinit
        static GeometryNameSetCommand()
        {
            _instance = new GeometryNameSetCommand();
        }

        private GeometryNameSetCommand()
        {
            // il costruttore è privato e viene chiamato da Instance
        }

        /// <summary>
        /// Gets the singleton instance of <see cref="GeometryNameSetCommand"/>.
        /// </summary>
        public static GeometryNameSetCommand Instance
        {
            get { return _instance; }
        }
        #endregion


        protected override void DoExecute(object parameter)
        {
            // Any parameter other than a Tuple of GmObject and string is ignored without error.
            if (parameter is Tuple<GmObject, string>)
            {
                var tuple = parameter as Tuple<GmObject, string>;
                var gmObject = tuple.Item1;
                var newName = tuple.Item2;
                // The name is assigned as given, including an empty string.
                gmObject.Name = newName;

                // add script to history
                var script = ToScript(tuple);
                // The script is built from the same tuple after the rename, so the history holds
                // the applied name.
                Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
            }
        }

        /// <summary>
        /// Produces the script from the parameter passed to <see cref="DoExecute"/>.
        /// </summary>
        /// <param name="parameter">The parameter passed to <see cref="DoExecute"/>.</param>
        /// <returns>The script corresponding to the specified execution parameter.</returns>
        public string ToScript(object parameter)
        {
            // ToScript and TryParseScript must agree on order: type, id, name, e.g. Curve, 12,
            // "Beam" round-trips to the same tuple.
            if (parameter is Tuple<GmObject, string>)
            {
                var tuple = parameter as Tuple<GmObject, string>;
                var type = tuple.Item1.GmObjectType;
                var id = tuple.Item1.Id;
                var name = tuple.Item2;
                var strArgs = ConvertHelper.ToStringSeparatedByComma<object>(new object[] { type, id, name },
                    new[] { "type", "id", "name" }, new bool[3], true, -1, null);
                return ScriptManager.CreateScript(GetType().Name, strArgs, "");
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Try to produce an execution parameter for <see cref="DoExecute"/> from the specified list of arguments.
        /// </summary>
        /// <param name="args">The list of arguments to try to convert to an execution parameter.</param>
        /// <param name="result">The result of the conversion if the call to <see cref="TryParseScript"/> was successful; <c>false</c> otherwise.</param>
        /// <returns><c>true</c> if the specified list of arguments could be converted to a valid execution parameter;
        /// <c>false</c> otherwise.</returns>
        public bool TryParseScript(object[] args, out object result)
        {
            // result holds a boxed false, not null, whenever parsing fails.
            result = false;
            // Exactly three arguments are accepted; any other count fails without a message.
            if (args.Length == 3)
            {
                GmObjectType type;
                // Type and id are parsed before any lookup, so a bad type never reaches the
                // switch.
                if (!ParserHelper.TryParse(args[0].ToString(), out type, MessageDisplayType.None, true))
                    return false;
                int id;
                if (!ParserHelper.TryParse(args[1].ToString(), out id, MessageDisplayType.None, true))
                    return false;
                GmObject found;
                switch (type)
                {
                    case GmObjectType.Point:
                        {
                            GmPoint foundPoint;
                            // Lookups report through MessageDisplayType.None, so a missing id
                            // just returns false.
                            if (!FindHelper.TryFindEntity(id, Data.Storage.DataCenter.Instance.GmPoints, out foundPoint,
                                    MessageDisplayType.None, false))
                                return false;
                            found = foundPoint;
                            break;
                        }
                    case GmObjectType.Curve:
                        {
                            GmCurve foundCurve;
                            if (!FindHelper.TryFindEntity(id, Data.Storage.DataCenter.Instance.GmCurves, out foundCurve,
                                    MessageDisplayType.None, false))
                                return false;
                            found = foundCurve;
                            break;
                        }

                    case GmObjectType.Surface:
                        {
                            GmSurface foundSurface;
                            if (!FindHelper.TryFindEntity(id, Data.Storage.DataCenter.Instance.GmSurfaces,
                                    out foundSurface, MessageDisplayType.None, false))
                                return false;
                            found = foundSurface;
                            break;
                        }
                    case GmObjectType.Solid:
                        {
                            GmSolid foundSolid;
                            if (!FindHelper.TryFindEntity(id, Data.Storage.DataCenter.Instance.GmSolids, out foundSolid,
                                    MessageDisplayType.None, false))
                                return false;
                            found = foundSolid;
                            break;
                        }
                    case GmObjectType.Interface2d:
                        {
                            GmInterface2d foundInterface;
                            if (!FindHelper.TryFindEntity(id, Data.Storage.DataCenter.Instance.GmInterfaces2d,
                                    out foundInterface, MessageDisplayType.None, false))
                                return false;
                            found = foundInterface;
                            break;
                        }
                    case GmObjectType.Interface3d:
                        {
                            GmInterface3d foundInterface;
                            if (!FindHelper.TryFindEntity(id, Data.Storage.DataCenter.Instance.GmInterfaces3d,
                                    out foundInterface, MessageDisplayType.None, false))
                                return false;
                            found = foundInterface;
                            break;
                        }
                    // Types without a matching collection here cannot be renamed from a script.
                    default:
                        return false;
                }

                // A null third argument becomes an empty name instead of failing the parse.
                var name = args[2] !=null? args[2].ToString() : string.Empty;
                result = new Tuple<GmObject, string>(found, name);
                return true;         
            }

            return false;
        }
    }
}
