/*
 * Names a command together with up to two CommandType values and is immutable after construction.
 * The implicit conversions let a tuple such as (name, type) or (name, type, type) stand wherever a
 * CommandTypeObject is expected. The two-element form leaves the second type as CommandType.None.
 */
using System;

namespace AtenaStudio.Preprocessor.Commands
{
    public class CommandTypeObject
    {
        public static implicit operator CommandTypeObject((string, CommandType) pair) =>
                new CommandTypeObject(pair.Item1, pair.Item2);

        public static implicit operator CommandTypeObject((string, CommandType, CommandType) pair) =>
                new CommandTypeObject(pair.Item1, pair.Item2, pair.Item3);

        public CommandTypeObject(String commandName, CommandType commandType)
        {
            CommandName = commandName;
            FirstCommandType = commandType;
            // None marks that the command has no second type.
            SecondCommandType = CommandType.None;
        }

        public CommandTypeObject(String commandName, CommandType firstCommandType, CommandType secondCommandType)
        {
            CommandName = commandName;
            FirstCommandType = firstCommandType;
            SecondCommandType = secondCommandType;
        }

        public String CommandName
        {
            get;
            private set;
        }

        public CommandType FirstCommandType
        {
            get;
            private set;
        }

        public CommandType SecondCommandType
        {
            get;
            private set;
        }
    }
}
