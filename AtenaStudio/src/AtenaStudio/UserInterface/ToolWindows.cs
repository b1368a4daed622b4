/*
 * Identifies the tool windows, from steps and monitors to output, message and error panes.
 */
namespace AtenaStudio.UserInterface
{
    public enum ToolWindows
    {
        Steps,
        Monitors,
        StructureToolbox,
        Output,
        Message,
        Error
    }
}
