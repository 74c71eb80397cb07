// The player prefab: the root with its network identity, rigidbody, movement colliders and every
// player script, and the children those scripts read through their inspector fields (the animated
// character with its ragdoll hitboxes and head, the camera rig, the weapon holder with the four
// guns, the speech bubble...). The templates the player copies (bullets, rockets) are inactive
// children, so that a copy points at its own player; the effects and drops are plain prefabs.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public static partial class Scenes
{
    // The layers the player's masks are built from. The level keeps its world on 0 (Default).
    /// <summary>The local player's root (movement colliders) and its head; never shot, never stood on.</summary>
    public const int PlayerLayer = 8;
    /// <summary>The hitboxes (ragdoll bones), guns and belt grenades: what bullets, punches and blasts hit.</summary>
    public const int HitboxLayer = 9;
    /// <summary>The root of the other players' copies (Player_Network moves them there).</summary>
    public const int RemotePlayerLayer = 10;
    /// <summary>Pick-ups (objects tagged "Drop", crates): the only layer the pick-up cast sees, as each hit needs a rigidbody.</summary>
    public const int ItemLayer = 11;
    /// <summary>A head shot off (Player_Death.HeadOff).</summary>
    public const int HeadOffLayer = 26;
    /// <summary>What shots and walls don't see: shells, fragments, debris, the triggers of lifts and platforms.</summary>
    public const int IgnoreRaycastLayer = 2;

    /// <summary>
    /// Layer 0 as a mask bit is 1 &lt;&lt; 0 = 1. The shot mask adds 512 (layer 9), 2048 (layer 11)
    /// and 67108864 (layer 26), plus the two biplane bits. Layers 2, 8 and 10 stay out, so shots
    /// pass the root colliders, the head and the explosion finder on layer 8.
    /// </summary>
    const int World = 1 << 0;
    // Shots, blasts and punches hit the world, players, items, shot-off heads and the biplanes (on their two layers).
    const int ShotMask = World | 1 << HitboxLayer | 1 << ItemLayer | 1 << HeadOffLayer | 1 << BiplaneLayer1 | 1 << BiplaneLayer2;

    /// <summary>
    /// Null until PlayerPrefab first builds it.
    /// </summary>
    static GameObject playerPrefab;

    /// <summary>The player prefab (built once per engine reset, which destroys it).</summary>
    static GameObject PlayerPrefab()
    {
        // This is Unity's == null, so a prefab destroyed by a reset also counts as null here and
        // is built again on the next call.
        if (playerPrefab == null)
            // Built as a scene is: no Awake on the parts until a copy is made.
            Engine.Build(() => playerPrefab = BuildPlayer());
        // The field is assigned inside the callback, so this returns the new prefab only if Build
        // has run that callback before returning.
        return playerPrefab;
    }

    /// <summary>Sets an inspector field that the script keeps private ([SerializeField]).</summary>
    static void SetField(object script, string field, object value)
    {
        // Looks the field up by name on the script's runtime type, public or not. A private field
        // declared on a base class is not found by this lookup. A misspelled name makes GetField
        // return null, so the call throws NullReferenceException; a value of the wrong type makes
        // SetValue throw ArgumentException.
        script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(script, value);
    }

    static object GetField(object script, string field)
    {
        // The reading counterpart, with the same lookup and the same failure on an unknown name.
        return script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(script);
    }

    /// <summary>A blank piece of art without a collider.</summary>
    static GameObject MakeShape(string name, Transform parent, Vector3 position)
    {
        // The object gets a filter and a renderer, but no mesh is assigned here.
        GameObject go = Obj(name, parent, position);
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>();
        return go;
    }

    /// <summary>A source with its inspector clip (a 1 s blank); scripts that pick a clip set their own.</summary>
    static AudioSource MakeSound(string name, Transform parent)
    {
        AudioSource a = Add<AudioSource>(name, parent);
        // Off, so a source never plays by itself when its object wakes, as copies of these
        // templates do.
        a.playOnAwake = false;
        a.clip = MakeClip(name);
        return a;
    }

    /// <summary>
    /// Each call makes a new clip object. The "Jump" in the animation's clip array and the separate
    /// jump clip are two different clips that share a name.
    /// </summary>
    static AudioClip MakeClip(string name) { return new AudioClip { name = name }; }

    static GameObject BuildPlayer()
    {
        // One Effects per build. Its initializers make every effect prefab once, and all the guns,
        // bullets and scripts below share those same objects.
        Effects fx = new Effects();

        // The root is tagged "Player" and starts on layer 8, outside the shot mask.
        // localPlayerAuthority lets the owning client drive this object.
        GameObject root = Obj("Player");
        root.tag = "Player";
        root.layer = PlayerLayer;
        root.AddComponent<NetworkIdentity>().localPlayerAuthority = true;
        Rigidbody rb = root.AddComponent<Rigidbody>();
        rb.mass = 50f;
        rb.angularDrag = 4f;
        // FreezeRotation keeps physics from turning the 50 kg body; the player's rotation is left
        // to the scripts.
        rb.constraints = RigidbodyConstraints.FreezeRotation;

        // Movement colliders: the pivot is the body's middle, 1 m above the feet. The first one
        // (the whole body) is the one the grounded test measures.
        CapsuleCollider body = root.AddComponent<CapsuleCollider>();
        // The pivot is the body's middle, so this 1.8 m capsule centred at -0.1 spans -1.0 to 0.8.
        // Its lower hemisphere runs from -1.0 to -0.7.
        body.center = new Vector3(0f, -0.1f, 0f); body.radius = 0.3f; body.height = 1.8f;
        CapsuleCollider upperBody = root.AddComponent<CapsuleCollider>();
        // The upper capsule spans -0.2 to 0.8, sharing the body's top, and gets the zero-friction
        // material below.
        upperBody.center = new Vector3(0f, 0.3f, 0f); upperBody.radius = 0.3f; upperBody.height = 1f;
        // The box is the chest: lower down it would stop the round foot of the body riding up steps.
        BoxCollider chest = root.AddComponent<BoxCollider>();
        // The box spans y -0.3 to 0.5, so its bottom stays 0.4 m above the top of the body's lower
        // hemisphere at -0.7.
        chest.center = new Vector3(0f, 0.1f, 0f); chest.size = new Vector3(0.5f, 0.8f, 0.35f);
        // Body and chest use 0.6 friction and the upper body 0. The dive material, with 0.2
        // friction and 0.1 bounce, goes on no collider here; it is only handed to PlayerMovement
        // below.
        PhysicMaterial matDefault = new PhysicMaterial { name = "Player Default", dynamicFriction = 0.6f, staticFriction = 0.6f };
        PhysicMaterial matUpperBody = new PhysicMaterial { name = "Player Upper Body", dynamicFriction = 0f, staticFriction = 0f };
        PhysicMaterial matDive = new PhysicMaterial { name = "Player Dive", bounciness = 0.1f, dynamicFriction = 0.2f, staticFriction = 0.2f };
        body.material = matDefault; upperBody.material = matUpperBody; chest.material = matDefault;

        // Every script of the player, on the root (the animation ones go on the character below).
        Player_ScriptsRef ps = root.AddComponent<Player_ScriptsRef>();
        ps.rb = rb;
        ps.playerCol = new Collider[] { body, upperBody, chest };
        // Player_ScriptsRef is the hub. Each script goes on the root and, where the hub has a
        // field for it, is stored there; later the bones, bullets and rockets are handed ps
        // itself.
        ps.playerIDScript = root.AddComponent<Player_ID>();
        ps.playerTeamScript = root.AddComponent<Player_Team>();
        ps.playerMovementScript = root.AddComponent<PlayerMovement>();
        ps.playerCamScript = root.AddComponent<Player_Camera>();
        ps.playerNetworkScript = root.AddComponent<Player_Network>();
        ps.playerHealthScript = root.AddComponent<Player_Health>();
        ps.playerDeathScript = root.AddComponent<Player_Death>();
        ps.playerRagdollScript = root.AddComponent<Player_Ragdoll>();
        ps.playerRespawnScript = root.AddComponent<Player_Respawn>();
        root.AddComponent<Player_Score>();
        Player_Spawn spawn = root.AddComponent<Player_Spawn>();
        // Player_Spawn, Player_Meshes, Player_SpecialItems and Player_ImpactSounds are kept in
        // locals because their fields are filled further down, once the objects they point at
        // exist.
        Player_Meshes meshes = root.AddComponent<Player_Meshes>();
        // Both hub fields point at the one Player_FaceAnimation component.
        ps.playerFaceAnimationScript = ps.playerFaceAnimScript = root.AddComponent<Player_FaceAnimation>();
        ps.playerHelmetWobbleScript = root.AddComponent<Player_HelmetWobble>();
        ps.playerPickupItemsScript = root.AddComponent<Player_PickupItems>();
        ps.playerShootScript = root.AddComponent<Player_Shoot_secondAttempt>();
        ps.playerWeapRecoilScript = root.AddComponent<Player_Weapon_Recoil>();
        ps.playerWeaponM4Script = root.AddComponent<Player_Weapon_M4>();
        ps.playerWeaponAKScript = root.AddComponent<Player_Weapon_AK>();
        ps.playerWeaponSniperScript = root.AddComponent<Player_Weapon_Sniper>();
        ps.playerBazookaScript = root.AddComponent<Player_Weapon_Bazooka>();
        ps.playerThrowGrenadeScript = root.AddComponent<Player_ThrowGrenade>();
        ps.playerMeleeScript = root.AddComponent<Player_Melee>();
        ps.playerKickBallScript = root.AddComponent<Player_KickBall>();
        ps.playerPushScript = root.AddComponent<Player_Push>();
        ps.playerPushedByRocketScript = root.AddComponent<Player_PushedByRocket>();
        ps.playerPreBreakWallsScript = root.AddComponent<Player_PreBreakWallsForCol>();
        ps.playerManageParentingScript = root.AddComponent<Player_ManageParenting>();
        ps.playerStartMovingPlatformScript = root.AddComponent<Player_StartMovingPlatforms>();
        ps.playerSpeechBubble = root.AddComponent<Player_SpeechBubble>();
        Player_SpecialItems special = root.AddComponent<Player_SpecialItems>();
        ps.playerVehiclesScript = root.AddComponent<Player_Vehicles>();
        ps.playerGocartScript = root.AddComponent<Player_Vehicle_GoCart>();
        ps.playerRideOstrichScript = root.AddComponent<Player_RideOstrich>();
        ps.playerPogoStickScript = root.AddComponent<Player_PogoStick>();
        root.AddComponent<Player_AimWhileDrivingOrRiding>();
        root.AddComponent<Player_FallDamage>();
        Player_ImpactSounds impactSounds = root.AddComponent<Player_ImpactSounds>();
        ps.playerHitBoxLimitScript = root.AddComponent<Player_HitboxLimitHits>();
        ps.playerBotsScript = root.AddComponent<Player_Bots>();
        root.AddComponent<Player_SpawnBot>().aiPlayerPrefab = AiBotPrefab();
        ps.playerAdminScript = root.AddComponent<Player_Admin>();
        ps.player2dScalingScript = root.AddComponent<Player_2DScaling>();
        root.AddComponent<Player_TreeSeeds>();
        root.AddComponent<Player_StackPlayers>();
        root.AddComponent<Player_TestForConnection>();
        root.AddComponent<Player_GetRoundTimeFromServer>();
        root.AddComponent<Player_CTF_ScoreChange>();
        // Kept in a local, as its list of animated meshes is filled once the four models exist.
        Player_SimplifyCharactersForProformance simplify = root.AddComponent<Player_SimplifyCharactersForProformance>();
        root.AddComponent<Dev_Teleport>();
        Transform t = root.transform;

        // The animated character (pivot at the feet): animator, animation and sounds, the two
        // soldier models with their faces.
        GameObject character = Obj("Character", t, new Vector3(0f, -1f, 0f));
        // The character sits 1 m below the pivot, so its origin is at the feet, level with the
        // capsule's bottom at -1.0. The bone, face and model heights below are measured from
        // there.
        Animator anim = character.AddComponent<Animator>();
        // Player_Animation and the slide correction go on the character beside the Animator, not
        // on the root.
        Player_Animation pa = ps.playerAnimScript = character.AddComponent<Player_Animation>();
        ps.playerAnimMeshSlideCorrectionScript = character.AddComponent<Player_AnimMeshSlideCorrection>();
        pa.anim = anim;
        // This footsteps source is also given to PlayerMovement further down, so both scripts play
        // through one source.
        pa.audioSource = MakeSound("Footsteps Audio", character.transform);
        // The jump source and the two clip fields are private on Player_Animation, so they are set
        // by name.
        SetField(pa, "audioSourceJump", MakeSound("Jump Audio", character.transform));
        SetField(pa, "audioClip", new[] { MakeClip("Footsteps"), MakeClip("Jump") });
        SetField(pa, "audioClipJump", MakeClip("Jump"));
        // Four empty models at the character's origin: a LOD0 and a LOD1 for each soldier. Only
        // the LOD0 models get a face, 1.65 m up and 0.1 m forward.
        GameObject usModel = MakeShape("Model US", character.transform, Vector3.zero);
        GameObject usModelLod1 = MakeShape("Model US LOD1", character.transform, Vector3.zero);
        GameObject rebelModel = MakeShape("Model Rebel", character.transform, Vector3.zero);
        GameObject rebelModelLod1 = MakeShape("Model Rebel LOD1", character.transform, Vector3.zero);
        ps.playerFaceAnimScript.model1FaceAnim = Add<SkinnedMeshRenderer>("Face US", usModel.transform, new Vector3(0f, 1.65f, 0.1f));
        ps.playerFaceAnimScript.model2FaceAnim = Add<SkinnedMeshRenderer>("Face Rebel", rebelModel.transform, new Vector3(0f, 1.65f, 0.1f));
        // Each LOD field is a one-element array. The team materials are plain green and red.
        SetField(meshes, "usSoliderLOD0", new[] { usModel });
        SetField(meshes, "usSoliderLOD1", new[] { usModelLod1 });
        SetField(meshes, "rebelSoliderLOD0", new[] { rebelModel });
        SetField(meshes, "rebelSoliderLOD1", new[] { rebelModelLod1 });
        SetField(meshes, "matTeam1", new Material { name = "Team Green", color = Color.green });
        SetField(meshes, "matTeam2", new Material { name = "Team Red", color = Color.red });
        // All four models, both LODs of both soldiers.
        simplify.characterAnimatedMeshs = new[] { usModel, usModelLod1, rebelModel, rebelModelLod1 };

        // The ragdoll: its bones are the hitboxes (kinematic until death), tagged "PlayerHitboxes".
        Transform ragdoll = Obj("Ragdoll", character.transform).transform;
        // The ragdoll is a child of the character, so the bone positions are in the same space,
        // with the feet at the origin.
        ps.playerDeathScript.ragDollGM = ragdoll.gameObject;
        var hitboxes = new List<Player_Hitboxes>();
        // Builds one bone: tagged, on HitboxLayer, with its renderer switched off, a box of the
        // given size, a 4 kg kinematic rigidbody, and a Player_Hitboxes linked to ps, the root and
        // the damage multiplier. Every bone is appended to the list in call order.
        Player_Hitboxes Bone(string name, Vector3 position, Vector3 size, float damage)
        {
            GameObject go = Obj("Hitbox " + name, ragdoll, position);
            go.tag = "PlayerHitboxes";
            go.layer = HitboxLayer;
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>().enabled = false;
            go.AddComponent<BoxCollider>().size = size;
            Rigidbody bone = go.AddComponent<Rigidbody>();
            bone.mass = 4f;
            bone.isKinematic = true;
            Player_Hitboxes h = go.AddComponent<Player_Hitboxes>();
            h.hitBoxPScripts = ps;
            h.playerID = root;
            h.DamageMultiplier = damage;
            hitboxes.Add(h);
            return h;
        }
        // Fifteen bones. Only the head has a multiplier of 2; the rest have 1. Because the list
        // keeps call order, index i of playerHitBoxCol and of hitboxGM below is the same bone.
        Bone("Hips", new Vector3(0f, 0.95f, 0f), new Vector3(0.35f, 0.25f, 0.22f), 1f).isTorsoLow = true;
        Player_Hitboxes spine = Bone("Spine", new Vector3(0f, 1.3f, 0f), new Vector3(0.4f, 0.45f, 0.25f), 1f);
        spine.isTorsoUp = true;
        Player_Hitboxes headBone = Bone("Head", new Vector3(0f, 1.65f, 0.02f), new Vector3(0.24f, 0.26f, 0.26f), 2f);
        headBone.isHead = true;
        Bone("Upper Arm L", new Vector3(-0.28f, 1.35f, 0f), new Vector3(0.12f, 0.3f, 0.12f), 1f).isArmUpL = true;
        Bone("Lower Arm L", new Vector3(-0.3f, 1.08f, 0.04f), new Vector3(0.1f, 0.26f, 0.1f), 1f).isArmLowL = true;
        Player_Hitboxes handL = Bone("Hand L", new Vector3(-0.3f, 0.88f, 0.06f), new Vector3(0.08f, 0.14f, 0.08f), 1f);
        handL.isHandL = true;
        Bone("Upper Arm R", new Vector3(0.28f, 1.35f, 0f), new Vector3(0.12f, 0.3f, 0.12f), 1f).isArmUpR = true;
        Bone("Lower Arm R", new Vector3(0.3f, 1.08f, 0.04f), new Vector3(0.1f, 0.26f, 0.1f), 1f).isArmLowR = true;
        Player_Hitboxes handR = Bone("Hand R", new Vector3(0.3f, 0.88f, 0.06f), new Vector3(0.08f, 0.14f, 0.08f), 1f);
        handR.isHandR = true;
        Bone("Upper Leg L", new Vector3(-0.1f, 0.62f, 0f), new Vector3(0.15f, 0.4f, 0.15f), 1f).isLegUpL = true;
        Bone("Lower Leg L", new Vector3(-0.1f, 0.26f, 0f), new Vector3(0.12f, 0.36f, 0.12f), 1f).isLegLowL = true;
        Bone("Foot L", new Vector3(-0.1f, 0.04f, 0.05f), new Vector3(0.1f, 0.08f, 0.22f), 1f).isFootL = true;
        Bone("Upper Leg R", new Vector3(0.1f, 0.62f, 0f), new Vector3(0.15f, 0.4f, 0.15f), 1f).isLegUpR = true;
        Bone("Lower Leg R", new Vector3(0.1f, 0.26f, 0f), new Vector3(0.12f, 0.36f, 0.12f), 1f).isLegLowR = true;
        Bone("Foot R", new Vector3(0.1f, 0.04f, 0.05f), new Vector3(0.1f, 0.08f, 0.22f), 1f).isFootR = true;
        ps.playerHitBoxCol = hitboxes.ConvertAll(h => (Collider)h.GetComponent<BoxCollider>()).ToArray();
        ps.playerRespawnScript.hitboxGM = hitboxes.ConvertAll(h => h.gameObject).ToArray();
        // The six arm and hand bones, three per side, chosen by their flags.
        ps.playerPickupItemsScript.handsAndArmsCol = hitboxes.FindAll(h => h.isArmUpL || h.isArmLowL || h.isHandL || h.isArmUpR || h.isArmLowR || h.isHandR)
            .ConvertAll(h => (Collider)h.GetComponent<BoxCollider>()).ToArray();
        // On PlayerLayer rather than HitboxLayer, so the shot mask skips it. Its 0.4 by 1.6 by 0.3
        // m box, centred 1 m up, covers 0.2 to 1.8 m above the feet.
        GameObject explosionFinder = Obj("Explosion Finder", ragdoll, new Vector3(0f, 1f, 0f));
        explosionFinder.tag = "PlayerExplosionFinder";
        explosionFinder.layer = PlayerLayer;
        BoxCollider finder = explosionFinder.AddComponent<BoxCollider>();
        finder.size = new Vector3(0.4f, 1.6f, 0.3f);
        ps.playerDeathScript.ExplosionFinderCol = finder;

        // The head (shot off whole by Player_Death): its collider and mesh, the head meshes the
        // first-person view hides (eyes alive and dead), the helmet on its wobble pivot, the
        // aviator mask and the picture-in-picture camera shown when the head is off.
        GameObject head = Obj("Head", headBone.transform);
        // A child of the head bone, so it follows that bone. It sits on PlayerLayer, outside the
        // shot mask; the bone on HitboxLayer is what shots hit.
        head.layer = PlayerLayer;
        head.AddComponent<MeshFilter>();
        MeshRenderer headRenderer = head.AddComponent<MeshRenderer>();
        // The collider's mesh is a new Mesh with only its bounds set: 0.22 by 0.25 by 0.25 m
        // around the head's origin.
        head.AddComponent<MeshCollider>().sharedMesh = new Mesh { name = "Head", bounds = new Bounds(Vector3.zero, new Vector3(0.22f, 0.25f, 0.25f)) };
        ps.playerDeathScript.Head = head;
        GameObject headMeshes = Obj("Head Meshes", head.transform);
        // The camera script gets both the group of head meshes and the head's own renderer.
        ps.playerCamScript.HeadMeshesToHideInFP = headMeshes;
        ps.playerCamScript.headColMeshRenderToHideInFP = headRenderer;
        // The living and dead eyes share one spot, 3 cm up and 11 cm forward on the head.
        ps.playerDeathScript.eyesMeshAlive = new[] { MakeShape("Eyes Alive", headMeshes.transform, new Vector3(0f, 0.03f, 0.11f)) };
        ps.playerDeathScript.eyesMeshDead = new[] { MakeShape("Eyes Dead", headMeshes.transform, new Vector3(0f, 0.03f, 0.11f)) };
        Transform wobble = Obj("Helmet Wobble", head.transform, new Vector3(0f, 0.1f, 0f)).transform;
        ps.playerHelmetWobbleScript.helmetWobbleTrans = wobble;
        GameObject helmet = MakeShape("US Helmet", wobble, Vector3.zero);
        // The helmet starts inactive, and so does the mask below. The same two objects are stored
        // on both the pickup script and Player_Meshes, so whichever script switches one changes
        // what the other sees.
        helmet.SetActive(false);
        GameObject mask = MakeShape("Aviator Mask", head.transform, new Vector3(0f, 0f, 0.1f));
        mask.AddComponent<Player_AviatorMask>().rendMesh = mask.GetComponent<MeshRenderer>();
        mask.SetActive(false);
        ps.playerPickupItemsScript.usHelmetGM = meshes.helmet = helmet;
        ps.playerPickupItemsScript.aviatorMaskGM = meshes.aviatorMask = mask;
        meshes.aviatorMaskAttachTrans = head.transform;
        // The camera sits 0.3 m above and 0.8 m behind the head and moves with it.
        GameObject headOffCam = Obj("Head Off Camera", head.transform, new Vector3(0f, 0.3f, -0.8f));
        headOffCam.AddComponent<Camera>();
        ps.playerDeathScript.pictureInPictureHeadOffCamGM = headOffCam;

        // On the body: the belt grenades (shootable), the grenade in the hand, the rocket that
        // carries a player, the guitar, the flags a carrier shows.
        ps.playerThrowGrenadeScript.BeltGrenade1 = BeltGrenade("Belt Grenade 1", ragdoll, new Vector3(-0.15f, 0.95f, 0.12f));
        // Three belt grenades at hip height, 0.95 m, and 12 cm forward, at x -0.15, 0 and 0.15.
        // They hang on the ragdoll object, not on a bone.
        ps.playerThrowGrenadeScript.BeltGrenade2 = BeltGrenade("Belt Grenade 2", ragdoll, new Vector3(0f, 0.95f, 0.12f));
        ps.playerThrowGrenadeScript.BeltGrenade3 = BeltGrenade("Belt Grenade 3", ragdoll, new Vector3(0.15f, 0.95f, 0.12f));
        // Under the left hand bone, so it follows that hand; the dummy shape sits at its origin.
        Transform grenadeInHand = Obj("Grenade In Hand", handL.transform, new Vector3(0f, -0.06f, 0.04f)).transform;
        ps.playerThrowGrenadeScript.grenadeInHandTrans = grenadeInHand;
        ps.playerThrowGrenadeScript.GrenadeInHandDummy = MakeShape("Grenade In Hand Dummy", grenadeInHand, Vector3.zero);
        ps.playerPushedByRocketScript.spineToAttachRocketTo = spine.transform;
        // The push rocket hangs on the root and starts inactive. The rocket script gets the spine
        // bone as its attach point.
        GameObject pushRocket = MakeShape("Push Rocket", t, Vector3.zero);
        pushRocket.SetActive(false);
        ps.playerPushedByRocketScript.pushRocketGM = pushRocket;
        // The guitar and both carried flags are children of the spine and start inactive. The two
        // flags share one spot, 0.3 m up and 0.2 m behind.
        special.matthewsGuitar = MakeShape("Matthews Guitar", spine.transform, new Vector3(0f, 0f, 0.2f));
        special.matthewsGuitar.SetActive(false);
        ps.playerPickupItemsScript.flagTeam1 = MakeShape("Carried Flag Green", spine.transform, new Vector3(0f, 0.3f, -0.2f));
        ps.playerPickupItemsScript.flagTeam2 = MakeShape("Carried Flag Red", spine.transform, new Vector3(0f, 0.3f, -0.2f));
        ps.playerPickupItemsScript.flagTeam1.SetActive(false);
        ps.playerPickupItemsScript.flagTeam2.SetActive(false);

        // Thrown grenades (unparented at Start), one per belt grenade.
        GameObject ThrownGrenade(string name)
        {
            // Each call gives a separate inactive child of the root, with a 5 cm sphere and a 0.4
            // kg rigidbody.
            GameObject g = MakeShape(name, t, Vector3.zero);
            g.AddComponent<SphereCollider>().radius = 0.05f;
            g.AddComponent<Rigidbody>().mass = 0.4f;
            g.SetActive(false);
            return g;
        }
        ps.playerThrowGrenadeScript.grenade1GM = ThrownGrenade("Thrown Grenade 1");
        ps.playerThrowGrenadeScript.grenade2GM = ThrownGrenade("Thrown Grenade 2");
        ps.playerThrowGrenadeScript.grenade3GM = ThrownGrenade("Thrown Grenade 3");

        // Look-at targets: the head and recoil ease toward points ahead of the aim.
        Transform lookAt = Obj("Look At Target", t, new Vector3(0f, 0.6f, 10f)).transform;
        // One transform, 0.6 m up and 10 m ahead of the body's middle, held by both ps and
        // Player_Animation.
        ps.playerLookAtTarget = pa.LookAtTarget = lookAt;

        // The camera rig: the pivot the mouse pitches, the view targets on it, the camera (the
        // main camera while this player plays; unparented at Start) and the detached points.
        Transform pivot = Obj("Camera Rotate Pivot", t, new Vector3(0f, 0.6f, 0f)).transform;
        // The pivot is 0.6 m above the middle, so 1.6 m above the feet. PlayerMovement and
        // Player_Camera share the same transform.
        ps.playerMovementScript.CameraRotatePivot = ps.playerCamScript.CameraRotatePivotTrans = pivot;
        // Both look-at points ride 10 m ahead on the pivot; the recoil point is 3.5 m higher.
        ps.playerLookAtTargetLerpTrans1 = Obj("Look At Point", pivot, new Vector3(0f, 0f, 10f)).transform;
        ps.playerLookAtTargetLerpTrans2 = Obj("Look At Recoil Point", pivot, new Vector3(0f, 3.5f, 10f)).transform;
        Player_Camera cams = ps.playerCamScript;
        // Camera targets in pivot space. Third person is 0.5 m right, 0.3 m up and 2.2 m back; the
        // aiming view is 1.2 m back; the two first-person targets are 0.15 m and 0.05 m forward.
        cams.CamTrans3P = Obj("Cam Target 3P", pivot, new Vector3(0.5f, 0.3f, -2.2f)).transform;
        cams.CamTrans3P_aiming = Obj("Cam Target 3P Aiming", pivot, new Vector3(0.6f, 0.2f, -1.2f)).transform;
        cams.CamTransFP = Obj("Cam Target FP", pivot, new Vector3(0f, 0.1f, 0.15f)).transform;
        cams.CamTransFP2 = Obj("Cam Target FP2", pivot, new Vector3(0f, 0.15f, 0.05f)).transform;
        cams.camCheckForWallsRayCastTrans = Obj("Cam Wall Check Point", pivot).transform;
        // The camera target starts as the third-person one.
        cams.CamTargetTrans = cams.CamTrans3P;
        // Only layer 0 is tested for obstructions; players and items are not in this mask.
        cams.camRayCastForObstructionsMask = World;
        // Placed at the third-person target's spot in root space: pivot height 0.6 plus 0.3 gives
        // y 0.9, with x 0.5 and z -2.2.
        Camera cam = Add<Camera>("Player Camera", t, new Vector3(0.5f, 0.9f, -2.2f));
        cam.tag = "MainCamera";
        cam.fieldOfView = 70f;
        AudioListener listener = cam.gameObject.AddComponent<AudioListener>();
        cams.PlayerCam = cam;
        cams.camLookAtLerpToTrans = Obj("Cam Look At Lerp", t).transform;
        cams.playersPermBulletCamHitTrans = Obj("Bullet Cam Hit Point", t).transform;
        ps.playerDeathScript.camLerpFallDamageTrans = Obj("Cam Fall Damage Point", t).transform;
        ps.playerDeathScript.camLerpTargetTrans = Obj("Cam Death Point", t, new Vector3(0f, 2f, -3f)).transform;
        // The death look-at is the same transform as the fall-damage point, not a second one.
        ps.playerDeathScript.camLerpLookAtTargetTrans = ps.playerDeathScript.camLerpFallDamageTrans;
        // The other players' copies have no camera of their own.
        ps.playerNetworkScript.gmToDisable = new[] { cam.gameObject };
        // The camera's object, and its Camera and AudioListener, are what Player_Network switches
        // off. They are children of the root, so every copy has its own.
        ps.playerNetworkScript.compsToDisable = new Behaviour[] { cam, listener };

        // Movement: ray points for ground, walls, ledges and steps, hand targets for falls and
        // ledges, the dust, the sounds and the masks (never the player's own layers).
        PlayerMovement move = ps.playerMovementScript;
        // Ray points in root space, with the feet at -1. The ground ray starts 0.1 m above the
        // feet and the step ray 0.15 m.
        move.groundedRayPointTrans = Obj("Ground Ray Point", t, new Vector3(0f, -0.9f, 0f)).transform;
        // The ledge ray at the waist: the hands take a ledge about 1.2 m above the feet, low enough that
        // the climb's push lifts the feet over it.
        move.wallGrabRayPointTrans = Obj("Ledge Grab Ray Point", t, new Vector3(0f, 0.05f, 0f)).transform;
        // The marker is 0.3 m up and 0.3 m ahead. The two ledge hand targets are 1.8 m above the
        // feet and 0.25 m to either side.
        move.wallGrabTempBoxVis = MakeShape("Ledge Grab Marker", t, new Vector3(0f, 0.3f, 0.3f));
        move.grabLedgeLHandTrans = Obj("Ledge Hand Target L", t, new Vector3(-0.25f, 0.8f, 0.35f)).transform;
        move.grabLedgeRHandTrans = Obj("Ledge Hand Target R", t, new Vector3(0.25f, 0.8f, 0.35f)).transform;
        move.shouldUseTransformTranslateRayCastTrans = Obj("Step Ray Point", t, new Vector3(0f, -0.85f, 0f)).transform;
        // The falling rays start 1.2 m above the feet, 0.3 m out and 0.3 m forward. Their hand
        // targets are 0.7 m lower, 0.5 m above the feet.
        move.lHandIK_CatchFallingRayTrans = Obj("Fall Hand Ray L", t, new Vector3(-0.3f, 0.2f, 0.3f)).transform;
        move.rHandIK_CatchFallingRayTrans = Obj("Fall Hand Ray R", t, new Vector3(0.3f, 0.2f, 0.3f)).transform;
        move.lHandIK_CatchFallingTargetTrans = Obj("Fall Hand Target L", t, new Vector3(-0.3f, -0.5f, 0.3f)).transform;
        move.rHandIK_CatchFallingTargetTrans = Obj("Fall Hand Target R", t, new Vector3(0.3f, -0.5f, 0.3f)).transform;
        // The dust sits at the feet, 1 m below the pivot.
        move.feetDustParticleSys = Add<ParticleSystem>("Feet Dust", t, new Vector3(0f, -1f, 0f));
        // The three materials and the three colliders made at the top are handed to PlayerMovement
        // by role.
        move.playerPhysicsMatDefault = matDefault;
        move.playerPhysicsMatDefaultUpperBody = matUpperBody;
        move.playerPhysicsMatDive = matDive;
        move.playerMovementCol1Cap = body;
        move.playerMovementCol0CapUpperBody = upperBody;
        move.playerMovementCol2Box = chest;
        // The same source as Player_Animation's footsteps, with a one-clip array of its own.
        SetField(move, "audioSource", pa.audioSource);
        SetField(move, "audioClip", new[] { MakeClip("Footsteps") });
        // 1 + 1024 + 2048 = 3073: the world, other players' roots and items count as ground.
        // Layers 8 and 9 do not, so the player's own hitboxes never read as ground.
        move.groundedMask = World | 1 << RemotePlayerLayer | 1 << ItemLayer;
        // The mask is copied as an int, so a later change to groundedMask would not reach this
        // mask or the pogo mask.
        move.handsCatchMask = move.groundedMask;
        move.shouldTransTranslateMask = World;
        // Pickups use only layer 11, 2048; the push mask is 1 + 2048 = 2049.
        ps.playerPickupItemsScript.boxCastForPickupsMask = 1 << ItemLayer;
        ps.playerPushScript.mask = World | 1 << ItemLayer;
        ps.playerPreBreakWallsScript.castForWallMask = World;
        ps.playerPushedByRocketScript.castForWallMask = World;
        ps.playerPreBreakWallsScript.relVelPosTrans = Obj("Relative Velocity Point", t).transform;
        ps.playerPreBreakWallsScript.relVelArrowTrans = Obj("Relative Velocity Arrow", t).transform;
        // The pogo stick's ray points down from just above the feet.
        ps.playerPogoStickScript.bounceTrans = Obj("Pogo Bounce Point", t, new Vector3(0f, -0.7f, 0f)).transform;
        // Euler(90, 0, 0) turns the point's forward axis from +z to -y. It sits 0.3 m above the
        // feet.
        ps.playerPogoStickScript.bounceTrans.localRotation = Quaternion.Euler(90f, 0f, 0f);
        ps.playerPogoStickScript.pogoAudioS = MakeSound("Pogo Audio", t);
        ps.playerPogoStickScript.mask = move.groundedMask;

        // The weapon holder at the shoulder (pitched with the camera), its two shoulder links, and
        // the recoil chain the guns hang on: base, fire kick, recovering pose.
        GameObject holder = Obj("Weapon Holder", t, new Vector3(0f, 0.45f, 0.3f));
        move.WeaponHolder = holder;
        // The holder and the first shoulder link share one spot, 0.45 m above the middle and 0.3 m
        // ahead. The second link is 0.1 m lower and 0.05 m further forward.
        move.WeaponHolderLinkToShoulder = Obj("Shoulder Link", t, new Vector3(0f, 0.45f, 0.3f)).transform;
        move.WeaponHolderLinkToShoulder2 = Obj("Shoulder Link 2", t, new Vector3(0f, 0.35f, 0.35f)).transform;
        // Fire and Recover are siblings under Recoil Base, and every gun hangs under Recover.
        Transform recoilBase = Obj("Recoil Base", holder.transform).transform;
        Transform recoilFire = Obj("Recoil Fire", recoilBase).transform;
        Transform recoil = Obj("Recoil Recover", recoilBase).transform;
        // The shoot and recoil scripts share the one base. The recover transform is private on the
        // recoil script, so it goes through SetField.
        ps.playerShootScript.RecoilBaseTrans = ps.playerWeapRecoilScript.RecoilBaseTrans = recoilBase;
        ps.playerWeapRecoilScript.RecoilLerpFireTrans = recoilFire;
        SetField(ps.playerWeapRecoilScript, "RecoilLerpRecoverTrans", recoil);

        // The guns (hidden until equipped), each with its templates.
        Transform templates = Obj("Templates", t).transform;
        // Bullet and rocket templates for all four guns hang under one "Templates" object on the
        // root. For each gun, col and colToDisableForLocalPlayer hold the same array.
        Player_Weapon_M4 m4 = ps.playerWeaponM4Script;
        // The M4 and AK use the same offset, 0.15 m right, 0.1 m down and 0.2 m forward, and both
        // get a laser.
        Gun g = MakeGun("M4", recoil, new Vector3(0.15f, -0.1f, 0.2f), true, fx);
        m4.weaponGM = g.go; m4.handTargetL = g.handL; m4.handTargetR = g.handR;
        m4.bulletSpawnTrans = g.bulletSpawn; m4.shellEjectSpawnTrans = g.shellEject; m4.muzzleFlashTrans = g.muzzle;
        m4.muzzleFlashes = g.flashes; m4.MuzzleFlashLight = g.light; m4.spriteFlash = g.sprite; m4.laserTrans = g.laser;
        m4.col = m4.colToDisableForLocalPlayer = g.cols; m4.ZoomedCamTargetTrans = g.zoomTarget;
        m4.shellPrefab = fx.shell; m4.ShotOutOfHandsAudioSource = g.shotOutOfHands;
        // Two templates per gun, a real bullet and a tracer dummy, built alike apart from that one
        // flag.
        m4.bulletPrefab = BulletTemplate("M4 Bullet", templates, ps, false, fx);
        m4.bulletClientTracerPrefab = BulletTemplate("M4 Bullet Tracer", templates, ps, true, fx);
        SetGunSounds(m4, g);

        Player_Weapon_AK ak = ps.playerWeaponAKScript;
        g = MakeGun("AK", recoil, new Vector3(0.15f, -0.1f, 0.2f), true, fx);
        ak.weaponGM = g.go; ak.handTargetL = g.handL; ak.handTargetR = g.handR;
        ak.bulletSpawnTrans = g.bulletSpawn; ak.shellEjectSpawnTrans = g.shellEject; ak.muzzleFlashTrans = g.muzzle;
        ak.muzzleFlashes = g.flashes; ak.MuzzleFlashLight = g.light; ak.spriteFlash = g.sprite; ak.laserTrans = g.laser;
        ak.col = ak.colToDisableForLocalPlayer = g.cols; ak.ZoomedCamTargetTrans = g.zoomTarget;
        ak.shellPrefab = fx.shell; ak.ShotOutOfHandsAudioSource = g.shotOutOfHands;
        ak.bulletPrefab = BulletTemplate("AK Bullet", templates, ps, false, fx);
        ak.bulletClientTracerPrefab = BulletTemplate("AK Bullet Tracer", templates, ps, true, fx);
        SetGunSounds(ak, g);

        Player_Weapon_Sniper sniper = ps.playerWeaponSniperScript;
        // Built without a laser, so no laser is handed on. The sniper gets a scope camera 8 cm up
        // and 10 cm forward, and a lens 10 cm back.
        g = MakeGun("Sniper", recoil, new Vector3(0.15f, -0.1f, 0.25f), false, fx);
        sniper.weaponGM = g.go; sniper.handTargetL = g.handL; sniper.handTargetR = g.handR;
        sniper.bulletSpawnTrans = g.bulletSpawn; sniper.shellEjectSpawnTrans = g.shellEject; sniper.muzzleFlashTrans = g.muzzle;
        sniper.muzzleFlashes = g.flashes; sniper.MuzzleFlashLight = g.light; sniper.spriteFlash = g.sprite;
        sniper.col = sniper.colToDisableForLocalPlayer = g.cols; sniper.ZoomedCamTargetTrans = g.zoomTarget;
        sniper.shellPrefab = fx.shell;
        sniper.scopeCam = Add<Camera>("Sniper Scope Camera", g.go.transform, new Vector3(0f, 0.08f, 0.1f));
        sniper.lenseMeshWithRT = MakeShape("Sniper Scope Lens", g.go.transform, new Vector3(0f, 0.08f, -0.1f));
        sniper.bulletPrefab = BulletTemplate("Sniper Bullet", templates, ps, false, fx);
        sniper.bulletClientTracerPrefab = BulletTemplate("Sniper Bullet Tracer", templates, ps, true, fx);
        SetGunSounds(sniper, g);

        Player_Weapon_Bazooka bazooka = ps.playerBazookaScript;
        // Sits 5 cm up and only 0.1 m forward, and has no laser, shell or knocked-out sound. It
        // fires rocket templates; its blast uses the shot mask and its line check sees only the
        // world.
        g = MakeGun("Bazooka", recoil, new Vector3(0.15f, 0.05f, 0.1f), false, fx);
        bazooka.weaponGM = g.go; bazooka.handTargetL = g.handL; bazooka.handTargetR = g.handR;
        bazooka.bulletSpawnTrans = g.bulletSpawn; bazooka.muzzleFlashTrans = g.muzzle;
        bazooka.MuzzleFlashLight = g.light; bazooka.spriteFlash = g.sprite;
        bazooka.col = bazooka.colToDisableForLocalPlayer = g.cols; bazooka.ZoomedCamTargetTrans = g.zoomTarget;
        bazooka.ExplosionPrefab = fx.explosion;
        bazooka.explotionMask = ShotMask;
        bazooka.lineCastMask = World;
        bazooka.bulletPrefab = RocketTemplate("Rocket", templates, ps, false, fx);
        bazooka.bulletClientTracerPrefab = RocketTemplate("Rocket Tracer", templates, ps, true, fx);
        SetGunSounds(bazooka, g);
        // The rifles' LOD0 lists hold the gun object itself; their LOD1 lists are empty arrays,
        // not null.
        SetField(meshes, "weaponM4_LOD0", new[] { m4.weaponGM });
        SetField(meshes, "weaponM4_LOD1", new GameObject[0]);
        SetField(meshes, "weaponAK47_LOD0", new[] { ak.weaponGM });
        SetField(meshes, "weaponAK47_LOD1", new GameObject[0]);

        // Grenades, punches, the biplane guns (their spawn points and sounds come from the biplane).
        ps.playerThrowGrenadeScript.explotionMask = ShotMask;
        // Grenade line checks see only the world, while the grenade blast just above and the
        // punches below use the shot mask.
        ps.playerThrowGrenadeScript.lineCastMask = World;
        ps.playerThrowGrenadeScript.grenadeFxPrefab = fx.grenadeFx;
        ps.playerThrowGrenadeScript.audioSource = MakeSound("Grenade Audio", t);
        ps.playerMeleeScript.meleeMask = ShotMask;
        // Melee reads the hand bones' transforms, the same bones that are hitboxes.
        ps.playerMeleeScript.handBoneLeft = handL.transform;
        ps.playerMeleeScript.handBoneRight = handR.transform;
        ps.playerMeleeScript.meleeAudioSource = MakeSound("Punch Audio", t);
        ps.playerMeleeScript.ClipPunchRight = MakeClip("Punch");
        ps.playerMeleeScript.ClipPunchRightHit = MakeClip("Punch Hit");
        ps.playerMeleeScript.punchHitEffectsPrefab = fx.impactChips;
        // The biplane bullet template is given the root and the shoot script; the effect-only
        // tracer gets neither.
        ps.playerVehiclesScript.BiplaneBulletPrefab = BiplaneBulletTemplate(templates, root, ps.playerShootScript, fx);
        ps.playerVehiclesScript.BiplaneBulletClientTracerPrefab = BiplaneTracerTemplate(templates);
        ps.playerVehiclesScript.Biplane_MuzzleFlash_Prefab = fx.biplaneMuzzleFlash;
        ps.playerVehiclesScript.audioClipShoot = MakeClip("Biplane Gun");

        // The effects other players' hits show here, and the drops.
        ps.playerShootScript.bloodHitPrefabs = new[] { fx.blood };
        // The biplane hole reuses the ordinary bullet hole prefab.
        ps.playerShootScript.bulletHolePrefab = fx.bulletHole;
        ps.playerShootScript.bulletHoleNoSoundPrefab = fx.bulletHoleNoSound;
        ps.playerShootScript.bulletHoleBiplanePrefab = fx.bulletHole;
        ps.playerShootScript.metalHitEffectPrefab = fx.metalHit;
        Player_PickupItems items = ps.playerPickupItemsScript;
        // The sizes are the boxes: rifles 0.8 m long, sniper and bazooka 1.1 m. Each lambda sets
        // the one kind flag on its DropItem.
        items.dropM4GM = DropPrefab("Drop M4", new Vector3(0.1f, 0.2f, 0.8f), d => d.isM4 = true);
        items.dropAKGM = DropPrefab("Drop AK", new Vector3(0.1f, 0.2f, 0.8f), d => d.isAK = true);
        items.dropSniperGM = DropPrefab("Drop Sniper", new Vector3(0.1f, 0.2f, 1.1f), d => d.isSniper = true);
        // Added to the object DropPrefab returned, after that call.
        items.dropSniperGM.AddComponent<Weapon_Drop_Sniper>();
        items.dropBazookaGM = DropPrefab("Drop Bazooka", new Vector3(0.2f, 0.2f, 1.1f), d => d.isBazooka = true);
        items.dropGrenadeGM = DropPrefab("Drop Grenade", new Vector3(0.1f, 0.1f, 0.1f), d => d.isGrenade = true);
        items.dropUsHelmetGM = DropPrefab("Drop US Helmet", new Vector3(0.3f, 0.15f, 0.3f), d => d.isUSHelmet = true);
        // The renderer is the first MeshRenderer found on the drop or below it.
        items.dropUsHelmetGM.AddComponent<Item_usHelmet>().rendMesh = items.dropUsHelmetGM.GetComponentInChildren<MeshRenderer>();
        items.dropAviatorMaskGM = DropPrefab("Drop Aviator Mask", new Vector3(0.25f, 0.15f, 0.2f), d => d.isAviatorMask = true);
        // One coin prefab object is shared by the pickup and death scripts.
        items.MoneyCoinPrefab = ps.playerDeathScript.MoneyCoinPrefab = DropPrefab("Money Coin", new Vector3(0.1f, 0.02f, 0.1f), d => d.isCoin = true);
        items.TreeSeedPrefab = TreeSeedPrefab();
        items.TreeSeedBagPrefab = TreeSeedBagPrefab();
        // Player_Spawn reuses the same drop prefabs for the M4, AK, helmet and grenade.
        spawn.weaponM4Prefab = items.dropM4GM;
        spawn.weaponAKPrefab = items.dropAKGM;
        spawn.usHatPrefab = items.dropUsHelmetGM;
        spawn.grenadePrefab = items.dropGrenadeGM;

        // Sounds of the root scripts.
        items.pickupSoundAudioScource = MakeSound("Pickup Audio", t);
        // All pickup clips are separate objects, played through the one pickup source.
        items.PickupClipCoin = MakeClip("Pickup Coin");
        items.PickupClipM4 = MakeClip("Pickup M4");
        items.PickupClipAK = MakeClip("Pickup AK");
        items.PickupClipGrenade = MakeClip("Pickup Grenade");
        items.PickupClipHelmet = MakeClip("Pickup Helmet");
        items.PickupClipAviator = MakeClip("Pickup Aviator");
        items.PickupClipFlagPos = MakeClip("Flag Ours");
        items.PickupClipFlagNeg = MakeClip("Flag Theirs");
        items.PickupClipParachute = MakeClip("Pickup Parachute");
        items.PickupClipTreeSeeds = MakeClip("Pickup Tree Seeds");
        items.PickupClipPogoStick = MakeClip("Pickup Pogo Stick");
        // Health's source and clips are private, so they are set by name.
        SetField(ps.playerHealthScript, "audioSource", MakeSound("Hurt Audio", t));
        SetField(ps.playerHealthScript, "audioClip", new[] { MakeClip("Hurt 1"), MakeClip("Hurt 2") });
        impactSounds.audioSource = MakeSound("Impact Audio", t);
        impactSounds.impactClips = new[] { MakeClip("Impact 1"), MakeClip("Impact 2") };

        // The speech bubble over the head: its text, and the field the local player types in.
        Transform bubble = UI("Speech Bubble", t).transform;
        // The bubble sits 1.3 m above the middle, 2.3 m above the feet, on a canvas of its own.
        bubble.localPosition = new Vector3(0f, 1.3f, 0f);
        bubble.gameObject.AddComponent<Canvas>();
        ps.playerSpeechBubble.SpeechBubbleTrans = bubble;
        ps.playerSpeechBubble.SpeechBubbleText = MakeText("Speech Bubble Text", bubble);
        // The typing field's placeholder is empty.
        ps.playerSpeechBubble.SpeechBubbleInputField = MakeInputField("InputField Speech Bubble", bubble, "");

        // The whole root, with its inactive templates and guns, becomes the prefab.
        return Engine.MakePrefab(root);
    }

    /// <summary>
    /// Tagged "BeltGrenade" and placed on HitboxLayer, which is in the shot mask, with a 5 cm
    /// sphere collider.
    /// </summary>
    static GameObject BeltGrenade(string name, Transform parent, Vector3 position)
    {
        GameObject g = MakeShape(name, parent, position);
        g.tag = "BeltGrenade";
        g.layer = HitboxLayer;
        g.AddComponent<SphereCollider>().radius = 0.05f;
        return g;
    }

    /// <summary>The parts of a gun that its script links to.</summary>
    class Gun
    {
        public GameObject go;
        /// <summary>
        /// laser stays null for a gun built without one.
        /// </summary>
        public Transform handL, handR, bulletSpawn, shellEject, muzzle, laser, zoomTarget;
        public MeshRenderer[] flashes;
        public Light light;
        public GameObject sprite;
        public Collider[] cols;
        /// <summary>
        /// All three sources are children of the gun. SetGunSounds passes shoot and reload on;
        /// shotOutOfHands goes only to the M4 and AK.
        /// </summary>
        public AudioSource shoot, reload, shotOutOfHands;
    }

    /// <summary>A gun under the recoil pose, hidden: its body (which bullets can knock out of the
    /// hands), hand targets, muzzle with flashes, light and sprite, and the laser with its aim dot.</summary>
    static Gun MakeGun(string name, Transform parent, Vector3 position, bool laser, Effects fx)
    {
        // Everything is built under the gun object, which is switched off last, so the whole gun
        // starts hidden.
        Gun g = new Gun();
        g.go = Obj("Weapon " + name, parent, position);
        Transform w = g.go.transform;
        GameObject gunBody = Blank(name + " Body", w, Vector3.zero, new Vector3(0.08f, 0.2f, 0.8f));
        // Tagged and on HitboxLayer, so shots reach it. Its BoxCollider, read back from the blank,
        // is the only entry in cols.
        gunBody.tag = "ShootPlayerItem";
        gunBody.layer = HitboxLayer;
        gunBody.AddComponent<ShootPlayerItem>();
        g.cols = new Collider[] { gunBody.GetComponent<BoxCollider>() };
        g.handL = Obj(name + " Hand Target L", w, new Vector3(-0.05f, -0.05f, 0.25f)).transform;
        g.handR = Obj(name + " Hand Target R", w, new Vector3(0f, -0.08f, -0.15f)).transform;
        // The bullet spawn and the muzzle share one point, 3 cm up and 0.45 m forward. That is 5
        // cm past the tip of the 0.8 m body, whose front end is at 0.4 m.
        g.bulletSpawn = Obj(name + " Bullet Spawn", w, new Vector3(0f, 0.03f, 0.45f)).transform;
        g.shellEject = Obj(name + " Shell Eject", w, new Vector3(0.05f, 0.03f, 0f)).transform;
        g.zoomTarget = Obj(name + " Zoomed Cam Target", w, new Vector3(0f, 0.1f, -0.3f)).transform;
        g.muzzle = Obj(name + " Muzzle", w, new Vector3(0f, 0.03f, 0.45f)).transform;
        g.flashes = new MeshRenderer[3];
        // Three flash shapes at the muzzle, their renderers off; the light and sprite below also
        // start off.
        for (int i = 0; i < 3; i++)
        {
            g.flashes[i] = MakeShape(name + " Muzzle Flash " + (i + 1), g.muzzle, Vector3.zero).GetComponent<MeshRenderer>();
            g.flashes[i].enabled = false;
        }
        g.light = MakeLight(name + " Muzzle Light", g.muzzle, LightType.Point, 1.5f, Vector3.zero);
        g.light.enabled = false;
        g.sprite = MakeShape(name + " Sprite Flash", g.muzzle, Vector3.zero);
        g.sprite.SetActive(false);
        // Only guns asked for one get a laser: a line renderer plus an aim dot 100 m along the
        // laser's forward, both using the shot mask. The laser object itself starts inactive.
        if (laser)
        {
            GameObject l = Obj(name + " Laser", w, new Vector3(0.03f, 0f, 0.4f));
            WeaponLaserSight sight = l.AddComponent<WeaponLaserSight>();
            sight.lr = l.AddComponent<LineRenderer>();
            sight.mask = ShotMask;
            Weapon_AimDot dot = l.AddComponent<Weapon_AimDot>();
            dot.raycastTrans = l.transform;
            dot.dot = MakeShape(name + " Aim Dot", l.transform, new Vector3(0f, 0f, 100f));
            dot.mask = ShotMask;
            l.SetActive(false);
            g.laser = l.transform;
        }
        // Each gun gets three sources of its own, named after the gun.
        g.shoot = MakeSound(name + " Shoot Audio", w);
        g.reload = MakeSound(name + " Reload Audio", w);
        g.shotOutOfHands = MakeSound(name + " Shot Out Of Hands Audio", w);
        g.go.SetActive(false);
        return g;
    }

    /// <summary>
    /// Takes the NetworkBehaviour base so one method serves all four guns; SetField finds the
    /// private fields on each runtime type. Clip names come from the gun object, so "Weapon M4"
    /// gives "Weapon M4 Shot" and "Weapon M4 Reload Start".
    /// </summary>
    static void SetGunSounds(NetworkBehaviour gun, Gun g)
    {
        SetField(gun, "shootAudioSource", g.shoot);
        SetField(gun, "shootClip", MakeClip(g.go.name + " Shot"));
        SetField(gun, "reloadAudioSource", g.reload);
        SetField(gun, "reloadClipStart", MakeClip(g.go.name + " Reload Start"));
        SetField(gun, "reloadClipFinish", MakeClip(g.go.name + " Reload Finish"));
        SetField(gun, "dryFireClip", MakeClip(g.go.name + " Dry Fire"));
    }

    /// <summary>A bullet (or, for the other players' copies, a tracer dummy) as an inactive child
    /// of the player: the gun clones it and switches the clone on.</summary>
    static GameObject BulletTemplate(string name, Transform parent, Player_ScriptsRef ps, bool tracerDummy, Effects fx)
    {
        // The bullet and the tracer dummy are built the same way; only isClientTracerDummy
        // differs.
        GameObject go = Obj(name, parent);
        Weapon_Bullet b = go.AddComponent<Weapon_Bullet>();
        b.isClientTracerDummy = tracerDummy;
        b.mask = ShotMask;
        // Links back to this player's root, its hub, and its shoot and camera scripts.
        b.Player = ps.gameObject;
        b.pScripts = ps;
        b.ShootersPlayerScript = ps.playerShootScript;
        b.playerCamScript = ps.playerCamScript;
        // The camera point is 0.3 m up and 1 m behind the bullet.
        b.bulletCamTrans = Obj(name + " Cam Point", go.transform, new Vector3(0f, 0.3f, -1f)).transform;
        b.bulletWizzAudio = MakeSound(name + " Whizz Audio", go.transform);
        b.bulletTracer = Obj(name + " Tracer", go.transform);
        // The tracer mesh and the effect prefabs below are private on Weapon_Bullet, so they go
        // through SetField.
        SetField(b, "bulletTracerMesh", MakeShape(name + " Tracer Mesh", b.bulletTracer.transform, Vector3.zero));
        // The exit hole ray looks back from 2 m ahead, onto the far side of what was hit.
        Transform exit = Obj(name + " Exit Hole Ray Point", go.transform, new Vector3(0f, 0f, 2f)).transform;
        // A yaw of 180 degrees turns the point's forward from +z to -z.
        exit.localRotation = Quaternion.Euler(0f, 180f, 0f);
        SetField(b, "ExitHoleRayCastTrans", exit);
        SetField(b, "BulletHolePrefab", fx.bulletHole);
        SetField(b, "BulletHoleNoSoundPrefab", fx.bulletHoleNoSound);
        SetField(b, "ImpactFragmentsPrefab", fx.impactChips);
        SetField(b, "bloodCharacterHitPrefab", fx.blood);
        SetField(b, "metalHitEffectPrefab", fx.metalHit);
        go.SetActive(false);
        return go;
    }

    /// <summary>The bazooka's rocket (or tracer dummy), an inactive child like the bullets; its
    /// body can be shot out of the air.</summary>
    static GameObject RocketTemplate(string name, Transform parent, Player_ScriptsRef ps, bool tracerDummy, Effects fx)
    {
        // Built like the bullet templates, but with Weapon_Rocket and a shootable body.
        GameObject go = Obj(name, parent);
        Weapon_Rocket r = go.AddComponent<Weapon_Rocket>();
        r.isClientTracerDummy = tracerDummy;
        r.mask = ShotMask;
        r.pScripts = ps;
        r.playerShootScript = ps.playerShootScript;
        r.playerCamScript = ps.playerCamScript;
        r.bulletCamTrans = Obj(name + " Cam Point", go.transform, new Vector3(0f, 0.3f, -1f)).transform;
        r.bulletTracer = Obj(name + " Tracer", go.transform);
        // The 0.6 m body hangs under the tracer, so it moves with it; the same body is handed to
        // the rocket as its tracer mesh.
        GameObject rocketBody = Blank(name + " Body", r.bulletTracer.transform, Vector3.zero, new Vector3(0.1f, 0.1f, 0.6f));
        rocketBody.tag = "LiveRocket";
        // Bullets see it; the blast's line of sight (the world) does not.
        rocketBody.layer = HitboxLayer;
        // A trigger, so nothing bounces off it; contacts arrive as trigger events.
        rocketBody.GetComponent<BoxCollider>().isTrigger = true;
        // The script on the body points back at the rocket object, its script and the hub.
        ShootLiveRocketOutOfAir live = rocketBody.AddComponent<ShootLiveRocketOutOfAir>();
        live.pScripts = ps;
        live.RocketGM = go;
        live.rocketScript = r;
        SetField(r, "bulletTracerMesh", rocketBody);
        // The trail is 0.4 m behind the centre, 0.1 m past the body's back end at -0.3. The trail
        // is made before the right-hand side runs, so GetComponentInChildren returns the first
        // SkinnedMeshRenderer under the tracer.
        Add<SkinnedMeshRenderer>(name + " Trail", r.bulletTracer.transform, new Vector3(0f, 0f, -0.4f)).gameObject.AddComponent<RocketTrailTest>().smr =
            r.bulletTracer.GetComponentInChildren<SkinnedMeshRenderer>();
        // Of the effects, only the blood prefab is set on the rocket.
        SetField(r, "bloodCharacterHitPrefab", fx.blood);
        go.SetActive(false);
        return go;
    }

    static GameObject BiplaneBulletTemplate(Transform parent, GameObject player, Player_Shoot_secondAttempt shoot, Effects fx)
    {
        // The player, shoot script, tracer and effects are private on Biplane_PlayerBullet and set
        // by name. Both fragment fields get the same chips prefab.
        GameObject go = Obj("Biplane Bullet", parent);
        Biplane_PlayerBullet b = go.AddComponent<Biplane_PlayerBullet>();
        b.mask = ShotMask;
        SetField(b, "Player", player);
        SetField(b, "ShootersPlayerScript", shoot);
        SetField(b, "bulletTracer", MakeShape("Biplane Bullet Tracer", go.transform, Vector3.zero));
        SetField(b, "BulletHolePrefab", fx.bulletHole);
        SetField(b, "ImpactFragmentsPrefab", fx.impactChips);
        SetField(b, "ImpactFragmentsBiplanePrefab", fx.impactChips);
        go.SetActive(false);
        return go;
    }

    static GameObject BiplaneTracerTemplate(Transform parent)
    {
        // The effect-only tracer: its own tracer child and mesh, a source on itself, and one whizz
        // clip.
        GameObject go = Obj("Biplane Bullet FX", parent);
        Biplane_BulletFX b = go.AddComponent<Biplane_BulletFX>();
        b.mask = ShotMask;
        GameObject tracer = Obj("Biplane Bullet FX Tracer", go.transform);
        SetField(b, "bulletTracer", tracer);
        SetField(b, "bulletTracerMesh", MakeShape("Biplane Bullet FX Tracer Mesh", tracer.transform, Vector3.zero));
        SetField(b, "audioSource", go.AddComponent<AudioSource>());
        SetField(b, "audioClip", new[] { MakeClip("Bullet Whizz") });
        go.SetActive(false);
        return go;
    }

    /// <summary>A pick-up the server spawns: tagged "Drop" on the item layer, with a rigidbody and
    /// its box on a child that NetworkIDSync names after the netId, as the object itself.</summary>
    static GameObject DropPrefab(string name, Vector3 size, System.Action<DropItem> kind)
    {
        GameObject go = Obj(name);
        go.tag = "Drop";
        go.layer = ItemLayer;
        go.AddComponent<NetworkIdentity>();
        go.AddComponent<Rigidbody>().mass = 3f;
        // The callback runs on the DropItem right after it is added, before the box child exists.
        kind(go.AddComponent<DropItem>());
        GameObject box = Blank(name + " Box", go.transform, Vector3.zero, size);
        // The box goes on the item layer too, as the pickup cast sees only layer 11.
        box.layer = ItemLayer;
        // That child's box is the one collider NetworkIDSync gets.
        go.AddComponent<NetworkIDSync>().ColThatNeedsUID = new Collider[] { box.GetComponent<BoxCollider>() };
        return Engine.MakePrefab(go);
    }

    /// <summary>The seed a dying player drops, and the tree it grows into.</summary>
    static GameObject TreeSeedPrefab()
    {
        // A 5 cm seed, 0.1 kg, on the item layer.
        GameObject seed = Blank("Tree Seed", null, Vector3.zero, new Vector3(0.05f, 0.05f, 0.05f));
        seed.layer = ItemLayer;
        seed.AddComponent<NetworkIdentity>();
        seed.AddComponent<Rigidbody>().mass = 0.1f;
        Environment_TreeSeed grows = seed.AddComponent<Environment_TreeSeed>();
        // The return value is not kept. The seed object itself is what the tree and the caller
        // receive.
        Engine.MakePrefab(seed);
        GameObject tree = Obj("Tree");
        tree.AddComponent<NetworkIdentity>();
        Environment_Tree et = tree.AddComponent<Environment_Tree>();
        // The trunk is 4 m tall and centred at 2 m, so it spans 0 to 4 m; it is tagged "Tree", and
        // the leaves sit at 4.5 m.
        et.trunk = Blank("Tree Trunk", tree.transform, new Vector3(0f, 2f, 0f), new Vector3(0.4f, 4f, 0.4f));
        et.trunk.tag = "Tree";
        et.leaves = MakeShape("Tree Leaves", tree.transform, new Vector3(0f, 4.5f, 0f));
        // The seed and the tree point at each other: the tree at the seed, and the seed's
        // PossibleTrees at the tree prefab.
        et.seedPrefab = seed;
        grows.PossibleTrees = new[] { Engine.MakePrefab(tree) };
        return seed;
    }

    static GameObject TreeSeedBagPrefab()
    {
        // A 1 kg bag, 0.3 by 0.4 by 0.2 m, on the item layer.
        GameObject bag = Blank("Tree Seed Bag", null, Vector3.zero, new Vector3(0.3f, 0.4f, 0.2f));
        bag.layer = ItemLayer;
        bag.AddComponent<NetworkIdentity>();
        bag.AddComponent<Rigidbody>().mass = 1f;
        bag.AddComponent<Item_TreeSeedBag>();
        return Engine.MakePrefab(bag);
    }

    /// <summary>The effect prefabs the player's scripts create, kept minimal: each has what its
    /// script reads (one hole variant, one fragment light...).</summary>
    class Effects
    {
        /// <summary>
        /// The initializers run in field order on each new Effects, so every instance makes its own
        /// set of nine effects, from the bullet hole down to the biplane flash.
        /// </summary>
        public GameObject bulletHole = BulletHole("Bullet Hole", true);
        public GameObject bulletHoleNoSound = BulletHole("Bullet Hole No Sound", false);
        public GameObject impactChips = ImpactChipsPrefab();
        public GameObject blood = BloodHitPrefab();
        public GameObject metalHit = MetalHitPrefab();
        public GameObject shell = ShellPrefab();
        public GameObject grenadeFx = GrenadeFxPrefab();
        public GameObject explosion = ExplosionPrefab();
        public GameObject biplaneMuzzleFlash = BiplaneMuzzleFlashPrefab();
    }

    static GameObject BulletHole(string name, bool sound)
    {
        GameObject go = Obj(name);
        BulletHoles holes = go.AddComponent<BulletHoles>();
        // The two holes differ only in playSound. Each has one inactive variant.
        holes.playSound = sound;
        GameObject variant = MakeShape(name + " Variant", go.transform, Vector3.zero);
        variant.SetActive(false);
        holes.bulletHolesArray = new[] { variant };
        SetField(holes, "audioSource", go.AddComponent<AudioSource>());
        SetField(holes, "audioClip", new[] { MakeClip("Bullet Impact") });
        return Engine.MakePrefab(go);
    }

    static GameObject ImpactChipsPrefab()
    {
        GameObject go = Obj("Impact Chips");
        ImpactChips chips = go.AddComponent<ImpactChips>();
        // Two fragments that fly off and stick where they land (each shown half the time).
        chips.impactFragments = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            // Each fragment is a 2 cm cube with a rigidbody, its own source and clip, inactive
            // until used.
            GameObject frag = Blank("Impact Fragment " + (i + 1), go.transform, Vector3.zero, new Vector3(0.02f, 0.02f, 0.02f));
            frag.layer = IgnoreRaycastLayer; // out of the shots that make it
            frag.AddComponent<Rigidbody>();
            ImpactFragment f = frag.AddComponent<ImpactFragment>();
            SetField(f, "audioSource", frag.AddComponent<AudioSource>());
            SetField(f, "audioClip", new[] { MakeClip("Fragment Impact") });
            frag.SetActive(false);
            chips.impactFragments[i] = frag;
        }
        // The particles are a plain child object; the light is a 1.0 point light at the chips'
        // origin.
        chips.particles = Obj("Impact Particles", go.transform);
        chips.impactLight = MakeLight("Impact Light", go.transform, LightType.Point, 1f, Vector3.zero);
        return Engine.MakePrefab(go);
    }

    static GameObject BloodHitPrefab()
    {
        // Three prefabs built as a chain: the splat, the squirt that holds the splat, and the hit
        // that holds the squirt. Only the hit is returned; the others are reached through its
        // fields.
        GameObject splat = MakeShape("Blood Splat", null, Vector3.zero);
        splat.tag = "Blood";
        GameObject splatHole = MakeShape("Blood Splat Variant", splat.transform, Vector3.zero);
        splatHole.SetActive(false);
        splat.AddComponent<Player_bloodSplat>().bulletHoles = new[] { splatHole };
        Engine.MakePrefab(splat);

        GameObject squirt = MakeShape("Blood Squirt", null, Vector3.zero);
        squirt.tag = "Blood";
        squirt.layer = IgnoreRaycastLayer; // out of the shot that makes it
        squirt.AddComponent<Rigidbody>();
        squirt.AddComponent<SphereCollider>().radius = 0.02f;
        Player_bloodSquirt drop = squirt.AddComponent<Player_bloodSquirt>();
        // The squirt's mask sees only the world.
        drop.mask = World;
        SetField(drop, "bloodSplatPrefab", splat);
        Engine.MakePrefab(squirt);

        GameObject hit = MakeShape("Blood Hit", null, Vector3.zero);
        hit.tag = "Blood";
        hit.AddComponent<AudioSource>().clip = MakeClip("Blood Hit");
        GameObject hole = MakeShape("Blood Hit Variant", hit.transform, Vector3.zero);
        hole.SetActive(false);
        Player_bloodHitEffect effect = hit.AddComponent<Player_bloodHitEffect>();
        effect.bulletHoles = new[] { hole };
        SetField(effect, "bloodSquirtPrefab", squirt);
        return Engine.MakePrefab(hit);
    }

    static GameObject MetalHitPrefab()
    {
        GameObject go = Obj("Metal Hit");
        // A 1.0 point light at the effect's origin is its only part.
        go.AddComponent<MetalHitEffect>().light = MakeLight("Metal Hit Light", go.transform, LightType.Point, 1f, Vector3.zero);
        return Engine.MakePrefab(go);
    }

    static GameObject ShellPrefab()
    {
        // A 1 by 1 by 3 cm shell weighing 10 g.
        GameObject go = Blank("Shell", null, Vector3.zero, new Vector3(0.01f, 0.01f, 0.03f));
        go.layer = IgnoreRaycastLayer; // out of the shots that follow it
        go.AddComponent<Rigidbody>().mass = 0.01f;
        BulletShells shell = go.AddComponent<BulletShells>();
        SetField(shell, "audioSource", go.AddComponent<AudioSource>());
        SetField(shell, "audioClip", new[] { MakeClip("Shell Bounce") });
        return Engine.MakePrefab(go);
    }

    static GameObject GrenadeFxPrefab()
    {
        GameObject go = Obj("Grenade Explosion");
        Weapon_GrenadeFX boom = go.AddComponent<Weapon_GrenadeFX>();
        // The sphere's two targets are scaled 3 and 5, at 0.5 m and 1 m up. The fragment list is
        // an empty array, not null, and the audio source gets no clip here.
        boom.matExplotionSphere = new Material { name = "Explosion Sphere" };
        boom.matStartingColor = Color.white;
        boom.explotionSphere = MakeShape("Explosion Sphere", go.transform, Vector3.zero);
        boom.explotionSphereTarget1 = Obj("Explosion Sphere Target 1", go.transform, new Vector3(0f, 0.5f, 0f)).transform;
        boom.explotionSphereTarget1.localScale = new Vector3(3f, 3f, 3f);
        boom.explotionSphereTarget2 = Obj("Explosion Sphere Target 2", go.transform, new Vector3(0f, 1f, 0f)).transform;
        boom.explotionSphereTarget2.localScale = new Vector3(5f, 5f, 5f);
        boom.spriteFlash = MakeShape("Explosion Sprite Flash", go.transform, Vector3.zero);
        boom.lightFlash = MakeLight("Explosion Light", go.transform, LightType.Point, 4f, Vector3.zero);
        boom.impactFragments = new GameObject[0];
        boom.audioSource = go.AddComponent<AudioSource>();
        return Engine.MakePrefab(go);
    }

    static GameObject ExplosionPrefab()
    {
        GameObject go = Obj("Rocket Explosion");
        // A skinned mesh and three 10 cm debris pieces; each piece's rigidbody is stored on its
        // script, along with its own source and clip.
        go.AddComponent<ExplosionFXMidSized>().SMR = Add<SkinnedMeshRenderer>("Rocket Explosion Mesh", go.transform);
        for (int i = 0; i < 3; i++)
        {
            GameObject piece = Blank("Explosion Debris " + (i + 1), go.transform, Vector3.zero, new Vector3(0.1f, 0.1f, 0.1f));
            piece.layer = IgnoreRaycastLayer; // out of the blast's line of sight and of its push
            ExplosionDebris debris = piece.AddComponent<ExplosionDebris>();
            debris.rb = piece.AddComponent<Rigidbody>();
            SetField(debris, "audioSource", piece.AddComponent<AudioSource>());
            SetField(debris, "audioClip", new[] { MakeClip("Debris Impact") });
        }
        return Engine.MakePrefab(go);
    }

    static GameObject BiplaneMuzzleFlashPrefab()
    {
        // One inactive flash variant and a sprite, both at the prefab's origin.
        GameObject go = Obj("Biplane Muzzle Flash");
        Biplane_MuzzleFlash flash = go.AddComponent<Biplane_MuzzleFlash>();
        GameObject variant = MakeShape("Biplane Muzzle Flash Variant", go.transform, Vector3.zero);
        variant.SetActive(false);
        flash.muzzleFlashes = new[] { variant };
        flash.spriteFlash = MakeShape("Biplane Muzzle Sprite Flash", go.transform, Vector3.zero);
        return Engine.MakePrefab(go);
    }
}
