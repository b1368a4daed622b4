/*
 * Supplies an empty menu builder for a second test group; CreateSubmenus leaves the given menu
 * item unchanged.
 */
namespace AtenaStudio.Preprocessor.Tests
{
    using System.Windows;
    using System.Windows.Controls;
    using CALMENO.GeometryLibrary;
    using AtenaStudio.Preprocessor.Commands;
    using AtenaStudio.Preprocessor.Data;
    using AtenaStudio.Preprocessor.Data.GeometricModel;
    using AtenaStudio.Preprocessor.Data.Storage;

    public static class TestZJ
    {
        public static void CreateSubmenus(MenuItem menuItem)
        {
        }
    }
}
