/*
 * Imports a model file of a named type into the preprocessor. DoExecute first deals with any
 * unsaved project, then either asks the user for a file or takes the type, name and path from a
 * tuple. Import then records the file in ActiveState, opens a log and remembers the folder. It
 * loads the importer DLL for that type, finds an Importer in it by reflection, and starts the
 * import into DataCenter's helping instance. For some file types a check or a dialog can cancel
 * the import before it starts. Importer_RunWorkerCompleted runs when the importer finishes or when
 * the import is cancelled; it pushes the helping data into DataCenter, validates it, fits the
 * views and closes the log. The two phases share their state only through ActiveState fields such
 * as Log, ImportFileType and CancellingImportDeserialization.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Tools;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using CALMENO.GeometryLibrary;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Threading;

namespace AtenaStudio.Preprocessor.Commands
{
	/// <summary>
	/// Command with one instance, reached through Instance; the private constructor keeps other
	/// code from creating more.
	/// </summary>
	public sealed class ImportCommand : BaseCommand
	{
		#region Static members

		private static readonly ImportCommand _instance;
		public static ImportCommand Instance => _instance;

		static ImportCommand()
		{
			// The static constructor builds the single instance the first time the class is used.
			_instance = new ImportCommand();
		}

		private ImportCommand()
		{
			_isBreakable = true;
		}
		#endregion

		/// <summary>
		/// Import sets this before the importer is loaded, and ImportFromFile receives it. It is
		/// "all" for GIDproject, "oneFile" for GIDgeometry, GIDmaterials, GIDproblemData and
		/// GIDfile, "cond" for GIDcondition, and null for every other type.
		/// </summary>
		public string ActiveImportArgument { get; private set; }

		/// <summary>
		/// The parameter is either a file type string, which opens a file dialog, or a (file type,
		/// safe file name, full path) tuple. The import goes ahead when the project has no unsaved
		/// changes, or when the user answers Yes or No to the save question. Any other answer
		/// leaves project false, and nothing happens.
		/// </summary>
		protected override void DoExecute(object parameter)
		{
			bool project = false;
			if (!PreProject.Instance.NeedToSave)
			{
				project = true;
			}
			else
			{
				MessageBoxResult msgRes = RegularMessages.AskToSaveProject();
				if (msgRes == MessageBoxResult.Yes)
				{
					// The project is saved before the import replaces the data. project becomes
					// true whatever the save command does.
					ProjectSaveCommand.Instance.Execute(this);
					project = true;
				}
				else if (msgRes == MessageBoxResult.No)
				{
					project = true;
				}
			}
			if (project)
			{
				// Strings not in the list below are ignored without a message. "GIDfile" is not in
				// the list, so that type is reachable only through the tuple parameter or a direct
				// call to Import.
				if (parameter is string)
				{
					// ask user for file path
					string fileType = parameter as string;
					if (fileType == "ATENA 2D" || fileType == "ATENA 3D" || fileType == "IFC" || fileType == "IGES" || fileType == "DXF" || fileType == "GIDproject" ||
						fileType == "GIDmaterials" || fileType == "GIDproblemData" || fileType == "GIDgeometry" || fileType == "GIDcondition" || fileType == "GCode" || fileType == "PRE")
					{
						OpenFileDialog ofd = new OpenFileDialog();
						ofd.Multiselect = false;
						ofd.CheckFileExists = true;
						ofd.Title = string.Format("Open {0} File for Import", fileType);
						// Every type accepted by the condition above has a case here, so each
						// dialog gets a filter and the folder that was remembered for that type.
						switch (fileType)
						{
							case "ATENA 2D":
								ofd.Filter = "ATENA 2D files|*.cc2|ATENA 2D/3D files|*.cc2;*jalbera";
								ofd.InitialDirectory = Properties.Settings.Default.LastAtena2dDirectory;
								break;

							case "ATENA 3D":
								ofd.Filter = "ATENA 3D files|*.jalbera|ATENA 2D/3D files|*.cc2;*jalbera";
								ofd.InitialDirectory = Properties.Settings.Default.LastAtena3dDirectory;
								break;

							case "IFC":
								ofd.Filter = "IFC files|*.ifc; *.ifcxml; *.ifczip";
								ofd.InitialDirectory = Properties.Settings.Default.LastIfcDirectory;
								break;

							case "IGES":
								ofd.Filter = "IGES files|*.iges; *.igs";
								ofd.InitialDirectory = Properties.Settings.Default.LastIgesDirectory;
								break;

							case "DXF":
								ofd.Filter = "DXF files|*.dxf";
								ofd.InitialDirectory = Properties.Settings.Default.LastDxfDirectory;
								break;

							case "GIDproject":
								ofd.Filter = "GIDproject files|*.geo;*.mat;*.lin;*.cnd;*.prb";
								ofd.InitialDirectory = Properties.Settings.Default.LastGidDirectory;
								break;

							case "GIDmaterials":
								ofd.Filter = "GIDmaterials files|*.mat";
								ofd.InitialDirectory = Properties.Settings.Default.LastGidDirectory;
								break;

							case "GIDproblemData":
								ofd.Filter = "GIDproblemData files|*.prb";
								ofd.InitialDirectory = Properties.Settings.Default.LastGidDirectory;
								break;

							case "GIDgeometry":
								ofd.Filter = "GIDgeometry files|*.geo";
								ofd.InitialDirectory = Properties.Settings.Default.LastGidDirectory;
								break;

							case "GIDcondition":
								ofd.Filter = "GIDcondition files|*.geo;*.lin;*.cnd;*.mat";
								ofd.InitialDirectory = Properties.Settings.Default.LastGidDirectory;
								break;

							case "GCode":
								ofd.Filter = "G-Code files|*.gcode";
								ofd.InitialDirectory = Properties.Settings.Default.LastTrajectoryDirectory;
								break;
							case "PRE":
								ofd.Filter = "PRE files|*.pre";
								ofd.InitialDirectory = Properties.Settings.Default.LastProjectDirectory;
								break;
						}

						// A remembered folder may no longer exist. Setting it to null lets the
						// dialog fall back to its own default.
						if (!Directory.Exists(ofd.InitialDirectory))
						{
							ofd.InitialDirectory = null;
						}

						if (ofd.ShowDialog() == true)
						{
							// A PRE file is opened as a project, not imported. Its folder is saved
							// here because Import, which saves the folder for the other types, is
							// not called.
							if (fileType == "PRE")
							{
								Properties.Settings.Default.LastProjectDirectory = Path.GetDirectoryName(ofd.FileName);
								ProjectOpenCommand.OpenProject(ofd.FileName, true, true);
							}
							else
							{
								Import(fileType, ofd.SafeFileName, ofd.FileName);
							}
						}
					}
				}
				// The tuple path skips the dialog. Its type is not checked here, so an unknown
				// type reaches the default case in Import and causes a NotSupportedException.
				if (parameter is Tuple<string, string, string>)
				{
					// file type, save file name, file name
					Tuple<string, string, string> tupler = parameter as Tuple<string, string, string>;
					Import(tupler.Item1, tupler.Item2, tupler.Item3);
				}
			}
		}

		/// <summary>
		/// Prepares the state, creates the log and loads the importer for fileType. It starts the
		/// import only when executeImport is true. With executeImport false, the importer is
		/// returned with its completion handler attached, so the caller can start it later. It
		/// returns null when the DLL is missing or a type or licence check refuses the file.
		/// </summary>
		public Importer Import(string fileType, string saveFileName, string fileName, bool executeImport = true)
		{
			#region Create valid file name and import type string
			// Importer_RunWorkerCompleted takes no arguments, so it reads these values back from
			// ActiveState for its messages and for the recent-imports list.
			ActiveState.ImportFileName = saveFileName;
			ActiveState.ImportFilePath = fileName;
			ActiveState.ImportFileType = fileType;
			ActiveState.DataCenterBatchMode = true;
			ActiveState.Layer = null;

			CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
			CcMessageLog.Init("Import");

			// Imported data first goes into the helping instance. The completion handler pushes it
			// into DataCenter.Instance and deactivates the helping instance.
			DataCenter.ActivateHelpingInstance();

			// create log
			Log log = null;
			string logHeader = LogHeader(fileType, fileName);
			// Each case remembers the file's folder and creates a log of the matching type. For
			// GIDfile the extension chooses the log type: for example, "wall.geo" gives
			// GIDgeometryImport. An unknown type or extension throws after the ActiveState fields
			// above are already set.
			switch (fileType)
			{
				case "ATENA 2D":
					Properties.Settings.Default.LastAtena2dDirectory = Path.GetDirectoryName(fileName);
					log = LoggingCenter.Instance.CreateLog(LogType.Atena3dImport, logHeader);
					break;

				case "ATENA 3D":
					Properties.Settings.Default.LastAtena3dDirectory = Path.GetDirectoryName(fileName);
					log = LoggingCenter.Instance.CreateLog(LogType.Atena3dImport, logHeader);
					break;

				case "IFC":
					Properties.Settings.Default.LastIfcDirectory = Path.GetDirectoryName(fileName);
					log = LoggingCenter.Instance.CreateLog(LogType.IfcImport, logHeader);
					break;

				case "IGES":
					Properties.Settings.Default.LastIgesDirectory = Path.GetDirectoryName(fileName);
					log = LoggingCenter.Instance.CreateLog(LogType.IgesImport, logHeader);
					break;

				case "DXF":
					Properties.Settings.Default.LastDxfDirectory = Path.GetDirectoryName(fileName);
					log = LoggingCenter.Instance.CreateLog(LogType.DxfImport, logHeader);
					break;

				case "GIDproject":
					Properties.Settings.Default.LastGidDirectory = Path.GetDirectoryName(fileName);
					log = LoggingCenter.Instance.CreateLog(LogType.GIDprojectImport, logHeader);
					break;

				case "GIDmaterials":
					Properties.Settings.Default.LastGidDirectory = Path.GetDirectoryName(fileName);
					log = LoggingCenter.Instance.CreateLog(LogType.GIDmaterialsImport, logHeader);
					break;

				case "GIDproblemData":
					Properties.Settings.Default.LastGidDirectory = Path.GetDirectoryName(fileName);
					log = LoggingCenter.Instance.CreateLog(LogType.GIDproblemDataImport, logHeader);
					break;

				case "GIDgeometry":
					Properties.Settings.Default.LastGidDirectory = Path.GetDirectoryName(fileName);
					log = LoggingCenter.Instance.CreateLog(LogType.GIDgeometryImport, logHeader);
					break;

				case "GIDcondition":
					Properties.Settings.Default.LastGidDirectory = Path.GetDirectoryName(fileName);
					log = LoggingCenter.Instance.CreateLog(LogType.GIDconditionImport, logHeader);
					break;

				case "GIDfile":
					Properties.Settings.Default.LastGidDirectory = Path.GetDirectoryName(fileName);

					string extension = Path.GetExtension(fileName);
					if (extension == ".mat")
					{
						log = LoggingCenter.Instance.CreateLog(LogType.GIDmaterialsImport, logHeader);
					}
					else if (extension == ".geo")
					{
						log = LoggingCenter.Instance.CreateLog(LogType.GIDgeometryImport, logHeader);
					}
					else if (extension == ".prb")
					{
						log = LoggingCenter.Instance.CreateLog(LogType.GIDproblemDataImport, logHeader);
					}
					else
					{
						throw new NotSupportedException(string.Format("Unsupported file extension '{0}'.", extension));
					}
					break;

				case "GCode":
					Properties.Settings.Default.LastTrajectoryDirectory = Path.GetDirectoryName(fileName);
					log = LoggingCenter.Instance.CreateLog(LogType.GCodeImport, logHeader);
					break;

				default:
					throw new NotSupportedException(string.Format("Unsupported import type '{0}'.", fileType));
			}

			// The log is stored in ActiveState because the completion handler has no parameters.
			ActiveState.Log = log;

			DataCenter.Instance.Lock();

			// The progress indicator and the start messages appear only when the import will
			// actually run.
			if (executeImport)
			{
				ProgressReporter.StartIndeterminate(string.Format("Importing {0} ...", fileType));
				string msg = string.Format("{0} import started...", fileType);
				MessageCenter.Instance.StartEventMessage(msg, null);
				log.StartEvent(msg);
			}
			#endregion

			#region Find or load importer for this file type

			// Reset so that an argument from an earlier GiD import does not carry over to another
			// type.
			ActiveImportArgument = null;
			string filePath = null;

			// Maps the file type to its importer DLL. All GiD types share one DLL and are told
			// apart only by ActiveImportArgument.
			if (fileType == "ATENA 2D" || fileType == "ATENA 3D")
			{
				filePath = AppFoldersHelper.ImportAtenaEngineeringDllPath;
			}
			else if (fileType == "IFC")
			{
				filePath = AppFoldersHelper.ImportIfcDllPath;
			}
			else if (fileType == "IGES")
			{
				filePath = AppFoldersHelper.ImportIgesDllPath;
			}
			else if (fileType == "DXF")
			{
				filePath = AppFoldersHelper.ImportDxfDllPath;
			}
			else if (fileType == "GIDproject")
			{
				filePath = AppFoldersHelper.ImportGidDllPath;
				ActiveImportArgument = "all";
			}
			else if (fileType == "GIDgeometry" || fileType == "GIDmaterials" || fileType == "GIDproblemData" || fileType == "GIDfile")
			{
				ActiveImportArgument = "oneFile";
				filePath = AppFoldersHelper.ImportGidDllPath;
			}
			else if (fileType == "GIDcondition")
			{
				ActiveImportArgument = "cond";
				filePath = AppFoldersHelper.ImportGidDllPath;
			}
			else if (fileType == "GCode")
			{
				filePath = AppFoldersHelper.ImportGCodeDllPath;
			}
			else
			{
				throw new NotSupportedException(string.Format("Unsupported import type '{0}'.", fileType));
			}
			// Without the DLL, an error naming the missing path is shown and null is returned.
			if (!File.Exists(filePath))
			{
				RegularMessages.ErrorFileNotFound(
					new List<string>() { filePath },
					ActiveState.ImportSilentMode ? MessageDisplayType.MLCenter : MessageDisplayType.MLCenter);
				return null;
			}

			Importer importer = null;

			// Every concrete type in the DLL that can be assigned to Importer is created, with the
			// log as the only constructor argument. Only the first one is used; if there is none,
			// importer stays null.
			Assembly assembly = Assembly.LoadFrom(filePath);

			if (assembly != null)
			{
				var importType = typeof(Importer);

				var importers = assembly
					.GetTypes()
					.Where(t => importType.IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract)
					.Select(t => (Importer)Activator.CreateInstance(t, log))
					.ToList();

				if (importers.Count > 0)
				{
					importer = importers.First();
				}
			}

			// These defaults stay in place unless the GIDproject branch reads the real values from
			// the file.
			AnalysisType fileAnalysisType = default(AnalysisType);
			SpaceType fileSpaceType = default(SpaceType);
			List<string> missingFiles = default(List<string>);

			if (importer != null)
			{
				// Only a whole GiD project carries an analysis type and a space type that must
				// match the current project before the import.
				if (fileType == "GIDproject" && ActiveImportArgument == "all")
				{
					importer.GetAnalysisAndSpaceTypeFromFile(fileName, out fileAnalysisType, out fileSpaceType, out missingFiles);
					// chech and accept analysis type and space type
					if (!CheckAnalysisAndSpaceType(importer, missingFiles, fileAnalysisType, fileSpaceType))
					{
						// A refused check ends the import as a cancelled one: the completion handler
						// runs once, and no importer is handed back, so a batch cannot start it.
						ActiveState.CancellingImportDeserialization = true;
						Importer_RunWorkerCompleted();
						return null;
					}
				}

				// An ATENA file sets its own space type (".cc2" is 2D, as the importer reads it); the
				// licence is checked here, on the UI thread, and a refusal cancels the import.
				if ((fileType == "ATENA 2D" || fileType == "ATENA 3D") && !HaspHelper.CheckSpaceTypeAndReportError(Path.GetExtension(fileName) == ".cc2" ? SpaceType.Atena2D : SpaceType.Atena3D))
				{
					ActiveState.CancellingImportDeserialization = true;
					Importer_RunWorkerCompleted();
					return null;
				}

				// only for .dxf file types to choose layers before loading an .dxf file
				if (importer is ILayersImporter)
				{
					// The path must be set before CheckVersion and LoadLayers can read the file.
					importer.SetPath(fileName);
					ILayersImporter dxfImporter = importer as ILayersImporter;
					if (dxfImporter.CheckVersion())
					{
						ImportDialogViewModel importDialogViewModel = new ImportDialogViewModel(dxfImporter.LoadLayers());
						ImportDialog importDialog = new ImportDialog() { DataContext = importDialogViewModel };
						// The view model keeps the dialog result; only OK passes the chosen scale
						// and layers on to the importer.
						importDialogViewModel.DialogResult = importDialog.ShowDialog();

						if (importDialogViewModel.DialogResult == true)
						{
							dxfImporter.Scale = importDialogViewModel.Scale;

							// Only the layers the user ticked are imported, each turned into a
							// layer object by ToLayer.
							dxfImporter.Layers = importDialogViewModel.Layers
								.Where(vm => vm.IsImported)
								.Select(vm => vm.ToLayer())
								.ToList();
						}
						else
						{
							// A cancelled dialog or a failed version check stops the import before
							// it starts. The completion handler runs once in cancel mode, but the
							// importer is still returned.
							executeImport = false;
							ActiveState.CancellingImportDeserialization = true;
							Importer_RunWorkerCompleted();
						}
					}
					else
					{
						executeImport = false;
						ActiveState.CancellingImportDeserialization = true;
						Importer_RunWorkerCompleted();
					}
				}

				// The handler is attached even when executeImport is false, so an import that a
				// caller starts later ends in the same handler.
				importer.RunWorkerCompleted += Importer_RunWorkerCompleted;

				if (executeImport)
				{
					ActiveState.Importing = true;

					// Set Importing before ImportFromFile, so the refreshed cancel command sees an
					// import in progress.
					ProgressReporterController.Instance.RefreshCancelCommand(); // this is used to call Importer.CancelImport with right import type

					// The import continues in the importer, and it ends through its
					// RunWorkerCompleted event.
					importer.ImportFromFile(fileName, ActiveImportArgument);
				}
			}
			else if (executeImport)
			{
				// When the DLL contains no Importer, the handler runs without the cancel flag. The
				// import therefore ends through the normal path, with validation and a result
				// message.
				Importer_RunWorkerCompleted();
			}
			#endregion

			return importer;
		}
		/// <summary>
		/// Returns false when GiD files are missing, the licence refuses the file's analysis or
		/// space type, or the user cancels either question. Returns true after the project's
		/// entities have been adjusted. In batch or silent mode, no questions are asked and the
		/// file's analysis and space type are accepted.
		/// </summary>
		private bool CheckAnalysisAndSpaceType(Importer importer, List<string> missingFiles, AnalysisType fileAnalysisType, SpaceType fileSpaceType)
		{
			// A null list means the importer reported nothing missing, and that check is skipped.
			if (missingFiles != null)
			{
				if (missingFiles.Count > 0)
				{
					// some geometry/condition/material/problem data files are missing after importing .gid
					AtenaStudio.Preprocessor.Messaging.RegularMessages.ErrorFileNotFound(missingFiles,
						ActiveState.ImportSilentMode ? MessageDisplayType.MLCenter : MessageDisplayType.MLCenter);
					return false;
				}
			}

			// The answers start as OK and Yes, so a question that is not asked counts as accepted.
			MessageBoxResult msgRes = MessageBoxResult.OK;
			if (!ActiveState.BatchImporting && ActiveState.ImportSilentMode == false && fileAnalysisType != PreProject.Instance.AnalysisType)
			{
				StringBuilder sb = new StringBuilder();
				// Lists what would be deleted if only the analysis type changed and the current
				// space type were kept.
				EntitiesGroup msgEntities = EntitiesDeleteHelper_New.GetEntitiesToDelete(
					PreProject.Instance.AnalysisType, PreProject.Instance.SpaceType,
					fileAnalysisType, PreProject.Instance.SpaceType);

				sb.Append(string.Format("Analysis type of the imported project is {0}, but the currently analysis type is {1}. "
					+ "Do you want to change analysis type to {2}?", fileAnalysisType, PreProject.Instance.AnalysisType, fileAnalysisType));

				if (msgEntities.EntitiesCount > 0)
				{
					sb.Append("\n\nFollowing entities will be deleted:\n");
					msgEntities.ToStringAppend(sb, 100);
				}

				msgRes = MessageBoxStd.Show(MessageType.Question, "Change analysis type?", sb.ToString(), MessageBoxButton.OKCancel);
			}

			MessageBoxResult msgRes2 = MessageBoxResult.Yes;
			// The space question offers three answers. Yes accepts the file's space type, No keeps
			// the current one, and Cancel refuses the import.
			if (!ActiveState.BatchImporting && ActiveState.ImportSilentMode == false && fileSpaceType != PreProject.Instance.SpaceType)
			{
				StringBuilder sb = new StringBuilder();
				var msgEntities = EntitiesDeleteHelper_New.GetEntitiesToDelete(
					PreProject.Instance.AnalysisType, PreProject.Instance.SpaceType,
					fileAnalysisType, fileSpaceType);

				sb.Append(string.Format("Space type of the imported project is {0}, but the currently space type is {1}. "
					+ "Do you want to change space type to {2}?", fileSpaceType, PreProject.Instance.SpaceType, fileSpaceType));

				if (msgEntities.EntitiesCount > 0)
				{
					sb.Append("\n\nIf you select Yes, space type will be changed to 2D and following entities will be deleted:\n\n");
					msgEntities.ToStringAppend(sb, 100);
				}
				else
				{
					sb.Append(string.Format("\n\nIf you select Yes, space type will be changed to {0}. ", fileSpaceType));
				}

				sb.Append(string.Format("\nIf you select No, space type remains {0} and no entities will be deleted.", PreProject.Instance.SpaceType));

				msgRes2 = MessageBoxStd.Show(MessageType.Question, "Change space type?", sb.ToString(), MessageBoxButton.YesNoCancel);
			}

			// Batch or silent mode, or OK to the analysis question together with Yes to the space
			// question, accepts both of the file's types. Cancel to the space question, or Cancel
			// to the analysis question when the space answer is not No, ends in the final false.
			if (ActiveState.BatchImporting || ActiveState.ImportSilentMode == true || (msgRes == MessageBoxResult.OK && msgRes2 == MessageBoxResult.Yes))
			{
				// The licence is asked first, so a refused type deletes nothing.
				if (!HaspHelper.CheckAnalysisTypeAndReportError(fileAnalysisType) || !HaspHelper.CheckSpaceTypeAndReportError(fileSpaceType))
				{
					return false;
				}
				// delete conditions from project and change geometry
				EntitiesDeleteHelper_New.DeleteEntities(
					EntitiesDeleteHelper_New.GetEntitiesToDelete(PreProject.Instance.AnalysisType, PreProject.Instance.SpaceType, fileAnalysisType, fileSpaceType),
					null);
				((SharedSettingsObject)ProjectSettings.Instance).AnalysisType = fileAnalysisType;
				((SharedSettingsObject)ProjectSettings.Instance).SpaceType = fileSpaceType;
				importer.SpaceType = fileSpaceType;

				// Undo history is cleared because the deletions and the settings changes above are
				// not recorded for undo.
				UndoRedo.Instance.ClearAll();

				return true;
			}
			else if (msgRes2 == MessageBoxResult.No)
			{
				// delete conditions from project and change geometry
				EntitiesDeleteHelper_New.DeleteEntities(
					EntitiesDeleteHelper_New.GetEntitiesToDelete(PreProject.Instance.AnalysisType, PreProject.Instance.SpaceType, fileAnalysisType, fileSpaceType),
					null);
				UndoRedo.Instance.ClearAll();

				importer.SpaceType = SpaceType.Atena2D;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Ends every import, finished or cancelled. The data is pushed and finalised first, then
		/// objects with no layer get one. Validation, view fitting, the result message and the
		/// recent-imports entry follow only when CancellingImportDeserialization is false.
		/// </summary>
		private void Importer_RunWorkerCompleted()
		{
			ProgressReporterController.Instance.StartIndeterminateCustom("Completing Preprocessor data ...");

			// we have to let it complete its final thing, otherwise it would not be in the UI thread!
			EventsHelper.DoEvents(DispatcherPriority.ContextIdle);

			// push HelpingDataCollections to DataCenter and deactivate helping instance
			DataCenter.PushHelpingDataToInstanceAndDeactivate(null);

			// Runs after the push, so it works on the merged data in DataCenter.Instance.
			DataCenter.Instance.FinalizeImportingOrDeserializing();

			// this counts number of properties in GeometryTree
			PreWindowManager.Instance.ElementsTreeVM?.GeometryTreeVM.UpdatePropertiesCount();
			PreWindowManager.Instance.ElementsTreeVM?.BETypesTreeVM.UpdateProperties();

			CcMessageLog.EndBatch();

			// GmObjects for which we need to attach layer
			List<GmObject> gmObjectsToAttachLayer = DataCenter.Instance.GmObjects.Where(g => g.Layer == null).ToList();
			if (gmObjectsToAttachLayer.Count > 0)
			{
				foreach (GmObject gmObject in gmObjectsToAttachLayer)
				{
					gmObject.SetLayer(ActiveState.Layer as Layer, false, false);
				}

				(ActiveState.Layer as Layer).AddGmObjects(gmObjectsToAttachLayer, false);
			}

			Log log = ActiveState.Log;

			// The cancel flag is set by the cancelled checks and the cancelled dialog in Import;
			// otherwise the normal end path below runs.
			if (!ActiveState.CancellingImportDeserialization)
			{
				ProgressReporterController.Instance.StartIndeterminateCustom("Validating Preprocessor data ...");

				// we have to let it complete its final thing, otherwise it would not be in the UI thread!
				EventsHelper.DoEvents(DispatcherPriority.ContextIdle);

				// validate imported data
				if (DataCenter.Instance.GmObjectsCount > 0)
				{
					log.StartEvent("Start validating ATENA Studio Preprocessor data...");

					// The unique-name check is switched off only while ValidateAllEntities runs,
					// and switched back on right after.
					ActiveState.ValidateUniqueNames = false;
					DataCenter.Instance.ValidateAllEntities(log);
					ActiveState.ValidateUniqueNames = true;

					log.EndEvent("Finish validating", null, 1, MessageType.Information);
				}

				// adjust geometry view according to imported data
				CcBoundingBox boundingBox = DataCenter.Instance.BoundingBox;

				// 3D projection if there is some Z coordinate != 0 else 2D
				bool is3D = DataCenter.Instance.GmPoints.Any(p => p.Z != 0);
				// The grid of every open model view is fitted to the imported bounding box. The
				// projection changes to IsoSW only for 3D data; 2D data leaves each view's
				// projection as it was.
				foreach (ViewportSettings vSettings in PreWindowManager.Instance.Anchorables.OfType<ModelViewViewModel>().Select(mv => mv.PreScene.Settings))
				{
					vSettings.AdjustGridAccordingToBoundingBox(boundingBox);

					if (is3D)
					{
						vSettings.Projection = CcPredefinedProjection.IsoSW;
					}
				}

				// finish log
				string msg2 = log.GetResultMessage(string.Format("{0} \"{1}\" import", ActiveState.ImportFileType, Path.GetFileNameWithoutExtension(ActiveState.ImportFileName)));
				MessageType msgType2 = log.ResultMessageType;

				MessageCenter.Instance.EndEventMessage(msg2, null, false, 1, log, msgType2);
				log.EndEvent(msg2, null, 1, msgType2);

				// add also to the recent imports (this should be done as the last thing)
				DataCenter.Instance.RecentImports.Add(ActiveState.ImportFilePath, ActiveState.ImportFileType);
				PreWindowManager.Instance.SaveRecentImports();

				// project collection - update switches
				if (PreWindowManager.Instance.CollectionVM != null)
				{
					PreWindowManager.Instance.CollectionVM.UpdateAllSwitches();
				}
			}
			else
			{
				// canceled import
				string msg = "Import was canceled.";
				// No log is passed to the message centre for a cancel, but the import log still
				// records the warning.
				MessageCenter.Instance.EndEventMessage(msg, null, false, 1, null, MessageType.Warning);
				log.EndEvent(msg, null, 1, MessageType.Warning);
			}

			// Reset here so that the next import starts without the cancel flag.
			ActiveState.CancellingImportDeserialization = false;

			PreWindowManager.Instance.UpdateAllRenderingProperties();

			// The log is released only after both branches have ended their events on it.
			ActiveState.Log = null;

			ProgressReporter.Stop();
			ProgressReporterController.Instance.RefreshCancelCommand();
			ActiveState.StopBusyState();

			// view fit all
			ViewFitAllCommand.Instance.Execute(null);

			PreWindowManager.Instance.RedrawAllViewports(false, true);

			// Only the first task in AmTasks is run. With no tasks nothing runs, but the flag is
			// still reset.
			if (ActiveState.ExecuteAfterImport)
			{
				if (DataCenter.Instance.AmTasks.Count > 0)
				{
					AmTask task = DataCenter.Instance.AmTasks.First();
					TaskRunCommand.Instance.Execute(task); // Method to start the analysis directly after import finished.
				}
				ActiveState.ExecuteAfterImport = false; // Reset of the boolean value.
			}
		}

		#region Private methods
		/// <summary>
		/// Builds the log header from the type and the path. For example, "DXF" and "plan.dxf" give
		/// "DXF import log", a new line, then "File: plan.dxf".
		/// </summary>
		private string LogHeader(string fileType, string fileName)
		{
			return string.Format("{0} import log{2}File: {1}", fileType, fileName, Environment.NewLine);
		}
		#endregion

	}
}
