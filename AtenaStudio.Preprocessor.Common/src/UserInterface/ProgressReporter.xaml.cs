/*
 * Code-behind for a progress control whose DataContext is the ProgressReporterController
 * singleton. Its static methods forward straight to that same singleton, so code anywhere can
 * start, update and stop progress without holding a reference to the control.
 */
using System.Windows;
using System.Windows.Controls;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for ProgressReporter.xaml
    /// </summary>
    public partial class ProgressReporter : System.Windows.Controls.UserControl
    {
        public ProgressReporter()
        {
            InitializeComponent();
            // Every ProgressReporter instance binds to the same controller, so all of them show
            // the same progress.
            this.DataContext = ProgressReporterController.Instance;
        }
        public static void StartIndeterminate()
        {
            ProgressReporterController.Instance.StartIndeterminate();
        }

        /// <summary>
        /// This overload calls StartIndeterminateCustom, not StartIndeterminate.
        /// </summary>
        public static void StartIndeterminate(string text)
        {
            ProgressReporterController.Instance.StartIndeterminateCustom(text);
        }

        public static void StartNumeric(int min, int max)
        {
            ProgressReporterController.Instance.StartNumeric(min, max);
        }

        /// <summary>
        /// Each Start variant maps one-to-one onto the controller method of the same name.
        /// </summary>
        public static void StartNumericCustom(int min, int max, string text)
        {
            ProgressReporterController.Instance.StartNumericCustom(min, max, text);
        }

        public static void StartNumericQuiet(int min, int max)
        {
            ProgressReporterController.Instance.StartNumericQuiet(min, max);
        }

        public static void StartPercentage(int min, int max)
        {
            ProgressReporterController.Instance.StartPercentage(min, max);
        }

        public static void StartPercentageDefault()
        {
            ProgressReporterController.Instance.StartPercentageDefault();
        }

        public static void StartPercentageDefaultQuiet()
        {
            ProgressReporterController.Instance.StartPercentageDefaultQuiet();
        }

        public static void Text(string text)
        {
            ProgressReporterController.Instance.SetText(text);
        }

        public static void Value(int value)
        {
            ProgressReporterController.Instance.SetValue(value);
        }

        public static void Update()
        {
            ProgressReporterController.Instance.Update();
        }

        public static void Stop()
        {
            ProgressReporterController.Instance.Stop();
        }
      }
}
