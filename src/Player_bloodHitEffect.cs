/*
 * Plays a hit sound with random volume and pitch, hides its own mesh behind one randomly chosen
 * bullet-hole object, and on request launches a burst of blood droplets from its position.
 */
using UnityEngine;

public class Player_bloodHitEffect : MonoBehaviour
{
	[SerializeField]
	GameObject bloodSquirtPrefab;
	public GameObject[] bulletHoles;
	public AudioSource audioS;
	
	void Start ()
	{
		audioS = GetComponent<AudioSource> ();
		audioS.volume = Random.Range (0.8f, 1f);
		audioS.pitch = Random.Range (0.9f, 1.2f);
		audioS.Play ();
		
		bulletHoles [Random.Range (0, bulletHoles.Length)].SetActive (true);

		GetComponent<MeshRenderer> ().enabled = false;
	}
	
	/// <summary>
	/// Spawns _numOfBubbles droplets; zero or negative spawns none. Integer Random.Range excludes
	/// its max, so upForce is -4..6 and xForce -2..4 times the multiplier; with 2 that is -8..12
	/// along the droplet's local z and -4..8 on world y.
	/// </summary>
	public void SpawnBloodBubbles (int _numOfBubbles, float _forceMultiplier)
	{
		// now to make some fucking-ass blood
		for (int i = _numOfBubbles; i > 0; i--) {
			float upForce = Random.Range (-4, 7) * _forceMultiplier;
			float xForce = Random.Range (-2, 5) * _forceMultiplier;
		
			var bubble = (GameObject)Instantiate (bloodSquirtPrefab, transform.position, transform.rotation);
			
			//make it pop
			bubble.transform.localScale = bubble.transform.localScale * Random.Range (0.9f, 1.1f);
			
			//force the bubble upward
			bubble.GetComponent<Rigidbody> ().AddRelativeForce (new Vector3 (Random.Range (-0.6f, 0.6f), Random.Range (-0.6f, 0.6f), upForce * 1f), ForceMode.Impulse);
			
			//now add just a little different up the mix
			bubble.GetComponent<Rigidbody> ().AddForce (new Vector3 (0, xForce, 0), ForceMode.Impulse);
			
			bubble.GetComponent<Collider> ().enabled = true;
		}	
	}
}
