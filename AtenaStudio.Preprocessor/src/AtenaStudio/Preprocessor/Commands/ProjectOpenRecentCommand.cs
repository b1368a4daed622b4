using System;
using System.IO;
using System.Linq;
using System.Windows;
using AtenaStudio.Preprocessor.Data.Storage;

namespace AtenaStudio.Preprocessor.Commands
{
	/// <summary>
	/// Class provides the AtenaStudio Open Recent Project Functionality.
	/// </summary>
	public sealed class ProjectOpenRecentCommand : BaseCommand
	{

		#region private static members

		/// <summary>
		/// Single shared instance, created by the static constructor.
		/// </summary>
		private static readonly ProjectOpenRecentCommand _instance;

		#endregion

		#region private ctors

		private ProjectOpenRecentCommand() { }

		static ProjectOpenRecentCommand() => _instance = new ProjectOpenRecentCommand();

		#endregion

		#region public static properties

		/// <summary>
		/// Gets the instance of this command.
		/// </summary>
		public static ProjectOpenRecentCommand Instance => _instance;

		#endregion

		#region public overriden methods

		protected override void DoExecute(object parameter)
		{
			// opens the most recent project
			if (parameter == null)
			{
				// With no parameter the first recent record is opened; an empty list does nothing.
				if (DataCenter.Instance.RecentProjects.FirstOrDefault() is Base.RecentFileRecord recentFileRecord)
				{
					openRecentProject(recentFileRecord.FullPath);
				}
			}

			// or one from the item source
			else if (parameter is Base.RecentFileRecord recentFileRecord)
			{
				openRecentProject(recentFileRecord.FullPath);
			}

			else
			{
				// Any parameter other than null or a recent file record throws.
				throw new NotImplementedException();
			}
		}

		#endregion

		#region private methods

		/// <summary>
		/// Opens a recently used project.
		/// </summary>
		private void openRecentProject(string fullPath)
		{
			// The file is checked before the open project is saved or cleared.
			if (!File.Exists(fullPath))
			{
				//message
				Messaging.MessageBoxStd.Show(Messaging.MessageType.Error, "Project loading error", "Project path does not exist.", MessageBoxButton.OK);

				//removes from a collection
				DataCenter.Instance.RecentProjects.Remove(fullPath);
				return;
			}

			//checks if the project needs to be saved
			bool saveGo = false;

			//saving is not needed
			if (Settings.PreProject.Instance.NeedToSave == false)
			{
				// saveGo stays false only when the user cancels the save prompt, leaving the
				// current project open.
				saveGo = true;
			}

			//saving of current project is needed
			else
			{
				var result = Messaging.RegularMessages.AskToSaveProject();

				//opens the project with saving
				if (result == MessageBoxResult.Yes)
				{
					//saves the project
					ProjectSaveCommand.Instance.Execute(this);

					//opens the project
					saveGo = true;
				}

				//opens the project without saving
				else if (result == MessageBoxResult.No)
				{
					//clears data from project
					DataCenter.Instance.Clear(true, true);

					//opens the project
					saveGo = true;
				}
			}

			//loads the project
			if (saveGo)
			{
				//loads the project
				ProjectOpenCommand.OpenProject(fullPath, true);
			}
		}
		#endregion


	}//ProjectOpenRecentCommand
}
