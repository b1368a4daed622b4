/*
 * A shell holds face Entity references, a parallel orientation flag for each face, and whether it
 * is closed. AddFace keeps the two lists the same length. Anything added directly to the public
 * Faces or FaceOrientations list must be matched in the other.
 */
using System.Collections.Generic;

namespace AtenaStudio.Preprocessor.Iges
{
    public sealed class Shell
    {
        public Shell(bool isClosed, int? lineNumber)
        {
            IsClosed = isClosed;
            Faces = new List<Entity>();
            FaceOrientations = new List<bool>();
            LineNumber = lineNumber;
        }

        public int? LineNumber { get; private set; }

        public bool IsClosed { get; private set; }
        public List<bool> FaceOrientations { get; private set; }
        public List<Entity> Faces { get; private set; }
        public int FaceCount { get { return Faces.Count; } }

        public void AddFace(Entity face, bool orientation)
        {
            Faces.Add(face);
            FaceOrientations.Add(orientation);
        }
    }
}
