/*
 * Loads project settings from an XML config file, either one picked in an open-file dialog or one
 * whose path is passed in, and applies them to the shared ProjectSettings singleton. The command
 * is a singleton reached through Instance. DoExecute decides whether the user must first be asked
 * to save, then hands the path to LoadConfigFile. LoadConfigFile reads the Language, SpaceType,
 * AnalysisType and UnitsBaseSystem children of the ConfigFile root in that order, each through its
 * Value attribute, and skips any that are absent or not accepted. Load and XML errors are caught
 * and shown in a fatal-error message box rather than propagated.
 */
using System;
using System.Xml.Linq;
using Microsoft.Win32;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System.Windows;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>Represents command for loading project settings from a config file.</summary>
    public sealed class ConfigFileLoadCommand : BaseCommand
    {
        /// <summary>
        /// Single shared instance, created once by the static constructor; the private constructor
        /// keeps other code from creating more.
        /// </summary>
        private static readonly ConfigFileLoadCommand _instance;

        /// <summary>Initializes a new instance of the <see cref="ConfigFileLoadCommand"/> class.</summary>
        static ConfigFileLoadCommand()
        {
            _instance = new ConfigFileLoadCommand();
        }

        /// <summary>Initializes a new instance of the <see cref="ConfigFileLoadCommand"/> class.</summary>
        private ConfigFileLoadCommand()
            : base()
        { }

        #region Singleton Pattern for Instance class

        /// <summary>Instance of <see cref="ConfigFileLoadCommand"/>.</summary>		
        public static ConfigFileLoadCommand Instance
        {
            get { return _instance; }
        }

        #endregion

        /// <summary>
        /// A null parameter takes the interactive path: confirm unsaved changes, then let the user
        /// choose the file. A String parameter is used as the file path and loaded with no save
        /// prompt and no dialog; any other type throws.
        /// </summary>
        protected override void DoExecute(Object parameter)
        {
            if (parameter == null)
            {
                bool ok = false;
                if (PreProject.Instance.NeedToSave == false)
                {
                    ok = true;
                }
                else
                {
                    // Yes saves first and continues, and No continues without saving; any other
                    // answer, such as Cancel, leaves ok false so the load is abandoned.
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
                    // Both placeholders take the same extension, giving "Atena config file
                    // (*.config)|*.config": the label shown to the user, then the pattern the
                    // dialog filters on.
                    String filter = String.Format("Atena config file (*{0})|*{0}", ".config");
                    var fileDialog = new OpenFileDialog() { Filter = filter };
                    // ShowDialog returns a nullable bool, so comparing it to true treats a closed
                    // or cancelled dialog the same as a refusal.
                    if (fileDialog.ShowDialog() == true)
                    {
                        var configFile = fileDialog.FileName;
                        LoadConfigFile(configFile);
                    }
                }
            }
            else
            {
                if (parameter is String)
                {
                    var configFile = parameter.ToString();
                    LoadConfigFile(configFile);
                }
                else
                {
                    throw new NotImplementedException();
                }
            }
        }

        /// <summary>
        /// Load Config File (*.config) with ProjectSettings
        /// </summary>
        /// <param name="configFile"></param>
        public void LoadConfigFile(string configFile)
        {
            // Settings are applied one by one as they are read rather than collected first, so
            // values applied before a later exception stay in place.
            try
            {
                var document = XDocument.Load(configFile);
                if (document == null)
                {
                    return;
                }

                var configFileElement = document.Element("ConfigFile");
                if (configFileElement == null)
                {
                    return;
                }

                XAttribute valueAttribute;

                var languageElement = configFileElement.Element("Language");
                if (languageElement != null)
                {
                    valueAttribute = languageElement.Attribute("Value");
                    LanguageType type;
                    // TryParse reports a bad value itself through a message box, so an unparsable
                    // language is shown to the user and then skipped without stopping the rest of
                    // the file.
                    if (valueAttribute != null && ParserHelper.TryParse(valueAttribute.Value, out type, MessageDisplayType.Box))
                    {
                        ProjectSettings.Instance.LanguageType = type;
                        // Language is stored in project settings and also applied to the running
                        // application at once.
                        // App.SetLanguage is in the program assembly, which this library cannot reach, so the
                        // two selectors it sets are set here.
                        string code = type == LanguageType.Czech ? "CSY" : type == LanguageType.German ? "DEU" : "ENU";
                        AtenaStudio.Localization.LanguageSelector.SetLanguage(code);
                        CALMENO.GeometryLibrary.LanguageSelector.SetLanguage(code);
                    }
                }

                var spaceTypeElement = configFileElement.Element("SpaceType");
                if (spaceTypeElement != null)
                {
                    valueAttribute = spaceTypeElement.Attribute("Value");
                    SpaceType type;
                    if (valueAttribute != null && ParserHelper.TryParse(valueAttribute.Value, out type, MessageDisplayType.Box))
                    {
                        ProjectSettings.Instance.SpaceType = type;
                    }
                }

                var analysisTypeElement = configFileElement.Element("AnalysisType");
                if (analysisTypeElement != null)
                {
                    valueAttribute = analysisTypeElement.Attribute("Value");
                    AtenaStudio.Common.AnalysisType type;
                    if (valueAttribute != null && ParserHelper.TryParse(valueAttribute.Value, out type, MessageDisplayType.Box))
                    {
                        ProjectSettings.Instance.AnalysisType = type;
                    }
                }

                // This element must stay after AnalysisType: the allowed base systems are looked
                // up for the current analysis type, so the check uses the value this same file may
                // just have set.
                var unitsBaseSystemElement = configFileElement.Element("UnitsBaseSystem");
                if (unitsBaseSystemElement != null)
                {
                    valueAttribute = unitsBaseSystemElement.Attribute("Value");
                    if (valueAttribute != null)
                    {
                        var availableBaseSystems = UnitsConverter.GetAvailableUnitsBaseSystems(ProjectSettings.Instance.AnalysisType);
                        // Unlike the enum settings, an unknown base system is logged as an error
                        // through the message center instead of a parse box, and the previous
                        // UnitsBaseSystem is kept.
                        if (!availableBaseSystems.Contains(valueAttribute.Value))
                        {
                            MessageLoggingCenter.Instance.ErrorMessage("Not found units base system", $"Units base system: \"{valueAttribute.Value}\" is not supported", false, null);
                        }
                        else
                        {
                            ProjectSettings.Instance.UnitsBaseSystem = valueAttribute.Value;
                        }
                    }
                }
            }
            catch (System.Xml.XmlException xmlException)
            {
                // The XmlException catch comes before the general one so malformed XML gets its
                // own title; both show the inner exception's message when there is one, otherwise
                // the exception's own.
                MessageBoxStd.Show(MessageType.FatalError, "Xml load exception", $"Error: {(xmlException.InnerException ?? xmlException).Message}", MessageBoxButton.OK);
            }
            catch (Exception exp)
            {
                MessageBoxStd.Show(MessageType.FatalError, "Load exception", $"Error: {(exp.InnerException ?? exp).Message}", MessageBoxButton.OK);
            }
        }
    }
}
