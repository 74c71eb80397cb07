// What each level holds for the weapons: a second player to shoot at (the player of a second
// client, joined to the host when a CTF level starts), a wall for bullet holes, an AI bot that goes
// ragdoll when shot, and a server turret that fires into its backstop every two seconds. They stand
// in front of the spawn area the local player starts in (team 0 in the lobby, team 1 in Town CTF).
using UnityEngine;
using UnityEngine.Networking;

public static partial class Scenes
{
    static partial void WeaponWorld(_LevelSettingsToPlayer ls, bool lobby)
    {
        Vector3 at = lobby ? Vector3.zero : new Vector3(-25f, 0f, 0f);
        Blank("Target Wall", null, at + new Vector3(0f, 1.5f, 16f), new Vector3(16f, 3f, 0.6f));
        Obj("Second Client", null, at + new Vector3(3f, 1f, 8f)).AddComponent<SecondClient>();
        AIBot("AI Bot", at + new Vector3(-3f, 1f, 8f));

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
        go.SetActive(false);
        return go;
    }

    /// <summary>An AI bot: its body on a layer bullets pass, its bones the hitboxes that
    /// AI_Player_Death tags "AIHitboxes", each pointing at the bot.</summary>
    static GameObject AIBot(string name, Vector3 position)
    {
        GameObject bot = Obj(name, null, position);
        bot.layer = RemotePlayerLayer;
        bot.AddComponent<NetworkIdentity>();
        bot.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
        bot.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.6f, 0.5f);
        CapsuleCollider body = bot.AddComponent<CapsuleCollider>();
        body.radius = 0.3f; body.height = 1.8f;
        // It stands (the walk needs a player's movement scripts): its walker is off, as a dead bot's.
        bot.AddComponent<AI_Player_Movement>().enabled = false;
        AI_Player_Death death = bot.AddComponent<AI_Player_Death>();
        bot.AddComponent<Player_Ragdoll>();
        GameObject character = Obj(name + " Character", bot.transform, new Vector3(0f, -1f, 0f));
        character.AddComponent<Animator>();
        death.BonesParent = Obj(name + " Ragdoll", character.transform);
        foreach (var (bone, y, size) in new[] { ("Hips", 0.95f, 0.35f), ("Spine", 1.3f, 0.4f), ("Head", 1.65f, 0.25f) })
        {
            GameObject go = Blank(name + " " + bone, death.BonesParent.transform, new Vector3(0f, y, 0f), new Vector3(size, 0.3f, 0.25f));
            go.layer = HitboxLayer;
            go.AddComponent<Rigidbody>().isKinematic = true;
            Player_Hitboxes h = go.AddComponent<Player_Hitboxes>();
            h.playerID = bot;
        }
        return bot;
    }
}

/// <summary>Stands for a second client joining the host: when a CTF level starts on the server, it
/// adds the player of connection 1 and sends its name (Bob) and the place that client's player stands at, facing the spawn, as
/// that client's AddPlayer and Player_Network would.</summary>
public class SecondClient : MonoBehaviour
{
    void Start()
    {
        // It joins the capture-the-flag match, not the lobby.
        if (!NetworkServer.active || NetworkManager.singleton == null || !FindObjectOfType<_LevelSettingsToPlayer>().isCTF) return;
        GameObject player = (GameObject)Object.Instantiate(NetworkManager.singleton.playerPrefab, transform.position, Quaternion.Euler(0f, 180f, 0f));
        NetworkServer.AddPlayerForConnection(new NetworkConnection { connectionId = 1, address = "second client" }, player, 0);
        player.GetComponent<Player_ID>().playerCustomName = "Bob";
        Player_Network sync = player.GetComponent<Player_Network>();
        foreach (var (field, value) in new[] { ("syncPlayerLocalPosX", transform.position.x), ("syncPlayerLocalPosY", transform.position.y), ("syncPlayerLocalPosZ", transform.position.z), ("syncPlayerRotationY", 180f) })
            typeof(Player_Network).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(sync, value);
    }
}
