/*
 * Fourteen fixed views: six signed single axes and eight sign combinations of X, Y and Z.
 */
namespace AtenaStudio.Graphics
{
    public enum PredefinedView
    {
        /// <summary>
        /// Members take integers 0 to 13 in this order, so reordering changes their values.
        /// </summary>
        X,
        negX,
        Y,
        negY,
        Z,
        negZ,
        XYZ,
        negXYZ,
        XnegYZ,
        XYnegZ,
        negXnegYZ,
        negXYnegZ,
        XnegYnegZ,
        negXnegYnegZ
    }
}
