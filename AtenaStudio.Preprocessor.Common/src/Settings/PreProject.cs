/*
 * Holds the single project instance that saves the whole project to one XML file, loads it back
 * and takes timed auto-save snapshots. Paths and units are read live from ProjectSettings, so
 * changing the project name or directory there changes every path derived here. Saving writes a
 * Project root with version attributes and settings, then hands the same writer to caller-supplied
 * serializers in a fixed order. Loading reads that root and passes its parts to matching
 * deserializers, checking for cancellation between stages. Setting NeedToSave marks a change, and
 * the auto-save timer writes a snapshot only after such a mark, then prunes old snapshots.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Common;
using RennoVex;

namespace AtenaStudio.Preprocessor.Settings
{
	[ClassVersion(0.1)]
	public class PreProject
	{
		#region Singleton
		private static PreProject _instance;

		/// <summary>
		/// The instance is built once, on first use of the type. SetDefault runs inside that
		/// construction and raises ProjectLoaded. Subscribing to either static event first triggers
		/// this initializer, so no handler is attached yet at that point.
		/// </summary>
		static PreProject()
		{
			_instance = new PreProject();
		}
		public static PreProject Instance
		{
			get
			{
				return _instance;
			}
		}
		#endregion
		
		public const string ProjectFileExtension = ".pre";
		public const string ConfigFileExtension = ".config";
		public const string ScriptHistoryFileExtension = ".py";
		public const string InpFileExtension = ".inp";
		public const string ZipFileExtension = ".zip";
		
		/// <summary>
		/// Created by StartAutoSave and cleared by StopAutoSave. Its Tag carries the five
		/// serializers that the tick handler replays.
		/// </summary>
		private DispatcherTimer _autoSaveTimer;
		
		/// <summary>
		/// Copied from every NeedToSave assignment and cleared after a snapshot; the tick handler
		/// writes nothing while it is false.
		/// </summary>
		private bool _isChangedSinceLastAutoSave;
		
		public static event EventHandler NeedToSaveChanged;
		public static event EventHandler ProjectLoaded;

		#region Constructors
		private PreProject()
		{
			SetDefault();
		}
		#endregion

		#region NeedToSave

		private bool _needToSave;
		public bool NeedToSave
		{
			get
			{
				return _needToSave;
			}
			set
			{
				// The event fires only on a real change, but the auto-save flag is copied on every
				// assignment. Setting true again after a snapshot therefore re-arms auto-save
				// without raising NeedToSaveChanged.
				if (_needToSave != value)
				{
					_needToSave = value;
					NeedToSaveChanged?.Invoke(this, null);
				}
				_isChangedSinceLastAutoSave = value;
			}
		}
		#endregion

		#region Paths

		public string Name
		{
			get
			{
				return ProjectSettings.Instance.ProjectName;
			}
		}

		public string ProjectFileName
		{
			get
			{
				return Name + ProjectFileExtension;
			}
		}

		public string ProjectFilePath
		{
			get
			{
				// Joins the parts with a backslash: project Beam in directory D gives D\Beam.pre.
				return string.Format("{0}\\{1}{2}", ProjectDirectoryPath, Name, ProjectFileExtension);
			}
		}

		public string AutoSaveNameWithoutTime
		{
			get { return Name + "_AutoSave"; }
		}

		public string AutoSaveFileName
		{
			get
			{
				// Computed from the current local time on every read, so each read of this or
				// AutoSaveFilePath produces a fresh timestamp. The pattern is
				// Beam_AutoSave_yyyy-MM-dd-HH-mm-ss.pre, with every field zero-padded.
				DateTime n = DateTime.Now;
				return string.Format("{0}_{1:D4}-{2:D02}-{3:D02}-{4:D02}-{5:D02}-{6:D02}{7}",
				                     AutoSaveNameWithoutTime,
				                     n.Year, n.Month, n.Day, n.Hour, n.Minute, n.Second,
				                     ProjectFileExtension);
			}
		}

		public string AutoSaveFilePath
		{
			get
			{
				return string.Format("{0}\\{1}", AutoSaveDirectoryPath, AutoSaveFileName);
			}
		}

		public string AutoSaveDirectoryPath
		{
			get
			{
				// Snapshots go in a subfolder of the project directory named after the project,
				// such as D\Beam_AutoSave. DeleteOldAutoSaveSnapshots scans only this folder.
				return string.Format("{0}\\{1}", ProjectDirectoryPath, AutoSaveNameWithoutTime);
			}
		}

		public string ProjectDirectoryPath
		{
			get
			{
				return ProjectSettings.Instance.ProjectDirectoryPath;
			}
		}

		public bool IsDefaultDirectoryPath
		{
			get
			{
				// Plain string equality, so a trailing separator or a difference in letter case
				// counts as a different path.
				return ProjectDirectoryPath == AppFoldersHelper.PreprocessorRoamingDataFolder;
			}
		}
		#endregion

		#region Units

		public AnalysisType AnalysisType
		{
			get
			{
				return ProjectSettings.Instance.AnalysisType;
			}
		}
		public SpaceType SpaceType
		{
			get 
			{ 
				return ProjectSettings.Instance.SpaceType; 
			}
		}
		public string UnitsBaseSystem
		{
			get
			{
				return ProjectSettings.Instance.UnitsBaseSystem;
			}
		}
		/// <summary>
		/// Each unit property looks up the default unit for one quantity key in the current base
		/// system, so it changes whenever UnitsBaseSystem changes.
		/// </summary>
		public string UnitsForDistance
		{
			get
			{
				return UnitsConverter.GetDefaultUnitsFor("LENGTH", UnitsBaseSystem);
			}
		}
		public string UnitsForStress
		{
			get
			{
				return UnitsConverter.GetDefaultUnitsFor("STRESS", UnitsBaseSystem);
			}
		}
		public string UnitsForTemperature
		{
			get
			{
				return UnitsConverter.GetDefaultUnitsFor("UNIT_TEMPERATURE", UnitsBaseSystem);
			}
		}
		public string UnitsForVelocity
		{
			get
			{
				return UnitsConverter.GetDefaultUnitsFor("VELOCITY", UnitsBaseSystem);
			}
		}
		public string UnitsForTime
		{
			get
			{
				return UnitsConverter.GetDefaultUnitsFor("TIME", UnitsBaseSystem);
			}
		}
		public string ScriptHistoryFilePath
		{
			get
			{
				// Shares its directory and name with the .pre file and differs only in the
				// extension.
				return string.Format("{0}\\{1}{2}", ProjectDirectoryPath, Name, ScriptHistoryFileExtension);
			}
		}

		#endregion

		#region Methods
		public void SetDefault()
		{
			// Assigning false through the property clears both the save flag and the auto-save
			// flag; listeners are then told a project was loaded.
			NeedToSave = false;
			ProjectLoaded?.Invoke(this, null);
		}
		
		public void SaveToFile(string filename, Action<XmlWriter> dataCenterSerializer, Action<XmlWriter> viewportsSerializer, Action<XmlWriter> t3dOptionsSerializer, Action<XmlWriter> layoutSerializer, Action<XmlWriter> scriptSerializer)
		{
			HaspHelper.LoadMaintenanceFeatures(true);

            // Either failed check returns before any folder or file is touched.
            if (!HaspHelper.CheckAnalysisTypeAndReportError(AnalysisType))
            {
                return;
            }

            if (!HaspHelper.CheckSpaceTypeAndReportError(SpaceType))
            {
                return;
            }

            using (new AtenaStudio.Utils.WaitCursor())
			{
				//Check whether the project stays within the limits allowed in Demo mode
				var dataCenterType = Type.GetType("AtenaStudio.Preprocessor.Data.Storage.DataCenter, AtenaStudio.Preprocessor.Common");
				// DataCenter is reached by reflection through its assembly-qualified name, and its
				// public static CheckDemoModeLimits is called with one argument. A false result
				// ends the save silently with nothing written.
				var checkDemoModeLimitsMethod = dataCenterType.GetMethod("CheckDemoModeLimits", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
				bool canSave = (bool)checkDemoModeLimitsMethod.Invoke(null, new object[] { 0 });
				if (canSave == false)
				{
					return;	//saving is not allowed in Demo mode
				}

            	XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
				xmlWriterSettings.Indent = true;
				xmlWriterSettings.IndentChars = "  ";

				string directory;
				// Missing parent folders, such as a new auto-save subfolder, are created before
				// the writer opens the file.
				directory = Path.GetDirectoryName(filename);
				if (!Directory.Exists(directory))
				{
					Directory.CreateDirectory(directory);
				}

				// XmlWriter.Create replaces an existing file of the same name. Disposing the
				// writer closes the file even if a serializer throws.
				using (XmlWriter writer = XmlWriter.Create(filename, xmlWriterSettings))
				{
					SaveToWriter(writer, dataCenterSerializer, viewportsSerializer, t3dOptionsSerializer, layoutSerializer, scriptSerializer);
				}
			}
		}
		
		/// <summary>
		/// Writes one Project element whose attributes carry this class's version, the preprocessor
		/// assembly version and, when available, a CoreVersion. The settings come next, then each
		/// non-null serializer in the order mesh options, data, viewports, layout, script.
		/// LoadFromXDocument looks for MeshGenerator and Data children and passes the root to
		/// layout and script, so a round trip depends on these element names matching.
		/// </summary>
		public void SaveToWriter(XmlWriter writer, Action<XmlWriter> dataCenterSerializer, Action<XmlWriter> viewportsSerializer, Action<XmlWriter> t3dOptionsSerializer, Action<XmlWriter> layoutSerializer, Action<XmlWriter> scriptSerializer)
		{
			writer.WriteStartDocument();
			writer.WriteStartElement("Project");

            double version = GetType().GetClassVersion();
            writer.WriteAttributeString("Version", version.ToInvariantString());
            writer.WriteAttributeString("PreVersion", ActiveState.AssemblyInfo.AssemblyVersion.Trim());

            // Save Post version
            string strPostVersion = PostProcess.GetProductVersionString();
            if (strPostVersion != null)
            {
                writer.WriteAttributeString("CoreVersion", strPostVersion);
            }

            ProjectSettings.Instance.Serialize(writer);

			if(t3dOptionsSerializer != null)
			{
				t3dOptionsSerializer(writer);
			}

			if(dataCenterSerializer != null)
			{
				dataCenterSerializer(writer);
			}

			if(viewportsSerializer != null)
			{
				viewportsSerializer(writer);
			}

			if (layoutSerializer != null)
			{
				layoutSerializer(writer);
			}
			
			// Script history is written only when the project setting asks for it, even if a
			// serializer is supplied.
			if(ProjectSettings.Instance.SaveScriptHistory && scriptSerializer != null)
			{
				scriptSerializer(writer);
			}
			writer.WriteEndElement();
			writer.WriteEndDocument();
		}
		
		/// <summary>
		/// Reads the Project root in the same stage order that SaveToWriter writes it: version,
		/// settings, mesh options, data, layout, script. After each stage it checks the registered
		/// worker for cancellation. Null deserializers and absent elements are skipped.
		/// </summary>
		public void LoadFromXDocument(XDocument doc, Action<XElement, DoWorkEventArgs> dataCenterDeserializer, 
		                              Action<XElement> t3dOptionsDeserializer, Action<XElement> layoutDeserializer,
		                              Action<XElement> scriptDeserializer, DoWorkEventArgs e)
		{
			XElement root = doc.Element("Project");
            XAttribute attVersion = null;
			attVersion = root.Attribute("Version");
			
			// The root is exposed as ActiveState.ActiveXElement only while the version attribute
			// is parsed, then cleared.
			ActiveState.ActiveXElement = root;
			if (attVersion != null && ParserHelper.TryParse(attVersion.Value, out double version, MessageDisplayType.MLCenter))
			{
				// A parsed version overwrites Version on the ClassVersionAttribute obtained for
				// this type; an absent or unparsable attribute leaves it unchanged.
				GetType().GetAttribute<ClassVersionAttribute>(false).Version = version;
			}
			ActiveState.ActiveXElement = null;

			// Each cancellation point raises ProjectLoaded before setting e.Cancel, so listeners
			// hear of a partial load too. These checks apply only when a worker is registered in
			// ActiveState.
			if (ActiveState.DeserializingImportingWorker != null && ActiveState.DeserializingImportingWorker.CancellationPending)
			{
				ProjectLoaded?.Invoke(this, null);
				e.Cancel = true;
				return;
			}

			// When importing, the current project's settings are kept and only the content
			// deserializers below run.
			if(!ActiveState.Importing)
			{
				ProjectSettings.Instance.DeserializeFrom(root);
			}
			
			XElement importedElement = root.Element("MeshGenerator");
			if(importedElement != null && t3dOptionsDeserializer != null)
			{
				t3dOptionsDeserializer(importedElement);
			}
			
			if (ActiveState.DeserializingImportingWorker != null && ActiveState.DeserializingImportingWorker.CancellationPending)
			{
				ProjectLoaded?.Invoke(this, null);
				e.Cancel = true;
				return;
			}

			importedElement = root.Element("Data");
			if(importedElement != null && dataCenterDeserializer != null)
			{
				// The data deserializer also receives e, unlike the others.
				dataCenterDeserializer(importedElement, e);
			}
			
			if (ActiveState.DeserializingImportingWorker != null && ActiveState.DeserializingImportingWorker.CancellationPending)
			{
				ProjectLoaded?.Invoke(this, null);
				e.Cancel = true;
				return;
			}

			if (layoutDeserializer != null)
			{
				// Layout and script deserializers receive the whole root and locate their own
				// elements.
				layoutDeserializer(root);
			}
			
			if (ActiveState.DeserializingImportingWorker != null && ActiveState.DeserializingImportingWorker.CancellationPending)
			{
				ProjectLoaded?.Invoke(this, null);
				e.Cancel = true;
				return;
			}
			
			if(scriptDeserializer != null)
			{
				scriptDeserializer(root);
			}
			
			if (ActiveState.DeserializingImportingWorker != null && ActiveState.DeserializingImportingWorker.CancellationPending)
			{
				ProjectLoaded?.Invoke(this, null);
				e.Cancel = true;
				return;
			}
			
			// ProjectLoaded is raised once on every way out of this method, whether the load
			// completed or was cancelled.
			ProjectLoaded?.Invoke(this, null);
		}
		
		/// <summary>
		/// For a normal open, the project name and directory are first taken from the file path, so
		/// every path property points at the opened file. Deserializing is set here and is not
		/// reset in this method; auto-save ticks skip while it is set.
		/// </summary>
		public void LoadFromFile(string filename, Action<XElement, DoWorkEventArgs> dataCenterDeserializer, Action<XElement> t3dOptionsDeserializer, Action<XElement> layoutDeserializer, Action<XElement> scriptDeserializer, DoWorkEventArgs eventArgs)
		{
			try
			{
				if(!ActiveState.Importing)
				{
					ProjectSettings.Instance.ProjectName = Path.GetFileNameWithoutExtension(filename);
					ProjectSettings.Instance.ProjectDirectoryPath = Path.GetDirectoryName(filename);
				
					ActiveState.Deserializing = true;
				}

				// SetLineInfo keeps each element's line position from the file.
				XDocument doc = XDocument.Load(filename, LoadOptions.SetLineInfo);
				LoadFromXDocument(doc, dataCenterDeserializer, t3dOptionsDeserializer, layoutDeserializer, scriptDeserializer, eventArgs);
			}
			catch (XmlException ex)
			{
				// Errors are logged rather than rethrown, so the caller sees a normal return. The
				// detail message is built from the inner exception's text, which is empty when
				// there is none.
				MessageLoggingCenter.Instance.ErrorMessage(string.Format("Error occured while loading project from file: {0}", ex.Message), string.Format("Detailed error while loading project from file: {0}", ex.InnerException?.Message));
			}
			catch (Exception ex)
			{
				MessageLoggingCenter.Instance.ErrorMessage(string.Format("Error occured while loading project from file: {0}", ex.Message), string.Format("Detailed error while loading project from file: {0}", ex.InnerException?.Message));
			}
		}

		public void RestartAutoSave(Action<XmlWriter> dataCenterSerializer, Action<XmlWriter> viewportsSerializer, Action<XmlWriter> t3dOptionsSerializer, Action<XmlWriter> layoutSerializer, Action<XmlWriter> scriptSerializer)
		{
			// Stopping first means only one timer is ever running.
			StopAutoSave();
			StartAutoSave(dataCenterSerializer, viewportsSerializer, t3dOptionsSerializer, layoutSerializer, scriptSerializer);
		}

		public void StartAutoSave(Action<XmlWriter> dataCenterSerializer, Action<XmlWriter> viewportsSerializer, Action<XmlWriter> t3dOptionsSerializer, Action<XmlWriter> layoutSerializer, Action<XmlWriter> scriptSerializer)
		{
			// A total of zero seconds leaves auto-save off. For example, 2 minutes and 30 seconds
			// gives a 150-second interval.
			if(ProjectSettings.Instance.AutoSaveIntervalMinutes > 0 || ProjectSettings.Instance.AutoSaveIntervalSeconds > 0)
			{
				// The order is fixed because SaveAutoSaveSnapshot reads the entries back by index
				// 0 to 4, matching SaveToFile's parameter order.
				Action<XmlWriter>[] serializers = new Action<XmlWriter>[] { dataCenterSerializer, viewportsSerializer, t3dOptionsSerializer, layoutSerializer, scriptSerializer };

				_autoSaveTimer = new DispatcherTimer();
				_autoSaveTimer.Interval = TimeSpan.FromSeconds((ProjectSettings.Instance.AutoSaveIntervalMinutes * 60) + ProjectSettings.Instance.AutoSaveIntervalSeconds);
				_autoSaveTimer.Tick += SaveAutoSaveSnapshot;
				_autoSaveTimer.Tag = serializers;
				_autoSaveTimer.Start();
			}
		}
		
		public void StopAutoSave()
		{
			if(_autoSaveTimer != null)
			{
				_autoSaveTimer.Stop();
				_autoSaveTimer = null;
			}
		}
		
		/// <summary>
		/// Keeps at most AutoSaveSnapshotsCount matching files in the auto-save folder by deleting
		/// the oldest ones by last write time. For example, 7 files and a limit of 5 give 2 to
		/// remove, taken from the front of the oldest-first order. A limit of 0 removes every
		/// matching file.
		/// </summary>
		public void DeleteOldAutoSaveSnapshots()
		{
			//-1 means there's no limit so return
			if(ProjectSettings.Instance.AutoSaveSnapshotsCount < 0)
			{
				return;
			}

			//check if the directory exists and return if there's no files
			if(!Directory.Exists(AutoSaveDirectoryPath))
			{
				return;
			}

            //add only those files that come from PRE (and do not consider other garbage files)
            string[] autoSaveFiles = Directory.GetFiles(AutoSaveDirectoryPath)
                                              .Where(f => Path.GetFileName(f).StartsWith(AutoSaveNameWithoutTime + "_"))
                                              .ToArray();
			var numOfSavedFiles = autoSaveFiles.Length;

			if (numOfSavedFiles <= ProjectSettings.Instance.AutoSaveSnapshotsCount)
			{
				return;		//there are fewer snapshots than the limit so return
			}

			int numOfFilesToRemove = numOfSavedFiles - ProjectSettings.Instance.AutoSaveSnapshotsCount;

			//we need to check the last write time of each file, but path->writetime mappings are not necessarily sorted by path, so let's sort the files by date
			Dictionary<string, DateTime> pathsToDateSorted = new Dictionary<string, DateTime>();
			foreach(var path in autoSaveFiles)
			{
				pathsToDateSorted[path] = File.GetLastWriteTime(path);
			}
			//next we sort the path->date mappings by date

			//now we can remove the oldest paths
			List<string> pathsToDelete = new List<string>();
			int deletedItems = 0;
			// Oldest first. The loop stops as soon as numOfFilesToRemove paths are collected, and
			// that count is at least 1 when this point is reached.
			foreach(var mapping in pathsToDateSorted.OrderBy(p => p.Value))
			{
				pathsToDelete.Add(mapping.Key);
				
				//there's no reason to go through all mappings since we can break as soon as we mark the needed amount to clean up
				deletedItems++;
				if (deletedItems == numOfFilesToRemove)
				{
					break;
				}
			}
			
			//finally delete the marked files
			foreach(var path in pathsToDelete)
			{
				File.Delete(path);
			}
		}

		/// <summary>
		/// Tick handler. It runs on the dispatcher thread of the thread that created the timer.
		/// </summary>
		private void SaveAutoSaveSnapshot(object sender, EventArgs e)
		{
			// Snapshots are skipped while the open project's Auto save is off, or while a project
			// is loading or importing, so a half-built model is never written out.
			if(!ProjectSettings.Instance.AutoSaveEnabled || ActiveState.Deserializing || ActiveState.Importing)
			{
				return;
			}
			
			//save snapshot only if changes occured since the last snapshot
			if (!_isChangedSinceLastAutoSave)
			{
				return;
			}
			
			var serializers = _autoSaveTimer.Tag as Action<XmlWriter>[];

			// The snapshot is written before pruning, so the new file counts toward the snapshot
			// limit.
			SaveToFile(AutoSaveFilePath, serializers[0], serializers[1], serializers[2], serializers[3], serializers[4]);
			DeleteOldAutoSaveSnapshots();

			if(ProjectSettings.Instance.AutoSaveSendReport)
			{
				MessageCenter.Instance.InfoMessage(string.Format("Project has been automatically saved in \"{0}\"", AutoSaveFilePath));
			}
			
			// Cleared only at the end, so a tick that returned early keeps the pending change for
			// the next tick.
			_isChangedSinceLastAutoSave = false;
		}
		#endregion		
	}
}
