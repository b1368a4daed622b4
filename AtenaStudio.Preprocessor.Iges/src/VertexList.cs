/*
 * List of Vertex objects carrying the optional line number given at construction.
 */
using System.Collections.Generic;

namespace AtenaStudio.Preprocessor.Iges
{
    public sealed class VertexList : List<Vertex>
    {
        public VertexList(int? lineNumber)
        {
            LineNumber = lineNumber;
        }

        public int? LineNumber { get; private set; }
    }
}
