/*
 * Sets one property of an element type's geometry by name through reflection, as a scriptable
 * command with one shared instance. Script text names the element type, the property and the
 * value. TryParseScript turns that text into a (type, PropertyInfo, value) tuple, which DoExecute
 * hands to processScriptParams. processScriptParams saves the type under the script stamp and
 * assigns the value; when the read-back differs, it logs the script and stores the activated
 * functions. Unlike ElementGeometryChangeCommand it derives from BaseCommand and defines no Undo
 * or Redo.
 */
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Reflection;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class ElementGeometryEditCommand : BaseCommand, IScriptable
    {
        private static readonly ElementGeometryEditCommand _instance;

        static ElementGeometryEditCommand()
        {
            _instance = new ElementGeometryEditCommand();
        }

        public static ElementGeometryEditCommand Instance
        {
            get
            {
                return _instance;
            }
        }

        private ElementGeometryEditCommand() { }

        protected override void DoExecute(object parameter)
        {
            // Any other parameter shape, null included, throws.
            if (parameter is Tuple<ElementType, PropertyInfo, object>)
            {
                processScriptParams(parameter as Tuple<ElementType, PropertyInfo, object>);
            }
            else throw new NotImplementedException();
        }

        public override bool CanExecute(object parameter)
        {
            // This is the same lockout as in ElementGeometryChangeCommand: false while
            // ElementTypeToGeometryAssignCommand is the active interactive command.
            return (ActiveState.ActiveInteractiveCommand != ElementTypeToGeometryAssignCommand.Instance) && base.CanExecute(parameter);
        }

        public string ToScript(object parameter)
        {            
            // A (type, property name, value) tuple is first turned into the PropertyInfo form.
            // Type.GetProperty searches the geometry's runtime type, so the name must match a
            // public property of that concrete class, case-sensitively.
            if (parameter is Tuple<ElementType, string, object>)
            {
                var param = parameter as Tuple<ElementType, string, object>;
                var type = param.Item1;
                var propertyName = param.Item2;
                var value = param.Item3;                
                var propertyInfo = type.Geometry.GetType().GetProperty(propertyName);
                parameter = new Tuple<ElementType, PropertyInfo, object>(type, propertyInfo, value);
            }

            if (parameter is Tuple<ElementType, PropertyInfo, object>)
            {
                var paramSet = parameter as Tuple<ElementType, PropertyInfo, object>;
                // The value is written in invariant culture, so it must be parseable back by
                // ParserHelper.TryParse for the property type.
                string strParams = new object[] { paramSet.Item1.Name, paramSet.Item2.Name, paramSet.Item3.ToInvariantString() }
                                    .ToStringSeparatedByComma(new string[] { "name", "parameter", "value" });
                return ScriptManager.CreateScript(GetType().Name, strParams);
            }

            throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            if (args.Length == 3)
            {
                int index = 0;
                ElementType type;
                if (!FindHelper.TryFindEntity(args[index].ToString(), DataCenter.Instance.ElementTypes, out type)) return false;
                index++;

                var propertyName = args[index].ToString();
                // The lookup runs against the current geometry's runtime type, so a name valid for
                // one geometry kind fails once the kind has changed; that case reports an error
                // message and returns false.
                var propertyInfo = type.Geometry.GetType().GetProperty(propertyName);
                if (propertyInfo == null)
                {
                    RegularMessages.ErrorNotFoundProperty(type.Name, propertyName);
                    return false;
                }
                index++;

                object value;
                // The value is parsed into the property's own type; a failure returns false with
                // result null.
                if (!ParserHelper.TryParse(args[index].ToInvariantString(), propertyInfo.PropertyType, out value)) return false;
                index++;

                result = new Tuple<ElementType, PropertyInfo, object>(type, propertyInfo, value);
                return true;
            }

            return false;
        }

        private void processScriptParams(Tuple<ElementType, PropertyInfo, object> paramSet)
        {
            ElementType type = paramSet.Item1;
            PropertyInfo propInfo = paramSet.Item2;
            
            if (ActiveState.StampOfScriptExecuteCommand != null)
            {
                DataCenter.Instance.ElementTypes.Save(type, ActiveState.StampOfScriptExecuteCommand, true);
            }

            // The script text comes from the requested value in paramSet, not from the property,
            // so building it before the set yields the same text.
            var script = ToScript(paramSet);
            var lastVal = propInfo.GetValue(type.Geometry);            
            propInfo.SetValue(type.Geometry, paramSet.Item3);

            // This compares object references: the script and function records are added only when
            // the getter's result after the set is not the same object as before.
            if (lastVal != propInfo.GetValue(type.Geometry))
            {
                //script has to be added AFTER setting in order to DoExecute() after changes
                //but BEFORE function is added to store (but LAST in AddActivatedFunctionsToDatabase()) 
                //to prevent double ElementTypeCreateCommand.+FUNT script command
                ScriptManager.Instance.ScriptHistory.AddScript(script);


                // Receives the script stamp, which may be null; in that case the type above was
                // not saved either.
                ElementTypeCreateCommand.AddActivatedFunctionsToDatabase(type, ActiveState.StampOfScriptExecuteCommand);
            }
        }
    }
}
