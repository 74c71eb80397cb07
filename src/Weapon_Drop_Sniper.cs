using UnityEngine;
using UnityEngine.Networking;

public class Weapon_Drop_Sniper : NetworkBehaviour
{

    public int ammo;
    public int ammoInClip;

    public float timeUntilDestroyed = 20f;

    void Awake()
    {
        
        // Pickup removes itself timeUntilDestroyed seconds after spawning (20 by default), whether
        // or not anyone picks it up.
        Destroy(gameObject, timeUntilDestroyed);

    }


        // Use this for initialization
    void Start () {

	}
	
	// Update is called once per frame
	void Update () {

	}

}
