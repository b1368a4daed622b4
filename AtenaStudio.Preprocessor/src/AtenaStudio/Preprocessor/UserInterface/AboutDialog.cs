/*
 * Shows a window owned by a given parent, titled from the contentName element's ProductTitle, then
 * loads maintenance features and redraws the viewports.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.UserInterface;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    ///     Interaction logic for AboutDialog.xaml
    /// </summary>
    public partial class AboutDialog : Window
    {
        protected AboutDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Chains to the protected constructor so that contentName exists before its title is read.
        /// </summary>
        public AboutDialog(Window parent) : this()
        {
            Owner = parent;
            if (parent != null)
                Icon = parent.Icon;
            this.Title = contentName.ProductTitle;
            HaspHelper.LoadMaintenanceFeatures(true);
            PreWindowManager.Instance.RedrawAllViewports(false, true);
        }
    }
}
