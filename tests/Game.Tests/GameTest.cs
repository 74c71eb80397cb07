// The base of every test: a fresh engine with the example's scenes, the log and the screen (Text
// changes) captured, and no exception allowed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected const float Frame = 1f / 60f;
    protected readonly List<string> Log = new List<string>();

    // Socket callbacks run on the thread pool; enough threads that a waiting test doesn't hold them up.
    static GameTest() { ThreadPool.SetMinThreads(16, 16); }

    protected GameTest()
    {
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        Engine.Reset();
        // The same draws every run, so that a test's result does not depend on chance.
        UnityEngine.Random.InitState(1);
        Scenes.Register();
        Engine.LogMessage += (type, text) => { lock (Log) Log.Add(text); };
    }

    protected void Load(string scene)
    {
        Engine.LoadScene(scene);
        Engine.Step(Frame);
    }

    /// <summary>From the menu: the first host button, then Host; the lobby is loaded.</summary>
    protected void HostLobby()
    {
        Load("MainMenu");
        Click("Button Host First");
        Click("Button Host");
        Run(0.5f);
        Assert.Equal("Level0_Lobby", Application.loadedLevelName);
    }

    protected static Player_ID LocalPlayer()
    {
        return UnityEngine.Object.FindObjectsOfType<Player_ID>().Single(p => p.isLocalPlayer);
    }

    /// <summary>Hosts as "Ann", loads the Town CTF level from the escape menu; with a team's button, joins it and returns the spawned player.</summary>
    protected Player_ScriptsRef HostTownCtf(string team = null)
    {
        PlayerPrefs.SetString("Player Name", "Ann");
        HostLobby();
        Press(KeyCode.Escape);
        Click("Button Load Town CTF");
        Run(0.5f);
        Assert.Equal("Level1_Town_CTF", Application.loadedLevelName);
        if (team == null) return null;
        Click(team);
        Run(1f);
        return LocalPlayer().GetComponent<Player_ScriptsRef>();
    }

    /// <summary>Opens one of the start's scenes for objects no level holds, as the start's scene command
    /// does: from the menu, hosted where its scripts need the network.</summary>
    protected void OpenScene(string name)
    {
        Load("MainMenu");
        Scenes.Open(name);
        Engine.Step(Frame);
        Assert.Equal(name, Application.loadedLevelName);
    }

    protected static void Run(float seconds) { Engine.Run(seconds, Frame); NoteSockets(); }

    protected static GameObject Find(string name)
    {
        GameObject go = GameObject.Find(name);
        Assert.True(go != null, "no active object " + name);
        return go;
    }

    protected static T Find<T>(string name) where T : Component { return Find(name).GetComponent<T>(); }

    protected static void Click(string name) { NoteSockets(); Find<Button>(name).onClick.Invoke(); Engine.Step(Frame); }
    protected static void Type(string name, string text) { Find<InputField>(name).Type(text); Engine.Step(Frame); NoteSockets(); }

    protected static void Press(KeyCode key, float seconds = Frame)
    {
        Input.Press(key);
        Run(seconds);
        Input.Release(key);
        Engine.Step(Frame);
    }

    protected bool Logged(string text) { lock (Log) return Log.Any(l => l.Contains(text)); }

    /// <summary>The angle in degrees between two rotations.</summary>
    protected static float Angle(Quaternion a, Quaternion b)
    {
        float dot = Math.Min(1f, Math.Abs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w));
        return (float)(2.0 * Math.Acos(dot) * 180.0 / Math.PI);
    }

    protected static object Field(object target, string name)
    {
        return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }

    static readonly HashSet<UdpClient> sockets = new HashSet<UdpClient>();

    /// <summary>Notes the sockets the scripts hold now (a menu that is left keeps its socket open).</summary>
    protected static void NoteSockets()
    {
        foreach (MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
            foreach (FieldInfo f in mb.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                if (f.FieldType == typeof(UdpClient) && f.GetValue(mb) is UdpClient udp) sockets.Add(udp);
    }

    /// <summary>Closes the sockets the scene's scripts opened, as the end of the program would.</summary>
    protected static void CloseSockets()
    {
        NoteSockets();
        foreach (UdpClient udp in sockets) udp.Close();
        // A pending receive's callback then runs on the closed socket and logs; let it end here.
        if (sockets.Count > 0) Thread.Sleep(200);
        sockets.Clear();
    }

    public void Dispose()
    {
        string[] exceptions = Engine.Exceptions.ToArray();
        CloseSockets();
        Engine.Reset();
        Assert.True(exceptions.Length == 0, string.Join("\n", exceptions));
    }
}
