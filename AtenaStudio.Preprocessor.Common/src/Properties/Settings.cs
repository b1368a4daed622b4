/*
 * Holds the pre-processor's per-user settings as typed properties over ApplicationSettingsBase.
 * Each property reads and writes the base indexer under its own name, and any value not yet stored
 * comes from its DefaultSettingValue string, converted to the property's type. The program shares
 * one instance, Default; assigning a property changes only the loaded value until Save runs.
 */
using System.Configuration;
using System.Windows;

namespace AtenaStudio.Preprocessor.Properties
{
    /// <summary>
    /// The pre-processor's per-user settings: the main window's place and size, and the folders
    /// last used by the open and import dialogs. Save writes them to the user's configuration.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the new instance so its settings can be used from several threads;
        /// the static initializer builds it once, before Default is first read.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1280")]
        public double MainWindowWidth
        {
            // The key must equal the property name, because the base class finds the setting's
            // attributes and stored value by that name; nameof keeps them in step on a rename. The
            // cast unboxes the stored object, which is a double because the default string "1280"
            // is converted to the property's type.
            get { return (double)this[nameof(MainWindowWidth)]; }
            // Assigning goes through the base indexer, which raises the base class's change
            // events; the width stays in memory only until Save writes it.
            set { this[nameof(MainWindowWidth)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("800")]
        public double MainWindowHeight
        {
            get { return (double)this[nameof(MainWindowHeight)]; }
            set { this[nameof(MainWindowHeight)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("100")]
        public double MainWindowPositionLeft
        {
            get { return (double)this[nameof(MainWindowPositionLeft)]; }
            set { this[nameof(MainWindowPositionLeft)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("100")]
        public double MainWindowPositionTop
        {
            get { return (double)this[nameof(MainWindowPositionTop)]; }
            set { this[nameof(MainWindowPositionTop)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Maximized")]
        public WindowState MainWindowState
        {
            // The default string "Maximized" converts to WindowState.Maximized, and the cast
            // unboxes that enum value.
            get { return (WindowState)this[nameof(MainWindowState)]; }
            set { this[nameof(MainWindowState)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastProjectDirectory
        {
            // Each Last…Directory setting has its own key, so changing one folder leaves the
            // others as they were.
            get { return (string)this[nameof(LastProjectDirectory)]; }
            set { this[nameof(LastProjectDirectory)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastTrajectoryDirectory
        {
            get { return (string)this[nameof(LastTrajectoryDirectory)]; }
            set { this[nameof(LastTrajectoryDirectory)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastAtena2dDirectory
        {
            get { return (string)this[nameof(LastAtena2dDirectory)]; }
            set { this[nameof(LastAtena2dDirectory)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastAtena3dDirectory
        {
            get { return (string)this[nameof(LastAtena3dDirectory)]; }
            set { this[nameof(LastAtena3dDirectory)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastIfcDirectory
        {
            get { return (string)this[nameof(LastIfcDirectory)]; }
            set { this[nameof(LastIfcDirectory)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastIgesDirectory
        {
            get { return (string)this[nameof(LastIgesDirectory)]; }
            set { this[nameof(LastIgesDirectory)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastDxfDirectory
        {
            get { return (string)this[nameof(LastDxfDirectory)]; }
            set { this[nameof(LastDxfDirectory)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastGidDirectory
        {
            get { return (string)this[nameof(LastGidDirectory)]; }
            set { this[nameof(LastGidDirectory)] = value; }
        }
    }
}
