// The world of the Town CTF level and its AI: a breakable house and a shed (pieces tagged
// "BBreakPiece"), trees whose trunks grow, a tree seed, the drifting clouds, the moving cloud field
// (ls.cloudPrefab, made by the level settings' Start), the dust around the camera, a tornado heading
// for the shed, the "Breakable tower", a barrel that sounds and dusts where it lands, a cat, a
// co-op enemy and a gunner. The enemy and the gunner wait in far corners, out of the spawn areas' reach.
using UnityEngine;
using UnityEngine.Networking;

public static partial class Scenes
{
    static GameObject treePrefab, cloudSystemPrefab, dustMotePrefab, breakDustPrefab, gunnerTracerPrefab;

    static partial void NatureWorld(_LevelSettingsToPlayer ls, bool lobby)
    {
        if (lobby) return;
        NaturePrefabs();

        Building("House", new Vector3(-20f, 0f, 45f), 3, true);
        Building("Shed", new Vector3(60f, 0f, 40f), 1, false);

        Tree("Oak", new Vector3(-40f, 0f, 60f));
        Tree("Birch", new Vector3(-46f, 0f, 70f));
        Tree("Pine", new Vector3(-34f, 0f, 76f));
        GameObject seed = Blank("Level Tree Seed", null, new Vector3(-40f, 0.05f, 50f), new Vector3(0.1f, 0.1f, 0.1f));
        seed.AddComponent<NetworkIdentity>();
        seed.AddComponent<Rigidbody>().mass = 0.1f;
        seed.AddComponent<Environment_TreeSeed>().PossibleTrees = new[] { treePrefab };

        // The old clouds, along their drift: one far out, one overhead, one about to leave.
        foreach (float x in new[] { 400f, 0f, -480f })
        {
            GameObject cloud = MakeShape("Cloud " + x, null, new Vector3(x, 150f, 80f));
            cloud.AddComponent<NetworkIdentity>();
            cloud.AddComponent<Environment_Cloud>();
        }
        ls.isSpawningClounds = true;
        ls.cloudPrefab = cloudSystemPrefab;
        Obj("Envi_RelMotionParticlesPrefab").AddComponent<Envi_RelMotionParticles>().particlePrefab = dustMotePrefab;

        // It moves along its forward (+z) through the shed; the hay bale in its way is flung.
        GameObject tornado = Obj("Tornado", null, new Vector3(60f, 10f, 22f));
        BoxCollider funnel = tornado.AddComponent<BoxCollider>();
        funnel.size = new Vector3(4f, 20f, 4f);
        funnel.isTrigger = true;
        tornado.AddComponent<Envi_Tornado>();
        Blank("Hay Bale", null, new Vector3(60f, 0.5f, 30f), Vector3.one).AddComponent<Rigidbody>().mass = 30f;

        Tower(new Vector3(20f, 0f, 50f));

        // Dropped at the start: it lands with a thud and dust.
        GameObject barrel = Blank("Barrel", null, new Vector3(-10f, 3f, 40f), new Vector3(0.6f, 1f, 0.6f));
        barrel.AddComponent<Rigidbody>().mass = 20f;
        barrel.AddComponent<AudioOnImpactGenaric>().AC = new[] { MakeClip("Barrel Thud 1"), MakeClip("Barrel Thud 2") };

        GameObject cat = Blank("Cat", null, new Vector3(-25f, 0.15f, 7f), new Vector3(0.25f, 0.3f, 0.6f));
        cat.tag = "Animal";
        cat.AddComponent<NetworkIdentity>();
        AiBody(cat, 4f);
        cat.AddComponent<Animal_Cat>().PlayersInScene = new PlayerMovement[0];

        GameObject enemy = Blank("Coop Enemy", null, new Vector3(-88f, 1f, 88f), new Vector3(0.6f, 2f, 0.6f));
        enemy.tag = "CoopEnemy";
        enemy.AddComponent<NetworkIdentity>();
        AiBody(enemy, 60f);
        enemy.AddComponent<AI_CoopEnemy>().PlayersInScene = new PlayerMovement[0];

        GameObject gunner = Blank("Gunner", null, new Vector3(85f, 1f, -85f), new Vector3(0.6f, 2f, 0.6f));
        gunner.AddComponent<NetworkIdentity>();
        AiBody(gunner, 60f);
        AI_Gunner g = gunner.AddComponent<AI_Gunner>();
        g.gun = MakeShape("Gunner Gun", gunner.transform, new Vector3(0.3f, 0.4f, 0.4f));
        g.muzzleFlashTrans = Obj("Gunner Muzzle", g.gun.transform, new Vector3(0f, 0f, 0.6f)).transform;
        g.shellEjectSpawnTrans = Obj("Gunner Shell Eject", g.gun.transform, new Vector3(0.1f, 0f, 0.1f)).transform;
        g.m4BulletClientTracerPrefab = gunnerTracerPrefab;
    }

    /// <summary>The body an animal or AI walks with; its drag stands in for the ground's friction.</summary>
    static void AiBody(GameObject go, float mass)
    {
        Rigidbody rb = go.AddComponent<Rigidbody>();
        rb.mass = mass;
        rb.drag = 3f;
    }

    /// <summary>The templates the world copies, built once per engine reset.</summary>
    static void NaturePrefabs()
    {
        if (treePrefab != null) return;
        Engine.Build(() =>
        {
            treePrefab = Engine.MakePrefab(Tree("Tree", Vector3.zero));

            GameObject mover = Obj("Cloud System");
            mover.AddComponent<NetworkIdentity>();
            Environment_CloudSystem2 clouds = mover.AddComponent<Environment_CloudSystem2>();
            clouds.clouds_Prefab = new GameObject[2];
            for (int i = 0; i < 2; i++)
            {
                GameObject puff = MakeShape("Cloud Puff " + i, null, Vector3.zero);
                puff.transform.localScale = new Vector3(20f + 10f * i, 6f, 14f);
                puff.AddComponent<Environment_Cloud2>();
                clouds.clouds_Prefab[i] = Engine.MakePrefab(puff);
            }
            clouds.cloudLightRays = new[] { Engine.MakePrefab(MakeShape("Cloud Light Rays", null, Vector3.zero)) };
            cloudSystemPrefab = Engine.MakePrefab(mover);

            GameObject mote = MakeShape("Dust Mote", null, Vector3.zero);
            mote.tag = "RelMoParticle";
            mote.AddComponent<Envi_RelMotionParticle>();
            dustMotePrefab = Engine.MakePrefab(mote);

            breakDustPrefab = Engine.MakePrefab(Add<ParticleSystem>("Break Dust").gameObject);

            // The gunner's shots are the M4's tracer dummies: they fly and stop at a surface, without damage.
            GameObject tracer = Obj("Gunner Tracer");
            Weapon_Bullet b = tracer.AddComponent<Weapon_Bullet>();
            b.isClientTracerDummy = true;
            b.isServerBullet = true;
            b.mask = World;
            b.bulletWizzAudio = MakeSound("Gunner Tracer Whizz", tracer.transform);
            b.bulletTracer = Obj("Gunner Tracer Trail", tracer.transform);
            SetField(b, "bulletTracerMesh", MakeShape("Gunner Tracer Mesh", b.bulletTracer.transform, Vector3.zero));
            SetField(b, "ExitHoleRayCastTrans", Obj("Gunner Tracer Exit Point", tracer.transform).transform);
            tracer.SetActive(false);
            gunnerTracerPrefab = Engine.MakePrefab(tracer);
        });
    }

    /// <summary>A breakable building: walls of pieces (each a kinematic body, its box renamed from the
    /// building's netId), the front one with a hinged door, and a roof; the intact and broken models.</summary>
    static void Building(string name, Vector3 position, int piecesPerWall, bool door)
    {
        GameObject go = Obj(name, null, position);
        go.AddComponent<NetworkIdentity>();
        Environment_BuildingBreakable building = go.AddComponent<Environment_BuildingBreakable>();
        building.breakFX_Prefab = breakDustPrefab;
        building.audioSource = MakeSound(name + " Break Sound", go.transform);
        building.audioSourceTrans = building.audioSource.transform;
        building.breakAndImpactSounds = new[] { MakeClip("Wood Break 1"), MakeClip("Wood Break 2"), MakeClip("Brick Break") };
        building.BeforeBrokenModels = new[] { MakeShape(name + " Model", go.transform, Vector3.zero).GetComponent<MeshRenderer>() };
        building.BrokenMeshRenderers = new[] { MakeShape(name + " Broken Model", go.transform, Vector3.zero).GetComponent<MeshRenderer>() };

        float width = 2f * piecesPerWall, half = width / 2f;
        for (int side = 0; side < 4; side++)
        {
            Quaternion turn = Quaternion.Euler(0f, 90f * side, 0f);
            for (int i = 0; i < piecesPerWall; i++)
            {
                bool isDoor = door && side == 0 && i == piecesPerWall / 2;
                Vector3 at = turn * new Vector3(-half + 1f + 2f * i, 1.5f, -half);
                GameObject piece = Piece(name + (isDoor ? " Door" : " Wall"), go.transform, at, turn * new Vector3(2f, 3f, 0.2f));
                if (isDoor)
                {
                    piece.AddComponent<HingeJoint>();
                    piece.GetComponent<Envi_BreakBuildingPiece>().isDoor = true;
                }
            }
        }
        Piece(name + " Roof", go.transform, new Vector3(0f, 3.1f, 0f), new Vector3(width, 0.2f, width));
    }

    static GameObject Piece(string name, Transform building, Vector3 position, Vector3 size)
    {
        GameObject piece = Blank(name, building, position, new Vector3(Mathf.Abs(size.x), size.y, Mathf.Abs(size.z)));
        piece.tag = "BBreakPiece";
        piece.AddComponent<Rigidbody>().isKinematic = true;
        piece.AddComponent<Envi_BreakBuildingPiece>();
        return piece;
    }

    /// <summary>A tree: a kinematic body, its trunk (a mesh collider, grown by Environment_TreeGrow)
    /// and its leaves, both tagged "Tree".</summary>
    static GameObject Tree(string name, Vector3 position)
    {
        GameObject go = Obj(name, null, position);
        go.AddComponent<NetworkIdentity>();
        Rigidbody rb = go.AddComponent<Rigidbody>();
        rb.isKinematic = true;
        rb.mass = 200f;
        Environment_Tree tree = go.AddComponent<Environment_Tree>();
        tree.trunk = MakeShape(name + " Trunk", go.transform, new Vector3(0f, 1f, 0f));
        tree.trunk.tag = "Tree";
        tree.trunk.AddComponent<MeshCollider>();
        tree.leaves = Blank(name + " Leaves", go.transform, new Vector3(0f, 3f, 0f), new Vector3(3f, 2f, 3f));
        tree.leaves.tag = "Tree";
        Environment_TreeGrow grow = tree.trunk.AddComponent<Environment_TreeGrow>();
        grow.treeTrunk = tree.trunk;
        grow.treeLeaves = tree.leaves;
        grow.rb = rb;
        return go;
    }

    /// <summary>The "Breakable tower": four jointed walls and a top, each a kinematic body tagged
    /// "BreakableWall" (what the bullets report as tower damage).</summary>
    static void Tower(Vector3 position)
    {
        GameObject go = Obj("Breakable tower", null, position);
        go.AddComponent<NetworkIdentity>();
        go.AddComponent<Breakable_Tower>();
        for (int side = 0; side < 4; side++)
        {
            Quaternion turn = Quaternion.Euler(0f, 90f * side, 0f);
            Vector3 size = turn * new Vector3(3f, 8f, 0.3f);
            TowerWall("Tower Wall " + side, go.transform, turn * new Vector3(0f, 4f, -1.5f), new Vector3(Mathf.Abs(size.x), 8f, Mathf.Abs(size.z)));
        }
        TowerWall("Tower Top", go.transform, new Vector3(0f, 8.2f, 0f), new Vector3(3.4f, 0.4f, 3.4f));
    }

    static void TowerWall(string name, Transform tower, Vector3 position, Vector3 size)
    {
        GameObject wall = Blank(name, tower, position, size);
        wall.tag = "BreakableWall";
        wall.AddComponent<Rigidbody>().isKinematic = true;
        wall.AddComponent<FixedJoint>();
        wall.AddComponent<Breakable_Wall>();
    }
}
