/*
 * Changes one property of the global T3dGlobalOptions through reflection and records each change
 * as a script line. TryParseScript turns four script arguments (property name, value, enabled
 * flag, list index) into a PropertyInfo and typed values, and DoExecute hands that tuple to
 * processScript. When the property holds an ISettingsOption, processScript writes to the option's
 * IsEnabled, Selected bool list or Value property, as chosen by
 * getValuePropertyFromSettingsOption; otherwise it sets the property directly. ToScript accepts
 * three tuple shapes: value, value with index, or enabled flag.
 */
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed partial class FEMeshGeneratorEditCommand : BaseCommand, IScriptable
    {
        /// <summary>
        /// Initialized by a field initializer, and the private constructor prevents other
        /// instances.
        /// </summary>
        static FEMeshGeneratorEditCommand _instance = new FEMeshGeneratorEditCommand();
        public static FEMeshGeneratorEditCommand Instance
        {
            get { return _instance; }
        }

        private FEMeshGeneratorEditCommand(){ }

        protected override void DoExecute(object parameter)
        {
            // Only the tuple built by TryParseScript is accepted. Script recording happens inside
            // processScript, not here.
            if (parameter is Tuple<PropertyInfo, object, bool?, int?>)
            {
                processScript(parameter
                    as Tuple<PropertyInfo, object, bool?, int?>);
            }
            else
                throw new NotImplementedException();
        }

        public string ToScript(object parameter)
        {
            // Each tuple shape has its own argument names, so a script line carries only the parts
            // that were set: parameter and value; parameter, value and index; or parameter and
            // isEnabled.
            if (parameter is Tuple<string, object>)
            {
                var item = parameter as Tuple<string, object>;
                string parameterName = item.Item1;
                object value = item.Item2;
                string args = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { parameterName, value}, new string[] { "parameter", "value" });
                return ScriptManager.CreateScript(GetType().Name, args);
            }
            if (parameter is Tuple<string, object, int>)
            {
                var item = parameter as Tuple<string, object, int>;
                string parameterName = item.Item1;
                object value = item.Item2;
                int index = item.Item3;
                string args = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { parameterName, value, index }, new string[] { "parameter", "value", "index" });
                return ScriptManager.CreateScript(GetType().Name, args);
            }
            if (parameter is Tuple<string, bool>)
            {
                var item = parameter as Tuple<string, bool>;
                string parameterName = item.Item1;
                bool isEnabled = item.Item2;
                string args = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { parameterName, isEnabled }, new string[] { "parameter", "isEnabled" });
                return ScriptManager.CreateScript(GetType().Name, args);
            }
            else
                throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length == 4)
            {
                int i = 0;
                string optionName = args[i].ToString();
                // The option name must match a public property of T3dGlobalOptions exactly, found
                // by reflection.
                PropertyInfo prop = T3dGlobalOptions.Instance.GetType().GetProperty(optionName);

                //Find option
                if (prop == null)
                {
                    // An unknown name is reported both in the message log and in a message box
                    // before parsing fails.
                    RegularMessages.ErrorNotFoundProperty("FE mesh generator", optionName, (MessageDisplayType.MLCenter | MessageDisplayType.Box));
                    return false;
                }

                //Parse value
                i++;
                object value = null;
                // A null value argument leaves value null, as when a line changes only the enabled
                // flag.
                if (args[i] != null)
                {
                    ISettingsOption opt = prop.GetValue(T3dGlobalOptions.Instance) as ISettingsOption;
                    // Parsing targets the type of the option's Selected or Value property when the
                    // property holds an ISettingsOption, and otherwise the property's own type.
                    Type propType = ((opt != null) ? getValuePropertyFromSettingsOption(opt) : prop).PropertyType;
                    // Pokud je vlastnost List<bool> zastupujici List<BindingList<bool>>, pak se pouzije typ bool.
                    if (propType == typeof(BindingList<bool>))
                        propType = typeof(bool);

                    object parsedValue;
                    // For example, for a bool list option the text is parsed as bool because the
                    // list type was replaced by bool above. A failed parse fails the whole line.
                    bool parse = ParserHelper.TryParse(
                        args[i].ToInvariantString(), propType, out parsedValue);
                    if (!parse)
                        return false;
                    value = parsedValue;
                }

                //Parse isEnabled
                i++;
                bool? isEnabled = null;
                // The enabled flag and the index are optional too: a null argument stays null, but
                // text that does not parse fails the line.
                if (args[i] != null)
                {
                    bool parsedIsEnabled;
                    bool parse = ParserHelper.TryParse(
                        args[i].ToString(), out parsedIsEnabled);
                    if (parse)
                        isEnabled = parsedIsEnabled;
                    else
                        return false;
                }

                //Parse index
                i++;
                int? index = null;
                if (args[i] != null)
                {
                    int parsedIndex;
                    bool parse = ParserHelper.TryParse(
                        args[i].ToString(), out parsedIndex);
                    if (parse)
                        index = parsedIndex;
                    else
                        return false;
                }
                i++;

                result = Tuple.Create(prop, value, isEnabled, index);
                
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the current value, writes the new one and reads it again, so the script line is
        /// built from the value read back after the write.
        /// </summary>
        protected override void processScript<T>(T parameter)
        {
            var item = parameter as Tuple<PropertyInfo, object, bool?, int?>;
            PropertyInfo prop = item.Item1;
            object value = item.Item2;
            bool? isEnabled = item.Item3;
            int? index = item.Item4;

            if (prop.GetValue(T3dGlobalOptions.Instance) is ISettingsOption opt)
            {
                // A non-null isEnabled selects the IsEnabled property; otherwise the Selected bool
                // list or the Value property is used.
                PropertyInfo valueProp = getValuePropertyFromSettingsOption(opt, isEnabled != null);
                object oldValue = valueProp.GetValue(opt);
                // For a bool list with an index, only the single element is taken for comparison,
                // because the list object itself is the same before and after the write.
                if (oldValue is BindingList<bool> && index != null)
                    oldValue = (oldValue as BindingList<bool>)[(int)index];

                // A bool list is modified in place at the given index, with value cast to bool.
                // Any other property is replaced through SetValue, using isEnabled when it is
                // given and value otherwise.
                if (valueProp.GetValue(opt) is BindingList<bool>)
                    (valueProp.GetValue(opt) as BindingList<bool>)[(int)index] = (bool)value;
                else
                    valueProp.SetValue(opt, isEnabled != null ? isEnabled.Value : value);

                object newValue = valueProp.GetValue(opt);
                if (newValue is BindingList<bool> && index != null)
                    newValue = (newValue as BindingList<bool>)[(int)index];

                if (oldValue != newValue)
                {
                    string b;
                    // The script shape follows what was changed: the enabled flag, the whole
                    // value, or one indexed list element.
                    if (isEnabled != null)
                        b = ToScript(Tuple.Create(prop.Name, (bool)newValue));
                    else if(index == null)
                        b = ToScript(Tuple.Create(prop.Name, newValue));
                    else
                        b = ToScript(Tuple.Create(prop.Name, newValue, (int)index));
                    ScriptManager.Instance.ScriptHistory.AddScript(b);
                }
            }
            else
            {
                // Plain properties are set directly on the options instance and recorded as
                // parameter and value.
                object oldValue = prop.GetValue(T3dGlobalOptions.Instance);
                prop.SetValue(T3dGlobalOptions.Instance, value);
                object newValue = prop.GetValue(T3dGlobalOptions.Instance);
                if (oldValue != newValue)
                {
                    string b = ToScript(Tuple.Create(prop.Name, newValue));
                    ScriptManager.Instance.ScriptHistory.AddScript(b);
                }
            }
        }

        /// <summary>
        /// The property a script line changes on a settings option: its enabled flag, the bool
        /// list of a flags option, or its value.
        /// </summary>
        private static PropertyInfo getValuePropertyFromSettingsOption(ISettingsOption opt, bool isEnabled = false)
        {
            // Lookup is by property name on the option's runtime type. Selected is returned only
            // when it is a BindingList<bool>, so any other Selected property falls through to
            // Value.
            Type type = opt.GetType();
            if (isEnabled)
                return type.GetProperty("IsEnabled");
            PropertyInfo selected = type.GetProperty("Selected");
            if (selected != null && selected.PropertyType == typeof(BindingList<bool>))
                return selected;
            return type.GetProperty("Value");
        }
    }
}
