namespace AtenaStudio.Preprocessor.Ifc.Import.Ifc4
{
    /// <summary>
    /// Test klasa
    /// </summary>
    internal class Test
    {
        /// <summary>
        /// Test Metoda
        /// </summary>
        internal static string TestMethod()
        {
            // Returns a fixed marker string for the IFC4 import namespace.
            return "Test4";
        }
    }

}
