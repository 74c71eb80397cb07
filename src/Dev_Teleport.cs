/*
 * Developer tools for the local player, active only while the level is in dev mode. Holding mouse
 * buttons 3 or 4 flies the player backward or forward along the weapon holder's aim, and F1–F4 ask
 * the server to spawn a weapon set, a biplane, an ostrich or a supply crate. The spawn command
 * checks dev mode again on the server before creating and network-spawning the objects.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Dev_Teleport : NetworkBehaviour
{

    private Transform weaponHolderTrans;
    private Player_ScriptsRef pScripts;

    void Awake()
    {
        pScripts = GetComponent<Player_ScriptsRef>();
    }

    // Use this for initialization
    void Start ()
    {
        // Movement follows the weapon holder's forward direction, so the player flies wherever
        // they are aiming.
        weaponHolderTrans = GetComponent<PlayerMovement>().WeaponHolder.transform;
    }
	
	// Update is called once per frame
	void Update ()
    {
        // Only the owning client reads input, so other players' copies never move or send
        // commands.
        if (pScripts.levelSettingsToPlayerScript.isDevMode == false || isLocalPlayer == false)
            return;

        if ( Input.GetMouseButton(4) == true)
        {
            int teleportSpeed = 70;
            if (Input.GetButton("Crouch") == true)
            {
                teleportSpeed = 35;
            }
            // Run is checked after Crouch, so holding both gives 140.
            if (Input.GetButton("Run") == true)
            {
                teleportSpeed = 140;
            }
            transform.position += weaponHolderTrans.forward * teleportSpeed * Time.deltaTime;
            // Zeroing velocity each frame stops gravity and leftover momentum from building up
            // while the position is moved directly.
            GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0);
        }
        if (Input.GetMouseButton(3) == true)
        {
            // Backward flight starts slower at 10 units per second, but Crouch and Run set the
            // same 35 and 140 as forward flight.
            int teleportSpeed = 10;
            if (Input.GetButton("Crouch") == true)
            {
                teleportSpeed = 35;
            }
            if (Input.GetButton("Run") == true)
            {
                teleportSpeed = 140;
            }
            transform.position -= weaponHolderTrans.forward * teleportSpeed * Time.deltaTime;
            GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0);
        }

        if (Input.GetKeyDown(KeyCode.F1))
        {
            // Each key sends a string that must match one of the names compared in CmdSpawnItems
            // exactly; any other string spawns nothing.
            CmdSpawnItems("Weapons");
        }
        if (Input.GetKeyDown(KeyCode.F2))
        {
            CmdSpawnItems("Biplane");
        }
        if (Input.GetKeyDown(KeyCode.F3))
        {
            CmdSpawnItems("Ostrich");
        }
        if (Input.GetKeyDown(KeyCode.F4))
        {
            CmdSpawnItems("ParaCrate");
        }

    }

    [Command]
    private void CmdSpawnItems(string _items)
    {
        // The same check is repeated on the server, where the command runs.
        if (pScripts.levelSettingsToPlayerScript.isDevMode == false)
            return;

        // All five weapons spawn at the same point, one unit in front of the player.
        if (_items == "Weapons")
        {
            // Bazooka
            GameObject _bazooka = Instantiate(pScripts.playerPickupItemsScript.dropBazookaGM, transform.position + transform.forward * 1f, transform.rotation) as GameObject;
            NetworkServer.Spawn(_bazooka);

            // Grenade
            GameObject _grenade = Instantiate(pScripts.playerPickupItemsScript.dropGrenadeGM, transform.position + transform.forward * 1f, transform.rotation) as GameObject;
            NetworkServer.Spawn(_grenade);

            // AK
            GameObject _ak = Instantiate(pScripts.playerPickupItemsScript.dropAKGM, transform.position + transform.forward * 1f, transform.rotation) as GameObject;
            NetworkServer.Spawn(_ak);

            // M4
            GameObject _m4 = Instantiate(pScripts.playerPickupItemsScript.dropM4GM, transform.position + transform.forward * 1f, transform.rotation) as GameObject;
            NetworkServer.Spawn(_m4);

            // Sniper
            GameObject _sniper = Instantiate(pScripts.playerPickupItemsScript.dropSniperGM, transform.position + transform.forward * 1f, transform.rotation) as GameObject;
            NetworkServer.Spawn(_sniper);

        }
        // Biplane
        if (_items == "Biplane")
        {
            // The biplane appears 15 units above the player and already moving forward at 15 units
            // per second.
            GameObject _vehicle = (GameObject)Instantiate(pScripts.levelSettingsToPlayerScript.biplanePrefab, transform.position + transform.up * 15f , transform.rotation);
            _vehicle.GetComponent<Rigidbody>().velocity = transform.forward * 15f;
            // The player is moved to the pilot position and given the plane's velocity, so both
            // start moving together.
            transform.position = _vehicle.GetComponent<Biplane>().pilotPos.position;
            pScripts.rb.velocity = transform.forward * 15f;
            NetworkServer.Spawn(_vehicle);
        }
        // Ostrich
        if (_items == "Ostrich")
        {
            GameObject _vehicle = (GameObject)Instantiate(pScripts.levelSettingsToPlayerScript.OstrichPrefab, transform.position + transform.up * 1f, transform.rotation);
            // The player is placed at the ostrich's attach point, which sits on the ostrich
            // spawned one unit above.
            transform.position = _vehicle.GetComponent<Animal_Ostrich>().playterAttachTrans.position;
            NetworkServer.Spawn(_vehicle);
        }
        // ParaCrate
        if (_items == "ParaCrate")
        {
            // The crate spawns 10 units up and 5 ahead.
            GameObject _crate = (GameObject)Instantiate(pScripts.levelSettingsToPlayerScript.ParaCratePrefab, transform.position + transform.up * 10f + transform.forward * 5f, transform.rotation);
            NetworkServer.Spawn(_crate);
        }
    }

}
