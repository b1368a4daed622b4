/*
 * Pairs script output and input. ToScript returns a string for a parameter, and TryParseScript
 * turns arguments into a result and reports success.
 */
#region Using

using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Settings;

#endregion

namespace AtenaStudio.Preprocessor.Interfaces
{
	/// <summary>
	/// Describes entity script behavior.
	/// </summary>
	public interface IScriptable
	{
		string ToScript(object parameter);
		bool TryParseScript(object[] args, out object result);
	}
}
