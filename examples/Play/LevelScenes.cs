// The levels "Level0_Lobby" and "Level1_Town_CTF": the level settings object with its HUD and
// menus (every object it finds by name), the scene camera, the ground and spawn areas, the day and
// night, the boundary walls, and what each level adds (the lobby pads).
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Builds the lobby on top of the shared level. Level(true) makes the ground, camera, walls,
    /// crate, HUD and settings object; this method then flags the settings as the lobby and adds
    /// the networked loader with its four pads.
    /// </summary>
    static void LobbyScene()
    {
        _LevelSettingsToPlayer ls = Level(true);
        // Set only after Level has returned. While Level and the world builders it calls are
        // running, this flag still holds the component's starting value; those builders get the
        // lobby choice through their parameter instead.
        ls.isLobby = true;

        // The loader gets its NetworkIdentity before Lobby_LevelLoader. The pads made below are
        // root objects (parent null), and only the loader's fields link to them.
        GameObject loader = Obj("Lobby Level Loader");
        loader.AddComponent<NetworkIdentity>();
        Lobby_LevelLoader pads = loader.AddComponent<Lobby_LevelLoader>();
        // The four pads sit 12 m out on +x, -x, +z and -z, each 3 by 3 m. Their 0.1 m thickness is
        // centred at y 0.05, so a pad spans y 0 to 0.1 and rests on the ground's top face at y 0
        // (the ground is 1 m thick, centred at -0.5).
        pads.LvlPad_Town_CTF = Blank("Level Pad Town CTF", null, new Vector3(12f, 0.05f, 0f), new Vector3(3f, 0.1f, 3f));
        pads.LvlPad_DM_Test = Blank("Level Pad DM Test", null, new Vector3(-12f, 0.05f, 0f), new Vector3(3f, 0.1f, 3f));
        pads.LvlPad_CTF_Test = Blank("Level Pad CTF Test", null, new Vector3(0f, 0.05f, 12f), new Vector3(3f, 0.1f, 3f));
        pads.LvlPad_Coop_Test = Blank("Level Pad Coop Test", null, new Vector3(0f, 0.05f, -12f), new Vector3(3f, 0.1f, 3f));
    }

    /// <summary>
    /// The town is the shared level with the CTF flag set. Like isLobby, isCTF is set after the HUD
    /// and world are built, so the argument false is what gives this level its 25 m spawn spacing.
    /// </summary>
    static void TownCtfScene()
    {
        _LevelSettingsToPlayer ls = Level(false);
        ls.isCTF = true;
    }

    /// <summary>What every level holds; returns its level settings object.</summary>
    public static _LevelSettingsToPlayer Level(bool lobby)
    {
        // Bullets stop in what is tagged "Terrain".
        Blank("Ground", null, new Vector3(0f, -0.5f, 0f), new Vector3(200f, 1f, 200f)).tag = "Terrain";

        // The scene camera is 40 m back and 20 m up, pitched down 25 degrees. Its view line meets
        // the ground about 3 m past the centre: 20 / tan 25 is about 42.9 m ahead. It carries the
        // scene's AudioListener and is handed to the settings object below.
        Camera sceneCam = Add<Camera>("Scene Camera", null, new Vector3(0f, 20f, -40f));
        sceneCam.tag = "MainCamera";
        sceneCam.transform.rotation = Quaternion.Euler(25f, 0f, 0f);
        sceneCam.gameObject.AddComponent<AudioListener>();

        // Makes its own networked object and lights and returns nothing, so nothing else in Level
        // holds a reference to those parts.
        DayAndNight();
        // Rotating the point (0, 10, -95) about y by 0, 90, 180 and 270 degrees puts the walls at
        // z -95, x -95, z 95 and x 95. Each is 200 m wide, 20 m high and 2 m thick, so the walls
        // stand 5 m inside the edges of the 200 by 200 m ground at ±100.
        foreach (float angle in new[] { 0f, 90f, 180f, 270f })
        {
            // Each wall faces the middle, and pushes what enters it that way.
            GameObject wall = Obj("Boundary Wall " + angle, null, Quaternion.Euler(0f, angle, 0f) * new Vector3(0f, 10f, -95f));
            // The wall turns by the same angle as its position, so its 200 m side runs along the
            // ground's edge.
            wall.transform.rotation = Quaternion.Euler(0f, angle, 0f);
            BoxCollider box = wall.AddComponent<BoxCollider>();
            box.size = new Vector3(200f, 20f, 2f);
            // As a trigger the box stops nothing itself; its trigger events go to
            // Level_WallBoundry on the same object.
            box.isTrigger = true;
            wall.AddComponent<Level_WallBoundry>();
        }

        // A box with a unique network name for itself and its collider.
        GameObject crate = Obj("Crate", null, new Vector3(4f, 0.5f, 4f));
        // The crate's rigidbody weighs 20 kg. Its collider is on the child made next, so
        // NetworkIDSync is handed that child's BoxCollider.
        crate.AddComponent<NetworkIdentity>();
        crate.AddComponent<Rigidbody>().mass = 20f;
        // The child sits at the crate's centre at unit size. Its BoxCollider is read back at once,
        // so if Blank gave it none, the array below would hold null.
        GameObject crateBox = Blank("Crate Box", crate.transform, Vector3.zero, Vector3.one);
        crate.AddComponent<NetworkIDSync>().ColThatNeedsUID = new Collider[] { crateBox.GetComponent<BoxCollider>() };

        // F7 labels every networked object.
        GameObject labels = Obj("Debug Labels");
        labels.AddComponent<NetworkIdentity>();
        // The label is built in the scene first: tagged "Debug", given its display script and a
        // text child. It is then passed to Engine.MakePrefab, and Debug_NameNetID receives what
        // that returns.
        GameObject label = MakeCanvas("Debug Label").gameObject;
        label.tag = "Debug";
        label.AddComponent<DebugOverHeadNameDisplay>();
        MakeText("Debug Label Text", label.transform);
        labels.AddComponent<Debug_NameNetID>().debugCanvasPrefab = Engine.MakePrefab(label);

        // The settings object comes after the scene camera it points to. One object carries its
        // NetworkIdentity, the feedback mailer sending from "server@localhost", and the settings
        // component.
        GameObject lsGo = Obj("_LevelSettingsToPlayer");
        lsGo.AddComponent<NetworkIdentity>();
        Email(lsGo, "server@localhost");
        _LevelSettingsToPlayer ls = lsGo.AddComponent<_LevelSettingsToPlayer>();
        ls.SceneCamera = sceneCam;
        // Team 0 spawns at the centre, with teams 1 and 2 on either side along x: 8 m out in the
        // lobby, 25 m elsewhere. Each area is scaled 8 by 4 by 8 m, so in the lobby they span x
        // -12 to -4, -4 to 4 and 4 to 12.
        ls.spawnBoundsTeam0MeshRend = SpawnArea("Spawn Area Team 0", new Vector3(0f, 2f, 0f));
        ls.spawnBoundsTeam1MeshRend = SpawnArea("Spawn Area Team 1", new Vector3(lobby ? -8f : -25f, 2f, 0f));
        ls.spawnBoundsTeam2MeshRend = SpawnArea("Spawn Area Team 2", new Vector3(lobby ? 8f : 25f, 2f, 0f));
        // Two AudioSources on one object, one per music clip, so each track has a source of its
        // own.
        ls.musicPosAudioS = lsGo.AddComponent<AudioSource>();
        ls.musicPosAudioS.clip = MakeClip("Music Positive");
        ls.musicNegAudioS = lsGo.AddComponent<AudioSource>();
        ls.musicNegAudioS.clip = MakeClip("Music Negative");
        ls.particleSysGenImpact = Add<ParticleSystem>("General Impact Particles", lsGo.transform);
        // Hud runs before the five world builders, so every HUD field on ls is filled by the time
        // they receive it.
        Hud(ls);
        OnFootWorld(ls, lobby);
        WeaponWorld(ls, lobby);
        ItemWorld(ls, lobby);
        VehicleWorld(ls, lobby);
        NatureWorld(ls, lobby);
        return ls;
    }

    // What each part of the game adds to every level, in its own file: the player on foot, the
    // weapons, the items and match play, the vehicles, and the world and its AI.
    static partial void OnFootWorld(_LevelSettingsToPlayer ls, bool lobby);
    /// <summary>
    /// Level calls these five in a fixed order (on foot, weapons, items, vehicles, nature), each
    /// with the same ls after its camera, spawn, music and HUD fields are set.
    /// </summary>
    static partial void WeaponWorld(_LevelSettingsToPlayer ls, bool lobby);
    static partial void ItemWorld(_LevelSettingsToPlayer ls, bool lobby);
    static partial void VehicleWorld(_LevelSettingsToPlayer ls, bool lobby);
    static partial void NatureWorld(_LevelSettingsToPlayer ls, bool lobby);

    /// <summary>
    /// Returns the MeshRenderer, which is what the spawnBounds fields of the settings object take.
    /// The mesh filter gets no mesh here; the area's size comes only from its 8 by 4 by 8 scale.
    /// </summary>
    static MeshRenderer SpawnArea(string name, Vector3 position)
    {
        GameObject area = Obj(name, null, position);
        area.transform.localScale = new Vector3(8f, 4f, 8f);
        area.AddComponent<MeshFilter>();
        return area.AddComponent<MeshRenderer>();
    }

    /// <summary>
    /// Builds one networked object whose Scene_DayNightAndSeason receives every light and both
    /// skyboxes. The lights are root objects (parent null), linked to it only through these fields.
    /// </summary>
    static void DayAndNight()
    {
        GameObject go = Obj("Day And Night");
        go.AddComponent<NetworkIdentity>();
        Scene_DayNightAndSeason day = go.AddComponent<Scene_DayNightAndSeason>();
        // Only a directional light's rotation sets its direction, so the 50 m height does not
        // matter here. The sun, at 0.7, is turned 160 degrees about x and 30 about y. The moon, at
        // 0.2, keeps the default rotation.
        day.Sun = MakeLight("Directional Light", null, LightType.Directional, 0.7f, new Vector3(0f, 50f, 0f));
        day.Sun.transform.rotation = Quaternion.Euler(160f, 30f, 0f);
        day.Moon = MakeLight("Moon", null, LightType.Directional, 0.2f, new Vector3(0f, 50f, 0f));
        // A 1.0 point light at 3 m, kept as CharacterLight.
        day.CharacterLight = MakeLight("Character Light", null, LightType.Point, 1f, new Vector3(0f, 3f, 0f));
        day.SkyboxDay = new Material { name = "Skybox Day" };
        day.SkyboxNight = new Material { name = "Skybox Night" };
        // Two 1.0 point lights 4 m up, on opposite corners at (10, 10) and (-10, -10) on the
        // ground plane.
        day.StreetLights = new[] {
            MakeLight("Street Light 1", null, LightType.Point, 1f, new Vector3(10f, 4f, 10f)),
            MakeLight("Street Light 2", null, LightType.Point, 1f, new Vector3(-10f, 4f, -10f)) };
    }

    /// <summary>The level's canvases: HUD, tooltip, escape menu with the server settings, CTF, DM, COOP, debug and end of match.</summary>
    static void Hud(_LevelSettingsToPlayer ls)
    {
        // Texts on the HUD canvas. The ones not stored in a field of ls can be reached only by
        // their names, so renaming one cuts it off.
        Transform hud = MakeCanvas("CanvasHUD");
        MakeText("Health Text", hud, "100");
        MakeText("Reloading Text", hud);
        MakeText("CaseOfDeath Text", hud);
        MakeText("Kills Text", hud, "0 Kills");
        MakeText("Text RoundTime", hud, "99:60");
        // The coin and tree-seed counters each sit on a UI group made inline. That group is passed
        // only as the parent, so nothing keeps a reference to it.
        MakeText("Coin Text", UI("Coin set", hud).transform, "0");
        MakeText("TreeSeed Text", UI("TreeSeed set", hud).transform, "0");
        ls.GrenadeText = MakeText("Grenade Text", UI("Grenade HUD Set", hud).transform, "0");
        // The ammo group is kept on ls, and both the ammo text and the clips text go under it, so
        // deactivating the group hides both.
        ls.AmmoHudSet = UI("Ammo Set", hud);
        MakeText("Ammo Text", ls.AmmoHudSet.transform, "0");
        MakeText("Clips Text", ls.AmmoHudSet.transform, "0");

        // The tooltip canvas is stored as its GameObject, and its one text goes into toolTipText.
        ls.CanvasToolTip = MakeCanvas("CanvasToolTip").gameObject;
        ls.toolTipText = MakeText("ToolTip Text", ls.CanvasToolTip.transform);

        // The escape menu holds: the name field, the OK and exit buttons, the blood and tooltip
        // toggles, a volume slider from 0 to 1 starting at 1, and two sensitivity sliders from
        // 0.01 to 1 starting at 0.1. Each sensitivity slider's label is a separate text kept in no
        // field.
        Transform esc = MakeCanvas("CanvasEscapeMenu");
        ls.inputFieldPlayerName = MakeInputField("InputField Player Name", esc, "Enter Name");
        ls.buttonFirstTimeLoadOk = MakeButton("Button OK", esc, "OK");
        ls.exitToMenuButton = MakeButton("Button Exit To Menu", esc, "Exit To Menu");
        ls.toggleBloodEffects = MakeToggle("Toggle Blood Effects", esc, true);
        ls.toggleToolTips = MakeToggle("Toggle ToolTips", esc, true);
        ls.audioVolumeSlider = MakeSlider("Slider Audio Volume", esc, 0f, 1f, 1f, false);
        MakeSlider("Slider player sens", esc, 0.01f, 1f, 0.1f, false);
        MakeText("Text player mouse", esc, "Player Mouse Sensitivity");
        MakeSlider("Slider biplane sens", esc, 0.01f, 1f, 0.1f, false);
        MakeText("Text biplane mouse", esc, "Biplane Mouse Sensitivity");
        ls.pingText = MakeText("Ping Text", esc, "Ping");
        MakeText("Text FPS", esc, "FPS");
        ls.serverIPText = MakeText("ServerIP Text", esc, "Server IP");
        // The scene text "Players:" itself is stored as playerListTextPrefab.
        ls.playerListTextPrefab = MakeText("Text Players", esc, "Players:");
        // The server settings are grouped under one UI object kept on ls. Its round-time slider
        // runs 1 to 30 from 7, and its cap slider 1 to 10 from 3.
        ls.serverSettingsButtonSet = UI("Server Settings", esc);
        Transform settings = ls.serverSettingsButtonSet.transform;
        // The label strings beside these sliders are literals written to match the defaults 7 and
        // 3; changing a default here does not change its label.
        ls.sliderRoundTime = MakeSlider("Slider Round Time", settings, 1f, 30f, 7f, true);
        ls.textRoundTime = MakeText("Text Round Time", settings, "Round Time: 7 Minutes");
        ls.sliderFlagCapsToWin = MakeSlider("Slider Flag Caps To Win", settings, 1f, 10f, 3f, true);
        ls.textflagCapsToWin = MakeText("Text Flag Caps To Win", settings, "Flag Capture Limit: 3");
        ls.toggleFriedlyFire = MakeToggle("Toggle Friendly Fire", settings, true);
        ls.buttonLoadLobby = MakeButton("Button Load Lobby", settings, "Lobby");
        ls.buttonLoadDesertTownCTF = MakeButton("Button Load Town CTF", settings, "Town CTF");

        // The CTF canvas holds two score texts starting at "0", the win line, the two team buttons
        // and two player lists. Only the win text goes into a field.
        Transform ctf = MakeCanvas("CanvasCTF");
        MakeText("Text Team1", ctf, "0");
        MakeText("Text Team2", ctf, "0");
        ls.flagsToWinText = MakeText("Text Flags To Win", ctf, "3 Flags To Win");
        MakeButton("Green Team", ctf, "Green");
        MakeButton("Red Team", ctf, "Red");
        MakeText("Player List Green Text", ctf, "No Players");
        MakeText("Player List Red Text", ctf, "No Players");

        // The DM and COOP canvases are made inline as the parent argument. Each holds one element,
        // and no field keeps either.
        MakeButton("Button SpawnDM", MakeCanvas("CanvasDM"), "Spawn");
        MakeText("Text COOPEnemiesKilledCount", MakeCanvas("CanvasCOOP"), "0");
        Transform debug = MakeCanvas("CanvasDebug");
        ls.DebugText1 = MakeText("Debug Text 1", debug);
        ls.DebugText2 = MakeText("Debug Text 2", debug);
        ls.DebugText3 = MakeText("Debug Text 3", debug);
        ls.DebugText4 = MakeText("Debug Text 4", debug);

        // The three result texts are stored as their GameObjects rather than their Text
        // components.
        ls.canvasEndGame = MakeCanvas("CanvasEndGame").gameObject;
        ls.endGameGreenWinsText = MakeText("Text Green Wins", ls.canvasEndGame.transform, "Green Wins!").gameObject;
        ls.endGameRedWinsText = MakeText("Text Red Wins", ls.canvasEndGame.transform, "Red Wins!").gameObject;
        ls.endGameTieText = MakeText("Text Tie", ls.canvasEndGame.transform, "Tie!").gameObject;
    }

    /// <summary>
    /// Makes a root UI object (parent null), adds a Canvas and returns the transform. Callers use
    /// it as the parent of their elements or take its gameObject.
    /// </summary>
    public static Transform MakeCanvas(string name)
    {
        GameObject go = UI(name, null);
        go.AddComponent<Canvas>();
        return go.transform;
    }
}
