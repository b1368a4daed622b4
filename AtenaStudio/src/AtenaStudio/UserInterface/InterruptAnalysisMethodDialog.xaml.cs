/*
 * A modal dialog in which the user picks how an analysis interrupt should stop. Each radio
 * button's Checked handler records its choice in StopMethod. OK or Cancel then sets DialogResult,
 * which closes a dialog shown with ShowDialog.
 */
using System.Windows;
using RennoVex;

namespace AtenaStudio.UserInterface
{
    /// <summary>
    /// Dialog for determining how the Interrupt Analysis command will execute.
    /// </summary>
    public partial class InterruptAnalysisMethodDialog : Window
    {
        /// <summary>
        /// Holds the enum's default value until a radio button's Checked event fires, so it is
        /// meaningful only after a choice has been checked.
        /// </summary>
        public StopExecutionMethod StopMethod { get; set; }

        public InterruptAnalysisMethodDialog()
        {
            InitializeComponent();
            MainWindow.SetOwnerAndIconOf(this);
        }

        private void OnOKClick(object sender, RoutedEventArgs e)
        {
            // On a window shown with ShowDialog, setting DialogResult closes it and makes
            // ShowDialog return this value.
            DialogResult = true;
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        // Set stopMethod to the method that was selected.
        private void radioInterruptAfterStep_Checked(object sender, RoutedEventArgs e)
        {
            StopMethod = StopExecutionMethod.AfterStep;
        }

        private void radioInterruptAfterIteration_Checked(object sender, RoutedEventArgs e)
        {
            StopMethod = StopExecutionMethod.AfterIteration;
        }

        private void radioInterruptAfterASAP_Checked(object sender, RoutedEventArgs e)
        {
            StopMethod = StopExecutionMethod.ASAP;
        }
    }
}
