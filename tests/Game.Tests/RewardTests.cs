/*
 * Checks missions, the daily gift, attendance and the lucky-card spin by running the game through
 * the Host harness. It moves AppManager's clock with _timeOffset, so a restart with a larger days
 * value plays as a later calendar day. Start begins every run here: it sets the offset right after
 * Host.Start and runs 30 seconds into the lobby. NewPlayerPastTutorial takes a fresh player
 * through the tutorial game, so the lobby's popup queue runs as it would for a new player. Tests
 * that restart on the same folder then check that claimed rewards, counts and next due times were
 * saved and not paid twice.
 */
using System;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Missions, daily gift, attendance, lucky cards. Dates move by AppManager's own clock offset.
public class RewardTests
{
    /// <summary>
    /// Evaluated on every access, so it returns the instance that the singleton holds in the
    /// current run.
    /// </summary>
    static AppManager App { get { return UnitySingleton<AppManager>.Instance; } }
    /// <summary>
    /// Searches the scene each time, so it reads the stage of the current run.
    /// </summary>
    static StageManager Stage { get { return Object.FindObjectOfType<StageManager>(); } }
    static UIPopupBase Popup(string name) { return UIPopupBase.GetPopupTagName(name); }

    /// <summary>
    /// Runs each Host command in order, one after the other.
    /// </summary>
    static void Run(params string[] commands)
    {
        foreach (string c in commands) Host.Run(c);
    }

    // A start `days` later than today, run up to the lobby and its popup queue.
    static AppManager Start(string dir, int days)
    {
        Host.Start(dir, 1, "player1");
        // The offset is set right after start and before the 30-second run-up, so day checks made
        // while the lobby opens already see the shifted date. With days = 0 the clock is
        // unshifted.
        App._timeOffset = TimeSpan.FromDays(days);
        Host.Seconds(30);
        return App;
    }

    // A new player: the tutorial game begun, skipped and left; the lobby's popup queue then runs.
    static AppManager NewPlayerPastTutorial(string dir)
    {
        AppManager app = Start(dir, 0);
        // The purchase button begins the tutorial game, and Skip with its confirmation ends the
        // tutorial. A new game is then opened and exited, and the final 10-second wait lets the
        // lobby's popup queue start.
        Run("click MenuPurchase/restaurant/BtnObj/Btn", "wait 10", "click TutorialManager/Popup/Bubble/Skip", "click ui_popup_okcancel/btn_ok", "wait 3",
            "click BotUI/ItemIcons/NewGame", "click NewGamePanel/NewGame/Exit", "wait 10");
        return app;
    }

    // The first card that is not coins (coins would buy the first dish, whose flow comes before the queue).
    static void TakeDailyGift()
    {
        // Skips every card whose front sprite is the coin one and takes the first that is not. For
        // example, if cards 1 and 2 show coins, i ends at 2 and card "3" is clicked.
        int i = 0;
        while (Host.Find("ui_popup_daily/popup/Bg/" + (i + 1) + "/Front/one").GetComponent<UISprite>().spriteName == "dailycoin") i++;
        // The 8-second wait lets the card's turn finish before the receive button is pressed.
        Run("click ui_popup_daily/popup/Bg/" + (i + 1), "wait 8", "click ui_popup_daily/popup/Bg/RecvBtn", "wait 3");
    }

    /// <summary>
    /// Sums hints, undos, shuffles and theme coins, so a gift of any of these raises the total.
    /// Stars are not counted.
    /// </summary>
    static int Items(AppManager app) { return app.UserItem.hint + app.UserItem.undo + app.UserItem.shuffle + app.GetCoinTheme(); }

    [Fact]
    public void DailyGiftIsTakenOnceADayAndComesBackAfterMidnight()
    {
        string dir = StartTests.NewDataDir();
        try
        {
            AppManager app = NewPlayerPastTutorial(dir);
            // For a new player past the tutorial, the daily gift is the first popup in the queue.
            Assert.NotNull(Popup("ui_popup_daily"));
            int before = Items(app);
            TakeDailyGift();
            // The next gift is due at the following midnight. A gift taken at 15:00 on one day is
            // due at 00:00 of the next day, in ticks.
            Assert.Equal(app.Now.Date.AddDays(1).Ticks, app.UserPlay.dailyRewardTime);
            int after = Items(app);
            Assert.True(after > before);
            Assert.Null(Popup("ui_popup_daily"));
            // Taking the gift advances the queue to the mission popup.
            Assert.NotNull(Popup("ui_popup_mission"));
            Host.Quit();

            app = Start(dir, 0);
            // On a same-day restart the due time is still ahead. The gift stays closed and the
            // item total is unchanged.
            Assert.True(app.Now.Ticks < app.UserPlay.dailyRewardTime);
            Assert.Null(Popup("ui_popup_daily"));
            Assert.Equal(after, Items(app));
            Host.Quit();

            // One day later the due time has passed, so the gift is offered again.
            Start(dir, 1);
            Assert.NotNull(Popup("ui_popup_daily"));
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }

    [Fact]
    public void AttendanceGivesTodaysRewardOnceAndTheNextDayMovesOn()
    {
        string dir = StartTests.NewDataDir();
        try
        {
            AppManager app = NewPlayerPastTutorial(dir);
            TakeDailyGift();
            // Closing the missions lets the queue open attendance.
            Run("click ui_popup_mission/Bg/Close", "wait 2");
            // The attendance grid holds 15 day slots.
            Assert.Equal(15, Host.Find("ui_popup_attendance/ui_grid").transform.childCount);
            // The close button stays hidden until the day's reward is taken.
            Assert.False(Host.Find("ui_popup_attendance/btn_close").activeSelf);
            int coin = app.GetCoinTheme();
            // Day 1's amount comes from the attendance data for the player's group. The coin check
            // below shows that it is paid in coins.
            int day1 = UnitySingleton<DataManager>.Instance.GetAttendRewardByDay(app.UserEvent.attendGroupID, 1).count;
            Run("click ui_popup_attendance/btn_reward", "wait 2", "click ui_popup_pushmessage/Bg/RewardBtn", "wait 1");
            Assert.Equal(coin + day1, app.GetCoinTheme());
            Assert.Equal(1, app.UserEvent.attendCount);
            Assert.True(Host.Find("ui_popup_attendance/btn_close").activeSelf);

            // A second tap on the same day opens no reward message and pays nothing.
            Run("click ui_popup_attendance/btn_reward", "wait 2");
            Assert.Null(Popup("ui_popup_pushmessage"));
            Assert.Equal(coin + day1, app.GetCoinTheme());
            Host.Quit();

            app = Start(dir, 0);
            Assert.Null(Popup("ui_popup_attendance"));
            // After a same-day restart the reward is not due, and the popup is not queued.
            Assert.False(app.UserEvent.IsAttendReward());
            Host.Quit();

            // The next day (the first dish, bought with the 100 coins, comes first in the lobby).
            app = Start(dir, 1);
            Assert.True(app.UserEvent.IsAttendReward());
            // The popup is pushed directly, because on this day the first dish comes first in the
            // lobby, as the comment above notes.
            UIPopupBase.Push("ui_popup_attendance", true);
            Assert.False(Host.Find("ui_popup_attendance/btn_close").activeSelf);
            int hint = app.UserItem.hint;
            Run("click ui_popup_attendance/btn_reward", "wait 2", "click ui_popup_pushmessage/Bg/RewardBtn", "wait 1");
            // Day 2's amount for the group is paid in hints, and the attendance count moves to 2.
            Assert.Equal(hint + UnitySingleton<DataManager>.Instance.GetAttendRewardByDay(app.UserEvent.attendGroupID, 2).count, app.UserItem.hint);
            Assert.Equal(2, app.UserEvent.attendCount);
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }

    // The 7th day of the calendar is a card deck: it is given and the shop opens on it.
    [Fact]
    public void AttendanceDeckDayGivesTheDeckAndOpensItInTheShop()
    {
        AppManager app = Start(StartTests.NewDataDir(), 0);
        try
        {
            // Setting the count to 6 in memory makes the next claim day 7.
            app.UserEvent.attendCount = 6;
            ExportAttendReward day7 = UnitySingleton<DataManager>.Instance.GetAttendRewardByDay(app.UserEvent.GetAttendGroupID(), 7);
            Assert.Equal(ExportAttendReward.RewardType.CardDeck, day7.reward);
            UIPopupBase.Push("ui_popup_attendance", true);
            Run("click ui_popup_attendance/btn_reward", "wait 3");
            // Claiming the deck day makes the deck owned, closes attendance and opens the shop.
            Assert.True(app.IsOwnCard(day7.tid));
            Assert.Equal(7, app.UserEvent.attendCount);
            Assert.Null(Popup("ui_popup_attendance"));
            Assert.NotNull(Popup("ui_popup_shop"));
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }

    // Main missions: three days in a row complete "play 3 days", whose stars are given once; a
    // missed day starts the count again.
    [Fact]
    public void ThreeDaysInARowCompleteAMissionWhoseStarsAreGivenOnce()
    {
        string dir = StartTests.NewDataDir();
        try
        {
            // Three starts on days 0, 1 and 2 give an attendance count of 3.
            Start(dir, 0);
            Host.Quit();
            Start(dir, 1);
            Host.Quit();
            AppManager app = Start(dir, 2);
            // The start flag is set directly instead of closing the lobby's popups one by one, so
            // the mission icon can be used.
            Stage.SetCanStart(true);
            Assert.Equal(3, app.UserMission.GetCurrentCount((int)MISSION_ID.CHECK_ATTEND));
            Run("click LobbyIcons/Mission", "wait 1");
            // The popup opens on the main mission list with the daily panel hidden.
            Assert.True(Host.Find("ui_popup_mission/Bg/ScrollObj").activeSelf);
            Assert.False(Host.Find("ui_popup_mission/Bg/DailyMissionObj").activeSelf);

            MissionItem item = Host.Find("ui_popup_mission/Bg/ScrollObj/Scroll View/MissionObj_0").GetComponent<MissionItem>();
            Assert.Equal(1, item._data.category);
            // An enabled reward collider marks the step as claimable.
            Assert.True(item.transform.Find("Reward").GetComponent<BoxCollider2D>().enabled);
            int star = app.UserItem.star;
            Run("click ui_popup_mission/Bg/ScrollObj/Scroll View/MissionObj_0/Reward");
            Host.Seconds(2);
            // Claiming the step pays 5 stars.
            Assert.Equal(star + 5, app.UserItem.star);
            MainMissionData next = app.UserMission.missionData[1];
            Assert.Equal(1, next.id);
            Assert.False(next.isComplete);
            // After the claim, the entry at index 1 holds step id 1, not yet complete, and
            // GetReward(1, 0) reads 0, so the same stars cannot be claimed again.
            Assert.Equal(0, app.UserMission.GetReward(1, 0));

            // The daily tab swaps which of the two panels is visible.
            Run("click ui_popup_mission/Bg/DailyBtnObj/DailyBtn");
            Assert.True(Host.Find("ui_popup_mission/Bg/DailyMissionObj").activeSelf);
            Assert.False(Host.Find("ui_popup_mission/Bg/ScrollObj").activeSelf);
            Run("click ui_popup_mission/Bg/Close", "wait 1");
            Assert.Null(Popup("ui_popup_mission"));
            Host.Quit();

            // Day 4 skips day 3. The stars already paid stay, the step stays at id 1, and the
            // attendance count starts again from 1.
            app = Start(dir, 4);
            Assert.Equal(star + 5, app.UserItem.star);
            Assert.Equal(1, app.UserMission.missionData[1].id);
            Assert.Equal(1, app.UserMission.GetCurrentCount((int)MISSION_ID.CHECK_ATTEND));
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }

    // Main missions count where their event happens: owned decks are read from the save; wins in a
    // row, stars, coins and a deck change are counted. A finished step's stars are given once.
    [Fact]
    public void MainMissionsCountTheirEventsAndAFinishedStepPaysOnce()
    {
        AppManager app = Start(StartTests.NewDataDir(), 0);
        try
        {
            // The start flag is set directly so that the lobby's mission icon can be clicked
            // without first closing the popups.
            Stage.SetCanStart(true);
            UserMainMissionData mission = app.UserMission;
            app.PurchaseCardDeckId(3, false);
            app.PurchaseCardDeckId(4, false);
            app.SetEquipCardDeckId(4);
            // Three recorded wins of 60 are followed by InitWinningStreak, after which category 4
            // reads 0.
            for (int i = 0; i < 3; i++) app.SetGameRecord(60, true);
            app.InitWinningStreak();
            app.SetStarAdd(19);
            // The counts for categories 7, 4, 11 and 17 read 3, 0, 19 and 1, in that order:
            // category 11 matches the 19 stars added and category 17 the single deck equip.
            Assert.Equal(new[] { 3, 0, 19, 1 }, new[] { mission.GetCurrentCount(7), mission.GetCurrentCount(4), mission.GetCurrentCount(11), mission.GetCurrentCount(17) });
            Assert.True(mission.missionData[4].isComplete);

            Run("click LobbyIcons/Mission", "wait 1");
            // The deck mission item is looked up again on every call, so reads after the claim see
            // the item as it is then.
            Func<MissionItem> decks = () => Array.Find(Host.Find("ui_popup_mission/Bg/ScrollObj/Scroll View").GetComponentsInChildren<MissionItem>(), m => m._data.category == 7);
            Assert.Equal("3/3", decks().transform.Find("GuageBack/GuageLabel").GetComponent<UILabel>().text);
            int star = app.UserItem.star;
            Run("click " + decks().transform.Find("Reward").gameObject.GetInstanceID());
            Host.Seconds(2);
            Assert.Equal(star + 5, app.UserItem.star);
            Assert.Equal(0, mission.GetReward(7, 0));
            // The gauge goes from 3/3 to 3/5: the count is kept, and the next step's target
            // applies.
            Assert.Equal("3/5", decks().transform.Find("GuageBack/GuageLabel").GetComponent<UILabel>().text);
            app.SetCoinAdd(1000);
            // Adding 1000 coins sets category 16's count to 1000.
            Assert.Equal(1000, mission.GetCurrentCount(16));
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }

    // Daily missions: once the three of the day are done by play, the popup's reward is given once.
    [Fact]
    public void DailyMissionsDoneByPlayGiveTheirRewardOnce()
    {
        AppManager app = Start(StartTests.NewDataDir(), 0);
        try
        {
            Stage.SetCanStart(true);
            UserDailyMissionData daily = app.UserDailyMission;
            // Five recorded wins put the daily winning-streak points at 5.
            for (int i = 0; i < 5; i++) app.SetGameRecord(60, true);
            Assert.Equal(5, daily._dailyMissionWinningStreakPoint);
            // These update calls feed the daily counters large values, enough to finish the day's
            // three missions, so the reward becomes claimable.
            daily.UpdateDailyMission(5000, 100, 10, 10f, 10, 1);
            daily.UpdateDailyMission2(10, 10, 10, 10, 10, 10, 10, 10, 10);
            daily.UpdateDailyMission3(10, 10, 10, 10, 10, 10, 10, 10, 10);
            daily.UpdateDailyMission4(10, 10, 10, 10);
            Assert.True(daily.CanRewardDailyMission());

            Run("click LobbyIcons/Mission", "wait 1");
            BoxCollider2D button = Host.Find("ui_popup_mission/Bg/DailyMissionObj/RewardBtn").GetComponent<BoxCollider2D>();
            Assert.True(button.enabled);
            int hint = app.UserItem.hint, star = app.UserItem.star;
            FirebaseDatabaseManager config = UnitySingleton<FirebaseDatabaseManager>.Instance;
            // The daily tab is opened first, because the popup opens on the main list.
            Run("click ui_popup_mission/Bg/DailyBtnObj/DailyBtn", "click ui_popup_mission/Bg/DailyMissionObj/RewardBtn", "wait 1", "click ui_popup_pushmessage/Bg/RewardBtn", "wait 1");
            // The hints and stars paid come from the remote config manager's daily mission
            // amounts.
            Assert.Equal(hint + config._dailyMissionRewardCount, app.UserItem.hint);
            Assert.Equal(star + config._dailyMissionStarCount, app.UserItem.star);
            Assert.False(button.enabled);
            Assert.False(daily.CanRewardDailyMission());
            // Once the reward is claimed, another update reports no change.
            Assert.False(daily.UpdateDailyMission(100));
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }

    [Fact]
    public void LuckySpinIsFreeOnceADayAndCanBeRetriedOnceForStars()
    {
        AppManager app = Start(StartTests.NewDataDir(), 0);
        try
        {
            IngameUIController ingame = Host.Find("UI Root/IngameUI").GetComponent<IngameUIController>();
            // Calls the lobby handler directly instead of clicking an icon.
            ingame.OnClickLuckSpin();
            Host.Seconds(1);
            Assert.True(Host.Find("ui_popup_luckycards/btn_group/btn_spin").activeSelf);
            // The free spin is taken before the popup can be closed.
            Assert.False(Host.Find("ui_popup_luckycards/btn_close").activeSelf);
            // The 15-second wait lets both spin reels stop before their picks are read.
            Run("click ui_popup_luckycards/btn_group/btn_spin", "wait 15");

            var card = (UILuckyCardSpin.UILuckyCardItem)Host.Find("ui_popup_luckycards/ui_spin_card").GetComponent<UILuckyCardSpin>().SelectItem;
            var bonus = (UILuckyValueSpin.UILuckyValueItem)Host.Find("ui_popup_luckycards/ui_spin_value").GetComponent<UILuckyValueSpin>().SelectItem;
            UserLuckyCardData lucky = app.UserLuckyCard;
            // The saved lucky card and bonus count match the items the two reels stopped on.
            Assert.Equal(card.cardDeckData.sid, lucky.cardID);
            Assert.Equal(bonus.luckyBonusData.count, lucky.itemCount);
            // After the free spin it is no longer free, and the lucky card is in effect.
            Assert.False(lucky.IsLuckySpinFree());
            Assert.True(lucky.IsLuckyCardApplying());
            Assert.True(Host.Find("ui_popup_luckycards/btn_group/btn_retry").activeSelf);

            UserLuckyCardData.LUCKY_STAR_COST = 50;  // the default (a remote LuckySetting is process-wide)
            // With the cost at 50, adding 60 stars to a player with none leaves 10 after the
            // retry.
            app.SetStarAdd(60);
            Run("click ui_popup_luckycards/btn_group/btn_retry", "wait 1", "click ui_popup_itemvalue/btn_ok", "wait 15");
            Assert.Equal(10, app.UserItem.star);
            // The retry is offered once, so its button hides after use.
            Assert.False(Host.Find("ui_popup_luckycards/btn_group/btn_retry").activeSelf);

            Run("click ui_popup_luckycards/btn_group/btn_ok", "wait 1");
            Assert.Null(Popup("ui_popup_luckycards"));
            ingame.OnClickLuckSpin();
            Host.Seconds(1);
            // Reopened the same day, the popup shows only OK and no spin.
            Assert.False(Host.Find("ui_popup_luckycards/btn_group/btn_spin").activeSelf);
            Assert.True(Host.Find("ui_popup_luckycards/btn_group/btn_ok").activeSelf);
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }

    // A lucky card's coins come with the result of a won game played with the lucky deck only.
    [Theory]
    [InlineData(true, 30)]
    [InlineData(false, 0)]
    public void LuckyBonusIsPaidWithTheNextGameOnTheLuckyDeck(bool luckyDeck, int paid)
    {
        AppManager app = Start(StartTests.NewDataDir(), 0);
        try
        {
            Stage.SetCanStart(true);
            // The lucky card goes either on the equipped deck or on the next deck id. Only the
            // equipped case should pay it.
            int deck = luckyDeck ? app.UserItem.currentCardDeck : app.UserItem.currentCardDeck + 1;
            app.UserLuckyCard.SetLuckyCardItem(deck, LUCKY_CARD_ITEM.Coin, 30);
            Run("click IngameUI/TouchToStart", "wait 5");
            // The card manager flags the lucky bonus only when the game is played with the lucky
            // deck.
            Assert.Equal(luckyDeck, UnitySingleton<CardManager>.Instance._isLuckyBonus);

            // The stage is put straight into RESULT, so the bonus shown comes only from card
            // effects and the lucky card.
            Stage.SetGameStatus(GAME_STATUS.RESULT);
            Host.Seconds(2);
            int bonus = app.GetResultCardEffect()._coin + paid;
            // The bonus label uses thousands separators; a bonus of 1234 shows as "+1,234".
            Assert.Equal(string.Format("+{0:#,##0}", bonus), Host.Find("UIResult/Obj/Bonus/Label").GetComponent<UILabel>().text);
            // OK credits the game's coins and the bonus on top of the theme coins held before.
            int coin = app.GetCoinTheme() + Stage._coin + bonus;
            Run("click UIResult/Obj/BtnOk", "wait 1");
            Assert.Equal(coin, app.GetCoinTheme());
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }
}
