/*
 * Handles a networked player's inventory: walking over dropped items to pick them up, dropping or
 * losing them again, carrying and scoring capture-the-flag flags, and counting coins, tree seeds
 * and grenades. The owning client sphere-casts under the player each frame and sends the hit
 * item's name to the server in CmdPickup. The server checks the item, changes the SyncVars,
 * destroys or spawns networked objects and uses ClientRpcs to equip models and play sounds on
 * every copy. Each SyncVar hook stores its new value and refreshes the visuals or HUD. EquipedItem
 * holds one weapon name at a time, and the drop, equip and pickup paths all test it.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// UNET sends this behaviour's SyncVar changes on channel 0, at most once every 0.1 seconds.
/// </summary>
[NetworkSettings(channel = 0, sendInterval = 0.1f)]
public class Player_PickupItems : NetworkBehaviour
{
    //dropped gameobjects
    public GameObject dropBazookaGM;
    public GameObject dropSniperGM;
    public GameObject dropM4GM;
    public GameObject dropAKGM;
    public GameObject dropGrenadeGM;
    public GameObject dropUsHelmetGM;
    public GameObject dropAviatorMaskGM;

    //attached gameobjects gameObj
    public GameObject usHelmetGM;
    /// <summary>
    /// Shown on the local player only in third person, and always on remote copies.
    /// </summary>
    public GameObject aviatorMaskGM;
    //pickup sounds
    public string aviatorMaskName = string.Empty;

    /// <summary>
    /// One source is shared by every pickup sound, so each play replaces the clip, volume and pitch
    /// set by the one before.
    /// </summary>
    public AudioSource pickupSoundAudioScource;
    public AudioClip PickupClipCoin;
    public AudioClip PickupClipM4;
    public AudioClip PickupClipAK;
    public AudioClip PickupClipGrenade;
    public AudioClip PickupClipHelmet;
    public AudioClip PickupClipAviator;
    public AudioClip PickupClipFlagPos;
    public AudioClip PickupClipFlagNeg;
    public AudioClip PickupClipParachute;
    public AudioClip PickupClipTreeSeeds;
    public AudioClip PickupClipPogoStick;

    //PickUp Bools
    [SyncVar(hook = "hasAviatorMaskSV")]
    public bool hasAviatorMask = false;
    /// <summary>
    /// Each hook is a method of this class that takes the new value. In UNET a hook must assign the
    /// field itself, so every hook below starts by storing its argument.
    /// </summary>
    [SyncVar(hook = "hasWeaponM4SV")]
    public bool hasWeaponM4 = false;
    [SyncVar(hook = "hasWeaponSniperSV")]
    public bool hasWeaponSniper = false;
    [SyncVar(hook = "hasWeaponBazookaSV")]
    public bool hasWeaponBazooka = false;
    [SyncVar(hook = "hasWeaponAK47SV")]
    public bool hasWeaponAK47 = false;
    [SyncVar(hook = "hasWeaponGrenadeSV")]
    public bool hasWeaponGrenade = false;
    [SyncVar(hook = "hasUsHelmetSV")]
    public bool hasUsHelmet = false;
    [SyncVar(hook = "hasTreeSeedBagSV")]
    public bool hasTreeSeedBag = false;

    /// <summary>
    /// A team 1 flag is carried only by a team 2 player, and a team 2 flag only by a team 1 player.
    /// Only CmdPickup, CmdDropFlag and the capture branches change these values.
    /// </summary>
    [SyncVar(hook = "hasFlagTeam1SV")]
    public bool hasFlagTeam1 = false;

    [SyncVar(hook = "hasFlagTeam2SV")]
    public bool hasFlagTeam2 = false;

    //flags
    public GameObject flagTeam1;
    /// <summary>
    /// Carried flag models on this player. RpcFlagEquip toggles them on every client, and the
    /// server toggles its own copy directly.
    /// </summary>
    public GameObject flagTeam2;

    [HideInInspector]
    public Player_Animation playerAnimScriptIKHandTargets;

    /// <summary>
    /// Starts at 1. The hook plays the coin sound only when the value rises, and it updates the
    /// coin HUD on the owning client.
    /// </summary>
    [SyncVar(hook = "OnNumOfMoneyCoinsChange")]
    public int numOfMoneyCoins = 1;
    [SyncVar(hook = "OnNumOfTreeSeedsChange")]
    public int numOfTreeSeeds = 1;

    //prefabs
    public GameObject MoneyCoinPrefab;
    public GameObject TreeSeedBagPrefab;
    public GameObject TreeSeedPrefab;

    Rigidbody rb;
    public bool isHeadless;
    public Text GrenadeText;
    public GameObject GrenadeHudSet;

    /// <summary>
    /// A local, unsynced throttle. While it is true BoxCastForPickups sends nothing, and an Invoke
    /// of isDelayingPickupRequestFalse clears it after 0.2 or 0.5 seconds.
    /// </summary>
    bool isDelayingPickupRequest = false;

    /// <summary>
    /// Synced and kept up to date by its hook. No method in this class reads it to decide anything.
    /// </summary>
    [SyncVar(hook = "OnisReadyToPickUpItem")]
    public bool isReadyToPickUpItem = true;

    /// <summary>
    /// Ranges from 0 to 3. The count decides how many of the three belt grenade models are active:
    /// n shows the first n of them, and any value outside 0–3 leaves the belt as it was.
    /// </summary>
    [SyncVar(hook = "numOfGrenadesSVC")]
    public int numOfGrenades = 3;

    /// <summary>
    /// Holds one of "None", "Bazooka", "Sniper", "M4" or "AK". These exact strings are compared all
    /// through the class, so a new weapon needs a branch in every comparison.
    /// </summary>
    [SyncVar(hook = "OnEquipedItemChanged")]
    public string EquipedItem = "None";
    _LevelSettingsToPlayer levelSettingsToPlayerScript;
    Player_Animation playerAnimScript;
    Player_ScriptsRef pScripts;

    /// <summary>
    /// Layers the pickup sphere cast can hit. It has to include the drop items and the open crates.
    /// </summary>
    public LayerMask boxCastForPickupsMask;

    /// <summary>
    /// Arm and hand colliders that stop colliding with a weapon knocked out of the hands, so the
    /// new drop does not hit its former holder.
    /// </summary>
    public Collider[] handsAndArmsCol;

    /// <summary>
    /// Cached in Awake because Start, the SyncVar hooks and the RPCs all reach the other player
    /// scripts through pScripts.
    /// </summary>
    void Awake()
    {
        pScripts = GetComponent<Player_ScriptsRef>();
    }

    void Start()
    {
        // levelSettingsToPlayerScript is looked up once per scene. Every HUD write in this class
        // assumes one exists.
        playerAnimScript = GetComponentInChildren<Player_Animation>();
        levelSettingsToPlayerScript = FindObjectOfType<_LevelSettingsToPlayer>();

        // The HUD texts belong to whoever is playing on this machine, so only the local player's
        // copy writes its starting coin and seed counts into them.
        if (isLocalPlayer)
        {
            levelSettingsToPlayerScript.CoinText.text = numOfMoneyCoins.ToString();
        }
        if (isLocalPlayer)
        {
            levelSettingsToPlayerScript.TreeSeedText.text = numOfTreeSeeds.ToString();
        }
        if (isLocalPlayer)
        {
            if (numOfTreeSeeds == 0)
            {
                levelSettingsToPlayerScript.TreeSeedHudSet.SetActive(false);
            }
            else
            {
                levelSettingsToPlayerScript.TreeSeedHudSet.SetActive(true);
            }
        }
        // Only the owning copy takes references to the grenade HUD. Remote copies keep whatever
        // the inspector assigned.
        if (isLocalPlayer)
        {
            GrenadeText = levelSettingsToPlayerScript.GrenadeText;
        }
        if (isLocalPlayer)
        {
            GrenadeHudSet = levelSettingsToPlayerScript.GrenadeHudSet;
        }
        rb = GetComponent<Rigidbody>();
        playerAnimScriptIKHandTargets = GetComponentInChildren<Player_Animation>();

        // Remote copies re-apply the synced weapon and headgear 1.5 seconds after they appear, so
        // players already in the game look right to someone who has just joined.
        if (!isLocalPlayer)
        {
            Invoke("SyncEquipedItemForNewPlayer", 1.5f);
        }
        // Same belt mapping as in numOfGrenadesSVC, run once with the starting count (3 by
        // default, so all three grenades show).
        if (numOfGrenades == 3)
        {
            pScripts.playerThrowGrenadeScript.BeltGrenade1.SetActive(true);
            pScripts.playerThrowGrenadeScript.BeltGrenade2.SetActive(true);
            pScripts.playerThrowGrenadeScript.BeltGrenade3.SetActive(true);
        }
        else if (numOfGrenades == 2)
        {
            pScripts.playerThrowGrenadeScript.BeltGrenade1.SetActive(true);
            pScripts.playerThrowGrenadeScript.BeltGrenade2.SetActive(true);
            pScripts.playerThrowGrenadeScript.BeltGrenade3.SetActive(false);
        }
        else if (numOfGrenades == 1)
        {
            pScripts.playerThrowGrenadeScript.BeltGrenade1.SetActive(true);
            pScripts.playerThrowGrenadeScript.BeltGrenade2.SetActive(false);
            pScripts.playerThrowGrenadeScript.BeltGrenade3.SetActive(false);
        }
        else if (numOfGrenades == 0)
        {
            pScripts.playerThrowGrenadeScript.BeltGrenade1.SetActive(false);
            pScripts.playerThrowGrenadeScript.BeltGrenade2.SetActive(false);
            pScripts.playerThrowGrenadeScript.BeltGrenade3.SetActive(false);
        }

        // Shows the seed count and hides the seed HUD group when the count is 0.
        if (isLocalPlayer)
        {
            pScripts.levelSettingsToPlayerScript.TreeSeedText.text = numOfTreeSeeds.ToString();
            if (numOfTreeSeeds == 0)
            {
                pScripts.levelSettingsToPlayerScript.TreeSeedHudSet.SetActive(false);
            }
            else
            {
                pScripts.levelSettingsToPlayerScript.TreeSeedHudSet.SetActive(true);
            }
        }

        if (isLocalPlayer)
        {
            pScripts.levelSettingsToPlayerScript.TreeSeedText.text = numOfTreeSeeds.ToString();
            if (numOfTreeSeeds == 0)
            {
                pScripts.levelSettingsToPlayerScript.TreeSeedHudSet.SetActive(false);
            }
            else
            {
                pScripts.levelSettingsToPlayerScript.TreeSeedHudSet.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Only the owner reads the drop key. BoxCastForPickups is called on every copy but returns at
    /// once unless this copy is the local player.
    /// </summary>
    void Update()
    {
        if (isLocalPlayer)
        {
            if (Input.GetButtonDown("DropItem"))
            {
                CallDropItems();
            }

        }

        BoxCastForPickups();
    }

    /// <summary>
    /// Hook for numOfGrenades, also called by hand on the server after a grenade pickup. It stores
    /// the count, shows the first n belt grenades, and on the owning client writes the count to the
    /// HUD. The grenade HUD group is hidden at 0 and shown otherwise, so 2 gives text "2", group
    /// shown, belt grenades 1 and 2 on.
    /// </summary>
    void numOfGrenadesSVC(int _numOfG)
    {
        numOfGrenades = _numOfG;

        if (numOfGrenades == 3)
        {
            pScripts.playerThrowGrenadeScript.BeltGrenade1.SetActive(true);
            pScripts.playerThrowGrenadeScript.BeltGrenade2.SetActive(true);
            pScripts.playerThrowGrenadeScript.BeltGrenade3.SetActive(true);
        }
        else if (numOfGrenades == 2)
        {
            pScripts.playerThrowGrenadeScript.BeltGrenade1.SetActive(true);
            pScripts.playerThrowGrenadeScript.BeltGrenade2.SetActive(true);
            pScripts.playerThrowGrenadeScript.BeltGrenade3.SetActive(false);
        }
        else if (numOfGrenades == 1)
        {
            pScripts.playerThrowGrenadeScript.BeltGrenade1.SetActive(true);
            pScripts.playerThrowGrenadeScript.BeltGrenade2.SetActive(false);
            pScripts.playerThrowGrenadeScript.BeltGrenade3.SetActive(false);
        }
        else if (numOfGrenades == 0)
        {
            pScripts.playerThrowGrenadeScript.BeltGrenade1.SetActive(false);
            pScripts.playerThrowGrenadeScript.BeltGrenade2.SetActive(false);
            pScripts.playerThrowGrenadeScript.BeltGrenade3.SetActive(false);
        }

        // The HUD is reached through pScripts.levelSettingsToPlayerScript, not the GrenadeText or
        // GrenadeHudSet fields cached in Start.
        if (isLocalPlayer)
        {
            pScripts.levelSettingsToPlayerScript.GrenadeText.text = numOfGrenades.ToString();
            if (numOfGrenades == 0)
            {
                pScripts.levelSettingsToPlayerScript.GrenadeHudSet.SetActive(false);
            }
            else
            {
                pScripts.levelSettingsToPlayerScript.GrenadeHudSet.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Runs on the owning client when the drop key is pressed. Only one weapon test can match,
    /// since EquipedItem holds a single name. The helmet, mask and flag tests are separate, so one
    /// press can drop the weapon, the headgear and a flag together.
    /// </summary>
    public void CallDropItems()
    {
        // The weapon is hidden on this client straight away. CmdDropItem then spawns the drop on
        // the server and clears the synced state.
        if (EquipedItem == "Sniper")
        {
            CmdDropItem("Sniper");
            pScripts.playerWeaponSniperScript.Equip(false);
        }
        if (EquipedItem == "Bazooka")
        {
            CmdDropItem("Bazooka");
            pScripts.playerBazookaScript.Equip(false);
        }
        if (EquipedItem == "M4")
        {
            CmdDropItem("M4");
            pScripts.playerWeaponM4Script.Equip(false);
        }
        if (EquipedItem == "AK")
        {
            CmdDropItem("AK");
            pScripts.playerWeaponAKScript.Equip(false);
        }
        // The helmet model is hidden locally before the command. The server hides its own copy and
        // RpcDropItem hides the rest.
        if (hasUsHelmet)
        {
            usHelmetGM.SetActive(false);
            CmdDropItem("usHelmet");
        }
        if (hasAviatorMask)
        {
            aviatorMaskGM.SetActive(false);
            CmdDropItem("AviatorMask");
        }
        // Flags go through CmdDropFlag, which spawns a loose flag where the carried one was.
        if (hasFlagTeam1)
        {
            CmdDropFlag(1);
        }
        if (hasFlagTeam2)
        {
            CmdDropFlag(2);
        }
    }

    /// <summary>
    /// Sent by the server during a weapon pickup and sent to every client, but only the owning
    /// client applies it. It writes the reserve ammo to the HUD and copies both numbers into the
    /// matching weapon script.
    /// </summary>
    [ClientRpc]
    void RpcSetAmountOfAmmo(string _weaponName, int _ammo, int _ammoInClip)
    {
        // Remote copies return here, so their weapon scripts keep whatever ammo they had.
        if (!isLocalPlayer)
            return;

        pScripts.levelSettingsToPlayerScript.ammoText.text = _ammo.ToString();
        pScripts.levelSettingsToPlayerScript.ammoText.text = _ammo.ToString();

        // The weapon name uses the same strings as EquipedItem.
        if (_weaponName == "Bazooka")
        {
            pScripts.playerBazookaScript.ammo = _ammo;
            pScripts.playerBazookaScript.ammoInClip = _ammoInClip;
        }
        if (_weaponName == "Sniper")
        {
            pScripts.playerWeaponSniperScript.ammo = _ammo;
            pScripts.playerWeaponSniperScript.ammoInClip = _ammoInClip;
        }
        if (_weaponName == "M4")
        {
            pScripts.playerWeaponM4Script.ammo = _ammo;
            pScripts.playerWeaponM4Script.ammoInClip = _ammoInClip;

        }
        if (_weaponName == "AK")
        {
            pScripts.playerWeaponAKScript.ammo = _ammo;
            pScripts.playerWeaponAKScript.ammoInClip = _ammoInClip;
        }
    }

    /// <summary>
    /// Runs on the server with the name the client sent. Each item flag is tested in turn: a weapon
    /// takes its ammo from the drop, becomes EquipedItem and is equipped on all clients. Grenades,
    /// headgear and coins raise counts or flags. Flags are taken or sent home by team, and touching
    /// your own base while carrying the enemy flag scores.
    /// </summary>
    [Command]
    void CmdPickup(string _nameOfDropItem)
    {
        // GameObject.Find returns the first active object with that name, so this only works if
        // every drop item in the scene has its own name. If the item has gone, for example picked
        // up by someone else first, the request is logged and ignored.
        if (GameObject.Find(_nameOfDropItem) == null)
        {
            DebugConsole.Log("Pickup DropItem Not Found On Server By Name - " + _nameOfDropItem);
            return;
        }

        // Assumes the named object has a DropItem component.
        DropItem _itemPickingUp = GameObject.Find(_nameOfDropItem).GetComponent<DropItem>();

        // The server checks readiness again, because the client's check may be out of date.
        if (!_itemPickingUp.isReadyToPickup)
        {
            return;
        }

        // The RPC goes out before the server's own weapon script is given the ammo. Both copies
        // end up with the drop's ammo and ammoInClip.
        if (_itemPickingUp.isBazooka)
        {
            RpcSetAmountOfAmmo("Bazooka", _itemPickingUp.ammo, _itemPickingUp.ammoInClip);
            pScripts.playerBazookaScript.ammo = _itemPickingUp.ammo;
            pScripts.playerBazookaScript.ammoInClip = _itemPickingUp.ammoInClip;
            hasWeaponBazooka = true;
            EquipedItem = "Bazooka";
            RpcEquipItem2("Bazooka");
            NetworkServer.Destroy(_itemPickingUp.gameObject);
        }
        if (_itemPickingUp.isSniper)
        {
            RpcSetAmountOfAmmo("Sniper", _itemPickingUp.ammo, _itemPickingUp.ammoInClip);
            pScripts.playerWeaponSniperScript.ammo = _itemPickingUp.ammo;
            pScripts.playerWeaponSniperScript.ammoInClip = _itemPickingUp.ammoInClip;
            hasWeaponSniper = true;
            EquipedItem = "Sniper";
            RpcEquipItem2("Sniper");
            NetworkServer.Destroy(_itemPickingUp.gameObject);
        }
        if (_itemPickingUp.isAK)
        {
            RpcSetAmountOfAmmo("AK", _itemPickingUp.ammo, _itemPickingUp.ammoInClip);
            pScripts.playerWeaponAKScript.ammo = _itemPickingUp.ammo;
            pScripts.playerWeaponAKScript.ammoInClip = _itemPickingUp.ammoInClip;
            hasWeaponAK47 = true;
            EquipedItem = "AK";
            RpcEquipItem2("AK");
            NetworkServer.Destroy(_itemPickingUp.gameObject);
        }
        if (_itemPickingUp.isM4)
        {
            RpcSetAmountOfAmmo("M4", _itemPickingUp.ammo, _itemPickingUp.ammoInClip);
            pScripts.playerWeaponM4Script.ammo = _itemPickingUp.ammo;
            pScripts.playerWeaponM4Script.ammoInClip = _itemPickingUp.ammoInClip;
            hasWeaponM4 = true;
            EquipedItem = "M4";
            RpcEquipItem2("M4");
            NetworkServer.Destroy(_itemPickingUp.gameObject);
        }
        // The server enforces the three-grenade cap itself. With 3 grenades the request does
        // nothing and the drop stays in the world.
        if (_itemPickingUp.isGrenade && numOfGrenades < 3)
        {
            numOfGrenades = numOfGrenades + 1;
            numOfGrenadesSVC(numOfGrenades);
            RpcEquipItem2("Grenade");
            NetworkServer.Destroy(_itemPickingUp.gameObject);
        }
        // The mask is taken only if the player has no mask. The client additionally refuses while
        // any headgear is worn.
        if (_itemPickingUp.isAviatorMask && !hasAviatorMask)
        {
            hasAviatorMask = true;
            // The server's copy shows the model only in third person. RpcEquipItem2 then does the
            // same on every client.
            if (pScripts.playerCamScript.isThirdPerson)
            {
                aviatorMaskGM.SetActive(true);
            }
            RpcEquipItem2("AviatorMask");
            NetworkServer.Destroy(_itemPickingUp.gameObject);
        }
        if (_itemPickingUp.isUSHelmet && !hasUsHelmet)
        {
            hasUsHelmet = true;
            if (pScripts.playerCamScript.isThirdPerson)
            {
                usHelmetGM.SetActive(true);
            }
            RpcEquipItem2("usHelmet");
            NetworkServer.Destroy(_itemPickingUp.gameObject);
        }
        // Coins add one each. The coin sound comes from the RPC and, on clients, also from the
        // numOfMoneyCoins hook when the value rises.
        if (_itemPickingUp.isCoin && _itemPickingUp.isReadyToPickup)
        {
            numOfMoneyCoins = numOfMoneyCoins + 1;
            RpcEquipItem2("Coin");
            NetworkServer.Destroy(_itemPickingUp.gameObject);
        }
        // A team 2 player picks up the team 1 flag: the carried model turns on, the synced flag is
        // set, and the loose flag is destroyed.
        if (_itemPickingUp.isFlagT1 && _itemPickingUp.isReadyToPickup)
        {
            if (pScripts.playerTeamScript.team1or2 == 2)
            {
                flagTeam1.SetActive(true);
                hasFlagTeam1 = true;
                RpcFlagEquip(true, 1);
                NetworkServer.Destroy(_itemPickingUp.gameObject);
            }
            // A team 1 player touching their own loose flag moves it back to the attach point on
            // the team 1 base instead.
            if (pScripts.playerTeamScript.team1or2 == 1)
            {
                _itemPickingUp.transform.position = levelSettingsToPlayerScript.flagBaseTeam1Script.flagAttachTrans.position;
            }
        }
        if (_itemPickingUp.isFlagT2 && _itemPickingUp.isReadyToPickup)
        {
            if (pScripts.playerTeamScript.team1or2 == 1)
            {
                flagTeam2.SetActive(true);
                hasFlagTeam2 = true;
                RpcFlagEquip(true, 2);
                NetworkServer.Destroy(_itemPickingUp.gameObject);
            }
            if (pScripts.playerTeamScript.team1or2 == 2)
            {
                _itemPickingUp.transform.position = levelSettingsToPlayerScript.flagBaseTeam2Script.flagAttachTrans.position;
            }
        }
        // Scoring: a team 1 player who reaches the team 1 base while carrying the team 2 flag. The
        // carried flag is cleared everywhere, team 2's flag respawns at its base, the score
        // changes and music plays.
        if (_itemPickingUp.isFlagBaseT1)
        {
            if (pScripts.playerTeamScript.team1or2 == 1)
            {
                if (hasFlagTeam2)
                {
                    hasFlagTeam2 = false;
                    flagTeam2.SetActive(false);
                    RpcFlagEquip(false, 2);
                    levelSettingsToPlayerScript.flagBaseTeam2Script.SpawnFlagAtBase();
                    levelSettingsToPlayerScript.CTFChangeScore(1, 1);
                    if (pScripts.playerTeamScript.team1or2 == 1)
                    {
                        levelSettingsToPlayerScript.musicPosAudioS.Play();
                    }
                    if (pScripts.playerTeamScript.team1or2 == 2)
                    {
                        levelSettingsToPlayerScript.musicNegAudioS.Play();
                    }
                    // Coins burst from 3 units above the scoring base. With 15 requested,
                    // SpitOutCoins spawns 16, because its loop runs from 0 to 15 inclusive.
                    SpitOutCoins(15, levelSettingsToPlayerScript.flagBaseTeam1Script.transform.position + new Vector3(0, 3, 0), 1.3f);
                }
            }
        }
        // The same capture for team 2, carrying the team 1 flag to the team 2 base.
        if (_itemPickingUp.isFlagBaseT2)
        {
            if (pScripts.playerTeamScript.team1or2 == 2)
            {
                if (hasFlagTeam1)
                {
                    hasFlagTeam1 = false;
                    flagTeam1.SetActive(false);
                    RpcFlagEquip(false, 1);
                    levelSettingsToPlayerScript.flagBaseTeam1Script.SpawnFlagAtBase();
                    levelSettingsToPlayerScript.CTFChangeScore(2, 1);
                    if (pScripts.playerTeamScript.team1or2 == 2)
                    {
                        levelSettingsToPlayerScript.musicPosAudioS.Play();
                    }
                    if (pScripts.playerTeamScript.team1or2 == 1)
                    {
                        levelSettingsToPlayerScript.musicNegAudioS.Play();
                    }
                    SpitOutCoins(15, levelSettingsToPlayerScript.flagBaseTeam2Script.transform.position + new Vector3(0, 3, 0), 1.3f);
                }
            }
        }
    }

    /// <summary>
    /// Runs on the owning client each frame unless the player is dead or the throttle is set. A
    /// sphere of radius 0.5 is cast 0.1 units downward from the movement script's ray transform,
    /// and each hit is either an open crate or a drop item sent to CmdPickup by name.
    /// </summary>
    public void BoxCastForPickups()
    {
        if (!isLocalPlayer)
        {
            return;
        }
        if (pScripts.playerHealthScript.isDead)
        {
            return;
        }
        if (isDelayingPickupRequest)
        {
            return;
        }

        RaycastHit[] hits;
        // A downward sweep of 0.5 radius and 0.1 length reaches items only right under or touching
        // the player.
        hits = Physics.SphereCastAll(pScripts.playerMovementScript.shouldUseTransformTranslateRayCastTrans.position, 0.5f, -transform.up, 0.1f, boxCastForPickupsMask);
        foreach (RaycastHit hit in hits)
        {
            // An open crate is sent to the server by the name of its ParaCrate parent, and pickups
            // then pause for 0.5 seconds.
            if (!isDelayingPickupRequest
     && hit.collider.CompareTag("CrateOpen"))
            {
                CmdOpenCrate(hit.collider.GetComponentInParent<ParaCrate>().gameObject.name);
                isDelayingPickupRequest = true;
                Invoke("isDelayingPickupRequestFalse", 0.5f);
            }

            // Only colliders on a rigidbody tagged "Drop" count as items, so level geometry on the
            // same layers is ignored.
            if (hit.collider.attachedRigidbody != null && hit.collider.attachedRigidbody.gameObject.CompareTag("Drop"))
            {//Player Is Trying To Pickup An Item And Not A Level Mesh Collider

                // The 0.2 second pause starts before the item is checked, so even a hit that leads
                // to no request still throttles later casts.
                isDelayingPickupRequest = true;
                Invoke("isDelayingPickupRequestFalse", 0.2f);

                DropItem _object = hit.collider.attachedRigidbody.gameObject.GetComponent<DropItem>();

                // While a weapon is held, touching a ready weapon or mask shows a hint about
                // dropping instead of picking up.
                if (EquipedItem != "None" && _object.isReadyToPickup)
                {
                    if (_object.isAK || _object.isM4 || _object.isBazooka || _object.isSniper || _object.isAviatorMask)
                    {
                        pScripts.levelSettingsToPlayerScript.ToolTip("Press X to drop items", 3, 1);
                    }
                }

                // Weapons are picked up only with empty hands, which keeps EquipedItem to one
                // weapon at a time.
                if (_object.isBazooka && _object.isReadyToPickup && EquipedItem == "None")
                {
                    CmdPickup(_object.name);
                }
                if (_object.isBazooka && _object.isReadyToPickup && EquipedItem == "None")
                {
                    CmdPickup(_object.name);
                }
                if (_object.isSniper && _object.isReadyToPickup && EquipedItem == "None")
                {
                    CmdPickup(_object.name);
                }
                if (_object.isAK && _object.isReadyToPickup && EquipedItem == "None")
                {
                    CmdPickup(_object.name);
                }
                if (_object.isM4 && _object.isReadyToPickup && EquipedItem == "None")
                {
                    CmdPickup(_object.name);
                }
                // The grenade hint is shown with every request, before the server has confirmed
                // the pickup.
                if (_object.isGrenade && _object.isReadyToPickup && numOfGrenades < 3)
                {
                    CmdPickup(_object.name);
                    pScripts.levelSettingsToPlayerScript.ToolTip("Press G to throw Grenades", 3, 1);
                }
                // Helmet and mask exclude each other: either one blocks picking up both.
                if (_object.isAviatorMask && _object.isReadyToPickup && !hasAviatorMask && !hasUsHelmet)
                {
                    CmdPickup(_object.name);
                }
                if (_object.isUSHelmet && _object.isReadyToPickup && !hasAviatorMask && !hasUsHelmet)
                {
                    CmdPickup(_object.name);
                }
                // Flags and coins are sent whenever they are ready. The server decides by team
                // what the touch means.
                if (_object.isCoin && _object.isReadyToPickup)
                {
                    CmdPickup(_object.name);
                }
                if (_object.isFlagT1 && _object.isReadyToPickup)
                {
                    CmdPickup(_object.name);
                }
                if (_object.isFlagT2 && _object.isReadyToPickup)
                {
                    CmdPickup(_object.name);
                }
                // A base counts only for its own team while that player carries the enemy flag.
                // This matches the capture branch in CmdPickup.
                if (_object.isFlagBaseT1)
                {
                    if (pScripts.playerTeamScript.team1or2 == 1)
                    {
                        if (hasFlagTeam2)
                        {
                            CmdPickup(_object.name);
                        }
                    }
                }
                if (_object.isFlagBaseT2)
                {
                    if (pScripts.playerTeamScript.team1or2 == 2)
                    {
                        if (hasFlagTeam1)
                        {
                            CmdPickup(_object.name);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called through Invoke by name from BoxCastForPickups, so renaming it breaks the throttle
    /// reset.
    /// </summary>
    void isDelayingPickupRequestFalse()
    {
        isDelayingPickupRequest = false;
    }

    /// <summary>
    /// Shows or hides the carried flag model for team 1 or 2 on every client. Team numbers other
    /// than 1 and 2 do nothing.
    /// </summary>
    [ClientRpc]
    public void RpcFlagEquip(bool _equip, int _team1or2)
    {
        if (_team1or2 == 1)
        {
            flagTeam1.SetActive(_equip);
        }

        if (_team1or2 == 2)
        {
            flagTeam2.SetActive(_equip);
        }
    }

    /// <summary>
    /// Runs on the server. It clears the carried flag on every copy and spawns the base's
    /// DropFlagPrefab at the carried flag's position with no rotation.
    /// </summary>
    [Command]
    public void CmdDropFlag(int _flagTeam1or2)
    {
        if (_flagTeam1or2 == 1)
        {
            hasFlagTeam1 = false;
            flagTeam1.SetActive(false);
            RpcFlagEquip(false, 1);
            // The carried flag's transform is read after it has been deactivated. SetActive does
            // not move it, so the drop appears where the flag was held.
            GameObject GM = (GameObject)Instantiate(levelSettingsToPlayerScript.flagBaseTeam1Script.DropFlagPrefab
                                    , flagTeam1.transform.position, Quaternion.Euler(Vector3.zero));
            NetworkServer.Spawn(GM);
        }
        if (_flagTeam1or2 == 2)
        {
            hasFlagTeam2 = false;
            flagTeam2.SetActive(false);
            RpcFlagEquip(false, 2);
            GameObject GM = (GameObject)Instantiate(levelSettingsToPlayerScript.flagBaseTeam2Script.DropFlagPrefab
                                    , flagTeam2.transform.position, Quaternion.Euler(Vector3.zero));
            NetworkServer.Spawn(GM);
        }
    }

    /// <summary>
    /// Runs on every client after a server-side pickup. It equips weapons, refreshes the grenade
    /// belt from the client's synced count, shows headgear in third person and plays the grenade or
    /// coin sound.
    /// </summary>
    [ClientRpc]
    void RpcEquipItem2(string _itemName)
    {
        // EquipItem equips one weapon without unequipping the others. That works because pickups
        // happen only when EquipedItem is "None".
        if (_itemName == "Bazooka")
        {
            EquipItem("Bazooka");
        }
        if (_itemName == "Sniper")
        {
            EquipItem("Sniper");
        }
        if (_itemName == "M4")
        {
            EquipItem("M4");
        }
        if (_itemName == "AK")
        {
            EquipItem("AK");
        }
        // The belt is drawn from numOfGrenades as this client currently sees it, so it can still
        // show the old count if the SyncVar arrives after the RPC.
        if (_itemName == "Grenade")
        {
            PlayPickupSound("Grenade");
            if (numOfGrenades == 3)
            {
                pScripts.playerThrowGrenadeScript.BeltGrenade1.SetActive(true);
                pScripts.playerThrowGrenadeScript.BeltGrenade2.SetActive(true);
                pScripts.playerThrowGrenadeScript.BeltGrenade3.SetActive(true);
            }
            else if (numOfGrenades == 2)
            {
                pScripts.playerThrowGrenadeScript.BeltGrenade1.SetActive(true);
                pScripts.playerThrowGrenadeScript.BeltGrenade2.SetActive(true);
                pScripts.playerThrowGrenadeScript.BeltGrenade3.SetActive(false);
            }
            else if (numOfGrenades == 1)
            {
                pScripts.playerThrowGrenadeScript.BeltGrenade1.SetActive(true);
                pScripts.playerThrowGrenadeScript.BeltGrenade2.SetActive(false);
                pScripts.playerThrowGrenadeScript.BeltGrenade3.SetActive(false);
            }
            else if (numOfGrenades == 0)
            {
                pScripts.playerThrowGrenadeScript.BeltGrenade1.SetActive(false);
                pScripts.playerThrowGrenadeScript.BeltGrenade2.SetActive(false);
                pScripts.playerThrowGrenadeScript.BeltGrenade3.SetActive(false);
            }
        }
        // Headgear is shown only in third person, the same rule the hooks use for the local
        // player. For remote copies it is the owning client's camera state on this machine that
        // decides.
        if (_itemName == "usHelmet" && pScripts.playerCamScript.isThirdPerson)
        {
            usHelmetGM.SetActive(true);
        }
        if (_itemName == "AviatorMask" && pScripts.playerCamScript.isThirdPerson)
        {
            aviatorMaskGM.SetActive(true);
        }
        if (_itemName == "Coin")
        {
            PlayPickupSound("Coin");
        }
    }

    /// <summary>
    /// Called on the owning client. The helmet shows at once and the server is then asked to set
    /// the synced flag.
    /// </summary>
    public void EquipHelmet()
    {
        usHelmetGM.SetActive(true);
        CmdSetHasUsHelmet(true);
    }

    /// <summary>
    /// Runs on the server when a character spawns. "M4" and "AK" set the synced weapon and equip it
    /// on all clients. Any name, including an unknown one, resets the grenades to exactly 1 and
    /// redraws the belt.
    /// </summary>
    [Command]
    public void CmdEquipItemsForNewlySpawnedCharacter(string _itemName)
    {
        if (_itemName == "M4")
        {
            hasWeaponM4 = true;
            EquipedItem = "M4";
            RpcEquipItem2("M4");
        }
        if (_itemName == "AK")
        {
            hasWeaponAK47 = true;
            EquipedItem = "AK";
            RpcEquipItem2("AK");
        }
        // Always 1, not added to what the player had.
        numOfGrenades = 1;

        RpcEquipItem2("Grenade");
    }

    /// <summary>
    /// Applies weapon visuals on the current copy only and does not change EquipedItem. "None"
    /// unequips all four weapons and sets the movement speed multiplier to 1.15. A weapon name
    /// equips just that weapon. Unknown names do nothing.
    /// </summary>
    public void EquipItem(string _itemName)
    {
        // The speed multiplier is set only here. Equipping a weapon leaves the multiplier to the
        // weapon scripts or keeps the last value.
        if (_itemName == "None")
        {
            pScripts.playerWeaponSniperScript.Equip(false);
            pScripts.playerWeaponM4Script.Equip(false);
            pScripts.playerWeaponAKScript.Equip(false);
            pScripts.playerBazookaScript.Equip(false);

            pScripts.playerMovementScript.moveSpeedMultiplyer = 1.15f;
        }
        if (_itemName == "Bazooka")
        {
            pScripts.playerBazookaScript.Equip(true);
        }
        if (_itemName == "Sniper")
        {
            pScripts.playerWeaponSniperScript.Equip(true);
        }
        if (_itemName == "M4")
        {
            pScripts.playerWeaponM4Script.Equip(true);
        }
        if (_itemName == "AK")
        {
            pScripts.playerWeaponAKScript.Equip(true);
        }
    }

    /// <summary>
    /// Invoked by name from Start on remote copies. It applies the synced weapon and runs the two
    /// headgear hooks with their current values, so a late joiner's view matches the synced state.
    /// </summary>
    void SyncEquipedItemForNewPlayer()
    {
        EquipItem(EquipedItem);
        hasUsHelmetSV(hasUsHelmet);
        hasAviatorMaskSV(hasAviatorMask);

    }

    /// <summary>
    /// Chooses a clip and a random volume and pitch for the item name, then plays the shared
    /// source. "Aviator" keeps the previous pitch, and a name with no branch plays the last clip
    /// with its last settings.
    /// </summary>
    public void PlayPickupSound(string itemName)
    {
        if (itemName == "M4")
        {
            pickupSoundAudioScource.clip = PickupClipM4;
            pickupSoundAudioScource.volume = (Random.Range(0.6f, 0.8f));
            pickupSoundAudioScource.pitch = (Random.Range(0.9f, 1.1f));
        }
        if (itemName == "AK")
        {
            pickupSoundAudioScource.clip = PickupClipAK;
            pickupSoundAudioScource.volume = (Random.Range(0.6f, 0.8f));
            pickupSoundAudioScource.pitch = (Random.Range(0.9f, 1.1f));
        }
        if (itemName == "Grenade")
        {
            pickupSoundAudioScource.clip = PickupClipGrenade;
            pickupSoundAudioScource.volume = (Random.Range(0.6f, 0.8f));
            pickupSoundAudioScource.pitch = (Random.Range(0.9f, 1.1f));
        }
        if (itemName == "Coin")
        {
            pickupSoundAudioScource.clip = PickupClipCoin;
            pickupSoundAudioScource.volume = (Random.Range(0.1f, 0.15f));
            pickupSoundAudioScource.pitch = (Random.Range(0.9f, 1.1f));
        }
        if (itemName == "Flag")
        {
            pickupSoundAudioScource.volume = (Random.Range(0.6f, 0.8f));
            pickupSoundAudioScource.pitch = (Random.Range(0.9f, 1.1f));
        }
        if (itemName == "Aviator")
        {
            pickupSoundAudioScource.clip = PickupClipAviator;
            pickupSoundAudioScource.volume = (Random.Range(0.6f, 0.8f));
        }
        if (itemName == "Helmet")
        {
            pickupSoundAudioScource.clip = PickupClipHelmet;
            pickupSoundAudioScource.volume = (Random.Range(0.6f, 0.8f));
            pickupSoundAudioScource.pitch = (Random.Range(0.9f, 1.1f));
        }
        if (itemName == "Parachute")
        {
            pickupSoundAudioScource.clip = PickupClipParachute;
            pickupSoundAudioScource.volume = (Random.Range(0.8f, 1.0f));
            pickupSoundAudioScource.pitch = (Random.Range(0.9f, 1.1f));
        }
        if (itemName == "TreeSeedBag")
        {
            pickupSoundAudioScource.clip = PickupClipTreeSeeds;
            pickupSoundAudioScource.volume = (Random.Range(0.8f, 1.0f));
            pickupSoundAudioScource.pitch = (Random.Range(0.9f, 1.1f));
        }
        if (itemName == "PogoStick")
        {
            pickupSoundAudioScource.clip = PickupClipPogoStick;
            pickupSoundAudioScource.volume = (Random.Range(0.8f, 1.0f));
            pickupSoundAudioScource.pitch = (Random.Range(0.9f, 1.1f));
        }

        // Play restarts the source, so a second pickup cuts off a sound that is still playing.
        pickupSoundAudioScource.Play();

    }

    /// <summary>
    /// Hook for EquipedItem. It only stores the name, and the equip visuals come from
    /// RpcEquipItem2, EquipItem and RpcDropItem.
    /// </summary>
    void OnEquipedItemChanged(string _equipedItem)
    {
        EquipedItem = _equipedItem;
    }

    void hasPogoStickSV(bool _bool)
    {

    }

    void hasTreeSeedBagSV(bool _bool)
    {
        hasTreeSeedBag = _bool;
    }

    void hasParachuteSV(bool _bool)
    {

    }

    /// <summary>
    /// Hook for the mask. The owning client shows the mask only in third person, to keep it out of
    /// its own first-person view, and remote copies always match the synced value.
    /// </summary>
    void hasAviatorMaskSV(bool _bool)
    {
        hasAviatorMask = _bool;
        // isLocalPlayer is true only on the owning machine, so each client decides by its own view
        // of this player.
        if (isLocalPlayer)
        {
            if (pScripts.playerCamScript.isThirdPerson)
            {
                aviatorMaskGM.SetActive(_bool);
            }
        }
        else
        {
            aviatorMaskGM.SetActive(_bool);
        }
    }

    void hasWeaponAK47SV(bool _bool)
    {
        hasWeaponAK47 = _bool;
    }
    void hasWeaponM4SV(bool _bool)
    {
        hasWeaponM4 = _bool;
    }
    void hasWeaponSniperSV(bool _bool)
    {
        hasWeaponSniper = _bool;
    }
    void hasWeaponBazookaSV(bool _bool)
    {
        hasWeaponBazooka = _bool;
    }
    void hasWeaponGrenadeSV(bool _bool)
    {
        hasWeaponGrenade = _bool;
    }
    /// <summary>
    /// Hook for the helmet, with the same visibility rule as the mask. The owning client in a
    /// first-person mode also asks the camera script to hide meshes again, since the helmet may
    /// have just been switched on.
    /// </summary>
    void hasUsHelmetSV(bool _bool)
    {
        hasUsHelmet = _bool;
        if (isLocalPlayer)
        {
            if (pScripts.playerCamScript.isThirdPerson)
            {
                usHelmetGM.SetActive(_bool);
            }
        }
        else
        {
            usHelmetGM.SetActive(_bool);
        }
        if (isLocalPlayer)
        {
            if (pScripts.playerCamScript.isFirstPerson || pScripts.playerCamScript.isFirstPerson2)
                pScripts.playerCamScript.HideMeshesForFP(true);
        }
    }
    void hasFlagTeam1SV(bool _bool)
    {
        hasFlagTeam1 = _bool;
    }
    void hasFlagTeam2SV(bool _bool)
    {
        hasFlagTeam2 = _bool;
    }
    /// <summary>
    /// Compares with the old value before storing the new one, which is what keeps the sound to
    /// increases only. For example 4 to 5 plays the coin sound, while 5 to 0 after a coin drop is
    /// silent. The owning client's HUD shows the new count.
    /// </summary>
    void OnNumOfMoneyCoinsChange(int _num)
    {
        if (_num > numOfMoneyCoins)
        {
            PlayPickupSound("Coin");
        }
        numOfMoneyCoins = _num;
        if (isLocalPlayer)
        {
            levelSettingsToPlayerScript.CoinText.text = numOfMoneyCoins.ToString();
        }
    }
    /// <summary>
    /// Same pattern for seeds: a rise plays the seed-bag sound, and the owning client's HUD group
    /// is hidden at 0 and shown otherwise.
    /// </summary>
    public void OnNumOfTreeSeedsChange(int _num)
    {
        if (_num > numOfTreeSeeds)
        {
            PlayPickupSound("TreeSeedBag");
        }
        numOfTreeSeeds = _num;

        if (isLocalPlayer)
        {
            pScripts.levelSettingsToPlayerScript.TreeSeedText.text = numOfTreeSeeds.ToString();
            if (numOfTreeSeeds == 0)
            {
                pScripts.levelSettingsToPlayerScript.TreeSeedHudSet.SetActive(false);
            }
            else
            {
                pScripts.levelSettingsToPlayerScript.TreeSeedHudSet.SetActive(true);
            }
        }
    }

    void OnisReadyToPickUpItem(bool _isReady)
    {
        isReadyToPickUpItem = _isReady;
    }
    /// <summary>
    /// Runs on the server. Every client is first told through RpcDropItem to hide the item. The
    /// server then spawns the matching drop prefab where the held model is, gives it the player's
    /// current velocity, stores the weapon's ammo in it, clears the synced flags and unequips its
    /// own copy.
    /// </summary>
    [Command]
    public void CmdDropItem(string _itemName)
    {
        // The RPC goes out before the drop is spawned, so remote copies stop showing the weapon
        // even if a branch below does not match.
        RpcDropItem(_itemName);

        if (_itemName == "Bazooka")
        {
            // The drop is placed at the held weapon's world position and rotation, so it seems to
            // fall straight from the hands.
            GameObject GM = (GameObject)Instantiate(
                dropBazookaGM,
                pScripts.playerBazookaScript.weaponGM.transform.position,
                pScripts.playerBazookaScript.weaponGM.transform.rotation);

            // Copying the player's velocity keeps the drop from being left behind a moving player.
            Rigidbody _clonesRb = GM.GetComponent<Rigidbody>();
            _clonesRb.velocity = rb.velocity;
            GM.GetComponent<DropItem>().ammo = pScripts.playerBazookaScript.ammo;
            GM.GetComponent<DropItem>().ammoInClip = pScripts.playerBazookaScript.ammoInClip;
            NetworkServer.Spawn(GM);
            // Setting EquipedItem to "None" lets the player pick up weapons again in
            // BoxCastForPickups.
            hasWeaponBazooka = false;
            EquipedItem = "None";
            EquipItem("None");
        }
        if (_itemName == "Sniper")
        {
            GameObject GM = (GameObject)Instantiate(
                dropSniperGM,
                pScripts.playerWeaponSniperScript.weaponGM.transform.position,
                pScripts.playerWeaponSniperScript.weaponGM.transform.rotation);

            Rigidbody _clonesRb = GM.GetComponent<Rigidbody>();
            _clonesRb.velocity = rb.velocity;
            GM.GetComponent<DropItem>().ammo = pScripts.playerWeaponSniperScript.ammo;
            GM.GetComponent<DropItem>().ammoInClip = pScripts.playerWeaponSniperScript.ammoInClip;
            NetworkServer.Spawn(GM);
            hasWeaponSniper = false;
            EquipedItem = "None";
            EquipItem("None");
        }
        if (_itemName == "M4")
        {
            GameObject GM = (GameObject)Instantiate(
                dropM4GM,
                pScripts.playerWeaponM4Script.weaponGM.transform.position,
                pScripts.playerWeaponM4Script.weaponGM.transform.rotation);

            Rigidbody _clonesRb = GM.GetComponent<Rigidbody>();
            _clonesRb.velocity = rb.velocity;
            GM.GetComponent<DropItem>().ammo = pScripts.playerWeaponM4Script.ammo;
            GM.GetComponent<DropItem>().ammoInClip = pScripts.playerWeaponM4Script.ammoInClip;
            NetworkServer.Spawn(GM);
            hasWeaponM4 = false;
            EquipedItem = "None";
            EquipItem("None");
        }
        if (_itemName == "AK")
        {
            GameObject GM = (GameObject)Instantiate(
                dropAKGM,
                pScripts.playerWeaponAKScript.weaponGM.transform.position,
                pScripts.playerWeaponAKScript.weaponGM.transform.rotation);

            Rigidbody _clonesRb = GM.GetComponent<Rigidbody>();
            _clonesRb.velocity = rb.velocity;
            GM.GetComponent<DropItem>().ammo = pScripts.playerWeaponAKScript.ammo;
            GM.GetComponent<DropItem>().ammoInClip = pScripts.playerWeaponAKScript.ammoInClip;
            NetworkServer.Spawn(GM);
            hasWeaponAK47 = false;
            EquipedItem = "None";
            EquipItem("None");
        }
        // Headgear carries no ammo, so only position, rotation and velocity are copied to the
        // drop.
        if (_itemName == "usHelmet")
        {
            GameObject GM = (GameObject)Instantiate(
                dropUsHelmetGM,
                usHelmetGM.transform.position,
                usHelmetGM.transform.rotation);

            Rigidbody _clonesRb = GM.GetComponent<Rigidbody>();
            _clonesRb.velocity = rb.velocity;
            NetworkServer.Spawn(GM);
            hasUsHelmet = false;
            usHelmetGM.SetActive(false);
        }
        if (_itemName == "AviatorMask")
        {
            GameObject GM = (GameObject)Instantiate(
                dropAviatorMaskGM,
                aviatorMaskGM.transform.position,
                aviatorMaskGM.transform.rotation);

            Rigidbody _clonesRb = GM.GetComponent<Rigidbody>();
            _clonesRb.velocity = rb.velocity;
            NetworkServer.Spawn(GM);
            hasAviatorMask = false;
            aviatorMaskGM.SetActive(false);
        }
    }
    /// <summary>
    /// Runs on every client. The local player skipped this weapon unequip because CallDropItems
    /// already did it, so only remote copies unequip all four weapons here. Helmet and mask are
    /// hidden everywhere.
    /// </summary>
    [ClientRpc]
    void RpcDropItem(string _itemName)
    {
        if (!isLocalPlayer)
        {
            pScripts.playerWeaponSniperScript.Equip(false);
            pScripts.playerWeaponM4Script.Equip(false);
            pScripts.playerWeaponAKScript.Equip(false);
            pScripts.playerBazookaScript.Equip(false);
        }

        if (_itemName == "usHelmet")
        {
            usHelmetGM.SetActive(false);
        }
        if (_itemName == "AviatorMask")
        {
            aviatorMaskGM.SetActive(false);
        }
    }

    /// <summary>
    /// Runs on the server for the shooter's object. It finds the target by GameObject name, knocks
    /// its weapon loose on the server and calls the target's own RPC so that every client unequips
    /// that player.
    /// </summary>
    [Command]
    public void CmdItemShotOutOfHands(string _shooteesName, Vector3 _vec3Force, Vector3 _vec3ForcePos)
    {
        // Assumes the named object exists and has this component.
        GameObject.Find(_shooteesName).GetComponent<Player_PickupItems>().ShotOutOfHands(_vec3Force, _vec3ForcePos);
        GameObject.Find(_shooteesName).GetComponent<Player_PickupItems>().RpcItemShotOutOfHands(_shooteesName);
    }

    /// <summary>
    /// Runs on every client. The owning client shows a tooltip, and all copies unequip with
    /// EquipItem("None").
    /// </summary>
    [ClientRpc]
    void RpcItemShotOutOfHands(string _shooteesName)
    {
        if (isLocalPlayer)
        {
            pScripts.levelSettingsToPlayerScript.ToolTip("Your weapon has been knocked or shot out of your hands!", 4, 1);
        }
        // EquipItem("None") also resets the movement speed multiplier to 1.15.
        EquipItem("None");
        GameObject.Find(_shooteesName).GetComponent<Player_PickupItems>().EquipItem("None");
    }

    /// <summary>
    /// Server-side counterpart of a drop, used when a weapon is knocked out of the hands. It spawns
    /// the held weapon's drop, makes it ignore the arm colliders, gives it the player's velocity
    /// and an impulse, copies the ammo and clears EquipedItem. It does not unequip the models,
    /// which RpcItemShotOutOfHands does on clients.
    /// </summary>
    public void ShotOutOfHands(Vector3 _vec3Force, Vector3 _vec3ForcePos)
    {
        if (EquipedItem == "Bazooka")
        {
            GameObject GM = (GameObject)Instantiate(
                dropBazookaGM,
                pScripts.playerBazookaScript.weaponGM.transform.position,
                pScripts.playerBazookaScript.weaponGM.transform.rotation);
            // Every pair of an arm or hand collider and a collider on the new drop is set to
            // ignore collisions, so the weapon can fly off without hitting the arms it left.
            foreach (var _handsCol in handsAndArmsCol)
            {
                foreach (var _weaponColliders in GM.GetComponentsInChildren<Collider>())
                {
                    Physics.IgnoreCollision(_handsCol, _weaponColliders, true);
                }
            }
            Rigidbody _clonesRb = GM.GetComponent<Rigidbody>();
            _clonesRb.velocity = rb.velocity;
            // The impulse is applied 1 unit in front of the weapon holder, so it also spins the
            // drop. The bazooka receives half the force, the other weapons the full force.
            _clonesRb.AddForceAtPosition(_vec3Force / 2, pScripts.playerMovementScript.WeaponHolder.transform.position + (pScripts.playerMovementScript.WeaponHolder.transform.forward * 1.0f), ForceMode.Impulse);
            GM.GetComponent<DropItem>().ammo = pScripts.playerBazookaScript.ammo;
            GM.GetComponent<DropItem>().ammoInClip = pScripts.playerBazookaScript.ammoInClip;
            NetworkServer.Spawn(GM);
            hasWeaponBazooka = false;
            // Once EquipedItem is set to "None", none of the later weapon tests can match, so only
            // one weapon is ever knocked loose per call.
            EquipedItem = "None";
        }
        if (EquipedItem == "Sniper")
        {
            GameObject GM = (GameObject)Instantiate(
                dropSniperGM,
                pScripts.playerWeaponSniperScript.weaponGM.transform.position,
                pScripts.playerWeaponSniperScript.weaponGM.transform.rotation);
            foreach (var _handsCol in handsAndArmsCol)
            {
                foreach (var _weaponColliders in GM.GetComponentsInChildren<Collider>())
                {
                    Physics.IgnoreCollision(_handsCol, _weaponColliders, true);
                }
            }
            Rigidbody _clonesRb = GM.GetComponent<Rigidbody>();
            _clonesRb.velocity = rb.velocity;
            _clonesRb.AddForceAtPosition(_vec3Force, pScripts.playerMovementScript.WeaponHolder.transform.position + (pScripts.playerMovementScript.WeaponHolder.transform.forward * 1.0f), ForceMode.Impulse);
            GM.GetComponent<DropItem>().ammo = pScripts.playerWeaponSniperScript.ammo;
            GM.GetComponent<DropItem>().ammoInClip = pScripts.playerWeaponSniperScript.ammoInClip;
            NetworkServer.Spawn(GM);
            hasWeaponSniper = false;
            EquipedItem = "None";
        }
        if (EquipedItem == "M4")
        {
            GameObject GM = (GameObject)Instantiate(
                dropM4GM,
                pScripts.playerWeaponM4Script.weaponGM.transform.position,
                pScripts.playerWeaponM4Script.weaponGM.transform.rotation);

            foreach (var _handsCol in handsAndArmsCol)
            {
                foreach (var _weaponColliders in GM.GetComponentsInChildren<Collider>())
                {
                    Physics.IgnoreCollision(_handsCol, _weaponColliders, true);
                }
            }
            Rigidbody _clonesRb = GM.GetComponent<Rigidbody>();
            _clonesRb.velocity = rb.velocity;
            _clonesRb.AddForceAtPosition(_vec3Force, pScripts.playerMovementScript.WeaponHolder.transform.position + (pScripts.playerMovementScript.WeaponHolder.transform.forward * 1.0f), ForceMode.Impulse);
            GM.GetComponent<DropItem>().ammo = pScripts.playerWeaponM4Script.ammo;
            GM.GetComponent<DropItem>().ammoInClip = pScripts.playerWeaponM4Script.ammoInClip;
            NetworkServer.Spawn(GM);
            hasWeaponM4 = false;
            EquipedItem = "None";
        }
        if (EquipedItem == "AK")
        {
            GameObject GM = (GameObject)Instantiate(
                dropAKGM,
                pScripts.playerWeaponAKScript.weaponGM.transform.position,
                pScripts.playerWeaponAKScript.weaponGM.transform.rotation);

            foreach (var _handsCol in handsAndArmsCol)
            {
                foreach (var _weaponColliders in GM.GetComponentsInChildren<Collider>())
                {
                    Physics.IgnoreCollision(_handsCol, _weaponColliders, true);
                }
            }
            Rigidbody _clonesRb = GM.GetComponent<Rigidbody>();
            _clonesRb.velocity = rb.velocity;
            _clonesRb.AddForceAtPosition(_vec3Force, pScripts.playerMovementScript.WeaponHolder.transform.position + (pScripts.playerMovementScript.WeaponHolder.transform.forward * 1.0f), ForceMode.Impulse);
            GM.GetComponent<DropItem>().ammo = pScripts.playerWeaponAKScript.ammo;
            GM.GetComponent<DropItem>().ammoInClip = pScripts.playerWeaponAKScript.ammoInClip;
            NetworkServer.Spawn(GM);
            hasWeaponAK47 = false;
            EquipedItem = "None";
        }
    }

    /// <summary>
    /// Runs on the server. It spawns one seed per counted seed, each with a small random offset and
    /// rotation, the velocity the ragdoll had before impact and a random push, and then sets the
    /// count to 0. The hook then hides the seed HUD on the owner.
    /// </summary>
    [Command]
    public void CmdDropTreeSeeds()
    {
        // The loop runs from 1 to n inclusive, so a count of 3 spawns three seeds and a count of 0
        // spawns none.
        for (int i = 1; i <= numOfTreeSeeds; i++)
        {
            GameObject GM = (GameObject)Instantiate(TreeSeedPrefab, transform.position + new Vector3(Random.Range(-0.2f, 0.2f), Random.Range(0.5f, 0.7f), Random.Range(-0.2f, 0.2f)), Quaternion.Euler(new Vector3(Random.Range(-180, 180), Random.Range(-180, 180), Random.Range(-180, 180))));
            // Assumes this object has a Player_Ragdoll component.
            GM.GetComponent<Rigidbody>().velocity = GetComponent<Player_Ragdoll>().velBeforeImpact;
            // The integer Random.Range excludes its upper bound, so each axis of the force is a
            // whole number from -10 to 9.
            GM.GetComponent<Rigidbody>().AddForce(new Vector3(Random.Range(-10, 10), Random.Range(-10, 10), Random.Range(-10, 10)));
            NetworkServer.Spawn(GM);
        }
        // Setting the count to 0 after the loop triggers the hook on clients.
        numOfTreeSeeds = 0;
    }

    /// <summary>
    /// Same scatter as the seed drop, using the money coin prefab and the coin count.
    /// </summary>
    [Command]
    public void CmdDropMoneyCoins()
    {
        for (int i = 1; i <= numOfMoneyCoins; i++)
        {
            GameObject GM = (GameObject)Instantiate(MoneyCoinPrefab, transform.position + new Vector3(Random.Range(-0.2f, 0.2f), Random.Range(0.5f, 0.7f), Random.Range(-0.2f, 0.2f)), Quaternion.Euler(new Vector3(Random.Range(-180, 180), Random.Range(-180, 180), Random.Range(-180, 180))));
            GM.GetComponent<Rigidbody>().velocity = GetComponent<Player_Ragdoll>().velBeforeImpact;
            GM.GetComponent<Rigidbody>().AddForce(new Vector3(Random.Range(-10, 10), Random.Range(-10, 10), Random.Range(-10, 10)));
            NetworkServer.Spawn(GM);
        }
        numOfMoneyCoins = 0;
    }

    /// <summary>
    /// Runs on the server. It spawns one grenade drop at each belt grenade that is currently shown
    /// and then sets the count to 0. For a count of 2 the drops appear at belt grenades 2 and 1.
    /// </summary>
    [Command]
    public void CmdDropGrenades()
    {
        // With no grenades there is nothing to spawn and the count stays 0.
        if (numOfGrenades == 0)
        {
            return;
        }
        // Exactly one of the count branches matches, so no belt position is spawned twice.
        if (numOfGrenades == 3)
        {
            GameObject GM = (GameObject)Instantiate(
               dropGrenadeGM,
               pScripts.playerThrowGrenadeScript.BeltGrenade3.transform.position,
               pScripts.playerThrowGrenadeScript.BeltGrenade3.transform.rotation);
            NetworkServer.Spawn(GM);

            GameObject GM2 = (GameObject)Instantiate(
               dropGrenadeGM,
               pScripts.playerThrowGrenadeScript.BeltGrenade2.transform.position,
               pScripts.playerThrowGrenadeScript.BeltGrenade2.transform.rotation);
            NetworkServer.Spawn(GM2);

            GameObject GM3 = (GameObject)Instantiate(
               dropGrenadeGM,
               pScripts.playerThrowGrenadeScript.BeltGrenade1.transform.position,
               pScripts.playerThrowGrenadeScript.BeltGrenade1.transform.rotation);
            NetworkServer.Spawn(GM3);
        }
        if (numOfGrenades == 2)
        {
            GameObject GM2 = (GameObject)Instantiate(
               dropGrenadeGM,
               pScripts.playerThrowGrenadeScript.BeltGrenade2.transform.position,
               pScripts.playerThrowGrenadeScript.BeltGrenade2.transform.rotation);
            NetworkServer.Spawn(GM2);

            GameObject GM3 = (GameObject)Instantiate(
               dropGrenadeGM,
               pScripts.playerThrowGrenadeScript.BeltGrenade1.transform.position,
               pScripts.playerThrowGrenadeScript.BeltGrenade1.transform.rotation);
            NetworkServer.Spawn(GM3);
        }
        if (numOfGrenades == 1)
        {
            GameObject GM3 = (GameObject)Instantiate(
               dropGrenadeGM,
               pScripts.playerThrowGrenadeScript.BeltGrenade1.transform.position,
               pScripts.playerThrowGrenadeScript.BeltGrenade1.transform.rotation);
            NetworkServer.Spawn(GM3);
        }

        // Also reached with counts above 3, which spawn nothing but still reset to 0.
        numOfGrenades = 0;
    }

    /// <summary>
    /// Server-side burst of coins around a point, used on a flag capture. Each coin gets a random
    /// rotation and an impulse of up to 10 per axis times forceMultiplier, and is spawned on the
    /// network.
    /// </summary>
    public void SpitOutCoins(int _numOfCoins, Vector3 _pos, float forceMultiplier)
    {
        // The bound is inclusive, so the loop spawns _numOfCoins + 1 coins: 16 for 15.
        for (int i = 0; i <= _numOfCoins; i++)
        {
            float _raycastSpread = 2;
            // The spread factor multiplies only the z offset. With a factor of 2, x stays within
            // ±0.2, z within ±0.4, and y is lifted 0.5–0.7 above the point.
            GameObject GM = (GameObject)Instantiate(MoneyCoinPrefab, _pos + new Vector3(Random.Range(-0.2f, 0.2f), Random.Range(0.5f, 0.7f), Random.Range(-0.2f, 0.2f) * _raycastSpread), Quaternion.Euler(new Vector3(Random.Range(-180, 180), Random.Range(-180, 180), Random.Range(-180, 180))));

            // With a multiplier of 1.3, each impulse axis is a whole number from -10 to 9 times
            // 1.3, so it ranges from -13 to 11.7.
            GM.GetComponent<Rigidbody>().AddForce(new Vector3(Random.Range(-10, 10), Random.Range(-10, 10), Random.Range(-10, 10)) * forceMultiplier, ForceMode.Impulse);
            NetworkServer.Spawn(GM);
        }
    }

    /// <summary>
    /// Runs on the server. It sets the synced EquipedItem and applies it to the server's copy,
    /// except when the server is also this player's owner.
    /// </summary>
    [Command]
    void CmdSetEquipItemVar(string _itemName)
    {
        EquipedItem = _itemName;
        // isLocalPlayer is true here only for the host's own player.
        if (!isLocalPlayer)
        {
            EquipItem(EquipedItem);
        }
    }

    /// <summary>
    /// Runs on the server. It sets the synced helmet flag and shows or hides the server's model
    /// whatever the camera mode. The first-person mesh hiding applies only when the host owns this
    /// player.
    /// </summary>
    [Command]
    void CmdSetHasUsHelmet(bool _has)
    {
        hasUsHelmet = _has;
        usHelmetGM.SetActive(hasUsHelmet);
        // Only a host is both server and owner of this object, so only a host runs this branch.
        if (isLocalPlayer)
        {
            if (pScripts.playerCamScript.isFirstPerson || pScripts.playerCamScript.isFirstPerson2)
                pScripts.playerCamScript.HideMeshesForFP(true);
        }
    }

    /// <summary>
    /// Runs on the server. It opens the crate found by name, then tells every client to open its
    /// copy.
    /// </summary>
    [Command]
    void CmdOpenCrate(string _crateName)
    {
        GameObject.Find(_crateName).GetComponent<ParaCrate>().OpenCrate();

        RpcOpenCrate(_crateName);

    }

    /// <summary>
    /// Sent to every client so they open the crate the server has already opened.
    /// </summary>
    [ClientRpc]
    void RpcOpenCrate(string _crateName)
    {
        // A host already opened the crate in CmdOpenCrate, so it returns here to avoid opening it
        // twice.
        if (isServer)
        {
            return;
        }
        // The crate may no longer exist on this client, and in that case nothing is done.
        if (GameObject.Find(_crateName) == null)
        {
            return;
        }

        GameObject.Find(_crateName).GetComponent<ParaCrate>().OpenCrate();
    }
}
