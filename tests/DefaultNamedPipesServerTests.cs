/*
 * Exercises the server by connecting real write-only pipe clients to it. Every test gets a fresh
 * server and a unique pipe name, because xUnit creates a new instance per test. Only one test
 * calls Run, so the tests expect AddHandler itself to start listening.
 */
using System;
using System.Collections.Concurrent;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.Extensibility.Pipes;
using Xunit;

namespace IXRIRIX.Extensibility.Pipes.Default.Tests
{
    public class DefaultNamedPipesServerTests
    {
        private class Recorder : BlockingCollection<string>, IPipesMessageHandler
        {
            public Task ProcessBytes(byte[] bytes, int length)
            {
                var message = Encoding.UTF8.GetString(bytes, 0, length);
                Add(message);
                // The message is recorded before the throw so the test can see it arrived, and the
                // throw happens synchronously rather than as a faulted task.
                return message == "fail" ? throw new InvalidOperationException(message) : Task.CompletedTask;
            }

            public string Next()
            {
                // Gives up after five seconds by throwing OperationCanceledException, so a lost
                // message fails the test instead of hanging it.
                return Take(new CancellationTokenSource(5000).Token);
            }
        }

        private readonly DefaultNamedPipesServer _server = new DefaultNamedPipesServer();
        private readonly string _name = Guid.NewGuid().ToString("N");

        private async Task Send(string message)
        {
            // Lets the listener be waiting before each connect, including after the previous
            // client.
            await Task.Delay(100);
            using var client = new NamedPipeClientStream(".", _name, PipeDirection.Out);
            // Throws TimeoutException when no listener answers within 500 ms, which the removal
            // and shutdown tests rely on.
            await client.ConnectAsync(500);
            // Disposing the client when the method returns closes the pipe, which ends the
            // message.
            await client.WriteAsync(Encoding.UTF8.GetBytes(message));
        }

        [Fact]
        public async Task AddHandlerHandsEachClientsWholeMessageInOrder()
        {
            var recorder = new Recorder();
            var longMessage = new string('x', 3000);
            await _server.AddHandler(_name, recorder);
            // The empty message is expected to reach no handler, since the first recorded message
            // must be the 3000-character one.
            await Send("");
            await Send(longMessage);
            await Send("last");
            Assert.Equal(longMessage, recorder.Next());
            Assert.Equal("last", recorder.Next());
        }

        [Fact]
        public async Task AddHandlerAgainReplacesTheHandler()
        {
            var old = new Recorder();
            var replacement = new Recorder();
            await _server.AddHandler(_name, old);
            await _server.AddHandler(_name, replacement);
            await Send("new");
            Assert.Equal("new", replacement.Next());
            // The replaced handler must have recorded nothing.
            Assert.Empty(old);
        }

        [Fact]
        public async Task RemoveHandlerStopsListeningAndIgnoresUnknownNames()
        {
            await _server.RemoveHandler("never-added");
            await _server.AddHandler(_name, new Recorder());
            await _server.RemoveHandler(_name);
            await Assert.ThrowsAsync<TimeoutException>(() => Send("gone"));
        }

        [Fact]
        public async Task RunEndsOnlyWhenCanceledAndShutsListenersDown()
        {
            var cancellation = new CancellationTokenSource();
            await _server.AddHandler(_name, new Recorder());
            var run = _server.Run(cancellation.Token);
            await Task.Delay(200);
            Assert.False(run.IsCompleted);
            // This client connects but sends nothing, checking that cancellation ends Run even
            // while a connection is open.
            using var idle = new NamedPipeClientStream(".", _name, PipeDirection.Out);
            await idle.ConnectAsync(500);
            cancellation.Cancel();
            // Throws TimeoutException if Run has not finished within five seconds.
            await run.WaitAsync(TimeSpan.FromSeconds(5));
            await Assert.ThrowsAsync<TimeoutException>(() => Send("gone"));
        }

        [Fact]
        public async Task FailingHandlerIsSurvivedAndTheNextClientServed()
        {
            var recorder = new Recorder();
            await _server.AddHandler(_name, recorder);
            await Send("fail");
            await Send("next");
            Assert.Equal("fail", recorder.Next());
            Assert.Equal("next", recorder.Next());
        }
    }
}
