/*
 * Public record of one surface: lists of point and mid-point indices and node ids, plus group and
 * element ids. The constructor leaves every list empty rather than null, and MidPointStartIndex,
 * GroupId and ElementId at -1.
 */
using System.Collections.Generic;

namespace RennoVex
{
    public class ASSurface
    {
        public List<int> PointIndices;
        public List<int> MidPointIndices;
        public int MidPointStartIndex;
        public int GroupId;
        public int ElementId;
        public List<int> NodeIds;
        public ASSurface()
        {
            PointIndices = new List<int>();
            MidPointIndices = new List<int>();
            NodeIds = new List<int>();
            MidPointStartIndex = -1;
            GroupId = -1;
            ElementId = -1;
        }
    }
}
