/*
 * Helpers that read a whole stream into one array and turn a cancellation token into an awaitable
 * task.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace IXRIRIX.Common.Extensions
{
    public static class AsyncExtensions
    {
        public static async Task<byte[]> ReadFullyAsync(this Stream stream, int bufferSize, CancellationToken token)
        {
            var result = new MemoryStream();
            // Copies until the stream reports its end, so on a pipe this returns only after the
            // writer closes.
            await stream.CopyToAsync(result, bufferSize, token);
            return result.ToArray();
        }

        public static Task WhenCanceled(this CancellationToken token)
        {
            var completion = new TaskCompletionSource();
            // A token that is already cancelled completes the task at once, while an uncancellable
            // token leaves it pending forever.
            token.Register(() => completion.TrySetResult());
            return completion.Task;
        }
    }
}
