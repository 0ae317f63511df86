/*
 * Drives the shop through named UI clicks on the hosted game and checks what each purchase path
 * grants, refuses or saves. Every test starts the host on an empty data folder and reaches the
 * lobby through ToLobby. Host.Run then taps paths by name, and Host.Seconds or Host.Frames
 * advances time before AppManager's item and option data and the open popups are inspected.
 * Host.Quit sits in finally blocks so that a failing assertion still shuts the host down before
 * the next test starts it again.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using Object = UnityEngine.Object;

public class ShopTests
{
    // The lobby as its popup queue leaves it: the bottom-bar icons answer.
    static AppManager ToLobby()
    {
        // Thirty seconds lets the start-up scenes reach the lobby. Host.Start must already have
        // been called.
        Host.Seconds(30);
        Object.FindObjectOfType<StageManager>().SetCanStart(true);
        return UnitySingleton<AppManager>.Instance;
    }

    /// <summary>
    /// Looks up the open shop popup by its tag and casts it, so the property only means something
    /// while the shop is open.
    /// </summary>
    static UIPopupShop Shop { get { return (UIPopupShop)UIPopupBase.GetPopupTagName("ui_popup_shop"); } }

    /// <summary>
    /// Reads the text of the one-button notice popup, so callers must check it while that popup is
    /// showing.
    /// </summary>
    static string Notice { get { return Host.Find("ui_popup_ok/popupText").GetComponent<UILabel>().text; } }

    [Fact]
    public void DeckAndTableBoughtWithStarsAreOnTheNextGameAndSaved()
    {
        // The second Host.Start below reuses this same folder, which is how the purchases are
        // checked to survive a restart.
        string dir = StartTests.NewDataDir();
        Host.Start(dir, 1, "player1");
        try
        {
            AppManager app = ToLobby();
            // Deck 2 costs 100 and table 1 costs 150 (the refusal messages in the next test show
            // both prices), so 300 − 100 − 150 leaves the 50 asserted below.
            app.SetStarAdd(300);
            Host.Run("click LobbyIcons/CardDeckShop");
            // Card tab, buy deck tile 2, confirm, tap the tile again. Then table tab, buy table
            // tile 1, confirm, tap it again. The checks after the restart expect that deck and
            // table to be current, so the second taps matter.
            foreach (string tap in new[] { "CardBtn", "CardDeck_2/Btn", "ui_popup_purchase/btn_yes", "CardDeck_2/Btn", "BgBtn", "TableItem_1/Btn", "ui_popup_okcancel/btn_ok", "TableItem_1/Btn" })
                Host.Run("click " + tap);
            Assert.Equal(50, app.UserItem.star);
            Assert.Equal("[A0D468]2[-]/3", Host.Find("BackgroundShop/Count").GetComponent<UILabel>().text);

            // Closing the shop and touching to start deals a game, so the chosen deck and table
            // can be seen on the table itself.
            Host.Run("click ui_popup_shop/Bg/Close");
            Host.Seconds(2);
            Host.Run("click IngameUI/TouchToStart");
            Host.Seconds(5);
            Assert.Equal(GAME_STATUS.GAMEPLAY, (GAME_STATUS)Object.FindObjectOfType<StageManager>().CurrentState);
            // Tile CardDeck_2 holds deck 3 (tile numbers are one below deck numbers, as the detail
            // case of the next test computes), so every card back must use that deck's sprite.
            Assert.All(Object.FindObjectsOfType<CCard>(), c => Assert.Equal("3_back", c.transform.Find("PressTr/Card/Back").GetComponent<UISprite>().spriteName));
            // The table background must take DataManager's colour for table kind 2, the one bought
            // through tile TableItem_1.
            Assert.Equal(UnitySingleton<DataManager>.Instance.GetTableColor((TABLE_KIND)2, TABLE_COLOR.TABLE), Host.Find("CardParent/BG").GetComponent<UISprite>().color);
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }

        // Same folder and player with no explicit save call, so the values below can only come
        // from what the game itself stored.
        Host.Start(dir, 1, "player1");
        try
        {
            Host.Seconds(5);
            UserItemData item = UnitySingleton<AppManager>.Instance.UserItem;
            // Stars, current deck and current table are compared as one array, so a failure shows
            // all three values together.
            Assert.Equal(new[] { 50, 3, 2 }, new[] { item.star, item.currentCardDeck, item.currentTable });
            Assert.Contains(3, item.cardOwnDeck);
            Assert.Contains(2, item.tableOwn);
        }
        finally { Host.Quit(); }
    }

    // Short of stars, a deck tile, a table tile and the deck detail say how many are missing; a
    // locked deck (Cupcake: own 4 decks) takes no click and its detail shows the condition.
    [Theory]
    [InlineData("CardDeck_2", 0, "You need 100 more stars.")]
    [InlineData("TableItem_1", 0, "You need 150 more stars.")]
    [InlineData("detail 4", 99, "You need 101 more stars.")]
    [InlineData("CardDeck_4", 1000, null)]
    [InlineData("detail 5", 1000, null)]
    public void RefusedPurchaseShowsItsMessageAndTakesNothing(string target, int star, string message)
    {
        Host.Start(StartTests.NewDataDir(), 1, "player1");
        try
        {
            AppManager app = ToLobby();
            // The star counts give the messages: with 0 stars, deck 2 (100) lacks 100 and table 1
            // (150) lacks 150. With 99 stars, deck 4 at 200 lacks 101. With 1000 stars nothing is
            // lacking, so only the lock can refuse.
            app.SetStarAdd(star);
            Host.Run("click LobbyIcons/CardDeckShop");
            // The shop opened from this icon shows table tiles first, so only the table case skips
            // the card tab.
            if (target != "TableItem_1") Host.Run("click CardBtn");
            if (target.StartsWith("detail"))
            {
                // "detail 4" gives Substring(7) = "4" and opens tile CardDeck_3, because tile n
                // holds deck n + 1. "detail 5" opens CardDeck_4.
                Host.Run("click CardDeck_" + (int.Parse(target.Substring(7)) - 1) + "/Card");
                Host.Seconds(2);
                Host.Run("click DetailBtnUiPanel/Btn");
            }
            else Host.Run("click " + target + "/Btn");
            // One frame lets any notice popup raised by the click appear before it is read.
            Host.Frames(1);

            if (message == null)
            {
                // A locked deck raises no notice, so the shop stays the only open popup.
                Assert.Equal(1, UIPopupBase.PopupCount);
                if (target.StartsWith("detail"))
                    Assert.Equal("Unlocks when you own 4 card decks.", Host.Find("DetailBtnUiPanel/Unlock").GetComponent<UILabel>().text);
            }
            else
            {
                Assert.Equal(message, Notice);
            }
            // A refusal must take nothing: the stars stay as given, and the one starter deck and
            // one starter table stay the only ones owned.
            Assert.Equal(star, app.UserItem.star);
            Assert.Single(app.UserItem.cardOwnDeck);
            Assert.Single(app.UserItem.tableOwn);
        }
        finally { Host.Quit(); }
    }

    // The item-out offer: no undo left opens the item tab of the shop, without the deck and table tabs.
    [Fact]
    public void NoUndoLeftOffersTheItemShop()
    {
        Host.Start(StartTests.NewDataDir(), 1, "player1");
        try
        {
            Host.Seconds(30);
            // A new player reaches the lobby with no undos, so ClickUndo brings up the offer
            // rather than undoing anything.
            Assert.Equal(0, UnitySingleton<AppManager>.Instance.UserItem.undo);
            UnitySingleton<CardManager>.Instance.ClickUndo();
            Host.Run("click ui_popup_okcancel/btn_ok");
            Assert.Equal(SHOP_KIND.ITEM, Shop.SHOP_KIND);
            Assert.True(Host.Find("ui_popup_shop/Bg/ItemShop").activeInHierarchy);
            // activeSelf is tested here because the deck and table tab holder itself must be
            // switched off, not merely hidden by a parent.
            Assert.False(Host.Find("ui_popup_shop/Bg/CardBtnObj").activeSelf);
        }
        finally { Host.Quit(); }
    }

    // Each product through its own button: the stand-in's refusal grants nothing and tells so; the
    // same button paid for by the test grants the product.
    [Theory]
    [InlineData("HINT5")]
    [InlineData("STAR100")]
    [InlineData("Limited01")]
    [InlineData("CHRISTMAS_OZ")]
    [InlineData("EVENTPACKAGE_01")]
    public void InAppPurchaseGrantsOnlyWhenPaid(string product)
    {
        Host.Start(StartTests.NewDataDir(), 1, "player1");
        try
        {
            AppManager app = ToLobby();
            Action buy;
            // Each product has its own route to its buy button. The route's opening taps run once,
            // and buy is kept as a closure so the same button can be pressed again after the
            // refusal.
            switch (product)
            {
                case "HINT5":
                    Host.Run("click LobbyIcons/ItemShop");
                    buy = () => Host.Run("click Grid/Hint/Button1");
                    break;
                case "STAR100":
                    Host.Run("click LobbyIcons/ItemShop");
                    buy = () => Host.Run("click Grid/Star/Button1");
                    break;
                case "Limited01":
                    Host.Run("click LobbyIcons/ItemShop");
                    Host.Run("click ShopLimited/Button1");
                    buy = () => Host.Run("click ui_popup_package/Bg/PackageDetail/DetailObj/Btn");
                    break;
                case "CHRISTMAS_OZ":
                    Host.Run("click IngameUI/ChristmasSale/Container/Obj");
                    buy = () => Host.Run("click ui_popup_christmassale/Item1/PriceBtn");
                    break;
                default:
                    // The event package only shows when an id is current and its expiry lies
                    // ahead, so the test sets one an hour past app.Now and then raises the
                    // super-sale icon directly.
                    app.UserEvent.SetEventPackage_CurrentId(EVENT_PACKAGE_ID.ID_01);
                    app.UserEvent.SetEventPackage_CurrentExpireTime(app.Now.AddHours(1).Ticks);
                    Host.Find("UI Root/IngameUI").GetComponent<IngameUIController>().SetSuperSale();
                    Host.Run("click IngameUI/SuperSale/Container/Obj");
                    buy = () => Host.Run("click ui_popup_supersale/ui_bg/PriceBtn");
                    break;
            }
            // Joins stars, hints, owned deck count and the no-ads flag into one string, so any
            // grant made on the declined attempt fails a single comparison.
            Func<string> owned = () => string.Join(",", app.UserItem.star, app.UserItem.hint, app.UserItem.cardOwnDeck.Count, app.UserOption.hasNoAdsItem);
            string before = owned();

            buy();
            Host.Seconds(2);
            // The first attempt is declined by the billing the tests run against, and its reason
            // is shown in the notice.
            Assert.Equal("Connection failed.(PaymentDeclined)", Notice);
            Assert.Equal(before, owned());
            // The notice must be dismissed before the retry, or the buy button sits under it.
            Host.Run("click ui_popup_ok/btn_ok");

            // This static flag on StandInBilling makes the next purchase succeed.
            StandInBilling.PaidForTest = true;
            buy();
            Host.Seconds(2);
            // Every product in this theory is expected to remove ads as well as make its own
            // grant.
            Assert.True(app.UserOption.hasNoAdsItem);
            switch (product)
            {
                // Expected amounts are absolute, which relies on the lobby player holding no stars
                // or hints. For example, STAR100 goes from 0 to 100.
                case "HINT5": Assert.Equal(5, app.UserItem.hint); break;
                case "STAR100": Assert.Equal(100, app.UserItem.star); break;
                case "Limited01": Assert.True(app.IsOwnCard(12)); break;
                case "CHRISTMAS_OZ": Assert.Equal(new[] { 100, 1 }, new[] { app.UserItem.star, app.IsOwnCard(25) ? 1 : 0 }); break;
                default:
                    Assert.Equal(new[] { 50, 5 }, new[] { app.UserItem.star, app.UserItem.hint });
                    // Buying the event package is expected to clear the current package id.
                    Assert.Equal(EVENT_PACKAGE_ID.NONE, app.UserEvent.eventPackage_CurrentId);
                    break;
            }
            // Five more seconds let any work that follows the grant run before exceptions are
            // counted.
            Host.Seconds(5);
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }
}
