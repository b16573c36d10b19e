// Stand-in for the Unity engine's Camera: Camera.main and a perspective ScreenPointToRay.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// A pinhole camera at its transform's position looking along its forward axis, with a vertical
    /// field of view (degrees) and the Screen's aspect: screen (0,0) is the bottom-left corner,
    /// (Screen.width, Screen.height) the top-right, the centre looks straight ahead.
    /// </summary>
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        /// <summary>The first enabled camera on an active object tagged "MainCamera", else the first enabled one.</summary>
        public static Camera main
        {
            get
            {
                var live = FindObjectsOfType<Camera>().Where(c => c.enabled).ToList();
                return live.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? live.FirstOrDefault();
            }
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float h = (float)Math.Tan(fieldOfView * Math.PI / 360), w = h * Screen.width / Screen.height;
            float nx = (pos.x / Screen.width * 2 - 1) * w, ny = (pos.y / Screen.height * 2 - 1) * h;
            return new Ray(transform.position, transform.forward + transform.right * nx + transform.up * ny);
        }

        /// <summary>The inverse for the host: the screen point (z = depth along forward) that sees a world point.</summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 d = p - transform.position;
            float z = Vector3.Dot(d, transform.forward);
            float h = (float)Math.Tan(fieldOfView * Math.PI / 360), w = h * Screen.width / Screen.height;
            float nx = Vector3.Dot(d, transform.right) / z / w, ny = Vector3.Dot(d, transform.up) / z / h;
            return new Vector3((nx + 1) / 2 * Screen.width, (ny + 1) / 2 * Screen.height, z);
        }
    }
}
