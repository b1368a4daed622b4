#region Using directives



#endregion

namespace AtenaStudio.Preprocessor.Messaging
{
	/// <summary>
	/// Enum of message types used in modules message.
	/// </summary>
	public enum MessageType
	{
		/// <summary>
		/// Unknown.
		/// </summary>
		None,

		/// <summary>
		/// Success sits after None and before Information; severity increases only from Information
		/// to FatalError.
		/// </summary>
		Success,

		/// <summary>
		/// Message with informations.
		/// </summary>
		Information,

		/// <summary>
		/// Message with warning.
		/// </summary>
		Warning,

		/// <summary>
		/// Message with error.
		/// </summary>
		Error,

		/// <summary>
		/// Message with fatal error.
		/// </summary>
		FatalError,

		/// <summary>
		/// Event.
		/// </summary>
		Event,

		/// <summary>
		/// Question with two options Yes / No.
		/// </summary>
		Question,

		/// <summary>
		/// Command.
		/// </summary>
		Command
	}

	/// <summary>
	/// Custom enum for message box buttons, used for default button selection
	/// </summary>
	public enum MessageBoxDefaultButton
	{
		/// <summary>
		/// Identifies which button is the default when the message box is shown.
		/// </summary>
		OK,
		Yes,
		No,
		Cancel
	}

	/// <summary>
	/// Messages view options
	/// </summary>
	[System.Flags]
	public enum MessageDisplayType
	{
		/// <summary>
		/// Flags may be combined, so MLCenter | Box (3) shows a message both in the log window and
		/// in a box.
		/// </summary>
		None = 0,
		/// <summary>
		/// Message log window
		/// </summary>
		MLCenter = 1,
		
		/// <summary>
		/// Message box
		/// </summary>
		Box = 2,
	}
}
