/*
 * A loop holds its segments in an ordered list, created empty, plus an optional line number.
 */
using System.Collections.Generic;

namespace AtenaStudio.Preprocessor.Iges
{
    public sealed class Loop
    {
        public Loop(int? lineNumber)
        {
            LineNumber = lineNumber;
            Segments = new List<LoopSegment>();
        }

        public List<LoopSegment> Segments { get; private set; }
        public int? LineNumber { get; private set; }
    }
}
