using System;
using System.IO;
using UnityEngine;
using Xunit;

public class AdsTests
{
    // A whole ConfigData node (the code reads AppVersion last, after every other key); the spin cost it sets is a static.
    internal static string Config(string appVersion)
    {
        return "{\"ConfigData\":{\"AOS\":{\"Version\":\"1.2.6\",\"MarketUrl\":\"market://test\",\"GameCountFullBanner\":[5,4,3],\"CalteTecPage\":\"x\",\"AppVersion\":\"" + appVersion + "\"},"
            + "\"COMMON\":{\"DailyMissionReward\":5,\"DailyMissionStar\":5,\"WInsInARowReward\":10,\"RotateOrEmpty\":2,\"UpToResult\":5,\"DownFromWaste\":1,\"AppearOneCircle\":-3,\"ComboComplete\":7,"
            + "\"ThreeCardBonus\":0.5,\"FirstItemCount\":5,\"DailyRewardCoin\":[300,500,700,900,1500],\"BalloonAppearTime\":[90,90,90],\"BalloonFirstAppearTime\":45,\"BalloonStayTime\":15,"
            + "\"BalloonCount\":2,\"CardShopOpen\":3,\"CardCollectBonus\":50,\"MatchHintCount\":5,\"FBShareUrl\":\"x\",\"MenuPrice\":[],\"CardDeckPrice\":[],\"CardDeckCoinBonus\":[],"
            + "\"RestaurantConfig\":[],\"MailBoxCheck\":false,\"Ribbon\":[],\"TimeBonusMin\":[25],\"TimeBonusPercent\":[0.85],\"FullBannerDelay\":15,\"DailyMission\":[],"
            + "\"LuckyCardEnable\":[],\"LuckySetting\":{\"SpinCost\":50}}}}";
    }

    static readonly DateTime Christmas = new DateTime(2026, 12, 15, 12, 0, 0);
    static readonly DateTime Calm = new DateTime(2026, 11, 20, 12, 0, 0);

    static AppManager Start(string dir, DateTime day, float seconds)
    {
        Host.Start(dir, 1, "player1");
        AppManager app = UnitySingleton<AppManager>.Instance;
        app._timeOffset = day - DateTime.Now;
        Host.Seconds(seconds);
        return app;
    }

    // A player past the tutorial with no daily popup due, on the code's clock at day; set adds the test's state.
    static AppManager Returning(string dir, DateTime day, Action<AppManager> set)
    {
        AppManager app = Start(dir, day, 5);
        app.UserPlay.tutorialIndex = 3;
        app.UserPlay.dailyRewardTime = app.Now.AddDays(1).Ticks;
        app.UserItem.coin.Clear();
        app.UserDailyMission.InitDailyMission();
        app.UserEvent.SetAttendCount(1);
        set(app);
        app.UserInfoSave();
        Host.Quit();
        return Start(dir, day, 30);
    }

    // A new player: the first restaurant opened and the tutorial skipped, so its game goes on as a plain one.
    static CardManager FirstGame()
    {
        Host.Start(StartTests.NewDataDir(), 1, "player1");
        Host.Seconds(30);
        Host.Run("click MenuPurchase/restaurant/BtnObj/Btn");
        Host.Seconds(10);
        Host.Run("click TutorialManager/Popup/Bubble/Skip");
        Host.Run("click ui_popup_okcancel/btn_ok");
        Host.Seconds(2);
        return UnitySingleton<CardManager>.Instance;
    }

    static UserInfoData Saved()
    {
        return JsonHelper.DeserializeObject<UserInfoData>(DataManager.GetPrefsDataString(PrefsDefine.UserInfo));
    }

    static int Items(UserItemData item) { return item.hint + item.undo + item.shuffle; }

    [Theory]
    [InlineData("1.3.0", true)]
    [InlineData("1.2.6", false)]
    public void UpdatePopupHoldsTheIntroWhenTheConfigNamesANewerVersion(string version, bool update)
    {
        string dir = StartTests.NewDataDir();
        File.WriteAllText(Path.Combine(dir, "FirebaseDatabase.json"), Config(version));
        Host.Start(dir, 1, "player1");
        try
        {
            Host.Seconds(20);
            Assert.Equal(update, UIPopupBase.GetPopupTagName("ui_popup_appupdate") != null);
            Assert.Equal(update, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == 0);
            if (update)
                Assert.Contains("OpenURL: market://test", Host.Run("click ui_popup_appupdate/btn_ok"));
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }

    // The balloon walks in 45 s of play after the first move, its tap offers the video, and the video's item is saved.
    [Fact]
    public void BalloonVideoGivesABonusItemThatIsSaved()
    {
        CardManager cards = FirstGame();
        try
        {
            Host.Run("click " + cards.AppearCardList.FindLast(c => c._status == CARD_STATUS.BACK).gameObject.GetInstanceID());
            GameObject balloon = Host.Find("AdsBalloon/Balloon");
            Host.Seconds(40);
            Assert.False(balloon.activeInHierarchy);
            Host.Seconds(10);
            Assert.True(balloon.activeInHierarchy);

            Host.Run("click AdsBalloon/Balloon");
            Assert.Equal("Watch a short video to get a bonus item?", UIPopupBase.GetPopupTagName("ui_popup_okcancel").PopupText);
            Assert.Contains("[Ads] rewarded video shown", Host.Run("click ui_popup_okcancel/btn_ok"));
            Assert.False(balloon.activeInHierarchy);
            Assert.NotNull(UIPopupBase.GetPopupTagName("ui_popup_progress"));
            Host.Seconds(3);
            AppManager app = UnitySingleton<AppManager>.Instance;
            int before = Items(app.UserItem);
            Assert.NotNull(UIPopupBase.GetPopupTagName("ui_popup_bonusitem"));
            Host.Run("click ui_popup_bonusitem/Bg/RewardBtn");
            Assert.InRange(Items(app.UserItem) - before, 1, 2);
            Assert.Equal(Items(app.UserItem), Items(Saved().item));
            Assert.Equal(0, UIPopupBase.PopupCount);
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }

    // The ad-skip owner gets the item at the tap without the video; No leaves the balloon walking; offline, Yes only tells so.
    [Theory]
    [InlineData("skip", true, false)]
    [InlineData("btn_cancel", false, true)]
    [InlineData("offline", false, false)]
    public void BalloonWithoutTheVideo(string way, bool bonus, bool walking)
    {
        CardManager cards = FirstGame();
        try
        {
            Host.Run("click " + cards.AppearCardList.FindLast(c => c._status == CARD_STATUS.BACK).gameObject.GetInstanceID());
            Host.Seconds(50);
            UnitySingleton<AppManager>.Instance.UserOption.hasAdsSkip = way == "skip";
            if (way == "offline")
                Application.internetReachability = NetworkReachability.NotReachable;
            AdsBalloon balloon = Host.Find("AdsBalloon").GetComponent<AdsBalloon>();
            string shown = Host.Run("click AdsBalloon/Balloon");
            if (way != "skip")
                shown += Host.Run("click ui_popup_okcancel/" + (way == "offline" ? "btn_ok" : way));
            Host.Seconds(3);
            Assert.DoesNotContain("[Ads]", shown);
            Assert.Equal(bonus, UIPopupBase.GetPopupTagName("ui_popup_bonusitem") != null);
            Assert.Equal(way == "offline", UIPopupBase.GetPopupTagName("ui_popup_ok") != null);
            Assert.Equal(walking, Host.Find("AdsBalloon/Balloon").activeInHierarchy);
            Assert.Equal(bonus, balloon._isAdsBalloonComplete);
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }

    // Every fifth game start shows an interstitial and a pause shows the banner, unless the no-ads item is owned.
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void NoAdsItemStopsTheInterstitialAndThePauseBanner(bool noAds)
    {
        FirstGame();
        try
        {
            UnitySingleton<AppManager>.Instance.UserOption.hasNoAdsItem = noAds;
            string[] starts = new string[4];
            for (int i = 0; i < 4; i++)
            {
                starts[i] = Host.Run("click BotUI/ItemIcons/NewGame") + Host.Run("click NewGamePanel/NewGame/NewGame");
                Host.Seconds(5);
            }
            for (int i = 0; i < 4; i++)
                Assert.Equal(!noAds && i == 3, starts[i].Contains("[Ads] interstitial shown"));

            Host.Run("key Escape");
            Host.Seconds(2);
            string banner = Host.Run("click ui_popup_pause/Bg/Resume") + Host.Run("wait 1") + Host.Run("key Escape") + Host.Run("wait 2");
            Assert.Equal(noAds ? "" : "[Ads] banner hidden|[Ads] banner shown", string.Join("|", Array.FindAll(banner.Split('\n'), l => l.StartsWith("[Ads] banner"))));
            // The pause popup's new-game button deals again and takes the banner away.
            string newGame = Host.Run("click ui_popup_pause/Bg/NewGame");
            Assert.Contains("StageManager state: CARDMOVING", newGame);
            Assert.Equal(!noAds, newGame.Contains("[Ads] banner hidden"));
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }

    // A menu bought at the lobby: its info popup's buy, close, then the menu panel's next button.
    static void BuyMenu()
    {
        Host.Run("click ui_popup_cookmenuinfo/btn_ok");
        Host.Seconds(10);
        Host.Run("click ui_popup_cookmenuinfo/btn_cancel");
        Host.Seconds(10);
        Host.Run("click MenuPurchase/Menu/BtnObj/Btn");
        Host.Seconds(10);
    }

    // The second menu served opens the review prompt back in the lobby: OK opens the market, Never ends the prompt, Later keeps it.
    [Theory]
    [InlineData("Ok", true, true)]
    [InlineData("Later", false, false)]
    [InlineData("Nope", true, false)]
    public void ReviewPromptAfterTheSecondMenu(string answer, bool complete, bool market)
    {
        AppManager app = Returning(StartTests.NewDataDir(), Calm, a => { a.UserItem.coin[0] = 200; a.UserCook.clearMenu[1] = true; });
        try
        {
            BuyMenu();
            Host.Run("key Escape");
            Host.Seconds(10);
            Assert.NotNull(UIPopupBase.GetPopupTagName("ui_popup_review"));
            Assert.Equal(market, Host.Run("click ui_popup_review/Bg/" + answer).Contains("OpenURL: " + app.MarketUrl));
            Host.Seconds(1);
            Assert.Null(UIPopupBase.GetPopupTagName("ui_popup_review"));
            Assert.Equal(complete, app.UserPlay.isReviewComplete);
            Assert.Equal(complete, Saved().play.isReviewComplete);
            Assert.Equal(!complete, app.CanOpenReview());
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }

    // Within an event's dates the lobby shows its popup once (the flag is saved) with the days left; its button moves the tower to the event theme.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void EventPopupWithinTheEventDates(bool eventOn)
    {
        AppManager app = Returning(StartTests.NewDataDir(), eventOn ? Christmas : Calm, a => { });
        try
        {
            Assert.Equal(eventOn, UIPopupBase.GetPopupTagName("ui_popup_christmassale") != null);
            Host.Run("key Escape");
            Host.Seconds(3);
            UIPopupBase popup = UIPopupBase.GetPopupTagName("ui_popup_christmas_event");
            Assert.Equal(eventOn, popup != null);
            Assert.Equal(eventOn, JsonHelper.DeserializeObject<UserSystemData>(DataManager.GetPrefsDataString(PrefsDefine.UserSystem)).IsShowThemePopup(2000));
            if (eventOn)
            {
                Assert.Equal("D-26", popup.transform.Find("timeLabel").GetComponent<UILabel>().text);
                Host.Run("click ui_popup_christmas_event/Btn");
                Host.Seconds(15);
                Assert.Equal(2000, app.ThemeID);
            }
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }

    // The event restaurant's last menu fills the gauge: the theme's reward popup credits its stars, then the card popup gives the card.
    [Fact]
    public void EventRestaurantRewardPopupsCreditStarsAndCard()
    {
        AppManager app = Returning(StartTests.NewDataDir(), Christmas, a =>
        {
            a.ThemeID = 2000;
            a.UserItem.coin[2000] = 600;
            for (int m = 2001; m <= 2004; m++) a.UserCook.clearMenu[m] = true;
        });
        try
        {
            BuyMenu();
            Host.Run("click MenuPurchase/restaurant/BtnObj/Btn");
            Host.Seconds(10);
            Host.Run("click MenuPurchase/restaurant/BtnObj/Btn");
            Host.Seconds(10);
            UIPopupBase popup = UIPopupBase.GetPopupTagName("ui_popup_reward_christmas");
            // The gauge opens the fifth box too.
            Assert.Equal("h_gift_5_O", Host.Find("UI Root/IngameUI/ChristmasGuage/Container/Obj/Gauge2/4/Gift").GetComponent<UISprite>().spriteName);
            Assert.Equal("x10", popup.transform.Find("ui_item_grid/transStar/count").GetComponent<UILabel>().text);
            int star = app.UserItem.star;
            Host.Run("click ui_popup_reward_christmas/btn_reward");
            Host.Seconds(2);
            Assert.Equal(star + 10, Saved().item.star);
            Assert.False(app.IsOwnCard(36));
            Host.Run("click ui_popup_reward_card/btn_ok");
            Assert.True(app.IsOwnCard(36));
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }

    // For a Facebook player who has served menu 3, back from the share page the share gives 10 stars, saved, and the button goes for good.
    [Fact]
    public void FacebookShareGivesTenStarsOnce()
    {
        AppManager app = Returning(StartTests.NewDataDir(), Calm, a => { for (int m = 1; m <= 3; m++) a.UserCook.clearMenu[m] = true; });
        try
        {
            IngameUIController ingame = Host.Find("UI Root/IngameUI").GetComponent<IngameUIController>();
            Assert.False(ingame.CheckFbShareBtn());
            UnitySingleton<FacebookManager>.Instance.Login(ok => { });
            Host.Seconds(1);
            Assert.True(ingame.CheckFbShareBtn());
            // The button shows with the lobby's play tab: the table lowered and raised again.
            foreach (string c in new[] { "click CardParent/BG/DropObj/DropBtn", "wait 2", "click CardParent/BG/DropObj/DropBtn", "wait 2" }) Host.Run(c);
            int star = app.UserItem.star;
            Assert.Contains("OpenURL: " + UnitySingleton<FirebaseDatabaseManager>.Instance._fbShareUrl, Host.Run("click IngameUI/FBShare/Container/Obj"));
            Host.Run("focus false");
            Host.Run("focus true");
            Host.Seconds(1);
            Host.Run("click ui_popup_pushmessage/Bg/RewardBtn");
            Assert.Equal(star + 10, app.UserItem.star);
            Assert.Equal(star + 10, Saved().item.star);
            Assert.True(JsonHelper.DeserializeObject<UserSystemData>(DataManager.GetPrefsDataString(PrefsDefine.UserSystem)).fbShare);
            Assert.False(ingame.CheckFbShareBtn());
            Assert.False(Host.Find("UI Root/IngameUI/FBShare/Container/Obj").activeInHierarchy);
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }

    // The developer scripts on a new object: the keypad sends the coupon and the pay order, cancel and complete to the server; the camera effect draws its buttons.
    [Fact]
    public void TestScriptsDriveTheirCalls()
    {
        Host.Start(StartTests.NewDataDir(), 1, "player1");
        try
        {
            Host.Seconds(5);
            GameObject go = new GameObject("Test");
            TestNohScript noh = go.AddComponent<TestNohScript>();
            noh.coupon_no = "C1";
            string said = "";
            foreach (string key in new[] { "Keypad4", "Keypad7", "Keypad8", "Keypad9" })
                said += Host.Run("key " + key) + Host.Run("frames 2");
            Assert.Contains("[Server] coupon C1: unknown", said);
            Assert.Contains("[Server] pay order ct_hint5: refused", said);
            Assert.Contains("[Server] pay cancel : refused", said);
            Assert.Contains("[Server] pay complete : refused", said);
            Assert.NotNull(noh.coupon_notify);
            go.AddComponent<Camera>();
            go.AddComponent<TestCameraEffect>();
            go.SendMessage("OnGUI");
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }
}
