/*
 * Fires an M4 rifle: each shot spawns a muzzle flash, an ejected shell and a sound, kicks the
 * rifle's rigidbody back, and decrements ammoInClip. ShootM4 with 0 also spawns a real bullet and
 * gates isReadyToShootM4 for the 0.07 s fire interval; with 1 it only plays the visuals.
 * Ownership, ammo and laser state are SyncVars whose hooks write the value back, and the laser
 * hook also toggles the laser object. PlayReloadSound picks the start or finish reload clip.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Weapon_M4 : NetworkBehaviour
{



    public Transform handTargetL;
    public Transform handTargetR;

    public Transform laserSpawnTrans;

    public Transform bulletSpawnTrans;
    public Transform shellEjectSpawnTrans;
    public Transform muzzleFlashTrans;

    public GameObject m4BulletPrefab;
    public GameObject muzzleFlashPrefab;
    public GameObject ShellPrefab ;
    public GameObject m4BulletClientTracerPrefab;

    [HideInInspector]
    public Weapon_M4_Bullet weaponM4BulletScript;

    [HideInInspector]
    public Rigidbody rb;

    [SerializeField]
    AudioSource shootAudioSource;

    [SerializeField]
    AudioSource reloadAudioSource;

    [SerializeField]
    AudioClip reloadClipStart;

    [SerializeField]
    AudioClip reloadClipFinish;

    [SerializeField]
    AudioClip dryFireClip;


    public AudioSource ShotOutOfHandsAudioSource;

    /// <summary>
    /// With a hook set, UNET doesn't assign the synced value on clients itself, so each hook below
    /// stores its argument.
    /// </summary>
    [SyncVar(hook = "OnIsOwnedChange")]
    public bool isOwned = false;

    [SyncVar(hook = "OnAmmoChange")]
    public int ammo = 90;

    [SyncVar(hook = "OnAmmoInClipChange")]
    public int ammoInClip = 30;

    [SyncVar(hook = "OnIsLaserOnChange")]
    public bool isLaserOn = false;

    GAMEMODE gamemodeScript;

    float rate_of_fire = 0.07f;

    public bool isReadyToShootM4 = true;

    public GameObject Owner;

    bool canPlayDryFireSound = true;

    // Use this for initialization
    void Start () {
	





    }
	

	void Awake()
    {
        // Cached from the prefab asset, not from a spawned bullet.
        weaponM4BulletScript = m4BulletPrefab.GetComponent<Weapon_M4_Bullet>();

        rb = GetComponent<Rigidbody>();

        // The laser starts hidden until OnIsLaserOnChange turns it on.
        laserSpawnTrans.gameObject.SetActive(false);
    }

	public void PlayReloadSound(int start1_finish2)
	{

		// Only 1 and 2 select a clip. Any other value replays the clip reloadAudioSource last
		// held, which may be the dry-fire clip.
		if (start1_finish2 == 1) 
		{
			reloadAudioSource.clip = reloadClipStart;
		}
		if (start1_finish2 == 2) 
		{
			reloadAudioSource.clip = reloadClipFinish;
		}


		reloadAudioSource.volume = Random.Range (0.7f, 1f);
		reloadAudioSource.pitch = Random.Range (0.78f, 1.1f);
		reloadAudioSource.Play ();

	}

    void OnAmmoChange(int _ammo)
    {
        ammo = _ammo;
    }

    void OnAmmoInClipChange(int _ammo)
    {
        ammoInClip = _ammo;

    }

    void OnIsOwnedChange(bool _bool)
    {
        isOwned = _bool;
    }

    void OnIsLaserOnChange(bool _bool)
    {
        isLaserOn = _bool;

        if (isLaserOn)
        {
            laserSpawnTrans.gameObject.SetActive(true);
        }
        else
        {
            laserSpawnTrans.gameObject.SetActive(false);
        }
    }

    public void ShootM4(int _0forlocal1forclient)
    {
        if (ammoInClip > 0)
        {
            StartCoroutine(Shoot(_0forlocal1forclient));
        }
        else
        {

			// The dry-fire click plays at most once per 0.3 s, however often ShootM4 is called on
			// an empty clip.
			if (canPlayDryFireSound == true) 
			{
				reloadAudioSource.clip = dryFireClip;
				reloadAudioSource.volume = Random.Range (0.6f, 0.8f);
				reloadAudioSource.pitch = Random.Range (0.8f, 1.1f);
				reloadAudioSource.Play ();
				StartCoroutine (DryFireSoundDelay ());
			}
			StartCoroutine(Reload());
            
        }
    }

    IEnumerator Shoot(int _0forlocal1forclient)
    {


       

        if (_0forlocal1forclient == 0)
        {
            // Only mode 0 spawns a real bullet; mode 1 gives the same flash, sound, shell and
            // recoil without one.
            GameObject clone = (GameObject)Instantiate(m4BulletPrefab, bulletSpawnTrans.position, bulletSpawnTrans.rotation);
            clone.SetActive(true);
        }




        GameObject _muzzleFlashPrefab = (GameObject)Instantiate(muzzleFlashPrefab, muzzleFlashTrans.position, muzzleFlashTrans.rotation);
  

        // Recoil is a 2.1 impulse opposite the barrel, applied at the bullet spawn point, so it
        // also twists the rifle.
        rb.AddForceAtPosition(-bulletSpawnTrans.transform.forward * 2.1f, bulletSpawnTrans.position, ForceMode.Impulse);
        // Decremented locally in both modes; on a client, the server's next change to this SyncVar
        // overwrites it.
        ammoInClip--;


        shootAudioSource.volume = Random.Range(0.6f, 0.8f);
        shootAudioSource.pitch = Random.Range(0.8f, 1.1f);
        shootAudioSource.Play();


        GameObject _ShellPrefab = (GameObject)Instantiate(ShellPrefab, shellEjectSpawnTrans.position, shellEjectSpawnTrans.rotation);
        Rigidbody _rb = _ShellPrefab.GetComponent<Rigidbody>();

        _rb.AddRelativeForce(0.28f,0.3f,0, ForceMode.Impulse);
        _rb.AddRelativeTorque(Random.Range(10f,20f), Random.Range(10f, 20f), Random.Range(10f, 20f), ForceMode.Impulse);
        // Setting the velocity keeps the shell moving with the rifle, and the impulses queued
        // above still apply on the next physics step.
        _rb.velocity = rb.velocity;

        // ShootM4 never reads isReadyToShootM4; it only limits code that checks it. At 0.07 s that
        // allows about 14 shots per second.
        if (_0forlocal1forclient == 0)
        {
            isReadyToShootM4 = false;
        }

        yield return new WaitForSeconds(rate_of_fire);


        if (_0forlocal1forclient == 0)
        {
            isReadyToShootM4 = true;
        }
    }

    IEnumerator Reload()
    {

        yield return new WaitForSeconds(5);

    }

	IEnumerator DryFireSoundDelay()
	{
		// Clearing the flag first silences repeated empty-clip calls for 0.3 s.
		canPlayDryFireSound = false;

		yield return new WaitForSeconds (0.3f);
		canPlayDryFireSound = true;


	}
}
