using System.Linq;
using I2.Loc;
using NorriLix;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The shop's purchases (unpaid unless the test pays) and a translated alert.</summary>
public class ShopAndTextTests
{
    public ShopAndTextTests() => GameHost.Reset();

    // J10: each shop row is pressed as the start names it (gold_small first, remove_ads last).
    // The store answers unpaid and nothing changes; a purchase paid by the test adds the pack's
    // gold, or removes the ads and saves that to the cloud.
    [Fact]
    public void J10_ShopPurchasesChangeNothingUnpaidAndDeliverWhenPaid()
    {
        GameHost.BootToMenu();
        GameHost.Run("call MainButtonMenu.MainClickChangeMenu SHOP");
        GameHost.Step(0.5f);
        var profile = UserData.Instance.PlayerProfile;
        double money = profile.money;
        var shop = Local.GetConfig<ShopConfig>().shopDatas;
        Assert.Equal(("gold_small", "remove_ads"), (shop[0].productID, shop[3].productID));
        int pack = shop[0].money;

        JobKit.Do("call IAPButton[0].Purchase");
        JobKit.Do("call IAPButton[3].Purchase");
        Assert.Equal((money, false), (profile.money, profile.removeAd));

        IAPButton.PayNextPurchaseForTest();
        JobKit.Do("call IAPButton[0].Purchase");
        Assert.Equal(money + pack, profile.money);
        // Each purchase saves the profile; the next one waits for this save to land.
        Assert.True(GameHost.Until(() => (double?)GameHost.Server.Read($"Save/{Cloud.UserId}/PlayerProfile/money") == money + pack, 10));
        IAPButton.PayNextPurchaseForTest();
        JobKit.Do("call IAPButton[3].Purchase");
        Assert.True(Local.GetProfile<PlayerProfile>().removeAd);
        Assert.True(GameHost.Until(() => (bool?)GameHost.Server.Read($"Save/{Cloud.UserId}/PlayerProfile/removeAd") == true, 10));
    }

    // An alert shows its translated text on a row, closes after its time, and the closed row is
    // used again for the next alert, also while it is still closing.
    [Fact]
    public void AnAlertShowsItsTranslatedTextOnAPooledRow()
    {
        var kit = new SceneKit();
        var go = kit.Go("AlertPanel", null, typeof(AlertPanelUIView), typeof(AlertPanelUI));
        kit.Fill(go.GetComponent<AlertPanelUIView>());
        kit.Activate();
        var alert = go.GetComponent<AlertPanelUI>();

        string text = LocalizationManager.GetTranslation("timeout");
        float openedAt = Time.time;
        alert.OpenAlert(text, 2f);
        var row = go.GetComponentsInChildren<AlertPanelUIInfoView>().Single();
        Assert.False(string.IsNullOrEmpty(text) || text == "timeout");
        Assert.Equal(text, Description(row).text);

        Assert.True(GameHost.Until(() => !row.gameObject.activeSelf, 5));
        Assert.True(Time.time - openedAt >= 2f);
        alert.OpenAlert("again");
        Assert.Same(row, go.GetComponentsInChildren<AlertPanelUIInfoView>().Single());
        Assert.Equal("again", Description(row).text);

        // An alert opened as the last one times out gets its row while that row closes; the row
        // stays open for the new alert's time.
        Assert.True(GameHost.Until(() => !(bool)SceneKit.Get(row, "_needCount"), 5));
        alert.OpenAlert("third", 2f);
        Assert.Same(row, go.GetComponentsInChildren<AlertPanelUIInfoView>().Single());
        Assert.False(GameHost.Until(() => !row.gameObject.activeSelf, 1), "the new alert was closed with the last one");
    }

    static Text Description(AlertPanelUIInfoView row) => (Text)SceneKit.Get(row, "_descriptionText");
}
