/*
 * Holds two or three integer curve ids and turns them into a text fragment; the 3d variant adds a
 * third id to the 2d form.
 */
using System.Diagnostics.Eventing.Reader;
using System.IO.Ports;

namespace CALMENO.GeometryLibrary
{
    public abstract class T3dLCS
    {
        #region Public Methods

        /// <summary>
        /// Each subclass builds its result from a leading space, the word lcs and its curve ids
        /// separated by single spaces.
        /// </summary>
        public abstract string T3dLCSString();

        #endregion

        #region Public Properties

        public int CurveXId { get; set; }

        public int CurveYId { get; set; }

        #endregion

    }

    public class T3dLCS2d : T3dLCS
    {
        #region Public Constructors

        public T3dLCS2d(int curveXId, int curveYId)
        {
            CurveXId = curveXId;
            CurveYId = curveYId;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// For ids 4 and 7 this yields " lcs 4 7", leading space included.
        /// </summary>
        public override string T3dLCSString() =>  $" lcs {CurveXId} {CurveYId}";

        #endregion

    }

    public class T3dLCS3d : T3dLCS
    {
        #region Public Constructors

        public T3dLCS3d(int curveXId, int curveYId, int curveZId)
        {
            CurveXId = curveXId;
            CurveYId = curveYId;
            CurveZId = curveZId;
        }

        #endregion

        #region Public Properties

        public int CurveZId { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// For ids 4, 7 and 9 this yields " lcs 4 7 9".
        /// </summary>
        public override  string T3dLCSString() => $" lcs {CurveXId} {CurveYId} {CurveZId}";

        #endregion

    }
}
