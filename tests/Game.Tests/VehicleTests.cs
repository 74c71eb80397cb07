// The vehicles (V1-V11): the biplanes of the Town CTF level (boarding, flying, guns, damage, sync,
// wing riders, the nose, the spawners), the go-kart, the ostrich, aiming while driving, the pogo
// stick; and dev mode's F2/F3 spawns (N15).
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class VehicleTests : GameTest
{
    /// <summary>From the menu: the first host button, then Host; returns the local player in the lobby.</summary>
    Player_ScriptsRef HostLobby()
    {
        PlayerPrefs.SetString("Player Name", "Ann");
        Load("MainMenu");
        Click("Button Host First");
        Click("Button Host");
        Run(1f);
        return LocalPlayer();
    }

    static Player_ScriptsRef LocalPlayer()
    {
        return Object.FindObjectsOfType<Player_ID>().Single(p => p.isLocalPlayer).GetComponent<Player_ScriptsRef>();
    }

    /// <summary>Hosts, loads the Town CTF level from the escape menu and joins the green team.</summary>
    Player_ScriptsRef HostTownCtf()
    {
        HostLobby();
        Press(KeyCode.Escape);
        Click("Button Load Town CTF");
        Run(0.5f);
        Assert.Equal("Level1_Town_CTF", Application.loadedLevelName);
        Click("Green Team");
        Run(1f);
        return LocalPlayer();
    }

    /// <summary>The biplane standing at a spawn point of the level.</summary>
    static Biplane PlaneAt(string point)
    {
        Vector3 at = Find(point).transform.position;
        return Object.FindObjectsOfType<Biplane>().Single(b => Vector3.Distance(b.transform.position, at) < 1f);
    }

    /// <summary>Puts the player on its feet 0.4 above a seat's boarding point, at rest.</summary>
    static void StandAt(Player_ScriptsRef player, Transform enterPoint)
    {
        player.transform.position = enterPoint.position + Vector3.up * 1.4f;
        player.rb.velocity = Vector3.zero;
    }

    [Fact]
    public void V1_EBoardsAndLeavesThePilotAndCoPilotSeats()
    {
        Player_ScriptsRef me = HostTownCtf();
        Biplane plane = PlaneAt("Biplane Spawn Point 1");
        StandAt(me, plane.pilotEnterRaycastPos);
        Press(KeyCode.E);
        Run(0.2f);
        Assert.Same(plane.transform, me.transform.parent);
        Assert.True(plane.isPiloted && me.playerVehiclesScript.isBiplanePilot && me.playerMovementScript.isDriving);
        Assert.True(me.rb.isKinematic);
        Assert.True(me.playerPickupItemsScript.aviatorMaskGM.activeInHierarchy);
        Assert.Same(plane.camPos3P, me.playerCamScript.CamTargetTrans);
        Press(KeyCode.E);
        Assert.True(plane.isPiloted);   // E is locked for 2 s

        Run(2f);
        Press(KeyCode.E);
        Run(0.2f);
        Assert.Null(me.transform.parent);
        Assert.False(plane.isPiloted || me.playerVehiclesScript.isBiplanePilot || me.rb.isKinematic);

        Run(2f);
        StandAt(me, plane.coPilotEnterRaycastPos);
        Press(KeyCode.E);
        Run(0.2f);
        Assert.Same(plane.transform, me.transform.parent);
        Assert.True(plane.isCoPiloted && me.playerVehiclesScript.isBiplaneCoPilot);
        Assert.False(plane.isPiloted);
        Run(2f);
        Press(KeyCode.E);
        Run(0.2f);
        Assert.Null(me.transform.parent);
        Assert.False(plane.isCoPiloted || me.playerVehiclesScript.isBiplaneCoPilot);
    }
}
