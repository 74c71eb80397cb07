// The scenes for the scripts that no level holds, each a small scene of its own that the start opens
// by name (`scene NAME`): the older match rules and HUD (GAMEMODE, SceneManager with
// Scene_PlayerSpawner), a co-op level, the transform sync objects, the two LAN search tests, each
// test script of the world with what it works on, and the weapon rigs that no player carries (a
// live grenade, a world M4 with its bullet, the legacy player bullet). Scenes whose scripts need
// the network are hosted from the menu as the online scene; the others are loaded directly.
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public static partial class Scenes
{
    static readonly string[] Hosted = { "GAMEMODE Test", "Legacy Level", "Coop Test", "Sync Test", "Weapon Test Scene", "Biplane Spawner" };

    static void RegisterTestScenes()
    {
        Engine.RegisterScene("GAMEMODE Test", GamemodeScene);
        Engine.RegisterScene("Legacy Level", LegacyLevelScene);
        Engine.RegisterScene("Coop Test", CoopScene);
        Engine.RegisterScene("Sync Test", SyncScene);
        Engine.RegisterScene("LAN Search", () => Obj("LAN Search").AddComponent<SearchForLanGamesAttempt>());
        Engine.RegisterScene("LAN Search 3", () => Obj("LAN Search 3").AddComponent<LanServerSearchAttept3>());
        Engine.RegisterScene("Physics Tester", PhysicsTesterScene);
        Engine.RegisterScene("Procedual Movement", ProcedualMovementScene);
        Engine.RegisterScene("Rotate By Mouse", RotateByMouseScene);
        Engine.RegisterScene("Look At Mouse Pointer", LookAtMousePointerScene);
        Engine.RegisterScene("Ray Cast To Floor", RayCastToFloorScene);
        Engine.RegisterScene("Stress Test", StressTestScene);
        Engine.RegisterScene("Weapon Test Scene", WeaponTestScene);
        Engine.RegisterScene("Biplane Spawner", BiplaneSpawnerScene);
    }

    /// <summary>Opens a registered scene: hosted from the main menu as the online scene where its scripts need the network, else loaded.</summary>
    public static void Open(string name)
    {
        if (System.Array.IndexOf(Hosted, name) < 0) { Engine.LoadScene(name); return; }
        if (Engine.CurrentScene != "MainMenu") throw new System.ArgumentException(name + " is hosted from the main menu");
        NetworkManager.singleton.onlineScene = name;
        foreach (string button in new[] { "Button Host First", "Button Host" })
        {
            GameObject.Find(button).GetComponent<Button>().onClick.Invoke();
            Engine.Step(1f / 60f);
        }
    }

    // ---- the older match rules, HUD and spawner ----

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

    static void GamemodeScene()
    {
        // The level a spawned player reads (and takes its team from, as in Legacy Level) comes first:
        // its Start takes its own texts and hides them, so the GAMEMODE finds the ones below.
        Level(false).team1or2 = 1;
        GameObject go = Obj("GAMEMODE");
        go.AddComponent<NetworkIdentity>();
        go.AddComponent<GAMEMODE>();
        Transform hud = MakeCanvas("Scores");
        MakeText("Text RoundTime", hud);
        MakeText("Text Team1", hud, "0");
        MakeText("Text Team2", hud, "0");
        Spawner();
    }

    static void LegacyLevelScene()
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
    }

    /// <summary>A co-op level (neither of the two levels is one) with a co-op enemy in it.</summary>
    static void CoopScene()
    {
        Level(false).isCoOp = true;
        GameObject enemy = Obj("Coop Enemy", null, new Vector3(20f, 1f, 20f));
        enemy.AddComponent<NetworkIdentity>();
        enemy.AddComponent<Rigidbody>().isKinematic = true;
        enemy.AddComponent<AI_CoopEnemy>();
        GameObject body = Blank("Coop Enemy Body", enemy.transform, Vector3.zero, new Vector3(0.6f, 1.8f, 0.6f));
        body.tag = "CoopEnemy";
        body.layer = HitboxLayer;
    }

    /// <summary>A cart and a crate that carry their own transform sync.</summary>
    static void SyncScene()
    {
        foreach (string name in new[] { "Cart", "Wagon", "Crate" })
        {
            GameObject go = Obj(name);
            go.AddComponent<NetworkIdentity>();
            go.AddComponent<Rigidbody>().useGravity = false;
        }
        NetworkTranform_Custom cart = GameObject.Find("Cart").AddComponent<NetworkTranform_Custom>();
        cart.isSyncRot = cart.isSyncAngleVel = true;
        NetworkTranform_Custom wagon = GameObject.Find("Wagon").AddComponent<NetworkTranform_Custom>();
        wagon.isSyncRot = wagon.isSyncAngleVel = wagon.isConstantSync = true;
        wagon.slowPulseSync = false;
        GameObject.Find("Crate").AddComponent<SyncTransCust2>().isRawSync = true;
    }

    // ---- the test scripts of the world ----

    static GameObject Floor() { return Blank("Floor", null, new Vector3(0f, -0.5f, 0f), new Vector3(40f, 1f, 40f)); }

    static Camera MainCamera(Vector3 position)
    {
        Camera cam = Add<Camera>("Camera", null, position);
        cam.tag = "MainCamera";
        return cam;
    }

    static void PhysicsTesterScene()
    {
        Floor();
        PhysicsTester tester = Add<PhysicsTester>("Physics Tester");
        tester.testOBJs = new GameObject[2];
        tester.testOBJsSpawnTrans = new Transform[2];
        for (int i = 0; i < 2; i++)
        {
            tester.testOBJsSpawnTrans[i] = Obj("Spawn " + i, null, new Vector3(3f * i, 4f, 0f)).transform;
            tester.testOBJs[i] = Blank("Test Body " + i, null, new Vector3(3f * i, 4f, 0f), Vector3.one);
            tester.testOBJs[i].AddComponent<Rigidbody>();
        }
    }

    static void ProcedualMovementScene()
    {
        ProcedualMovement_1 p = Blank("Mover", null, Vector3.zero, Vector3.one).AddComponent<ProcedualMovement_1>();
        p.SelfToClone = p.gameObject;
        p.maxIterations = 5;
    }

    static void RotateByMouseScene()
    {
        Add<RotateByMouseInputTest>("Rotator").cam = MainCamera(new Vector3(0f, 0f, -5f));
    }

    static void LookAtMousePointerScene()
    {
        MainCamera(Vector3.zero);
        Add<Test_LookAtMousePointer>("Looker", null, new Vector3(0f, 0f, 1f));
    }

    /// <summary>The ray prefab: a line, a start cube and a finish cube (tagged "Snow") under it.</summary>
    static GameObject RayPrefab()
    {
        GameObject go = Obj("Ray To Floor");
        Test_RayCastToFloor ray = go.AddComponent<Test_RayCastToFloor>();
        ray.lr = go.AddComponent<LineRenderer>();
        ray.cubeStart = Blank("Cube Start", go.transform, Vector3.zero, Vector3.one);
        ray.cubeFinish = Blank("Cube Finish", go.transform, Vector3.zero, Vector3.one);
        ray.cubeFinish.tag = "Snow";
        return go;
    }

    /// <summary>One ray over the floor, and the spawner of a grid of them.</summary>
    static void RayCastToFloorScene()
    {
        Floor();
        RayPrefab().transform.position = new Vector3(-10f, 5f, 0f);
        Test_RayCastToFloorSpawer grid = Add<Test_RayCastToFloorSpawer>("Ray Spawner", null, new Vector3(0f, 5f, 0f));
        grid.rayCastToFloorPrefab = Engine.MakePrefab(RayPrefab());
        grid.matrixSize = 3;
    }

    static void StressTestScene()
    {
        Floor();
        GameObject body = Blank("Stress Character", null, new Vector3(0f, 1f, 0f), new Vector3(0.6f, 2f, 0.6f));
        aStressTestCharacter c = body.AddComponent<aStressTestCharacter>();
        c.rb = body.AddComponent<Rigidbody>();
        c.rb.mass = 50f;
        c.rb.constraints = RigidbodyConstraints.FreezeRotation;
        c.anim = body.AddComponent<Animator>();
        c.mask = 1;
        c.lerpTrans_1 = Obj("Pivot 1", null, new Vector3(5f, 3f, 5f)).transform;
        c.lerpTrans_1_Target = Obj("Target 1", c.lerpTrans_1, new Vector3(2f, 0f, 0f)).transform;
        c.lerpTrans_2 = Obj("Pivot 2", null, new Vector3(-5f, 3f, 5f)).transform;
        c.lerpTrans_2_Target = Obj("Target 2", c.lerpTrans_2, new Vector3(0f, 0f, 2f)).transform;
        c.lerpOBJ_1 = Obj("Lerp Object 1").transform;
        c.lerpOBJ_2 = Obj("Lerp Object 2").transform;
        c.rayHitObj = Obj("Marker 1").transform;
        c.rayHitObj2 = Obj("Marker 2").transform;
        GameObject figure = Obj("IK Figure", null, new Vector3(0f, 0f, 3f));
        aStressTestAnimIK ik = figure.AddComponent<aStressTestAnimIK>();
        ik.anim = figure.AddComponent<Animator>();
        ik.lerpOBJ_1 = c.lerpOBJ_1;
    }

    // ---- the weapon rigs that no player carries ----

    /// <summary>The Town CTF level with a live grenade, a world M4 (its button fires it) and the legacy
    /// player bullet, all of a client "Tester" who joins with the scene and stands in the green spawn.</summary>
    static void WeaponTestScene()
    {
        TownCtfScene();
        Player_ScriptsRef kit = PlayerPrefab().GetComponent<Player_ScriptsRef>();
        Weapon_Bullet playerBullet = kit.playerWeaponM4Script.bulletPrefab.GetComponent<Weapon_Bullet>();

        GameObject grenade = Blank("Live Grenade", null, new Vector3(-18.5f, 0.1f, 8f), new Vector3(0.1f, 0.1f, 0.1f));
        grenade.AddComponent<NetworkIdentity>();
        Weapon_LiveGrenade live = grenade.AddComponent<Weapon_LiveGrenade>();
        live.explotionMask = kit.playerThrowGrenadeScript.explotionMask;
        live.lineCastMask = kit.playerThrowGrenadeScript.lineCastMask;
        live.grenadeFxPrefab = kit.playerThrowGrenadeScript.grenadeFxPrefab;
        live.grenadeMeshToHideAfterExploding = new[] { grenade.GetComponent<MeshRenderer>() };

        GameObject gun = Obj("World M4", null, new Vector3(-22f, 1.4f, 3f));
        gun.AddComponent<NetworkIdentity>();
        gun.AddComponent<Rigidbody>().isKinematic = true;
        Weapon_M4 m4 = gun.AddComponent<Weapon_M4>();
        m4.bulletSpawnTrans = m4.shellEjectSpawnTrans = m4.muzzleFlashTrans = gun.transform;
        m4.laserSpawnTrans = Obj("World M4 Laser", gun.transform).transform;
        m4.m4BulletPrefab = RigBullet<Weapon_M4_Bullet>("World M4 Bullet", playerBullet);
        GameObject flash = Obj("World M4 Flash");
        flash.AddComponent<weapon_muzzleFlashMedium>().muzzleFlashes = new[] { Obj("World M4 Flash Variant", flash.transform) };
        flash.GetComponent<weapon_muzzleFlashMedium>().spriteFlash = Obj("World M4 Flash Sprite", flash.transform);
        m4.muzzleFlashPrefab = Engine.MakePrefab(flash);
        m4.ShellPrefab = kit.playerWeaponM4Script.shellPrefab;
        SetField(m4, "shootAudioSource", gun.AddComponent<AudioSource>());
        SetField(m4, "reloadAudioSource", gun.AddComponent<AudioSource>());
        SetField(m4, "dryFireClip", MakeClip("World M4 Dry Fire"));
        MakeButton("Button Shoot World M4", MakeCanvas("Weapon Test Canvas"), "Shoot").onClick.AddListener(() => m4.ShootM4(0));

        GameObject bullet = RigBullet<Player_Bullet>("Player Bullet", playerBullet);

        // Once the scene's objects are spawned, the rigs' owner joins; the legacy bullet is fired at the wall.
        void Arm(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
        {
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= Arm;
            Player_ScriptsRef tester = JoiningClient.Join("Tester", 1, new Vector3(-30f, 1f, 2f));
            live.nameOfPlayerThatThrewMe = tester.name;
            foreach (GameObject b in new[] { m4.m4BulletPrefab, bullet })
            {
                SetField(b.GetComponent<MonoBehaviour>(), "Player", tester.gameObject);
                SetField(b.GetComponent<MonoBehaviour>(), "ShootersPlayerScript", tester.playerShootScript);
            }
            Object.Instantiate(bullet, new Vector3(-31f, 1.5f, 11f), Quaternion.identity).SetActive(true);
        }
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += Arm;
    }

    /// <summary>A bullet of the given script, inactive: tracer, mesh and the player bullet's effects.</summary>
    static GameObject RigBullet<T>(string name, Weapon_Bullet playerBullet) where T : MonoBehaviour
    {
        GameObject go = Obj(name);
        T b = go.AddComponent<T>();
        SetField(b, "mask", playerBullet.mask);
        GameObject tracer = Obj(name + " Tracer", go.transform);
        SetField(b, "bulletTracer", tracer);
        SetField(b, "bulletTracerMesh", Obj(name + " Tracer Mesh", tracer.transform));
        foreach (string prefab in new[] { "BulletHolePrefab", "ImpactFragmentsPrefab" })
            SetField(b, prefab, GetField(playerBullet, prefab));
        if (typeof(T) == typeof(Weapon_M4_Bullet)) SetField(b, "bloodCharacterHitPrefab", GetField(playerBullet, "bloodCharacterHitPrefab"));
        go.SetActive(false);
        return go;
    }
}
