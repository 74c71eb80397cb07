/*
 * Drives an ejected shell casing. A short delay stops collisions at the moment of spawning from
 * counting; each later collision, up to the bounce limit, adds a small random hop and spin and
 * plays a clink. Once a shell has bounced and settled on something other than a player or weapon,
 * it attaches to that object and stops simulating. Shells that never settle are hidden after about
 * ten seconds, and every shell is destroyed at 25 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulletShells : MonoBehaviour {

    private bool isParented;
    private Rigidbody rb;
    [SerializeField]
    private AudioSource audioSource;
    [SerializeField]
    private AudioClip[] audioClip;
    private bool playedSound;
    private bool secondPassed;
    private int maxBounces;
    private int Bounces;

    void Awake() {
        // The coroutine reaches its first wait before touching rb, so starting it before rb is
        // assigned is harmless.
        StartCoroutine(ShellBehavior());
        rb = GetComponent<Rigidbody>();
        // The integer Random.Range excludes its upper bound, so this always yields 1.
        maxBounces = Random.Range(1, 2);
        Destroy(gameObject, 25f);
    }

    void Update()
    {
        
        
    }

    private IEnumerator ShellBehavior() {

        yield return new WaitForSeconds(0.02f);
        // Collisions in the first 0.02 s, such as with the gun that spawned the shell, do not
        // count as bounces.
        secondPassed = true;
        yield return new WaitForSeconds(10f);

        // Settled shells stay visible on their new parent until the 25-second destroy.
        if (!isParented) {
            gameObject.SetActive(false);
        }

    }

    private void OnCollisionStay(Collision _col)
    {
        
        // The shell sticks only when nearly still, resting on something other than the shooter or
        // a weapon, and after at least one bounce.
        if (rb.velocity.magnitude < 0.01f && _col.collider.tag != "PlayerHitboxes" && _col.collider.tag != "Player" && _col.collider.tag != "Weapon" && Bounces >= 1)
        {
            // Parenting keeps the shell in place on moving objects; turning off kinematics and the
            // collider stops further physics and contacts.
            transform.parent = _col.transform;
            GetComponent<Rigidbody>().isKinematic = true;
            GetComponent<Collider>().enabled = false;
            PlaySound(Random.Range(0, audioClip.Length));
            isParented = true;
            this.enabled = false;
        }
        
    }

    private void OnCollisionEnter(Collision _col) {
        if (secondPassed && Bounces < maxBounces) { 
            Bounces++;
            // The upward impulse of 0.1–0.2 and random torque of up to ±100 give each bounce a
            // small varied hop and spin.
            rb.AddForce(Random.Range(-0.1f, 0.1f), Random.Range(0.1f, 0.2f), Random.Range(-0.1f, 0.1f), ForceMode.Impulse);
            rb.AddRelativeTorque(Random.Range(-100, 100), Random.Range(-100, 100), Random.Range(-100, 100), ForceMode.Impulse);
            PlaySound(Random.Range(0, audioClip.Length));
            playedSound = true;
        }

    }

    private void PlaySound(int _clip)
    {
        audioSource.clip = audioClip[_clip];
        audioSource.volume = Random.Range(0.7f, 1f);
        audioSource.pitch = Random.Range(0.8f, 1.1f);
        audioSource.Play();
    }

}
