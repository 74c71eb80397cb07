/*
 * Launches a spawned fragment with random impulses, plays one impact sound on a collision after a
 * short delay, and sticks it to whatever it comes to rest against; the object is destroyed 25
 * seconds after spawning either way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// FOR IMPACT FRAGMENTS

public class ImpactFragment : MonoBehaviour {

	//Stuff for fragment
	bool isParented;
	Rigidbody rb;
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioClip[] audioClip;
    private bool playedSound;

    private bool secondPassed;

	void Awake() {

		rb = GetComponent<Rigidbody>();

		// The integer overload of Random.Range excludes its maximum, so the forward impulse is 5
		// or 6 and each torque axis gets 3 to 8.
		rb.AddRelativeForce(0, 0, Random.Range(5, 7), ForceMode.Impulse);
		rb.AddForce(Random.Range(-1, 1), Random.Range(-1, 1), Random.Range(-1, 1), ForceMode.Impulse);
		rb.AddRelativeTorque(Random.Range(3, 9), Random.Range(3, 9), Random.Range(3, 9), ForceMode.Impulse);

		Destroy(this.gameObject, 25.0f);

        // Until this runs, OnCollisionEnter plays nothing, so contacts in the first 0.02 s do not
        // use up the single sound.
        Invoke("SetSecondPassedToTrue", 0.02f);
	}

    void Update () {

    }

    void SetSecondPassedToTrue() {
        secondPassed = true;
    }

	IEnumerator ShellBehavior() {

		yield return new WaitForSeconds(0.02f);
        secondPassed = true; //Reset collision debug
		yield return new WaitForSeconds(10.0f);


		if (!isParented) {
			this.gameObject.SetActive(false);
        }
	}

	void OnCollisionStay(Collision _col) {

        //Our Velocity Checker - if our velocity magnitude is below a threshold, we stick to the thing
        if(rb.velocity.magnitude < 0.01f) {
            // Coming to rest on anything not tagged with one of these four parents the fragment to
            // it, makes it kinematic and turns its collider off, so it follows that object.
            if(_col.collider.tag != "PlayerHitboxes" && _col.collider.tag != "Player" && _col.collider.tag != "Weapon" && _col.collider.tag != "Vehicle") {
                //Stick to surface
                transform.parent = _col.transform;

                GetComponent<Rigidbody>().isKinematic = true;
                GetComponent<Collider>().enabled = false;
                isParented = true;
                enabled = false;
            }
        }
	}

    void OnCollisionEnter(Collision _col) {

        if (!playedSound && secondPassed) {
            PlaySound(Random.Range(0, audioClip.Length));
            playedSound = true;
        }

    }


    void PlaySound(int _clip) {

        audioSource.clip = audioClip[_clip];
        audioSource.volume = Random.Range(0.5f, 0.7f);
        audioSource.pitch = Random.Range(1.3f, 1.8f);
        audioSource.Play();
    }
}
