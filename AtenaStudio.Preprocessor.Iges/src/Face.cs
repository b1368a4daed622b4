using System.Collections.Generic;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Iges
{
    /// <summary>
    /// Face bounded by loop entities on a supporting surface entity.
    /// </summary>
    public sealed class Face
    {
        public Face(int id, Entity surface, bool firstLoopIsOuter, List<Entity> loops, int? lineNumber)
        {
            ID = id;
            LineNumber = lineNumber;
            UnderlyingSurfacePointer = surface;
            FirstLoopIsOuter = firstLoopIsOuter;
            Loops = loops;
        }

        public int? LineNumber { get; private set; }
        public int ID { get; private set; }
        public string Name { get; set; }

        /// <summary>
        /// Face supporting surface.
        /// </summary>
        public CcSurface UnderlyingSurface { get { return UnderlyingSurfacePointer.ModelEntity as CcSurface; } }

        /// <summary>
        /// Entity of the supporting surface. The surface geometry is resolved through it on access,
        /// because the surface may not have been processed yet when the face is created.
        /// </summary>
        public Entity UnderlyingSurfacePointer { get; private set; }

        /// <summary>
        /// Surfaces produced for this face after trimming; null until they are assigned.
        /// </summary>
        public CcSurface[] ResultSurfaces { get; set; }

        /// <summary>
        /// Loop entities bounding the face.
        /// </summary>
        public List<Entity> Loops { get; private set; }

        /// <summary>
        /// When true, the first entry of Loops is the outer boundary and the rest are holes.
        /// </summary>
        public bool FirstLoopIsOuter { get; private set; }

        public override string ToString()
        {
            return string.Format("ID: {0}", ID);
        }
    }
}
