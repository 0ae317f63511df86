/*
 * Drives the running game through a scripted host: each test starts it on a new data folder, sends
 * click, wait and type commands by object path, and then checks labels, the AppManager option and
 * item data, PlayerPrefs and the host's log output. Tests that check persistence call Host.Quit
 * and start again on the same folder, so only what was written to disk can pass. Every test quits
 * the host in finally and asserts Host.ExceptionCount is zero, so an exception raised during any
 * step fails it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Settings, sound, records, cloud save, coupon, push messages and mailbox.
public class SettingsTests
{
    /// <summary>
    /// Looked up on every use rather than held in a field, so it is read again after each restart.
    /// </summary>
    static AppManager App { get { return UnitySingleton<AppManager>.Instance; } }
    static string Text(string path) { return Host.Find(path).GetComponent<UILabel>().text; }
    /// <summary>
    /// Expected texts are fetched from DataManager by key rather than written into the test, so the
    /// asserts hold whatever the text table contains.
    /// </summary>
    static string GameText(string key) { return UnitySingleton<DataManager>.Instance.GetGameText(key); }

    static string Run(params string[] commands)
    {
        // Each command's output is appended in order, so a caller can search the whole sequence's
        // log for one marker such as a server line.
        string output = "";
        foreach (string c in commands) output += Host.Run(c);
        return output;
    }

    // The lobby as its popup queue leaves it: the bottom-bar icons answer.
    static void ToLobby(string dir, string player)
    {
        Host.Start(dir, 1, player);
        // The 30-second wait lets the startup popups run their course before any click is sent.
        Host.Seconds(30);
        UnityEngine.Object.FindObjectOfType<StageManager>().SetCanStart(true);
    }

    // Config → Save → (platform: Google Play Games) → the data-sync popup with the server copy read.
    static string OpenDataSync()
    {
        // Each wait gives a popup time to open before the next click looks for it by path; callers
        // search the returned log for the server read.
        return Run("click BotUI/LobbyIcons/Setting", "wait 1", "click ui_popup_config/Bg/DataSave", "wait 1", "click ui_popup_platform/UIGrid/GoogleGames", "wait 2");
    }

    [Fact]
    public void ConfigCyclesTheNineLanguagesAndKeepsTheOptionsAfterARestart()
    {
        string dir = StartTests.NewDataDir();
        ToLobby(dir, "player1");
        try
        {
            Run("click BotUI/LobbyIcons/Setting", "wait 1");
            // Nine presses of Right walk the whole cycle once, so all nine names must differ and
            // the language must end where it began, which is ENG on a new folder.
            string[] names = new string[9];
            for (int i = 0; i < 9; i++)
            {
                Run("click ui_popup_config/Bg/Language/Right");
                names[i] = Text("ui_popup_config/Bg/Language/Label");
            }
            Assert.Equal(9, names.Distinct().Count());
            Assert.Equal(AppLanguage.ENG, AppManager.Language);
            // One Left from ENG lands on TUR, so the cycle wraps backwards too and TUR is the last
            // of the nine.
            Run("click ui_popup_config/Bg/Language/Left");
            Assert.Equal(AppLanguage.TUR, App.UserOption.language);
            // TUR, then ENG, then KOR: two presses of Right from TUR reach the Korean entry, which
            // is checked again after the restart.
            Run("click ui_popup_config/Bg/Language/Right", "click ui_popup_config/Bg/Language/Right");
            Assert.Equal("한국어", Text("ui_popup_config/Bg/Language/Label"));

            // One step right on each row; after the restart they read back as CardPos.Right and
            // GameMode.Three.
            Run("click ui_popup_config/Bg/CardPos/Right", "click ui_popup_config/Bg/GameMode/Right");
            // Turning local notifications off cancels the scheduled ones, which the host logs;
            // isLocalNotiOn is checked false after the restart.
            Assert.Contains("cancel all", Run("click ui_popup_config/Bg/LocalNoti"));
            Assert.Contains("OpenURL: https://www.facebook.com/", Run("click ui_popup_config/Bg/FanPage"));
            Run("click ui_popup_config/Bg/Close", "wait 1");
            Assert.Equal(0, UIPopupBase.PopupCount);
            // Quitting and reopening the same folder means the checks below read only what the
            // config saved.
            Host.Quit();

            ToLobby(dir, "player1");
            Assert.Equal(AppLanguage.KOR, AppManager.Language);
            Assert.Equal(CardPos.Right, App.UserOption.card_pos);
            Assert.Equal(GameMode.Three, App.UserOption.game_mode);
            Assert.False(App.UserOption.isLocalNotiOn);
            // The texts come in Korean: the config's language name, and a message popup's title and
            // button (UILocaleText).
            Run("click BotUI/LobbyIcons/Setting", "wait 1");
            Assert.Equal("한국어", Text("ui_popup_config/Bg/Language/Label"));
            // Saving the coupon field while it is still empty opens the ok popup, whose title and
            // button are the UILocaleText labels checked.
            Run("click ui_popup_config/Bg/Coupon", "wait 1", "click ui_popup_coupon/btn_group/btn_save", "wait 1");
            Assert.Equal("알림", Text("ui_popup_ok/popupTitle"));
            Assert.Equal("확인", Text("ui_popup_ok/btn_ok/Label"));
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }

    [Theory]
    [InlineData("de-DE", true)]
    [InlineData("en-US", false)]
    public void GdprConsentOpensInTheEuRegionUntilConfirmed(string culture, bool eu)
    {
        // The process culture decides the region for this test: de-DE is the EU case and en-US is
        // not; finally restores the old culture so later tests run unchanged.
        CultureInfo old = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo(culture);
        string dir = StartTests.NewDataDir();
        try
        {
            Host.Start(dir, 1, "player1");
            // Started without ToLobby so that the consent popup is checked exactly as the startup
            // queue leaves it.
            Run("wait 30");
            Assert.Equal(eu, UIPopupBase.GetPopupTagName("ui_popup_gdpr") != null);
            if (eu)
            {
                Assert.Contains("OpenURL: ", Run("click ui_popup_gdpr/Bg/Policy"));
                // Accept and then Confirm set confirmPolicy; the restart on the same folder proves
                // the popup stays closed once it is saved.
                Run("click ui_popup_gdpr/Bg/Accept", "click ui_popup_gdpr/Bg/Confirm", "wait 1");
                Assert.True(App.UserOption.confirmPolicy);
                Host.Quit();
                ToLobby(dir, "player1");
                Assert.Null(UIPopupBase.GetPopupTagName("ui_popup_gdpr"));
            }
            // Needed in both cases, because the non-EU path never goes through ToLobby.
            UnityEngine.Object.FindObjectOfType<StageManager>().SetCanStart(true);
            Run("click BotUI/LobbyIcons/Setting", "wait 1");
            // The config's data-privacy row is there in the same region only, and leads to the policy.
            Assert.Equal(eu, Host.Find("ui_popup_config/Bg/DataPrivacy").activeSelf);
            if (eu)
            {
                Run("click ui_popup_config/Bg/DataPrivacy", "wait 1");
                Assert.Contains("OpenURL: ", Run("click ui_popup_datapolicy/Bg/Policy"));
                Run("click ui_popup_datapolicy/Bg/Close", "wait 1");
                // Closing the policy popup leaves the config open beneath it.
                Assert.NotNull(UIPopupBase.GetPopupTagName("ui_popup_config"));
            }
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally
        {
            Host.Quit();
            CultureInfo.CurrentCulture = old;
        }
    }

    [Fact]
    public void SoundTogglesKeepTheOptionsTheVolumesAndThePlaylist()
    {
        ToLobby(StartTests.NewDataDir(), "player1");
        try
        {
            Run("click BotUI/LobbyIcons/Setting", "wait 1", "click ui_popup_config/Bg/Sound", "wait 1");
            // Each click switches one channel off from its starting state.
            Run("click ui_popup_soundconfig/Bg/Bgm", "click ui_popup_soundconfig/Bg/Effect", "click ui_popup_soundconfig/Bg/Voice");
            Assert.False(App.UserOption.bgm || App.UserOption.effect || App.UserOption.voice);
            // Each key defaults to 1 when missing, so a sum of 0 means all three volumes were
            // written as 0.
            Assert.Equal(0f, PlayerPrefs.GetFloat("UserVolumeBGM", 1f) + PlayerPrefs.GetFloat("UserVolumeETF", 1f) + PlayerPrefs.GetFloat("UserGuestVolumeETF", 1f));

            // The row named BgmItem_1 holds the track with id 2; unchecking it takes that id out
            // of bgmList.
            Run("click BgmItem_1/CheckBox");
            Assert.DoesNotContain(2, App.UserOption.bgmList);
            // With any track left out, the select-all check mark is hidden.
            Assert.False(Host.Find("ui_popup_soundconfig/Bg/SelectAll/CheckBox/Check").GetComponent<UISprite>().enabled);
            Run("click ui_popup_soundconfig/Bg/SelectAll");
            // Sorted before comparing, since only which ids are present is asserted, not their
            // order.
            Assert.Equal(new[] { 1, 2, 3 }, App.UserOption.bgmList.OrderBy(id => id));

            // A preview plays with the music off for a while; closing turns the music off again.
            Run("click BgmItem_2/Play");
            // A preview switches the music on even though the option was off.
            Assert.True(App.UserOption.bgm);
            Assert.Equal("grahp", Host.Find("BgmItem_2/Play").GetComponent<UISprite>().spriteName);
            Run("click ui_popup_soundconfig/Bg/Close", "wait 1");
            Assert.False(App.UserOption.bgm);
            // Closing puts both the option and the stored BGM volume back to off.
            Assert.Equal(0f, PlayerPrefs.GetFloat("UserVolumeBGM", 1f));
            Assert.NotNull(UIPopupBase.GetPopupTagName("ui_popup_config"));
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }

    [Fact]
    public void RecordShowsTheStatisticsTheGraphAndTheLeaderboard()
    {
        ToLobby(StartTests.NewDataDir(), "player1");
        try
        {
            // A won game of 95 seconds and a lost one of 30, as the game's start and end count them.
            App.SetTotalGameCount();
            App.SetGameRecord(95, true);
            App.SetTotalGameCount();
            App.SetGameRecord(30, false);
            Run("click BotUI/LobbyIcons/Record", "wait 2");
            Assert.Equal("2", Text("ui_popup_record/Bg/TotalGameCount/Value"));
            Assert.Equal("1", Text("ui_popup_record/Bg/WinGameCount/Value"));
            Assert.Equal("50.0%", Text("ui_popup_record/Bg/Rate/Value"));
            Assert.Equal("1" + GameText("min") + "35" + GameText("sec"), Text("ui_popup_record/Bg/BestWinTime/Value"));
            Assert.Equal("2" + GameText("min") + "5" + GameText("sec"), Text("ui_popup_record/Bg/TotalGameTime/Value"));
            // Today is the last bar of the week.
            Assert.Equal(DateTime.Now.ToString("MM.dd"), Text("ui_popup_record/Bg/Graph/6/Label"));
            Assert.Equal("2", Text("ui_popup_record/Bg/Graph/6/Bubble/Label"));
            Assert.Contains("Leaderboard", Run("click ui_popup_record/Bg/Ranking"));
            Run("click ui_popup_record/Bg/Close", "wait 3");
            Assert.Null(UIPopupBase.GetPopupTagName("ui_popup_record"));
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }

    // Coins, stars, decks and records.
    static string Snapshot()
    {
        // Coin slot 0, stars, owned decks, wins and best win time, serialized into one string so
        // that two game states compare with a single Equal.
        return JsonHelper.SerializeObject(new object[] { App.UserItem.GetCoin(0), App.UserItem.star, App.UserItem.cardOwnDeck, App.UserPlay.winGameCount, App.UserPlay.bestWinTime });
    }

    [Fact]
    public void CloudSaveLoadsTheSameDataOnAFreshDataFolder()
    {
        // A fresh player name on each run, so no server copy left by another run is read.
        string player = "cloud" + Guid.NewGuid().ToString("N");
        ToLobby(StartTests.NewDataDir(), player);
        try
        {
            App.UserItem.AddCoin(0, 700);
            App.SetStarAdd(40);
            App.PurchaseCardDeckId(2, false);
            App.SetGameRecord(95, true);
            OpenDataSync();
            // Saving asks for confirmation; the push shows up in the log only after OK in the
            // okcancel popup.
            Assert.Contains("[Server] data push", Run("click ui_popup_datasync/Bg/btn_save", "click ui_popup_okcancel/btn_ok", "wait 2"));
            Run("click ui_popup_ok/btn_ok", "wait 1");
            string saved = Snapshot();
            Host.Quit();

            // Another device: a new player on a fresh data folder, signed in as the same player.
            ToLobby(StartTests.NewDataDir(), player);
            // A new folder starts with other values, so the final Equal can only pass through the
            // load.
            Assert.NotEqual(saved, Snapshot());
            Assert.Contains("[Server] data pull", OpenDataSync());
            // The popup shows the server copy read on opening, which carries the 40 stars added
            // before the save.
            Assert.Equal("40", Text("ui_popup_datasync/Bg/Server/Star"));
            // Loading sends the game back through the loading scene; the 15-second wait lets it
            // reach the lobby again.
            string reload = Run("click ui_popup_datasync/Bg/btn_load", "click ui_popup_okcancel/btn_ok", "wait 1", "click ui_popup_ok/btn_ok", "wait 15");
            Assert.Contains("LoadingScene state: ExitState", reload);
            Assert.Contains("StageManager state: LOBBY", reload);
            Assert.Equal(saved, Snapshot());
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }

    [Fact]
    public void AutoSyncIsRefusedWhileTheServerIsAheadAndUploadsWhenTurnedOn()
    {
        ToLobby(StartTests.NewDataDir(), "auto" + Guid.NewGuid().ToString("N"));
        try
        {
            App.UserItem.AddCoin(0, 500);
            OpenDataSync();
            // A first save puts 500 extra coins on the server before the local count is lowered.
            Run("click ui_popup_datasync/Bg/btn_save", "click ui_popup_okcancel/btn_ok", "wait 2", "click ui_popup_ok/btn_ok", "click ui_popup_datasync/Bg/btn_close", "wait 1");
            // Fewer coins here than in the server copy read on opening: turning auto sync on is refused.
            App.UserItem.AddCoin(0, -300);
            // Reopening from the config reads the server copy again, now ahead of the device.
            Run("click ui_popup_config/Bg/DataSave", "wait 2", "click ui_popup_datasync/Bg/AutoSync/Right");
            Assert.Equal(GameText("auto_sync_first"), Text("ui_popup_ok/popupText"));
            Run("click ui_popup_ok/btn_ok", "wait 1");
            Assert.False(App.UserOption.autoSync);

            // Saving again brings the server level with the device, so turning auto sync on now
            // asks for confirmation and uploads.
            Run("click ui_popup_datasync/Bg/btn_save", "click ui_popup_okcancel/btn_ok", "wait 2", "click ui_popup_ok/btn_ok");
            Run("click ui_popup_datasync/Bg/AutoSync/Right");
            Assert.Contains("[Server] data push", Run("click ui_popup_okcancel/btn_ok", "wait 2"));
            Assert.True(App.UserOption.autoSync);
            // Turning it off takes effect at once, with no confirmation popup clicked.
            Run("click ui_popup_ok/btn_ok", "click ui_popup_datasync/Bg/AutoSync/Left");
            Assert.False(App.UserOption.autoSync);
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }

    [Fact]
    public void CouponFieldIsCheckedAndAServerCodeRewardsOncePerPlayer()
    {
        // The data folder inside the test's own folder, so that the server's ServerData beside it is the test's too.
        string dir = Path.Combine(StartTests.NewDataDir(), "data");
        // ServerData sits beside the data folder, so each test's coupon file is its own.
        string server = Path.Combine(Path.GetDirectoryName(dir), "ServerData");
        Directory.CreateDirectory(server);
        // One code with two rewards; the asserts below show the count-20 entry credited as stars
        // and the count-2 entry as hints.
        File.WriteAllText(Path.Combine(server, "coupons.json"), @"{""FREE100"":[{""ItemType"":1,""ItemCount"":20},{""ItemType"":3,""ItemCount"":2}]}");
        ToLobby(dir, "player1");
        try
        {
            int star = App.UserItem.star, hint = App.UserItem.hint;
            Run("click BotUI/LobbyIcons/Setting", "wait 1", "click ui_popup_config/Bg/Coupon", "wait 1");
            // The empty field is rejected before any server call, so no server line is logged.
            Assert.DoesNotContain("[Server]", Run("click ui_popup_coupon/btn_group/btn_save", "wait 1"));
            Assert.Equal(GameText("couponinvalid"), Text("ui_popup_ok/popupText"));
            // Typed in lower case; the server log names FREE100, so the code is upper-cased before
            // it is sent.
            Run("click ui_popup_ok/btn_ok", "wait 1", "type ui_popup_coupon/Coupon/value free100");
            Assert.Contains("[Server] coupon FREE100: rewarded", Run("click ui_popup_coupon/btn_group/btn_save", "wait 1"));
            // Credited only when the reward popup is dismissed, and saved.
            Assert.Equal(star, App.UserItem.star);
            Run("click ui_popup_pushmessage/Bg/RewardBtn", "wait 1");
            Assert.Equal(new[] { star + 20, hint + 2 }, new[] { App.UserItem.star, App.UserItem.hint });
            Host.Quit();

            ToLobby(dir, "player1");
            Assert.Equal(new[] { star + 20, hint + 2 }, new[] { App.UserItem.star, App.UserItem.hint });
            Run("click BotUI/LobbyIcons/Setting", "wait 1", "click ui_popup_config/Bg/Coupon", "wait 1", "type ui_popup_coupon/Coupon/value free100");
            // After the restart the same player is told the code was used, and nothing is
            // credited.
            Assert.Contains("[Server] coupon FREE100: already used", Run("click ui_popup_coupon/btn_group/btn_save", "wait 1"));
            Assert.Equal(GameText("couponalready"), Text("ui_popup_ok/popupText"));
            Run("click ui_popup_ok/btn_ok", "wait 1", "type ui_popup_coupon/Coupon/value nope5");
            Assert.Contains("[Server] coupon NOPE5: unknown", Run("click ui_popup_coupon/btn_group/btn_save", "wait 1"));
            Assert.Equal(GameText("couponinvalid"), Text("ui_popup_ok/popupText"));
            // Neither the used nor the unknown code changed the stars.
            Assert.Equal(star + 20, App.UserItem.star);
            Run("click ui_popup_ok/btn_ok", "click ui_popup_coupon/btn_group/btn_close", "wait 1");
            Assert.NotNull(UIPopupBase.GetPopupTagName("ui_popup_config"));
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }

    /// <summary>
    /// One mail addressed to All, open over a window wide enough to cover any run, giving item ids
    /// 1 and 3 with counts 20 and 2, read back as 20 stars and 2 hints; MailBoxCheck is on.
    /// </summary>
    const string MailBoxConfig = @"{""ConfigData"":{
 ""AOS"":{""Version"":""1.2.6"",""MarketUrl"":""m"",""GameCountFullBanner"":[5,4,3],""CalteTecPage"":""c""},
 ""COMMON"":{""DailyMissionReward"":5,""DailyMissionStar"":5,""WInsInARowReward"":10,""RotateOrEmpty"":2,""UpToResult"":5,""DownFromWaste"":1,""AppearOneCircle"":-3,""ComboComplete"":7,
  ""ThreeCardBonus"":0.5,""FirstItemCount"":5,""DailyRewardCoin"":[300,500,700,900,1500],""BalloonAppearTime"":[90,90,90],""BalloonFirstAppearTime"":45,""BalloonStayTime"":15,""BalloonCount"":2,
  ""CardShopOpen"":3,""CardCollectBonus"":50,""MatchHintCount"":5,""FBShareUrl"":""f"",""MenuPrice"":[],""CardDeckPrice"":[],""CardDeckCoinBonus"":[],""RestaurantConfig"":[],""MailBoxCheck"":true},
 ""MailBox"":[{""DtStart"":""2000-01-01T00:00:00"",""DtEnd"":""2100-01-01T00:00:00"",""MailBoxId"":1,""UserIds"":[""All""],""ItemIds"":[1,3],""ItemCnt"":[20,2]}]}}";

    [Fact]
    public void PushMessageAndMailboxRewardsAreTakenOnce()
    {
        string dir = StartTests.NewDataDir();
        // Written before start, so the game finds the database file when it launches.
        File.WriteAllText(Path.Combine(dir, "FirebaseDatabase.json"), MailBoxConfig);
        ToLobby(dir, "player1");
        try
        {
            // The mailbox from the database's ConfigData: once, and not again after a restart.
            CRecieveItem mail = UnitySingleton<FirebaseDatabaseManager>.Instance.CheckMailBox();
            Assert.Equal(new[] { 20, 2 }, new[] { mail._star, mail._hint });
            // A second check in the same session returns null: the mail pays only once.
            Assert.Null(UnitySingleton<FirebaseDatabaseManager>.Instance.CheckMailBox());

            // A returning player (past the tutorial, today's gift taken); a push message waits for the device.
            App.UserPlay.tutorialIndex = 3;
            App.UserPlay.dailyRewardTime = App.Now.AddDays(1).Ticks;
            // Saved before quitting so that the next start sees the changed tutorial and gift
            // state.
            App.UserInfoSave();
            Host.Quit();
            // Written while the host is stopped; the message carries 2 hints and 10 stars as
            // strings.
            File.WriteAllText(Path.Combine(dir, "PushMessages.json"), @"[{""h"":""2"",""star"":""10""}]");
            ToLobby(dir, "player1");
            Assert.Contains(GameText("hint") + " x 2", Text("ui_popup_pushmessage/Bg/CountText"));
            Assert.Contains(GameText("star") + " x 10", Text("ui_popup_pushmessage/Bg/CountText"));
            // Expected totals are taken before the button press that credits them.
            int[] items = { App.UserItem.hint + 2, App.UserItem.star + 10 };
            Run("click ui_popup_pushmessage/Bg/RewardBtn", "wait 1");
            Assert.Equal(items, new[] { App.UserItem.hint, App.UserItem.star });
            Host.Quit();
            ToLobby(dir, "player1");
            // No push popup after the restart, so the message was used up.
            Assert.Null(UIPopupBase.GetPopupTagName("ui_popup_pushmessage"));
            Assert.Equal(items, new[] { App.UserItem.hint, App.UserItem.star });
            // The saved mailBoxId of 1 is what keeps the same mail from paying again after the
            // restart.
            Assert.Equal(1, App.UserSystem.mailBoxId);
            Assert.Null(UnitySingleton<FirebaseDatabaseManager>.Instance.CheckMailBox());
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }
}
