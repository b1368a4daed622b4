/*
 * Holds the user-wide default settings in one shared instance that starts out filled by
 * SetDefault. SetUserSettings overwrites those defaults with the values of the open project.
 * SaveToFile writes them as XML under a root element, writing the calculation settings first and
 * then the base-class members. LoadFromFile reads them back in the same order. While loading, it
 * compares the file's Version attribute with the class's ClassVersion attribute to decide whether
 * the file must be rewritten. LoadFromFileOnlyIsSoftwareRendering reads just the rendering flag
 * and ignores any error, so it can run before the full load.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Scripting;
using AtenaStudio.Preprocessor.Settings;

using CsllInterface = CALMENO.GeometryLibrary.CcGlobals;
using Common = AtenaStudio.Common;
using Units = AtenaStudio.Preprocessor.Settings.UnitType;

namespace AtenaStudio.Preprocessor.Settings
{
    /// <summary>
    /// User preferences stored in the roaming data folder. They hold the defaults applied to new projects
    /// and can be taken over from the current project settings.
    /// </summary>
    [ClassVersion(0.5)] // DO NOT CHANGE, or expected UI behavior will be changed!!! It supports updating settings file with only new added options.
    public sealed class UserPreferences : SharedSettingsObject
    {
        // Set the unique instance
        private static readonly UserPreferences _instance;

        // Initialize the unique instance
        static UserPreferences()
        {
            // Runs once before the first use of Instance. Because the private constructor calls
            // SetDefault, Instance already holds defaults before any file is read.
            _instance = new UserPreferences();
        }

        public static UserPreferences Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// The field initializer runs before the constructor body. The path joins the roaming data
        /// folder and the preferences file name with a backslash, and every save and load uses it.
        /// </summary>
        private readonly string fileFullPath = AppFoldersHelper.PreprocessorRoamingDataFolder +
                                                        @"\" + ApplicationSettings.UserPreferencesFileName;

        /// <summary>
        /// The base constructor is flagged as the user-preferences variant. SetDefault then creates
        /// the CalculationSettings, ViewportSettings and Printer3dSettings objects, so they are not
        /// null after construction.
        /// </summary>
        private UserPreferences() : base(isUserPreferences: true) { SetDefault(true); }

        /// <summary>
        /// Set to true by LoadFromFile when the file's version is older than the class version or
        /// is missing. Cleared by SaveToFile after a completed write.
        /// </summary>
        public bool NeedToBeSaved { get; set; }

        /// <summary>
        /// Checks the disk on every read; the result is not cached.
        /// </summary>
        public bool ExistsFile { get { return File.Exists(this.fileFullPath); } }


        /// <summary>
        /// Has a private setter, so only SetDefault replaces it. SetUserSettings leaves it
        /// unchanged, and LoadFromFile fills it from the file.
        /// </summary>
        public CalculationSettings CalculationSettings { get; private set; }


        /// <summary>
        /// Besides the members of this object, it also switches the geometry library's global space
        /// mode to 3D. It replaces the viewport, printer and calculation settings with fresh
        /// instances, dropping any earlier ones.
        /// </summary>
        public override void SetDefault(bool initialize)
        {
            // Project:
            this.ApplicationStartMode = ApplicationStartMode.DefaultEmptyProject;
            this.ProjectName = "Project";
            this.ProjectDirectoryPath = AppFoldersHelper.PreprocessorMyProjectsRoamingDataFolder;
            this.AnalysisType = AtenaStudio.Common.AnalysisType.Static;                         // AM - Static Analysis is set as default
            this.SpaceType = SpaceType.Atena3D;
            CsllInterface.SpaceMode = CALMENO.GeometryLibrary.CcSpaceMode.Space3D;
            this.UnitsBaseSystem = "SI_MN_m_kton_sec_°C";
            this.SaveScriptHistory = true;
            this.IncludeLowerGeometryToLayer = true;
            this.IncludeHigherGeometryToLayer = false;

            // Project settings:
            this.AutoSaveEnabled = true;
            this.AutoSaveIntervalMinutes = 10;
            this.AutoSaveIntervalSeconds = 0;
            this.AutoSaveSnapshotsCount = 10;
            this.AutoSaveSendReport = false; 

            // Modelling:
            this.SmoothingQuality = CALMENO.GeometryLibrary.SmoothingQuality.Finest;
            this.PointSizeUnderCursor = 4;
            this.SnapType = SnapTypes.Grid;
            this.SnapLength = 5;
            this.SelectionSizeUnderCursor = 15;
            this.CollapsingPointDiameter = 0.05;
            this.OutlineMode = CALMENO.GeometryLibrary.CcOutlineMode.Offset;
            this.OutlineOffset = 0.1;
            this.OutlineRatio = 0.1;
            this.IsZoomInByForwardMouseWheeling = false;
            this.IsInvertedZAxis = false;
            this.AutoSwitchToNextPhaseWhenGeometryIsSelected = false;
            this.SelectionMethod = SelectionMethod.FrustumCulling;
            this.IsSoftwareRendering = false;

            // Format:
            this.InpCoordinatesFormat = "F6";
            this.InpValuesFormat = "G6";
            this.ViewCoordinatesFormat = "G5";
            this.ViewValuesFormat = "G5";
            this.RoundCursorCoordinatesToDecimalsCount = 5;

            // Undo/Redo:
            this.EnabledUndoRedo = true;
            this.UndoRedoMaxItemsCount = 30;

            // Tolerances:
            this.CoordinateTolerance = 0.0005;
            this.PlanarityTolerance = 0.0005;
            this.ZeroTolerance = 2.3283064365386963e-10;
            this.AngleTolerance = 1e-05;
            this.RoundingErrorTolerance = 1e-15;

            // 3d:
            this.ProfileRadius = CALMENO.GeometryLibrary.CcProfilesRadiuses.Ignore;

            // AM:
            this.AmFixedContactsDistance = 0.01;
            this.AmFixedContactsRadius = 0.5;
            this.AmFixedContactsOutsideElement = 0.025;
            this.AmFixedContactsUnit = "m";
            this.AmFixed1d2dContactsDistance = 0.01;
            this.AmFixed1d2dContactsRadius = 0.5;
            this.AmFixed1d2dContactsOutsideElement = 0.025;
            this.AmFixed1d2dContactsUnit = "m";

            // Viewport settings:
            this.ViewportSettings = new ViewportSettings();

            // Printer3dSettings
            this.Printer3dSettings = new Printer3dSettings();

            // Calculation settings:
            this.CalculationSettings = new CalculationSettings();
        }


        /// <summary>
        /// Set viewport settings from settings.
        /// </summary>
        public void SetViewportSettings(ViewportSettings viewportSettings)
        {
            // Copies into the existing ViewportSettings object and keeps that instance, whereas
            // SetUserSettings replaces it.
            this.ViewportSettings.SetViewportSettings(viewportSettings);
        }

        /// <summary>
        /// Set user settings from the current project.
        /// </summary>
        public void SetUserSettings(ViewportSettings settings)
        {
            // Project:
            this.ApplicationStartMode = ProjectSettings.Instance.ApplicationStartMode;
            // The name and directory come from the open project object, and the rest from the
            // project settings. The two layer-inclusion flags, CalculationSettings and the
            // geometry library's space mode are not touched here, so they keep their current
            // values.
            this.ProjectName = PreProject.Instance.Name;
            this.ProjectDirectoryPath = PreProject.Instance.ProjectDirectoryPath;
            this.AnalysisType = ProjectSettings.Instance.AnalysisType;
            this.UnitsBaseSystem = ProjectSettings.Instance.UnitsBaseSystem;
            this.SaveScriptHistory = ProjectSettings.Instance.SaveScriptHistory;
            this.SpaceType = ProjectSettings.Instance.SpaceType;

            // Project settings:
            this.AutoSaveEnabled = ProjectSettings.Instance.AutoSaveEnabled;
            this.AutoSaveIntervalMinutes = ProjectSettings.Instance.AutoSaveIntervalMinutes;
            this.AutoSaveIntervalSeconds = ProjectSettings.Instance.AutoSaveIntervalSeconds;
            this.AutoSaveSendReport = ProjectSettings.Instance.AutoSaveSendReport;
            this.AutoSaveSnapshotsCount = ProjectSettings.Instance.AutoSaveSnapshotsCount;

            // Modelling:
            this.SmoothingQuality = ProjectSettings.Instance.SmoothingQuality;
            this.PointSizeUnderCursor = ProjectSettings.Instance.PointSizeUnderCursor;
            this.SnapType = ProjectSettings.Instance.SnapType;
            this.SnapLength = ProjectSettings.Instance.SnapLength;
            this.SelectionSizeUnderCursor = ProjectSettings.Instance.SelectionSizeUnderCursor;
            this.CollapsingPointDiameter = ProjectSettings.Instance.CollapsingPointDiameter;
            this.OutlineMode = ProjectSettings.Instance.OutlineMode;
            this.OutlineOffset = ProjectSettings.Instance.OutlineOffset;
            this.OutlineRatio = ProjectSettings.Instance.OutlineRatio;
            this.IsZoomInByForwardMouseWheeling = ProjectSettings.Instance.IsZoomInByForwardMouseWheeling;
            this.IsInvertedZAxis = ProjectSettings.Instance.IsInvertedZAxis;
            this.AutoSwitchToNextPhaseWhenGeometryIsSelected = ProjectSettings.Instance.AutoSwitchToNextPhaseWhenGeometryIsSelected;
            this.SelectionMethod = ProjectSettings.Instance.SelectionMethod;
            this.IsSoftwareRendering = ProjectSettings.Instance.IsSoftwareRendering;

            // Format:
            this.InpCoordinatesFormat = ProjectSettings.Instance.InpCoordinatesFormat;
            this.InpValuesFormat = ProjectSettings.Instance.InpValuesFormat;
            this.ViewCoordinatesFormat = ProjectSettings.Instance.ViewCoordinatesFormat;
            this.ViewValuesFormat = ProjectSettings.Instance.ViewValuesFormat;
            this.RoundCursorCoordinatesToDecimalsCount = 
                            ProjectSettings.Instance.RoundCursorCoordinatesToDecimalsCount;

            // Undo/Redo:
            this.EnabledUndoRedo = ProjectSettings.Instance.EnabledUndoRedo;
            this.UndoRedoMaxItemsCount = ProjectSettings.Instance.UndoRedoMaxItemsCount;

            // Tolerances:
            this.CoordinateTolerance = ProjectSettings.Instance.CoordinateTolerance;
            this.PlanarityTolerance = ProjectSettings.Instance.PlanarityTolerance;
            this.ZeroTolerance = ProjectSettings.Instance.ZeroTolerance;
            this.AngleTolerance = ProjectSettings.Instance.AngleTolerance;
            this.RoundingErrorTolerance = ProjectSettings.Instance.RoundingErrorTolerance;

            // 3d:
            this.ProfileRadius = ProjectSettings.Instance.ProfileRadius;

            // AM:
            this.AmFixedContactsDistance = ProjectSettings.Instance.AmFixedContactsDistance;
            this.AmFixedContactsRadius = ProjectSettings.Instance.AmFixedContactsRadius;
            this.AmFixedContactsOutsideElement = ProjectSettings.Instance.AmFixedContactsOutsideElement;
            this.AmFixedContactsUnit = ProjectSettings.Instance.AmFixedContactsUnit;
            this.AmFixed1d2dContactsDistance = ProjectSettings.Instance.AmFixed1d2dContactsDistance;
            this.AmFixed1d2dContactsRadius = ProjectSettings.Instance.AmFixed1d2dContactsRadius;
            this.AmFixed1d2dContactsOutsideElement = ProjectSettings.Instance.AmFixed1d2dContactsOutsideElement;
            this.AmFixed1d2dContactsUnit = ProjectSettings.Instance.AmFixed1d2dContactsUnit;

            // Printer3dSettings:
            this.Printer3dSettings = new Printer3dSettings(ProjectSettings.Instance.Printer3dSettings);   // deep copy

            // ViewportSettings:
            this.ViewportSettings = new ViewportSettings(settings);                                       // deep copy
        }


        /// <summary>
        /// Save user default.
        /// </summary>
        public void SaveToFile()
        {
            // Produces indented XML with two spaces per level.
            XmlWriterSettings xws = new XmlWriterSettings { Indent = true, IndentChars = "  " };

            // Creating the writer on this path replaces any existing file. Disposing it at the end
            // of the using block flushes the output.
            using (XmlWriter writer = XmlWriter.Create(this.fileFullPath, xws))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("UserPreferences");

                // Write the Version attribute
                ClassVersionAttribute att = AttributeHelper.GetAttribute<ClassVersionAttribute>(this.GetType(), true);
                // With the class version 0.5, the attribute is written as "0.5" in invariant
                // culture. A file without the attribute later makes LoadFromFile skip
                // deserialization and mark the preferences for saving.
                if (att.Version > 0.1) //save only if not first release
                    writer.WriteAttributeString("Version", att.Version.ToInvariantString());

                // The calculation settings are written before the base-class members, and both go
                // inside the root element. LoadFromFile reads them from that same element.
                this.CalculationSettings.Serialize(writer);
                Serialize(writer);

                writer.WriteEndElement();
                writer.WriteEndDocument();
            }

            // Reached only when writing finished without an exception; if writing throws, the flag
            // keeps its value.
            this.NeedToBeSaved = false;
        }

        /// <summary>
        /// Load User Settings until import IsSoftwareRendering, like the first one, for a safe application startup in the case of a critical situation
        /// </summary>
        public bool LoadFromFileOnlyIsSoftwareRendering()
        {
            // Every failure, such as a missing file, malformed XML or a parse error, is swallowed
            // and the method returns false.
            try
            {
                XDocument doc = XDocument.Load(this.fileFullPath);
                XElement userPreferences = doc.Element("UserPreferences");
                if (userPreferences == null)
                    return false;

                XElement modeliing = userPreferences.Element("Modelling");
                if (modeliing == null)
                    return false;

                // Only the IsSoftwareRendering attribute of the Modelling element is read; for
                // example, an attribute value of "true" returns true. If the element or attribute
                // is missing or its value does not parse, the method returns false.
                XAttribute isSoftwareRendering = modeliing.Attribute("IsSoftwareRendering");
                if (isSoftwareRendering != null && ParserHelper.TryParse(isSoftwareRendering.Value, out bool res, MessageDisplayType.MLCenter, true) )
                    return res;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Load User Settings.
        /// </summary>
        public void LoadFromFile()
        {
            try
            {
                XAttribute att = null;
                // A missing file throws here and is reported through the general catch below, so
                // callers can check ExistsFile first.
                XDocument doc = XDocument.Load(this.fileFullPath);
                XElement userPreferences = doc.Element("UserPreferences");
                if (userPreferences == null)
                    return;
                // The root element is recorded as the active element only while the Version
                // attribute is parsed, and it is reset to null once a valid version is read.
                ActiveState.ActiveXElement = userPreferences;

                // Version attribute:
                att = userPreferences.Attribute("Version");

                double version;
                if (att != null && ParserHelper.TryParse(att.Value, out version, MessageDisplayType.MLCenter, true))
                {
                    ClassVersionAttribute classVersionAttribute = AttributeHelper.GetAttribute<ClassVersionAttribute>(this.GetType(), true);
                    // Example: a file version of 0.4 against a class version of 0.5 sets
                    // NeedToBeSaved to true, and the attribute object's Version is then set to
                    // 0.4.
                    this.NeedToBeSaved = version < classVersionAttribute.Version;
                    classVersionAttribute.Version = version;
                }
                else
                {
                    // When the version is missing or does not parse, nothing else is read, so the
                    // in-memory values stay as they were, usually the defaults.
                    this.NeedToBeSaved = true;
                    return;
                }
                ActiveState.ActiveXElement = null;

                // Reads in the same order that SaveToFile writes.
                this.CalculationSettings.DeserializeFrom(userPreferences);
                DeserializeFrom(userPreferences);
            }
            catch (XmlException ex)
            {
                // An XmlException means the file is malformed. Like the general branch, it reports
                // through the logging center without a pop-up, and the detail uses the inner
                // exception's message when there is one.
                MessageLoggingCenter.Instance.ErrorMessage(
                    $"Error occured while loading user preferences from file: {ex.Message}",
                    $"Detailed error while loading user preferences from file: {(ex.InnerException ?? ex).Message}");
            }
            catch (Exception ex)
            {
                MessageLoggingCenter.Instance.ErrorMessage(
                    $"Error occured while loading user preferences from file: {ex.Message}", 
                    $"Detailed error while loading user preferences from file: {(ex.InnerException ?? ex).Message}");
            }
        }
    }
}
