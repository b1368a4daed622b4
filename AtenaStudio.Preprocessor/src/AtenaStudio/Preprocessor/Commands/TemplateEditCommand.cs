/*
 * Sets one template parameter on a Material or Plugin from a tuple of parameter, value text and
 * unit text. processScript finds the owning entity by name in the DataCenter. While a script
 * command stamp is active, it saves the entity under that stamp before changing anything. It then
 * makes the entity ActiveState's templated object, applies the value, and marks the entity
 * modified. Last, it registers the functions of the entity's visible function parameters in
 * AmFunctions. Undo and Redo pass the matching entity collection together with AmFunctions, so
 * both are reverted as one step.
 */
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class TemplateEditCommand<T> : UndoableCommand
        where T : IProjectEntity, ITemplated<T>
    {
        #region Singleton

        /// <summary>
        /// One instance per closed type T, since static fields of a generic class are separate for
        /// each type argument.
        /// </summary>
        private static readonly TemplateEditCommand<T> _instance;

        static TemplateEditCommand()
        {
            _instance = new TemplateEditCommand<T>();
        }

        #endregion Singleton

        #region Properties

        public static TemplateEditCommand<T> Instance { get { return _instance; } }

        #endregion Properties

        #region Ctors

        private TemplateEditCommand()
            : base(string.Empty)
        {
        }

        #endregion Ctors

        #region Command Methods

        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<TemplateParameter<T>, string, string>)
                processScript(parameter as Tuple<TemplateParameter<T>, string, string>);
            else
                throw new NotImplementedException();
        }

        /// <summary>
        /// Uses the same type test as processScript: T assignable from Plugin selects Plugins, and
        /// any other T selects Materials.
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {
            if (typeof(T).IsAssignableFrom(typeof(Plugin)))
                UndoAndLink(stamp, DataCenter.Instance.Plugins, DataCenter.Instance.AmFunctions);
            else
                UndoAndLink(stamp, DataCenter.Instance.Materials, DataCenter.Instance.AmFunctions);
        }

        public override void Redo(CommandStamp stamp)
        {
            if (typeof(T).IsAssignableFrom(typeof(Plugin)))
                RedoAndLink(stamp, DataCenter.Instance.Plugins, DataCenter.Instance.AmFunctions);
            else
                RedoAndLink(stamp, DataCenter.Instance.Materials, DataCenter.Instance.AmFunctions);
        }

        private void processScript(Tuple<TemplateParameter<T>, string, string> parameterSet)
        {
            var param = parameterSet.Item1;
            var value = parameterSet.Item2;
            var unit = parameterSet.Item3;
            T modifiedTemplated;
            if (typeof(T).IsAssignableFrom(typeof(Material)))
            {
                Material material;
                // The owner is found by the parameter's parent name. When it is missing, the
                // command reports failure and nothing is changed.
                if (!FindHelper.TryFindEntity(param.ParentObject.Name, DataCenter.Instance.Materials, out material))
                {
                    ExecuteSuccess = false;
                    return;
                }
                // The cast goes through object because Material cannot be converted to the type
                // parameter T directly.
                modifiedTemplated = (T)(object)material;
                // The save comes before the value is changed and happens only while a script
                // command stamp is set.
                if (ActiveState.StampOfScriptExecuteCommand != null)
                    DataCenter.Instance.Materials.Save(material, ActiveState.StampOfScriptExecuteCommand, true);
            }
            else if (typeof(T).IsAssignableFrom(typeof(Plugin)))
            {
                Plugin plugin;
                if (!FindHelper.TryFindEntity(param.ParentObject.Name, DataCenter.Instance.Plugins, out plugin))
                {
                    ExecuteSuccess = false;
                    return;
                }
                modifiedTemplated = (T)(object)plugin;
                if (ActiveState.StampOfScriptExecuteCommand != null)
                    DataCenter.Instance.Plugins.Save(plugin, ActiveState.StampOfScriptExecuteCommand, true);
            }
            // ReSharper disable once RedundantIfElseBlock
            else
                throw new NotImplementedException();
            ActiveState.TemplatedObject = modifiedTemplated;
            // A Plugin owner is also recorded as ActiveState's plugin object.
            if (modifiedTemplated is Plugin)
                ActiveState.PluginObject = modifiedTemplated;

            #region Set the value
            // The activate and deactivate keywords are checked first, so even a real-valued
            // parameter given a keyword is toggled rather than parsed.
            if (value == TemplateParameter<T>.ActivateKeyword || value == TemplateParameter<T>.DeactivateKeyword)
            {
                if (value == TemplateParameter<T>.ActivateKeyword)
                    param.Activate();
                else if (value == TemplateParameter<T>.DeactivateKeyword)
                    param.Deactivate();
            }
            else if (param is RealTemplateParameter<T> && !string.IsNullOrEmpty(unit))
            {
                // When the value does not parse, the method returns before IsModified is set and
                // before any functions are attached.
                double parsedResult;
                if (!ParserHelper.TryParse(value, out parsedResult))
                    return;
                ((param as RealTemplateParameter<T>).Unit) = unit;
                ((param as RealTemplateParameter<T>).ConvertedValue) = parsedResult;
            }
            else if (param is ApplyButtonTemplateParameter<T>)
                (param as ApplyButtonTemplateParameter<T>).ExecuteApplyFunction();
            else
                param.SetValue(value);
            #endregion Set the value
            // Reached for every branch except a failed numeric parse.
            modifiedTemplated.IsModified = true;

            #region Attach the Functions of the templated parameters to the DataCenter

            // Only visible function parameters count. A function whose Id is already in
            // AmFunctions is skipped, so repeating the command adds nothing twice. A new function
            // is renamed with its owner's Id as a prefix: owner Id 7 and function "f" give "7_f".
            // The add is flagged according to whether a script command stamp is active.
            foreach (var function in (modifiedTemplated as IHasTemplateParameters<T>).Parameters.Values
                .OfType<FunctionTemplateParameter<T>>()
                .Where(p => p.IsVisible())
                .Select(fmp => fmp.Function))
                if (!DataCenter.Instance.AmFunctions.ContainsKey(function.Id))
                {
                    var name = modifiedTemplated.Id+"_" + function.Name;
                    function.Name = name;
                    DataCenter.Instance.AmFunctions.Add(function, ActiveState.StampOfScriptExecuteCommand != null,
                                                        ActiveState.StampOfScriptExecuteCommand);
                }
            #endregion Attach the Functions of the templated parameters to the DataCenter
        }

        #endregion Command Methods
    }
}
