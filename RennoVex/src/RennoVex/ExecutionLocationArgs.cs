/*
 * Event data giving a task, an integer location and two texts; by default the task is unknown and
 * both texts are null.
 */
using System;

namespace RennoVex
{
	public class ExecutionLocationArgs : EventArgs
	{
		public TaskID TaskID;

		public int Location;

		public string Text1;

		public string Text2;

		public ExecutionLocationArgs()
		{
			TaskID = TaskID.UNKNOWN_TASK;
			Location = 0;
			Text2 = null;
			Text1 = null;
		}
	}
}
