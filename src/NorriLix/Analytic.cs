namespace NorriLix
{
	/// <summary>
	/// Holds the analytics agents that events are sent to.
	/// </summary>
	public class Analytic
	{
		static IAnalytic[] agents = new IAnalytic[0];

		public static void Init(IAnalytic[] agents) {
			Analytic.agents = agents;
		}
	}
}
