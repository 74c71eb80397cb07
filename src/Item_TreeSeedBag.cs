/*
 * Networked seed count, starting at 12, that the server syncs to clients.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Item_TreeSeedBag : NetworkBehaviour {


    //  SYNCED VAR
    [SyncVar(hook = "OnNumOfTreeSeedsInBagChange")] public int numOfTreeSeedsInBag = 12;
    //Ammo Saving
    void OnNumOfTreeSeedsInBagChange(int _numOfSeeds) {
        // With a hook set, the synced value must be stored here by hand.
        numOfTreeSeedsInBag = _numOfSeeds;
    }
}
