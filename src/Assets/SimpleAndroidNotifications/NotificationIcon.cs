/*
 * Lists the named icons a notification can use, with implicit values numbered from 0 in
 * declaration order.
 */
namespace Assets.SimpleAndroidNotifications
{
	public enum NotificationIcon
	{
		Bell,
		Biohazard,
		Clock,
		Cloud,
		Coin,
		Crown,
		Diamond,
		Dollar,
		Event,
		Gear,
		Heart,
		Message,
		Power,
		Return,
		Save,
		Search,
		Skull,
		Star,
		Sync,
		Wrench
	}

}
