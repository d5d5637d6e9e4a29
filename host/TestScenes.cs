/*
 * Builds five small test scenes in code and registers each one under a name with Engine. Each
 * builder creates root GameObjects through Scenes.Root with the listed component types. It then
 * fills in the fields by which one object's script reaches another and places the colliders. Only
 * after that does it call SetActive(true) on every object it made. Builders take no input and keep
 * no state between calls.
 */
using UnityEngine;

// The small test scenes of src/, started with `--scene NAME`: each holds what its scripts look up.
static class TestScenes
{
    /// <summary>
    /// Each builder is registered under the same name as its method, one name per builder.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterScene("Attribute", Attribute);
        Engine.RegisterScene("CC", CC);
        Engine.RegisterScene("Collision", Collision);
        Engine.RegisterScene("Facial", Facial);
        Engine.RegisterScene("Physics", Physics);
    }

    static void Attribute()
    {
        GameObject unit = Scenes.Root("Unit", typeof(XUnitAttribute), typeof(Unit));
        GameObject weapon = Scenes.Root("Weapon", typeof(XWeaponAttribute), typeof(Weapon));
        XWeaponAttribute weaponAttr = weapon.GetComponent<XWeaponAttribute>();
        // HP and PD are set before the weapon is activated, so they already hold 50 and 12 when it
        // is switched on.
        weaponAttr.m_properties.m_HP = 50.0f;
        weaponAttr.m_properties.m_PD = 12.0f;
        AttributeMain main = Scenes.Root("AttributeMain", typeof(AttributeMain)).GetComponent<AttributeMain>();
        // AttributeMain is given the Unit and Weapon components of the two objects, not their
        // attribute components.
        main.m_unit = unit.GetComponent<Unit>();
        main.m_weapon = weapon.GetComponent<Weapon>();
        unit.SetActive(true);
        weapon.SetActive(true);
        main.gameObject.SetActive(true);
    }

    static void CC()
    {
        GameObject anim = Scenes.Root("Anim", typeof(Animation));
        GameObject particles = Scenes.Root("Particles", typeof(ParticleSystem), typeof(ParticleSystemRenderer));
        // Parenting makes the particles move with the animated object.
        particles.transform.parent = anim.transform;
        particles.renderer.sharedMaterial = Battle.Mat("Spark", "Particles/Additive");
        GameObject main = Scenes.Root("CCMain", typeof(CCMain));
        main.GetComponent<CCMain>().a = anim.GetComponent<Animation>();
        GameObject character = Scenes.Root("Char", typeof(CharacterController), typeof(Char));
        GameObject wall = Scenes.Root("Wall", typeof(BoxCollider));
        // Only the wall is moved, to x = 3; the other objects keep the position Scenes.Root gives
        // them.
        wall.transform.position = new Vector3(3.0f, 0.0f, 0.0f);
        GameObject controller = Scenes.Root("Controller", typeof(Controller));
        controller.GetComponent<Controller>().m_target = character.GetComponent<CharacterController>();
        // All six objects are switched on together, in this order, after every reference has been
        // wired.
        foreach (GameObject go in new GameObject[] { anim, particles, main, character, wall, controller })
        {
            go.SetActive(true);
        }
    }

    static void Collision()
    {
        CollisionMain main = Scenes.Root("CollisionMain", typeof(CollisionMain)).GetComponent<CollisionMain>();
        // The segment from p1 to p2 runs 10 units along x. The box at x = 5 sits on its midpoint,
        // while the ball at (5, 0, 6) is 6 units off to the side, well beyond the 0.5 radius.
        main.p1 = Vector3.zero;
        main.p2 = new Vector3(10.0f, 0.0f, 0.0f);
        main.radius = 0.5f;
        GameObject box = Scenes.Root("Box", typeof(BoxCollider));
        box.transform.position = new Vector3(5.0f, 0.0f, 0.0f);
        GameObject ball = Scenes.Root("Ball", typeof(SphereCollider));
        ball.transform.position = new Vector3(5.0f, 0.0f, 6.0f);
        main.gameObject.SetActive(true);
        box.SetActive(true);
        ball.SetActive(true);
    }

    static void Facial()
    {
        GameObject face = Scenes.Root("MonkeyFace", typeof(SkinnedMeshRenderer));
        face.renderer.sharedMaterial = Battle.Mat("MonkeyFace", "Diffuse");
        XFacialAnimation facial = face.AddComponent<XFacialAnimation>();
        // The facial component is pointed at the face's own SkinnedMeshRenderer, and the testbed
        // is then pointed at the facial component.
        facial.m_skinFacialMesh = face.GetComponent<SkinnedMeshRenderer>();
        GameObject testbed = Scenes.Root("FacialTestbed", typeof(FacialTestbed));
        testbed.GetComponent<FacialTestbed>().m_monkeyFacial = facial;
        face.SetActive(true);
        testbed.SetActive(true);
    }

    static void Physics()
    {
        GameObject testbed = Scenes.Root("EventTestbed", typeof(Animation), typeof(EventTestbed));
        Animation anim = testbed.animation;
        // Only A2 carries an AnimationEvent: at its 0.5 s mark Unity calls a method named PrintF
        // on the testbed's components.
        anim.AddClip(Battle.Clip("A1", 1f, WrapMode.Default), "A1");
        anim.AddClip(Battle.Clip("A2", 1f, WrapMode.Default, new AnimationEvent { functionName = "PrintF", time = 0.5f, objectReferenceParameter = new T() }), "A2");
        // A1 is made the default clip, so A2 runs only when something plays it by name.
        anim.clip = anim.GetClip("A1");
        GameObject target = Scenes.Root("Target", typeof(CharacterController));
        GameObject pivot = Scenes.Root("CameraPivot", typeof(CameraPivot));
        GameObject cam = Scenes.Root("Camera", typeof(Camera));
        cam.transform.parent = pivot.transform;
        // Camera.main finds the camera by this tag.
        cam.tag = "MainCamera";
        GameObject controller = Scenes.Root("Controller", typeof(Controller));
        controller.GetComponent<Controller>().m_target = target.GetComponent<CharacterController>();
        GameObject director = Scenes.Root("Director", typeof(Director));
        // Controller and Director share one CharacterController as their target, and the Director
        // also gets the pivot that holds the camera.
        director.GetComponent<Director>()._m_target = target.GetComponent<CharacterController>();
        director.GetComponent<Director>().m_camera = pivot.GetComponent<CameraPivot>();
        foreach (GameObject go in new GameObject[] { testbed, target, cam, pivot, controller, director })
        {
            go.SetActive(true);
        }
    }
}
