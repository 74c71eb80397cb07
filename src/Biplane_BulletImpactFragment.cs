/*
 * Launches a spent fragment with random impulses, plays one impact sound on its first collision
 * after a short delay, and pins it to whatever it comes to rest on. The ShellBehavior coroutine
 * opens the sound window after 0.02 s. After a further 10 s it hides the fragment unless
 * OnCollisionStay has pinned it. Every fragment is destroyed 25 s after spawning either way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Biplane_BulletImpactFragment : MonoBehaviour
{

    private bool isParented;

    private Rigidbody rb;

    //sounds
    [SerializeField]
    private AudioSource audioSource;
    [SerializeField]
    private AudioClip[] audioClip;
    private bool playedSound;

    private bool secondPassed;

    private void Awake()
    {
        StartCoroutine(ShellBehavior());
        rb = GetComponent<Rigidbody>();

        //launch direction
        rb.AddRelativeForce(0, 0, Random.Range(5, 10), ForceMode.Impulse);
        // These are integer overloads with the upper bound excluded, so the forward push is 5 to
        // 9, each sideways component is -2 to 1 and the spin is 3 to 14 per axis.
        rb.AddForce(Random.Range(-2, 2), Random.Range(-2, 2), Random.Range(-2, 2), ForceMode.Impulse);
        rb.AddRelativeTorque(Random.Range(3, 15), Random.Range(3, 15), Random.Range(3, 15), ForceMode.Impulse);

        Destroy(gameObject, 25.0f);
    }

    private void Update()
    {

    }

    IEnumerator ShellBehavior()
    {
        yield return new WaitForSeconds(0.02f);

        secondPassed = true;

        yield return new WaitForSeconds(10.0f);



        if (isParented == false)
        {
            gameObject.SetActive(false);
        }
    }

    private void OnCollisionStay(Collision _col)
    {
        // Pinning happens only once the fragment is nearly still, below 0.01 m/s, and never on
        // player or weapon surfaces. It makes the fragment kinematic and drops its collider so it
        // rides along with the new parent.
        if (rb.velocity.magnitude < (0.01f))
        {
            if (_col.collider.tag != "PlayerHitboxes")
            {
                if (_col.collider.tag != "Player")
                {
                    if (_col.collider.tag != "Weapon")
                    {
                        transform.parent = _col.transform;
                        GetComponent<Rigidbody>().isKinematic = true;
                        GetComponent<Collider>().enabled = false;
                        isParented = true;

                        enabled = false;
                    }
                }
            }
        }
        
    }


    private void OnCollisionEnter(Collision _col)
    {
        if (!playedSound)
        {
            if (secondPassed)
            {
                PlaySound(Random.Range(0, audioClip.Length));
                playedSound = true;
            }
        }
    }


    void PlaySound(int _clip)
    {
        audioSource.clip = audioClip[_clip];
        audioSource.volume = Random.Range(0.5f, 0.7f);
        audioSource.pitch = Random.Range(1.3f, 1.8f);
        audioSource.Play();
    }

}
