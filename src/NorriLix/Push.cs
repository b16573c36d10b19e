/*
 * Keeps the one push agent given to Init in a static field.
 */
namespace NorriLix
{
	public class Push
	{
		static IPush agent;

		public static void Init(IPush agent) {
			Push.agent = agent;
		}
	}
}
