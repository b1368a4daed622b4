/*
 * Turns a split button whose drop-down is a Menu into a picker whose face shows the icon of the
 * last clicked entry. The Menu's first item acts as a root. On load its child items get a click
 * handler. On each opening the root is shrunk, hidden and its submenu opened, so only the children
 * show. A click copies the child's icon source into a new Image that becomes the button content.
 */
using Xceed.Wpf.Toolkit;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// SplitButton displaying selected item icon (splitbutton content).
    /// </summary>
    public sealed class MenuIconSplitButton : SplitButton
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public MenuIconSplitButton()
        {
            // Loaded wires the child clicks once; Opened runs again on every drop-down.
            this.Loaded += MenuIconSplitButton_Loaded;
            this.Opened += MenuIconSplitButton_Opened;
        }

        private void MenuIconSplitButton_Loaded(object sender, RoutedEventArgs e)
        {
            SplitButton item = sender as SplitButton;
            if (item != null)
            {
                // make shure item.DropDownContent is a menu
                if (item.DropDownContent is System.Windows.Controls.Menu)
                {
                    // link MenuItem clicks
                    MenuItem menuItem = (item.DropDownContent as Menu).Items.OfType<MenuItem>().FirstOrDefault();
                    // Records whether any child lacks an icon, so the debugger stops once after
                    // the loop rather than once per child. Clicking such a child leaves the button
                    // face unchanged.
                    bool error = false; // develompent check
                    foreach (System.Windows.Controls.MenuItem menuItemChode in menuItem.Items.OfType<MenuItem>())
                    {
                        //develompent check
                        if (menuItemChode.Icon == null)
                            error = true;

                       //handle click
                        menuItemChode.Click += MenuItem_Click;
                    }

                    // development check
                    if (error)
                        System.Diagnostics.Debugger.Break();
                }
                else
                    System.Diagnostics.Debugger.Break();
            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem != null && menuItem.Icon != null)
            {
                // A new Image is built because a WPF element can have only one visual parent, and
                // the menu's Image is already the item's icon.
                Image image = new Image();
                // set new content of the MenuIconSplitButton
                image.Source = (menuItem.Icon as System.Windows.Controls.Image).Source;
                this.Content = image;
            }
        }

        private void MenuIconSplitButton_Opened(object sender, RoutedEventArgs e)
        {
            SplitButton item = sender as SplitButton;
            if (item != null)
            {
                // make shure item.DropDownContent is a menu
                if (item.DropDownContent is System.Windows.Controls.Menu)
                {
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
