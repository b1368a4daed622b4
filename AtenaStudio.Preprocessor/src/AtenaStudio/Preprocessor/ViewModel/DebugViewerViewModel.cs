/*
 * Holds the text shown in the debug view pane, which is registered as AnchorableWindows.DebugView,
 * and exposes that text as a bindable property.
 */
using AtenaStudio.Common;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.UserInterface;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class DebugViewerViewModel : AnchorableViewModel
    {
        string text;

        public DebugViewerViewModel(string title)
          : base(title, AnchorableWindows.DebugView)
        {
        }

        public string Text
        {
            get { return text; }
            set { SetProperty(ref text, value, "Text"); }
        }
    }
}
