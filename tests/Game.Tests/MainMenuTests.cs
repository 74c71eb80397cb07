// The main menu's jobs (M1-M12), each through the example's scene "MainMenu".
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

public class MainMenuTests : GameTest
{
    [Fact]
    public void M1_SettingsAreSavedAndShownOnTheNextRun()
    {
        // A temporary file backs PlayerPrefs, so the settings outlive the simulated restart;
        // finally deletes the file even when an assert fails.
        string file = Path.GetTempFileName();
        try
        {
            PlayerPrefs.FilePath = file;
            Load("MainMenu");
            Type("InputField Player Name", "Ann");
            // The server name is left empty, and after the restart the preference reads "Server
            // Name", so an empty name falls back to that text.
            Type("InputField Server Name", "");
            Type("InputField IP", "127.0.0.1");
            Find<Slider>("Slider Round Time").value = 5;
            Find<Slider>("Slider Flag Capture Limit").value = 4;
            Find<Toggle>("Toggle Friendly Fire").isOn = false;
            Find<Toggle>("Toggle Blood Effects").isOn = false;
            // Dropdown index 1 is saved as the string "CTF", not as its index.
            Find<Dropdown>("Dropdown Game Mode").value = 1;
            Assert.Equal("Round Time: 5 Minutes", Find<Text>("Text Round Time").text);
            Assert.Equal("Flag Capture Limit: 4", Find<Text>("Text Flag Capture Limit").text);
            Assert.Equal(0, PlayerPrefs.GetInt("FriendlyFire_0off_1on"));
            Assert.Equal("CTF", PlayerPrefs.GetString("dropdownGameMode"));

            // The volume is set straight in PlayerPrefs, not through a control, to show that
            // loading the menu applies the saved volume to AudioListener.
            PlayerPrefs.SetFloat("Game Volume", 0.3f);

            // A second run of the program reads the same file.
            Engine.Reset();
            // Reset clears the engine, so scenes are registered and the prefs file is set again
            // before the menu loads a second time.
            Scenes.Register();
            PlayerPrefs.FilePath = file;
            Load("MainMenu");
            Assert.Equal("Ann", Find<Text>("InputField Player Name Text").text);
            Assert.Equal("127.0.0.1", Find<Text>("InputField IP Text").text);
            Assert.Equal("Server Name", PlayerPrefs.GetString("Server Name"));
            Assert.Equal(5f, Find<Slider>("Slider Round Time").value);
            Assert.Equal("Round Time: 5 Minutes", Find<Text>("Text Round Time").text);
            Assert.Equal("Flag Capture Limit: 4", Find<Text>("Text Flag Capture Limit").text);
            Assert.False(Find<Toggle>("Toggle Friendly Fire").isOn);
            Assert.False(Find<Toggle>("Toggle Blood Effects").isOn);
            Assert.Equal(1, Find<Dropdown>("Dropdown Game Mode").value);
            Assert.Equal(0.3f, AudioListener.volume);
        }
        finally { File.Delete(file); }
    }

    [Fact]
    public void M2_HostStartsTheHostAndAsksForTheLobby()
    {
        Load("MainMenu");
        // The Host button does not exist until Host First is clicked, which swaps that button for
        // Host and Host Internet.
        Assert.Null(GameObject.Find("Button Host"));
        Click("Button Host First");
        Assert.Equal("Host", Find("Button Host").GetComponentInChildren<Text>().text);
        Assert.Equal("Host Internet", Find("Button Host Internet").GetComponentInChildren<Text>().text);
        Assert.Null(GameObject.Find("Button Host First"));
        Click("Button Host");
        // The click alone starts both server and client and names Level0_Lobby as the network
        // scene, with no time run.
        Assert.True(NetworkServer.active && NetworkClient.active);
        Assert.Equal("Level0_Lobby", NetworkManager.networkSceneName);
    }

    [Fact]
    public void M3_HostInternetCreatesAMatchThatTheMenuLists()
    {
        Load("MainMenu");
        Type("InputField Server Name", "Ann's Game");
        Click("Button Host First");
        Click("Button Host Internet");
        // Half a second lets the lobby load after the match is created under the typed server
        // name.
        Run(0.5f);
        Assert.True(NetworkServer.active);
        Assert.Equal("Level0_Lobby", Application.loadedLevelName);

        // Back in the menu, its 2 s check lists the match.
        Click("Button Exit To Menu");
        // The menu checks for matches every 2 s, so 2.1 s ensures at least one check after
        // returning.
        Run(2.1f);
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.Contains(Find<NetworkManager>("_NetworkManager").matches, m => m.name == "Ann's Game");
    }

    [Fact]
    public void M4_JoinByIpTriesTheAddressAndFails()
    {
        Load("MainMenu");
        Type("InputField IP", "127.0.0.1");
        // Join by IP uses the typed address on port 7777. Nothing listens there, so after about a
        // second the connection fails and the client is inactive.
        Click("Button Join By IP");
        NetworkManager net = Find<NetworkManager>("_NetworkManager");
        Assert.Equal("127.0.0.1", net.networkAddress);
        Assert.Equal(7777, net.networkPort);
        Assert.True(Logged("client connecting to 127.0.0.1:7777") && Logged("join method called"));
        Run(1.1f);
        Assert.True(Logged("could not connect to 127.0.0.1:7777"));
        Assert.False(NetworkClient.active);
    }

    [Fact]
    public void M5_DedicatedServerRegistersAndAClientStoresItsAddress()
    {
        // With no host in the master list, a client connects to the address saved before.
        PlayerPrefs.SetString("LastDedServerIP", "127.0.0.1");
        Load("MainMenu");
        // With no host in the master list, after 4.1 s the menu connects to the saved address on
        // port 7776.
        Run(4.1f);
        Assert.True(Logged("Network.Connect: 127.0.0.1:7776"));

        // The next run of the program.
        CloseSockets();
        Engine.Reset();
        Scenes.Register();
        Load("MainMenu");
        // F12 starts a dedicated server that is active both as NetworkServer and as a Network
        // server on port 7777, and it registers one host under its game type.
        Press(KeyCode.F12);
        Assert.True(NetworkServer.active && Network.isServer);
        Assert.Equal(7777, NetworkManager.singleton.networkPort);
        MasterServer.RequestHostList("plaToonDedServer");
        Assert.Equal("plaToon Public Server", Assert.Single(MasterServer.PollHostList()).gameName);

        // A client's menu polls the master list and keeps the host's address.
        Run(0.5f);
        Click("Button Exit To Menu");
        // After 7.1 s back in the menu, the client has polled the master list and saved the host's
        // address as LastDedServerIP.
        Run(7.1f);
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.Equal("127.0.0.1", PlayerPrefs.GetString("LastDedServerIP"));
    }

    [Fact]
    public void M6_ModelButtonsStoreThePlayerModel()
    {
        Load("MainMenu");
        Click("Button Player Model Rebel");
        Assert.Equal("Rebel", PlayerPrefs.GetString("Player Model"));
        Click("Button Player Model US");
        Assert.Equal("US", PlayerPrefs.GetString("Player Model"));
    }

    [Fact]
    public void M7_FeedbackReachesTheSmtpServer()
    {
        // The listener sits on the scenes' SMTP port. Its session runs on a second thread, so the
        // test thread can drive the menu, and Join waits at most 5 s for it.
        var server = new TcpListener(IPAddress.Loopback, Scenes.SmtpPort);
        server.Start();
        string received = null;
        var thread = new Thread(() => received = SmtpSession(server));
        thread.Start();
        try
        {
            Load("MainMenu");
            Type("InputField Player Name", "Ann");
            Type("InputField Send Me Message", "Great game");
            Click("Button Send Me Message");
            Assert.True(thread.Join(5000));
            // The mail body is the message, then " Sent From: " and the player name, and the field
            // then shows a thank-you.
            Assert.Contains("Great game Sent From: Ann", received);
            Assert.Equal("Sent! Thank you", Find<Text>("InputField Send Me Message Text").text);
        }
        finally { server.Stop(); }
    }

    /// <summary>One SMTP conversation: answers each command and returns the message data.</summary>
    static string SmtpSession(TcpListener server)
    {
        using TcpClient c = server.AcceptTcpClient();
        // SMTP lines end in CRLF, and AutoFlush sends each reply before the next read, so the
        // client is never left waiting for a buffered answer.
        var reader = new StreamReader(c.GetStream(), Encoding.ASCII);
        var writer = new StreamWriter(c.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
        var data = new StringBuilder();
        // The 220 greeting goes out first, because the client waits for it before sending any
        // command.
        writer.WriteLine("220 localhost");
        for (string line; (line = reader.ReadLine()) != null;)
        {
            // Every command except DATA and QUIT gets 250. After DATA, the lines up to a lone "."
            // are collected and the session ends.
            if (line.StartsWith("DATA"))
            {
                writer.WriteLine("354 go on");
                // A null line also ends the loop, so a dropped connection returns whatever body
                // arrived.
                for (string d; (d = reader.ReadLine()) != "." && d != null;) data.AppendLine(d);
                writer.WriteLine("250 queued");
                break;
            }
            else if (line.StartsWith("QUIT")) { writer.WriteLine("221 bye"); break; }
            else writer.WriteLine("250 ok");
        }
        // The result is empty if the client quits or disconnects before DATA.
        return data.ToString();
    }

    [Fact]
    public void M8_LinksLogTheirAddressAndEscapeQuits()
    {
        Load("MainMenu");
        Click("Button Homepage");
        // Link buttons only log their address here, and Escape in the main menu sets the engine's
        // quit request.
        Click("Button SM YouTube");
        Assert.True(Logged("OpenURL: http://www.studio.example"));
        Assert.True(Logged("OpenURL: https://www.youtube.com/playlist"));
        Press(KeyCode.Escape);
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void M9_LightsFadeInAndThePiecesTurn()
    {
        Load("MainMenu");
        float cameraYaw = Find("Main Camera").transform.eulerAngles.y;
        Run(2.5f);
        Assert.InRange(Find<Light>("Sun").intensity, 0.38f, 0.42f);
        Assert.InRange(Find("Sun").transform.localEulerAngles.x, 11.5f, 13.5f);
        Assert.InRange(Find("Spinning Center Piece").transform.eulerAngles.y, 73f, 78f);
        // Yaw is taken modulo 360 so a wrap past zero still counts: a start of 350 and an end of
        // 12.5 give (12.5 - 350 + 360) % 360 = 22.5.
        Assert.InRange((Find("Main Camera").transform.eulerAngles.y - cameraYaw + 360f) % 360f, 21.5f, 23.5f);
    }

    [Fact]
    public void M10_MenuCharacterShowsItsModelAimsAndSmiles()
    {
        Load("MainMenu");
        Assert.Null(GameObject.Find("Model Rebel"));
        // The US model shows by default and the Rebel model is absent.
        Assert.NotNull(GameObject.Find("Model US"));
        Run(1f);
        Assert.InRange(Find<Light>("Character Light 1").intensity, 0.1f, 1.1f);
        Transform helper = Find("Weapon Aim Helper").transform;
        Quaternion before = helper.rotation;
        Input.MoveMouse(300f, 100f);
        Run(0.5f);
        // Moving the mouse turns the aim helper by more than 5 degrees, and the weapon follows it
        // to within 2 degrees.
        Assert.True(Angle(before, helper.rotation) > 5f);
        Assert.True(Angle(helper.rotation, Find("Weapon").transform.rotation) < 2f);
        SkinnedMeshRenderer face = Find<SkinnedMeshRenderer>("Face US");
        // Clicks repeat up to 20 times, 1 s apart, until the two blend shape weights add up to at
        // least 30, because one click may not be enough.
        for (int i = 0; i < 20 && face.GetBlendShapeWeight(0) + face.GetBlendShapeWeight(1) < 30f; i++)
        {
            Press(KeyCode.Mouse0);
            Run(1f);
        }
        Assert.True(face.GetBlendShapeWeight(0) + face.GetBlendShapeWeight(1) >= 30f);
    }

    [Fact]
    public void M11_TheSeedBecomesATree()
    {
        Load("MainMenu");
        Vector3 seed = Find("Tree Seed").transform.position;
        Run(5.1f);
        Assert.Null(GameObject.Find("Tree Seed"));
        // After 5.1 s the seed is gone and an oak or a pine clone stands exactly where it was.
        GameObject tree = GameObject.Find("Menu Tree Oak(Clone)") ?? GameObject.Find("Menu Tree Pine(Clone)");
        Assert.NotNull(tree);
        Assert.Equal(seed, tree.transform.position);
    }

    [Fact]
    public void M12_TheMenuHearsABeacon()
    {
        Load("MainMenu");
        // The menu runs 0.2 s before the beacon is sent, so it is already listening.
        Run(0.2f);
        // A hosting level's beacon: "GameServer" to the group, as _LevelSettingsToPlayer sends it.
        using (var udp = new UdpClient())
        {
            byte[] data = Encoding.ASCII.GetBytes("GameServer");
            udp.Send(data, data.Length, new IPEndPoint(IPAddress.Parse("224.0.0.224"), 5100));
        }
        MainMenu menu = Find<MainMenu>("Main Menu");
        // Up to 100 waits of 20 ms, about 2 s, run without stepping the engine, while the private
        // field server_ip is read until it is set.
        for (int i = 0; i < 100 && Field(menu, "server_ip") == null; i++) Thread.Sleep(20);
        Assert.Equal("127.0.0.1", Field(menu, "server_ip"));
    }

    /// <summary>The LAN test scripts, each in the start's scene made for it: O beacons as a hosting
    /// level does, and P hears it.</summary>
    [Fact]
    public void M12_SearchForLanGamesAttemptHearsABeaconWithP()
    {
        OpenScene("LAN Search");
        Press(KeyCode.O);
        Press(KeyCode.P);
        // O starts the beacon and P the listener; the loop sleeps and steps the engine up to 100
        // times until the loopback server is logged.
        for (int i = 0; i < 100 && !Logged("Server: 127.0.0.1"); i++) { Thread.Sleep(10); Engine.Step(Frame); }
        Assert.True(Logged("Server: 127.0.0.1"));
    }

    [Fact]
    public void M12_LanServerSearchAttept3HearsABeaconWithP()
    {
        OpenScene("LAN Search 3");
        // Here P is pressed twice: the first press starts the client, O then beacons, and after
        // 200 ms the second P logs the address and the port heard.
        Press(KeyCode.P);
        Assert.True(Logged("Starting Game Client"));
        Press(KeyCode.O);
        Thread.Sleep(200);
        Press(KeyCode.P);
        Assert.True(Logged("127.0.0.1") && Logged("5000"));
    }
}
