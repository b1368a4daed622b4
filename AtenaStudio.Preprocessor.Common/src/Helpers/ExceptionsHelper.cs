/*
 * Helpers for command code that has no implementation yet. CommandMethodNotImplemented shows an
 * error box naming the command, the method and, for a BaseCommand invoker, its Name, while
 * CommandNumberNotSet only breaks into an attached debugger.
 */
using AtenaStudio.Preprocessor.Messaging;
using System.Diagnostics;

namespace AtenaStudio.Preprocessor.Helpers
{
    public static class ExceptionsHelper
    {
        public static void CommandMethodNotImplemented(string commandName, string methodName, object invoker, string message = null)
        {
            #region info

            string invokerName = null;
            Commands.BaseCommand command = invoker as Commands.BaseCommand;

            if (command != null)
            {
                invokerName = command.Name;
            }

            // Null parts format as empty text. For example, "Open", "Run", a BaseCommand named
            // "Menu" and no message give Command: Open, Method: Run and InvokedBy: Menu on
            // separate lines.
            string messageInfo = string.Format("Command: {0}\r\n" +
                                                "Method: {1}{2}{3}",
                                               commandName, methodName,
                                               invokerName == null ? null : ("\r\nInvokedBy: " + invokerName),
                                               message == null ? null : ("\r\n" + message));

            #endregion info

            MessageBoxExt.Show(MessageType.Error, "Not implemented!", "This method is yet not implemented!", messageInfo);
        }

        public static void CommandNumberNotSet(string commandName)
        {
            if (Debugger.IsAttached)
            {
                Debugger.Break();
            }
        }
    }
}
