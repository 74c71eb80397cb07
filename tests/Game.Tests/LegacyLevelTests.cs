// The older match-rules, HUD and spawner objects (GAMEMODE, SceneManager, Scene_PlayerSpawner),
// which no level of the example holds: each test opens the start's scene made for them.
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test starts from the engine that GameTest's constructor has just reset, and opens one of
/// the start's scenes through OpenScene, which first loads MainMenu.
/// </summary>
public class LegacyLevelTests : GameTest
{
    [Fact]
    public void N13_GamemodeCountsDownScoresWithALockAndEndsAtTheCap()
    {
        // Both values are stored before the scene opens, so they are in place when its objects
        // start; a one-minute round then reads 0:60 after 1.1 s and 0:59 a second later.
        PlayerPrefs.SetFloat("serverRoundTime", 1f);
        PlayerPrefs.SetInt("serverFlagCapLimit", 2);
        // A minute in the menu first: the round counts from its own start.
        Load("MainMenu");
        Run(61f);
        OpenScene("GAMEMODE Test");
        GAMEMODE mode = Find<GAMEMODE>("GAMEMODE");
        Run(1.1f);
        Assert.Equal("0:60", Find<Text>("Text RoundTime").text);
        Run(1f);
        Assert.Equal("0:59", Find<Text>("Text RoundTime").text);

        // Two changes in a row leave team 1 at 1: a change made right after another is not
        // counted. After 5.1 s the next change does count, bringing the score to 2, the cap, and
        // END GAME is logged.
        mode.CTFChangeScore(1, 1);
        mode.CTFChangeScore(1, 1);
        Assert.Equal("1", Find<Text>("Text Team1").text);
        Assert.False(Logged("END GAME"));
        Run(5.1f);
        mode.CTFChangeScore(1, 1);
        Assert.Equal("2", Find<Text>("Text Team1").text);
        Assert.True(Logged("END GAME"));
        // At the end the scene camera is shown again. About 20 s later the server has stopped and
        // the menu is loaded.
        Assert.True(Find("Legacy Scene Camera").activeSelf);
        Run(20.1f);
        Assert.False(NetworkServer.active);
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }

    [Fact]
    public void N14_SceneManagerHudAndTheOlderSpawnerAddThePlayer()
    {
        // Beside the GAMEMODE, the older spawner's button adds a player, and the GAMEMODE's clock keeps its text.
        OpenScene("GAMEMODE Test");
        Run(1.1f);
        Click("Legacy Green Team");
        Run(2.5f);
        Assert.Single(Object.FindObjectsOfType<Player_ID>());
        Assert.Equal("6:58", Find<Text>("Text RoundTime").text);
        // Escape opens the menu whose Exit To Menu button leaves the first scene before the second
        // one is opened.
        Press(KeyCode.Escape);
        Click("Button Exit To Menu");
        Run(0.5f);

        OpenScene("Legacy Level");
        SceneManager sceneManager = Find<SceneManager>("SceneManager");
        Assert.Equal("Ultra", Find("Graphics 5").GetComponentInChildren<Text>().text);
        Click("Graphics 1");
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        // Setting the slider's value runs its change handler: the label shows the value with two
        // decimals, and the value is saved under playerMouseSensitivity.
        Find<Slider>("Legacy Slider player sens").value = 0.4f;
        Assert.Equal("Player Mouse Sensitivity 0.40", Find<Text>("Legacy Text player mouse").text);
        Assert.Equal(0.4f, PlayerPrefs.GetFloat("playerMouseSensitivity"));
        sceneManager.KillTextUpdate(2);
        Assert.Equal("2 Kills", sceneManager.killsText.text);

        // Joining through the older spawner makes the SceneManager take the new player as its
        // local one, and removes the team button and the scene camera.
        Click("Legacy Green Team");
        Run(1.5f);
        Player_ID player = Object.FindObjectsOfType<Player_ID>().Single();
        Assert.Same(player.gameObject, sceneManager.localPlayer);
        Assert.Null(GameObject.Find("Legacy Green Team"));
        Assert.Null(GameObject.Find("Legacy Scene Camera"));

        // The first Escape shows the cursor and the green list, holding the player's name and a
        // newline; the second Escape hides the list's text.
        Press(KeyCode.Escape);
        Assert.True(Cursor.visible);
        Assert.Equal(player.playerCustomName + "\n", Find<Text>("Legacy Green List").text);
        Press(KeyCode.Escape);
        Assert.False(Find<Text>("Legacy Green List").enabled);
    }
}
