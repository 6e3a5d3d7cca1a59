/*
 * Handlers get a buffer in which only the first length bytes hold the message.
 */
using System.Threading.Tasks;

namespace IXRIRIX.Common.Extensibility.Pipes
{
    public interface IPipesMessageHandler
    {
        Task ProcessBytes(byte[] bytes, int length);
    }
}
