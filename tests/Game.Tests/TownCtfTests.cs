// The jobs of the Town CTF level: the round clock, the teams, the new client's settings, level
// changes, dropped players and dev mode (N3, N6-N8, N10, N15).
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Checks the level-wide jobs of the lobby and Town CTF scenes: the round clock, saved server
/// settings, level changes, team spawns, first-spawn setup, removal of players that stop answering,
/// and dev mode. Each test hosts through the base class's HostTownCtf or HostLobby. It drives the
/// UI by object name or by keys, then reads the results from PlayerPrefs, the scene's
/// _LevelSettingsToPlayer and the local player. Spawned looks the local player up again each time,
/// because a team change brings in a new one.
/// </summary>
public class TownCtfTests : GameTest
{
    static Player_ScriptsRef Spawned()
    {
        return LocalPlayer().GetComponent<Player_ScriptsRef>();
    }

    [Fact]
    public void N3_TheRoundClockCountsDownAndTheMatchEnds()
    {
        // With the saved round time at 1, the clock first reads 0:60 and a second later 0:59.
        // About 60 s in, the tie text appears, and some 8 s after that the lobby is loaded.
        PlayerPrefs.SetFloat("serverRoundTime", 1f);
        HostTownCtf();
        Click("Green Team");
        Run(0.8f);
        Assert.Equal("0:60", Find<Text>("Text RoundTime").text);
        Run(1f);
        Assert.Equal("0:59", Find<Text>("Text RoundTime").text);
        Run(58.5f);
        Assert.NotNull(GameObject.Find("Text Tie"));
        Run(8.2f);
        Assert.Equal("Level0_Lobby", Application.loadedLevelName);
    }

    [Fact]
    public void N6_ServerSettingsAreSavedAndSynced()
    {
        HostLobby();
        _LevelSettingsToPlayer ls = Object.FindObjectOfType<_LevelSettingsToPlayer>();
        // The slider and toggle values are set directly in code. A tenth of a second later they
        // must be saved to PlayerPrefs and copied to the level settings and their labels.
        Find<Slider>("Slider Round Time").value = 5;
        Find<Slider>("Slider Flag Caps To Win").value = 4;
        Find<Toggle>("Toggle Friendly Fire").isOn = false;
        Run(0.1f);
        Assert.Equal(5f, PlayerPrefs.GetFloat("serverRoundTime"));
        Assert.Equal("Round Time: 5 Minutes", Find<Text>("Text Round Time").text);
        Assert.Equal(4, PlayerPrefs.GetInt("serverFlagCapLimit"));
        Assert.Equal(4, ls.flagCapsToWin);
        Assert.Equal("4 Flags To Win", ls.flagsToWinText.text);
        Assert.Equal(0, PlayerPrefs.GetInt("FriendlyFire_0off_1on"));
        Assert.False(ls.friendlyFire);
    }

    [Fact]
    public void N6_LoadButtonsF12AndThePadChangeTheLevel()
    {
        HostTownCtf();
        // F12 returns to the lobby. Standing on the Town CTF pad then loads that level again.
        Press(KeyCode.F12);
        Run(0.5f);
        Assert.Equal("Level0_Lobby", Application.loadedLevelName);
        Run(1f);
        LocalPlayer().transform.position = Find("Level Pad Town CTF").transform.position + Vector3.up;
        Run(0.5f);
        Assert.Equal("Level1_Town_CTF", Application.loadedLevelName);
    }

    [Fact]
    public void N6_TheLobbyReloadsWhenNoPlayerHasATeam()
    {
        HostLobby();
        // The only player is destroyed, so no one has a team. Within 30 s the lobby reloads, and a
        // new _LevelSettingsToPlayer instance shows the scene was loaded again.
        Object.Destroy(LocalPlayer().gameObject);
        _LevelSettingsToPlayer before = Object.FindObjectOfType<_LevelSettingsToPlayer>();
        Run(30f);
        Assert.Equal("Level0_Lobby", Application.loadedLevelName);
        Assert.NotSame(before, Object.FindObjectOfType<_LevelSettingsToPlayer>());
    }

    [Fact]
    public void N7_TeamButtonsSpawnTheTeamsKitAndChangingTeamRespawns()
    {
        HostTownCtf();
        Click("Green Team");
        Run(1f);
        Player_ScriptsRef green = Spawned();
        Assert.Equal(1, green.playerTeamScript.team1or2);
        Assert.Equal("M4", green.playerPickupItemsScript.EquipedItem);
        Assert.Equal("US", green.GetComponent<Player_Meshes>().playerModel);
        // The spawn-bounds check tests the feet, one unit below the position.
        Assert.True(Object.FindObjectOfType<_LevelSettingsToPlayer>().spawnBoundsTeam1MeshRend.bounds.Contains(green.transform.position - Vector3.up));

        Press(KeyCode.Escape);
        Click("Red Team");
        Run(1f);
        // Changing team kills the green player first. Six seconds later a new red player has
        // spawned with the AK and the Rebel model.
        Assert.True(green.playerHealthScript.isDead);
        Run(6f);
        Player_ScriptsRef red = Spawned();
        Assert.NotSame(green, red);
        Assert.Equal(2, red.playerTeamScript.team1or2);
        Assert.Equal("AK", red.playerPickupItemsScript.EquipedItem);
        Assert.Equal("Rebel", red.GetComponent<Player_Meshes>().playerModel);
    }

    [Fact]
    public void N8_ANewPlayerGetsTheServersSettingsAfterTwoSeconds()
    {
        HostTownCtf();
        _LevelSettingsToPlayer ls = Object.FindObjectOfType<_LevelSettingsToPlayer>();
        Click("Green Team");
        Run(1f);
        // The first-spawn flag is still set one second after spawning and cleared by 2.2 s, when
        // the win tooltip shows.
        Assert.True(ls.isFirstTimeSpawning);
        Run(1.2f);
        Assert.False(ls.isFirstTimeSpawning);
        Assert.Equal("Capture 3 flags to win! (Tool Tip)", ls.toolTipText.text);
    }

    [Fact]
    public void N10_APlayerThatAnswersStaysAndOneThatDoesNotIsRemoved()
    {
        HostLobby();
        Player_ScriptsRef bob = JoiningClient.Join("Bob", 1, new Vector3(3f, 1f, 3f));
        Run(1f);
        // Alpha6 starts a check. After 6.4 s both players remain, since Bob still answers.
        Press(KeyCode.Alpha6);
        Run(6.4f);
        Assert.NotNull(LocalPlayer());
        Assert.True(bob != null);
        // Bob's machine is gone: his player no longer answers.
        Object.Destroy(GameObject.Find("Client Bob"));
        Press(KeyCode.Alpha6);
        // With Bob's client object gone, his player survives the first 3.2 s and is gone after 6.4
        // s.
        Run(3.2f);
        Assert.NotNull(LocalPlayer());
        Assert.True(bob != null);
        Run(3.2f);
        Assert.True(bob == null);
    }

    [Fact]
    public void N15_DevModeFliesAndSpawnsItems()
    {
        HostLobby();
        // Holding 7, 8 and 9 while tapping 0 turns dev mode on.
        Input.Press(KeyCode.Alpha7); Input.Press(KeyCode.Alpha8); Input.Press(KeyCode.Alpha9);
        Press(KeyCode.Alpha0);
        Input.Release(KeyCode.Alpha7); Input.Release(KeyCode.Alpha8); Input.Release(KeyCode.Alpha9);
        Assert.True(Logged("Dev Mode On"));
        Run(1f);

        Rigidbody body = LocalPlayer().GetComponent<Rigidbody>();
        Vector3 start = body.position;
        // Half a second of Mouse4 flies the body more than 20 m.
        Press(KeyCode.Mouse4, 0.5f);
        Assert.True(Vector3.Distance(start, body.position) > 20f);

        int drops = GameObject.FindGameObjectsWithTag("Drop").Length;
        // F1 adds exactly five objects tagged Drop, and F4 spawns a ParaCrate.
        Press(KeyCode.F1);
        Run(0.2f);
        Assert.Equal(drops + 5, GameObject.FindGameObjectsWithTag("Drop").Length);
        Press(KeyCode.F4);
        Assert.NotNull(Object.FindObjectOfType<ParaCrate>());
    }

    [Fact]
    public void N15_AdminButtonsLoadTheLevelThroughThePlayersCommands()
    {
        PlayerPrefs.SetString("Player Name", "Ann");
        HostLobby();
        Run(0.5f);
        _LevelSettingsToPlayer ls = Object.FindObjectOfType<_LevelSettingsToPlayer>();
        // On a client the level's own listener does nothing for an admin; only the player's commands load.
        ls.buttonLoadDesertTownCTF.onClick.RemoveAllListeners();
        // SetButtonsForAdmin wires the player's commands to the buttons. That lets the Town CTF
        // button load the level even after the level's own listener is removed.
        LocalPlayer().GetComponent<Player_Admin>().SetButtonsForAdmin();
        Press(KeyCode.Escape);
        Click("Button Load Town CTF");
        Run(0.5f);
        Assert.Equal("Level1_Town_CTF", Application.loadedLevelName);
    }
}
