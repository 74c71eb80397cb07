/*
 * Plays a bounce sound on each collision, louder for harder hits.
 */
using UnityEngine;

public class SoccorBall : MonoBehaviour {

	public AudioSource bounceSoundAudio;

	// Use this for initialization
	void Start () {
	
	}

		void OnCollisionEnter(Collision _col) {
			// An impulse of 15 gives volume 0.5, and 30 or more is capped at 1.
			float vol = Mathf.Clamp(_col.impulse.magnitude / 30f, 0f, 1f);

			bounceSoundAudio.volume = vol; 
			bounceSoundAudio.volume = vol; 
			bounceSoundAudio.Play();
		}
}
