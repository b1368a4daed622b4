/*
 * Binds a label to the Interval property, using the converter and the no-validation settings that
 * PropertyLabelBinding sets up.
 */
using System.Windows;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public class AmIntervalLabelBinding : PropertyLabelBinding
    {
        public AmIntervalLabelBinding()
        {
            Path = new PropertyPath("Interval");
        }
    }
}
