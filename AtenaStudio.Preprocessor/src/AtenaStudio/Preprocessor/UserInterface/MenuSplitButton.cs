using Xceed.Wpf.Toolkit;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// SplitButton which opens the item submenu as opposed to default mode.
    /// </summary>
    public sealed class MenuSplitButton : SplitButton
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public MenuSplitButton()
        {
            this.Opened += MenuSplitButton_Opened;
        }

        private void MenuSplitButton_Opened(object sender, RoutedEventArgs e)
        {
            SplitButton item = sender as SplitButton;
            if (item != null)
            {
                // make shure item.DropDownContent is a menu
                if (item.DropDownContent is System.Windows.Controls.Menu)
                {
                    // This is the same trick as in MenuIconSplitButton: the first MenuItem acts as
                    // a hidden container, and its submenu opens whenever the split button opens.
                    MenuItem menuItem = (item.DropDownContent as Menu).Items.OfType<MenuItem>().FirstOrDefault();
                    if (menuItem != null)
                    {
                        // hide the root menu
                        menuItem.Width = 0;
                        menuItem.Height = 0;
                        menuItem.Visibility = Visibility.Hidden;

                        // open the child menu
                        menuItem.IsSubmenuOpen = true;
                    }
                }
                else
                    System.Diagnostics.Debugger.Break();
            }
        }
    }
}
