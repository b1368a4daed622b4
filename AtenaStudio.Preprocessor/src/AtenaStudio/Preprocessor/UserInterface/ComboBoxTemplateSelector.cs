/*
 * Gives a ComboBox one template for its closed selection box and another for its drop-down
 * entries. It walks up the visual tree from the container until it reaches either a ComboBoxItem,
 * which means a drop-down entry, or the ComboBox itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public class ComboBoxTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SelectedItemTemplate { get; set; }
        public DataTemplate DropdownItemsTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item == null && container == null && SelectedItemTemplate != null)
            {
                return SelectedItemTemplate;
            }
            var iterator = container;
            // The walk stops at the first ComboBoxItem or ComboBox ancestor, or at the tree root,
            // where the parent is null. Every result other than a ComboBoxItem gets
            // SelectedItemTemplate.
            while (iterator != null && !(iterator is ComboBoxItem || iterator is ComboBox))
            {
                iterator = VisualTreeHelper.GetParent(iterator);
            }
            if (iterator is ComboBoxItem)
            {
                return DropdownItemsTemplate;
            }
            return SelectedItemTemplate;
        }
    }
}
