// The world and its AI in the Town CTF level (E1-E7): breakable buildings, trees and seeds, clouds
// and dust, the tornado, the tower, the impact sound, the cat, the co-op enemy and the gunner. The
// test scripts (E8), each in the start's small scene made for it.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the hosted Town CTF level and a set of small test scenes through the GameTest helpers,
/// then asserts on the state the world scripts leave behind. Each fact begins by hosting the level
/// or opening a scene. Within a fact the steps run in order, and later checks rely on the
/// positions, timers and breakages set up by earlier ones. The helpers below find objects by
/// component type or position rather than by fixed name, because the level's names carry network
/// ids.
/// </summary>
public class WorldTests : GameTest
{
    /// <summary>Joins the green team; returns the spawned local player.</summary>
    static Player_ScriptsRef Spawn()
    {
        // Clicks the team button by its label, then runs one second of game time before looking up
        // the player.
        Click("Green Team");
        Run(1f);
        // Single throws unless exactly one Player_ID is the local player, so a failed spawn or a
        // second local player fails the test here.
        return Object.FindObjectsOfType<Player_ID>().Single(p => p.isLocalPlayer).GetComponent<Player_ScriptsRef>();
    }

    static Envi_BreakBuildingPiece[] Pieces(Environment_BuildingBreakable building)
    {
        // Called again after pieces have been destroyed, it returns only the pieces still present.
        return building.GetComponentsInChildren<Envi_BreakBuildingPiece>();
    }

    static Environment_BuildingBreakable House()
    {
        // The level has two breakable buildings: the house on the negative-x side and the shed on
        // the positive side, which E4 uses. Single fails if more than one building sits at
        // negative x.
        return Object.FindObjectsOfType<Environment_BuildingBreakable>().Single(b => b.transform.position.x < 0f);
    }

    [Fact]
    public void E1_ShotsAndCollisionsBreakPiecesAndTheHouseFallsPast70Percent()
    {
        HostTownCtf();
        Player_ScriptsRef player = Spawn();
        Environment_BuildingBreakable house = House();
        // The name is built from netId because it carries the network id.
        Assert.Equal("BreakableBuilding " + house.netId, house.name);
        Envi_BreakBuildingPiece[] pieces = Pieces(house);
        // Thirteen pieces is the count the later 70% threshold is measured against.
        Assert.Equal(13, pieces.Length);
        Assert.Equal("BB" + house.netId + "_0", pieces[0].name);
        Assert.Equal(35f, pieces[0].GetComponent<Rigidbody>().mass);

        // A punch dents the front wall's first piece; a shot from the M4 breaks it off.
        Envi_BreakBuildingPiece shot = pieces[0];
        Vector3 scale = shot.transform.localScale;
        // Both the Rigidbody and the Transform are moved so neither lags the other on the next
        // step. The player ends up half a metre below and 0.8 m in front of the piece, within
        // punch reach.
        player.rb.position = player.transform.position = shot.transform.position + new Vector3(0f, -0.5f, -0.8f);
        Run(0.3f);
        Press(KeyCode.F);
        Run(1f);
        // The punch must do some damage but stay under 75, since the DamagePiece(75) calls below
        // break a piece outright.
        Assert.InRange((int)Field(shot, "health"), 1, 74);
        Assert.False(shot.isBroken);
        // The player backs off to 6 m so the M4 shot, not a punch, is what breaks the same piece.
        player.rb.position = player.transform.position = shot.transform.position + new Vector3(0f, -0.5f, -6f);
        Run(0.3f);
        Press(KeyCode.Mouse0);
        Run(0.5f);
        Assert.True(shot.isBroken);
        Assert.False(shot.GetComponent<Rigidbody>().isKinematic);
        Assert.Equal("Untagged", shot.tag);
        // A broken piece shrinks to 91% of its x scale; the comparison uses four decimal places.
        Assert.Equal(scale.x * 0.91f, shot.transform.localScale.x, 4);
        Assert.True(house.audioSource.isPlaying);
        // The first break swaps the house's intact model for its broken mesh.
        Assert.False(house.BeforeBrokenModels[0].enabled);
        Assert.True(house.BrokenMeshRenderers[0].enabled);

        // A barrel thrown hard at the door breaks it off its hinge.
        Envi_BreakBuildingPiece door = pieces.Single(p => p.isDoor);
        Rigidbody barrel = Find<Rigidbody>("Barrel");
        // The barrel starts 0.75 m in front of the door and flies at 20 m/s, so it reaches the
        // door within the 0.1 s run.
        barrel.position = barrel.transform.position = door.transform.position - new Vector3(0f, 0f, 0.75f);
        barrel.velocity = new Vector3(0f, 0f, 20f);
        Run(0.1f);
        Assert.True(door.isBroken);
        Assert.Null(door.GetComponent<HingeJoint>());

        Run(5f);
        // Assert.Null would test the reference, but Unity's overloaded == reports a destroyed
        // object as null. This shows the shot-off piece is removed within five seconds.
        Assert.True(shot == null);
        // The tenth broken piece (more than 70% of 13) brings the house down, and it is removed 20 s later.
        foreach (Envi_BreakBuildingPiece p in pieces.Where(p => p != null && !p.isBroken).Take(8)) p.DamagePiece(75);
        // Once the house falls, every remaining piece reports broken, not just the eight that were
        // hit.
        Assert.True(Pieces(house).All(p => p.isBroken));
        // Runs of 19 s and then 1.1 s bracket the 20 s removal.
        Run(19f);
        Assert.True(house != null);
        Run(1.1f);
        Assert.True(house == null);
    }

    [Fact]
    public void E2_TreesGrowFallWhenDamagedAndTheSeedBecomesATree()
    {
        HostTownCtf();
        Player_Shoot_secondAttempt shoot = Spawn().playerShootScript;
        // The tree with the lowest z is felled here; the one with the highest z is checked later
        // for growth.
        Environment_Tree oak = Object.FindObjectsOfType<Environment_Tree>().OrderBy(t => t.transform.position.z).First();
        Assert.Equal("Tree " + oak.netId, oak.name);
        float size = (float)Field(oak, "growToScaleOf");
        // Two size bands are accepted, a normal one from 0.7 to 1.5 and a large one from 4 to 8.
        Assert.True(size >= 0.7f && size <= 1.5f || size >= 4f && size <= 8f, "size " + size);
        // Health scales with size, between 300 and 500 per unit of growToScaleOf, with 1 point of
        // slack at the bottom.
        Assert.InRange(oak.health, 300 * size - 1, 500 * size);
        // Trees start small, at scale 0.15 to 0.2, and grow from there.
        Assert.InRange(oak.transform.localScale.x, 0.15f, 0.2f);

        // Shot by the M4 as its bullet reports a tree: the server takes the damage.
        shoot.CmdDamageTree(oak.name, oak.health);
        // A felled tree becomes a free physics body. Its trunk collider has to be convex, since
        // Unity allows only convex mesh colliders on non-kinematic bodies, and its leaves stop
        // colliding.
        Assert.False(oak.GetComponent<Rigidbody>().isKinematic);
        Assert.True(oak.trunk.GetComponent<MeshCollider>().convex);
        Assert.Equal("Untagged", oak.trunk.tag);
        Assert.False(oak.leaves.GetComponent<Collider>().enabled);

        // The seed's position is taken now because the seed object is gone later.
        Vector3 seedAt = Find("Level Tree Seed").transform.position;
        Run(2f);
        // After 2 s the highest-z tree has grown to at least scale 2 and switched its grow script
        // off.
        Environment_TreeGrow trunk = Object.FindObjectsOfType<Environment_Tree>().OrderBy(t => t.transform.position.z).Last().trunk.GetComponent<Environment_TreeGrow>();
        Assert.False(trunk.enabled);
        Assert.True(trunk.transform.localScale.x >= 2f);
        Run(1.6f);
        // By 3.6 s the seed is gone and a tree stands within 0.2 m of where it lay.
        Assert.Null(GameObject.Find("Level Tree Seed"));
        Assert.Contains(Object.FindObjectsOfType<Environment_Tree>(), t => Vector3.Distance(t.transform.position, seedAt) < 0.2f);
        Run(1.5f);
        // The felled oak is destroyed about five seconds after it fell.
        Assert.True(oak == null);
    }

    [Fact]
    public void E3_CloudsDriftTheCloudFieldMovesAndRecyclesAndDustFollowsTheCamera()
    {
        HostTownCtf();
        Transform cloud = Find("Cloud 400").transform;
        Assert.Equal(new Vector3(100f, 100f, 100f), cloud.localScale);
        Vector3 from = cloud.position;
        Run(1f);
        // The cloud drifts 5 m per second toward negative x, with 0.1 m of slack either way.
        Assert.InRange(cloud.position.x, from.x - 5.1f, from.x - 4.9f);

        Transform field = Find("Cloud System(Clone)").transform;
        Assert.Equal(30, field.GetComponentsInChildren<Environment_Cloud2>().Length);
        Transform first = field.GetComponentInChildren<Environment_Cloud2>().transform;
        Assert.InRange(first.position.y, 50f, 80f);
        // Cloud scale is a whole number from 1 to 5.
        Assert.Contains(first.localScale.x, new[] { 1f, 2f, 3f, 4f, 5f });
        Assert.InRange(first.childCount, 1, 2);
        // About a second in, the field sits between z 9.8 and 11.2.
        Assert.InRange(field.position.z, 7f * 1.4f, 7f * 1.6f);

        Transform dust = Find("Envi_RelMotionParticlesPrefab").transform;
        // The dust effect is made of 500 child particles.
        Assert.Equal(500, dust.childCount);
        Run(1.3f);

        // At 8 s a new cloud comes in at z -500; at 10 s the old cloud past x -500 and the field's past z 500 are gone.
        Run(7.5f);
        Assert.Null(GameObject.Find("Cloud -480"));
        Assert.Contains(field.GetComponentsInChildren<Environment_Cloud2>(), c => c.transform.position.z < -480f);
        // No cloud remains beyond z 505, a 5 m allowance past the 500 limit.
        Assert.All(field.GetComponentsInChildren<Environment_Cloud2>(), c => Assert.True(c.transform.position.z <= 505f));

        // The field runs on and jumps back to the start; its clouds stay where they are.
        Transform last = field.GetComponentsInChildren<Environment_Cloud2>().Last().transform;
        Vector3 before = last.position;
        // Steps one frame at a time until the field wraps back near z 0, keeping the cloud's last
        // position before the wrap so any jump of the cloud would show.
        while (field.position.z > 1f) { before = last.position; Engine.Step(Frame); }
        // The wrap comes only after 59 s of game time.
        Assert.True(Time.time > 59f);
        Assert.True(Vector3.Distance(before, last.position) < 1f);
        // The cloud is still a child of the field, yet its world position moves less than 1 m
        // across the field's jump.
        Assert.Same(field, last.parent);

        // The dust goes with the player's camera on a 40 m walk.
        Player_ScriptsRef player = Spawn();
        Vector3 start = player.transform.position;
        Input.Press(KeyCode.A);
        while (Vector3.Distance(start, player.transform.position) < 40f && Time.time < 90f) Engine.Step(Frame);
        Input.Release(KeyCode.A);
        Run(0.5f);
        // Every dust particle must lie within 41 m of the player's camera.
        Assert.All(dust.GetComponentsInChildren<Envi_RelMotionParticle>(), p =>
            Assert.True(Vector3.Distance(p.transform.position, player.playerCamScript.PlayerCam.transform.position) < 41f));
    }

    [Fact]
    public void E4_TheTornadoFlingsBodiesAndBreaksTheShed()
    {
        HostTownCtf();
        Rigidbody bale = Find<Rigidbody>("Hay Bale");
        Run(2f);
        // Two seconds in, the tornado has flung the bale upward at more than 10 m/s.
        Assert.True(bale.velocity.y > 10f, "bale " + bale.velocity);
        Run(4f);
        Environment_BuildingBreakable shed = Object.FindObjectsOfType<Environment_BuildingBreakable>().Single(b => b.transform.position.x > 0f);
        Assert.True(Pieces(shed).All(p => p.isBroken));
        // At least one piece has been lifted above 5 m.
        Assert.Contains(Pieces(shed), p => p.transform.position.y > 5f);
        // Each piece breaks once, however hard it lands.
        Run(0.9f);
        // numOfBrokenPieces still equals numOfPieces after almost another second of pieces
        // landing.
        Assert.Equal(shed.numOfPieces, shed.numOfBrokenPieces);
    }

    [Fact]
    public void E5_TwoHundredDamageBringsTheTowerDown()
    {
        HostTownCtf();
        Player_Shoot_secondAttempt shoot = Spawn().playerShootScript;
        Breakable_Wall[] walls = Find("Breakable tower").GetComponentsInChildren<Breakable_Wall>();
        Assert.Equal(5, walls.Length);
        // Each hit on a "BreakableWall" reports the shooter's damage to the tower.
        while (Find<Breakable_Tower>("Breakable tower").damage + shoot.damage < 200) shoot.CmdDoDamageToTower(1);
        // Below the threshold every wall stays kinematic.
        Assert.All(walls, w => Assert.True(w.GetComponent<Rigidbody>().isKinematic));
        // This call crosses 200. Within 0.1 s the walls turn non-kinematic, lose their FixedJoints
        // and the top wall falls below 8.2.
        shoot.CmdDoDamageToTower(1);
        Run(0.1f);
        Assert.All(walls, w => Assert.False(w.GetComponent<Rigidbody>().isKinematic));
        Assert.All(walls, w => Assert.Null(w.GetComponent<FixedJoint>()));
        Assert.True(walls[4].transform.position.y < 8.2f);
        Run(20f);
        // All five walls are destroyed within 20 s.
        Assert.All(walls, w => Assert.True(w == null));
    }

    [Fact]
    public void E6_TheBarrelLandsWithItsSoundAndDust()
    {
        HostTownCtf();
        // The barrel lands within the first half second of the level.
        Run(0.5f);
        GameObject barrel = Find("Barrel");
        AudioSource sound = barrel.GetComponent<AudioSource>();
        Assert.True(sound.isPlaying);
        Assert.StartsWith("Barrel Thud", sound.clip.name);
        Assert.Equal(0.8f, sound.pitch);
        Assert.InRange(sound.volume, 0.1f, 1f);
        // The impact dust is one particle system kept on the level settings, and the second impact
        // below moves it.
        ParticleSystem dust = Object.FindObjectOfType<_LevelSettingsToPlayer>().particleSysGenImpact;
        Assert.True(dust.isPlaying);
        // The dust plays within 0.6 m of the landing point (-10, 0, 40).
        Assert.True(Vector3.Distance(dust.transform.position, new Vector3(-10f, 0f, 40f)) < 0.6f, "dust at " + dust.transform.position);

        // Its sound over, a player walking into its side raises the dust there.
        Player_ScriptsRef p = Spawn();
        // The player starts 2 m on the barrel's negative-z side with identity rotation, facing +z,
        // so walking forward meets the barrel's near side.
        p.transform.position = barrel.transform.position + new Vector3(0f, 0.5f, -2f);
        p.transform.rotation = Quaternion.identity;
        Input.Press(KeyCode.W);
        Run(1f);
        Input.Release(KeyCode.W);
        // The dust moves to the contact point on that side, at z 39.3 to 39.8, short of the
        // barrel's z of about 40.
        Assert.InRange(dust.transform.position.z, 39.3f, 39.8f);
    }

    [Fact]
    public void E7_TheCatFollowsAndTheCoopEnemyHurtsUntilDead()
    {
        HostTownCtf();
        Player_ScriptsRef player = Spawn();
        Animal_Cat cat = Find<Animal_Cat>("Cat");
        player.rb.position = player.transform.position = cat.transform.position + new Vector3(0f, 0.9f, -3f);
        // In 2.1 s the cat takes the player 3 m away as its target.
        Run(2.1f);
        Assert.Same(player.transform, cat.TargetTrans);
        player.rb.position = player.transform.position = cat.transform.position + new Vector3(0f, 0.9f, -9f);
        // With the player moved 9 m off, the cat closes to within 4.5 m in 4 s.
        Run(4f);
        Assert.InRange(Vector3.Distance(cat.transform.position, player.transform.position), 0f, 4.5f);

        AI_CoopEnemy enemy = Find<AI_CoopEnemy>("Coop Enemy");
        // The player is placed 8 m to the side and 8 m behind the enemy, about 11.3 m away.
        player.rb.position = player.transform.position = enemy.transform.position + new Vector3(8f, 0f, -8f);
        int health = player.playerHealthScript.health;
        Run(8f);
        Assert.Same(player.transform, enemy.TargetTrans);
        // Eight seconds of attack must cost the player at least 10 health.
        Assert.True(player.playerHealthScript.health <= health - 10, "health " + player.playerHealthScript.health);

        // Shot dead by the M4, it no longer chases, and its body goes 5 s later.
        player.rb.position = player.transform.position = enemy.transform.position + new Vector3(0f, 0f, -6f);
        Press(KeyCode.Mouse0);
        Run(1f);
        Assert.True(enemy.isDead);
        // The kill is counted on the level settings.
        Assert.Equal(1, Object.FindObjectOfType<_LevelSettingsToPlayer>().COOPEnemiesKilledCount);
        player.rb.position = player.transform.position = enemy.transform.position + new Vector3(10f, 0f, 0f);
        Vector3 at = enemy.transform.position;
        health = player.playerHealthScript.health;
        Run(2f);
        // Once dead, the body stays in place and deals no damage to a player 10 m away.
        Assert.True(Vector3.Distance(enemy.transform.position, at) < 0.1f);
        Assert.Equal(health, player.playerHealthScript.health);
        Run(2.1f);
        Assert.True(enemy == null);
    }

    [Fact]
    public void E7_TheGunnerApproachesAndFiresAndStuckAIBreakPieces()
    {
        HostTownCtf();
        Player_ScriptsRef player = Spawn();
        AI_Gunner gunner = Find<AI_Gunner>("Gunner");
        // The player is placed 16 m in front of the gunner.
        player.rb.position = player.transform.position = gunner.transform.position + new Vector3(0f, 0f, 16f);
        bool fired = false;
        // Every frame is checked for a tracer, because a fired bullet may be gone by the end of
        // the 540 frames.
        for (int i = 0; i < 540; i++) { Engine.Step(Frame); fired |= Object.FindObjectsOfType<Weapon_Bullet>().Any(b => b.name == "Gunner Tracer(Clone)"); }
        Assert.Same(player.transform, gunner.TargetTrans);
        // The gunner stops 6.5 to 8.5 m from the player and aims its gun within 5 degrees of them.
        Assert.InRange(Vector3.Distance(gunner.transform.position, player.transform.position), 6.5f, 8.5f);
        Assert.True(Vector3.Angle(gunner.gun.transform.forward, player.transform.position - gunner.gun.transform.position) < 5f);
        Assert.True(fired);

        // The cat loses its player (more than 5 away at its 5 s check) and walks into the house.
        Animal_Cat cat = Find<Animal_Cat>("Cat");
        player.rb.position = player.transform.position = cat.transform.position + new Vector3(0f, 0.9f, -3f);
        Run(2.1f);
        // The player is moved far from the cat so it loses them.
        player.rb.position = player.transform.position = new Vector3(-20f, 1f, 30f);
        // Waits at most 330 frames for the cat to report being stuck.
        for (int i = 0; i < 330 && !cat.isStuck; i++) Engine.Step(Frame);
        Assert.True(cat.isStuck);
        Envi_BreakBuildingPiece wall = Pieces(House()).First(p => !p.isDoor);
        // The cat is set 0.5 m in front of and 1.3 m below the wall piece and sent into it at 5
        // m/s, so its collision breaks the piece.
        cat.transform.position = wall.transform.position - new Vector3(0f, 1.3f, 0.5f);
        cat.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 5f);
        Run(0.1f);
        Assert.True(wall.isBroken);
    }

    // ---- E8: the test scripts, each in the start's small scene made for it ----

    [Fact]
    public void E8_PhysicsTesterPutsItsObjectsBackEvery14Seconds()
    {
        OpenScene("Physics Tester");
        Rigidbody body = Find<Rigidbody>("Test Body 1");
        // The body is moved out to x 25, far from where it is reset to.
        body.position = new Vector3(25f, 4f, 0f);
        Run(13.9f);
        Assert.True(body.position.x > 20f);
        while (body.position.x > 20f && Time.time < 15f) Engine.Step(Frame);
        // The reset lands between 14 and 14.05 s and returns the body to (3, 4, 0) with zero
        // velocity.
        Assert.InRange(Time.time, 14f, 14.05f);
        Assert.True(Vector3.Distance(body.position, new Vector3(3f, 4f, 0f)) < 0.01f);
        Assert.Equal(Vector3.zero, body.velocity);
    }

    /// <summary>Every mover, the switched-off ones too (found through their boxes).</summary>
    static ProcedualMovement_1[] Chain()
    {
        // The null filter drops any BoxCollider that has no mover.
        return Object.FindObjectsOfType<BoxCollider>().Select(b => b.GetComponent<ProcedualMovement_1>()).Where(p => p != null).ToArray();
    }

    [Fact]
    public void E8_ProcedualMovementClonesItselfOncePerFrame()
    {
        OpenScene("Procedual Movement");
        for (int frame = 1; frame <= 4; frame++)
        {
            ProcedualMovement_1[] chain = Chain();
            // Each frame adds one clone: frame 1 sees two movers and frame 4 sees five.
            Assert.Equal(frame + 1, chain.Length);
            // Exactly one mover is enabled at a time.
            Assert.Single(chain, p => p.enabled);
            Engine.Step(Frame);
        }
        Run(0.2f);
        ProcedualMovement_1[] all = Chain().OrderBy(p => p.iterations).ToArray();
        // The chain stops at six movers with iterations reaching 5, and all of them are disabled.
        Assert.Equal(6, all.Length);
        Assert.Equal(5, all.Last().iterations);
        Assert.All(all, p => Assert.False(p.enabled));
        // Sorted by iterations, the last two movers sit within 0.01 m of each other.
        Assert.True(Vector3.Distance(all[4].transform.position, all[5].transform.position) < 0.01f);
    }

    [Fact]
    public void E8_RotateByMouseTurnsAndTheWheelZooms()
    {
        OpenScene("Rotate By Mouse");
        RotateByMouseInputTest rotate = Find<RotateByMouseInputTest>("Rotator");
        Input.MoveMouse(30f, 0f, 2f);
        Engine.Step(Frame);
        // The yaw after one frame is the 30 mouse delta times 0.1, times 100, times the frame
        // time.
        Assert.Equal(30f * 0.1f * 100f * Frame, rotate.transform.eulerAngles.y, 2);
        // The scroll of 2 lowers the field of view from 60 by 2 × 0.1 × 25 = 5, to 55.
        Assert.Equal(60f - 2f * 0.1f * 25f, rotate.cam.fieldOfView, 3);
        Input.MoveMouse(0f, 0f, -100f);
        Engine.Step(Frame);
        // A scroll of -100 would raise the field of view far past 100, and it is held at 100.
        Assert.Equal(100f, rotate.cam.fieldOfView);
        Assert.Equal(0f, rotate.transform.eulerAngles.z);
    }

    [Fact]
    public void E8_TheObjectLooksAtTheMousePoint()
    {
        OpenScene("Look At Mouse Pointer");
        Test_LookAtMousePointer look = Find<Test_LookAtMousePointer>("Looker");
        Input.MoveMouse(400f, 100f);
        Engine.Step(Frame);
        // The target is 4 units along the camera ray through the mouse, and the object must face
        // it within 0.5 degrees.
        Vector3 point = Camera.main.ScreenPointToRay(Input.mousePosition).GetPoint(4f);
        Assert.True(Vector3.Angle(look.transform.forward, point - look.transform.position) < 0.5f);
    }

    [Fact]
    public void E8_TheRayPlacesACubeOnTheFloorAndTheSpawnerMakesAGrid()
    {
        OpenScene("Ray Cast To Floor");
        Test_RayCastToFloor ray = Find<Test_RayCastToFloor>("Ray To Floor");
        Test_RayCastToFloorSpawer grid = Find<Test_RayCastToFloorSpawer>("Ray Spawner");
        Transform cube = ray.cubeFinish.transform;
        // The cube sits at (-10, 0, 0) as a child of Floor.
        Assert.Equal(new Vector3(-10f, 0f, 0f), cube.position);
        Assert.Same(Find("Floor").transform, cube.parent);
        // The x scale falls between 0.8 and 1.4 times 1.5.
        Assert.InRange(cube.localScale.x, 1.5f * 0.8f, 1.5f * 1.4f);
        // The z scale is x divided by 1.5; for example x 1.8 gives z 1.2.
        Assert.Equal(cube.localScale.x / 1.5f, cube.localScale.z, 3);
        // The line renderer and the start cube are both gone.
        Assert.True(ray.lr == null && ray.cubeStart == null);

        // The spawner's grid and its clean-up are called by name, as an animation event calls them.
        grid.gameObject.SendMessage("GenerateInstant");
        Engine.Step(Frame);
        GameObject[] snow = GameObject.FindGameObjectsWithTag("Snow");
        // The grid makes ten snow objects, one of them at (3, 0, 3).
        Assert.Equal(10, snow.Length);
        Assert.Contains(snow, s => s.transform.position == new Vector3(3f, 0f, 3f));
        grid.gameObject.SendMessage("DeleteSnow");
        // Destroy takes effect at the end of the frame, so a step is needed before the tag search
        // comes back empty.
        Engine.Step(Frame);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Snow"));
    }

    [Fact]
    public void E8_StressTestIKAndCharacterSpinLerpJumpAndWalk()
    {
        OpenScene("Stress Test");
        aStressTestCharacter c = Find<aStressTestCharacter>("Stress Character");
        aStressTestAnimIK ik = Find<aStressTestAnimIK>("IK Figure");
        Run(1f);
        // The menu's first frame came before the scene.
        Assert.Equal(70f * (Time.time - Frame), c.lerpTrans_1.eulerAngles.y, 1);
        Assert.True(Vector3.Distance(c.lerpOBJ_1.position, c.lerpTrans_1_Target.position) < 0.5f);
        Assert.Equal(0f, c.rayHitObj.position.y, 3);
        Assert.Equal(c.lerpTrans_2_Target.position.x, c.rayHitObj2.position.x, 3);
        // The private deltaTime field holds one frame's time.
        Assert.Equal(Frame, (float)Field(c, "deltaTime"), 3);
        // The IK figure's look-at point and its left-hand position follow lerpOBJ_1, as does its
        // right-hand rotation at full weight.
        Assert.Equal(c.lerpOBJ_1.position, ik.anim.lookAtPosition);
        Assert.Equal(c.lerpOBJ_1.position, ik.anim.GetIKPosition(AvatarIKGoal.LeftHand));
        Assert.Equal(c.lerpOBJ_1.rotation, ik.anim.GetIKRotation(AvatarIKGoal.RightHand));
        Assert.Equal(1f, ik.anim.GetIKPositionWeight(AvatarIKGoal.RightHand));

        Press(KeyCode.Space);
        // A jump gives more than 8 m/s of upward speed.
        Assert.True(c.rb.velocity.y > 8f, "jump " + c.rb.velocity);
        // After W is pressed for 0.5, the Walk animator bool is set and forward speed exceeds 3
        // m/s.
        Press(KeyCode.W, 0.5f);
        Assert.True(c.anim.GetBool("Walk"));
        Assert.True(c.rb.velocity.z > 3f, "walk " + c.rb.velocity);
    }
}
