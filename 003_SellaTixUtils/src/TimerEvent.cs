/*
 * Delegate types: a timer event callback, and the task body that TaskAgent.Execute runs
 * asynchronously.
 */
using System;

namespace SellaTix.Utils
{
    public delegate void TimerEventHander(object sender, EventArgs e);

    public delegate void ExecuteHandler(TaskAgent agent);
}
