/*
 * Plays a random impact clip on hard collisions, scaling volume with impact strength and allowing
 * at most one sound per 0.1 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
public class Player_ImpactSounds : NetworkBehaviour
{

    public AudioSource audioSource;
    public AudioClip[] impactClips;

    bool canPlaySound = true;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnCollisionEnter(Collision _col)
    {
        if (canPlaySound && _col.relativeVelocity.magnitude > 3)
        {
            audioSource.clip = impactClips[UnityEngine.Random.Range(0, impactClips.Length)];
            // Volume is speed times impulse over 5000: speed 10 with impulse 100 gives 0.2, while
            // light knocks are raised to the 0.1 floor.
            audioSource.volume = Mathf.Clamp(_col.relativeVelocity.magnitude * _col.impulse.magnitude / 5000, 0.1f, 1f);
            audioSource.pitch = UnityEngine.Random.Range(0.8f, 1.2f);
            audioSource.Play();
            StartCoroutine(CanPlaySoundDelay());
        }
    }

    IEnumerator CanPlaySoundDelay()
    {
        canPlaySound = false;
        yield return new WaitForSeconds(0.1f);
        canPlaySound = true;
    }
}
