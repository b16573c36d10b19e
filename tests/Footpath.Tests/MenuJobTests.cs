using System;
using System.Collections.Generic;
using System.Linq;
using NorriLix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static JobKit;
using Object = UnityEngine.Object;

/// <summary>The main menu's jobs: profile, name, avatar, navigation, characters, stamina, options, popups, badges, scenery.</summary>
public class MenuJobTests
{
    public MenuJobTests() => JobKit.Reset();

    static string Me => Cloud.UserId;

    static void Menu(string menu, Func<bool> until) => Do("call MainButtonMenu.MainClickChangeMenu " + menu, until);

    // J3: the title loads the saved profile (a save without one profile type keeps that one's
    // defaults), name, avatar and monthly scores onto the menu; back from a run the Loading scene
    // reads the scores again. Out of reach, the cloud save and load report failure.
    [Fact]
    public void J03_LoadProfileAndUserData()
    {
        string me = Guest;
        int month = Wait(RankingService.GetDayOneTimestamp());
        GameHost.Server.Write($"UserInfo/{me}", new { uid = me, network = "Device", userName = "Strider", profileImg = "P3" });
        SaveInCloud(() => Local.GetProfile<PlayerProfile>().money = 987);
        GameHost.Server.Write($"Save/{me}/DailyMissionProfile", null);
        GameHost.Server.Write($"Score/Monthly/Best/{month}/{me}", 77);
        GameHost.Server.Write($"Score/Monthly/Total/{month}/{me}", 654);
        GameHost.BootToMenu();
        var view = Live<MainMenuView>();
        Assert.Equal(("Strider", "987", "77", "654", "1", "1"), (Text(view, "_nameText"), Text(view, "_moneyText"),
            Text(view, "_bestDistanceText"), Text(view, "_totalDistanceText"), Text(view, "_rankBestText"), Text(view, "_rankTotalText")));
        Assert.Equal("Avatar_3", Field<Image>(view, "_profileImg").sprite.name);

        GameHost.Server.Write($"Score/Monthly/Best/{month}/{me}", 88);
        Do("call GameManager.BackToMenu", () => Live<MainMenuView>() != view && InMenu() && Text(Live<MainMenuView>(), "_bestDistanceText") == "88", 20);

        Offline(() =>
        {
            Assert.False(Wait(Cloud.SaveProfile()));
            Assert.False(Wait(Cloud.LoadProfile()));
        });
    }

    // J4: with no name yet the menu opens the choose-name panel; confirming with nothing typed is
    // refused as too short (the clock closes); a name whose write fails is refused with the error;
    // a free name is written and shown.
    [Fact]
    public void J04_ChooseNameOnFirstRun()
    {
        GameHost.BootToMenu();
        var choose = Live<ChooseName>();
        Assert.True(GameHost.Until(() => Shown(choose)), "the choose-name panel did not open");
        Do("call ChooseName.ClickConfirmChooseName");
        Assert.Contains("ChooseName/dialogText: " + I2.Loc.LocalizationManager.GetTranslation("nameIsShort"), GameHost.Run("show"));
        Assert.False(Shown(LoadingClockPanel.Instance));
        Do("call ChooseName.OnEndEditName Rover");

        // The name is free, then the network drops before it is written.
        string error = I2.Loc.LocalizationManager.GetTranslation("error");
        GameHost.Run("call ChooseName.ClickConfirmChooseName");
        Offline(() => Assert.True(GameHost.Until(() => Text(Live<ChooseNameView>(), "_dialogText") == error, 10), "the failed write was not reported"));
        GameHost.Step(0.5f);
        Assert.True(Shown(choose));
        Assert.Null(GameHost.Server.Read($"UserInfo/{Me}/userName"));
        Assert.Equal("", UserData.Instance.UserName);

        Do("call ChooseName.ClickConfirmChooseName", () => !Shown(choose));
        Assert.Equal("Rover", (string)GameHost.Server.Read($"UserInfo/{Me}/userName"));
        Assert.Equal("Rover", Text(Live<MainMenuView>(), "_nameText"));
    }

    // J5: the edit panel saves a new name and a new avatar, both shown on the menu.
    [Fact]
    public void J05_EditNameAndAvatar()
    {
        GameHost.BootToMenu();
        var edit = Live<EditUserInfoPanelUI>();
        var menu = Live<MainMenuView>();
        Do("call MainMenu.ClickEditUserInfo", () => Shown(edit));
        Do("call EditUserInfoPanelUI.OnEndEditName Sprinter");
        Do("call EditUserInfoPanelUI.ClickConfirmChangeName", () => !Shown(edit) && (string)GameHost.Server.Read($"UserInfo/{Me}/userName") == "Sprinter");
        Assert.Equal("Sprinter", Text(menu, "_nameText"));

        Do("call MainMenu.ClickEditUserInfo", () => Shown(edit));
        Do("call AvatarSelectInfoView[3].OnClickSelect");
        Assert.True(GameHost.Until(() => (string)GameHost.Server.Read($"UserInfo/{Me}/profileImg") == "P4", 5));
        Assert.Equal("Avatar_4", Field<Image>(menu, "_profileImg").sprite.name);
        Do("call EditUserInfoPanelUI.ClickClosePanel", () => !Shown(edit));
    }

    // J6: each menu button opens its panel and closes the one open; ETC opens the options on top.
    [Fact]
    public void J06_MenuNavigation()
    {
        GameHost.BootToMenu();
        var home = Live<MainMenuView>();
        var character = Live<CharacterSelectView>();
        var ranking = Live<RankingUIView>();
        var shop = Live<ShopUIView>();
        var options = Live<OptionPanelUIView>();
        Menu("CHARACTER", () => Shown(character) && !Shown(home));
        Menu("RANKING", () => Shown(ranking) && !Shown(character));
        Menu("SHOP", () => Shown(shop) && !Shown(ranking));
        Menu("ETC", () => Shown(options));
        Assert.True(Shown(shop));
        Do("call OptionPanelUI.ClickClosePanel", () => !Shown(options));
        Do("call ButtonMenu.ClickChangeMenu", () => Shown(home) && !Shown(shop)); // the first button: HOME
    }

    static CharacterSelectInfoView Card(string id) => Object.FindObjectsOfType<CharacterSelectInfoView>().Single(c => c.IDCharacter == id);

    // J7: a card not owned and too dear opens the not-enough-gold popup; with the gold it is
    // bought (price taken), then selected, saved and shown as the menu's character; each card is
    // pressed as the start names it (the second card). Opened again, the list shows the stamina
    // of the character in use, where it scrolls to.
    [Fact]
    public void J07_CharacterSelectAndBuy()
    {
        GameHost.BootToMenu();
        var popup = Live<NotEnoughGoldPopup>();
        var profile = UserData.Instance.PlayerProfile;
        Menu("CHARACTER", () => Shown(Live<CharacterSelectView>()));
        var tida = Card("2");
        Assert.Equal(500, tida.Price);

        Do("call CharacterSelectInfoView[1].ClickButton", () => Shown(popup), 5);
        Assert.False(tida.IsOwned);
        Assert.Equal(0, profile.money);
        Do("call NotEnoughGoldPopup.ClickClosePanel", () => !Shown(popup));

        UserData.Instance.AddMoney(600);
        Do("call CharacterSelectInfoView[1].ClickButton");
        Assert.Equal((true, false, 100d), (tida.IsOwned, Field<GameObject>(tida, "_buyObjUsed").activeSelf, profile.money));
        Do("call CharacterSelectInfoView[1].ClickButton");
        Assert.Equal(("2", true, false), (profile.characterIDCurrent, tida.IsUsing, Card("1").IsUsing));
        Assert.True(GameHost.Until(() => (string)GameHost.Server.Read($"Save/{Me}/PlayerProfile/characterIDCurrent") == "2", 5));
        Assert.Equal(2, GameHost.Server.Read($"Save/{Me}/CharacterProfile/characters").Count());
        Assert.Equal("Icon_TIDA", Field<List<Image>>(Live<MainButtonMenuView>(), "characterIconImgs")[0].sprite.name);

        UserData.Instance.CharacterDictByID["2"].currentStamina = 2;
        var view = Live<CharacterSelectView>();
        var active = Field<Color>(view, "_colorStaminaActive");
        Menu("HOME", () => !Shown(view));
        Menu("CHARACTER", () => Field<List<Image>>(view, "_staminaImgUsingList").Count(i => i.color == active) == 2);

        // A list that fits on one page stays at its start.
        var snap = Live<SnapItemHorizontalView>();
        snap.Initialzed(1, Vector2.one);
        snap.MoveToStartPage();
        Assert.Equal(0f, snap.ScRect.horizontalNormalizedPosition);
    }

    // J8: a run spends one stamina point; at none left the runner is out of stamina (speed cap)
    // and nothing more is spent; points come back per recoverTime passed and show on the menu.
    [Fact]
    public void J08_StaminaSpentAndRefilled()
    {
        GameHost.BootToMenu();
        UserData.Instance.PlayerProfile.tutorial = true;
        var derek = UserData.Instance.CharacterDictByID["1"];
        derek.currentStamina = 1;
        derek.timestamp = (int)Footpath.Utils.DateTimeToUnixTimestampToTimeServer(DateTime.Now);
        Do("call MainMenu.ClickPlayGame 1", () => derek.currentStamina == 0 && GameManager.Instance.isPlaying, 15);
        Assert.False(GameManager.Instance.player.OutOfStamina);

        Do("call GameManager.PlayAgain", () => GameManager.Instance != null && GameManager.Instance.isPlaying && GameManager.Instance.player.OutOfStamina, 30);
        Assert.Equal(0, derek.currentStamina);

        derek.timestamp -= 2 * 300 + 1;
        Do("call StaminaCharacter.CheckRecoverCharacters");
        Assert.Equal(2, derek.currentStamina);
        var view = Live<MainMenuView>();
        var active = Field<Color>(view, "_colorStaminaActive");
        Assert.Equal(2, Field<List<Image>>(view, "_staminaImgUsingList").Count(i => i.color == active));
    }

    // J9 (with J13's and J14's refusals): no plays left opens the extra-play panel, paying without
    // the gold opens the popup, and refill goes to the shop, closing the daily panels.
    [Fact]
    public void J09_NotEnoughGoldRefillOpensShop()
    {
        GameHost.BootToMenu();
        UserData.Instance.DailyMissionProfile.playLimit = 0;
        UserData.Instance.DailyMissionProfile.timeStamp = Wait(RankingService.GetTodayTimestamp());
        var daily = Live<DailyMissionUIPanelView>();
        var extra = Live<DailyMissionAdUIPanelView>();
        var popup = Live<NotEnoughGoldPopup>();
        Do("call MainButtonMenu.OpenPanelDailyMission", () => Shown(daily) && Text(daily, "_limitPlayText") == "0");
        Do("call DailyMissionUIPanel.ClickPlayDailyMission", () => Shown(extra));
        Do("call DailyMissionAdUIPanel.ClickPayForPlay", () => Shown(popup));
        Assert.Equal(0, UserData.Instance.PlayerProfile.money);
        Do("call NotEnoughGoldPopup.ClickRefill", () => Shown(Live<ShopUIView>()) && !Shown(popup) && !Shown(extra) && !Shown(daily));
    }

    // J21: the saved sound volume applies to the effect sources made at launch; the volumes set
    // in the options and in the pause panel apply, are kept in PlayerPrefs and come back on the
    // sliders, also on the options' after a new launch.
    [Fact]
    public void J21_MusicAndSoundVolume()
    {
        PlayerPrefs.SetFloat(SoundManager.SFXVolumeKey, 0.3f);
        GameHost.BootToMenu();
        Assert.All(SoundManager.Instance.sfxSourceList, sfx => Assert.Equal(0.3f, sfx.volume));
        Do("call OptionPanelUI.BGMOnValueChanged 0.55");
        Do("call MainUIManager.ClickPauseGame", () => Shown(Live<PausePanelUI>()));
        Do("call PausePanelUI.SFXOnValueChanged 0.1");
        Do("call PausePanelUI.ClickClosePanel", () => Time.timeScale == 1 && !Shown(Live<PausePanelUIView>()));
        Assert.Equal((0.5f, 0f), (SoundManager.Instance.BGMVolume, SoundManager.Instance.SFXVolume), new FloatPair());
        Assert.Equal((0.5f, 0f), (PlayerPrefs.GetFloat(SoundManager.BGMVolumeKey), PlayerPrefs.GetFloat(SoundManager.SFXVolumeKey, 1)), new FloatPair());
        var pause = (PausePanelUIView)Object.FindObjectsOfType(typeof(PausePanelUIView), true).Single();
        Do("call MainUIManager.ClickPauseGame", () => Shown(pause));
        Assert.Equal((0.55f, 0.1f), (Field<Slider>(pause, "_bgmSlider").value, Field<Slider>(pause, "_sfxSlider").value), new FloatPair());
        Do("call PausePanelUI.ClickClosePanel", () => Time.timeScale == 1);

        GameHost.BootToMenu();
        var options = Live<OptionPanelUIView>();
        Assert.Equal((0.55f, 0.1f), (Field<Slider>(options, "_sliderBGM").value, Field<Slider>(options, "_sliderSFX").value), new FloatPair());
    }

    class FloatPair : IEqualityComparer<(float, float)>
    {
        public bool Equals((float, float) a, (float, float) b) => Math.Abs(a.Item1 - b.Item1) < 1e-4 && Math.Abs(a.Item2 - b.Item2) < 1e-4;
        public int GetHashCode((float, float) p) => 0;
    }

    // J22, J23: the language and credits panels open from the options and close.
    [Fact]
    public void J22_J23_LanguageAndCreditPanels()
    {
        GameHost.BootToMenu();
        var language = Live<LocalizationPanelUI>();
        var credits = Live<CreditPanelUI>();
        Do("call OptionPanelUI.ClickOpenLocalizationPanel", () => Shown(language));
        Do("call LocalizationPanelUI.ClickClosePanel", () => !Shown(language));
        Do("call OptionPanelUI.ClickOpenCreditPanel", () => Shown(credits));
        Do("call CreditPanelUI.ClickClosePanel", () => !Shown(credits));
    }

    // J24: rate us asks the rate box with the translated texts; feedback opens the address.
    [Fact]
    public void J24_RateUsAndFeedback()
    {
        GameHost.BootToMenu();
        var logs = Logged(() => Do("call OptionPanelUI.RateUs"));
        string title = I2.Loc.LocalizationManager.GetTranslation("rateusTitle");
        Assert.NotEqual("rateusTitle", title);
        Assert.Contains(logs, l => l.StartsWith("[RateBox] " + title + ": " + I2.Loc.LocalizationManager.GetTranslation("rateusMessage")));
        Do("call OptionPanelUI.Feedback");
        Assert.Equal("https://forms.example/feedback", Application.lastOpenedURL);
    }

    // J26: each info button shows its own page of the information popup, which then closes.
    [Fact]
    public void J26_InformationPopupPages()
    {
        GameHost.BootToMenu();
        var popup = Live<InformationPopupView>();
        string[] pages = { "rTrfInfoBattery", "rTrfInfoRanking", "rTrfInfoDailyMission" };
        string Page() => pages.Single(p => Field<RectTransform>(popup, p).gameObject.activeSelf);
        foreach (var (button, page) in new[] { ("MainMenu.ClickInfoBatteries", 0), ("RankingUI.ClickInfoRanking", 1), ("DailyMissionUIPanel.ClickInfoDetail", 2), ("CharacterSelect.ClickInfoBatteries", 0) })
        {
            Do("call " + button, () => Shown(popup));
            Assert.Equal(pages[page], Page());
            Do("call InformationPopup.ClickClosePanel", () => !Shown(popup));
        }
    }

    // J28: the new-character badge comes on when one is affordable and goes off once the
    // characters were seen, and on again for the next price once that is affordable; the daily
    // countdown runs to midnight (the reward badge: J16).
    [Fact]
    public void J28_MenuBadges()
    {
        GameHost.BootToMenu();
        var badge = Field<List<GameObject>>(Live<MainButtonMenuView>(), "characterNotifications")[0];
        var menu = Live<MainMenuView>();
        Assert.False(badge.activeSelf);
        UserData.Instance.AddMoney(500);
        Assert.True(badge.activeSelf);
        Menu("CHARACTER", () => Shown(Live<CharacterSelectView>()));
        Assert.False(badge.activeSelf);
        Menu("HOME", () => Shown(menu));
        UserData.Instance.AddMoney(500);
        Assert.True(badge.activeSelf);
        var left = DateTime.Today.AddDays(1) - DateTime.Now;
        Assert.True(GameHost.Until(() => Text(menu, "hoursRemainingDailyMission") == left.Hours.ToString(), 5));
    }

    // J30: tapping a footpath tile in front of the runner changes it (another model, or gone).
    [Fact]
    public void J30_TapFootpathTiles()
    {
        GameHost.BootToMenu();
        var tile = Object.FindObjectsOfType<TileRelaxInfoView>().First();
        var before = Field<GameObject>(tile, "_currentTileActive");
        var box = tile.GetComponent<BoxCollider>();
        var p = Camera.main.WorldToScreenPoint(tile.transform.position + Vector3.up * 0.1f);
        for (int i = 0; i < 10 && Field<GameObject>(tile, "_currentTileActive") == before && box.enabled; i++)
        {
            GameHost.Run(FormattableString.Invariant($"touch down {p.x} {p.y}"));
            GameHost.Step(GameHost.Frame);
            GameHost.Run(FormattableString.Invariant($"touch up {p.x} {p.y}"));
            GameHost.Step(GameHost.Frame);
        }
        Assert.True(!box.enabled && !before.activeSelf || Field<GameObject>(tile, "_currentTileActive") != before && !before.activeSelf);
    }

    // J31: the scenes load without an exception and the loading clock hides itself, then counts
    // its opens; the music follows the screen, also through a fade, which ends on the new track at
    // the set volume; the optimizer lowers the quality on slow frames, the camera follows the
    // runner (the shake on a hit: J11); a clock built in code wakes without an exception.
    [Fact]
    public void J31_BackgroundServices()
    {
        Assert.DoesNotContain(Logged(GameHost.BootToMenu), l => l.Contains("Exception"));
        var clock = LoadingClockPanel.Instance;
        Assert.False(Shown(clock));
        clock.Open();
        clock.Open();
        clock.Close();
        Assert.True(Shown(clock));
        clock.Close();
        Assert.False(Shown(clock));

        var music = Field<AudioSource>(SoundManager.Instance, "bgmSource");
        Assert.Equal("title", music.clip.name);
        Do("call SoundManager.ChangeBGM GAMEPLAY");
        Assert.Equal(("gameplay", true), (music.clip.name, music.isPlaying));
        Do("call SoundManager.ChangeAndFadeBGM TITLE");
        GameHost.Step(1.5f);
        Assert.Equal(("title", true, SoundManager.Instance.BGMVolume), (music.clip.name, music.isPlaying, music.volume));

        int quality = QualitySettings.GetQualityLevel();
        Do("call Optimizer.CheckQuaility");
        GameHost.Step(10.5f, 0.05f); // 210 frames in 10 s, under 55 fps
        Assert.Equal(quality - 1, QualitySettings.GetQualityLevel());

        var cam = Camera.main.transform;
        var rig = cam.parent;
        GameManager.Instance.player.transform.position += Vector3.forward * 100;
        float gap = Math.Abs(rig.position.z - (GameManager.Instance.player.transform.position.z - 70));
        GameHost.Step(1);
        Assert.True(Math.Abs(rig.position.z - (GameManager.Instance.player.transform.position.z - 70)) < gap / 2);

        // A loading clock whose view is added in code gets its logic first, as the view requires
        // it: it wakes before its view has subscribed, without an exception.
        Assert.DoesNotContain(Logged(() => new GameObject("LoadingClockPanel").AddComponent<LoadingClockPanelView>()), l => l.Contains("Exception"));
    }
}
