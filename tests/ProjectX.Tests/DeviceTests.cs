using Xunit;

// The device's part, played through the host: the R800's rear touch pad and slide-out pad, and vibrations.
public class DeviceTests
{
    [Fact]
    public void R800TouchPadSteersAndClosingTheSlideOutBringsThePadBack()
    {
        BattleTests.ToFight("R800");
        Assert.Contains("unit 8000001(Clone) at (7, 0, 0)", Play.Do("touchpad 340 180", "wait 1", "touchpad off", "screen"));
        Assert.Contains("button AttackButton", Play.Do("slideout closed", "wait 2", "screen"));
    }

    // The same fight both times (the toggle tap or a frame in its place), so the finishing hits are the same.
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void FinishingHitVibratesOnlyWithTheToggleOn(bool on)
    {
        Play.Start();
        Play.Do("wait 6", "tap SlotsBackButton", "wait 1", "tap OptionsButton", "wait 1", on ? "wait 0.0333" : "tap VibToggle",
            "tap OptionBackButton", "wait 1", "tap StartButton", "wait 6", "tap HelpCloseButton", "wait 5");
        BattleTests.Fight(30f, () => XBattleRoot.instance.gameRuleManager.m_gameResult.totalKill > 0);
        Assert.Equal(on, Play.Do("screen").Contains("vibrations: "));
    }
}
