/*
 * Event data for a task's status, item number, time and texts. By default the task is unknown and
 * marked Started, with output, message and error empty but TaskNote left null.
 */
using System;

namespace RennoVex
{
	public class ExecutionStatusArgs : EventArgs
	{
		public TaskID TaskID;

		public TaskStatus TaskStatus;

		public int ItemNumber;

		public double CurrentTime;

		public string TaskNote;

		public string Output;

		public string Message;

		public string Error;

		public ExecutionStatusArgs()
		{
			TaskID = TaskID.UNKNOWN_TASK;
			TaskStatus = TaskStatus.Started;
			Error = string.Empty;
			Message = string.Empty;
			Output = string.Empty;
			ItemNumber = 0;
		}
	}
}
