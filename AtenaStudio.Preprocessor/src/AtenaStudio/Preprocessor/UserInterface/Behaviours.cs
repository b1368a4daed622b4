/*
 * Provides two XAML behaviours. AvalonEditBehaviour gives an AvalonEdit TextEditor a bindable Text
 * property and keeps it in step both ways. Editor changes are copied into the property, and
 * property changes are written into the document only when the text differs and is not null, which
 * stops each update from echoing back. DataGridBehavior adds an attached DisplayRowNumber flag.
 * Setting the flag to true hooks row-loading and item-change events so that each row header shows
 * its 1-based position. These handlers remove themselves the next time they fire after the flag
 * has been set back to false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ICSharpCode.AvalonEdit;
using Microsoft.Xaml.Behaviors;
using AtenaStudio.Preprocessor.Helpers;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public sealed class AvalonEditBehaviour : Behavior<TextEditor>
    {
        public String Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// BindsTwoWayByDefault means a plain binding without a Mode still sends editor edits back
        /// to the source. The default value is null.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(AvalonEditBehaviour),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    new PropertyChangedCallback(PropertyChangedCallback)));

        protected override void OnAttached()
        {
            base.OnAttached();

            // The subscription happens here because AssociatedObject is set only once the
            // behaviour is attached. OnDetaching removes the same handler so the editor does not
            // keep the behaviour alive.
            if (AssociatedObject != null)
                AssociatedObject.TextChanged += AssociatedObjectOnTextChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            if (AssociatedObject != null)
                AssociatedObject.TextChanged -= AssociatedObjectOnTextChanged;
        }

        private void AssociatedObjectOnTextChanged(object sender, EventArgs eventArgs)
        {
            var textEditor = sender as TextEditor;
            if (textEditor != null && textEditor.Document != null)
            {
                // Setting Text runs PropertyChangedCallback. The callback then finds the document
                // already equal to the new value and does not write it back.
                Text = textEditor.Document.Text;
            }
        }

        private static void PropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var behaviour = dependencyObject as AvalonEditBehaviour;
            if (behaviour != null)
            {
                var textEditor = behaviour.AssociatedObject;
                if (textEditor != null && textEditor.Document != null)
                {
                    var newValue = dependencyPropertyChangedEventArgs.NewValue as string;
                    // The equality check keeps the callback from rewriting a document that already
                    // matches, which would raise TextChanged again. A null value leaves the editor
                    // unchanged, so a source set to null does not clear the text.
                    if (textEditor.Document.Text != newValue && newValue != null)
                    {
                        textEditor.Document.Text = newValue;
                    }
                }
            }
        }
    }

    public class DataGridBehavior : Behavior<DataGrid>
    {
        public static bool GetDisplayRowNumber(DependencyObject target)
        {
            return (bool)target.GetValue(DisplayRowNumberProperty);
        }

        public static void SetDisplayRowNumber(DependencyObject target, bool value)
        {
            target.SetValue(DisplayRowNumberProperty, value);
        }

        /// <summary>
        /// The default is false, so row numbering stays off until it is set to true in XAML or
        /// code.
        /// </summary>
        public static DependencyProperty DisplayRowNumberProperty =
          DependencyProperty.RegisterAttached(
             "DisplayRowNumber",
             typeof(bool),
             typeof(DataGridBehavior),
             new FrameworkPropertyMetadata(false, OnDisplayRowNumberChanged));

        private static void OnDisplayRowNumberChanged(
         DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            var dataGrid = target as DataGrid;
            // Setting the flag to false attaches nothing here. Handlers added earlier detach
            // themselves the next time their event fires.
            if ((bool)e.NewValue)
            {
                // The handler variable is declared as null first so that the lambda can refer to
                // itself when it unsubscribes.
                EventHandler<DataGridRowEventArgs> loadedRowHandler = null;
                loadedRowHandler = (sender, ea) =>
                {
                    if (!GetDisplayRowNumber(dataGrid))
                    {
                        dataGrid.LoadingRow -= loadedRowHandler;
                        return;
                    }
                    // GetIndex is zero-based, so the first row's header shows 1.
                    ea.Row.Header = ea.Row.GetIndex() + 1;
                };
                dataGrid.LoadingRow += loadedRowHandler;

                ItemsChangedEventHandler itemsChangedHandler = null;
                itemsChangedHandler = (sender, ea) =>
                {
                    if (!GetDisplayRowNumber(dataGrid))
                    {
                        dataGrid.ItemContainerGenerator.ItemsChanged -= itemsChangedHandler;
                        return;
                    }
                    // LoadingRow fires only for rows as they are generated, so rows that already
                    // exist keep stale numbers after an insert or removal. This pass renumbers
                    // every realized row. For example, after the second of five rows is removed,
                    // the row that was third gets header 2.
                    WpfHelper.GetVisualChildCollection<DataGridRow>(dataGrid)
                            .ForEach(d => d.Header = d.GetIndex() + 1);
                };
                dataGrid.ItemContainerGenerator.ItemsChanged += itemsChangedHandler;
            }
        }
    }
}
