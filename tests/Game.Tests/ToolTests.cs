/*
 * Checks undo, hint, shuffle, resume and the match hint by comparing snapshots of the whole table.
 * StartGame takes a new player past the tutorial into a game, Tap clicks a card by its instance id
 * and waits, and Table renders every card, list and the coins into one string. Two snapshots are
 * equal only when all of that state matches, so "undo restores the table" is a plain string
 * equality.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ToolTests
{
    /// <summary>
    /// These properties look up the instance on every read, so after a restart they reach the new
    /// objects.
    /// </summary>
    static CardManager Cards { get { return UnitySingleton<CardManager>.Instance; } }
    static AppManager App { get { return UnitySingleton<AppManager>.Instance; } }
    static StageManager Stage { get { return Object.FindObjectOfType<StageManager>(); } }

    // A new player's first game (the tutorial deal) after skipping its bubbles: a game with the starter items.
    static string StartGame()
    {
        string dir = StartTests.NewDataDir();
        // The player name is built from the folder name, giving every game its own player.
        Host.Start(dir, 1, "tools" + Path.GetFileName(dir));
        Host.Seconds(30);
        Host.Run("click MenuPurchase/restaurant/BtnObj/Btn");
        Host.Seconds(10);
        // Skip asks for confirmation, and OK ends the tutorial bubbles while the deal stays in
        // play.
        Host.Run("click TutorialManager/Popup/Bubble/Skip");
        Host.Run("click ui_popup_okcancel/btn_ok");
        Host.Seconds(2);
        Assert.Equal(GAME_STATUS.GAMEPLAY, (GAME_STATUS)Stage.CurrentState);
        return dir;
    }

    /// <summary>
    /// The host resolves the instance id to the card's object. Two seconds let the move finish
    /// before the state is read.
    /// </summary>
    static void Tap(CCard card) { Host.Run("click " + card.gameObject.GetInstanceID()); Host.Seconds(2); }
    /// <summary>
    /// First throws when no card of that suit and number exists.
    /// </summary>
    static CCard Find(POOL_NAME suit, int num) { return Cards.WholeCardList.First(c => c._poolName == suit && c._cardNum == num); }
    /// <summary>
    /// Each list ends with ";" so list boundaries and empty lists show. For example, lists {1,2}
    /// and {} give "1,2;;", while {1} and {2} give "1;2;".
    /// </summary>
    static string Ids(System.Collections.Generic.IEnumerable<CCard> cards) { return string.Join(",", cards.Select(c => c._index)) + ";"; }

    // Every card (identity, face, place, parent, depth, position), the stock, waste, columns and foundations, and the coins.
    static string Table()
    {
        CardManager m = Cards;
        // Cards are ordered by _index so the text does not depend on list order. A missing parent
        // prints -1, and a missing base or result slot prints "-".
        string s = string.Concat(m.WholeCardList.OrderBy(c => c._index).Select(c => string.Format("{0}:{1}{2} {3} {4} {5} p{6} b{7} r{8} d{9} {10}\n",
            c._index, c._poolName, c._cardNum, c._status, c._position, c._cardLine, c._parentCard == null ? -1 : c._parentCard._index,
            c._cardBasePos == null ? "-" : c._cardBasePos._cardLine.ToString(), c._cardResultPos == null ? "-" : c._cardResultPos._cardLine.ToString(),
            c._depth, c._transform.position)));
        // The lists are written in a fixed order: the appear list, then both base lists sorted by
        // index, then each column and each result list in their own order.
        s += Ids(m.AppearCardList) + Ids(m.UpCardBaseList.OrderBy(c => c._index)) + Ids(m.CardBaseList.OrderBy(c => c._index)) + string.Concat(m.LineCardList.Select(Ids)) + string.Concat(m.ResultCardList.Select(Ids));
        return s + Ids(new[] { m._appear1Card, m._appear2Card }.Where(c => c != null)) + Ids(m.Appear3Card) + " coin " + Stage._coin;
    }

    [Theory]
    [InlineData(GameMode.One)]
    [InlineData(GameMode.Three)]
    public void UndoPutsTheTableBackExactlyAsItWas(GameMode mode)
    {
        StartGame();
        try
        {
            // Three-card mode is switched on through the bottom-bar button and its confirm popup.
            // Eight seconds let the table redeal before the snapshot.
            if (mode == GameMode.Three)
            {
                Host.Run("click BotUI/GameMode");
                Host.Run("click ui_popup_okcancel/btn_ok");
                Host.Seconds(8);
                Assert.Equal(GameMode.Three, App.UserOption.game_mode);
            }
            string before = Table();
            int undo = App.UserItem.undo;
            if (mode == GameMode.One)
            {
                // the tutorial deal's clubs ace goes up and turns the card under it
                CCard ace = Find(POOL_NAME.CLOVER, 1), under = ace._parentCard;
                Tap(ace);
                Assert.Equal(CARD_POSITION.RESULT, ace._position);
                Assert.Equal(CARD_STATUS.FRONT, under._status);
                Assert.True(Stage._coin > 0);
            }
            else
            {
                // a stock tap deals three: the last one dealt is the playable one
                Tap(Cards.AppearCardList.Last());
                Assert.Equal(3, Cards._currentAppearIndex);
                Assert.NotNull(Cards._appear1Card);
                Assert.NotNull(Cards._appear2Card);
                Assert.Single(Cards.Appear3Card);
            }
            // The move must change the snapshot, or the undo check below would pass without
            // undoing anything.
            Assert.NotEqual(before, Table());

            Host.Run("click UI Root/BotUI/ItemIcons/Undo");
            Host.Seconds(3);
            // The exact earlier snapshot must return, and one undo must be spent both in the data
            // and on the label.
            Assert.Equal(before, Table());
            Assert.Equal(undo - 1, App.UserItem.undo);
            Assert.Equal((undo - 1).ToString(), Host.Find("UI Root/BotUI/ItemIcons/Undo/Label").GetComponent<UILabel>().text);
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }

    [Fact]
    public void HintPointsAtAMoveTheRulesAllow()
    {
        StartGame();
        try
        {
            for (int n = 0; n < 3; n++)
            {
                int hints = App.UserItem.hint;
                Host.Run("click BotUI/ItemIcons/Hint");
                // the ghost card shows the hinted card
                CHintCard ghost = Object.FindObjectsOfType<CHintCard>().Single(h => h.gameObject.activeInHierarchy);
                string number = ghost.transform.Find("Number").GetComponent<UISprite>().spriteName;
                // The hinted card is the face-up one whose number sprite matches the ghost's and
                // whose suit name plus "HINT" equals the ghost's pool name.
                CCard card = Cards.WholeCardList.Single(c => c._status == CARD_STATUS.FRONT && c._numberSpr.spriteName == number && ghost._poolName.ToString() == c._poolName + "HINT");
                Assert.Equal(hints - 1, App.UserItem.hint);
                Assert.Equal((hints - 1).ToString(), Host.Find("UI Root/BotUI/ItemIcons/Hint/Label").GetComponent<UILabel>().text);

                int moves = Cards.MoveInfoStack.Count;
                Tap(card);
                // The tap must record exactly one move.
                Assert.Equal(moves + 1, Cards.MoveInfoStack.Count);
                CCard onto = card._parentCard;
                // The rules checked: a result pile takes an ace on empty or the same suit one
                // lower. A column takes a king on empty or one higher in the other colour, for
                // example a red 7 onto a black 8.
                if (card._position == CARD_POSITION.RESULT)
                    Assert.True(onto == null ? card._cardNum == 1 : onto._poolName == card._poolName && onto._cardNum == card._cardNum - 1);
                else
                    Assert.True(onto == null ? card._cardNum == 13 : onto._cardNum == card._cardNum + 1 && Red(onto) != Red(card));
            }
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }

    static bool Red(CCard c) { return c._poolName == POOL_NAME.HEART || c._poolName == POOL_NAME.DIAMOND; }

    [Theory]
    [InlineData("Hint", "You have no hints left")]
    [InlineData("Undo", "You have no undos left")]
    [InlineData("Shuffle", "You have no shuffles left")]
    public void UsedUpItemOffersTheShop(string button, string text)
    {
        StartGame();
        try
        {
            // Adding minus the current count brings each item to zero.
            App.SetHintItem(-App.UserItem.hint);
            App.SetUndoItem(-App.UserItem.undo);
            App.SetShuffleItem(-App.UserItem.shuffle);
            string before = Table();
            Host.Run("click UI Root/BotUI/ItemIcons/" + button);
            // StartsWith, because the popup text goes on after this opening sentence.
            Assert.StartsWith(text, Host.Find("ui_popup_okcancel/popupText").GetComponent<UILabel>().text);
            Host.Run("click ui_popup_okcancel/btn_ok");
            Host.Seconds(1);
            Assert.NotNull(Host.Find("ui_popup_shop"));
            // Only the offer opens: the table must be unchanged.
            Assert.Equal(before, Table());
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }

    [Fact]
    public void SavedGameResumesTheSameDealWithItsMovesAndCoins()
    {
        string dir = StartGame();
        string start, saved;
        try
        {
            start = Table();
            Tap(Find(POOL_NAME.CLOVER, 1));
            saved = Table();
        }
        finally { Host.Quit(); }

        // No save is called before quitting, so the resumed table and the undo below depend on
        // what the game stored during play.
        Host.Start(dir, 1, "tools" + Path.GetFileName(dir));
        try
        {
            Host.Seconds(30);
            Assert.Equal(GAME_STATUS.GAMEPLAY, (GAME_STATUS)Stage.CurrentState);
            Assert.Equal(saved, Table());
            Assert.Equal(Stage._coin.ToString(), Host.Find("TopUI/Coin/Label").GetComponent<UILabel>().text);

            Host.Run("click UI Root/BotUI/ItemIcons/Undo");
            Host.Seconds(3);
            // Undo after the restart goes back to the starting snapshot, which shows the move
            // history was restored along with the table.
            Assert.Equal(start, Table());
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }

    [Fact]
    public void MatchHintTurnsTheCardsUpForAHintUpToTheGameLimit()
    {
        // a player past the tutorials with the five menus that open the first store's ribbon, and 30 stars
        string dir = StartTests.NewDataDir(), player = "tools" + Path.GetFileName(dir);
        Host.Start(dir, 1, player);
        Host.Seconds(30);
        // The first session only prepares saved data: the tutorial index, 30 stars, 10 hints and
        // menus 1 to 5 cleared. It is then saved and the host restarted.
        App.UserPlay.tutorialIndex = 3;
        App.SetStarAdd(30);
        App.SetHintItem(10);
        foreach (int m in new[] { 1, 2, 3, 4, 5 }) App.UserCook.AddMenuClear(m);
        App.UserInfoSave();
        Host.Quit();

        Host.Start(dir, 1, player);
        try
        {
            Host.Seconds(30);
            // Up to 40 rounds of 2 seconds, cancelling whatever popup is on top, until the stage
            // may start and no popup is open.
            for (int i = 0; i < 40 && !(Stage._canStart && UIPopupBase.PopupCount == 0); i++)
            {
                if (UIPopupBase.CurrentPopup() != null) UIPopupBase.CurrentPopup().OnPopupCancel();
                Host.Seconds(2);
            }
            foreach (string c in new[] { "click store_1(Clone)/ui_ribbon", "wait 2", "click ui_popup_ribbon/btn_group/btn_play", "wait 3", "click ui_popup_matchresult/Start/btn_start", "wait 12" })
                Host.Run(c);
            Assert.Equal(GAME_STATUS.MATCHGAMEPLAY, (GAME_STATUS)Stage.CurrentState);
            CMatchCard[] match = Object.FindObjectsOfType<CMatchCard>().Where(c => c.gameObject.activeInHierarchy).ToArray();
            Assert.NotEmpty(match);
            // The hint limit comes from FirebaseDatabaseManager rather than a fixed count.
            int limit = UnitySingleton<FirebaseDatabaseManager>.Instance._matchHintCount, hints = App.UserItem.hint;
            for (int n = 1; n <= limit; n++)
            {
                Host.Run("click UI Root/BotUI/MatchItemIcons/Hint");
                Assert.Equal(hints - n, App.UserItem.hint);
                Assert.Equal((hints - n).ToString(), Host.Find("UI Root/BotUI/MatchItemIcons/Hint/Label").GetComponent<UILabel>().text);
                Host.Seconds(2);
                // Each hint turns every active match card face up, and eight seconds later all
                // must be face down again.
                Assert.All(match, c => Assert.Equal(CARD_STATUS.FRONT, c._status));
                Host.Seconds(8);
                Assert.All(match, c => Assert.Equal(CARD_STATUS.BACK, c._status));
            }
            // A press beyond the limit must spend no hint and show a notice that mentions the
            // limit.
            Host.Run("click UI Root/BotUI/MatchItemIcons/Hint");
            Assert.Equal(hints - limit, App.UserItem.hint);
            Assert.Contains(limit.ToString(), Host.Find("ui_popup_ok/popupText").GetComponent<UILabel>().text);
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }
}
