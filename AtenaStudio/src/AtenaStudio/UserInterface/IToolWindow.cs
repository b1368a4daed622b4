/*
 * Contract for tool windows: ClearContent empties what the window shows.
 */
namespace AtenaStudio.UserInterface
{
    public interface IToolWindow
    {
        void ClearContent();
    }
}
