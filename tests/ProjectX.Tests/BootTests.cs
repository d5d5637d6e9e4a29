/*
 * These tests boot the game and drive it with Play.Do's scripted steps ("wait N", "tap Name",
 * "quit", "screen"), then check the panel, stage, scene and saved data that follow. Game wraps the
 * common starts: Login boots and waits past the logo, LoginWithSavedSlot0 seeds PlayerPrefs before
 * a restart, and Lobby goes on from the login screen through slot 0. Tests share the XMain
 * singleton and PlayerPrefs, so each one begins with Play.Start, Play.Restart or a Game helper.
 * The text Play.Do returns is searched for names and values.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void BootShowsTheLogoThenTheLoginScreenWithItsScene()
    {
        Play.Start();
        // The login root exists only once the Login scene has loaded, so it is still missing
        // before any time passes.
        Assert.True(XLoginRoot.instance == null);
        Play.Do("wait 1");
        Assert.Equal(EPanels.LogoPanel, Game.Main.currentPanel);
        // After six seconds in all, the logo has given way to the login panel. Game.Login relies
        // on this same six-second wait.
        Play.Do("wait 5");
        Assert.Equal(EPanels.LoginPanel, Game.Main.currentPanel);
        Assert.Equal(GameStage.LOGIN_STAGE, XMain.instance.stageMaanger.stage);
        Assert.Equal("Login", Application.loadedLevelName);
        Assert.True(XLoginRoot.instance != null);
    }

    // The money is set as a battle result sets it; the slots are changed through the login screen.
    [Fact]
    public void QuitSavesAndTheNextStartShowsTheMoneyAndSlots()
    {
        Game.Login();
        XMain.instance.commonData.totalMoney = 500;
        // Slot 0 gets a character. Slot 2 is locked, so tapping it opens the cost box, and
        // YesButton unlocks it. The quit step then saves.
        Play.Do("tap Slot0", "tap CreateCharButton", "tap Slot2", "tap YesButton", "quit");
        Assert.True(Engine.QuitRequested);
        // Restart keeps what quit wrote to PlayerPrefs, so the new run loads the money and slot
        // states back.
        Play.Restart();
        string screen = Play.Do("wait 6", "screen");
        Assert.Contains("LoginMoney: 500", screen);
        Assert.Contains("Slot0 [SlotUsedIcon(Clone)]", screen);
        Assert.Contains("Slot1 [SlotEmptyIcon(Clone)]", screen);
        Assert.Contains("Slot2 [SlotEmptyIcon(Clone)]", screen);
        // Slot 3 was never touched, so it loads as locked. Slot 2 now loads as empty because it
        // was unlocked but given no character.
        Assert.Contains("Slot3 [SlotLockedIcon(Clone)]", screen);
    }

    [Fact]
    public void TwoBundlesDownloadWithProgressBeforeTheLogoComesIn()
    {
        // Two small files in a fresh temporary directory are passed to Play.Start as bundle paths
        // after a null first argument.
        string dir = Directory.CreateTempSubdirectory().FullName;
        string audio = Path.Combine(dir, "audio.unity3d"), other = Path.Combine(dir, "other.unity3d");
        File.WriteAllText(audio, "a");
        File.WriteAllText(other, "b");
        Play.Start(null, audio, other);
        XDownloadManager downloads = XMain.instance.downloadManager;
        List<float> progress = new List<float>();
        // Samples the progress every 0.03 s, up to 30 times, while the download runs. No panel may
        // show during that time.
        for (int i = 0; i < 30 && !downloads.isDone; i++)
        {
            Assert.Equal(EPanels.NONEPanel, Game.Main.currentPanel);
            progress.Add(downloads.progress);
            Play.Do("wait 0.03");
        }
        Assert.True(downloads.isDone);
        // With two bundles, the samples must pass through 0.5 before reaching the 1 that goes with
        // isDone.
        Assert.Contains(0.5f, progress);
        Assert.Equal(1f, downloads.progress);
        Play.Do("wait 6");
        Assert.Equal(EPanels.LoginPanel, Game.Main.currentPanel);

        // A second run finds the bundles cached at their version and still loads them.
        downloads.UnLoadAll();
        // Initial starts the download again over the same files after UnLoadAll. A short wait must
        // be enough for it to finish.
        downloads.Initial();
        Play.Do("wait 0.1");
        Assert.True(downloads.isDone);
        Assert.NotNull(downloads.LoadAsync(BundleType.AUDIO_BUNDLE, "Ready"));
        // Cleanup runs only when every assertion above has passed.
        Directory.Delete(dir, true);
    }
}

// The game booted to the login screen, and the objects the tests look at.
static class Game
{
    /// <summary>
    /// Resolved through XMain.instance on each read, so after a restart it follows the new
    /// instance.
    /// </summary>
    public static XMainPanelOperator Main { get { return XMain.instance.ui.mainPanelOperator; } }

    /// <summary>
    /// Searches the loaded scene on each read. It gives null when no XCharLoader is present.
    /// </summary>
    public static XCharLoader Loader { get { return (XCharLoader)Object.FindObjectOfType(typeof(XCharLoader)); } }

    public static void Login()
    {
        Play.Start();
        Play.Do("wait 6");
    }

    // A saved slot 0 with a character and the given free skill points, then a start that loads it.
    public static void LoginWithSavedSlot0(int skillPoints)
    {
        // Clearing every key first means only these slot 0 values, plus the game's defaults, are
        // loaded. The trailing 0 in each key is the slot index.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("STATE0", (int)XDataSlot.State.USED);
        PlayerPrefs.SetInt("LV0", 3);
        PlayerPrefs.SetInt("ASP0", skillPoints);
        // A restart is needed so the new run reads the seeded prefs. Six seconds then reaches the
        // login screen.
        Play.Restart();
        Play.Do("wait 6");
    }

    public static void Lobby()
    {
        Login();
        // Creates a character in slot 0 and plays it. Three seconds covers the loading panel,
        // which gives way to the lobby after about one plus two seconds.
        Play.Do("tap Slot0", "tap CreateCharButton", "tap CharPlayButton", "wait 3");
    }
}
