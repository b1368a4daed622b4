/*
 * Converts a surface of type T to a NURBS surface, optionally with a new boundary.
 */
namespace CALMENO.GeometryLibrary
{
    public interface IToCcNurbsSurface<T> where T : CcSurface
    {
        CcNurbsSurface ToNurbsSurface(bool createNewBoundary);
    }
}
