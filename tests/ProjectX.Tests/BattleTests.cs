/*
 * Plays the game through the Play host with text commands ("wait", "tap", "drag", "axis", "key",
 * "screen") and checks the game's singletons and the text dump that "screen" returns. Most tests
 * boot afresh through ToHelp or ToFight. ToFight adds the help close and the round-start wait to
 * ToHelp. The rest restart from saved PlayerPrefs or from the login screen. Frames and Until step
 * the game in 0.0333 s waits, about 30 per second. Fight builds on them to steer the hero and
 * attack in rounds of three taps. The static properties resolve their objects again on every read,
 * so nothing is held across scene loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The battle's jobs, played through the host from a new character in slot 0.
public class BattleTests
{
    /// <summary>
    /// Each read walks the chain again. Once the battle is left, XBattleRoot.instance is null
    /// (AssertResultsThenLeave checks this), so Rules and Hero then throw while Hud and Slot still
    /// resolve.
    /// </summary>
    static XHUD Hud { get { return XMain.instance.ui.mainPanelOperator.battlePanelOperator.hud; } }
    static XGameRuleManager Rules { get { return XBattleRoot.instance.gameRuleManager; } }
    static XUnit Hero { get { return Rules.player; } }
    static XDataSlot Slot { get { return XMain.instance.commonData.currentDataSlot; } }

    static XUnit[] Enemies
    {
        // Scans every live XUnit on each call, and Fight's callbacks call it once a frame. With no
        // enemies it gives an empty array, so callers use Length, Any or FirstOrDefault.
        get { return Object.FindObjectsOfType(typeof(XUnit)).Cast<XUnit>().Where(u => u.tag == "Enemy").ToArray(); }
    }

    /// <summary>
    /// Horizontal distance only: with the hero at (0,0,0) and a unit at (3,2,4), Flat drops the 2
    /// and the result is 5.
    /// </summary>
    static float Dist(Component c) { return Flat(c.transform.position - Hero.transform.position).magnitude; }

    static Vector3 Flat(Vector3 v) { return new Vector3(v.x, 0f, v.z); }

    // Boot (with setup, e.g. of a prefab, before the battle loads), new character, first stage: the help window is up.
    internal static void ToHelp(string device = null, Action setup = null)
    {
        Play.Start();
        // A null device keeps the current model. "R800" switches to the slide-out pad, with no
        // on-screen attack button.
        Engine.DeviceModel = device ?? Engine.DeviceModel;
        // Runs after Play.Start and before the waits that load the battle. That lets a caller edit
        // a prefab such as AI/Minion, which the round then spawns from.
        setup?.Invoke();
        // CreateCharButton makes a new character in slot 0. The fixed waits of 6 and 4 seconds
        // cover the scene loads.
        Play.Do("wait 6", "tap Slot0", "tap CreateCharButton", "tap CharPlayButton", "wait 4", "tap LobbyPlayButton", "wait 6");
    }

    // Round 1 running after its messages.
    internal static void ToFight(string device = null, Action setup = null)
    {
        ToHelp(device, setup);
        // The 5 s covers the Round1, Ready and Fight panels, which the loading test sees within
        // 150 frames.
        Play.Do("tap HelpCloseButton", "wait 5");
    }

    // Runs frames one by one, calling check after each.
    internal static void Frames(int n, Action check)
    {
        // n frames last about n/30 seconds: 300 is about 10 s. A null check only advances time, as
        // in Frames(600, null).
        for (int i = 0; i < n; i++)
        {
            Play.Do("wait 0.0333");
            check?.Invoke();
        }
    }

    // Runs frames until the condition holds (at most n).
    internal static bool Until(int n, Func<bool> done)
    {
        for (int i = 0; i < n; i++)
        {
            Play.Do("wait 0.0333");
            // Tested after each wait, so a condition first met on the last frame still gives true.
            // Callers wrap the result in Assert.True, because this returns false rather than
            // throwing.
            if (done())
                return true;
        }
        return false;
    }

    // Steers with the pad to a treasure or the nearest enemy, then attacks with a three-step combo, until done.
    internal static void Fight(float seconds, Func<bool> done, Action each = null)
    {
        // t is a budget counted in passes, not clock time. Each pass adds 1.2 whatever the drag
        // lasted, so 120 allows 100 passes. done is checked only between passes, so a started pass
        // runs its three taps to the end.
        for (float t = 0f; t < seconds && !done(); t += 1.2f)
        {
            // The nearest treasure wins over any enemy. The ?? falls back to the nearest enemy,
            // and goal is null when neither exists.
            Component goal = (Component)Object.FindObjectsOfType(typeof(XBaseTreasure)).Cast<XBaseTreasure>().OrderBy(Dist).FirstOrDefault()
                ?? Enemies.OrderBy(Dist).FirstOrDefault();
            // The hero is only steered from NORMAL, and otherwise the pass just attacks. With no
            // goal it also just attacks.
            if (goal != null && Hero.animaitonController.currentState == AnimState.NORMAL)
            {
                // Pad units are fixed at 40 whatever the distance. A goal straight to the right
                // gives "drag DirectionPad 40 0", and a goal ahead gives "0 40".
                Vector3 d = Flat(goal.transform.position - Hero.transform.position).normalized * 40f;
                // A treasure 3 m away gets a 0.5 s drag to run onto it. An enemy beyond 2.5 m gets
                // a 0.2 s nudge, and a closer one gets 0.05 s, about enough to turn toward it.
                float time = goal is XBaseTreasure ? Dist(goal) / 6f : Dist(goal) > 2.5f ? 0.2f : 0.05f;
                // Invariant formatting keeps '.' as the decimal point in every culture.
                Play.Do(FormattableString.Invariant($"drag DirectionPad {d.x} {d.z} {time}"));
            }
            for (int i = 0; i < 3; i++)
            {
                Play.Do("tap AttackButton");
                // 9, 9 and 12 frames (about 0.3, 0.3 and 0.4 s) keep each tap within the combo, so
                // the steps play A, AA, AAA as AttackPlaysTheComboAndSkillsPayTheirMp expects.
                // each runs after every frame.
                Frames(i < 2 ? 9 : 12, each);
            }
        }
    }

    /// <summary>
    /// The fallback stop for the Fight loops, so a lost fight ends early and the asserts that
    /// follow report it.
    /// </summary>
    static bool Dead { get { return Hero.unitAttributeOp.currentHP <= 0f; } }

    [Fact]
    public void LoadingBarFollowsThenHelpPagesThenRoundOneReadyFightWithSounds()
    {
        Game.LoginWithSavedSlot0(0);
        PlayerPrefs.SetInt("STR0", 4);
        Play.Restart();
        Play.Do("wait 6", "tap Slot0", "tap CharPlayButton", "wait 4", "tap LobbyPlayButton");
        List<float> bar = new List<float>();
        // 40 frames (about 1.3 s) sample the loading bar while the battle scene loads.
        Frames(40, () => bar.Add(XMain.instance.ui.mainPanelOperator.loadingPanelOperator.loadingBar.Value));
        Assert.Contains(bar, v => v > 0f && v < 1f);
        // Each sample must be at least the one before it, less 0.001 for float jitter. The bar
        // never goes back.
        Assert.True(bar.Zip(bar.Skip(1), (a, b) => b >= a - 0.001f).All(up => up));
        Assert.Equal(1f, bar.Last(), 3);

        string help = Play.Do("wait 6", "screen");
        Assert.Contains("HelpPage1", help);
        Assert.Contains("text HP: 70/70", help);
        Assert.NotNull(Hero.skin);
        Assert.Equal(Element.FIRE, Hero.weapon.m_element);
        Assert.Equal(4, Hero.unitAttributeOp.unitAttribute.m_skillPoint.m_STR);
        Assert.Contains("text PageNum: .  2  .", Play.Do("tap HelpNextButton", "screen"));
        Assert.Contains("HelpPage1", Play.Do("tap HelpBackButton", "screen"));

        List<string> seen = new List<string>();
        Play.Do("tap HelpCloseButton");
        // 150 frames, about 5 s, collect each distinct panel or sound line in the order it first
        // appears.
        Frames(150, () =>
        {
            foreach (string line in Play.Do("screen").Split('\n').Select(l => l.Trim()))
                if ((line == "Round1Panel" || line == "ReadyPanel" || line == "FightPanel" || line.StartsWith("sounds")) && !seen.Contains(line))
                    seen.Add(line);
        });
        // Only the panel lines are compared, and they must appear in exactly this order. The
        // message lists everything seen.
        Assert.True(new[] { "Round1Panel", "ReadyPanel", "FightPanel" }.SequenceEqual(seen.Where(s => s.EndsWith("Panel"))), string.Join("|", seen));
        Assert.Contains(seen, s => s.Contains("Ready,"));
        Assert.Contains(seen, s => s.Contains("Fight,"));
        Assert.Contains("unit Minion(Clone)", Play.Do("wait 2", "screen"));
        Assert.Contains("EnemyCount: 0/3", Play.Do("screen"));
    }

    [Fact]
    public void PadDragSteersTheHeroAndTheCameraFollowsWithinItsRange()
    {
        ToFight();
        // The pad's world position is turned into screen pixels through the UI camera, so its x
        // can be checked against the screen width.
        Vector3 pad = XMain.instance.ui.uiCamera.WorldToScreenPoint(GameObject.Find("DirectionPad").transform.position);
        Assert.InRange(pad.x, 0f, Screen.width * 0.45f);
        string moved = Play.Do("drag DirectionPad 60 0 1", "screen");
        Assert.InRange(Hero.transform.position.x, 4f, 8f);
        // The dump rounds positions: a hero at x 5.6 is printed as "(6, 0, 0)". The camera line
        // shows it keeping an offset of (0, 10, -10) from the hero.
        Assert.Contains("unit 8000001(Clone) at (" + Mathf.RoundToInt(Hero.transform.position.x) + ", 0, 0)", moved);
        Assert.Contains("camera at (" + Mathf.RoundToInt(Hero.transform.position.x) + ", 10, -10)", moved);
        Play.Do("drag DirectionPad 0 60 3");
        XCameraRange range = XBattleRoot.instance.GetComponentInChildren<XCameraRange>();
        // A 3 s drag up carries the hero more than 2 m past the range's upper limit. The limit's y
        // component bounds world z.
        Assert.True(Hero.transform.position.z > range.m_cameraLimitedRangeMax.y + 2f);
        // The camera stops within 1 m below that limit, while the hero goes on past it.
        Assert.InRange(XBattleRoot.instance.director.m_camera.transform.position.z, range.m_cameraLimitedRangeMax.y - 1f, range.m_cameraLimitedRangeMax.y);

        // A finger that slides onto the pad's side already moving steers from where it came in.
        XDirectionPadEX dirPad = (XDirectionPadEX)Object.FindObjectOfType(typeof(XDirectionPadEX));
        Engine.SetTouches(new[] { new Touch { position = new Vector2(pad.x + 50f, pad.y + 40f), phase = TouchPhase.Moved } });
        Play.Do("wait 0.0333");
        // The two touches differ by 30 in x and 0 in y, so the pad's direction becomes (30, 0, 0),
        // measured from the first touch and not from the pad's centre.
        Engine.SetTouches(new[] { new Touch { position = new Vector2(pad.x + 80f, pad.y + 40f), phase = TouchPhase.Moved } });
        Play.Do("wait 0.0333");
        // Clears the injected touches, so later frames see no finger.
        Engine.SetTouches(null);
        Assert.Equal(new Vector3(30f, 0f, 0f), dirPad.movingDir);
    }

    // The battle music loops on; with its clip taken out of the list the loop plays nothing, and it plays the clip again once
    // it is back.
    [Fact]
    public void BattleMusicLoopGoesOnWhenItsClipIsTakenOutAndBack()
    {
        ToFight();
        XAudio music = XBattleRoot.instance.xAudio;
        // The clip is held here so that it can be added back after RemoveAudioClip drops it by
        // name.
        AudioClip bgm = music.m_audioClips[0];
        music.RemoveAudioClip(bgm.name);
        // Stop and then Play restart the loop with the clip gone. Output without any "Error" shows
        // the empty list is handled.
        music.Stop();
        music.Play();
        string output = Play.Do("wait 2", "screen");
        Assert.DoesNotContain("Error", output);
        Assert.DoesNotContain("BattleBGM", output);
        music.AddAudioClip(bgm);
        Assert.Contains("BattleBGM", Play.Do("wait 2", "screen"));
    }

    // The HP-bar setting hides the enemies' bars and shows them again.
    [Fact]
    public void HpBarSettingHidesTheEnemyBarsAndShowsThemAgain()
    {
        ToFight();
        // An enemy must be up, or there would be no AI controller and bar to read.
        Assert.True(Until(300, () => Enemies.Length > 0));
        XProgressBar bar = ((XAIController)Object.FindObjectOfType(typeof(XAIController))).progressBar;
        XMain.instance.m_setting.m_showHPProgress = false;
        // The setting takes effect on the frames that follow, so a short wait comes before each
        // check.
        Play.Do("wait 0.1");
        Assert.True(bar.GetComponent<UIProgressBar>().IsHidden());
        XMain.instance.m_setting.m_showHPProgress = true;
        Play.Do("wait 0.1");
        Assert.True(bar.gameObject.active);
        Assert.False(bar.GetComponent<UIProgressBar>().IsHidden());
    }

    [Fact]
    public void SlideOutPadDeviceReadsTheAxesAndKeys()
    {
        ToFight("R800");
        Assert.DoesNotContain("AttackButton", Play.Do("screen"));
        // Holding the vertical axis at -1 for 1 s moves the hero 4 to 8 m toward -z. Resetting to
        // 0 stops it.
        Play.Do("axis 0 -1", "wait 1", "axis 0 0");
        Assert.InRange(Hero.transform.position.z, -8f, -4f);
        Play.Do("key JoystickButton1");
        Assert.Equal("Stick_2_A", Hero.animaitonController.attackState.anim);
        Assert.Contains("PauseWindow", Play.Do("wait 1", "key Return", "screen"));
        // Return pauses just like PauseButton, with timeScale 0.
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void AttackPlaysTheComboAndSkillsPayTheirMp()
    {
        ToFight();
        List<string> steps = new List<string>();
        for (int i = 0; i < 3; i++)
        {
            Play.Do("tap AttackButton");
            // The last step gets 30 frames so AAA is seen in full. Only anim names that are new
            // and in ATTACK state are recorded.
            Frames(i < 2 ? 9 : 30, () =>
            {
                if (Hero.animaitonController.currentState == AnimState.ATTACK && !steps.Contains(Hero.animaitonController.attackState.anim))
                    steps.Add(Hero.animaitonController.attackState.anim);
            });
        }
        Assert.Equal(new[] { "Stick_2_A", "Stick_2_AA", "Stick_2_AAA" }, steps);

        float mp = Hero.unitAttributeOp.currentMP;
        Assert.Contains("ATTACK Whirlwind", Play.Do("tap SkillButton", "screen"));
        // Whirlwind costs exactly 30 MP.
        Assert.Equal(mp - 30f, Hero.unitAttributeOp.currentMP);
        // 200 s of walking gives MP time to refill completely, and then the skill button flashes.
        Play.Do("drag DirectionPad 0 60 200");
        Assert.Equal(1f, Hero.unitAttributeOp.currentMPScale);
        Assert.True(Hud.virtualGamePad.m_skillBut.flashing);
        // At full MP the skill key plays Blaze instead, and it spends all the MP.
        Assert.Contains("ATTACK Blaze", Play.Do("wait 1", "tap SkillButton", "screen"));
        Assert.Equal(0f, Hero.unitAttributeOp.currentMP);
        Assert.Equal(2, Rules.m_gameResult.totalUsedSkill);
    }

    // A skill dims the light while it plays; a hero that is no longer the one controlled dims nothing.
    [Fact]
    public void SkillDimsTheLightOnlyForTheControlledHero()
    {
        ToFight();
        Play.Do("tap SkillButton", "wait 0.3");
        // During the skill, the ambient red drops to 0.5, and it is back to 1 after 1.5 s more.
        Assert.Equal(0.5f, RenderSettings.ambientLight.r, 3);
        Play.Do("wait 1.5");
        Assert.Equal(1f, RenderSettings.ambientLight.r, 3);
        XUnit old = Hero;
        // Control passes to a newly made unit, so the old hero is still alive but no longer
        // controlled.
        XBattleRoot.instance.playerController.target = Units.Make("WuBaJing", "WuBaJingSkin1", "Stick_2");
        // The old hero gets enough MP that the skill order is accepted (it returns true). The
        // light must still stay at 1.
        old.unitAttributeOp.currentMP = 100f;
        Play.Do("wait 0.1");
        Assert.True(old.IssueAttackOrder(XAttackType.SKILL_1));
        Play.Do("wait 0.3");
        Assert.Equal(1f, RenderSettings.ambientLight.r, 3);
    }

    [Fact]
    public void HitsLowerHpBarsAndAddScoreComboKnockBackShakeAndFreeze()
    {
        ToFight();
        bool knockBack = false, shake = false, freeze = false;
        int combo = 0;
        XCamera pivot = XBattleRoot.instance.director.m_camera;
        Transform cam = Camera.main.transform;
        // Fights until all four effects have been seen or the 60 s budget runs out. The asserts
        // below report which effect was missing.
        Fight(60f, () => knockBack && shake && freeze && combo >= 3, () =>
        {
            knockBack |= Enemies.Any(e => e.animaitonController.currentState == AnimState.HIT && e.animaitonController.hitState.anim == BaseAnims.hit_back);
            // A frame counts as a shake when the camera is more than 0.2 m from the pivot position
            // offset by m_cameraDistance along the camera's forward axis.
            shake |= (cam.position - pivot.transform.position - cam.forward * pivot.m_cameraDistance).magnitude > 0.2f;
            // A hit freeze shows as timeScale 0 on a sampled frame.
            freeze |= Time.timeScale == 0f;
            combo = Math.Max(combo, Hud.comboCount);
        });
        Assert.True(knockBack && shake && freeze);
        // Picks a controller whose target has lost HP, then checks that the controller's bar shows
        // that HP fraction to 2 decimals.
        XAIController hurt = Object.FindObjectsOfType(typeof(XAIController)).Cast<XAIController>().First(a => a.target.unitAttributeOp.currentHPScale < 1f);
        Assert.Equal(hurt.target.unitAttributeOp.currentHPScale, hurt.progressBar.GetComponent<UIProgressBar>().Value, 2);
        string screen = Play.Do("screen");
        // The score is padded to nine digits: 1234 is shown as "000001234".
        Assert.Contains("text Score: " + Hud.score.ToString("000000000"), screen);
        Assert.True(Hud.score > 0);
        Assert.Contains("text HP: " + (int)Hero.unitAttributeOp.currentHP + "/70", screen);
        Assert.Equal(Hero.unitAttributeOp.currentHPScale, Hud.infoBar.hpBarProgress, 2);
        Assert.True(combo >= 3);
        // The combo text is there only while the combo is still running when the screen is dumped.
        if (Hud.comboCount > 0)
            Assert.Contains("text Combo: " + Hud.comboCount + " Combo", screen);
        // After 4 s the combo has lapsed, so its panel is gone, but the best combo stays recorded.
        Play.Do("wait 4");
        Assert.True(Rules.m_gameResult.maxCombos >= 3);
        Assert.DoesNotContain("ComboPanel", Play.Do("screen"));
    }

    [Fact]
    public void EnemiesChaseSlowDownInTheirBandAttackAndFlee()
    {
        ToFight();
        XUnit first = null;
        float far = 0f, near = 0f, closest = 99f;
        bool attacked = false;
        Vector3 last = Vector3.zero;
        // 240 frames, about 8 s, follow the first enemy to appear.
        Frames(240, () =>
        {
            first = first ?? Enemies.FirstOrDefault();
            if (first == null) return;
            float step = Flat(first.transform.position - last).magnitude, d = Dist(first);
            // last starts at zero, so the first sample has no step yet. Steps taken while
            // attacking or hit are ignored.
            if (last != Vector3.zero && first.animaitonController.currentState == AnimState.NORMAL)
            {
                // far is the largest step per frame beyond 10 m. near is the largest inside the 3
                // to 4.5 m band. The assert below needs near to be under 0.8 of far.
                if (d > 10f) far = Math.Max(far, step);
                else if (d > 3f && d < 4.5f) near = Math.Max(near, step);
            }
            last = first.transform.position;
            closest = Math.Min(closest, d);
            attacked |= Enemies.Any(e => e.animaitonController.currentState == AnimState.ATTACK);
        });
        Assert.True(closest < 3f && near > 0f && near < far * 0.8f && attacked, closest + " " + near + " " + far + " " + attacked);
        Assert.True(Hero.unitAttributeOp.currentHPScale < 1f);

        // A second boot, whose setup changes the fear fields on the Minion AI prefab before the
        // battle spawns enemies from it.
        ToFight(null, () =>
        {
            XAIController afraid = ((GameObject)Resources.Load("AI/Minion")).GetComponent<XAIController>();
            afraid.m_fearHPCondition = 2f;
            afraid.m_toFearPercentage = 100;
        });
        bool fled = false;
        Dictionary<XUnit, float> before = new Dictionary<XUnit, float>();
        Frames(300, () =>
        {
            foreach (XUnit e in Enemies)
            {
                // Counts as fleeing when an enemy within 3 m gets more than 0.01 m further away in
                // one frame, with both it and the hero in NORMAL. That rules out knock-back and
                // the hero's own moves.
                fled |= before.ContainsKey(e) && Dist(e) > before[e] + 0.01f && Dist(e) < 3f && e.animaitonController.currentState == AnimState.NORMAL
                    && Hero.animaitonController.currentState == AnimState.NORMAL;
                // The distance is updated every frame, so growth is measured frame to frame.
                before[e] = Dist(e);
            }
        });
        Assert.True(fled);
    }

    // A kill gives the enemy's EXP times the hero's EXB (a minion: 60); 100 reaches level 2 with one skill point, and the bar
    // shows the progress within the level (120 of 100..300: 0.1).
    [Fact]
    public void KillsGiveExpLevelUpWithItsEffectAndSkillPointsAndDropTreasures()
    {
        ToFight();
        bool levelUpSfx = false, dropped = false;
        List<int> exp = new List<int>();
        float bar = -1f;
        Fight(60f, () => Slot.m_level > 1 && dropped, () =>
        {
            levelUpSfx |= Play.Do("screen").Contains("LevelUp_");
            dropped |= Object.FindObjectOfType(typeof(XBaseTreasure)) != null;
            // Records each new EXP total. The totals build up: 60 after the first minion and 120
            // after the second.
            if (Slot.m_exp != (exp.Count == 0 ? 0 : exp.Last()))
                exp.Add(Slot.m_exp);
            // The bar is read once, on the frame the second total is recorded.
            if (exp.Count == 2 && bar < 0f)
                bar = Hud.infoBar.expBarProgress;
        });
        Assert.True(Rules.m_gameResult.totalKill >= 2);
        Assert.Equal(new[] { 60, 120 }, exp.Take(2));
        Assert.Equal(0.1f, bar, 3);
        Assert.Equal(2, Slot.m_level);
        Assert.Equal(1, Slot.m_nonAllotSkillPoint);
        Assert.True(levelUpSfx, "level-up effect");
        Assert.True(dropped, "treasure");
        Assert.Contains("text LV: Lv 2", Play.Do("screen"));
    }

    // A kill made with the weapon's skill (Blaze, at full MP) is counted as a weapon kill is.
    [Fact]
    public void SkillKillsAreCounted()
    {
        ToFight();
        XUnit enemy = null;
        // Waits up to 600 frames, about 20 s, for an enemy within 3 m. The lambda stores the enemy
        // it finds.
        Assert.True(Until(600, () => (enemy = Enemies.FirstOrDefault(e => Dist(e) < 3f)) != null));
        // 1 HP lets any hit of the skill kill.
        enemy.unitAttributeOp.currentHP = 1f;
        Hero.unitAttributeOp.currentMP = 1000f;
        Assert.Contains("ATTACK Blaze", Play.Do("tap SkillButton", "screen"));
        Play.Do("wait 2");
        Assert.Equal(1, Rules.m_gameResult.totalKill);
    }

    // Puts a treasure 2 m to the right of the hero and runs through it; the text it shows.
    static string PickUp(string name)
    {
        GameObject t = (GameObject)Object.Instantiate(Resources.Load("Treasure/" + name));
        // The treasure's height is that of the hero.
        t.transform.position = Hero.transform.position + new Vector3(2f, 0f, 0f);
        // A 0.6 s drag to the right carries the hero over the treasure.
        Play.Do("wait 0.1", "drag DirectionPad 40 0 0.6");
        return t.GetComponentInChildren<SpriteText>().Text;
    }

    [Fact]
    public void PickUpsAddHpMpMoneyAndAnElementSwapsOrRaisesTheWeapon()
    {
        ToFight();
        float mp = Hero.unitAttributeOp.currentMP;
        Assert.Equal("+MP30", PickUp("MP"));
        // The upper bound of +32 allows for MP regained during the run.
        Assert.InRange(Hero.unitAttributeOp.currentMP, mp + 30f, mp + 32f);
        int money = XMain.instance.commonData.totalMoney;
        Assert.Equal("+$10", PickUp("Money"));
        Assert.Equal(money + 10, XMain.instance.commonData.totalMoney);
        Assert.Equal(10, Rules.m_gameResult.money);
        Assert.Contains("text Money: " + (money + 10), Play.Do("screen"));
        string first = PickUp("Element");
        Assert.Equal("Ele:" + Hero.weapon.m_element, first);
        Assert.NotEqual(Element.FIRE, Hero.weapon.m_element);
        Assert.Equal(0, Hero.weapon.currentLevel);
        Element held = Hero.weapon.m_element;
        string second = PickUp("Element");
        Assert.Equal("Ele:" + Hero.weapon.m_element, second);
        // A second element pickup raises the weapon to level 1 if it draws the same element again.
        // Otherwise it swaps the element, and the level stays 0.
        Assert.Equal(Hero.weapon.m_element == held ? 1 : 0, Hero.weapon.currentLevel);

        // 600 idle frames, about 20 s, let the enemies bring the hero below 50 HP, so the HP
        // pickup is not capped.
        Frames(600, null);
        Assert.True(Hero.unitAttributeOp.currentHP < 50f);
        Play.Do("drag DirectionPad 0 -60 2");
        float hp = Hero.unitAttributeOp.currentHP;
        Assert.Equal("+HP30", PickUp("HP"));
        // The bound of +20 instead of +30 allows for damage taken during the pickup.
        Assert.True(Hero.unitAttributeOp.currentHP >= hp + 20f);
    }

    [Fact]
    public void UntouchedTreasureExpires()
    {
        ToFight();
        GameObject t = (GameObject)Object.Instantiate(Resources.Load("Treasure/HP"));
        // 20 m ahead, out of the hero's path, so the treasure can only go by expiring.
        t.transform.position = new Vector3(0f, 0f, 20f);
        Play.Do("wait 7");
        Assert.True(t != null);
        Play.Do("wait 1.5");
        // Still there after 7 s and gone by 8.5 s, so its lifetime falls between the two.
        Assert.True(t == null);
    }

    [Fact]
    public void WinningARoundOffersThreeBuffsOneIsEquippedAndTheNextRoundStarts()
    {
        ToFight();
        Fight(120f, () => Rules.m_rounds[0].WinningCondition() || Dead);
        string offer = Play.Do("wait 1", "screen");
        Assert.Contains("BuffWindow", offer);
        // Only buff text lines longer than 20 characters are counted, and there must be exactly
        // three.
        Assert.Equal(3, offer.Split('\n').Count(l => l.Contains("text Buff") && l.Length > 20));
        XAttribute a = Hero.unitAttributeOp.attribute;
        float[] stats = { a.GetPD(), a.GetDEF(), a.GetHP(), a.GetSPO() };
        string next = Play.Do("tap Buff1Button", "wait 1", "screen");
        // The attribute is read again because the buff may have replaced the object.
        a = Hero.unitAttributeOp.attribute;
        Assert.NotEqual(stats, new[] { a.GetPD(), a.GetDEF(), a.GetHP(), a.GetSPO() });
        Assert.DoesNotContain("BuffWindow", next);
        // Exactly one buff across all of buffMap's lists.
        Assert.Single(Hero.buffMap.Values.SelectMany(b => b));
        Assert.Contains("NextRoundPanel", next);
        Assert.Contains("text Round: Round 2", next);
    }

    [Fact]
    public void MenuPausesResumesShowsHelpAndLeavesForTheLoginScreen()
    {
        ToFight();
        Assert.True(Until(300, () => Enemies.Length > 0));
        Assert.Contains("PauseWindow", Play.Do("tap PauseButton", "wait 0.5", "screen"));
        Assert.Equal(0f, Time.timeScale);
        string resumed = Play.Do("tap ResumeButton", "wait 0.5", "screen");
        Assert.DoesNotContain("PauseWindow", resumed);
        Assert.Equal(1f, Time.timeScale);
        // A second later the game is still running, so the resume holds.
        Assert.DoesNotContain("PauseWindow", Play.Do("wait 1", "screen"));

        Play.Do("wait 1", "tap PauseButton", "wait 0.5");
        // Options swaps the pause window for the help pages. Closing help returns to the pause
        // window, still at timeScale 0.
        string help = Play.Do("tap OptionsMenuButton", "wait 0.5", "screen");
        Assert.Contains("HelpPage1", help);
        Assert.DoesNotContain("PauseWindow", help);
        Assert.Contains("PauseWindow", Play.Do("tap HelpCloseButton", "wait 0.5", "screen"));
        Assert.Equal(0f, Time.timeScale);

        Assert.Contains("MessageText: Are you sure?", Play.Do("tap MenuButton", "wait 0.5", "screen"));
        Hero.unitAttributeOp.currentMP = 1000f;
        // The info bar is kept so that it can be checked after the battle is left.
        XInfoBar infoBar = Hud.infoBar;
        // With MP set to 1000 just before leaving, the MP bar must not still be flashing after the
        // scene change.
        Assert.DoesNotContain("Error", Play.Do("tap YesButton", "wait 2"));
        Assert.False(infoBar.flashingMP);
        Assert.Equal("Login", Application.loadedLevelName);
        Assert.Equal(1f, Time.timeScale);
        Assert.Contains("LoginPanel", Play.Do("screen"));
        // Entering a new battle shows no pause window, so the pause does not carry over.
        Assert.DoesNotContain("PauseWindow", Play.Do("tap Slot0", "tap CharPlayButton", "wait 4", "tap LobbyPlayButton", "wait 6", "screen"));
    }

    // After the battle: the result window fills in, and leaving clears the battle.
    static void AssertResultsThenLeave(string button, string printed = null)
    {
        string page1 = "";
        // Polls for up to 300 frames, about 10 s. page1 keeps the last dump, the one that has the
        // bonus line.
        Assert.True(Until(300, () => (page1 = Play.Do("screen")).Contains("Result_Bonus: ")));
        XGameResult r = Rules.m_gameResult;
        Assert.Contains("text Result_MaxCombo: " + r.maxCombos, page1);
        Assert.Contains("text Result_Time: " + r.totalTimeFormat, page1);
        Assert.Contains("text Result_Kill: " + r.totalKill, page1);
        Assert.Contains("text Result_Money: " + r.money, page1);
        string page2 = Play.Do("wait 3", "screen");
        Assert.Contains("text Result_Score: " + Hud.score, page2);
        // A new character has no earlier score, so the best score is this one and the last score
        // is 0.
        Assert.Contains("text Result_BestScore: " + Hud.score, page2);
        Assert.Contains("text Result_LastScore: 0", page2);
        string left = Play.Do("tap " + button, "wait 2");
        if (printed != null) Assert.Contains(printed, left);
        Assert.Equal("Login", Application.loadedLevelName);
        Assert.True(XBattleRoot.instance == null);
        Assert.Empty(Object.FindObjectsOfType(typeof(XUnit)));
        Assert.Empty(XMain.instance.buffManager.GetComponentsInChildren<XBuff>(true));
        // true includes inactive children, so pooled effects and buffs are cleared too, not just
        // hidden.
        Assert.Empty(XMain.instance.sfxManager.GetComponentsInChildren<XSFX>(true));
        Assert.DoesNotContain("BattlePanel", Play.Do("screen"));
    }

    [Fact]
    public void WinningTheLastRoundShowsYouWinAndTheResultsThenBackToLobby()
    {
        ToFight();
        Fight(120f, () => Rules.m_rounds[0].WinningCondition() || Dead);
        // Takes the second buff, then waits out the next-round panel.
        Play.Do("tap Buff2Button", "wait 5");
        bool win = false;
        // win is latched with |=, so a YouWin panel seen once stays counted after it goes away.
        Fight(240f, () => (win |= Play.Do("screen").Contains("YouWinPanel")) || Dead);
        Assert.True(win);
        AssertResultsThenLeave("BackToLobbyButton");
        // The score from this battle is saved as the best score.
        Assert.Equal(Hud.score, XMain.instance.commonData.bestScore);
    }

    [Fact]
    public void HeroDeathShowsYouLoseAndTheResultsThenFeedback()
    {
        ToFight();
        // The hero is left idle for up to 3000 frames, about 100 s, until the enemies win.
        Assert.True(Until(3000, () => Play.Do("screen").Contains("YouLosePanel")));
        Assert.True(Dead);
        AssertResultsThenLeave("FeedbackButton", "OpenURL https://docs.google.com/spreadsheet/viewform?formkey=FEEDBACK_FORM_KEY#gid=0");
    }
}
