/*
 * Drives the game through Play.Do commands (tap, wait, screen) and then reads or pokes its objects
 * directly to check each behaviour. Battle, Minions and Drop rewrite round 1 and the treasure
 * table of the live rule manager before FightRound plays the round out and collects what dropped.
 * The remaining tests build their objects by hand, often on an inactive GameObject so that fields
 * are set before Unity wakes the components on activation.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// One test for each slip mended in place, through the job that shows it.
public class SlipTests
{
    // From the boot through a new character and the lobby into the battle; its help window is still up.
    static XGameRuleManager Battle()
    {
        // XBattleRoot.instance is read only after the tap and a five-second wait, so the battle
        // has had time to load.
        Game.Lobby();
        Play.Do("tap LobbyPlayButton", "wait 5");
        return XBattleRoot.instance.gameRuleManager;
    }

    // Round 1 with the given number of plain minions (no fixed treasure), one every half second, and drop chance.
    static void Minions(XGameRuleManager rules, int count, int dropChance)
    {
        XRound round = rules.m_rounds[0];
        // Every slot gets the round's first entry, so all count enemies are of that one kind and
        // the rest of the original list is dropped.
        XRound.XNPC minion = round.m_npcs[0];
        round.m_npcs = new XRound.XNPC[count];
        for (int i = 0; i < count; i++)
            round.m_npcs[i] = minion;
        // Letting all count enemies be on screen at once keeps the spawn cap from holding any of
        // them back.
        round.m_totalEnemyOnScreen = count;
        round.m_duration = 0.5f;
        // A percentage: 100 makes every kill roll a treasure, 50 about half of them.
        round.m_giveTreasurePercentage = dropChance;
    }

    static XGameRuleManager.XTreasureData Drop(string treasure, int percentage)
    {
        XGameRuleManager.XTreasureData data = new XGameRuleManager.XTreasureData();
        // Units cloned from this asset get Unity's "(Clone)" suffix, which is the name the tests
        // look for in the drops.
        data.m_treasure = Units.Load<XBaseTreasure>("Treasure/" + treasure);
        data.m_percentage = percentage;
        return data;
    }

    // Closes the help window and plays until the next round starts, felling each enemy with one blow of the
    // player and taking the first buff offered; returns the names of the treasures that dropped.
    static List<string> FightRound(XGameRuleManager rules)
    {
        List<string> drops = new List<string>();
        HashSet<int> seen = new HashSet<int>();
        Play.Do("tap HelpCloseButton");
        // The 300-second cap on Time.time stops the loop if round 2 never shows.
        while (!Play.Do("screen").Contains("Round: Round 2") && Time.time < 300f)
        {
            Play.Do("wait 0.5");
            foreach (GameObject go in GameObject.FindGameObjectsWithTag("Enemy"))
            {
                XUnit enemy = go.GetComponent<XUnit>(), player = rules.player;
                XAttackData blow = new XAttackData();
                blow.m_hurtPercentage = 100f;
                // Enemies already in DEATH are skipped so a dying enemy is not struck again.
                if (enemy.animaitonController.currentState != AnimState.DEATH)
                    enemy.OnHit(ref player, ref blow);
            }
            // A dropped treasure stays under the rule manager across several half-second polls and
            // every copy shares a name, so instance IDs keep each one counted once.
            foreach (XBaseTreasure t in rules.GetComponentsInChildren<XBaseTreasure>())
                if (seen.Add(t.GetInstanceID()))
                    drops.Add(t.name);
            // When a buff choice is on screen the first one is taken so play can go on.
            if (Play.Do("screen").Contains("Buff1Button"))
                Play.Do("tap Buff1Button");
        }
        return drops;
    }

    [Fact]
    public void TreasureBandsFollowTheRunningTotal()
    {
        XGameRuleManager rules = Battle();
        // Six enemies at a 100% drop chance must give six drops.
        Minions(rules, 6, 100);
        // The bands stack by running total: HP covers 0 to 50, MP the empty span 50 to 50, Money
        // 50 to 100, so Money must appear and MP never.
        rules.m_treasures = new[] { Drop("HP", 50), Drop("MP", 0), Drop("Money", 50) };
        List<string> drops = FightRound(rules);
        Assert.Equal(6, drops.Count);
        Assert.Contains("Money(Clone)", drops);
        Assert.DoesNotContain("MP(Clone)", drops);
    }

    [Fact]
    public void TreasureRollIsNotTheDropRoll()
    {
        XGameRuleManager rules = Battle();
        // At a 50% drop chance a drop roll under 50 would, if reused, always land in HP's band 0
        // to 50 and Money would never drop; fewer than 12 drops shows some kills dropped nothing.
        Minions(rules, 12, 50);
        rules.m_treasures = new[] { Drop("HP", 50), Drop("Money", 50) };
        List<string> drops = FightRound(rules);
        Assert.Contains("Money(Clone)", drops);
        Assert.True(drops.Count < 12);
    }

    [Fact]
    public void RoundTimeIsCountedOnce()
    {
        XGameRuleManager rules = Battle();
        float start = Time.time;
        FightRound(rules);
        Assert.True(rules.m_gameResult.totalTime >= 5f);
        // Round time counted more than once would exceed the game time that really passed since
        // start.
        Assert.True(rules.m_gameResult.totalTime <= Time.time - start);
    }

    [Fact]
    public void EnemyInReachAttacksAtOnce()
    {
        Game.Login();
        XAIController prefab = Units.Load<XAIController>("AI/Minion");
        prefab.m_showHPInfo = false; // the HP bars come from the battle HUD, not up at login
        // With the attack chance at 100 the choice to attack does not rest on a random roll.
        prefab.m_issuseAttackPercentage = 100;
        XUnit enemy = Units.Minion(2f);
        // The hero stands at the origin, within reach of the enemy placed at 2.
        Units.Minion(0f, "Player");
        ((XAIController)Object.Instantiate(prefab)).SetTarget(enemy, null);
        // One tenth of a second is enough only if the attack starts at once rather than after the
        // AI's usual delay.
        Play.Do("wait 0.1");
        Assert.Equal(AnimState.ATTACK, enemy.animaitonController.currentState);
    }

    // With no hero on the field (none yet, or dead) an enemy stays where it is.
    [Fact]
    public void EnemyWithNoHeroStays()
    {
        Game.Login();
        XAIController prefab = Units.Load<XAIController>("AI/Minion");
        prefab.m_showHPInfo = false;
        XUnit enemy = Units.Minion(2f);
        ((XAIController)Object.Instantiate(prefab)).SetTarget(enemy, null);
        // Both checks are needed: no error logged while the AI looks for a hero, and the enemy
        // left at its spawn point.
        Assert.DoesNotContain("Error", Play.Do("wait 0.5"));
        Assert.Equal(new Vector3(0f, 0f, 2f), enemy.transform.position);
    }

    [Fact]
    public void SecondPressInTheComboWindowPlaysTheNextStep()
    {
        Game.Login();
        XUnit unit = Units.Make("WuBaJing", "WuBaJingSkin1", "Stick_2");
        Play.Do("wait 0.1");
        unit.IssueAttackOrder(XAttackType.LIGHT_ATTACK);
        // The second press falls 0.4 s after the first, inside the combo window, so it must chain
        // into the next step.
        Play.Do("wait 0.4");
        unit.IssueAttackOrder(XAttackType.LIGHT_ATTACK);
        Play.Do("wait 0.1");
        // Stick_2_AA is the second step of the light-attack chain for the Stick_2 weapon.
        Assert.True(unit.animaitonController.IsPlaying("Stick_2_AA"));
    }

    [Fact]
    public void SkillThatLocksMovementStillSlides()
    {
        Game.Login();
        XAttackData whirlwind = Units.Load<XUnit>("Unit/WuBaJing").m_skills[0].m_attackData;
        // Sliding is turned on in the loaded unit asset before Units.Make builds the unit from it.
        whirlwind.m_sliding = true;
        whirlwind.m_slidingSpeed = 0.1f;
        XUnit unit = Units.Make("WuBaJing", "WuBaJingSkin1", "Stick_2");
        Play.Do("wait 0.1");
        unit.IssueAttackOrder(XAttackType.SKILL_1);
        Play.Do("wait 0.5");
        Assert.Equal(AnimState.ATTACK, unit.animaitonController.currentState);
        // Still attacking yet past 0.5 on z shows the slide moved the unit while the skill locks
        // movement.
        Assert.True(unit.transform.position.z > 0.5f);

        // Taken off its unit while its hits repeat each frame, the skill stops hitting.
        unit.UnEquipSkill(System.Array.Find(unit.GetComponentsInChildren<XSkill>(), s => s.m_attackData.m_tag == "Whirlwind"));
        // Frames after the unequip must log no error from the skill's repeating hits.
        Assert.DoesNotContain("Error", Play.Do("wait 0.3"));
    }

    // The host's lobby shares the login's loader, which already holds the slot character; a panel with a
    // loader of its own shows the first visit.
    [Fact]
    public void CharacterPropertiesLoadTheSlotCharacterBeforeShowingIt()
    {
        Game.Login();
        Play.Do("tap Slot0", "tap CreateCharButton");
        GameObject go = new GameObject("CharProp");
        // Unity runs Awake only once the object is activated, so every field below is filled
        // before the panel wakes.
        go.SetActive(false);
        XCharPropPanelOperator props = go.AddComponent<XCharPropPanelOperator>();
        // A fresh loader holds no character, so the panel must load the slot character itself
        // before showing it.
        props.m_charLoader = new GameObject("Loader").AddComponent<XCharLoader>();
        props.m_Money = Text(go, "Money");
        props.m_attrSTR = Text(go, "STR");
        props.m_attrDEX = Text(go, "DEX");
        props.m_attrCON = Text(go, "CON");
        props.m_skillpoint = Text(go, "Points");
        // An empty array gives the panel no skill buttons to lay out.
        props.skillButtons = new GameObject[0];
        go.SetActive(true);
        props.OnBringIn();
        // The STR text must match the slot's saved STR once OnBringIn has run.
        Assert.Equal(XMain.instance.commonData.currentDataSlot.m_skillPoint.m_STR.ToString(), props.m_attrSTR.Text);
    }

    static SpriteText Text(GameObject parent, string name)
    {
        GameObject go = new GameObject(name, typeof(SpriteText));
        go.transform.parent = parent.transform;
        return go.GetComponent<SpriteText>();
    }

    [Fact]
    public void ReenabledInfoBarFlashesAgain()
    {
        Play.Start("Attribute");
        GameObject go = new GameObject("InfoBar");
        go.SetActive(false);
        XInfoBar info = go.AddComponent<XInfoBar>();
        info.m_MPFlashingColor = Color.red;
        // Each bar is a direct child, and the test finds MpBar among them by name.
        foreach (string name in new[] { "HpBar", "MpBar", "ExpBar" })
            new GameObject(name, typeof(UIProgressBar)).transform.parent = go.transform;
        UIProgressBar mp = go.transform.Find("MpBar").GetComponent<UIProgressBar>();
        go.SetActive(true);
        // A full MP change of 100 of 100 is what sets the MP bar flashing.
        info.ChangeMPCallback(null, 100, 100);
        Assert.True(Flashes(mp));
        go.SetActive(false);
        // Turning the object off and on again must not leave the flash stopped.
        go.SetActive(true);
        info.ChangeMPCallback(null, 100, 100);
        Assert.True(Flashes(mp));
    }

    static bool Flashes(UIProgressBar bar)
    {
        // Six frames is the window for the flash colour to show; the first frame the bar is red
        // ends the check.
        for (int i = 0; i < 6; i++)
        {
            Engine.Step(Host.Frame);
            if (bar.Color == Color.red)
                return true;
        }
        return false;
    }

    [Fact]
    public void ColourBlendsMoveOnFromAnyStartingColour()
    {
        Play.Start("Attribute");
        List<Renderer> tints = new List<Renderer>();
        for (int i = 0; i < 10; i++)
        {
            GameObject go = new GameObject("Glow" + i, typeof(MeshRenderer));
            go.renderer.sharedMaterial = new Material(Shader.Find("Particles/Additive"));
            XColorBlender blender = go.AddComponent<XColorBlender>();
            blender.m_ColorSet = new[] { Color.red, Color.blue };
            blender.m_blendingTime = 0.2f;
            blender.m_intervalTime = 0.2f;
            tints.Add(go.renderer);
        }
        // One frame lets each blender pick and apply its starting colour before it is read.
        Engine.Step(Host.Frame);
        Color[] start = tints.ConvertAll(r => r.sharedMaterial.GetColor("_TintColor")).ToArray();
        // After 0.35 s a blender is either blending or waiting after a 0.2 s blend, so its colour
        // differs from its start whichever of red or blue it began with.
        Play.Do("wait 0.35");
        for (int i = 0; i < tints.Count; i++)
            Assert.NotEqual(start[i], tints[i].sharedMaterial.GetColor("_TintColor"));
    }

    [Fact]
    public void TrailIsEvenUpToItsLastSegment()
    {
        Play.Start("Attribute");
        GameObject blade = new GameObject("Blade");
        XMotionTrail trail = blade.AddComponent<XMotionTrail>();
        trail.m_refEndPoint = new Vector3(0f, 0f, 1f);
        for (int i = 0; i < 8; i++)
        {
            blade.transform.position += new Vector3(0.5f, 0f, 0f);
            Engine.Step(Host.Frame);
        }
        Vector3[] v = blade.transform.Find("Trail").GetComponent<MeshFilter>().mesh.vertices;
        // Each sample is a pair of vertices, the blade point and its end point, so samples is half
        // the vertex count.
        int m = trail.m_MaxSegments, samples = v.Length / 2;
        // Eight positions leave seven gaps, each split into m samples; with m of 4 that is 28
        // samples, each inner one 0.125 lower in x than the one before, as the vertices run from
        // newest to oldest.
        Assert.Equal(7 * m, samples);
        // The end segments repeat their end point; every sample between them is one step apart.
        for (int k = m; k < samples - m; k++)
            Assert.Equal(-0.5f / m, v[2 * k + 2].x - v[2 * k].x, 3);
    }
}
