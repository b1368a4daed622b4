/*
 * Binds a label to the ElementType property, using the converter and the no-validation settings
 * that PropertyLabelBinding sets up.
 */
using System.Windows;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public class ElTypeLabelBinding : PropertyLabelBinding
    {
        public ElTypeLabelBinding()
        {
            Path = new PropertyPath("ElementType");
        }
    }
}
