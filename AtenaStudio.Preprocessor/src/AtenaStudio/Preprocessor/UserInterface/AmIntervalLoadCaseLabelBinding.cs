/*
 * Binds a label to the IntervalLoadCase property, using the converter and the no-validation
 * settings that PropertyLabelBinding sets up.
 */
using System.Windows;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public class AmIntervalLoadCaseLabelBinding : PropertyLabelBinding
    {
        public AmIntervalLoadCaseLabelBinding()
        {
            Path = new PropertyPath("IntervalLoadCase");
        }
    }
}
