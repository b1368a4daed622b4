/*
 * Orders PlaneDefinition objects by ascending ID, with equal IDs comparing as 0. Using < and >
 * rather than subtracting means extreme IDs such as int.MinValue cannot overflow.
 */
using System.Collections.Generic;

namespace RennoVex
{
    public class PlaneDefinitionComparer : System.Collections.Generic.IComparer<PlaneDefinition>
    {
        public virtual int Compare(PlaneDefinition firstPlane, PlaneDefinition secondPlane)
        {
            int left = firstPlane.ID;
            int right = secondPlane.ID;
            if (left < right)
            {
                return -1;
            }

            return left > right ? 1 : 0;
        }
    }
}
