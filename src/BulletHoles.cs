/*
 * Sets up a bullet-hole decal on spawn: optionally plays a random impact clip at a varied volume
 * and pitch, switches on one randomly chosen hole variant, and removes itself after 25 seconds.
 */
using UnityEngine;

public class BulletHoles : MonoBehaviour {

    public GameObject[] bulletHolesArray;
    public bool playSound = true;
    [SerializeField]
    private AudioSource audioSource;
    [SerializeField]
    private AudioClip[] audioClip;
    
    void Start () {
		
	}

    void Awake()
    {
        if(playSound == true)
            PlaySound(Random.Range(0, audioClip.Length));

        // The integer Random.Range excludes its upper bound, so any index into the array can be
        // picked.
        bulletHolesArray[Random.Range(0, bulletHolesArray.Length)].SetActive(true);
        Destroy(gameObject, 25f);
    }

    void Update () {
		
	}

    private void PlaySound(int _clip)
    {
        audioSource.clip = audioClip[_clip];
        audioSource.volume = Random.Range(0.8f, 1f);
        audioSource.pitch = Random.Range(0.8f, 1.2f);
        audioSource.Play();
    }
}
