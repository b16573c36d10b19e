/*
 * Builds the Title, Loading and Gameplay scenes in code. Register pairs each scene name with its
 * builder method. Each builder creates a SceneKit, adds objects under its canvas with their
 * components, sets fields on them and calls Activate last. Panel is the shared step for Gameplay's
 * panels: it puts view and logic on one object named after the logic type, runs any extra setup,
 * then fills logic and view. Fields that Fill does not cover are set by hand through SceneKit.Set,
 * Get and Hide, after the objects they point at have been created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using NorriLix;

/// <summary>
/// The three scenes as their scene files would hold them: the game's components on their objects,
/// with their serialized references set.
/// </summary>
public static class Scenes
{
    /// <summary>Number of avatar pictures offered (sprites "Avatar_1".."Avatar_n", ids "P1".."Pn").</summary>
    public const int AvatarCount = 6;

    /// <summary>
    /// Pairs each scene name with its builder, so the three methods below are reached through
    /// SceneManager rather than called directly.
    /// </summary>
    public static void Register()
    {
        SceneManager.Register("Title", Title);
        SceneManager.Register("Loading", Loading);
        SceneManager.Register("Gameplay", Gameplay);
    }

    static void Title()
    {
        var kit = new SceneKit();
        var canvas = kit.Canvas;

        var sprites = kit.Add<SpriteListManager>("SpriteListManager");
        // spriteList gets a single sprite, while the loop below fills spriteAvatarList with
        // Avatar_1 to Avatar_6, so index i-1 holds avatar i.
        sprites.spriteList.Add(SceneKit.Sprite("Avatar_01"));
        for (int i = 1; i <= AvatarCount; i++)
            sprites.spriteAvatarList.Add(SceneKit.Sprite("Avatar_" + i));
        // Character sprites and icons are added in config order, so both lists line up index by
        // index with the characters list; shop sprites below follow the shop config the same way.
        foreach (var c in Local.GetConfig<CharacterConfig>().characters)
        {
            sprites.spriteCharactersList.Add(SceneKit.Sprite("Character_" + c.id));
            sprites.spriteCharacterIconsList.Add(SceneKit.Sprite("Icon_" + c.keyName));
        }
        foreach (var s in Local.GetConfig<ShopConfig>().shopDatas)
            sprites.spriteShopList.Add(SceneKit.Sprite("Shop_" + s.id));
        // Rank sprites go in first, second, third place order, at indexes 0 to 2.
        foreach (var name in new[] { "icon_firstPlace", "icon_seccondPlace", "icon_thirdPlace" })
            sprites.spriteRankList.Add(SceneKit.Sprite(name));
        // Filled only after every list is complete.
        kit.Fill(sprites);

        var sound = kit.Add<SoundManager>("SoundManager");
        sound.startBGMType = BGMType.TITLE;
        kit.Fill(sound);

        // UserData is added but never filled.
        kit.Add<UserData>("UserData");

        // Only the view of the connection-fail object is filled, not its ConnectionFail logic.
        var fail = kit.Go("ConnectionFail", canvas, typeof(ConnectionFail), typeof(ConnectionFailView));
        kit.Fill(fail.GetComponent<ConnectionFailView>());
        // Here the logic class is added ahead of its view, the reverse of the order Panel uses,
        // and both are filled.
        var title = kit.Go("Title", canvas, typeof(TitleManager), typeof(TitleView));
        kit.Fill(title.GetComponent<TitleManager>());
        kit.Fill(title.GetComponent<TitleView>());
        // Activate comes last, once every object is added and filled; the other builders keep the
        // same order.
        kit.Activate();
    }

    static void Loading()
    {
        var kit = new SceneKit();
        var canvas = kit.Canvas;
        var go = kit.Go("LoadSceneGameplay", canvas, typeof(LoadSceneGameplay), typeof(LoadSceneGameplayView));
        kit.Fill(go.GetComponent<LoadSceneGameplayView>());
        kit.Activate();
    }

    static void Gameplay()
    {
        var kit = new SceneKit();
        var canvas = kit.Canvas;

        // The views come before their logic class where the logic calls its events in Awake.
        kit.Go("LoadingClockPanel", canvas, typeof(LoadingClockPanelView), typeof(LoadingClockPanel));
        // The alert's view is filled here, but its AlertPanelUI logic is not; GameManager later
        // receives that logic through Find.
        var alert = kit.Go("AlertPanel", canvas, typeof(AlertPanelUIView), typeof(AlertPanelUI)).GetComponent<AlertPanelUIView>();
        kit.Fill(alert);

        Panel<ChooseName, ChooseNameView>(kit, canvas);
        var menuView = Panel<MainMenu, MainMenuView>(kit, canvas).GetComponent<MainMenuView>();
        Panel<CharacterSelect, CharacterSelectView>(kit, canvas, panel =>
        {
            // The lambda runs inside Panel before either class is filled, so the list view exists
            // and _snapItemView is set by the time CharacterSelectView is filled.
            var snap = kit.Go("CharacterList", panel, typeof(SnapItemHorizontalView)).GetComponent<SnapItemHorizontalView>();
            // One character per page.
            SceneKit.Set(snap, "_maxItemPerPage", 1);
            SceneKit.Set(snap, "_grid", kit.ScrollContent(snap.GetComponent<ScrollRect>(), true));
            kit.Fill(snap);
            SceneKit.Set(panel.GetComponent<CharacterSelectView>(), "_snapItemView", snap);
        });
        // StaminaColors is applied to the main menu view and the character select view alike.
        foreach (Component view in new Component[] { menuView, kit.Find<CharacterSelectView>() })
            SceneKit.StaminaColors(view);
        // A shop row's image holds its button, which ShopInfoView turns off once the ads are removed.
        var shopRow = (ShopInfoView)SceneKit.Get(Panel<ShopUI, ShopUIView>(kit, canvas).GetComponent<ShopUIView>(), "shopPF");
        ((Image)SceneKit.Get(shopRow, "_img")).gameObject.AddComponent<Button>();
        var ranking = Panel<RankingUI, RankingUIView>(kit, canvas, panel =>
        {
            foreach (var name in new[] { "_tableRankingBestScoreTopWorld", "_tableRankingBestScoreTopFriends", "_tableRankingTotalScoreTopWorld", "_tableRankingTotalScoreTopFriends" })
                SceneKit.Set(panel.GetComponent<RankingUIView>(), name, kit.Table(name, panel, typeof(RankingInfoView)));
        });
        // Each board opens on its world table; the view shows the others when switched to.
        SceneKit.Hide(ranking.GetComponent<RankingUIView>(), "_tableRankingBestScoreTopFriends", "_tableRankingTotalScoreTopWorld", "_tableRankingTotalScoreTopFriends", "_objBtnLinkFacebook");
        Panel<PausePanelUI, PausePanelUIView>(kit, canvas);
        Panel<NotEnoughGoldPopup, NotEnoughGoldPopupView>(kit, canvas);
        var info = Panel<InformationPopup, InformationPopupView>(kit, canvas).GetComponent<InformationPopupView>();
        // The popup's pages start hidden; SetInfo shows the one asked for.
        SceneKit.Hide(info, "rTrfInfoBattery", "rTrfInfoRanking", "rTrfInfoDailyMission");
        var compare = Panel<CompareRankingInGame, CompareRankingInGameView>(kit, canvas);
        SceneKit.Controller(compare.GetComponent<Animator>(), "active", "HighScoreIn", "HighScoreOut");
        Panel<OptionPanelUI, OptionPanelUIView>(kit, canvas);
        Panel<EditUserInfoPanelUI, EditUserInfoPanelUIView>(kit, canvas);
        Panel<LocalizationPanelUI, LocalizationPanelUIView>(kit, canvas);
        Panel<CreditPanelUI, CreditPanelUIView>(kit, canvas);
        Panel<DailyMissionUIPanel, DailyMissionUIPanelView>(kit, canvas);
        Panel<DailyMissionRewardInfo, DailyMissionRewardInfoView>(kit, canvas);
        Panel<DailyMissionResultUIPanel, DailyMissionResultUIPanelView>(kit, canvas);
        var adPlay = Panel<DailyMissionAdUIPanel, DailyMissionAdUIPanelView>(kit, canvas);
        // A double 100, the same price set on the gameplay ad panel below.
        SceneKit.Set(adPlay.GetComponent<DailyMissionAdUIPanel>(), "_pricePayForPlay", 100d);
        var daily = Panel<DailyMissionTopScore, DailyMissionTopScoreView>(kit, canvas, panel =>
        {
            foreach (var name in new[] { "_tableRankingBestScoreTopWorld", "_tableRankingBestScoreTopFriends" })
                SceneKit.Set(panel.GetComponent<DailyMissionTopScoreView>(), name, kit.Table(name, panel, typeof(DailyMissionRankInfoView)));
        });
        // Like the ranking panel, the top-score panel starts on its world table with the link
        // button hidden.
        SceneKit.Hide(daily.GetComponent<DailyMissionTopScoreView>(), "_tableRankingBestScoreTopFriends", "_objBtnLinkFacebook");
        Panel<Tutorial, TutorialView>(kit, canvas);
        Panel<ConnectFacebook, ConnectFacebookView>(kit, canvas);
        Panel<Footpath.Gameplay.ConnectionFail, Footpath.Gameplay.ConnectionFailView>(kit, canvas);
        var gameAdPlay = Panel<GamePlayDailyMissionAdUIPanel, GamePlayDailyMissionAdUIPanelView>(kit, canvas);
        SceneKit.Set(gameAdPlay.GetComponent<GamePlayDailyMissionAdUIPanel>(), "_pricePayForPlay", 100d);

        var buttons = Panel<MainButtonMenu, MainButtonMenuView>(kit, canvas);
        // One button per Menu value, named after the value and placed under the MainButtonMenu
        // object; ButtonMenu.menu records which value it stands for.
        foreach (Menu menu in Enum.GetValues(typeof(Menu)))
        {
            var button = kit.Go(menu.ToString(), buttons.transform, typeof(Button), typeof(ButtonMenu));
            button.GetComponent<ButtonMenu>().menu = menu;
            if (menu != Menu.CHARACTER)
                continue;
            // The character button shows the current character's icon and the new-character badge.
            var view = buttons.GetComponent<MainButtonMenuView>();
            // These lists are set after Panel already filled the view, and each holds only the
            // icon or badge of the character button.
            SceneKit.Set(view, "characterIconImgs", new List<Image> { kit.Go("Icon", button.transform, typeof(Image)).GetComponent<Image>() });
            SceneKit.Set(view, "characterNotifications", new List<GameObject> { kit.Go("Badge", button.transform) });
        }

        // MainUIManager is added and filled after every panel exists.
        kit.Fill(kit.Add<MainUIManager>("MainUIManager"));
        var game = kit.Add<GameManager>("GameManager");
        // GameManager is not filled; its two panel references are set by hand from objects made
        // earlier.
        game.alertPanelUI = kit.Find<AlertPanelUI>();
        SceneKit.Set(game, "dailyMissionAdPanel", kit.Find<GamePlayDailyMissionAdUIPanel>());
        // RunScene.Build works on the same kit before Activate.
        RunScene.Build(kit);
        kit.Activate();
    }

    /// <summary>A panel: its logic class and view on one object under the canvas, both filled.</summary>
    static GameObject Panel<TMain, TView>(SceneKit kit, Transform canvas, Action<Transform> parts = null) where TMain : Component where TView : Component
    {
        // The object takes the logic type's name, and the view is added before the logic, the
        // order the Gameplay note asks for.
        var go = kit.Go(typeof(TMain).Name, canvas, typeof(TView), typeof(TMain));
        // Extra parts are built before either class is filled; with no parts this step is skipped.
        parts?.Invoke(go.transform);
        // Logic is filled before its view.
        kit.Fill(go.GetComponent<TMain>());
        kit.Fill(go.GetComponent<TView>());
        return go;
    }
}
