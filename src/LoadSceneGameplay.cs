/*
 * Waits in Start for the user data fetch to finish, then raises DidLoadMyScore and then
 * OnLoadSceneGameplay, so listeners subscribed in Awake can update a loading bar and switch
 * scenes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using Firebase.Database;
using Newtonsoft.Json;

public class LoadSceneGameplay : MonoBehaviour
{
    public UnityAction OnLoadSceneGameplay;
    public UnityAction DidLoadMyScore;

    public void Start()
    {
        UpdateScore();
    }

    public async void UpdateScore()
    {
        await UserData.Instance.GetUserData();
        DidLoadMyScore?.Invoke();
        LoadScene();
    }

    public void LoadScene()
    {
        OnLoadSceneGameplay?.Invoke();
    }
}
