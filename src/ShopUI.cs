/*
 * Holds the shop's state and raises the events its view listens to. Init loads the shop config,
 * hides the panel, has the items built, forwards money changes and starts a Remote Config fetch,
 * and only then sets Initialized. A finished purchase either records remove-ads on the profile and
 * saves it to the cloud, or credits the item's money, then asks the buttons to refresh. A
 * successful remote fetch overwrites each item's money with the value keyed by its id.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Firebase;
using Firebase.RemoteConfig;
using System;
public class ShopUI : MonoBehaviour
{
    public UnityAction<bool> OnActive;
    public UnityAction<double> OnUpdateMoney;
    public UnityAction OnSetItemShop;
    public UnityAction OnUpdateButton;
    public bool Initialized { get; private set; }
    NorriLix.ShopConfig shopConfig;
    public void Init()
    {
        shopConfig = NorriLix.Local.GetConfig<NorriLix.ShopConfig>();
        SetShopPanel(false);
        SetItemShop();
        // Adds the delegate that OnUpdateMoney holds at this moment, so handlers assigned to
        // OnUpdateMoney after Init are not forwarded.
        UserData.Instance.OnMoneyChanged += OnUpdateMoney;
        SetupRemoteConfig();
        Initialized = true;
    }

    void OnDestroy(){
         UserData.Instance.OnMoneyChanged -= OnUpdateMoney;
    }

    void SetItemShop() {
        OnSetItemShop?.Invoke();
    }

    public void SetShopPanel(bool isActive)
    {
        OnActive?.Invoke(isActive);
    }

    public void BuyComplete(UnityEngine.Purchasing.Product product) {
        Debug.Log($"BuyComplete product:{product.definition.storeSpecificId}");
        // The product's definition id must equal the item's productID to match.
        var shopData = shopConfig.shopDatas.Find(i => i.productID == product.definition.id);
        if(shopData.removeAds) {
            NorriLix.Local.GetProfile<NorriLix.PlayerProfile>().removeAd = true;
            NorriLix.Cloud.SaveProfile();
        }
        else {
                UserData.Instance.AddMoney(shopData.money,true);

        }
        OnUpdateButton?.Invoke();
    }
    public void BuyFailed(UnityEngine.Purchasing.Product product,UnityEngine.Purchasing.PurchaseFailureReason reason) {
        Debug.Log($"BuyFailed product:{product.definition.storeSpecificId}");
    }
    private void SetupRemoteConfig()
    {
        Dictionary<string, object> defaults = new Dictionary<string, object>();
        shopConfig.shopDatas.ForEach(s => {
            // Keys are "money" plus the item id, so id 3 gives "money3". Ids must be unique,
            // because Add throws on a repeated key.
            defaults.Add("money"+s.id,s.money);
        });
        FirebaseRemoteConfig.SetDefaults(defaults);
       FetchData();
    }

    public async void FetchData()
    {
        // A zero cache expiration asks for fresh values on every call. On any status other than
        // Success, each item keeps its current money.
        await FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero);
        var info = FirebaseRemoteConfig.Info;
        if (info.LastFetchStatus == LastFetchStatus.Success)
        {
            FirebaseRemoteConfig.ActivateFetched();
            shopConfig.shopDatas.ForEach(s => {
                // Remote values are read as long and cast to int.
                s.money = (int)FirebaseRemoteConfig.GetValue("money"+s.id).LongValue;
            });
            OnUpdateButton?.Invoke();
        }
    }
    

}
