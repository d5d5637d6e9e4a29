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

    // An effect that played on a unit goes back to the pool and comes out alive, where it is asked for, after that unit is gone.
    [Fact]
    public void PooledEffectOutlivesTheUnitItPlayedOn()
    {
        Game.Login();
        XUnit unit = Units.Minion();
        Play.Do("wait 0.1");
        XSFX hit = XMain.instance.sfxManager.Create("Hit", unit, XAttachedRefPoint.Body, 1f);
        Play.Do("wait 0.5");
        XMain.instance.sfxManager.Delete(hit);
        Play.Do("wait 0.5");
        Object.Destroy(unit.gameObject);
        Play.Do("wait 0.1");
        XSFX again = XMain.instance.sfxManager.Create("Hit", new Vector3(5f, 0f, 0f), 1f);
        Assert.True(again == hit);
        Play.Do("wait 0.1");
        Assert.True(again.gameObject.active);
        Assert.Equal(new Vector3(5f, 0f, 0f), again.transform.position);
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
