/*
 * Binds a label to the Model property, using the converter and the no-validation settings that
 * PropertyLabelBinding sets up.
 */
using System.Windows;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public class FEMeshParamsLabelBinding : PropertyLabelBinding
    {
        public FEMeshParamsLabelBinding()
        {
            Path = new PropertyPath("Model");
        }
    }
}
