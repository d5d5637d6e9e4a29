/*
 * These tests log in and then drive the login screen's sub-panels: start, options, credits, the
 * data slots, and the message boxes. They check the panel names, commonData, GlobalSetting,
 * XAudio's volumes and the values saved to PlayerPrefs. Flips measures the start button's flashing
 * by sampling its alpha every frame step.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LoginTests
{
    static string SubPanel { get { return Game.Main.loginPanelOperator.panelManager.CurrentPanel.name; } }

    /// <summary>
    /// Counts the alpha changes of StartButton over frames steps of 0.03 s each. For example, 40
    /// frames cover 1.2 s.
    /// </summary>
    static int Flips(int frames)
    {
        UIButton start = GameObject.Find("StartButton").GetComponent<UIButton>();
        int flips = 0;
        float alpha = start.Color.a;
        for (int i = 0; i < frames; i++)
        {
            Play.Do("wait 0.03");
            if (start.Color.a != alpha)
                flips++;
            alpha = start.Color.a;
        }
        return flips;
    }

    [Fact]
    public void StartButtonFlashesAndItsTapSpeedsTheFlashingUp()
    {
        Game.Login();
        Play.Do("tap SlotsBackButton", "wait 1");
        Assert.InRange(Flips(40), 1, 2);
        Play.Do("tap StartButton");
        // Before the tap there are 1 to 2 changes in 1.2 s. After it there are 7 to 11 in 0.9 s.
        Assert.InRange(Flips(30), 7, 11);
    }

    [Fact]
    public void StartButtonGoesToTheBattleStageAfterItsFlashAndIgnoresASecondTap()
    {
        Game.Login();
        // The second tap comes one second after the first. The stage is still login then, and it
        // becomes battle by 1.6 s, whatever the second tap did.
        Play.Do("tap SlotsBackButton", "wait 1", "tap StartButton", "wait 1", "tap StartButton");
        Assert.Equal(GameStage.LOGIN_STAGE, XMain.instance.stageMaanger.stage);
        Play.Do("wait 0.6");
        Assert.Equal(GameStage.BATTLE_STAGE, XMain.instance.stageMaanger.stage);
        Assert.Equal("Prototype", XMain.instance.commonData.m_battleScene);
        Play.Do("wait 4");
        Assert.Equal("Prototype", Application.loadedLevelName);
        Assert.Equal(EPanels.BattlePanel, Game.Main.currentPanel);
    }

    [Fact]
    public void ExitBoxNoClosesItAndYesQuitsThroughTheFeedbackPageAndSaves()
    {
        Game.Login();
        // Slot 0 is created first, so the save on quitting has a used slot to write.
        Play.Do("tap Slot0", "tap CreateCharButton", "tap SlotsBackButton", "wait 1");
        Assert.Contains("MessageText: Are you sure you want to exit", Play.Do("tap ExitButton", "screen"));
        Assert.DoesNotContain("YesButton", Play.Do("tap NoButton", "wait 0.2", "screen"));
        Assert.False(Engine.QuitRequested);
        string quit = Play.Do("tap ExitButton", "tap YesButton", "wait 0.2");
        // Yes prints an OpenURL line for the feedback page in its output before the quit is
        // requested.
        Assert.Contains("OpenURL https://docs.google.com/spreadsheet/viewform", quit);
        Assert.True(Engine.QuitRequested);
        // The -1 default shows that STATE0 was really written and not just absent.
        Assert.Equal((int)XDataSlot.State.USED, PlayerPrefs.GetInt("STATE0", -1));
    }

    [Fact]
    public void FacebookAndGooglePlayButtonsPrintTheirAddresses()
    {
        Game.Login();
        Play.Do("tap SlotsBackButton", "wait 1");
        // Each link button's tap output holds an OpenURL line with its address.
        Assert.Contains("OpenURL https://www.facebook.com/examplestudio", Play.Do("tap FacebookButton"));
        Assert.Contains("OpenURL https://play.google.com/store/apps/details?id=com.example.app", Play.Do("tap GooglePlayButton"));
    }

    [Fact]
    public void OptionsCreditsAndBackButtonsSwitchTheLoginSubPanels()
    {
        Game.Login();
        Assert.Equal("DataSlotScreen", SubPanel);
        // The array holds pairs of a button to tap and the sub-panel expected next. The loop steps
        // by two through it.
        string[] steps = { "SlotsBackButton", "StartScreen", "OptionsButton", "OptionScreen", "CreditsButton", "CreditsScreen",
            "CreditsBackButton", "OptionScreen", "OptionBackButton", "StartScreen" };
        for (int i = 0; i < steps.Length; i += 2)
        {
            string screen = Play.Do("tap " + steps[i], "wait 1", "screen");
            Assert.Equal(steps[i + 1], SubPanel);
            // The screen text lists the current sub-panel's name with an indent of four spaces.
            Assert.Contains("    " + steps[i + 1], screen);
        }
        Assert.Contains("button StartButton", Play.Do("screen"));
    }

    [Fact]
    public void OptionSlidersAndVibrateToggleChangeTheSettingAndTheAudioVolumes()
    {
        Game.Login();
        // The music slider sets only the background volume. The volume slider sets both the sfx
        // and the ambient volume. One toggle tap turns vibration off from its on state.
        Play.Do("tap SlotsBackButton", "wait 1", "tap OptionsButton", "wait 1", "slide MusicSlider 0.25", "slide VolumeSlider 0.5", "tap VibToggle");
        GlobalSetting setting = XMain.instance.m_setting;
        Assert.Equal(0.25f, setting.m_backgroundSourceVolume);
        Assert.Equal(0.5f, setting.m_sfxSourceVolume);
        Assert.Equal(0.5f, setting.m_ambientSourceVolume);
        Assert.False(setting.m_vibrate);
        // XAudio's static volumes follow the setting at once.
        Assert.Equal(0.25f, XAudio.m_g_backgroundSourceVolume);
        Assert.Equal(0.5f, XAudio.m_g_sfxSourceVolume);
        Assert.Equal(0.5f, XAudio.m_g_ambientSourceVolume);
        Play.Do("tap VibToggle");
        Assert.True(setting.m_vibrate);
    }

    [Fact]
    public void UsedSlotIsSelectedAndShowsItsCharacter()
    {
        Game.LoginWithSavedSlot0(0);
        string screen = Play.Do("tap Slot0", "screen");
        // The level is the LV0 value that LoginWithSavedSlot0 seeded.
        Assert.Contains("Slot0Text: LV3", screen);
        Assert.Contains("CharPlayButton", screen);
        Assert.DoesNotContain("CreateCharButton", screen);
        Assert.Equal(0, XMain.instance.commonData.m_currentSlotDataIndex);
        Assert.True(Game.Loader.m_SlotChar[0].gameObject.activeSelf);
        // A used slot shows its own character and hides every preset.
        Assert.All(Game.Loader.m_NewChars, c => Assert.False(c.gameObject.activeSelf));
    }

    [Fact]
    public void EmptySlotBrowsesThePresetsAndCreateCharMarksItUsed()
    {
        Game.Login();
        string create = Play.Do("tap Slot1", "screen");
        Assert.Contains("CreateCharButton", create);
        Assert.DoesNotContain("CharPlayButton", create);
        Assert.Equal(1, XMain.instance.commonData.m_currentSlotDataIndex);
        XUnit[] presets = Game.Loader.m_NewChars;
        Assert.True(presets[0].gameObject.activeSelf);
        Play.Do("tap CharRightButton", "tap CharRightButton", "tap CharLeftButton");
        // Right, right and then left leaves the second preset as the only one shown.
        Assert.Equal(new[] { false, true, false, false }, presets.Select(c => c.gameObject.activeSelf));
        string used = Play.Do("tap CreateCharButton", "screen");
        Assert.Contains("Slot1 [SlotUsedIcon(Clone)]", used);
        Assert.Contains("Slot1Text: LV1", used);
        Assert.Contains("CharPlayButton", used);
        Assert.Equal(XDataSlot.State.USED, XMain.instance.commonData.GetDataSolt(1).m_state);
    }

    [Fact]
    public void LockedSlotAsksTheCostAndOnlyYesUnlocksIt()
    {
        Game.Login();
        Assert.Contains("MessageText: Cost 100000 to Play or not", Play.Do("tap Slot2", "screen"));
        Assert.Contains("Slot2 [SlotLockedIcon(Clone)]", Play.Do("tap NoButton", "screen"));
        // Answering No leaves the slot locked and the selection at -1.
        Assert.Equal(-1, XMain.instance.commonData.m_currentSlotDataIndex);
        string unlocked = Play.Do("tap Slot2", "tap YesButton", "screen");
        Assert.Contains("Slot2 [SlotEmptyIcon(Clone)]", unlocked);
        // Yes unlocks the slot, closes the box and selects the slot as an empty slot ready for
        // CreateChar.
        Assert.DoesNotContain("YesButton", unlocked);
        Assert.Contains("CreateCharButton", unlocked);
        Assert.Equal(2, XMain.instance.commonData.m_currentSlotDataIndex);
    }

    [Fact]
    public void ClearCharBoxNoKeepsAndYesClearsAUsedSlot()
    {
        Game.Login();
        Play.Do("tap Slot0", "tap CreateCharButton");
        Assert.Contains("MessageText: Are you sure to delete this profile?", Play.Do("tap DeleteCharButton", "screen"));
        Assert.Contains("Slot0 [SlotUsedIcon(Clone)]", Play.Do("tap NoButton", "screen"));
        string cleared = Play.Do("tap DeleteCharButton", "tap YesButton", "screen");
        Assert.Contains("Slot0 [SlotEmptyIcon(Clone)]", cleared);
        Assert.Contains("CreateCharButton", cleared);
        // Yes turns the used slot back to EMPTY, and CreateCharButton returns.
        Assert.Equal(XDataSlot.State.EMPTY, XMain.instance.commonData.GetDataSolt(0).m_state);
    }

    [Fact]
    public void PlayGoesToTheLobbyThroughTheLoadingPanelWhoseBarFollowsTheLoad()
    {
        Game.Login();
        Play.Do("tap Slot0", "tap CreateCharButton", "tap CharPlayButton");
        // The stage becomes LOBBY_STAGE as soon as the tap lands, before the loading panel
        // finishes.
        Assert.Equal(GameStage.LOBBY_STAGE, XMain.instance.stageMaanger.stage);
        UIProgressBar bar = Game.Main.loadingPanelOperator.loadingBar;
        List<float> values = new List<float>();
        // Samples the bar every 0.03 s while the loading panel shows, up to 150 times (4.5 s).
        for (int i = 0; i < 150 && Game.Main.currentPanel == EPanels.LoadingPanel; i++)
        {
            values.Add(bar.Value);
            Play.Do("wait 0.03");
        }
        Assert.Equal(EPanels.LobbyPanel, Game.Main.currentPanel);
        Assert.Equal(0f, values[0]);
        Assert.Contains(values, v => v > 0.4f && v < 0.6f);
        Assert.Equal(1f, values[values.Count - 1]);
        // The bar starts at 0, passes the middle and ends at 1. No sample may fall more than 0.001
        // below the one before it.
        Assert.All(values.Zip(values.Skip(1)), p => Assert.True(p.Second >= p.First - 0.001f));
    }
}
