/*
 * Runs an async action on a dedicated long-running thread with its own cancellation source, and
 * lets the owner cancel it and await its end.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace IXRIRIX.Common.Misc
{
    public class RunningTask
    {
        private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();
        private Task _task;

        public static RunningTask Start(Func<CancellationToken, Task> action, string name)
        {
            var running = new RunningTask();
            running._task = Task.Factory.StartNew(() =>
            {
                Thread.CurrentThread.Name = name;
                // The thread name holds only until the action's first await, because continuations
                // may resume on other threads.
                return action(running._cancellation.Token);
            }, TaskCreationOptions.LongRunning).Unwrap();
            return running;
        }

        /// <summary>
        /// With silent set, only OperationCanceledException is swallowed; other failures, and
        /// cancellation when silent is false, reach the caller.
        /// </summary>
        public async Task CancelAndWait(bool silent)
        {
            _cancellation.Cancel();
            try
            {
                await _task;
            }
            catch (OperationCanceledException) when (silent)
            {
            }
        }
    }
}
