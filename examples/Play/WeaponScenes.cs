// What each level holds for the weapons: a wall for bullet holes in front of the spawn area the
// local player starts in (team 0 in the lobby, team 1 in Town CTF), and a server turret that fires
// into its backstop every two seconds. The other players to shoot at are the bots a player spawns
// (Player_SpawnBot) and the players of other clients.
using UnityEngine;
using UnityEngine.Networking;

public static partial class Scenes
{
    static partial void WeaponWorld(_LevelSettingsToPlayer ls, bool lobby)
    {
        Vector3 at = lobby ? Vector3.zero : new Vector3(-25f, 0f, 0f);
        Blank("Target Wall", null, at + new Vector3(0f, 1.5f, 16f), new Vector3(16f, 3f, 0.6f));

        // The turret fires along its forward into a block thicker than a bullet's exit ray.
        GameObject turret = Blank("Server Turret", null, at + new Vector3(-8f, 1f, -6f), new Vector3(0.5f, 0.5f, 0.5f));
        turret.transform.rotation = Quaternion.Euler(0f, -90f, 0f);
        turret.AddComponent<NetworkIdentity>();
        ServerTurret st = turret.AddComponent<ServerTurret>();
        st.bulletSpawnTrans = Obj("Server Turret Muzzle", turret.transform, new Vector3(0f, 0f, 0.4f)).transform;
        st.bulletPrefab = TurretBullet("Server Turret Bullet", turret.transform, false);
        st.bulletTracerPrefab = TurretBullet("Server Turret Tracer", turret.transform, true);
        Blank("Server Turret Backstop", null, at + new Vector3(-13f, 1f, -6f), new Vector3(3f, 3f, 3f));
    }

    /// <summary>The turret's bullet (or the host's tracer of it): a server bullet has no shooter.</summary>
    static GameObject TurretBullet(string name, Transform parent, bool tracer)
    {
        GameObject go = Obj(name, parent);
        Weapon_Bullet b = go.AddComponent<Weapon_Bullet>();
        b.isServerBullet = true;
        b.isClientTracerDummy = tracer;
        b.mask = ShotMask;
        b.bulletWizzAudio = MakeSound(name + " Whizz Audio", go.transform);
        b.bulletTracer = Obj(name + " Tracer", go.transform);
        SetField(b, "bulletTracerMesh", MakeShape(name + " Tracer Mesh", b.bulletTracer.transform, Vector3.zero));
        Transform exit = Obj(name + " Exit Hole Ray Point", go.transform, new Vector3(0f, 0f, 2f)).transform;
        exit.localRotation = Quaternion.Euler(0f, 180f, 0f);
        SetField(b, "ExitHoleRayCastTrans", exit);
        // The exit hole's effects, as the player's bullets have them.
        Weapon_Bullet playerBullet = PlayerPrefab().GetComponent<Player_Weapon_M4>().bulletPrefab.GetComponent<Weapon_Bullet>();
        foreach (string prefab in new[] { "BulletHolePrefab", "ImpactFragmentsPrefab", "bloodCharacterHitPrefab" })
            SetField(b, prefab, GetField(playerBullet, prefab));
        go.SetActive(false);
        return go;
    }
}
