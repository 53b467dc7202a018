/*
 * Carries a process id, its parent's id and its name as passed. This class has no serialization
 * attributes.
 */
using System;

namespace CyneRex.EventArguments.ZenvalorPoster
{
	public class ProcessWatcherEventArgs : EventArgs
	{
		public int ProcessId { get; set; }

		public int ParentProcessId { get; set; }

		public string ProcessName { get; set; }

		public ProcessWatcherEventArgs(int processId, int parentProcessId, string processName)
		{
			this.ProcessId = processId;
			this.ParentProcessId = parentProcessId;
			this.ProcessName = processName;
		}
	}
}
