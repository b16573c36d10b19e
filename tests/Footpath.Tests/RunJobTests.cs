using System;
using System.Linq;
using NorriLix;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static JobKit;
using Cross = ObstacleGenerator.ObstacleCross;

/// <summary>
/// The run: quick game (lanes, items, obstacles, clock, death or time-out, continue, pause,
/// result, play again), the next-friend bar, the daily result and replay, the first-run tutorial,
/// and the slow, stun and pooling rules the run rests on. The moving obstacles' generator is held
/// at each start, so only the obstacles a test places come, through the generator's own events.
/// </summary>
public class RunJobTests
{
    public RunJobTests() => JobKit.Reset();

    // J11, death path: a tap changes lane, a held touch walks, a coin adds money, a bicycle that
    // dodged a pole into the runner's lane moves on and kills it, shaking the camera (J31); the
    // offer is refused for want of gold; the result and the server hold the distance; play again
    // starts a quick game.
    [Fact]
    public void J11_QuickGameDeathResultAndPlayAgain()
    {
        StartRun(1);
        double money = UserData.Instance.PlayerProfile.money;
        Place(ObstacleType.COIN, 0, 2.5f);
        Tap("Left");
        Assert.Equal(0, View.CurrentTrackIndex);
        Walk(1.5f);
        Tap("Right");
        Assert.Equal((1, money + 10), (View.CurrentTrackIndex, UserData.Instance.PlayerProfile.money));
        Assert.Equal($"{money + 10:N0}", Text(Ui, "_moneyText"));
        Assert.Equal($"{(int)Game.player.distance:N0} m", Text(Ui, "_distanceText"));
        Assert.True(Game.player.distance > 0.5f);

        Place(ObstacleType.ELECTRICPOLE, 0, 30);
        Game.obstacleGenerator.WillGenObstacleCross(Cross.BICYCLE, 0, false);
        var cam = Camera.main.transform;
        var origin = cam.localPosition;
        Assert.True(StepUntil(() => !Game.isPlaying, 15), "the bicycle did not come back on its way");
        Assert.NotEqual(origin, cam.localPosition);
        Assert.Equal(1, Live<Bicycle>().currentLane);
        var offer = Live<ContinuePanelUI>();
        Assert.True(GameHost.Until(() => Shown(offer), 10), "no continue offer");
        Do("call ContinuePanelUI.ContinueWithMoney");
        Assert.False(offer.used);
        Do("call ContinuePanelUI.CloseToResult", () => Shown(Game.resultView));

        int distance = (int)Game.player.distance;
        GameHost.Step(1.5f);
        Assert.Equal(origin, cam.localPosition);
        Assert.Equal(($"{Game.player.distance:N0} m", "1", $"{money + 10:N0}"),
            (Text(Game.resultView, "currentDistance"), Text(Game.resultView, "rankCurrentDistance"), Text(Game.resultView, "money")));
        int month = Wait(RankingService.GetDayOneTimestamp());
        Assert.Equal((distance, distance), (Score($"Monthly/Best/{month}"), Score($"Monthly/Total/{month}")));

        NewRun("call GameManager.PlayAgain");
        Assert.Equal(GameManager.Mode.QUICKPLAY, Game.gameMode);
    }

    // J11, time-out path: pause holds the clock, a time item gives seconds back, the clock runs
    // out with its alert, an ad buys a continue with a full clock; a motorcycle then ends the run
    // straight to the result (the offer is used), the game's distance counted once in the total;
    // the result leads to the character menu.
    [Fact]
    public void J11_QuickGameTimeOutContinueAndCharacterMenu()
    {
        StartRun(1);
        var clock = Field<Slider>(Ui, "_timeSlider");
        GameHost.Step(10);
        Do("call MainUIManager.ClickPauseGame");
        float paused = clock.value;
        GameHost.Step(2);
        Assert.Equal(paused, clock.value);
        Do("call PausePanelUI.ClickClosePanel");
        Assert.True(clock.value < paused);

        Place(ObstacleType.TIME, 1, 2.5f);
        float before = clock.value;
        Walk(1.5f);
        Assert.True(clock.value > before + 3f / 30, "the time item gave no time"); // 5 s, less the 1.6 s walk

        Assert.True(StepUntil(() => !Game.isPlaying, 30), "the clock did not run out");
        Assert.True(Game.player.distance >= 1);
        Assert.True(GameHost.Until(() => Live<AlertPanelUIInfoView>() is var alert && alert && Text(alert, "_descriptionText") == "Time out!", 5), "no time-out alert");
        var offer = Live<ContinuePanelUI>();
        Assert.True(GameHost.Until(() => Shown(offer), 10), "no continue offer");
        Do("call ContinuePanelUI.ContinueWithAds", () => offer.used);
        Do("call ContinuePanelUI.Continue", () => Game.isPlaying);
        Assert.InRange(clock.value, 0.95f, 1f);

        Game.obstacleGenerator.WillGenObstacleCross(Cross.MOTORCYCLE, View.CurrentTrackIndex, false);
        Assert.True(StepUntil(() => !Game.isPlaying, 10), "the motorcycle did not hit");
        Assert.True(clock.value > 0);
        Assert.True(GameHost.Until(() => Shown(Game.resultView), 10), "no result");
        Assert.False(Shown(offer));
        Assert.Equal((int)Game.player.distance, Score($"Monthly/Total/{Wait(RankingService.GetDayOneTimestamp())}"));

        Do("call GameManager.GoToCharacter", () => InMenu() && Shown(Live<CharacterSelect>()), 20);
    }

    // J12: with Facebook friends on this month's board, the bar shows the nearest higher score
    // and the gap, from its first showing; once passed, the next friend and the new gap.
    [Fact]
    public void J12_NextFriendToBeat()
    {
        Environment.SetEnvironmentVariable("FOOTPATH_FACEBOOK_USER", "1001;Ann;Lee;ann@example.com;1002:Bob:Ray,1003:Cid:Day");
        PlayerPrefs.SetString(UserData.KeyTypeLogin, "FB");
        int month = 0;
        string firstShown = null;
        GameHost.Server.Write("Facebook/1002", "bob");
        GameHost.Server.Write("Facebook/1003", "cid");
        StartRun(1, () =>
        {
            month = Wait(RankingService.GetDayOneTimestamp());
            GameHost.Server.Write($"Score/Monthly/Best/{month}/bob", 4);
            GameHost.Server.Write($"Score/Monthly/Best/{month}/cid", 40);
            // What the bar holds once it has taken the first friend, as it animates in.
            var compare = MainUIManager.Instance.compareRanking;
            var shown = Field<Text>(compare.GetComponent<CompareRankingInGameView>(), "scoreDiff");
            compare.OnUpdateCompareRanking += (user, score) => firstShown ??= user != null ? shown.text : null;
        });
        var bar = Live<CompareRankingInGameView>();
        var gap = Field<Text>(bar, "scoreDiff");
        Assert.True(Shown(bar));
        Assert.True(GameHost.Until(() => gap.text == "4"), "the gap to the nearest friend is not shown");
        Assert.Equal("4", firstShown);

        Walk(3);
        int distance = (int)Game.player.distance;
        Assert.InRange(distance, 5, 39);
        Assert.True(GameHost.Until(() => gap.text == $"{40 - distance:N0}"), "the next friend is not shown");
    }

    // J15: a daily run times out; the daily result shows distance and plays left, the daily best
    // is on the server; a replay spends the last play; with none left the offer's ad button is on
    // only while an ad is ready, and its ad buys one.
    [Fact]
    public void J15_DailyResultReplayAndExtraPlay()
    {
        StartRun(2, () => UserData.Instance.DailyMissionProfile.playLimit = 1);
        Walk(1.5f);
        int distance = (int)Game.player.distance;
        Assert.True(distance > 0);
        var result = TimeOutToResult(Game.resultDailyView);
        Assert.Equal(($"{Game.player.distance:N0} m", "1"), (Text(result, "currentDistance"), Text(result, "playableTime")));
        int today = Wait(RankingService.GetTodayTimestamp());
        Assert.Equal(distance, Score($"Daily/Best/{today}"));

        // Without the server's time the replay does not start: the loading clock closes and the
        // play is kept.
        Offline(() => Do("call GameManager.PlayDailyAgain", () => !Shown(LoadingClockPanel.Instance)));
        Assert.Equal((1, "Gameplay"), (UserData.Instance.DailyMissionProfile.playLimit, SceneManager.GetActiveScene().name));

        NewRun("call GameManager.PlayDailyAgain");
        Assert.Equal((GameManager.Mode.DAILY, 0), (Game.gameMode, UserData.Instance.DailyMissionProfile.playLimit));

        result = TimeOutToResult(Game.resultDailyView);
        Assert.True(Field<GameObject>(result, "adOrBuyGroup").activeSelf);

        // Each opening of the offer shows whether an ad is ready: none without an ad network,
        // then one.
        var offer = Live<GamePlayDailyMissionAdUIPanel>();
        var watchAd = Field<Button>(offer.GetComponent<GamePlayDailyMissionAdUIPanelView>(), "_btnWatchAd");
        Ad.Init(new IAd[0]);
        Do("call GameManager.PlayDailyAgain", () => Shown(offer));
        Assert.False(watchAd.interactable);
        Do("call GamePlayDailyMissionAdUIPanel.ClickCancel", () => !Shown(offer));
        Ad.Init(new IAd[] { new AdMobAd() });
        Do("call GameManager.PlayDailyAgain", () => Shown(offer));
        Assert.True(watchAd.interactable);
        NewRun("call GamePlayDailyMissionAdUIPanel.ClickWatchAd");
        Assert.Equal(GameManager.Mode.DAILY, Game.gameMode);
    }

    // J11 and J15 offline: the quick and daily results' score loads still call back (as GameManager
    // starts them once the scores are saved), and both results then open.
    [Fact]
    public void J11_J15_ResultLoadsEndOffline()
    {
        GameHost.BootToMenu();
        Assert.True(GameHost.Until(() => MainUIManager.Instance.dailyMissionUI.MyScoreData != null), "the daily panel did not load");
        bool? quick = null, daily = null;
        Offline(() =>
        {
            Game.StartCoroutine(Game.resultView.LoadMyScoreData(ok => quick = ok));
            Game.StartCoroutine(Game.resultDailyView.LoadMyDailyRankingCoroutine(ok => daily = ok));
            Assert.True(GameHost.Until(() => quick != null && daily != null, 10), "a result load did not call back");
        });
        Game.resultView.Open();
        Game.resultDailyView.Open();
        Assert.True(Shown(Game.resultView) && Shown(Game.resultDailyView));
    }

    // J27: the first run opens the tutorial with the runner hidden; Next shows pages 1 to 3, then
    // starts the run and saves the flag.
    [Fact]
    public void J27_TutorialOnFirstRun()
    {
        GameHost.BootToMenu();
        var tutorial = MainUIManager.Instance.tutorialUI.GetComponent<TutorialView>();
        var runner = Field<GameObject>(tutorial, "playerObj");
        Do("call MainMenu.ClickPlayGame 1", () => Shown(tutorial));
        Assert.False(runner.activeSelf);
        var pages = new[] { "tutorial1", "tutorial2", "tutorial3" }.Select(p => Field<GameObject>(tutorial, p)).ToArray();
        for (int page = 0; page < 3; page++)
        {
            Assert.Equal(page, Array.FindIndex(pages, p => p.activeSelf));
            Assert.Single(pages, p => p.activeSelf);
            Do("call Tutorial.ClickNext");
        }
        Assert.Equal((true, true, false), (Game.isPlaying, runner.activeSelf, Shown(tutorial)));
        Assert.True(GameHost.Until(() => (bool?)GameHost.Server.Read($"Save/{Cloud.UserId}/PlayerProfile/tutorial") == true, 5), "the flag was not saved");
    }

    // Slow and stun timers: a puddle halves the speed for its 2 s; a crossing pedestrian walked
    // into stuns for its 1 s, when lane changes are refused; both end by their timer.
    [Fact]
    public void SlowAndStunTimers()
    {
        StartRun(1);
        Place(ObstacleType.PUDDLE, 1, 2.5f);
        Walk(1.5f);
        Assert.Equal(0.5f, Game.player.speedBonus);
        Assert.True(StepUntil(() => Game.player.speedBonus == 1f, 2.1f), "the slow did not end");

        Game.obstacleGenerator.WillGenObstacleCross(Cross.HUMAN, 1, false);
        Live<HumanCross>().transform.position = Game.player.transform.position + Vector3.forward * 5;
        DamageData.Type got = DamageData.Type.NONE;
        Game.player.OnGotStatus += (type, obstacle) => got = type;
        GameHost.Run("touch down 540 1200");
        Assert.True(StepUntil(() => got == DamageData.Type.STUN, 5), "the runner was not stunned");
        GameHost.Run("touch up 540 1200");
        Tap("Left");
        Assert.Equal(1, View.CurrentTrackIndex);
        GameHost.Step(1);
        Tap("Left");
        Assert.Equal(0, View.CurrentTrackIndex);
    }

    // J11, touches: a slow drag to the right steps one lane right when released; a forward step
    // that cuts a lane change short leaves the runner picking up items.
    [Fact]
    public void J11_SlowDragAndForwardStepDuringLaneChange()
    {
        StartRun(1);
        GameHost.Run("touch down 400 1200");
        for (int x = 404; x <= 480; x += 4)
        {
            GameHost.Run($"touch move {x} 1200");
            int frames = 0;
            GameHost.Until(() => frames++ > 0); // one frame in real time, as a finger moves
        }
        GameHost.Run("touch up 480 1200");
        GameHost.Step(0.2f);
        Assert.Equal(2, View.CurrentTrackIndex);

        double money = UserData.Instance.PlayerProfile.money;
        Game.player.MoveLeft();
        Game.player.MoveForward();
        Place(ObstacleType.COIN, 1, 2.5f);
        Walk(1.5f);
        Assert.Equal((1, money + 10), (View.CurrentTrackIndex, UserData.Instance.PlayerProfile.money));
    }

    // J11, offline at game over: the score saves fail and still end, so the result's data is
    // loaded next.
    [Fact]
    public void J11_GameOverOfflineEndsTheSave()
    {
        StartRun(1);
        var logs = Logged(() => Offline(() =>
        {
            Game.obstacleGenerator.WillGenObstacleCross(Cross.MOTORCYCLE, View.CurrentTrackIndex, false);
            Assert.True(StepUntil(() => !Game.isPlaying, 10), "the motorcycle did not hit");
            GameHost.Until(() => Shown(Live<ContinuePanelUI>()), 3);
        }));
        Assert.Contains("Save data score done", logs);
    }

    // J11, continue after a fall: a runner killed by an obstacle with no fall of its own walks
    // again, its animator running.
    [Fact]
    public void J11_ContinueAfterAPlainFall()
    {
        StartRun(1);
        var anim = Field<Animator>(View, "_anim");
        Game.player.CheckTrigger(new DamageData { type = DamageData.Type.DIE }, ObstacleType.TRASH);
        Assert.False(anim.enabled);
        var offer = Live<ContinuePanelUI>();
        Assert.True(GameHost.Until(() => Shown(offer), 10), "no continue offer");
        Do("call ContinuePanelUI.ContinueWithAds", () => offer.used);
        Do("call ContinuePanelUI.Continue", () => Game.isPlaying);
        Assert.True(anim.enabled);
    }

    // A slow that runs out in front of a stop obstacle does not let the runner through it.
    [Fact]
    public void SlowEndingBeforeAStopObstacle()
    {
        StartRun(1);
        Place(ObstacleType.PUDDLE, 1, 2.5f);
        var pole = Place(ObstacleType.ELECTRICPOLE, 1, 5);
        Walk(4);
        Assert.True(Game.player.transform.position.z < pole.transform.position.z - 1, "the runner passed the pole");
        Assert.Equal(1f, Game.player.speedBonus);
    }

    // Moving obstacles that leave through the destroy area go back to their own pool: a
    // pedestrian with a phone is reused for the next one, not for a plain pedestrian.
    [Fact]
    public void PassedPedestriansGoBackToTheirOwnPool()
    {
        StartRun(1);
        var gen = Game.obstacleGenerator;
        gen.WillGenHumanSameDirection(ObstacleGenerator.ObstacleSameDirection.HUMANPLAYMOBILE, 0, false);
        var phone = Live<HumanMoveSameDirection>();
        phone.transform.position = Game.player.transform.Cast<Transform>().First(t => t.CompareTag("DestroyObstacleArea")).position;
        GameHost.Step(0.1f);
        Assert.False(phone.gameObject.activeSelf);

        gen.WillGenHumanSameDirection(ObstacleGenerator.ObstacleSameDirection.HUMAN, 0, false);
        Assert.False(phone.gameObject.activeSelf);
        gen.WillGenHumanSameDirection(ObstacleGenerator.ObstacleSameDirection.HUMANPLAYMOBILE, 2, false);
        Assert.True(phone.gameObject.activeSelf);
    }

    // A bus stop's sign whose forced row falls on a block's time row comes on the next row, so
    // the later rows get obstacles and coins again.
    [Fact]
    public void BusStopSignAfterTheTimeRow()
    {
        StartRun(1);
        var lists = Game.obstacleListManager;
        lists.needGenBusStopSign = true;
        lists.genCntSpecialColumnOne = 20; // as a bus stop on row 15 leaves it: the sign's row is row 20, the time row
        UnityEngine.Object.Instantiate(Field<Block>(Game.blockGenerator, "_blockPrefab")).Init(true, -1, true);
        GameHost.Step(2);
        Assert.False(lists.needGenBusStopSign, "the bus stop sign never came");
    }

    // Same-direction walkers: generation stopped and started again within a wait runs as one loop.
    [Fact]
    public void SameDirectionGenerationRestartedRunsOnce()
    {
        StartRun(1);
        var gen = Game.obstacleGenerator;
        SceneKit.Set(gen, "_maxTimeGenHumanSameDirect", 2f); // a walker every 2 s
        int spawns = 0;
        gen.WillGenHumanSameDirection += (type, lane, instantMove) => spawns++;
        gen.GenerateHumanSameDirection();
        GameHost.Step(1);
        gen.StopGenerateHumanSameDirection();
        gen.GenerateHumanSameDirection();
        GameHost.Step(2.5f);
        Assert.Equal(1, spawns);
    }

    // Instant-move walkers, crossing and going the runner's way, stunned and walking again, then
    // dead: no lane change is forced on the bodies.
    [Fact]
    public void DeadInstantMoveWalkersKeepTheirLane()
    {
        StartRun(1);
        Game.obstacleGenerator.WillGenObstacleCross(Cross.HUMANINSTANTMOVE, 1, true);
        Game.obstacleGenerator.WillGenHumanSameDirection(ObstacleGenerator.ObstacleSameDirection.HUMANINSTANTMOVE, 1, true);
        var cross = Live<HumanCross>();
        var same = Live<HumanMoveSameDirection>();
        cross.Stun();
        same.Stun();
        GameHost.Step(3);
        cross.Dead(DeadFrom.FRONT);
        same.Dead(DeadFrom.FRONT);
        int crossLane = cross.currentLane, sameLane = same.currentLane;
        Assert.False(StepUntil(() => cross.currentLane != crossLane || same.currentLane != sameLane, 11), "a dead walker changed lane");
    }

    static GameManager Game => GameManager.Instance;
    static PlayerView View => Game.player.GetComponent<PlayerView>();
    static MainUIView Ui => Live<MainUIView>();

    /// <summary>Boots to the menu (setup runs there), skips the tutorial, starts a game of that mode and holds the generator.</summary>
    static void StartRun(int mode, Action setup = null)
    {
        GameHost.BootToMenu();
        setup?.Invoke();
        Local.GetProfile<PlayerProfile>().tutorial = true;
        Do($"call MainMenu.ClickPlayGame {mode}", () => Game.isPlaying);
        HoldGenerator();
    }

    /// <summary>Runs the command and waits for a game in a newly loaded Gameplay scene; holds its generator.</summary>
    static void NewRun(string line)
    {
        var old = Game;
        Do(line, () => !ReferenceEquals(Game, old) && InMenu() && Game.isPlaying, 30);
        HoldGenerator();
    }

    /// <summary>Stops the generator's random spawning; its events still spawn what a test asks for.</summary>
    static void HoldGenerator() => Game.obstacleGenerator.StopAllCoroutines();

    /// <summary>Takes a static obstacle or item from the pool as a block does and sets it in a lane, that far ahead.</summary>
    static BaseObstacle Place(ObstacleType type, int lane, float ahead)
    {
        var obstacle = Game.obstacleListManager.GetObstacleByType(0, type);
        obstacle.transform.position = new Vector3(Game.trackList[lane].position.x, 0, Game.player.transform.position.z + ahead);
        return obstacle;
    }

    static void Tap(string side)
    {
        GameHost.Run($"call InputController.{side}PointerDown");
        GameHost.Step(GameHost.Frame);
        GameHost.Run($"call InputController.{side}PointerUp");
        GameHost.Step(0.2f);
    }

    /// <summary>Holds a finger on the screen that long, then lifts it where it was.</summary>
    static void Walk(float seconds)
    {
        GameHost.Run("touch down 540 1200");
        GameHost.Step(seconds);
        GameHost.Run("touch up 540 1200");
        GameHost.Step(0.1f);
    }

    /// <summary>Runs frames of game time, without waiting for real time, until the condition holds.</summary>
    static bool StepUntil(Func<bool> condition, float seconds)
    {
        for (float t = 0; !condition(); t += GameHost.Frame)
        {
            if (t > seconds)
                return false;
            GameHost.Step(GameHost.Frame);
        }
        return true;
    }

    /// <summary>Lets the clock run out and closes the continue offer; the result panel is up.</summary>
    static T TimeOutToResult<T>(T result) where T : Component
    {
        Assert.True(StepUntil(() => !Game.isPlaying, 31), "the clock did not run out");
        Assert.True(GameHost.Until(() => Shown(Live<ContinuePanelUI>()), 10), "no continue offer");
        Do("call ContinuePanelUI.CloseToResult", () => Shown(result));
        return result;
    }

    static int Score(string board) => Convert.ToInt32(GameHost.Server.Read($"Score/{board}/{Cloud.UserId}"));
}
