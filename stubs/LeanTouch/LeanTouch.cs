// Stand-in for Lean Touch (Lean.Touch): turns the engine's Input touches into finger events each frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Touch
{
    /// <summary>One finger on the screen, as seen in the current frame.</summary>
    public class LeanFinger
    {
        public int Index;

        public Vector2 StartScreenPosition;

        /// <summary>Where the finger was in the frame before.</summary>
        public Vector2 LastScreenPosition;

        public Vector2 ScreenPosition;

        /// <summary>True while the finger touches the screen; false in the frame it is lifted.</summary>
        public bool Set;

        /// <summary>The screen has no UI hit testing here, so no finger is over the UI.</summary>
        public bool IsOverGui { get { return false; } }

        public Vector2 ScreenDelta { get { return ScreenPosition - LastScreenPosition; } }

        public Vector2 SwipeScreenDelta { get { return ScreenPosition - StartScreenPosition; } }
    }

    /// <summary>
    /// Each frame: OnFingerDown for a new finger, OnFingerSet for every finger still touching,
    /// OnFingerUp for a lifted one, and OnFingerSwipe when a lifted finger moved further than
    /// CurrentSwipeThreshold pixels from where it came down.
    /// </summary>
    public class LeanTouch : MonoBehaviour
    {
        public static event Action<LeanFinger> OnFingerDown;
        public static event Action<LeanFinger> OnFingerSet;
        public static event Action<LeanFinger> OnFingerUp;
        public static event Action<LeanFinger> OnFingerSwipe;

        public static float CurrentSwipeThreshold { get; set; } = 50f;

        private readonly List<LeanFinger> fingers = new List<LeanFinger>();

        private void Update()
        {
            var seen = new List<LeanFinger>();
            var down = new List<LeanFinger>();
            foreach (var finger in fingers)
            {
                finger.LastScreenPosition = finger.ScreenPosition;
            }
            for (int i = 0; i < Input.touchCount; i++)
            {
                var touch = Input.GetTouch(i);
                var finger = fingers.Find(f => f.Index == i);
                if (finger == null)
                {
                    finger = new LeanFinger { Index = i, StartScreenPosition = touch.position, LastScreenPosition = touch.position };
                    fingers.Add(finger);
                    down.Add(finger);
                }
                finger.ScreenPosition = touch.position;
                finger.Set = touch.phase != TouchPhase.Ended;
                seen.Add(finger);
            }
            // A touch that vanished without ending is lifted where it was last seen.
            fingers.ForEach(f => f.Set &= seen.Contains(f));

            down.ForEach(f => OnFingerDown?.Invoke(f));
            foreach (var finger in fingers.ToArray())
            {
                if (finger.Set)
                {
                    OnFingerSet?.Invoke(finger);
                    continue;
                }
                fingers.Remove(finger);
                OnFingerUp?.Invoke(finger);
                if (finger.SwipeScreenDelta.magnitude > CurrentSwipeThreshold)
                {
                    OnFingerSwipe?.Invoke(finger);
                }
            }
        }
    }
}
