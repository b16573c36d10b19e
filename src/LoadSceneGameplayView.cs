/*
 * Drives a loading slider for the Gameplay scene. The bar jumps to half once scores load, then
 * follows the async scene load across the upper half, and the scene activates after a short pause
 * at full.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using Firebase.Database;
using Newtonsoft.Json;

[RequireComponent(typeof(LoadSceneGameplay))]
public class LoadSceneGameplayView : MonoBehaviour
{
    [SerializeField] Slider _sliderLoading;
    LoadSceneGameplay _main;

    private void Awake()
    {
        _main = GetComponent<LoadSceneGameplay>();
        _main.OnLoadSceneGameplay += LoadSceneGameplay;
        _main.DidLoadMyScore += LoadScoreSuccess;
    }

    private void LoadScoreSuccess()
    {
        _sliderLoading.value = 0.5f;
    }

    private void LoadSceneGameplay()
    {
        StartCoroutine(LoadGameplayAsyncScene());
    }

    IEnumerator LoadGameplayAsyncScene()
    {
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("Gameplay");
        // While activation is held back, Unity stops load progress at 0.9, so the loop below ends
        // there and the scene waits for the flag below.
        asyncLoad.allowSceneActivation = false;

        while (asyncLoad.progress < 0.9f)
        {
            // Maps load progress onto the upper half of the bar, e.g. progress 0.4 shows 0.7.
            _sliderLoading.value = 0.5f + asyncLoad.progress / 2;
            yield return null;
        }

        _sliderLoading.value = 1f;
        yield return new WaitForSeconds(0.5f);
        asyncLoad.allowSceneActivation = true;
    }
}
