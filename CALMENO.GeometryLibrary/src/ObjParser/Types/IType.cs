/*
 * Contract for parsed types that fill themselves from an array of string tokens.
 */
using Rhino.Geometry;

namespace CALMENO.GeometryLibrary.ObjParser.Types
{
    internal interface IType
    {
        void LoadFromStringArray(string[] data);
    }
}
