/*
 * Pairs a result file string with a description, and both stay writable after construction.
 */
namespace AtenaStudio.ObjectModel
{
    public class ResultFileObject
    {
        /// <summary>
        /// Stores both arguments unchanged, without null or empty checks.
        /// </summary>
        public ResultFileObject(string resultFile, string description)
        {
            ResultFile = resultFile;
            Description = description;
        }

        public string ResultFile { get; set; }
        public string Description { get; set; }
    }
}
