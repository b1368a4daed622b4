/*
 * Plain value type grouping a geometry id, NumQuestion and a string array; the constructor sets
 * all three together, and nothing shown here checks them.
 */
namespace AtenaStudio.Preprocessor.Gid
{
    public struct LinFile
    {
        public int GeometryId;
        public int NumQuestion;
        public string[] Values;

        public LinFile(int geometryId, int numQuestion, string[] values)
        {
            GeometryId = geometryId;
            NumQuestion = numQuestion;
            Values = values;
        }
    }
}
