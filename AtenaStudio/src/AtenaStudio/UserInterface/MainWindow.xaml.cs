/*
 * Sets up the main window around a docking window manager, a tool bar tray and a view model, then
 * parses the command line into the parameters field once the manager reports Loaded, and opens,
 * creates or runs a project from it. Other code reads those flags and the thread count through the
 * static Parameters and NumberOfThreads properties, which go through App.Current.MainWindow. Turbo
 * mode shrinks the window to its remaining content and later restores the saved height. A drop of
 * an .inp file, a project file or a set of numbered result files is handed to the manager. Closing
 * asks to save, offers to interrupt a running analysis, and then disposes the analysis and the
 * manager and saves the window placement.
 */
using AvalonDock;
using RennoVex;
using AtenaStudio.ObjectModel;
using AtenaStudio.Utils;
using AtenaStudio.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shell;
using ICSharpCode.AvalonEdit;
using AtenaStudio.UserInterface;

namespace AtenaStudio.UserInterface
{
	public partial class MainWindow : Window
	{
		/// <summary>
		/// Created in the constructor and disposed in OnClosed; most handlers here check it for
		/// null first.
		/// </summary>
		WindowManager windowManager;

		/// <summary>
		/// Set only by processCommandLineArgs. Until the manager's Loaded event has run, it holds
		/// the enum's default value.
		/// </summary>
		CommandLineParameters parameters;
		/// <summary>
		/// Holds the value given after /threads. It is 0 when the switch is missing, has no valid
		/// value, or is given 0.
		/// </summary>
		int numberOfThreads;

		/// <summary>
		/// These two let collapseWindow and restoreWindowSize each act once per turbo toggle.
		/// savedHeight holds the height from before the collapse.
		/// </summary>
		bool windowIsCollapsed;
		double savedHeight;

		public MainWindow()
		{
			InitializeComponent();

			ImageSource icon = new BitmapImage(new Uri("pack://application:,,,/Resources/AtenaStudio.ico"));

			App.Current.MainWindow.Icon = icon;

			// The manager wraps the docking manager declared in XAML, so it can only be built
			// after InitializeComponent.
			windowManager = new WindowManager(dockingManager);
			AvalonDock.ThemeFactory.ChangeColors(Color.FromArgb(255, 48, 48, 48));
			MainWindowViewModel viewModel = new MainWindowViewModel(this, windowManager);
			this.DataContext = viewModel;

			// The tool bar tray's own buttons do what the view model's commands of the same kind do.
			toolBarTray.NewStructureCommand += (s, e) => windowManager.AddNewStructureWindow(null);
			toolBarTray.NewDiagramCommand += (s, e) => windowManager.AddNewDiagramWindow(DocumentWindows.GeneralDiagram, true);
			toolBarTray.PropertiesCommand += (s, e) => windowManager.OpenPropertiesDialog();
			toolBarTray.FindCommand += (s, e) => windowManager.InputWindow?.Find_Click(null, null);
			// The tool bar layout follows whichever document becomes active.
			windowManager.PropertyChanged += (s, e) =>
				{
					if (e.PropertyName == "ActiveDocument")
					{
						updateToolBarTray();
					}
				};

			// Command-line handling is deferred to the manager's Loaded event instead of running
			// inside this constructor.
			windowManager.Loaded += (s, e) =>
				{
					processCommandLineArgs();
				};
			// In batch mode the window closes itself when the analysis ends. OnClosing skips the
			// save prompts for BatchExecute, so nothing blocks this close.
			windowManager.AnalysisTerminated += (s, e) =>
			{
				if (Parameters.Has(CommandLineParameters.BatchExecute))
				{
					Close();
				}
			};

			// A true flag collapses the window and a false flag restores it. Both calls return
			// early if the window is already in that state.
			windowManager.TurboModeChanged += (setFlag) =>
				{
					if (setFlag)
					{
						collapseWindow();
					}
					else
					{
						restoreWindowSize();
					}
				};

			loadAppSettings();

			this.AllowDrop = true;

			// The update check runs on a background worker, so the constructor does not wait for
			// it. Its outcome is not observed here.
			var bg = new BackgroundWorker();

			bg.DoWork += (s, e) =>
				{
					RennoVex.PostProcess.RunUpdateCheck(true);
				};

			bg.RunWorkerAsync();
		}

		/// <summary>
		/// Enables the tool bar of the active document's kind; document names start with their
		/// DocumentWindows member ("Structure_<guid>").
		/// </summary>
		private void updateToolBarTray()
		{
			AvalonDock.ManagedContent document = windowManager.ActiveDocument;
			DocumentWindows documentType;

			// For example, a document named "Structure_1a2b" gives "Structure". A null Name makes
			// the ?. chain give null, TryParse then fails, and the tray is reset.
			if (document != null && Enum.TryParse(document.Name?.Split('_')[0], out documentType))
			{
				toolBarTray.SetLayoutForActiveDocument(documentType, document);
			}
			else
			{
				toolBarTray.ResetLayout();
			}
		}

		#region Command line parameters

		/// <summary>
		/// Works in two passes per argument. A slash argument sets a flag and is remembered in
		/// currentArg. The next plain argument is read as that switch's value by the second switch,
		/// and then currentArg is cleared. For example, "/inp beam.inp" sets OpenInputFile and
		/// inputFile = beam.inp, while a bare "beam.inp" sets OpenProjectOrOpenInputFile instead.
		/// </summary>
		private void processCommandLineArgs()
		{
			string[] arguments = Environment.GetCommandLineArgs();
			string currentArg = string.Empty;

			parameters = CommandLineParameters.None;

			string projectFile = null;
			string inputFile = null;
			AtenaStudio.ObjectModel.AtenaModule? module = null;
			string defaultDirectory = null;

			// Index 0 holds the program path, so parsing starts at 1.
			for (int i=1; i<arguments.Length; i++)
			{
				string argument = arguments[i].ToString();

				if (argument.Length > 0 && argument[0] == '/')
				{
					currentArg = argument;

					// Switch names are compared in lower case, so "/INP" and "/inp" are the same.
					switch(currentArg.ToLower())
					{
						case "/inp":
							parameters |= CommandLineParameters.OpenInputFile;
							continue;
						case "/catch_fp_instructs":
							parameters |= CommandLineParameters.CatchFPInstructs;
							continue;
						case "/o":
							parameters |= CommandLineParameters.Overwrite;
							continue;
                        case "/demo-mode":
                        case "/demo_mode":
                            parameters |= CommandLineParameters.DemoMode;
                            continue;
                        case "/silent":
							parameters |= CommandLineParameters.Silent;
							continue;
						case "/batch_execute":
							parameters |= CommandLineParameters.BatchExecute;
							continue;
						case "/execute":
							parameters |= CommandLineParameters.Execute;
							continue;
						case "/turbo":
							parameters |= CommandLineParameters.TurboMode;
							continue;
						case "/m":
							parameters |= CommandLineParameters.Module;
							continue;
						case "/d":
							parameters |= CommandLineParameters.DefaultDirectory;
							continue;
						case "/preprocessor":
							parameters |= CommandLineParameters.GotoPreprocessor;
							continue;
						case "/runtime":
							parameters |= CommandLineParameters.GotoRuntime;
							continue;
						case "/postprocessor":
							parameters |= CommandLineParameters.GotoPostprocessor;
							continue;
						// /threads consumes its own value. "/threads 4" sets numberOfThreads to 4
						// and MultiThread, and i++ skips the 4. "/threads 0" consumes the 0 but
						// sets no flag. An unparsable value is not skipped, so it is then read as
						// a plain argument.
						case "/threads":
							if (i + 1 >= arguments.Length)
							{
								continue;
							}
							int num_processors = 0;
							numberOfThreads = 0;
							if(!int.TryParse(arguments[i + 1].ToString(), out num_processors))
							{
								WindowManager.ReportMessage("Can't parse command parameter: /threads " + arguments[i + 1],
									"Wrong command line parameter", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);

								continue;
							}
							i++;
							numberOfThreads = num_processors;
							if(numberOfThreads == 0)
							{
								continue;
							}
							parameters |= CommandLineParameters.MultiThread;
							continue;
						default:
							// Older switches such as "/num_threads=4" or "/num_unused_threads=2"
							// only produce a hint naming "/threads 4" or "/threads -2". No flag is
							// set.
							if (currentArg.StartsWith("/num_threads") || currentArg.StartsWith("/num_unused_threads"))
							{
								string val = string.Empty;
								if (currentArg.StartsWith("/num_threads="))
									val = currentArg.Replace("/num_threads=", "");
								if (currentArg.StartsWith("/num_unused_threads="))
								{
									val = currentArg.Replace("/num_unused_threads=", "");
									val = "-" + val;
								}

								WindowManager.ReportMessage("Can't recognize command line switch: " + currentArg + "\n\nYou can use /threads " + val + " instead.",
									"Wrong command line parameter", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);

								continue;
							}
							else
							{
								WindowManager.ReportMessage("Can't recognize command line switch: " + currentArg,
								"Wrong command line parameter", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
							}

							continue;
					}
				}

				// Only /inp, /m and /d take a value. After any other switch, such as /o, a
				// following file name falls to the default branch and is treated like a bare file.
				switch (currentArg.ToLower())
				{
					case "/inp":
						inputFile = argument;
						break;
					case "/m":
						module = Analysis.GetAtenaModuleFromString(argument);
						break;
					case "/d":
						defaultDirectory = argument;
						break;
					default:
						// Each extension is checked on its own. A later file of the same kind
						// replaces an earlier one.
						if (argument.Trim().ToLowerInvariant().EndsWith(".inp"))
						{
							parameters |= CommandLineParameters.OpenProjectOrOpenInputFile;
							inputFile = argument;
						}
						if (argument.Trim().ToLowerInvariant().EndsWith(".ccs"))
						{
							parameters |= CommandLineParameters.OpenProject;
							projectFile = argument;
						}
						break;
				}

				// uvek se resetuje prazan string posle svakog prolaska kroz switch
				currentArg = string.Empty;
			}

			// iznad direktorijuma poziva se menja kada se radi nad inp fajlom koji je van direktorijuma
			// gde se nalazi app
			if (string.IsNullOrEmpty(defaultDirectory))
			{
				// An explicit /d wins. Otherwise the folder of a rooted input file is used, then
				// the folder of a rooted project file, and finally the current directory.
				if (inputFile != null && Path.IsPathRooted(inputFile))
				{
					defaultDirectory = Path.GetDirectoryName(inputFile);
				}
				else if (projectFile != null && Path.IsPathRooted(projectFile))
				{
					defaultDirectory = Path.GetDirectoryName(projectFile);
				}
				else
				{
					defaultDirectory = Environment.CurrentDirectory;
				}
			}

			// Relative file names are resolved against the chosen default directory.
			if (projectFile != null && !Path.IsPathRooted(projectFile))
			{
				projectFile = Path.Combine(defaultDirectory, projectFile);
			}

			if (inputFile != null && !Path.IsPathRooted(inputFile))
			{
				inputFile = Path.Combine(defaultDirectory, inputFile);
			}

			// obradi zahtev

			AtenaStudio.ObjectModel.Project.OverwriteProtocolFiles = parameters.HasFlag(CommandLineParameters.Overwrite);

			// Only one of the three open modes runs, in this order of precedence: OpenProject,
			// then OpenInputFile, then OpenProjectOrOpenInputFile. The Goto switches apply only to
			// a project opened this way, and Preprocessor wins over Runtime, which wins over
			// Postprocessor.
			if (parameters.HasFlag(CommandLineParameters.OpenProject))
			{
				// if 'run' parameter is not included then execute analysis is automaticaly suppressed
				windowManager.OpenProject(projectFile, false ,false, module);

                if (parameters.HasFlag(CommandLineParameters.GotoPreprocessor))
                {
                    windowManager.ProgramMode = AtenaStudio.ObjectModel.ProgramMode.Preprocessor;
                }
                else if (parameters.HasFlag(CommandLineParameters.GotoRuntime))
                {
                    windowManager.ProgramMode = AtenaStudio.ObjectModel.ProgramMode.Runtime;
                }
                else if (parameters.HasFlag(CommandLineParameters.GotoPostprocessor))
                {
                    windowManager.ProgramMode = AtenaStudio.ObjectModel.ProgramMode.Postprocessor;
                }
			}
			else if (parameters.HasFlag(CommandLineParameters.OpenInputFile))
			{
				// The project is looked for next to the input file when its path is rooted, and
				// otherwise in the default directory.
				string directory = defaultDirectory;

				if (Path.IsPathRooted(inputFile))
				{
					directory = Path.GetDirectoryName(inputFile);
				}

				string projectFileForInputFile;

				// Ima vec napravljen projekat i zapravo treba otvoriti 
				if (checkIfDirectoryContainsProject(directory, inputFile, out projectFileForInputFile))
				{
					// The project is opened with execute set if /batch_execute or /execute was
					// given. The execute flags are also checked again after all three branches.
					bool execute = parameters.HasAny(CommandLineParameters.BatchExecute | CommandLineParameters.Execute);

					windowManager.OpenProject(projectFileForInputFile, false, execute, module);
				}
				// Ne postoji kreiran projekat vec se prave i otvara iz inp fajla
				else
				{
					windowManager.CreateProjectFromInpFile(inputFile, module, defaultDirectory);
				}
			}
			// treba od inp fajla da se napravi i odradi projekat ili otvori postojeci
			else if (parameters.HasFlag(CommandLineParameters.OpenProjectOrOpenInputFile))
			{
				// Unlike the /inp branch, this one looks for every project file in the folder that
				// refers to the input file, not only one with the same base name.
				string directory = defaultDirectory;

				if (Path.IsPathRooted(inputFile))
				{
					directory = Path.GetDirectoryName(inputFile);
				}

				List<FileInfo> projectFileInfos = new List<FileInfo>();

				// u slucaju da u okviru direktorijuma postoji vise projektnih fajlova, da li treba otvoriti prvi
				// koji naidje ili se popuniti da se otvori project expolorer i rucno nadje projekat za inp fajl,
				// prvi nain je selektovan u parameters.HasFlag(CommandLineParameters.Silent)

				// postoji folder i postojei su projektni fajlovi
				if (findProjectsContainingInputFile(directory, inputFile, out projectFileInfos))
				{
					// In silent mode no dialog is shown. The project whose base name matches the
					// input file is opened, and otherwise a new project is created. Without silent
					// mode, the manager is given the candidate list to offer.
					if (parameters.HasFlag(CommandLineParameters.Silent))
					{
						string projectFileToOpen;

						// postoji vec dati projekat koji je vezan za dati inp fajl
						if (findProjectFileAccordingInputFile(inputFile, projectFileInfos, out projectFileToOpen))
						{
							bool execute = parameters.HasAny(CommandLineParameters.BatchExecute | CommandLineParameters.Execute);

							windowManager.OpenProject(projectFileToOpen, false, execute, module);
						}
						// ne postojei odgovarajui projekat za duati inp fajl
						else
						{
							windowManager.CreateProjectFromInpFile(inputFile, module, defaultDirectory);
						}
					}
					else
					{
						// popunjava se prozor za otvaranje projekta pod folderom
						windowManager.CreateProjectOrOpenProject(inputFile, projectFileInfos, module, defaultDirectory);
					}
				}
				// da se napravi novi projekat
				else
				{
					windowManager.CreateProjectFromInpFile(inputFile, module, defaultDirectory);
				}
			}

			// Execution and turbo mode are applied after the open or create calls above, so they
			// act on whatever project those calls left open.
			if (parameters.HasAny(CommandLineParameters.BatchExecute | CommandLineParameters.Execute))
			{
				windowManager.StartPauseResumeAnalysis();
			}
			if (parameters.HasFlag(CommandLineParameters.TurboMode))
			{
				windowManager.SetTurboMode(true);
			}
		}

		/// <summary>
		/// Compares names with their last four characters removed, which assumes a dot and
		/// three-letter extension. For example, "beam.inp" and "beam.ccs" both give "beam" and
		/// match. The first match in list order wins, and projectFullName stays empty when nothing
		/// matches.
		/// </summary>
		private static bool findProjectFileAccordingInputFile(string inputFile, List<FileInfo> projectFileInfos, out string projectFullName)
		{
			var fi = new FileInfo(inputFile);
			string fileName = fi.Name.Remove(fi.Name.Length - 4);

			projectFullName = string.Empty;

			for (int i = 0; i < projectFileInfos.Count; i++)
			{
				string projFileName = projectFileInfos[i].Name.Remove(projectFileInfos[i].Name.Length - 4);

				if (fileName == projFileName)
				{
					projectFullName = projectFileInfos[i].FullName;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Only checks that a file exists with the input file's base name and the project
		/// extension. It does not look inside the file, unlike findProjectsContainingInputFile.
		/// </summary>
		private static bool checkIfDirectoryContainsProject(string directory, string inputFile, out string projectFile)
		{
			if (!Directory.Exists(directory))
			{
				projectFile = null;
				return false;
			}
			projectFile = Path.Combine(directory, Path.GetFileNameWithoutExtension(inputFile) + Project.ProjectFileExtension);

			return File.Exists(projectFile);
		}

		/// <summary>
		/// Lists the *.ccs files and keeps those whose content refers to the input file's name
		/// without its folder. The out list is null when the folder or the .ccs files are missing.
		/// It is empty when no file refers to the input.
		/// </summary>
		private static bool findProjectsContainingInputFile(string directory, string inputFile, out List<FileInfo> projectFiles)
		{
			// proveri da li folder postoji
			if (!Directory.Exists(directory))
			{
				projectFiles = null;
				return false;
			}

			DirectoryInfo di = new DirectoryInfo(directory);

			FileInfo[] files = di.GetFiles("*.ccs");

			// NE postoje projektni fajlovi u okviru foldera
			if (files.Length == 0)
			{
				projectFiles = null;
				return false;
			}

			projectFiles = new List<FileInfo>();

			// namesti listu projektnih fajlova koji se odnosi na dati inp fajl
			foreach (var file in files)
			{
				if (Project.CheckIfProjectFileContainsInputFile(file.FullName, Path.GetFileName(inputFile)))
				{
					projectFiles.Add(file);
				}
			}

			// postoje vec kreirani projekti koji su kreirani za dati inp fajl
			return projectFiles.Count > 0;
		}

		#endregion

		#region Turbo mode window size

		/// <summary>
		/// Hides the docking area and the tool bar and lets the window size to the rest. The height
		/// is saved before SizeToContent changes it. Setting MinHeight and MaxHeight to the same
		/// value stops vertical resizing while collapsed.
		/// </summary>
		void collapseWindow()
		{
			if (windowIsCollapsed)
			{
				return;
			}

			this.dockingManager.Visibility = Visibility.Collapsed;
			this.toolbarPanel.Visibility = Visibility.Collapsed;
			this.savedHeight = this.Height;

			this.SizeToContent = SizeToContent.Height;

			this.MinHeight = this.MaxHeight = this.Height;

			windowIsCollapsed = true;
		}

		/// <summary>
		/// The height limits are lifted before savedHeight is assigned, so the restored height is
		/// not clamped to the collapsed value. Switching a maximized window to Normal and back
		/// makes it take the maximized size again.
		/// </summary>
		void restoreWindowSize()
		{
			if (!windowIsCollapsed)
			{
				return;
			}

			this.MinHeight = 0.0;
			this.MaxHeight = double.PositiveInfinity;

			this.dockingManager.Visibility = Visibility.Visible;
			this.toolbarPanel.Visibility = Visibility.Visible;

			this.SizeToContent = SizeToContent.Manual;
			this.Height = savedHeight;

			if (this.WindowState == System.Windows.WindowState.Maximized)
			{
				this.WindowState = System.Windows.WindowState.Normal;
				this.WindowState = System.Windows.WindowState.Maximized;
			}

			windowIsCollapsed = false;
		}

		#endregion

		#region Drag 'n Drop

		private enum DropType
		{
			None = 0,
			INP = 1,
			ProjectFile = 2,
			ResultFiles = 3,
		}

		/// <summary>
		/// A single existing file ending in .inp or the project extension is accepted as that type.
		/// Anything else, including a single file with another extension, is accepted only if every
		/// file exists and its extension without the dot parses as an integer, such as "run.001"
		/// and "run.002". One "run.txt" rejects the whole drop. data is null when the drag data is
		/// not a DataObject.
		/// </summary>
		private bool allowedToDrop(DataObject data, out DropType dropType, out string[] dropFiles)
		{
			dropType = DropType.None;
			dropFiles = null;
	

			if (data == null)
				return false;
			if (!data.ContainsFileDropList())
				return false;

			bool retval = false;
			StringCollection files = data.GetFileDropList();

			if (files.Count > 0)
			{
				if (files.Count == 1)
				{
					string singleFile = files[0];
					
					if (File.Exists(singleFile))
					{
						string extension = Path.GetExtension(singleFile).ToLower();

						if (extension == ".inp")
						{
							dropType = DropType.INP;
							dropFiles = new string[1] { files[0] };
							return true;
						}
						if (extension == Project.ProjectFileExtension)
						{
							dropType = DropType.ProjectFile;
							dropFiles = new string[1] { files[0] };
							return true;
						}
					}
				}

				bool allExists = true;

				foreach (string file in files)
				{
					int outInt;

					if (!File.Exists(file) || !int.TryParse(Path.GetExtension(file).TrimStart(new char[] { '.' }), out outInt))
					{
						allExists = false;
						break;
					}
				}

				if (allExists)
				{
					retval = true;
					dropType = DropType.ResultFiles;
					dropFiles = new string[files.Count];
					files.CopyTo(dropFiles, 0);
				}
			}

			return retval;
		}
		#endregion

		/// <summary>
		/// These read the live keyboard state, so either the left or the right key counts.
		/// </summary>
		public static bool ControlDown
		{
			get { return Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl); }
		}

		public static bool ShiftDown
		{
			get { return Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift); }
		}

		public static bool AltDown
		{
			get { return Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt); }
		}

		/// <summary>
		/// Gives a dialog the main window as owner and copies the main window's icon.
		/// </summary>
		public static void SetOwnerAndIconOf(Window window)
		{
			window.Owner = App.Current.MainWindow;
			window.Icon = App.Current.MainWindow.Icon;
		}

		/*Public properties*/
		public static CommandLineParameters Parameters
		{
			// Returns the default value when the application's main window is not this type, for
			// example before it has been assigned.
			get
			{
				if (!(App.Current.MainWindow is MainWindow))
				{
					return CommandLineParameters.None;
				}

				return (App.Current.MainWindow as MainWindow).parameters;
			}
		}

		public static int NumberOfThreads
		{
			get
			{
				if (!(App.Current.MainWindow is MainWindow))
				{
					return 0;
				}

				return (App.Current.MainWindow as MainWindow).numberOfThreads;
			}
		}

		
		/* Overrides*/
		private static bool onActivatedInProcess = false;

		/// <summary>
		/// Each activation lets the input window check whether its file changed outside the
		/// program. The static flag keeps a nested activation during that check from starting
		/// another check.
		/// </summary>
		protected override void OnActivated(EventArgs e)
		{
			if (!onActivatedInProcess && windowManager != null && windowManager.InputWindow != null)
			{
				onActivatedInProcess = true;
				windowManager.InputWindow.CheckWhetherFileWasModified();
			}

			onActivatedInProcess = false;

			base.OnActivated(e);
		}


		/// <summary>
		/// Ctrl+W with neither Shift nor Alt closes the active document. Base handling runs first.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);

			if (e.Key == Key.W && ControlDown && !ShiftDown && !AltDown)
			{
				if (windowManager != null)
				{
					AvalonDock.ManagedContent doc = windowManager.ActiveDocument;

					if (doc != null)
					{
						doc.Close();
					}
				}
			}
		}

		/// <summary>
		/// Both branches mark the event handled, so the effect chosen here is the one the drag
		/// source sees.
		/// </summary>
		protected override void OnDragOver(DragEventArgs e)
		{
			base.OnDragOver(e);

			var data = e.Data as DataObject;
			DropType dropType;
			string[] dropFiles;

			if (allowedToDrop(data, out dropType, out dropFiles))
			{
				e.Effects = DragDropEffects.Copy;
				e.Handled = true;
			}
			else
			{
				e.Effects = DragDropEffects.None;
				e.Handled = true;
			}
		}

		/// <summary>
		/// allowedToDrop is run again because the drop can differ from the last drag-over. The work
		/// is queued on the dispatcher, so OnDrop returns before any project is opened or created.
		/// </summary>
		protected override void OnDrop(DragEventArgs e)
		{
			DropType dropType;
			string[] dropFiles;

			base.OnDrop(e);

			var data = e.Data as DataObject;

			if (allowedToDrop(data, out dropType, out dropFiles))
			{
				Action action = () =>
				{
					switch (dropType)
					{
						case DropType.INP:
							{
								windowManager.CreateProjectFromInpFile(dropFiles[0], null, null);
								break;
							}
						case DropType.ProjectFile:
							{
								windowManager.OpenProject(dropFiles[0], false, false, null);
								break;
							}
						case DropType.ResultFiles:
							{
								windowManager.CreateProjectFromResultFiles(dropFiles);
								break;
							}
					}
				};

				this.Dispatcher.BeginInvoke(action);
			}
		}

		/// <summary>
		/// Save prompts are skipped in batch mode. Yes saves and closes, No closes without saving,
		/// and Cancel keeps the window open. The running-analysis check runs only when nothing has
		/// cancelled the close yet.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);

			if (windowManager != null && !parameters.HasFlag(CommandLineParameters.BatchExecute))
			{
				if (windowManager.CurrentProject != null && windowManager.CurrentProject.NeedToSave)
				{
					var response = WindowManager.ReportMessage(Environment.NewLine + "Do you want to save current project?", "Save changes in project", MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.OK);
					if (response == MessageBoxResult.Yes)
					{
						windowManager.SaveProject();
					}
					if (response == MessageBoxResult.Cancel)
					{
						e.Cancel = true;
					}
				}

				else if (windowManager.InputWindow != null && windowManager.InputWindow.TextChanged)
				{
					if (!windowManager.InputWindow.AskToSave())
					{
						e.Cancel = true;
					}
				}
			}

			Analysis analysis = Analysis.Current;

			if (!e.Cancel && analysis != null)
			{
				// For a running or paused analysis, No keeps the window open. Yes requests an
				// internal stop and shows a modal progress window.
				if (analysis.ExecutionState == RennoVex.ExecutionState.Running ||
					analysis.ExecutionState == RennoVex.ExecutionState.Paused)
				{
					if (RennoVex.Execution.Current != null)
					{
						if (MessageBoxResult.Yes == WindowManager.ReportMessage("Can not quit now. Analysis in progress." + Environment.NewLine + Environment.NewLine + "Do you want to interrupt analysis?", "Analysis is running!",
							MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.Yes))
						{
							// The report window closes when the analysis finishes, fails or is
							// interrupted. Its Cancel button stops the analysis immediately and
							// keeps the application open, and its Quit button kills the process.
							var reportWindow = new ProgressReportWindow(true, true, "Interrupting analysis");

							EventHandler onCancelHandler = (s, ea) =>
							{
								RennoVex.Execution.Current.Stop(RennoVex.StopExecutionMethod.Immediately);
								e.Cancel = true;
								reportWindow.Close();
							};

							EventHandler onQuitHandler = (s, ea) =>
							{
								Process.GetCurrentProcess().Kill();
							};

							Action closeAction = () =>
							{
								reportWindow.Close();
							};

							reportWindow.CancelPressed += onCancelHandler;
							reportWindow.QuitPressed += onQuitHandler;

							analysis.Finished += closeAction;
							analysis.FinishedThroughError += closeAction;
							analysis.InterruptedByUser += closeAction;

							// ShowDialog blocks this handler until one of the handlers above
							// closes the report window. The handlers are detached afterwards, so
							// they cannot fire on a later run.
							RennoVex.Execution.Current.Resume();
							RennoVex.Execution.Current.Stop(RennoVex.StopExecutionMethod.InternalInterruption);
							reportWindow.ShowDialog();

							reportWindow.CancelPressed -= onCancelHandler;
							reportWindow.QuitPressed -= onQuitHandler;

							analysis.Finished -= closeAction;
							analysis.FinishedThroughError -= closeAction;
							analysis.InterruptedByUser -= closeAction;
						}
						else
						{
							e.Cancel = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// The analysis is disposed before the manager, and the window settings are saved last.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);

			if (Analysis.Current != null)
			{
				Analysis.Current.Dispose();
			}

			windowManager.Dispose();

			saveAppSettings();
		}

		/* Private methods */
		private void loadAppSettings()
		{
			this.Width = Properties.Settings.Default.MainWindowWidth;
			this.Height = Properties.Settings.Default.MainWindowHeight;

			this.Left = Properties.Settings.Default.MainWindowPositionLeft;
			this.Top = Properties.Settings.Default.MainWindowPositionTop;

			this.WindowState = Properties.Settings.Default.MainWindowState;
		}

		/// <summary>
		/// A minimized window is stored as Normal, and its RestoreBounds are saved instead of its
		/// current size and position. A maximized window saves its position but keeps the last
		/// stored width and height, so un-maximizing on the next start gives the earlier size.
		/// </summary>
		private void saveAppSettings()
		{
			bool minimized = this.WindowState == WindowState.Minimized;
			Rect bounds = this.RestoreBounds;

			Properties.Settings.Default.MainWindowState = minimized ? WindowState.Normal : this.WindowState;

			if (minimized && !bounds.IsEmpty)
			{
				Properties.Settings.Default.MainWindowWidth = bounds.Width;
				Properties.Settings.Default.MainWindowHeight = bounds.Height;
				Properties.Settings.Default.MainWindowPositionLeft = bounds.Left;
				Properties.Settings.Default.MainWindowPositionTop = bounds.Top;
			}
			else if (!minimized)
			{
				if (this.WindowState != WindowState.Maximized)
				{
					Properties.Settings.Default.MainWindowWidth = this.Width;
					Properties.Settings.Default.MainWindowHeight = this.Height;
				}

				Properties.Settings.Default.MainWindowPositionLeft = this.Left;
				Properties.Settings.Default.MainWindowPositionTop = this.Top;
			}

			AtenaStudio.Properties.Settings.Default.Save();
		}
	}
}
