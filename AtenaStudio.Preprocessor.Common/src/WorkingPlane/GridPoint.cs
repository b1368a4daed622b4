/*
 * An immutable plane-local grid point: an id and X and Y coordinates, set once in the constructor
 * and only read afterwards.
 */
namespace AtenaStudio.Preprocessor.WorkingPlane
{
    public class GridPoint
    {
        private int id;
        private float x;
        private float y;

        public int Id { get => id; }
        public float X { get => x; }
        public float Y { get => y; }

        public GridPoint(int id, float x, float y)
        {
            this.id = id;
            this.x = x;
            this.y = y;
        }

    }
}
