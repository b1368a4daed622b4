/*
 * Holds static state shared by every caller. It stores a space mode, a fast-mode value that two
 * helpers set and clear, and two coordinate format strings kept as plain properties. Five
 * independent counters hand out negative ids for vertices, edges, faces, volumes and interfaces,
 * each counting down from -1. ResetIds returns all five counters to their starting value.
 */
namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Represents a set of static globals that will be helpful along the development, mostly for tests!
    /// </summary>
    public static class CcGlobals
    {
        public static CcSpaceMode SpaceMode { get; set; }
        public static bool IsSpace2dMode
        {
            // Any mode other than Space3D reports 2D, including enum values not named here.
            get { return  SpaceMode != CcSpaceMode.Space3D; }
        }

        public static CcFastMode FastMode { get; set; }

        /// <summary>
        /// With no argument every fast option is enabled, because the default is CcFastMode.All.
        /// </summary>
        public static void EnableFastMode(CcFastMode fastMode = CcFastMode.All)
        {
            FastMode = fastMode;
        }

        public static void DisableFastMode()
        {
            FastMode = CcFastMode.None;
        }


        static int _vertexId = -1;
        static int _edgeId = -1;
        static int _faceId = -1;
        static int _volumeId = -1;
        static int _interfaceId = -1;

        internal static int NewVertexId()
        {
            // When the counter reaches int.MinValue it restarts at -1 before use, so the decrement
            // never overflows and int.MinValue itself is never handed out; after that the ids
            // repeat from -1.
            if (_vertexId == int.MinValue)
                _vertexId = -1;

            // Post-decrement returns the current value first, so the first ids are -1, -2, -3 and
            // so on.
            return _vertexId--;
        }

        internal static int NewEdgeId()
        {
            if (_edgeId == int.MinValue)
                _edgeId = -1;

            return _edgeId--;
        }

        internal static int NewFaceId()
        {
            if (_faceId == int.MinValue)
                _faceId = -1;

            return _faceId--;
        }

        internal static int NewVolumeId()
        {
            if (_volumeId == int.MinValue)
                _volumeId = -1;

            return _volumeId--;
        }

        internal static int NewInterfaceId()
        {
            if (_interfaceId == int.MinValue)
                _interfaceId = -1;

            return _interfaceId--;
        }

        /// <summary>
        /// Ids given out before this call can be issued again afterwards.
        /// </summary>
        public static void ResetIds()
        {
            _vertexId = -1;
            _edgeId = -1;
            _faceId = -1;
            _volumeId = -1;
            _interfaceId = -1;
        }

        /// <summary>
        /// Starts as null until a caller assigns a format.
        /// </summary>
        static string s_coord_inp_fmt;
        public static string InpCoordinatesFormat
        {
            get { return s_coord_inp_fmt; }
            set { s_coord_inp_fmt = value; }
        }

        static string s_coord_view_fmt;
        public static string ViewCoordinatesFormat
        {
            get { return s_coord_view_fmt; }
            set { s_coord_view_fmt = value; }
        }
    }
}
