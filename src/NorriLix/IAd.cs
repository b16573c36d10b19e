/*
 * Ad.cs picks the first agent whose IsReady is true and then calls Show on it or hands it out.
 */
using System.Collections;
using System.Threading.Tasks;

namespace NorriLix
{
    /// <summary>
    /// A rewarded-video network.
    /// </summary>
    public interface IAd
    {
        bool IsReady();
        Task<bool> Show();
        IEnumerator ShowCoroutine();
        RewardStatus ShouldReward();
    }
}
