/*
 * Walks new players through the tutorials on the hosted game. The first-game tutorial is followed
 * bubble by bubble and card by card to its end, the backup tutorial is followed to the platform
 * popup, and skipping is checked for both confirm answers. The checks read TutorialManager's flags
 * and the player's tutorial index and starter items.
 */
using UnityEngine;
using Xunit;

public class TutorialTests
{
    // A new player of his own (the server stand-in is shared by the data folders beside each other).
    static void StartNewPlayer() { Host.Start(StartTests.NewDataDir(), 1, "tut" + System.Guid.NewGuid().ToString("N")); }

    // A fresh player: the first lobby's restaurant-open panel, then its Start button begins the tutorial game.
    static TutorialManager StartTutorialGame()
    {
        StartNewPlayer();
        Host.Seconds(30);
        Host.Run("click MenuPurchase/restaurant/BtnObj/Btn");
        Host.Seconds(10);
        // The tutorial manager is reached through CardManager.
        return UnitySingleton<CardManager>.Instance._tutorialManager;
    }

    static string Bubble() { return Host.Find("TutorialManager/Popup/Bubble/Label").GetComponent<UILabel>().text; }

    [Fact]
    public void FirstGameFollowsTheBubblesAndTheAskedCardsToTheEnd()
    {
        TutorialManager tutorial = StartTutorialGame();
        try
        {
            CardManager cards = UnitySingleton<CardManager>.Instance;
            AppManager app = UnitySingleton<AppManager>.Instance;
            bool wrongTried = false;
            // At most 40 steps, ending early once the tutorial turns off. When no card is asked
            // for, a tap on the bubble advances it.
            for (int step = 0; step < 40 && tutorial._isTutorialOn; step++)
            {
                if (!tutorial._canClickTutorialCard)
                {
                    Host.Run("click TutorialManager/Popup/Bubble");
                }
                else
                {
                    TutorialCard asked = tutorial.CurrentMoveCard();
                    // The wrong-card check runs once, at the first step that asks for a card.
                    if (!wrongTried)
                    {
                        // Another face-up card is ignored, and so is the back key.
                        wrongTried = true;
                        string text = Bubble();
                        CCard other = cards.GetTutorialCardPos(POOL_NAME.DIAMOND, 10);
                        Vector3 at = other._transform.position;
                        Host.Run("click " + other.gameObject.GetInstanceID());
                        Host.Run("key Escape");
                        Host.Seconds(2);
                        // The other card must not have moved, and the bubble, popups and game
                        // state must be unchanged.
                        Assert.Equal(at, other._transform.position);
                        Assert.Equal(text, Bubble());
                        Assert.Equal(0, UIPopupBase.PopupCount);
                        Assert.Equal(GAME_STATUS.GAMEPLAY, (GAME_STATUS)Object.FindObjectOfType<StageManager>().CurrentState);
                    }
                    // The asked card is looked up by suit and number on the table and clicked by
                    // instance id.
                    Host.Run("click " + cards.GetTutorialCardPos(asked._poolName, asked._cardNum).gameObject.GetInstanceID());
                }
                Host.Seconds(3);
            }
            Assert.False(tutorial._isTutorialOn);
            Assert.Equal(1, app.UserPlay.tutorialIndex);
            int starter = UnitySingleton<FirebaseDatabaseManager>.Instance._firstItemCount;
            // Finishing must grant the starter count read from FirebaseDatabaseManager for each of
            // hints, undos and shuffles.
            Assert.Equal(new[] { starter, starter, starter }, new[] { app.UserItem.hint, app.UserItem.undo, app.UserItem.shuffle });
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }

    [Fact]
    public void BackupStepLeadsThroughSettingsAndDataSaveToThePlatformPopup()
    {
        StartNewPlayer();
        try
        {
            Host.Seconds(30);
            AppManager app = UnitySingleton<AppManager>.Instance;
            app.SetTutorialIndex();
            // As the lobby's popup queue starts it at tutorialIndex 1.
            Object.FindObjectOfType<StageManager>().SetCanStart(true);
            TutorialManager tutorial = UnitySingleton<CardManager>.Instance._tutorialManager;
            // The backup tutorial is started directly instead of waiting for the lobby to start
            // it.
            tutorial.StartTutorialBackup();
            // One tap on data save reaches the tutorial's handler and the one the popup's prefab binds.
            foreach (string tap in new[] { "click TutorialManager/Popup/Bubble", "click TutorialManager/Popup/Setting",
                "click TutorialManager/Popup/Bubble", "click TutorialManager/Popup/DataSave",
                "click TutorialManager/Popup/Bubble", "click TutorialManager/Popup/Bubble" })
            {
                // The wait comes before each tap so that every bubble or button is showing when it
                // is clicked.
                Host.Seconds(3);
                Host.Run(tap);
            }
            Host.Seconds(1);
            Assert.False(tutorial._isTutorialOn);
            // The backup tutorial must end with tutorialIndex 2 and leave the platform popup on
            // top.
            Assert.Equal(2, app.UserPlay.tutorialIndex);
            Assert.IsType<UIPopupPlatform>(UIPopupBase.CurrentPopup());
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }

    [Theory]
    [InlineData("btn_cancel", 0)]
    [InlineData("btn_ok", 1)]
    public void SkipAsksFirstAndOnlyOkEndsTheTutorial(string button, int tutorialIndex)
    {
        TutorialManager tutorial = StartTutorialGame();
        try
        {
            Host.Run("click TutorialManager/Popup/Bubble/Skip");
            // Skip must first raise the end popup, without ending anything yet.
            Assert.True(tutorial._tutorialEndPopupOn);
            Host.Run("click ui_popup_okcancel/" + button);
            Host.Seconds(1);
            AppManager app = UnitySingleton<AppManager>.Instance;
            Assert.Equal(tutorialIndex, app.UserPlay.tutorialIndex);
            Assert.Equal(tutorialIndex == 0, tutorial._isTutorialOn);
            // tutorialIndex × starter count: cancel gives 0 × count = no hints with the tutorial
            // still on, and OK gives 1 × count with the tutorial ended.
            Assert.Equal(tutorialIndex * UnitySingleton<FirebaseDatabaseManager>.Instance._firstItemCount, app.UserItem.hint);
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }
}
