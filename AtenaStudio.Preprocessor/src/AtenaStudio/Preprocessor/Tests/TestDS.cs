/*
 * Offers a CreateSubmenus entry point matching TestCC's that adds nothing to the menu.
 */
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.Tests
{
    public static class TestDS
    {
        #region Methods

        public static void CreateSubmenus(MenuItem menuItem)
        {
        }

        #endregion
    }
}
