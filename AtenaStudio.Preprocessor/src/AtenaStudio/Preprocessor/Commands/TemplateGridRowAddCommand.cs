/*
 * Appends one row to a grid template parameter. processParameter takes the grid's owning entity.
 * When a script command stamp is active and the entity's Id is positive, it saves the entity under
 * that stamp in the matching DataCenter collection: Materials, Plugins or AmTasks. It then sets
 * the entity as ActiveState's templated object and adds the row. Undo and Redo revert through
 * AmFunctions, Materials and Plugins together.
 */
using System;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class TemplateGridRowAddCommand<T> : UndoableCommand
        where T : IProjectEntity, ITemplated<T>
    {
        #region Singleton

        /// <summary>
        /// One instance per closed type T, created by the static constructor.
        /// </summary>
        private static readonly TemplateGridRowAddCommand<T> _instance;

        static TemplateGridRowAddCommand()
        {
            _instance = new TemplateGridRowAddCommand<T>();
        }

        #endregion Singleton

        #region Properties

        public static TemplateGridRowAddCommand<T> Instance { get { return _instance; } }

        #endregion Properties

        #region Ctors

        private TemplateGridRowAddCommand()
            : base(string.Empty)
        {
        }

        #endregion Ctors

        #region Command Methods

        protected override void DoExecute(object parameter)
        {
            if (parameter is GridTemplateParameter<T>)
                processParameter(parameter as GridTemplateParameter<T>);
            else
                throw new NotImplementedException();
        }

        private void processParameter(GridTemplateParameter<T> parameter)
        {
            var templated = parameter.ParentObject;
            // An entity without a positive Id is not saved. NotImplementedException for an
            // unsupported T can only arise when a save is attempted.
            if (ActiveState.StampOfScriptExecuteCommand != null && templated.Id > 0)
            {
                if (typeof(T).IsAssignableFrom(typeof(Material)))
                    DataCenter.Instance.Materials.Save(templated as Material, ActiveState.StampOfScriptExecuteCommand, true);
                else if (typeof(T).IsAssignableFrom(typeof(Plugin)))
                    DataCenter.Instance.Plugins.Save(templated as Plugin, ActiveState.StampOfScriptExecuteCommand, true);
                else if (typeof(T).IsAssignableFrom(typeof(AmTask)))
                    DataCenter.Instance.AmTasks.Save(templated as AmTask, ActiveState.StampOfScriptExecuteCommand, true);
                else
                    throw new NotImplementedException();
            }
            ActiveState.TemplatedObject = templated;
            // The templated object is set before the row is added.
            addValuesToParameter(parameter);
        }

        private void addValuesToParameter(GridTemplateParameter<T> parameter)
        {
            parameter.AddRow();
        }

        public override void Undo(CommandStamp stamp)
        {
            UndoAndLink(stamp, DataCenter.Instance.AmFunctions, DataCenter.Instance.Materials, DataCenter.Instance.Plugins);
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.AmFunctions, DataCenter.Instance.Materials, DataCenter.Instance.Plugins);
        }

        #endregion Command Methods
    }
}
