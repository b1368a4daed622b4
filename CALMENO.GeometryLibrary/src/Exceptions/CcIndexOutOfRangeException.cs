using System;

namespace CALMENO.GeometryLibrary.Exceptions
{
    /// <summary>
    /// Thrown when a coordinate index of a point or vector is outside its dimension.
    /// </summary>
    public class CcIndexOutOfRangeException : Exception
    {
        public CcIndexOutOfRangeException()
            : base("Index is out of range of the coordinates.")
        {
        }

        public CcIndexOutOfRangeException(string message)
            : base(message)
        {
        }
    }
}
