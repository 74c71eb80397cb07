/*
 * Plays a random impact clip and a shared impact particle effect when the object hits something
 * fast enough. The strength of the hit scales the volume, pitch and audible range.
 */
using UnityEngine;

public class AudioOnImpactGenaric : MonoBehaviour
{
	AudioSource AS;
	
	public AudioClip[] AC;
	
	bool isDelayingSound;
	
	public ParticleSystem PS;
	//............................
	void Awake()
	{
		// The source is added at runtime as fully 3D sound with linear falloff.
		AS = gameObject.AddComponent<AudioSource>();
		
		AS.playOnAwake = false;
		
		AS.rolloffMode = AudioRolloffMode.Linear;
		
		AS.spatialBlend = 1;

        // One particle system from the level settings is shared, not owned by this object.
        PS = FindObjectOfType<_LevelSettingsToPlayer>().particleSysGenImpact;

	}
	//...........................
	void OnCollisionEnter (Collision _col)
	{
		// A clip that is still playing, or the 0.1 s lockout after the last play, blocks new
		// sounds, so a burst of contacts gives one sound.
		if(AS.isPlaying || isDelayingSound){return;}
		if(_col.relativeVelocity.magnitude > 0.5f) // also make sure not to play for the noisy soft rocky objects as well
		{

            if (PS != null)
            {
                // The shared system is moved to each contact and played, and it keeps the last
                // contact's position and facing.
                foreach (ContactPoint c in _col.contacts)
                {
                    PS.transform.position = c.point;
                    PS.transform.rotation = Quaternion.LookRotation(c.normal);
                    PS.Play();
                }
            }

            AS.clip = AC[Random.Range(0, AC.Length)];
			
			// For example, an impulse of 100 gives volume 0.5 and a maxDistance of about 33; a
			// relative speed of 12 gives pitch 1.2.
			AS.volume = Mathf.Clamp(_col.impulse.magnitude/200f, 0.1f, 1f);
			
			AS.pitch = Mathf.Clamp(_col.relativeVelocity.magnitude/10f, 0.8f, 1.5f);
			
			AS.maxDistance = Mathf.Clamp(_col.impulse.magnitude/3f, 10f, 60f);
			
	        AS.Play();
			
			isDelayingSound = true;
			
			Invoke("DelayAudioFalse", 0.1f);
		}
	}
	//........................
	void DelayAudioFalse ()
	{
		isDelayingSound = false;
	}
}
