/*
 * Sets which kind of entity the SelectionManager selects when given a SelectionEntityType, and
 * ignores any other parameter. Exit clears the entity type through SelectNoEntityType before the
 * base ViewCommand exit runs.
 */
using AtenaStudio.Graphics;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.UserInterface;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class SelectCommand : ViewCommand
    {
        private static readonly SelectCommand _instance;

        static SelectCommand()
        {
            SelectCommand._instance = new SelectCommand();
        }

        public static SelectCommand Instance
        { get { return _instance; } }

        private SelectCommand() : base()
        {
        }

        protected override void DoExecute(object parameter)
        {
            // Selection entity type
            if (parameter is SelectionEntityType)
            {
                // The is check above ensures this unboxing cast to the enum succeeds.
                SelectionManager.Instance.SelectionEntityType = (SelectionEntityType)parameter;
            }
        }

        public override void Exit()
        {
            SelectionManager.Instance.SelectNoEntityType();

            base.Exit();
        }
    }
}
