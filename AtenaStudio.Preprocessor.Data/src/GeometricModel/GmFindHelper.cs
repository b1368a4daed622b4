/*
 * Looks up a geometry object by id in the global DataCenter store. It picks the store collection
 * that matches the requested kind and hands the search to the generic FindHelper.TryFindEntity,
 * passing on the caller's error-display mode and zero-id flag unchanged. A found object is
 * returned widened to GmObject.
 */
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
    public static class GmFindHelper
	{
        /// <summary>
        ///  Выполняет поиск объекта геометрии по id.
        /// </summary>
        public static bool TryFindEntity(int id, GmObjectType gmObjectType, out GmObject entity, MessageDisplayType errorDisplay = MessageDisplayType.Box, bool checkZeroId = false)
		{
            // The out parameter must be set on every path; starting at null also makes the final
            // check report false for any branch that finds nothing.
            entity = null;
            switch (gmObjectType)
            {
                case GmObjectType.Point:
                    GmPoint point;
                    // Each case needs its own typed local, because the generic lookup's out
                    // parameter has the collection's element type and is only afterwards widened
                    // to GmObject.
                    if (FindHelper.TryFindEntity(id, DataCenter.Instance.GmPoints, out point, errorDisplay, checkZeroId))
                    {
                        entity = point;
                    }
                    break;
                case GmObjectType.Curve:
                    GmCurve curve;
                    if (FindHelper.TryFindEntity(id, DataCenter.Instance.GmCurves, out curve, errorDisplay, checkZeroId))
                    {
                        entity = curve;
                    }
                    break;
                case GmObjectType.Surface:
                    GmSurface surface;
                    if (FindHelper.TryFindEntity(id, DataCenter.Instance.GmSurfaces, out surface, errorDisplay, checkZeroId))
                    {
                        entity = surface;
                    }
                    break;
                case GmObjectType.Solid:
                    GmSolid solid;
                    if (FindHelper.TryFindEntity(id, DataCenter.Instance.GmSolids, out solid, errorDisplay, checkZeroId))
                    {
                        entity = solid;
                    }
                    break;
                case GmObjectType.Interface2d:
                    GmInterface2d interface2D;
                    if (FindHelper.TryFindEntity(id, DataCenter.Instance.GmInterfaces2d, out interface2D, errorDisplay, checkZeroId))
                    {
                        entity = interface2D;
                    }
                    break;
                case GmObjectType.Interface3d:
                    GmInterface3d interface3D;
                    if (FindHelper.TryFindEntity(id, DataCenter.Instance.GmInterfaces3d, out interface3D, errorDisplay, checkZeroId))
                    {
                        entity = interface3D;
                    }
                    break;
                // A kind with no matching collection runs no lookup, so no message is shown and
                // the method returns false.
                default:
                    break;
            }
            // Success is judged by whether an object was assigned, not by passing on the helper's
            // return value.
            return entity != null;
        }
    }
}
