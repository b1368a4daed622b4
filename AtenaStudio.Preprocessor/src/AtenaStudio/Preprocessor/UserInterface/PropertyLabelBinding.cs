/*
 * Binding bases with every validation option turned off. PropertyLabelBinding adds a
 * PropertyNameToLabelConverter and serves as the base of the label bindings, which only set a
 * Path.
 */
using AtenaStudio.Preprocessor.Base;
using System.Windows.Data;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public class PropertyLabelBinding : NonValidatedBinding
    {
        public PropertyLabelBinding()
        {
            Converter = new PropertyNameToLabelConverter();
        }
    }

    public class NonValidatedBinding : Binding
    {
        /// <summary>
        /// This path-taking constructor sets the same four flags as the parameterless one.
        /// </summary>
        public NonValidatedBinding(string path)
        {
            Path = new System.Windows.PropertyPath(path);

            NotifyOnValidationError = false;
            ValidatesOnDataErrors = false;
            ValidatesOnNotifyDataErrors = false;
            ValidatesOnExceptions = false;
        }

        public NonValidatedBinding()
        {
            NotifyOnValidationError = false;
            ValidatesOnDataErrors = false;
            ValidatesOnNotifyDataErrors = false;
            ValidatesOnExceptions = false;
        }
    }
}
