using System.Windows;

namespace AtenaStudio.Preprocessor.UserInterface.UserControls.ElementsLogic.ElementTypes
{
    //! [CalculatorShellDialog]
    /// <summary>
    ///  Logic for preprocessor shell dialog
    /// </summary>
    public partial class CalculatorShellDialog : Window
    {
        /// <summary>
        /// The dialog holds no logic of its own; all content and behaviour come from its XAML.
        /// </summary>
        public CalculatorShellDialog()
        {
            this.InitializeComponent();
        }
    }
    //! [CalculatorShellDialog]
}
