/*
 * Pairs an ICommand with the parameter it should receive. The implicit conversions let a bare
 * BaseCommand or an (ICommand, parameter) tuple be used wherever this struct is expected, and
 * Execute runs the command later.
 */
using System.Windows.Input;

namespace AtenaStudio.Preprocessor.Commands
{
    public struct ICommandStruct
    {
        public static implicit operator ICommandStruct(BaseCommand command) => new ICommandStruct(command);
        public static implicit operator ICommandStruct((ICommand, object) paramSet) => new ICommandStruct(paramSet.Item1, paramSet.Item2);

        public ICommandStruct(ICommand command)
        {
            Command = command;
            CommandParameter = null;
        }

        public ICommandStruct(ICommand command, object commandParameter)
        {
            Command = command;
            CommandParameter = commandParameter;
        }

        public ICommand Command { get; private set; }
        public object CommandParameter { get; private set; }

        /// <summary>
        /// A default-constructed struct has a null Command, so calling Execute on it throws.
        /// </summary>
        public void Execute() => Command.Execute(CommandParameter);
    }
}
