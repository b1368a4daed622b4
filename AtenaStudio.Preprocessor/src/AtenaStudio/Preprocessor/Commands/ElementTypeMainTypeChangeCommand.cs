/*
 * Replaces an element type with a new one of another main type, such as a different REMainType,
 * and keeps the old type's Id. TryParseScript reads the element type name and a main type name,
 * builds the new type by copying properties from the old one, and registers its activated
 * functions. DoExecute then puts the new type under the old Id, removes the old type's geometry
 * and material, and adds the script line to the history. Undo and Redo replay the command stamp
 * across the geometry, material and element type stores. The command is a single shared undoable
 * instance.
 */
using AtenaStudio.Preprocessor.Data;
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
    /// Passes an empty string to the UndoableCommand base constructor.
    /// </summary>
    public sealed class ElementTypeMainTypeChangeCommand : UndoableCommand, IScriptable
    {
        private static readonly ElementTypeMainTypeChangeCommand _instance;
        static ElementTypeMainTypeChangeCommand()
        {
            _instance = new ElementTypeMainTypeChangeCommand();
        }

        public static ElementTypeMainTypeChangeCommand Instance
        {
            get { return _instance; }
        }

        private ElementTypeMainTypeChangeCommand()
            : base(string.Empty)
        {
        }

        /// <summary>
        /// Needs a Tuple of (old type, new type), which is the shape TryParseScript returns; any
        /// other parameter throws NotImplementedException.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<ElementType, ElementType>)
            {
                var param = parameter as Tuple<ElementType, ElementType>;

                replaceElementType(param.Item1, param.Item2, ActiveState.StampOfScriptExecuteCommand);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Geometry and material stores are passed along with ElementTypes because
        /// replaceElementType also changes the old type's geometry and material under the same
        /// stamp.
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {
            UndoAndLink(stamp,
                DataCenter.Instance.GmPoints,
                DataCenter.Instance.GmCurves,
                DataCenter.Instance.GmSurfaces,
                DataCenter.Instance.GmSolids,
                DataCenter.Instance.Materials,
                DataCenter.Instance.ElementTypes);
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp,
                DataCenter.Instance.GmPoints,
                DataCenter.Instance.GmCurves,
                DataCenter.Instance.GmSurfaces,
                DataCenter.Instance.GmSolids,
                DataCenter.Instance.Materials,
                DataCenter.Instance.ElementTypes);
        }

        /// <summary>
        /// The name comes from the old type and the main type from the new one, so the script line
        /// names the entry that gets replaced and the main type it becomes.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<ElementType, ElementType>)
            {
                var param = parameter as Tuple<ElementType, ElementType>;
                var oldElementType = param.Item1;
                var newElementType = param.Item2;

                // The main type text depends on the class of the new type; a class other than the
                // four checked here throws NotImplementedException.
                string mainTypeStr = null;
                if (newElementType is REType)
                {
                    mainTypeStr = (newElementType as REType).REMainType.ToString();
                }
                else if (newElementType is BEType)
                {
                    mainTypeStr = (newElementType as BEType).BEMainType.ToString();
                }
                else if (newElementType is SpringType)
                {
                    mainTypeStr = (newElementType as SpringType).SpringMainType.ToString();
                }
                else if (newElementType is InterfaceType)
                {
                    mainTypeStr = (newElementType as InterfaceType).InterfaceMainType.ToString();
                }
                else
                {
                    throw new NotImplementedException();
                }

                var thrdParamStr = ConvertHelper.ToStringSeparatedByComma(
                    new object[]
                    {
                        oldElementType.Name,
                        mainTypeStr,
                    },
                    new[]
                    {
                        "name",
                        "mainType"
                    });

                return ScriptManager.CreateScript(GetType().Name, thrdParamStr);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Expects exactly two arguments: the element type name and a main type name. Any other
        /// count returns false.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length == 2)
            {
                var elementTypeName = args[0].ToString();

                if (!FindHelper.TryFindEntity(elementTypeName, DataCenter.Instance.ElementTypes, out ElementType elementType, (MessageDisplayType.MLCenter | MessageDisplayType.Box)))
                {
                    return false;
                }

                REMainType reMainType = default;
                BEMainType beMainType = default;
                InterfaceMainType interfaceMainType = default;
                SpringMainType springMainType = default;
                // Uses the non-short-circuit | so that all four TryParse calls run. Each enum gets
                // its own out value, and the error is shown only when none of the four accepts the
                // text.
                if (!(args[1].ToString().TryParse<REMainType>(out reMainType, MessageDisplayType.None) |
                      args[1].ToString().TryParse<BEMainType>(out beMainType, MessageDisplayType.None) |
                      args[1].ToString().TryParse<InterfaceMainType>(out interfaceMainType, MessageDisplayType.None) |
                      args[1].ToString().TryParse<SpringMainType>(out springMainType, MessageDisplayType.None)))
                {
                    // All four enum names are passed as one joined string inside a single-element
                    // array.
                    RegularMessages.ErrorNotTypesOf(args[1].ToString(), new[] { "BeMainType, REMainType, SpringMainType, InterfaceMainType" });
                    return false;
                }

                ElementType newElementType = null;

                // A branch is taken only when its parsed value is not the enum's default and the
                // existing type is of the matching class. For example, a BEMainType name given for
                // a BEType goes to CreateNewBEType.
                if (reMainType != default && elementType is REType)
                {
                    newElementType = CreateNewREType(elementType as REType, reMainType);
                }
                else if (beMainType != default && elementType is BEType)
                {
                    newElementType = CreateNewBEType(elementType as BEType, beMainType, elementType.Geometry.GeometryType);
                }
                else if (interfaceMainType != default && elementType is InterfaceType)
                {
                    newElementType = CreateNewInterfaceType(elementType as InterfaceType, interfaceMainType);
                }
                else if (springMainType != default && elementType is SpringType)
                {
                    newElementType = CreateNewSpringType(elementType as SpringType, springMainType);
                }
                else
                {
                    // Also reached when the main type belongs to a different family than the
                    // existing element type, for example an REMainType given for a BEType.
                    throw new NotImplementedException();
                }

                if (newElementType == null)
                {
                    return false;
                }

                // Activated functions are registered under the script stamp while the script is
                // being parsed, before DoExecute runs.
                ElementTypeCreateCommand.AddActivatedFunctionsToDatabase(newElementType, ActiveState.StampOfScriptExecuteCommand);

                result = new Tuple<ElementType, ElementType>(elementType, newElementType);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds a fresh REType of the requested main type and copies the old type's properties
        /// into it; the stamp defaults to null, and TryParseScript passes none.
        /// </summary>
        public REType CreateNewREType(REType reType, REMainType mainType, CommandStamp stamp = null)
        {
            var newReType = RETypeHelper.CreateREType(mainType);
            reType.CopyPropertiesTo(newReType, stamp);
            return newReType;
        }

        /// <summary>
        /// This is the only factory that makes new geometry. It uses the old type's geometry type
        /// so that the copied properties have a geometry of the same kind to go into.
        /// </summary>
        public BEType CreateNewBEType(BEType beType, BEMainType mainType, ElementGeometryType geometryType, CommandStamp stamp = null)
        {
            var newBeType = BETypeHelper.CreateBEType(mainType);
            newBeType.Geometry = ElementGeometryHelper.CreateGeometry(geometryType, newBeType);
            beType.CopyPropertiesTo(newBeType, stamp);
            return newBeType;
        }

        public InterfaceType CreateNewInterfaceType(InterfaceType interfaceType, InterfaceMainType mainType, CommandStamp stamp = null)
        {
            var newInterfaceType = InterfaceTypeHelper.CreateInterfaceType(mainType);
            interfaceType.CopyPropertiesTo(newInterfaceType, stamp);
            return newInterfaceType;
        }

        public SpringType CreateNewSpringType(SpringType springType, SpringMainType mainType, CommandStamp stamp = null)
        {
            var newSpringType = SpringTypeHelper.CreateSpringType(mainType);
            springType.CopyPropertiesTo(newSpringType, stamp);
            return newSpringType;
        }

        /// <summary>
        /// The Remove/Add flag is true only when a stamp exists, and the stamp is passed with it,
        /// so the replacement is recorded only for stamped runs.
        /// </summary>
        private void replaceElementType(ElementType oldElementType, ElementType newElementType, CommandStamp stamp)
        {
            DataCenter.Instance.ElementTypes.Remove(oldElementType.Id, stamp != null, stamp);
            // The new type is added under the old Id, so anything that looks up the element type
            // by Id now gets the new object.
            DataCenter.Instance.ElementTypes.Add(oldElementType.Id, newElementType, stamp != null, stamp);

            // The old object is removed from the store before its geometry and material are
            // cleared.
            oldElementType.RemoveAllGeometry(true, stamp);
            oldElementType.SetMaterial(null, stamp);

            // The script is built after the replacement, from the old type's name and the new
            // type's main type.
            var script = ToScript(new Tuple<ElementType, ElementType>(oldElementType, newElementType));
            ScriptManager.Instance.ScriptHistory.AddScript(script);
        }
    }
}
