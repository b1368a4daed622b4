/*
 * Attaches help-topic names to WPF elements and, when the Help command runs on an element, opens a
 * CHM help file at the topic mapped to that name. The static constructor registers the attached
 * property and a Help command binding for every FrameworkElement. Executed chooses a help set,
 * then ShowContextHelp walks up the logical Parent chain and looks up each element's name in an
 * XML mapping that is read once per help set and then cached. The product name decides which CHM
 * and mapping files are used, and a short list of 3D-printing IDs switches the Preprocessor to a
 * separate pair of files. If no topic is found, the help file opens without a topic.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;

using WinForms = System.Windows.Forms;

namespace AtenaStudio.Utils {


    public static class HelpProvider {
        /// <summary>
        /// Cached ID-to-topic map for the main help set; it stays null until the first lookup.
        /// StringDictionary keys ignore case.
        /// </summary>
        static StringDictionary ms_sdContextPaths = null;
        /// <summary>
        /// Same cache, but for the 3D-printing help set.
        /// </summary>
        static StringDictionary ms_sdContextPrinter3dPaths = null;

        private static readonly string mc_sMAPPING_FILE_NAME_STUDIO = "ATENA-Science-Studio_Users_manual.config";
        private static readonly string mc_sMAPPING_FILE_NAME_PRE = "ATENA-Preprocessor_Users_Manual.config";
        private static readonly string mc_sMAPPING_PRINTING_3D_FILE_NAME = "ATENA-Preprocessor_3DPrint_module.config";
        private static readonly string mc_sCONTEXTID_ELEMENT_NAME = "ContextID";
        private static readonly string mc_sID_ATTRIBUTE_NAME = "ID";
        private static readonly string mc_sHTMLPATH_ATTRIBUTE_NAME = "HTMLPath";
        private static readonly string mc_sHELPFILE_STUDIO = "ATENA-Science-Studio_Users_manual.chm";
        private static readonly string mc_sHELPFILE_PRE = "ATENA-Preprocessor_Users_Manual.chm";
        private static readonly string mc_sHELPFILE_PRINTING_3D = "ATENA-Preprocessor_3DPrint_module.chm";
        private static readonly string mc_PRE_NAME = "Preprocessor";

        /// <summary>
        /// Only the clicked element's own ID is checked against this list, with case-sensitive
        /// matching. The resulting flag then holds for the whole walk up the parents.
        /// </summary>
        private static readonly string[] printing3d_Ids = {"idCreatePrinter3dModel", "idAmConstructionProcess"};

        public static readonly DependencyProperty HelpNameProperty;

        static HelpProvider() {
            HelpNameProperty =
                DependencyProperty.RegisterAttached("Name", typeof(string), typeof(HelpProvider));

            // A class binding on FrameworkElement lets any element take the Help command, so one
            // attached property is enough to opt an element in.
            CommandManager.RegisterClassCommandBinding(typeof(FrameworkElement), new CommandBinding(
                ApplicationCommands.Help, Executed, CanExecute));
        }

        public static string GetName(DependencyObject obj) {
            return (string) obj.GetValue(HelpNameProperty);
        }

        public static void SetName(DependencyObject obj, string value) {
            obj.SetValue(HelpNameProperty, value);
        }

        /// <summary>
        /// CanExecute is set only when the sender has a name. Leaving it unset lets the request
        /// reach an ancestor whose own name enables it.
        /// </summary>
        static void CanExecute(object sender, CanExecuteRoutedEventArgs e) {
            if(GetName(sender as FrameworkElement) != null) {
                e.CanExecute = true;
            }
        }

        static void Executed(object sender, ExecutedRoutedEventArgs e) {
            var helpObject = sender as FrameworkElement;
            string id = GetName(helpObject);
            var isPrinting3d = printing3d_Ids.Contains(id);
            ShowContextHelp(helpObject, id, isPrinting3d);
        }

        /// <summary>
        /// Example: an unnamed TextBox inside a Grid named "idX" skips its own empty ID, then takes
        /// "idX" from the Grid and shows that topic if the mapping has it.
        /// </summary>
        static void ShowContextHelp(FrameworkElement sender, string id, bool isPrinting3d) {
            FrameworkElement fe = sender;
            string sID = id;
            string sHTMLHelp = "";
            string helpFilePath = getHelpFilePath(isPrinting3d);

            while(fe != null) {
                if(!string.IsNullOrEmpty(sID)) {
                    sHTMLHelp = LookupHTMLHelpPathFromID(sID, isPrinting3d);
                    if(!string.IsNullOrEmpty(sHTMLHelp)) {
                        if(ShowHelp(sHTMLHelp, helpFilePath)) {
                            return;
                        }
                    }
                }

                // An ID missing from the mapping, or a ShowHelp failure, moves the search to the
                // next parent.
                fe = fe.Parent as FrameworkElement;
                if(fe != null) {
                    sID = GetName(fe);
                }
            }

            // When no element up the chain maps to a topic, the help file opens at its default
            // page.
            ShowHelp("", helpFilePath);
        }

        /// <summary>
        /// The 3D-printing flag only matters when the product name contains "Preprocessor". Studio
        /// always uses its single help file. Files are resolved next to the executable.
        /// </summary>
        static string getHelpFilePath(bool isPrinting3d) {
            string helpName;
            if(WinForms.Application.ProductName.Contains(mc_PRE_NAME)) {
                if(isPrinting3d) {
                    helpName = mc_sHELPFILE_PRINTING_3D;
                } else {
                    helpName = mc_sHELPFILE_PRE;
                }
            } else {
                helpName = mc_sHELPFILE_STUDIO;
            }

            return Path.Combine(WinForms.Application.StartupPath, helpName);
        }

        /// <summary>
        /// Uses the same branching as getHelpFilePath, so each mapping file is paired with its own
        /// CHM.
        /// </summary>
        static string getMappingFilePath(bool isPrinting3d) {
            string fileName;
            if(WinForms.Application.ProductName.Contains(mc_PRE_NAME)) {
                if(isPrinting3d) {
                    fileName = mc_sMAPPING_PRINTING_3D_FILE_NAME;
                } else {
                    fileName = mc_sMAPPING_FILE_NAME_PRE;
                }
            } else {
                fileName = mc_sMAPPING_FILE_NAME_STUDIO;
            }

            return Path.Combine(WinForms.Application.StartupPath, fileName);
        }

        /// <summary>
        /// Returns false only when ShowHelp throws ArgumentException. That lets the caller try the
        /// parent's ID instead.
        /// </summary>
        static bool ShowHelp(string sHTMLHelp, string helpFilePath) {
            try {
                if(string.IsNullOrEmpty(sHTMLHelp)) {
                    WinForms.Help.ShowHelp(null, helpFilePath);
                } else {
                    WinForms.Help.ShowHelp(null, helpFilePath, WinForms.HelpNavigator.Topic, sHTMLHelp);
                }
            } catch(ArgumentException) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A missing mapping file yields an empty map that is cached, so the file is not checked
        /// again. A failed load rethrows before the cache is set, so the next call retries.
        /// </summary>
        static StringDictionary getContextPaths(bool isPrinting3d) {
            if(isPrinting3d) {
                if(ms_sdContextPrinter3dPaths == null) {
                    ms_sdContextPrinter3dPaths = ReadMappingFile(isPrinting3d);
                }
                return ms_sdContextPrinter3dPaths;
            } else {
                if(ms_sdContextPaths == null) {
                    ms_sdContextPaths = ReadMappingFile(isPrinting3d);
                }
                return ms_sdContextPaths;
            }
        }

        static string LookupHTMLHelpPathFromID(string sContextID, bool isPrinting3d) {
            StringDictionary contextPaths = getContextPaths(isPrinting3d);
            if(contextPaths.ContainsKey(sContextID)) {
                return contextPaths[sContextID];
            } else {
                return null;
            }
        }

        /// <summary>
        /// Matches ContextID elements at any depth. GetAttribute returns an empty string for a
        /// missing attribute, so entries without an ID or HTMLPath are skipped.
        /// </summary>
        static StringDictionary ReadMappingFile(bool isPrinting3d) {
            var sdPath = new StringDictionary();

            string sMappingFile = getMappingFilePath(isPrinting3d);

            if(File.Exists(sMappingFile)) {
                var doc = new XmlDocument();
                try {
                    doc.Load(sMappingFile);
                } catch {
                    WinForms.MessageBox.Show(string.Format("Could not read help mapping file '{0}'", sMappingFile),
                        "Context Help Made Easy",
                        WinForms.MessageBoxButtons.OK, WinForms.MessageBoxIcon.Hand);
                    // After the message box, the load error is rethrown and propagates out of the
                    // Help command.
                    throw;
                }

                foreach(XmlElement xmlElement in doc.SelectNodes("//" + mc_sCONTEXTID_ELEMENT_NAME)) {
                    string sContextID = xmlElement.GetAttribute(mc_sID_ATTRIBUTE_NAME);
                    string sHTMLPath = xmlElement.GetAttribute(mc_sHTMLPATH_ATTRIBUTE_NAME);

                    if(sContextID != "" && sHTMLPath != "") {
                        // A repeated ID makes Add throw, because StringDictionary rejects
                        // duplicate keys even when they differ only in case.
                        sdPath.Add(sContextID, sHTMLPath);
                    }
                }
            }

            return sdPath;
        }
    }
}
