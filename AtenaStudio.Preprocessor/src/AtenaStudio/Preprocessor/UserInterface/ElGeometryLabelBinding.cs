/*
 * Binds a label to the ElementGeometry property, using the converter and the no-validation
 * settings that PropertyLabelBinding sets up.
 */
using System.Windows;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public class ElGeometryLabelBinding : PropertyLabelBinding
    {
        public ElGeometryLabelBinding()
        {
            Path = new PropertyPath("ElementGeometry");
        }
    }
}
