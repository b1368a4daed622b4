/*
 * Lets a controller signal its text box to select all text.
 */
namespace AtenaStudio.UserInterface
{
    public delegate void SelectAllEventHandler(ITextBoxController sender);

    public interface ITextBoxController
    {
        event SelectAllEventHandler SelectAllTextInTextBox;
    }
}
