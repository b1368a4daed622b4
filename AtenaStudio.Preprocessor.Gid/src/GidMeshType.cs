/*
 * Integer codes for mesh element kinds. Casting an unlisted code such as 8 gives an unnamed value
 * instead of failing.
 */
namespace AtenaStudio.Preprocessor.Gid
{
    public enum GidMeshType
    {
        NoNe = 0,
        Linear = 1,
        Triangle = 2,
        Quadrilateral = 3,
        Tetrahedra = 4,
        Hexahedra = 5,
        Prisma = 6,
        OnlyPoints = 7,
        Sphere = 9,
        Circle = 10,
    }
}
