/*
 * Returns a fixed marker string for the IFC4x1 import namespace.
 */
namespace AtenaStudio.Preprocessor.Ifc.Import.Ifc4x1
{
    internal class Test
    {
        internal static string TestMethod()
        {
            return "Test4x1";
        }
    }
}
