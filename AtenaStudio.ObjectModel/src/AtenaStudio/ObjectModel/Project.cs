/*
 * Holds one analysis project: its name, module type, directory, input and protocol file names,
 * result files, selections, layers, activities and diagrams. LoadFromFile and SaveToFile read and
 * write all of it as an XML document rooted at a Project element. Property setters and the
 * collection-change handlers set NeedToSave, and a load or save clears it again. The output,
 * message and error protocol files are appended through writers that open on first use and stay
 * open until the file name changes or CloseStreams or Dispose runs. Two static flags shared by
 * every instance decide whether a newly opened writer appends or truncates.
 */
using RennoVex;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.ObjectModel
{
  public class Project : IDisposable
  {
    /// <summary>
    /// Shared by all projects and read only when a protocol writer is opened, so changing it does
    /// not affect writers that are already open.
    /// </summary>
    public static bool OverwriteProtocolFiles { get; set; }
    /// <summary>
    /// While false, writeActivities skips every activity whose CanChange is false, and it omits the
    /// Activities element when no changeable activity exists.
    /// </summary>
    public static readonly bool SaveDefaultActivities = false;

    /// <summary>
    /// Static, so the constructor's reset to false affects every project, not just the new one.
    /// </summary>
    public static bool ExecutionInProcess { get; set; }

    /// <summary>
    /// Creates a new project from the inp file and detects the atenamodule.
    /// The directory of the inp file is set as the default project folder.
    /// </summary>
    /// <param name="inpFile">The inp file.</param>
    /// <returns></returns>
    public static Project CreateFromINP (string inpFile, AtenaModule? module, string defaultDirectory = null)
    {
      // When module is null, the type is read from the MODULE section of the input file. The
      // project directory is the given default only if that directory exists; otherwise it is the
      // input file's folder. The setters used in the initializer leave the new project with
      // NeedToSave true.
      Project result = new Project
      {
        InpFileName = inpFile,
        ProjectType = module ?? GetAtenaModuleFromInp (inpFile),
        Name = Path.GetFileNameWithoutExtension (inpFile),
        ProjectDirectory = (defaultDirectory != null && Directory.Exists (defaultDirectory))?defaultDirectory:Path.GetDirectoryName(inpFile),
      };
      // Must run after Name is set, because protocol names derive from it: an input "beam.inp"
      // gives "beam.out", "beam.msg" and "beam.err".
      result.SetupProtocolFiles();

      return result;
    }

    /// <summary>
    /// The first result file supplies the name, directory and module type. An empty array yields a
    /// bare project with no directory and no protocol files.
    /// </summary>
    public static Project CreateFromResultFiles (string[] resultFiles)
    {
      Project result = new Project ();
      if (resultFiles.Length > 0)
      {
        result.Name = Path.GetFileNameWithoutExtension(resultFiles[0]);
        result.ProjectDirectory = Path.GetDirectoryName(resultFiles[0]);
        // The module is worked out by reading the first result file itself, not from its name.
        result.ProjectType = Analysis.GetAtenaModuleFromString(PostProcess.GetModuleType(resultFiles[0]));
        result.AddResultFileRange(resultFiles);
        result.SetupProtocolFiles();
      }

      return result;
    }

    private static StreamWriter createNewProtocolStreamWriter (string filename)
    {
      // Truth table: Overwrite false gives append; Overwrite true and not in process gives
      // truncate; Overwrite true while in process still appends.
      bool append = OverwriteProtocolFiles == false || ExecutionInProcess == true;
      // AutoFlush pushes every Write to disk at once, so the file content is current even while
      // the writer stays open.
      return new StreamWriter (filename, append, Encoding.UTF8) { AutoFlush = true};
    }

    /// <summary>
    /// Creates the folder under the user's personal documents folder when it is missing, so the
    /// returned path always exists after a successful call.
    /// </summary>
    public static string GetProjectsDefaultLocation ()
    {
      // get Document location for current user
      string defLocation = Environment.GetFolderPath (Environment.SpecialFolder.Personal);
      // touch AtenaStudio location
      defLocation = Path.Combine (defLocation, ATENA_DEFAULT_PROJECTS_DIRECTORY_NAME);
      // touch path
      if (!Directory.Exists (defLocation))
      {
        Directory.CreateDirectory (defLocation);
      }
      return defLocation;
    }

    /// <summary>
    /// Only the first inpfile element is compared, by exact string equality with the stored value,
    /// which SaveToFile may have shortened to a bare file name. It returns false when the root is
    /// not Project or there is no inpfile element. Load errors are not caught here.
    /// </summary>
    public static bool CheckIfProjectFileContainsInputFile(string projectFullPath, string inputFileName)
    {
      XElement root = XDocument.Load(projectFullPath).Element("Project");
      if(root != null)
      {
        foreach (XElement xEl in root.Elements())
        {
          switch (getSafeNameOfXElement(xEl))
          {
            case "inpfile":
              return xEl.Value == inputFileName;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Splits on spaces only, looks for a token equal to TYPE in any letter case that is not the
    /// last token, and converts the next token after trimming double quotes. For `MODULE TYPE
    /// "Statics"` the tokens are MODULE, TYPE and "Statics", giving Statics. Without a match,
    /// module is Statics and the result is false.
    /// </summary>
    private static bool tryToFindModuleType (string line, out AtenaModule module)
    {
      module = AtenaModule.Statics;
      string[] parts = line.Split (new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
      for (int i = 0; i < parts.Length; i++)
      {
        if (parts[i].ToUpper () == "TYPE" && i != parts.Length - 1)
        {
          module = Analysis.GetAtenaModuleFromString (parts[i + 1].Trim ('"'));
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Scans only the head of the file, skipping blank lines and lines that begin with //. The
    /// first significant line must start with MODULE. Following lines indented by a space or tab
    /// belong to the section and are searched for TYPE, and the first unindented line ends the
    /// search. A missing file or no TYPE gives Statics.
    /// </summary>
    public static AtenaModule GetAtenaModuleFromInp (string inpFile)
    {
      AtenaModule module = AtenaModule.Statics;
      if (File.Exists (inpFile))
      {
        using (StreamReader reader = File.OpenText (inpFile))
        {
          bool inModuleSection = false;
          string line;
          while ((line = reader.ReadLine ()) != null)
          {
            if (string.IsNullOrWhiteSpace (line) || line.StartsWith ("//"))
              continue;

            if (inModuleSection)
            {
              // An unindented line means the section is over, so the remaining file is not read.
              if (!line.StartsWith (" ") && !line.StartsWith ("\t"))
                break;
              if (tryToFindModuleType (line, out module))
                return module;
            }

            if (!inModuleSection && line.StartsWith ("MODULE"))
            {
              inModuleSection = true;
              if (tryToFindModuleType (line, out module))
                return module;
            }

            // Any first significant line other than MODULE stops the scan at once, so MODULE has
            // to come first.
            if (!inModuleSection)
              break;
          }
        }
      }
      return module;
    }

    /// <summary>
    /// Every collection gets a handler that marks the project dirty, which is why loaders reset
    /// NeedToSave after filling them.
    /// </summary>
    public Project ()
    {
      resultFiles = new List<string> ();
      diagrams = new ObservableCollection<Diagram> ();
      diagrams.CollectionChanged += (s, e) => NeedToSave = true;
      ActiveProgramMode = ProgramMode.None;
      Activities = new ObservableCollection<Activity> ();
      Activities.CollectionChanged += (s, e) =>
      {
        // Removals and resets carry no NewItems and always mark the project dirty. Additions do so
        // only when an added activity can change, so inserting default activities leaves a clean
        // project clean.
        if (e.NewItems == null || e.NewItems.OfType<Activity> ().Any (a => a.CanChange))
          NeedToSave = true;
      };
      Selections = new ObservableCollection<Selection> ();
      Selections.CollectionChanged += (s, e) => NeedToSave = true;
      Layers = new ObservableCollection<Selection> ();
      Layers.CollectionChanged += (s, e) => NeedToSave = true;
      ExecutionInProcess = false;
    }

    /// <summary>
    /// This setter, like those of ProjectType, InpFileName and Guid, marks the project dirty only
    /// on a real change, so assigning the same value keeps NeedToSave as it was.
    /// </summary>
    public string Name
    {
      get => name;
      set
      {
        if (name != value)
        {
          name = value;
          NeedToSave = true;
        }
      }
    }

    /// <summary>
    /// Set only by LoadFromFile and SaveToFile. The LoadScene and Load*Settings methods re-read
    /// this file from disk.
    /// </summary>
    public string ProjectFilename
    {
      get => projectFilename;
      private set => projectFilename = value;
    }

    /// <summary>
    /// Base folder for relative input, protocol and layout names. It stays null for a project built
    /// with the plain constructor until it is saved.
    /// </summary>
    public string ProjectDirectory
    {
      get => projectDirectory;
      private set => projectDirectory = value;
    }

    public AtenaModule ProjectType
    {
      get => projectType;
      set
      {
        if (projectType != value)
        {
          projectType = value;
          NeedToSave = true;
        }
      }
    }

    public string InpFileName
    {
      get => inpFile;
      set
      {
        if (inpFile != value)
        {
          inpFile = value;
          NeedToSave = true;
        }
      }
    }

    /// <summary>
    /// Closing the open writer before switching names makes the next append open the new file;
    /// without it text would keep going to the old one.
    /// </summary>
    public string OutFileName
    {
      get => outFile;
      set
      {
        if (outFile != value)
        {
          closeOutputStream ();
          outFile = value;
          NeedToSave = true;
        }
      }
    }

    public string LogFileName
    {
      get => logFile;
      set
      {
        if (logFile != value)
        {
          closeMessageStream ();
          logFile = value;
          NeedToSave = true;
        }
      }
    }

    public string ErrFileName
    {
      get => errFile;
      set
      {
        if (errFile != value)
        {
          closeErrorStream ();
          errFile = value;
          NeedToSave = true;
        }
      }
    }

    /// <summary>
    /// A rooted name is returned unchanged, and a relative one is combined with projectDirectory:
    /// directory "/work/p" and "beam.inp" give "/work/p/beam.inp". A relative name needs
    /// projectDirectory to be set, since Path.Combine rejects null.
    /// </summary>
    public string InpFileFullPath
    {
      get
      {
        if (!HasInpFile) return null;
        if (Path.IsPathRooted (inpFile))
          return inpFile;
        return Path.Combine (projectDirectory, inpFile);
      }
    }

    public string OutFileFullPath
    {
      get
      {
        if (!HasOutputFile) return null;
        if (Path.IsPathRooted (outFile))
          return outFile;
        return Path.Combine (projectDirectory, outFile);
      }
    }

    public string LogFileFullPath
    {
      get
      {
        if (!HasMessageFile) return null;
        if (Path.IsPathRooted (logFile))
          return logFile;
        return Path.Combine (projectDirectory, logFile);
      }
    }

    public string ErrFileFullPath
    {
      get
      {
        if (!HasErrorFile) return null;
        if (Path.IsPathRooted (errFile))
          return errFile;
        return Path.Combine (projectDirectory, errFile);
      }
    }

    /// <summary>
    /// Resolved the same way as the other full paths, but from LayoutFileName, which only loading
    /// or saving sets.
    /// </summary>
    public string LayoutFileFullPath
    {
      get
      {
        if (!HasLayoutFile) return null;
        if (Path.IsPathRooted (LayoutFileName))
          return LayoutFileName;
        return Path.Combine (projectDirectory, LayoutFileName);
      }
    }

    /// <summary>
    /// Matched against the GUID stored in result files when the project directory is searched.
    /// Empty means no Guid element is written.
    /// </summary>
    public Guid Guid
    {
      get => guid;
      set
      {
        if (guid != value)
        {
          guid = value;
          NeedToSave = true;
        }
      }
    }

    /// <summary>
    /// Null and empty strings both count as absent. The matching full-path property then returns
    /// null, and the Append and Write methods for that file do nothing.
    /// </summary>
    public bool HasInpFile { get => !string.IsNullOrEmpty (inpFile); }
    public bool HasOutputFile { get => !string.IsNullOrEmpty (outFile); }
    public bool HasMessageFile { get => !string.IsNullOrEmpty (logFile); }
    public bool HasErrorFile { get => !string.IsNullOrEmpty (errFile); }
    public bool HasResultFiles { get => resultFiles != null && resultFiles.Count > 0; }
    public bool HasLayoutFile { get => !string.IsNullOrEmpty (LayoutFileName); }
    public IEnumerable<string> ResultFiles { get => resultFiles; }

    /// <summary>
    /// Null unless the project was loaded from a file that carries a FileVersion attribute.
    /// </summary>
    public Version FileVersion { get; private set; }

    private bool needToSave = false;
    /// <summary>
    /// The event fires only on a transition, so repeated sets to true raise it once.
    /// </summary>
    public bool NeedToSave
    {
      get => needToSave;
      set
      {
        if (needToSave != value)
        {
          needToSave = value;
          if (NeedToSaveChanged != null)
          {
            NeedToSaveChanged (this, EventArgs.Empty);
          }
        }
      }
    }

    public event EventHandler NeedToSaveChanged;

    public ObservableCollection<Selection> Selections { get; private set; }
    public ObservableCollection<Activity> Activities { get; private set; }
    public ObservableCollection<Selection> Layers { get; private set; }

    /// <summary>
    /// Default activities are the ones whose CanChange is false.
    /// </summary>
    public bool HasDefaultActivities
    {
      get
      {
        return Activities.Any (a => !a.CanChange);
      }
    }

    public string LayoutFileName { get; private set; }

    public ProgramMode ActiveProgramMode { get; private set; }
    /// <summary>
    /// Loaded from the ResultFiles element. SaveToFile overwrites it from the current analysis
    /// step, or clears it.
    /// </summary>
    public int? ActiveStepNumber { get; private set; }

    /// <summary>
    /// Each flag turns true when opening its writer throws an IOException and false after a
    /// successful open. It is not changed while a writer is already open.
    /// </summary>
    public bool OutputFileLocked { get; private set; }
    public bool MessageFileLocked { get; private set; }
    public bool ErrorFileLocked { get; private set; }

    /// <summary>
    /// Any failure returns null: bad XML, a missing Project root, a non-numeric attribute, or a
    /// FileVersion newer than CurrentProjectFileVersion. Elements are matched by lowercased name
    /// and unknown ones are ignored. A repeated scalar element overwrites the earlier value, while
    /// repeated list elements append.
    /// </summary>
    public static Project LoadFromFile (string projectFile)
    {
      try
      {
        XElement root = XDocument.Load (projectFile).Element ("Project");
        // The directory is set before parsing so relative result-file names can be combined with
        // it.
        Project result = new Project
        {
          ProjectFilename = projectFile,
          ProjectDirectory = Path.GetDirectoryName(projectFile),
        };

        XAttribute value = null;
        value = root.Attribute ("FileVersion");
        result.FileVersion = null;
        if (value != null)
        {
          result.FileVersion = new Version (value.Value);
          // Example: a file of version 1.1 is newer than 1.0 and is refused with null, while 1.0
          // or a missing attribute loads.
          if (result.FileVersion > CurrentProjectFileVersion)
          {
            return null;
          }
        }

        foreach (XElement xEl in root.Elements())
        {
          switch (getSafeNameOfXElement(xEl))
          {
            case "name":
              result.Name = xEl.Value;
              break;
            case "projecttype":
              // An unparsable type leaves ProjectType at its default value instead of failing the
              // load.
              if (Enum.TryParse<AtenaModule>(xEl.Value, out AtenaModule type))
              {
                result.ProjectType = type;
              }
              break;
            case "guid":
              if (Guid.TryParse (xEl.Value, out Guid guid))
              {
                result.Guid = guid;
              }
              break;
            case "inpfile":
              result.InpFileName = xEl.Value;
              break;
            case "outfile":
              result.OutFileName = xEl.Value;
              break;
            case "logfile":
              result.LogFileName = xEl.Value;
              break;
            case "errfile":
              result.ErrFileName = xEl.Value;
              break;
            case "resultfiles":
              // The int cast throws on a non-numeric value, and the catch below turns that into a
              // null project.
              XAttribute stepNumberXAttr = xEl.Attribute("ActiveStepNumber");
              if (stepNumberXAttr != null)
              {
                result.ActiveStepNumber = (int)stepNumberXAttr;
              }
              foreach (XElement resultFileEl in xEl.Elements("ResultFile"))
              {
                XAttribute filename = resultFileEl.Attribute ("filename");
                if (filename != null && !string.IsNullOrEmpty (filename.Value))
                {
                  // Result files are held as absolute paths in memory even though the file may
                  // store bare names. Input and protocol names are kept as written.
                  var fn = Path.IsPathRooted(filename.Value)?filename.Value: Path.Combine(result.ProjectDirectory, filename.Value);
                  result.resultFiles.Add (fn);
                }
              }
              break;
            case "layoutfile":
              result.LayoutFileName = xEl.Value;
              break;
            case "activeprogrammode":
              if (Enum.TryParse (xEl.Value, out ProgramMode activeProgramMode))
              {
                result.ActiveProgramMode = activeProgramMode;
              }
              break;
            case "selections":
              foreach (XElement xSelection in xEl.Elements("Selection"))
              {
                // Selections without an ID attribute come back null and are dropped.
                Selection selection = ParseSelectionFrom(xSelection);

                if (selection != null)
                  result.Selections.Add(selection);
              }
              break;
            case "activities":
              foreach (XElement xActivity in xEl.Elements("Activity"))
              {
                // Only the link ids are read here. Call LinkActivitiesWithSelectionsAndLayers
                // afterwards to fill each activity's Selections and Layers.
                Activity activity = ParseActivityFrom(xActivity);

                if (activity != null)
                  result.Activities.Add(activity);
              }
              break;
            case "diagrams":
              foreach (XElement xDiagram in xEl.Elements("Diagram"))
              {
                Diagram diagram = new Diagram();
                diagram.DeserializeFrom(xDiagram);
                result.Diagrams.Add(diagram);
              }
              break;
          }
        }

        // The setters and collection handlers above set the flag while loading, so it is cleared
        // to report a freshly loaded project as unchanged.
        result.NeedToSave = false;
        return result;
      }
      catch (XmlException)
      {
        return null;
      }
      catch (Exception)
      {
        return null;
      }
    }

    /// <summary>
    /// Reads the file at ProjectFilename again, so only what was last saved is seen. The first
    /// Scene whose Guid attribute equals the given string is passed to the callback, and nothing
    /// happens when none matches.
    /// </summary>
    public void LoadSceneFromProjectFile (Action<XElement> sceneDeserializer, string sceneWindowGuid)
    {
      if (sceneDeserializer == null) return;

      XElement root = XDocument.Load (projectFilename).Element ("Project");
      XElement elScenes = root.Element ("Scenes");
      if (elScenes == null) return;

      foreach (XElement elScene in elScenes.Elements ("Scene"))
      {
        XAttribute guid = elScene.Attribute ("Guid");
        if (guid != null && guid.Value == sceneWindowGuid)
        {
          sceneDeserializer (elScene);
          return;
        }
      }
    }

    /// <summary>
    /// The project file is loaded even when the callback is null. The ReportSettings element and
    /// the view model go to the callback unchanged.
    /// </summary>
    public void LoadReportSettings(Action<XElement, Object> reportSettingsDeserializer, Object viewModel)
    {
      XElement root = XDocument.Load(projectFilename).Element("Project");
      XElement elReport = root.Element("ReportSettings");
      if (elReport == null) return;

      if (reportSettingsDeserializer != null)
        reportSettingsDeserializer.Invoke(elReport, viewModel);
    }

    /// <summary>
    /// Works like LoadReportSettings, but for the AnimationSettings element.
    /// </summary>
    public void LoadAnimationSettings(Action<XElement, Object> animationSettingsDeserializer, Object viewModel)
    {
      XElement root = XDocument.Load(projectFilename).Element("Project");
      XElement elReport = root.Element("AnimationSettings");
      if (elReport == null) return;

      if (animationSettingsDeserializer != null)
        animationSettingsDeserializer.Invoke(elReport, viewModel);
    }

    /// <summary>
    /// The list holds a marker named "_" with id -4, the matching AtenaStudio selections, markers
    /// "-" (-3) and "__" (-2), then the matching preprocessor selections. A non-empty selection
    /// matches when its element, node or integration-point presence agrees with the request. For a
    /// nodes-only request, a nodes-only selection matches because HasElements equals false.
    /// </summary>
    public ObservableCollection<Selection> GetSelectionsDividedIntoGroups (bool hasNodes, bool hasElements)
    {
      var selections = new ObservableCollection<Selection> ();
      int id = -4;
      selections.Add (new Selection (id++, "_", SelectionOrigins.AtenaStudio));
      var validSelections = Selections.Where (selection => (selection.HasElements || selection.HasNodes || selection.HasElementIps)
                                                           && ((selection.HasElements == hasElements)
                                                               || (selection.HasNodes == hasNodes) || selection.HasElementIps == hasElements));
      foreach (var selection in validSelections.Where (s => s.Origin == SelectionOrigins.AtenaStudio))
        selections.Add (selection);

      selections.Add (new Selection (id++, "-", SelectionOrigins.AtenaStudio));
      selections.Add (new Selection (id++, "__", SelectionOrigins.AtenaStudio));
      foreach (var selection in validSelections.Where (s => s.Origin == SelectionOrigins.AtenaPreprocessor))
        selections.Add (selection);
      return selections;
    }

    /// <summary>
    /// AtenaStudio selections are tried before preprocessor ones, and integration points are
    /// ignored. For a nodes-only request, a selection with both nodes and elements matches through
    /// HasNodes, while an elements-only one does not. It returns an EmptySelection instead of null.
    /// </summary>
    public Selection GetFirstValidSelection (bool hasNodes, bool hasElements)
    {
      if (Selections.FirstOrDefault (s => s.Origin == SelectionOrigins.AtenaStudio
                                          && (s.HasElements || s.HasNodes)
                                          && (s.HasElements == hasElements || s.HasNodes == hasNodes)) is var selection && selection != null)
        return selection;

      if (Selections.FirstOrDefault (s => s.Origin == SelectionOrigins.AtenaPreprocessor
                                          && (s.HasElements || s.HasNodes)
                                          && (s.HasElements == hasElements || s.HasNodes == hasNodes)) is var layer && layer != null)
        return layer;

      return new EmptySelection ();
    }

    /// <summary>
    /// Returns a new collection, so adding or removing in it leaves Layers untouched.
    /// </summary>
    public ObservableCollection<Selection> GetNonEmptyLayers (bool hasNodes, bool hasElements)
    {
      return new ObservableCollection<Selection> (Layers.Where (layer => (layer.HasElements || layer.HasNodes)
                                                                         && ((layer.HasElements == hasElements) || (layer.HasNodes == hasNodes))));
    }

    /// <summary>
    /// Uses the same filter as GetNonEmptyLayers and returns an EmptySelection when nothing
    /// matches.
    /// </summary>
    public Selection GetFirstValidLayer (bool hasNodes, bool hasElements)
    {
      if (Layers.FirstOrDefault (layer => (layer.HasElements || layer.HasNodes)
                                          && ((layer.HasElements == hasElements) || (layer.HasNodes == hasNodes))) is var firstLayer && firstLayer != null)
        return firstLayer;
      return new EmptySelection ();
    }

    /// <summary>
    /// Writes the whole project as indented XML and also updates state as it goes: the file
    /// location, the input name, ActiveStepNumber, LayoutFileName and ActiveProgramMode. The
    /// optional callbacks add their own elements inside the Project root.
    /// </summary>
    public void SaveToFile (string filename, string layoutFileName = null, ProgramMode currentProgramMode = ProgramMode.None,
      Action<XmlWriter> structureWindowsSerializer = null, Action<XmlWriter> viewSerializer = null, Action<XmlWriter> reportSettingsSerializer = null, Action<XmlWriter> animationSettingsSerializer = null)
    {
      XmlWriterSettings settings = new XmlWriterSettings ();
      settings.Indent = true;
      settings.IndentChars = "  ";

      using (XmlWriter writer = XmlWriter.Create (filename, settings))
      {
        // The filename and directory are updated before the input and result files are written, so
        // names are made relative to the new location. A new project has no directory yet: its name stands as given.
        string inpFileFullPath = ProjectDirectory == null ? InpFileName : InpFileFullPath;
        ProjectFilename = filename;
        ProjectDirectory = Path.GetDirectoryName (filename);

        writer.WriteStartDocument ();
        writer.WriteStartElement ("Project");

        // The current version is always stamped, so LoadFromFile accepts what this method writes.
        writer.WriteAttributeString ("FileVersion", CurrentProjectFileVersion.ToString ());
        writer.WriteStartElement ("Name");
        writer.WriteString (Name);
        writer.WriteEndElement ();
        writer.WriteStartElement ("ProjectType");
        writer.WriteString (ProjectType.ToString ());
        writer.WriteEndElement ();

        // With an empty Guid the element is left out, and a reload keeps the Guid empty.
        if (Guid != Guid.Empty)
        {
          writer.WriteStartElement("Guid");
          writer.WriteString(Guid.ToString());
          writer.WriteEndElement();
        }

        if (!string.IsNullOrEmpty (InpFileName))
        {
          // As a result file: the name alone inside the project directory, else the full path.
          InpFileName = Path.GetDirectoryName (inpFileFullPath) == ProjectDirectory ? Path.GetFileName (inpFileFullPath) : inpFileFullPath;
          writer.WriteStartElement ("InpFile");
          writer.WriteString (InpFileName);
          writer.WriteEndElement ();
        }

        // Protocol names are written as stored and are not rewritten against the new directory
        // like the input and result files.
        if (!string.IsNullOrEmpty (OutFileName))
        {
          writer.WriteStartElement ("OutFile");
          writer.WriteString (OutFileName);
          writer.WriteEndElement ();
        }

        if (!string.IsNullOrEmpty (LogFileName))
        {
          writer.WriteStartElement ("LogFile");
          writer.WriteString (LogFileName);
          writer.WriteEndElement ();
        }

        if (!string.IsNullOrEmpty (ErrFileName))
        {
          writer.WriteStartElement ("ErrFile");
          writer.WriteString (ErrFileName);
          writer.WriteEndElement ();
        }

        if (HasResultFiles)
        {
          writer.WriteStartElement ("ResultFiles");
          // The step comes from the shared Analysis.Current. It is recorded only when result files
          // exist; otherwise ActiveStepNumber is cleared.
          if (Analysis.Current != null && Analysis.Current.ActiveStep != null)
          {
            ActiveStepNumber = Analysis.Current.ActiveStep.Number;
            writer.WriteAttributeString ("ActiveStepNumber", ActiveStepNumber.ToString ());
          }
          else
          {
            ActiveStepNumber = null;
          }
          foreach (string resultFile in resultFiles)
          {
            // Directories are compared by exact string: with directory "/work/p", "/work/p/beam.1"
            // is written as "beam.1", while "/other/beam.1" stays whole.
            string filename2 = Path.GetDirectoryName (resultFile) == ProjectDirectory ? Path.GetFileName (resultFile) : resultFile;
            writer.WriteStartElement ("ResultFile");
            writer.WriteAttributeString ("filename", filename2);
            writer.WriteEndElement ();
          }
          writer.WriteEndElement ();
        }

        // Without a layout name no LayoutFile element is written, and LayoutFileName keeps its
        // earlier value.
        if (!string.IsNullOrEmpty (layoutFileName))
        {
          LayoutFileName = layoutFileName;
          writer.WriteStartElement ("LayoutFile");
          writer.WriteString (layoutFileName);
          writer.WriteEndElement ();
        }

        // None is not written, and ActiveProgramMode then keeps its earlier value.
        if (currentProgramMode != ProgramMode.None)
        {
          ActiveProgramMode = currentProgramMode;
          writer.WriteStartElement ("ActiveProgramMode");
          writer.WriteString (currentProgramMode.ToString ());
          writer.WriteEndElement ();
        }

        writeSelections (writer);

        writeActivities (writer);

        if (diagrams != null && diagrams.Count > 0)
        {
          writer.WriteStartElement("Diagrams");
          foreach (var diagram in diagrams)
          {
            diagram.Serialize(writer);
          }
          writer.WriteEndElement();
        }

        // These callbacks run in this fixed order after the diagrams and must close every element
        // they open, because the next call ends the Project root.
        structureWindowsSerializer?.Invoke (writer);
        viewSerializer?.Invoke (writer);
        reportSettingsSerializer?.Invoke(writer);
        animationSettingsSerializer?.Invoke(writer);

        writer.WriteEndElement ();
        writer.WriteEndDocument ();
      }

      // Clears the flag that the InpFileName setter may have raised above. It is reached only if
      // writing did not throw.
      NeedToSave = false;
    }

    /// <summary>
    /// The path is stored as given, with no duplicate check.
    /// </summary>
    public void AddResultFile (string resultFile)
    {
      resultFiles.Add (resultFile);
      NeedToSave = true;
    }

    public void AddResultFileRange (IEnumerable<string> resultFileRange)
    {
      resultFiles.AddRange (resultFileRange);
      NeedToSave = true;
    }

    public void ClearResultFiles ()
    {
      resultFiles.Clear ();
      NeedToSave = true;
    }

    /// <summary>
    /// The passed list itself becomes the project's list, so later changes by the caller show up
    /// here. Null clears the current list instead.
    /// </summary>
    public void SetResultFiles (List<string> newResultFiles)
    {
      if (newResultFiles == null)
      {
        ClearResultFiles ();
        return;
      }
      resultFiles = newResultFiles;
      NeedToSave = true;
    }

    /// <summary>
    /// Does nothing while the GUID is empty. Otherwise it replaces the list and keeps each file in
    /// ProjectDirectory whose extension parses as an integer ("beam.12" yes, "beam.inp" no) and
    /// whose stored GUID equals this project's.
    /// </summary>
    public void FindAllResultFilesInProjectDirectoryWithProjectGuid ()
    {
      if (guid == Guid.Empty)
      {
        return;
      }

      resultFiles = new List<string> ();
      NeedToSave = true;
      foreach (string file in Directory.GetFiles (ProjectDirectory))
      {
        int stepNumber;
        if (int.TryParse (Path.GetExtension (file).TrimStart ('.'), out stepNumber))
        {
          Guid fileGuid = Guid.Empty;
          if (FEModelCache.ReadGuidFromResultFile (file, ref fileGuid))
          {
            if (fileGuid == guid)
            {
              AddResultFile (file);
            }
          }
        }
      }
    }

    /// <summary>
    /// Groups the bare file names of every numeric-extension result file by the GUID read from it.
    /// It changes neither resultFiles nor NeedToSave.
    /// </summary>
    public Dictionary<Guid, List<string>> FindAllResultFilesInProjectDirectory()
    {
      Dictionary<Guid, List<string>> allResultFiles = new Dictionary<Guid, List<string>>();
      foreach (string file in Directory.GetFiles(ProjectDirectory))
      {
        int stepNumber;
        if (int.TryParse(Path.GetExtension(file).TrimStart('.'), out stepNumber))
        {
          Guid fileGuid = Guid.Empty;
          if (FEModelCache.ReadGuidFromResultFile(file, ref fileGuid))
          {
            if (!allResultFiles.ContainsKey(fileGuid))
            {
              allResultFiles[fileGuid] = new List<string>();
            }
            allResultFiles[fileGuid].Add(Path.GetFileName(file));
          }
        }
      }
      return allResultFiles;
    }

    /// <summary>
    /// Falls back to the base "atena" when Name is blank. Each setter closes that file's open
    /// writer if the name changes.
    /// </summary>
    public void SetupProtocolFiles ()
    {
      string filenameBase = string.IsNullOrWhiteSpace (Name) ? "atena" : Name;

      OutFileName = filenameBase + OutputFileExtension;
      LogFileName = filenameBase + MessageFileExtension;
      ErrFileName = filenameBase + ErrorFileExtension;
    }

    /// <summary>
    /// The writer opens on the first call and stays open for later appends. If opening throws an
    /// IOException, the locked flag is set, the exception propagates and the writer stays null, so
    /// the next call tries again. Example: "a\nb" is written as "a", the platform newline, then
    /// "b".
    /// </summary>
    public void AppendTextToOutputFile (string text)
    {
      if (HasOutputFile)
      {
        if (outputStream == null)
        {
          try
          {
            outputStream = createNewProtocolStreamWriter(OutFileFullPath);
            OutputFileLocked = false;
          }
          catch (IOException)
          {
            OutputFileLocked = true;
            throw;
          }
        }
        string txt = text.Replace ("\n", Environment.NewLine);
        outputStream.Write (txt);
      }
    }
    /// <summary>
    /// Closes the append writer first so the file can be replaced whole. The text is written
    /// without newline conversion, and a later append reopens the file in the mode chosen by the
    /// static flags.
    /// </summary>
    public void WriteTextToOutputFile(string text)
    {
      if (HasOutputFile)
      {
        closeOutputStream();
        File.WriteAllText(OutFileFullPath, text);
      }
    }

    /// <summary>
    /// Same open-on-first-use, lock-flag and newline handling as AppendTextToOutputFile, for the
    /// message file.
    /// </summary>
    public void AppendTextToMessageFile (string text)
    {
      if (HasMessageFile)
      {
        if (messageStream == null)
        {
          try
          {
            messageStream = createNewProtocolStreamWriter(LogFileFullPath);
            MessageFileLocked = false;
          }
          catch (IOException)
          {
            MessageFileLocked = true;
            throw;
          }
        }
        string txt = text.Replace ("\n", Environment.NewLine);
        messageStream.Write (txt);
      }
    }

    /// <summary>
    /// Replaces the whole message file after closing its writer, like WriteTextToOutputFile.
    /// </summary>
    public void WriteTextToMessageFile(string text)
    {
      if (HasMessageFile)
      {
        closeMessageStream();
        File.WriteAllText(LogFileFullPath, text);
      }
    }

    /// <summary>
    /// Same open-on-first-use, lock-flag and newline handling as AppendTextToOutputFile, for the
    /// error file.
    /// </summary>
    public void AppendTextToErrorFile (string text)
    {
      if (HasErrorFile)
      {
        if (errorStream == null)
        {
          try
          {
            errorStream = createNewProtocolStreamWriter(ErrFileFullPath);
            ErrorFileLocked = false;
          }
          catch (IOException)
          {
            ErrorFileLocked = true;
            throw;
          }
        }
        string txt = text.Replace ("\n", Environment.NewLine);
        errorStream.Write (txt);
      }
    }

    /// <summary>
    /// Replaces the whole error file after closing its writer.
    /// </summary>
    public void WriteTextToErrorFile(string text)
    {
      if (HasErrorFile)
      {
        closeErrorStream();
        File.WriteAllText(ErrFileFullPath, text);
      }
    }

    /// <summary>
    /// Each close nulls its writer, so calling this more than once does nothing further, and later
    /// appends reopen their files.
    /// </summary>
    public void CloseStreams ()
    {
      closeOutputStream ();
      closeMessageStream ();
      closeErrorStream ();
    }

    /// <summary>
    /// Disposing only closes the protocol writers; collections and file names stay usable.
    /// </summary>
    public void Dispose ()
    {
      CloseStreams ();
    }

    /// <summary>
    /// The defaults end up ahead of any existing activities, in the order given: existing [A] and
    /// defaults [D1, D2] give [D1, D2, A].
    /// </summary>
    public void AddDefaultActivities (IEnumerable<Activity> defaultActivitiesToAdd)
    {
      if (Activities.Count == 0)
      {
        foreach (var activity in defaultActivitiesToAdd)
          Activities.Add (activity);
      }
      else
      {
        int index = 0;
        foreach (var activity in defaultActivitiesToAdd)
          Activities.Insert (index++, activity);
      }
    }

    /// <summary>
    /// Only non-changeable activities titled "[All]", "[1D]", "[2D]" and "[3D]" are touched.
    /// "[All]" gets every group, and each dimension activity gets the groups of its dimension. A
    /// dimension activity with no such groups is removed, which marks the project dirty.
    /// </summary>
    public void UpdateDefaultActivities (IEnumerable<RennoVex.ElementGroup> allElementGroups)
    {
      var all = Activities.FirstOrDefault (a => !a.CanChange && a.Title == "[All]");
      if (all != null)
      {
        all.Groups = allElementGroups.Select (g => new ActivityGroup (g.ID, g.ShowOnlyLines)).ToList ();
      }

      for (var dimension = 1; dimension <= 3; dimension++)
      {
        var activity = Activities.FirstOrDefault (a => !a.CanChange && a.Title == string.Format ("[{0}D]", dimension));
        if (activity != null)
        {
          var groups = allElementGroups.Where (g => g.Dimension == dimension).Select (g => new ActivityGroup (g.ID, g.ShowOnlyLines)).ToList ();
          if (groups.Count > 0)
            activity.Groups = groups;
          else
            Activities.Remove (activity);
        }
      }
    }

    /// <summary>
    /// Only changeable activities are linked. Ids with no matching selection or layer are skipped,
    /// so preprocessor selections (ids from 10001) and layers resolve only once
    /// LoadPreprocessorSelectionsAndLayers has filled them.
    /// </summary>
    public void LinkActivitiesWithSelectionsAndLayers ()
    {
      // link activities with selections and layers
      foreach (var activity in Activities.Where (a => a.CanChange))
      {
        foreach (int id in activity.SelectionLinkIds)
        {
          if (Selections.FirstOrDefault (s => s.ID == id) is Selection selection)
          {
            activity.Selections.Add (selection);
          }
        }
        foreach (int id in activity.LayerLinkIds)
        {
          if (Layers.FirstOrDefault (l => l.ID == id) is Selection selection)
          {
            activity.Layers.Add (selection);
          }
        }
      }
    }

    /// <summary>
    /// Rebuilds every preprocessor selection and every layer from the names the post-processing
    /// core reports for OUTPUT_DATA. Ids start at 10001 and rise in reverse name order, shared by
    /// selections and layers, and grow only for entries actually added. AtenaStudio selections are
    /// kept.
    /// </summary>
    public void LoadPreprocessorSelectionsAndLayers (Func<string, string> stringToNicerStringConvert)
    {
      // Copied to an array first so the collection is not changed while it is being enumerated.
      foreach (var selection in Selections.Where (s => s.Origin == SelectionOrigins.AtenaPreprocessor).ToArray ())
      {
        Selections.Remove (selection);
      }
      Layers.Clear ();

      var selectionNames = PostProcess.GetSelectionNamesFromCore ("OUTPUT_DATA");
      int id = 10001;

      for (int i = selectionNames.Count - 1; i >= 0; i--)
      {
        // The first 14 characters of each reported name are dropped, so a shorter name makes
        // Substring throw.
        string slctName = selectionNames[i].Substring (14);

        bool isNode = slctName.StartsWith ("$N");
        bool isElement = slctName.StartsWith ("$E");
        bool isGroup = isElement && slctName.EndsWith ("_&G");

        if (isNode || isElement || isGroup)
          continue;

        // Values are read using the name before the layer prefix is stripped, and names with no
        // values are skipped.
        var selectionValues = PostProcess.GetSelectionValues (slctName).ToList ();
        if (selectionValues.Count == 0)
          continue;

        string lower = slctName.ToLower ();
        // The prefix is nine characters long, matching the Substring(9) below, and is recognised
        // in any letter case.
        bool isLayer = lower.StartsWith ("_|layer|_");
        if (isLayer)
          slctName = slctName.Substring (9);

        // Layers are always treated as line selections, whatever type the core would report.
        var slctType = isLayer ? SelectionTypes.slcLine : PostProcess.GetSelectionType (slctName);
        string niceSelectionName = stringToNicerStringConvert (slctName);
        var slctn = new Selection (id, niceSelectionName, SelectionOrigins.AtenaPreprocessor);
        switch (slctType)
        {
          case SelectionTypes.slcNodes:
          case SelectionTypes.slcNodesInRegion:
            slctn.SelectedNodes = selectionValues;
            break;
          case SelectionTypes.slcLine:
          case SelectionTypes.slcSurface:
          case SelectionTypes.slcVolume:
            Dictionary<int, List<int>> groupedElementIds = new Dictionary<int, List<int>>();
            // Values come in records of two for lines and three for surfaces and volumes: a group
            // id, then an element id, and any third value is ignored. Line values [5,11,5,12,7,3]
            // give {5:[11,12], 7:[3]}. With seven values and step two, pos runs 0, 2, 4, so the
            // incomplete record at the end is dropped.
            var intStepCount = slctType == SelectionTypes.slcLine ? 2 : 3;
            for (int pos = 0; pos < selectionValues.Count - (intStepCount - 1); pos += intStepCount)
            {
              int groupId = selectionValues[pos];
              int elementId = selectionValues[pos + 1];
              if (!groupedElementIds.ContainsKey(groupId))
              {
                groupedElementIds[groupId] = new List<int>();
              }

              groupedElementIds[groupId].Add(elementId);
            }

            foreach (var selElGrp in groupedElementIds)
              slctn.SelectedElements.Add(selElGrp.Key, selElGrp.Value);
            break;
        }
        // Selections of any other type get neither nodes nor elements but are still added.
        if (isLayer)
          Layers.Add (slctn);
        else
          Selections.Add (slctn);
        id++;
      }
    }

    /// <summary>
    /// Nulling the field after Close lets AppendTextToOutputFile reopen the file, and a second call
    /// does nothing.
    /// </summary>
    private void closeOutputStream ()
    {
      if (outputStream != null)
      {
        outputStream.Close ();
        outputStream = null;
      }
    }

    private void closeMessageStream ()
    {
      if (messageStream != null)
      {
        messageStream.Close ();
        messageStream = null;
      }
    }

    private void closeErrorStream ()
    {
      if (errorStream != null)
      {
        errorStream.Close ();
        errorStream = null;
      }
    }

    /// <summary>
    /// Only AtenaStudio selections are written; preprocessor ones come from the core again through
    /// LoadPreprocessorSelectionsAndLayers. When all selections are preprocessor ones, an empty
    /// Selections element is still written. The Nodes, Elements and ElementIps layout here is the
    /// one ParseSelectionFrom reads back.
    /// </summary>
    private void writeSelections (XmlWriter writer)
    {
      if (Selections == null || Selections.Count == 0) return;
      writer.WriteStartElement ("Selections");

      foreach (var selection in Selections.Where (s => s.Origin == SelectionOrigins.AtenaStudio))
      {
        writer.WriteStartElement ("Selection");
        writer.WriteAttributeString ("ID", selection.ID.ToString ());
        writer.WriteAttributeString ("Name", selection.Name);

        if (selection.HasNodes)
        {
          writer.WriteStartElement ("Nodes");
          writer.WriteString (convertIntListToCSV (selection.SelectedNodes));
          writer.WriteEndElement ();
        }

        if (selection.HasElements)
        {
          writer.WriteStartElement ("Elements");
          foreach (int elementGroupID in selection.SelectedElements.Keys)
          {
            writer.WriteStartElement ("Group");
            writer.WriteAttributeString ("ID", elementGroupID.ToString ());
            writer.WriteString (convertIntListToCSV (selection.SelectedElements[elementGroupID]));
            writer.WriteEndElement ();
          }
          writer.WriteEndElement ();
        }
        if (selection.HasElementIps)
        {
          writer.WriteStartElement ("ElementIps");
          foreach (int elementGroupID in selection.SelectedElementIps.Keys)
          {
            writer.WriteStartElement ("Group");
            writer.WriteAttributeString ("ID", elementGroupID.ToString ());
            foreach (int id in selection.SelectedElementIps[elementGroupID].Keys)
            {
              writer.WriteStartElement("Element");
              writer.WriteAttributeString ("ID", id.ToString ());
              writer.WriteString (convertIntListToCSV (selection.SelectedElementIps[elementGroupID][id]));
              writer.WriteEndElement ();
            }
            writer.WriteEndElement ();
          }
          writer.WriteEndElement ();
        }

        writer.WriteEndElement ();
      }

      writer.WriteEndElement ();
    }

    /// <summary>
    /// Each written activity records its title, its canChange value, group ids with their line
    /// flag, and only the ids of linked selections and layers, which ParseActivityFrom reads as
    /// link ids.
    /// </summary>
    private void writeActivities (XmlWriter writer)
    {
      if (Activities == null || Activities.Count == 0) return;
      if (SaveDefaultActivities == false && !Activities.Any (a => a.CanChange)) return;
      writer.WriteStartElement ("Activities");

      foreach (var activity in Activities)
      {
        if (SaveDefaultActivities || activity.CanChange)
        {
          writer.WriteStartElement ("Activity");

          writer.WriteAttributeString ("Title", activity.Title);
          writer.WriteAttributeString ("canChange", activity.CanChange.ToString ());

          if (activity.Groups.Count > 0)
          {
            foreach (var group in activity.Groups)
            {
              writer.WriteStartElement ("Group");
              writer.WriteAttributeString ("ID", group.Id.ToString ());
              writer.WriteAttributeString ("ShowOnlyLines", group.ShowOnlyLines.ToString ());
              writer.WriteEndElement ();
            }
          }

          if (activity.Selections.Count > 0)
          {
            foreach (var selection in activity.Selections)
            {
              writer.WriteStartElement ("Selection");
              writer.WriteAttributeString ("ID", selection.ID.ToString ());
              writer.WriteEndElement ();
            }
          }

          if (activity.Layers.Count > 0)
          {
            foreach (var layer in activity.Layers)
            {
              writer.WriteStartElement ("Layer");
              writer.WriteAttributeString ("ID", layer.ID.ToString ());
              writer.WriteEndElement ();
            }
          }

          writer.WriteEndElement ();
        }
      }

      writer.WriteEndElement ();
    }

    /// <summary>
    /// Returns null when the ID attribute is missing. The origin is always AtenaStudio, unknown
    /// children are ignored, and repeated groups or elements merge into one list. A non-numeric ID
    /// makes the int cast throw.
    /// </summary>
    public static Selection ParseSelectionFrom (XElement selectionElement)
    {
      XAttribute value = null;

      value = selectionElement.Attribute ("ID");
      if (value == null) return null;

      Selection selection = new Selection ((int)value, SelectionOrigins.AtenaStudio);

      value = selectionElement.Attribute ("Name");
      if (value != null)
        selection.Name = value.Value;

      foreach (XElement xEl in selectionElement.Elements ())
      {
        switch (getSafeNameOfXElement (xEl))
        {
          case "nodes":
            // Unparsable entries are dropped: "1, 2,x,3" gives [1,2,3].
            var nodes = convertCSVToIntList (xEl.Value);
            selection.SelectedNodes.AddRange (nodes);
            break;
          case "elements":
            foreach (var xGroup in xEl.Elements ("Group"))
            {
              value = xGroup.Attribute ("ID");
              if (value != null)
              {
                int groupID = (int)value;
                List<int> elements;
                if (!selection.SelectedElements.TryGetValue (groupID, out elements))
                  elements = selection.SelectedElements[groupID] = new List<int> ();
                elements.AddRange (convertCSVToIntList (xGroup.Value));
              }
            }
            break;
          case "elementips":
            foreach (var xGroup in xEl.Elements("Group"))
            {
              value = xGroup.Attribute("ID");
              if (value != null)
              {
                int groupID = (int)value;
                if (!selection.SelectedElementIps.ContainsKey(groupID))
                  selection.SelectedElementIps[groupID] = new Dictionary<int, List<int>>();
                foreach (var xElement in xGroup.Elements("Element"))
                {
                  value = xElement.Attribute("ID");
                  if (value != null)
                  {
                    int id = (int)value;
                    if (!selection.SelectedElementIps[groupID].ContainsKey(id))
                      selection.SelectedElementIps[groupID][id] = new List<int>();

                    selection.SelectedElementIps[groupID][id].AddRange(convertCSVToIntList(xElement.Value));
                  }
                }
              }
            }
            break;
        }
      }

      return selection;
    }

    /// <summary>
    /// canChange defaults to true and ShowOnlyLines to false when missing, and groups without an ID
    /// are skipped. All lists are cleared first so only the file's content remains, and selection
    /// and layer references stay as ids until they are linked.
    /// </summary>
    public static Activity ParseActivityFrom (XElement activityElement)
    {
      XAttribute value = null;

      value = activityElement.Attribute ("canChange");
      bool canChange = true;
      if (value != null)
        canChange = (bool)value;

      Activity activity = new Activity (canChange);

      value = activityElement.Attribute ("Title");
      if (value != null)
        activity.Title = value.Value;

      activity.Groups.Clear ();
      foreach (var xGroup in activityElement.Elements ("Group"))
      {
        bool showOnlyLinesBool = false;

        value = xGroup.Attribute ("ShowOnlyLines");
        if (value != null)
          showOnlyLinesBool = (bool)value;

        value = xGroup.Attribute ("ID");
        if (value != null)
        {
          int id = (int)value;
          activity.Groups.Add (new ActivityGroup (id, showOnlyLinesBool));
        }
      }

      activity.Selections.Clear ();
      activity.SelectionLinkIds.Clear ();
      foreach (var xGroup in activityElement.Elements ("Selection"))
      {
        value = xGroup.Attribute ("ID");
        if (value != null)
        {
          int id = (int)value;
          activity.SelectionLinkIds.Add (id);
        }
      }

      activity.Layers.Clear ();
      activity.LayerLinkIds.Clear ();
      foreach (var xLayer in activityElement.Elements ("Layer"))
      {
        value = xLayer.Attribute ("ID");
        if (value != null)
        {
          int id = (int)value;
          activity.LayerLinkIds.Add (id);
        }
      }

      return activity;
    }

    /// <summary>
    /// Trimming and lowercasing make the element names match case-insensitively: "InpFile" becomes
    /// "inpfile". A namespaced name keeps its braces and then matches nothing.
    /// </summary>
    private static string getSafeNameOfXElement (XElement element)
    {
      return getSafeName (element.Name.ToString ());
    }

    private static string getSafeName (string name)
    {
      return name.Trim ().ToLowerInvariant ();
    }

    /// <summary>
    /// Example: [3,7,9] gives "3,7,9", and a null or empty list gives an empty string.
    /// </summary>
    private static string convertIntListToCSV (List<int> list)
    {
      if (list == null || list.Count == 0)
        return string.Empty;

      StringBuilder sb = new StringBuilder ();
      sb.Append (list[0]);
      for (int i = 1; i < list.Count; i++)
      {
        sb.Append (',');
        sb.Append (list[i]);
      }
      return sb.ToString ();
    }

    private static List<int> convertCSVToIntList (string csv)
    {
      // Commas, spaces and tabs all separate values, and empty pieces are discarded.
      string[] parts = csv.Split (new char[] { ',', ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
      List<int> result = new List<int> ();
      int number;
      foreach (string part in parts)
      {
        if (int.TryParse (part, out number))
          result.Add (number);
      }
      return result;
    }

    public static readonly string ProjectFileExtension = ".ccs";
    public static readonly string InputFileExtension = ".inp";
    public static readonly string OutputFileExtension = ".out";
    public static readonly string MessageFileExtension = ".msg";
    public static readonly string ErrorFileExtension = ".err";
    public static readonly string LayoutFileExtension = ".layout";
    public static readonly string ColorScaleFileExtension = ".acs";  // Atena Color Scale file
    /// <summary>
    /// Unlike the other extensions here, this value has no leading dot.
    /// </summary>
    public static readonly string Printer3dFileExtension =  "stl";
    public static readonly string ATENA_DEFAULT_PROJECTS_DIRECTORY_NAME = "AtenaProjects";
    public static readonly string ATENA_DEFAULT_VIEW_TEMPLATES_DIRECTORY_NAME = "ViewTemplates";

    /// <summary>
    /// Written into every saved file; LoadFromFile refuses files with a higher version.
    /// </summary>
    public static readonly Version CurrentProjectFileVersion = new Version ("1.0");

    private AtenaModule projectType;
    private string name;
    private string projectFilename;  // project file (absolute path)
    private string projectDirectory;
    private string inpFile;    // relative the ProjectDirectory
    private string outFile;    // relative the ProjectDirectory
    private string logFile;    // relative the ProjectDirectory
    private string errFile;    // relative the ProjectDirectory
    private Guid guid;
    /// <summary>
    /// After loading it holds absolute paths. SetResultFiles and
    /// FindAllResultFilesInProjectDirectoryWithProjectGuid replace the list object itself.
    /// </summary>
    private List<string> resultFiles;

    /// <summary>
    /// These writers open on the first append and close when their file name changes or
    /// CloseStreams runs.
    /// </summary>
    private StreamWriter outputStream = null;
    private StreamWriter messageStream = null;
    private StreamWriter errorStream = null;

    private ObservableCollection<Diagram> diagrams;
    /// <summary>
    /// Has no setter, and adding or removing diagrams marks the project dirty through the
    /// constructor's handler.
    /// </summary>
    public ObservableCollection<Diagram> Diagrams { get { return diagrams; } }
  }
}
