// The battle scene "Prototype" the engine would load from the project's scene file, and the prefabs the scripts load
// with Resources.Load (units, skins, weapons, buffs, effects, treasures, NPCs), wired as their inspectors would be;
// the art is blank placeholders (clips have a length and their AnimationEvents).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Registers the "Prototype" scene builder and one factory per prefab path with Engine. Each
/// factory gets a fresh GameObject named after its path, and the builder methods below fill it in,
/// loading other prefabs by path where one refers to another.
/// </summary>
static class Battle
{
    public static void Register()
    {
        // Only the name is registered here; Prototype runs when that name is loaded, for example
        // through Application.LoadLevel in Host.Start.
        Engine.RegisterScene("Prototype", Prototype);
        // The three ids share one build: CON 1, STR 1, speed 6, EXP 0, and a Whirlwind skill on
        // command "1" with an MP cost of 0.3.
        foreach (string name in new[] { "8000001", "8003001", "WuBaJing" })
            Prefab("Unit/" + name, go => Unit(go, 1, 1, 6f, 0, Skill("Whirlwind", "1", 0.3f)));
        // A minion has CON 1, STR 1, speed 4 and EXP 60, and no skills, since the params array is
        // left empty.
        Prefab("Unit/Minion", go => Unit(go, 1, 1, 4f, 60));
        // The leader is tougher and slower than a minion: CON 3, STR 2, speed 3.5 and EXP 150.
        Prefab("Unit/MinionLeader", go => Unit(go, 3, 2, 3.5f, 150));
        // Skins take no arguments; Skin names their clips, sounds and materials after the prefab
        // name, such as "WuBaJingSkin1_Hurt".
        foreach (string name in new[] { "WuBaJingSkin1", "WuBaJingSkin2", "ChinaFishSkin1_1", "ChinaFishSkin2_1", "ChinaFishSkin2_2" })
            Prefab("UnitSkin/" + name, Skin);
        // Arguments in order: element, PD, MD, two hands, player weapon, skill name, then one
        // combo command per step. Stick_2 has four steps, so A, AA and AAA open the combo window
        // and AAAA is the finisher.
        Prefab("Weapon/Stick_2", go => Weapon(go, Element.FIRE, 12, 4, false, true, "Blaze", "A", "AA", "AAA", "AAAA"));
        // Glove_1 is the one weapon with twoHands true, so it alone gets a left hand skin.
        Prefab("Weapon/Glove_1", go => Weapon(go, Element.LIGHT, 9, 6, true, true, "Flash", "A", "AA", "AAA"));
        Prefab("Weapon/Spear_2", go => Weapon(go, Element.WATER, 14, 3, false, true, "Tide", "A", "AA", "AAA"));
        // Claw weapons are NPC weapons: with player false their steps get neither a combo window
        // nor a finisher, and the null skill name is not used.
        Prefab("Weapon/Claw_1", go => Weapon(go, Element.WIND, 2, 0, false, false, null, "A"));
        Prefab("Weapon/Claw_2", go => Weapon(go, Element.WIND, 4, 2, false, false, null, "A", "AA"));

        // These effects have only a 0.4 s birth stage; the zero lengths make Stage return null for
        // stand and death.
        foreach (string name in new[] { "Hit", "Slash", "Swing", "SkillBurst", "LevelUp", "Death", "Poof" })
            Prefab("Sfx/" + name, go => Sfx(go, 0.4f, 0f, 0f));
        // A glow with no birth stage, a looping 1 s stand stage and a 0.3 s death stage.
        Prefab("Sfx/TreasureGlow", go => Sfx(go, 0f, 1f, 0.3f));
        Prefab("Sfx/BuffAura", go => Sfx(go, 0.3f, 1f, 0.3f));

        // Buff returns the XBuffProperties of the new buff, so each lambda sets one stat on it;
        // PowerUp_1 to PowerUp_3 raise the PD gain by 0.2 per level.
        Prefab("Buff/PowerUp_1", go => Buff(go, 0).m_PDGain = 0.2f);
        // Each higher level lists the lower levels of the same buff as exclusive, loading them by
        // path: PowerUp_3 names both PowerUp_1 and PowerUp_2.
        Prefab("Buff/PowerUp_2", go => Buff(go, 0, "PowerUp_1").m_PDGain = 0.4f);
        Prefab("Buff/PowerUp_3", go => Buff(go, 0, "PowerUp_1", "PowerUp_2").m_PDGain = 0.6f);
        Prefab("Buff/IronSkin_1", go => Buff(go, 0).m_DEFBonus = 20f);
        Prefab("Buff/IronSkin_2", go => Buff(go, 0, "IronSkin_1").m_DEFBonus = 40f);
        // Swift is the only buff with a stack limit other than 0; it gets 2.
        Prefab("Buff/Swift", go => Buff(go, 2).m_SPOBonus = 30f);
        Prefab("Buff/Vigor", go => Buff(go, 0).m_HPBonus = 50f);
        // These icon names must match the names Prototype passes to BuffInfo, which loads
        // "HostArt/BuffIcon_" + name.
        foreach (string name in new[] { "PowerUp", "IronSkin", "Swift", "Vigor" })
            Prefab("HostArt/BuffIcon_" + name, go => go.AddComponent<PackedSprite>());

        // Treasure<T> returns the typed component, so each line can set the field its type
        // carries; the element treasure sets none.
        Prefab("Treasure/HP", go => Treasure<XHPTreasure>(go).m_HP = 30f);
        Prefab("Treasure/MP", go => Treasure<XMPTreasure>(go).m_MP = 30f);
        Prefab("Treasure/Money", go => Treasure<XMoneyTreasure>(go).m_money = 10);
        Prefab("Treasure/Element", go => Treasure<XElementTreasure>(go));

        // Arguments: unit, skin, weapon and treasure prefab names. A null treasure leaves
        // m_treasure null, so the plain Minion carries no treasure.
        Prefab("Npc/Minion", go => Npc(go, "Minion", "ChinaFishSkin1_1", "Claw_1", null));
        Prefab("Npc/MinionB", go => Npc(go, "Minion", "ChinaFishSkin2_1", "Claw_1", "Money"));
        // The leader uses the MinionLeader unit, the two-step claw and the element treasure.
        Prefab("Npc/Leader", go => Npc(go, "MinionLeader", "ChinaFishSkin2_2", "Claw_2", "Element"));
        // AI/Minion keeps XAIController's own field values; AI/Leader below changes two of them.
        Prefab("AI/Minion", go => go.AddComponent<XAIController>());
        // Npc in Prototype picks this prefab for any NPC that is given a vassal.
        Prefab("AI/Leader", go =>
        {
            XAIController ai = go.AddComponent<XAIController>();
            ai.m_issuseAttackPercentage = 60;
            ai.m_timeForCallVassal = 6f;
        });
    }

    // Built inactive and activated at the end, so every component exists before any Awake runs.
    static void Prototype()
    {
        // Root adds the three components to an inactive object.
        GameObject root = Scenes.Root("BattleRoot", typeof(XBattleRoot), typeof(XDirector), typeof(XAudio));
        XDirector director = root.GetComponent<XDirector>();
        XAudio audio = root.GetComponent<XAudio>();
        // The one background track plays continuously after a 1 s delay, with a 20 s ambient clip
        // beside it.
        audio.m_continuousPlay = true;
        audio.m_delayTime = 1f;
        audio.m_audioClips = new List<AudioClip> { Sound("BattleBGM", 60f) };
        audio.m_ambinentClip = Sound("BattleWind", 20f);

        // The camera rig has two levels: an XCamera object under the root, and the real Camera one
        // level below it.
        director.m_camera = Child(root.transform, "XCamera").gameObject.AddComponent<XCamera>();
        director.m_camera.m_cameraDistance = -14f;
        GameObject cam = Child(director.m_camera.transform, "Main Camera").gameObject;
        cam.AddComponent<Camera>();
        // The tag lets Camera.main find this camera, which Host's screen report uses to print the
        // camera position.
        cam.tag = "MainCamera";
        XCameraRange range = Child(root.transform, "CameraRange").gameObject.AddComponent<XCameraRange>();
        // The camera is held to a 24 by 24 square centred on the origin; the waypoints at ±8 lie
        // inside it.
        range.m_cameraLimitedRangeMin = new Vector2(-12f, -12f);
        range.m_cameraLimitedRangeMax = new Vector2(12f, 12f);
        Child(root.transform, "PlayerController").gameObject.AddComponent<XPlayerController>();

        XGameRuleManager rules = Child(root.transform, "GameRuleManager").gameObject.AddComponent<XGameRuleManager>();
        // Round arguments: tag, duration, enemies on screen at once, treasure percentage, death
        // effect, then the NPCs in order. Round 2's third NPC is a leader with a Minion vassal,
        // and its deaths use Sfx/Poof.
        rules.m_rounds = new[]
        {
            Round("Round 1", 2f, 3, 100, null, Npc("Minion"), Npc("Minion"), Npc("MinionB")),
            Round("Round 2", 2.5f, 4, 60, "Poof", Npc("Minion"), Npc("MinionB"), Npc("Leader", "Minion")),
        };
        // These load prefabs registered in Register, so Register must run before this scene is
        // built.
        rules.m_levelUpSFX = Load<XSFX>("Sfx/LevelUp");
        rules.m_deathSFX = Load<XSFX>("Sfx/Death");
        // The bands follow XGameRuleManager.CreateTreasure: HP 0-14, MP 15-34, money 35-74, element 75-99.
        rules.m_treasures = new[] { Drop("HP", 15), Drop("MP", 20), Drop("Money", 40), Drop("Element", 45) };
        // Each BuffInfo becomes a child of the rule manager. PowerUp's three messages map to
        // PowerUp_1 to PowerUp_3, while Swift's single message maps to Buff/Swift.
        rules.m_buffInfo = new[]
        {
            BuffInfo(rules.transform, "PowerUp", "Power Up\nPD +20%", "Power Up\nPD +40%", "Power Up\nPD +60%"),
            BuffInfo(rules.transform, "IronSkin", "Iron Skin\nDEF +20", "Iron Skin\nDEF +40"),
            BuffInfo(rules.transform, "Swift", "Swift\nSPO +30 (stacks twice)"),
            BuffInfo(rules.transform, "Vigor", "Vigor\nHP +50"),
        };
        // Four waypoints at the corners (±8, 0, ±8), placed relative to the rule manager, which
        // sits at the origin.
        rules.m_wayPoints = new[]
        {
            Child(rules.transform, "WayPoint1", 8f, 0f, 8f), Child(rules.transform, "WayPoint2", -8f, 0f, 8f),
            Child(rules.transform, "WayPoint3", 8f, 0f, -8f), Child(rules.transform, "WayPoint4", -8f, 0f, -8f),
        };
        // Activation is the last step, after every field above has been set.
        root.SetActive(true);
    }

    static XRound Round(string tag, float duration, int onScreen, int treasure, string deathSfx, params XRound.XNPC[] npcs)
    {
        XRound round = new XRound();
        round.m_tag = tag;
        round.m_duration = duration;
        round.m_totalEnemyOnScreen = onScreen;
        round.m_npcs = npcs;
        round.m_giveTreasurePercentage = treasure;
        // A null name gives the round no death effect; otherwise the name is looked up under
        // "Sfx/", so "Poof" loads Sfx/Poof.
        round.m_deathSFX = deathSfx == null ? null : Load<XSFX>("Sfx/" + deathSfx);
        return round;
    }

    // A leader names the NPC it calls in as its vassal.
    static XRound.XNPC Npc(string info, string vassal = null)
    {
        XRound.XNPC npc = new XRound.XNPC();
        npc.m_info = Load<XNPCInfo>("Npc/" + info);
        // Passing a vassal both picks the leader AI and marks the NPC as a leader; the vassal
        // itself gets the minion AI.
        npc.m_ai = Load<XAIController>(vassal == null ? "AI/Minion" : "AI/Leader");
        npc.m_isLeader = vassal != null;
        if (vassal != null)
        {
            npc.m_vassalInfo = Load<XNPCInfo>("Npc/" + vassal);
            npc.m_vassalAI = Load<XAIController>("AI/Minion");
        }
        return npc;
    }

    static XGameRuleManager.XTreasureData Drop(string treasure, int percentage)
    {
        XGameRuleManager.XTreasureData data = new XGameRuleManager.XTreasureData();
        data.m_treasure = Load<XBaseTreasure>("Treasure/" + treasure);
        data.m_percentage = percentage;
        return data;
    }

    // One level per message: level 1 is Buff/<name>_1 and so on; a single message uses Buff/<name>.
    static XBuffInfo BuffInfo(Transform parent, string name, params string[] messages)
    {
        XBuffInfo info = Child(parent, "BuffInfo_" + name).gameObject.AddComponent<XBuffInfo>();
        info.m_icon = Load<PackedSprite>("HostArt/BuffIcon_" + name);
        // One description per message, in level order.
        info.m_buffDesc = new XBuffInfo.XBuffDesc[messages.Length];
        for (int i = 0; i < messages.Length; i++)
        {
            info.m_buffDesc[i] = new XBuffInfo.XBuffDesc();
            // IronSkin has two messages, so level 1 loads Buff/IronSkin_1 and level 2 loads
            // Buff/IronSkin_2; Vigor's single message loads Buff/Vigor with no suffix.
            info.m_buffDesc[i].m_buff = Load<XBuff>("Buff/" + name + (messages.Length > 1 ? "_" + (i + 1) : ""));
            info.m_buffDesc[i].m_message = messages[i];
        }
        return info;
    }

    static void Unit(GameObject go, int con, int str, float speed, int exp, params XSkill[] skills)
    {
        XUnit unit = go.AddComponent<XUnit>();
        unit.m_skills = skills;
        // The CharacterController is read back rather than added, so it must already exist once
        // XUnit is on the object.
        CharacterController cc = go.GetComponent<CharacterController>();
        cc.radius = 0.4f;
        cc.height = 1.8f;
        // The centre is half the 1.8 height, so the capsule spans from the object's origin up to
        // 1.8.
        cc.center = new Vector3(0f, 0.9f, 0f);
        XUnitAttribute attr = go.AddComponent<XUnitAttribute>();
        // Skill points, speed and EXP come from the caller; the regeneration and the other
        // properties are the same for every unit built here.
        attr.m_skillPoint.m_CON = con;
        attr.m_skillPoint.m_STR = str;
        attr.m_speed = speed;
        attr.m_EXP = exp;
        attr.m_properties.m_HPR = 1f;
        attr.m_properties.m_MPR = 2f;
        attr.m_properties.m_EXB = 1f;
        attr.m_properties.m_MOB = 1f;
    }

    // Bones with the reference points under them, the base clips, and the face and body meshes.
    static void Skin(GameObject go)
    {
        // Bone offsets add up: the pelvis sits at height 1, the spine at 1.3 and the head at 1.9,
        // and the hands are 0.5 to each side of the spine and 0.3 forward.
        Transform bip = Child(go.transform, "Bip01"), pelvis = Child(bip, "Bip01 Pelvis", 0f, 1f, 0f);
        Transform spine = Child(pelvis, "Bip01 Spine", 0f, 0.3f, 0f), head = Child(spine, "Bip01 Head", 0f, 0.6f, 0f);
        Transform lh = Child(spine, "Bip01 L Hand", -0.5f, 0f, 0.3f), rh = Child(spine, "Bip01 R Hand", 0.5f, 0f, 0.3f);
        XSkin skin = go.AddComponent<XSkin>();
        XEquipmentAttribute attr = go.AddComponent<XEquipmentAttribute>();
        attr.m_properties.m_HP = 40f;
        attr.m_properties.m_MP = 0f;
        // XDrawSkeleton is read back rather than added, so it must already be on the object; it is
        // pointed at the Bip01 root bone.
        go.GetComponent<XDrawSkeleton>().m_root = bip;
        // The head and body points hang off the object itself at heights 2.2 and 1; the others sit
        // at their bone's own position.
        skin.m_refPointList = new[]
        {
            Ref(lh, "RefPointLH", XAttachedRefPoint.LHand), Ref(rh, "RefPointRH", XAttachedRefPoint.RHand),
            Ref(spine, "RefPointBK", XAttachedRefPoint.Back), Ref(pelvis, "RefPointT", XAttachedRefPoint.Tail),
            Ref(head, "RefPointEye", XAttachedRefPoint.Eye), Ref(go.transform, "RefPointH", XAttachedRefPoint.Head, 2.2f),
            Ref(go.transform, "RefPointBD", XAttachedRefPoint.Body, 1f),
        };
        // The same name serves as the audio clip's name and as the string argument of each
        // PlayAudio event, so the events name the clip they play.
        string hurt = go.name + "_Hurt";
        skin.m_audioClips = new[] { Sound(hurt, 0.5f) };
        Animation anim = go.AddComponent<Animation>();
        // In both hit clips, OnDamable gets 1 at the start and 0 before the clip ends (0.35 of 0.5
        // s, and 0.7 of 0.8 s); hit_back and death also call CharLying partway through.
        foreach (AnimationClip clip in new[]
        {
            Clip(BaseAnims.wait, 1.2f, WrapMode.Loop),
            Clip(BaseAnims.run, 0.8f, WrapMode.Loop),
            Clip(BaseAnims.hit, 0.5f, WrapMode.Once, Ev("OnDamable", 0f, 1), Ev("PlayAudio", 0f, hurt), Ev("OnDamable", 0.35f, 0)),
            Clip(BaseAnims.hit_back, 0.8f, WrapMode.Once, Ev("OnDamable", 0f, 1), Ev("PlayAudio", 0f, hurt), Ev("CharLying", 0.3f), Ev("OnDamable", 0.7f, 0)),
            Clip(BaseAnims.death, 1.2f, WrapMode.Once, Ev("PlayAudio", 0f, hurt), Ev("CharLying", 0.4f)),
        })
            anim.AddClip(clip, clip.name);
        // The looping wait clip is the default clip.
        anim.clip = anim.GetClip(BaseAnims.wait);
        go.AddComponent<XAnimationController>();
        Transform face = Child(go.transform, "Face", 0f, 1.9f, 0.2f);
        // The face material is named after the skin, for example "WuBaJingSkin1_Face", and
        // XFacialAnimation is given the face mesh.
        face.gameObject.AddComponent<XFacialAnimation>().m_skinFacialMesh = Mesh(face, go.name + "_Face");
        Mesh(Child(go.transform, "Body"), go.name + "_Body");
    }

    static XAttachedPointData Ref(Transform bone, string name, XAttachedRefPoint point, float y = 0f)
    {
        XAttachedPointData data = new XAttachedPointData();
        data.m_transform = Child(bone, name, 0f, y, 0f);
        data.m_tag = name;
        data.m_refPoint = point;
        return data;
    }

    static SkinnedMeshRenderer Mesh(Transform t, string material)
    {
        SkinnedMeshRenderer mesh = t.gameObject.AddComponent<SkinnedMeshRenderer>();
        mesh.sharedMaterial = Mat(material, "Diffuse");
        return mesh;
    }

    internal static Material Mat(string name, string shader)
    {
        // Shader.Find looks the shader up by name; callers build the material name from the prefab
        // name.
        Material mat = new Material(Shader.Find(shader));
        mat.name = name;
        return mat;
    }

    // A combo of one step per command (A, AA ...); a player weapon also has hand skins with trails and an element skill.
    static void Weapon(GameObject go, Element element, float pd, float md, bool twoHands, bool player, string skill, params string[] combo)
    {
        // Only player weapons get XWeaponAttribute, which the cast below depends on; the
        // assignment compiles because it converts to XEquipmentAttribute.
        XEquipmentAttribute attr = player ? go.AddComponent<XWeaponAttribute>() : go.AddComponent<XEquipmentAttribute>();
        XWeapon weapon = go.AddComponent<XWeapon>();
        attr.m_properties.m_HP = 0f;
        attr.m_properties.m_MP = 0f;
        attr.m_properties.m_PD = pd;
        attr.m_properties.m_MD = md;
        // Only player weapons get an MD gain.
        if (player)
            ((XWeaponAttribute)attr).m_weaponProperties.m_MDGain = 0.1f;
        weapon.m_element = element;
        // There is one swing sound per weapon, named after the prefab, such as "Stick_2_Swing";
        // each step's PlayAudio event names it.
        string swing = go.name + "_Swing";
        weapon.m_audioData = new[] { Sound(swing, 0.3f) };
        weapon.m_attackData = new XAttackData[combo.Length];
        // For Glove_1 the steps are tagged "Glove_1_A", "Glove_1_AA" and "Glove_1_AAA". A and AA
        // open a combo window and AAA is the finisher; NPC weapons pass false for both flags.
        for (int i = 0; i < combo.Length; i++)
            weapon.m_attackData[i] = Step(go.name + "_" + combo[i], combo[i], swing, player && i < combo.Length - 1, player && i == combo.Length - 1);
        // NPC weapons stop here, with no hand skins and no element skill.
        if (!player)
            return;
        // The right hand skin is always made; the left one only for two-handed weapons.
        weapon.m_RightHand = HandSkin(go.name + "_R");
        if (twoHands)
            weapon.m_LeftHand = HandSkin(go.name + "_L");
        // Skill sets command "2" with an MP cost of 1. The lines after it then raise the weapon
        // skill above Skill's own values: punch 3 instead of 1, hurt 2.5, forced punch and hit
        // freeze.
        weapon.m_skill = Skill(skill, "2", 1f);
        weapon.m_skill.m_attackData.m_hurtPercentage = 2.5f;
        weapon.m_skill.m_attackData.m_punchStrength = 3f;
        weapon.m_skill.m_attackData.m_forcePunch = true;
        weapon.m_skill.m_attackData.m_hitFreeze = true;
    }

    // Clip events: trail, swing sound, effect, hit frame; a combo step then opens the combo window (its last event, as a
    // clip fading out under the next step still fires what lies ahead of it), the finisher shakes the camera.
    static XAttackData Step(string tag, string command, string swing, bool combo, bool finisher)
    {
        // Times are seconds into the clip: trail on at 0.05, sound at 0.1, effect at 0.15, hit at
        // 0.25, trail off at 0.28.
        List<AnimationEvent> events = new List<AnimationEvent>
        {
            Ev("PlayWeaponTrail", 0.05f, 1), Ev("PlayAudio", 0.1f, swing), Ev("PlaySFX", 0.15f, 0),
            Ev("PlayWeaponAttack", 0.25f), Ev("PlayWeaponTrail", 0.28f, 0),
        };
        // The combo window opens at 0.3 s, just after the hit at 0.25 s.
        if (combo)
            events.Add(Ev("EnableCombo", 0.3f, 1));
        // A finisher moves both trail ends at 0.05 s and shakes the camera at the hit time of 0.25
        // s.
        if (finisher)
            events.AddRange(new[] { Ev("WeaponTrailStartOffset", 0.05f, 0.2f), Ev("WeaponTrailEndOffset", 0.05f, 0.4f), Ev("ShakeCamera", 0.25f, 0.2f) });
        XAttackData data = new XAttackData();
        data.m_tag = tag;
        data.m_command = command;
        // A finisher's clip lasts 0.8 s instead of 0.6 s, and it scores 30 instead of 10.
        data.m_clip = Clip(tag, finisher ? 0.8f : 0.6f, WrapMode.Once, events.ToArray());
        data.m_score = finisher ? 30 : 10;
        data.m_attackDist = 2.5f;
        data.m_slidingScale = 0.5f;
        data.m_slidingSpeed = 0.1f;
        // These names match the Sfx prefabs registered in Register: "Hit", "Slash" and "Swing".
        data.m_hitSFX = "Hit";
        data.m_specSFX = new[] { Spec("Slash", XAttachedRefPoint.RHand) };
        // Five identical swing specs, all placed at the body point.
        data.m_attackSFX = new XAttackData.SFXSpec[5];
        for (int i = 0; i < data.m_attackSFX.Length; i++)
            data.m_attackSFX[i] = Spec("Swing", XAttachedRefPoint.Body);
        // Only finishers punch, add hurt, shake the camera, freeze on hit and vibrate.
        if (finisher)
        {
            data.m_punchStrength = 2.5f;
            data.m_hurtPercentage = 1.5f;
            data.m_shakeCameraTime = 0.2f;
            data.m_hitFreeze = true;
            data.m_vibrate = true;
        }
        return data;
    }

    static XAttackData.SFXSpec Spec(string sfx, XAttachedRefPoint at)
    {
        XAttackData.SFXSpec spec = new XAttackData.SFXSpec();
        spec.m_playSFX = sfx;
        spec.m_playSFXat = at;
        return spec;
    }

    static XWeaponSkin HandSkin(string name)
    {
        GameObject go = new GameObject(name);
        XMotionTrail trail = go.AddComponent<XMotionTrail>();
        // The trail starts switched off, with its reference end point one unit along local z.
        trail.m_turnOn = false;
        trail.m_material = Mat(name + "_Trail", "Particles/Additive");
        trail.m_refEndPoint = new Vector3(0f, 0f, 1f);
        // The object is not parented; it is reached only through the returned XWeaponSkin.
        return go.AddComponent<XWeaponSkin>();
    }

    // A command skill: darkens the light, stays unhittable and hits all around every 0.2 s while its window is open.
    static XSkill Skill(string name, string command, float cost)
    {
        // The skill lives on its own unparented GameObject named after it, such as "Blaze".
        XSkill skill = new GameObject(name).AddComponent<XSkill>();
        skill.m_issusePoint = XSkill.IssusePoint.COMMAND;
        skill.m_audioData = new[] { Sound(name + "_Cry", 1f) };
        // The attack data is the instance the new XSkill already holds, changed in place, so
        // XSkill must create it.
        XAttackData data = skill.m_attackData;
        data.m_tag = name;
        data.m_command = command;
        data.m_MPCost = cost;
        data.m_attackInterval = 0.2f;
        data.m_invincible = true;
        data.m_score = 20;
        data.m_attackDist = 3.5f;
        data.m_attackRange = 180f;
        data.m_punchStrength = 1f;
        data.m_shakeCameraTime = 0.3f;
        data.m_sliding = false;
        data.m_hitSFX = "Hit";
        data.m_specSFX = new[] { Spec("SkillBurst", XAttachedRefPoint.Body) };
        // The events come in pairs: the light lerp begins at 0 and ends at 0.9, OnHitable goes to
        // 0 at 0.05 and back to 1 at 0.85, and per-frame attacks run from 0.2 to 0.8 s.
        data.m_clip = Clip(name, 1f, WrapMode.Once, Ev("LerpAmbLightBegin", 0f), Ev("PlayAudio", 0f, name + "_Cry"),
            Ev("OnHitable", 0.05f, 0), Ev("PlaySFX", 0.1f, 0), Ev("PlayWeaponAttackEachFrame", 0.2f, 1), Ev("ShakeCamera", 0.5f, 0.3f),
            Ev("PlayWeaponAttackEachFrame", 0.8f, 0), Ev("OnHitable", 0.85f, 1), Ev("LerpAmbLightEnd", 0.9f));
        return skill;
    }

    // Birth, stand and death stages: each an Animation with a particle system, played in turn by XSFX, with a sound each.
    static void Sfx(GameObject go, float birth, float stand, float death)
    {
        XSFX sfx = go.AddComponent<XSFX>();
        sfx.m_birthSFX = Stage(go.name + "_Birth", birth, false);
        sfx.m_standSFX = Stage(go.name + "_Stand", stand, true);
        sfx.m_deathSFX = Stage(go.name + "_Death", death, false);
        // The XAudio clips follow the stage order birth, stand, death, with the stage lengths; a
        // zero-length stage still gets a zero-length sound.
        go.AddComponent<XAudio>().m_audioClips = new List<AudioClip> { Sound(go.name + "_Birth", birth), Sound(go.name + "_Stand", stand), Sound(go.name + "_Death", death) };
    }

    static Animation Stage(string name, float length, bool loop)
    {
        // A length of zero or less means no stage, which leaves that XSFX field null.
        if (length <= 0f)
            return null;
        // The ParticleSystemRenderer is read back below, so adding a ParticleSystem must bring one
        // along.
        GameObject go = new GameObject(name, typeof(Animation), typeof(ParticleSystem));
        go.GetComponent<Animation>().clip = Clip(name, length, loop ? WrapMode.Loop : WrapMode.Once);
        ParticleSystem ps = go.GetComponent<ParticleSystem>();
        ps.loop = loop;
        // The particle system runs for the clip's length and loops as the clip does, and each
        // particle lives 0.1 s.
        ps.duration = length;
        ps.startLifetime = 0.1f;
        go.GetComponent<ParticleSystemRenderer>().sharedMaterial = Mat(name, "Particles/Additive");
        return go.GetComponent<Animation>();
    }

    // Buff/<name>, excluding the lower levels it replaces; returns its properties to set.
    static XBuffProperties Buff(GameObject go, int stack, params string[] excludes)
    {
        XBuff buff = go.AddComponent<XBuff>();
        buff.m_limitedStackCount = stack;
        buff.m_sfx = Load<XSFX>("Sfx/BuffAura");
        // Each excluded name is loaded from "Buff/" + name, so the array holds the XBuff
        // components of the lower levels.
        buff.m_exclusiveBuff = Array.ConvertAll(excludes, name => Load<XBuff>("Buff/" + name));
        // XBuffAttribute is read back rather than added, so it must be present once XBuff is on
        // the object.
        return go.GetComponent<XBuffAttribute>().m_buffProperties;
    }

    // A trigger sphere with its glow effect and the text that flies up when it is picked.
    static T Treasure<T>(GameObject go) where T : XBaseTreasure
    {
        T treasure = go.AddComponent<T>();
        // The SphereCollider is read back rather than added, so it must exist once the treasure
        // component is added; its radius becomes 0.6.
        go.GetComponent<SphereCollider>().radius = 0.6f;
        // The treasure has an 8 s lifetime and uses the glow effect.
        treasure.m_lifeTime = 8f;
        treasure.m_sfx = Load<XSFX>("Sfx/TreasureGlow");
        // The text object sits 1 unit above the treasure and turns to face the camera.
        Transform text = Child(go.transform, "Text", 0f, 1f, 0f);
        text.gameObject.AddComponent<SpriteText>();
        text.gameObject.AddComponent<XFaceToCamera>();
        return treasure;
    }

    static void Npc(GameObject go, string unit, string skin, string weapon, string treasure)
    {
        XNPCInfo info = go.AddComponent<XNPCInfo>();
        // The tag is the prefab name, such as "MinionB".
        info.m_tag = go.name;
        info.m_unit = Load<XUnit>("Unit/" + unit);
        info.m_skin = Load<XSkin>("UnitSkin/" + skin);
        info.m_weapon = Load<XWeapon>("Weapon/" + weapon);
        info.m_treasure = treasure == null ? null : Load<XBaseTreasure>("Treasure/" + treasure);
    }

    static void Prefab(string path, Action<GameObject> build)
    {
        // The builder runs inside the registered factory, so nothing is built at registration
        // time.
        Engine.RegisterPrefab(path, () =>
        {
            // The name is the part of the path after the first slash, so "Weapon/Stick_2" gives
            // "Stick_2". A path without a slash keeps all its text, because IndexOf returns -1.
            GameObject go = new GameObject(path.Substring(path.IndexOf('/') + 1));
            build(go);
            return go;
        });
    }

    internal static T Load<T>(string path) where T : Component
    {
        // The loaded object is cast to GameObject and the component is taken from it; if
        // Resources.Load gives null, the GetComponent call throws.
        return ((GameObject)Resources.Load(path)).GetComponent<T>();
    }

    static Transform Child(Transform parent, string name, float x = 0f, float y = 0f, float z = 0f)
    {
        Transform t = new GameObject(name).transform;
        // Parenting comes before localPosition, so the offsets are relative to the parent.
        t.parent = parent;
        t.localPosition = new Vector3(x, y, z);
        return t;
    }

    internal static AnimationClip Clip(string name, float length, WrapMode wrap, params AnimationEvent[] events)
    {
        AnimationClip clip = new AnimationClip();
        clip.name = name;
        clip.length = length;
        clip.wrapMode = wrap;
        // Events are stored as given; in each call in this file their times fall within the clip's
        // length.
        clip.events = events;
        return clip;
    }

    static AnimationEvent Ev(string function, float time, object arg = null)
    {
        AnimationEvent e = new AnimationEvent();
        e.functionName = function;
        e.time = time;
        // The argument's runtime type picks the parameter: an int such as 1 sets intParameter and
        // a float such as 0.2f sets floatParameter. Anything else is taken as a string, so null or
        // a double leaves stringParameter null.
        if (arg is int i)
            e.intParameter = i;
        else if (arg is float f)
            e.floatParameter = f;
        else
            e.stringParameter = arg as string;
        return e;
    }

    internal static AudioClip Sound(string name, float length)
    {
        AudioClip clip = new AudioClip();
        clip.name = name;
        clip.length = length;
        return clip;
    }
}
