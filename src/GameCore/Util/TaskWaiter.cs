/*
 * Lets a Unity coroutine yield on a Task. The constructor starts a task that is still in the
 * Created state. keepWaiting stays true until the task runs to completion or is canceled, and it
 * rethrows the AggregateException if the task faults.
 */
using System.Threading.Tasks;

using UnityEngine;


namespace GameCore.Util
{
	public class TaskWaiter : CustomYieldInstruction
	{
		internal TaskWaiter(Task task)
		{
			Wait = task;
			
			if(Wait.Status == TaskStatus.Created)
				task.Start();
		}

		public Task Wait { get; }
		
		public override bool keepWaiting
		{
			get
			{
				switch (Wait.Status)
				{
					case TaskStatus.RanToCompletion:
					case TaskStatus.Canceled:
						return false;
					case TaskStatus.Faulted:
						throw Wait.Exception;
				}
				return true;
			}
		}
	}
}
