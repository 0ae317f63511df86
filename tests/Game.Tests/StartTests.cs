using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
    internal static string NewDataDir()
    {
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
        int star = app.UserItem.star;
        app.SetStarAdd(7);
        app.UserInfoSave();
        Host.Quit();

        Host.Start(dir, 1, "player1");
        Host.Seconds(5);
        Assert.Equal(star + 7, UnitySingleton<AppManager>.Instance.UserItem.star);
        Host.Quit();
    }
}
