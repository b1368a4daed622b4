/*
 * Builds WPF data templates in code whose visual tree is a private ContentControl. The caller's
 * factory delegate is stored on the template's element factory, so each control the template
 * creates receives it as a dependency property value. The property-changed callback then invokes
 * the factory and puts the result into Content. The grid variant passes the control's DataContext
 * to the factory and runs it again whenever that context changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Builds data templates from code: each time a template is applied, the factory makes a new
    /// element, which is shown as the content of the templated item.
    /// </summary>
    public static class TemplateGenerator
    {
        private sealed class TemplateGeneratorControl : ContentControl
        {
            /// <summary>
            /// Holds a parameterless factory, so its content does not depend on the templated item.
            /// </summary>
            internal static readonly DependencyProperty FactoryProperty = DependencyProperty.Register(
                "Factory", typeof(Func<object>), typeof(TemplateGeneratorControl), new PropertyMetadata(null, factoryChanged));

            internal static readonly DependencyProperty GridFactoryProperty = DependencyProperty.Register(
                "GridFactory", typeof(Func<object, object>), typeof(TemplateGeneratorControl), new PropertyMetadata(null, gridFactoryChanged));

            private static void factoryChanged(DependencyObject instance, DependencyPropertyChangedEventArgs args)
            {
                var control = (TemplateGeneratorControl)instance;
                var factory = (Func<object>)args.NewValue;
                control.Content = factory?.Invoke();
            }

            /// <summary>
            /// Runs when the template sets the value on a new control, so each instance subscribes
            /// to its own DataContextChanged.
            /// </summary>
            private static void gridFactoryChanged(DependencyObject instance, DependencyPropertyChangedEventArgs args)
            {
                var control = (TemplateGeneratorControl)instance;
                // Removing before adding keeps a repeated set from attaching the handler twice,
                // which would call the factory twice per change.
                control.DataContextChanged -= control.onDataContextChanged;
                control.DataContextChanged += control.onDataContextChanged;
                // If DataContext is not yet set, the factory receives null here and runs again
                // once the context arrives.
                control.Content = ((Func<object, object>)args.NewValue)?.Invoke(control.DataContext);
            }

            // A grid cell is built for its row item, so it is rebuilt when the row item changes.
            private void onDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
            {
                var factory = (Func<object, object>)GetValue(GridFactoryProperty);
                Content = factory?.Invoke(e.NewValue);
            }
        }

        public static DataTemplate CreateDataTemplate(Func<object> factory)
        {
            // Fails at template creation instead of giving controls with empty content.
            if (factory == null)
                throw new ArgumentNullException(nameof(factory));

            // Every control this template creates shares the same factory delegate but calls it
            // separately, so each gets its own content.
            var elementFactory = new FrameworkElementFactory(typeof(TemplateGeneratorControl));
            elementFactory.SetValue(TemplateGeneratorControl.FactoryProperty, factory);
            return new DataTemplate(typeof(DependencyObject)) { VisualTree = elementFactory };
        }

        public static DataTemplate CreateGridDataTemplate(Func<object, object> factory)
        {
            if (factory == null)
                throw new ArgumentNullException(nameof(factory));

            var elementFactory = new FrameworkElementFactory(typeof(TemplateGeneratorControl));
            elementFactory.SetValue(TemplateGeneratorControl.GridFactoryProperty, factory);
            return new DataTemplate(typeof(DependencyObject)) { VisualTree = elementFactory };
        }
    }
}
