/*
 * Awaits an action and discards any exception it throws, cancellation included, so callers can
 * wait without failing.
 */
using System;
using System.Threading.Tasks;

namespace IXRIRIX.Common.Utils
{
    public static class TaskUtils
    {
        public static async Task WaitSilent(Func<Task> action)
        {
            try
            {
                await action();
            }
            catch
            {
            }
        }
    }
}
