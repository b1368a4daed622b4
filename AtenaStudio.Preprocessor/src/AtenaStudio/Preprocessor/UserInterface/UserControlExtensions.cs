/*
 * Makes a WPF ToolBar's overflow button visible only while it is enabled. It binds the button's
 * Visibility to its own IsEnabled through BooleanToVisibilityConverter, so a disabled button is
 * collapsed. The binding is applied at once if the toolbar is already loaded, otherwise on its
 * first Loaded event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public static class UserControlExtensions
    {

        public static void FixToolbarOverflow(this UserControl userControl, ToolBar toolBar)
        {
            Action fixup = () =>
            {
                // The button is looked up as a named part of the applied template; if no part of
                // that name is found, nothing is changed.
                System.Windows.Controls.Primitives.ButtonBase overflowButton = toolBar.Template.FindName("OverflowButton", toolBar) as System.Windows.Controls.Primitives.ButtonBase;
                if (overflowButton != null)
                {
                    Binding binding = new Binding { RelativeSource = RelativeSource.Self, Path = new PropertyPath("IsEnabled"), Converter = new BooleanToVisibilityConverter() };
                    overflowButton.SetBinding(UIElement.VisibilityProperty, binding);
                }
            };

            if (toolBar.IsLoaded)
                fixup();
            else
            {
                // Declared as null first so that the lambda can refer to itself and unsubscribe,
                // which makes it run only once.
                RoutedEventHandler handler = null;
                handler = (s, e) =>
                {
                    fixup();
                    toolBar.Loaded -= handler;
                };
                toolBar.Loaded += handler;
            }
        }
    }
}
