/*
 * Equality within a tolerance; the second overload takes the tolerance explicitly.
 */
namespace CALMENO.GeometryLibrary.Interfaces
{
    public interface IEpsilonEquatable<in T>
    {
        bool EpsilonEquals(T other);
        bool EpsilonEquals(T other, double epsilon);
    }
}
