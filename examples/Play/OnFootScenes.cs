// What the player on foot stands on and pushes against, in the lobby (x -40..-20, z -32..-18, away
// from the spawn areas and the pads): a wall with a ledge to jump off and grab, a low step, a box
// to push, a lift (PlatformMoveToCheckpoints) with its checkpoints, a platform that carries its
// riders (PlatformParentUser, MoveToCheckpointsArray), a networked platform (MovingPlatform_Network)
// and a breakable wall whose pieces a fast player smashes.
using UnityEngine;
using UnityEngine.Networking;

public static partial class Scenes
{
    static partial void OnFootWorld(_LevelSettingsToPlayer ls, bool lobby)
    {
        if (!lobby) return;

        // The wall: 2.35 m high, so that a jumping player's hands reach its top edge.
        Blank("Ledge Wall", null, new Vector3(-30f, 1.175f, -30f), new Vector3(8f, 2.35f, 1f));
        // The step: 0.2 m, between the step ray's two probes and under the round foot of the body.
        Blank("Low Step", null, new Vector3(-24f, 0.1f, -24f), new Vector3(4f, 0.2f, 4f));

        // The box H pushes: a rigidbody with a unique name (Player_Push finds it by its collider's name).
        GameObject box = Blank("Push Box", null, new Vector3(-36f, 0.8f, -20f), new Vector3(1f, 1.6f, 1f));
        box.AddComponent<NetworkIdentity>();
        Rigidbody boxRb = box.AddComponent<Rigidbody>();
        boxRb.mass = 20f;
        boxRb.drag = 2f;

        // The lift: the server moves it through its checkpoints at 7 m/s once a rider presses E. Its
        // trigger is out of the wall and step queries (Ignore Raycast); its floor is a child.
        GameObject lift = Obj("Lift", null, new Vector3(-36f, 0.1f, -28f));
        lift.layer = IgnoreRaycastLayer;
        Blank("Lift Floor", lift.transform, Vector3.zero, new Vector3(3f, 0.2f, 3f));
        lift.AddComponent<NetworkIdentity>();
        BoxCollider liftTrigger = lift.AddComponent<BoxCollider>();
        liftTrigger.isTrigger = true;
        liftTrigger.center = new Vector3(0f, 1f, 0f);
        liftTrigger.size = new Vector3(3f, 1.8f, 3f);
        PlatformMoveToCheckpoints pmtc = lift.AddComponent<PlatformMoveToCheckpoints>();
        pmtc.objectToMove = lift;
        pmtc.checkpointTransfrorms = new[] {
            Obj("Lift Checkpoint 1", null, new Vector3(-36f, 4.1f, -28f)).transform,
            Obj("Lift Checkpoint 2", null, new Vector3(-36f, 4.1f, -32f)).transform };

        // The platform that starts when a player steps on it and carries what stands on it.
        GameObject platform = Obj("Carrier Platform", null, new Vector3(-22f, 0.1f, -30f));
        MoveToCheckpointsArray route = platform.AddComponent<MoveToCheckpointsArray>();
        route.ObjectToLerp = platform;
        route.MoveToCheckpoints = new[] {
            Obj("Carrier Checkpoint 1", null, new Vector3(-22f, 0.1f, -24f)),
            Obj("Carrier Checkpoint 2", null, new Vector3(-22f, 0.1f, -30f)) };
        Blank("Carrier Platform Floor", platform.transform, Vector3.zero, new Vector3(3f, 0.2f, 3f));
        GameObject rider = Obj("Carrier Platform Rider Zone", platform.transform, new Vector3(0f, 1f, 0f));
        rider.layer = IgnoreRaycastLayer;
        BoxCollider zone = rider.AddComponent<BoxCollider>();
        zone.isTrigger = true;
        zone.size = new Vector3(3f, 1.8f, 3f);
        rider.AddComponent<PlatformParentUser>();

        // The networked platform: its owner would send its position (the script's sends have no caller).
        GameObject netPlatform = Blank("Network Platform", null, new Vector3(-28f, 0.1f, -20f), new Vector3(3f, 0.2f, 3f));
        netPlatform.AddComponent<NetworkIdentity>();
        netPlatform.AddComponent<MovingPlatform_Network>();

        // The breakable wall: kinematic pieces tagged "BBreakPiece" under the building, which holds
        // the shared effect and sound.
        GameObject building = Obj("Breakable Wall", null, new Vector3(-36f, 0f, -24f));
        building.AddComponent<NetworkIdentity>();
        Environment_BuildingBreakable bb = building.AddComponent<Environment_BuildingBreakable>();
        GameObject fx = Obj("Break Dust");
        fx.AddComponent<ParticleSystem>();
        bb.breakFX_Prefab = Engine.MakePrefab(fx);
        bb.audioSourceTrans = Obj("Breakable Wall Audio", building.transform).transform;
        bb.audioSource = bb.audioSourceTrans.gameObject.AddComponent<AudioSource>();
        bb.breakAndImpactSounds = new[] { MakeClip("Wall Break") };
        bb.BeforeBrokenModels = new[] { MakeShape("Breakable Wall Model", building.transform, Vector3.zero).GetComponent<MeshRenderer>() };
        bb.BrokenMeshRenderers = new[] { MakeShape("Breakable Wall Broken Model", building.transform, Vector3.zero).GetComponent<MeshRenderer>() };
        for (int i = 0; i < 4; i++)
        {
            GameObject piece = Blank("Breakable Wall Piece " + i, building.transform, new Vector3(-0.75f + 0.5f * i, 1f, 0f), new Vector3(0.5f, 2f, 0.3f));
            piece.tag = "BBreakPiece";
            piece.AddComponent<Rigidbody>().isKinematic = true;
            piece.AddComponent<Envi_BreakBuildingPiece>();
        }
    }
}
