/*
 * Drives the game through the Host harness, which starts and quits the app on a data folder, runs
 * text commands such as clicks and waits, and advances game time. It then checks the cooking tower
 * through AppManager, StageManager and UICookingTower. Each test builds a saved player with
 * Player, which returns that player's data folder, and restarts on the folder with Start. A value
 * read after a later restart therefore shows that it was saved. PassLobbyPopups and BuyShownMenu
 * get past the lobby's opening popups before a test acts. Every test quits the host in a finally
 * block, and most assert that no exception was counted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The cooking tower (menus, stores, guests, ribbons, match game, themes, share), store-time stars, guest book.
public class CookTests
{
    /// <summary>
    /// Evaluated on every use rather than cached, so after a quit and a new start it returns
    /// whatever instance the singleton holds at that moment.
    /// </summary>
    static AppManager App { get { return UnitySingleton<AppManager>.Instance; } }
    /// <summary>
    /// Searches the scene on every access, so each read sees the stage of the current run.
    /// </summary>
    static StageManager Stage { get { return Object.FindObjectOfType<StageManager>(); } }
    static UICookingTower Tower { get { return UICookingTower.Instance; } }
    static UIPopupBase Popup(string name) { return UIPopupBase.GetPopupTagName(name); }
    /// <summary>
    /// Casts the stage's raw state to GAME_STATUS so that assertions compare enum values.
    /// </summary>
    static GAME_STATUS State { get { return (GAME_STATUS)Stage.CurrentState; } }

    /// <summary>
    /// Runs the Host commands strictly in order, and each waits for the previous one to finish. A
    /// "wait n" entry therefore spaces out the clicks that follow it.
    /// </summary>
    static void Run(params string[] commands)
    {
        foreach (string c in commands) Host.Run(c);
    }

    // A player past the tutorials with these coins, stars and bought menus, saved.
    static string Player(int coins, int stars, params int[] menus)
    {
        // Each call gets a fresh folder, so players made by different tests share no save data.
        string dir = StartTests.NewDataDir();
        Host.Start(dir, 1, "player1");
        // The first 30 seconds let start-up finish before the user data below is edited.
        Host.Seconds(30);
        // Setting index 3 is what the comment above calls being past the tutorials.
        App.UserPlay.tutorialIndex = 3;
        App.SetCoinAdd(coins);
        App.SetStarAdd(stars);
        // Each id in menus is marked as bought. An empty list leaves no menu cleared.
        foreach (int m in menus) App.UserCook.AddMenuClear(m);
        // The data is saved before the quit, so the next Start on this folder loads the coins,
        // stars and menus set above.
        App.UserInfoSave();
        Host.Quit();
        return dir;
    }

    // Starts `minutes` later on the game's clock, up to the lobby.
    static void Start(string dir, double minutes = 0)
    {
        Host.Start(dir, 1, "player1");
        // The clock offset is set after one frame and before the 30-second run-up. Everything the
        // lobby does while opening then runs on the shifted clock.
        Host.Frames(1);
        App._timeOffset = TimeSpan.FromMinutes(minutes);
        Host.Seconds(30);
    }

    // Closes what the lobby's popup queue opens, as their close buttons do, until the player may start
    // (or until the named popup opens).
    static void PassLobbyPopups(string until = null)
    {
        // The loop is capped at 40 rounds of 2 seconds. It stops early once the stage can start
        // with no popup open.
        for (int i = 0; i < 40 && !(Stage._canStart && UIPopupBase.PopupCount == 0); i++)
        {
            UIPopupBase p = UIPopupBase.CurrentPopup();
            // When the named popup appears, the helper returns at once and leaves that popup open
            // for the caller.
            if (until != null && Popup(until) != null) return;
            // The current popup is closed by its own cancel handler, as its close button would do.
            if (p != null) p.OnPopupCancel();
            Host.Seconds(2);
        }
        // Reaching this point with a name given means the named popup never opened, so the test
        // fails here. Without a name, the stage must also have become startable within the 40
        // rounds.
        Assert.Null(until);
        Assert.True(Stage._canStart);
    }

    // The forced purchase: the lobby opens the menu, the player buys it and closes the cut-scene and its reward.
    static void BuyShownMenu()
    {
        // Confirms the menu info, closes it, presses the purchase button, then takes the reward
        // from the push message. Each step waits for the next screen to open.
        Run("click ui_popup_cookmenuinfo/btn_ok", "wait 5", "click ui_popup_cookmenuinfo/btn_cancel", "wait 3",
            "click MenuPurchase/Menu/BtnObj/Btn", "wait 3", "click ui_popup_pushmessage/Bg/RewardBtn", "wait 5");
    }

    /// <summary>
    /// Groups the board's cards by _id, leaving out those flagged _isCorrectCard, and expects 12
    /// ids of two cards each. A win clicks both cards of every id. With wrongPair it clicks the
    /// first card of id 0 and then the first card of id 1, and stops after that single mismatch.
    /// The 5-second wait at the end lets the result popup open.
    /// </summary>
    static void PlayMatch(bool wrongPair)
    {
        Dictionary<int, List<CMatchCard>> pairs = new Dictionary<int, List<CMatchCard>>();
        foreach (CMatchCard c in Object.FindObjectsOfType<CMatchCard>())
        {
            if (c._isCorrectCard) continue;
            if (!pairs.ContainsKey(c._id)) pairs[c._id] = new List<CMatchCard>();
            pairs[c._id].Add(c);
        }
        List<int> ids = new List<int>(pairs.Keys);
        Assert.Equal(12, ids.Count);
        for (int i = 0; i < ids.Count; i++)
        {
            Host.Run("click " + pairs[ids[i]][0].gameObject.GetInstanceID());
            Host.Seconds(1);
            // For ids [a, b, …], a wrong pair clicks a[0] then b[0]. Since there are 12 ids, i + 1
            // is always in range on the first round, where the loop breaks.
            Host.Run("click " + pairs[ids[wrongPair ? i + 1 : i]][wrongPair ? 0 : 1].gameObject.GetInstanceID());
            Host.Seconds(1);
            if (wrongPair) break;
        }
        Host.Seconds(5);
    }

    /// <summary>
    /// 99 and 100 coins sit on either side of the first menu's price: only 100 makes the lobby open
    /// the forced purchase.
    /// </summary>
    [Theory]
    [InlineData(99, false)]
    [InlineData(100, true)]
    public void LobbyBuysTheNextMenuOnceThemeCoinsCoverItsCost(int coins, bool bought)
    {
        string dir = Player(coins, 0);
        try
        {
            Start(dir);
            // With enough coins, the start lands in MENU_PURCHASE rather than the plain lobby.
            Assert.Equal(bought ? GAME_STATUS.MENU_PURCHASE : GAME_STATUS.LOBBY, State);
            Assert.Equal(bought, Popup("ui_popup_cookmenuinfo") != null);
            if (bought)
            {
                BuyShownMenu();
                Assert.Equal(GAME_STATUS.LOBBY, State);
                // Buying the menu pays 3 stars to a player who began with none.
                Assert.Equal(3, App.UserItem.star);
            }
            Assert.Equal(0, Host.ExceptionCount);
            Host.Quit();

            Start(dir);
            // With 100 coins the purchase spends all of them and leaves 0. With 99 coins nothing
            // is spent.
            Assert.Equal(bought ? 0 : coins, App.GetCoinTheme());
            Assert.Equal(bought, App.UserCook.IsMenuClear(1));
            // The store's clear count after the restart confirms the purchase was saved.
            Assert.Equal(bought ? 1 : 0, Tower.CurrentCookeStore.cookStoreData.MenuClearCount);
        }
        finally { Host.Quit(); }
    }

    [Fact]
    public void LastMenuClearsTheStoreOpensTheNextAndCollectsTheirGuests()
    {
        // With menus 1 to 4 already bought and 500 coins, the lobby offers the store's last menu.
        string dir = Player(500, 0, 1, 2, 3, 4);
        try
        {
            Start(dir);
            // The guest starts out not collected, so the later check shows that this flow collects
            // it.
            Assert.False(App.UserCook.IsGuestCollected(12));
            BuyShownMenu();
            Assert.Equal("Bakery complete!", Host.Find("MenuPurchase/restaurant/TitleObj/Title").GetComponent<UILabel>().text);
            Run("click MenuPurchase/restaurant/BtnObj/Btn", "wait 3", "click ui_popup_pushmessage/Bg/RewardBtn", "wait 8");
            // 3 stars come from the menu purchase and 10 from clearing the store.
            Assert.Equal(3 + 10, App.UserItem.star);
            Assert.Equal("store_2(Clone)", Tower.CurrentCookeStore.name);
            // The clear time is stamped nonzero; the store's star timer counts from it.
            Assert.True(App.UserCook.GetClearStoreTime(1) > 0);
            // The same button is pressed a second time after the view has moved to store_2.
            Run("click MenuPurchase/restaurant/BtnObj/Btn", "wait 5");
            Assert.Equal(GAME_STATUS.LOBBY, State);
            Assert.True(App.UserCook.IsGuestCollected(12));
            Assert.True(App.UserCook.IsGuestCollected(102));
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }

    [Fact]
    public void ClearedStorePaysItsStarsOnlyAfterItsMinutesPass()
    {
        // With zero coins and menus 1 to 5 bought, the lobby offers no purchase, and store 1 is
        // already cleared.
        string dir = Player(0, 0, 1, 2, 3, 4, 5);
        try
        {
            Start(dir);
            PassLobbyPopups();
            long cleared = App.UserCook.GetClearStoreTime(1);
            // A tap before the time is up pays nothing, and the countdown label stays on.
            Run("click store_1(Clone)/ui_store_time", "wait 1");
            Assert.Equal(0, App.UserItem.star);
            Assert.True(Host.Find("store_1(Clone)/ui_store_time/ui_time_set/ui_time_diff").GetComponent<UILabel>().enabled);

            // Moving the clock 61 minutes past the start makes the store's stars due.
            App._timeOffset = TimeSpan.FromMinutes(61);
            Run("wait 2", "click store_1(Clone)/ui_store_time", "wait 2");
            Assert.Equal(2, App.UserItem.star);
            // Claiming moves the clear time forward by at least the elapsed 61 minutes, so the
            // timer restarts from the claim. That is why the tap below pays nothing more.
            Assert.True(App.UserCook.GetClearStoreTime(1) >= cleared + TimeSpan.FromMinutes(61).Ticks);
            Run("click store_1(Clone)/ui_store_time", "wait 2");
            Assert.Equal(2, App.UserItem.star);
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }

    [Fact]
    public void LobbyOffersTheDueStoreStarsInTheTowerStarPopup()
    {
        string dir = Player(0, 0, 1, 2, 3, 4, 5);
        try
        {
            Start(dir);
            PassLobbyPopups();
            // The first run is quit before the config file is written, so the file affects only
            // the second start.
            Host.Quit();

            // The server config pays the store's 2 stars every minute.
            System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "FirebaseDatabase.json"),
                AdsTests.Config("1.2.6").Replace("\"RestaurantConfig\":[]", "\"RestaurantConfig\":[{\"star\":2,\"time\":1}]"));
            // 61 minutes on, a one-minute store timer is long overdue, so the lobby queues the
            // tower star popup.
            Start(dir, 61);
            PassLobbyPopups("ui_popup_towerstar");
            Assert.Equal("Your restaurants made 2 stars!", Host.Find("ui_popup_towerstar/ui_text").GetComponent<UILabel>().text);
            // OK taken 5 minutes on, where the gauge's 1-second tick lands exactly on the due time.
            Run("wait 300", "click ui_popup_towerstar/btn_ok", "wait 3");
            Assert.Null(Popup("ui_popup_towerstar"));
            Assert.Equal(2, App.UserItem.star);
            // After OK, no store reward is left pending.
            Assert.Equal(0, Tower.CurrentStoreTimeRewardCount());

            // The lobby stays open till the timer comes due: the tile offers the stars, and a tap takes them once.
            Run("wait 60");
            // After one more minute the tile shows its coin set, which marks a reward as
            // claimable.
            Assert.True(Host.Find("store_1(Clone)/ui_store_time/ui_coin_set").activeSelf);
            Run("click store_1(Clone)/ui_store_time", "wait 2", "click store_1(Clone)/ui_store_time", "wait 2");
            // The two taps pay once: 2 stars from the popup plus 2 from the tile make 4.
            Assert.Equal(4, App.UserItem.star);
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }

    [Theory]
    [InlineData(29)]
    [InlineData(35)]
    public void RibbonLevelIsBoughtWithStarsAndWonInTheMatchGame(int stars)
    {
        // 29 and 35 stars fall on either side of the 30-star ribbon price.
        string dir = Player(0, stars, 1, 2, 3, 4, 5);
        try
        {
            Start(dir);
            PassLobbyPopups();
            Run("click store_1(Clone)/ui_ribbon", "wait 2", "click ui_popup_ribbon/btn_group/btn_play", "wait 3");
            if (stars < 30)
            {
                Assert.NotNull(Popup("ui_popup_ok"));
                Assert.Equal(stars, App.UserItem.star);
                Assert.Equal(GAME_STATUS.LOBBY, State);
                // The short path returns before the exception check at the end.
                return;
            }
            // Starting the match game takes the 30 stars up front, so 35 leaves 5.
            Assert.Equal(stars - 30, App.UserItem.star);
            // The 12-second wait lets the board deal before the pairs are clicked.
            Run("click ui_popup_matchresult/Start/btn_start", "wait 12");
            Assert.Equal(GAME_STATUS.MATCHGAMEPLAY, State);
            PlayMatch(false);
            Assert.Equal("Clear!", Host.Find("ui_popup_matchresult/ui_title").GetComponent<UILabel>().text);
            Run("wait 3", "click ui_popup_matchresult/Clear/btn_ok", "wait 3");
            Assert.Equal(GAME_STATUS.LOBBY, State);
            Assert.Equal(1, App.UserCook.GetUserCookStoreData(1).ribbonLevel);
            // Ribbon level 1 gives the tower a bonus of 5.
            Assert.Equal(5, Tower.TowerRibbonBonus);
            // The next win pays the ribbon bonus in coins with the result's bonus.
            int coin = App.GetCoinTheme() + App.GetResultCardEffect()._coin + 5;
            // The stage is put straight into RESULT without playing a game, so the result screen
            // pays only the amounts summed above.
            Stage.SetGameStatus(GAME_STATUS.RESULT);
            Host.Seconds(2);
            Run("click UIResult/Obj/BtnOk", "wait 1");
            Assert.Equal(coin, App.GetCoinTheme());
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }

    [Fact]
    public void MatchGameIsLostOnAWrongPairAndAnAdBuysARetry()
    {
        // Exactly 30 stars is enough for one match game.
        string dir = Player(0, 30, 1, 2, 3, 4, 5);
        try
        {
            Start(dir);
            PassLobbyPopups();
            Run("click store_1(Clone)/ui_ribbon", "wait 2", "click ui_popup_ribbon/btn_group/btn_play", "wait 3",
                "click ui_popup_matchresult/Start/btn_start", "wait 12");
            PlayMatch(true);
            Assert.Equal("Game over", Host.Find("ui_popup_matchresult/ui_title").GetComponent<UILabel>().text);
            // The ad retry needs a confirmation. After the wait the result popup is gone and a new
            // match is running.
            Run("click ui_popup_matchresult/GameOver/btn_retryAds", "wait 1", "click ui_popup_okcancel/btn_ok", "wait 12");
            Assert.Null(Popup("ui_popup_matchresult"));
            Assert.Equal(GAME_STATUS.MATCHGAMEPLAY, State);
            Assert.True(UnitySingleton<CardManager>.Instance._isMatchGameStart);
            // The lost game leaves the ribbon level at 0.
            Assert.Equal(0, App.UserCook.GetUserCookStoreData(1).ribbonLevel);
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }

    [Fact]
    public void GuestBookShowsACollectedGuestAndMarksItRead()
    {
        string dir = Player(0, 0, 1, 2, 3, 4, 5);
        try
        {
            Start(dir);
            PassLobbyPopups();
            Run("click BotUI/LobbyIcons/Almanac", "wait 2");
            // FindIndex gives the guest's position in the book's full list, and item paths are
            // named from that position. It returns -1 when guest 12 is not listed.
            int index = ((UIPopupGuestBook)Popup("ui_popup_guestbook")).guestDataListAll.FindIndex(g => g.id == 12);
            Assert.True(App.UserCook.IsGuestCollected(12));
            Run("click ui_popup_guestbook/ui_book_list/ui_scrollview/ui_item_" + index, "wait 1");
            // Tapping the item opens the detail view with the guest's name.
            Assert.Equal("Food Critic", Host.Find("ui_popup_guestbook/ui_book_detail/ui_name").GetComponent<UILabel>().text);
            Run("click ui_popup_guestbook/btn_back", "wait 1", "click ui_popup_guestbook/btn_close", "wait 2");
            Assert.Null(Popup("ui_popup_guestbook"));
            Host.Quit();

            Start(dir);
            // After the restart the guest is marked read, so viewing it was saved.
            Assert.True(App.UserCook.IsReadGuestNewCollected(12));
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }

    [Fact]
    public void TowerButtonsZoomAndSwitchToTheEventTowerWithItsOwnCoins()
    {
        // 50 theme coins let the coin checks tell the base tower's purse apart from the event
        // tower's.
        string dir = Player(50, 0, 1);
        try
        {
            Start(dir);
            PassLobbyPopups();
            Run("click ui_cookingtower/btn_zoom", "wait 1");
            // One tap on the zoom button leaves ZoomIn off and the scale at its maximum.
            Assert.False(Tower.ZoomIn);
            Assert.Equal(UICookingTower.ZoomScaleMax, Tower.ZoomScale);
            Run("click ui_cookingtower/btn_right", "wait 6");
            // The right button moves to theme 2000 and its store_2001. The coin label and icon
            // switch to that theme's own coins, which start at 0.
            Assert.Equal(2000, App.ThemeID);
            Assert.Equal("store_2001(Clone)", Tower.CurrentCookeStore.name);
            Assert.Equal(0, App.GetCoinTheme());
            Assert.Equal("0", Host.Find("TopUI/Coin/Label").GetComponent<UILabel>().text);
            Assert.Equal("ingameCoin_2000", Host.Find("TopUI/Coin/Icon").GetComponent<UISprite>().spriteName);
            Run("click ui_cookingtower/btn_left", "wait 6");
            Assert.Equal(0, App.ThemeID);
            // Going back left restores theme 0 and its 50 coins, so the two purses are kept apart.
            Assert.Equal(50, App.GetCoinTheme());
            Assert.Equal("50", Host.Find("TopUI/Coin/Label").GetComponent<UILabel>().text);
            Assert.Equal("ingameCoin", Host.Find("TopUI/Coin/Icon").GetComponent<UISprite>().spriteName);
            Assert.Equal("store_1(Clone)", Tower.CurrentCookeStore.name);
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }

    [Fact]
    public void TappedGuestTalksAndPaysItsTouchCoinOnce()
    {
        string dir = Player(0, 0, 1);
        try
        {
            Start(dir);
            PassLobbyPopups();
            // Guests come and go at random: wait for one with the touch-coin bonus walking in.
            CookGuest guest = null;
            // Tries up to 100 times, 10 seconds apart. The state range relies on the enum order
            // from MoveWait to MoveExit, both included.
            for (int i = 0; i < 100 && guest == null; i++)
            {
                Host.Seconds(10);
                guest = Array.Find(Object.FindObjectsOfType<CookGuest>(), g => g.state >= CookGuest.GuestState.MoveWait
                    && g.state <= CookGuest.GuestState.MoveExit && g.cookGuestData != null && g.cookGuestData.buff == ExportCookGuest.BuffKind.TouchCoin);
            }
            Assert.NotNull(guest);
            string id = guest.gameObject.GetInstanceID().ToString();
            // Tapping the guest twice pays its bonus once: coins go from 0 to exactly buff_val.
            Run("click " + id, "wait 2", "click " + id, "wait 2");
            Assert.Equal(guest.cookGuestData.buff_val, App.GetCoinTheme());
            // A non-empty label under the guest shows that it spoke.
            Assert.False(string.IsNullOrEmpty(guest.GetComponentInChildren<UILabel>().text));
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }

    [Fact]
    public void TowerScreenshotAndClearedMenuAreSharedThroughTheShareIntents()
    {
        string dir = Player(0, 0, 1);
        try
        {
            Start(dir);
            PassLobbyPopups();
            Run("click ui_cookingtower/btn_screenshot", "wait 1");
            // Host.Run returns the log of the command, so the share intent can be matched in its
            // text.
            Assert.Contains("[Share] intent to twi", Host.Run("click ui_popup_towerscreen/ui_group/btn_twiter"));
            Run("click ui_popup_towerscreen/ui_group/btn_close", "wait 1", "click store_1(Clone)/ui_menu_1/ui_menu", "wait 2");
            Assert.Equal("Croissant", Host.Find("ui_popup_cookmenuinfo/ui_name").GetComponent<UILabel>().text);
            // The click's output and the following second's output are joined, so the intent line
            // is found whichever of the two logs it.
            Assert.Contains("[Share] intent to facebook", Host.Run("click ui_popup_cookmenuinfo/ui_share_group/btn_sns2") + Host.Run("wait 1"));
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }
}
