/*
 * Binds a label to the ShellReinfLayer property, using the converter and the no-validation
 * settings that PropertyLabelBinding sets up.
 */
using System.Windows;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public class CalculatorShellLabelBinding : PropertyLabelBinding
    {
        public CalculatorShellLabelBinding()
        {
            Path = new PropertyPath("ShellReinfLayer");
        }
    }
}
