/*
 * Code-behind for a dialog that picks the pixel size of a clipboard copy: either the window size
 * passed to the constructor, or values the user types. The static fields remember the last
 * user-defined size and which radio button was chosen, across every instance for the application's
 * lifetime. Checking a radio button fills both text boxes through the XDimension and YDimension
 * setters. OK reparses the boxes only in user-defined mode and caches the result, and callers read
 * XDimension and YDimension once DialogResult is true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AtenaStudio.UserInterface
{
    /// <summary>
    /// Interaction logic for CopyToClipboardDialog.xaml
    /// </summary>
    public partial class CopyToClipboardDialog : Window
    {
        #region Variables
        private int currentWindowWidth;
        private int currentWindowHeight;
        private int xDimension;
        private int yDimension;
        /// <summary>
        /// Defaults for user-defined mode until OK is first pressed in that mode; shared by all
        /// instances.
        /// </summary>
        private static int savedXDimension = 800;
        private static int savedYDimension = 600;
        private static bool savedUserDefinedIsChecked = false;
        #endregion

        #region Constructors
        public CopyToClipboardDialog(int currentWindowWidth, int currentWindowHeight)
        {
            this.InitializeComponent();

            this.currentWindowWidth = currentWindowWidth;
            this.currentWindowHeight = currentWindowHeight;

            #region 1. Restore values from cache
            // This must follow the field assignments above, because a change to IsChecked raises
            // the matching Checked handler, which reads currentWindowWidth and currentWindowHeight
            // or the saved sizes.
            if (savedUserDefinedIsChecked)
                this.radioUserDefined.IsChecked = true;
            else
                this.radioAccordingToWindow.IsChecked = true;
            #endregion
            MainWindow.SetOwnerAndIconOf(this);
        }
        #endregion

        #region Properties
        public int XDimension
        {
            get { return this.xDimension; }
            // The setter also writes the value into its text box, so the field and the displayed
            // text stay in step.
            set
            {
                this.xDimension = value;
                this.txtXDimension.Text = value.ToString();
            }
        }

        public int YDimension
        {
            get { return this.yDimension; }
            set
            {
                this.yDimension = value;
                this.txtYDimension.Text = value.ToString();
            }
        }
        #endregion
        #region Event Handlers
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.radioUserDefined.IsChecked.GetValueOrDefault())
            {
                // Writes the backing fields directly, so the text boxes are not rewritten; text
                // that fails to parse leaves 0, so an empty box gives 0.
                int.TryParse(txtXDimension.Text, out xDimension);
                int.TryParse(txtYDimension.Text, out yDimension);

                #region 1. Save values to cache
                savedXDimension = this.XDimension;
                savedYDimension = this.YDimension;
                #endregion
            }
            #region 2. Save values to cache
            // The mode is cached in either case, so a dialog closed in window mode reopens in
            // window mode.
            savedUserDefinedIsChecked = this.radioUserDefined.IsChecked.GetValueOrDefault();
            #endregion
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void txtDimension_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects each piece of typed input that is not an unsigned integer: "7" passes, while
            // "-" or a letter is marked handled and never reaches the box.
            uint value = 0;
            if (!uint.TryParse(e.Text, out value))
            {
                e.Handled = true;
            }
        }

        private void radioAccordingToWindow_Checked(object sender, RoutedEventArgs e)
        {
            XDimension = currentWindowWidth;
            YDimension = currentWindowHeight;
            // In window mode the size comes from the window, so the dimension inputs are disabled.
            spDimensions.IsEnabled = false;
        }

        private void radioUserDefined_Checked(object sender, RoutedEventArgs e)
        {
            XDimension = savedXDimension;
            YDimension = savedYDimension;
            spDimensions.IsEnabled = true;
        }
        #endregion
    }
}
