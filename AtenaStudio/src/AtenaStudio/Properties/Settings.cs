/*
 * Keeps the main window's size, position and state, and the last e-mail address entered for a
 * report, as user-scoped settings. Each setting is stored under its property name. A setting that
 * has no saved value falls back to its DefaultSettingValue. All access goes through the one
 * Default instance. Values written here last beyond the current run only once Save on the base
 * class is called.
 */
using System.Configuration;
using System.Windows;

namespace AtenaStudio.Properties
{
    /// <summary>
    /// The studio's user settings: main window placement and the last report e-mail address.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that its values can be read and written from more
        /// than one thread.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default => defaultInstance;

        /// <summary>
        /// The default text "1200" is converted to a double by the settings system. The indexer key
        /// must match the property name exactly, or the lookup fails.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("1200")]
        public double MainWindowWidth
        {
            get { return (double)this["MainWindowWidth"]; }
            set { this["MainWindowWidth"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("800")]
        public double MainWindowHeight
        {
            get { return (double)this["MainWindowHeight"]; }
            set { this["MainWindowHeight"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("50")]
        public double MainWindowPositionLeft
        {
            get { return (double)this["MainWindowPositionLeft"]; }
            set { this["MainWindowPositionLeft"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("50")]
        public double MainWindowPositionTop
        {
            get { return (double)this["MainWindowPositionTop"]; }
            set { this["MainWindowPositionTop"] = value; }
        }

        /// <summary>
        /// The default text "Normal" is parsed to WindowState.Normal when no state has been saved
        /// yet.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Normal")]
        public WindowState MainWindowState
        {
            get { return (WindowState)this["MainWindowState"]; }
            set { this["MainWindowState"] = value; }
        }

        /// <summary>
        /// An empty default means no address has been entered yet.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastReportEmailAddress
        {
            get { return (string)this["LastReportEmailAddress"]; }
            set { this["LastReportEmailAddress"] = value; }
        }
    }
}
