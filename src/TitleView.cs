/*
 * Drives the title screen loading bar from TitleManager events, splitting it into four equal steps
 * of 0.25. Profile loading and each user data progress event add one step, and the gameplay scene
 * load fills the last quarter.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using NorriLix;

public class TitleView : MonoBehaviour
{
    [SerializeField] private RectTransform _loadingRectTrf;
    [SerializeField] private Slider _sliderLoading;

    TitleManager _title;

    float _stepLoadData;
    int _countAllLoadData = 4;

    private void Awake()
    {
        _title = GetComponent<TitleManager>();
        _title.OnLogInCallback += LogInCallback;
        _title.DidLoadProfile += LoadProfileSuccess;
        _title.OnLoadSceneGameplay += LoadSceneGameplay;
        _title.OnUpdateProgressLoadUserData += UpdateProgressUser;
        _sliderLoading.value = 0;

        _stepLoadData = 1f / _countAllLoadData;
    }

    void LoadSceneGameplay()
    {
        StartCoroutine(LoadGameplayAsyncScene());
    }

    IEnumerator LoadGameplayAsyncScene()
    {
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("Gameplay"); //!! load async scene
        asyncLoad.allowSceneActivation = false;
        // Unity holds progress at 0.9 while activation is blocked, so the loop exits there; e.g.
        // progress 0.45 gives 3 × 0.25 + 0.45 / 4 = 0.8625.
        while (asyncLoad.progress < 0.9f)
        {
            _sliderLoading.value = (_countAllLoadData - 1) * _stepLoadData + asyncLoad.progress / _countAllLoadData;
            yield return null;
        }
        _sliderLoading.value = 1;
        // The bar is shown full for half a second before the scene is activated.
        yield return new WaitForSeconds(.5f);
        asyncLoad.allowSceneActivation = true;
    }

    void LoadProfileSuccess()
    {
        _sliderLoading.value += _stepLoadData;
    }

    void UpdateProgressUser()
    {
        _sliderLoading.value += _stepLoadData;
    }

    void LogInCallback(bool succeeded)
    {
        if (!succeeded)
        {
            Debug.LogWarning("Login failure handler required!");
        }
    }

}
