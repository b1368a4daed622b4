/*
 * Builds ATENA INP text from the preprocessor's data model through one shared instance. There are
 * two generation paths. The first is a preview export for a chosen mesh mode and geometry filter,
 * which writes the text straight to the roaming t3d file. The second is a full task export, which
 * leaves the text in Output for SaveInp to write to the task's path. Each run first calls
 * InitializeData, then fills the id lists and dictionaries, then appends the INP blocks in a fixed
 * order. ClearData runs when the work ends. Unless unit testing, the work runs on a
 * BackgroundWorker, with progress, the busy state and callbacks handled in its events.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementGeometries;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace AtenaStudio.Preprocessor.INP
{
	public sealed partial class InpGenerator : ObservableObject
	{
		#region Singelton

		/// <summary>
		/// The only instance; every export run shares its lists and dictionaries, so a run's
		/// collected ids persist until ClearData empties them.
		/// </summary>
		private static readonly InpGenerator _instance;

		/// <summary>
		/// Runs once, before Instance is first read.
		/// </summary>
		static InpGenerator()
		{
			_instance = new InpGenerator();
		}

		public static InpGenerator Instance => _instance;

		/// <summary>
		/// Private, so Instance is the only way to reach the generator.
		/// </summary>
		private InpGenerator()
		{
		}

		#endregion

		#region Consts

        /// <summary>
        /// Shown both as the message-center start event and as the log's start event in every
        /// CreateInp overload.
        /// </summary>
        private const string StartText = "Start creating INP file...";

		/// <summary>
		/// Task duration multiplier compared to 1 time needed for T3D mesher to finish its job for the whole model
		/// </summary>
		private const double _maxTaskDurationMultiplier = 1000.0;

		/// <summary>
		/// Target of the preview export, which writes or deletes this file, and of CreateEmptyInp,
		/// which overwrites it.
		/// </summary>
		private readonly string _t3dFileName = AppFoldersHelper.PreprocessorRoamingDataFolder + @"\t3d.inp";

		#endregion

		/// <summary>
		/// Is used in the objects' T3dString called, otherwise there are some potentional issues with
		/// macroelements kinematics
		/// </summary>
		private bool _fullInp = false;

		#region Private variables

		#region For T3D Export

		/// <summary>
		/// Backing field for T3dSource, whose setter goes through SetProperty so change
		/// notification is raised.
		/// </summary>
		private string _t3dSource;
		/// <summary>
		/// Reset to zero by InitializeData but not by ClearData, so the counts stay readable after
		/// a run finishes.
		/// </summary>
		public int T3dWarnings = 0;
		public int T3dErrors = 0;

		/// <summary>
		/// Id lists for each T3D geometry category, filled by CreateT3dLists for the current run
		/// and emptied by ClearData.
		/// </summary>
		List<int> _verticesIds = new List<int>();
		List<int> _verticesFixedOnVerticesIds = new List<int>();
		List<int> _verticesFixedOnCurvesIds = new List<int>();
		List<int> _verticesFixedOnSurfacesIds = new List<int>();
		List<int> _verticesFixedOnPatchesShellsIds = new List<int>();
		List<int> _verticesFixedOnRegionsIds = new List<int>();
		List<int> _verticesVirtualIds = new List<int>();
		List<int> _curvesIds = new List<int>();
		List<int> _curvesPostVerticesIds = new List<int>();
		List<int> _curvesFixedOnCurvesIds = new List<int>();
		List<int> _curvesFixedOnSurfacesIds = new List<int>();
		List<int> _curvesFixedOnPatchesShellsIds = new List<int>();
		List<int> _curvesVirtualIds = new List<int>();
		List<int> _facesIds = new List<int>();
		List<int> _facesVirtualIds = new List<int>();
		List<int> _facesFixedIds = new List<int>();
		List<int> _facesHoleIds = new List<int>();
		List<int> _regionsIds = new List<int>();
		List<int> _regionsHoleIds = new List<int>();
		List<int> _interfaces2dIds = new List<int>();
		List<int> _interfaces3dIds = new List<int>();

		#region Beam and Shell approximation

		Dictionary<int, int> _beam1DSurfaceMap;
		Dictionary<int, int> _shell2DCurveMap;
		const string SelectionNameBeamCurvesRT = "SelectionBeamCurvesRT";
		const string SelectionNameBeamCurvesRB = "SelectionBeamCurvesRB";
		/// <summary>
		/// Starts null; ClearData uses null-conditional calls so a run that never creates it still
		/// clears safely.
		/// </summary>
		Dictionary<int, CcVector3d> _beam1dGeometries;
		Dictionary<int, Beam3DParams> _beam3DGeometries = new Dictionary<int, Beam3DParams>();
		HashSet<int> _rightTopBeamCurves = new HashSet<int>();
		HashSet<int> _rightBottomBeamCurves = new HashSet<int>();

		const string SelectionNameShellTops = "SelectionShellTops";
		/// <summary>
		/// Starts null like the beam 1D dictionary and is cleared the same way.
		/// </summary>
		Dictionary<int, CcVector3d> _shell2DGeometries;
		Dictionary<int, Shell3DParams> _shell3DGeometries = new Dictionary<int, Shell3DParams>();
		HashSet<int> _topShellSurfaces = new HashSet<int>();
		// Each 3D beam or shell type's edges or tops under its id: its GEOMETRY names the
		// selections of its own, whose names end with its id.
		Dictionary<int, (HashSet<int> top, HashSet<int> bottom)> _beamCurvesOfTypes = new Dictionary<int, (HashSet<int> top, HashSet<int> bottom)>();
		Dictionary<int, HashSet<int>> _shellTopsOfTypes = new Dictionary<int, HashSet<int>>();

		#endregion

		#region Reinforcements

		/// <summary>
		/// Sorted by key, so enumerating these maps yields reinforcement entries in ascending id
		/// order; filled by CreateReinforcementDictionaries before CreateTask runs.
		/// </summary>
		SortedDictionary<int, HashSet<int>> _reinforcedSolids = new SortedDictionary<int, HashSet<int>>();
		SortedDictionary<int, HashSet<int>> _reinforcedSurfaces = new SortedDictionary<int, HashSet<int>>();
		SortedDictionary<int, int> _reinforcementPoints = new SortedDictionary<int, int>();
		SortedDictionary<int, List<(int id, CcPoint3d ptOffset)>> _reinforcementCurves = new SortedDictionary<int, List<(int id, CcPoint3d ptOffset)>>();
		Dictionary<int, int> _reinforcementCurvesToMElementsMap = new Dictionary<int, int>();
		Dictionary<int, int> _reinforcementPointsToMElementsMap = new Dictionary<int, int>();

		#endregion

		#endregion

		#endregion

		/// <summary>
		/// Set by the task-based CreateInp before generation starts and left in place afterwards.
		/// </summary>
		private AmTask Task
		{
			get;
			set;
		}
		/// <summary>
		/// Text of the last generated INP; the path-based SaveInp writes exactly this string.
		/// </summary>
		public string Output
		{
			get;
			private set;
		}

		public string T3dFileName => _t3dFileName;

		public string T3dSource
		{
			get => _t3dSource;
			private set => SetProperty(ref _t3dSource, value);
		}

		/// <summary>
		/// True when any listed id collection is non-empty; ids held only in
		/// _verticesFixedOnRegionsIds or _facesFixedIds do not count. After a run completes,
		/// ClearData has emptied the lists, so this reads false.
		/// </summary>
		public bool ExistsAnyT3dGeometry =>
			_verticesIds.Count > 0
			|| _verticesFixedOnVerticesIds.Count > 0
			|| _verticesFixedOnCurvesIds.Count > 0
			|| _verticesVirtualIds.Count > 0
			|| _curvesIds.Count > 0
			|| _curvesPostVerticesIds.Count > 0
			|| _curvesFixedOnCurvesIds.Count > 0
			|| _verticesFixedOnSurfacesIds.Count > 0
			|| _curvesVirtualIds.Count > 0
			|| _facesIds.Count > 0
			|| _facesVirtualIds.Count > 0
			|| _facesHoleIds.Count > 0
			|| _verticesFixedOnPatchesShellsIds.Count > 0
			|| _regionsIds.Count > 0
			|| _regionsHoleIds.Count > 0
			|| _curvesFixedOnSurfacesIds.Count > 0
			|| _curvesFixedOnPatchesShellsIds.Count > 0
			|| _interfaces2dIds.Count > 0
			|| _interfaces3dIds.Count > 0;

		#region Public methods

		/// <summary>
		/// Saves the inp file with custom settings
		/// </summary>
		public void CreateInp(T3dMeshModes meshMode, T3dGeometryFilter geometryFilter, Action callbackAction, bool includeReinforcements)
		{
			// When the demo-mode check fails, nothing runs and the callback is never invoked.
			if (DataCenter.CheckDemoModeLimits(0))
			{
				var log = LoggingCenter.Instance.CreateLog(LogType.InpExport, null);
				ActiveState.Log = log;
				MessageCenter.Instance.StartEventMessage(StartText, null);
				log.StartEvent(StartText, $"Creating INP file for {meshMode}");

				// Unit-test path: the same steps run synchronously on the caller's thread, and the
				// callback runs even after a caught error.
				if (ActiveState.UnitTesting)
				{
					// Preview exports build object T3D strings with _fullInp off; only the full
					// task export turns it on.
					_fullInp = false;

					InitializeData();

					StringBuilder sb = new StringBuilder();

					Output = string.Empty;
					try
					{
						if (includeReinforcements)
						{
							// Create reinforcement dictionaries before creating the task, so the number of macroelements is obtained correctly
							CreateReinforcementDictionaries(null);
						}

						// Block order matters: task, units, materials and element types come
						// first, and CreateT3dLists must fill the id lists before
						// CreateT3dDataBlock reads them.
						sb.AppendLine(CreateTask(null));
						sb.AppendLine(CreateUnits(null));
						sb.AppendLine(CreateMaterials(null));
						sb.AppendLine(ProcessElementTypes(null));
						CreateT3dLists(geometryFilter, null);
						sb.Append(CreateT3dDataBlock(meshMode, null));
						// Macro elements are written with isPreview true and after the T3D data
						// block, the reverse of the full export's order.
						sb.Append(CreateMacroElementsBlock(true, null));
						if (includeReinforcements)
						{
							sb.AppendLine(CreateReinforcements(null)); // REINFORCEMENTS
						}
					    Output = sb.ToString();

						// Whitespace-only output removes the preview file instead of leaving an
						// empty or stale one behind.
						if (string.IsNullOrWhiteSpace(Output))
						{
							File.Delete(_t3dFileName);
						}
						else
						{
							File.WriteAllText(_t3dFileName, Output);
						}

					}
					catch (Exception ex)
					{
						// The exception is swallowed here, so execution continues to ClearData and
						// the callback.
						log.Record(MessageType.Error, "Error occured during writing the inp file", ex.Message);
						MessageCenter.Instance.ErrorMessage(ex.Message, null);
					}
					ClearData();
					callbackAction?.Invoke();
				}
				else
				{

					// Background path: DoWork runs off the calling thread, while ProgressChanged
					// and RunWorkerCompleted come back through the worker's captured context.
					var worker = new BackgroundWorker();
					worker.WorkerSupportsCancellation = true;
					worker.WorkerReportsProgress = true;
					worker.DoWork += (s, e) =>
					{
						// The progress bar runs from 0 to 100; each block builder reports its own
						// percentage and action name through the worker.
						ProgressReporter.StartNumericCustom(0, 100, "");

						_fullInp = false;

						InitializeData();

						StringBuilder sb = new StringBuilder();

						Output = string.Empty;
						try
						{
							if (includeReinforcements)
							{
								// Create reinforcement dictionaries before creating the task, so the number of macroelements is obtained correctly
								CreateReinforcementDictionaries(worker);
							}

							sb.AppendLine(CreateTask(worker));
							sb.AppendLine(CreateUnits(worker));
							sb.AppendLine(CreateMaterials(worker));
							sb.AppendLine(ProcessElementTypes(worker));
							CreateT3dLists(geometryFilter, worker);
							sb.Append(CreateT3dDataBlock(meshMode, worker));
							sb.Append(CreateMacroElementsBlock(true, worker));
							if (includeReinforcements)
							{
								sb.AppendLine(CreateReinforcements(worker)); // REINFORCEMENTS
							}
							Output = sb.ToString();

							if (string.IsNullOrWhiteSpace(Output))
							{
								File.Delete(_t3dFileName);
							}
							else
							{
								File.WriteAllText(_t3dFileName, Output);
							}
						}
						catch (Exception ex)
						{
							// Caught inside DoWork, so the worker completes without e.Error; the
							// failure reaches the completion handler only through the log's result
							// type.
							log.Record(MessageType.Error, "Error occured during writing the inp file", ex.Message);
							MessageCenter.Instance.ErrorMessage(ex.Message, null);
						}
					};

					worker.RunWorkerCompleted += (s, e) =>
					{
						// Success shows the plain result message; any other result adds a pointer
						// to the log and passes the log along.
						string ReadErrorsString = log.GetResultMessage("INP file creation");
						log.Record(log.ResultMessageType, ReadErrorsString);
						if (log.ResultMessageType == MessageType.Success)
						{
							MessageCenter.Instance.NewMessage(log.ResultMessageType, ReadErrorsString, null);
						}
						else
						{
							MessageCenter.Instance.NewMessage(log.ResultMessageType, ReadErrorsString + " See log for more information.", null, false, log);
						}

						// Cleanup runs in every case: detach the log, clear the collected data,
						// stop progress, leave the busy state. Only then does the callback run,
						// and only if the log's result is not Error.
						ActiveState.Log = null;
						ClearData();
						ProgressReporter.Stop();
						ActiveState.StopBusyState();
						if (log.ResultMessageType != MessageType.Error)
						{
							callbackAction?.Invoke();
						}
					};

					worker.ProgressChanged += (s, e) =>
					{
						// UserState carries the action name passed to ReportProgress, such as
						// "Writing macro elements".
						ProgressReporter.Text(e.UserState.ToString());
						ProgressReporter.Value(e.ProgressPercentage);
					};

					// The busy state begins before the worker starts and ends in
					// RunWorkerCompleted.
					ActiveState.StartBusyState();
					worker?.RunWorkerAsync();
				}
			}
		}

		/// <summary>
		/// Full task export: enables _fullInp, builds the reinforcement dictionaries and the T3D
		/// lists for all geometry, then appends every block in a fixed order into Output. Nothing
		/// is written to disk here. There is no try/catch, so any exception surfaces to the caller,
		/// or as the worker's e.Error.
		/// </summary>
		private void createInp(BackgroundWorker worker)
		{
			ProgressReporter.StartNumericCustom(0, 100, "");

			_fullInp = true;

			InitializeData();

			// Create reinforcement dictionaries before creating the task, so the number of macroelements is obtained correctly
			CreateReinforcementDictionaries(worker);

			StringBuilder sb = new StringBuilder();

			// Lists are built before any block is written. The filter is always All, and the mesh
			// mode later is always FEMesh.
			CreateT3dLists(T3dGeometryFilter.All, worker);

			sb.AppendLine(CreateComment(worker));
			sb.AppendLine(CreateTask(worker));
			sb.AppendLine(CreateUnits(worker));
			sb.AppendLine(CreateMaterials(worker));
			sb.AppendLine(CreateFunctions());
			sb.AppendLine(ProcessElementTypes(worker));
			// Here macro elements come before the T3D data block and are written with isPreview
			// false.
			sb.Append(CreateMacroElementsBlock(false, worker));
			sb.Append(CreateT3dDataBlock(T3dMeshModes.FEMesh, worker));
			sb.AppendLine(CreateSelections(worker));
			sb.AppendLine(CreateSprings(worker));
			sb.AppendLine(CreateReinforcements(worker));
			sb.AppendLine(CreateMonitors(worker));
			sb.AppendLine(CreateIntervals(worker));

			sb.AppendLine(CreateOutputCommands(worker));

			// Closing marker written as the final line of the full INP.
			sb.AppendLine("/* End of File */");

			Output = sb.ToString();
		}

		/// <summary>
		/// Creates the inp file with all the settings like Import from atena to preprocessor
		/// </summary>
		/// <param name="task">Atena task of the analysis</param>
		/// <param name="failedAction">Run instead of the callback when no INP is made.</param>
		public void CreateInp(AmTask task, Action callbackAction, Action failedAction = null)
		{
			// A failed demo-mode check reaches the else branch and runs failedAction without
			// generating anything.
			if (DataCenter.CheckDemoModeLimits(0))

			{
				// At least one element type must be assigned to geometry. Otherwise the message
				// goes to the message center during batch or silent import, or to a dialog box.
				// failedAction then runs, before Task or the log is touched.
				if (!DataCenter.Instance.ElementTypes.Any(e => e.IsAssignedToGeometry))
				{
					RegularMessages.MessageToMLCenterOrShowBox("Element type is not assigned to geometry", "No geometry entity with element type found. Assign the element type to the geometry and repeat.",
						ActiveState.BatchImporting || ActiveState.ImportSilentMode ? MessageDisplayType.MLCenter : MessageDisplayType.Box);
					failedAction?.Invoke();
					return;
				}

				// Stored so the block builders can read the task during generation.
				Task = task;

				var log = LoggingCenter.Instance.CreateLog(LogType.InpExport, $"INP file writing\nFile: {task.InpFilePath}");
				ActiveState.Log = log;
				MessageCenter.Instance.StartEventMessage(StartText, null);
				log.StartEvent(StartText, null);

				// Set for the whole run and reset to false in the worker's completion handler.
				ActiveState.CalculatingOnATENACloud = task.CalculationSettings.Calculator == CalculatorEnum.AtenaCloud;

				if (ActiveState.UnitTesting)
				{
					
					// Runs synchronously with no try/catch, so an exception here propagates to the
					// caller and skips ClearData and the callback.
					createInp(null);
					ClearData();
					callbackAction?.Invoke();
				}
				else
				{
					var worker = new BackgroundWorker();
					worker.WorkerSupportsCancellation = true;
					worker.WorkerReportsProgress = true;
					worker.DoWork += (s, e) => createInp(worker);

					worker.ProgressChanged += (s, e) =>
					{
						ProgressReporter.Text(e.UserState.ToString());
						ProgressReporter.Value(e.ProgressPercentage);
					};

					worker.RunWorkerCompleted += (s, e) =>
					{
						// e.Error is set when createInp throws. The inner exception message, if
						// any, is appended after a blank line, and the dialog is suppressed during
						// batch import.
						if (e.Error != null)
						{
							var errorMessageStr = "Error occured while generating the INP content.";
							var innerExceptionStr = e.Error.InnerException != null ? "\n\n" + e.Error.InnerException.Message : string.Empty;
							log.Record(MessageType.Warning, errorMessageStr, $"{e.Error.Message} {innerExceptionStr}");
							if (!ActiveState.BatchImporting)
							{
								MessageCenter.Instance.ErrorMessage(errorMessageStr, $"{e.Error.Message} {innerExceptionStr}", true, log);
							}
						}
						else
						{
							string ReadErrorsString = log.GetResultMessage("INP file writting");
							log.Record(log.ResultMessageType, ReadErrorsString);
							// Non-success results are shown with a log pointer unless batch
							// importing; success messages are always shown.
							if (log.ResultMessageType != MessageType.Success && !ActiveState.BatchImporting)
							{
								MessageCenter.Instance.NewMessage(log.ResultMessageType, ReadErrorsString + " See log for more information.", null, true, log);
							}
							if (log.ResultMessageType == MessageType.Success)
							{
								MessageCenter.Instance.NewMessage(log.ResultMessageType, ReadErrorsString, null);
							}
						}

						ActiveState.Log = null;
						ClearData();
						ProgressReporter.Stop();
						ActiveState.CalculatingOnATENACloud = false;
						ActiveState.StopBusyState();
						// The callback depends only on whether an exception occurred, so a run
						// whose log reports warnings or errors still continues to the callback.
						if (e.Error == null)
						{
							callbackAction?.Invoke();
						}
						else
						{
							failedAction?.Invoke();
						}
					};

					ActiveState.StartBusyState();
					worker?.RunWorkerAsync();
				}
			}
			else
			{
				failedAction?.Invoke();
			}
		}

		/// <summary>
		/// Writes a fixed three-line INP stub to the t3d file path, replacing any existing content,
		/// without touching Output or the collected data.
		/// </summary>
		public void CreateEmptyInp()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("TASK DIMENSION 3");
			sb.AppendLine("T3D_GENERATE \"\"");
			sb.AppendLine("RETURN");
			System.IO.File.WriteAllText(_t3dFileName, sb.ToString());
		}

		/// <summary>
		/// Manual saving the inp file - not included in analysis wizard or anywhere else
		/// </summary>
		/// <param name="inpPath"></param>
		public bool SaveInp(string inpPath)
		{
			// The target folder is created if missing. This happens outside the try block, so a
			// failure there is not caught.
			var folderPath = Path.GetDirectoryName(inpPath);
			if (!Directory.Exists(folderPath))
			{
				Directory.CreateDirectory(folderPath);
			}
			try
			{
				// Only IOException is handled, returning false after showing the error; other
				// exceptions propagate.
				System.IO.File.WriteAllText(inpPath, Output);
			}
			catch (IOException ex)
			{
				MessageCenter.Instance.ErrorMessage($"Unable write to the inp file \"{inpPath}\"", ex.Message);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Creates the inp file for the task and saves it to the task's inp file path
		/// </summary>
		/// <param name="task">Atena task of the analysis</param>
		/// <param name="failedAction">Run instead of the callback when the file is not written.</param>
		public void SaveInp(AmTask task, Action callbackAction, Action failedAction = null)
		{
			// Chains generation and saving: the file is written only after CreateInp succeeds.
			// failedAction covers both a failed generation and a failed write.
			CreateInp(task,
				new Action(delegate ()
				{
					if (SaveInp(task.InpFilePath))
					{
						callbackAction?.Invoke();
					}
					else
					{
						failedAction?.Invoke();
					}
				}), failedAction);
		}

		/// <summary>
		/// Create all macroelements for INP (structural joints)
		/// </summary>
		private string CreateMacroElementsBlock(bool isPreview, BackgroundWorker worker)
		{
			// A deferred query, re-evaluated by each Count() call and by the foreach. Solids
			// without an element type are skipped.
			var mEleSolids = DataCenter.Instance.GmSolids.OfType<GmMacroElementSolid>().Where(s => s.ElementType != null);
			if (mEleSolids.Count() == 0)
			{
				// With no such solids the block is omitted entirely: no title and no progress
				// report.
				return string.Empty;
			}

			var actionName = "Writing macro elements";
			worker?.ReportProgress(0, actionName);
			StringBuilder inpText = new StringBuilder();

			inpText.AppendLine(InsertTitle("Macro elements block"));

			var solidsCount = mEleSolids.Count();
			var writtenSolidsCount = 0;
			foreach (var solid in mEleSolids)
			{
				inpText.AppendLine(solid.T3dString(isPreview));
				writtenSolidsCount++;

				// Percentage of solids written so far; with 3 solids the reports are 33, 66 and
				// 100.
				worker?.ReportProgress((int)(100 * (writtenSolidsCount / (double)solidsCount)), actionName);
			}

			inpText.AppendLine();

			return inpText.ToString();
		}

		/// <summary>
		/// Iinitialize all variables and collections needed for T3D export or saving the inp file
		/// </summary>
		private void InitializeData()
		{
			// Counters restart at zero for each run.
			T3dWarnings = 0;
			T3dErrors = 0;

			// t3d numbering starts from zero so every entity with lower id then last found in preprocessor must have
			// new, higher one to prevent mixing entities in output t3d
			InpExport.ResetCounters(DataCenter.Instance.GmPoints.LastId, DataCenter.Instance.GmCurves.LastId);

			// Element type dictionaries for geometry, which has different than standard nomenclature
			// - therefore cannot be directly converted into element type and therefore not
			// solved in any CreateElementTypes()
			// Each of these dictionaries must be cleared before any new creation of the inp-file
			ElementType.ElementGroupPointDictionary.Clear();
			ElementType.ElementGroupCurveDictionary.Clear();
			ElementType.ElementGroupSurfaceDictionary.Clear();
			ElementType.ElementGroupSolidDictionary.Clear();
			ElementType.ElementGroupInterface2dDictionary.Clear();
			ElementType.ElementGroupInterface3dDictionary.Clear();
			ElementType.ElementGroupInterface3dSolidDictionary.Clear();

			// Material ids recorded by a previous run are dropped so they do not carry into this
			// one.
			InpGeneratorHelper.WrittenMaterialId.Clear();
		}

		/// <summary>
		/// Clear all defined variables and collections after the inp file exporting is finished
		/// </summary>
		private void ClearData()
        {
						// Empties every id list and the beam, shell and reinforcement collections
						// used for T3D export. Output, Task and the warning and error counters are
						// left as they are.
						_verticesIds.Clear();
						_verticesFixedOnVerticesIds.Clear();
						_verticesFixedOnCurvesIds.Clear();
						_verticesFixedOnSurfacesIds.Clear();
						_verticesFixedOnPatchesShellsIds.Clear();
						_verticesFixedOnRegionsIds.Clear();
						_verticesVirtualIds.Clear();

						_curvesIds.Clear();
						_curvesPostVerticesIds.Clear();
						_curvesFixedOnCurvesIds.Clear();
						_curvesFixedOnSurfacesIds.Clear();
						_curvesFixedOnPatchesShellsIds.Clear();
						_curvesVirtualIds.Clear();
						_facesIds.Clear();
						_facesFixedIds.Clear();
						_facesVirtualIds.Clear();
						_facesHoleIds.Clear();
						_regionsIds.Clear();
						_regionsHoleIds.Clear();
						_interfaces2dIds.Clear();
						_interfaces3dIds.Clear();

						// beam surfaces
						_beam1dGeometries?.Clear();
						_beam3DGeometries?.Clear();

						// shell surfaces
						_shell2DGeometries?.Clear();
						_shell3DGeometries?.Clear();

						// beam + shell surfaces
						_rightTopBeamCurves.Clear();
						_rightBottomBeamCurves.Clear();
						_topShellSurfaces.Clear();
						_beamCurvesOfTypes.Clear();
						_shellTopsOfTypes.Clear();

						// reinforcements
						_reinforcedSolids.Clear();
						_reinforcedSurfaces.Clear();

            // Reinforcement curve entries are cleared last.
            _reinforcementCurves.Clear();
        }

		#endregion
	}
}
