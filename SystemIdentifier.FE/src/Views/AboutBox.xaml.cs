using System;
using System.Reflection;
using System.Windows;
using System.Windows.Navigation;
using System.Diagnostics;

namespace SystemIdentifier.FE.Views {
    /// <summary>
    /// About Window
    /// </summary>
    public partial class AboutBox : Window {
        /// <summary>
        /// Initializes a new instance of the <see cref="AboutBox"/> class.
        /// </summary>
        public AboutBox() : base() {
            InitializeComponent();
        }

        #region LoadInputData

        #region External data

        /// <summary>
        /// Gets the Product name (AssemblyProduct).
        /// </summary>
        public string Product {
            get {
                Attribute[] attributes = Attribute.GetCustomAttributes(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute), false);
                if (attributes.Length == 0) { return ""; }
                return ((AssemblyProductAttribute)attributes[0]).Product;
            }
        }

        /// <summary>
        /// Gets the version information for an assembly (AseemblyVersion).
        /// </summary>
        public string Version {
            get {
                // Shows the runtime assembly version, which can differ from the constants in
                // VersionInfo.
                return string.Format("Version {0}", Assembly.GetExecutingAssembly().GetName().Version);
            }
        }

        /// <summary>
        /// Gets the copyright information for an assembly (AssemblyCopyright).
        /// </summary>
        public string Copyright {
            get {
                Attribute[] attributes = Attribute.GetCustomAttributes(Assembly.GetExecutingAssembly(), typeof(AssemblyCopyrightAttribute), false);
                if (attributes.Length == 0) { return ""; }
                return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
            }
        }

        /// <summary>
        /// Gets the company information for an assembly (AssemblyCompany).
        /// </summary>
        public string Company {
            get {
                Attribute[] attributes = Attribute.GetCustomAttributes(Assembly.GetExecutingAssembly(), typeof(AssemblyCompanyAttribute), false);
                if (attributes.Length == 0) { return ""; }
                return ((AssemblyCompanyAttribute)attributes[0]).Company;
            }
        }
        #endregion
        #endregion
        /// <summary>
        /// Event handler for Navigating Url
        /// </summary>
        /// <param name="sender">source of the event</param>
        /// <param name="e">RequestNavigateEventArgs containing event data</param>
        private void NavigateHomepage(object sender, RequestNavigateEventArgs e) {
            // Only a non-empty URI is opened; the event is marked handled only when a process was
            // started.
            if ((null != e.Uri) && !string.IsNullOrEmpty(e.Uri.OriginalString)) {
                // The absolute URI is passed to the shell, which opens it in the default browser.
                ProcessStartInfo stInfo = new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true };
                Process.Start(stInfo);
                e.Handled = true;
            }
        }
    }
}
