/*
 * Starts a named-pipe server with one console-printing handler per command-line argument, each
 * argument naming a pipe, then runs it until Ctrl+C. Each payload is decoded as UTF-8 and printed
 * as one line.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.Extensibility.Pipes;

namespace IXRIRIX.Extensibility.Pipes.Default.Example
{
    public class Program
    {
        private class ConsoleHandler : IPipesMessageHandler
        {
            public Task ProcessBytes(byte[] bytes, int length)
            {
                return Console.Out.WriteLineAsync(Encoding.UTF8.GetString(bytes, 0, length));
            }
        }

        public static async Task Main(string[] args)
        {
            var server = new DefaultNamedPipesServer();
            foreach (var name in args)
            {
                await server.AddHandler(name, new ConsoleHandler());
            }

            var cancellation = new CancellationTokenSource();
            Console.CancelKeyPress += (sender, e) =>
            {
                // Marking the event handled keeps the process alive, so Run sees the cancellation
                // and "Stopped." still prints.
                e.Cancel = true;
                cancellation.Cancel();
            };
            Console.WriteLine("Listening; Ctrl+C stops.");
            await server.Run(cancellation.Token);
            Console.WriteLine("Stopped.");
        }
    }
}
