/*
 * Runs a scriptable command from script arguments and maps command types to script method names
 * through CommandMap. ScriptExecute stores the running command and the parse result in
 * ActiveState. It then executes the command on success, or logs an error naming the method and the
 * arguments, and afterwards clears the running command.
 */
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Helpers;

namespace AtenaStudio.Preprocessor.Extensions
{
	public static class IScriptableExtension
	{
		public static void ScriptExecute(this IScriptable scriptableCommand, object[] args)
		{
			ActiveState.ScriptLineExecutingCommand = scriptableCommand;
			// TryParseScript turns the raw args into the single argument that Execute receives.
			ActiveState.ResultOfScriptExecution = scriptableCommand.TryParseScript(args, out object arg);

			if (ActiveState.ResultOfScriptExecution)
			{
				(scriptableCommand as BaseCommand).Execute(arg);
			}
			else
			{
				// If the type has no CommandMap entry, methodName is whatever TryGetKey leaves in
				// it, and the message is still logged.
				CommandMap.TryGetKey(scriptableCommand.GetType().Name, out string methodName);
				string message = string.Format(
					"Command method \"{0}\" has invalid argument(s): {1}.",
					methodName,
					args == null ? "none" : ConvertHelper.ToStringSeparatedByComma<object>(args),
					methodName);

				MessageLoggingCenter.Instance.ErrorMessage(message);
			}
			// Only the command reference is cleared; ResultOfScriptExecution keeps this run's
			// outcome.
			ActiveState.ScriptLineExecutingCommand = null;
		}

		// Get the method name which can control the IScriptable interface
		public static string GetPythonMethodName(this IScriptable scriptableInterface)
		{
			// The lookup uses the command type's short name, and null means CommandMap has no
			// entry for it.
			if (CommandMap.TryGetKey(scriptableInterface.GetType().Name.ToString(), out string methodName))
			{
				return methodName;
			}
			return null;
		}
	}
}
