using AtenaStudio.Preprocessor.Commands;

namespace AtenaStudio.Preprocessor.Base;

/// <summary>
/// Определяет параметры отмены команды.
/// </summary>
public interface UndoableCommandParameters
{
	/// <summary>
	/// Stamp identifying the command whose effects an undo should reverse.
	/// </summary>
	public CommandStamp Stamp { get; }
}
