// The start: plays the engine's part. It registers the scenes, loads "MainMenu", then reads the
// player's input from standard input, one command a line, and runs the frame loop between them.
// It prints every log line and every change of a UI Text: that is the screen.
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each Cmd method runs on the server for the player object whose client called it, and either
/// applies a hit to a target it finds by object name or passes its arguments unchanged to a
/// matching Rpc. An Rpc runs on every client's copy of this same player object, and most of them
/// return at once on the owner's client. Targets, colliders and parts travel as names and are
/// looked up with GameObject.Find, so an inactive or absent target makes the call do nothing, and
/// two objects with one name are not told apart. Update keeps isAiming in step with the weapon
/// scripts reached through pScripts.
/// </summary>
public static class Program
{
    /// <summary>
    /// One frame's length: each command that acts on the game runs at least one frame of this many
    /// seconds, and Frames counts durations in these steps.
    /// </summary>
    const float FrameTime = 1f / 60f;

    public static int Main(string[] args)
    {
        // With the invariant culture on this thread and on later ones, numbers parsed or formatted
        // without an explicit culture (the dropdown index, values in log lines) look the same on
        // every machine.
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        // PLAY_PREFS, when set, names the prefs file; otherwise it is Game/PlayerPrefs.txt under
        // the user's application data folder.
        string prefs = Environment.GetEnvironmentVariable("PLAY_PREFS")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Game", "PlayerPrefs.txt");
        // GetFullPath gives a bare file name its folder (the working directory), and the folder is
        // created so the prefs can be written on a first run.
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(prefs)));

        // Reset comes first because it clears LogMessage and TextChanged and resets PlayerPrefs,
        // so the path and both printing handlers must be set after it.
        Engine.Reset();
        PlayerPrefs.FilePath = prefs;
        // Plain log lines print as they are; warnings, errors and exceptions get their type as a
        // prefix, e.g. "Error: ...".
        Engine.LogMessage += (type, text) => Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
        Engine.TextChanged += (t, value) => Console.WriteLine("[" + t.name + "] " + value);
        Scenes.Register();
        Engine.LoadScene("MainMenu");
        // One frame after loading runs the scene's Start methods, so the menu's first output
        // prints before the first command is read.
        Engine.Step(FrameTime);

        string line;
        // Ends on a quit request, from a command or a script, or at the end of input.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // Only a malformed line (a bad number or team, too few arguments) is reported and
            // skipped; any other exception ends the program.
            try { Run(line.Trim()); }
            catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is IndexOutOfRangeException)
            {
                Console.WriteLine("? " + line + " (" + ex.Message + ")");
            }
        }
        return 0;
    }

    static void Run(string line)
    {
        // Blank lines and lines starting with # are skipped, so command files can carry comments.
        if (line.Length == 0 || line.StartsWith("#")) return;
        string[] p = line.Split(' ', 2);
        string rest = p.Length > 1 ? p[1] : "";
        switch (p[0])
        {
            // A missing button was already reported by Find and is not clicked, but the frame
            // still runs.
            case "click": Find<Button>(rest)?.onClick.Invoke(); Frames(FrameTime); break;
            case "type":
                {
                    string[] q = Split(rest);
                    Find<InputField>(q[0])?.Type(q[1]);
                    Frames(FrameTime);
                    break;
                }
            case "set":
                {
                    string[] q = Split(rest);
                    GameObject go = GameObject.Find(q[0]);
                    if (go == null) { Console.WriteLine("? no active object " + q[0]); break; }
                    // Tried in this order; an object with none of these components is left as it
                    // is, with no message.
                    if (go.GetComponent<Slider>() is Slider s) s.value = float.Parse(q[1], CultureInfo.InvariantCulture);
                    else if (go.GetComponent<Toggle>() is Toggle t) t.isOn = bool.Parse(q[1]);
                    else if (go.GetComponent<Dropdown>() is Dropdown d) d.value = int.Parse(q[1]);
                    Frames(FrameTime);
                    break;
                }
            case "press":
            case "hold":
                {
                    // KEY or KEY+KEY+... (keys held together, e.g. dev mode's Alpha7+Alpha8+Alpha9+Alpha0).
                    string[] q = rest.Split(' ');
                    // Each +-separated name is one key, and all of them go down in the same frame.
                    KeyCode[] keys = Array.ConvertAll(q[0].Split('+'), Key);
                    foreach (KeyCode key in keys) Input.Press(key);
                    // A second word is the hold time: "hold W 0.5" keeps the keys down for 30
                    // frames, then releases them and runs one more frame so scripts see the
                    // release.
                    Frames(q.Length > 1 ? float.Parse(q[1], CultureInfo.InvariantCulture) : FrameTime);
                    foreach (KeyCode key in keys) Input.Release(key);
                    Frames(FrameTime);
                    break;
                }
            case "mouse":
                {
                    string[] q = rest.Split(' ');
                    Input.MoveMouse(float.Parse(q[0], CultureInfo.InvariantCulture), float.Parse(q[1], CultureInfo.InvariantCulture));
                    Frames(FrameTime);
                    break;
                }
            case "join":
                {
                    // NAME green|red X Y Z: a second client joins the hosted level.
                    string[] q = rest.Split(' ');
                    // IndexOf gives 0 for green, 1 for red and -1 otherwise, so the team is 1, 2
                    // or 0, and 0 is rejected.
                    int team = Array.IndexOf(new[] { "green", "red" }, q[1].ToLowerInvariant()) + 1;
                    if (team == 0) throw new ArgumentException("the team is green or red");
                    JoiningClient.Join(q[0], team, new Vector3(float.Parse(q[2], CultureInfo.InvariantCulture),
                        float.Parse(q[3], CultureInfo.InvariantCulture), float.Parse(q[4], CultureInfo.InvariantCulture)));
                    Frames(FrameTime);
                    break;
                }
            case "scene": Scenes.Open(rest); Frames(FrameTime); break;
            case "wait": Frames(float.Parse(rest, CultureInfo.InvariantCulture)); break;
            case "show": Show(rest); break;
            // Only sets the flag; the read loop and any running Frames stop on it.
            case "quit": Engine.QuitRequested = true; break;
            default: Console.WriteLine("? unknown command: " + line); break;
        }
    }

    /// <summary>"NAME WITH SPACES VALUE": the object's name is the longest prefix that names an active object.</summary>
    static string[] Split(string rest)
    {
        // Tries prefixes from longest to shortest, cutting only at a space or the end: for "Name
        // Field hello world" it tries the whole text, then "Name Field hello", then "Name Field",
        // which, if active, leaves the value "hello world".
        for (int i = rest.Length; i > 0; i--)
            if ((i == rest.Length || rest[i] == ' ') && GameObject.Find(rest.Substring(0, i)) != null)
                return new[] { rest.Substring(0, i), i < rest.Length ? rest.Substring(i + 1) : "" };
        // No prefix names an active object: the whole text is the name and the value is empty.
        return new[] { rest, "" };
    }

    static T Find<T>(string name) where T : Component
    {
        GameObject go = GameObject.Find(name);
        // Null when no active object has that name or it lacks a T; the message is printed in both
        // cases.
        T c = go != null ? go.GetComponent<T>() : null;
        if (c == null) Console.WriteLine("? no active " + typeof(T).Name + " named " + name);
        return c;
    }

    static KeyCode Key(string name)
    {
        // Enum names come first, ignoring case, so "space" works; any other name goes to
        // Input.KeyFromName.
        if (Enum.TryParse(name, true, out KeyCode k)) return k;
        return Input.KeyFromName(name);
    }

    static void Frames(float seconds)
    {
        // Rounds to whole frames, at least one: 0.5 s is 30 frames, 0.001 s is 1.
        int n = Math.Max(1, (int)Math.Round(seconds / FrameTime));
        for (int i = 0; i < n && !Engine.QuitRequested; i++) Engine.Step(FrameTime);
    }

    static void Show(string name)
    {
        // Unlike the other commands, this sees inactive objects too and prints one line per match.
        GameObject[] all = Engine.FindAll(name);
        if (all.Length == 0) Console.WriteLine("[" + name + "] no such object");
        foreach (GameObject go in all)
        {
            Text text = go.GetComponent<Text>();
            Player_Health health = go.GetComponent<Player_Health>();
            Renderer look = go.GetComponent<Renderer>();
            // "hidden" is added only for a Renderer that is present but disabled.
            Console.WriteLine("[" + name + "] " + (go.activeInHierarchy ? "active" : "inactive") + " position " + go.transform.position + " rotation " + go.transform.eulerAngles
                + (text != null ? " text \"" + text.text + "\"" : "") + (health != null ? " health " + health.health : "") + (look != null && !look.enabled ? " hidden" : ""));
        }
    }
}
