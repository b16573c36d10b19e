/*
 * Holds a static running flag, updated from pause state, and sound-loading entry points.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NorriLix {
    public class Sound
    {
        public static bool isAplicationRunning = false;
        public void OnApplicationPause(bool pauseStatus)
        {
            // True after a resume and false after a pause, mirroring the flag in Notification.
            isAplicationRunning = !pauseStatus;
        }
         
        // LOADERS

        public static void Init(List<string> EFFECT_SOUNDS)
        {
           }

        private static void LoadSounds (List<string> pathSounds)
        {
          }
    }
}
