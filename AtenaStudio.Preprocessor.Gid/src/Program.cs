/*
 * Opens a file and imports its materials only when the extension is exactly ".mat", compared
 * case-sensitively. Any other file is opened and closed without being read. Returns true unless
 * opening or importing throws.
 */
using System.IO;

namespace AtenaStudio.Preprocessor.Gid
{
    internal class Program
    {
        public static bool ReadFile(string inputFilename, bool advanced)
        {
            FileStream inputFile = new FileStream(inputFilename, FileMode.Open);

            long inputFileLength = inputFile.Length;

            StreamReader inputSR = new StreamReader(inputFile);

            if (Path.GetExtension(inputFilename) == ".mat")
            {
                GidMaterialImporterOld.ImportMaterials(inputSR);
            }

            inputFile.Close();
            return true;
        }
    }
}
