/*
 * Holds the file path, name, module type and UTC save time of a previously saved project. The
 * constructor sets all four, and each property stays writable afterwards.
 */
using System;

namespace AtenaStudio.ObjectModel
{
    public class RecentProjectInfo
    {
        public string FilePath { get; set; }
        public string Name { get; set; }
        public AtenaModule ProjectType { get; set; }
        public DateTime UTCSaveTime { get; set; }

        public RecentProjectInfo(string filepath, string name, AtenaModule projectType, DateTime utcSaveTime)
        {
            this.FilePath = filepath;
            this.Name = name;
            this.ProjectType = projectType;
            this.UTCSaveTime = utcSaveTime;
        }
    }
}
