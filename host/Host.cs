// The engine's part and no more: builds each scene's named objects, attaches its script, calls
// Start and Update, runs the tweens on a simulated clock, reads typed commands and prints the scene.
using System;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// Holds one scene at a time. Load fills OT.objects and picks the script, Frame drives that script,
/// and Run and Print form the text interface that Main loops over.
/// </summary>
public class Host {
    /// <summary>
    /// Simulated seconds added to Time.time by each Frame, so Wait(1) runs about fifty frames.
    /// </summary>
    public const float FRAME = 0.02f;

    public string scene;
    public MonoBehaviour script;
    /// <summary>
    /// Load clears this, so the first Frame after any scene change calls the new script's Start
    /// before its Update.
    /// </summary>
    bool started;

    /// <summary>
    /// Time.time and Application.quitting are static and outlive any Host, so each new Host resets
    /// them before building START.
    /// </summary>
    public Host() {
        Time.time = 0;
        Application.quitting = false;
        Load("START");
    }

    /// <summary>
    /// Clearing OT first drops the previous scene's objects and pending tweens, and clearing
    /// levelToLoad stops Frame from loading the same scene again. Any name other than "START"
    /// builds the board scene.
    /// </summary>
    void Load(string name) {
        OT.Clear();
        Application.levelToLoad = null;
        scene = name;
        started = false;
        if (name == "START") {
            Add(new OTSprite(), "sprStart", 480, 800);
            Add(new OTSprite(), "sprLogo", 256, 128);
            Add(new OTTextSprite(), "txtRUS", 400, 300);
            script = new scrSTART();
        }
        else {
            Add(new OTSprite(), "sprFon", 960, 1600);
            Add(new OTSprite(), "ser1", 64, 64);
            Add(new OTSprite(), "ser2", 64, 64);
            Add(new OTSprite(), "sprDice", 64, 64);
            Add(new OTSprite(), "sprLose", 128, 64);
            Add(new OTSprite(), "sprWin", 128, 64);
            Add(new OTSprite(), "sprPlus", 32, 32);
            Add(new OTSprite(), "sprMinus", 32, 32);
            for (int i = 1; i <= 4; i++) {
                Add(new OTSprite(), "t" + i, 24, 24);
            }
            Add(new OTTextSprite(), "txtRUS", 400, 100);
            script = new scrMAIN();
        }
    }

    /// <summary>
    /// Objects are keyed by name, so adding a second object with the same name replaces the first.
    /// </summary>
    static void Add(OTObject o, string name, float width, float height) {
        o.name = name;
        o.size = new Vector2(width, height);
        OT.objects[name] = o;
    }

    /// <summary>
    /// Only non-public instance methods are looked up, so Start and Update must not be public on
    /// the script.
    /// </summary>
    void Call(string method) {
        script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(script, null);
    }

    /// <summary>
    /// The one-frame input is cleared after Update and the tweens, so a tap or key is seen by
    /// exactly one Update. The scene switch waits until the clock has advanced, so the old script
    /// finishes its frame before OT.Clear runs.
    /// </summary>
    public void Frame() {
        if (!started) {
            started = true;
            Call("Start");
        }
        Call("Update");
        OT.RunTweens();
        Input.mouseDown = false;
        Input.keyDown = KeyCode.None;
        Time.time += FRAME;
        if (Application.levelToLoad != null) {
            Load(Application.levelToLoad);
        }
    }

    /// <summary>
    /// Frames run until the clock reaches the end time or the game quits. Zero or negative seconds
    /// run no frame.
    /// </summary>
    public void Wait(float seconds) {
        float end = Time.time + seconds;
        while (Time.time < end && !Application.quitting) {
            Frame();
        }
    }

    /// <summary>
    /// Runs one typed command: tap, tap NAME, esc or wait SECONDS.
    /// </summary>
    public void Run(string command) {
        // Empty entries are removed, so repeated spaces do not count as words, and a blank line
        // returns without running a frame.
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        switch (words[0]) {
            case "tap":
                // The press is set before onInput and the frame, so both the named object's
                // handler and the script's Update see it. An unknown name gives null and acts as a
                // plain tap.
                Input.mouseDown = true;
                OTObject o = words.Length > 1 ? OT.ObjectByName(words[1]) : null;
                if (o != null && o.onInput != null) o.onInput(o);
                Frame();
                break;
            case "esc":
                Input.keyDown = KeyCode.Escape;
                Frame();
                break;
            case "wait":
                float seconds;
                // The invariant culture makes "0.5" parse the same in every locale. A missing or
                // bad number falls through to the help text.
                if (words.Length > 1 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) {
                    Wait(seconds);
                    break;
                }
                goto default;
            default:
                Console.WriteLine("commands: tap, tap NAME, esc, wait SECONDS");
                break;
        }
    }

    public string Print() {
        CultureInfo c = CultureInfo.InvariantCulture;
        StringBuilder sb = new StringBuilder(string.Format(c, "scene {0} at {1:0.00} s\n", scene, Time.time));
        foreach (OTObject o in OT.objects.Values) {
            sb.AppendFormat(c, "{0} ({1:0.##}, {2:0.##}) visible={3}", o.name, o.position.x, o.position.y, o.visible);
            // OTTextSprite derives from OTSprite, so it is tested first. Newlines are escaped to
            // keep each object on one output line.
            if (o is OTTextSprite) sb.Append(" text=\"" + ((OTTextSprite)o).text.Replace("\n", "\\n") + "\"");
            else if (o is OTSprite) sb.Append(" frameIndex=" + ((OTSprite)o).frameIndex);
            sb.Append('\n');
        }
        return sb.AppendFormat(c, "zoom {0:0.##}", OT.view.zoom).ToString();
    }

    /// <summary>
    /// The first Frame runs START's Start before anything is printed. The loop ends at end of input
    /// or once quitting is set, for example after esc.
    /// </summary>
    static void Main() {
        Host host = new Host();
        host.Frame();
        Console.WriteLine(host.Print());
        string line;
        while (!Application.quitting && (line = Console.ReadLine()) != null) {
            host.Run(line);
            Console.WriteLine(host.Print());
        }
    }
}
