/*
 * Sets one row value of a template parameter on a templated entity, as an undoable command. The
 * input tuple holds the parameter, the row index, the new value as text and a unit. Inside a
 * script run, an entity with a positive Id is first saved under the script's stamp into the
 * Material, Plugin or AmTask store. After the value is set, the entity is marked modified. Then
 * each visible function parameter whose function is not yet in AmFunctions has that function
 * renamed with the entity's Id as a prefix and added to the store.
 */
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class TemplateGridRowEditCommand<T> : UndoableCommand where T : IProjectEntity, ITemplated<T>
    {
        #region Fields

        private static readonly TemplateGridRowEditCommand<T> _instance;

        #endregion

        #region Constructors

        static TemplateGridRowEditCommand()
        {
            _instance = new TemplateGridRowEditCommand<T>();
        }

        #endregion

        #region Properties

        public static TemplateGridRowEditCommand<T> Instance { get { return _instance; } }

        #endregion

        #region Constructors

        private TemplateGridRowEditCommand() : base(string.Empty) { }

        #endregion

        #region Methods

        protected override void DoExecute(object parameter)
        {
            // Any other parameter shape throws NotImplementedException.
            if (parameter is System.Tuple<TemplateParameter<T>, int, string, string>)
            {
                processScript(parameter as System.Tuple<TemplateParameter<T>, int, string, string>);
            }
            else throw new System.NotImplementedException();
        }

        public override void Undo(CommandStamp stamp)
        {
            UndoAndLink(stamp, DataCenter.Instance.Materials, DataCenter.Instance.Plugins, DataCenter.Instance.AmFunctions);
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.Materials, DataCenter.Instance.Plugins, DataCenter.Instance.AmFunctions);
        }

        private void processScript(System.Tuple<TemplateParameter<T>, int, string, string> parameterSet)
        {
            TemplateParameter<T> parameter = parameterSet.Item1;
            int index = parameterSet.Item2;
            string newValue = parameterSet.Item3;
            string unit = parameterSet.Item4;

            T parentObject = parameter.ParentObject;
            // Unknown entity types throw here, before any value is changed.
            if (parentObject.Id > 0 && ActiveState.StampOfScriptExecuteCommand != null)
            {
                if (typeof(T).IsAssignableFrom(typeof(Material)))
                {
                    DataCenter.Instance.Materials.Save(parentObject as Material, ActiveState.StampOfScriptExecuteCommand);
                }
                else if (typeof(T).IsAssignableFrom(typeof(Plugin)))
                {
                    DataCenter.Instance.Plugins.Save(parentObject as Plugin, ActiveState.StampOfScriptExecuteCommand);
                }
                else if (typeof(T).IsAssignableFrom(typeof(AmTask)))
                {
                    DataCenter.Instance.AmTasks.Save(parentObject as AmTask, ActiveState.StampOfScriptExecuteCommand);
                }
                else throw new System.NotImplementedException();
            }

            ActiveState.TemplatedObject = parentObject;
            // A real parameter with a unit parses the text to a double, sets the unit, then stores
            // the number as a base value at the index.
            if (parameter is RealTemplateParameter<T> && !string.IsNullOrEmpty(unit))
            {
                // A parse failure shows an error and returns before the unit, the value or
                // IsModified is changed, though the entity may already have been saved above.
                if (!ParserHelper.TryParse(newValue, out double newValueDouble, showErrorMessage: true)) return;
                (parameter as RealTemplateParameter<T>).Unit = unit;
                (parameter as RealTemplateParameter<T>).SetValue(newValueDouble, index, isBaseValue: true);
            }
            else
            {
                // Any other case hands the raw text and the index straight to SetValue.
                parameter.SetValue(newValue, index);
            }
            parentObject.IsModified = true;

            if (parentObject is IHasTemplateParameters<T>)
            {
                IHasTemplateParameters<T> hooked = parentObject as IHasTemplateParameters<T>;
                // Only function parameters whose IsVisible returns true are considered.
                var funcParams = hooked.Parameters.Values.OfType<FunctionTemplateParameter<T>>().Where(p => p.IsVisible()).Select(fmp => fmp.Function);

                foreach (var func in funcParams)
                {
                    // The lookup by Id means a function already in the store is neither renamed
                    // again nor added twice on later edits.
                    if (!DataCenter.Instance.AmFunctions.ContainsKey(func.Id))
                    {
                        // For example, parent Id 7 and function name "E" give "7_E".
                        string newName = $"{parentObject.Id}_{func.Name}";
                        func.Name = newName;
                        // The function is tagged with the script stamp inside a run; outside a run
                        // the flag is false and the stamp is null.
                        DataCenter.Instance.AmFunctions.Add(func, ActiveState.StampOfScriptExecuteCommand != null, ActiveState.StampOfScriptExecuteCommand);
                    }
                }
            }
        }

        #endregion
    }
}
