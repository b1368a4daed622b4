using OpenTK;
using System.Collections.Generic;

namespace CALMENO.GeometryLibrary
{
    public class CcSurfaceReorder
    {
        internal CcSurfaceReorder()
        {
            // This starts empty; the int keys and bool values are filled in by other code.
            ReorderedCurves = new Dictionary<int, bool>();
        }
        /// <summary>
        /// Gets its normal.
        /// </summary>
        public CcVector3d NormalAtCentroid { get; internal set; } = CcVector3d.Unset;
        /// <summary>
        /// Gets the list of reordered curves.
        /// </summary>
        public Dictionary<int, bool> ReorderedCurves { get; internal set; }
    }
}
