/*
 * Clears every row of a grid template parameter on a templated project entity, as an undoable
 * command. Inside a script run, an entity with a positive Id is first saved into its store under
 * the script's stamp, so the store holds its state from before the rows are removed. Only Material
 * and Plugin are handled; any other T throws NotImplementedException before anything changes.
 * ActiveState.TemplatedObject is set to the parent before the rows are removed.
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
    public sealed class TemplateGridAllRowsDeleteCommand<T> : UndoableCommand where T : IProjectEntity, ITemplated<T>
    {
        #region Fields

        private static readonly TemplateGridAllRowsDeleteCommand<T> _instance;

        #endregion

        #region Constructors

        static TemplateGridAllRowsDeleteCommand()
        {
            _instance = new TemplateGridAllRowsDeleteCommand<T>();
        }

        #endregion

        #region Properties

        public static TemplateGridAllRowsDeleteCommand<T> Instance { get { return _instance; } }

        #endregion

        #region Constructors

        private TemplateGridAllRowsDeleteCommand() : base(string.Empty) { }

        #endregion

        #region Methods

        protected override void DoExecute(object parameter)
        {
            // Any parameter that is not a GridTemplateParameter<T> throws NotImplementedException.
            if (parameter is GridTemplateParameter<T>)
            {
                processParamSet(parameter as GridTemplateParameter<T>);
            }
            else throw new System.NotImplementedException();
        }

        private void processParamSet(GridTemplateParameter<T> parameter)
        {
            T parentObject = parameter.ParentObject;
            // Outside a script run, or when Id is zero or less, nothing is saved, but the rows are
            // still removed.
            if (ActiveState.StampOfScriptExecuteCommand != null && parentObject.Id > 0)
            {
                // This branch is taken when a Material can be assigned to T, as with T = Material.
                if (typeof(T).IsAssignableFrom(typeof(Material)))
                {
                    DataCenter.Instance.Materials.Save(parentObject as Material, ActiveState.StampOfScriptExecuteCommand);
                }
                else if (typeof(T).IsAssignableFrom(typeof(Plugin)))
                {
                    DataCenter.Instance.Plugins.Save(parentObject as Plugin, ActiveState.StampOfScriptExecuteCommand);
                }
                else throw new System.NotImplementedException();
            }
            ActiveState.TemplatedObject = parentObject;
            removeAllValuesFromParameter(parameter);
        }

        private void removeAllValuesFromParameter(GridTemplateParameter<T> parameter)
        {
            parameter.RemoveAllRows();
        }

        public override void Undo(CommandStamp stamp)
        {
            // Undo and Redo pass the function, material and plugin stores to UndoAndLink and
            // RedoAndLink with the stamp.
            UndoAndLink(stamp, DataCenter.Instance.AmFunctions, DataCenter.Instance.Materials, DataCenter.Instance.Plugins);
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.AmFunctions, DataCenter.Instance.Materials, DataCenter.Instance.Plugins);
        }

        #endregion
    }
}
