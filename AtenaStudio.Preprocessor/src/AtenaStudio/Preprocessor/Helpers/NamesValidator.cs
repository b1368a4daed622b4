using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Interfaces;
using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// Custom validations of entity names, used through CustomValidationAttribute.
    /// </summary>
    public static class NamesValidator
    {
        /// <summary>
        /// The name of an element type in its dialog must not be used by another element type.
        /// </summary>
        public static ValidationResult ElementTypeName(string name, ValidationContext context)
        {
            var edited = (context?.ObjectInstance as ElementTypeViewModel)?.ElementType;
            int[] exceptIds = edited != null ? new[] { edited.Id } : new int[0];

            if (!string.IsNullOrEmpty(name) &&
                DataCenter.Instance.ElementTypes.ExistsSameNameAs(name, out IProjectEntity sameName, exceptIds))
            {
                return new ValidationResult($"Name \"{name}\" is already used by the entity ID = {sameName.Id}.");
            }

            return ValidationResult.Success;
        }
    }
}
