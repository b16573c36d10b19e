/*
 * Shows the shop panel by reacting to events raised by the sibling ShopUI component: showing or
 * hiding, balance changes, rebuilding the item list and refreshing buttons. Item rows are kept in
 * a pool under the scroll view content; the pool grows to match the shop config entries, and any
 * extra rows are hidden. Showing and hiding move the panel off-screen instead of deactivating it.
 * Both drive the Animator's "open" bool and then poll until the matching state finishes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ShopUI))]
public class ShopUIView : MonoBehaviour
{
    RectTransform _rTrf;
    ShopUI _main;
    
    [SerializeField] Animator animator;
    [SerializeField] Text _moneyText;
    
    [Header("Item Shop")] 
    [SerializeField] ScrollRect scRectItemShop;
    [SerializeField] ShopInfoView shopPF;
    
    /// <summary>
    /// Pooled item rows are never destroyed; rows beyond the current shop data count are hidden and
    /// reused later.
    /// </summary>
    List<ShopInfoView> _shopInfoList = new List<ShopInfoView>();
    void Start()
    {
        _rTrf = GetComponent<RectTransform>();
        _main = GetComponent<ShopUI>();
        
        _main.OnActive += SetActivePanel;
        _main.OnUpdateMoney += UpdateMoney;
        _main.OnSetItemShop += SetItemShop;
        _main.OnUpdateButton += UpdateButtons;
        
        // Shows the saved balance right away rather than waiting for the first OnUpdateMoney
        // event.
        UpdateMoney(UserData.Instance.PlayerProfile.money);
    }

    void SetItemShop()
    {
        // Example: with 3 pooled rows and 5 shop entries, two rows are instantiated; with 5 rows
        // and 3 entries none are, and rows 3 and 4 are hidden below.
        while (_shopInfoList.Count < GameManager.Instance.ShopConfig.shopDatas.Count)
        {
            var shopInfoView = Instantiate(shopPF,scRectItemShop.content ,false);
            _shopInfoList.Add(shopInfoView);
        }
        for (int i = 0; i < _shopInfoList.Count; i++)
        {
            if(i < GameManager.Instance.ShopConfig.shopDatas.Count)
            {
                _shopInfoList[i].gameObject.SetActive(true);
                _shopInfoList[i].SetData(GameManager.Instance.ShopConfig.shopDatas[i]);
            }
            else
            {
                _shopInfoList[i].gameObject.SetActive(false);
            }
        }
    }

    async void SetActivePanel(bool isActive)
    {
        // Until ShopUI reports initialization, the panel is only activated and positioned, with no
        // animation.
        if(!_main.Initialized) gameObject.SetActive(true);
        // When closing, the close animation is awaited first, so the panel moves off-screen only
        // after it has played.
        if(_main.Initialized && !isActive)
        {
            animator.SetBool($"open", false);
            
            await WaitAnimationEnded(animator , "PanelAnimatorClose");
        }
        // Hides by shifting the panel far upward instead of deactivating it, which keeps the
        // GameObject and its Animator active.
        _rTrf.anchoredPosition = isActive ? Vector3.zero : Vector3.up * 10000;

        // When opening, the panel is placed on-screen before the open animation starts, so the
        // animation is visible.
        if (_main.Initialized && isActive)
        {
            animator.SetBool($"open", true);
            await WaitAnimationEnded(animator , "PanelAnimatorOpen");
        }
    }

    void SetPageDefault()
    {
        scRectItemShop.horizontalNormalizedPosition = 0f;
    }
    
    
    
    
    
    async Task WaitAnimationEnded(Animator anim, string stateName)
    {
        while (true)
        {
            while (!anim.GetCurrentAnimatorStateInfo(0).IsName(stateName))
            {
                await Task.Delay(20);
            }

            // Polls every 20 ms until normalizedTime passes 1, resetting the item scroll to its
            // left edge on each tick.
            while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1f)
            {
                SetPageDefault();
                await Task.Delay(20);
            }
            break;
        }
    }
    

    void UpdateMoney(double money)
    {
        _moneyText.text = string.Format("{0:N0}" , money);
    }

    void UpdateButtons()
    {
        for (int i = 0; i < _shopInfoList.Count; i++)
        {
            if(i < GameManager.Instance.ShopConfig.shopDatas.Count)
            {
                _shopInfoList[i].gameObject.SetActive(true);
                _shopInfoList[i].UpdateButton();
            }
            else
            {
                _shopInfoList[i].gameObject.SetActive(false);
            }
        }
    }
}
