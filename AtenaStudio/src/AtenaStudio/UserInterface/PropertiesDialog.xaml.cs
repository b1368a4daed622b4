/*
 * Shows a property editor for a diagram or structure document. BindToViewModel picks the matching
 * view from the view model's type, titles the window, and binds the view model as DataContext.
 * SupportsDocumentType tells callers which document windows can be edited here.
 */
using AtenaStudio.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.UserInterface
{
    /// <summary>
    /// Interaction logic for PropertiesDialog.xaml
    /// </summary>
    public partial class PropertiesDialog : Window
    {
        private static readonly Type[] supportedDocumentTypes = new Type[] { typeof(DiagramWindow), typeof(StructureWindow) };

        public PropertiesDialog()
        {
            InitializeComponent();
            MainWindow.SetOwnerAndIconOf(this);
        }

        public void BindToViewModel(DialogViewModel viewModel)
        {
            // The two checks are independent; a view model of neither type still becomes the
            // DataContext but leaves the content and title unchanged.
            if (viewModel is DiagramPropertiesViewModel)
            {
                contentBorder.Child = new DiagramPropertiesView();
                this.Title = "Diagram properties";
            }
            if (viewModel is StructurePropertiesViewModel)
            {
                contentBorder.Child = new StructurePropertiesView();
                this.Title = "Structure properties";
            }
            this.DataContext = viewModel;
        }

        public static bool SupportsDocumentType(Type documentType)
        {
            // Derived types match too, so a subclass of DiagramWindow is supported.
            return System.Linq.Enumerable.Any(supportedDocumentTypes, t => documentType == t || documentType.IsSubclassOf(t));
        }

        private void buttonOKClick(object sender, RoutedEventArgs e)
        {
            // The click closes the window only when no view model is bound.
            if (DataContext == null)
            {
                this.Close();
            }
        }
    }
}
