// The vehicles (V1-V11): the biplanes of the Town CTF level (boarding, flying, guns, damage, sync,
// wing riders, the nose, the spawners), the go-kart, the ostrich, aiming while driving, the pogo
// stick; and dev mode's F2/F3 spawns (N15).
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

/// <summary>
/// Tests each vehicle by placing the local player at set points and pressing the keys a rider would
/// use. It then reads the state flags, parenting, rigidbody settings and synced fields of both
/// player and vehicle. Tests that need a second player use JoiningClient.Join. Copies that a late
/// joiner would see are built by instantiating the prefab and copying SyncVar fields by reflection.
/// PlaneAt finds a plane by distance from its spawn point, so it only works while the plane still
/// stands there. StandAt and Board set the player at a seat before E is pressed.
/// </summary>
public class VehicleTests : GameTest
{
    /// <summary>From the menu: the first host button, then Host; returns the local player in the lobby.</summary>
    Player_ScriptsRef HostLobbyAsAnn()
    {
        PlayerPrefs.SetString("Player Name", "Ann");
        HostLobby();
        Run(0.5f);
        return LocalPlayer().GetComponent<Player_ScriptsRef>();
    }

    /// <summary>The biplane standing at a spawn point of the level.</summary>
    static Biplane PlaneAt(string point)
    {
        Vector3 at = Find(point).transform.position;
        // Single throws unless exactly one plane stands within a metre of the point.
        return Object.FindObjectsOfType<Biplane>().Single(b => Vector3.Distance(b.transform.position, at) < 1f);
    }

    /// <summary>Puts the player on its feet 0.4 above a seat's boarding point (or off it by an offset), at rest.</summary>
    static void StandAt(Player_ScriptsRef player, Transform enterPoint, Vector3 offset = default(Vector3))
    {
        player.transform.position = enterPoint.position + Vector3.up * 1.4f + offset;
        // Clears the body's speed so an earlier motion does not carry the player away from the
        // seat before E.
        player.rb.velocity = Vector3.zero;
    }

    [Fact]
    public void V1_EBoardsAndLeavesThePilotAndCoPilotSeats()
    {
        Player_ScriptsRef me = HostTownCtf("Green Team");
        Biplane plane = PlaneAt("Biplane Spawn Point 1");
        // 0.4 m beside the seat: its sphere cast meets the body's round foot before the explosion finder's box.
        StandAt(me, plane.pilotEnterRaycastPos, plane.transform.right * 0.4f);
        Press(KeyCode.E);
        Run(0.2f);
        Assert.Same(plane.transform, me.transform.parent);
        // Boarding parents the player to the plane and makes its body kinematic. It also shows the
        // aviator mask and moves the camera target to the plane's third-person point.
        Assert.True(plane.isPiloted && me.playerVehiclesScript.isBiplanePilot && me.playerMovementScript.isDriving);
        Assert.True(me.rb.isKinematic);
        Assert.True(me.playerPickupItemsScript.aviatorMaskGM.activeInHierarchy);
        Assert.Same(plane.camPos3P, me.playerCamScript.CamTargetTrans);
        Press(KeyCode.E);
        Assert.True(plane.isPiloted);   // E is locked for 2 s

        // After the 2 s lock, E leaves. The parent is cleared, the pilot flags are unset and the
        // body is dynamic again.
        Run(2f);
        Press(KeyCode.E);
        Run(0.2f);
        Assert.Null(me.transform.parent);
        Assert.False(plane.isPiloted || me.playerVehiclesScript.isBiplanePilot || me.rb.isKinematic);

        Run(2f);
        // The co-pilot seat boards on its own and leaves isPiloted unset.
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

        // And 0.3 m behind the pilot's seat.
        Run(2f);
        StandAt(me, plane.pilotEnterRaycastPos, -plane.transform.forward * 0.3f);
        Press(KeyCode.E);
        Run(0.2f);
        Assert.True(plane.isPiloted && me.playerVehiclesScript.isBiplanePilot);
    }

    /// <summary>Boards a biplane's pilot seat with E.</summary>
    static void Board(Player_ScriptsRef me, Biplane plane)
    {
        StandAt(me, plane.pilotEnterRaycastPos);
        Press(KeyCode.E);
        Run(0.2f);
        // Board asserts that boarding worked, so a test stops here if it failed.
        Assert.True(me.playerVehiclesScript.isBiplanePilot);
    }

    /// <summary>
    /// Expresses a vector in the plane's axes: z forward, x right, y up.
    /// </summary>
    static Vector3 Local(Biplane plane, Vector3 v) { return plane.transform.InverseTransformDirection(v); }

    [Fact]
    public void V2_ThrottleMouseAndRudderFlyThePlane()
    {
        Player_ScriptsRef me = HostTownCtf("Green Team");
        Biplane plane = PlaneAt("Biplane Spawn Point 1");
        Rigidbody rb = plane.GetComponent<Rigidbody>();
        Board(me, plane);
        Input.Press(KeyCode.W);
        Run(1f);
        // Holding W puts 7 on the front-left wheel's motor. After release the back wheel holds
        // 0.000001, not zero. Seven seconds of throttle must give more than 20 m/s forward and
        // lift the plane above 1.2.
        Assert.Equal(7f, plane.WheelColFL.motorTorque);
        Run(6f);
        Input.Release(KeyCode.W);
        Run(0.1f);
        Assert.Equal(0.000001f, plane.WheelColBack.motorTorque);
        Assert.True(Local(plane, rb.velocity).z > 20f);
        Assert.True(plane.transform.position.y > 1.2f);   // the wings lift it

        Vector3 before = Local(plane, rb.angularVelocity);
        // Five frames of upward mouse movement tilt the tail flaps to 320, that is -40. They also
        // raise the pitch rate about local x by more than 0.05.
        for (int i = 0; i < 5; i++) { Input.MoveMouse(0f, 20f); Run(Frame); }
        Assert.Equal(320f, plane.rotatePivTrans_TailFlaps.localEulerAngles.x, 1);   // -mouseY * 20
        Assert.True(Local(plane, rb.angularVelocity).x - before.x > 0.05f);
        before = Local(plane, rb.angularVelocity);
        // Rightward mouse movement turns the bottom right aileron to 25 and makes the roll rate
        // about z more than 0.05 negative.
        for (int i = 0; i < 5; i++) { Input.MoveMouse(20f, 0f); Run(Frame); }
        Assert.Equal(25f, plane.rotatePivTrans_WingRBottom.localEulerAngles.x, 1);
        Assert.True(Local(plane, rb.angularVelocity).z - before.z < -0.05f);
        before = Local(plane, rb.angularVelocity);
        // D for 0.3 s turns the rudder to 340 (-20) and raises the yaw rate by more than 0.05.
        Press(KeyCode.D, 0.3f);
        Assert.Equal(340f, plane.rotatePivTrans_Rudder.localEulerAngles.y, 1);
        Assert.True(Local(plane, rb.angularVelocity).y - before.y > 0.05f);
    }

    [Fact]
    public void V3_TheWingGunsHitDamageAndLeaveHoles()
    {
        Player_ScriptsRef me = HostTownCtf("Green Team");
        Biplane plane = PlaneAt("Biplane Spawn Point 1"), target = PlaneAt("Biplane Spawn Point 2");
        // The other plane stands 30 m ahead, the right gun in line with its tail.
        target.transform.position = plane.bulletSpawnPosR.position + new Vector3(0f, -0.3f, 30f);
        Board(me, plane);
        // One click fires two bullets, one from each wing gun. The muzzle flash is gone within 0.1
        // s.
        Press(KeyCode.Mouse0);
        Assert.NotNull(GameObject.Find("Biplane Muzzle Flash(Clone)"));
        Assert.Equal(2, Object.FindObjectsOfType<Biplane_PlayerBullet>().Length);
        Run(0.1f);
        Assert.Null(GameObject.Find("Biplane Muzzle Flash(Clone)"));
        Run(0.3f);
        // The hits lower the target below 300 health and break its tail off. The tail is
        // unparented and has its own Rigidbody, and a bullet hole sits on some part of the target.
        Assert.True(target.BiplaneHealth < 300);
        Assert.True(target.FuselageBackBroken);   // the tail's 20 health is gone
        Assert.Null(target.FuselageBack.transform.parent);
        Assert.NotNull(target.FuselageBack.GetComponent<Rigidbody>());
        Assert.Contains(Object.FindObjectsOfType<BulletHoles>(), h => h.transform.parent != null && h.transform.parent.GetComponentInParent<Biplane>() == target);

        // Another player's shot reaches this copy of that player as a tracer that flies on its own.
        Player_ScriptsRef other = JoiningClient.Join("Bob", 2, new Vector3(20f, 1f, -20f));
        Run(0.5f);
        // CmdBulletTracer is called on Bob's player. The tracer passes z 50 within half a second
        // and is destroyed within 2.5 s.
        other.playerShootScript.CmdBulletTracer(new Vector3(0f, 30f, 0f), Quaternion.identity, other.name, 1, "L");
        Biplane_BulletFX tracer = Object.FindObjectOfType<Biplane_BulletFX>();
        Run(0.5f);
        Assert.True(tracer.transform.position.z > 50f);
        Run(2f);
        Assert.True(tracer == null);

        // At 50 frames a second, the right gun's bullet through Bob's arm into his chest, at the
        // end of its step, hits him once.
        plane.transform.rotation = Quaternion.LookRotation(-other.transform.right);
        // The plane faces along Bob's -right axis. It is moved so the right gun sits 12.8 m out
        // along his right side from hitbox 1, level with it, aiming back at him.
        plane.transform.position += other.playerHitBoxCol[1].transform.position + other.transform.right * 12.8f - plane.bulletSpawnPosR.position;
        Press(KeyCode.Mouse0);
        // Stepping at 1/50 s, the shot must leave Bob at exactly 10 health. The bullet passes
        // through his arm into his chest within one step, and it must count only once.
        Engine.Run(0.3f, 1f / 50f);
        Assert.Equal(10, other.playerHealthScript.health);
    }

    [Fact]
    public void V4_CrashesAndHitsBreakPartsAndAWreckEjectsAndIsRemoved()
    {
        Player_ScriptsRef me = HostTownCtf("Green Team");
        // The empty plane, turned round and rolling at 14 m/s into the hangar behind its runway.
        Biplane crash = PlaneAt("Biplane Spawn Point 2");
        crash.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        crash.transform.position = Find("Biplane Hangar 2").transform.position + new Vector3(0f, -1.1f, 6f);
        // The empty plane runs into the hangar at 14 m/s. Propeller, top left wing and fuselage
        // break. The propeller is unparented and untagged, with exactly one Rigidbody.
        crash.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, -14f);
        Run(0.6f);
        Assert.True(crash.PropellerBroken && crash.WingTopL1Broken && crash.FuselageBroken);
        Assert.Null(crash.Propeller.transform.parent);
        Assert.Equal("Untagged", crash.Propeller.tag);
        Assert.Single(crash.Propeller.GetComponents<Rigidbody>());

        // The other, with the player in the co-pilot seat, takes three hits on its nose.
        Biplane plane = PlaneAt("Biplane Spawn Point 1");
        StandAt(me, plane.coPilotEnterRaycastPos);
        Press(KeyCode.E);
        Run(0.5f);
        // Three 100-point hits on the fuselage, sent through the co-pilot's command, take the
        // plane to 0 health and break more parts. The co-pilot stays aboard.
        for (int i = 0; i < 3; i++) me.playerShootScript.CmdTellServerBiplaneWasShot(plane.Fuselage.name, 100);
        Assert.Equal(0, plane.BiplaneHealth);
        Assert.True(plane.BiplaneBorken && plane.WingTopR2Broken && plane.TailRudderBroken);
        Assert.Same(plane.transform, me.transform.parent);
        // About 10 s later the wreck ejects the player with a dynamic body. Ten seconds more
        // remove the plane.
        Run(10.2f);
        Assert.Null(me.transform.parent);
        Assert.False(me.playerVehiclesScript.isBiplaneCoPilot || me.rb.isKinematic);
        Run(10f);
        Assert.True(plane == null);
    }

    [Fact]
    public void V5_ThePilotSyncsThePlaneAndALateCopyDropsBrokenParts()
    {
        Player_ScriptsRef me = HostTownCtf("Green Team");
        Biplane plane = PlaneAt("Biplane Spawn Point 1");
        Board(me, plane);
        // The pilot takes over syncing, so the plane's SyncTransCust2 stays off while it is
        // piloted. After leaving and moving 15 m away, within 5.5 s the plane's sync is back on
        // and the player has let go of the plane reference.
        Assert.True(me.playerVehiclesScript.isResponsibleForSyncingBiplane);
        Assert.False(plane.SyncTransCust2Script.enabled);
        Run(2f);
        Press(KeyCode.E);
        me.transform.position += new Vector3(15f, 0f, 0f);
        Run(5.5f);
        Assert.True(plane.SyncTransCust2Script.enabled);
        Assert.Null(me.playerVehiclesScript.biplane);
        Assert.False(me.playerVehiclesScript.isResponsibleForSyncingBiplane);

        // A copy made with the server's flags (as a late joiner gets it) removes those parts at once.
        GameObject copy = (GameObject)Object.Instantiate(Object.FindObjectOfType<_LevelSettingsToPlayer>().biplanePrefab, new Vector3(0f, 0.9f, 60f), Quaternion.identity);
        Biplane late = copy.GetComponent<Biplane>();
        // Broken flags set on a fresh copy before its first frame remove those parts. An unflagged
        // wing stays.
        late.WingTopL2Broken = late.PropellerBroken = true;
        Run(0.1f);
        Assert.True(late.WingTopL2 == null && late.Propeller == null);
        Assert.NotNull(late.WingTopR2);

        // A wheel bar broken on the server: a copy given the server's SyncVars drops its wheel too.
        Biplane other = PlaneAt("Biplane Spawn Point 2");
        other.Break_WheelBarL();
        Biplane late2 = ((GameObject)Object.Instantiate(Object.FindObjectOfType<_LevelSettingsToPlayer>().biplanePrefab, new Vector3(0f, 0.9f, 80f), Quaternion.identity)).GetComponent<Biplane>();
        // Break_WheelBarL runs on the host's plane, and then every public SyncVar field is copied
        // to a new instance. The copy must drop the left bar and the front-left wheel renderer and
        // disable that wheel's collider.
        foreach (System.Reflection.FieldInfo f in typeof(Biplane).GetFields().Where(f => f.IsDefined(typeof(SyncVarAttribute), false))) f.SetValue(late2, f.GetValue(other));
        Run(0.1f);
        Assert.True(late2.WheelBarL == null && late2.WheelRenFL == null);
        Assert.False(late2.WheelColFL.enabled);
    }

    [Fact]
    public void V6_AWingCarriesItsRiderAndTheNoseFellsATree()
    {
        Player_ScriptsRef me = HostTownCtf("Green Team");
        Biplane plane = PlaneAt("Biplane Spawn Point 1");
        // Dropped 1.2 above the bottom right wing, the player is parented to the plane within 0.1
        // s. Moving the plane then moves the rider by exactly the same amount, and stepping 6 m
        // aside clears the parent.
        me.transform.position = plane.WingBottomR1.transform.position + new Vector3(0f, 1.2f, 0f);
        me.rb.velocity = Vector3.zero;
        Run(0.1f);
        Assert.Same(plane.transform, me.transform.parent);
        Vector3 offset = me.transform.position - plane.transform.position;
        plane.transform.position += new Vector3(0f, 0f, 3f);
        Assert.Equal(offset, me.transform.position - plane.transform.position);
        me.transform.position += new Vector3(6f, 0f, 0f);
        Run(0.1f);
        Assert.Null(me.transform.parent);

        // A tree (the seed's) with its kinematic body 12 m ahead; the plane runs into it at 20 m/s.
        GameObject tree = (GameObject)Object.Instantiate(me.playerPickupItemsScript.TreeSeedPrefab.GetComponent<Environment_TreeSeed>().PossibleTrees[0],
            plane.transform.position + new Vector3(0f, -0.9f, 12f), Quaternion.identity);
        // The tree gets a kinematic body and is spawned. Its scale is set to full after its first
        // frames.
        tree.AddComponent<Rigidbody>().isKinematic = true;
        NetworkServer.Spawn(tree);
        Run(0.1f);
        tree.transform.localScale = Vector3.one;   // grown
        Board(me, plane);
        // At 20 m/s the plane reaches the tree 12 m ahead within 0.8 s. The tree must break and
        // its body turn dynamic.
        plane.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 20f);
        Run(0.8f);
        Assert.True((bool)Field(tree.GetComponent<Environment_Tree>(), "isBroken"));
        Assert.False(tree.GetComponent<Rigidbody>().isKinematic);
    }

    [Fact]
    public void V7_TheSpawnersKeepTwoBiplanes()
    {
        HostTownCtf("Green Team");
        // The level starts with two planes. A destroyed one is back at the same spawn point within
        // five seconds.
        Assert.Equal(2, Object.FindObjectsOfType<Biplane>().Length);
        NetworkServer.Destroy(PlaneAt("Biplane Spawn Point 1").gameObject);
        Run(0.1f);
        Assert.Single(Object.FindObjectsOfType<Biplane>());
        Run(5f);
        Assert.Equal(2, Object.FindObjectsOfType<Biplane>().Length);
        Assert.NotNull(PlaneAt("Biplane Spawn Point 1"));

        // With both destroyed, both come back; the pair, spawned together, takes the two layers
        // that each one's collision mask sees of the other.
        foreach (Biplane b in Object.FindObjectsOfType<Biplane>()) NetworkServer.Destroy(b.gameObject);
        Run(5f);
        Biplane one = PlaneAt("Biplane Spawn Point 1"), two = PlaneAt("Biplane Spawn Point 2");
        Assert.NotEqual(one.Propeller.layer, two.Propeller.layer);

        // A level with the first point alone: its plane comes back each time, the other standing away.
        Object.FindObjectOfType<_LevelSettingsToPlayer>().spawnPointBiplane2 = null;
        for (int i = 0; i < 2; i++)
        {
            NetworkServer.Destroy(one.gameObject);
            Run(5f);
            one = PlaneAt("Biplane Spawn Point 1");
        }

        // A fresh engine with the Biplane Spawner scene. There, replacing one plane or both takes
        // up to 10 s, and the count returns to two.
        Engine.Reset();
        Scenes.Register();
        OpenScene("Biplane Spawner");
        Run(0.5f);
        Assert.Equal(2, Object.FindObjectsOfType<Biplane>().Length);
        NetworkServer.Destroy(PlaneAt("Spawner Point 2").gameObject);
        Run(10f);
        Assert.Equal(2, Object.FindObjectsOfType<Biplane>().Length);
        Assert.NotNull(PlaneAt("Spawner Point 2"));
        foreach (Biplane b in Object.FindObjectsOfType<Biplane>()) NetworkServer.Destroy(b.gameObject);
        Run(10f);
        Assert.Equal(2, Object.FindObjectsOfType<Biplane>().Length);
    }

    [Fact]
    public void V8_EDrivesTheGoKartWithWasdAndSyncsIt()
    {
        Player_ScriptsRef me = HostTownCtf("Green Team");
        Vehicle_GoCart kart = Object.FindObjectOfType<Vehicle_GoCart>();
        Player_Vehicle_GoCart driver = me.playerGocartScript;
        // Standing 1.5 m beside the kart, E enters at once. The player is parented and kinematic,
        // and the kart's own script and network transform are off while it is driven.
        me.transform.position = kart.transform.position + new Vector3(1.5f, 0.8f, 0f);
        Press(KeyCode.E);
        Assert.True(driver.isDrivingGoCart);
        Assert.Same(kart.transform, me.transform.parent);
        Assert.True(me.rb.isKinematic);
        Assert.False(me.playerMovementScript.enabled || kart.enabled || kart.GetComponent<NetworkTranform_Custom>().isOn);

        // Gives the kart's speed along its own forward axis.
        System.Func<float> ahead = () => kart.transform.InverseTransformDirection(kart.rb.velocity).z;
        Input.Press(KeyCode.W);
        Run(1f);
        Assert.True(ahead() > 5f);
        Input.Press(KeyCode.A);
        Run(0.5f);
        // Holding A steers the front-left wheel to 320 (-40) and swings the nose toward -x. D then
        // swings it back by more than 0.1.
        Assert.Equal(320f, kart.wRenFL.transform.localEulerAngles.y, 1);
        float left = kart.transform.forward.x;
        Assert.True(left < -0.1f);
        Input.Release(KeyCode.A); Input.Press(KeyCode.D);
        Run(0.5f);
        Assert.True(kart.transform.forward.x > left + 0.1f);
        Input.Release(KeyCode.W); Input.Release(KeyCode.D);
        float speed = ahead();
        Run(0.5f);
        // Coasting for 0.5 s, the kart keeps at least 0.5 forward but loses at least 0.5 of its
        // speed.
        Assert.InRange(ahead(), 0.5f, speed - 0.5f);
        // S brakes, then backs up.
        Input.Press(KeyCode.S);
        Run(2f);
        Input.Release(KeyCode.S);
        Assert.True(ahead() < -2f);
        // The driver sends the position once it has moved 0.1 from the last one sent.
        Assert.InRange(driver.posX - kart.transform.position.x, -0.1f, 0.1f);
        Assert.InRange(driver.posZ - kart.transform.position.z, -0.1f, 0.1f);

        Run(1f);
        // E again hands the kart back. Player movement, the kart script and the network transform
        // are on again, and the body is dynamic.
        Press(KeyCode.E);
        Assert.False(driver.isDrivingGoCart);
        Assert.Null(me.transform.parent);
        Assert.True(me.playerMovementScript.enabled && kart.enabled && kart.GetComponent<NetworkTranform_Custom>().isOn);
        Assert.False(me.rb.isKinematic);

        // Between two karts, E enters one of them.
        Run(1f);
        kart.rb.velocity = Vector3.zero;
        // A second kart stands 1.5 m to the right, with the player midway. E must enter exactly
        // one, leaving exactly one kart disabled.
        GameObject second = (GameObject)Object.Instantiate(kart.gameObject, kart.transform.position + kart.transform.right * 1.5f, kart.transform.rotation);
        NetworkServer.Spawn(second);
        me.transform.position = kart.transform.position + kart.transform.right * 0.75f + new Vector3(0f, 0.8f, 0f);
        Press(KeyCode.E);
        Assert.True(driver.isDrivingGoCart);
        Assert.Single(Object.FindObjectsOfType<Vehicle_GoCart>(), v => !v.enabled);
        Run(1f);
        Press(KeyCode.E);

        // A kart that Bob drives is not entered.
        Player_ScriptsRef bob = JoiningClient.Join("Bob", 2, kart.transform.position + new Vector3(0f, 1f, 4f));
        Run(1f);
        Player_Vehicle_GoCart bobDriver = bob.playerGocartScript;
        // Bob's driver position is set to the kart before his enter command is sent by name. Once
        // he drives it, Ann's E beside the kart must fail.
        bobDriver.posX = kart.transform.position.x; bobDriver.posY = kart.transform.position.y; bobDriver.posZ = kart.transform.position.z;
        bobDriver.SendMessage("CmdEnterGoCart", kart.name);
        me.transform.position = kart.transform.position - kart.transform.right * 1.5f + new Vector3(0f, 0.8f, 0f);
        Press(KeyCode.E);
        Assert.False(driver.isDrivingGoCart);
        Assert.Same(kart.transform, bob.transform.parent);
    }

    [Fact]
    public void V9_TheOstrichIsMountedRiddenJumpedAndLeft()
    {
        Player_ScriptsRef me = HostTownCtf("Green Team");
        Animal_Ostrich ostrich = Object.FindObjectOfType<Animal_Ostrich>();
        Rigidbody rb = ostrich.rb;
        _LevelSettingsToPlayer ls = Object.FindObjectOfType<_LevelSettingsToPlayer>();
        // Waits up to 600 frames for the level's tooltip to clear, so the next text read is the
        // ride prompt.
        for (int i = 0; i < 600 && ls.toolTipText.text != ""; i++) Run(Frame);   // the level's tooltips go
        // Stepping into its ride trigger, beside the body.
        me.transform.position = ostrich.transform.position + new Vector3(0f, 0.1f, -1.6f);
        me.rb.velocity = Vector3.zero;
        Run(0.1f);
        Assert.Equal("Press E to Ride Ostrich (Tool Tip)", ls.toolTipText.text);

        // E mounts. The player is parented to the attach point, and the ostrich's own script, its
        // sync and its enter trigger are disabled while ridden.
        Press(KeyCode.E);
        Player_RideOstrich ride = me.playerRideOstrichScript;
        Assert.True(ride.isRidingOstrich);
        Assert.Same(ostrich.playterAttachTrans, me.transform.parent);
        Assert.True(me.playerAnimScript.anim.GetBool("RideOstrich"));
        Assert.False(ostrich.enabled || ostrich.GetComponent<SyncTransCust2>().enabled || ostrich.enterTriggerCol.enabled);

        Input.Press(KeyCode.W);
        Run(0.5f);
        Assert.True(ostrich.anim.GetBool("Walk"));
        // W walks at 4 to 6.5 along z. Adding Shift switches to Run above 8. Letting go clears Run
        // within 0.1 s.
        Assert.InRange(rb.velocity.z, 4f, 6.5f);
        Input.Press(KeyCode.LeftShift);
        Run(0.5f);
        Assert.True(ostrich.anim.GetBool("Run") && !ostrich.anim.GetBool("Walk"));
        Assert.True(rb.velocity.z > 8f);
        Input.Release(KeyCode.LeftShift); Input.Release(KeyCode.W);
        Run(0.1f);
        Assert.False(ostrich.anim.GetBool("Run"));
        float yaw = ostrich.transform.eulerAngles.y;
        // D for 0.5 s turns the ostrich 35 degrees, to the nearest degree.
        Press(KeyCode.D, 0.5f);
        Assert.Equal(yaw + 35f, ostrich.transform.eulerAngles.y, 0);
        Press(KeyCode.Space);
        Assert.True(rb.velocity.y > 4f);
        // The synced posX must equal the ostrich's x exactly.
        Assert.Equal(ostrich.transform.position.x, ride.posX);

        Run(1f);
        // E dismounts. The script, sync and trigger come back on, and both Ride and Walk bools are
        // cleared.
        Press(KeyCode.E);
        Assert.False(ride.isRidingOstrich);
        Assert.Null(me.transform.parent);
        Assert.True(ostrich.enabled && ostrich.GetComponent<SyncTransCust2>().enabled && ostrich.enterTriggerCol.enabled);
        Assert.False(me.playerAnimScript.anim.GetBool("RideOstrich") || ostrich.anim.GetBool("Walk"));
    }

    [Fact]
    public void V10_TheMouseAimsFreelyWhileDrivingOrRiding()
    {
        Player_ScriptsRef me = HostTownCtf("Green Team");
        Transform holder = me.playerMovementScript.WeaponHolder.transform, pivot = me.playerMovementScript.CameraRotatePivot;
        me.transform.position = Object.FindObjectOfType<Vehicle_GoCart>().transform.position + new Vector3(1.5f, 0.8f, 0f);
        Press(KeyCode.E);
        Player_AimWhileDrivingOrRiding aim = me.GetComponent<Player_AimWhileDrivingOrRiding>();
        Assert.True(aim.enabled);
        // Ten frames of right-and-up mouse movement give a yaw above 20 and a pitch below -5.
        // Pivot and holder must take exactly that rotation.
        for (int i = 0; i < 10; i++) { Input.MoveMouse(300f, 100f); Run(Frame); }
        Vector3 turn = me.playerMovementScript.v3Rotate;
        Assert.True(turn.y > 20f && turn.x < -5f);
        Assert.Equal(Quaternion.Euler(turn), pivot.localRotation);
        Assert.Equal(Quaternion.Euler(turn), holder.localRotation);
        Run(1f);
        Press(KeyCode.E);
        Assert.False(aim.enabled);
        // Leaving turns off the free aim and resets the yaw to 0.
        Assert.Equal(0f, me.playerMovementScript.v3Rotate.y);

        // On the ostrich the weapon sits lower and the turn stops at 100 degrees.
        Animal_Ostrich ostrich = Object.FindObjectOfType<Animal_Ostrich>();
        me.transform.position = ostrich.transform.position + new Vector3(0f, 0.1f, -1.6f);
        Run(0.1f);
        Vector3 holderPos = holder.localPosition;
        Press(KeyCode.E);
        Assert.True(aim.enabled);
        // Mounting moves the weapon holder down 0.1 and forward 0.1, within 1e-4.
        Assert.True(Vector3.Distance(holderPos + new Vector3(0f, -0.1f, 0.1f), holder.localPosition) < 1e-4f);
        for (int i = 0; i < 20; i++) { Input.MoveMouse(1000f, 0f); Run(Frame); }
        // Large mouse moves stop the yaw at exactly 100.
        Assert.Equal(100f, me.playerMovementScript.v3Rotate.y);
        Run(1f);
        // Holding E for one frame dismounts and restores the holder's position.
        Input.Press(KeyCode.E);
        Run(Frame);
        Assert.True(Vector3.Distance(holderPos, holder.localPosition) < 1e-4f, holderPos + " " + holder.localPosition);
        Input.Release(KeyCode.E);
    }

    [Fact]
    public void V11_ThePogoStickBouncesOffTheGround()
    {
        Player_ScriptsRef me = HostTownCtf("Green Team");
        Player_PogoStick pogo = me.playerPogoStickScript;
        Assert.False(pogo.enabled);
        // The script has no loop of its own: each physics step the scene calls its steps by name.
        pogo.enabled = true;
        me.transform.position = new Vector3(0f, 4f, -30f);
        me.rb.velocity = Vector3.zero;
        float fall = 0f;
        Input.Press(KeyCode.W);
        // Runs until the body moves up, or at most 120 frames. fall keeps the last vertical speed
        // before the bounce.
        for (int i = 0; i < 120 && me.rb.velocity.y <= 0f; i++)
        {
            fall = me.rb.velocity.y;
            pogo.SendMessage("ControlPogoStick");
            pogo.SendMessage("PogoRaycast");
            Engine.Step(Frame);
        }
        Input.Release(KeyCode.W);
        // Without Jump: |vy| * 0.85, at least 2.5-3.5.
        Assert.InRange(me.rb.velocity.y, Mathf.Max(2.5f, -fall * 0.85f - 0.5f), Mathf.Max(3.5f, -fall * 0.85f + 0.5f));
        // Held W adds forward speed above 1. The bounce plays the pogo sound at a volume between
        // 0.1 and 1.
        Assert.True(me.transform.InverseTransformDirection(me.rb.velocity).z > 1f);
        Assert.True(pogo.pogoAudioS.isPlaying);
        Assert.InRange(pogo.pogoAudioS.volume, 0.1f, 1f);
    }

    [Fact]
    public void N15_DevModeF2AndF3SpawnABiplaneAndAnOstrich()
    {
        Player_ScriptsRef me = HostLobbyAsAnn();
        // Holding 7, 8 and 9 while tapping 0 turns dev mode on. The lobby has no biplane at this
        // point.
        Input.Press(KeyCode.Alpha7); Input.Press(KeyCode.Alpha8); Input.Press(KeyCode.Alpha9);
        Press(KeyCode.Alpha0);
        Input.Release(KeyCode.Alpha7); Input.Release(KeyCode.Alpha8); Input.Release(KeyCode.Alpha9);
        Assert.Empty(Object.FindObjectsOfType<Biplane>());
        Vector3 start = me.transform.position;
        // F2 spawns a plane 15 above the start, moving at 15 m/s, with the player at its pilot
        // position. E is still needed to take the seat.
        Input.Press(KeyCode.F2);
        Engine.Step(Frame);
        Input.Release(KeyCode.F2);
        Biplane plane = Object.FindObjectOfType<Biplane>();
        Assert.Equal(start.y + 15f, plane.transform.position.y, 0);
        Assert.Equal(plane.pilotPos.position, me.transform.position);
        Assert.Equal(15f, plane.GetComponent<Rigidbody>().velocity.magnitude, 0);
        Press(KeyCode.E);
        Run(0.2f);
        Assert.True(me.playerVehiclesScript.isBiplanePilot);

        Run(2f);
        Press(KeyCode.E);
        Run(2f);
        // F3 spawns an ostrich and puts the player exactly at its attach point.
        Input.Press(KeyCode.F3);
        Engine.Step(Frame);
        Input.Release(KeyCode.F3);
        Animal_Ostrich ostrich = Object.FindObjectOfType<Animal_Ostrich>();
        Assert.Equal(ostrich.playterAttachTrans.position, me.transform.position);
    }
}
