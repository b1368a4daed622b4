/*
 * Holds the text of a titled, dockable preview pane; Text is written through the base SetProperty
 * helper so that views bound to it can see the new string.
 */
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.T3d;
using AtenaStudio.Preprocessor.UserInterface;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class InpPreviewViewModel : AnchorableViewModel
    {

        /// <summary>
        /// Backing field for Text; it stays null until something assigns it.
        /// </summary>
        private string text;
        public InpPreviewViewModel(string title)
            : base(title, AnchorableWindows.InpPreview)
        {
        }

        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                SetProperty(ref text, value);
            }
        }
    }
}
