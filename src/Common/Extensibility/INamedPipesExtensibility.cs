/*
 * Contract for a server that runs until its token is cancelled and whose per-pipe-name handlers
 * can be added or removed.
 */
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.Extensibility.Pipes;

namespace IXRIRIX.Common.Extensibility
{
    public interface INamedPipesExtensibility
    {
        Task Run(CancellationToken token);

        Task AddHandler(string name, IPipesMessageHandler handler);

        Task RemoveHandler(string name);
    }
}
