/*
 * Connects the toolbar, command line, cursor coordinates, snaps and menu to one window manager,
 * restores the saved window size, position and state, and starts an update check on a background
 * worker. Keyboard input is split across three handlers. PreviewKeyDown only records Ctrl chords.
 * KeyUp runs a recorded chord as a gesture once Ctrl is no longer down, or passes keys to the
 * active interactive command while Ctrl is held. KeyDown handles Escape, Enter, Delete and Ctrl
 * keys for the active interactive command. After loading, scripts and the window manager are
 * initialized, default data is added, and the command-line arguments open a project and then start
 * a single or batch import. On close, post-process and T3d objects are disposed and the window
 * settings are saved.
 */
using AtenaStudio.Common;
using AtenaStudio.Graphics;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.T3d;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using RennoVex;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace AtenaStudio.Preprocessor
{
  public partial class MainWindow : Window
  {
    /// <summary>
    /// Makes a dialog owned by the application's main window and gives it the same icon, so
    /// Application.Current.MainWindow must already be set when this is called.
    /// </summary>
    public static void SetOwnerAndIconOf(Window window)
    {
      window.Owner = Application.Current.MainWindow;
      window.Icon = Application.Current.MainWindow.Icon;
    }

    private PreWindowManager windowManager;
    private CommandLineParameters parameters;

    #region Key Fields
    /// <summary>
    /// Keys pressed while Ctrl is held and no interactive command is active (C is recorded in any
    /// case); they are replayed as one gesture on the first key-up after Ctrl is released, then
    /// cleared. Duplicates are kept, so a repeated key is added again.
    /// </summary>
    private List<Key> savedKeysWhileCtrlDown = new List<Key>();
    /// <summary>
    /// Set when Shift was down together with any recorded key; it is reset together with the key
    /// list.
    /// </summary>
    private bool savedShiftDownWhileCtrlDown = false;
    #endregion

    public MainWindow()
    {
      // Must run first, because the docking manager and the named controls it creates are used in
      // the lines below.
      InitializeComponent();

      //Top panel setup
      var ToolbarsTabData = new ToolbarsTabViewModel();
      ToolbarsTabControl.DataContext = ToolbarsTabData;

      // The window manager receives the same toolbar view model that the tab control is bound to,
      // so both work on one instance.
      this.windowManager = new PreWindowManager(this.dockingManager, ToolbarsTabData);

      this.DataContext = new MainWindowViewModel(this.windowManager);

      DataCenter.Instance.Initialize();

      //Left panel commandline + coordinates
      this.CommandLineName.DataContext = this.windowManager.CommandLineVM;
      this.CursorCoordinatesName.DataContext = this.windowManager.CursorCoordinatesVM;
      this.SnapsName.DataContext = this.windowManager.SnapsVM;
      this.MainMenu.DataContext = this.windowManager.MainMenuVM;

      Layer.IsActiveChanged += Layer_IsActiveChanged;

      this.Loaded += this.MainWindow_Loaded;

      // Closing goes to ExitCommand's handler; OnClosed below runs only if no Closing handler
      // cancels the close.
      this.Closing += ExitCommand.Instance.MainWindow_Closing;
      this.KeyDown += MainWindow_KeyDown;
      // PreviewKeyDown tunnels before KeyDown bubbles, so chords are recorded even when a focused
      // child marks KeyDown as handled.
      this.PreviewKeyDown += MainWindow_PreviewKeyDown;
      this.KeyUp += MainWindow_KeyUp;

      // The icon is derived from the project's analysis type through the converter; the 'as' cast
      // leaves Icon null if the converter returns something other than an ImageSource.
      this.Icon = AnalysisTypeToImageSourceConverter.Instance.Convert(
        ProjectSettings.Instance.AnalysisType,
        typeof(ImageSource),
        null,
        System.Threading.Thread.CurrentThread.CurrentUICulture) as ImageSource;

      this.SnapsToDevicePixels = false; // v tomto případě není třeba, a navíc při zapnuté možnosti blikaly vykreslované plochy

      this.loadAppSettings();

      // The update check runs off the UI thread, so the constructor does not wait for it.
      BackgroundWorker worker = new BackgroundWorker();
      worker.DoWork += (s, e) => PostProcess.RunUpdateCheck(true);
      worker.RunWorkerAsync();
    }

    /// <summary>
    /// Only records keys; nothing is executed here. Example: Ctrl+Shift+S with no interactive
    /// command skips LeftCtrl and LeftShift, adds S and sets the Shift flag; the gesture then runs
    /// in MainWindow_KeyUp.
    /// </summary>
    private void MainWindow_PreviewKeyDown(object sender, KeyEventArgs e)
    {
      //ostatní klávesové zkratky
      if (ControlDown)
      {
        if (ActiveState.ActiveInteractiveCommand == null || e.Key == Key.C)
        {
          // The modifier keys themselves and Key.None are not part of the gesture.
          if (e.Key != Key.None
            && e.Key != Key.LeftCtrl && e.Key != Key.RightCtrl
            && e.Key != Key.LeftShift && e.Key != Key.RightShift
            )
          {
            this.savedKeysWhileCtrlDown.Add(e.Key);
          }

          if (ShiftDown)
          {
            this.savedShiftDownWhileCtrlDown = true;
          }
        }
      }
    }

    private void MainWindow_KeyUp(object sender, KeyEventArgs e)
    {
      // ControlDown reads the keyboard state at the moment of the event, not the modifiers of the
      // key being released.
      if (ControlDown)
      {
        // While Ctrl is held, key-ups go to the interactive command, except C, which stays a
        // gesture key.
        if (ActiveState.ActiveInteractiveCommand != null && e.Key != Key.C)
        {
          ActiveState.ActiveInteractiveCommand.OnKeyUp(e.Key);
          e.Handled = true;
          return;
        }
      }
      else
      {
        if (this.savedKeysWhileCtrlDown.Count > 0)
        {
          // The gesture is built from the saved Shift flag and keys. The key-up is marked handled
          // only when a command matched, but the saved state is cleared in both cases, so a chord
          // that matched nothing does not carry over into the next one.
          var executed = CommandGestures.ExecuteCommand(CommandGestures.SetupGesture(this.savedShiftDownWhileCtrlDown, this.savedKeysWhileCtrlDown));
          this.savedKeysWhileCtrlDown.Clear();
          this.savedShiftDownWhileCtrlDown = false;

          if (executed)
          {
            e.Handled = true;
          }
        }
      }
    }

    private void Layer_IsActiveChanged(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Runs only with an interactive command active. The focused element first gets a LostFocus
    /// event and loses focus, so handlers that react to losing focus run before Apply reads its
    /// input.
    /// </summary>
    private void applyCommand(KeyEventArgs e)
    {
      if (ActiveState.ActiveInteractiveCommand != null)
      {
        // EnterWasPressed is true only for the duration of Apply, so the command can tell that
        // Enter triggered it.
        ActiveState.EnterWasPressed = true;

        if (Keyboard.FocusedElement != null)
        {
          Keyboard.FocusedElement.RaiseEvent(new RoutedEventArgs(LostFocusEvent));
          Keyboard.ClearFocus();
        }

        ActiveState.ActiveInteractiveCommand.Apply();

        ActiveState.EnterWasPressed = false;

        e.Handled = true;
      }
    }

    private void MainWindow_KeyDown(object sender, KeyEventArgs e)
    {
      // Escape is tried in this order: the interactive command, then the view command, then a
      // breakable executing command. If none of them handles it, or the view command was Select,
      // everything is unfocused, unhighlighted and unselected, and the viewports are redrawn.
      if (e.Key == Key.Escape)
      {
        // The highlight flag is cleared on every Escape, even when a command consumes the key.
        ActiveState.DrawHighlightedRBO = false;
        bool returnToSelect = false;
        if (ActiveState.ActiveInteractiveCommand != null)
        {
          ActiveState.ActiveInteractiveCommand.Escape();
          e.Handled = true;
        }
        else if (ActiveState.ActiveViewCommand != null)
        {
          if (ActiveState.ActiveViewCommand is SelectCommand)
          {
            returnToSelect = true;
          }
          ActiveState.ActiveViewCommand.Exit();
          e.Handled = true;
        }
        else if (ActiveState.ExecutingCommand != null)
        {
          // A command that cannot be broken leaves the key unhandled, so Escape falls through to
          // the full reset below.
          if (ActiveState.ExecutingCommand.IsBreakable)
          {
            // CommandBreak is set before Execute(false), so the running command sees the break
            // request.
            ActiveState.CommandBreak = true;
            ActiveState.ExecutingCommand.Execute(false);
            e.Handled = true;
          }
        }

        if (e.Handled == false || returnToSelect)
        {
          DataCenter.Instance.UnfocusAll();
          DataCenter.Instance.UnhighlightAll();
          DataCenter.Instance.UnselectAll();
          // The neutral mode (dynamic rotation), from which View > Rotate enters rotating.
          Scene.ControlMode = SceneControlMode.None;
          SelectionManager.Instance.SetCanChangeSelectionEntityType(true);

          PreWindowManager.Instance.RedrawAllViewports(false, true);
          return;
        }
      }
      else if (e.Key == Key.Return)
      {
        this.applyCommand(e);
        if (e.Handled == false)
        {
          // Enter that no interactive command consumed is offered to the shared-settings commands
          // as a fallback.
          if (PreWindowManager.Instance.FinishSharedSettingsCommands())
          {
            e.Handled = true;
            return;
          }
        }
      }
      else if (e.Key == Key.Delete)
      {
        // Delete always runs the entity delete command, whatever has focus; e.Handled is left as
        // it was.
        EntitiesDeleteCommand.Instance.Execute(true);
        return;
      }
      else if (ControlDown && ActiveState.ActiveInteractiveCommand != null && AltDown == false)
      {
        ActiveState.ActiveInteractiveCommand.OnKeyDown(e.Key);
        e.Handled = true;
      }
    }

    protected override void OnClosed(EventArgs e)
    {
      base.OnClosed(e);
      // call which always called at end
      PreWindowManager.Instance.DisposeAllPostProcessObjects();
      T3dManager.Instance.DisposeAll();

      // save app configuration
      this.saveAppSettings();
    }

    private void MainWindow_Loaded(object sender, RoutedEventArgs e)
    {
      // Scripts and the window manager are initialized only after the window has loaded. Auto-save
      // then receives serializer delegates for data, scenes, T3d options, layout and scripts.
      // Default items are added before NeedToSave is cleared, so they do not count as unsaved
      // changes, and command-line handling comes last.
      ScriptManager.Instance.Initialize();
      PreWindowManager.Instance.Initialize();

      if (ProjectSettings.Instance.AutoSaveEnabled)
      {
        PreProject.Instance.StartAutoSave(DataCenter.Instance.Serialize, PreWindowManager.Instance.SerializeScenes, T3dGlobalOptions.Instance.Serialize, PreWindowManager.Instance.SaveLayout, ScriptManager.Instance.Serialize);
      }

      DataHelper.AddDefaultItemsToDataCenter(true);

      //no need for save when opening
      PreProject.Instance.NeedToSave = false;

      processCommandLineArgs();

      this.Focus();
    }

    private bool checkUnitsBaseSystem(string text)
    {
      // On a missing key, the error lists every available key, one per line, and the caller leaves
      // the setting unchanged.
      if (UnitsConverter.unitsBaseSystems.ContainsKey(text))
      {
        return true;
      }
      else
      {
        string units = ConvertHelper.ToString(UnitsConverter.unitsBaseSystems.Select(u => u.Key).ToArray(), '\n');
        MessageBoxStd.Error($"Units base system \"{text}\" doesn't exist.\n\nAvailable units base systems are:\n{units}");
        return false;
      }
    }

    private bool tryConvert(string text, out AnalysisType analysisType)
    {
      // Text is lowercased before matching, so "Static" and "CCStructuresStatic" both give Static.
      // On failure the out value is Static, but callers ignore it when false is returned.
      switch (text.ToLower())
      {
        case "static":
        case "ccstructuresstatic":
          analysisType = AnalysisType.Static;
          return true;

        case "dynamic":
        case "ccstructuresdynamic":
          analysisType = AnalysisType.Dynamic;
          return true;

        case "creep":
        case "ccstructurescreep":
          analysisType = AnalysisType.Creep;
          return true;
        //transport
        case "transport":
        case "ccstructurestransport":
          analysisType = AnalysisType.Transport;
          return true;

        default:
          analysisType = AnalysisType.Static;
          MessageBoxStd.ShowBox(MessageType.Error, "Unrecognized analysis type", $"Unrecognized analysis type: \"{text}\"", MessageBoxButton.OK);
          return false;
      }
    }

    private bool tryConvert(string text, out SpaceType spaceType)
    {
      // Matching is case-insensitive. On failure the out value falls back to Atena3D after an
      // error box, and the caller discards it.
      switch (text.ToLower())
      {
        case "2d":
          spaceType = SpaceType.Atena2D;
          return true;

        case "3d":
          spaceType = SpaceType.Atena3D;
          return true;

        case "axi":
          spaceType = SpaceType.Axisymmetric;
          return true;

        default:
          spaceType = SpaceType.Atena3D;
          MessageBoxStd.ShowBox(MessageType.Error, "Unrecognized space type", $"Unrecognized space type: \"{text}\"", MessageBoxButton.OK);
          return false;
      }
    }

    /// <summary>
    /// A token starting with '/' is a switch; a token without it is a value for the switch just
    /// before it, or else a .pre project file. Unknown switches still become the current one, so
    /// their values go to the default branch, which only accepts a .pre project file.
    /// </summary>
    private void processCommandLineArgs()
    {
      #region Processing Command Line Arguments
      // args[0] is the program path, so the loop starts at 1.
      string[] args = Environment.GetCommandLineArgs();
      string currentArgument = String.Empty;
      // Flags accumulate, so several switches combine into one value.
      this.parameters = CommandLineParameters.None;
      string importPath = null;
      string projectFilePath = null;
      string importDirPath = null;
      string configFilePath = null;
      AnalysisType? analysisType = null;
      SpaceType? spaceType = null;
      string unitsBaseSystem = null;

      for (int i = 1; i < args.Length; i++)
      {
        string currValue = args[i].ToString();

        // An empty token has no '/' and counts as a value.
        bool isParam = currValue.Length > 0 && currValue[0] == '/';
        if (isParam)
        {
          currentArgument = currValue;
          // Switches are matched case-insensitively. /m, /s, /u and /cad set no flag but still
          // become the current switch, so the next token is parsed as their value. Example: "/m
          // dynamic /s 2d model.pre" gives Dynamic, Atena2D, and then model.pre with the
          // OpenProject flag.
          switch (currentArgument.ToLower())
          {
            case "/execute":
              this.parameters |= CommandLineParameters.ExecuteAfterImport;
              break;
            case "/silent":
              this.parameters |= CommandLineParameters.SilentImport;
              break;
            case "/atena2d":
              this.parameters |= CommandLineParameters.Atena2d;
              break;
            case "/atena3d":
              this.parameters |= CommandLineParameters.Atena3d;
              break;
            case "/atena2dbatch":
              this.parameters |= CommandLineParameters.Atena2dBatch;
              break;
            case "/atena3dbatch":
              this.parameters |= CommandLineParameters.Atena3dBatch;
              break;
            case "/ifc":
              this.parameters |= CommandLineParameters.Ifc;
              break;
            case "/iges":
              this.parameters |= CommandLineParameters.Iges;
              break;
            case "/dxf":
              this.parameters |= CommandLineParameters.Dxf;
              break;
            case "/gidproject":
              this.parameters |= CommandLineParameters.GiDProject;
              break;
            case "/gidfile":
              this.parameters |= CommandLineParameters.GiDFile;
              break;
            case "/gidcondition":
              this.parameters |= CommandLineParameters.GiDCondition;
              break;
            case "/gidbatch":
              this.parameters |= CommandLineParameters.GiDBatch;
              break;
            case "/d":
              this.parameters |= CommandLineParameters.DefaultDirectory;
              break;
            case "/config":
              this.parameters |= CommandLineParameters.ConfigFile;
              break;
            default:
              break;
          }
        }
        else
        {
          switch (currentArgument.ToLower())
          {
            case "/atena2d":
            case "/atena3d":
            case "/gidfile":
            case "/atena2dbatch":
            case "/atena3dbatch":
            case "/gidcondition":
            case "/ifc":
            case "/cad":
            case "/dxf":
            case "/iges":
            case "/gidproject":
            case "/gidbatch":
              // Quotes are stripped. When several import switches each take a value, the last
              // value is the one kept.
              importPath = currValue.Replace("\"", "");
              break;
            case "/d":
              importDirPath = currValue;
              break;
            case "/config":
              configFilePath = currValue;
              break;
            case "/m":
              AnalysisType analysisTypeParsed;
              if (!this.tryConvert(currValue, out analysisTypeParsed))
              {
                // An invalid value leaves analysisType null, so the project setting stays as it
                // was.
                break;
              }
              analysisType = analysisTypeParsed;
              break;
            case "/s":
              SpaceType spaceTypeParsed;
              if (!this.tryConvert(currValue, out spaceTypeParsed))
              {
                break;
              }
              spaceType = spaceTypeParsed;
              break;
            case "/u":
              if (!this.checkUnitsBaseSystem(currValue))
              {
                break;
              }
              unitsBaseSystem = currValue;
              break;
            default:
              // Tokens with no switch before them that do not end in .pre are ignored.
              var fileName = currValue.Trim();
              if (fileName.ToLowerInvariant().EndsWith(".pre"))
              {
                this.parameters |= CommandLineParameters.OpenProject;
                projectFilePath = fileName.Replace("\"", "");
              }
              break;
          }

          // A switch takes one value, so a later token is the project file again.
          currentArgument = String.Empty;
        }
      }
      #endregion

      #region Setup

      // The base directory is the /d value, else the folder of a rooted project path, else the
      // current directory. Relative project and config paths are combined with it. Example: "/d
      // C:\work a.pre" gives C:\work\a.pre.
      if (String.IsNullOrEmpty(importDirPath))
      {
        if (projectFilePath != null && Path.IsPathRooted(projectFilePath))
        {
          importDirPath = Path.GetDirectoryName(projectFilePath);
        }
        else
        {
          importDirPath = Environment.CurrentDirectory;
        }
      }

      if (projectFilePath != null && !Path.IsPathRooted(projectFilePath))
      {
        projectFilePath = Path.Combine(importDirPath, projectFilePath);
      }

      if (!string.IsNullOrEmpty(configFilePath))
      {
        if (!Path.IsPathRooted(configFilePath))
        {
          configFilePath = Path.Combine(importDirPath, configFilePath);
        }

        // A missing config file only shows a message; processing continues.
        if (!File.Exists(configFilePath))
        {
          MessageBoxStd.ShowBox(MessageType.Error, "Configure file doesn't exist", $"Config file path \"{configFilePath}\" doesn't exist.", MessageBoxButton.OK);
        }
        else
        {
          // load settings from config file
          ConfigFileLoadCommand.Instance.Execute(configFilePath);
        }
      }

      // These values are assigned after the config file's load command has run.
      if (analysisType != null)
      {
        ProjectSettings.Instance.AnalysisType = analysisType.Value;
      }
      if (spaceType != null)
      {
        ProjectSettings.Instance.SpaceType = spaceType.Value;
      }
      if (unitsBaseSystem != null)
      {
        ProjectSettings.Instance.UnitsBaseSystem = unitsBaseSystem;
      }

      // The project (the given one, or else the last one when the start mode asks for it) opens
      // before any import, so imported models go into it.
      if (this.parameters.HasFlag(CommandLineParameters.OpenProject))
      {
        ProjectOpenCommand.OpenProject(projectFilePath, true, false);
      }
      else if (UserPreferences.Instance.ApplicationStartMode == ApplicationStartMode.OpenLastProject)
      {
        ProjectOpenRecentCommand.Instance.Execute(null);
      }

      // An import on the command line starts once the project's open has finished, so it goes
      // into the opened project.
      BackgroundWorker opening = ActiveState.DeserializingImportingWorker;
      if (opening != null && opening.IsBusy)
        opening.RunWorkerCompleted += (s, e) => startImport();
      else
        startImport();

      // The silent and execute flags are set on ActiveState before any import call reads them.
      void startImport()
      {
        if (this.parameters.HasFlag(CommandLineParameters.SilentImport))
        {
          ActiveState.ImportSilentMode = true;
        }

        if (this.parameters.HasFlag(CommandLineParameters.ExecuteAfterImport))
        {
          ActiveState.ExecuteAfterImport = true;
        }

        if (importPath != null)
        {
          string importToolName;
          bool batch = false;
          // When several import flags are set, the first one in this order wins; for example,
          // /gidfile together with /atena3d picks GIDfile.
          if (this.parameters.HasFlag(CommandLineParameters.GiDProject))
          {
            importToolName = "GIDproject";
          }
          else if (this.parameters.HasFlag(CommandLineParameters.GiDFile))
          {
            importToolName = "GIDfile";
          }
          else if (this.parameters.HasFlag(CommandLineParameters.GiDCondition))
          {
            importToolName = "GIDcondition";
          }
          else if (this.parameters.HasFlag(CommandLineParameters.Atena2d))
          {
            importToolName = "ATENA 2D";
          }
          else if (this.parameters.HasFlag(CommandLineParameters.Atena3d))
          {
            importToolName = "ATENA 3D";
          }
          else if (this.parameters.HasFlag(CommandLineParameters.Ifc))
          {
            importToolName = "IFC";
          }
          else if (this.parameters.HasFlag(CommandLineParameters.Iges))
          {
            importToolName = "IGES";
          }
          else if (this.parameters.HasFlag(CommandLineParameters.Dxf))
          {
            importToolName = "DXF";
          }
          else if (this.parameters.HasFlag(CommandLineParameters.GiDBatch))
          {
            importToolName = "GIDproject";
            batch = true;
          }
          else if (this.parameters.HasFlag(CommandLineParameters.Atena2dBatch))
          {
            importToolName = "ATENA 2D";
            batch = true;
          }
          else if (this.parameters.HasFlag(CommandLineParameters.Atena3dBatch))
          {
            importToolName = "ATENA 3D";
            batch = true;
          }
          else
          {
            // Reached when importPath came from a switch that sets no import flag, such as /cad.
            throw new NotSupportedException("Unsupported import type.");
          }

          if (!batch)
          {
            if (!File.Exists(importPath))
            {
              MessageBoxStd.ShowBox(MessageType.Error, "File doesn't exist", $"File import path \"{importPath}\" doesn't exist.", MessageBoxButton.OK);
              return;
            }
            else
            {
              // A single import passes the bare file name as its display name and the full path as
              // its source.
              string name = Path.GetFileName(importPath);
              ImportCommand.Instance.Import(importToolName, name, importPath, true);
            }
          }
          else //batch
          {
            if (!Directory.Exists(importPath))
            {
              MessageBoxStd.ShowBox(MessageType.Error, "Directory doesn't exist", $"Directory import path \"{importPath}\" doesn't exist.", MessageBoxButton.OK);
              return;
            }

            var importers = new List<Tuple<Importer, string, string>>();
            bool gidBatchFlag = this.parameters.HasFlag(CommandLineParameters.GiDBatch);
            bool atena2dBatchFlag = this.parameters.HasFlag(CommandLineParameters.Atena2dBatch);
            bool atena3dBatchFlag = this.parameters.HasFlag(CommandLineParameters.Atena3dBatch);

            string batchExt = null;
            if (gidBatchFlag)
            {
              batchExt = ".geo";
            }
            else if (atena2dBatchFlag)
            {
              batchExt = ".cc2";
            }
            else if (atena3dBatchFlag)
            {
              batchExt = ".jalbera";
            }
            else
            {
              throw new NotSupportedException("Unsupported batch import type.");
            }

            // Only subdirectories of importPath are scanned, each one recursively. Example:
            // A\x.geo and A\B\y.geo are picked up, but a file lying directly in importPath is not.
            foreach (var directory in Directory.GetDirectories(importPath))
            {
              DirectoryInfo di = new DirectoryInfo(directory);
              List<string> fileNames = Directory.EnumerateFiles(directory, "*", SearchOption.AllDirectories).Where(s =>
                // including case sensitive extension
                s.EndsWith(batchExt)).ToList();

              ActiveState.BatchImporting = true;
              foreach (var name in fileNames)
              {
                var importer = ImportCommand.Instance.Import(importToolName, name, name, false);
                // A file whose import was refused or ended at once hands back no importer and is left out.
                if (importer != null)
                  importers.Add(new Tuple<Importer, string, string>(importer, name, ImportCommand.Instance.ActiveImportArgument));
              }
            }

            // The runner starts only after every file has been handed to ImportCommand, and
            // receives all the collected importers together with the root directory.
            ImportBatchRunner runner = new ImportBatchRunner(importers, importPath);
            runner.StartRunImporters();
          }
        }
        ActiveState.ImportSilentMode = false;
      }
      #endregion
    }

    private void loadAppSettings()
    {
      // Applied in the constructor before the window is shown, so it opens with the last saved
      // size, position and state.
      this.Width = Properties.Settings.Default.MainWindowWidth;
      this.Height = Properties.Settings.Default.MainWindowHeight;
      this.Left = Properties.Settings.Default.MainWindowPositionLeft;
      this.Top = Properties.Settings.Default.MainWindowPositionTop;
      this.WindowState = Properties.Settings.Default.MainWindowState;
    }

    /// <summary>
    /// Size is kept only when the window is not maximized, so restoring goes back to the last
    /// normal size; a minimized window is saved as normal and keeps the last size and position.
    /// </summary>
    private void saveAppSettings()
    {
      bool minimized = this.WindowState == WindowState.Minimized;
      Properties.Settings.Default.MainWindowState = minimized ? WindowState.Normal : this.WindowState;
      if (!minimized)
      {
        if (this.WindowState != WindowState.Maximized)
        {
          Properties.Settings.Default.MainWindowWidth = this.Width;
          Properties.Settings.Default.MainWindowHeight = this.Height;
        }
        // The position is saved for a maximized window too; only the size is skipped in that case.
        Properties.Settings.Default.MainWindowPositionLeft = this.Left;
        Properties.Settings.Default.MainWindowPositionTop = this.Top;
      }

      // apply all changes
      Properties.Settings.Default.Save();
    }

    /// <summary>
    /// Reads the live keyboard state when called, so it reflects keys held at that moment; either
    /// Ctrl key counts. ShiftDown and AltDown below work the same way.
    /// </summary>
    public static bool ControlDown
    {
      get
      {
        return Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
      }
    }

    public static bool ShiftDown
    {
      get
      {
        return Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
      }
    }

    public static bool AltDown
    {
      get
      {
        return Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt);
      }
    }

    /// <summary>
    /// When the mouse enters the message and command panel, focus moves to the active element
    /// inside the command line's focus scope.
    /// </summary>
    private void MessageCmdPanel_MouseEnter(object sender, MouseEventArgs e)
    {
      AtenaStudio.Preprocessor.Base.EnhancedFocusScope.SetFocusOnActiveElementInScope(this.CommandLineName);
    }
  }
}
