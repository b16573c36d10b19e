// Stand-in for the Unity engine's Input: one finger that the host moves, mirrored by the mouse (button 0).
namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>
    /// The host calls TouchDown/TouchMove/TouchUp between frames. The next frame sees the finger with
    /// phase Began, then Moved after a move, Stationary while held, Ended for one
    /// frame after TouchUp, then no touch. What the host did is taken in before Update; an ended touch
    /// is dropped at the end of the frame.
    /// </summary>
    public static class Input
    {
        static Touch? finger;
        static bool pendingDown, pendingUp;
        static Vector2 position;

        static Input()
        {
            PlayerLoop.BeforeUpdate += BeginFrame;
            PlayerLoop.EndOfFrame += EndFrame;
        }

        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get { return finger.HasValue ? finger.Value.position : position; } }
        public static int touchCount { get { return finger.HasValue ? 1 : 0; } }
        public static Touch[] touches { get { return finger.HasValue ? new[] { finger.Value } : new Touch[0]; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && Phase == TouchPhase.Began; }

        public static void TouchDown(Vector2 at) { pendingDown = true; position = at; }
        public static void TouchMove(Vector2 at) { position = at; }
        public static void TouchUp(Vector2 at) { pendingUp = true; position = at; }

        static TouchPhase? Phase { get { return finger?.phase; } }

        static void BeginFrame()
        {
            if (finger == null)
            {
                if (!pendingDown) return;
                pendingDown = false;
                finger = new Touch { position = position, phase = TouchPhase.Began };
                return;
            }
            Vector2 last = finger.Value.position;
            TouchPhase phase = pendingUp ? TouchPhase.Ended : position != last ? TouchPhase.Moved : TouchPhase.Stationary;
            pendingUp = false;
            finger = new Touch { position = position, phase = phase };
        }

        static void EndFrame()
        {
            if (Phase == TouchPhase.Ended) finger = null;
        }
    }
}
