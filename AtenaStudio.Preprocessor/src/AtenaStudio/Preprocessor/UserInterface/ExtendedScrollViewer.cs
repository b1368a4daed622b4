/*
 * Scroll viewer that reacts to the mouse wheel only while its vertical scroll bar is shown.
 * Otherwise neither override acts, and the wheel event is left to the surrounding controls.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public class ExtendedScrollViewer : ScrollViewer
    {
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            if (ComputedVerticalScrollBarVisibility == Visibility.Visible)
                base.OnMouseWheel(e);
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            if (ComputedVerticalScrollBarVisibility == Visibility.Visible)
                base.OnMouseWheel(e);
        }
    }
}
