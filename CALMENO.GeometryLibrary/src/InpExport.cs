/*
 * Hands out sequential vertex and edge ids from two static counters, which ResetCounters jumps to
 * a round starting value above the last ids in use.
 */
using System.Linq;

namespace CALMENO.GeometryLibrary
{
    public static class InpExport
    {
        /// <summary>
        /// Starts at the next power of ten from 10000 up that exceeds the last id. For example,
        /// 4321 gives 10000 and 54321 gives 100000. An id of 1000000 or more leaves that counter
        /// unchanged.
        /// </summary>
        public static void ResetCounters(double lastPointId, double lastCurveId)
        {
            // Force the counter to start from a certain amount of figures
            if (lastPointId < 10000)
                _vertexId = 10000;
            else if (lastPointId < 100000)
                _vertexId = 100000;
            else if (lastPointId < 1000000)
                _vertexId = 1000000;

            if (lastCurveId < 10000)
                _edgeId = 10000;
            else if (lastCurveId < 100000)
                _edgeId = 100000;
            else if (lastCurveId < 1000000)
                _edgeId = 1000000;
        }

        private static int _vertexId = 0;
        private static int _edgeId = 0;
        /// <summary>
        /// Returns the current value and then increments it, so the first call after a reset to
        /// 10000 yields 10000.
        /// </summary>
        public static int NewVertexId()
        {
            return _vertexId++;
        }
        public static int NewEdgeId()
        {
            return _edgeId++;
        }
    }
}
