/*
 * Plain mutable point with X, Y and Z coordinates and four integer ids, all zero after
 * construction.
 */
namespace RennoVex
{
    public class ASPoint
    {
        public double X;
        public double Y;
        public double Z;
        public int GroupId;
        public int ElementId;
        public int NodeId;
        public int GlobalNodeId;

        public ASPoint()
        {
        }
    }
}
