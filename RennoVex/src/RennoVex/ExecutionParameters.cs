/*
 * Base settings for running a task: a native progress report allocated by the constructor, a
 * floating-point catch flag and a thread count that starts at 0.
 */
namespace RennoVex
{
	public class ExecutionParameters
	{
		public unsafe ProgressReport* Report;

		public bool CatchFPInstructs;

		public int NumberOfThreads;

		public unsafe ExecutionParameters()
		{
			ProgressReport* ptr = (ProgressReport*)Module1.@new(88ul);
			bool constructed = false;
			ProgressReport* report;
			try
			{
				report = ((ptr != null) ? Module1.ConstructProgressReport(ptr) : null);
				constructed = true;
			}
			finally
			{
				// The raw block is freed only when construction threw. On success the report keeps
				// it, and a null allocation leaves Report null.
				if (!constructed)
				{
					Module1.delete(ptr, 88ul);
				}
			}
			Report = report;
			CatchFPInstructs = false;
			NumberOfThreads = 0;
		}
	}
}
