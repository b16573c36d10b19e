using UnityEngine;
using Xunit;

/// <summary>The engine rules the jobs rest on, shown through the game's own classes.</summary>
public class EngineRulesTests
{
    public EngineRulesTests() => GameHost.Reset();

    // Closing a panel waits for its close state to play through before it moves off screen.
    [Fact]
    public void APanelMovesOffScreenOnlyAfterItsCloseStatePlayed()
    {
        var kit = new SceneKit();
        var go = kit.Go("CreditPanel", null, typeof(CreditPanelUIView), typeof(CreditPanelUI));
        kit.Fill(go.GetComponent<CreditPanelUIView>());
        kit.Activate();
        var panel = go.GetComponent<CreditPanelUI>();
        var rect = (RectTransform)go.transform;
        panel.Init();
        panel.SetPanelActive(true);
        Assert.Equal(0, rect.anchoredPosition.y);
        GameHost.Until(() => false, 0.5f); // the open state plays through

        float closedAt = Time.time;
        panel.ClickClosePanel();
        Assert.True(GameHost.Until(() => rect.anchoredPosition.y >= 10000, 5));
        Assert.True(Time.time - closedAt > 0.25f, "the panel left before its close state played");
    }
}
