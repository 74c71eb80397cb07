/*
 * On the server only, spawns team 1's flag as a networked drop item at the base's attach point.
 * Every five seconds it then looks for that flag. The flag counts as present if some DropItem is
 * marked isFlagT1 or some player has hasFlagTeam1 set. If neither is found, a new flag is spawned
 * at the base.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Flag_Base_Team1 : NetworkBehaviour
{
    public GameObject DropFlagPrefab;

    [HideInInspector]
    public GameObject flagBase2;
    public bool isStolen;

    public Transform flagAttachTrans;

    private void Start()
    {
        if (!isServer) { return; }

        SpawnFlagAtBase();

        // InvokeRepeating finds the method by this string, so renaming the method silently stops
        // the check.
        InvokeRepeating("CheckIfFlagGotDestroyedAndSpawnAnother", 5, 5);
    }

    public void SpawnFlagAtBase()
    {
        GameObject dropFlag = Instantiate(DropFlagPrefab, flagAttachTrans.position, flagAttachTrans.rotation);
        // A flag at its base stays there; only a dropped one is removed after its seconds.
        dropFlag.GetComponent<DropItem>().isDetroyedAfterSeconds = false;
        // Instantiate only creates the flag on the server; Spawn replicates it to connected
        // clients.
        NetworkServer.Spawn(dropFlag);
    }

    private void CheckIfFlagGotDestroyedAndSpawnAnother()
    {
        bool flagDestroyed = true;

        DropItem[] DropItems = FindObjectsOfType<DropItem>();
        // The loop doesn't stop early; one matching item is enough to skip the respawn.
        foreach (DropItem dropItem in DropItems)
        {
            if (dropItem.isFlagT1)
                flagDestroyed = false;     
        }
        if (!flagDestroyed)
            return;

        Player_PickupItems[] Players = FindObjectsOfType<Player_PickupItems>();
        foreach (Player_PickupItems player in Players)
        {
            if (player.hasFlagTeam1)
                flagDestroyed = false;
        }
        if (!flagDestroyed)
            return;

        SpawnFlagAtBase();
    }
}
