// Stand-in for PaperPlaneTools' rate box (the "rate this app" dialog): prints what it was asked to show.
using UnityEngine;

namespace PaperPlaneTools
{
    public class RateBox
    {
        public static RateBox Instance { get; } = new RateBox();

        public void ForceShow(string title, string message, string rateButton, string postponeButton, string rejectButton)
        {
            Debug.Log($"[RateBox] {title}: {message} [{rateButton}] [{postponeButton}]" + (rejectButton == null ? string.Empty : $" [{rejectButton}]"));
        }
    }
}
