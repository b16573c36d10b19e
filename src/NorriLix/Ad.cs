using System.Linq;
using System.Threading.Tasks;

namespace NorriLix
{
	/// <summary>
	/// Init must run first; every call goes to the first agent that has a video ready.
	/// </summary>
	public class Ad
	{
		static IAd[] agents = new IAd[0];

		public static void Init(IAd[] agents) {
			Ad.agents = agents;
		}

		public static bool Ready() {
			return ShowCoroutine() != null;
		}

		/// <summary>
		/// False when no agent is ready or the video was not watched to its reward.
		/// </summary>
		public static Task<bool> Show() {
			var agent = ShowCoroutine();
			return agent != null ? agent.Show() : Task.FromResult(false);
		}

		/// <summary>
		/// The ready agent, whose ShowCoroutine the caller runs, or null.
		/// </summary>
		public static IAd ShowCoroutine() {
			return agents.FirstOrDefault(a => a.IsReady());
		}
	}
}
