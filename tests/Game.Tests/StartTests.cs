/*
 * Gives each test an empty data folder and checks start-up on the hosted game. A new player must
 * reach the lobby, a star change saved through AppManager must load back after a restart on the
 * same folder, and the back key in the lobby must ask before quitting. ShopTests, ToolTests and
 * TutorialTests share NewDataDir.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
    internal static string NewDataDir()
    {
        // A GUID in "N" format adds 32 hex digits without hyphens, so every call gets its own
        // folder under the temp path.
        string dir = Path.Combine(Path.GetTempPath(), "gametest-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    [Fact]
    public void UserInfoSavedThroughDataManagerLoadsBackOnTheNextStart()
    {
        string dir = NewDataDir();
        Host.Start(dir, 1, "player1");
        Host.Seconds(5);
        AppManager app = UnitySingleton<AppManager>.Instance;
        // The starting stars are read first, so the check holds whatever a new player begins with.
        int star = app.UserItem.star;
        app.SetStarAdd(7);
        app.UserInfoSave();
        Host.Quit();

        // Same folder and player name, so the saved user info is what loads.
        Host.Start(dir, 1, "player1");
        Host.Seconds(5);
        Assert.Equal(star + 7, UnitySingleton<AppManager>.Instance.UserItem.star);
        Host.Quit();
    }

    [Fact]
    public void NewPlayerStartsThroughIntroAndMainSceneToTheLobby()
    {
        Host.Start(NewDataDir(), 1, "player1");
        try
        {
            Host.Seconds(30);
            StageManager stage = Object.FindObjectOfType<StageManager>();
            Assert.Equal(GAME_STATUS.LOBBY, (GAME_STATUS)stage.CurrentState);
            Assert.NotNull(Object.FindObjectOfType<UICookingTower>());
            Assert.Equal(0, Host.ExceptionCount);
        }
        finally { Host.Quit(); }
    }

    [Fact]
    public void BackKeyInTheLobbyAsksBeforeQuitting()
    {
        Host.Start(NewDataDir(), 1, "player1");
        try
        {
            Host.Seconds(30);
            Host.Run("key Escape");
            // Escape opens exactly one confirm popup. Cancel must close it and leave Quitting
            // false, while OK must set Quitting.
            Assert.Equal(1, UIPopupBase.PopupCount);
            Host.Run("click ui_popup_okcancel/btn_cancel");
            Host.Seconds(1);
            Assert.Equal(0, UIPopupBase.PopupCount);
            Assert.False(Host.Quitting);

            Host.Run("key Escape");
            Host.Run("click ui_popup_okcancel/btn_ok");
            Assert.True(Host.Quitting);
        }
        finally { Host.Quit(); }
    }
}
