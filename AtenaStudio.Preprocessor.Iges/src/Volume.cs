using System.Collections.Generic;

namespace AtenaStudio.Preprocessor.Iges
{
    /// <summary>
    /// Solid bounded by an outer shell and any number of void shells.
    /// </summary>
    public sealed class Volume
    {
        public Volume(int id, Entity shell, bool orientation, int? lineNumber)
        {
            ID = id;
            UnderlyingShell = shell;
            ShellOrientation = orientation;
            LineNumber = lineNumber;
            VoidShells = new List<Entity>();
            VoidShellsOrientations = new List<bool>();
        }

        public int ID { get; private set; }
        public string Name { get; set; }
        public int? LineNumber { get; private set; }

        /// <summary>
        /// Shell representing outer boundary of volume.
        /// </summary>
        public Entity UnderlyingShell { get; private set; }
        /// <summary>
        /// Orientation flag of the outer shell as read from the file.
        /// </summary>
        public bool ShellOrientation { get; private set; }

        /// <summary>
        /// Shells bounding voids inside the volume.
        /// </summary>
        public List<Entity> VoidShells { get; private set; }

        /// <summary>
        /// Determines if the shell orientation is reversed or not. This field should always have the same number of items as VoidShells.
        /// </summary>
        public List<bool> VoidShellsOrientations { get; private set; }

        public int VoidShellsCount { get { return VoidShells.Count; } }

        /// <summary>
        /// Keeps VoidShells and VoidShellsOrientations the same length.
        /// </summary>
        public void AddVoidShell(Entity voidShell, bool orientation)
        {
            VoidShells.Add(voidShell);
            VoidShellsOrientations.Add(orientation);
        }

        public override string ToString()
        {
            return string.Format("ID: {0}", ID);
        }
    }
}
