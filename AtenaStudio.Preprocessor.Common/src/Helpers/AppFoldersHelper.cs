/*
 * Builds the file-system locations the preprocessor uses and performs the folder and
 * native-library chores around them. These locations are the executable's own folder, per-machine,
 * roaming and local data folders, and folders resolved above the executable inside the source
 * tree. Paths are composed by plain string concatenation from a few static roots, so each piece's
 * leading or trailing backslash matters. VerifyOrCreateFolders makes the roaming folders exist,
 * CopyFoldersFromCommonToRoaming fills them from bundled subfolders through CopyAll, and the two
 * loaders bring in native DLLs shipped beside the executable, closing the main window when loading
 * fails.
 */
using AtenaStudio.ObjectModel;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Helpers;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Helpers
{
    /// <summary>
    /// All members are static. The roots are read once at type initialization, while the path
    /// properties rebuild their strings from those roots on each access.
    /// </summary>
    public static class AppFoldersHelper
    {
        /// <summary>
        /// GetFolderPath returns roots without a trailing separator, which is why the sub-paths
        /// below begin with a backslash.
        /// </summary>
        private static string AllUsersFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        private static string UserRoamingFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        private static string UserLocalFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        /// <summary>
        /// Expands to \&lt;CompanyRootFolderName&gt;\&lt;AtenaStudioFolderName&gt;. Appended to a
        /// root such as C:\ProgramData, it gives
        /// C:\ProgramData\&lt;CompanyRootFolderName&gt;\&lt;AtenaStudioFolderName&gt;.
        /// </summary>
        private static string StudioSubPath = @"\" + ApplicationSettings.CompanyRootFolderName + @"\" + ApplicationSettings.AtenaStudioFolderName;
        /// <summary>
        /// The roaming preprocessor folder property appends a fixed suffix to this sub-path while
        /// the common and local ones do not, so the three preprocessor folders differ in name as
        /// well as root.
        /// </summary>
        private static string PreprocessorSubPath = StudioSubPath + @"\" + ApplicationSettings.PreprocessorFolderName;
        private static string PostprocessorSubPath = StudioSubPath + @"\Postprocessor";

        #region application folder

        /// <summary>
        /// Cache for ApplicationPath. The flag, not a null check, marks whether it has been filled.
        /// </summary>
        private static string _applicationPath;
        private static bool _initializedApplicationPath = false;
        private static string ApplicationPath
        {
            get
            {
                if (!_initializedApplicationPath)
                {
                    string path = AppContext.BaseDirectory;
                    // A trailing backslash is guaranteed so that callers can append file names
                    // directly, as the DLL path properties do with ApplicationFolder plus a bare
                    // file name.
                    if (!path.EndsWith(@"\"))
                    {
                        path += @"\";
                    }
                    _applicationPath = path;
                    _initializedApplicationPath = true;
                }
                return _applicationPath;
            }
        }

        #endregion application folder

        #region preprocessor paths: common / app

        /// <summary>
        /// Because ApplicationPath ends with a backslash, the first GetDirectoryName only drops
        /// that separator and the next four each remove one folder, so C:\a\b\c\d\e\f\ becomes
        /// C:\a\b. The script, example-model and IGES example folder properties are built on this
        /// result and point into project folders beneath it.
        /// </summary>
        private static string PreprocessorSolutionPath = Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(ApplicationPath)))));

        #endregion preprocessor paths: common / app

        #region application

        /// <summary>
        /// Default layout path.
        /// </summary>
        /// <returns></returns>
        public static string DefaultLayoutPath => PreprocessorLayoutsRoamingFolder
                                                              + ApplicationSettings.DefaultLayoutFileName;

        /// <summary>
        /// Application folder.
        /// </summary>
        /// <returns></returns>
        public static string ApplicationFolder => ApplicationPath;

        /// <summary>
        /// OpenGL emulator DLL path.
        /// </summary>
        /// <returns></returns>
        public static string OpenGLEmulatorDllPath => ApplicationFolder + @"OpenGLEmulator\opengl32.dll";

        /// <summary>
        /// Import IGES DLL path.
        /// </summary>
        /// <returns></returns>
        public static string ImportIgesDllPath => ApplicationFolder + @"AtenaStudio.Preprocessor.Iges.dll";

        /// <summary>
        /// Imports the DXF DLL path.
        /// </summary>
        public static string ImportDxfDllPath => ApplicationFolder + @"AtenaStudio.Preprocessor.Dxf.dll";

        /// <summary>
        /// Imports the Atena Engineering DLL path.
        /// </summary>
        public static string ImportAtenaEngineeringDllPath => ApplicationFolder + @"AtenaStudio.Preprocessor.AtenaEngineering.dll";

        /// <summary>
        /// Imports the IFC DLL path.
        /// </summary>
        public static string ImportIfcDllPath => ApplicationFolder + @"AtenaStudio.Preprocessor.Ifc.dll";

        /// <summary>
        /// Import GID DLL path.
        /// </summary>
        /// <returns></returns>
        public static string ImportGidDllPath => ApplicationFolder + @"AtenaStudio.Preprocessor.Gid.dll";

        /// <summary>
        /// Imports the gcode DLL path.
        /// </summary>
        public static string ImportGCodeDllPath => ApplicationFolder + @"AtenaStudio.Preprocessor.GCode.dll";

        /// <summary>
        /// Gets the name of the preprocessor common DLL.
        /// </summary>
        public static string PreCommonDllName => "AtenaStudio.Preprocessor.Common.dll";

        /// <summary>
        /// Gets the preprocessor common DLL path.
        /// </summary>
        public static string PreCommonDllPath => ApplicationFolder + PreCommonDllName;

        #endregion application

        #region studio folders: common / roaming / local

        /// <summary>
        /// Studio common data folder.
        /// </summary>
        public static string StudioCommonDataFolder => AllUsersFolder + StudioSubPath;

        /// <summary>
        /// Studio roaming data folder.
        /// </summary>
        public static string StudioRoamingDataFolder => UserRoamingFolder + StudioSubPath;

        /// <summary>
        /// Studio local data folder.
        /// </summary>
        public static string StudioLocalDataFolder => UserLocalFolder + StudioSubPath;

        #endregion studio folders: common / roaming / local

        #region preprocessor folders: common / roaming / local

        /// <summary>
        /// Preprocessor common data folder.
        /// </summary>
        public static string PreprocessorCommonDataFolder => AllUsersFolder + PreprocessorSubPath;

        /// <summary>
        /// Postprocessor common data folder.
        /// </summary>
        public static string PostprocessorCommonDataFolder => AllUsersFolder + PostprocessorSubPath;

        /// <summary>
        /// Preprocessor roaming data folder.
        /// </summary>
        public static string PreprocessorRoamingDataFolder => UserRoamingFolder + PreprocessorSubPath + "_2026";

        /// <summary>
        /// Postprocessor roaming data folder.
        /// </summary>
        public static string PostprocessorRoamingDataFolder => UserRoamingFolder + PostprocessorSubPath;

        /// <summary>
        /// Preprocessor roaming my projects data folder.
        /// </summary>
        public static string PreprocessorMyProjectsRoamingDataFolder => PreprocessorRoamingDataFolder + @"\MyProjects";

        /// <summary>
        /// Preprocessor local data folder.
        /// </summary>
        public static string PreprocessorLocalDataFolder => UserLocalFolder + PreprocessorSubPath;

        /// <summary>
        /// Preprocessor templates roaming folder.
        /// </summary>
        public static string PreprocessorTemplatesRoamingFolder => PreprocessorRoamingDataFolder + @"\Templates" + @"\";

        /// <summary>
        /// Preprocessor my templates roaming folder.
        /// </summary>
        public static string PreprocessorMyTemplatesRoamingFolder => PreprocessorRoamingDataFolder + @"\MyTemplates" + @"\";

        /// <summary>
        /// Preprocessor templates application folder.
        /// </summary>
        public static string PreprocessorTemplatesAppFolder => ApplicationFolder + @"\" + @"Templates" + @"\";

        /// <summary>
        /// Preprocessor obj models roaming folder.
        /// </summary>
        public static string PreprocessorObjModelsRoamingFolder => PreprocessorRoamingDataFolder + @"\ObjModels" + @"\";

        /// <summary>
        /// Preprocessor obj models application folder.
        /// </summary>
        public static string PreprocessorObjModelsAppFolder => ApplicationFolder + @"\ObjModels" + @"\";

        /// <summary>
        /// Postprocessor view templates application folder.
        /// </summary>
        public static string PostprocessorViewTemplatesAppFolder => ApplicationFolder + string.Format(@"\{0}\", Project.ATENA_DEFAULT_VIEW_TEMPLATES_DIRECTORY_NAME);

        /// <summary>
        /// Preprocessor script models folder.
        /// </summary>
        public static string PreprocessorScriptModelsFolder => PreprocessorSolutionPath + @"\AtenaStudio.Preprocessor\Resources\Models\Scripts\";

        /// <summary>
        /// Preprocessor example models folder.
        /// </summary>
        public static string PreprocessorExampleModelsFolder => PreprocessorSolutionPath + @"\AtenaStudio.Preprocessor\Resources\Models\Preprocessor\";

        /// <summary>
        /// Preprocessor scripts roaming folder.
        /// </summary>
        public static string PreprocessorScriptsRoamingFolder => PreprocessorRoamingDataFolder + @"\Scripts" + @"\";

        /// <summary>
        /// Preprocessor scripts application folder.
        /// </summary>
        public static string PreprocessorScriptsAppFolder => ApplicationFolder + @"\Scripts" + @"\";

        /// <summary>
        /// Preprocessor IGES examples application folder.
        /// </summary>
        public static string PreprocessorIgesExamplesFolder => PreprocessorSolutionPath + @"\AtenaStudio.Preprocessor.Iges\Examples\";

        /// <summary>
        /// Preprocessor layouts roaming folder.
        /// </summary>
        public static string PreprocessorLayoutsRoamingFolder => PreprocessorRoamingDataFolder + @"\Layouts" + @"\";

        /// <summary>
        /// Preprocessor layouts application folder.
        /// </summary>
        public static string PreprocessorLayoutsAppFolder => ApplicationFolder + @"\Layouts" + @"\";

        /// <summary>
        /// Preprocessor fonts roaming folder.
        /// </summary>
        public static string PreprocessorFontsRoamingFolder => PreprocessorRoamingDataFolder + @"\Fonts" + @"\";

        /// <summary>
        /// Preprocessor fonts application folder.
        /// </summary>
        public static string PreprocessorFontsAppFolder => ApplicationFolder + @"\Fonts" + @"\";

        #endregion preprocessor folders: common / roaming / local

        #region common methods

        /// <summary>
        /// SetLastError = true keeps the Win32 error code so that Marshal.GetLastWin32Error in the
        /// loaders reports why LoadLibrary failed.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr LoadLibrary(string libname);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern bool FreeLibrary(IntPtr hModule);

        /// <summary>
        /// Loads python311.dll from the Python subfolder of the executable's folder and returns its
        /// module handle. On failure it shows a fatal message and closes the main window but still
        /// returns IntPtr.Zero, so callers must check the handle.
        /// </summary>
        public static IntPtr LoadPython311Library()
        {
            IntPtr hModule = LoadLibrary(ApplicationFolder + @"Python\python311.dll");

            if (hModule == IntPtr.Zero)
            {
                int errorCode = Marshal.GetLastWin32Error();
                MessageBoxStd.Fatal($"Failed to load library \"python311.dll\" (ErrorCode: {errorCode}).\n\nApplication will be closed.");
                Application.Current.MainWindow.Close();
            }
            return hModule;
        }

        /// <summary>
        /// Copies the folders from common to roaming.
        /// </summary>
        public static void CopyFoldersFromCommonToRoaming()
        {
            // The sources are subfolders of the executable's folder, not the common data folder.
            // Passing true skips files whose roaming copy is at least as new, while CopyAll still
            // moves roaming files the source lacks into a Backup folder.
            Copy(PreprocessorTemplatesAppFolder, PreprocessorTemplatesRoamingFolder, true);
            Copy(PreprocessorObjModelsAppFolder, PreprocessorObjModelsRoamingFolder, true);
            Copy(PreprocessorScriptsAppFolder, PreprocessorScriptsRoamingFolder, true);
            Copy(PreprocessorLayoutsAppFolder, PreprocessorLayoutsRoamingFolder, true);
            Copy(PreprocessorFontsAppFolder, PreprocessorFontsRoamingFolder, true);

            // View templates go to the postprocessor's roaming folder, under the project's default
            // view-templates directory name.
            Copy(PostprocessorViewTemplatesAppFolder, PostprocessorRoamingDataFolder + @"\" + Project.ATENA_DEFAULT_VIEW_TEMPLATES_DIRECTORY_NAME + @"\", true);
        }

        /// <summary>
        /// Verifies the or create folders.
        /// </summary>
        public static ActionResult VerifyOrCreateFolders()
        {
            // Only result2 is ever changed, by the roaming-folder check below. With result1 and
            // result3 at Success, an existing folder returns Success, a newly created one returns
            // Warning (a mix of Success and New matches neither all-Success nor all-New), and a
            // folder still missing after creation returns Error.
            ActionResult result1 = ActionResult.Success,
                           result2 = ActionResult.Success,
                           result3 = ActionResult.Success;

            if (!Directory.Exists(PreprocessorRoamingDataFolder))
            {
                Directory.CreateDirectory(PreprocessorRoamingDataFolder);
                if (Directory.Exists(PreprocessorRoamingDataFolder))
                {
                    result2 = ActionResult.New;
                }
                else
                {
                    result2 = ActionResult.Error;
                }
            }

            // Creating MyProjects also creates any missing parent folders. This step never affects
            // the returned result.
            if (!Directory.Exists(PreprocessorMyProjectsRoamingDataFolder))
            {
                Directory.CreateDirectory(PreprocessorMyProjectsRoamingDataFolder);
            }

            if (result1 == ActionResult.Success
             && result2 == ActionResult.Success
             && result3 == ActionResult.Success)
            {
                return ActionResult.Success;
            }
            else if (result1 == ActionResult.New
                  && result2 == ActionResult.New
                  && result3 == ActionResult.New)
            {
                return ActionResult.New;
            }
            else if (result1 == ActionResult.Error
                      || result2 == ActionResult.Error
                      || result3 == ActionResult.Error)
            {
                return ActionResult.Error;
            }

            return ActionResult.Warning;
        }

        /// <summary>
        /// Copies contents of source dir to target dir.
        /// </summary>
        public static void CopyAll(DirectoryInfo source, DirectoryInfo target, bool overwriteFileOnlyIfIsNewer)
        {
            Directory.CreateDirectory(target.FullName);

            var sourceFiles = source.GetFiles();

            // The first pass inspects the files already in the target. The array is taken before
            // the loop, so deletions inside it do not disturb iteration.
            foreach (FileInfo targetFile in target.GetFiles().ToArray())
            {
                // A target file counts as new when the source has no file of the same name. The
                // comparison is ordinal, so names differing only in letter case count as
                // different.
                bool isNew = !sourceFiles.Select(f => f.Name).Contains(targetFile.Name);
                bool isDefaultLayout = targetFile.Name == ApplicationSettings.DefaultLayoutFileName;

                bool removeFile = isNew;

                // The default layout file is tested by loading it as XML even when the source has
                // it. Any load failure marks it for removal, and because it is then gone, the copy
                // pass below restores it from the source even in newer-only mode.
                if (!removeFile && isDefaultLayout)
                {
                    try
                    {
                        XDocument doc = XDocument.Load(targetFile.FullName);
                    }
                    catch (XmlException)
                    {
                        removeFile = true;
                    }
                    catch (Exception)
                    {
                        removeFile = true;
                    }
                }

                if (removeFile)
                {
                    // Removed files are first copied into a Backup folder beside the target. For
                    // target ...\Layouts, file a.xml goes to ...\Layouts\..\Backup\Layouts\a.xml,
                    // which is the sibling ...\Backup\Layouts. An older backup of the same name is
                    // overwritten.
                    Directory.CreateDirectory(targetFile.DirectoryName + @"\..\Backup\" + targetFile.Directory.Name);
                    File.Copy(targetFile.FullName, targetFile.DirectoryName + @"\..\Backup\" + targetFile.Directory.Name + @"\" + targetFile.Name, true);
                    File.Delete(targetFile.FullName);
                }
            }

            foreach (FileInfo sourceFile in source.GetFiles())
            {
                if (overwriteFileOnlyIfIsNewer)
                {
                    string fileName = Path.Combine(target.FullName, sourceFile.Name);

                    // Newer-only mode skips a file when the target copy exists and its last write
                    // time equals or follows the source's, so a target file modified after the
                    // source is kept.
                    if (File.Exists(fileName) && File.GetLastWriteTime(fileName) >= sourceFile.LastWriteTime)
                    {
                        continue;
                    }
                }

                System.Console.WriteLine(@"Copying {0}\{1}", target.FullName, sourceFile.Name);
                sourceFile.CopyTo(Path.Combine(target.FullName, sourceFile.Name), true);
            }

            // Subfolders are handled recursively after the files, in the same mode.
            // CreateSubdirectory also succeeds when the folder already exists.
            foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
            {
                DirectoryInfo nextTargetSubDir = target.CreateSubdirectory(diSourceSubDir.Name);

                CopyAll(diSourceSubDir, nextTargetSubDir, overwriteFileOnlyIfIsNewer);
            }
        }

        /// <summary>
        /// Copies contents of source dir to target dir.
        /// </summary>
        public static void Copy(string sourceDirectory, string targetDirectory, bool overwriteFileOnlyIfIsNewer)
        {
            var source = new DirectoryInfo(sourceDirectory);
            var target = new DirectoryInfo(targetDirectory);

            CopyAll(source, target, overwriteFileOnlyIfIsNewer);
        }

        /// <summary>
        /// Returns filePath relative to initialDirectory, or null when either is blank. For
        /// example, C:\Proj and C:\Proj\Models\a.dat give Models\a.dat. Both inputs must be
        /// absolute paths for the Uri constructor.
        /// </summary>
        public static string GetRelativePath(string initialDirectory, string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath)
                || string.IsNullOrWhiteSpace(initialDirectory))
            {
                return null;
            }

            Uri initialDir = new Uri(AppendDirectorySeparatorChar(initialDirectory));
            Uri absolutePath = new Uri(AppendDirectorySeparatorChar(filePath));

            // Paths with different schemes, such as file against http, cannot be related, so
            // filePath is returned unchanged.
            if (initialDir.Scheme != absolutePath.Scheme)
            { return filePath; }

            // MakeRelativeUri yields forward slashes and percent escapes, such as %20 for a space.
            // Unescaping restores the literal characters.
            string relativePath = Uri.UnescapeDataString(initialDir.MakeRelativeUri(absolutePath).ToString());

            if (String.Equals(absolutePath.Scheme, Uri.UriSchemeFile, StringComparison.OrdinalIgnoreCase))
            {
                // For file paths the forward slashes are turned into Windows separators.
                relativePath = relativePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            }

            return relativePath;
        }

        /// <summary>
        /// A path without an extension is taken as a folder and gets a trailing separator, so
        /// C:\Proj becomes C:\Proj\ and MakeRelativeUri treats it as a container rather than a
        /// file. A folder whose name contains a dot is treated as a file and left unchanged, and a
        /// file path without an extension gains a trailing separator.
        /// </summary>
        private static string AppendDirectorySeparatorChar(string path)
        {
            // Append a slash only if the path is a directory and does not have a slash.
            if (!Path.HasExtension(path)
             && !path.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                return path + Path.DirectorySeparatorChar;
            }

            return path;
        }

        /// <summary>
        /// Loads opengl32.dll from the OpenGLEmulator subfolder with the same failure handling as
        /// LoadPython311Library: a fatal message, the main window closed, and IntPtr.Zero returned.
        /// </summary>
        public static IntPtr LoadOpenGL32Library()
        {
            IntPtr hModule = LoadLibrary(OpenGLEmulatorDllPath);

            if (hModule == IntPtr.Zero)
            {
                int lastError = Marshal.GetLastWin32Error();

                MessageBoxStd.Fatal($"Failed to load library \"opengl32.dll\" (ErrorCode: {lastError}).\n\nApplication will be closed.");

                Application.Current.MainWindow.Close();
            }

            return hModule;
        }

        /// <summary>
        /// Conditional("DEBUG") removes calls to this method from callers compiled without the
        /// DEBUG symbol. Each Delete is recursive and throws if its folder does not exist, which
        /// skips the deletions after it.
        /// </summary>
        [Conditional("DEBUG")]
        public static void DeleteFolders()
        {
            Directory.Delete(PreprocessorCommonDataFolder, true);
            Directory.Delete(PreprocessorRoamingDataFolder, true);
            Directory.Delete(PreprocessorLocalDataFolder, true);
        }

        #endregion common methods
    }
}
