/*
 * Draws one button; pressing it sets the status text, logs an unlocked-achievement app event whose
 * parameters carry a description, and adds a log line that appends FB.AppId to an analytics
 * address.
 */
namespace Facebook.Unity.Example
{
    using System.Collections.Generic;

    internal class AppEvents : MenuBase
    {
        protected override void GetGui()
        {
            if (Button("Log FB App Event"))
            {
                this.Status = "Logged FB.AppEvent";
                var logParameters = new Dictionary<string, object>()
                {
                    { AppEventParameterName.Description, "Clicked 'Log AppEvent' button" },
                };
                FB.LogAppEvent(
                AppEventName.UnlockedAchievement, null, logParameters);
                LogView.AddLog("You may see results showing up at https://www.facebook.com/analytics/"
                    + FB.AppId);
            }
        }
    }
}
