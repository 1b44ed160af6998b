// The host's typed commands: it starts SceneQuest, runs the player loop at a fixed step and plays
// the player's part (clicks, drags, taps, keys), and prints the state of the game.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Keeps one running game per test: Start builds the first scene once, Begin plays the first frame
/// of each newly built scene, and Execute turns each script line into input, frames on PlayerLoop
/// or a State report written to Out. Reset clears started, builtAt and the attachments, so the next
/// test starts from a fresh Start.
/// </summary>
public static class Host
{
    static bool started;
    // When the last scene was built: its first frame runs before a command acts.
    static float builtAt = -1;
    // Components attached as in the editor: to the named object of the named scene.
    static readonly List<(string scene, string name, Type type)> attachments = new List<(string, string, Type)>();

    /// <summary>
    /// For each recorded attachment, adds the component only when the current scene has the
    /// recorded name and the object is found without that type. Running it after every build and
    /// every add therefore never adds a second copy, and entries for another scene wait in the list
    /// until that scene is built.
    /// </summary>
    static void Attach()
    {
        foreach (var (scene, name, type) in attachments)
        {
            var go = GameObject.Find(name);
            if (scene == SceneManager.currentScene && go != null && go.GetComponent(type) == null) go.AddComponent(type);
        }
    }

    /// <summary>
    /// Installed as Scenes.AfterBuild by Start, so it runs once each scene builder finishes: the
    /// attachments land first, then the build time is stamped for Begin to compare.
    /// </summary>
    static void AfterBuild()
    {
        Attach();
        builtAt = Time.unscaledTime;
    }

    /// <summary>Starts the game if it has not started, and plays a new scene's first frame.</summary>
    static void Begin()
    {
        Start();
        // The times are equal only while no unscaled time has passed since the build, so one frame
        // is played for a fresh scene before the command's input or report. Later commands see a
        // later time and play nothing extra, and a builtAt of -1 never matches.
        if (Time.unscaledTime == builtAt) PlayerLoop.Frame();
    }
    public static TextWriter Out = Console.Out;

    /// <summary>A fresh save at this level (before the first scene).</summary>
    public static void FreshSave(int level)
    {
        // File.Delete raises no error for a file that is not there, so the list can name every
        // save whether or not it exists.
        foreach (var f in new[] { "save.dat", "save_level.dat", "quest_save.dat", "quest_save2.dat", "playerprefs.txt" })
            File.Delete(Path.Combine(Application.persistentDataPath, f));
        GameMoney.GetInstance().InitDefault();
        GameMoney.GetInstance().level = level;
        GameMoney.GetInstance().SaveMoneyOnBegLevelAndSaveFile();
        PlayerPrefs.DeleteAll();
    }

    /// <summary>Forgets the running game (between tests).</summary>
    public static void Reset()
    {
        // Clearing the attachments keeps one test's add commands out of the next, and a builtAt of
        // -1 stops Begin from playing a frame before the next build.
        started = false;
        builtAt = -1;
        attachments.Clear();
    }

    /// <summary>Builds the game's first scene, SceneQuest (the tests may start in another).</summary>
    public static void Start(string scene = "SceneQuest")
    {
        if (started) return;
        started = true;
        Scenes.Register();
        Scenes.AfterBuild = AfterBuild;
        SceneManager.Start(scene);
    }

    /// <summary>
    /// With the invariant culture, "0.5" reads as a half on any machine; a locale with a decimal
    /// comma would read it differently or fail.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>Runs one command line; false once the game has quit.</summary>
    public static bool Execute(string line)
    {
        // Repeated spaces give no empty words, so a[0] is the command whenever any word exists. A
        // missing argument raises IndexOutOfRangeException and a bad number FormatException, and
        // Main reports both as an error line while the script goes on.
        var a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0 || a[0].StartsWith("#")) return true;
        switch (a[0])
        {
            // level and screen call no Begin, so they can come before the first scene is built.
            // screen has to, because the canvases read Screen.width and Screen.height as they are
            // built.
            case "level": FreshSave(int.Parse(a[1])); break;
            case "screen": Screen.width = int.Parse(a[1]); Screen.height = int.Parse(a[2]); break;
            case "wait": Begin(); PlayerLoop.Run(F(a[1])); break;
            case "click": Begin(); Click(a[1]); break;
            case "drag": Begin(); Drag(a[1], int.Parse(a[2]), int.Parse(a[3])); break;
            case "tap": Begin(); Tap(new Vector2(F(a[1]), F(a[2]))); break;
            case "key":
                Begin();
                var key = Enum.Parse<KeyCode>(a[1]);
                Input.SetKey(key, true); PlayerLoop.Frame();
                Input.SetKey(key, false); PlayerLoop.Frame();
                break;
            case "pause": Begin(); PlayerLoop.SendAll("OnApplicationPause", true); break;
            case "resume": Begin(); PlayerLoop.SendAll("OnApplicationPause", false); break;
            case "add":
                // The type is looked up by full name in the assembly that holds startup, and an
                // unknown name throws ArgumentException, which is reported. The object name must
                // be one word, since the arguments are split on spaces.
                var type = typeof(startup).Assembly.GetType(a[3]) ?? throw new ArgumentException("no game type " + a[3]);
                attachments.Add((a[1], a[2], type));
                // When the game already runs, the component goes on at once if its scene is
                // current; otherwise AfterBuild applies it when that scene is built.
                if (started) Attach();
                break;
            // One frame after Quit lets the request take effect, and false stops Main from reading
            // further lines.
            case "quit": Begin(); Application.Quit(); PlayerLoop.Frame(); return false;
            case "state": Begin(); Out.Write(State()); break;
            default: throw new ArgumentException("unknown command: " + line);
        }
        return !PlayerLoop.QuitRequested;
    }

    static IEnumerable<GameObject> All() => PlayerLoop.SceneObjects();

    /// <summary>A UI button's onClick where it is active and interactable.</summary>
    public static void Click(string name)
    {
        // Only objects active in the hierarchy that have an enabled Button count, and the first
        // match wins, so a name reused in an inactive panel does not take the click.
        var button = All().Where(g => g.name == name && g.activeInHierarchy).Select(g => g.GetComponent<Button>())
            .FirstOrDefault(b => b != null && b.enabled);
        if (button == null) { Out.WriteLine("no active button " + name); return; }
        if (!button.interactable) { Out.WriteLine("button " + name + " is not interactable"); return; }
        PlayerLoop.Safe(button.onClick.Invoke);
        PlayerLoop.Frame();
    }

    public static void Tap(Vector2 p)
    {
        Input.mousePosition = p;
        Input.SetMouseButton(0, true);
        PlayerLoop.Frame();
        Input.SetMouseButton(0, false);
        PlayerLoop.Frame();
    }

    // Drag2's offsets from the mouse point on the plane to the cell, per piece and rotation.
    static readonly Dictionary<string, (float x, float z)> dragOffsets = new Dictionary<string, (float, float)>
    {
        // Keyed by the button name without its "Button" prefix, so ButtonQuarter45 reads
        // Quarter45; only the six rail buttons built for scene2 have an entry.
        ["Quarter45"] = (18, 16.56f), ["Quarter135"] = (1.91f, 0), ["Quarter225"] = (-14.23f, 16.56f),
        ["Quarter315"] = (1.91f, 34), ["Straight45"] = (7, 24), ["Straight315"] = (-7, 24),
    };

    /// <summary>Presses a rail button, moves to cell (x, z) as a player would, and releases.</summary>
    public static void Drag(string button, int x, int z)
    {
        var go = GameObject.Find(button);
        if (go == null) { Out.WriteLine("no active button " + button); return; }
        var off = dragOffsets[button.Substring("Button".Length)];
        Vector2 from = ((RectTransform)go.transform).ScreenRect().center;
        // Cells are 14.14 units apart. For cell (2, 3) with Quarter45, the target is world x =
        // 28.28 - 18 = 10.28 and z = 42.42 - 16.56 = 25.86 at a fixed height, which is then
        // projected to the screen.
        Vector2 to = Camera.main.WorldToScreenPoint(new Vector3(x * 14.14f - off.x, 1.0889006f, z * 14.14f - off.z));
        Input.mousePosition = from;
        Input.SetMouseButton(0, true);
        PlayerLoop.Frame();
        // Each of ten frames moves a tenth of the way (i = 5 is the midpoint), so the drag sees a
        // steady move instead of a jump.
        for (int i = 1; i <= 10; i++) { Input.mousePosition = Vector2.Lerp(from, to, i / 10f); PlayerLoop.Frame(); }
        for (int i = 0; i < 10; i++) PlayerLoop.Frame();
        Input.SetMouseButton(0, false);
        PlayerLoop.Frame();
    }

    /// <summary>A screen point where a click meets this collider first, as a player taps the
    /// part of it in sight; its centre when none is.</summary>
    public static Vector2 VisiblePoint(Collider c)
    {
        var cam = Camera.main;
        Vector3 centre = c.bounds.center, ext = c.bounds.extents;
        float step = Math.Min(ext.x, Math.Min(ext.y, ext.z)) / 2;
        // Ring 0 tries the centre, and rings 1 and 2 each walk their whole square, so inner points
        // are tried again. The first point whose nearest hit is this collider wins.
        for (int ring = 0; ring <= 2; ring++)
            for (int i = -ring; i <= ring; i++)
                for (int j = -ring; j <= ring; j++)
                {
                    Vector2 p = cam.WorldToScreenPoint(centre + cam.transform.right * i * step + cam.transform.up * j * step);
                    if (Physics.Raycast(cam.ScreenPointToRay(p), out var hit) && hit.collider == c) return p;
                }
        return cam.WorldToScreenPoint(centre);
    }

    /// <summary>
    /// Whole screen pixels, rounded: (312.6, 80.2) prints as "313,80".
    /// </summary>
    static string V(Vector3 v) => string.Format(CultureInfo.InvariantCulture, "{0:0},{1:0}", v.x, v.y);
    /// <summary>
    /// Cell, rotation, then Q for a quarter or S for a straight, e.g. "3,4,90Q"; "-" marks a rail
    /// with no link on that side.
    /// </summary>
    static string Key(Rail r) => r == null ? "-" : $"{r.mceilx},{r.mceilz},{r.rotateAngle}{(r.b_isQuarter ? "Q" : "S")}";

    public static string State()
    {
        var sb = new StringBuilder();
        var gm = GameMoney.GetInstance();
        sb.AppendLine($"scene {SceneManager.currentScene} level {gm.level} money {gm.GetMoney()} trains {gm.GetCount()} year {gm.GetYear()} time {Time.time:0.0} timeScale {Time.timeScale}");
        var goal = GameObject.Find("TextGoal");
        if (goal != null) sb.AppendLine("goal: " + goal.GetComponent<Text>().text);
        var canvas = GameObject.Find("Canvas");
        if (canvas != null)
            sb.AppendLine("panels: " + string.Join(" ", canvas.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf && t.name.Contains("Panel")
                && t.name != "FaderPanel" && !t.name.StartsWith("PanelInterface")).Select(t => t.name)));
        var dialog = GameObject.Find("TextDialog");
        if (dialog != null) sb.AppendLine("dialog: " + dialog.GetComponent<Text>().text);
        var tut = GameObject.Find("TextTutorial");
        if (tut != null) sb.AppendLine("tutorial: " + tut.GetComponent<Text>().text);
        foreach (var c in ListOfCities.GetInstance().listCities.Values)
            sb.AppendLine($"city {c.clr} cell {c.ceilx},{c.ceilz} trains {c.countTrains} blocked {c.blockedCity} waiting {c.station?.iCountBisy}");
        if (canvas != null && canvas.GetComponent<startup>() != null)
            foreach (Transform t in canvas.GetComponent<startup>().RailsContainer)
            {
                var r = t.GetComponent<Rail>();
                if (r == null || !t.gameObject.activeSelf) continue;
                sb.Append($"rail {Key(r)} beg {Key((Rail)r.beg)} end {Key((Rail)r.end)}");
                if (r.beg2 != null || r.end2 != null) sb.Append($" fork beg {Key((Rail)r.beg1)}/{Key((Rail)r.beg2)} end {Key((Rail)r.end1)}/{Key((Rail)r.end2)}");
                // A switch is listed when its renderer or its collider is enabled. "on" and "off"
                // follow the renderer, and the point given is one a tap can use to hit the switch.
                if (r.rendererBegSwitch.enabled || r.colliderBegSwitch.enabled) sb.Append($" switchBeg {(r.rendererBegSwitch.enabled ? "on" : "off")} at {V(VisiblePoint(r.colliderBegSwitch))}");
                if (r.rendererEndSwitch.enabled || r.colliderEndSwitch.enabled) sb.Append($" switchEnd {(r.rendererEndSwitch.enabled ? "on" : "off")} at {V(VisiblePoint(r.colliderEndSwitch))}");
                if (r.begSvetofor != null) sb.Append($" signalBeg {(r.begSvetofor.isGreen ? "green" : "red")} at {V(VisiblePoint(r.begSvetofor.GetComponent<Collider>()))}");
                if (r.endSvetofor != null) sb.Append($" signalEnd {(r.endSvetofor.isGreen ? "green" : "red")} at {V(VisiblePoint(r.endSvetofor.GetComponent<Collider>()))}");
                if (r.railCatcher.activeSelf) sb.Append($" catcher at {V(VisiblePoint(r.railCatcher.GetComponent<Collider>()))}");
                if (r.breakBeg.activeSelf || r.breakEnd.activeSelf) sb.Append($" buffers {(r.breakBeg.activeSelf ? "beg" : "")}{(r.breakEnd.activeSelf ? "end" : "")}");
                if (r.m_iCountBlockedTrains > 0) sb.Append($" held {r.m_iCountBlockedTrains}");
                sb.AppendLine();
            }
        foreach (var p in All().Select(g => g.GetComponent<RailProject>()).Where(p => p != null))
            sb.AppendLine($"project {p.mceilx},{p.mceilz},{p.m_rotation}{(p.b_isQuarter ? "Q" : "S")} cancel at {V(VisiblePoint(p.transform.Find("cancelButton").GetComponent<Collider>()))}");
        foreach (var l in All().Select(g => g.GetComponent<LocomotiveScript>()).Where(l => l != null))
            sb.AppendLine($"train {l.m_curColor} rail {Key(l.GetCurRail())} pos {l.position_on_rail:0.0} speed {l.fCurSpeed:0.0} carriages {l.listCarriages.Count}{(l.bCrash ? " crashed" : "")}");
        foreach (var c in All().Select(g => g.GetComponent<CrashInfo>()).Where(c => c != null))
            sb.AppendLine($"crash at {V(c.transform.position)} rails {c.blocked_rails.Count}");
        foreach (var label in GUI.labels) sb.AppendLine("gui: " + label);
        if (AudioSource.lastPlayed != null) sb.AppendLine("sound: " + AudioSource.lastPlayed.name);
        if (Application.openedURLs.Count > 0) sb.AppendLine("opened: " + Application.openedURLs.Last());
        return sb.ToString();
    }
}
