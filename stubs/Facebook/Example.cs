// Stand-in for the Facebook SDK's example console (Facebook.Unity.Example): the bases that the example menus in src/ build on.
using UnityEngine;

namespace Facebook.Unity.Example
{
    public static class Constants
    {
        public static bool IsMobile
        {
            get { return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer; }
        }
    }

    /// <summary>The example console's log: each line printed.</summary>
    public static class LogView
    {
        public static void AddLog(string log)
        {
            Debug.Log("[Facebook example] " + log);
        }
    }

    /// <summary>
    /// A menu of buttons drawn by GetGui. Press(label) stands in for a tap: it draws the menu once
    /// with that button pressed.
    /// </summary>
    public abstract class MenuBase : MonoBehaviour
    {
        private string pressed;

        protected string Status { get; set; }

        public string LastResponse { get; private set; }

        protected abstract void GetGui();

        public void Press(string label)
        {
            pressed = label;
            try
            {
                GetGui();
            }
            finally
            {
                pressed = null;
            }
        }

        protected bool Button(string label)
        {
            return label == pressed;
        }

        /// <summary>Keeps the last result (its error, else its raw text) and prints it.</summary>
        protected void HandleResult(IResult result)
        {
            LastResponse = result?.Error ?? result?.RawResult ?? "no result";
            LogView.AddLog(LastResponse);
        }
    }
}
