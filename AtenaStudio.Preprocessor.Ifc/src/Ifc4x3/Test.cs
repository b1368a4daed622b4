namespace AtenaStudio.Preprocessor.Ifc.Import.Ifc4x3
{
    /// <summary>
    /// Test klasa
    /// </summary>
    internal static class Test
    {
        /// <summary>
        /// Test Metoda
        /// </summary>
        internal static string TestMethod()
        {
            // Returns a fixed marker string for the IFC4x3 import namespace.
            return "Test4x3";
        }
    }

}
