/*
 * Runs a handler over an array of task objects and returns true only when every handler call that
 * ran returned true. An empty array returns true without any call. A single task runs inline. With
 * one worker, the tasks run in order until the first false. With more workers, the tasks run
 * through Parallel.ForEach, capped at the smaller of the worker count and the number of tasks.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace SellaTix.Utils
{
    public class TaskDispatcher
    {
        int workerCount;
        Func<object, bool> handler;
        int taskCount;
        object[] taskParams = new object[0];
        bool setThreadCount = false;

        /// <summary>
        /// workerCount decides which strategy Execute uses. A null tasks array throws here because
        /// of tasks.Length.
        /// </summary>
        public TaskDispatcher(Func<object, bool> handler, int workerCount, int taskExecTimeOut, object[] tasks)
        {
            this.handler = handler;
            this.workerCount = workerCount;
            this.taskCount = tasks.Length;
            this.taskParams = tasks;
            this.setThreadCount = true;
        }

        public TaskDispatcher(Func<object, bool> handler, int workerCount, params object[] tasks)
            : this(handler, workerCount, -1, tasks)
        { }

        /// <summary>
        /// Uses 10 workers when no count is given.
        /// </summary>
        public TaskDispatcher(Func<object, bool> handler, params object[] tasks)
            : this(handler, 10, tasks)
        { }


        public bool Execute()
        {
            if (taskParams.Length == 0)
            {
                return true;
            }
            bool success = true;
            if (taskParams.Length == 1)
            {
                // A single task runs inline, and its result is returned.
                success = handler(taskParams[0]);
            }
            else if (setThreadCount && workerCount == 1)
            {
                bool result = true;
                for (int i = 0; i < taskParams.Length; i++)
                {
                    // When running sequentially, the first false result skips the remaining tasks,
                    // and Execute returns false.
                    if (result)
                    {
                        // After a false result, the rest of the tasks are skipped.
                        result = handler(taskParams[i]);
                    }
                }
                success = result;
            }
            else if (setThreadCount && workerCount > 1)
            {
                // The cap never exceeds the number of tasks. For example, 10 workers with 3 tasks
                // gives at most 3 running at once.
                int maxThreadCount = Math.Min(workerCount, taskParams.Length);
                // A false handler result makes Execute return false, and exceptions surface as an AggregateException.
                Parallel.ForEach(taskParams, new ParallelOptions { MaxDegreeOfParallelism = maxThreadCount }, (o) =>
                    {
                        if (!handler(o))
                        {
                            // This may be written from several threads, but every write sets it to
                            // false, so the order of the writes does not change the result.
                            success = false;
                        }
                    });
            }
            else if (!setThreadCount)
            {
                success = taskParams.AsParallel().Select(handler).ToList().All(r => r);
            }
            // With two or more tasks and a workerCount of 0 or less, no branch runs the handler
            // and true is returned.
            return success;
        }
    }
}
