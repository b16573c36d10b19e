/*
 * Unity component and static helpers for local notifications through NotificationManager. A static
 * flag records whether the app is running, going by pause callbacks. The static methods send an
 * initial custom notification, schedule a timed message with the app icon, and cancel all
 * notifications.
 */
using System;
using UnityEngine;
using Assets.SimpleAndroidNotifications;

namespace NorriLix {
    public class Notification : MonoBehaviour
	{
        public static bool isAplicationRunning = false;

        public void OnApplicationPause( bool pauseStatus )
		{
			// Unity calls this on pause and resume, so the flag is true after a resume and false
			// after a pause.
			isAplicationRunning = !pauseStatus;
		}

        //Initialization of notification .

        public static void Init (bool foreground)
		{
			NotificationManager.SendCustom (foreground, "", "", Color.white, NotificationIcon.Message, 0, null);
		}
		
        public static void DeleteNotifications () {
            // Delete all notifications
            NotificationManager.CancelAll();
        }

        public static void SetNotification(string message, int timeSeconds) {
            // The delay is in seconds; for example, 90 schedules the message 1.5 minutes ahead.
            NotificationManager.SendWithAppIcon (TimeSpan.FromSeconds (timeSeconds), "", message, Color.magenta);
        }

        
    }
}
