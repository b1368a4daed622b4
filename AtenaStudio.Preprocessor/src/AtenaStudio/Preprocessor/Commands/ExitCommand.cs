namespace AtenaStudio.Preprocessor.Commands
{
	/// <summary>
	/// Class provides the AtenaStudio Exit Command Functionality.
	/// </summary>
	public sealed class ExitCommand : BaseCommand
	{

		#region private fields

		/// <summary>
		/// Keeps when closing of application has been already in progress
		/// It is used for preventing memory leak
		/// </summary>
		private bool _closingInProgress;

		#endregion

		#region private ctors

		private ExitCommand() { }

		/// <summary>
		/// The static constructor runs before the static field is first used, so _instance is set
		/// even though its declaration comes later.
		/// </summary>
		static ExitCommand() => _instance = new ExitCommand();

		#endregion

		#region private static members

		private static readonly ExitCommand _instance;

		#endregion

		#region public static properties

		/// <summary>
		/// Gets the instance of this command.
		/// </summary>
		public static ExitCommand Instance => _instance;

		#endregion

		#region public methods

		public void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Once closing has started, the re-entrant Closing event from MainWindow.Close skips
			// the prompt so the user is asked only once.
			if (!_closingInProgress)
			{
				Execute(e);
			}
		}

		#endregion

		#region public overriden methods

		protected override void DoExecute(object parameter)
		{
			// Null when run from a menu rather than the window's Closing event; then closing is
			// started by calling Close.
			var cancelEventArgs = parameter as System.ComponentModel.CancelEventArgs;

			// exiting without saving 
			if (Settings.PreProject.Instance.NeedToSave == false)
			{
				//forced shutdown
				if (cancelEventArgs == null)
				{
					System.Windows.Application.Current.MainWindow.Close();
					return;
				}

				//removes from the event, not to trigger the memory leak
				System.Windows.Application.Current.MainWindow.Closing -= MainWindow_Closing;
				return;
			}

			//last chance to save data
			if (Settings.UserPreferences.Instance.NeedToBeSaved)
			{
				Settings.UserPreferences.Instance.SaveToFile();
			}

			//exiting with save: saving the project
			var result = Messaging.RegularMessages.AskToSaveProject();
			switch (result)
			{
				//exitng without save
				case System.Windows.MessageBoxResult.No:

					// Set before Close so the Closing event raised by Close skips the prompt.
					_closingInProgress = true;

					//forced shutdown
					if (cancelEventArgs == null)
					{
						System.Windows.Application.Current.MainWindow.Close();
						return;
					}
					break;

				//exiting aborted
				case System.Windows.MessageBoxResult.Cancel:

					//aborts closing
					if (cancelEventArgs != null)
					{
						// Cancel is only applied on the Closing event; from a menu there is
						// nothing to cancel and the call just ends.
						cancelEventArgs.Cancel = true;
						return;
					}

					break;

				//exiting and saving
				default:

					//saves the project
					ProjectSaveCommand.Instance.Execute(this);

					//closes the project
					_closingInProgress = true;

					//forced shutdown
					if (cancelEventArgs == null)
					{
						System.Windows.Application.Current.MainWindow.Close();
					}

					break;
			}
		}


		#endregion


	}//ExitCommand
}
