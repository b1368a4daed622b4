using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;
using OpenTK;

namespace AtenaStudio.Preprocessor.Helpers
{
    /// <summary>
    /// Reads a point typed on the command line: the id of an existing point, coordinates "x,y[,z]",
    /// or, after a previous point, "@length&lt;angle" relative to it in the working plane of the
    /// referenced viewport.
    /// </summary>
    public static class CommandLineHelper
    {
        public static bool TryParse(string text, out GmPoint point)
        {
            return TryParse(text, CcPoint3d.Unset, out point);
        }

        /// <summary>
        /// An id gives the existing point; coordinates and relative entries give a new point that is
        /// not added to the model. False when nothing could be read or the id was not found.
        /// </summary>
        public static bool TryParse(string text, CcPoint3d previousPoint, out GmPoint point)
        {
            point = null;
            if (string.IsNullOrWhiteSpace(text))
                return false;

            text = text.Replace(" ", "");
            if (text.StartsWith(ParserHelper.StartForRelativeCoordinatesEntering.ToString()))
            {
                var gridPlane = PreWindowManager.Instance.GetReferencedModelViewVM()?.PreScene.Settings.WorkingPlane;
                CcPlane plane = gridPlane != null ? gridPlane.Plane : CcPlane.WorldXY;
                Matrix4d matrixToWorld = gridPlane != null ? gridPlane.TransformMatrixToWorld3x3 : Matrix4d.Identity;
                if (!ParserHelper.TryParseCoordinatesRelativelyToPrevious(text.Substring(1), plane, matrixToWorld, previousPoint, out CcPoint3d relativeLocation))
                    return false;
                point = new GmPoint(relativeLocation);
                return true;
            }

            if (!ParserHelper.TryParseIdOrLocation(text, out int id, out CcPoint3d location))
                return false;

            if (id > 0)
                return FindHelper.TryFindEntity(id, DataCenter.Instance.GmPoints, out point);

            point = new GmPoint(location);
            return true;
        }
    }
}
