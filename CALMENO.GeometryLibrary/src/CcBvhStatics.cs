/*
 * Node and leaf counters updated while the hierarchy is built.
 */
namespace CALMENO.GeometryLibrary
{
	public class CcBvhStatics
	{
		public int NumberOfNodes { get; set; }
		public int NumberOfLeafs { get; set; }

		public void Reset()
		{
			NumberOfLeafs = 0;
			NumberOfNodes = 0;
		}
	}
}
