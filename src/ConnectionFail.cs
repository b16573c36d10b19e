/*
 * Holds the logic for the connection-failure panel. It forwards the login type to its view, and
 * its buttons either reload the current scene or log out first and reset the stored login type to
 * "Device".
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ConnectionFail : BasePanelUI
{
    public UnityAction<string> OnSetPanelFromTypeUser;

    public void SetPanelFromTypeUser(string type)
    {
        if (OnSetPanelFromTypeUser == null)
            return;
        OnSetPanelFromTypeUser(type);
    }

    public void ClickLogout()
    {
        PlayerPrefs.SetString(UserData.KeyTypeLogin, "Device");
        NorriLix.Social.Logout();
        ReloadScene();
    }

    public void ClickRetry()
    {
        ReloadScene();
    }

    private void ReloadScene()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
