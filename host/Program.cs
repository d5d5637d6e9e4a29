// The start: does the engine's part for the game's scripts (builds the scenes, runs frames of 1/30 s, feeds typed input).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Drives the game from text commands: Start sets up the engine and the first scene, and each input
/// line goes through Execute, which advances the engine in whole frames.
/// </summary>
public static class Host
{
    /// <summary>
    /// Each engine step in the host is this fixed 1/30 s, so 30 steps make one second.
    /// </summary>
    public const float Frame = 1f / 30f;

    public static void Start(string scene = null, IList<string> bundles = null, string device = null)
    {
        // The engine is reset before any scene or prefab is registered, and all three
        // registrations run before a scene is loaded.
        Engine.Reset();
        Engine.DeviceModel = device ?? Engine.DeviceModel;
        Scenes.Register();
        Battle.Register();
        TestScenes.Register();
        // Without a scene name, the boot scene is built with the given bundles (none if null);
        // otherwise the named scene is loaded directly.
        if (scene == null)
            Scenes.First(bundles ?? new string[0]);
        else
            Application.LoadLevel(scene);
        // One frame runs at once, so the scene's scripts have stepped before the first command.
        Engine.Step(Frame);
    }

    public static void Run(float seconds)
    {
        // Time is rounded to whole frames: 1 s gives 30 steps, 0.1 s gives 3, and zero or negative
        // time gives none.
        for (int i = Mathf.RoundToInt(seconds / Frame); i > 0; i--)
            Engine.Step(Frame);
    }

    public static void Execute(string line, TextWriter output)
    {
        // Words are split on spaces and tabs; a blank line, or one starting with '#', does
        // nothing.
        string[] a = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0 || a[0].StartsWith("#"))
            return;
        switch (a[0])
        {
            case "tap":
                Found(UIManager.HostTap(a[1]), a[1], output);
                Engine.Step(Frame);
                break;
            case "drag":
                // The drag's last argument is also the run time, plus two extra frames.
                Found(UIManager.HostDrag(a[1], F(a[2]), F(a[3]), F(a[4])), a[1], output);
                Run(F(a[4]) + 2 * Frame);
                break;
            case "slide":
                Found(UIManager.HostSlide(a[1], F(a[2])), a[1], output);
                Engine.Step(Frame);
                break;
            case "key":
                // The key name matches case-insensitively; the key is held down for one frame and
                // released for one frame.
                KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), a[1], true);
                Engine.SetKey(key, true);
                Engine.Step(Frame);
                Engine.SetKey(key, false);
                Engine.Step(Frame);
                break;
            case "axis":
                // Axis values stay set until the next axis command; no frame runs here.
                Engine.SetAxis("Horizontal", F(a[1]));
                Engine.SetAxis("Vertical", F(a[2]));
                break;
            case "touchpad":
                // "off" clears the secondary touches; otherwise one touch is placed at the given x
                // and y.
                Engine.SetSecondaryTouches(a[1] == "off" ? new Touch[0] : new[] { new Touch { position = new Vector2(F(a[1]), F(a[2])) } });
                break;
            case "slideout":
                // "open" sets 1, and any other word sets 2.
                Engine.NavigationHidden = a[1] == "open" ? 1 : 2;
                break;
            case "wait":
                Run(F(a[1]));
                break;
            case "screen":
                foreach (string s in UIManager.ScreenText())
                    output.WriteLine(s);
                foreach (string s in Engine.ScreenText)
                    output.WriteLine(s);
                Units(output);
                Objects(output);
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                // Unknown commands are reported and do not advance the engine.
                output.WriteLine("unknown command: " + line);
                break;
        }
    }

    // Every active unit: position, HP and animation state; then where the main camera is, and the sounds playing.
    static void Units(TextWriter output)
    {
        foreach (XUnit u in Object.FindObjectsOfType(typeof(XUnit)))
        {
            XAnimationController anim = u.animaitonController;
            // HP is printed as current over maximum, both truncated to whole numbers; a unit in
            // ATTACK also shows its attack animation.
            output.WriteLine("unit " + u.name + " at " + Round(u.transform.position) + " HP " + (int)u.unitAttributeOp.currentHP + "/"
                + (int)u.unitAttributeOp.attribute.GetHP() + (anim == null ? "" : " " + anim.currentState + (anim.currentState == AnimState.ATTACK ? " " + anim.attackState.anim : "")));
        }
        if (Camera.main != null)
            output.WriteLine("camera at " + Round(Camera.main.transform.position));
        List<string> sounds = Engine.Sounds();
        if (sounds.Count > 0)
            output.WriteLine("sounds: " + string.Join(", ", sounds));
    }

    // Every other object drawn, colliding or animated (position, material, clips playing); then the vibrations since the last screen.
    static void Objects(TextWriter output)
    {
        foreach (GameObject go in Object.FindObjectsOfType(typeof(GameObject)))
        {
            Renderer r = go.renderer;
            Animation anim = go.animation;
            // Objects inside units are skipped because Units has already reported them.
            if ((r == null && anim == null && go.GetComponent<Collider>() == null) || InUnit(go.transform))
                continue;
            string line = "object " + go.name + " at " + Round(go.transform.position);
            if (r != null && r.sharedMaterial != null)
                line += Engine.Looks(r.sharedMaterial);
            // Only enabled animation states are listed.
            if (anim != null)
                foreach (AnimationState s in anim)
                    line += s.enabled ? " playing " + s.name : "";
            output.WriteLine(line);
        }
        int vibrations = Engine.TakeVibrations();
        if (vibrations > 0)
            output.WriteLine("vibrations: " + vibrations);
    }

    // Whether t is a unit or lies under one.
    static bool InUnit(Transform t)
    {
        // The check climbs the parents until it finds a unit or passes the root.
        return t != null && (t.GetComponent<XUnit>() != null || InUnit(t.parent));
    }

    static string Round(Vector3 v)
    {
        // Each coordinate rounds to the nearest whole number, so (7.6, 0.2, -3.4) prints as (8, 0,
        // -3).
        return "(" + Mathf.RoundToInt(v.x) + ", " + Mathf.RoundToInt(v.y) + ", " + Mathf.RoundToInt(v.z) + ")";
    }

    static void Found(bool found, string name, TextWriter output)
    {
        if (!found)
            output.WriteLine("no control named " + name);
    }

    static float F(string s)
    {
        // The invariant culture makes "0.5" parse the same under any system locale.
        return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
    }

    public static void Main(string[] args)
    {
        string scene = null, device = null;
        List<string> bundles = new List<string>();
        // Arguments are read as flag and value pairs. An unknown flag is skipped together with its
        // value, a trailing flag with no value is ignored, and --bundle may repeat.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--scene")
                scene = args[i + 1];
            else if (args[i] == "--bundle")
                bundles.Add(args[i + 1]);
            else if (args[i] == "--device")
                device = args[i + 1];
        }
        Start(scene, bundles, device);
        string line;
        // Each line is echoed with "> " in front; reading stops on a quit request or at the end of
        // input.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            // An exception on one line is printed, and the loop goes on with the next line.
            try
            {
                Execute(line, Console.Out);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }
    }
}
