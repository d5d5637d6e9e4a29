/*
 * These tests equip buffs built by XMain's buffManager onto a minion and read its attributes back.
 * Equipped buffs of one kind are listed under their "Name(Clone)" key in buffMap. That list keeps
 * its key after it empties.
 */
using UnityEngine;
using Xunit;

public class BuffTests
{
    static bool Equip(XUnit unit, string buff)
    {
        // Returns whether EquipBuff accepted the new buff instance. A refused buff changes no
        // attribute.
        return unit.EquipBuff(XMain.instance.buffManager.Create(buff));
    }

    [Fact]
    public void SameBuffsStackUpToTheirLimit()
    {
        Game.Login();
        XUnit unit = Units.Minion();
        float spo = unit.unitAttributeOp.attribute.GetSPO(), hp = unit.unitAttributeOp.attribute.GetHP();
        Assert.True(Equip(unit, "Swift"));
        Assert.True(Equip(unit, "Swift"));
        // The third Swift is refused, so the stack limit is two. Two stacks add 60 SPO in all.
        Assert.False(Equip(unit, "Swift"));
        Assert.Equal(2, unit.buffMap["Swift(Clone)"].Count);
        Assert.Equal(spo + 60f, unit.unitAttributeOp.attribute.GetSPO());
        for (int i = 0; i < 3; i++)
            Assert.True(Equip(unit, "Vigor"));
        // Three Vigor stacks add 150 HP, which is 50 each, as the duration test confirms for one
        // stack.
        Assert.Equal(hp + 150f, unit.unitAttributeOp.attribute.GetHP());
    }

    [Fact]
    public void HigherLevelReplacesTheBuffItExcludesAndRefusesIt()
    {
        Game.Login();
        XUnit unit = Units.Minion();
        float pd = unit.unitAttributeOp.attribute.GetPD();
        Assert.True(Equip(unit, "PowerUp_1"));
        float pd1 = unit.unitAttributeOp.attribute.GetPD();
        Assert.True(pd1 > pd);
        Assert.True(Equip(unit, "PowerUp_2"));
        // The higher level empties the lower level's list and keeps its key.
        Assert.Empty(unit.buffMap["PowerUp_1(Clone)"]);
        Assert.True(unit.unitAttributeOp.attribute.GetPD() > pd1);
        float pd2 = unit.unitAttributeOp.attribute.GetPD();
        // Once the higher level is on, the lower one is refused and PD stays the same.
        Assert.False(Equip(unit, "PowerUp_1"));
        Assert.Equal(pd2, unit.unitAttributeOp.attribute.GetPD());
    }

    [Fact]
    public void BuffWithADurationLeavesWhenItsTimeIsUp()
    {
        Game.Login();
        XUnit unit = Units.Minion();
        float hp = unit.unitAttributeOp.attribute.GetHP();
        // The duration is set on the loaded Vigor asset before Create, so the new instance gets
        // the one-second value.
        Units.Load<XBuff>("Buff/Vigor").m_durationTime = 1f;
        XBuff vigor = XMain.instance.buffManager.Create("Vigor");
        Assert.True(unit.EquipBuff(vigor));
        Play.Do("wait 0.5");
        Assert.Equal(hp + 50f, unit.unitAttributeOp.attribute.GetHP());
        Play.Do("wait 0.7");
        // At 1.2 s, past the one-second duration, the +50 is gone and the list is empty.
        Assert.Equal(hp, unit.unitAttributeOp.attribute.GetHP());
        Assert.Empty(unit.buffMap["Vigor(Clone)"]);
        // Unity's overloaded == makes a destroyed object compare equal to null.
        Assert.True(vigor == null);
    }
}
