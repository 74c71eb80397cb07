// The vehicles of the levels: the biplane prefab (its parts with their check boxes and damage
// scripts, seats, wheels, guns, lift points and sync scripts) that the level settings spawn at the
// two biplane spawn points of the Town CTF level and dev mode's F2 spawns anywhere; the ostrich
// prefab (dev mode's F3, and one in the Town CTF level); the go-kart and the pogo-stick item of the
// Town CTF level; and the spawner scene that carries a Scene_Spawner. All art is blank.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public static partial class Scenes
{
    /// <summary>The layers Biplane.assignMaskID moves a plane's colliders to (its masks pair them).</summary>
    public const int BiplaneLayer1 = 21, BiplaneLayer2 = 22;

    static GameObject biplanePrefab, ostrichPrefab;

    static partial void VehicleWorld(_LevelSettingsToPlayer ls, bool lobby)
    {
        ls.biplanePrefab = BiplanePrefab();
        ls.OstrichPrefab = OstrichPrefab();
        if (lobby) return;

        // Two runways at the far end of the field, facing the middle, each with a hangar behind.
        ls.isSpawningBiplanes = true;
        ls.spawnPointBiplane1 = Obj("Biplane Spawn Point 1", null, new Vector3(-60f, 0.9f, -70f)).transform;
        ls.spawnPointBiplane2 = Obj("Biplane Spawn Point 2", null, new Vector3(60f, 0.9f, -70f)).transform;
        Blank("Biplane Hangar 1", null, new Vector3(-60f, 2f, -86f), new Vector3(12f, 4f, 2f));
        Blank("Biplane Hangar 2", null, new Vector3(60f, 2f, -86f), new Vector3(12f, 4f, 2f));

        GoKart("Go Kart", new Vector3(-10f, 0.45f, -20f));
        GameObject ostrich = (GameObject)Object.Instantiate(OstrichPrefab(), new Vector3(10f, 1f, -20f), Quaternion.identity);
        ostrich.name = "Ostrich";

        GameObject pogo = Blank("Pogo Stick", null, new Vector3(0f, 0.6f, -20f), new Vector3(0.3f, 1.2f, 0.3f));
        pogo.AddComponent<NetworkIdentity>();
        pogo.AddComponent<Rigidbody>().mass = 3f;
        Item_PogoStick item = pogo.AddComponent<Item_PogoStick>();
        item.bounceTrans = Obj("Pogo Stick Bounce Point", pogo.transform, new Vector3(0f, -0.5f, 0f)).transform;
        item.bounceTrans.localRotation = Quaternion.Euler(90f, 0f, 0f);
        item.pogoAudioS = MakeSound("Pogo Stick Audio", pogo.transform);
    }

    /// <summary>A scene that carries a Scene_Spawner with two biplane spawn points (no level has one).</summary>
    public static void BiplaneSpawnerScene()
    {
        _LevelSettingsToPlayer ls = Level(true);
        GameObject go = Obj("Scene Spawner");
        go.AddComponent<NetworkIdentity>();
        Scene_Spawner spawner = go.AddComponent<Scene_Spawner>();
        spawner.biplanePrefab = ls.biplanePrefab;
        spawner.biplaneSpawnPoints = new[] {
            Obj("Spawner Point 1", null, new Vector3(-40f, 0.9f, -60f)).transform,
            Obj("Spawner Point 2", null, new Vector3(40f, 0.9f, -60f)).transform };
    }

    static GameObject BiplanePrefab()
    {
        if (biplanePrefab == null) Engine.Build(() => biplanePrefab = BuildBiplane());
        return biplanePrefab;
    }

    static GameObject OstrichPrefab()
    {
        if (ostrichPrefab == null) Engine.Build(() => ostrichPrefab = BuildOstrich());
        return ostrichPrefab;
    }

    /// <summary>The biplane, resting on its wheels with its origin 0.9 above the ground. The cockpit
    /// is the open gap between the nose (the fuselage part) and the tail, where a player stands on
    /// the ground: a seated player's feet are at the ground, and each seat's boarding cast starts
    /// 0.4 below those feet, so a player standing at the seat (or dropped there) is found.</summary>
    static GameObject BuildBiplane()
    {
        GameObject root = Obj("Biplane");
        Transform t = root.transform;
        root.AddComponent<NetworkIdentity>();
        Rigidbody rb = root.AddComponent<Rigidbody>();
        rb.mass = 560f;
        SyncTransCust2 sync = root.AddComponent<SyncTransCust2>();
        sync.isSyncingVel = true;
        Biplane b = root.AddComponent<Biplane>();

        // A part: a box with its damage flags, and its collision check box beside it (the same
        // parent, so that the check's local position follows the part's).
        GameObject Part(string name, Transform parent, Vector3 pos, Vector3 size, System.Action<Biplane_DamagePart> flag, out Transform check)
        {
            GameObject p = Blank("Biplane " + name, parent, pos, size);
            flag(p.AddComponent<Biplane_DamagePart>());
            check = Obj("Biplane " + name + " Check", parent, pos).transform;
            check.localScale = size;
            return p;
        }
        Transform c;
        b.Fuselage = Part("Fuselage", t, new Vector3(0f, 0.3f, 1.6f), new Vector3(1f, 1.2f, 1f), d => d.isPart_Fuselage = true, out c);
        b.Fuselage_CheckColTrans = c;
        b.FuselageBack = Part("Fuselage Back", t, new Vector3(0f, 0.4f, -2.8f), new Vector3(0.6f, 0.6f, 1.6f), d => d.isPart_FuselageBack = true, out c);
        b.FuselageBack_Broken = MakeShape("Biplane Fuselage Back Broken", t, new Vector3(0f, 0.4f, -3f));
        b.FuselageBack_Broken.SetActive(false);

        // The wings: bottom at the fuselage's floor, top above the seats; the inner sections (1)
        // next to the fuselage, the outer ones (2) beyond, the middle top wing over the fuselage.
        b.WingTopMid = Part("Wing Top Mid", t, new Vector3(0f, 2.2f, 0.5f), new Vector3(1f, 0.1f, 1.4f), d => d.isPart_WingTopMid = true, out c);
        b.WingTopMid_CheckColTrans = c;
        b.WingTopL1 = Part("Wing Top L1", t, new Vector3(-1.75f, 2.2f, 0.5f), new Vector3(2.5f, 0.1f, 1.4f), d => d.isPart_WingTopL1 = true, out c);
        b.WingTopL1_CheckColTrans = c;
        b.WingTopL2 = Part("Wing Top L2", t, new Vector3(-4f, 2.2f, 0.5f), new Vector3(2f, 0.1f, 1.4f), d => d.isPart_WingTopL2 = true, out c);
        b.WingTopL2_CheckColTrans = c;
        b.WingTopR1 = Part("Wing Top R1", t, new Vector3(1.75f, 2.2f, 0.5f), new Vector3(2.5f, 0.1f, 1.4f), d => d.isPart_WingTopR1 = true, out c);
        b.WingTopR1_CheckColTrans = c;
        b.WingTopR2 = Part("Wing Top R2", t, new Vector3(4f, 2.2f, 0.5f), new Vector3(2f, 0.1f, 1.4f), d => d.isPart_WingTopR2 = true, out c);
        b.WingTopR2_CheckColTrans = c;
        b.WingBottomL1 = Part("Wing Bottom L1", t, new Vector3(-1.75f, 0f, 0.5f), new Vector3(2.5f, 0.1f, 1.4f), d => d.isPart_WingBottomL1 = true, out c);
        b.WingBottomL1_CheckColTrans = c;
        b.WingBottomL2 = Part("Wing Bottom L2", t, new Vector3(-4f, 0f, 0.5f), new Vector3(2f, 0.1f, 1.4f), d => d.isPart_WingBottomL2 = true, out c);
        b.WingBottomL2_CheckColTrans = c;
        b.WingBottomR1 = Part("Wing Bottom R1", t, new Vector3(1.75f, 0f, 0.5f), new Vector3(2.5f, 0.1f, 1.4f), d => d.isPart_WingBottomR1 = true, out c);
        b.WingBottomR1_CheckColTrans = c;
        b.WingBottomR2 = Part("Wing Bottom R2", t, new Vector3(4f, 0f, 0.5f), new Vector3(2f, 0.1f, 1.4f), d => d.isPart_WingBottomR2 = true, out c);
        b.WingBottomR2_CheckColTrans = c;

        // Struts between the wings.
        GameObject Strut(string name, float x, float z, System.Action<Biplane_DamagePart> flag)
        {
            GameObject s = Blank("Biplane " + name, t, new Vector3(x, 1.1f, z), new Vector3(0.08f, 2.1f, 0.08f));
            flag(s.AddComponent<Biplane_DamagePart>());
            return s;
        }
        b.WingTopMidSupportBars = new[] { Strut("Strut Mid L", -0.45f, 0.5f, d => d.isPart_WingMidSupportBars = true), Strut("Strut Mid R", 0.45f, 0.5f, d => d.isPart_WingMidSupportBars = true) };
        b.WingLSupportBars = new[] { Strut("Strut L Front", -3.5f, 1f, d => d.isPart_WingLSupportBars = true), Strut("Strut L Back", -3.5f, 0f, d => d.isPart_WingLSupportBars = true) };
        b.WingRSupportBars = new[] { Strut("Strut R Front", 3.5f, 1f, d => d.isPart_WingRSupportBars = true), Strut("Strut R Back", 3.5f, 0f, d => d.isPart_WingRSupportBars = true) };

        // The ailerons turn on their pivots behind the outer bottom wings.
        b.rotatePivTrans_WingLBottom = Obj("Biplane Aileron Pivot L", t, new Vector3(-4f, 0f, -0.2f)).transform;
        b.rotatePivTrans_WingRBottom = Obj("Biplane Aileron Pivot R", t, new Vector3(4f, 0f, -0.2f)).transform;
        b.rotatePivTrans_WingLTottom = Obj("Biplane Aileron Pivot Top L", t, new Vector3(-4f, 2.2f, -0.2f)).transform;
        b.rotatePivTrans_WingRTottom = Obj("Biplane Aileron Pivot Top R", t, new Vector3(4f, 2.2f, -0.2f)).transform;
        b.WingFlapL = Part("Aileron L", b.rotatePivTrans_WingLBottom, new Vector3(0f, 0f, -0.2f), new Vector3(2f, 0.05f, 0.4f), d => d.isPart_WingBottomL2 = true, out c);
        b.WingFlapL_CheckColTrans = c;
        b.WingFlapR = Part("Aileron R", b.rotatePivTrans_WingRBottom, new Vector3(0f, 0f, -0.2f), new Vector3(2f, 0.05f, 0.4f), d => d.isPart_WingBottomR2 = true, out c);
        b.WingFlapR_CheckColTrans = c;

        // The tail: the elevators (their forward axis up, the way their force pitches the plane)
        // and the rudder, each on its pivot.
        b.rotatePivTrans_TailFlaps = Obj("Biplane Elevator Pivot", t, new Vector3(0f, 0.5f, -4f)).transform;
        b.TailFlapL = Part("Elevator L", b.rotatePivTrans_TailFlaps, new Vector3(-0.8f, 0f, -0.2f), new Vector3(1.4f, 0.05f, 0.5f), d => d.isPart_TailFlapL = true, out c);
        b.TailFlapL.transform.localRotation = c.localRotation = Quaternion.Euler(-90f, 0f, 0f);
        b.TailFlapL.GetComponent<BoxCollider>().size = c.localScale = new Vector3(1.4f, 0.5f, 0.05f);
        b.TailFlapL_CheckColTrans = c;
        b.TailFlapR = Part("Elevator R", b.rotatePivTrans_TailFlaps, new Vector3(0.8f, 0f, -0.2f), new Vector3(1.4f, 0.05f, 0.5f), d => d.isPart_TailFlapR = true, out c);
        b.TailFlapR.transform.localRotation = c.localRotation = Quaternion.Euler(-90f, 0f, 0f);
        b.TailFlapR.GetComponent<BoxCollider>().size = c.localScale = new Vector3(1.4f, 0.5f, 0.05f);
        b.TailFlapR_CheckColTrans = c;
        b.rotatePivTrans_Rudder = Obj("Biplane Rudder Pivot", t, new Vector3(0f, 0.8f, -4f)).transform;
        b.TailRudder = Part("Rudder", b.rotatePivTrans_Rudder, new Vector3(0f, 0.4f, -0.3f), new Vector3(0.05f, 0.8f, 0.6f), d => d.isPart_TailRudder = true, out c);
        b.TailRudder_CheckColTrans = c;

        // The propeller at the nose, level with the centre of mass.
        b.Propeller = Part("Propeller", t, new Vector3(0f, 0f, 2.2f), new Vector3(1.2f, 0.15f, 0.1f), d => d.isPart_Propeller = true, out c);
        b.Propeller_CheckColTrans = c;

        // The wheels (wheel colliders carry the plane; the meshes spin and drop off with their bars)
        // and the bars that carry them.
        WheelCollider Wheel(string name, Vector3 pos)
        {
            WheelCollider w = Add<WheelCollider>("Biplane Wheel Collider " + name, t, pos);
            w.radius = 0.5f;
            return w;
        }
        GameObject WheelMesh(string name, Vector3 pos)
        {
            GameObject w = MakeShape("Biplane Wheel " + name, t, pos);
            GameObject col = Obj("Biplane Wheel " + name + " Collider", w.transform);
            col.AddComponent<MeshCollider>().sharedMesh = new Mesh { name = "Wheel", bounds = new Bounds(Vector3.zero, new Vector3(0.2f, 1f, 1f)) };
            col.GetComponent<MeshCollider>().enabled = false;
            return w;
        }
        b.WheelColFL = Wheel("FL", new Vector3(-1f, -0.4f, 1.2f));
        b.WheelColFR = Wheel("FR", new Vector3(1f, -0.4f, 1.2f));
        b.WheelColBack = Wheel("Back", new Vector3(0f, -0.4f, -3.6f));
        b.WheelRenFL = WheelMesh("FL", new Vector3(-1f, -0.4f, 1.2f));
        b.WheelRenFR = WheelMesh("FR", new Vector3(1f, -0.4f, 1.2f));
        b.WheelRenBack = WheelMesh("Back", new Vector3(0f, -0.4f, -3.6f));
        b.WheelBarL = Part("Wheel Bar L", t, new Vector3(-0.75f, -0.25f, 1.2f), new Vector3(0.5f, 0.1f, 0.1f), d => d.isPart_WheelBarL = true, out c);
        b.WheelBarL_CheckColTrans = c;
        b.WheelBarR = Part("Wheel Bar R", t, new Vector3(0.75f, -0.25f, 1.2f), new Vector3(0.5f, 0.1f, 0.1f), d => d.isPart_WheelBarR = true, out c);
        b.WheelBarR_CheckColTrans = c;
        b.WheelBarBack = Part("Wheel Bar Back", t, new Vector3(0f, -0.1f, -3.6f), new Vector3(0.1f, 0.3f, 0.1f), d => d.isPart_WheelBarBack = true, out c);
        b.WheelBarBack_CheckColTrans = c;

        // Lift points under the wings (level with the centre of mass, so lift raises the plane).
        b.LiftTransBottomL1 = Obj("Biplane Lift Bottom L1", t, new Vector3(-1.75f, 0f, 0f)).transform;
        b.LiftTransBottomL2 = Obj("Biplane Lift Bottom L2", t, new Vector3(-4f, 0f, 0f)).transform;
        b.LiftTransBottomR1 = Obj("Biplane Lift Bottom R1", t, new Vector3(1.75f, 0f, 0f)).transform;
        b.LiftTransBottomR2 = Obj("Biplane Lift Bottom R2", t, new Vector3(4f, 0f, 0f)).transform;
        b.LiftTransTopL1 = Obj("Biplane Lift Top L1", t, new Vector3(-1.75f, 2.2f, 0f)).transform;
        b.LiftTransTopL2 = Obj("Biplane Lift Top L2", t, new Vector3(-4f, 2.2f, 0f)).transform;
        b.LiftTransTopR1 = Obj("Biplane Lift Top R1", t, new Vector3(1.75f, 2.2f, 0f)).transform;
        b.LiftTransTopR2 = Obj("Biplane Lift Top R2", t, new Vector3(4f, 2.2f, 0f)).transform;

        // The seats: the pilot behind, the co-pilot in front; the camera behind and above.
        b.pilotPos = Obj("Biplane Pilot Seat", t, new Vector3(0f, 0.1f, -0.8f)).transform;
        b.pilotEnterRaycastPos = Obj("Biplane Pilot Enter Point", t, new Vector3(0f, -1.3f, -0.8f)).transform;
        b.coPilotPos = Obj("Biplane Co-Pilot Seat", t, new Vector3(0f, 0.1f, 0.6f)).transform;
        b.coPilotEnterRaycastPos = Obj("Biplane Co-Pilot Enter Point", t, new Vector3(0f, -1.3f, 0.6f)).transform;
        b.camPos3P = Obj("Biplane Cam 3P", t, new Vector3(0f, 3f, -9f)).transform;
        b.camPosFP = Obj("Biplane Cam FP", t, new Vector3(0f, 1.7f, -0.7f)).transform;
        b.playerEnterMask = 1 << PlayerLayer | 1 << RemotePlayerLayer;
        // Each plane's checks see the world and the other pairing's layer, never its own parts.
        b.mask1 = World | 1 << BiplaneLayer2;
        b.mask2 = World | 1 << BiplaneLayer1;

        // The wing guns.
        b.bulletSpawnPosL = Obj("Biplane Gun L", t, new Vector3(-1.2f, 0.1f, 1.6f)).transform;
        b.bulletSpawnPosR = Obj("Biplane Gun R", t, new Vector3(1.2f, 0.1f, 1.6f)).transform;
        b.biplaneGunLeftAudioSource = MakeSound("Biplane Gun L Audio", b.bulletSpawnPosL);
        b.biplaneGunRightAudioSource = MakeSound("Biplane Gun R Audio", b.bulletSpawnPosR);
        b.audioClipShoot = MakeClip("Biplane Gun");
        b.biplaneAudioSource = MakeSound("Biplane Engine Audio", t);
        b.audioClipEngine = MakeClip("Biplane Engine");
        b.biplaneAudioTrans = Obj("Biplane Break Audio", t).transform;
        b.biplaneBreakAudioSource = b.biplaneAudioTrans.gameObject.AddComponent<AudioSource>();
        b.biplaneBreakAudioSource.clip = MakeClip("Biplane Break");

        // The wings carry whoever stands on them; the nose trigger is led ahead by the plane's speed.
        foreach (GameObject wing in new[] { b.WingBottomL1, b.WingBottomR1 })
        {
            GameObject ride = Obj(wing.name + " Rider Trigger", t, wing.transform.localPosition + new Vector3(0f, 0.6f, 0f));
            BoxCollider box = ride.AddComponent<BoxCollider>();
            box.size = new Vector3(2.5f, 1f, 1.4f);
            box.isTrigger = true;
            ride.AddComponent<Biplane_ParentPlayerToWing>().biplaneTransform = t;
        }
        GameObject smasher = Obj("Biplane Nose Smasher", t, b.Fuselage.transform.localPosition);
        BoxCollider smash = smasher.AddComponent<BoxCollider>();
        smash.size = new Vector3(1.2f, 1.4f, 1.2f);
        smash.isTrigger = true;
        smasher.AddComponent<Biplane_WallSmasherTrigger>();
        b.Fuselage_BreakableWallCheckColTrans = smasher.transform;

        // Every collider gets a name from the plane's netId: bullets report the part they hit by it.
        root.AddComponent<NetworkIDSync>().ColThatNeedsUID = root.GetComponentsInChildren<Collider>(true);
        return Engine.MakePrefab(root);
    }

    /// <summary>The ostrich (its origin 1 above the ground): a body standing on the ground, the ride
    /// trigger around it, the saddle, the camera point and the jump ray (ahead of the body, which it would start in).</summary>
    static GameObject BuildOstrich()
    {
        GameObject root = Obj("Ostrich");
        root.tag = "Animal";
        Transform t = root.transform;
        root.AddComponent<NetworkIdentity>();
        Rigidbody rb = root.AddComponent<Rigidbody>();
        rb.mass = 1000f;
        rb.constraints = RigidbodyConstraints.FreezeRotation;
        // The body stands on thin legs, below the rider's feet (a rider's kinematic hitboxes would push it).
        BoxCollider body = root.AddComponent<BoxCollider>();
        body.center = new Vector3(0f, -0.7f, 0f);
        body.size = new Vector3(0.8f, 0.6f, 1.4f);
        SphereCollider trigger = root.AddComponent<SphereCollider>();
        trigger.radius = 1.5f;
        trigger.isTrigger = true;
        root.AddComponent<SyncTransCust2>().isSyncingVel = true;
        Animal_Ostrich o = root.AddComponent<Animal_Ostrich>();
        o.rb = rb;
        o.enterTriggerCol = trigger;
        GameObject model = MakeShape("Ostrich Model", t, Vector3.zero);
        o.anim = model.AddComponent<Animator>();
        GameObject hitbox = Blank("Ostrich Hitbox", t, new Vector3(0f, 0.5f, 0.4f), new Vector3(0.4f, 0.8f, 0.4f));
        hitbox.tag = "Animal";
        hitbox.GetComponent<BoxCollider>().isTrigger = true;
        o.hitBoxColliders = new Collider[] { hitbox.GetComponent<BoxCollider>() };
        o.colArray = new Rigidbody[0];
        o.playterAttachTrans = Obj("Ostrich Saddle", t, new Vector3(0f, 0.7f, -0.2f)).transform;
        o.camTransPiv = Obj("Ostrich Cam Pivot", t, new Vector3(0f, 2f, 0f)).transform;
        o.camTrans = Obj("Ostrich Cam", o.camTransPiv, new Vector3(0f, 1f, -4f)).transform;
        o.rayCastForGroundedJumpTrans = Obj("Ostrich Jump Ray Point", t, new Vector3(0f, -0.9f, 0.8f)).transform;
        o.jumpMask = World;
        // Its colliders are on the root, which the name already covers.
        root.AddComponent<NetworkIDSync>().ColThatNeedsUID = new Collider[0];
        return Engine.MakePrefab(root);
    }

    /// <summary>The go-kart: its body (held off the ground by its four wheel colliders), the wheels
    /// with their meshes, the driver's seat, and its network transform.</summary>
    static void GoKart(string name, Vector3 position)
    {
        GameObject root = Obj(name, null, position);
        Transform t = root.transform;
        root.AddComponent<NetworkIdentity>();
        Rigidbody rb = root.AddComponent<Rigidbody>();
        rb.mass = 150f;
        root.AddComponent<BoxCollider>().size = new Vector3(1.2f, 0.4f, 2f);
        root.AddComponent<MeshFilter>();
        root.AddComponent<MeshRenderer>();
        Vehicle_GoCart v = root.AddComponent<Vehicle_GoCart>();
        v.rb = rb;
        WheelCollider Wheel(string n, Vector3 p, out GameObject mesh)
        {
            WheelCollider w = Add<WheelCollider>("Go Kart Wheel Collider " + n, t, p);
            w.radius = 0.25f;
            mesh = MakeShape("Go Kart Wheel " + n, t, p);
            return w;
        }
        v.wColFL = Wheel("FL", new Vector3(-0.6f, -0.2f, 0.8f), out v.wRenFL);
        v.wColFR = Wheel("FR", new Vector3(0.6f, -0.2f, 0.8f), out v.wRenFR);
        v.wColBL = Wheel("BL", new Vector3(-0.6f, -0.2f, -0.8f), out v.wRenBL);
        v.wColBR = Wheel("BR", new Vector3(0.6f, -0.2f, -0.8f), out v.wRenBR);
        v.driverAttachTrans = Obj("Go Kart Seat", t, new Vector3(0f, 0.6f, -0.2f)).transform;
        root.AddComponent<NetworkTranform_Custom>();
        root.AddComponent<NetworkIDSync>().ColThatNeedsUID = new Collider[0];
    }
}
