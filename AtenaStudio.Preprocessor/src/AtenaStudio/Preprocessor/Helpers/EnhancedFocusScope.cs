/*
 * Turning on the attached IsEnhancedFocusScope flag hooks a GotKeyboardFocus handler on the
 * element, which also hears events already marked handled. Each focus change inside the element
 * records the newly focused element in a private attached property on the nearest flagged
 * ancestor. SetFocusOnActiveElementInScope later walks up from any element to that nearest scope
 * and refocuses the recorded element. Scope lookup climbs the visual tree and falls back to the
 * logical tree, so nested scopes each remember only the focus that lands directly within them.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace AtenaStudio.Preprocessor.Base
{
    /// <summary>
    /// A focus scope that remembers the element inside it that last had keyboard focus, so focus can
    /// be put back there (e.g. when the mouse enters a panel).
    /// </summary>
    public static class EnhancedFocusScope
    {
        public static readonly DependencyProperty IsEnhancedFocusScopeProperty =
            DependencyProperty.RegisterAttached("IsEnhancedFocusScope", typeof(bool), typeof(EnhancedFocusScope),
                new FrameworkPropertyMetadata(false, onIsEnhancedFocusScopeChanged));

        /// <summary>
        /// Registered privately, so the remembered element is set only by onGotKeyboardFocus.
        /// </summary>
        private static readonly DependencyProperty ActiveElementProperty =
            DependencyProperty.RegisterAttached("ActiveElement", typeof(IInputElement), typeof(EnhancedFocusScope),
                new FrameworkPropertyMetadata(null));

        public static bool GetIsEnhancedFocusScope(DependencyObject element)
        {
            return (bool)element.GetValue(IsEnhancedFocusScopeProperty);
        }

        public static void SetIsEnhancedFocusScope(DependencyObject element, bool value)
        {
            element.SetValue(IsEnhancedFocusScopeProperty, value);
        }

        /// <summary>
        /// Focuses the element last focused in the scope that holds the given element; without a
        /// remembered element the given element itself gets focus.
        /// </summary>
        public static void SetFocusOnActiveElementInScope(DependencyObject element)
        {
            if (element == null)
                return;

            var scope = findScope(element);
            var active = scope?.GetValue(ActiveElementProperty) as IInputElement;
            // A remembered element that is now hidden or disabled is dropped, and the given
            // element is used instead.
            if (active is UIElement uiElement && (!uiElement.IsVisible || !uiElement.IsEnabled))
                active = null;

            var target = active ?? element as IInputElement;
            // Skipped when focus already lies on or within the target, so focus inside the target
            // is not pulled back onto it.
            if (target != null && !target.IsKeyboardFocusWithin)
                Keyboard.Focus(target);
        }

        private static void onIsEnhancedFocusScopeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is UIElement element))
                return;

            if ((bool)e.NewValue)
                element.AddHandler(Keyboard.GotKeyboardFocusEvent, new KeyboardFocusChangedEventHandler(onGotKeyboardFocus), true);
            else
                element.RemoveHandler(Keyboard.GotKeyboardFocusEvent, new KeyboardFocusChangedEventHandler(onGotKeyboardFocus));
        }

        private static void onGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var scope = sender as DependencyObject;
            // Only the innermost scope remembers the element.
            if (scope != null && e.NewFocus is DependencyObject focused && findScope(focused) == scope)
                scope.SetValue(ActiveElementProperty, e.NewFocus);
        }

        private static DependencyObject findScope(DependencyObject element)
        {
            for (var current = element; current != null; current = parentOf(current))
            {
                if (GetIsEnhancedFocusScope(current))
                    return current;
            }
            return null;
        }

        private static DependencyObject parentOf(DependencyObject element)
        {
            if (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
                return VisualTreeHelper.GetParent(element) ?? LogicalTreeHelper.GetParent(element);
            return LogicalTreeHelper.GetParent(element);
        }
    }
}
