using UnityEngine;
using Xunit;

public class AnimationControllerTests
{
    [Fact]
    public void DeathClipEndsWithTheEndEventOnce()
    {
        Game.Login();
        XUnit unit = Units.Minion(), attacker = Units.Minion(3f);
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

// Units made as a round makes them: an NPC info instantiates the unit and equips its skin and weapon. They are
// made after Game.Login, since the login scene's load would destroy them.
static class Units
{
    public static T Load<T>(string path) where T : Component
    {
        return ((GameObject)Resources.Load(path)).GetComponent<T>();
    }

    public static XUnit Make(string unit, string skin, string weapon, float z = 0f, string tag = "Untagged")
    {
        XNPCInfo info = new GameObject("Info").AddComponent<XNPCInfo>();
        info.m_unit = Load<XUnit>("Unit/" + unit);
        info.m_skin = Load<XSkin>("UnitSkin/" + skin);
        info.m_weapon = Load<XWeapon>("Weapon/" + weapon);
        XUnit made = info.InstantiateUnit();
        made.transform.position = new Vector3(0f, 0f, z);
        made.tag = tag;
        return made;
    }

    public static XUnit Minion(float z = 0f, string tag = "Untagged")
    {
        return Make("Minion", "ChinaFishSkin1_1", "Claw_1", z, tag);
    }
}
