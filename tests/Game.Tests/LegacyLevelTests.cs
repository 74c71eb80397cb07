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

    [Fact]
    public void N14_SceneManagerHudAndTheOlderSpawnerAddThePlayer()
    {
        HostScene("Legacy Level", () =>
        {
            // The older HUD manager starts first: it hides its own ammo set, and reads the level's texts.
            SceneManager hud = Obj("SceneManager").AddComponent<SceneManager>();
            Transform options = MakeCanvas("Legacy Options");
            hud.playerMouseSensitivity = MakeSlider("Legacy Slider player sens", options, 0.01f, 1f, 0.1f, false);
            hud.biplaneMouseSensitivity = MakeSlider("Legacy Slider biplane sens", options, 0.01f, 1f, 0.1f, false);
            hud.playerMouseText = MakeText("Legacy Text player mouse", options);
            hud.biplaneMouseText = MakeText("Legacy Text biplane mouse", options);
            hud.buttonGraphics0 = MakeButton("Graphics 0", options, "");
            hud.buttonGraphics1 = MakeButton("Graphics 1", options, "");
            hud.buttonGraphics2 = MakeButton("Graphics 2", options, "");
            hud.buttonGraphics3 = MakeButton("Graphics 3", options, "");
            hud.buttonGraphics4 = MakeButton("Graphics 4", options, "");
            hud.buttonGraphics5 = MakeButton("Graphics 5", options, "");
            hud.GrenadeHudSet = UI("Legacy Grenade HUD Set", options);
            UI("Ammo HUD Set", options);
            hud.playerSpawnerScript = Spawner();
            // The level gives spawned players their team.
            Level(false).team1or2 = 1;
        });
        SceneManager sceneManager = Find<SceneManager>("SceneManager");
        Assert.Equal("Ultra", Find("Graphics 5").GetComponentInChildren<Text>().text);
        Click("Graphics 1");
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Find<Slider>("Legacy Slider player sens").value = 0.4f;
        Assert.Equal("Player Mouse Sensitivity 0.40", Find<Text>("Legacy Text player mouse").text);
        Assert.Equal(0.4f, PlayerPrefs.GetFloat("playerMouseSensitivity"));
        sceneManager.KillTextUpdate(2);
        Assert.Equal("2 Kills", sceneManager.killsText.text);

        Click("Legacy Green Team");
        Run(1.5f);
        Player_ID player = Object.FindObjectsOfType<Player_ID>().Single();
        Assert.Same(player.gameObject, sceneManager.localPlayer);
        Assert.Null(GameObject.Find("Legacy Green Team"));
        Assert.Null(GameObject.Find("Legacy Scene Camera"));

        Press(KeyCode.Escape);
        Assert.True(Cursor.visible);
        Assert.Equal(player.playerCustomName + "\n", Find<Text>("Legacy Green List").text);
        Press(KeyCode.Escape);
        Assert.False(Find<Text>("Legacy Green List").enabled);
    }
}
