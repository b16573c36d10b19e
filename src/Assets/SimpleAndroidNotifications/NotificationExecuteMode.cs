/*
 * Lists how precisely a scheduled notification may fire: inexact, exact, or exact even while idle.
 */
namespace Assets.SimpleAndroidNotifications
{
	public enum NotificationExecuteMode
	{
		Inexact,
		Exact,
		ExactAndAllowWhileIdle
	}

}
