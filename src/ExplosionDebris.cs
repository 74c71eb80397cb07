/*
 * Gives a debris piece a random size, launch and spin when it spawns, and destroys it six seconds
 * later. The first collision after a 0.02 s delay plays one random clip from audioClip, and no
 * later collision plays another. Collisions inside that first 0.02 s stay silent and do not use up
 * the sound.
 */
using UnityEngine;

public class ExplosionDebris : MonoBehaviour
{
    public Rigidbody rb;

    [SerializeField]
    private AudioSource audioSource;

    [SerializeField]
    private AudioClip[] audioClip;

    private bool playedSound;
    private bool secondPassed;

    private void Awake()
    {
        transform.localScale = transform.localScale * Random.Range(0.8f, 1.2f);
        float randomValue = 20;
        // X and Z range from -20 to 20, but Y only from 0 to 20, so no piece starts moving
        // downward.
        rb.velocity = new Vector3(Random.Range(-randomValue, randomValue), Random.Range(0f, randomValue), Random.Range(-randomValue, randomValue));
        rb.angularVelocity = new Vector3(Random.Range(-randomValue, randomValue), Random.Range(-randomValue, randomValue), Random.Range(-randomValue, randomValue));
        Invoke("SetSecondPassedToTrue", 0.02f);
        Destroy(this.gameObject, 6f);
    }

    private void OnCollisionEnter(Collision _col)
    {
        if (!playedSound)
        {
            if (secondPassed)
            {
                // Integer Random.Range excludes its maximum, so a three-clip array yields index 0,
                // 1 or 2.
                PlaySound(Random.Range(0, audioClip.Length));
                playedSound = true;
            }
        }
    }

    private void SetSecondPassedToTrue()
    {
        secondPassed = true;
    }

    private void PlaySound(int _clip)
    {
        audioSource.clip = audioClip[_clip];
        audioSource.volume = Random.Range(0.5f, 0.7f);
        audioSource.pitch = Random.Range(1.3f, 1.8f);
        audioSource.Play();
    }
}
