/*
 * A plain data holder pairing an ID and a name with a checked flag.
 */
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.UserInterface
{
    public class CheckedListItem
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public bool IsChecked { get; set; }
    }
}
