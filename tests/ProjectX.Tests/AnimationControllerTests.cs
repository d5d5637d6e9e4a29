using UnityEngine;
using Xunit;

public class AnimationControllerTests
{
    [Fact]
    public void AttackClipGoesToAttackAndBackToNormal()
    {
        Play.Start();
        XUnit unit = Units.Npc("Minion");
        Play.Do("wait 0.1");
        Assert.Equal(AnimState.NORMAL, unit.animaitonController.currentState);
        unit.IssueAttackOrder(XAttackType.LIGHT_ATTACK);
        Play.Do("wait 0.4");
        Assert.Equal(AnimState.ATTACK, unit.animaitonController.currentState);
        Assert.True(unit.animaitonController.IsPlaying("Claw_1_A"));
        Play.Do("wait 0.4");
        Assert.Equal(AnimState.NORMAL, unit.animaitonController.currentState);
    }

    [Fact]
    public void DeathClipEndsWithTheEndEventOnce()
    {
        Play.Start();
        XUnit unit = Units.Npc("Minion"), attacker = Units.Npc("Leader");
        int ends = 0;
        unit.animaitonController.deathState.m_theEndEvent += () => ends++;
        XAttackData blow = new XAttackData();
        blow.m_hurtPercentage = 100f;
        Play.Do("wait 0.1");
        Assert.True(unit.OnHit(ref attacker, ref blow));
        Play.Do("wait 1");
        Assert.Equal(AnimState.DEATH, unit.animaitonController.currentState);
        Assert.Equal(0, ends);
        Play.Do("wait 1");
        Assert.Equal(AnimState.DEATH, unit.animaitonController.currentState);
        Assert.Equal(1, ends);
    }
}

// Units made as a round makes them: the NPC info instantiates the unit, equips its skin and weapon.
static class Units
{
    public static XUnit Npc(string info, float z = 0f, string tag = "Untagged")
    {
        XUnit unit = ((GameObject)Resources.Load("Npc/" + info)).GetComponent<XNPCInfo>().InstantiateUnit();
        unit.transform.position = new Vector3(0f, 0f, z);
        unit.tag = tag;
        return unit;
    }
}
