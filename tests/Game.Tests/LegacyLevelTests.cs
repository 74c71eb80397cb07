// The older match-rules, HUD and spawner objects (GAMEMODE, SceneManager, Scene_PlayerSpawner),
// which no level of the example holds: each test builds the scene they are made for, as the host
// would, with the example's building helpers.
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;
using static Scenes;

public class LegacyLevelTests : GameTest
{
    /// <summary>The older spawner with its own team buttons, HUD, lists, scene camera and spawn points.</summary>
    static Scene_PlayerSpawner Spawner()
    {
        GameObject go = Obj("Player Spawner");
        go.AddComponent<NetworkIdentity>();
        Scene_PlayerSpawner spawner = go.AddComponent<Scene_PlayerSpawner>();
        Transform canvas = MakeCanvas("Legacy Team Canvas");
        spawner.GreenTeamButton = MakeButton("Legacy Green Team", canvas, "Green").gameObject;
        spawner.RedTeamButton = MakeButton("Legacy Red Team", canvas, "Red").gameObject;
        spawner.playerListGreenText = MakeText("Legacy Green List", canvas, "No Players");
        spawner.playerListRedText = MakeText("Legacy Red List", canvas, "No Players");
        spawner.toolTip = MakeText("Legacy Tool Tip", canvas).gameObject;
        spawner.PlayerHUD = MakeCanvas("Legacy HUD").gameObject;
        spawner.SceneCamera = Add<Camera>("Legacy Scene Camera").gameObject;
        spawner.SceneCamera.AddComponent<AudioListener>();
        Obj("Green Spawn", Obj("TeamGreenSpawnPoints").transform);
        Obj("Red Spawn", Obj("TeamRedSpawnPoints").transform);
        return spawner;
    }

    [Fact]
    public void N13_GamemodeCountsDownScoresWithALockAndEndsAtTheCap()
    {
        PlayerPrefs.SetFloat("serverRoundTime", 1f);
        PlayerPrefs.SetInt("serverFlagCapLimit", 2);
        HostScene("GAMEMODE Test", () =>
        {
            GameObject go = Obj("GAMEMODE");
            go.AddComponent<NetworkIdentity>();
            go.AddComponent<GAMEMODE>();
            Transform hud = MakeCanvas("Scores");
            MakeText("Text RoundTime", hud);
            MakeText("Text Team1", hud, "0");
            MakeText("Text Team2", hud, "0");
            Spawner();
        });
        GAMEMODE mode = Find<GAMEMODE>("GAMEMODE");
        Run(1f);
        Assert.Equal("0:60", Find<Text>("Text RoundTime").text);
        Run(1f);
        Assert.Equal("0:59", Find<Text>("Text RoundTime").text);

        mode.CTFChangeScore(1, 1);
        mode.CTFChangeScore(1, 1);
        Assert.Equal("1", Find<Text>("Text Team1").text);
        Assert.False(Logged("END GAME"));
        Run(5.1f);
        mode.CTFChangeScore(1, 1);
        Assert.Equal("2", Find<Text>("Text Team1").text);
        Assert.True(Logged("END GAME"));
        Assert.True(Find("Legacy Scene Camera").activeSelf);
        Run(20.1f);
        Assert.False(NetworkServer.active);
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }
}
