/*
 * Hosts the WPF application's startup, shutdown and global error handling. The constructor fixes
 * the thread culture and hooks both unhandled-exception events before anything else runs. The
 * Startup handler checks the user config and answers /help on a console, shutting down in either
 * case; otherwise it prepares folders, loads preferences and finally picks the UI language from
 * the arguments or the saved preference. The two exception handlers share the alreadyProcessed
 * flag, so an error already shown in the dispatcher dialog is not printed again on the console.
 * Console output, for help and for errors, goes either to the parent process's console or to a
 * newly allocated one rebound through CONOUT$.
 */
using ICSharpCode.AvalonEdit.Highlighting;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.IO;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Helpers;
using System.Windows.Input;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.Data.Storage;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Threading;
using AtenaStudio.Preprocessor.Base;
using Microsoft.Win32;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Common.Helpers;
using AtenaStudio.ObjectModel;
using AtenaStudio.Preprocessor.Data.Templating;
using Microsoft.Win32.SafeHandles;
using AtenaStudio.Localization;

namespace AtenaStudio.Preprocessor
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        #region Constructors

        public App()
        {
            // Fixed to en-US so number and date formatting on this thread does not follow the
            // operating system's regional settings; only the current thread is changed.
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");
            // Both handlers are registered in the constructor, so exceptions raised during startup
            // already reach the dialog and console handlers below.
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            AppFoldersHelper.LoadPython311Library();
        }

        #endregion

        #region Methods

        #region Settings

        /// <summary>
        /// Maps the enum to the three-letter code that both language selectors take, e.g.
        /// LanguageType.Czech gives "CSY"; any value not listed falls back to "ENU".
        /// </summary>
        public static void SetLanguage(LanguageType languageType)
        {
            string code;

            switch (languageType)
            {
                case LanguageType.English:
                    code = "ENU";
                    break;
                case LanguageType.Czech:
                    code = "CSY";
                    break;
                case LanguageType.German:
                    code = "DEU";
                    break;
                default:
                    code = "ENU";
                    break;
            }

            SetLanguage(code);
        }

        /// <summary>
        /// Sets the same code on the application's localization and on the geometry library's own
        /// selector, so both show one language.
        /// </summary>
        public static void SetLanguage(string lngCode)
        {
            Localization.LanguageSelector.SetLanguage(lngCode);
            CALMENO.GeometryLibrary.LanguageSelector.SetLanguage(lngCode);
        }

        #endregion

        #region Console

        #region Imports

        /// <summary>
        /// Passing -1 attaches to the console of the parent process, which is how output reaches
        /// the shell that started the application; it returns false when there is none.
        /// </summary>
        [DllImport("Kernel32.dll")]
        public static extern bool AttachConsole(int processId);

        [DllImport("kernel32.dll")]
        public static extern bool AllocConsole();

        [DllImport("kernel32.dll")]
        public static extern bool FreeConsole();

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr CreateFileW(string lpFileName, uint dwDesiredAccess, uint dwShareMode, IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

        [DllImport("kernel32.dll")]
        static extern IntPtr GetStdHandle(uint nStdHandle);

        [DllImport("kernel32.dll")]
        static extern void SetStdHandle(uint nStdHandle, IntPtr handle);

        #endregion

        /// <summary>
        /// Arguments for CreateFileW: open the already existing console output device for writing
        /// only.
        /// </summary>
        const uint GENERIC_WRITE = 0x40000000;
        const uint FILE_SHARE_WRITE = 0x2;
        const uint OPEN_EXISTING = 0x3;
        const uint FILE_ATTRIBUTE_NORMAL = 0x80;

        /// <summary>
        /// Rebinds Console output and error to the console's output device so that text written
        /// through Console reaches a console created by AllocConsole. AutoFlush makes each write
        /// appear at once; when the device cannot be opened, the writers stay as they were.
        /// </summary>
        private static void InitializeOutStream()
        {
            var fileStream = CreateFileStream("CONOUT$", GENERIC_WRITE, FILE_SHARE_WRITE, FileAccess.Write);

            if (fileStream == null)
                return; // console exists without standard output

            var writer = new StreamWriter(fileStream) { AutoFlush = true };
            Console.SetOut(writer);
            Console.SetError(writer);
        }

        private static FileStream CreateFileStream(string name, uint win32DesiredAccess, uint win32ShareMode,
            FileAccess dotNetFileAccess)
        {
            // The SafeFileHandle owns the raw handle, so disposing the returned stream closes it;
            // an invalid handle yields null instead of an exception, and the caller treats that as
            // no output available.
            var file = new SafeFileHandle(CreateFileW(name, win32DesiredAccess, win32ShareMode, IntPtr.Zero, OPEN_EXISTING, FILE_ATTRIBUTE_NORMAL, IntPtr.Zero), true);

            if (!file.IsInvalid)
                return new FileStream(file, dotNetFileAccess);

            return null;
        }

        private void showAllCommandLineArgs()
        {
            // Reuses the launching shell's console when there is one; otherwise a new console is
            // allocated and Console rebound to it, with UTF-8 so the degree signs in the /u line
            // print.
            bool consoleAttached = AttachConsole(-1);

            if (!consoleAttached)
            {
                AllocConsole();
                InitializeOutStream();
                Console.OutputEncoding = System.Text.Encoding.UTF8;
            }
            else
            {
                // Starts the help text on a fresh line of the shared console.
                Console.WriteLine();
            }

            Console.Write(string.Format(@"%Atena{0}%\AtenaStudio.Preprocessor.exe", "2026"));
            Console.WriteLine(" [/d path] [/m analysis_type] [/s space_type] [project_file]");
            Console.WriteLine("     [/u units_base_system] [/lang language] [/config path] [/softwarerendering] [/help] ");
            Console.WriteLine("     [/atena2d path] [/atena3d path] [/dxf path] [/ifc path] [/iges path] ");
            Console.WriteLine("     [/gidproject path] [/gidfile path] [/gidcondition path] [/execute] [/silent]");
            Console.WriteLine();
            Console.WriteLine("  /d                   Sets a default directory.");
            Console.WriteLine("  /m                   Specifies an analysis type. Available values are: {static, dynamic, transport}");
            Console.WriteLine("  /s                   Specifies a space type. Available values are: {2d, 3d, axi}");
            Console.WriteLine("  project_file         Opens a specified .pre file.");
            Console.WriteLine("  /u                   Specifies an units base system. Available values are:");
            Console.WriteLine("                       {SI_[MN|kN|N]_[m|mm]_[kton|ton|kg|g]_[day|sec]_°C, Imperial_lbf_in_lb_[day|sec]_°F}");
            Console.WriteLine("  /lang                Specifies a language. Available values are: {ENU, DEU, CSY}");
            Console.WriteLine("  /config              Uses a config file. Must be in a following XML format: ");
            Console.WriteLine("                       <ConfigFile>");
            Console.WriteLine("                          <Language Value=\"..\" /> <SpaceType Value=\"..\" />");
            Console.WriteLine("                          <AnalysisType Value=\"..\" /> <UnitsBaseSystem Value=\"..\" />");
            Console.WriteLine("                       <ConfigFile />");
            Console.WriteLine("  /softwarerendering   Uses a software rendering emulator instead of a default hardware rendering.");
            Console.WriteLine("  /help                Shows all available command line arguments.");
            Console.WriteLine("  /atena2d             Imports an ATENA 2D from a file.");
            Console.WriteLine("  /atena3d             Imports an ATENA 3D from a file.");
            Console.WriteLine("  /dxf                 Imports a DXF model from a file.");
            Console.WriteLine("  /ifc                 Imports an IFC model from a file.");
            Console.WriteLine("  /iges                Imports an IGES model from a file.");
            Console.WriteLine("  /gidproject          Imports a complete GiD project from a GiD folder.");
            Console.WriteLine("  /gidfile             Imports only a GiD geometry or problem data or materials from a file.");
            Console.WriteLine("  /gidcondition        Imports a GiD condition with geometry from a file");
            Console.WriteLine("  /execute             Runs a first available task after the import is finished.");
            Console.WriteLine("  /silent              Doesn't show message dialogs during import.");


            // Only a console this method allocated is freed, after the wait on the process
            // returns; an attached parent console is left to the shell.
            if (!consoleAttached)
            {
                System.Diagnostics.Process.GetCurrentProcess().WaitForExit();
                FreeConsole();
            }
        }

        /// <summary>
        /// Order matters here: the user config check and /help both shut down before any folder or
        /// preference is touched, and the software-rendering decision is taken before the
        /// maintenance features and the full preferences are loaded.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            if (!AppHelper.CheckUserConfig(out string error))
            {
                MessageBoxStd.Error(error);

                // Actually it's shut down
                Current.Shutdown();
                return;
            }

            // This match is exact and case-sensitive, unlike the rendering switch below, which is
            // compared in lower case.
            if (Environment.GetCommandLineArgs().Any(c => c == "/help"))
            {
                showAllCommandLineArgs();
                Current.Shutdown();
                return;
            }

            // Stays Success on every path through this method and is stored in ActiveState next to
            // the folder result.
            ActionResult userPreferencesResult = ActionResult.Success;

            var folderResult = AppFoldersHelper.VerifyOrCreateFolders();

            // Runs even when folder verification reported an error; that result is checked only
            // later, for the autosave snapshot.
            AppFoldersHelper.CopyFoldersFromCommonToRoaming();

            // create folders for custom templates
            var folders = TemplatesManager.GetAllSubFolders();
            foreach (var folder in folders)
            {
                // CreateDirectory does nothing for a folder that already exists, so repeating this
                // on each start leaves existing template folders as they are.
                Directory.CreateDirectory(folder);
            }

            //softwaredrawing
            bool useSwRendering = false;
            foreach (var arg in Environment.GetCommandLineArgs())
            {
                if (arg.ToLower() == "/softwarerendering")
                {
                    useSwRendering = true;
                    break;
                }
            }

            // The preference is read on its own through LoadFromFileOnlyIsSoftwareRendering, ahead
            // of the full LoadFromFile below, so the OpenGL library is loaded before the rest of
            // the preferences; either the switch or the saved preference is enough.
            if (useSwRendering || (UserPreferences.Instance.ExistsFile && UserPreferences.Instance.LoadFromFileOnlyIsSoftwareRendering()))
                AppFoldersHelper.LoadOpenGL32Library();

            HaspHelper.LoadMaintenanceFeatures(true);

            if (UserPreferences.Instance.ExistsFile)
                UserPreferences.Instance.LoadFromFile();

            // A missing file is written from the instance's current values, and a loaded file
            // flagged NeedToBeSaved is written back.
            if (!UserPreferences.Instance.ExistsFile || UserPreferences.Instance.NeedToBeSaved)
                UserPreferences.Instance.SaveToFile();

            // The autosave snapshot is looked for only when folder verification did not fail;
            // otherwise AutoSaveSnapshotExists keeps its previous value.
            if (folderResult != ActionResult.Error)
                ActiveState.AutoSaveSnapshotExists = File.Exists(ApplicationSettings.AutoSaveSnapshotFullFileName);
           
            ActiveState.AppFoldersResult = folderResult;
            ActiveState.UserPreferencesResult = userPreferencesResult;

            // Runs last, so a language taken from preferences comes from the file just loaded.
            SetLanguage(e);
        }

        /// <summary>
        /// The first argument that sets a language wins; without one, the saved preference is used.
        /// </summary>
        private void SetLanguage(StartupEventArgs e)
        {
            string lngCode = null;
            if (e.Args.Length > 0)
            {
                string arg;
                for (int i = 0; i < e.Args.Length; i++)
                {
                    // Lower-cased for the prefix comparison, while the extracted code is
                    // upper-cased, so a code typed in any case matches the form the enum mapping
                    // produces, e.g. "deu" becomes "DEU".
                    arg = e.Args[i].ToLower();
                    if (arg.StartsWith(LanguageSelector.ArgumentBase))
                    {
                        // The code is whatever follows the prefix within the same argument.
                        lngCode = arg.Substring(LanguageSelector.ArgumentBase.Length).ToUpper();
                        break;
                    }
                    // "/lang CSY", the form /help prints: the code is the next argument.
                    if (arg == LanguageSelector.ArgumentBase.TrimEnd(':') && i + 1 < e.Args.Length)
                    {
                        lngCode = e.Args[i + 1].ToUpper();
                        break;
                    }
                }
            }
            if (lngCode == null)
                SetLanguage(UserPreferences.Instance.LanguageType);
            else
                SetLanguage(lngCode);
        }

        /// <summary>
        /// The autosave snapshot is removed on a normal exit, and a failed delete is ignored so it
        /// cannot interrupt shutdown. When the application ends without this handler running, the
        /// file remains and the next start reports it through AutoSaveSnapshotExists.
        /// </summary>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            if (File.Exists(ApplicationSettings.AutoSaveSnapshotFullFileName))
            {
                try
                {
                    File.Delete(ApplicationSettings.AutoSaveSnapshotFullFileName);
                }
                catch
                {
                }
            }
        }

        #endregion

        #region FocusHandling

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Move focus to next control when Enter is pressed
            if ((e.Key == Key.Return) && ((sender as TextBox).AcceptsReturn == false))
                MoveToNextUIElement(e);
        }

        /// <summary>
        /// Every key, not only Enter, first tries to move focus; only when focus actually moved is
        /// the checkbox's state inverted, and an indeterminate (null) state stays null.
        /// </summary>
        private void CheckBox_KeyDown(object sender, KeyEventArgs e)
        {
            MoveToNextUIElement(e);
            if (e.Handled == true)
            {
                CheckBox c = (CheckBox)sender;
                c.IsChecked = c.IsChecked != null ? !c.IsChecked : null;
            }
        }

        /// <summary>
        /// Handled is set only when focus moved, so a key with nowhere to go still reaches the
        /// focused control.
        /// </summary>
        private void MoveToNextUIElement(KeyEventArgs e)
        {
            // Creating the traversal request
            TraversalRequest tRequest = new TraversalRequest(FocusNavigationDirection.Next);

            // Gets the element with keyboard focus
            UIElement elementWithFocus = Keyboard.FocusedElement as UIElement;

            // Change keyboard focus
            if (elementWithFocus != null)
            {
                if (elementWithFocus.MoveFocus(tRequest)) e.Handled = true;
            }
        }

        #endregion

        /// <summary>
        /// Returns the application to an empty state: the window layout when loadLayout is set,
        /// then the active state, data, messages and logs, and finally lets pending UI work run
        /// through DoEvents before returning.
        /// </summary>
        public static void Initialize(bool setDefault, bool loadLayout = true)
        {
            if (loadLayout)
                PreWindowManager.Instance.Initialize();

            ActiveState.Initialize();
            DataCenter.Instance.Clear(true, true);
            MessageCenter.Instance.Clear();
            LoggingCenter.Instance.Clear();
            Helpers.EventsHelper.DoEvents();
        }

        #region Exceptions

        /// <summary>
        /// A COMException with this one error code is swallowed without a dialog. Any other
        /// exception shows a Yes/No box: Yes marks it handled and the application goes on, while No
        /// leaves it unhandled so it continues to the AppDomain handler. In both cases
        /// alreadyProcessed is set, so that handler does not print the same error again.
        /// </summary>
        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            if (e.Exception is System.Runtime.InteropServices.COMException comEx && comEx.ErrorCode == unchecked((int)0x800401D0))
            {
                e.Handled = true;
                alreadyProcessed = true;

                return;
            }

            if (MessageBox.Show(e.Exception.GetType().Name + ": \"" + e.Exception.Message + "\"" +
                Environment.NewLine + Environment.NewLine + e.Exception.InnerException +
                Environment.NewLine + Environment.NewLine + "Do you want to try to continue running application?" + Environment.NewLine +
                "(Click Yes for try to recover; Click No for exit application)", "Unhandled exception",
                MessageBoxButton.YesNo, MessageBoxImage.Error, MessageBoxResult.Yes, MessageBoxOptions.DefaultDesktopOnly) == MessageBoxResult.Yes)
                e.Handled = true;

            alreadyProcessed = true;
        }

        /// <summary>
        /// Shared by the two handlers: set by the dispatcher handler, then read and reset by the
        /// AppDomain handler, so that handler skips exactly one exception that was already shown.
        /// </summary>
        private bool alreadyProcessed = false;

        /// <summary>
        /// Reached for exceptions the dispatcher dialog did not keep alive, and for those thrown on
        /// other threads; it writes the error to a console the same way the /help output is
        /// written.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (alreadyProcessed)
            {
                alreadyProcessed = false;
                return;
            }

            // Do not use PreDialog for it!!!

            string errorMsg = string.Empty;

            // An exception gives its type name, message and inner exception; any other thrown
            // object gives its ToString text, or a fixed message when that text is empty or the
            // object is null.
            if (e.ExceptionObject is Exception exception)
            {
                errorMsg = exception.GetType().Name + ": \"" + exception.Message + Environment.NewLine + Environment.NewLine + exception.InnerException;
            }
            else
            {
                string exmsg = e.ExceptionObject != null ? e.ExceptionObject.ToString() : string.Empty;
                errorMsg = string.IsNullOrEmpty(exmsg) ? "Unknown error occured." : "Error: " + exmsg;
            }

            bool consoleAttached = AttachConsole(-1);

            if (!consoleAttached)
            {
                AllocConsole();
                InitializeOutStream();
                Console.OutputEncoding = System.Text.Encoding.UTF8;
            }
            else
            {
                Console.WriteLine();
            }

            Console.WriteLine("Unhandled error occured");
            Console.WriteLine("-------------------------");
            Console.WriteLine(errorMsg);
            
            // As with the help output, only a console allocated here is freed, after the wait
            // returns.
            if (!consoleAttached)
            {
                System.Diagnostics.Process.GetCurrentProcess().WaitForExit();
                FreeConsole();
            }
        }

        #endregion

        #endregion
    }
}
