/*
 * Marks a dropped item's kind through flags, keeps its ammo counts in sync over the network, and
 * runs two timers from Awake: after 1.7 seconds the item can be picked up, and after
 * secondsUntilDestroyed the server removes it unless timed removal is switched off.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class DropItem : NetworkBehaviour {

    public bool isCoin;
    public bool isGrenade;
    public bool isSniper;
    public bool isBazooka;
    public bool isM4;
    public bool isAK;
    public bool isFlagT1;
    public bool isFlagT2;
    public bool isFlagBaseT1;
    public bool isFlagBaseT2;
    public bool isUSHelmet;
    public bool isAviatorMask;
    [SyncVar]
    public int ammo;
    [SyncVar]
    public int ammoInClip;

    /// <summary>
    /// The hook runs on clients when the server value changes and copies the new value into the
    /// field.
    /// </summary>
    [SyncVar(hook = "isReadyToPickupSV")]
    public bool isReadyToPickup;
    public bool isDetroyedAfterSeconds = true;
    public float secondsUntilDestroyed = 20f;

	// Use this for initialization
	void Awake ()
    {
        Invoke("SetIsReadyToPickupToTrue", 1.7f);
        // The delay is read once here, so secondsUntilDestroyed must be set on the prefab;
        // changing it later does not move the timer.
        Invoke("DestroyItem", secondsUntilDestroyed);
    }

    void isReadyToPickupSV(bool _bool)
    {
        isReadyToPickup = _bool;
    }

    void SetIsReadyToPickupToTrue()
    {
        isReadyToPickup = true;
    }

    void DestroyItem()
    {
        // Only the server may remove networked objects; on clients the timer does nothing.
        if (isServer == false)
            return;

        // Check to see if item is set to self destory after seconds
        if (isDetroyedAfterSeconds == false)
            return;

        NetworkServer.Destroy(gameObject);
    }
}
