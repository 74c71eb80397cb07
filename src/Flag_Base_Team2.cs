/*
 * Runs the same server-side cycle for team 2. It spawns team 2's flag at the base's attach point,
 * then checks every five seconds whether the flag exists. The flag counts as present if a DropItem
 * is marked isFlagT2 or a player has hasFlagTeam2 set. If neither is found, the base spawns a
 * replacement.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Flag_Base_Team2 : NetworkBehaviour
{
    public GameObject DropFlagPrefab;

    public bool isStolen;

    public Transform flagAttachTrans;

    private void Start()
    {
        if (!isServer) { return; }

        SpawnFlagAtBase();

        InvokeRepeating("CheckIfFlagGotDestroyedAndSpawnAnother", 5, 5);
    }

    public void SpawnFlagAtBase()
    {
        GameObject dropFlag = Instantiate(DropFlagPrefab, flagAttachTrans.position, flagAttachTrans.rotation);
        // A flag at its base stays there; only a dropped one is removed after its seconds.
        dropFlag.GetComponent<DropItem>().isDetroyedAfterSeconds = false;
        NetworkServer.Spawn(dropFlag);
    }

    private void CheckIfFlagGotDestroyedAndSpawnAnother()
    {
        bool flagDestroyed = true;

        DropItem[] DropItems = FindObjectsOfType<DropItem>();
        foreach (DropItem dropItem in DropItems)
        {
            if (dropItem.isFlagT2)
                flagDestroyed = false;
        }
        if (!flagDestroyed)
            return;

        // Reached only when no flag item is lying in the world, so a carried flag is the last
        // reason not to respawn.
        Player_PickupItems[] Players = FindObjectsOfType<Player_PickupItems>();
        foreach (Player_PickupItems player in Players)
        {
            if (player.hasFlagTeam2)
                flagDestroyed = false;
        }
        if (!flagDestroyed)
            return;

        SpawnFlagAtBase();
    }
}
