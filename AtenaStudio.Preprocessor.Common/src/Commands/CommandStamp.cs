using System;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Marks the undo and redo records written by one execution of a command. Each execution makes
    /// a new stamp, so records of different runs stay apart even for the same command; two stamps
    /// are equal only when they are the same instance.
    /// </summary>
    public sealed class CommandStamp
    {
        public CommandStamp(int commandNumber)
        {
            CommandNumber = commandNumber;
        }

        /// <summary>
        /// Number of the command (from CommandNumbers) that made this stamp.
        /// </summary>
        public int CommandNumber { get; private set; }
    }
}
