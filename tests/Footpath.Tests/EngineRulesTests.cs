using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The engine rules the jobs rest on, shown through the game's own classes.</summary>
public class EngineRulesTests
{
    public EngineRulesTests() => GameHost.Reset();

    // Title's bar holds the async load at 0.9 for half a second of scaled time, then the next
    // scene replaces Title while the DontDestroyOnLoad singletons stay.
    [Fact]
    public void TitleHandsOverAfterHalfAScaledSecondKeepingTheSingletons()
    {
        GameHost.LoadTitle(online: false);
        var userData = UserData.Instance;
        var sound = SoundManager.Instance;
        var title = Object.FindObjectOfType<TitleManager>();
        Assert.NotNull(userData);
        GameObject next = null;
        SceneManager.Register("Gameplay", () => next = new GameObject("GameplayMarker"));

        Time.timeScale = 0;
        title.OnLoadSceneGameplay();
        GameHost.Step(2);
        Assert.Equal("Title", SceneManager.GetActiveScene().name);

        Time.timeScale = 0.5f;
        GameHost.Step(0.9f);
        Assert.Equal("Title", SceneManager.GetActiveScene().name);
        GameHost.Step(0.2f);
        Assert.Equal("Gameplay", SceneManager.GetActiveScene().name);
        Assert.True(next != null);
        Assert.True(title == null);
        Assert.True(userData != null && sound != null);
        Assert.Same(userData, UserData.Instance);
        Assert.Same(sound, SoundManager.Instance);
    }

    // A tap raycasts from the camera up to 10000 units: disabled boxes are passed through and
    // boxes beyond reach are missed.
    [Fact]
    public void ATapRemovesOnlyTheNearestEnabledTileWithinReach()
    {
        GameHost.LoadTitle(online: false);
        var kit = new SceneKit();
        var cam = kit.Go("Camera", null, typeof(Camera));
        cam.tag = "MainCamera";
        var tiles = kit.Go("Tiles", null, typeof(TileRelax), typeof(TileRelaxListView));
        SceneKit.Set(tiles.GetComponent<TileRelax>(), "_chanceChangeModel", 0f);
        var off = Tile(kit, new Vector3(0, 0, 5), false);
        var near = Tile(kit, new Vector3(0, 0, 10), true);
        var behind = Tile(kit, new Vector3(0, 0, 30), true);
        var far = Tile(kit, new Vector3(3000, 0, 20000), true);
        far.transform.localScale = Vector3.one * 50;
        kit.Activate();
        GameHost.Step(GameHost.Frame);

        Tap(far.transform.position);
        Tap(near.transform.position);
        Assert.Equal(new[] { true, false, true, true }, new[] { Shown(off), Shown(near), Shown(behind), Shown(far) });
        Tap(near.transform.position);
        Assert.Equal(new[] { true, false, false, true }, new[] { Shown(off), Shown(near), Shown(behind), Shown(far) });
    }

    static TileRelaxInfoView Tile(SceneKit kit, Vector3 at, bool boxOn)
    {
        var go = kit.Go("Tile", null, typeof(BoxCollider), typeof(TileRelaxInfoView));
        go.transform.position = at;
        go.GetComponent<BoxCollider>().enabled = boxOn;
        return kit.Fill(go.GetComponent<TileRelaxInfoView>());
    }

    static bool Shown(TileRelaxInfoView tile) => ((GameObject)SceneKit.Get(tile, "_currentTileActive")).activeSelf;

    static void Tap(Vector3 world)
    {
        var p = Camera.main.WorldToScreenPoint(world);
        GameHost.Run(FormattableString.Invariant($"touch down {p.x} {p.y}"));
        GameHost.Step(GameHost.Frame);
        GameHost.Run(FormattableString.Invariant($"touch up {p.x} {p.y}"));
        GameHost.Step(2 * GameHost.Frame);
    }

    // A moving obstacle and a coin pass through the player's trigger box: one enter each, and
    // one exit for the moving obstacle only.
    [Fact]
    public void PassingThroughThePlayerTriggersEnterAndExitOnceEach()
    {
        var kit = new SceneKit();
        var trigger = kit.Go("Player", null, typeof(BoxCollider), typeof(PlayerTrigger)).GetComponent<PlayerTrigger>();
        trigger.GetComponent<BoxCollider>().isTrigger = true;
        int obstacles = 0, exits = 0, items = 0;
        trigger.OnTriggerObstalce = new PlayerTrigger.TriggerEvent();
        trigger.OnTriggerExitObstacle = new PlayerTrigger.TriggerEvent();
        trigger.OnTriggerItem = new PlayerTrigger.TriggerEvent();
        trigger.OnTriggerObstalce.AddListener(g => obstacles++);
        trigger.OnTriggerExitObstacle.AddListener(g => exits++);
        trigger.OnTriggerItem.AddListener(g => items++);
        var car = kit.Go("Car", null, typeof(BoxCollider));
        car.tag = "ObstacleMoving";
        var coin = kit.Go("Coin", null, typeof(BoxCollider));
        coin.tag = "Item";
        kit.Activate();

        for (int i = 0; i <= 20; i++)
        {
            car.transform.position = new Vector3(0, 0, 5 - i * 0.5f);
            coin.transform.position = new Vector3(0, 0, -5 + i * 0.5f);
            GameHost.Step(GameHost.Frame);
        }
        Assert.Equal((1, 1, 1), (obstacles, exits, items));
    }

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
        Assert.InRange(Time.time - closedAt, 0.25f, 0.5f);
    }
}
