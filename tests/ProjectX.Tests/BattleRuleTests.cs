using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules the fight rests on, in a running battle (helpers in BattleTests).
public class BattleRuleTests
{
    static XGameRuleManager Rules { get { return XBattleRoot.instance.gameRuleManager; } }
    static XUnit Hero { get { return Rules.player; } }

    static XUnit FirstEnemy()
    {
        Assert.True(BattleTests.Until(300, () => UnityEngine.Object.FindObjectsOfType(typeof(XUnit)).Any(u => ((XUnit)u).tag == "Enemy")));
        return UnityEngine.Object.FindObjectsOfType(typeof(XUnit)).Cast<XUnit>().First(u => u.tag == "Enemy");
    }

    // Physical damage (PD less the defence) plus the element's magic damage, times the step's hurt percentage, times 1.5 on a
    // critical; the critical chance grows with CRT, 10 a DEX point, and falls with the level (here DEX 5, level 40: about 0.7%).
    [Fact]
    public void DamageFollowsAttributesAndHurtPercentageAndCriticalIsRare()
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.SetInt("STATE0", (int)XDataSlot.State.USED);
        PlayerPrefs.SetInt("LV0", 40);
        PlayerPrefs.SetInt("DEX0", 5);
        Play.Restart();
        Play.Do("wait 6", "tap Slot0", "tap CharPlayButton", "wait 4", "tap LobbyPlayButton", "wait 6", "tap HelpCloseButton", "wait 5");
        XUnit hero = Hero, enemy = FirstEnemy();
        XUnitAttributeOperator e = enemy.unitAttributeOp, h = hero.unitAttributeOp;
        float damage = h.attribute.GetPD() * e.AC() - e.attribute.GetPDR() + h.attribute.GetMD() * e.FireAC() - e.attribute.GetMDR();
        Assert.InRange(h.Critical(), 0.006f, 0.008f);
        int hits = 0, crits = 0;
        foreach (XAttackData step in hero.weapon.m_attackData)
            BattleTests.Frames(300, () =>
            {
                XAttackData data = step;
                e.currentHP = e.attribute.GetHP();
                enemy.OnHit(ref hero, ref data);
                int drop = (int)(e.attribute.GetHP() - e.currentHP);
                Assert.Contains(drop, new[] { (int)(damage * step.m_hurtPercentage), (int)(damage * 1.5f * step.m_hurtPercentage) });
                hits++;
                crits += drop == (int)(damage * step.m_hurtPercentage) ? 0 : 1;
            });
        Assert.True(damage > 5f);
        Assert.InRange(crits, 1, hits / 50);
    }

    // Skill points are allotted from the pool only as far as it goes; DEX raises the critical chance.
    [Fact]
    public void SkillPointsAreAllottedOnlyWithinThePool()
    {
        Game.LoginWithSavedSlot0(1);
        Play.Do("tap Slot0", "tap CharPlayButton", "wait 4", "tap LobbyPlayButton", "wait 6");
        XUnitAttributeOperator h = Hero.unitAttributeOp;
        h.AllotSkillPoint(SkillPointType.DEX, 2);
        Assert.Equal(1, h.nonAllotSkillPoint);
        Assert.Equal(1, XMain.instance.commonData.currentDataSlot.m_skillPoint.m_DEX);
        float critical = h.Critical();
        h.AllotSkillPoint(SkillPointType.DEX, 1);
        Assert.Equal(0, h.nonAllotSkillPoint);
        Assert.Equal(2, XMain.instance.commonData.currentDataSlot.m_skillPoint.m_DEX);
        Assert.True(h.Critical() > critical);
    }

    // A press during a step is kept and plays the next step when the step opens its combo window; a press after the step has
    // ended starts again at the first step; a skill key starts a new command.
    [Fact]
    public void ComboInputIsQueuedUntilTheWindowAndRestartsAfterTheStep()
    {
        BattleTests.ToFight();
        Play.Do("tap AttackButton", "wait 0.1", "tap AttackButton");
        Assert.Equal("AA", Hero.command);
        Assert.Equal("Stick_2_A", Hero.animaitonController.attackState.anim);
        Play.Do("wait 0.4");
        Assert.Equal("Stick_2_AA", Hero.animaitonController.attackState.anim);
        Play.Do("wait 1.5");
        Assert.Equal(AnimState.NORMAL, Hero.animaitonController.currentState);
        Assert.Equal("", Hero.command);
        Play.Do("tap AttackButton", "wait 1", "tap AttackButton", "wait 0.1");
        Assert.Equal("Stick_2_A", Hero.animaitonController.attackState.anim);
        Play.Do("wait 1", "tap SkillButton");
        Assert.Equal("1", Hero.command);
    }

    // One spawn each m_duration seconds while fewer than m_totalEnemyOnScreen are up; the round is won when every NPC's death
    // has been processed.
    [Fact]
    public void RoundSpawnsUpToItsCapAndIsWonWhenAllItsNpcsAreDead()
    {
        BattleTests.ToHelp();
        XRound round = Rules.m_rounds[0];
        round.m_totalEnemyOnScreen = 1;
        Play.Do("tap HelpCloseButton", "wait 15");
        Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(XAIController)));
        int most = 0;
        List<bool> won = new List<bool>();
        BattleTests.Fight(200f, () => round.WinningCondition() || Hero.unitAttributeOp.currentHP <= 0, () =>
        {
            most = Math.Max(most, UnityEngine.Object.FindObjectsOfType(typeof(XAIController)).Length);
            won.Add(round.WinningCondition() && Rules.m_gameResult.totalKill < 3);
        });
        Assert.Equal(1, most);
        Assert.Equal(3, Rules.m_gameResult.totalKill);
        Assert.True(round.WinningCondition());
        Assert.DoesNotContain(true, won);
        Assert.Contains("EnemyCount: 3/3", Play.Do("screen"));
    }
}
