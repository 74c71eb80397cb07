/*
 * Marks which body part a collider stands for with flags and a damage multiplier, and links it to
 * the player that owns it.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Player_Hitboxes : MonoBehaviour {

    public Player_ScriptsRef hitBoxPScripts;
    public GameObject playerID;

    //Tex Displays
    public bool isHead;
    public bool isTorsoUp;
    public bool isTorsoLow;
    public bool isLegUpL;
    public bool isLegLowL;
    public bool isFootL;
    public bool isLegUpR;
    public bool isLegLowR;
    public bool isFootR;
    public bool isArmUpL;
    public bool isArmLowL;
    public bool isHandL;
    public bool isHandFingersL;
    public bool isArmUpR;
    public bool isArmLowR;
    public bool isHandR;
    public bool isHandFingersR;

    //Percentage Damage Multipliers
    public float DamageMultiplier = 1;

    void Awake()
    {
        // Needs a Player_ScriptsRef on this object or an ancestor; fields set in the Inspector are
        // kept, and only missing ones are filled from the nearest such component.
        if (playerID == null)
        {
            playerID = GetComponentInParent<Player_ScriptsRef>().gameObject;
        }

        if (hitBoxPScripts == null)
        {
            hitBoxPScripts = GetComponentInParent<Player_ScriptsRef>();
        }
    }

}
