/*
 * A store service: Purchase answers with an AgentResponse, and Restore returns nothing.
 */
using System.Threading.Tasks;

namespace NorriLix
{
    public interface IIAP
    {
        Task<AgentResponse> Purchase(string productId);
        void Restore();
    }
}
