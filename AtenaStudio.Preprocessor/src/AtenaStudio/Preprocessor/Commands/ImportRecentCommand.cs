/*
 * Reopens a file from the recent-imports list: the first record when no parameter is given, or a
 * record passed in. Before anything is opened the user is asked to save unsaved project changes. A
 * record of type "PRE" is then opened as a project and any other type is handed to ImportCommand.
 * A record whose file no longer exists is reported and removed from the list.
 */
using System;
using System.Linq;
using System.IO;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System.Windows;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Collections;

namespace AtenaStudio.Preprocessor.Commands
{
	/// <summary>Represents command for reopening a recently imported file.</summary>
	public sealed class ImportRecentCommand : BaseCommand
	{
		private static readonly ImportRecentCommand _instance;

		/// <summary>Initializes a new instance of the <see cref="ImportRecentCommand"/> class.</summary>
		static ImportRecentCommand()
		{
			_instance = new ImportRecentCommand();
		}

		/// <summary>Initializes a new instance of the <see cref="ImportRecentCommand"/> class.</summary>
		private ImportRecentCommand()
			: base()
		{ }

		#region Singleton Pattern for Instance class

		/// <summary>Instance of <see cref="ImportRecentCommand"/>.</summary>		
		public static ImportRecentCommand Instance
		{
			get { return _instance; }
		}

		#endregion

		protected override void DoExecute(Object parameter)
		{
			if (parameter == null)
			{
				// With no record given, the first entry of RecentImports is used; an empty list
				// makes the command do nothing.
				var mostRecent = DataCenter.Instance.RecentImports.FirstOrDefault();
				if (mostRecent != null)
				{
					importRecent(mostRecent as RecentImportFileRecord);
				}
			}
			else
			{
				if (parameter is RecentImportFileRecord)
				{
					var recentImport = parameter as RecentImportFileRecord;
					importRecent(recentImport);
				}
				else
				{
					throw new NotImplementedException();
				}
			}
		}

		private void importRecent(RecentImportFileRecord recentImport)
		{

			// Same save confirmation as in ConfigFileLoadCommand: Yes saves then proceeds, No
			// proceeds, and any other answer aborts.
			bool ok = false;
			if (PreProject.Instance.NeedToSave == false)
			{
				ok = true;
			}
			else
			{
				MessageBoxResult result = RegularMessages.AskToSaveProject();
				if (result == MessageBoxResult.Yes)
				{
					ProjectSaveCommand.Instance.Execute(this);
					ok = true;
				}
				else if (result == MessageBoxResult.No)
				{
					ok = true;
				}
			}

			if (ok)
			{
				if (File.Exists(recentImport.FullPath))
				{
					if (recentImport.ImportType == "PRE")
					{
						// Opening a recent project also stores its folder as the last project
						// directory, taken from FileName.
						Properties.Settings.Default.LastProjectDirectory = Path.GetDirectoryName(recentImport.FileName);
						ProjectOpenCommand.OpenProject(recentImport.FullPath, true, true);
					}
					else
					{
						// ImportCommand receives the record's type, name and full path as one
						// three-string tuple, in that order.
						ImportCommand.Instance.Execute(new Tuple<String, String, String>(recentImport.ImportType, recentImport.FileName, recentImport.FullPath));
					}
				}
				else
				{
					MessageBoxStd.Show(MessageType.FatalError, "Import loading error", "Import path does not exist.", MessageBoxButton.OK);
					// The missing entry is removed by its full path so it is not offered again.
					DataCenter.Instance.RecentImports.Remove(recentImport.FullPath);
				}
			}

		}

	}
}
