/*
 * Fills one shop item with its coin amount, price and image, and turns the image into a Unity IAP
 * button for the item's product, with purchase completion and failure sent to the shop UI.
 * UpdateButton refreshes the coin text. For a remove-ads item the player already owns, it also
 * disables the button and shows the purchased mark in place of the price.
 */
using UnityEngine;
using UnityEngine.UI;
public class ShopInfoView : MonoBehaviour {
    [SerializeField] Image _img;
    [SerializeField] Text _unitCoin;
    [SerializeField] Text _countCoinText;
    [SerializeField] Text _price;

    [SerializeField] GameObject priceGroup;
    [SerializeField] GameObject purchased;

    NorriLix.ShopData shopData;
    public void SetData(NorriLix.ShopData shopData){
        // Coin count and unit appear only for items that grant money.
        _countCoinText.gameObject.SetActive(shopData.money > 0) ;
        _unitCoin.gameObject.SetActive(shopData.money > 0) ;
        if(shopData.money > 0) {
            this._countCoinText.text = string.Format("{0:N0}",shopData.money);
        }
        // Two decimals with a dollar sign, so a price of 1.5 reads "1.50 $".
        this._price.text = string.Format("{0:0.00} $",shopData.price);
        this._img.sprite = SpriteListManager.Instance.GetSpriteShop(shopData.id);
        // The image object is off while the IAPButton is added and given its product id and
        // listeners, then switched back on.
        _img.gameObject.SetActive(false);
        
        var iap = _img.gameObject.AddComponent<UnityEngine.Purchasing.IAPButton>();
        Debug.Log(shopData.productID);
        iap.productId = shopData.productID;
        iap.onPurchaseComplete = new UnityEngine.Purchasing.IAPButton.OnPurchaseCompletedEvent();
        iap.onPurchaseComplete.AddListener(MainUIManager.Instance.shopUI.BuyComplete);
        iap.onPurchaseFailed = new UnityEngine.Purchasing.IAPButton.OnPurchaseFailedEvent();
        iap.onPurchaseFailed.AddListener(MainUIManager.Instance.shopUI.BuyFailed);
        _img.gameObject.SetActive(true);
        this.shopData = shopData;
        UpdateButton();
    }

    public void UpdateButton() {
        if(shopData.money > 0) {
            this._countCoinText.text = string.Format("{0:N0}",this.shopData.money);
        }
        if(this.shopData.removeAds && NorriLix.Local.GetProfile<NorriLix.PlayerProfile>().removeAd) {
            _img.gameObject.GetComponent<Button>().interactable = false;
            priceGroup.SetActive(false);
            purchased.SetActive(true);
        }
    }
}
