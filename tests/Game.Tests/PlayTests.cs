using UnityEngine;
using Xunit;

public class PlayTests
{
    // Random seeded so that the program's own picks land on Deck/OneCard/1 (Random.Range(1, 51) is 1) and
    // on its first deal (the 15 draws after the three-card file's all fall in the lowest third, so
    // Random.Range(0, 3) is 0 whichever of them the deal takes): the stock holds the aces to sixes, the ace
    // of hearts on top; the columns hold the sevens to kings, each column rising from its top card.
    const int EasyDealSeed = 4736178;
    static readonly POOL_NAME[] Suits = { POOL_NAME.HEART, POOL_NAME.SPADE, POOL_NAME.DIAMOND, POOL_NAME.CLOVER };

    // A player of the test's own (the server stand-in is shared by the data folders beside each other).
    readonly string _player = "play" + System.Guid.NewGuid().ToString("N");

    // A player past the card tutorial taps Start on the first lobby and gets the easy deal.
    StageManager StartEasyDeal(string dir)
    {
        Host.Start(dir, 1, _player);
        Host.Seconds(30);
        UnitySingleton<AppManager>.Instance.SetTutorialIndex();
        Random.InitState(EasyDealSeed);
        UnitySingleton<CardManager>.Instance.CardManagerAwake();
        Host.Run("click MenuPurchase/restaurant/BtnObj/Btn");
        Host.Seconds(5);
        return Object.FindObjectOfType<StageManager>();
    }

    static CCard Card(POOL_NAME suit, int num) { return UnitySingleton<CardManager>.Instance.GetTutorialCardPos(suit, num); }
    static void Tap(CCard card) { Host.Run("click " + card.gameObject.GetInstanceID()); Host.Seconds(0.5f); }
    static string Label(string path) { return Host.Find(path).GetComponent<UILabel>().text; }

    // Each stock card drawn and tapped up, then the columns' lowest open cards up to the given rank.
    static void PlayUpTo(int lastRank)
    {
        for (int rank = 1; rank <= lastRank; rank++)
            foreach (POOL_NAME suit in Suits)
            {
                CCard card = Card(suit, rank);
                if (rank <= 6) Tap(card);
                Tap(card);
                Assert.Equal(CARD_POSITION.RESULT, card._position);
            }
    }

    [Fact]
    public void EasyDealPlayedByTapsWinsAndTheResultIsKeptOverARestart()
    {
        string dir = StartTests.NewDataDir();
        StageManager stage = StartEasyDeal(dir);
        try
        {
            AppManager app = UnitySingleton<AppManager>.Instance;
            int coin = app.GetCoinTheme();
            PlayUpTo(12);
            foreach (POOL_NAME suit in new[] { POOL_NAME.HEART, POOL_NAME.SPADE, POOL_NAME.DIAMOND }) Tap(Card(suit, 13));
            // All cards are open: the auto-complete offer, then the win animation and the result.
            Assert.Equal(UnitySingleton<DataManager>.Instance.GetGameText("autocomplete"), Label("ui_popup_okcancel/popupText"));
            Host.Run("click ui_popup_okcancel/btn_ok");
            Host.Seconds(15);
            Assert.Equal(GAME_STATUS.RESULT, (GAME_STATUS)stage.CurrentState);
            int time = (int)stage._gameTime;
            Assert.True(stage._coin > 52 * 5 && time > 0);
            Assert.Equal(UnitySingleton<DataManager>.Instance.GetGameText("gameclear"), Label("UIResult/Obj/Title"));
            Assert.Equal(string.Format("{0:00}:{1:00}", time / 60, time % 60), Label("UIResult/Obj/Time/Label"));
            Assert.Equal("1", Label("UIResult/Obj/WinningStreak/Label"));
            int won = int.Parse(Label("UIResult/Obj/Coin/Label").Replace(",", ""));
            Assert.True(won > stage._coin);
            Host.Run("click UIResult/Obj/BtnOk");
            Host.Seconds(2);
            Assert.Equal(coin + won, app.GetCoinTheme());
            Host.Quit();

            Host.Start(dir, 1, _player);
            Host.Seconds(30);
            app = UnitySingleton<AppManager>.Instance;
            Assert.Equal(coin + won, app.GetCoinTheme());
            Assert.Equal(1, app.UserPlay.winGameCount);
            Assert.Equal(1, app.UserPlay.winningStreak);
            Assert.Equal(won, app.UserPlay.bestCoinCount);
            Assert.Equal(time * System.TimeSpan.TicksPerSecond, app.UserPlay.bestWinTime);
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }

    [Fact]
    public void GivingUpWithCoinsShowsTheEarlyResultWhoseCoinsAreCreditedAtTheNextStartIfTheAppDies()
    {
        string dir = StartTests.NewDataDir();
        StageManager stage = StartEasyDeal(dir);
        try
        {
            int coin = UnitySingleton<AppManager>.Instance.GetCoinTheme();
            PlayUpTo(1);
            int earned = stage._coin;
            Assert.True(earned > 0);
            Host.Run("key Escape");
            Assert.Equal(GAME_STATUS.PAUSE, (GAME_STATUS)stage.CurrentState);
            Host.Run("click ui_popup_pause/Bg/Exit");
            Host.Seconds(2);
            Assert.Equal(GAME_STATUS.EALRYRESULT, (GAME_STATUS)stage.CurrentState);
            Assert.Equal(UnitySingleton<DataManager>.Instance.GetGameText("gameover"), Label("UIResult/Obj/Title"));
            Assert.Equal(earned.ToString(), Label("UIResult/Obj/Coin/Label"));
            Assert.Equal("0", Label("UIResult/Obj/Star/Label"));
            Host.Quit();

            for (int start = 0; start < 2; start++)
            {
                Host.Start(dir, 1, _player);
                Host.Seconds(10);
                AppManager app = UnitySingleton<AppManager>.Instance;
                Assert.Equal(coin + earned, app.GetCoinTheme());
                Assert.Equal(0, app.UserPlay.winGameCount);
                Assert.False(EncryptedPlayerPrefs.HasKey("_N"));
                Host.Quit();
            }
        }
        finally { Host.Quit(); }
    }

    [Fact]
    public void ATapMovesACardOnlyWhereTheRulesAllow()
    {
        StartEasyDeal(StartTests.NewDataDir());
        try
        {
            CCard h8 = Card(POOL_NAME.HEART, 8), h7 = Card(POOL_NAME.HEART, 7), d7 = Card(POOL_NAME.DIAMOND, 7), d8 = Card(POOL_NAME.DIAMOND, 8);
            // No black 9 is open and an empty foundation takes only an ace.
            Tap(h8);
            Assert.Equal(CARD_LINE.FIVE, h8._cardLine);
            // The 7 of hearts goes onto the 8 of spades and empties its column.
            Tap(h7);
            Assert.Same(h7, Card(POOL_NAME.SPADE, 8)._childCard);
            // The open 8s are red, and the empty column takes only a king.
            Tap(d7);
            Assert.Equal(CARD_LINE.THREE, d7._cardLine);
            Assert.Null(h8._childCard);
            Assert.Null(d8._childCard);
            // The ace goes up to an empty foundation.
            PlayUpTo(11);
            foreach (POOL_NAME suit in new[] { POOL_NAME.HEART, POOL_NAME.DIAMOND, POOL_NAME.CLOVER }) Tap(Card(suit, 12));
            // The queen of clubs uncovered the king of spades while the queen of spades is still in a
            // column: the king goes to the first empty column, not up.
            CCard s13 = Card(POOL_NAME.SPADE, 13);
            Assert.Equal(CARD_POSITION.BOTTOM, s13._position);
            Tap(s13);
            Assert.Equal(CARD_POSITION.BOTTOM, s13._position);
            Assert.Equal(CARD_LINE.ONE, s13._cardLine);
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }
    // The empty stock turns the waste back over on a tap, in its order; a pass with no waste card played costs
    // _APPEARONECIRCLE coins, one with a card played costs nothing; Undo lays the waste out again.
    [Fact]
    public void TappingTheEmptyStockTurnsTheWasteBackAndChargesOnlyAPassWithNoCardPlayed()
    {
        StageManager stage = StartEasyDeal(StartTests.NewDataDir());
        try
        {
            CardManager cards = UnitySingleton<CardManager>.Instance;
            System.Collections.Generic.List<CCard> order = new System.Collections.Generic.List<CCard>(cards.AppearCardList);
            order.Remove(Card(POOL_NAME.HEART, 1));
            Tap(Card(POOL_NAME.HEART, 1));
            Tap(Card(POOL_NAME.HEART, 1));
            int[] paid = new int[2];
            for (int pass = 0; pass < 2; pass++)
            {
                while (cards._currentAppearIndex < cards.AppearCardList.Count) Tap(cards.AppearCardList[cards.AppearCardList.Count - 1 - cards._currentAppearIndex]);
                int coin = stage._coin;
                Host.Run("click CardParent/CardManager/BackCard/Back");
                Host.Seconds(4);
                Assert.Equal(0, cards._currentAppearIndex);
                Assert.True(cards.AppearCardList.TrueForAll(c => c._status == CARD_STATUS.BACK));
                paid[pass] = stage._coin - coin;
            }
            Assert.Equal(order, cards.AppearCardList);
            Assert.Equal(new[] { 0, CardManager._APPEARONECIRCLE }, paid);
            UnitySingleton<AppManager>.Instance.SetUndoItem(1);
            Host.Run("click BotUI/ItemIcons/Undo");
            Host.Seconds(4);
            Assert.Equal(cards.AppearCardList.Count, cards._currentAppearIndex);
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }
}
