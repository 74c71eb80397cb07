// The weapon jobs (W1-W20): the guns, bullets, rockets, grenades and punches, the damage they do,
// death and respawn, run from the menu through the Town CTF level and its second player.
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Every test builds its own match through Play or PlayRange, so the fields below are set again for
/// each test.
/// </summary>
public class WeaponTests : GameTest
{
    /// <summary>
    /// me is the host's local player; other is the second client's player as the host sees it. W14
    /// points other at its respawned player.
    /// </summary>
    Player_ScriptsRef me, other;

    /// <summary>Hosts, loads Town CTF from the escape menu and joins the green team; a second
    /// client (Bob, red) joins and stands in front.</summary>
    void Play()
    {
        // The spawn point, recoil and spread are random: the same draws each run.
        Random.InitState(6);
        me = HostTownCtf("Green Team");
        // The second player stands at this point. Face and the tests that shoot it measure from
        // its transform, not from this point, and 0.2 s lets both players settle.
        other = JoiningClient.Join("Bob", 2, new Vector3(-22f, 1f, 8f));
        Run(0.2f);
    }

    /// <summary>Puts the local player the given distance straight in front of the second one, facing it.</summary>
    void Face(float distance, float right = 0f)
    {
        // Velocity is zeroed before the move so that motion carried over cannot drift the player
        // off the line. With distance 6 and right 0 the player stands 6 m in -z of the other, and
        // the identity rotation faces +z, toward it.
        me.rb.velocity = Vector3.zero;
        me.transform.position = other.transform.position + new Vector3(right, 0f, -distance);
        me.transform.rotation = Quaternion.identity;
        // 0.3 s lets the camera and weapon follow the new pose before the next shot.
        Run(0.3f);
    }

    /// <summary>Holds the item instead, by way of empty hands as a drop and a pick-up would.</summary>
    void Equip(string item)
    {
        // The item passes through None, with 0.1 s on each value, so that the pickup script sees
        // two changes: the old item put away, then the new one taken.
        me.playerPickupItemsScript.EquipedItem = "None";
        Run(0.1f);
        me.playerPickupItemsScript.EquipedItem = item;
        Run(0.1f);
    }

    /// <summary>
    /// Reads a UI Text by its object name. Find fails the test when no active object has that name,
    /// so a hidden HUD text cannot be read this way.
    /// </summary>
    static string Text(string name) { return Find<Text>(name).text; }

    [Fact]
    public void W1_PickingUpAndDroppingAWeaponShowsAndHidesItWithItsHud()
    {
        // The player starts out holding the M4, with 30 rounds in the clip and 90 spare.
        Play();
        Assert.True(me.playerWeaponM4Script.weaponGM.activeSelf);
        Assert.Equal("30", Text("Clips Text"));
        Assert.Equal("90", Text("Ammo Text"));
        // X drops the held item: EquipedItem becomes None, the M4 is hidden, and the Ammo Set HUD
        // is no longer active, so GameObject.Find returns null for it.
        Press(KeyCode.X);
        Run(0.2f);
        Assert.Equal("None", me.playerPickupItemsScript.EquipedItem);
        Assert.False(me.playerWeaponM4Script.weaponGM.activeSelf);
        Assert.Null(GameObject.Find("Ammo Set"));
        Equip("AK");
        Run(0.2f);
        Assert.True(me.playerWeaponAKScript.weaponGM.activeSelf);
        Assert.NotNull(GameObject.Find("Ammo Set"));
    }

    [Fact]
    public void W3_HoldingFireShootsTheM4AboutTenTimesASecond()
    {
        Play();
        Face(2.5f);
        // The button is pressed and then held across steps rather than through Press, so the
        // muzzle flash light can be checked after a single frame.
        Input.Press(KeyCode.Mouse0);
        Engine.Step(Frame);
        Assert.True(me.playerWeaponM4Script.MuzzleFlashLight.enabled);
        Run(0.5f);
        Input.Release(KeyCode.Mouse0);
        Run(0.5f);
        // The clip starts at 30, so this is the number of rounds that left it. Held for 0.5 s at
        // about ten a second, that is about 5, hence the range of 4 to 6.
        int fired = 30 - int.Parse(Text("Clips Text"));
        Assert.InRange(fired, 4, 6);
        Assert.False(me.playerWeaponM4Script.MuzzleFlashLight.enabled);
        // A spent shell lies on the ground, and the other player, 2.5 m in front, is dead.
        Assert.NotNull(Object.FindObjectOfType<BulletShells>());
        Assert.True(other.playerHealthScript.isDead);
    }

    [Fact]
    public void W8_ABulletIntoTheBodyTakesTheHitboxsShare()
    {
        Play();
        // At 6 m one round to the body leaves the other player with 20 of 100 health.
        Face(6f);
        Press(KeyCode.Mouse0);
        Run(0.3f);
        Assert.Equal(20, other.playerHealthScript.health);
        Assert.NotNull(other.GetComponentInChildren<Player_bloodHitEffect>());
        // A head shot: 80 x 2 is over 100.
        Run(1f);
        GameObject head = other.playerDeathScript.Head;
        // AimAt is given a lambda, so the head's position is read again on each frame while the
        // mouse turns the muzzle.
        AimAt(() => head.transform.parent.position);
        Press(KeyCode.Mouse0);
        Run(0.2f);
        // The head shot detaches the head from its parent; W16's F2 key does the same.
        Assert.Null(head.transform.parent);
        Assert.True(other.playerHealthScript.isDead);
    }

    [Fact]
    public void W14_TheSuicideKeyKills()
    {
        Play();
        // K kills the local player, and the HUD's health text reads 0.
        Press(KeyCode.K);
        Run(0.2f);
        Assert.Equal("0", Text("Health Text"));
        Assert.True(me.playerHealthScript.isDead);
    }

    [Fact]
    public void W17_TheServerTurretFiresEveryTwoSeconds()
    {
        Play();
        // Bullets are gathered into a set over 240 frames, which is 4 s at 60 frames a second, so
        // each server bullet counts once however many frames it lives. Two shots in 4 s fit one
        // shot every two seconds.
        var fired = new System.Collections.Generic.HashSet<Weapon_Bullet>();
        for (int i = 0; i < 240; i++)
        {
            Engine.Step(Frame);
            fired.UnionWith(Object.FindObjectsOfType<Weapon_Bullet>().Where(b => b.isServerBullet && !b.isClientTracerDummy));
        }
        Assert.Equal(2, fired.Count);
        // Tracer dummies are left out of the count, yet one must still exist: the copy of a server
        // shot made for clients.
        Assert.NotNull(Object.FindObjectsOfType<Weapon_Bullet>().FirstOrDefault(b => b.isServerBullet && b.isClientTracerDummy));
    }

    /// <summary>
    /// Press, run the given time, release, then one more frame: the same steps as GameTest.Press
    /// with a length.
    /// </summary>
    static void Hold(KeyCode key, float seconds) { Input.Press(key); Run(seconds); Input.Release(key); Engine.Step(Frame); }

    [Fact]
    public void W2_HoldingFireShootsTheAkAboutTenTimesASecond()
    {
        Play();
        Equip("AK");
        // Close enough that the recoil's kick still hits.
        Face(2.5f);
        // Holding the trigger for 1 s at about ten rounds a second takes about 10 rounds from the
        // clip. The range of 19 to 21 allows one round either way for frame timing.
        Hold(KeyCode.Mouse0, 1f);
        Assert.InRange(int.Parse(Text("Clips Text")), 19, 21);
        Assert.True(other.playerHealthScript.isDead);
    }

    [Fact]
    public void W4_TheSniperFiresOncePer1_4sAndRunWhileZoomedFollowsTheBullet()
    {
        Play();
        Equip("Sniper");
        // Beyond the bullet's first step: the camera is on the bullet when it hits.
        me.transform.position = Find("Target Wall").transform.position + new Vector3(-6f, -0.5f, -30f);
        me.transform.rotation = Quaternion.identity;
        Run(0.3f);
        // The right button zooms. Shift, held down through the shot, is the run while zoomed that
        // sends the camera after the bullet.
        Press(KeyCode.Mouse1);
        Input.Press(KeyCode.LeftShift);
        Press(KeyCode.Mouse0);
        Input.Release(KeyCode.LeftShift);
        // One shot leaves 6 rounds. Right after it the camera has a bullet target and has been
        // unparented from the player.
        Assert.Equal("6", Text("Clips Text"));
        Assert.NotNull(me.playerCamScript.BulletCamTargetTrans);
        Assert.Null(me.playerCamScript.PlayerCam.transform.parent);
        Run(0.3f);
        // After 0.3 s the target is the permanent hit transform, and the camera is more than 20 m
        // ahead in z, near the wall.
        Assert.Same(me.playerCamScript.playersPermBulletCamHitTrans, me.playerCamScript.BulletCamTargetTrans);
        Assert.True(me.playerCamScript.PlayerCam.transform.position.z > me.transform.position.z + 20f);
        // A second shot made at once is refused, so the clip still reads 6. 1.4 s later the next
        // shot fires and the clip reads 5.
        Press(KeyCode.Mouse0);
        Assert.Equal("6", Text("Clips Text"));
        Run(1.4f);
        Press(KeyCode.Mouse0);
        Assert.Equal("5", Text("Clips Text"));
    }

    [Fact]
    public void W5_TheRocketExplodesWithDamageByDistanceAndCarriesAPlayerItHits()
    {
        Play();
        Equip("Bazooka");
        // 3 m from the wall, away from the others: the blast reaches the shooter.
        me.transform.position = Find("Target Wall").transform.position + new Vector3(-6f, -0.5f, -3.5f);
        me.transform.rotation = Quaternion.identity;
        Run(0.3f);
        Press(KeyCode.Mouse0);
        // The bazooka's clip reads 0 after its one rocket has left.
        Assert.Equal("0", Text("Clips Text"));
        Run(1f);
        Assert.NotNull(Object.FindObjectOfType<ExplosionFXMidSized>());
        // The shooter loses between 40 and 60 health to the blast. The other player, far off,
        // keeps 100. The HUD's health text matches the script's value.
        Assert.InRange(me.playerHealthScript.health, 40, 60);
        Assert.Equal(me.playerHealthScript.health.ToString(), Text("Health Text"));
        Assert.Equal(100, other.playerHealthScript.health);
        // Without R, the clip reads 1 again after 3 s.
        Run(3f);
        Assert.Equal("1", Text("Clips Text"));
        // From 6 m the rocket hits the other player, who is then carried along, with the push
        // rocket object active.
        Face(6f);
        Press(KeyCode.Mouse0);
        Run(0.5f);
        Assert.True(other.playerPushedByRocketScript.isPlayerBeingPushedByRocket);
        Assert.True(other.playerPushedByRocketScript.pushRocketGM.activeSelf);
    }

    [Fact]
    public void W6_RReloadsAnEmptyClipReloadsItselfAndDryClicks()
    {
        Play();
        // 0.25 s of fire, plus the frame after release, spends 3 rounds: the clip goes from 30 to
        // 27.
        Hold(KeyCode.Mouse0, 0.25f);
        Assert.Equal("27", Text("Clips Text"));
        // R moves 3 rounds from the 90 spare into the clip, giving 30 and 87.
        Press(KeyCode.R);
        Run(3.5f);
        Assert.Equal("30", Text("Clips Text"));
        Assert.Equal("87", Text("Ammo Text"));
        // 3.6 s at about ten rounds a second empties the clip. Within 3.5 s the clip reloads by
        // itself, drawing 30 from 87 and leaving 57.
        Hold(KeyCode.Mouse0, 3.6f);
        Assert.Equal("0", Text("Clips Text"));
        Run(3.5f);
        Assert.Equal("30", Text("Clips Text"));
        Assert.Equal("57", Text("Ammo Text"));
        // 20 s of fire uses the 57 spare rounds as well as the clip. After that the gun
        // dry-clicks: its reload audio source is left on the dry fire clip, and the tooltip says
        // to drop the gun.
        Hold(KeyCode.Mouse0, 20f);
        Assert.Equal("0", Text("Clips Text"));
        Assert.Equal("0", Text("Ammo Text"));
        Assert.Equal("Weapon M4 Dry Fire", ((AudioSource)Field(me.playerWeaponM4Script, "reloadAudioSource")).clip.name);
        Assert.Equal("Out of ammo! Press X to drop weapon. (Tool Tip)", Text("ToolTip Text"));
        // Ninety shots at the wall: nothing they threw off came back at the shooter.
        Assert.Equal("100", Text("Health Text"));
        // Bob's machine reloads twice: his copy here plays each start.
        foreach (string cmd in new[] { "CmdReloadStart", "CmdReloadFinished", "CmdReloadStart" }) other.gameObject.SendMessage(cmd);
        // For each of the other player's guns, the reload audio source ends on its start clip. The
        // messages end with a start, so a start that comes after a finish must set the clip again.
        foreach (MonoBehaviour gun in new MonoBehaviour[] { other.playerWeaponAKScript, other.playerWeaponM4Script, other.playerWeaponSniperScript, other.playerBazookaScript })
            Assert.Same(Field(gun, "reloadClipStart"), ((AudioSource)Field(gun, "reloadAudioSource")).clip);
        // A sniper reload with 6 in the clip and 3 spare fills the clip and keeps the rest.
        Equip("Sniper");
        // One shot leaves 6 rounds in the clip. With 3 spare, R gives 6 + 1 = 7 in the clip and 3
        // - 1 = 2 spare.
        Press(KeyCode.Mouse0);
        me.playerWeaponSniperScript.ammo = 3;
        Press(KeyCode.R);
        Run(4f);
        Assert.Equal("7", Text("Clips Text"));
        Assert.Equal("2", Text("Ammo Text"));
    }

    [Fact]
    public void W7_TheRightButtonZoomsAndTheLaserAndDotStopAtTheFirstHit()
    {
        Play();
        // At 6 m the laser dot lies on the other player: its z is within the 0.4 m just before the
        // other player's centre.
        Face(6f);
        Press(KeyCode.Mouse1);
        Run(0.2f);
        Assert.True(me.playerWeaponM4Script.isZoomed);
        Assert.True(me.playerWeaponM4Script.laserTrans.gameObject.activeInHierarchy);
        Weapon_AimDot dot = me.playerWeaponM4Script.laserTrans.GetComponent<Weapon_AimDot>();
        Assert.InRange(dot.dot.transform.position.z, other.transform.position.z - 0.4f, other.transform.position.z);
        // A second right click unzooms the gun and hides the laser.
        Press(KeyCode.Mouse1);
        Assert.False(me.playerWeaponM4Script.isZoomed);
        Assert.False(me.playerWeaponM4Script.laserTrans.gameObject.activeInHierarchy);
    }

    [Fact]
    public void W12_GThrowsAGrenadeThatExplodesAfterItsFuse()
    {
        Play();
        // Two grenades are given, so the HUD can show one left after the throw.
        me.playerPickupItemsScript.numOfGrenades = 2;
        // The left hand throws: in line with the second player's right foot.
        Face(6f, 0.4f);
        Assert.Equal("2", Text("Grenade Text"));
        // Half a second after G the count has dropped. A second in, grenade1GM is shown; 3 s later
        // it is hidden, and the blast object exists.
        Press(KeyCode.G);
        Run(0.5f);
        Assert.Equal("1", Text("Grenade Text"));
        Run(0.5f);
        Assert.True(me.playerThrowGrenadeScript.grenade1GM.activeSelf);
        Run(3f);
        Assert.False(me.playerThrowGrenadeScript.grenade1GM.activeSelf);
        Assert.NotNull(Object.FindObjectOfType<Weapon_GrenadeFX>());
        // It rolled to the second player's feet.
        Assert.True(other.playerHealthScript.health < 100);
    }

    [Fact]
    public void W13_TheMeleeKeyPunchesOncePerVictim()
    {
        Play();
        Face(1f);
        // F is held for 0.5 s, about 30 frames, yet health falls by 43 only once, not once per
        // frame.
        Hold(KeyCode.F, 0.5f);
        Run(0.5f);
        Assert.Equal(100 - 43, other.playerHealthScript.health);
    }

    [Fact]
    public void W14_AKillIsCreditedAndTheDeadLookAtTheKiller()
    {
        Play();
        // Two shots 1 s apart: the first leaves 20 health, as in W8, and the second kills.
        Face(6f);
        Press(KeyCode.Mouse0);
        Run(1f);
        Press(KeyCode.Mouse0);
        Run(0.3f);
        Assert.Equal("Ann killed Bob", Text("CaseOfDeath Text"));
        Assert.Equal("1 Kills", Text("Kills Text"));
        // Bob's next player is killed too: the score counts the kills.
        Run(6f);
        other = Object.FindObjectsOfType<Player_ScriptsRef>().Single(p => !p.playerIDScript.isLocalPlayer && !p.playerHealthScript.isDead);
        Face(6f);
        Press(KeyCode.Mouse0);
        Run(1f);
        Press(KeyCode.Mouse0);
        Run(0.3f);
        Assert.Equal("2 Kills", Text("Kills Text"));
        Assert.Equal(2, me.GetComponent<Player_Score>().player_score);
        // The second client reports its hit on the host.
        other.playerShootScript.CmdTellServerWhoWasShot(other.name, me.name, 200, Vector3.zero);
        Run(0.2f);
        Assert.Equal("0", Text("Health Text"));
        Assert.Equal("Bob killed Ann", Text("CaseOfDeath Text"));
        Assert.True(me.playerCamScript.isCamLookingAtTarget);
    }

    [Fact]
    public void W15_TheDeadDropTheirLootGoRagdollAndANewPlayerSpawns()
    {
        Play();
        // Drops are counted first, so the check is on what the death added, not on what the level
        // already held.
        int drops = GameObject.FindGameObjectsWithTag("Drop").Length;
        Press(KeyCode.K);
        Run(0.5f);
        Assert.True(GameObject.FindGameObjectsWithTag("Drop").Length > drops);
        DropItem[] loot = Object.FindObjectsOfType<DropItem>();
        Assert.Contains(loot, d => d.isCoin);
        Assert.Contains(loot, d => d.isGrenade);
        Assert.Contains(loot, d => d.isM4);
        Assert.NotNull(Object.FindObjectOfType<Environment_TreeSeed>());
        Assert.Equal("None", me.playerPickupItemsScript.EquipedItem);
        // The first hitbox's body is no longer kinematic: the ragdoll has taken over.
        Assert.False(me.playerHitBoxCol[0].GetComponent<Rigidbody>().isKinematic);
        Assert.StartsWith("Respawn in", Text("Reloading Text"));
        // After 6 s a different local player object exists, so the dead one is not reused.
        Run(6f);
        Player_ScriptsRef next = Object.FindObjectsOfType<Player_ScriptsRef>().Single(p => p.playerIDScript.isLocalPlayer);
        Assert.NotSame(me, next);
    }

    [Fact]
    public void W16_F2TakesTheHeadOff()
    {
        Play();
        // F2 takes the local player's head off and gives it a Rigidbody, so it falls.
        Press(KeyCode.F2);
        Run(0.2f);
        Assert.Null(me.playerDeathScript.Head.transform.parent);
        Assert.NotNull(me.playerDeathScript.Head.GetComponent<Rigidbody>());
        // While headless the head's pose is sent as it falls.
        Run(1f);
        // After 1 s the last sent head position is within 3 cm of the head, and it is not zero, so
        // the sends have followed the fall.
        Assert.True(Vector3.Distance((Vector3)Field(me.playerDeathScript, "lastHeadSendPos"), me.playerDeathScript.Head.transform.position) <= 0.03f);
        Assert.NotEqual(Vector3.zero, (Vector3)Field(me.playerDeathScript, "lastHeadSendPos"));
    }

    [Fact]
    public void W20_ADroppedSniperIsGoneAfter20s()
    {
        Play();
        Equip("Sniper");
        Run(0.2f);
        // X drops the sniper. The drop nearest the player is the one just dropped, since the level
        // holds one of its own.
        Press(KeyCode.X);
        Run(1f);
        GameObject drop = Object.FindObjectsOfType<Weapon_Drop_Sniper>().OrderBy(d => Vector3.Distance(d.transform.position, me.transform.position)).First().gameObject;
        // 1 s plus 19 s gives the 20 s. Unity's == null is true for a destroyed object.
        Run(19f);
        Assert.True(drop == null);
        // The level's own sniper, there since the level opened, stays.
        Assert.Single(Object.FindObjectsOfType<Weapon_Drop_Sniper>());
    }

    /// <summary>Moves the mouse until the M4's muzzle points at the (moving) point.</summary>
    void AimAt(System.Func<Vector3> at)
    {
        // At most 300 frames: the loop returns once both angles are under 0.1 degrees; otherwise
        // it ends without failing.
        for (int i = 0; i < 300; i++)
        {
            Transform muzzle = me.playerWeaponM4Script.bulletSpawnTrans;
            // The target is turned into the muzzle's own frame, so yaw comes from x against z and
            // pitch from y against z. For example, a point 1 m to the right and 10 m ahead gives
            // atan2(1, 10), about 5.7 degrees of yaw.
            Vector3 want = Quaternion.Inverse(muzzle.rotation) * (at() - muzzle.position);
            float yaw = Mathf.Atan2(want.x, want.z) * Mathf.Rad2Deg, pitch = Mathf.Atan2(want.y, want.z) * Mathf.Rad2Deg;
            if (Mathf.Abs(yaw) < 0.1f && Mathf.Abs(pitch) < 0.1f) return;
            // Each frame's mouse move is clamped to one unit on each axis, so a large angle is
            // closed over several frames.
            Input.MoveMouse(Mathf.Clamp(yaw, -1f, 1f), Mathf.Clamp(pitch, -1f, 1f));
            Engine.Step(Frame);
        }
    }

    /// <summary>Stands the local player the distance before the point along z (past it, facing back,
    /// if negative) with the M4 on it.</summary>
    void Shoot(Vector3 point, float distance)
    {
        // The player stands at height 1, in line with the point's x. A distance of 5 puts it at z
        // - 5 facing 0 degrees; -4 puts it at z + 4, turned 180 degrees to face back.
        me.rb.velocity = Vector3.zero;
        me.transform.position = new Vector3(point.x, 1f, point.z - distance);
        me.transform.rotation = Quaternion.Euler(0f, distance < 0f ? 180f : 0f, 0f);
        Run(0.3f);
        // AimAt turns the muzzle onto the point before a single press, and 0.5 s lets the bullet
        // arrive.
        AimAt(() => point);
        Press(KeyCode.Mouse0);
        Run(0.5f);
    }

    /// <summary>
    /// Static, so that Range, a static method handed to Engine.Build, can pass its piece and tree
    /// back to the test.
    /// </summary>
    static Envi_BreakBuildingPiece piece;
    static Environment_Tree tree;

    /// <summary>The small things other parts of the game hold, added to the level: a loose box, a
    /// breakable building with one piece, a tree, a go-kart body, a ball.</summary>
    static void Range()
    {
        // A 5 kg loose box that a bullet can push.
        Scenes.Blank("Range Loose Box", null, new Vector3(-40f, 1.5f, 10f), new Vector3(1f, 3f, 1f)).AddComponent<Rigidbody>().mass = 5f;
        GameObject building = Scenes.Obj("Range Building", null, new Vector3(-45f, 0f, 10f));
        building.AddComponent<NetworkIdentity>();
        // The building gets a break effect prefab, an audio source and one clip, and empty arrays
        // for its before and broken models.
        Environment_BuildingBreakable bb = building.AddComponent<Environment_BuildingBreakable>();
        bb.breakFX_Prefab = Engine.MakePrefab(Scenes.Obj("Range Break FX"));
        bb.audioSource = building.AddComponent<AudioSource>();
        bb.audioSourceTrans = building.transform;
        bb.breakAndImpactSounds = new[] { new AudioClip { name = "Break" } };
        bb.BeforeBrokenModels = bb.BrokenMeshRenderers = new MeshRenderer[0];
        GameObject piece = Scenes.Blank("Range Piece", building.transform, new Vector3(0f, 1.5f, 0f), new Vector3(1f, 3f, 0.3f));
        // The piece is tagged BBreakPiece and stays kinematic until it breaks; W9 checks that it
        // turns non-kinematic.
        piece.tag = "BBreakPiece";
        piece.AddComponent<Rigidbody>().isKinematic = true;
        WeaponTests.piece = piece.AddComponent<Envi_BreakBuildingPiece>();
        GameObject tree = Scenes.Obj("Range Tree", null, new Vector3(-50f, 0f, 10f));
        tree.AddComponent<NetworkIdentity>();
        tree.AddComponent<Rigidbody>().isKinematic = true;
        Environment_Tree et = WeaponTests.tree = tree.AddComponent<Environment_Tree>();
        et.trunk = Scenes.Blank("Range Trunk", tree.transform, new Vector3(0f, 2f, 0f), new Vector3(0.4f, 4f, 0.4f));
        et.trunk.tag = "Tree";
        et.leaves = Scenes.Obj("Range Leaves", tree.transform, new Vector3(0f, 4.5f, 0f));
        GameObject kart = Scenes.Blank("Range Go Kart", null, new Vector3(-55f, 1.5f, 10f), new Vector3(1.5f, 3f, 2f));
        // The kart is tagged Vehicle and given 100 kg. The ball is tagged Ball and has no gravity,
        // so it stays at its height until it is hit.
        kart.tag = "Vehicle";
        kart.AddComponent<Rigidbody>().mass = 100f;
        GameObject ball = Scenes.Blank("Range Ball", null, new Vector3(-60f, 1.4f, 10f), new Vector3(0.5f, 0.5f, 0.5f));
        ball.tag = "Ball";
        ball.AddComponent<Rigidbody>().useGravity = false;
    }

    void PlayRange()
    {
        Play();
        // Engine.Build runs Range to add the objects. The building and the tree carry a
        // NetworkIdentity and are then spawned on the server; the piece goes with its parent
        // building.
        Engine.Build(Range);
        NetworkServer.Spawn(piece.transform.parent.gameObject);
        NetworkServer.Spawn(tree.gameObject);
        Run(0.2f);
    }

    [Fact]
    public void W9_BulletsLeaveHolesPushBodiesBreakPiecesAndDamageTrees()
    {
        PlayRange();
        // The aim point is 0.3 m before the wall's centre, 5 m from the shooter. The bullet goes
        // on into the wall and leaves a hole and chips.
        Shoot(Find("Target Wall").transform.position + new Vector3(-6f, 0f, -0.3f), 5f);
        Assert.NotNull(Find("Target Wall").GetComponentInChildren<BulletHoles>());
        Assert.NotNull(Object.FindObjectOfType<ImpactChips>());

        // The box is pushed in +z, away from the shooter, who stands 5 m in -z.
        Shoot(Find("Range Loose Box").transform.position, 5f);
        Assert.True(Find<Rigidbody>("Range Loose Box").velocity.z > 0f);

        Shoot(piece.transform.position, 5f);
        Assert.True(piece.isBroken);
        Assert.False(piece.GetComponent<Rigidbody>().isKinematic);

        // The tree is scaled to 8.1 before the shot, and one bullet then takes 80 off its health.
        tree.transform.localScale = new Vector3(8.1f, 8.1f, 8.1f);
        int health = tree.health;
        Shoot(tree.transform.position + new Vector3(0f, 1.4f, 0f), 5f);
        Assert.Equal(health - 80, tree.health);

        float kartZ = Find("Range Go Kart").transform.position.z;
        // The kart moves on in +z after the hit.
        Shoot(Find("Range Go Kart").transform.position, 5f);
        Assert.True(Find("Range Go Kart").transform.position.z > kartZ);

        // A parked biplane: the hole is on its tail, whose health goes down.
        Biplane plane = Object.FindObjectsOfType<Biplane>().OrderBy(b => b.transform.position.x).First();
        // The parked biplane with the lowest x is chosen. A hit on its back fuselage drops that
        // part's health below 20 and leaves a hole under it.
        Shoot(plane.FuselageBack.transform.position, 5f);
        Assert.True(plane.health_FuselageBack < 20);
        Assert.Contains(Object.FindObjectsOfType<BulletHoles>(), h => h.transform.IsChildOf(plane.FuselageBack.transform));

        // The ground is "Terrain": one hole, and the bullet stops in it.
        int holes = Find("Ground").GetComponentsInChildren<BulletHoles>().Length;
        // Shot from 3 m, the ground gains exactly one hole, and no M4 bullet has gone more than
        // 0.1 m below it.
        Shoot(new Vector3(-30f, 0f, 10f), 3f);
        Assert.Equal(holes + 1, Find("Ground").GetComponentsInChildren<BulletHoles>().Length);
        Assert.DoesNotContain(Object.FindObjectsOfType<Weapon_Bullet>(), b => b.name.StartsWith("M4 Bullet") && b.transform.position.y < -0.1f);
    }

    /// <summary>A standing AI bot as a spawned bot is built: its body on a layer bullets pass, its
    /// bones the hitboxes that AI_Player_Death tags "AIHitboxes", each pointing at the bot.</summary>
    static GameObject AIBot(Vector3 position)
    {
        // The bot's movement script is disabled, so it stands where it is placed.
        GameObject bot = Scenes.Obj("AI Bot", null, position);
        bot.layer = Scenes.RemotePlayerLayer;
        bot.AddComponent<NetworkIdentity>();
        bot.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
        bot.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.6f, 0.5f);
        bot.AddComponent<CapsuleCollider>().height = 1.8f;
        bot.AddComponent<AI_Player_Movement>().enabled = false;
        AI_Player_Death death = bot.AddComponent<AI_Player_Death>();
        bot.AddComponent<Player_Ragdoll>();
        death.BonesParent = Scenes.Obj("AI Bot Ragdoll", bot.transform, new Vector3(0f, -1f, 0f));
        // Each bone gets a kinematic body and a Player_Hitboxes pointing at the bot, so a hit
        // shows as the bone turning non-kinematic.
        foreach (float y in new[] { 0.95f, 1.3f, 1.65f })
        {
            GameObject bone = Scenes.Blank("AI Bot Bone", death.BonesParent.transform, new Vector3(0f, y, 0f), new Vector3(0.4f, 0.3f, 0.25f));
            bone.layer = Scenes.HitboxLayer;
            bone.AddComponent<Rigidbody>().isKinematic = true;
            bone.AddComponent<Player_Hitboxes>().playerID = bot;
        }
        return bot;
    }

    [Fact]
    public void W10_AShotBotRagdollsAndGoesAfter10s()
    {
        Play();
        GameObject bot = null;
        Engine.Build(() => bot = AIBot(other.transform.position + new Vector3(-6f, 0f, 0f)));
        NetworkServer.Spawn(bot);
        Run(0.5f);
        // After the hit the bone's body is no longer kinematic and its tag is cleared to Untagged.
        // 10 s later the bot object has been destroyed.
        Shoot(bot.transform.position + new Vector3(0f, 0.3f, 0f), 5f);
        Assert.False(bot.GetComponentInChildren<Player_Hitboxes>().GetComponent<Rigidbody>().isKinematic);
        Assert.Equal("Untagged", bot.GetComponentInChildren<Player_Hitboxes>().tag);
        Run(10f);
        Assert.True(bot == null);
    }

    [Fact]
    public void W11_ABulletKnocksTheBallShootsAGunOutOfAHandAndSetsOffABeltGrenade()
    {
        PlayRange();
        // The ball floats, so a +z velocity comes from the bullet.
        Shoot(Find("Range Ball").transform.position, 5f);
        Assert.True(Find<Rigidbody>("Range Ball").velocity.z > 0f);

        // Bob's AK and belt grenade are shot from in front of him.
        Shoot(other.playerWeaponAKScript.weaponGM.GetComponentInChildren<ShootPlayerItem>().transform.position, -4f);
        Assert.Equal("None", other.playerPickupItemsScript.EquipedItem);
        Assert.NotNull(Object.FindObjectOfType<MetalHitEffect>());

        // After 1 s the belt grenade is shot from 6 m. Its blast kills the other player and is
        // credited to the shooter.
        Run(1f);
        Shoot(other.playerThrowGrenadeScript.BeltGrenade1.transform.position, -6f);
        Run(0.2f);
        Assert.True(other.playerHealthScript.isDead);
        Assert.Equal("Ann killed Bob", Text("CaseOfDeath Text"));
        // One blast: the server's, not again through its notice to Bob's copy.
        Assert.Single(Object.FindObjectsOfType<Weapon_GrenadeFX>());
    }

    [Fact]
    public void W18_TheLiveGrenadeTheWorldM4AndThePlayerBulletDamageWhatTheyHit()
    {
        // This scene brings its own joined player, found by name. The damage in its shoot script
        // is what the world M4 deals.
        OpenScene("Weapon Test Scene");
        // The rigs are the joined client Tester's.
        Player_ScriptsRef tester = Object.FindObjectsOfType<Player_ID>().Single(p => p.playerCustomName == "Tester").GetComponent<Player_ScriptsRef>();
        // Bob joins where the grenade lies 3.5 m away and the world M4 points.
        other = JoiningClient.Join("Bob", 2, new Vector3(-22f, 1f, 8f));
        // The legacy player bullet fired at the wall when the scene opened.
        Assert.NotNull(Find("Target Wall").GetComponentInChildren<BulletHoles>());
        GameObject grenade = Find("Live Grenade");
        // After 3.1 s the live grenade has gone off: its mesh is hidden, and the joined player has
        // lost some but not all health. 2 s later the grenade is destroyed.
        Run(3.1f);
        Assert.False(grenade.GetComponent<MeshRenderer>().enabled);
        Assert.InRange(other.playerHealthScript.health, 1, 99);
        Assert.NotNull(Object.FindObjectOfType<Weapon_GrenadeFX>());
        Run(2f);
        Assert.True(grenade == null);

        // The world M4's button fires it at Bob.
        int health = other.playerHealthScript.health;
        Weapon_M4 m4 = Find<Weapon_M4>("World M4");
        Click("Button Shoot World M4");
        Run(0.3f);
        // One click spends one of 30 rounds and takes exactly the tester's damage off.
        Assert.Equal(29, m4.ammoInClip);
        Assert.Equal(health - tester.playerShootScript.damage, other.playerHealthScript.health);
        // An empty clip turns the next click into a dry fire.
        m4.ammoInClip = 0;
        Click("Button Shoot World M4");
        Assert.Equal("World M4 Dry Fire", ((AudioSource)Field(m4, "reloadAudioSource")).clip.name);
        // At 50 frames a second, a shot from the side through the healed Bob's arm into his chest,
        // at the end of the bullet's step, hits him once.
        m4.ammoInClip = 30;
        other.playerHealthScript.ResetHealth();
        // The M4 is placed 14.5 m from the chest hitbox, on the player's left, and looks along the
        // player's right. The bullet therefore crosses the arm before the chest, and health must
        // fall by one damage only.
        m4.transform.position = other.playerHitBoxCol[1].transform.position - other.transform.right * 14.5f;
        m4.transform.rotation = Quaternion.LookRotation(other.transform.right);
        Run(0.2f);
        Click("Button Shoot World M4");
        Engine.Run(0.3f, 1f / 50f);
        Assert.Equal(100 - tester.playerShootScript.damage, other.playerHealthScript.health);
    }

    [Fact]
    public void W19_EachEffectShowsMorphsSpinsAndRemovesItselfOnTime()
    {
        Play();
        // A shot through Bob's side: his blood hit throws droplets, and the bullet going on leaves them be.
        Face(6f, 0.1f);
        Press(KeyCode.Mouse0);
        Run(0.1f);
        Vector3 bloodHit = Object.FindObjectOfType<Player_bloodHitEffect>().transform.position;
        Player_bloodSquirt[] drops = Object.FindObjectsOfType<Player_bloodSquirt>();
        Assert.NotEmpty(drops);
        Assert.All(drops, d => Assert.InRange(Vector3.Distance(d.transform.position, bloodHit), 0f, 2f));
        Weapon_Bullet b = me.playerWeaponM4Script.bulletPrefab.GetComponent<Weapon_Bullet>();
        // The bullet's hole, chips and metal effect prefabs are private fields, read by reflection
        // and made directly, along with a shell, a grenade blast and a rocket explosion.
        GameObject hole = (GameObject)Object.Instantiate((GameObject)Field(b, "BulletHolePrefab"));
        GameObject chips = (GameObject)Object.Instantiate((GameObject)Field(b, "ImpactFragmentsPrefab"));
        GameObject metal = (GameObject)Object.Instantiate((GameObject)Field(b, "metalHitEffectPrefab"), Vector3.up, Quaternion.identity);
        GameObject shell = (GameObject)Object.Instantiate(me.playerWeaponM4Script.shellPrefab, Vector3.up, Quaternion.identity);
        GameObject grenadeFx = (GameObject)Object.Instantiate(me.playerThrowGrenadeScript.grenadeFxPrefab, new Vector3(0f, 1f, 5f), Quaternion.identity);
        GameObject boom = (GameObject)Object.Instantiate(me.playerBazookaScript.ExplosionPrefab, new Vector3(0f, 1f, -5f), Quaternion.identity);
        Engine.Step(Frame);
        // After one frame the hole has exactly one active child besides itself.
        Assert.Single(hole.GetComponentsInChildren<Transform>().Where(t => t != hole.transform && t.gameObject.activeSelf));
        // The metal effect's light is on in the first frame and off within 0.1 s.
        Assert.True(metal.GetComponent<MetalHitEffect>().light.enabled);
        Run(0.1f);
        Assert.False(metal.GetComponent<MetalHitEffect>().light.enabled);
        // The explosion's blend shape 0 has gained weight, and the grenade sphere has grown past
        // scale 1.
        Assert.True(boom.GetComponent<ExplosionFXMidSized>().SMR.GetBlendShapeWeight(0) > 0f);
        Assert.True(grenadeFx.GetComponent<Weapon_GrenadeFX>().explotionSphere.transform.localScale.x > 1f);
        // Times add up from when the effects were made: the metal effect is gone by 2.1 s, chips
        // and debris by 8.6 s, the grenade blast by 10.6 s, and the hole and shell by 25.6 s.
        Run(2f);
        Assert.True(metal == null);
        // The droplets have come down near the hit and splatted where they landed.
        Assert.Empty(Object.FindObjectsOfType<Player_bloodSquirt>());
        Assert.Contains(Object.FindObjectsOfType<Player_bloodSplat>(), s => Vector3.Distance(s.transform.position, bloodHit) < 4f);
        // The shell is at rest, hidden, or still running its script.
        Assert.True(shell.GetComponent<Rigidbody>().isKinematic || !shell.activeSelf || shell.GetComponent<BulletShells>().enabled);
        Run(6.5f);
        Assert.True(chips == null);
        Assert.Empty(Object.FindObjectsOfType<ExplosionDebris>());
        Run(2f);
        Assert.True(grenadeFx == null);
        Run(15f);
        Assert.True(hole == null);
        Assert.True(shell == null);
    }

    [Fact]
    public void W5_ShootingARocketInTheAirExplodesIt()
    {
        PlayRange();
        Equip("Bazooka");
        // 40 m from the wall, so that the rocket is still in the air while the gun is switched.
        me.transform.position = Find("Target Wall").transform.position + new Vector3(-6f, -0.5f, -40f);
        me.transform.rotation = Quaternion.identity;
        Run(0.3f);
        Press(KeyCode.Mouse0);
        Weapon_Rocket rocket = Object.FindObjectOfType<Weapon_Rocket>();
        // The rocket's body and trail are found before the switch to the M4.
        Transform body = rocket.bulletTracer.GetComponentInChildren<ShootLiveRocketOutOfAir>().transform;
        RocketTrailTest trail = rocket.bulletTracer.GetComponentInChildren<RocketTrailTest>();
        Equip("M4");
        // The trail spins a degree a frame and its starting shape is gone after ten frames.
        Assert.InRange(trail.transform.localEulerAngles.z, 10f, 20f);
        Assert.Equal(0f, trail.smr.GetBlendShapeWeight(3));
        Run(0.3f);
        // The aim follows the body, read again on each frame. One shot destroys the rocket and
        // leaves an explosion.
        AimAt(() => body.position);
        Press(KeyCode.Mouse0);
        Assert.True(rocket == null);
        Assert.NotNull(Object.FindObjectOfType<ExplosionFXMidSized>());

        // A rocket straight at a go-kart explodes on the kart, not where its last step began.
        Equip("Bazooka");
        // The clip is set to 1, so the bazooka can fire again.
        me.playerBazookaScript.ammoInClip = 1;
        // The kart is 2 m deep, so its front face lies 1 m before its centre in -z. The shooter
        // stands 11 m before that face and 0.5 m lower.
        Vector3 kartFront = Find("Range Go Kart").transform.position - new Vector3(0f, 0f, 1f);
        me.transform.position = kartFront + new Vector3(0f, -0.5f, -11f);
        me.transform.rotation = Quaternion.identity;
        Run(1.5f);
        Press(KeyCode.Mouse0);
        Run(1f);
        // The explosion must lie within 1.5 m of that face.
        Assert.Contains(Object.FindObjectsOfType<ExplosionFXMidSized>(), e => Vector3.Distance(e.transform.position, kartFront) < 1.5f);
    }
}
