/*
 * These tests reach the lobby from the login screen and check the scene, the panels, the saved
 * character data, and the way out to battle or back to login. The lobby follows its scene load
 * through a loading panel. Skill points are first spent on the screen and are written to the
 * character and slot only by AddToAttrButton.
 */
using UnityEngine;
using Xunit;

public class LobbyTests
{
    [Fact]
    public void LobbyPanelComesInAfterTheLobbySceneLoads()
    {
        Game.Login();
        Play.Do("tap Slot0", "tap CreateCharButton", "tap CharPlayButton", "wait 1");
        Assert.Equal("Lobby", Application.loadedLevelName);
        Assert.True(XLobbyRoot.instance != null);
        Assert.True(XLoginRoot.instance == null);
        // At one second the Lobby scene and its root exist, but the loading panel is still shown.
        Assert.Equal(EPanels.LoadingPanel, Game.Main.currentPanel);
        string screen = Play.Do("wait 2", "screen");
        Assert.Equal(EPanels.LobbyPanel, Game.Main.currentPanel);
        Assert.Contains("LobbyMoney: 0", screen);
        // A fresh run has no money, and the scene board opens on its first scene.
        Assert.Contains("SceneDescript: Scene 1", screen);
    }

    [Fact]
    public void SceneBoardArrowsChangeTheSceneDescription()
    {
        Game.Lobby();
        Assert.Contains("SceneDescript: Scene 2", Play.Do("tap SceneRightButton", "screen"));
        Assert.Contains("SceneDescript: Scene 3", Play.Do("tap SceneRightButton", "screen"));
        Assert.Contains("SceneDescript: Scene 2", Play.Do("tap SceneLeftButton", "screen"));
    }

    // Slot 0 is saved with 3 free skill points ("ASP0") before the start.
    [Fact]
    public void CharPropSpendsFreePointsAndAddToAttrCommitsThemToTheCharacterAndTheSlot()
    {
        // Slot 0 is saved as used at level 3, so tapping it goes straight to CharPlayButton with
        // no CreateChar step.
        Game.LoginWithSavedSlot0(3);
        string props = Play.Do("tap Slot0", "tap CharPlayButton", "wait 3", "tap CharPropButton", "wait 1", "screen");
        Assert.Contains("AttrSTR: 1", props);
        Assert.Contains("SkillPoint: 3", props);
        string spent = Play.Do("tap AddSTRButton", "tap AddDEXButton", "screen");
        Assert.Contains("AttrSTR: 2", spent);
        Assert.Contains("AttrDEX: 2", spent);
        // Each Add tap spends one free point at once. Two taps take the 3 points down to 1.
        Assert.Contains("SkillPoint: 1", spent);
        // This commit copies the spent points into the lobby character's skill points and into
        // slot 0, which keeps the 1 point left.
        Play.Do("tap AddToAttrButton");
        XSkillPoint unit = Game.Loader.m_SlotChar[0].unitAttributeOp.unitAttribute.m_skillPoint;
        XDataSlot slot = XMain.instance.commonData.GetDataSolt(0);
        Assert.Equal(2, unit.m_STR);
        Assert.Equal(2, slot.m_skillPoint.m_DEX);
        Assert.Equal(1, slot.m_nonAllotSkillPoint);
        string last = Play.Do("tap AddCONButton", "tap AddCONButton", "screen");
        Assert.Contains("AttrCON: 2", last);
        Assert.Contains("SkillPoint: 0", last);
        // After the last point is spent and committed, the add buttons are gone from the screen.
        Assert.DoesNotContain("AddSTRButton", Play.Do("tap AddToAttrButton", "screen"));
        Play.Do("tap BackToSceneButton", "wait 1");
        Assert.Equal("SceneBoard", Game.Main.lobbyPanelOperator.panelManager.CurrentPanel.name);
        Play.Do("quit");
        Assert.Equal(2, PlayerPrefs.GetInt("STR0"));
        Assert.Equal(2, PlayerPrefs.GetInt("CON0"));
        // The -1 default tells a missing ASP0 key apart from a saved 0.
        Assert.Equal(0, PlayerPrefs.GetInt("ASP0", -1));
    }

    [Fact]
    public void PlayUnloadsTheLobbyCharactersAndStartsTheBattle()
    {
        Game.Lobby();
        // The GameObjects are kept before the tap so that Unity's null check can show their
        // destruction afterwards.
        GameObject[] models = System.Array.ConvertAll(Game.Loader.m_NewChars, c => c.gameObject);
        Play.Do("tap LobbyPlayButton");
        Assert.All(models, m => Assert.True(m == null));
        // The tap destroys the lobby models and switches the stage at once. The Prototype scene
        // and the battle panel follow within four seconds.
        Assert.Equal(GameStage.BATTLE_STAGE, XMain.instance.stageMaanger.stage);
        Play.Do("wait 4");
        Assert.Equal("Prototype", Application.loadedLevelName);
        Assert.Equal(EPanels.BattlePanel, Game.Main.currentPanel);
    }

    [Fact]
    public void BackToLoginReturnsToTheLoginStageWithTheSlots()
    {
        Game.Lobby();
        string screen = Play.Do("tap BackToLoginButton", "wait 3", "screen");
        Assert.Equal(GameStage.LOGIN_STAGE, XMain.instance.stageMaanger.stage);
        Assert.Equal(EPanels.LoginPanel, Game.Main.currentPanel);
        Assert.True(XLoginRoot.instance != null);
        Assert.True(XLobbyRoot.instance == null);
        Assert.Contains("Slot0 [SlotUsedIcon(Clone)]", screen);
        // The slot icons load again, and slot 0 still offers CharPlayButton.
        Assert.Contains("CharPlayButton", Play.Do("tap Slot0", "screen"));
    }
}
