using System.Collections.Generic;
using System.Threading.Tasks;

namespace NorriLix
{
    /// <summary>
    /// Where users, scores, saved profiles and gifts are kept; UserId is known after SubmitUser.
    /// </summary>
    public interface ICloud
    {
        string UserId { get; }
        Task<AgentResponse> SubmitUser(Dictionary<string, string> data);
        Task<AgentResponse> SubmitScore(Dictionary<string, string> data);
        Task<bool> SaveProfile();
        Task<bool> LoadProfile();
        Task<AgentResponse> GetTopPlayers(string network, int limit);
        Task<AgentResponse> GetTopFriends(string network, int limit);
        Task<AgentResponse> SendGift(string receiverId, string network, string payload);
        Task<bool> GetGift();
        Task<bool> UpdateGift(bool accept, string requestId);
    }
}
