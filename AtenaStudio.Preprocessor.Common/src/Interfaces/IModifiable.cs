using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;

namespace AtenaStudio.Preprocessor.Interfaces
{
	/// <summary>
	/// Describes interface for list of auto controlable commands.
	/// </summary>
	public interface IModifiable
	{
		/// <summary>
		/// Merges this command into the given stamp when they are close enough to count as one undo
		/// step, and returns whether the merge happened.
		/// </summary>
		bool CollapseIfClose(CommandStamp stamp);
	}
}
