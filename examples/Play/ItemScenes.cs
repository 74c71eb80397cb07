// Items and match play in the levels: in "Level1_Town_CTF" the two flag bases with their flags, one
// drop of each kind in a row, the parachute and the tree-seed bag, the soccer ball with its two
// goals, the friendBot and the para crate spawner; in both levels the para crate of Dev_Teleport's
// F4. Also the prefabs they copy: the flags, the para crate with its contents, the pogo stick and
// the AI bot that the player's F2 spawns (Player_SpawnBot.aiPlayerPrefab).
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public static partial class Scenes
{
    static GameObject paraCratePrefab, aiBotPrefab, pogoStickPrefab;

    static partial void ItemWorld(_LevelSettingsToPlayer ls, bool lobby)
    {
        ls.ParaCratePrefab = ParaCratePrefab();
        if (lobby) return;

        // The crate spawner drops a crate over the middle of the level every 10 to 14 s.
        ls.isSpawningParaCrates = true;
        ls.paraCrateXmin = -10; ls.paraCrateXmax = 10;
        ls.paraCrateYmin = 15; ls.paraCrateYmax = 20;
        ls.paraCrateZmin = -25; ls.paraCrateZmax = -15;

        FlagBase<Flag_Base_Team1>("FlagBaseTeam1_Prefab", new Vector3(-30f, 0f, 0f), true).DropFlagPrefab = DropFlag(true);
        FlagBase<Flag_Base_Team2>("FlagBaseTeam2_Prefab", new Vector3(30f, 0f, 0f), false).DropFlagPrefab = DropFlag(false);

        // One drop of each kind in a row at z = 10, 3 m apart, the guns loaded, kept in the level
        // (the level's own copies, the sniper too, are not removed after their seconds).
        Player_PickupItems items = PlayerPrefab().GetComponent<Player_PickupItems>();
        GameObject[] drops = { items.dropM4GM, items.dropAKGM, items.dropSniperGM, items.dropBazookaGM, items.dropGrenadeGM,
            items.MoneyCoinPrefab, items.dropUsHelmetGM, items.dropAviatorMaskGM };
        int[] ammo = { 90, 90, 20, 4 }, inClip = { 30, 30, 5, 1 };
        for (int i = 0; i < drops.Length; i++)
        {
            GameObject drop = Object.Instantiate(drops[i], new Vector3(-12f + 3f * i, 0.2f, 10f), Quaternion.identity);
            DropItem item = drop.GetComponent<DropItem>();
            item.isDetroyedAfterSeconds = false;
            if (item.isSniper) drop.GetComponent<Weapon_Drop_Sniper>().timeUntilDestroyed = Mathf.Infinity;
            if (i < ammo.Length) { item.ammo = ammo[i]; item.ammoInClip = inClip[i]; }
        }
        Parachute(new Vector3(12f, 0.3f, 10f));
        Object.Instantiate(items.TreeSeedBagPrefab, new Vector3(15f, 0.3f, 10f), Quaternion.identity);

        Soccer(new Vector3(0f, 0.3f, 30f));
        FriendBot(new Vector3(0f, 0f, -40f));
    }

    static T FlagBase<T>(string name, Vector3 position, bool team1) where T : NetworkBehaviour
    {
        // The base is a pick-up of its own: walking onto it with the enemy flag scores.
        GameObject go = Blank(name, null, position, new Vector3(2f, 0.2f, 2f));
        go.tag = "Drop";
        go.layer = ItemLayer;
        go.AddComponent<NetworkIdentity>();
        go.AddComponent<Rigidbody>().isKinematic = true;
        DropItem drop = go.AddComponent<DropItem>();
        drop.isFlagBaseT1 = team1;
        drop.isFlagBaseT2 = !team1;
        drop.isDetroyedAfterSeconds = false;
        T flagBase = go.AddComponent<T>();
        Transform attach = Obj(name + " Flag Attach", go.transform, new Vector3(0f, 1.5f, 0f)).transform;
        if (flagBase is Flag_Base_Team1 b1) b1.flagAttachTrans = attach;
        if (flagBase is Flag_Base_Team2 b2) b2.flagAttachTrans = attach;
        return flagBase;
    }

    /// <summary>A team's loose flag: a pick-up with its collider on the root (Flag_Team returns it by that).</summary>
    static GameObject DropFlag(bool team1)
    {
        GameObject flag = Blank(team1 ? "Drop Flag Green" : "Drop Flag Red", null, Vector3.zero, new Vector3(0.3f, 2f, 0.3f));
        flag.tag = "Drop";
        flag.layer = ItemLayer;
        flag.AddComponent<NetworkIdentity>();
        flag.AddComponent<Rigidbody>().mass = 2f;
        DropItem drop = flag.AddComponent<DropItem>();
        drop.isFlagT1 = team1;
        drop.isFlagT2 = !team1;
        flag.AddComponent<NetworkIDSync>().ColThatNeedsUID = new Collider[0];
        if (team1) flag.AddComponent<Flag_Team1>(); else flag.AddComponent<Flag_Team2>();
        return Engine.MakePrefab(flag);
    }

    /// <summary>The parachute item: the packed chute (the part that falls and is seen) and the
    /// canopy, hidden until it opens, with its morph and the rigidbodies of its rings and straps.</summary>
    static void Parachute(Vector3 position)
    {
        GameObject go = Obj("Parachute", null, position);
        go.AddComponent<NetworkIdentity>();
        Item_Parachute chute = go.AddComponent<Item_Parachute>();
        chute.packBeforeOpened = Blank("Parachute Pack", go.transform, Vector3.zero, new Vector3(0.4f, 0.5f, 0.2f));
        chute.packBeforeOpened.layer = ItemLayer;
        chute.packBeforeOpened.AddComponent<Rigidbody>().mass = 5f;
        chute.packBone = Obj("Parachute Pack Bone", chute.packBeforeOpened.transform);
        Blank("Parachute Pack Bone Box", chute.packBone.transform, Vector3.zero, new Vector3(0.3f, 0.3f, 0.1f)).layer = ItemLayer;
        chute.rendMesh = chute.packBeforeOpened.GetComponent<MeshRenderer>();
        chute.ParachuteAudioScource = MakeSound("Parachute Audio", go.transform);

        chute.packOpened = Obj("Parachute Canopy", chute.packBeforeOpened.transform, new Vector3(0f, 4f, 0f));
        Transform canopy = chute.packOpened.transform;
        chute.ChuteMorph = Add<SkinnedMeshRenderer>("Parachute Canopy Mesh", canopy);
        chute.ChuteMorph.SetBlendShapeWeight(0, 100f);
        Rigidbody Part(string name, Vector3 at) { return Add<Rigidbody>(name, canopy, at); }
        chute.rbCenter = Part("Parachute Center", Vector3.zero);
        chute.rbRing1 = new[] { Part("Parachute Ring 1 Front", new Vector3(0f, -0.2f, 1f)), Part("Parachute Ring 1 Back", new Vector3(0f, -0.2f, -1f)) };
        chute.rbRing2 = new[] { Part("Parachute Ring 2 Left", new Vector3(-2f, -0.6f, 0f)), Part("Parachute Ring 2 Right", new Vector3(2f, -0.6f, 0f)) };
        chute.rbStraps = new[] { Part("Parachute Strap L", new Vector3(-0.3f, -2f, 0f)), Part("Parachute Strap R", new Vector3(0.3f, -2f, 0f)) };
        chute.StrapsToHingeToCharacter = new[] { chute.rbStraps[0].gameObject, chute.rbStraps[1].gameObject };
        foreach (Rigidbody rb in canopy.GetComponentsInChildren<Rigidbody>(true)) rb.isKinematic = true;
        chute.packOpened.SetActive(false);
    }

    /// <summary>The ball (tagged "Ball", named after its netId) and two goals, each scoring for the
    /// other team on its own board, around the ball's rest point.</summary>
    static void Soccer(Vector3 rest)
    {
        Transform restPoint = Obj("Soccer Ball Rest Point", null, rest).transform;
        GameObject ball = Obj("Soccer Ball", null, rest);
        ball.tag = "Ball";
        ball.AddComponent<NetworkIdentity>();
        ball.AddComponent<MeshFilter>();
        ball.AddComponent<MeshRenderer>();
        ball.AddComponent<SphereCollider>().radius = 0.3f;
        ball.AddComponent<Rigidbody>().mass = 0.45f;
        ball.AddComponent<NetworkIDSync>().ColThatNeedsUID = new Collider[0];
        ball.AddComponent<SoccorBall>().bounceSoundAudio = MakeSound("Soccer Ball Bounce Audio", ball.transform);

        Transform board = MakeCanvas("Soccer Scoreboard");
        board.position = rest + new Vector3(0f, 5f, 8f);
        void Goal(string team, float side)
        {
            GameObject goal = Obj("Soccer Goal " + team, null, rest + new Vector3(side * 7f, 0.7f, 0f));
            goal.layer = 2;
            goal.AddComponent<NetworkIdentity>();
            BoxCollider box = goal.AddComponent<BoxCollider>();
            box.size = new Vector3(1f, 2f, 4f);
            box.isTrigger = true;
            SoccorGoal g = goal.AddComponent<SoccorGoal>();
            // A ball in this team's goal scores for the other team.
            g.OpposingTeamsScoreText = new[] { MakeText("Soccer Score " + (team == "Green" ? "Red" : "Green") + " Text", board, "0") };
            g.ballRestTrans = restPoint;
            g.ball = ball;
            g.goalPosAudio = MakeSound("Soccer Goal " + team + " Cheer Audio", goal.transform);
            g.goalNegAudio = MakeSound("Soccer Goal " + team + " Boo Audio", goal.transform);
        }
        Goal("Green", -1f);
        Goal("Red", 1f);
    }

    /// <summary>The friendBot: a trigger around it to meet players, its body (tagged "FriendBot",
    /// punchable), arms, eyes and mouth, and its speech bubble.</summary>
    static void FriendBot(Vector3 position)
    {
        GameObject go = Obj("FriendBot", null, position);
        go.AddComponent<NetworkIdentity>();
        friendBot bot = go.AddComponent<friendBot>();
        bot.rb = go.AddComponent<Rigidbody>();
        bot.rb.isKinematic = true;
        bot.botsName = "Botty";
        SphereCollider meet = go.AddComponent<SphereCollider>();
        meet.radius = 3f;
        meet.isTrigger = true;
        go.layer = 2;
        GameObject body = Blank("FriendBot Body", go.transform, new Vector3(0f, 0.85f, 0f), new Vector3(0.5f, 1.7f, 0.5f));
        body.tag = "FriendBot";
        bot.armsPivTrans = Obj("FriendBot Arms", go.transform, new Vector3(0f, 1.2f, 0f)).transform;
        MakeShape("FriendBot Arm L", bot.armsPivTrans, new Vector3(-0.35f, 0f, 0f));
        MakeShape("FriendBot Arm R", bot.armsPivTrans, new Vector3(0.35f, 0f, 0f));
        bot.eyesTrans = new[] {
            MakeShape("FriendBot Eye L", go.transform, new Vector3(-0.1f, 1.5f, 0.26f)).transform,
            MakeShape("FriendBot Eye R", go.transform, new Vector3(0.1f, 1.5f, 0.26f)).transform };
        bot.mouthTrans = MakeShape("FriendBot Mouth", go.transform, new Vector3(0f, 1.35f, 0.26f)).transform;
        bot.eyesMat = new Material { name = "FriendBot Eyes", color = Color.white };
        bot.eyesMatAngry = new Material { name = "FriendBot Eyes Angry", color = Color.red };
        bot.eyesMatFriendly = new Material { name = "FriendBot Eyes Friendly", color = Color.green };
        bot.normalText = Color.white;
        bot.angryText = Color.red;
        Transform bubble = UI("FriendBot Speech Bubble", go.transform).transform;
        bubble.localPosition = new Vector3(0f, 2.1f, 0f);
        bubble.gameObject.AddComponent<Canvas>();
        bot.talkText = MakeText("FriendBot Talk Text", bubble);
    }

    /// <summary>The supply crate, named after its netId: the crate body hanging from the chute
    /// (spring joint; the ground check and the spawn point under it), the broken planks shown when
    /// it opens, the bone the chute holds, and the chute's centre and rings.</summary>
    static GameObject ParaCratePrefab()
    {
        if (paraCratePrefab != null) return paraCratePrefab;
        Engine.Build(() =>
        {
            GameObject go = Obj("Para Crate");
            go.AddComponent<NetworkIdentity>();
            go.AddComponent<NetworkIDSync>().ColThatNeedsUID = new Collider[0];
            ParaCrate crate = go.AddComponent<ParaCrate>();
            crate.CrateStatic = Blank("Para Crate Box", go.transform, Vector3.zero, Vector3.one);
            crate.CrateStatic.layer = ItemLayer;
            crate.CrateStatic.AddComponent<Rigidbody>().mass = 20f;
            crate.CrateStatic.AddComponent<SpringJoint>();
            Transform box = crate.CrateStatic.transform;
            crate.RaycastTransZ = Obj("Para Crate Ground Check", box, new Vector3(0f, -0.6f, 0f)).transform;
            crate.SpawnTransM4 = Obj("Para Crate Spawn Point", box, new Vector3(0f, 0.2f, 0f)).transform;
            crate.SpawnTransPogo = crate.SpawnTransM4;
            crate.CrateBroken = Obj("Para Crate Broken", box);
            for (int i = 0; i < 4; i++)
                Blank("Para Crate Plank " + (i + 1), crate.CrateBroken.transform, new Vector3(-0.375f + 0.25f * i, 0f, 0f), new Vector3(0.2f, 1f, 1f))
                    .AddComponent<Rigidbody>().mass = 2f;
            crate.CrateBroken.SetActive(false);
            crate.CrateBone = Obj("Para Crate Bone", go.transform, new Vector3(0f, 0.6f, 0f));
            crate.rbCenter = Add<Rigidbody>("Para Chute Center", go.transform, new Vector3(0f, 4f, 0f));
            crate.rbRing1 = new[] { Add<Rigidbody>("Para Chute Ring 1 Front", go.transform, new Vector3(0f, 3.8f, 1f)), Add<Rigidbody>("Para Chute Ring 1 Back", go.transform, new Vector3(0f, 3.8f, -1f)) };
            crate.rbRing2 = new[] { Add<Rigidbody>("Para Chute Ring 2 Left", go.transform, new Vector3(-2f, 3.4f, 0f)), Add<Rigidbody>("Para Chute Ring 2 Right", go.transform, new Vector3(2f, 3.4f, 0f)) };
            GameObject canopy = MakeShape("Para Chute Canopy", crate.rbCenter.transform, Vector3.zero);
            crate.Chute = new[] { canopy, crate.rbCenter.gameObject, crate.rbRing1[0].gameObject, crate.rbRing1[1].gameObject, crate.rbRing2[0].gameObject, crate.rbRing2[1].gameObject };
            crate.mask = World;
            crate.BreakAudio = MakeSound("Para Crate Break Audio", go.transform);
            crate.FabricAudio = MakeSound("Para Crate Fabric Audio", go.transform);
            Player_PickupItems items = PlayerPrefab().GetComponent<Player_PickupItems>();
            crate.SpawnPrefabsAray = new[] { items.dropM4GM, items.dropSniperGM, items.MoneyCoinPrefab, PogoStickPrefab() };
            SyncTransCust2 sync = go.AddComponent<SyncTransCust2>();
            sync.transToSync = box;
            sync.enabled = false;
            paraCratePrefab = Engine.MakePrefab(go);
        });
        return paraCratePrefab;
    }

    static GameObject PogoStickPrefab()
    {
        if (pogoStickPrefab != null) return pogoStickPrefab;
        GameObject go = Blank("Pogo Stick", null, Vector3.zero, new Vector3(0.2f, 1.2f, 0.2f));
        go.layer = ItemLayer;
        go.AddComponent<NetworkIdentity>();
        go.AddComponent<Rigidbody>().mass = 3f;
        go.AddComponent<NetworkIDSync>().ColThatNeedsUID = new Collider[0];
        Item_PogoStick pogo = go.AddComponent<Item_PogoStick>();
        pogo.bounceTrans = Obj("Pogo Stick Bounce Point", go.transform, new Vector3(0f, -0.6f, 0f)).transform;
        pogo.pogoAudioS = MakeSound("Pogo Stick Audio", go.transform);
        return pogoStickPrefab = Engine.MakePrefab(go);
    }

    /// <summary>The bot F2 spawns (Player_SpawnBot): named after its netId, a body that walks
    /// (rigidbody, box and capsule), its animation (Player_Animation reads a movement script, kept
    /// off), the character and the ragdoll bones that are its hitboxes.</summary>
    static GameObject AiBotPrefab()
    {
        if (aiBotPrefab != null) return aiBotPrefab;
        GameObject go = Obj("AI Bot");
        go.layer = RemotePlayerLayer;
        go.AddComponent<NetworkIdentity>();
        Rigidbody rb = go.AddComponent<Rigidbody>();
        rb.mass = 50f;
        rb.constraints = RigidbodyConstraints.FreezeRotation;
        go.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.6f, 0.5f);
        go.GetComponent<BoxCollider>().center = new Vector3(0f, -0.7f, 0f);
        CapsuleCollider body = go.AddComponent<CapsuleCollider>();
        body.radius = 0.3f; body.height = 1.8f; body.center = new Vector3(0f, -0.1f, 0f);
        go.AddComponent<NetworkIDSync>().ColThatNeedsUID = new Collider[0];
        Player_ScriptsRef ps = go.AddComponent<Player_ScriptsRef>();
        ps.rb = rb;
        ps.playerMovementScript = go.AddComponent<PlayerMovement>();
        ps.playerMovementScript.enabled = false;
        // The animation sits on the root, ahead of the walker, so that it has found the movement
        // script when the walker's Start plays the walk sound.
        Player_Animation pa = go.AddComponent<Player_Animation>();
        pa.anim = go.AddComponent<Animator>();
        AI_Player_Movement move = go.AddComponent<AI_Player_Movement>();
        AI_Player_Death death = go.AddComponent<AI_Player_Death>();
        go.AddComponent<Player_Ragdoll>();

        GameObject character = Obj("AI Bot Character", go.transform, new Vector3(0f, -1f, 0f));
        pa.audioSource = MakeSound("AI Bot Footsteps Audio", character.transform);
        SetField(pa, "audioSourceJump", MakeSound("AI Bot Jump Audio", character.transform));
        SetField(pa, "audioClip", new[] { MakeClip("Footsteps"), MakeClip("Jump") });
        pa.LookAtTarget = Obj("AI Bot Look At", go.transform, new Vector3(0f, 0.6f, 10f)).transform;
        move.animScript = pa;
        MakeShape("AI Bot Model", character.transform, Vector3.zero);

        GameObject bones = Obj("AI Bot Ragdoll", character.transform);
        death.BonesParent = bones;
        void Bone(string name, Vector3 position, Vector3 size)
        {
            GameObject b = Obj("AI Bot Hitbox " + name, bones.transform, position);
            b.layer = HitboxLayer;
            b.AddComponent<BoxCollider>().size = size;
            Rigidbody r = b.AddComponent<Rigidbody>();
            r.mass = 4f;
            r.isKinematic = true;
            Player_Hitboxes h = b.AddComponent<Player_Hitboxes>();
            h.playerID = go;
            h.DamageMultiplier = 1f;
        }
        Bone("Hips", new Vector3(0f, 0.95f, 0f), new Vector3(0.35f, 0.25f, 0.22f));
        Bone("Spine", new Vector3(0f, 1.3f, 0f), new Vector3(0.4f, 0.45f, 0.25f));
        Bone("Head", new Vector3(0f, 1.65f, 0.02f), new Vector3(0.24f, 0.26f, 0.26f));
        Bone("Legs", new Vector3(0f, 0.45f, 0f), new Vector3(0.3f, 0.8f, 0.2f));
        return aiBotPrefab = Engine.MakePrefab(go);
    }
}
