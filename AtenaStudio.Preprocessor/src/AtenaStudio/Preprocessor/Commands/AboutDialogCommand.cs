namespace AtenaStudio.Preprocessor.Commands
{
	/// <summary>
	/// Class provides the AtenaStudio About Dialog Command Functionality.
	/// </summary>
	public sealed class AboutDialogCommand : BaseCommand
	{

		#region private static members

		/// <summary>
		/// Single shared instance, created by the static constructor.
		/// </summary>
		private static readonly AboutDialogCommand _instance;

		#endregion

		#region private ctors

		static AboutDialogCommand() => _instance = new AboutDialogCommand();
		private AboutDialogCommand() { }

		#endregion

		#region public static properties

		/// <summary>
		/// Gets the instance of this command.
		/// </summary>
		public static AboutDialogCommand Instance => _instance;

		#endregion

		#region public overriden methods

		protected override void DoExecute(object parameter)
		{
			// The dialog is shown with no parameter check, so any parameter value opens it.
			UserInterface.PreWindowManager.Instance.ShowDialog(UserInterface.DialogTypes.About, true, null);
		}

		#endregion


	}//AboutDialogCommand
}
