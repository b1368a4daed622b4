using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SARA_Science.Utils
{
    public static class FileUtils
    {
        /// <summary>
        /// The lines of a text file.
        /// </summary>
        public static List<string> FileToStringList(string path)
        {
            return File.ReadAllLines(path).ToList();
        }
    }
}
