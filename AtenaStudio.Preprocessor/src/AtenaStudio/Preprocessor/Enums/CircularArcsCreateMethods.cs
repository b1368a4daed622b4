/*
 * Lists the input methods for a circular arc, each taking three inputs. The display text for each
 * value is looked up by name in the Commands localization resources.
 */
using AtenaStudio.Localization;
using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Enums
{
    /// <summary>
    /// Circular arc input method.
    /// </summary>
    public enum CircularArcsCreateMethods
    {
        /// <summary>
        /// Name is a resource key, not display text, so renaming a key here means renaming it in
        /// the Commands resources as well.
        /// </summary>
        [Display(Name = "CenterStartAngle", ResourceType = typeof(AtenaStudio.Localization.Commands))]
        CenterStartAngle = 0,
        [Display(Name = "StartEndRadius", ResourceType = typeof(AtenaStudio.Localization.Commands))]
        StartEndRadius = 1,
        [Display(Name = "StartInteriorEnd", ResourceType = typeof(AtenaStudio.Localization.Commands))]
        StartInteriorEnd = 2,
        [Display(Name = "StartEndInterior", ResourceType = typeof(AtenaStudio.Localization.Commands))]
        StartEndInterior = 3,
        [Display(Name = "StartEndDirectionAtStart", ResourceType = typeof(AtenaStudio.Localization.Commands))]
        StartEndDirectionAtStart = 4,
        [Display(Name = "StartDirectionAtStartEnd", ResourceType = typeof(AtenaStudio.Localization.Commands))]
        StartDirectionAtStartEnd = 5,
    }
}
