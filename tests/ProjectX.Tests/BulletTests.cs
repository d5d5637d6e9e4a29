/*
 * Two bullet prefabs are registered as factories. The first attack of the loaded Claw_1 weapon is
 * given the gun emitter. One minion then attacks another standing 6 units away. The bullet's
 * travel time separates the attack from the hit.
 */
using UnityEngine;
using Xunit;

public class BulletTests
{
    // A claw whose swing also shoots a bullet from an emitter, as its inspector would set it.
    [Fact]
    public void BulletHitReachesOnHitAndLowersHP()
    {
        Game.Login();
        Engine.RegisterPrefab("Bullet/Shot", () =>
        {
            XBullet shot = new GameObject("Shot").AddComponent<XBullet>();
            // The shot carries the BuffAura effect, whose "BuffAura_Death" entry appears on the
            // screen at the hit.
            shot.m_sfx = Units.Load<XSFX>("Sfx/BuffAura");
            return shot.gameObject;
        });
        Engine.RegisterPrefab("Bullet/Gun", () =>
        {
            XBulletEmitter gun = new GameObject("Gun").AddComponent<XBulletEmitter>();
            // Loading "Bullet/Shot" here uses the factory registered just above, so the two
            // registrations must both exist before the gun is loaded.
            gun.m_bullet = Units.Load<XBullet>("Bullet/Shot");
            return gun.gameObject;
        });
        // The change is made before the minions spawn, so the shooter's claw attack fires the gun.
        Units.Load<XWeapon>("Weapon/Claw_1").m_attackData[0].m_bulletEmitter = Units.Load<XBulletEmitter>("Bullet/Gun");
        XUnit shooter = Units.Minion(0f, "Player"), target = Units.Minion(6f, "Enemy");
        Play.Do("wait 0.1");
        float hp = target.unitAttributeOp.currentHP;
        shooter.IssueAttackOrder(XAttackType.LIGHT_ATTACK);
        Play.Do("wait 0.4");
        // At 0.4 s the bullet is still in flight, so HP has not changed yet.
        Assert.Equal(hp, target.unitAttributeOp.currentHP);
        Assert.NotNull(GameObject.Find("Shot(Clone)"));
        Assert.DoesNotContain("BuffAura_Death", Play.Do("screen"));
        string hit = Play.Do("wait 0.4", "screen");
        Assert.True(target.unitAttributeOp.currentHP < hp);
        Assert.Contains("BuffAura_Death", hit);
        Assert.Equal(AnimState.HIT, target.animaitonController.currentState);
        // By 0.8 s the hit has lowered HP and put the target in HIT, and the bullet has been
        // removed.
        Assert.Null(GameObject.Find("Shot(Clone)"));
        string later = Play.Do("wait 0.5", "screen");
        Assert.Equal(AnimState.NORMAL, target.animaitonController.currentState);
        // Half a second later, the target is back to NORMAL and no BuffAura entry is left.
        Assert.DoesNotContain("BuffAura", later);
    }
}
