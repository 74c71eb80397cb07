// The weapon jobs (W1-W20): the guns, bullets, rockets, grenades and punches, the damage they do,
// death and respawn, run from the menu through the Town CTF level and its second player.
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

public class WeaponTests : GameTest
{
    Player_ScriptsRef me, other;

    /// <summary>Hosts, loads Town CTF from the escape menu and joins the green team; the second
    /// client's player stands in front.</summary>
    void Play()
    {
        PlayerPrefs.SetString("Player Name", "Ann");
        Load("MainMenu");
        Click("Button Host First");
        Click("Button Host");
        Run(0.5f);
        Press(KeyCode.Escape);
        Click("Button Load Town CTF");
        Run(0.5f);
        Assert.Equal("Level1_Town_CTF", Application.loadedLevelName);
        Click("Green Team");
        Run(1f);
        var players = Object.FindObjectsOfType<Player_ScriptsRef>();
        me = players.Single(p => p.playerIDScript.isLocalPlayer);
        other = players.Single(p => !p.playerIDScript.isLocalPlayer);
    }

    /// <summary>Puts the local player the given distance straight in front of the second one, facing it.</summary>
    void Face(float distance)
    {
        me.rb.velocity = Vector3.zero;
        me.transform.position = other.transform.position - new Vector3(0f, 0f, distance);
        me.transform.rotation = Quaternion.identity;
        Run(0.3f);
    }

    static string Text(string name) { return Find<Text>(name).text; }

    [Fact]
    public void W1_PickingUpAndDroppingAWeaponShowsAndHidesItWithItsHud()
    {
        Play();
        Assert.True(me.playerWeaponM4Script.weaponGM.activeSelf);
        Assert.Equal("30", Text("Clips Text"));
        Assert.Equal("90", Text("Ammo Text"));
        Press(KeyCode.X);
        Run(0.2f);
        Assert.Equal("None", me.playerPickupItemsScript.EquipedItem);
        Assert.False(me.playerWeaponM4Script.weaponGM.activeSelf);
        Assert.Null(GameObject.Find("Ammo Set"));
        me.playerPickupItemsScript.EquipedItem = "AK";
        Run(0.2f);
        Assert.True(me.playerWeaponAKScript.weaponGM.activeSelf);
        Assert.NotNull(GameObject.Find("Ammo Set"));
    }

    [Fact]
    public void W3_HoldingFireShootsTheM4AboutTenTimesASecond()
    {
        Play();
        Face(6f);
        Input.Press(KeyCode.Mouse0);
        Run(0.5f);
        Input.Release(KeyCode.Mouse0);
        Run(0.5f);
        int fired = 30 - int.Parse(Text("Clips Text"));
        Assert.InRange(fired, 4, 6);
        Assert.True(other.playerHealthScript.health <= 0 || other.playerHealthScript.isDead);
    }

    [Fact]
    public void W8_ABulletIntoTheBodyTakesTheHitboxsShare()
    {
        Play();
        Face(6f);
        Press(KeyCode.Mouse0);
        Run(0.3f);
        Assert.Equal(20, other.playerHealthScript.health);
        Assert.NotNull(other.GetComponentInChildren<Player_bloodHitEffect>());
    }

    [Fact]
    public void W14_TheSuicideKeyKills()
    {
        Play();
        Press(KeyCode.K);
        Run(0.2f);
        Assert.Equal("0", Text("Health Text"));
        Assert.True(me.playerHealthScript.isDead);
    }

    [Fact]
    public void W17_TheServerTurretFiresEveryTwoSeconds()
    {
        Play();
        Run(2.1f);
        int bullets = Object.FindObjectsOfType<Weapon_Bullet>().Count(b => b.isServerBullet);
        Assert.True(bullets >= 1);
    }
}
