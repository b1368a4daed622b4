/*
 * Deletes the row at a given index from the grid parameter of a templated entity, as one shared
 * undoable command per entity type. DoExecute accepts only a tuple of grid parameter and index and
 * throws on anything else. While a script runs, a stored parent is saved under the script stamp
 * before the row goes; this works for materials, plugins and tasks, and any other type throws. The
 * parent is then made the active templated object and the row is removed.
 */
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Removes one row, by index, from a grid parameter on a material, plugin or task.
    /// </summary>
    public sealed class TemplateGridRowDeleteCommand<T> : UndoableCommand where T : IProjectEntity, ITemplated<T>
    {
        #region Fields

        /// <summary>
        /// Each closed type T gets its own static field, so each entity type has its own single
        /// instance.
        /// </summary>
        private static readonly TemplateGridRowDeleteCommand<T> _instance;

        #endregion

        #region Constructors

        static TemplateGridRowDeleteCommand()
        {
            _instance = new TemplateGridRowDeleteCommand<T>();
        }

        #endregion

        #region Properties

        public static TemplateGridRowDeleteCommand<T> Instance { get { return _instance; } }

        #endregion

        #region Constructors

        private TemplateGridRowDeleteCommand() : base(string.Empty) { }

        #endregion

        #region Methods

        protected override void DoExecute(object parameter)
        {
            // The match is exact on the tuple's type arguments, so a tuple with another index
            // type, such as long, falls through and throws.
            if (parameter is System.Tuple<GridTemplateParameter<T>, int>)
            {
                processParamSet(parameter as System.Tuple<GridTemplateParameter<T>, int>);
            }
            else throw new System.NotImplementedException();
        }

        private void processParamSet(System.Tuple<GridTemplateParameter<T>, int> parameterSet)
        {
            T parentObject = parameterSet.Item1.ParentObject;
            // A stored parent is saved under the script stamp first so a script undo restores the
            // deleted row.
            if (ActiveState.StampOfScriptExecuteCommand != null && parentObject.Id > 0)
            {
                // The check is true when Material converts to T, so if T is a base or interface
                // shared by several branches, the first matching branch wins.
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
            // The parent is set as the active templated object before the row is removed.
            ActiveState.TemplatedObject = parentObject;
            removeValuesFromParameter(parameterSet.Item1, parameterSet.Item2);
        }

        private void removeValuesFromParameter(GridTemplateParameter<T> parameter, int index)
        {
            // The index is passed on unchecked; range handling is left to the grid parameter.
            parameter.RemoveRow(index);
        }

        /// <summary>
        /// The stamp is undone with functions, materials and plugins relinked.
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {
            UndoAndLink(stamp, DataCenter.Instance.AmFunctions, DataCenter.Instance.Materials, DataCenter.Instance.Plugins);
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.AmFunctions, DataCenter.Instance.Materials, DataCenter.Instance.Plugins);
        }

        #endregion
    }
}
