/*
 * Drives the gameplay HUD from game, player, user and UI manager events. Start subscribes the
 * handlers, which set the time slider, the distance and money texts, the speed meter needle and
 * the loading panel. The gameplay panel stays hidden until OnActiveGameplayPanel fires. Update
 * refreshes a debug speed bonus label only when one is assigned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainUIView : MonoBehaviour {
    [SerializeField] GameObject _gamePlayPanel;
    [SerializeField] GameObject _gamePlayMainPanel;
    [SerializeField] Slider _timeSlider;
    [SerializeField] Text _distanceText;
    [SerializeField] Text _totalDistanceText;
    [SerializeField] Text _moneyText;

    [Space(20)]
    [SerializeField] RectTransform _loadingPanel;

    [Header("UI Debug")]
    [SerializeField] Text _debugSpeedBonusText;
    [SerializeField] RectTransform _speedMeterRTrf;

    IEnumerator Start()
    {
        GameManager.Instance.OnTimeUpdate += UpdateTime;
        GameManager.Instance.player.OnDistanceUpdate += UpdateDistance; ;
        GameManager.Instance.OnActiveGameplayPanel += ActiveGamePlayPanel;
        MainUIManager.Instance.OnShowLoading += ShowLoadingPanel;
        MainUIManager.Instance.OnHideLoading += HideLoadingPanel;
        GameManager.Instance.player.OnUpdateMoney += UpdateMoneyText;
        GameManager.Instance.player.OnUpdateSpeedBonus += UpdateSpeedBonus;

        UserData.Instance.OnMoneyChanged += UpdateMoneyText;

        GameManager.Instance.OnShowResult += HideMainPanel;

        yield return null;
        _gamePlayPanel.SetActive(false);
    }

    void UpdateSpeedBonus(int value)
    {
        // Integer math runs before the float conversion: value 50 gives 116*50/100 = 58 and z = 13
        // - 58 = -45 degrees, value 0 leaves the needle at 13, and value 100 reaches -103.
        float z = 116 * value / 100;
        z = 13 - z;
        _speedMeterRTrf.localEulerAngles = new Vector3(_speedMeterRTrf.localEulerAngles.x, _speedMeterRTrf.localEulerAngles.y, z);
    }

    private void OnDestroy()
    {
        UserData.Instance.OnMoneyChanged -= UpdateMoneyText;
    }

    private void UpdateMoneyText(double money)
    {
        _moneyText.text = string.Format("{0:N0}", money);
    }

    private void ActiveGamePlayPanel()
    {
        _gamePlayPanel.SetActive(true);
    }

    private void UpdateTime(float time, float maxTime)
    {
        // The slider shows the remaining fraction, for example time 30 with maxTime 60 sets 0.5.
        _timeSlider.value = time / maxTime;
    }

    private void UpdateDistance(float distance, double totalDistance)
    {
        _distanceText.text = string.Format("{0:N0}", (int)distance) + " m";
        // Distance is truncated to whole metres for both the label and the ranking comparison.
        MainUIManager.Instance.compareRanking.UpdateCompareRanking((int)distance);
    }

    private void ShowLoadingPanel()
    {
        _loadingPanel.anchoredPosition = Vector2.zero;
    }

    private void HideLoadingPanel()
    {
        // The loading panel is hidden by moving it 10000 units up instead of deactivating it, and
        // ShowLoadingPanel brings it back by anchoring it at zero.
        _loadingPanel.anchoredPosition = Vector2.up * 10000;
    }

    private void HideMainPanel()
    {
        _gamePlayMainPanel.SetActive(false);
    }

    private void Update()
    {
        if(_debugSpeedBonusText != null)
        {
            _debugSpeedBonusText.text = "speedBonus: " + GameManager.Instance.player.speedBonus;
        }
    }
}
