/*
 * Records one recent file path for subclasses, checking existence once at construction and
 * computing display names from the path on every read.
 */
using System;

using AtenaStudio.Preprocessor.Extensions;
using System.IO;

namespace AtenaStudio.Preprocessor.Base
{
    public abstract class RecentFileRecord
    {
        public RecentFileRecord(string fullPath, bool verify, int shortLength = 80)
        {
            FullPath = fullPath;
            _shortLength = shortLength;
            // With verify false, Exists is taken as true and the disk is never checked.
            if (verify)
                Exists = File.Exists(fullPath);
            else
                Exists = true;
        }

        private int _shortLength;

        public bool Exists { get; private set; }
        public string FullPath { get; private set; }
        public string ShortenPath { get { return FullPath.ShortenPath(_shortLength); } }
        public string FileName { get { return System.IO.Path.GetFileName(FullPath); } }
        /// <summary>
        /// Doubles each underscore, so my_file.txt becomes my__file.txt, which WPF access-key text
        /// shows as a literal underscore.
        /// </summary>
        public string SafeFileName { get { return FileName.Replace("_", "__"); } }
        public string KeyGesture { get; set; }
    }
}
