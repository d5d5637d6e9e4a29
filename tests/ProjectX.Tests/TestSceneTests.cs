/*
 * Starts each test scene through Play.Start, drives it with key, axis and wait commands, and
 * checks the text the scene writes to the console and the "screen" dump. Some tests also look
 * objects up by name to check their positions, texture offsets or active state.
 */
using UnityEngine;
using Xunit;

public class TestSceneTests
{
    [Fact]
    public void AttributeSceneShowsTheChainAndTheEvents()
    {
        Play.Start("Attribute");
        string equipped = Play.Do("wait 0.1", "screen");
        Assert.Contains("HP: 80", equipped);
        Assert.Contains("NORMAL", equipped);
        // F2 lowers HP to 30 and F1 brings it back to the equipped 80.
        Assert.Contains("HP: 30", Play.Do("key F2", "screen"));
        Assert.Contains("HP: 80", Play.Do("key F1", "screen"));
        // F3 and F4 together empty HP and MP and must end in death.
        string hurt = Play.Do("key F3", "key F4", "screen");
        Assert.Contains("Current HP: 0", hurt);
        Assert.Contains("Current MP: 0", hurt);
        Assert.Contains("IS DEAD!!", hurt);
    }

    [Fact]
    public void CCSceneTintsTheParticlesAndHitsTheWall()
    {
        Play.Start("CC");
        // No tint line shows until A is pressed.
        Assert.DoesNotContain("_TintColor", Play.Do("screen"));
        string tinted = Play.Do("key A", "screen");
        Assert.DoesNotContain("PS is null", tinted);
        Assert.Contains("object Particles at (0, 0, 0) _TintColor RGBA(1.000, 0.000, 0.000, 1.000)", tinted);
        // A full stick on x for one second carries Char into the wall, where it stops at x 2.
        string moved = Play.Do("axis 1 0", "wait 1", "screen");
        Assert.Contains("Char::OnControllerColliderHit Wall", moved);
        Assert.Contains("object Char at (2, 0, 0)", moved);
    }

    [Fact]
    public void CollisionSceneReportsOnlyAColliderOnThePath()
    {
        Play.Start("Collision");
        string hits = Play.Do("wait 0.1");
        Assert.Contains("HIT HIT HIT!!!Box", hits);
        Assert.DoesNotContain("Ball", hits);
        GameObject.Find("Box").SetActive(false);
        // With Box inactive nothing lies on the path, so no hit at all is reported.
        Assert.DoesNotContain("HIT", Play.Do("wait 0.1"));
    }

    [Fact]
    public void FacialSceneMovesTheTextureToTheCell()
    {
        Play.Start("Facial");
        Material face = GameObject.Find("MonkeyFace").renderer.material;
        Play.Do("key F2", "wait 0.1");
        Assert.Equal(new Vector2(0.0f, 0.0f), face.GetTextureOffset("_MainTex"));
        Play.Do("key F3", "wait 0.1");
        Assert.Equal(new Vector2(0.5f, 0.0f), face.GetTextureOffset("_MainTex"));
        Play.Do("key F1");
        bool blinked = false;
        // Blinking is polled for up to 60 steps of 0.1 s; the row stays at 0.5 throughout while
        // the column must reach 0.5 at some step.
        for (int i = 0; i < 60 && !blinked; i++)
        {
            Play.Do("wait 0.1");
            Assert.Equal(0.5f, face.GetTextureOffset("_MainTex").y);
            blinked = face.GetTextureOffset("_MainTex").x == 0.5f;
        }
        Assert.True(blinked);
    }

    [Fact]
    public void PhysicsSceneFollowsTheTargetWithinItsLimits()
    {
        Play.Start("Physics");
        Assert.Contains("object EventTestbed at (0, 0, 0) playing A2", Play.Do("key F1", "screen"));
        Assert.Contains("EventTestbed", Play.Do("wait 0.5"));
        Play.Do("axis 1 1", "wait 1");
        Transform target = GameObject.Find("Target").transform;
        Transform pivot = GameObject.Find("CameraPivot").transform;
        // Past 5 on both axes the pivot still follows x exactly but stops at 5 on z.
        Assert.True(target.position.x > 5.0f && target.position.z > 5.0f);
        Assert.Equal(target.position.x, pivot.position.x, 3);
        Assert.True(pivot.position.z <= 5.0f);
        Transform cam = pivot.Find("Camera");
        // The camera keeps a fixed offset above and behind the pivot.
        Assert.Equal(pivot.position.y + 141.42f, cam.position.y, 1);
        Assert.Equal(pivot.position.z - 141.42f, cam.position.z, 1);

        // Half the stick, half the speed.
        float x = target.position.x;
        Play.Do("axis 0.5 0", "wait 1");
        // Half the stick for one second moves about 5, half the full-stick speed of about 10 per
        // second.
        Assert.InRange(target.position.x - x, 4.5f, 5.5f);
    }
}
