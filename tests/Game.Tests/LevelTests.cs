// The level's own jobs (N): hosting leads into the lobby; the world objects of the level.
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

public class LevelTests : GameTest
{
    [Fact]
    public void N1_HostingSpawnsTheNamedPlayerInTheLobby()
    {
        // Hosting from the main menu only creates the lobby's player after simulated time passes,
        // so one second is run before the local player is looked up.
        Load("MainMenu");
        Type("InputField Player Name", "Ann");
        Click("Button Host First");
        Click("Button Host");
        Run(1f);
        Player_ID player = LocalPlayer();
        // The object's name is built from its network id, so netId 1 gives "Player 1", while the
        // typed name is kept apart in playerCustomName.
        Assert.Equal("Player " + player.netId, player.name);
        Assert.Equal("Ann", player.playerCustomName);
        Assert.Equal("0 Kills", Object.FindObjectOfType<_LevelSettingsToPlayer>().killsText.text);
        Assert.Null(GameObject.Find("CanvasEscapeMenu"));
        // The players list is only checked with the escape menu open, and the expected text puts a
        // newline after every name, including the last.
        Press(KeyCode.Escape);
        Assert.Equal("Players:\nAnn\n", Find<Text>("Text Players").text);
    }

    [Fact]
    public void N2_TheNameFieldRenamesThePlayer()
    {
        HostLobby();
        // Typing in the lobby's own name field renames the live player and also saves the name
        // under "Player Name" right away, with no time run in between.
        Type("InputField Player Name", "Bob");
        Assert.Equal("Bob", LocalPlayer().playerCustomName);
        Assert.Equal("Bob", PlayerPrefs.GetString("Player Name"));
        Assert.Null(GameObject.Find("CanvasEscapeMenu"));
        Press(KeyCode.Escape);
        Assert.Equal("Players:\nBob\n", Find<Text>("Text Players").text);
    }

    [Fact]
    public void N4_EscapeAndTabOpenAndCloseTheMenu()
    {
        // The name is saved before hosting, so the lobby player starts with a known name.
        PlayerPrefs.SetString("Player Name", "Ann");
        HostLobby();
        Assert.Null(GameObject.Find("CanvasEscapeMenu"));
        Press(KeyCode.Escape);
        Assert.NotNull(GameObject.Find("CanvasEscapeMenu"));
        Assert.True(Cursor.visible);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        // On a host, the ping reads 0 and the server line shows the loopback address.
        Assert.Equal("Ping: 0", Find<Text>("Ping Text").text);
        Assert.Equal("Server IP 127.0.0.1", Find<Text>("ServerIP Text").text);
        Assert.StartsWith("FPS ", Find<Text>("Text FPS").text);
        Press(KeyCode.Escape);
        Assert.Null(GameObject.Find("CanvasEscapeMenu"));
        // Closing the menu locks the cursor again, undoing the free cursor that opening it gave.
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        // Tab is held down rather than pressed: the menu stays open while the key is down and is
        // gone within 0.1 s of its release.
        Input.Press(KeyCode.Tab);
        Run(0.2f);
        Assert.NotNull(GameObject.Find("CanvasEscapeMenu"));
        Input.Release(KeyCode.Tab);
        Run(0.1f);
        Assert.Null(GameObject.Find("CanvasEscapeMenu"));
    }

    [Fact]
    public void N5_InGameOptionsAreSavedAndTakeEffect()
    {
        // HostTownCtf hosts the Town CTF level with the local player on the given team and returns
        // that player's script references.
        Player_ScriptsRef me = HostTownCtf("Green Team");
        // A shot at Bob, who joined in front, leaves blood.
        JoiningClient.Join("Bob", 2, me.transform.position + new Vector3(0f, 0f, 6f));
        Run(0.3f);
        Press(KeyCode.Mouse0);
        Run(0.3f);
        Assert.NotEmpty(GameObject.FindGameObjectsWithTag("Blood"));
        Press(KeyCode.Escape);
        // The slider value is saved unchanged and also scales the turn speed, so 0.3 gives a
        // rotateSpeed of 30 and the label "0.30" with two decimals.
        Find<Slider>("Slider player sens").value = 0.3f;
        Assert.Equal(0.3f, PlayerPrefs.GetFloat("playerMouseSensitivity"));
        Assert.Equal(30f, LocalPlayer().GetComponent<PlayerMovement>().rotateSpeed, 3);
        Assert.Equal("Player Mouse Sensitivity 0.30", Find<Text>("Text player mouse").text);
        Find<Slider>("Slider Audio Volume").value = 0.5f;
        Assert.Equal(0.5f, AudioListener.volume);

        // Switching blood off also removes blood that is already there within 0.1 s, and saves 0
        // as the setting.
        Find<Toggle>("Toggle Blood Effects").isOn = false;
        Run(0.1f);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Blood"));
        Assert.Equal(0, PlayerPrefs.GetInt("BloodEffects_0off_1on"));
        // Switching tooltips off removes the tooltip canvas at once, with no time run.
        Find<Toggle>("Toggle ToolTips").isOn = false;
        Assert.Null(GameObject.Find("CanvasToolTip"));
        Assert.Equal(0, PlayerPrefs.GetInt("ToolTip"));
    }

    [Fact]
    public void N9_TheExitButtonStopsTheHostAndShowsTheMenu()
    {
        HostLobby();
        // Exit stops both the server and the client, and after the main menu loads its first host
        // button shows again.
        Click("Button Exit To Menu");
        Run(0.2f);
        Assert.False(NetworkServer.active || NetworkClient.active);
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.NotNull(GameObject.Find("Button Host First"));
    }

    [Fact]
    public void N11_NetworkObjectsAndTheirCollidersGetUniqueNames()
    {
        HostLobby();
        Run(0.5f);
        // Single() makes the test fail if the lobby holds no NetworkIDSync object or more than
        // one.
        GameObject crate = Object.FindObjectsOfType<NetworkIDSync>().Single().gameObject;
        // Names are "u" plus the netId, and the child collider adds "c0", so netId 5 gives "u5"
        // and "u5c0".
        string name = "u" + crate.GetComponent<NetworkIdentity>().netId;
        Assert.Equal(name, crate.name);
        Assert.Equal(name + "c0", crate.GetComponentInChildren<BoxCollider>().name);
    }

    [Fact]
    public void N16_TheSunTurnsAndTheLightsSwitchAtNight()
    {
        HostLobby();
        Light sun = Find<Light>("Directional Light");
        Vector3 start = sun.transform.forward;
        Run(2f);
        // Two seconds turn the sun by about 7 degrees; the range of 6.5 to 7.5 allows for frame
        // steps.
        Assert.InRange(Vector3.Angle(start, sun.transform.forward), 6.5f, 7.5f);
        Assert.True(Logged("Spring") && Logged("Summer"));
        Assert.True(sun.enabled && !Find<Light>("Street Light 1").enabled);
        // After 8 s in total the cycle has reached night: the sun is off, the night lights are on
        // and the ambient intensity drops to 0.2.
        Run(6f);
        Assert.True(Logged("Night"));
        Assert.False(sun.enabled);
        Assert.True(Find<Light>("Street Light 1").enabled && Find<Light>("Moon").enabled && Find<Light>("Character Light").enabled);
        Assert.Equal(0.2f, RenderSettings.ambientIntensity);
    }

    [Fact]
    public void N17_ABoundaryWallPushesABodyBack()
    {
        HostLobby();
        var body = new GameObject("Falling Box");
        // The box starts at z -92 and moves away at -2 with no gravity. After one second its z
        // velocity must be about +8, so the wall both reversed it and sped it up.
        body.transform.position = new Vector3(0f, 5f, -92f);
        body.AddComponent<BoxCollider>();
        Rigidbody rb = body.AddComponent<Rigidbody>();
        rb.useGravity = false;
        rb.velocity = new Vector3(0f, 0f, -2f);
        Run(1f);
        Assert.InRange(rb.velocity.z, 7.9f, 8.1f);
    }

    [Fact]
    public void N18_F7LabelsEveryNetworkedObject()
    {
        HostLobby();
        // Town CTF is loaded so the count also covers the level's own networked objects, such as
        // its flag bases.
        Click("Button Load Town CTF");
        Run(0.5f);
        Press(KeyCode.F7);
        int ids = Object.FindObjectsOfType<NetworkIdentity>().Length;
        Assert.True(Logged("Number of Net IDs in scene :" + ids));
        // F7 adds one Debug-tagged label for each NetworkIdentity, whose text is that object's
        // name; a second F7 removes them all within 0.1 s.
        Assert.Equal(ids, GameObject.FindGameObjectsWithTag("Debug").Length);
        Assert.Contains(Object.FindObjectsOfType<Text>(), t => t.text == "FlagBaseTeam1_Prefab");
        Press(KeyCode.F7);
        Run(0.1f);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Debug"));
    }

    [Fact]
    public void N19_ATooltipShowsAndClears()
    {
        HostLobby();
        _LevelSettingsToPlayer ls = Object.FindObjectOfType<_LevelSettingsToPlayer>();
        Run(3f);
        // Shown text gets " (Tool Tip)" appended. A second call while one is showing leaves the
        // first in place, and after its 2 s the text clears to empty.
        ls.ToolTip("Press E to start lift", 2f, 1);
        Assert.Equal("Press E to start lift (Tool Tip)", Find<Text>("ToolTip Text").text);
        ls.ToolTip("Another", 2f, 1);
        Assert.Equal("Press E to start lift (Tool Tip)", Find<Text>("ToolTip Text").text);
        Run(2.1f);
        Assert.Equal("", Find<Text>("ToolTip Text").text);
    }
}
