// Stand-in for Simple Android Notifications' NotificationManager: prints the notifications it was asked to send or cancel.
using System;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    /// <summary>
    /// The package's own NotificationIcon enum stays with its other files in src/, which this
    /// assembly cannot see, so the icon is taken as an Enum.
    /// </summary>
    public static class NotificationManager
    {
        private static int lastId;

        public static int SendCustom(bool foreground, string title, string message, Color smallIconColor, Enum smallIcon, int delaySeconds, string callback)
        {
            Debug.Log($"[Notifications] custom #{++lastId} in {delaySeconds} s (foreground {foreground}, icon {smallIcon}): {title} {message}");
            return lastId;
        }

        public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor)
        {
            Debug.Log($"[Notifications] #{++lastId} in {delay.TotalSeconds} s: {title} {message}");
            return lastId;
        }

        public static void CancelAll()
        {
            Debug.Log("[Notifications] all cancelled");
        }
    }
}
