/*
 * Names the form numbers that tell surface kinds apart, from General (0) to GeneralQuadricSurface
 * (9).
 */
namespace AtenaStudio.Preprocessor.Iges
{
    public enum SurfaceForms
    {
        General = 0,
        Plane = 1,
        RightCircularCylinder = 2,
        Cone = 3,
        Sphere = 4,
        Torus = 5,
        SurfaceOfRevolution = 6,
        TabulatedCylinder = 7,
        RuledSurface = 8,
        GeneralQuadricSurface = 9
    }
}
