/*
 * Panels the structure toolbox can display, plus None as a no-panel value.
 */
namespace AtenaStudio.UserInterface
{
    public enum StructureToolboxPanel
    {
        ViewSettings,
        Selections,
        LabelsSignal,
        VisibleDomain,
        ViewManager,
        None, // to close structure toolbox
    }
}
