/*
 * Holds an internal method that returns a fixed marker string from the IFC 2x3 import namespace.
 */
namespace AtenaStudio.Preprocessor.Ifc.Import.Ifc2x3
{
    internal class Test
    {
        internal static string TestMethod() { return "Test2x3"; }
    }
}
