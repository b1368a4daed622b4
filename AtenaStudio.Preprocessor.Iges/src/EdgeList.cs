/*
 * List of Edge objects that carries the optional line number given at construction.
 */
using System.Collections.Generic;

namespace AtenaStudio.Preprocessor.Iges
{
    public sealed class EdgeList : List<Edge>
    {
        public EdgeList(int? lineNumber)
        {
            LineNumber = lineNumber;
        }

        public int? LineNumber { get; private set; }
    }
}
