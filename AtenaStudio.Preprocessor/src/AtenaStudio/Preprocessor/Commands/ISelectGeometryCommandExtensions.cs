/*
 * Saves and restores the selection entity type on a geometry-selecting command through the shared
 * SelectionManager.
 */
using AtenaStudio.Preprocessor.Graphics;

namespace AtenaStudio.Preprocessor.Commands
{
    public static class ISelectGeometryCommandExtensions
    {
        public static void SaveSelectionType(this ISelectGeometryCommand command)
        {
            command.SavedSelectionType = SelectionManager.Instance.SelectionEntityType;
        }

        public static void SelectAccordingToSavedSelectionType(this ISelectGeometryCommand command)
        {
            if (command.SavedSelectionType != SelectionEntityType.None)
            {
                SelectionManager.Instance.SelectOnly(command.SavedSelectionType, true);
            }
            else
            {
                // When None was saved, the command switches to geometry selection and stores the
                // resulting type, so a later call restores that type directly.
                SelectionManager.Instance.SelectOnlyGeometry();
                command.SavedSelectionType = SelectionManager.Instance.SelectionEntityType;
            }
        }
    }
}
